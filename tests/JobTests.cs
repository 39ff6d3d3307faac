/*
 * Drives each job of Installments Setup end to end. Every test starts from the applet that
 * InstallmentsTest opens on an empty SQLite file, sends the user's lines through Do, then checks
 * the screen text and counts rows in the database directly. The asserts read node paths as
 * ROOTNODE.<group key>.<scheme key>.<plan key>: after CreateGoldSetup, GOLD is 1, Q4 is 1.1, and
 * P1 and P2 are 1.1.1 and 1.1.2. Tests that need a saved schedule call SaveScheduleOfPlan1 after
 * CreateGoldSetup, because that schedule belongs to plan 1 of Q4.
 */
using Xunit;

namespace Welririx.Billing.Tests
{
	/// <summary>One test a job of Installments Setup, through the applets as the host serves them.</summary>
	public class JobTests : InstallmentsTest
	{
		/// <summary>
		/// On a fresh file the tree holds only the root, and the root offers just the rule that
		/// creates a group.
		/// </summary>
		[Fact]
		public void OpenShowsTheRootWithCreateGroup()
		{
			Assert.Contains("ROOTNODE \"Installment Groups\" [OnClickInstallmentGroup]", Screen);
		}

		[Fact]
		public void BrowseExpandsGroupsSchemesAndPlans()
		{
			CreateGoldSetup();
			// clear leaves only the bare root, as the search test shows, so each OnClickChildNode
			// opens one more level; a trailing + in the asserts marks a node that has children.
			Do("clear", "rule OnClickChildNode ROOTNODE", "rule OnClickChildNode ROOTNODE.1", "rule OnClickChildNode ROOTNODE.1.1");
			Assert.Contains("ROOTNODE.1 \"GOLD\" +", Screen);
			Assert.Contains("ROOTNODE.1.1 \"Q4\" +", Screen);
			// The assert ends at a comma because the P2 node offers more rules after these two.
			Assert.Contains("ROOTNODE.1.1.2 \"P2\" [OnClickModifyInstallmentPlan, OnDeleteInstallmentPlan,", Screen);
		}

		[Fact]
		public void ShowGroupAndPlanReadOnly()
		{
			CreateGoldSetup();
			// OnClickNode shows an item without editing it: its inputs are disabled, and the label
			// names the group saved with the default flag.
			Do("rule OnClickNode ROOTNODE.1");
			Assert.Contains("EditBox ebInstallmentGroupName = \"GOLD\" (disabled)", Screen);
			Assert.Contains("Label lblDefaultGroup = \"Current default group: GOLD\"", Screen);
			// For a plan node the scheme is shown with only that plan in its grid, so P2 appears
			// as row 1 and P1 is absent.
			Do("rule OnClickNode ROOTNODE.1.1.2");
			Assert.Contains("DropDownBox ddlFrequency = \"Quarterly\" (disabled)", Screen);
			Assert.Contains("Grid gdInstallmentPlans (read-only)", Screen);
			Assert.Contains("1 | P2 | Second | B", Screen);
			Assert.DoesNotContain("P1 | First", Screen);
		}

		[Fact]
		public void SearchShowsWhatMatchesAndClearRestores()
		{
			CreateGoldSetup();
			CreateGroup("SILVER", "Fee");
			// The keyword p2 matches only the plan, so P2's node is listed and SILVER, with
			// nothing that matches, is not.
			Do("set ebSearchKeyword p2", "rule OnClickSearchKeyword");
			Assert.Contains("ROOTNODE.1.1.2 \"P2\"", Screen);
			Assert.DoesNotContain("SILVER", Screen);
			// clear empties the keyword and takes the tree back to the bare root, so GOLD is no
			// longer listed.
			Do("clear");
			Assert.Contains("EditBox ebSearchKeyword = \"\"", Screen);
			Assert.DoesNotContain("GOLD", Screen);
		}

		[Fact]
		public void CreateGroupSavesItAndShowsItsNode()
		{
			Do("rule OnClickInstallmentGroup ROOTNODE");
			Assert.Contains("applet InstallmentsModifyGroupApplet \"Create Installment Group\"", Screen);
			// The count below expects Account to be stored as GroupType 5 and the ticked default
			// box as DefaultGroupFlag 1.
			Do("set ebInstallmentGroupName GOLD", "set ebInstallmentDesc Gold", "set ddlInstallmentPlanType Account", "set chk true", "rule OnSaveInstallmentGroup");
			Assert.Contains("ROOTNODE.1 \"GOLD\" [OnClickEditInstallmentGroup", Screen);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentGroup WHERE GroupCode = 'GOLD' AND Description = 'Gold' AND GroupType = 5 AND DefaultGroupFlag = 1"));
		}

		[Fact]
		public void ModifyGroupSavesItsChanges()
		{
			CreateGroup("GOLD", "Fee");
			// The edit dialog opens filled from the saved group; the renamed group keeps node key
			// 1, and All is stored as GroupType 2.
			Do("rule OnClickEditInstallmentGroup ROOTNODE.1");
			Assert.Contains("EditBox ebInstallmentGroupName = \"GOLD\"", Screen);
			Do("set ebInstallmentGroupName PLATINUM", "set ddlInstallmentPlanType All", "rule OnSaveInstallmentGroup");
			Assert.Contains("ROOTNODE.1 \"PLATINUM\"", Screen);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentGroup WHERE GroupCode = 'PLATINUM' AND GroupType = 2"));
		}

		[Fact]
		public void RemoveGroupAsksThenDeletesItWithAllUnderIt()
		{
			CreateGoldSetup();
			SaveScheduleOfPlan1();
			// The first request is answered No and must leave the group in place. The second,
			// answered Yes, must remove the group together with Q4, P1, P2 and the eight schedule
			// rows of P1, so the four counts add up to zero.
			Do("rule OnClickDeleteInstallmentGroup ROOTNODE.1");
			Assert.Contains("message box (YesNoCancel): Remove this installment group", Screen);
			Do("answer No");
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentGroup"));
			Do("rule OnClickDeleteInstallmentGroup ROOTNODE.1", "answer Yes");
			Assert.Equal(0, Count("SELECT (SELECT COUNT(*) FROM InstallmentGroup) + (SELECT COUNT(*) FROM InstallmentScheme) + (SELECT COUNT(*) FROM InstallmentPlan) + (SELECT COUNT(*) FROM InstallmentPlanBillSchedule)"));
			Assert.DoesNotContain("GOLD", Screen);
		}

		[Fact]
		public void CreateSchemeSavesItWithItsPlans()
		{
			CreateGroup("GOLD", "BillingCycle");
			// Grid rows are numbered as they are added: P3 becomes row 3 and is deleted again
			// before saving, and row 2 (P2) gets its description, so only P1 and P2 are saved.
			Do("rule OnClickInstallmentScheme ROOTNODE.1", "set ebInstallmentScheme Q4", "set ddlFrequency Quarterly", "set ebnoOfInstallment 2",
				"grid add gdInstallmentPlans gcPlanCode=P1 gcBillingCycle=A", "rule OnClickADDInstallmentPlan",
				"grid add gdInstallmentPlans gcPlanCode=P2 gcBillingCycle=B", "rule OnClickADDInstallmentPlan",
				"grid update gdInstallmentPlans 2 gcPlanDescription=Second", "rule OnClickUpdateInstallmentPlan",
				"grid add gdInstallmentPlans gcPlanCode=P3 gcBillingCycle=C", "rule OnClickADDInstallmentPlan",
				"grid delete gdInstallmentPlans 3", "rule OnClickDeleteInstallmentPlan", "rule OnSaveInstallmentScheme");
			Assert.Contains("ROOTNODE.1.1 \"Q4\" +", Screen);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentScheme WHERE SchemeCode = 'Q4' AND BillFrequency = 2 AND NoOfInstallments = 2"));
			// P1 has no description, so 'P1A' matches only if its Description is stored as an
			// empty text, because in SQLite || with NULL gives NULL.
			Assert.Equal(2, Count("SELECT COUNT(*) FROM InstallmentPlan WHERE PlanCode || BillingCycle || Description IN ('P1A', 'P2BSecond')"));
			Assert.Equal(2, Count("SELECT COUNT(*) FROM InstallmentPlan"));
		}

		[Fact]
		public void ModifySchemeUpdatesItAndDropsSchedulesWhenInstallmentsChange()
		{
			CreateGoldSetup();
			SaveScheduleOfPlan1();
			// The edit dialog lists the saved plans by their keys, so P2 is row 2.
			Do("rule OnClickEditInstallmentScheme ROOTNODE.1.1");
			Assert.Contains("2 | P2 | Second | B", Screen);
			// Changing only the description keeps the eight schedule rows of plan 1 (4 quarterly
			// bills times 2 installments).
			Do("set ebInstallmentdescription Quarters", "rule OnSaveInstallmentScheme");
			Assert.Equal(8, Count("SELECT COUNT(*) FROM InstallmentPlanBillSchedule"));
			// Raising the installment count from 2 to 3 drops every schedule row, while the
			// description saved before stays.
			Do("rule OnClickEditInstallmentScheme ROOTNODE.1.1", "set ebnoOfInstallment 3", "rule OnSaveInstallmentScheme");
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentScheme WHERE Description = 'Quarters' AND NoOfInstallments = 3"));
			Assert.Equal(0, Count("SELECT COUNT(*) FROM InstallmentPlanBillSchedule"));
		}

		[Fact]
		public void RemoveSchemeDeletesItWithItsPlans()
		{
			CreateGoldSetup();
			CreateScheme(1, "H2", "SemiAnnual", 1, "gcPlanCode=P3 gcBillingCycle=C");
			// Removing Q4 at 1.1 takes P1 and P2 with it; H2 keeps its key, so it stays at
			// ROOTNODE.1.2, and its P3 is the only plan left.
			Do("rule OnClickDeleteInstallmentScheme ROOTNODE.1.1", "answer Yes");
			Assert.Contains("ROOTNODE.1.2 \"H2\"", Screen);
			Assert.DoesNotContain("\"Q4\"", Screen);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentPlan"));
		}

		[Fact]
		public void ModifyPlanSavesIt()
		{
			CreateGoldSetup();
			// Modifying a plan opens the scheme dialog with the scheme fields disabled and only
			// that plan in the grid, as row 1.
			Do("rule OnClickModifyInstallmentPlan ROOTNODE.1.1.2");
			Assert.Contains("EditBox ebInstallmentScheme = \"Q4\" (disabled)", Screen);
			Do("grid update gdInstallmentPlans 1 gcPlanDescription=Renamed", "rule OnClickUpdateInstallmentPlan", "rule OnSaveInstallmentScheme");
			// Both saves update P2 in place: the key stays 2 after the description change and
			// again after the code and billing cycle change, and no second scheme is written.
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentPlan WHERE InstallmentPlanKey = 2 AND PlanCode = 'P2' AND Description = 'Renamed'"));
			Do("rule OnClickModifyInstallmentPlan ROOTNODE.1.1.2", "grid update gdInstallmentPlans 1 gcPlanCode=P2B gcBillingCycle=C", "rule OnClickUpdateInstallmentPlan", "rule OnSaveInstallmentScheme");
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentPlan WHERE InstallmentPlanKey = 2 AND PlanCode = 'P2B' AND BillingCycle = 'C'"));
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentScheme"));
		}

		[Fact]
		public void RemovePlanDeletesItWithItsSchedule()
		{
			CreateGoldSetup();
			SaveScheduleOfPlan1();
			// The scheme is expanded first to put plan node 1.1.1 on screen. Removing plan 1 must
			// take its eight schedule rows with it, and Q4 still shows + for P2.
			Do("rule OnClickChildNode ROOTNODE.1.1", "rule OnDeleteInstallmentPlan ROOTNODE.1.1.1", "answer Yes");
			Assert.Equal(0, Count("SELECT COUNT(*) FROM InstallmentPlan WHERE InstallmentPlanKey = 1"));
			Assert.Equal(0, Count("SELECT COUNT(*) FROM InstallmentPlanBillSchedule"));
			Assert.Contains("ROOTNODE.1.1 \"Q4\" +", Screen);
		}

		[Fact]
		public void CyclicScheduleMovesWeekendsToMondayAndSaves()
		{
			CreateGoldSetup();
			// Loading for Q4 gives one grid, InstallmentScheme.1.4.2, with columns for each bill
			// and each later installment: gcBill1, gcInstallment12, gcBill2 and so on.
			Do("rule OnClickInstallmentSchedule ROOTNODE.1.1", "rule OnClickScheduleLoad");
			Assert.Contains("Grid InstallmentScheme.1.4.2: gcPlanKey | gcPlanCode | gcBillingCycle | gcAccountClass | gcBill1 | gcInstallment12 | gcBill2", Screen);
			// 02/13/2027 is a Saturday, so the grid shows 02/15/2027, the Monday after it;
			// 05/14/2027 is a Friday and stays as entered.
			Do(m_SCHEDULEQ4Plan1);
			Assert.Contains("1 | P1 | A |  | 01/15/2027 | 02/15/2027 | 04/15/2027 | 05/14/2027 |", Screen);
			Do("rule OnSaveInstallmentSchedule");
			// Saving writes 4 bills times 2 installments, which is 8 rows, and the moved date is
			// stored as 2027-02-15 for bill 1, installment 2.
			Assert.Equal(8, Count("SELECT COUNT(*) FROM InstallmentPlanBillSchedule WHERE InstallmentPlanKey = 1"));
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentPlanBillSchedule WHERE BillSequence = 1 AND InstallmentSequence = 2 AND IssueDate = '2027-02-15'"));
			// Opening the schedule from plan node 1.1.1 and loading it again reads the saved,
			// moved date back.
			Do("rule OnClickInstallmentSchedule ROOTNODE.1.1.1", "rule OnClickScheduleLoad");
			Assert.Contains("1 | P1 | A |  | 01/15/2027 | 02/15/2027 |", Screen);
		}

		[Fact]
		public void ViewScheduleShowsBillsAndInstallmentsByMonth()
		{
			CreateGoldSetup();
			SaveScheduleOfPlan1();
			// The view starts at 12/01/2026, so the month columns run gsMonth12, gsMonth1 and on.
			// In P1's row, B1 falls under January and I2 under February, matching 01/15/2027 and
			// 02/15/2027, and the pattern repeats each quarter; P2 has no schedule, so its months
			// are empty.
			Do("rule OnClickInstallmentViewSchedule ROOTNODE.1", "set ebInstallmentYearlyScheduledate 12/01/2026", "rule OnClickScheduleLoad");
			Assert.Contains("NavigationBar nbInstallmentSchedule [Load=OnClickScheduleLoad]", Screen);
			Assert.Contains("gcPlanCode | gcBillingCycle | gcAccountClass | gsMonth12 | gsMonth1 | gsMonth2 | gsMonth3 | gsMonth4", Screen);
			Assert.Contains("P1 | A |  |  | B1 | I2 |  | B2 | I2 |  | B3 | I2 |  | B4 | I2", Screen);
			Assert.Contains("P2 | B |  |  |  |", Screen);
		}
	}
}
