/*
 * Provides the installment scheme form as a user control. Its constructor builds a group area with
 * inputs bound to the scheme code, description, bill frequency and number of installments, the
 * code and count being required. It also adds a grid of installment plans whose key column is
 * gcInstallmentPlanSearchKey.
 */
namespace Welririx.Billing
{
	using System;

	using Welririx.UI.Web.Controls;


	public class InstallmentsScheme : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.EditBox ebInstallmentScheme;
		protected Welririx.UI.Web.Controls.EditBox ebInstallmentdescription;
		protected Welririx.UI.Web.Controls.DropDownBox ddlFrequency;
		protected Welririx.UI.Web.Controls.EditBox ebnoOfInstallment;
		protected Welririx.UI.Web.Controls.GroupArea gaInstallmentScheme;
		protected Welririx.UI.Web.Controls.Grid gdInstallmentPlans;

		public InstallmentsScheme()
		{
			Controls.Add(gaInstallmentScheme = new GroupArea { ID = "gaInstallmentScheme" });
			gaInstallmentScheme.Controls.Add(ebInstallmentScheme = new EditBox { ID = "ebInstallmentScheme", Binding = "InstallmentScheme.SchemeCode", Required = true });
			gaInstallmentScheme.Controls.Add(ebInstallmentdescription = new EditBox { ID = "ebInstallmentdescription", Binding = "InstallmentScheme.Description" });
			gaInstallmentScheme.Controls.Add(ddlFrequency = new DropDownBox { ID = "ddlFrequency", Binding = "InstallmentScheme.BillFrequency" });
			gaInstallmentScheme.Controls.Add(ebnoOfInstallment = new EditBox { ID = "ebnoOfInstallment", Binding = "InstallmentScheme.NoOfInstallments", Required = true });
			gaInstallmentScheme.Controls.Add(gdInstallmentPlans = new Grid { ID = "gdInstallmentPlans", KeyColumn = "gcInstallmentPlanSearchKey" });
			// Settings are derived from each column name. Names ending in Key become hidden
			// integer columns, gcMode is hidden, gcPlanCode is required and the rest are strings.
			// The second argument drops the first two characters, e.g. gcPlanCode gives PlanCode.
			foreach (string l_sColumn in new string[] { "gcInstallmentPlanSearchKey", "gcInstallmentPlanKey", "gcPlanCode", "gcPlanDescription", "gcBillingCycle", "gcAccountClass", "gcMode" })
			{
				bool l_bKey = l_sColumn.EndsWith("Key");
				gdInstallmentPlans.Columns.Add(new GridColumn(l_sColumn, l_sColumn.Substring(2)) { DataType = l_bKey ? DataType.Integer : DataType.String, HideAlways = l_bKey || l_sColumn == "gcMode", Required = l_sColumn == "gcPlanCode" });
			}
		}


		protected void Page_Load( object sender, System.EventArgs e )
		{
		}
	}
}
