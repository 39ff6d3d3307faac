namespace Welririx.Billing
{
	using System;
	using System.Xml.Serialization;
	using System.Web.UI.WebControls;
	using Welririx.Security;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.Core;
	using Welririx.Core.ServerApplication;
	using Welririx.Core.ServerApplication.KernelComponents;

	public class ManageInstallments : Welririx.UI.Web.Controls.Page
	{
		#region Private/Protected/Friend  Data Members

		protected Welririx.UI.Web.Controls.GroupArea gaInstallmentSearch;
		protected Welririx.UI.Web.Controls.EditBox ebSearchKeyword;
		protected Welririx.UI.Web.Controls.GroupArea GroupArea1;
		protected Welririx.UI.Web.Controls.GroupBox gbInstallmentTree;
		protected Welririx.UI.Web.Controls.GroupBox gbInstallmentDisplayMode;
		protected Welririx.UI.Web.Controls.NavigationBar nbInstallment;
		#endregion

		#region Method Declaration
		#region Page Load and Initialization

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion
		#endregion
	}
}
