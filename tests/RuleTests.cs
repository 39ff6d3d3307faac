/*
 * Checks the rules that the jobs rest on, each test from a fresh database: required codes, codes
 * unique regardless of case, the single default group, limits tied to the group type and the bill
 * frequency, duplicate plans, the order of schedule dates, and search matching. Plans are checked
 * for duplicates both against saved plans and among the rows of one dialog. A refusal is asserted
 * by the text the applet shows, either a ! after the field or a message box with its kind, and
 * database counts confirm that nothing refused was written.
 */
using Xunit;

namespace Welririx.Billing.Tests
{
	/// <summary>The rules the jobs rest on: group, scheme, plan and schedule checks, and search matching.</summary>
	public class RuleTests : InstallmentsTest
	{
		#region Groups
		[Fact]
		public void GroupCodeIsRequiredAndUniqueIgnoringCase()
		{
			// Saving an empty dialog marks the name field as required; cancel closes the dialog
			// before the next group is made.
			Do("rule OnClickInstallmentGroup ROOTNODE", "rule OnSaveInstallmentGroup");
			Assert.Contains("ebInstallmentGroupName = \"\" ! A value is required.", Screen);
			Do("cancel");
			CreateGroup("GOLD", "Fee");
			// gold clashes with the saved GOLD although the case differs, and focus is put on the
			// name field.
			Do("rule OnClickInstallmentGroup ROOTNODE", "set ebInstallmentGroupName gold", "rule OnSaveInstallmentGroup");
			Assert.Contains("focus ebInstallmentGroupName", Screen);
			Assert.Contains("ebInstallmentGroupName = \"gold\" ! An installment group with this name already exists.", Screen);
			// With the name changed to SILVER the same dialog saves, as key 2; renaming SILVER to
			// Gold in an edit is refused the same way, so SILVER stays.
			Do("set ebInstallmentGroupName SILVER", "rule OnSaveInstallmentGroup");
			Do("rule OnClickEditInstallmentGroup ROOTNODE.2", "set ebInstallmentGroupName Gold", "rule OnSaveInstallmentGroup");
			Assert.Contains("An installment group with this name already exists.", Screen);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentGroup WHERE GroupCode = 'SILVER'"));
		}

		[Fact]
		public void ANewDefaultGroupReplacesTheOldOne()
		{
			// Both groups are saved with the default box ticked; the second save clears GOLD's
			// flag, so only SILVER is the default.
			CreateGroup("GOLD", "Fee", true);
			CreateGroup("SILVER", "Fee", true);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentGroup WHERE DefaultGroupFlag = 1 AND GroupCode = 'SILVER'"));
			Assert.Equal(0, Count("SELECT COUNT(*) FROM InstallmentGroup WHERE DefaultGroupFlag = 1 AND GroupCode = 'GOLD'"));
			Do("rule OnClickEditInstallmentGroup ROOTNODE.1");
			Assert.Contains("Label lblDefaultGroup = \"Current default group: SILVER\"", Screen);
		}

		[Fact]
		public void FeeGroupKeepsOneSchemeAndTypeStaysWhilePlansExist()
		{
			CreateGoldSetup();
			// GOLD is a BillingCycle group whose scheme has plans, so changing its type is refused
			// and GroupType stays 3.
			Do("rule OnClickEditInstallmentGroup ROOTNODE.1", "set ddlInstallmentPlanType Account", "rule OnSaveInstallmentGroup");
			Assert.Contains("message box (Warning): The group type cannot change while its schemes have installment plans.", Screen);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentGroup WHERE GroupCode = 'GOLD' AND GroupType = 3"));
			Do("cancel");
			CreateGroup("SILVER", "Fee");
			CreateScheme(2, "FEE1", "OneTime", 0);
			CreateScheme(2, "FEE2", "OneTime", 0);
			// Saving SILVER, a Fee group with two schemes, is refused, and its ticked box does not
			// take the default from GOLD. After the type changes to All, the same dialog saves.
			Do("rule OnClickEditInstallmentGroup ROOTNODE.2", "set chk true", "rule OnSaveInstallmentGroup");
			Assert.Contains("message box (Warning): A Fee installment group can have only one installment scheme.", Screen);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentGroup WHERE DefaultGroupFlag = 1 AND GroupCode = 'GOLD'"));
			Do("set ddlInstallmentPlanType All", "rule OnSaveInstallmentGroup");
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentGroup WHERE GroupCode = 'SILVER' AND GroupType = 2"));
		}

		[Fact]
		public void PercentageGroupTakesOneScheme()
		{
			CreateGroup("PCT", "Percentage");
			// Once the group has a scheme, a request for another is refused at once, and the main
			// applet stays on screen.
			CreateScheme(1, "S1", "Monthly", 1);
			Do("rule OnClickInstallmentScheme ROOTNODE.1");
			Assert.Contains("message box (OK): A Percentage installment group can have only one installment scheme.", Screen);
			Assert.Contains("applet ManageInstallmentsApplet", Screen);
		}

		[Fact]
		public void ScheduleNeedsASchemeOrPlan()
		{
			CreateGroup("GOLD", "Fee");
			// A group with no scheme cannot open a schedule, and a scheme with no plans cannot
			// open a schedule view.
			Do("rule OnClickInstallmentSchedule ROOTNODE.1");
			Assert.Contains("There is no installment scheme or plan to create a schedule for.", Screen);
			CreateScheme(1, "S1", "Monthly", 1);
			Do("rule OnClickInstallmentViewSchedule ROOTNODE.1.1");
			Assert.Contains("There is no installment scheme or plan to view a schedule for.", Screen);
		}
		#endregion

		#region Schemes and plans
		/// <summary>
		/// For each frequency the largest allowed count saves and one more is refused on the field,
		/// e.g. Quarterly refuses 4 and saves 3.
		/// </summary>
		[Theory]
		[InlineData("Monthly", 12)]
		[InlineData("OneTime", 12)]
		[InlineData("Quarterly", 3)]
		[InlineData("SemiAnnual", 5)]
		[InlineData("Triannual", 4)]
		public void InstallmentsPerFrequencyHaveALimit(string p_sFrequency, int p_iLargest)
		{
			CreateGroup("GOLD", "Fee");
			Do("rule OnClickInstallmentScheme ROOTNODE.1", "set ebInstallmentScheme S1", "set ddlFrequency " + p_sFrequency,
				"set ebnoOfInstallment " + (p_iLargest + 1), "rule OnSaveInstallmentScheme");
			Assert.Contains("ebnoOfInstallment = \"" + (p_iLargest + 1) + "\" ! The number of installments is too large for the bill frequency.", Screen);
			// The same dialog saves once the count is lowered, so a refusal keeps the dialog open
			// with its entries.
			Do("set ebnoOfInstallment " + p_iLargest, "rule OnSaveInstallmentScheme");
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentScheme WHERE NoOfInstallments = " + p_iLargest));
		}

		[Fact]
		public void AnnualSchemesAreRefused()
		{
			CreateGroup("GOLD", "Fee");
			// Annual is refused on the frequency field, and no scheme row is written.
			Do("rule OnClickInstallmentScheme ROOTNODE.1", "set ebInstallmentScheme S1", "set ddlFrequency Annual", "set ebnoOfInstallment 1", "rule OnSaveInstallmentScheme");
			Assert.Contains("ddlFrequency = \"Annual\" ! This bill frequency cannot have installments.", Screen);
			Assert.Equal(0, Count("SELECT COUNT(*) FROM InstallmentScheme"));
		}

		[Fact]
		public void SchemeCodeIsUniqueIgnoringCase()
		{
			CreateGoldSetup();
			CreateScheme(1, "H2", "SemiAnnual", 1);
			// The new q4 clashes with the saved Q4 although the case differs.
			Do("rule OnClickInstallmentScheme ROOTNODE.1", "set ebInstallmentScheme q4", "set ebnoOfInstallment 0", "rule OnSaveInstallmentScheme");
			Assert.Contains("ebInstallmentScheme = \"q4\" ! An installment scheme with this name already exists.", Screen);
			// Renaming H2 (node 1.2) to Q4 in an edit is refused as well, and H2 keeps its code.
			Do("cancel", "rule OnClickEditInstallmentScheme ROOTNODE.1.2", "set ebInstallmentScheme Q4", "rule OnSaveInstallmentScheme");
			Assert.Contains("An installment scheme with this name already exists.", Screen);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentScheme WHERE SchemeCode = 'H2'"));
		}

		[Fact]
		public void PlanCodeIsUniqueAcrossSchemes()
		{
			CreateGoldSetup();
			// p1 in a new scheme clashes with P1 of Q4, so plan codes are checked across schemes
			// and regardless of case, and the refused row is left out of the grid.
			Do("rule OnClickInstallmentScheme ROOTNODE.1", "grid add gdInstallmentPlans gcPlanCode=p1 gcBillingCycle=C", "rule OnClickADDInstallmentPlan");
			Assert.Contains("message box (OK): An installment plan with this name already exists.", Screen);
			Assert.DoesNotContain("| p1 |", Screen);
			Do("cancel");
			CreateScheme(1, "H2", "SemiAnnual", 1, "gcPlanCode=P3 gcBillingCycle=C");
			// In the edit of H2, P1 clashes with Q4's plan and p3 clashes with H2's own P3; the
			// save afterwards leaves only P1, P2 and P3.
			Do("rule OnClickEditInstallmentScheme ROOTNODE.1.2", "grid add gdInstallmentPlans gcPlanCode=P1 gcBillingCycle=D", "rule OnClickADDInstallmentPlan");
			Assert.Contains("An installment plan with this name already exists.", Screen);
			Do("grid add gdInstallmentPlans gcPlanCode=p3 gcBillingCycle=E", "rule OnClickADDInstallmentPlan");
			Assert.Contains("An installment plan with this name already exists.", Screen);
			Do("rule OnSaveInstallmentScheme");
			Assert.Equal(3, Count("SELECT COUNT(*) FROM InstallmentPlan"));
		}

		[Fact]
		public void PlansOfASchemeHaveDifferentBillingCycles()
		{
			CreateGoldSetup();
			// Billing cycle a equals P1's A when case is ignored, so the new plan is refused;
			// moving P2 to cycle A in a plan edit is refused too, and P2 keeps B.
			Do("rule OnClickEditInstallmentScheme ROOTNODE.1.1", "grid add gdInstallmentPlans gcPlanCode=P3 gcBillingCycle=a", "rule OnClickADDInstallmentPlan");
			Assert.Contains("message box (OK): Another installment plan has the same billing cycle and account class.", Screen);
			Do("cancel", "rule OnClickModifyInstallmentPlan ROOTNODE.1.1.2", "grid update gdInstallmentPlans 1 gcBillingCycle=A", "rule OnClickUpdateInstallmentPlan");
			Assert.Contains("Another installment plan has the same billing cycle and account class.", Screen);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentPlan WHERE PlanCode = 'P2' AND BillingCycle = 'B'"));
		}

		[Fact]
		public void PlansOfOneDialogAreCheckedAmongThemselves()
		{
			CreateGroup("BC", "BillingCycle");
			CreateGroup("AC", "AccountClass");
			// X9 entered twice in the same unsaved dialog is refused, so the check also covers
			// rows not yet saved, and Z2 never reaches the grid.
			Do("rule OnClickInstallmentScheme ROOTNODE.1", "set ebInstallmentScheme S1", "set ddlFrequency Quarterly", "set ebnoOfInstallment 2",
				"grid add gdInstallmentPlans gcPlanCode=X9 gcBillingCycle=Z1", "rule OnClickADDInstallmentPlan",
				"grid add gdInstallmentPlans gcPlanCode=X9 gcBillingCycle=Z2", "rule OnClickADDInstallmentPlan");
			Assert.Contains("message box (OK): An installment plan with this name already exists.", Screen);
			Assert.DoesNotContain("Z2", Screen);
			// Rows keep the numbers they got when added: X9 is 1, P1 is 2 and P2 is 3. After row 3
			// is deleted, P3 becomes row 4 and gets its description through row 4, so X9, P1 and
			// P3 are saved.
			Do("grid add gdInstallmentPlans gcPlanCode=P1 gcBillingCycle=A", "rule OnClickADDInstallmentPlan",
				"grid add gdInstallmentPlans gcPlanCode=P2 gcBillingCycle=B", "rule OnClickADDInstallmentPlan",
				"grid delete gdInstallmentPlans 3", "rule OnClickDeleteInstallmentPlan",
				"grid add gdInstallmentPlans gcPlanCode=P3 gcBillingCycle=C", "rule OnClickADDInstallmentPlan",
				"grid update gdInstallmentPlans 4 gcPlanDescription=Third", "rule OnClickUpdateInstallmentPlan", "rule OnSaveInstallmentScheme");
			Assert.Equal(3, Count("SELECT COUNT(*) FROM InstallmentPlan"));
			Assert.Equal(1, Count("SELECT COUNT(*) FROM InstallmentPlan WHERE PlanCode = 'P3' AND Description = 'Third'"));
			// In the AccountClass group AC, two plans with account class COM clash under the same
			// message that covers billing cycles.
			Do("rule OnClickInstallmentScheme ROOTNODE.2", "grid add gdInstallmentPlans gcPlanCode=R2 gcAccountClass=COM", "rule OnClickADDInstallmentPlan",
				"grid add gdInstallmentPlans gcPlanCode=R3 gcAccountClass=COM", "rule OnClickADDInstallmentPlan");
			Assert.Contains("message box (OK): Another installment plan has the same billing cycle and account class.", Screen);
		}

		[Fact]
		public void AllGroupSchemeTakesOnePlan()
		{
			CreateGroup("ALL", "All");
			// The plans get only a code; the second is refused because a scheme under an All group
			// takes one plan.
			Do("rule OnClickInstallmentScheme ROOTNODE.1", "grid add gdInstallmentPlans gcPlanCode=P1", "rule OnClickADDInstallmentPlan",
				"grid add gdInstallmentPlans gcPlanCode=P2", "rule OnClickADDInstallmentPlan");
			Assert.Contains("message box (OK): An installment scheme of an All group can have only one installment plan.", Screen);
		}

		/// <summary>
		/// The plan grid's columns after gcPlanCode follow the group type; each expected list ends
		/// with a line break, so no further column may follow it.
		/// </summary>
		[Theory]
		[InlineData("BillingCycle", "gcPlanDescription | gcBillingCycle\n")]
		[InlineData("AccountClass", "gcPlanDescription | gcAccountClass\n")]
		[InlineData("Account", "gcPlanDescription | gcBillingCycle | gcAccountClass\n")]
		[InlineData("All", "gcPlanDescription\n")]
		public void PlanGridAsksForWhatTheGroupTypeTellsPlansBy(string p_sGroupType, string p_sColumns)
		{
			CreateGroup("GOLD", p_sGroupType);
			Do("rule OnClickInstallmentScheme ROOTNODE.1");
			Assert.Contains("Grid gdInstallmentPlans: gcInstallmentPlanSearchKey | gcPlanCode | " + p_sColumns, Screen);
		}
		#endregion

		#region Schedules
		[Fact]
		public void EachSchemeGetsTheBillsOfItsFrequency()
		{
			// The four schemes get keys 1 to 4. Each grid name joins the scheme key, the
			// frequency's bill count (12, 2, 3 or 4) and the installment count, so Q, with 1
			// installment, gives InstallmentScheme.4.4.1.
			CreateGroup("GOLD", "BillingCycle");
			CreateScheme(1, "M", "Monthly", 1, "gcPlanCode=P1 gcBillingCycle=A");
			CreateScheme(1, "H", "SemiAnnual", 2, "gcPlanCode=P2 gcBillingCycle=A");
			CreateScheme(1, "T", "Triannual", 3, "gcPlanCode=P3 gcBillingCycle=A");
			CreateScheme(1, "Q", "Quarterly", 1, "gcPlanCode=P4 gcBillingCycle=A");
			Do("rule OnClickInstallmentSchedule ROOTNODE.1", "rule OnClickScheduleLoad");
			Assert.Contains("Grid InstallmentScheme.1.12.1:", Screen);
			Assert.Contains("Grid InstallmentScheme.2.2.2:", Screen);
			Assert.Contains("Grid InstallmentScheme.3.3.3:", Screen);
			Assert.Contains("Grid InstallmentScheme.4.4.1:", Screen);
		}

		/// <summary>
		/// Each case appends one date to the valid schedule line: 01/10/2027 is before the first
		/// bill of 01/15/2027, and 01/20/2027 falls in that bill's month. 02/15/2028 moves bill 4
		/// more than a year past the first bill and past installment 4's date of 11/15/2027.
		/// </summary>
		[Theory]
		[InlineData("gcInstallment12=01/10/2027")]
		[InlineData("gcInstallment12=01/20/2027")]
		[InlineData("gcBill4=02/15/2028")]
		public void ScheduleDatesGoForwardInOtherMonthsWithinAYear(string p_sWrongDate)
		{
			CreateGoldSetup();
			Do("rule OnClickInstallmentSchedule ROOTNODE.1.1.1", "rule OnClickScheduleLoad", m_SCHEDULEQ4Plan1 + " " + p_sWrongDate);
			Assert.Contains("message box (Information): Each bill and installment date must be later than the one before", Screen);
			// After the refusal, saving reports missing dates and writes no schedule row.
			Do("rule OnSaveInstallmentSchedule");
			Assert.Contains("message box (Information): Enter every bill and installment issue date of the plan.", Screen);
			Assert.Equal(0, Count("SELECT COUNT(*) FROM InstallmentPlanBillSchedule"));
		}
		#endregion

		#region Search
		[Fact]
		public void SearchMatchesGroupsSchemesAndPlansIgnoringCase()
		{
			CreateGoldSetup();
			CreateGroup("SILVER", "Fee");
			CreateScheme(2, "FEE1", "OneTime", 0);
			// silver matches only the group, so SILVER is listed with + for its scheme and GOLD is
			// hidden.
			Do("set ebSearchKeyword silver", "rule OnClickSearchKeyword");
			Assert.Contains("ROOTNODE.2 \"SILVER\" +", Screen);
			Assert.DoesNotContain("GOLD", Screen);
			// fee matches the scheme FEE1, whose key 2 follows Q4's, so its node is ROOTNODE.2.2.
			Do("set ebSearchKeyword fee", "rule OnClickSearchKeyword");
			Assert.Contains("ROOTNODE.2.2 \"FEE1\"", Screen);
			Assert.DoesNotContain("GOLD", Screen);
			// A keyword that matches nothing leaves only the root, with its create rule and no
			// node below it.
			Do("set ebSearchKeyword nothing", "rule OnClickSearchKeyword");
			Assert.Contains("ROOTNODE \"Installment Groups\" [OnClickInstallmentGroup]", Screen);
			Assert.DoesNotContain("ROOTNODE.", Screen);
		}
		#endregion
	}
}
