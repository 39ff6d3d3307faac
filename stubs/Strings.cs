// Stand-in of the maker's Welririx framework (Welririx.Core.ServerApplication), which can't be had.
// The texts come from the one strings resource "Strings.txt" (lines KEY=Text) that a loaded assembly ships.
using System;
using System.Collections.Generic;
using System.IO;

namespace Welririx.Core.ServerApplication
{
	public static class Strings
	{
		private static Dictionary<string, string> m_Texts;

		private static Dictionary<string, string> Texts
		{
			get
			{
				if (m_Texts == null)
				{
					Dictionary<string, string> l_Texts = new Dictionary<string, string>();
					foreach (System.Reflection.Assembly l_oAssembly in AppDomain.CurrentDomain.GetAssemblies())
					{
						if (l_oAssembly.IsDynamic) continue;
						Stream l_oStream = l_oAssembly.GetManifestResourceStream("Strings.txt");
						if (l_oStream == null) continue;
						using (StreamReader l_oReader = new StreamReader(l_oStream))
						{
							string l_sLine;
							while ((l_sLine = l_oReader.ReadLine()) != null)
							{
								int l_iAt = l_sLine.IndexOf('=');
								if (l_iAt > 0) l_Texts[l_sLine.Substring(0, l_iAt).Trim()] = l_sLine.Substring(l_iAt + 1).Trim();
							}
						}
					}
					m_Texts = l_Texts;
				}
				return m_Texts;
			}
		}

		/// <summary>The text of a key; a missing key gives an empty text.</summary>
		public static string LoadLocalString(string p_sKey)
		{
			string l_sText;
			return Texts.TryGetValue(p_sKey, out l_sText) ? l_sText : NullDefault.StringDefault;
		}

		/// <summary>The text of "&lt;owner class&gt;_&lt;id&gt;"; a missing key is an error.</summary>
		public static Result LoadLocalString(ref string p_sText, object p_oOwner, string p_sID)
		{
			string l_sKey = p_oOwner.GetType().Name + "_" + p_sID;
			if (!Texts.TryGetValue(l_sKey, out p_sText))
			{
				p_sText = NullDefault.StringDefault;
				return new Result(p_oOwner, 0, ResultSeverity.Error, "No text for the key " + l_sKey + ".");
			}
			return Result.Success;
		}

		public static Result LoadLocalString(out string p_sText, object p_oOwner, string p_sID, string[] p_Args)
		{
			p_sText = NullDefault.StringDefault;
			Result l_oResult = LoadLocalString(ref p_sText, p_oOwner, p_sID);
			if (l_oResult.IsSuccess && p_Args.Length > 0) p_sText = string.Format(p_sText, p_Args);
			return l_oResult;
		}
	}
}
