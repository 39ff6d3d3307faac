/*
 * Provides the installment group form as a user control. Its constructor builds one group area
 * holding inputs for the group code, description, default flag and group type, plus a label. Each
 * input is bound to a property of the InstallmentGroup component, and the group code is required.
 */
namespace Welririx.Billing
{
	using System;
	using Welririx.UI.Web.Controls;

	public class InstallmentsGroup : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.GroupArea gaInstallmentGroup;
		protected Welririx.UI.Web.Controls.EditBox ebInstallmentGroupName;
		protected Welririx.UI.Web.Controls.EditBox ebInstallmentDesc;
		protected Welririx.UI.Web.Controls.CheckBox chk;
		protected Welririx.UI.Web.Controls.Label lblDefaultGroup;
		protected Welririx.UI.Web.Controls.DropDownBox ddlInstallmentPlanType;

		public InstallmentsGroup()
		{
			// The fields are assigned inline. The applet reaches lblDefaultGroup and
			// ebInstallmentGroupName by these exact IDs, so renaming them breaks its lookups.
			Controls.Add(gaInstallmentGroup = new GroupArea { ID = "gaInstallmentGroup" });
			gaInstallmentGroup.Controls.Add(ebInstallmentGroupName = new EditBox { ID = "ebInstallmentGroupName", Binding = "InstallmentGroup.GroupCode", Required = true });
			gaInstallmentGroup.Controls.Add(ebInstallmentDesc = new EditBox { ID = "ebInstallmentDesc", Binding = "InstallmentGroup.Description" });
			gaInstallmentGroup.Controls.Add(chk = new CheckBox { ID = "chk", Binding = "InstallmentGroup.DefaultGroupFlag" });
			gaInstallmentGroup.Controls.Add(ddlInstallmentPlanType = new DropDownBox { ID = "ddlInstallmentPlanType", Binding = "InstallmentGroup.GroupType" });
			// The label has no binding; DisplayDefaultGroup in the applet sets its text after
			// finding it by ID.
			gaInstallmentGroup.Controls.Add(lblDefaultGroup = new Label { ID = "lblDefaultGroup" });
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
