namespace Welririx.Billing
{
	using System;

	using Welririx.UI.Web.Controls;
	using Welririx.Core.Business;


	public class InstallmentsScheme : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.EditBox ebInstallmentScheme;
		protected Welririx.UI.Web.Controls.EditBox ebInstallmentdescription;
		protected Welririx.UI.Web.Controls.DropDownBox DropDownBox1;
		protected Welririx.UI.Web.Controls.EditBox ebnoOfInstallment;


		protected void Page_Load( object sender, System.EventArgs e )
		{
		}
	}
}
