/*
 * Drives a web page that administers installment groups, the schemes under each group and the
 * plans under each scheme, shown as a lazily filled tree. Tree node ids are dot-separated paths
 * such as ROOTNODE, ROOTNODE.7, ROOTNODE.7.15 and ROOTNODE.7.15.42 (group 7, scheme 15, plan 42),
 * and every handler reads the acted-on id from the tree state and picks keys out by segment index.
 * Context-menu entries name the public handlers to call; handlers load or delete components, open
 * child applets with close callbacks, and queue tree commands (reset node, add node) on the page.
 * The detail panel swaps between blank, group and scheme user controls, and the group and scheme
 * components that SetDefaultValues registers in CompList are reused there.
 */
using System;
using System.Collections;
using System.Data;

using Welririx.Core;
using Welririx.Core.ServerApplication;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
	/// <summary>
	/// Installments Setup allows administration to define recurring payments for charges.
	/// </summary>
	public class ManageInstallmentsApplet : VisualApplet
	{
		#region Result Codes
		/// <summary>
		/// Codes attached to failure results: NULLComponent when a factory or lookup gives null,
		/// NOTFOUNDControl when a page control or the tree state is missing, FAILEDLoad for load
		/// failures and FAILEDOperation when a confirmation box cannot be opened.
		/// </summary>
		public struct ResultCodesApplet
		{
			public static long NULLComponent = 0L;
			public static long NOTFOUNDControl = 1L;
			public const long FAILEDLoad		= 2L;
			public const long FAILEDOperation	= 3L;
		}
		#endregion Result Codes

		#region Member Variables
		/// <summary>
		/// ID under which SetDefaultValues registers the scheme component in CompList;
		/// DisplayInstallmentScheme and DisplayInstallmentPlan fetch the same instance back by this
		/// ID.
		/// </summary>
		private const string   m_INSTALLMENTSCHEME								= "InstallmentScheme";

		/// <summary>
		/// ID of the group component in CompList, filled by SetDefaultValues and read by
		/// DisplayInstallmentGroup.
		/// </summary>
		private const string   m_INSTALLMENTGROUP								= "InstallmentGroup";

		/// <summary>
		/// Monikers passed to NewComponent; each call yields a fresh component, which callers cast
		/// to the matching interface and null-check.
		/// </summary>
		private const string   m_INSTALLMENTGROUPMoniker						= "Welririx.Billing.InstallmentGroup";
			
		private const string   m_INSTALLMENTGROUPSMoniker						= "Welririx.Billing.InstallmentGroupCollection";

		private const string   m_INSTALLMENTSCHEMEMoniker						= "Welririx.Billing.InstallmentScheme";

		private const string   m_INSTALLMENTSCHEMESMoniker						= "Welririx.Billing.InstallmentSchemeCollection";

		private const string   m_INSTALLMENTPLANMoniker							= "Welririx.Billing.InstallmentPlan";

		private const string   m_INSTALLMENTPLANSMoniker						= "Welririx.Billing.InstallmentPlanCollection";

		/// <summary>
		/// Names of the child applets opened through CallChildApplet; their close callbacks refresh
		/// parts of the tree.
		/// </summary>
		private const string   m_INSTALLMENTMODIFYGROUPApplet					= "Welririx.Billing.InstallmentsModifyGroupApplet";

		private const string   m_INSTALLMENTMODIFYSCHEMEApplet					= "Welririx.Billing.InstallmentsModifySchemeApplet";

		private const string   m_INSTALLMENTCREATESCHEDULEApplet				= "Welririx.Billing.InstallmentsCreateScheduleApplet";

		/// <summary>
		/// Search text box, read by OnClickSearchKeyword and emptied by DefaultClearRule.
		/// </summary>
		private const string   m_SEARCHKEYWORDEditBox							= "ebSearchKeyword";
			
		private const string   m_MANAGESETUPINSTALLMENTPAGE						= "ManageInstallments.aspx";

		/// <summary>
		/// ID of the tree control; every tree command and the tree-state lookup use it.
		/// </summary>
		private const string   m_INSTALLMENTSETUPTree							= "trInstallmentSetup";

		/// <summary>
		/// Container whose user control SwapView replaces to show the blank, group or scheme detail
		/// panel.
		/// </summary>
		private const string   m_DISPLAYINSTALLMENTSETUPUCC						= "UCCInstallments";			
		
		private const string   m_INSTALLMENTSCHEMEUserControl					= "InstallmentsScheme.ascx";

		private const string   m_INSTALLMENTGROUPUserControl					= "InstallmentsGroup.ascx";

		/// <summary>
		/// Group areas whose input controls DisablePageControls switches off so the detail panel is
		/// read-only.
		/// </summary>
		private const string   m_INSTALLMENTGROUPGroupArea						= "gaInstallmentGroup";

		private const string   m_INSTALLMENTSCHEMEGroupArea						= "gaInstallmentScheme";
			
		private const string   m_BLANKINSTALMENTSETUPUCC						= "InstalmentsBlankPage.ascx";

		/// <summary>
		/// Label in the group panel that DisplayDefaultGroup fills with the default group's code.
		/// </summary>
		private const string   m_DEFAULTGROUPLabel								= "lblDefaultGroup";

		/// <summary>
		/// Grid in the scheme panel that receives the plan rows built by
		/// CreateInstallmentPlanDataTable and LoadInstallmentPlans.
		/// </summary>
		private const string   m_INSTALLMENTPLANSGrid							= "gdInstallmentPlans";

		/// <summary>
		/// Message IDs resolved to localised text through GetMessage or LoadLocalString before
		/// being shown in a message box.
		/// </summary>
		private const string   m_INVALIDSCHEME									= "INVALIDSCHEME";

		private const string   m_INVALIDDELETE									= "INVALIDDELETE";
		
		private const string   m_INVALIDCREATESCHEDULE							= "INVALIDCREATESCHEDULE";

		private const string   m_INVALIDVIEWSCHEDULE							= "INVALIDVIEWSCHEDULE";

		private const string   m_DELETEGROUP									= "DELETEGROUP";

		private const string   m_DELETESCHEME									= "DELETESCHEME";

		private const string   m_DELETEPLAN										= "DELETEPLAN";

		private const string   m_DEFAULTGROUP									= "DEFAULTGROUP";
	
		private const string   m_PAGETITLE										= "Installments Setup";

		/// <summary>
		/// Id of the top node under the tree's own "Root"; every group, scheme and plan id starts
		/// with it, and OnClickChildNode compares it after ToUpper.
		/// </summary>
		private const string   m_ROOTNODE										= "ROOTNODE";
		#endregion Member Variables

		/// <summary>
		/// PageUrl
		/// </summary>
		protected override string PageUrl	{ get { return PagePath + "/" + m_MANAGESETUPINSTALLMENTPAGE; } }

		/// <summary>
		/// Constructor
		/// </summary>
		public ManageInstallmentsApplet() : base()
		{
		}		

		/// <summary>
		/// SetDefaultValues
		/// </summary>
		protected override Result SetDefaultValues()
		{
			// Creates one group and one scheme component and registers them in CompList so the
			// display methods can reload them by key instead of creating new ones.
			Result		_result = Result.Success;

			// Base defaults run first; their result gates both component registrations.
			_result += base.SetDefaultValues();
			
			if (_result.IsSuccess)
			{
				IInstallmentGroup	_objInstallmentGroup	= NewComponent(m_INSTALLMENTGROUPMoniker, CurrentUser) as IInstallmentGroup;

				if (_objInstallmentGroup != null)
				{
					CompList.Add(_objInstallmentGroup, m_INSTALLMENTGROUP);
				}
				else
				{
					_result += new Result(	this,
											ResultCodesApplet.NULLComponent,
											ResultSeverity.Critical,
											Strings.LoadLocalString("ManageInstallmentsApplet_SetDefaultValuesNullGroupObj"));
				}
			}

			// Runs only when the group step succeeded, so a null group component also leaves the
			// scheme unregistered.
			if (_result.IsSuccess)
			{
				IInstallmentScheme	_objInstallmentScheme	= NewComponent(m_INSTALLMENTSCHEMEMoniker, CurrentUser) as IInstallmentScheme;

				if (_objInstallmentScheme != null)
				{
					CompList.Add(_objInstallmentScheme, m_INSTALLMENTSCHEME);
				}
				else
				{
					_result += new Result(	this,
											ResultCodesApplet.NULLComponent,
											ResultSeverity.Critical,
											Strings.LoadLocalString("ManageInstallmentsApplet_SetDefaultValuesNullSchemeObj"));
				}
			}

			return _result;
		}		

		/// <summary>
		/// CleanUpStateSettings
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			// No state of its own is cleared here; only the base cleanup runs.
			base.CleanUpStateSettings();
		}
		
		/// <summary>
		/// InitView
		/// </summary>
		public override Result InitView()
		{
			Result	_result = Result.Success;
			
			// The view page is PagePath joined with ManageInstallments.aspx, as built by PageUrl.
			_result += SetViewPage(PageUrl);

			return _result;
		}

		/// <summary>
		/// InitialLoad
		/// </summary>
		protected override Result InitialLoad()
		{
			Result	_result = Result.Success;

			// Base loading must succeed before the tree is built.
			_result += base.InitialLoad();

			if (_result.IsSuccess)
			{			
				// Adds the root node, with its expander set from the number of groups, and sets
				// the tab title.
				_result += RenderInstallmentSetup();
			}

			return _result;
		}

		/// <summary>
		/// DefaultClearRule
		/// </summary>
		public override Result DefaultClearRule()
		{			
			// Resets the page to its start: empty search text, a tree with only the root node, and
			// the blank detail panel.
			Result		_result = Result.Success;

			_result += SetControlValueContaining(m_SEARCHKEYWORDEditBox, NullDefault.StringDefault);

			if (_result.IsSuccess)
			{
				IInstallmentGroupCollection		_objInstallmentGroups	= NewComponent(m_INSTALLMENTGROUPSMoniker, CurrentUser) as IInstallmentGroupCollection;

				// The reset of the root and its siblings is queued before RenderInstallmentSetup
				// queues the new root node, so the rebuilt root replaces the old branch.
				_result += Page.AddCommand(new CmdResetNodeAndSiblings(m_INSTALLMENTSETUPTree, m_ROOTNODE));

				// Load fills the collection with all groups; its Count decides whether the new
				// root node shows an expander.
				_result += _objInstallmentGroups.Load();

				if (_result.IsSuccess)
				{
					_result += RenderInstallmentSetup(_objInstallmentGroups);

					if (_result.IsSuccess)
					{
						// The detail panel goes blank because no node is selected after the reset.
						_result += SwapView(m_DISPLAYINSTALLMENTSETUPUCC, PagePath + "/" + m_BLANKINSTALMENTSETUPUCC);
					}
				}
			} 

			return _result;
		}

		/// <summary>
		/// OnClickChildNode
		/// </summary>
		public Result OnClickChildNode()
		{
			// Fills in the children of the node the user expanded, choosing the level by the
			// number of dot segments in its id.
			Result		_result = Result.Success;			
			string		_sActionNodeId = NullDefault.StringDefault;

			_result += GetActionNodeId(out _sActionNodeId);

			if (_result.IsSuccess)
			{
				// Only the bare root id matches here; since ROOTNODE splits into one segment, at
				// most one of the three branches runs for any id.
				if (_sActionNodeId.ToUpper().Equals(m_ROOTNODE))
				{
					_result += RenderInstallmentGroup();							
				}

				// Two segments, e.g. ROOTNODE.7, is a group node, so its schemes are added beneath
				// it.
				if (_sActionNodeId.ToUpper().Split('.').Length ==2)
				{
					_result += RenderInstallmentScheme(_sActionNodeId);
				}

				// Three segments, e.g. ROOTNODE.7.15, is a scheme node, so its plans are added;
				// plan ids have four segments and render nothing.
				if (_sActionNodeId.ToUpper().Split('.').Length ==3)
				{
					_result += RenderInstallmentPlan(_sActionNodeId);
				}
			}

			return _result;
		}

		/// <summary>
		/// OnClickDeleteInstallmentGroup
		/// </summary>
		public Result OnClickDeleteInstallmentGroup()
		{
			// Asks for confirmation; the deletion itself runs later in DeleteInstallmentGroup,
			// which the message box calls back with the pressed button.
			Result	_result = Result.Success;
			string	_sMessage = NullDefault.StringDefault;
	
			_result += LoadLocalString(ref _sMessage, m_DELETEGROUP);

			// Button2 is passed as the box's selected button; the callback gets the button text as
			// its first parameter.
			_result += OpenMessageBox(_sMessage, CmdShowMessageBox.MessageBoxType.YesNoCancel, new EventDelegate(DeleteInstallmentGroup), CmdShowMessageBox.MessageBoxButton.Button2);

			// A failure to load the text or open the box gets an extra FAILEDOperation result
			// naming this handler.
			if (!_result.IsSuccess)
			{
				_result += new Result(	this,
										ResultCodesApplet.FAILEDOperation,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_OnClickDeleteInstallmentGroupUnabletoOpenMessageBox"));
			}

			return _result;
		}

		/// <summary>
		/// DeleteInstallmentGroup
		/// </summary>
		public Result DeleteInstallmentGroup(params object [] p_objParams)
		{
			// Message box callback; p_objParams[0] is the pressed button and only "Yes" leads to a
			// deletion, any other answer returns Success with no change.
			Result			_result						= Result.Success;		
			
			if (p_objParams[0].Equals("Yes"))
			{
				string					_sActionNodeId				= string.Empty;			
				
				_result += GetActionNodeId(out _sActionNodeId);

				if (_result.IsSuccess)
				{
					IInstallmentGroup		_objInstallmentGroup	= NewComponent(m_INSTALLMENTGROUPMoniker, CurrentUser) as IInstallmentGroup;

					if (_objInstallmentGroup != null)
					{
						// Segment 1 of a group id is the group key, e.g. ROOTNODE.7 gives 7.
						_objInstallmentGroup.InstallmentGroupKey	= Converter.CastToInt(_sActionNodeId.Split('.')[1]);

						// The group is loaded by key before Delete so that Delete acts on the
						// stored record.
						_result += _objInstallmentGroup.LoadByKey();

						if (_result.IsSuccess)
						{							
							_result += _objInstallmentGroup.Delete();

							// Reset root 
							if (_result.IsSuccess)
							{
								// The root node is reset once the deletion has succeeded.
								_result += Page.AddCommand(new CmdResetNode(m_INSTALLMENTSETUPTree, m_ROOTNODE));
							}								
						}
						
						// Rebuilds the root from a fresh load of all groups so the deleted group
						// disappears and the root expander reflects the new count, then blanks the
						// detail panel.
						if (_result.IsSuccess)
						{
							// Refresh the installmentsetup treeview node.
							IInstallmentGroupCollection	_objInstallmentGroups	= NewComponent(m_INSTALLMENTGROUPSMoniker, CurrentUser) as IInstallmentGroupCollection;
							
							// Resetting the root and its siblings is queued before the root node
							// is added again by RenderInstallmentSetup.
							_result += Page.AddCommand(new CmdResetNodeAndSiblings(m_INSTALLMENTSETUPTree, m_ROOTNODE));

							_result += _objInstallmentGroups.Load();

							if (_result.IsSuccess)
							{
								_result += RenderInstallmentSetup(_objInstallmentGroups);
							}							

							if (_result.IsSuccess)
							{
								_result += SwapView(m_DISPLAYINSTALLMENTSETUPUCC, PagePath + "/" + m_BLANKINSTALMENTSETUPUCC);
							}
						}
					}
				}
			}

			return _result;
		}

		/// <summary>
		/// OnClickDeleteInstallmentScheme
		/// </summary>
		public Result OnClickDeleteInstallmentScheme()
		{
			Result	_result = Result.Success;
			string	_sMessage = NullDefault.StringDefault;
	
			_result += LoadLocalString(ref _sMessage, m_DELETESCHEME);

			_result += OpenMessageBox(_sMessage, CmdShowMessageBox.MessageBoxType.YesNoCancel, new EventDelegate(DeleteInstallmentScheme), CmdShowMessageBox.MessageBoxButton.Button2);

			if (!_result.IsSuccess)
			{
				_result += new Result(	this,
										ResultCodesApplet.FAILEDOperation,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_OnClickDeleteInstallmentSchemeUnabletoOpenMessageBox"));
			}

			return _result;
		}

		/// <summary>
		/// DeleteInstallmentScheme
		/// </summary>
		public Result DeleteInstallmentScheme(params object [] p_objParams)
		{
			// Message box callback for scheme deletion; only "Yes" deletes, and the action node
			// must be a scheme id such as ROOTNODE.7.15.
			Result			_result						= Result.Success;		
			
			if (p_objParams[0].Equals("Yes"))
			{
				string					_sActionNodeId				= string.Empty;			
				
				_result += GetActionNodeId(out _sActionNodeId);

				if (_result.IsSuccess)
				{
					IInstallmentScheme	_objInstallmentScheme	= NewComponent(m_INSTALLMENTSCHEMEMoniker, CurrentUser) as IInstallmentScheme;

					if (_objInstallmentScheme != null)
					{						
						// Segment 2 is the scheme key, 15 in ROOTNODE.7.15.
						_objInstallmentScheme.InstallmentSchemeKey	= Converter.CastToInt(_sActionNodeId.Split('.')[2]);

						_result += _objInstallmentScheme.LoadByKey();

						if (_result.IsSuccess)
						{
							_result += _objInstallmentScheme.Delete();

							// Refresh the parent node of the deleted scheme.
							if (_result.IsSuccess)
							{
								// Resets the parent group node, ROOTNODE.7 in the example, built
								// from the first two segments.
								_result += Page.AddCommand(new CmdResetNode(m_INSTALLMENTSETUPTree,
																			_sActionNodeId.Split('.')[0] + "." + _sActionNodeId.Split('.')[1]));
							}
						}
						
						// Re-adds all group nodes under a reset root, then the schemes of the
						// affected group, so both levels reflect the deletion.
						if (_result.IsSuccess)
						{
							// Refresh the installmentsetup treeview node.
							_result += Page.AddCommand(new CmdResetNode(m_INSTALLMENTSETUPTree, m_ROOTNODE));
							// Group nodes are re-added with their expander flags recomputed from
							// the current scheme counts.
							_result += RenderInstallmentGroup();
							
							// Schemes of the group are re-added under ROOTNODE.<group key>, with
							// the key parsed to int and turned back into text.
							if (_result.IsSuccess)
							{
								// Refresh the installmentgroup node of the deleted scheme.
								_result += RenderInstallmentScheme(m_ROOTNODE + "." + Converter.CastToInt(_sActionNodeId.Split('.')[1]));
							}

							if (_result.IsSuccess)
							{
								_result += SwapView(m_DISPLAYINSTALLMENTSETUPUCC, PagePath + "/" + m_BLANKINSTALMENTSETUPUCC);
							}
						}
					}
				}
			}

			return _result;
		}

		/// <summary>
		/// OnDeleteInstallmentPlan
		/// </summary>
		public Result OnDeleteInstallmentPlan()
		{
			Result	_result = Result.Success;
			string	_sMessage = NullDefault.StringDefault;
	
			_result += LoadLocalString(ref _sMessage, m_DELETEPLAN);

			_result += OpenMessageBox(_sMessage, CmdShowMessageBox.MessageBoxType.YesNoCancel, new EventDelegate(DeleteInstallmentPlan), CmdShowMessageBox.MessageBoxButton.Button2);

			if (!_result.IsSuccess)
			{
				_result += new Result(	this,
										ResultCodesApplet.FAILEDOperation,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_OnDeleteInstallmentPlanUnabletoOpenMessageBox"));
			}

			return _result;
		}

		/// <summary>
		/// DeleteInstallmentPlan
		/// </summary>
		public Result DeleteInstallmentPlan(params object [] p_objParams)
		{
			Result			_result						= Result.Success;		
			
			// Message box callback for plan deletion; only "Yes" deletes, and the action node must
			// be a plan id such as ROOTNODE.7.15.42.
			if (p_objParams[0].Equals("Yes"))
			{
				string					_sActionNodeId				= string.Empty;			
				
				_result += GetActionNodeId(out _sActionNodeId);

				if (_result.IsSuccess)
				{
					IInstallmentPlan	_objInstallmentPlan	= NewComponent(m_INSTALLMENTPLANMoniker, CurrentUser) as IInstallmentPlan;

					if (_objInstallmentPlan != null)
					{						
						// Segment 3 is the plan key, 42 in ROOTNODE.7.15.42.
						_objInstallmentPlan.InstallmentPlanKey	= Converter.CastToInt(_sActionNodeId.Split('.')[3]);

						_result += _objInstallmentPlan.LoadByKey();

						if (_result.IsSuccess)
						{
							_result += _objInstallmentPlan.Delete();

							// Refresh the parent nodes of the deleted plan.
							if (_result.IsSuccess)
							{
								// Both reset commands target the group node ROOTNODE.7: the first
								// joins the raw segments, the second rebuilds the id from the
								// parsed group key.
								_result += Page.AddCommand(new CmdResetNode(m_INSTALLMENTSETUPTree,
																			_sActionNodeId.Split('.')[0] + "." + _sActionNodeId.Split('.')[1]));

								_result += Page.AddCommand(new CmdResetNode(m_INSTALLMENTSETUPTree,
																			m_ROOTNODE + "." + Converter.CastToInt(_sActionNodeId.Split('.')[1])));
							}
						}
						
						// Re-adding the group's schemes recomputes each scheme's expander from its
						// plan count, so a scheme that lost its last plan shows none.
						if (_result.IsSuccess)
						{
							// Refresh the installmentgroup node of the deleted scheme.
							_result += RenderInstallmentScheme(m_ROOTNODE + "." + Converter.CastToInt(_sActionNodeId.Split('.')[1]));
						}

						if (_result.IsSuccess)
						{
							_result += SwapView(m_DISPLAYINSTALLMENTSETUPUCC, PagePath + "/" + m_BLANKINSTALMENTSETUPUCC);
						}
					}
				}
			}

			return _result;
		}

		/// <summary>
		/// OnClickEditInstallmentGroup
		/// </summary>
		public Result OnClickEditInstallmentGroup()
		{
			// Opens the group applet for the selected group, passing the group key from segment 1;
			// OnCloseInstallmentSetupModifyGroup refreshes the tree when it closes.
			Result					_result						= Result.Success;			
			string					_sActionNodeId				= string.Empty;
			
			_result += GetActionNodeId(out _sActionNodeId);

			if (_result.IsSuccess)
			{
				_result += CallChildApplet(m_INSTALLMENTMODIFYGROUPApplet, new EventDelegate(OnCloseInstallmentSetupModifyGroup), Converter.CastToInt(_sActionNodeId.Split('.')[1]));
			}

			return _result;
		}

		/// <summary>
		/// OnClickEditInstallmentScheme
		/// </summary>
		public Result OnClickEditInstallmentScheme()
		{
			// Opens the scheme applet with the group key and scheme key, e.g. 7 and 15 for
			// ROOTNODE.7.15.
			Result					_result						= Result.Success;	
			string					_sActionNodeId				= string.Empty;
			
			_result += GetActionNodeId(out _sActionNodeId);

			if (_result.IsSuccess)
			{
				_result += CallChildApplet(m_INSTALLMENTMODIFYSCHEMEApplet, new EventDelegate(OnCloseInstallmentSetupModifyScheme),
											Converter.CastToInt(_sActionNodeId.Split('.')[1]),
											Converter.CastToInt(_sActionNodeId.Split('.')[2]));
			}

			return _result;
		}

		/// <summary>
		/// OnClickInstallmentGroup
		/// </summary>
		public Result OnClickInstallmentGroup()
		{
			// Opens the group applet with no key, unlike OnClickEditInstallmentGroup, which passes
			// the selected group's key.
			Result		_result = Result.Success;			
			
			_result += CallChildApplet(m_INSTALLMENTMODIFYGROUPApplet, new EventDelegate(OnCloseInstallmentSetupModifyGroup));

			return _result;
		}

		/// <summary>
		/// OnClickInstallmentScheme
		/// </summary>
		public Result OnClickInstallmentScheme()
		{
			// Opens the scheme applet for a new scheme under the selected group, except that a
			// Percentage group gets a new scheme only while it has none.
			Result					_result						= Result.Success;		
			string					_sActionNodeId				= string.Empty;			
			IInstallmentGroup		_objInstallmentGroup		= NewComponent(m_INSTALLMENTGROUPMoniker, CurrentUser) as IInstallmentGroup;
			
			if (_objInstallmentGroup != null)
			{
				_result += GetActionNodeId(out _sActionNodeId);

				if (_result.IsSuccess)
				{
					// The group key comes from segment 1 of the group node id.
					_objInstallmentGroup.InstallmentGroupKey	= Converter.CastToInt(_sActionNodeId.Split('.')[1]);
					
					_result += _objInstallmentGroup.LoadByKey();

					if (_result.IsSuccess)
					{
						// Only Percentage groups are checked for existing schemes; other group
						// types go straight to the applet.
						if (_objInstallmentGroup.GroupType == GroupType.Percentage)
						{
							// Check if there are collection of Installment Scheme per group.
							IInstallmentSchemeCollection  _objInstallmentSchemes	= NewComponent(m_INSTALLMENTSCHEMESMoniker, CurrentUser) as IInstallmentSchemeCollection;
							if (_objInstallmentSchemes != null)
							{
								_objInstallmentSchemes.InstallmentGroup		= Converter.CastToInt(_sActionNodeId.Split('.')[1]);		
								
								_result += _objInstallmentSchemes.Load();
							}
							else
							{
								_result += new Result(	this,
														ResultCodesApplet.NULLComponent,
														ResultSeverity.Critical,
														"Null Installment Scheme collection in OnClickInstallmentScheme().");
							}
							
							// At least one scheme already in a Percentage group shows
							// INVALIDSCHEME and returns before the applet is opened.
							if (_result.IsSuccess && _objInstallmentSchemes.Count > 0)
							{
								_result += DisplayMessage(m_INVALIDSCHEME);
								return _result;
							}
						}
					}
					else
					{
						// A failed group load adds FAILEDLoad, which stops the applet call below.
						_result += new Result(	this,
												ResultCodesApplet.FAILEDLoad,
												ResultSeverity.Critical,
												"Failed Load Installment Group object in OnClickInstallmentScheme().");
					}
				}
				
				// Passes only the group key, so the applet gets one key here against two from
				// OnClickEditInstallmentScheme.
				if (_result.IsSuccess)
				{
					_result += CallChildApplet(m_INSTALLMENTMODIFYSCHEMEApplet, new EventDelegate(OnCloseInstallmentSetupModifyScheme), Converter.CastToInt(_sActionNodeId.Split('.')[1]));
				}
			}
			else
			{
				_result += new Result(	this,
										ResultCodesApplet.NULLComponent,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_OnClickInstallmentSchemeNullGroupObj"));
			}

			return _result;
		}

		/// <summary>
		/// OnClickInstallmentSchedule
		/// </summary>
		public Result OnClickInstallmentSchedule()
		{
			// Opens the schedule applet in INSERT mode, choosing its key arguments by the depth of
			// the selected node and checking that the level below has entries.
			Result					_result						= Result.Success;		
			string					_sActionNodeId				= string.Empty;
			
			_result += GetActionNodeId(out _sActionNodeId);

			// Nothing happens for an empty action node id.
			if (_sActionNodeId.Length > 0)
			{
				// Group node: at least one scheme in the group is required, otherwise
				// INVALIDCREATESCHEDULE is shown.
				if (_sActionNodeId.ToUpper().Split('.').Length == 2)
				{					
					IInstallmentSchemeCollection	_objInstallmentSchemes  = NewComponent(m_INSTALLMENTSCHEMESMoniker, CurrentUser) as IInstallmentSchemeCollection;
					if (_objInstallmentSchemes != null)
					{
						_result += LoadInstallmentSchemes(_objInstallmentSchemes, Converter.CastToInt(_sActionNodeId.Split('.')[1]));
					
						if (_result.IsSuccess)
						{
							if (_objInstallmentSchemes.Count > 0)
							{
								_result += CallChildApplet(m_INSTALLMENTCREATESCHEDULEApplet,
													new EventDelegate(OnCloseInstallmentSchedule),
													Converter.CastToInt(_sActionNodeId.Split('.')[1]), "INSERT");
							}
							else
							{
								_result += DisplayMessage(m_INVALIDCREATESCHEDULE);
							}
						}
					}
				}

				if (_sActionNodeId.ToUpper().Split('.').Length == 3)
				{
					IInstallmentPlanCollection		_objInstallmentPlans	= NewComponent(m_INSTALLMENTPLANSMoniker) as IInstallmentPlanCollection;
					if (_objInstallmentPlans != null)
					{
						// Scheme node: plans are filtered by the scheme key in segment 2, and at
						// least one is required.
						_result += LoadInstallmentPlan(_objInstallmentPlans, Converter.CastToInt(_sActionNodeId.Split('.')[2]));	

						if (_result.IsSuccess)
						{
							if (_objInstallmentPlans.Count > 0)
							{
								_result += CallChildApplet(m_INSTALLMENTCREATESCHEDULEApplet,
													new EventDelegate(OnCloseInstallmentSchedule),
													Converter.CastToInt(_sActionNodeId.Split('.')[1]),
													Converter.CastToInt(_sActionNodeId.Split('.')[2]), "INSERT");
							}
							else
							{
								_result += DisplayMessage(m_INVALIDCREATESCHEDULE);
							}
						}
					}
				}

				// Plan node: group, scheme and plan keys are passed with no count check.
				if (_sActionNodeId.ToUpper().Split('.').Length == 4)
				{
					_result += CallChildApplet(m_INSTALLMENTCREATESCHEDULEApplet, new EventDelegate(OnCloseInstallmentSchedule),
										Converter.CastToInt(_sActionNodeId.Split('.')[1]),
										Converter.CastToInt(_sActionNodeId.Split('.')[2]),
										Converter.CastToInt(_sActionNodeId.Split('.')[3]), "INSERT");
				}
			}

			return _result;
		}

		/// <summary>
		/// OnClickInstallmentViewSchedule
		/// </summary>
		public Result OnClickInstallmentViewSchedule()
		{
			// Same dispatch as OnClickInstallmentSchedule but opens the schedule applet in VIEW
			// mode and shows INVALIDVIEWSCHEDULE when the level below is empty.
			Result					_result						= Result.Success;		
			string					_sActionNodeId				= string.Empty;
			
			_result += GetActionNodeId(out _sActionNodeId);

			if (_sActionNodeId.Length > 0)
			{
				// Group node: needs at least one scheme in the group.
				if (_sActionNodeId.ToUpper().Split('.').Length == 2)
				{					
					IInstallmentSchemeCollection	_objInstallmentSchemes  = NewComponent(m_INSTALLMENTSCHEMESMoniker, CurrentUser) as IInstallmentSchemeCollection;
					if (_objInstallmentSchemes != null)
					{
						_result += LoadInstallmentSchemes(_objInstallmentSchemes, Converter.CastToInt(_sActionNodeId.Split('.')[1]));
					
						if (_result.IsSuccess)
						{
							if (_objInstallmentSchemes.Count > 0)
							{
								_result += CallChildApplet(m_INSTALLMENTCREATESCHEDULEApplet,
													new EventDelegate(OnCloseInstallmentSchedule),
													Converter.CastToInt(_sActionNodeId.Split('.')[1]), "VIEW");
							}
							else
							{
								_result += DisplayMessage(m_INVALIDVIEWSCHEDULE);
							}
						}
					}
				}

				// Scheme node: needs at least one plan under the scheme in segment 2.
				if (_sActionNodeId.ToUpper().Split('.').Length == 3)
				{
					IInstallmentPlanCollection		_objInstallmentPlans	= NewComponent(m_INSTALLMENTPLANSMoniker, CurrentUser) as IInstallmentPlanCollection;
					if (_objInstallmentPlans != null)
					{
						_result += LoadInstallmentPlan(_objInstallmentPlans, Converter.CastToInt(_sActionNodeId.Split('.')[2]));	

						if (_result.IsSuccess)
						{
							if (_objInstallmentPlans.Count > 0)
							{
								_result += CallChildApplet(m_INSTALLMENTCREATESCHEDULEApplet,
													new EventDelegate(OnCloseInstallmentSchedule),
													Converter.CastToInt(_sActionNodeId.Split('.')[1]),
													Converter.CastToInt(_sActionNodeId.Split('.')[2]), "VIEW");
							}
							else
							{
								_result += DisplayMessage(m_INVALIDVIEWSCHEDULE);
							}
						}
					}
				}

				// Plan node: passes all three keys directly.
				if (_sActionNodeId.ToUpper().Split('.').Length == 4)
				{
					_result += CallChildApplet(m_INSTALLMENTCREATESCHEDULEApplet, new EventDelegate(OnCloseInstallmentSchedule),
										Converter.CastToInt(_sActionNodeId.Split('.')[1]),
										Converter.CastToInt(_sActionNodeId.Split('.')[2]),
										Converter.CastToInt(_sActionNodeId.Split('.')[3]), "VIEW");
				}
			}

			return _result;
		}

		/// <summary>
		/// OnCloseInstallmentSchedule
		/// </summary>
		public Result OnCloseInstallmentSchedule(params object [] p_objInstallmentSetup)
		{
			// Close callback of the schedule applet; it returns Success without touching the tree
			// or the panel.
			Result		_result						= Result.Success;

			return _result;
		}

		/// <summary>
		/// OnClickNode
		/// </summary>
		public Result OnClickNode()
		{
			// Shows a read-only detail panel for the selected node, picked by segment count; the
			// root gives the blank panel.
			Result		_result						= Result.Success;
			string		_sActionNodeId				= NullDefault.StringDefault;

			_result += GetActionNodeId(out _sActionNodeId);

			if (_result.IsSuccess)
			{
				// A single segment is the root node, so the panel is blanked.
				if (_sActionNodeId.ToUpper().Split('.').Length == 1)
				{
					_result += SwapView(m_DISPLAYINSTALLMENTSETUPUCC, PagePath + "/" + m_BLANKINSTALMENTSETUPUCC);
				}

				if (_sActionNodeId.ToUpper().Split('.').Length == 2)
				{
					// Group node: shows the group control for the key in segment 1 and then
					// disables its inputs.
					_result += DisplayInstallmentGroup(Converter.CastToInt(_sActionNodeId.ToUpper().Split('.')[1]));

					if (_result.IsSuccess)
					{
						_result += DisablePageControls(m_INSTALLMENTGROUPGroupArea);
					}
				}

				if (_sActionNodeId.ToUpper().Split('.').Length == 3)
				{
					// Scheme node: shows the scheme control and all of the scheme's plans in the
					// grid.
					_result += DisplayInstallmentScheme(Converter.CastToInt(_sActionNodeId.ToUpper().Split('.')[2]));

					if (_result.IsSuccess)
					{
						_result += DisablePageControls(m_INSTALLMENTSCHEMEGroupArea);
					}
				}

				if (_sActionNodeId.ToUpper().Split('.').Length == 4)
				{
					// Plan node, e.g. ROOTNODE.7.15.42: shows scheme 15 in the scheme control with
					// only plan 42 in the grid.
					_result += DisplayInstallmentPlan(Converter.CastToInt(_sActionNodeId.ToUpper().Split('.')[2]),
													  Converter.CastToInt(_sActionNodeId.ToUpper().Split('.')[3]));

					if (_result.IsSuccess)
					{
						// Plan details live in the scheme control, so the scheme group area is the
						// one disabled.
						_result += DisablePageControls(m_INSTALLMENTSCHEMEGroupArea);
					}
				}
			}
			
			return _result;
		}

		/// <summary>
		/// OnClickSearchKeyword
		/// </summary>
		public Result OnClickSearchKeyword()
		{
			// Rebuilds the tree to show only branches that match the search text and blanks the
			// detail panel.
			Result	_result = Result.Success;

			// A null value means the search box was not found, which is reported as
			// NOTFOUNDControl.
			object	_oValue = GetControlValueContaining(m_SEARCHKEYWORDEditBox);
				
			if (_oValue != null)
			{
				string	_sSearchKeyword	= Converter.CastToString(_oValue);				

				// An empty keyword is passed on unchanged; the collections decide what it matches.
				_result += LoadSearchInstallmentTree(_sSearchKeyword);

				if (_result.IsSuccess)
				{
					_result += SwapView(m_DISPLAYINSTALLMENTSETUPUCC, PagePath + "/" + m_BLANKINSTALMENTSETUPUCC);
				}
			}
			else
			{
				_result += new Result(	this,
										ResultCodesApplet.NOTFOUNDControl,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_OnClickSearchKeywordSearchEditBoxNotFound"));
			}
		
			return _result;
		}

		/// <summary>
		/// OnClickModifyInstallmentPlan
		/// </summary>
		public Result OnClickModifyInstallmentPlan()
		{
			// Opens the scheme applet, not a separate plan applet, with group, scheme and plan
			// keys from ROOTNODE.g.s.p, and uses the scheme close callback.
			Result					_result						= Result.Success;	
			string					_sActionNodeId				= string.Empty;
			
			_result += GetActionNodeId(out _sActionNodeId);

			if (_result.IsSuccess)
			{
				_result += CallChildApplet(m_INSTALLMENTMODIFYSCHEMEApplet, new EventDelegate(OnCloseInstallmentSetupModifyScheme),
											Converter.CastToInt(_sActionNodeId.Split('.')[1]),
											Converter.CastToInt(_sActionNodeId.Split('.')[2]),
											Converter.CastToInt(_sActionNodeId.Split('.')[3]));
			}

			return _result;
		}

		/// <summary>
		/// OnCloseInstallmentSetupModifyGroup
		/// </summary>
		public Result OnCloseInstallmentSetupModifyGroup(params object [] p_objInstallmentSetup)
		{
			// Close callback of the group applet: refreshes the group level only when it returned
			// values, while a null argument array is reported as NULLComponent.
			Result		_result						= Result.Success;

			if (p_objInstallmentSetup != null)
			{
				// An argument array no longer than NullDefault.IntDefault leaves the tree as it
				// is.
				if (p_objInstallmentSetup.Length > NullDefault.IntDefault)
				{
					IInstallmentGroupCollection			_objInstallmentGroups	= NewComponent(m_INSTALLMENTGROUPSMoniker, CurrentUser) as IInstallmentGroupCollection;
						
					// Only the success of this load gates the refresh; the group nodes themselves
					// come from a fresh load in RenderInstallmentGroup.
					_result += _objInstallmentGroups.Load();

					if (_result.IsSuccess)
					{
						// The root is reset before the groups are added again, then the panel is
						// blanked.
						_result += Page.AddCommand(new CmdResetNode(m_INSTALLMENTSETUPTree, m_ROOTNODE));
						_result += RenderInstallmentGroup();
						if (_result.IsSuccess)
						{
							_result += SwapView(m_DISPLAYINSTALLMENTSETUPUCC, PagePath + "/" + m_BLANKINSTALMENTSETUPUCC);
						}
					}
				}
			}
			else
			{
				_result += new Result(	this,
										ResultCodesApplet.NULLComponent,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_OnCloseInstallmentSetupModifyGroupNullObj"));
			}

			return _result;			
		}

		/// <summary>
		/// OnCloseInstallmentSetupModifyScheme
		/// </summary>
		public Result OnCloseInstallmentSetupModifyScheme(params object [] p_objInstallmentSetup)
		{
			// Close callback of the scheme applet: when values came back, resets the group node of
			// the current selection and re-adds its schemes.
			Result		_result						= Result.Success;

			if (p_objInstallmentSetup != null)
			{
				if (p_objInstallmentSetup.Length > 0)
				{
					string					_sActionNodeId				= NullDefault.StringDefault;

					_result += GetActionNodeId(out _sActionNodeId);

					if (_result.IsSuccess)
					{
						// The first two segments of any group, scheme or plan id give the group
						// node id, e.g. ROOTNODE.7.15.42 gives ROOTNODE.7.
						_result += Page.AddCommand(new CmdResetNode(m_INSTALLMENTSETUPTree, _sActionNodeId.Split('.')[0] + "." + _sActionNodeId.Split('.')[1]));
						_result += RenderInstallmentScheme(_sActionNodeId.Split('.')[0] + "." + _sActionNodeId.Split('.')[1]);
					}
					
					if (_result.IsSuccess)
					{
						_result += SwapView(m_DISPLAYINSTALLMENTSETUPUCC, PagePath + "/" + m_BLANKINSTALMENTSETUPUCC);
					}
				}
			}
			else
			{
				_result += new Result(	this,
										ResultCodesApplet.NULLComponent,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_OnCloseInstallmentSetupModifyGroupNullObj"));
			}

			return _result;			
		}

		/// <summary>
		/// Gives the root node its single menu entry; the second MenuCommand argument matches the
		/// name of a public handler here, so the two must stay in step.
		/// </summary>
		private Result AddContextMenuInstallmentBaseGroup(TreeNodeWeb p_tnwEditInstallmentNode)
		{
			Result		_result						= Result.Success;

			if (p_tnwEditInstallmentNode != null)
			{
				// The entry text is a literal, while other failures use localised strings.
				MenuCommand								_mcCreateGroup				= new MenuCommand("Create Installments Group", "OnClickInstallmentGroup");	

				p_tnwEditInstallmentNode.ContextMenu.Add(_mcCreateGroup);
			}
			else
			{
				_result += new Result(	this,
										ResultCodesApplet.NOTFOUNDControl,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_AddContextMenuInstallmentBaseGroupNullNodeObj"));
			}
			
			return _result;
		}

		/// <summary>
		/// Gives each group node its five menu entries; a null node returns Success silently,
		/// unlike the root version.
		/// </summary>
		private Result AddContextMenuInstallmentGroup(TreeNodeWeb p_tnwEditInstallmentGroupNode)
		{
			Result		_result						= Result.Success;
			if (p_tnwEditInstallmentGroupNode != null)
			{
				MenuCommand								_mcEditGroup				= new MenuCommand(Strings.LoadLocalString("ManageInstallmentsApplet_MidifyInstallmentGroup"), "OnClickEditInstallmentGroup");
				MenuCommand								_mcDeleteGroup				= new MenuCommand("Remove Installment Group", "OnClickDeleteInstallmentGroup");
				MenuCommand								_mcCreateScheme				= new MenuCommand("Create Installment Scheme", "OnClickInstallmentScheme");
				MenuCommand								_mcCreateSchedule			= new MenuCommand("Manage Cyclic Schedule", "OnClickInstallmentSchedule");
				MenuCommand								_mcViewSchedule				= new MenuCommand("View Monthly Schedule", "OnClickInstallmentViewSchedule");

				p_tnwEditInstallmentGroupNode.ContextMenu.Add(_mcEditGroup);
				p_tnwEditInstallmentGroupNode.ContextMenu.Add(_mcDeleteGroup);
				p_tnwEditInstallmentGroupNode.ContextMenu.Add(_mcCreateScheme);
				p_tnwEditInstallmentGroupNode.ContextMenu.Add(_mcCreateSchedule);
				p_tnwEditInstallmentGroupNode.ContextMenu.Add(_mcViewSchedule);
			}
			
			return _result;
		}

		/// <summary>
		/// Gives each scheme node its edit, remove and schedule entries, leading to the handlers
		/// named in each MenuCommand.
		/// </summary>
		private Result AddContextMenuInstallmentScheme(TreeNodeWeb p_tnwEditInstallmentSchemeNode)
		{
			Result		_result						= Result.Success;
			
			if (p_tnwEditInstallmentSchemeNode != null)
			{
				MenuCommand								_mcEditScheme				= new MenuCommand("Modify Installment Scheme", "OnClickEditInstallmentScheme");
				MenuCommand								_mcDeleteScheme				= new MenuCommand("Remove Installment Scheme", "OnClickDeleteInstallmentScheme");
				MenuCommand								_mcCreateSchedule			= new MenuCommand("Manage Cyclic Schedule", "OnClickInstallmentSchedule");
				MenuCommand								_mcViewSchedule				= new MenuCommand("View Monthly Schedule", "OnClickInstallmentViewSchedule");
				
				p_tnwEditInstallmentSchemeNode.ContextMenu.Add(_mcEditScheme);
				p_tnwEditInstallmentSchemeNode.ContextMenu.Add(_mcDeleteScheme);
				p_tnwEditInstallmentSchemeNode.ContextMenu.Add(_mcCreateSchedule);
				p_tnwEditInstallmentSchemeNode.ContextMenu.Add(_mcViewSchedule);
			}			
			
			return _result;
		}

		/// <summary>
		/// Gives each plan node its menu; edit goes to OnClickModifyInstallmentPlan and remove to
		/// the confirmation in OnDeleteInstallmentPlan.
		/// </summary>
		private Result AddContextMenuInstallmentPlan(TreeNodeWeb p_tnwEditInstallmentPlanNode)
		{
			Result		_result						= Result.Success;
			
			if (p_tnwEditInstallmentPlanNode != null)
			{
				MenuCommand								_mcEditPlan					= new MenuCommand("Modify Installment Plan", "OnClickModifyInstallmentPlan");
				MenuCommand								_mcDeletePlan				= new MenuCommand("Remove Installment Plan", "OnDeleteInstallmentPlan");
				MenuCommand								_mcCreateSchedule			= new MenuCommand("Manage Cyclic Schedule", "OnClickInstallmentSchedule");
				MenuCommand								_mcViewSchedule				= new MenuCommand("View Monthly Schedule", "OnClickInstallmentViewSchedule");
				
				p_tnwEditInstallmentPlanNode.ContextMenu.Add(_mcEditPlan);
				p_tnwEditInstallmentPlanNode.ContextMenu.Add(_mcDeletePlan);
				p_tnwEditInstallmentPlanNode.ContextMenu.Add(_mcCreateSchedule);
				p_tnwEditInstallmentPlanNode.ContextMenu.Add(_mcViewSchedule);
			}			
			
			return _result;
		}

		/// <summary>
		/// CreateInstallmentPlanDataTable
		/// </summary>
		private Result CreateInstallmentPlanDataTable(DataTable p_dtInstallmentPlan)
		{
			// Builds the column layout for the plan grid; LoadInstallmentPlans adds row arrays
			// whose values must follow this column order.
			Result		_result						= Result.Success;

			DataColumn _cPlanSearchKey = new DataColumn("gcInstallmentPlanSearchKey", System.Type.GetType("System.Int32"));
			p_dtInstallmentPlan.Columns.Add(_cPlanSearchKey);
			DataColumn[]	Pkey = new DataColumn[1];
			
			// Set the primary key column(s) for the DataTable.
			Pkey[0] = p_dtInstallmentPlan.Columns["gcInstallmentPlanSearchKey"];
			// The row number column is the primary key, so each row needs a distinct number;
			// LoadInstallmentPlans numbers rows 1, 2, 3 and so on.
			p_dtInstallmentPlan.PrimaryKey = Pkey;

			p_dtInstallmentPlan.Columns.Add(new DataColumn("gcInstallmentPlanKey", System.Type.GetType("System.Int32")));
			p_dtInstallmentPlan.Columns.Add(new DataColumn("gcPlanCode", System.Type.GetType("System.String")));
			p_dtInstallmentPlan.Columns.Add(new DataColumn("gcPlanDescription", System.Type.GetType("System.String")));
			p_dtInstallmentPlan.Columns.Add(new DataColumn("gcBillingCycle", System.Type.GetType("System.String")));
			p_dtInstallmentPlan.Columns.Add(new DataColumn("gcAccountClass", System.Type.GetType("System.String")));
			p_dtInstallmentPlan.Columns.Add(new DataColumn("gcMode", System.Type.GetType("System.String")));

			// Accept the DataTable changes.
			p_dtInstallmentPlan.AcceptChanges();

			return _result;
		}

		/// <summary>
		/// DisablePageControls
		/// </summary>
		private Result DisablePageControls(string p_sGroupAreaName)
		{
			// Looks up the group area by ID and disables its inputs; a missing control gives
			// NOTFOUNDControl, and a control that is not a GroupArea throws on the cast.
			Result		_result						= Result.Success;

			object		_oGroupArea					= FindControl(p_sGroupAreaName);

			if (_oGroupArea != null)
			{
				GroupArea _gaInstallment				= (GroupArea)_oGroupArea;

				_result += DisablePageControls(_gaInstallment);

			}
			else
			{
				_result += new Result(	this,
										ResultCodesApplet.NOTFOUNDControl,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_DisablePageControlsGroupAreaControlNotFound"));
			}			
			return _result;
		}

		/// <summary>
		/// Walks the area's direct children, recursing into nested group areas, and disables only
		/// edit boxes, drop-downs, check boxes and grids; other controls keep their state.
		/// </summary>
		private Result DisablePageControls(GroupArea p_gaInstallment)
		{
			Result		_result						= Result.Success;

			foreach (System.Web.UI.Control _oControl in p_gaInstallment.Controls)
			{
				if (_oControl is GroupArea)
				{
					_result += DisablePageControls((GroupArea)_oControl);
				}
				else if (_oControl is EditBox)
				{
					((EditBox)_oControl).Enabled = false;
				}
				else if (_oControl is DropDownBox)
				{
					((DropDownBox)_oControl).Enabled = false;
				}
				else if (_oControl is CheckBox)
				{
					((CheckBox)_oControl).Enabled = false;
				}
				else if (_oControl is Grid)
				{
					((Grid)_oControl).Enabled = false;
				}
			}
			
			return _result;
		}

		private Result DisplayDefaultGroup()
		{
			// Loads all groups and writes the first group flagged as default into the label,
			// formatted through the DEFAULTGROUP message; with no default group the label is left
			// untouched.
			Result		_result = Result.Success;

			IInstallmentGroupCollection		_objInstallmentGroups	= NewComponent(m_INSTALLMENTGROUPSMoniker, CurrentUser) as IInstallmentGroupCollection;
			
			if (_objInstallmentGroups != null)
			{
				_result += _objInstallmentGroups.Load();
				
				// An empty collection or a failed load skips the search.
				if (_result.IsSuccess && _objInstallmentGroups.Count > NullDefault.IntDefault)
				{
					Label _objDefaultGroup = null;
					string _sDefaultGroupText;

					foreach (IInstallmentGroup _objInstallmentGroup in _objInstallmentGroups)
					{
						if (_objInstallmentGroup.DefaultGroupFlag)
						{
							// The label is looked up only once a default group is found.
							_objDefaultGroup = FindControl(m_DEFAULTGROUPLabel) as Label;
							if (_objDefaultGroup != null)
							{
								_sDefaultGroupText = NullDefault.StringDefault;
								_result += GetMessage(m_DEFAULTGROUP, out _sDefaultGroupText);

								// A failure to read the message stops the loop and leaves the
								// label text unchanged.
								if (!_result.IsSuccess)
								{
									break;
								}

								// string.Format puts the group code in place of {0} in the message
								// text.
								_objDefaultGroup.Text = string.Format(_sDefaultGroupText, _objInstallmentGroup.GroupCode);
								break;
							}
							else
							{
								// A missing label is reported, and the loop goes on to any further
								// flagged group.
								_result += new Result(	this,
														ResultCodesApplet.NOTFOUNDControl,
														ResultSeverity.Critical,
														Strings.LoadLocalString("ManageInstallmentsApplet_DisplayDefaultGroupGroupControlNotFound"));
							}
						}
					}
				}
			}
			else
			{
				_result += new Result(	this,
										ResultCodesApplet.NULLComponent,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_DisplayDefaultGroupNullGroup"));
			}

			return _result;
		}

		/// <summary>
		/// Shows one group in the panel by reloading the shared CompList group component under the
		/// given key, swapping in the group control and then filling the default-group label.
		/// </summary>
		private Result DisplayInstallmentGroup(int p_iInstallmentGroupkey)
		{
			Result		_result = Result.Success;

			IInstallmentGroup		_objIGroup			= CompList.GetByID(m_INSTALLMENTGROUP) as IInstallmentGroup;

			if (_objIGroup != null)
			{
				_objIGroup.InstallmentGroupKey	 = p_iInstallmentGroupkey;
				_result += _objIGroup.LoadByKey();

				if (_result.IsSuccess)
				{
					_result += SwapView(m_DISPLAYINSTALLMENTSETUPUCC, PagePath + "/" + m_INSTALLMENTGROUPUserControl);

					if (_result.IsSuccess)
					{
						// DisplayDefaultGroup runs only after the group control has been swapped
						// in; it finds the label with FindControl.
						_result += DisplayDefaultGroup();
					}
				}
			}
			else
			{
				_result += new Result(	this,
										ResultCodesApplet.NULLComponent,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_DisplayDefaultGroupNullGroup"));
			}

			return _result;
		}

		/// <summary>
		/// Shows the scheme control for the scheme key and fills the plan grid with only the plan
		/// matching the plan key.
		/// </summary>
		private Result DisplayInstallmentPlan(int p_iInstallmentSchemekey, int p_iInstallmentPlankey)
		{
			Result		_result = Result.Success;

			IInstallmentScheme		_objIScheme			= CompList.GetByID(m_INSTALLMENTSCHEME) as IInstallmentScheme;

			if (_objIScheme != null)
			{
				_objIScheme.InstallmentSchemeKey	 = p_iInstallmentSchemekey;
				_result += _objIScheme.LoadByKey();

				if (_result.IsSuccess)
				{
					_result += SwapView(m_DISPLAYINSTALLMENTSETUPUCC, PagePath + "/" + m_INSTALLMENTSCHEMEUserControl);
				}

				if (_result.IsSuccess)
				{
					IInstallmentPlanCollection		_objIPlans = NewComponent(m_INSTALLMENTPLANSMoniker, CurrentUser) as IInstallmentPlanCollection;

					if (_objIPlans != null)
					{
						if (_result.IsSuccess)
						{							
							// The plan collection is filtered by the plan key rather than the
							// scheme key, so one plan row is expected.
							_objIPlans.InstallmentPlanKey = p_iInstallmentPlankey;							

							_result += _objIPlans.Load();
							
							if (_result.IsSuccess)
							{								
								DataTable	_dtPlanRecord = new DataTable(); 
								_result += CreateInstallmentPlanDataTable(_dtPlanRecord);

								if (_result.IsSuccess)
								{
									_result += LoadInstallmentPlans(_objIPlans, _dtPlanRecord);
								}

								if (_result.IsSuccess)
								{
									// The collection is cleared once its plans are copied into the
									// table; the grid receives the DataTable, not the collection.
									_objIPlans.Clear();
									
									Grid _gdPlans = FindControl(m_INSTALLMENTPLANSGrid) as Grid;
									
									if (_gdPlans != null)
									{
										_gdPlans.AddData(_dtPlanRecord);
									}
									else
									{
										_result += new Result(	this,
																ResultCodesApplet.NOTFOUNDControl,
																ResultSeverity.Critical,
																Strings.LoadLocalString("ManageInstallmentsApplet_DisplayInstallmentSchemeNullPlanGridObj"));
									}
								}

							}
							
						}
					}
					else
					{
						_result += new Result(	this,
												ResultCodesApplet.NULLComponent,
												ResultSeverity.Critical,
												Strings.LoadLocalString("ManageInstallmentsApplet_DisplayInstallmentSchemeNullPlanObj"));
					}
				}
			}
			else
			{
				_result += new Result(	this,
										ResultCodesApplet.NULLComponent,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_DisplayInstallmentSchemeNullScheme"));
			}

			return _result;
		}

		/// <summary>
		/// Shows the scheme control for the scheme key and fills the plan grid with every plan of
		/// that scheme.
		/// </summary>
		private Result DisplayInstallmentScheme(int p_iInstallmentSchemekey)
		{
			Result		_result = Result.Success;

			IInstallmentScheme		_objIScheme			= CompList.GetByID(m_INSTALLMENTSCHEME) as IInstallmentScheme;

			if (_objIScheme != null)
			{
				_objIScheme.InstallmentSchemeKey	 = p_iInstallmentSchemekey;
				_result += _objIScheme.LoadByKey();

				if (_result.IsSuccess)
				{
					_result += SwapView(m_DISPLAYINSTALLMENTSETUPUCC, PagePath + "/" + m_INSTALLMENTSCHEMEUserControl);
				}

				if (_result.IsSuccess)
				{
					IInstallmentPlanCollection		_objIPlans = NewComponent(m_INSTALLMENTPLANSMoniker, CurrentUser) as IInstallmentPlanCollection;

					if (_objIPlans != null)
					{
						DataTable	_dtPlanRecord = new DataTable();
						if (_result.IsSuccess)
						{
							// Filtering by scheme key gives all plans of the scheme, numbered from
							// 1 in the grid.
							_objIPlans.InstallmentScheme = p_iInstallmentSchemekey;

							_result += _objIPlans.Load();
							
							if (_result.IsSuccess)
							{								
								_result += CreateInstallmentPlanDataTable(_dtPlanRecord);

								if (_result.IsSuccess)
								{
									_result += LoadInstallmentPlans(_objIPlans, _dtPlanRecord);
								}								
							}

							if (_result.IsSuccess)
							{
								// The grid gets the table only when loading and copying succeeded.
								_objIPlans.Clear();
									
								Grid _gdPlans = FindControl(m_INSTALLMENTPLANSGrid) as Grid;

								if (_gdPlans != null)
								{
									_gdPlans.AddData(_dtPlanRecord);
								}
								else
								{
									_result += new Result(	this,
															ResultCodesApplet.NOTFOUNDControl,
															ResultSeverity.Critical,
															Strings.LoadLocalString("ManageInstallmentsApplet_DisplayInstallmentSchemeNullPlanGridObj"));
								}
							}
						}
					}
					else
					{
						_result += new Result(	this,
												ResultCodesApplet.NULLComponent,
												ResultSeverity.Critical,
												Strings.LoadLocalString("ManageInstallmentsApplet_DisplayInstallmentSchemeNullPlanObj"));
					}
				}
			}
			else
			{
				_result += new Result(	this,
										ResultCodesApplet.NULLComponent,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_DisplayInstallmentSchemeNullScheme"));
			}

			return _result;
		}

		/// <summary>
		/// Shows a localised message in an OK box titled with the page title; an empty message ID
		/// shows an empty message.
		/// </summary>
		private Result DisplayMessage(string p_sMessageID)
		{
			Result		_result = Result.Success;

			string	_sMessage = NullDefault.StringDefault;
			if (p_sMessageID.Length > NullDefault.IntDefault)
			{
				_result += GetMessage(p_sMessageID, out _sMessage);
			}
			
			if (_result.IsSuccess)
			{
				_result += OpenMessageBox(_sMessage, CmdShowMessageBox.MessageBoxType.OK, m_PAGETITLE, NullDefault.StringDefault, null, null);
			}			

			return _result;
		}

		/// <summary>
		/// The out value is set to the default before the lookup, so callers get that default when
		/// the tree state is missing.
		/// </summary>
		private Result GetActionNodeId(out string p_sActionNodeId)
		{
			Result		_result						= Result.Success;
			
			p_sActionNodeId							= NullDefault.StringDefault;

			TreeSelectionState		_tssState		= null;

			_result += GetInstallmentTreeState(out _tssState);
			if (_result.IsSuccess)
			{
				p_sActionNodeId						= _tssState.ActionNodeId;
			}
			
			return _result;
		}

		/// <summary>
		/// The tree control's value is its TreeSelectionState; null means the control was not found
		/// and is reported as NOTFOUNDControl.
		/// </summary>
		private Result GetInstallmentTreeState(out TreeSelectionState p_tssInstallment)
		{
			Result		_result						= Result.Success;
			p_tssInstallment						= null;
			
			object		_oTreeState					= GetControlValue(m_INSTALLMENTSETUPTree);
			if (_oTreeState != null)
			{
				p_tssInstallment					= (TreeSelectionState)_oTreeState;
			}
			else
			{
				_result += new Result(	this,
										ResultCodesApplet.NOTFOUNDControl,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_GetInstallmentTreeStateNullTreeStateObj"));
			}
			
			return _result;
		}

		/// <summary>
		/// An empty message ID skips the lookup and yields the default string with Success.
		/// </summary>
		private Result GetMessage(string p_sMessageID, out string p_sMessage)
		{
			Result		_result = Result.Success;

			p_sMessage = NullDefault.StringDefault;

			if (p_sMessageID.Length > NullDefault.IntDefault)
			{
				_result += Strings.LoadLocalString(ref p_sMessage, this, p_sMessageID);
			}

			return _result;
		}

		/// <summary>
		/// Loads all groups into a new collection and keeps only the result; a null collection
		/// returns Success.
		/// </summary>
		private Result LoadInstallmentGroup()
		{
			Result		_result						= Result.Success;

			IInstallmentGroupCollection		_objInstallmentGroups	= NewComponent(m_INSTALLMENTGROUPSMoniker, CurrentUser) as IInstallmentGroupCollection;

			if (_objInstallmentGroups	!= null)
			{
				_result += _objInstallmentGroups.Load();
			}

			return _result;
		}

		/// <summary>
		/// Loads the plans of a scheme into a new collection and keeps only the result; a null
		/// collection returns Success.
		/// </summary>
		private Result LoadInstallmentPlan(int p_iInstallmentSchemeKey)
		{
			Result		_result						= Result.Success;

			IInstallmentPlanCollection		_objInstallmentPlans	= NewComponent(m_INSTALLMENTPLANSMoniker, CurrentUser) as IInstallmentPlanCollection;					
			
			if (_objInstallmentPlans != null)
			{
				_objInstallmentPlans.InstallmentScheme			= p_iInstallmentSchemeKey;	

				_result += _objInstallmentPlans.Load();
			}

			return _result;
		}

		/// <summary>
		/// Filters the caller's collection by scheme key and loads it; a null collection is skipped
		/// with Success.
		/// </summary>
		private Result LoadInstallmentPlan(IInstallmentPlanCollection p_objInstallmentPlans, int p_iInstallmentSchemeKey)
		{
			Result		_result						= Result.Success;

			if (p_objInstallmentPlans != null)
			{
				p_objInstallmentPlans.InstallmentScheme			= p_iInstallmentSchemeKey;	

				_result += p_objInstallmentPlans.Load();
			}

			return _result;
		}

		/// <summary>
		/// Copies each plan into a row of the table built by CreateInstallmentPlanDataTable,
		/// numbering rows from 1 and setting the last column to the literal "None".
		/// </summary>
		private Result LoadInstallmentPlans(IInstallmentPlanCollection p_objInstallmentPlans, DataTable dtInstallmentPlan)
		{
			Result		_result						= Result.Success;

			int iCount = 0;
			foreach (IInstallmentPlan _objIPlan in p_objInstallmentPlans)
			{

				iCount++;
				try
				{
					// Any exception while building or adding the row, such as a null BillingCycle
					// or AccountClass, is caught; a FAILEDLoad result is added and the loop moves
					// on, so one call can add several failures.
					dtInstallmentPlan.Rows.Add(new object [] {iCount,
														  _objIPlan.InstallmentPlanKey,
														  _objIPlan.PlanCode,
														  _objIPlan.Description,
														  _objIPlan.BillingCycle.Code,
														  _objIPlan.AccountClass.Code,
														  "None"});				
				}
				catch
				{
					_result += new Result(	this,
											ResultCodesApplet.FAILEDLoad,
											ResultSeverity.Critical,
											Strings.LoadLocalString("ManageInstallmentsApplet_LoadInstallmentPlansFailedtoLoadPlanObj"));
				}
			}
			
			return _result;
		}

		/// <summary>
		/// Loads the schemes of a group into a new collection and keeps only the result; unlike the
		/// plan version, a null collection is reported.
		/// </summary>
		private Result LoadInstallmentSchemes(int p_iInstallmentGroupkey)
		{
			Result		_result						= Result.Success;

			IInstallmentSchemeCollection	_objInstallmentSchemes	= NewComponent(m_INSTALLMENTSCHEMESMoniker, CurrentUser) as IInstallmentSchemeCollection;					
			
			if (_objInstallmentSchemes != null)
			{
				_objInstallmentSchemes.InstallmentGroup			= p_iInstallmentGroupkey;				

				_result += _objInstallmentSchemes.Load();
			}
			else
			{
				_result += new Result(	this,
										ResultCodesApplet.NULLComponent,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_LoadInstallmentSchemesNullCollection"));
			}

			return _result;
		}

		/// <summary>
		/// Filters the caller's collection by group key and loads it; a null collection gives
		/// NULLComponent.
		/// </summary>
		private Result LoadInstallmentSchemes(IInstallmentSchemeCollection p_objInstallmentSchemes, int p_iInstallmentGroupkey)
		{
			Result		_result						= Result.Success;

			if (p_objInstallmentSchemes != null)
			{
				p_objInstallmentSchemes.InstallmentGroup			= p_iInstallmentGroupkey;				

				_result += p_objInstallmentSchemes.Load();
			}
			else
			{
				_result += new Result(	this,
										ResultCodesApplet.NULLComponent,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_LoadInstallmentSchemesNullCollection"));
			}

			return _result;
		}		

		/// <summary>
		/// Rebuilds the tree for a search: groups holding matching plans or schemes are shown
		/// opened down to the matched branch, and groups matching by their own data are added as
		/// closed nodes.
		/// </summary>
		private Result LoadSearchInstallmentTree(string sSearchKeyword)
		{
			Result		_result							= Result.Success;
			ArrayList	_arrMatchedInstallmentGroups	= new ArrayList();
			ArrayList	_arrMatchedInstallmentSchemes	= new ArrayList();
			bool		_bInstallmentSetupRendered		= NullDefault.BoolDefault;
			
			// The whole branch under the root is reset first, so the tree ends up holding only
			// search results.
			_result += Page.AddCommand(new CmdResetNodeAndSiblings(m_INSTALLMENTSETUPTree, m_ROOTNODE));

			if (_result.IsSuccess)
			{
				IInstallmentPlanCollection		_objInstallmentPlans	= NewComponent(m_INSTALLMENTPLANSMoniker, CurrentUser) as IInstallmentPlanCollection;

				if (_objInstallmentPlans != null)
				{
					_result += _objInstallmentPlans.LoadInstallmentPlan(sSearchKeyword);
				}
				else
				{
					_result += new Result(	this,
											ResultCodesApplet.NULLComponent,
											ResultSeverity.Critical,
											Strings.LoadLocalString("ManageInstallmentsApplet_LoadSearchInstallmentTreeNullPlanCollection"));
				}
				
				// Each matching plan adds its group key as an int and its group and scheme keys as
				// text such as "3.8"; Contains keeps both lists free of duplicates.
				if (_result.IsSuccess && _objInstallmentPlans.Count > 0)
				{
					foreach (IInstallmentPlan _objInstallmentPlan in _objInstallmentPlans)
					{
						if (!_arrMatchedInstallmentGroups.Contains(_objInstallmentPlan.InstallmentScheme.InstallmentGroup.InstallmentGroupKey))
						{
							_arrMatchedInstallmentGroups.Add(_objInstallmentPlan.InstallmentScheme.InstallmentGroup.InstallmentGroupKey);
						}

						// The pair is kept as "group.scheme" text so the render loop below can
						// split it back into its two keys.
						if (!_arrMatchedInstallmentSchemes.Contains(_objInstallmentPlan.InstallmentScheme.InstallmentGroup.InstallmentGroupKey + "." + 
																	_objInstallmentPlan.InstallmentScheme.InstallmentSchemeKey))
						{
							_arrMatchedInstallmentSchemes.Add(_objInstallmentPlan.InstallmentScheme.InstallmentGroup.InstallmentGroupKey + "." + 
																_objInstallmentPlan.InstallmentScheme.InstallmentSchemeKey);
						}

					}
				}
			}

			if (_result.IsSuccess)
			{
				IInstallmentGroupCollection	_objInstallmentGroups	= NewComponent(m_INSTALLMENTGROUPSMoniker, CurrentUser) as IInstallmentGroupCollection;

				if (_objInstallmentGroups != null)
				{
					IInstallmentSchemeCollection	_objInstallmentSchemes	= NewComponent(m_INSTALLMENTSCHEMESMoniker, CurrentUser) as IInstallmentSchemeCollection;

					if (_objInstallmentSchemes != null)
					{
						_result += _objInstallmentSchemes.SearchInstallmentScheme(sSearchKeyword);
					}
					else
					{
						_result += new Result(	this,
												ResultCodesApplet.NULLComponent,
												ResultSeverity.Critical,
												Strings.LoadLocalString("ManageInstallmentsApplet_LoadSearchInstallmentTreeNullSchemeCollection"));
					}
					
					// Matching schemes add only their group key; their own nodes appear later when
					// the group's schemes are rendered.
					if (_result.IsSuccess && _objInstallmentSchemes.Count > 0)
					{
						foreach (IInstallmentScheme _objInstallmentScheme in _objInstallmentSchemes)
						{
							if (!_arrMatchedInstallmentGroups.Contains(_objInstallmentScheme.InstallmentGroup.InstallmentGroupKey))
							{
								_arrMatchedInstallmentGroups.Add(_objInstallmentScheme.InstallmentGroup.InstallmentGroupKey);
							}
						}
					}
					
					if (_arrMatchedInstallmentGroups.Count > 0)
					{
						// Reloads the group collection with just the matched keys, e.g. [3] for a
						// plan under group 3, scheme 8.
						_result += _objInstallmentGroups.LoadInstallmentGroup(_arrMatchedInstallmentGroups);

						if (_result.IsSuccess)
						{
							_result += RenderInstallmentSetup(_objInstallmentGroups);
							_bInstallmentSetupRendered = true;
						}
						
						ArrayList	_arrInstallmentGroups	= new ArrayList();
							
						// An empty exclusion list means every matched group is added as a node
						// under the root.
						_result += RenderInstallmentGroup(_objInstallmentGroups, _arrInstallmentGroups);

						foreach (int _iInstallmentGroupkey in _arrMatchedInstallmentGroups)
						{
							// Opens each matched group by adding all of its schemes, e.g.
							// ROOTNODE.3.
							_result += RenderInstallmentScheme(m_ROOTNODE + "." + _iInstallmentGroupkey);

							foreach (string _sInstallmentSchemekey in _arrMatchedInstallmentSchemes)
							{
								// Only scheme pairs belonging to this group have their plans
								// added, e.g. "3.8" under group 3.
								if (_sInstallmentSchemekey.Split('.')[0].Equals(_iInstallmentGroupkey.ToString()))
								{
									// Builds the scheme node id ROOTNODE.3.8, which
									// RenderInstallmentPlan splits to get the keys 3 and 8.
									_result += RenderInstallmentPlan(m_ROOTNODE + "." + _sInstallmentSchemekey.Split('.')[0] + "." + _sInstallmentSchemekey.Split('.')[1]);
								}
							}
						}
					}

					if (_result.IsSuccess)
					{
						// The same collection object is reloaded, now with the groups matching the
						// keyword themselves.
						_result += _objInstallmentGroups.LoadInstallmentGroup(sSearchKeyword);
					}
					
					if (_result.IsSuccess && _objInstallmentGroups.Count > 0)
					{
						if (!_bInstallmentSetupRendered)
						{
							_result += RenderInstallmentSetup(_objInstallmentGroups);
							_bInstallmentSetupRendered = true;
						}

						if (_result.IsSuccess)
						{
							// The matched group list is passed as exclusions so groups already
							// added above are not added twice.
							_result += RenderInstallmentGroup(_objInstallmentGroups, _arrMatchedInstallmentGroups);
						}
					}
				}
				else
				{
					_result += new Result(	this,
											ResultCodesApplet.NULLComponent,
											ResultSeverity.Critical,
											Strings.LoadLocalString("ManageInstallmentsApplet_LoadSearchInstallmentTreeNullGroupCollection"));
				}
				
				// With no matches at all, the emptied collection still produces a root node, which
				// has no expander because Count is 0.
				if (!_bInstallmentSetupRendered && _objInstallmentGroups != null)
				{
					_result += _objInstallmentGroups.Clear();
					
					if (_result.IsSuccess)
					{
						_result += RenderInstallmentSetup(_objInstallmentGroups);
					}
				}
			}

			return _result;
		}

		/// <summary>
		/// Loads all groups and adds a node for each, since the exclusion list passed on is empty.
		/// </summary>
		private Result RenderInstallmentGroup()
		{
			Result		_result						= Result.Success;

			IInstallmentGroupCollection		_objInstallmentGroups	= NewComponent(m_INSTALLMENTGROUPSMoniker, CurrentUser) as IInstallmentGroupCollection;

			if (_objInstallmentGroups != null)
			{
				_result += _objInstallmentGroups.Load();

				if (_result.IsSuccess)
				{
					ArrayList	_arrInstallmentGroups	= new ArrayList();
					
					_result += RenderInstallmentGroup(_objInstallmentGroups, _arrInstallmentGroups);	
				}
			}
			else
			{
				_result += new Result(	this,
										ResultCodesApplet.NULLComponent,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_RenderInstallmentGroupNullGroupCollection"));
			}			
			
			return _result;
		}

		/// <summary>
		/// Adds a node ROOTNODE.&lt;key&gt; labelled with the group code for each group whose key
		/// is not in p_arrInstallmentGroups, querying its schemes to decide whether it shows an
		/// expander.
		/// </summary>
		private Result RenderInstallmentGroup(IInstallmentGroupCollection p_objInstallmentGroups, ArrayList p_arrInstallmentGroups)
		{
			Result		_result						= Result.Success;

			foreach (IInstallmentGroup _objInstallmentGroup in p_objInstallmentGroups)
			{
				if (!p_arrInstallmentGroups.Contains(_objInstallmentGroup.InstallmentGroupKey))
				{
					TreeNodeWeb node	= new TreeNodeWeb(m_ROOTNODE + "." + _objInstallmentGroup.InstallmentGroupKey, _objInstallmentGroup.GroupCode);
					
					// Check if nodes have other derive nodes
					IInstallmentSchemeCollection	_objInstallmentSchemes	= NewComponent(m_INSTALLMENTSCHEMESMoniker, CurrentUser) as IInstallmentSchemeCollection;
						
					if (_objInstallmentSchemes != null)
					{
						// One scheme query is made per group just to count its schemes.
						_result += _objInstallmentSchemes.LoadInstallmentScheme(_objInstallmentGroup.InstallmentGroupKey);

						if (_objInstallmentSchemes.Count > 0)
						{
							node.MightHaveChildren = true;
						}
						else
						{
							node.MightHaveChildren = false;
						}
					}
					else
					{
						_result += new Result(	this,
												ResultCodesApplet.NULLComponent,
												ResultSeverity.Critical,
												Strings.LoadLocalString("ManageInstallmentsApplet_RenderInstallmentGroupNullSchemeCollection"));	
					}
					
					// Because _result accumulates, a failure for one group stops all later groups
					// from being added.
					if (_result.IsSuccess)
					{
						_result += AddContextMenuInstallmentGroup(node);
						
						_result += Page.AddCommand(new CmdAddTreeNode(m_INSTALLMENTSETUPTree, m_ROOTNODE, node));
					}
				}
			}

			return _result;
		}

		/// <summary>
		/// Adds plan nodes under the scheme node p_sParentId, e.g. ROOTNODE.7.15, whose segment 2
		/// gives the scheme key.
		/// </summary>
		private Result RenderInstallmentPlan(string p_sParentId)
		{
			Result		_result						= Result.Success;
			int			_iInstallmentSchemekey		= 0;
			
			IInstallmentPlanCollection		_objInstallmentPlans	= NewComponent(m_INSTALLMENTPLANSMoniker, CurrentUser) as IInstallmentPlanCollection;
			_iInstallmentSchemekey = Converter.CastToInt(p_sParentId.Split('.')[2]);

			if (_objInstallmentPlans != null)
			{
				_objInstallmentPlans.InstallmentScheme		= _iInstallmentSchemekey;

				_result += _objInstallmentPlans.Load();
			}
			else
			{
				_result += new Result(	this,
										ResultCodesApplet.NULLComponent,
										ResultSeverity.Critical,
										Strings.LoadLocalString("ManageInstallmentsApplet_RenderInstallmentPlanNullPlanCollection"));
			}			

			if (_result.IsSuccess)
			{
				foreach (IInstallmentPlan _objInstallmentPlan in _objInstallmentPlans)
				{
					// Plan ids extend the parent id with the plan key, e.g. ROOTNODE.7.15.42, with
					// the group segment parsed to int and turned back into text.
					TreeNodeWeb node	= new TreeNodeWeb(	m_ROOTNODE + "." + Converter.CastToInt(p_sParentId.Split('.')[1]) + "." + 
															_iInstallmentSchemekey + "." +
															_objInstallmentPlan.InstallmentPlanKey, _objInstallmentPlan.PlanCode);
					// Plans are the deepest level, so their nodes never show an expander.
					node.MightHaveChildren	= false;
					
					_result += AddContextMenuInstallmentPlan(node);

					_result += Page.AddCommand(new CmdAddTreeNode(m_INSTALLMENTSETUPTree, p_sParentId, node));
				}
			}
			
			return _result;
		}

		/// <summary>
		/// Adds scheme nodes under the group node p_sParentId, e.g. ROOTNODE.7, whose segment 1
		/// gives the group key.
		/// </summary>
		private Result RenderInstallmentScheme(string p_sParentId)
		{
			Result		_result						= Result.Success;
			int			_iInstallmentGroupkey		= 0;
			
			IInstallmentSchemeCollection	_objInstallmentSchemes	= NewComponent(m_INSTALLMENTSCHEMESMoniker, CurrentUser) as IInstallmentSchemeCollection;
			_iInstallmentGroupkey = Converter.CastToInt(p_sParentId.Split('.')[1]);
			_result += _objInstallmentSchemes.LoadInstallmentScheme(_iInstallmentGroupkey);

			if (_result.IsSuccess)
			{
				foreach (IInstallmentScheme _objInstallmentScheme in _objInstallmentSchemes)
				{
					TreeNodeWeb node	= new TreeNodeWeb(	m_ROOTNODE + "." + _iInstallmentGroupkey + "." +										
															_objInstallmentScheme.InstallmentSchemeKey, _objInstallmentScheme.SchemeCode);
					// One plan query per scheme decides whether the scheme node shows an expander.
					IInstallmentPlanCollection		_objInstallmentPlans	= NewComponent(m_INSTALLMENTPLANSMoniker, CurrentUser) as IInstallmentPlanCollection;
						
					if (_objInstallmentPlans != null)
					{
						_objInstallmentPlans.InstallmentScheme	= _objInstallmentScheme.InstallmentSchemeKey;
						
						_result += _objInstallmentPlans.Load();

						// A failed plan load skips this scheme's node, and because _result
						// accumulates, every later scheme as well.
						if (_result.IsSuccess)
						{
							if (_objInstallmentPlans.Count > 0)
							{
								node.MightHaveChildren = true;
							}
							else
							{
								node.MightHaveChildren = false;
							}

							_result += AddContextMenuInstallmentScheme(node);

							_result += Page.AddCommand(new CmdAddTreeNode(m_INSTALLMENTSETUPTree, p_sParentId, node));
						}
					}
				}
			}
			
			return _result;
		}

		/// <summary>
		/// Adds the root node from a fresh load of all groups when the tree control exists, then
		/// sets the tab title whenever no step has failed, even if the tree was not found.
		/// </summary>
		private Result RenderInstallmentSetup()
		{
			Result		_result						= Result.Success;

			Tree _trInstallment = FindControl(m_INSTALLMENTSETUPTree) as Tree;

			if (_trInstallment != null)
			{
				IInstallmentGroupCollection		_objInstallmentGroups	= NewComponent(m_INSTALLMENTGROUPSMoniker, CurrentUser) as IInstallmentGroupCollection;

				if (_objInstallmentGroups != null)
				{
					_result += _objInstallmentGroups.Load();
					
					if (_result.IsSuccess)
					{
						_result += RenderInstallmentSetup(_objInstallmentGroups);
					}
				}
			}
			
			if (_result.IsSuccess)
			{
				_result += SetViewTabTitle(m_PAGETITLE);
			}			
			
			return _result;
		}

		/// <summary>
		/// Creates the ROOTNODE node with localised text, adds the create-group menu entry and
		/// queues it under the tree's own "Root" node.
		/// </summary>
		private Result RenderInstallmentSetup(IInstallmentGroupCollection p_objInstallmentGroups)			
		{
			Result		_result						= Result.Success;

			TreeNodeWeb node	= new TreeNodeWeb(m_ROOTNODE, Strings.LoadLocalString("ManageInstallmentsApplet_InstallmentGroups"));
			// The expander depends only on the collection's current Count, e.g. 0 after the search
			// clears it gives a root with no expander.
			if (p_objInstallmentGroups.Count > 0)
			{
				node.MightHaveChildren	= true;
			}
			else
			{
				node.MightHaveChildren	= false;
			}
			
			_result += AddContextMenuInstallmentBaseGroup(node);

			_result += Page.AddCommand(new CmdAddTreeNode(m_INSTALLMENTSETUPTree, "Root", node));

			return _result;
		}
	}
}
