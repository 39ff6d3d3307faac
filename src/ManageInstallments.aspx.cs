/*
 * Builds the installment management page in its constructor. It adds a search area with a keyword
 * box and GroupArea1, which holds two group boxes: one with the setup tree and one with the
 * UCCInstallments container. A navigation bar carries a Search command that names
 * OnClickSearchKeyword.
 */
namespace Welririx.Billing
{
	using System;
	using System.Xml.Serialization;
	using System.Web.UI.WebControls;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.Core;
	using Welririx.Core.ServerApplication;

	public class ManageInstallments : Welririx.UI.Web.Controls.Page
	{
		#region Private/Protected/Friend  Data Members

		protected Welririx.UI.Web.Controls.GroupArea gaInstallmentSearch;
		protected Welririx.UI.Web.Controls.EditBox ebSearchKeyword;
		protected Welririx.UI.Web.Controls.GroupArea GroupArea1;
		protected Welririx.UI.Web.Controls.GroupBox gbInstallmentTree;
		protected Welririx.UI.Web.Controls.GroupBox gbInstallmentDisplayMode;
		protected Welririx.UI.Web.Controls.NavigationBar nbInstallment;
		protected Welririx.UI.Web.Controls.Tree trInstallmentSetup;
		protected Welririx.UI.Web.Controls.UserControlContainer UCCInstallments;
		#endregion

		#region Method Declaration
		#region Page Load and Initialization

		/// <summary>
		/// Unlike the other installment pages, the controls are created in the constructor rather
		/// than OnInit, so the protected fields are set as soon as the page object exists.
		/// </summary>
		public ManageInstallments()
		{
			Controls.Add(gaInstallmentSearch = new GroupArea { ID = "gaInstallmentSearch" });
			gaInstallmentSearch.Controls.Add(ebSearchKeyword = new EditBox { ID = "ebSearchKeyword" });
			Controls.Add(GroupArea1 = new GroupArea { ID = "GroupArea1" });
			GroupArea1.Controls.Add(gbInstallmentTree = new GroupBox { ID = "gbInstallmentTree" });
			gbInstallmentTree.Controls.Add(trInstallmentSetup = new Tree { ID = "trInstallmentSetup" });
			GroupArea1.Controls.Add(gbInstallmentDisplayMode = new GroupBox { ID = "gbInstallmentDisplayMode" });
			gbInstallmentDisplayMode.Controls.Add(UCCInstallments = new UserControlContainer { ID = "UCCInstallments" });
			Controls.Add(nbInstallment = new NavigationBar { ID = "nbInstallment" });
			// The handler is named by a string, so the compiler does not check it, and renaming
			// the handler means updating this text.
			nbInstallment.Items.Add(new MenuCommand("Search", "OnClickSearchKeyword"));
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion
		#endregion
	}
}
