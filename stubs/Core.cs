// Stand-in of the maker's Welririx framework (Welririx.Core), which can't be had: only the members the applets call.
using System;
using System.Collections.Generic;

namespace Welririx.Core
{
	public enum ResultSeverity { Error, Critical }

	/// <summary>
	/// The outcome of an operation: += combines; it fails once an Error or Critical is in it.
	/// </summary>
	public class Result
	{
		private readonly List<string> m_Messages = new List<string>();
		private bool m_bFailed;
		private bool m_bNoDataFound;

		public static Result Success { get { return new Result(); } }

		/// <summary>A load that found no row: a success flagged IsNoDataFound.</summary>
		public static Result NoDataFound { get { Result l_oResult = new Result(); l_oResult.m_bNoDataFound = true; return l_oResult; } }

		private Result() { }

		public Result(object p_oSource, long p_lCode, ResultSeverity p_eSeverity, string p_sMessage) : this(p_oSource, p_lCode, p_eSeverity, p_sMessage, null) { }

		public Result(object p_oSource, long p_lCode, ResultSeverity p_eSeverity, string p_sMessage, Exception p_oException)
		{
			m_bFailed = true;
			string l_sSource = p_oSource == null ? "" : p_oSource.GetType().Name + ": ";
			m_Messages.Add(p_eSeverity + " " + p_lCode + " " + l_sSource + p_sMessage + (p_oException == null ? "" : " (" + p_oException.Message + ")"));
		}

		public bool IsSuccess { get { return !m_bFailed; } }

		public bool IsNoDataFound { get { return m_bNoDataFound; } }

		public IList<string> Messages { get { return m_Messages; } }

		public static Result operator +(Result p_oLeft, Result p_oRight)
		{
			Result l_oResult = new Result();
			foreach (Result l_oPart in new[] { p_oLeft, p_oRight })
			{
				if (l_oPart == null) continue;
				l_oResult.m_bFailed |= l_oPart.m_bFailed;
				l_oResult.m_bNoDataFound |= l_oPart.m_bNoDataFound;
				l_oResult.m_Messages.AddRange(l_oPart.m_Messages);
			}
			return l_oResult;
		}
	}

	public static class NullDefault
	{
		public const string StringDefault = "";
		public const int IntDefault = 0;
		public const bool BoolDefault = false;
		public static readonly DateTime DateTimeDefault = DateTime.MinValue;
	}

	public static class Converter
	{
		public static int CastToInt(object p_oValue)
		{
			if (p_oValue == null || p_oValue is DBNull || Convert.ToString(p_oValue).Trim().Length == 0) return NullDefault.IntDefault;
			return Convert.ToInt32(p_oValue);
		}

		public static string CastToString(object p_oValue)
		{
			return p_oValue == null || p_oValue is DBNull ? NullDefault.StringDefault : Convert.ToString(p_oValue);
		}
	}
}
