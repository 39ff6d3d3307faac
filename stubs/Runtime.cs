// Stand-in of the maker's Welririx framework: the runtime that serves the applets' pages to one user, in memory.
// The host program and the tests drive it (Open, then Do a line of the user at a time): run a rule, set a control,
// edit a grid row, answer a message box, cancel a modal applet; Describe gives the screen.
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Security.Authentication;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	public class AppletRuntime
	{
		private readonly List<VisualApplet> m_Applets = new List<VisualApplet>();
		internal readonly User User = new User();
		internal CmdShowMessageBox MessageBox;

		/// <summary>The Result of the last step.</summary>
		public Result LastResult { get; private set; }

		public VisualApplet ActiveApplet { get { return m_Applets[m_Applets.Count - 1]; } }

		/// <summary>A new instance of the class whose full name is the moniker (exact, case-sensitive), or null.</summary>
		internal static object Create(string p_sMoniker)
		{
			foreach (Assembly l_oAssembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type l_oType = l_oAssembly.GetType(p_sMoniker, false, false);
				if (l_oType != null) return Activator.CreateInstance(l_oType);
			}
			return null;
		}

		#region Steps of the user
		/// <summary>Opens the top applet of the screen.</summary>
		public Result Open(string p_sMoniker)
		{
			return Step(() =>
			{
				VisualApplet l_oApplet = Create(p_sMoniker) as VisualApplet;
				return l_oApplet == null ? new Result(this, 0, ResultSeverity.Error, "No applet " + p_sMoniker + ".") : Open(l_oApplet, new object[0]);
			});
		}

		/// <summary>
		/// Runs one line of the user: rule &lt;RuleName&gt; [nodeId] | set &lt;controlId&gt; &lt;value&gt; |
		/// grid add|update|delete &lt;gridId&gt; [key] col=value... | answer Yes|No|Cancel|OK | cancel | clear
		/// </summary>
		public Result Do(string p_sLine)
		{
			string[] l_Words = p_sLine.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			switch (l_Words.Length == 0 ? "" : l_Words[0])
			{
				case "rule": return Rule(l_Words[1], l_Words.Length > 2 ? l_Words[2] : null);
				case "set": return Set(l_Words[1], string.Join(" ", l_Words, 2, l_Words.Length - 2));
				case "grid":
					Dictionary<string, string> l_Values = new Dictionary<string, string>();
					string l_sKey = null;
					for (int i = 3; i < l_Words.Length; i++)
					{
						int l_iAt = l_Words[i].IndexOf('=');
						if (l_iAt < 0) l_sKey = l_Words[i]; else l_Values[l_Words[i].Substring(0, l_iAt)] = l_Words[i].Substring(l_iAt + 1);
					}
					return EditGrid(l_Words[1], l_Words[2], l_sKey, l_Values);
				case "answer": return Answer(l_Words[1]);
				case "cancel": return Cancel();
				case "clear": return Clear();
				default: return LastResult = new Result(this, 0, ResultSeverity.Error, "Unknown step: " + p_sLine);
			}
		}

		/// <summary>Sets the tree's action node (when given) and runs a public rule of the active applet.</summary>
		private Result Rule(string p_sRuleName, string p_sNodeID)
		{
			return Step(() =>
			{
				if (p_sNodeID != null)
				{
					foreach (VisualApplet l_oApplet in m_Applets)
					{
						foreach (Tree l_trTree in All<Tree>(l_oApplet.Page)) l_trTree.State.ActionNodeId = p_sNodeID;
					}
				}
				return RunRule(p_sRuleName);
			});
		}

		/// <summary>The user sets a control's value; a bound control writes it into its component's property.</summary>
		private Result Set(string p_sControlID, string p_sValue)
		{
			return Step(() =>
			{
				BindableControl l_oControl = ActiveApplet.Find(p_sControlID) as BindableControl;
				if (l_oControl == null || !l_oControl.Enabled) return new Result(this, 0, ResultSeverity.Error, "No control " + p_sControlID + " to set.");
				l_oControl.Text = p_sValue;
				PropertyInfo l_oProperty;
				object l_oComponent = Bound(ActiveApplet, l_oControl, out l_oProperty);
				if (l_oProperty != null)
				{
					Type l_oType = l_oProperty.PropertyType;
					object l_oValue = l_oType.IsEnum ? Enum.Parse(l_oType, p_sValue, true)
						: l_oType == typeof(int) ? Converter.CastToInt(p_sValue)
						: l_oType == typeof(bool) ? bool.Parse(p_sValue)
						: (object)p_sValue;
					l_oProperty.SetValue(l_oComponent, l_oValue, null);
				}
				return Result.Success;
			});
		}

		/// <summary>The user adds ("add"), updates or deletes a grid row; a grid with OnRowChangeRuleId runs that rule.</summary>
		private Result EditGrid(string p_sAction, string p_sGridID, string p_sKey, IDictionary<string, string> p_Values)
		{
			return Step(() =>
			{
				Grid l_gdGrid = ActiveApplet.Find(p_sGridID) as Grid;
				if (l_gdGrid == null) return new Result(this, 0, ResultSeverity.Error, "No grid " + p_sGridID + ".");
				Result l_oResult = l_gdGrid.Edit(p_sAction, p_sKey, p_Values);
				if (l_oResult.IsSuccess && !string.IsNullOrEmpty(l_gdGrid.OnRowChangeRuleId))
				{
					ActiveApplet.Context.SourceID = l_gdGrid.ID;
					l_oResult += RunRule(l_gdGrid.OnRowChangeRuleId);
				}
				return l_oResult;
			});
		}

		/// <summary>The user answers the open message box ("Yes", "No", "Cancel", "OK").</summary>
		private Result Answer(string p_sAnswer)
		{
			CmdShowMessageBox l_oBox = MessageBox;
			return Step(() =>
			{
				if (l_oBox == null) return new Result(this, 0, ResultSeverity.Error, "No message box is open.");
				MessageBox = null;
				return l_oBox.OnAnswer == null ? Result.Success : l_oBox.OnAnswer(p_sAnswer);
			});
		}

		/// <summary>The user cancels the active modal applet: its clear rule runs and it closes without calling back.</summary>
		private Result Cancel()
		{
			return Step(() =>
			{
				if (m_Applets.Count < 2) return new Result(this, 0, ResultSeverity.Error, "No modal applet is open.");
				VisualApplet l_oApplet = ActiveApplet;
				Result l_oResult = l_oApplet.DefaultClearRule();
				Close(l_oApplet);
				return l_oResult;
			});
		}

		/// <summary>The user clears the active applet.</summary>
		private Result Clear()
		{
			return Step(() => ActiveApplet.DefaultClearRule());
		}
		#endregion

		#region Lifecycle
		internal Result Open(VisualApplet p_oApplet, object[] p_Args)
		{
			p_oApplet.Runtime = this;
			m_Applets.Add(p_oApplet);
			Result l_oResult = p_oApplet.RunSetDefaultValues();
			MethodInfo l_oInitView = null;
			foreach (MethodInfo l_oMethod in p_oApplet.GetType().GetMethods())
			{
				ParameterInfo[] l_Parameters = l_oMethod.GetParameters();
				if (l_oMethod.Name != "InitView" || l_Parameters.Length != p_Args.Length) continue;
				bool l_bFits = true;
				for (int i = 0; i < l_Parameters.Length; i++) l_bFits &= l_Parameters[i].ParameterType.IsInstanceOfType(p_Args[i]);
				if (l_bFits) l_oInitView = l_oMethod;
			}
			if (l_oInitView == null) return l_oResult + new Result(this, 0, ResultSeverity.Error, "No InitView of " + p_oApplet.GetType().Name + " takes these arguments.");
			l_oResult += (Result)l_oInitView.Invoke(p_oApplet, p_Args);
			l_oResult += p_oApplet.RunInitialLoad();
			return l_oResult;
		}

		internal void Close(VisualApplet p_oApplet)
		{
			p_oApplet.RunCleanUpStateSettings();
			m_Applets.Remove(p_oApplet);
		}

		private Result RunRule(string p_sRuleName)
		{
			MethodInfo l_oRule = ActiveApplet.GetType().GetMethod(p_sRuleName, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
			if (l_oRule == null || l_oRule.ReturnType != typeof(Result)) return new Result(this, 0, ResultSeverity.Error, "No rule " + p_sRuleName + ".");
			return (Result)l_oRule.Invoke(ActiveApplet, null);
		}

		/// <summary>Runs one step of the user; a rule that throws is reported as an error. Then the bound controls show their components' values.</summary>
		private Result Step(Func<Result> p_fAction)
		{
			if (MessageBox != null && MessageBox.OnAnswer == null) MessageBox = null;
			foreach (VisualApplet l_oApplet in m_Applets)
			{
				if (l_oApplet.Page != null) l_oApplet.Page.FocusID = null;
				foreach (BindableControl l_oControl in Bindables(l_oApplet.Page)) l_oControl.ValidationMessage = null;
			}
			Result l_oResult;
			try
			{
				l_oResult = p_fAction();
			}
			catch (Exception l_oException)
			{
				Exception l_oCause = l_oException is TargetInvocationException ? l_oException.InnerException : l_oException;
				l_oResult = new Result(this, 0, ResultSeverity.Error, l_oCause.GetType().Name + ": " + l_oCause.Message);
			}
			foreach (VisualApplet l_oApplet in m_Applets)
			{
				foreach (BindableControl l_oControl in Bindables(l_oApplet.Page))
				{
					PropertyInfo l_oProperty;
					object l_oComponent = Bound(l_oApplet, l_oControl, out l_oProperty);
					if (l_oProperty == null) continue;
					object l_oValue = l_oProperty.GetValue(l_oComponent, null);
					l_oControl.Text = l_oValue is bool ? l_oValue.ToString().ToLower() : Converter.CastToString(l_oValue);
				}
			}
			LastResult = l_oResult;
			return l_oResult;
		}

		/// <summary>The component and property a control is bound to ("ComponentID.Property"), or null.</summary>
		private static object Bound(VisualApplet p_oApplet, BindableControl p_oControl, out PropertyInfo p_oProperty)
		{
			p_oProperty = null;
			if (p_oControl.Binding == null) return null;
			string[] l_Parts = p_oControl.Binding.Split('.');
			object l_oComponent = p_oApplet.Components.GetByID(l_Parts[0]);
			if (l_oComponent != null) p_oProperty = l_oComponent.GetType().GetProperty(l_Parts[1]);
			return l_oComponent;
		}

		internal static IEnumerable<BindableControl> Bindables(Control p_oRoot) { return All<BindableControl>(p_oRoot); }

		private static IEnumerable<T> All<T>(Control p_oRoot) where T : Control
		{
			if (p_oRoot == null) yield break;
			foreach (Control l_oChild in p_oRoot.Controls)
			{
				if (l_oChild is T) yield return (T)l_oChild;
				foreach (T l_oFound in All<T>(l_oChild)) yield return l_oFound;
			}
		}
		#endregion

		#region The screen
		/// <summary>The screen: the tree, the active applet's view, the open message box and the last Result's messages.</summary>
		public string Describe()
		{
			StringBuilder l_sbScreen = new StringBuilder();
			foreach (Tree l_trTree in All<Tree>(m_Applets[0].Page))
			{
				l_sbScreen.AppendLine("tree " + l_trTree.ID);
				DescribeNodes(l_sbScreen, l_trTree.Nodes, "  ");
			}
			VisualApplet l_oActive = ActiveApplet;
			l_sbScreen.AppendLine("applet " + l_oActive.GetType().Name + " \"" + l_oActive.Title + "\"" + (l_oActive.Page == null || l_oActive.Page.FocusID == null ? "" : " focus " + l_oActive.Page.FocusID));
			if (l_oActive.Page != null) DescribeControls(l_sbScreen, l_oActive.Page);
			if (MessageBox != null) l_sbScreen.AppendLine("message box (" + MessageBox.Type + "): " + MessageBox.Message);
			if (LastResult != null)
			{
				foreach (string l_sMessage in LastResult.Messages) l_sbScreen.AppendLine("result: " + l_sMessage);
			}
			return l_sbScreen.ToString();
		}

		private static void DescribeNodes(StringBuilder p_sbScreen, List<TreeNodeWeb> p_Nodes, string p_sIndent)
		{
			foreach (TreeNodeWeb l_tnNode in p_Nodes)
			{
				p_sbScreen.AppendLine(p_sIndent + l_tnNode.ID + " \"" + l_tnNode.Text + "\"" + (l_tnNode.MightHaveChildren ? " +" : "")
					+ " [" + string.Join(", ", l_tnNode.ContextMenu.ConvertAll(m => m.RuleName).ToArray()) + "]");
				DescribeNodes(p_sbScreen, l_tnNode.Nodes, p_sIndent + "  ");
			}
		}

		private static void DescribeControls(StringBuilder p_sbScreen, Control p_oParent)
		{
			foreach (Control l_oControl in p_oParent.Controls)
			{
				if (!l_oControl.Visible || l_oControl is Tree) continue;
				BindableControl l_oBindable = l_oControl as BindableControl;
				Grid l_gdGrid = l_oControl as Grid;
				NavigationBar l_nbBar = l_oControl as NavigationBar;
				if (l_oBindable != null)
				{
					p_sbScreen.AppendLine("  " + l_oControl.GetType().Name + " " + l_oControl.ID + " = \"" + System.Web.HttpUtility.HtmlDecode(l_oBindable.Text) + "\""
						+ (l_oBindable.Enabled ? "" : " (disabled)") + (l_oBindable.ValidationMessage == null ? "" : " ! " + l_oBindable.ValidationMessage));
				}
				else if (l_nbBar != null)
				{
					List<MenuCommand> l_Items = l_nbBar.Items.FindAll(i => i.Visible);
					p_sbScreen.AppendLine("  NavigationBar " + l_nbBar.ID + " [" + string.Join(", ", l_Items.ConvertAll(i => i.Text + "=" + i.RuleName).ToArray()) + "]");
				}
				else if (l_gdGrid != null)
				{
					List<GridColumn> l_Columns = l_gdGrid.Columns.FindAll(c => !c.HideAlways || c.ID == l_gdGrid.KeyColumn);
					p_sbScreen.AppendLine("  Grid " + l_gdGrid.ID + (l_gdGrid.Enabled && l_gdGrid.CanEdit ? "" : " (read-only)") + ": " + string.Join(" | ", l_Columns.ConvertAll(c => c.ID).ToArray()));
					foreach (DataRow l_drRow in l_gdGrid.Data.Rows)
					{
						p_sbScreen.AppendLine("    " + string.Join(" | ", l_Columns.ConvertAll(c => !l_drRow.Table.Columns.Contains(c.ID) ? ""
							: l_drRow[c.ID] is DateTime ? ((DateTime)l_drRow[c.ID]).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture)
							: Converter.CastToString(l_drRow[c.ID])).ToArray()));
					}
				}
				else
				{
					DescribeControls(p_sbScreen, l_oControl);
				}
			}
		}
		#endregion
	}
}
