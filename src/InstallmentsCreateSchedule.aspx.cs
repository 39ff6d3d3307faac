/*
 * Builds the schedule page's controls in OnInit: a yearly date box, a navigation bar with Save and
 * Load commands, a container and a group area.
 */
namespace Welririx.Billing
{
	using System;
	
	using Welririx.UI.Web.Controls;

	public class InstallmentsCreateSchedule : Welririx.UI.Web.Controls.Page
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
			this.Controls.Add(new EditBox { ID = "ebInstallmentYearlyScheduledate", LabelText = "Yearly Schedule Date" });
			NavigationBar l_nbInstallmentSchedule = new NavigationBar { ID = "nbInstallmentSchedule" };
			l_nbInstallmentSchedule.Items.Add(new MenuCommand("Save", "OnSaveInstallmentSchedule"));
			l_nbInstallmentSchedule.Items.Add(new MenuCommand("Load", "OnClickScheduleLoad"));
			this.Controls.Add(l_nbInstallmentSchedule);
			this.Controls.Add(new UserControlContainer { ID = "UCCInstallmentSchedule" });
			this.Controls.Add(new GroupArea { ID = "gaInstallmentSetup" });
		}
		#endregion
	}
}
