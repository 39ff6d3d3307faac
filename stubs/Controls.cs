// Stand-in of the maker's Welririx framework (Welririx.UI.Web.Controls), which can't be had:
// plain in-memory controls built on the real System.Web.UI classes, with only the members the applets and views use.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
	public enum DataType { Integer, String, DateTime }

	/// <summary>A page of an applet: applies the commands the applet adds to it.</summary>
	public class Page : System.Web.UI.Page
	{
		public string FocusID;

		public Result AddCommand(Command p_oCommand)
		{
			return p_oCommand.Apply(this);
		}

		/// <summary>Runs the page's own Init and Load, as the host does when it serves the page.</summary>
		internal void Start()
		{
			// Unlike the ASP.NET page lifecycle, only these two handlers of the page itself run:
			// there is no PreInit, PreRender or postback step, and no child control gets its own
			// OnInit or OnLoad call.
			OnInit(EventArgs.Empty);
			OnLoad(EventArgs.Empty);
		}

		/// <summary>The control with this ID anywhere below the root, through user controls and containers.</summary>
		public static Control Find(Control p_oRoot, string p_sID)
		{
			foreach (Control l_oChild in p_oRoot.Controls)
			{
				if (l_oChild.ID == p_sID) return l_oChild;
				Control l_oFound = Find(l_oChild, p_sID);
				if (l_oFound != null) return l_oFound;
			}
			return null;
		}
	}

	/// <summary>The container a view (user control) is swapped into.</summary>
	public class UserControlContainer : WebControl { }

	public class GroupArea : WebControl
	{
		public PositionedControlCollection PositionedControls { get { return new PositionedControlCollection(this); } }
	}

	public class PositionedControlCollection
	{
		private readonly Control m_oOwner;

		internal PositionedControlCollection(Control p_oOwner) { m_oOwner = p_oOwner; }

		public void AddAtPosition(Control p_oControl, int p_iColumn, int p_iRow)
		{
			m_oOwner.Controls.Add(p_oControl);
		}
	}

	public class GroupBox : WebControl { }

	/// <summary>A control with one value, optionally bound to "ComponentID.Property" of its applet's CompList.</summary>
	public abstract class BindableControl : WebControl
	{
		public string Text = NullDefault.StringDefault;
		public string Binding;
		public bool Required;
		public string ValidationMessage;
	}

	public class EditBox : BindableControl
	{
		public enum TextFormats { MMddyyyy }

		public int LabelOffset;
		public string LabelText;
	}

	public class CheckBox : BindableControl { }

	public class Label : BindableControl { }

	public class DropDownBox : BindableControl { }

	public class NavigationBar : WebControl
	{
		public readonly List<MenuCommand> Items = new List<MenuCommand>();

		public MenuCommand this[int p_iIndex] { get { return Items[p_iIndex]; } }
	}

	public class MenuCommand
	{
		public readonly string Text;
		public readonly string RuleName;
		public bool Visible = true;

		public MenuCommand(string p_sText, string p_sRuleName)
		{
			Text = p_sText;
			RuleName = p_sRuleName;
		}
	}

	public class GridColumn
	{
		public string ID;
		public DataType DataType = DataType.String;
		public bool HideAlways;
		public bool CanUpdate = true;
		public bool ConvertNullRecs;
		public Unit Width;
		public EditBox.TextFormats Format;
		public bool HasPopup;
		public int MaxSize;
		public bool Required;

		public GridColumn(string p_sID, string p_sHeaderText)
		{
			ID = p_sID;
		}
	}

	public class GridColumnCollection : List<GridColumn>
	{
		public GridColumn this[string p_sID] { get { return Find(c => c.ID == p_sID); } }
	}

	/// <summary>A grid holding its own copy of the data given to it; a user edit gives its GridState.</summary>
	public class Grid : WebControl
	{
		public readonly GridColumnCollection Columns = new GridColumnCollection();
		public bool CanAdd = true, CanSort = true, CanDelete = true, CanEdit = true;
		public bool FollowsRightEdge, FollowsBottomEdge, MultiSelect;
		public int RefreshRate;
		public string OnRowChangeRuleId;
		public string KeyColumn;
		/// <summary>Data: the rows the screen shows, the user's own copy; Given: the table the applet gave.</summary>
		internal DataTable Data = new DataTable(), Given = new DataTable();
		internal GridState State;

		public Result AddData(DataTable p_dtData)
		{
			Given = p_dtData;
			Data = p_dtData.Copy();
			State = null;
			return Result.Success;
		}

		/// <summary>The user adds, updates or deletes a row; values are converted to their column's DataType.</summary>
		internal Result Edit(string p_sAction, string p_sKey, IDictionary<string, string> p_Values)
		{
			if (!Enabled || (p_sAction == "add" ? !CanAdd : p_sAction == "delete" ? !CanDelete : !CanEdit))
			{
				return new Result(this, 0, ResultSeverity.Error, "The grid " + ID + " does not allow " + p_sAction + ".");
			}
			foreach (GridColumn l_gcColumn in Columns)
			{
				string l_sValue;
				bool l_bGiven = p_Values.TryGetValue(l_gcColumn.ID, out l_sValue);
				if (l_gcColumn.Required && !l_gcColumn.HideAlways && p_sAction != "delete" && (l_bGiven ? l_sValue.Trim().Length == 0 : p_sAction == "add"))
				{
					return new Result(this, 0, ResultSeverity.Error, l_gcColumn.ID + " is required.");
				}
			}
			GridState l_oState = new GridState(this, new DataView(Given));
			DataRow l_drRow = null;
			if (p_sAction == "add")
			{
				int l_iNext = 1;
				foreach (DataRow l_drOther in Data.Select().Concat(Given.Select())) l_iNext = Math.Max(l_iNext, Converter.CastToInt(l_drOther[KeyColumn]) + 1);
				l_drRow = Data.NewRow();
				l_drRow[KeyColumn] = l_iNext;
			}
			else
			{
				foreach (DataRow l_drOther in Data.Rows)
				{
					if (Converter.CastToString(l_drOther[KeyColumn]) == p_sKey) l_drRow = l_drOther;
				}
				if (l_drRow == null) return new Result(this, 0, ResultSeverity.Error, "The grid " + ID + " has no row " + p_sKey + ".");
			}
			if (p_sAction == "delete")
			{
				l_oState.DeletedKeys.Add(l_drRow[KeyColumn]);
				Data.Rows.Remove(l_drRow);
			}
			else
			{
				foreach (KeyValuePair<string, string> l_Value in p_Values)
				{
					GridColumn l_gcColumn = Columns[l_Value.Key];
					l_drRow[l_Value.Key] = ConvertCell(l_gcColumn == null ? DataType.String : l_gcColumn.DataType, l_Value.Value) ?? DBNull.Value;
				}
				if (p_sAction == "add") Data.Rows.Add(l_drRow);
				(p_sAction == "add" ? l_oState.AddedRows : l_oState.UpdatedRows).Add(new GridState.GridRow(this, l_drRow));
			}
			Data.AcceptChanges();
			State = l_oState;
			return Result.Success;
		}

		internal static object ConvertCell(DataType p_eType, object p_oValue)
		{
			if (p_oValue == null || p_oValue is DBNull || Converter.CastToString(p_oValue).Length == 0) return null;
			if (p_eType == DataType.Integer) return Converter.CastToInt(p_oValue);
			if (p_eType == DataType.DateTime)
			{
				return p_oValue is DateTime ? p_oValue : DateTime.ParseExact((string)p_oValue, "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
			}
			return Converter.CastToString(p_oValue);
		}
	}

	public class TreeNodeWeb
	{
		public readonly string ID;
		public readonly string Text;
		public bool MightHaveChildren;
		public readonly List<MenuCommand> ContextMenu = new List<MenuCommand>();
		public readonly List<TreeNodeWeb> Nodes = new List<TreeNodeWeb>();

		public TreeNodeWeb(string p_sID, string p_sText)
		{
			ID = p_sID;
			Text = p_sText;
		}
	}

	public class Tree : WebControl
	{
		public const string RootID = "Root";
		public readonly List<TreeNodeWeb> Nodes = new List<TreeNodeWeb>();
		public readonly TreeSelectionState State = new TreeSelectionState();

		/// <summary>The list of children of the node with this ID ("Root" = the top level), or null.</summary>
		internal List<TreeNodeWeb> ChildrenOf(string p_sID)
		{
			if (p_sID == RootID) return Nodes;
			TreeNodeWeb l_tnNode = FindNode(Nodes, p_sID);
			return l_tnNode == null ? null : l_tnNode.Nodes;
		}

		/// <summary>The list of the node with this ID and its siblings, or null.</summary>
		internal List<TreeNodeWeb> SiblingsOf(List<TreeNodeWeb> p_Nodes, string p_sID)
		{
			foreach (TreeNodeWeb l_tnNode in p_Nodes)
			{
				if (l_tnNode.ID == p_sID) return p_Nodes;
				List<TreeNodeWeb> l_Found = SiblingsOf(l_tnNode.Nodes, p_sID);
				if (l_Found != null) return l_Found;
			}
			return null;
		}

		private static TreeNodeWeb FindNode(List<TreeNodeWeb> p_Nodes, string p_sID)
		{
			foreach (TreeNodeWeb l_tnNode in p_Nodes)
			{
				if (l_tnNode.ID == p_sID) return l_tnNode;
				TreeNodeWeb l_tnFound = FindNode(l_tnNode.Nodes, p_sID);
				if (l_tnFound != null) return l_tnFound;
			}
			return null;
		}
	}

	/// <summary>A command an applet adds to its page.</summary>
	public abstract class Command
	{
		internal abstract Result Apply(Page p_oPage);

		internal static Tree FindTree(Page p_oPage, string p_sTreeID)
		{
			return Page.Find(p_oPage, p_sTreeID) as Tree;
		}
	}

	/// <summary>Adds a node under its parent, or replaces the parent's child of the same ID.</summary>
	public class CmdAddTreeNode : Command
	{
		private readonly string m_sTreeID, m_sParentID;
		private readonly TreeNodeWeb m_tnNode;

		public CmdAddTreeNode(string p_sTreeID, string p_sParentID, TreeNodeWeb p_tnNode)
		{
			m_sTreeID = p_sTreeID;
			m_sParentID = p_sParentID;
			m_tnNode = p_tnNode;
		}

		internal override Result Apply(Page p_oPage)
		{
			Tree l_trTree = FindTree(p_oPage, m_sTreeID);
			List<TreeNodeWeb> l_Children = l_trTree == null ? null : l_trTree.ChildrenOf(m_sParentID);
			if (l_Children != null)
			{
				int l_iAt = l_Children.FindIndex(n => n.ID == m_tnNode.ID);
				if (l_iAt < 0) l_Children.Add(m_tnNode); else l_Children[l_iAt] = m_tnNode;
			}
			return Result.Success;
		}
	}

	/// <summary>Removes the children of a node.</summary>
	public class CmdResetNode : Command
	{
		private readonly string m_sTreeID;
		protected readonly string m_sNodeID;

		public CmdResetNode(string p_sTreeID, string p_sNodeID)
		{
			m_sTreeID = p_sTreeID;
			m_sNodeID = p_sNodeID;
		}

		internal override Result Apply(Page p_oPage)
		{
			Tree l_trTree = FindTree(p_oPage, m_sTreeID);
			List<TreeNodeWeb> l_Nodes = l_trTree == null ? null : NodesToRemove(l_trTree);
			if (l_Nodes != null) l_Nodes.Clear();
			return Result.Success;
		}

		internal virtual List<TreeNodeWeb> NodesToRemove(Tree p_trTree)
		{
			return p_trTree.ChildrenOf(m_sNodeID);
		}
	}

	/// <summary>Removes a node and its siblings.</summary>
	public class CmdResetNodeAndSiblings : CmdResetNode
	{
		public CmdResetNodeAndSiblings(string p_sTreeID, string p_sNodeID) : base(p_sTreeID, p_sNodeID) { }

		internal override List<TreeNodeWeb> NodesToRemove(Tree p_trTree)
		{
			return p_trTree.SiblingsOf(p_trTree.Nodes, m_sNodeID);
		}
	}

	public class CmdSetValidationMsg : Command
	{
		private readonly string m_sControlID, m_sMessage;

		public CmdSetValidationMsg(string p_sControlID, string p_sMessage)
		{
			m_sControlID = p_sControlID;
			m_sMessage = p_sMessage;
		}

		internal override Result Apply(Page p_oPage)
		{
			BindableControl l_oControl = Page.Find(p_oPage, m_sControlID) as BindableControl;
			if (l_oControl == null) return new Result(p_oPage, 0, ResultSeverity.Error, "No control " + m_sControlID + ".");
			l_oControl.ValidationMessage = m_sMessage;
			return Result.Success;
		}
	}

	public class CmdSetFocus : Command
	{
		private readonly string m_sControlID;

		public CmdSetFocus(string p_sControlID) { m_sControlID = p_sControlID; }

		internal override Result Apply(Page p_oPage)
		{
			p_oPage.FocusID = m_sControlID;
			return Result.Success;
		}
	}

	/// <summary>A message box shown to the user; the answer ("Yes", "No", "Cancel", "OK") goes to its delegate.</summary>
	public class CmdShowMessageBox
	{
		public enum MessageBoxType { OK, YesNoCancel, Warning, Information }

		public enum MessageBoxButton { Button1, Button2, Button3 }

		public readonly string Message;
		public readonly MessageBoxType Type;
		public readonly EventDelegate OnAnswer;

		public CmdShowMessageBox(string p_sMessage, MessageBoxType p_eType, EventDelegate p_dOnAnswer)
		{
			Message = p_sMessage;
			Type = p_eType;
			OnAnswer = p_dOnAnswer;
		}
	}
}
