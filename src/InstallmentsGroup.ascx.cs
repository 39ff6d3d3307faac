namespace Welririx.Billing
{
	using System;
	using Welririx.UI.Web.Controls;
	using Welririx.Core.Business;

	public class InstallmentsGroup : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.GroupArea gaInstallmentGroup;
		protected Welririx.UI.Web.Controls.EditBox ebInstallmentGroupName;
		protected Welririx.UI.Web.Controls.EditBox ebInstallmentDesc;
		protected Welririx.UI.Web.Controls.CheckBox chk;
		protected Welririx.UI.Web.Controls.Label lblCurrentDefaultGroup;
		protected Welririx.UI.Web.Controls.DropDownBox ddlInstallmentPlanType;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
