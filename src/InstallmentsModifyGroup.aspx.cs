/*
 * Hosts the installment group dialog. OnInit adds one empty container, UCCInstallmentGroup, into
 * which the group applet swaps InstallmentsGroup.ascx.
 */
namespace Welririx.Billing
{
	using System;
	
	using Welririx.UI.Web.Controls;

	public class InstallmentsModifyGroup : Welririx.UI.Web.Controls.Page
	{
		#region Page Load and Initialization

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

		protected override void OnInit(System.EventArgs e)
		{

			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
			this.Controls.Add(new UserControlContainer { ID = "UCCInstallmentGroup" });
		}
		#endregion
	}
}
