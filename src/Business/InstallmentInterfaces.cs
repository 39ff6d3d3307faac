namespace Welririx.Billing
{
	using System;
	using System.Collections;
	using System.Data;
	using Welririx.Core;

	#region Enumerations
	/// <summary>
	/// What the plans of an installment group are told apart by.
	/// </summary>
	public enum GroupType
	{
		Percentage,
		Fee,
		All,
		BillingCycle,
		AccountClass,
		Account
	}

	/// <summary>
	/// How often a scheme bills. Each value has two names: the modify scheme applet uses one set,
	/// the schedule applet the other.
	/// </summary>
	public enum FixedChargesFrequency
	{
		None = 0,
		OneTime = None,
		Monthly,
		Quarterly,
		Quarter = Quarterly,
		SemiAnnual,
		Semi = SemiAnnual,
		Triannual,
		Twice = Triannual,
		Annual,
		Yearly = Annual
	}
	#endregion

	#region BillingCycle / AccountClass
	/// <summary>
	/// The billing cycle of an installment plan, as entered by the user.
	/// </summary>
	public class BillingCycle
	{
		/// <summary>
		/// Billing cycle code.
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public BillingCycle()
		{
			Code = NullDefault.StringDefault;
		}
	}

	/// <summary>
	/// The account class of an installment plan, as entered by the user.
	/// </summary>
	public class AccountClass
	{
		/// <summary>
		/// Account class code.
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public AccountClass()
		{
			Code = NullDefault.StringDefault;
		}
	}
	#endregion

	#region IInstallmentGroup / IInstallmentGroupCollection
	/// <summary>
	/// An installment group: the top of the installment setup.
	/// </summary>
	public interface IInstallmentGroup
	{
		/// <summary>Key of the group.</summary>
		int InstallmentGroupKey { get; set; }

		/// <summary>Code (name) of the group.</summary>
		string GroupCode { get; }

		/// <summary>Type of the group.</summary>
		GroupType GroupType { get; }

		/// <summary>True for the default group.</summary>
		bool DefaultGroupFlag { get; set; }

		/// <summary>The schemes of the group.</summary>
		IInstallmentSchemeCollection InstallmentSchemes { get; }

		/// <summary>Loads the group by InstallmentGroupKey.</summary>
		Result LoadByKey();

		/// <summary>Inserts the group and sets its key.</summary>
		Result Add();

		/// <summary>Saves the group.</summary>
		Result Update();

		/// <summary>Deletes the group with its schemes, plans and schedules.</summary>
		Result Delete();

		/// <summary>Empties the group.</summary>
		Result Clear();

		/// <summary>True when the property changed since the group was loaded.</summary>
		bool IsDirty(string p_sPropertyName);

		/// <summary>Counts the other groups that have the code, ignoring case.</summary>
		Result GetGroupCount(int p_iInstallmentGroupKey, string p_sGroupCode, ref int p_iCount);
	}

	/// <summary>
	/// A list of installment groups.
	/// </summary>
	public interface IInstallmentGroupCollection : IEnumerable
	{
		/// <summary>Number of groups.</summary>
		int Count { get; }

		/// <summary>Loads all groups.</summary>
		Result Load();

		/// <summary>Loads the groups whose code or description contains the keyword.</summary>
		Result LoadInstallmentGroup(string p_sKeyword);

		/// <summary>Loads the groups of the given keys.</summary>
		Result LoadInstallmentGroup(ArrayList p_arrInstallmentGroupKeys);

		/// <summary>Empties the list.</summary>
		Result Clear();
	}
	#endregion

	#region IInstallmentScheme / IInstallmentSchemeCollection
	/// <summary>
	/// An installment scheme of a group.
	/// </summary>
	public interface IInstallmentScheme
	{
		/// <summary>Key of the scheme.</summary>
		int InstallmentSchemeKey { get; set; }

		/// <summary>Code (name) of the scheme.</summary>
		string SchemeCode { get; set; }

		/// <summary>Description of the scheme.</summary>
		string Description { get; }

		/// <summary>Bill frequency of the scheme.</summary>
		FixedChargesFrequency BillFrequency { get; }

		/// <summary>Number of installments of each bill.</summary>
		int NoOfInstallments { get; }

		/// <summary>The group of the scheme; never null.</summary>
		IInstallmentGroup InstallmentGroup { get; }

		/// <summary>The plans of the scheme.</summary>
		IInstallmentPlanCollection InstallmentPlans { get; }

		/// <summary>Loads the scheme by InstallmentSchemeKey, with its group and plans.</summary>
		Result LoadByKey();

		/// <summary>Loads the group of a new scheme by the key set on InstallmentGroup.</summary>
		Result LoadByID();

		/// <summary>Deletes the scheme with its plans and schedules.</summary>
		Result Delete();

		/// <summary>Empties the scheme.</summary>
		Result Clear();

		/// <summary>True when the property changed since the scheme was loaded.</summary>
		bool IsDirty(string p_sPropertyName);

		/// <summary>Counts the other schemes that have the code, ignoring case.</summary>
		Result GetSchemeCount(int p_iInstallmentSchemeKey, string p_sSchemeCode, out int p_iCount);

		/// <summary>Inserts or updates the scheme, then saves the plans table by its gcMode.</summary>
		Result SaveInstallmentScheme(string p_sMode, DataTable p_dtInstallmentPlans);
	}

	/// <summary>
	/// A list of installment schemes.
	/// </summary>
	public interface IInstallmentSchemeCollection : IEnumerable
	{
		/// <summary>Key of the group whose schemes Load() loads.</summary>
		int InstallmentGroup { set; }

		/// <summary>Number of schemes.</summary>
		int Count { get; }

		/// <summary>Loads the schemes of the group set in InstallmentGroup.</summary>
		Result Load();

		/// <summary>Loads the schemes of a group.</summary>
		Result LoadInstallmentScheme(int p_iInstallmentGroupKey);

		/// <summary>Loads the schemes whose code or description contains the keyword.</summary>
		Result SearchInstallmentScheme(string p_sKeyword);

		/// <summary>Saves the bill and installment issue dates of the schedule table.</summary>
		Result SaveInstallmentSchedule(DataTable p_dtInstallmentSchedule);
	}
	#endregion

	#region IInstallmentPlan / IInstallmentPlanCollection
	/// <summary>
	/// An installment plan of a scheme.
	/// </summary>
	public interface IInstallmentPlan
	{
		/// <summary>Key of the plan.</summary>
		int InstallmentPlanKey { get; set; }

		/// <summary>Code (name) of the plan.</summary>
		string PlanCode { get; set; }

		/// <summary>Description of the plan.</summary>
		string Description { get; }

		/// <summary>Billing cycle of the plan; never null.</summary>
		BillingCycle BillingCycle { get; }

		/// <summary>Account class of the plan; never null.</summary>
		AccountClass AccountClass { get; }

		/// <summary>The scheme of the plan, with its group.</summary>
		IInstallmentScheme InstallmentScheme { get; }

		/// <summary>Loads the plan by InstallmentPlanKey.</summary>
		Result LoadByKey();

		/// <summary>Loads the plan by PlanCode, ignoring case.</summary>
		Result Load();

		/// <summary>Deletes the plan with its schedule.</summary>
		Result Delete();
	}

	/// <summary>
	/// A list of installment plans.
	/// </summary>
	public interface IInstallmentPlanCollection : IEnumerable
	{
		/// <summary>Key of the scheme whose plans Load() loads.</summary>
		int InstallmentScheme { set; }

		/// <summary>Key of the plan that Load() and LoadByKey() load.</summary>
		int InstallmentPlanKey { set; }

		/// <summary>Number of plans.</summary>
		int Count { get; }

		/// <summary>Loads the plans of the scheme and/or the plan key that are set.</summary>
		Result Load();

		/// <summary>Loads the plan of InstallmentPlanKey.</summary>
		Result LoadByKey();

		/// <summary>Loads the plans whose code or description contains the keyword.</summary>
		Result LoadInstallmentPlan(string p_sKeyword);

		/// <summary>Loads the plans of other schemes that have the code, ignoring case.</summary>
		Result LoadInstallmentPlan(int p_iInstallmentSchemeKey, string p_sPlanCode);

		/// <summary>Empties the list.</summary>
		Result Clear();
	}
	#endregion

	#region IInstallmentPlanBillSchedule / IInstallmentPlanBillScheduleCollection
	/// <summary>
	/// One issue date of a plan's bill schedule: installment InstallmentSequence of bill BillSequence.
	/// </summary>
	public interface IInstallmentPlanBillSchedule
	{
		/// <summary>Key of the issue date.</summary>
		int InstallmentPlanBillScheduleKey { get; }

		/// <summary>Sequence of the bill.</summary>
		int BillSequence { get; }

		/// <summary>Sequence of the installment within the bill; 1 is the bill itself.</summary>
		int InstallmentSequence { get; }

		/// <summary>Issue date.</summary>
		DateTime IssueDate { get; }

		/// <summary>Deletes the issue date.</summary>
		Result Delete();

		/// <summary>Empties the issue date.</summary>
		Result Clear();
	}

	/// <summary>
	/// The bill schedule (issue dates) of a plan.
	/// </summary>
	public interface IInstallmentPlanBillScheduleCollection : IEnumerable
	{
		/// <summary>Key of the plan whose schedule Load() loads.</summary>
		int InstallmentPlan { set; }

		/// <summary>Number of issue dates.</summary>
		int Count { get; }

		/// <summary>Loads the plan's issue dates by bill and installment sequence.</summary>
		Result Load();

		/// <summary>A data set of the plan's issue dates within a year of the start date, leaving out the listed keys.</summary>
		Result GetBillsScheduleDataSet(int p_iInstallmentPlanKey, DateTime p_dStartDate, string p_sScheduleKeys, ref DataSet p_dsBillSchedule);
	}
	#endregion
}
