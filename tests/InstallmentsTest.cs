using System;
using System.IO;
using Mono.Data.Sqlite;
using Welririx.Core;
using Welririx.UI.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.Billing.Tests
{
	/// <summary>
	/// Each test opens Installments Setup through the framework's runtime, on a fresh SQLite file, and acts as the user does.
	/// </summary>
	public abstract class InstallmentsTest : IDisposable
	{
		/// <summary>
		/// Each test instance gets its own database file, so no test sees rows left by another.
		/// </summary>
		private readonly string m_sDatabase = Path.Combine(Path.GetTempPath(), "installments-" + Guid.NewGuid().ToString("N") + ".db");
		protected readonly AppletRuntime Runtime = new AppletRuntime();

		protected InstallmentsTest()
		{
			// The variable is process-wide, so the assembly attribute that turns off parallel test
			// runs keeps one test from pointing another at its file.
			Environment.SetEnvironmentVariable("INSTALLMENTS_DB", m_sDatabase);
			Assert.True(Runtime.Open(typeof(ManageInstallmentsApplet).FullName).IsSuccess);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("INSTALLMENTS_DB", null);
			File.Delete(m_sDatabase);
		}

		protected string Screen { get { return Runtime.Describe(); } }

		/// <summary>Runs the user's lines; each must succeed.</summary>
		protected void Do(params string[] p_Lines)
		{
			foreach (string l_sLine in p_Lines)
			{
				Result l_oResult = Runtime.Do(l_sLine);
				// The failure message carries the failing line and the screen as it was, since the
				// later lines never run.
				Assert.True(l_oResult.IsSuccess, l_sLine + "\n" + Screen);
			}
		}

		protected void CreateGroup(string p_sCode, string p_sType, bool p_bDefault = false)
		{
			// bool.ToString gives "True" or "False", so ToLower makes the "true" or "false" that
			// the checkbox line takes.
			Do("rule OnClickInstallmentGroup ROOTNODE", "set ebInstallmentGroupName " + p_sCode, "set ddlInstallmentPlanType " + p_sType,
				"set chk " + p_bDefault.ToString().ToLower(), "rule OnSaveInstallmentGroup");
		}

		/// <summary>Creates a scheme under a group with plans given as grid values, e.g. "gcPlanCode=P1 gcBillingCycle=A".</summary>
		protected void CreateScheme(int p_iGroupKey, string p_sCode, string p_sFrequency, int p_iInstallments, params string[] p_Plans)
		{
			// The group node is addressed by its key, e.g. ROOTNODE.1 for the first group of a
			// fresh database.
			Do("rule OnClickInstallmentScheme ROOTNODE." + p_iGroupKey, "set ebInstallmentScheme " + p_sCode,
				"set ddlFrequency " + p_sFrequency, "set ebnoOfInstallment " + p_iInstallments);
			foreach (string l_sPlan in p_Plans)
			{
				Do("grid add gdInstallmentPlans " + l_sPlan, "rule OnClickADDInstallmentPlan");
			}
			Do("rule OnSaveInstallmentScheme");
		}

		/// <summary>A quarterly scheme Q4 (2 installments) under group GOLD (BillingCycle) with plans P1 (cycle A) and P2 (cycle B).</summary>
		protected void CreateGoldSetup()
		{
			// On a fresh database GOLD gets key 1, Q4 key 1, and P1 and P2 keys 1 and 2; the node
			// paths in the tests rely on these keys.
			CreateGroup("GOLD", "BillingCycle", true);
			CreateScheme(1, "Q4", "Quarterly", 2, "gcPlanCode=P1 gcPlanDescription=First gcBillingCycle=A", "gcPlanCode=P2 gcPlanDescription=Second gcBillingCycle=B");
		}

		/// <summary>The schedule of plan 1 of scheme Q4 entered in its grid, without saving.</summary>
		protected const string m_SCHEDULEQ4Plan1 = "grid update InstallmentScheme.1.4.2 1 gcBill1=01/15/2027 gcInstallment12=02/13/2027 gcBill2=04/15/2027 "
												 + "gcInstallment22=05/14/2027 gcBill3=07/15/2027 gcInstallment32=08/16/2027 gcBill4=10/15/2027 gcInstallment42=11/15/2027";

		protected void SaveScheduleOfPlan1()
		{
			// ROOTNODE.1.1.1 is plan P1. Its grid InstallmentScheme.1.4.2 has 4 bills of 2
			// installments each, so saving stores 4 × 2 = 8 schedule rows.
			Do("rule OnClickInstallmentSchedule ROOTNODE.1.1.1", "rule OnClickScheduleLoad", m_SCHEDULEQ4Plan1, "rule OnSaveInstallmentSchedule");
		}

		protected long Count(string p_sSql)
		{
			// A new connection on each call reads what the applet has written to the same file.
			using (SqliteConnection l_oConnection = new SqliteConnection("Data Source=" + m_sDatabase))
			{
				l_oConnection.Open();
				using (SqliteCommand l_oCommand = new SqliteCommand(p_sSql, l_oConnection))
				{
					return Convert.ToInt64(l_oCommand.ExecuteScalar());
				}
			}
		}
	}
}
