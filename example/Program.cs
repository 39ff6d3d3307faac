// The host's part, and no more: serves Installments Setup to one user on the console through the
// stand-in runtime of the Welririx framework. The database is the SQLite file named by INSTALLMENTS_DB.
// Reads one step a line from standard input and prints the screen after each:
//   rule <RuleName> [nodeId] | set <controlId> <value> | grid add|update|delete <gridId> [key] col=value... |
//   answer Yes|No|Cancel|OK | cancel | clear | quit
using System;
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
				if (l_sLine.Trim().Length == 0 || l_sLine.Trim().StartsWith("#")) continue;
				Console.WriteLine("> " + l_sLine.Trim());
				l_oRuntime.Do(l_sLine);
				Console.Write(l_oRuntime.Describe());
			}
		}
	}
}
