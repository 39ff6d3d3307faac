// The host's part, and no more: serves Installments Setup to one user on the console through the
// stand-in runtime of the Welririx framework. The database is the SQLite file named by INSTALLMENTS_DB.
// Reads one step a line from standard input and prints the screen after each:
//   rule <RuleName> [nodeId] | set <controlId> <value> | grid add|update|delete <gridId> [key] col=value... |
//   answer Yes|No|Cancel|OK | cancel | clear | quit
using System;
using System.Collections.Generic;
using Welririx.UI.Web;

namespace Welririx.Billing.Example
{
	public static class Program
	{
		public static void Main()
		{
			Console.WriteLine("database " + System.IO.Path.GetFullPath(Environment.GetEnvironmentVariable("INSTALLMENTS_DB") ?? "installments.db"));
			AppletRuntime l_oRuntime = new AppletRuntime();
			l_oRuntime.Open(typeof(ManageInstallmentsApplet).FullName);
			Console.Write(l_oRuntime.Describe());
			string l_sLine;
			while ((l_sLine = Console.ReadLine()) != null && l_sLine.Trim() != "quit")
			{
				string[] l_Words = l_sLine.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (l_Words.Length == 0 || l_Words[0].StartsWith("#")) continue;
				Console.WriteLine("> " + l_sLine.Trim());
				switch (l_Words[0])
				{
					case "rule": l_oRuntime.Rule(l_Words[1], l_Words.Length > 2 ? l_Words[2] : null); break;
					case "set": l_oRuntime.Set(l_Words[1], string.Join(" ", l_Words, 2, l_Words.Length - 2)); break;
					case "grid":
						Dictionary<string, string> l_Values = new Dictionary<string, string>();
						string l_sKey = null;
						for (int i = 3; i < l_Words.Length; i++)
						{
							int l_iAt = l_Words[i].IndexOf('=');
							if (l_iAt < 0) l_sKey = l_Words[i]; else l_Values[l_Words[i].Substring(0, l_iAt)] = l_Words[i].Substring(l_iAt + 1);
						}
						l_oRuntime.EditGrid(l_Words[1], l_Words[2], l_sKey, l_Values);
						break;
					case "answer": l_oRuntime.Answer(l_Words[1]); break;
					case "cancel": l_oRuntime.Cancel(); break;
					case "clear": l_oRuntime.Clear(); break;
					default: Console.WriteLine("unknown step: " + l_Words[0]); continue;
				}
				Console.Write(l_oRuntime.Describe());
			}
		}
	}
}
