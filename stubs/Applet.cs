// Stand-in of the maker's Welririx framework (Welririx.UI.Web), which can't be had:
// the applet base classes with only the members the applets call, run by AppletRuntime.
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Security.Authentication;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	public delegate Result EventDelegate(params object[] p_Params);

	/// <summary>The components of an applet, by ID.</summary>
	public class ComponentList
	{
		private readonly Dictionary<string, object> Items = new Dictionary<string, object>();

		public void Add(object p_oComponent, string p_sID) { Items[p_sID] = p_oComponent; }

		public object GetByID(string p_sID)
		{
			object l_oComponent;
			return Items.TryGetValue(p_sID, out l_oComponent) ? l_oComponent : null;
		}
	}

	/// <summary>The context of the running rule: the ID of the control that raised it.</summary>
	public class VContext
	{
		public string SourceID { get; internal set; }
	}

	public class TreeSelectionState
	{
		public string ActionNodeId { get; internal set; }
	}

	/// <summary>A grid's state after a user edit: a view of the table the applet gave it, and the edit.</summary>
	public class GridState
	{
		private readonly Grid m_gdGrid;

		public readonly DataView Data;
		public readonly List<GridRow> AddedRows = new List<GridRow>();
		public readonly List<GridRow> UpdatedRows = new List<GridRow>();
		public readonly List<object> DeletedKeys = new List<object>();

		internal GridState(Grid p_gdGrid, DataView p_dvData)
		{
			m_gdGrid = p_gdGrid;
			Data = p_dvData;
		}

		/// <summary>Gives the grid new data.</summary>
		public Result AddData(DataTable p_dtData)
		{
			return m_gdGrid.AddData(p_dtData);
		}

		public class GridCell
		{
			public object Value { get; internal set; }
		}

		/// <summary>A whole row, each value converted to its column's DataType.</summary>
		public class GridRow
		{
			private readonly List<string> m_Names = new List<string>();
			private readonly Dictionary<string, GridCell> m_Cells = new Dictionary<string, GridCell>(StringComparer.OrdinalIgnoreCase);

			internal GridRow(Grid p_gdGrid, DataRow p_drRow)
			{
				foreach (GridColumn l_gcColumn in p_gdGrid.Columns) m_Names.Add(l_gcColumn.ID);
				foreach (DataColumn l_dcColumn in p_drRow.Table.Columns)
				{
					GridColumn l_gcColumn = p_gdGrid.Columns[l_dcColumn.ColumnName];
					object l_oValue = p_drRow[l_dcColumn];
					m_Cells[l_dcColumn.ColumnName] = new GridCell { Value = l_gcColumn == null ? (l_oValue is DBNull ? null : l_oValue) : Grid.ConvertCell(l_gcColumn.DataType, l_oValue) };
				}
			}

			public CellList Cells { get { return new CellList(this); } }

			public class CellList
			{
				private readonly GridRow m_grRow;

				internal CellList(GridRow p_grRow) { m_grRow = p_grRow; }

				public GridCell this[string p_sName] { get { GridCell l_oCell; return m_grRow.m_Cells.TryGetValue(p_sName, out l_oCell) ? l_oCell : new GridCell(); } }

				public GridCell this[int p_iIndex] { get { return this[m_grRow.m_Names[p_iIndex]]; } }
			}
		}
	}

	/// <summary>Builds controls into a group area at run time.</summary>
	public class DynamicGUI
	{
		private readonly GroupArea m_gaArea;
		private Control m_oParent;

		public DynamicGUI(GroupArea p_gaArea)
		{
			m_gaArea = p_gaArea;
			m_oParent = p_gaArea;
		}

		public Result AddTextTemplate(string p_sID, string p_sFormat, int p_iWidth, bool p_bNextLine)
		{
			m_oParent.Controls.Add(new System.Web.UI.WebControls.Panel { ID = p_sID });
			return Result.Success;
		}

		public void SetParent(string p_sID)
		{
			m_oParent = p_sID == m_gaArea.ID ? m_gaArea : Controls.Page.Find(m_gaArea, p_sID) ?? (Control)m_gaArea;
		}

		public Result AddLabel(string p_sID, string p_sText, string p_sCssClass, bool p_bNextLine)
		{
			m_oParent.Controls.Add(new Controls.Label { ID = p_sID, Text = p_sText });
			return Result.Success;
		}
	}

	/// <summary>
	/// An applet: a controller of one page. The runtime runs its lifecycle:
	/// SetDefaultValues, InitView(args), the page of PageUrl, InitialLoad; DefaultClearRule on Clear/Cancel; CleanUpStateSettings on close.
	/// </summary>
	public abstract class VisualApplet
	{
		private readonly Dictionary<string, object> m_State = new Dictionary<string, object>();
		private readonly ComponentList m_CompList = new ComponentList();
		private readonly VContext m_VContext = new VContext();
		internal AppletRuntime Runtime;
		internal EventDelegate OnClose;
		internal string Title;

		protected abstract string PageUrl { get; }

		protected string PagePath { get { return "~/Billing"; } }

		protected User CurrentUser { get { return Runtime.User; } }

		protected ComponentList CompList { get { return m_CompList; } }

		internal ComponentList Components { get { return m_CompList; } }

		public Controls.Page Page { get; private set; }

		protected VContext VContext { get { return m_VContext; } }

		internal VContext Context { get { return m_VContext; } }

		#region Lifecycle
		protected virtual Result SetDefaultValues() { return Result.Success; }

		internal Result RunSetDefaultValues() { return SetDefaultValues(); }

		public virtual Result InitView() { return Result.Success; }

		protected virtual Result InitialLoad() { return Result.Success; }

		internal Result RunInitialLoad() { return InitialLoad(); }

		public virtual Result DefaultClearRule() { return Result.Success; }

		protected virtual void CleanUpStateSettings() { }

		internal void RunCleanUpStateSettings() { CleanUpStateSettings(); }
		#endregion

		#region Views
		/// <summary>"X.aspx" / "X.ascx" → the class X in the applet's namespace.</summary>
		internal Control CreateView(string p_sPath)
		{
			string l_sName = System.IO.Path.GetFileNameWithoutExtension(p_sPath);
			Type l_oType = GetType().Assembly.GetType(GetType().Namespace + "." + l_sName);
			if (l_oType == null) return null;
			Control l_oView = (Control)Activator.CreateInstance(l_oType);
			l_oView.ID = l_sName;
			if (l_oView is Controls.Page) ((Controls.Page)l_oView).Start();
			return l_oView;
		}

		protected Result SetViewPage(string p_sUrl)
		{
			Page = CreateView(p_sUrl) as Controls.Page;
			return Page != null ? Result.Success : new Result(this, 0, ResultSeverity.Error, "No page " + p_sUrl + ".");
		}

		protected Result SetViewTabTitle(string p_sTitle)
		{
			Title = p_sTitle;
			return Result.Success;
		}

		protected Result OpenModalWindow(string p_sUrl, int p_iWidth, int p_iHeight, string p_sTitle)
		{
			Title = p_sTitle;
			return SetViewPage(p_sUrl);
		}

		protected Result SwapView(string p_sContainerID, string p_sPath)
		{
			Control l_oContainer = FindControl(p_sContainerID);
			Control l_oView = CreateView(p_sPath);
			if (l_oContainer == null || l_oView == null) return new Result(this, 0, ResultSeverity.Error, "Cannot show " + p_sPath + " in " + p_sContainerID + ".");
			l_oContainer.Controls.Clear();
			l_oContainer.Controls.Add(l_oView);
			return Result.Success;
		}

		protected Control FindControl(string p_sID)
		{
			return Page == null ? null : Controls.Page.Find(Page, p_sID);
		}

		internal Control Find(string p_sID) { return FindControl(p_sID); }
		#endregion

		#region Control values
		/// <summary>An edit box's text, a tree's TreeSelectionState, a grid's GridState.</summary>
		protected object GetControlValue(string p_sID)
		{
			Control l_oControl = FindControl(p_sID);
			if (l_oControl is Tree) return ((Tree)l_oControl).State;
			if (l_oControl is Grid) return ((Grid)l_oControl).State ?? new GridState((Grid)l_oControl, new DataView(((Grid)l_oControl).Given));
			if (l_oControl is BindableControl) return ((BindableControl)l_oControl).Text;
			return null;
		}

		protected object GetControlValueContaining(string p_sID) { return GetControlValue(p_sID); }

		protected Result SetControlValueContaining(string p_sID, object p_oValue)
		{
			BindableControl l_oControl = FindControl(p_sID) as BindableControl;
			if (l_oControl == null) return new Result(this, 0, ResultSeverity.Error, "No control " + p_sID + ".");
			l_oControl.Text = Converter.CastToString(p_oValue);
			return Result.Success;
		}

		/// <summary>False, with a message on the control, when a Required control is empty.</summary>
		protected bool ValidatePageControls()
		{
			bool l_bValid = true;
			foreach (BindableControl l_oControl in AppletRuntime.Bindables(Page))
			{
				if (l_oControl.Required && l_oControl.Text.Trim().Length == 0)
				{
					l_oControl.ValidationMessage = "A value is required.";
					l_bValid = false;
				}
			}
			return l_bValid;
		}
		#endregion

		#region State, components, strings
		protected void SaveStateValue(string p_sKey, object p_oValue) { m_State[p_sKey] = p_oValue; }

		protected object GetStateValue(string p_sKey)
		{
			object l_oValue;
			return m_State.TryGetValue(p_sKey, out l_oValue) ? l_oValue : null;
		}

		protected void ClearStateValue(string p_sKey) { m_State.Remove(p_sKey); }

		/// <summary>A new instance of the class whose full name is the moniker, or null.</summary>
		protected object NewComponent(string p_sMoniker) { return AppletRuntime.Create(p_sMoniker); }

		protected object NewComponent(string p_sMoniker, User p_oUser) { return AppletRuntime.Create(p_sMoniker); }

		protected Result LoadLocalString(ref string p_sText, string p_sID)
		{
			return Core.ServerApplication.Strings.LoadLocalString(ref p_sText, this, p_sID);
		}
		#endregion

		#region Messages and child applets
		protected Result OpenMessageBox(string p_sMessage, CmdShowMessageBox.MessageBoxType p_eType)
		{
			Runtime.MessageBox = new CmdShowMessageBox(p_sMessage, p_eType, null);
			return Result.Success;
		}

		protected Result OpenMessageBox(string p_sMessage, CmdShowMessageBox.MessageBoxType p_eType, EventDelegate p_dOnAnswer, CmdShowMessageBox.MessageBoxButton p_eDefaultButton)
		{
			Runtime.MessageBox = new CmdShowMessageBox(p_sMessage, p_eType, p_dOnAnswer);
			return Result.Success;
		}

		protected Result OpenMessageBox(string p_sMessage, CmdShowMessageBox.MessageBoxType p_eType, string p_sTitle, string p_sDetails, EventDelegate p_dOnAnswer, object p_oTag)
		{
			Runtime.MessageBox = new CmdShowMessageBox(p_sMessage, p_eType, p_dOnAnswer);
			return Result.Success;
		}

		/// <summary>Opens a child applet as the active modal applet; its InitView overload is chosen by the arguments.</summary>
		protected Result CallChildApplet(string p_sMoniker, EventDelegate p_dOnClose, params object[] p_Args)
		{
			VisualApplet l_oChild = NewComponent(p_sMoniker) as VisualApplet;
			if (l_oChild == null) return new Result(this, 0, ResultSeverity.Error, "No applet " + p_sMoniker + ".");
			l_oChild.OnClose = p_dOnClose;
			return Runtime.Open(l_oChild, p_Args);
		}

		/// <summary>Closes this modal applet; with p_bCallBack the parent's delegate gets the arguments.</summary>
		protected Result CloseModalView(bool p_bCallBack, params object[] p_Args)
		{
			Runtime.Close(this);
			return p_bCallBack && OnClose != null ? OnClose(p_Args) : Result.Success;
		}
		#endregion
	}

	public abstract class ChildVisualApplet : VisualApplet { }
}
