/*
 * Drives a modal dialog that creates or modifies an installment scheme and its installment plans.
 * SetDefaultValues registers one scheme component in CompList. An InitView overload opens the
 * modal page and writes group, scheme and optionally plan keys onto that component. InitialLoad
 * then loads the scheme, swaps in the scheme user control and fills the plan grid. The plan rows
 * live in a DataTable kept in state under SVInstallmentPlans; the Add, Update and Delete handlers
 * edit it by setting a gcMode marker, and OnSaveInstallmentScheme hands it to
 * SaveInstallmentScheme with INSERT or UPDATE.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using ServerApplication = Welririx.Core.ServerApplication;

namespace Welririx.Billing
{
	/// <summary>
	/// Every method returns a Result that accumulates with +=, and most later steps are guarded by
	/// IsSuccess. Once a step fails, the following guarded steps are skipped, but commands already
	/// queued on the page stay queued.
	/// </summary>
	public class InstallmentsModifySchemeApplet : ChildVisualApplet
	{
		/// <summary>
		/// CompList ID under which SetDefaultValues registers the scheme component; every method
		/// that needs the scheme fetches it by this ID.
		/// </summary>
		private const string m_INSTALLMENTSCHEME="InstallmentScheme";
		private const string m_INSTALLMENTPLANS="InstallmentPlans";
		/// <summary>
		/// Component monikers passed to NewComponent to create business objects.
		/// </summary>
		private const string m_INSTALLMENTGROUPMoniker="Welririx.Billing.InstallmentGroup";
		private const string m_INSTALLMENTSCHEMESMoniker="Welririx.Billing.InstallmentSchemeCollection";
		private const string m_INSTALLMENTPLANSMoniker="Welririx.Billing.InstallmentPlanCollection";
		private const string m_INSTALLMENTPLANMoniker="Welririx.Billing.InstallmentPlan";
		private const string m_INSTALLMENTSCHEMEMoniker="Welririx.Billing.InstallmentScheme";
		private const string m_INSTALLMENTPLANBILLSCHEDULESMoniker="Welririx.Billing.InstallmentPlanBillScheduleCollection";
		private const string m_InstallmentPlanScheduleCollectionMoniker="Welririx.Billing.InstallmentPlanScheduleCollection";

		/// <summary>
		/// State keys for the plan key stored by the three-argument InitView and for the plan
		/// DataTable shared by the grid handlers and the save. CleanUpStateSettings clears both.
		/// </summary>
		private const string m_SVINSTALLMENTPLANKEY="InstallmentPlankey";
		private const string m_SVINSTALLMENTPLANS="SVInstallmentPlans";

		/// <summary>
		/// IDs of the container the page adds, the user control swapped into it, and the controls
		/// that validation messages and focus commands target.
		/// </summary>
		private const string m_INSTALLMENTSCHEMEUCC="UCCInstallmentScheme";
		private const string m_INSTALLMENTSCHEMEUserControl="InstallmentsScheme.ascx";
		private const string m_INSTALLMENTPLANSGrid="gdInstallmentPlans";
		private const string m_NOOFINSTALLMENTEditBox="ebnoOfInstallment";
		private const string m_INSTALLMENTSCHEMEEditBox = "ebInstallmentScheme";
		private const string m_INSTALLMENTSCHEMEGroupArea="gaInstallmentScheme";
		private const string m_FREQUENCYDropDown="ddlFrequency";

		/// <summary>
		/// Codes put on error Results: 0 for a missing component or object, 1 for a control not
		/// found, and 2 for a failed load, add, update or delete.
		/// </summary>
		public struct ResultCodesApplet
		{
			public static long NULLComponent = 0L;
			public static long NOTFOUNDControl = 1L;
			public static long FAILEDLoad = 2L;
		};

		#region MessageIDs
		/// <summary>
		/// Resource IDs that GetMessage resolves into validation texts.
		/// </summary>
		private const string m_UNACCEPTABLEPLAN="UNACCEPTABLEPLAN";
		private const string m_INVALIDACCOUNTBILLINGPLAN="INVALIDACCOUNTBILLINGPLAN";
		private const string m_INVALIDFREQUENCY="INVALIDFREQUENCY";
		private const string m_INVALIDNOOFINSTALLMENTS="INVALIDNOOFINSTALLMENTS";
		private const string m_INVALIDSCHEMENAME = "INVALIDSCHEMENAME";
		private const string m_UNACCEPTABLEGROUPTYPE="UNACCEPTABLEGROUPTYPE";
		#endregion MessageIDs 

		/// <summary>
		/// Modal page name, plus the width and height passed to OpenModalWindow.
		/// </summary>
		private const string m_INSTALLMENTMODIFYSCHEMEPage = "InstallmentsModifyScheme.aspx";
		private const int m_WIDTH = 508;
		private const int m_HEIGHT =500;

		protected override string PageUrl
		{
			// The page is resolved relative to the base PagePath.
			get { return base.PagePath + "/" + m_INSTALLMENTMODIFYSCHEMEPage; }
		}

		public InstallmentsModifySchemeApplet() :
            base()
		{
		}

		#region Protected methods

		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			// Base defaults run first, and the scheme component is created only if they succeed.
			result += base.SetDefaultValues();
			if(result.IsSuccess)
			{
				IInstallmentScheme objInstallmentScheme = NewComponent(m_INSTALLMENTSCHEMEMoniker,CurrentUser) as IInstallmentScheme;
				
				// If creation yields null, nothing is registered, and later InitView, render and
				// save calls report NULLComponent or skip their work.
				if(objInstallmentScheme != null)
				{
					CompList.Add(objInstallmentScheme,m_INSTALLMENTSCHEME);
				}
			}
			return result;
		}

		protected override void CleanUpStateSettings()
		{
			// Removes the plan key and the plan table from state so that a later opening of the
			// dialog does not reuse the previous plan selection or rows.
			base.CleanUpStateSettings();
			ClearStateValue(m_SVINSTALLMENTPLANKEY);
			ClearStateValue(m_SVINSTALLMENTPLANS);
		}
		#endregion Protected methods

		#region Public methods
		/// <summary>
		/// Default clear rule for this applet
		/// </summary>
		/// <returns></returns>
		public override Result DefaultClearRule()
		{
			Result result = Welririx.Core.Result.Success;
			// Clears the registered scheme component; a missing component is reported as a
			// NULLComponent error rather than ignored.
			IInstallmentScheme objInstallmentScheme = CompList.GetByID(m_INSTALLMENTSCHEME) as IInstallmentScheme;
			if(objInstallmentScheme != null)
			{
				result += objInstallmentScheme.Clear();
			}
			else
			{
				result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
					ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_DefaultClearRuleNullGroupComponent"));
			}
			return result;
		}

		/// <summary>
		/// Initializes this applet using the default view action.
		/// </summary>
		public Result InitView(int p_InstallmentGroupkey)
		{
			// Create mode sets only the group key. Unless the component already holds a positive
			// scheme key, RenderPageControls therefore loads by group through LoadByID.
			Result result = Result.Success;
			result += base.OpenModalWindow(PageUrl,m_WIDTH, m_HEIGHT, "Create Installments Scheme");
			// Keys are written to the component only if the window opened successfully.
			if(result.IsSuccess)
			{
				IInstallmentScheme objInstallmentScheme = CompList.GetByID(m_INSTALLMENTSCHEME) as IInstallmentScheme;
				if(objInstallmentScheme != null)
				{
					objInstallmentScheme.InstallmentGroup.InstallmentGroupKey = p_InstallmentGroupkey;
				}
				else
				{
					result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                        ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_InitViewNullSchemeObj"));
				}
			}
			return result;
		}

		/// <summary>
		/// Initializes this applet using the Modify Scheme View action.
		/// </summary>
		public Result InitView(int p_InstallmentGroupkey, int p_iInstallmentSchemeKey)
		{
			// Modify-scheme mode: a positive scheme key makes RenderPageControls load by key and
			// fill the grid with all plans of that scheme.
			Result result = Result.Success;
			result += base.OpenModalWindow(PageUrl,m_WIDTH,m_HEIGHT, ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_ModifyInstallmentScheme")) ;
			if(result.IsSuccess)
			{
				IInstallmentScheme objInstallmentScheme = CompList.GetByID(m_INSTALLMENTSCHEME) as IInstallmentScheme;
				if(objInstallmentScheme != null )
				{
					objInstallmentScheme.InstallmentGroup.InstallmentGroupKey = p_InstallmentGroupkey;
					objInstallmentScheme.InstallmentSchemeKey = p_iInstallmentSchemeKey;
				}
				else
				{
					result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                        ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_InitViewNullSchemeObj"));
				}
			}
			return result;
		}


        /// <summary>
        /// Initializes this applet using the Modify Scheme View action.
        /// on click on Plan grid row
        /// </summary>
		public Result InitView(int p_InstallmentGroupkey, int p_iInstallmentSchemeKey, int p_iInstallmentPlanKey)
		{
			// Modify-plan mode: the plan key is saved to state before the component lookup. Its
			// presence later makes RenderPageControls disable the scheme fields and load only that
			// plan, and makes ValidateExistingPlan compare the edited plan with the scheme's other
			// stored plans.
			Result result = Result.Success;
            result += base.OpenModalWindow(PageUrl, m_WIDTH,m_HEIGHT, "Modify Installment Plan");
            if(result.IsSuccess)
			{
				SaveStateValue(m_SVINSTALLMENTPLANKEY , p_iInstallmentPlanKey );
				IInstallmentScheme objInstallmentScheme = CompList.GetByID(m_INSTALLMENTSCHEME) as IInstallmentScheme;
				if(objInstallmentScheme != null )
				{
					objInstallmentScheme.InstallmentGroup.InstallmentGroupKey = p_InstallmentGroupkey;
					objInstallmentScheme.InstallmentSchemeKey = p_iInstallmentSchemeKey;
				}
				else
				{
					result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                        ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_InitViewNullSchemeObj"));
				}
			}
			return result;
		}

		#endregion Public methods

		#region Protected methods		
		/// <summary>
		/// Initial load method. Called when this applet is loaded into a view.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result=Result.Success;
			result += base.InitialLoad();
			
			if(result.IsSuccess)
			{
				// Controls are rendered only after the base initial load succeeds.
				result += RenderPageControls();
			}
			return result;
		}
		#endregion Protected methods

		#region Event Handlers
		public Result OnSaveInstallmentScheme()
		{
			Result result = Result.Success ;
			// If page validation fails or the scheme component is missing, nothing is saved and no
			// error is added here.
			if(base.ValidatePageControls())
			{
                IInstallmentScheme objInstallmentScheme = CompList.GetByID(m_INSTALLMENTSCHEME) as IInstallmentScheme;
				if (objInstallmentScheme != null)
				{
					bool bProceed = NullDefault.BoolDefault ;
					// A false bProceed means the count or frequency was rejected; the message was
					// already queued on the page if its text could be loaded, so the save stops
					// without adding an error.
					result += ValidateNoOfInstallments(objInstallmentScheme.BillFrequency,objInstallmentScheme.NoOfInstallments,out bProceed);
					if(result.IsSuccess)
					{
						if(bProceed)
						{
							// The state table is what gets persisted. It still holds rows marked
							// Delete, so SaveInstallmentScheme receives the marks rather than a
							// filtered list.
							object oInstallmentPlan = GetStateValue(m_SVINSTALLMENTPLANS);
							if(oInstallmentPlan != null)
							{
								DataTable dtInstallmentPlan = (DataTable) oInstallmentPlan ;					
								// Existing scheme: the code is checked for duplicates only when
								// SchemeCode is dirty; schedules may then be deleted before the
								// UPDATE save.
								if(objInstallmentScheme.InstallmentSchemeKey > 0)
								{
									bool bIsValidScheme = true ;
									if(objInstallmentScheme.IsDirty("SchemeCode")) 
									{
										result += ValidateInstallmentSchemeCode(objInstallmentScheme,out bIsValidScheme);
									}
									if(result.IsSuccess)
									{
										if(bIsValidScheme)
										{
											// Runs before the save; a failure here skips both the
											// save and the close.
											result += DeleteInstallmentSchedule(objInstallmentScheme);
											if(result.IsSuccess)
											{
												result += objInstallmentScheme.SaveInstallmentScheme("UPDATE",dtInstallmentPlan);
											}
											if(result.IsSuccess)
											{
												// The dialog closes only after a successful save,
												// passing Update as the close argument.
												result +=  CloseModalView(true,"Update");
											}
										}
									}						
								}
								else
								{
									// New scheme: the code is checked unconditionally, and both
									// the INSERT save and the close require bIsValidScheme.
									bool bIsValidScheme = true ;
									if(result.IsSuccess)
									{
										result += ValidateInstallmentSchemeCode(objInstallmentScheme,out bIsValidScheme);
									}
									if(result.IsSuccess)
									{
										if(bIsValidScheme)
										{
											result += objInstallmentScheme.SaveInstallmentScheme("INSERT",dtInstallmentPlan);
										}
									}
									if(result.IsSuccess)
									{
										if(bIsValidScheme)
										{
											result +=  CloseModalView(true,"Save");
										}
									}
								}
							}
							else
							{
								// Reached when no plan table is in state, for example when
								// LoadInstallmentPlans found no grid and so never stored one.
								result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                    ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_OnSaveInstallmentSchemeNullPlanTable"));
							}
						}
					}
				}
			}
			return result ;
		}
		#endregion

		#region All button clickevent code added manually
		/// <summary>
		/// Implementation of clicking "Add" button in the installment plan grid
		/// </summary>
		/// <returns></returns>
		public Result OnClickADDInstallmentPlan()
		{
			Result result = Result.Success;
			// This is the grid's posted state. Only the first entry of AddedRows is used, so each
			// Add click handles one row.
			GridState gsInstallmentPlan = (GridState) GetControlValueContaining(m_INSTALLMENTPLANSGrid);
			if(gsInstallmentPlan != null)
			{
				bool bValidGroup = NullDefault.BoolDefault;
				// The group type check runs first, so an All group that already has a non-deleted
				// plan is rejected before any duplicate check.
				result += ValidateGrouptype(out bValidGroup);
				if(result.IsSuccess)
				{
					if(bValidGroup)
					{
						// bValidGroup is reused here to carry the outcome of the plan duplicate
						// checks.
						result += ValidateExistingPlan(gsInstallmentPlan.AddedRows[0],gsInstallmentPlan,"ADD",out bValidGroup);
					}
				}
				if(result.IsSuccess && bValidGroup != false)
				{
					// Once both checks pass, the added row is appended to the state table, not to
					// the grid's own table.
					object oInstallmentPlan = GetStateValue(m_SVINSTALLMENTPLANS);
					if(oInstallmentPlan != null)
					{
						DataTable dtInstallmentPlan = (DataTable) oInstallmentPlan ;
						try
						{
							// Values must follow the column order from
							// CreateInstallmentPlanDataTable: search key, plan key, code,
							// description, billing cycle, account class, mode. The search key
							// comes from the grid row and is the primary key, so a value already
							// present makes Rows.Add throw, which the catch reports as FAILEDLoad.
							dtInstallmentPlan.Rows.Add(new object[] {gsInstallmentPlan.AddedRows[0].Cells["gcInstallmentPlanSearchKey"].Value,
									                                        gsInstallmentPlan.AddedRows[0].Cells["gcInstallmentPlanKey"].Value,
										                                    gsInstallmentPlan.AddedRows[0].Cells["gcPlanCode"].Value,
										                                    gsInstallmentPlan.AddedRows[0].Cells["gcPlanDescription"].Value,
										                                    gsInstallmentPlan.AddedRows[0].Cells["gcBillingCycle"].Value,
										                                    gsInstallmentPlan.AddedRows[0].Cells["gcAccountClass"].Value,
										                                    "ADD"
									                                        });		
							// The table is stored back under SVInstallmentPlans after the change
							// so that later handlers and the save read it.
							SaveStateValue(m_SVINSTALLMENTPLANS,dtInstallmentPlan);
						}
						catch(Exception ex)
						{
							result += new Result(this,ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                                ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_OnClickADDInstallmentPlanFailedtoLoadPlanObj"),ex) ;
						}
					}
					else
					{
						result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                            ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_OnClickADDInstallmentPlanNullPlanObj"));
					}			
				}
				else
				{
					// On rejection or error, RefreshInstallmentPlans hands the grid state its own
					// posted table again, and the state table is left unchanged.
					result += RefreshInstallmentPlans(gsInstallmentPlan.Data.Table);
				}
			}
			else
			{
				result += new Result(this,ResultCodesApplet.NOTFOUNDControl,ResultSeverity.Error, 
                    ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_OnClickADDInstallmentPlanNullPlanGridObj"));
			}
			return result ;
		}
		public Result OnClickUpdateInstallmentPlan()
		{
			Result result = Result.Success ;

			GridState gsInstallmentPlan = (GridState) GetControlValueContaining(m_INSTALLMENTPLANSGrid);
			if(gsInstallmentPlan != null)
			{
				bool bValidPlan = NullDefault.BoolDefault;
				// Unlike Add, no group type check is made here.
				result += ValidateExistingPlan(gsInstallmentPlan.UpdatedRows[0],gsInstallmentPlan,"UPDATE",out bValidPlan);
				
				if(result.IsSuccess && bValidPlan != false)
				{
					object oInstallmentPlan = GetStateValue(m_SVINSTALLMENTPLANS);
					if(oInstallmentPlan != null)
					{
						DataTable dtInstallmentPlan = (DataTable) oInstallmentPlan ;
						try
						{																  
							// The row is located through the search-key primary key. A key missing
							// from the table makes Find return null, and the following access
							// throws, which the catch reports as FAILEDLoad.
							DataRow drUpdateRow = dtInstallmentPlan.Rows.Find(Converter.CastToInt(gsInstallmentPlan.UpdatedRows[0].Cells["gcInstallmentPlanSearchKey"].Value));
							drUpdateRow.BeginEdit();
							drUpdateRow["gcPlanCode"] =	 gsInstallmentPlan.UpdatedRows[0].Cells["gcPlanCode"].Value;
							drUpdateRow["gcPlanDescription"]=  gsInstallmentPlan.UpdatedRows[0].Cells["gcPlanDescription"].Value;
							drUpdateRow["gcBillingCycle"] = gsInstallmentPlan.UpdatedRows[0].Cells["gcBillingCycle"].Value;
							drUpdateRow["gcAccountClass"] = gsInstallmentPlan.UpdatedRows[0].Cells["gcAccountClass"].Value;
							// Mode is written as Update in this casing; ValidateInstallmentPlan
							// compares modes upper-cased, so it still matches UPDATE.
							drUpdateRow["gcMode"] = "Update" ;
							
							// AcceptChanges commits the edit and leaves the row Unchanged, so
							// pending work is tracked only through gcMode.
							dtInstallmentPlan.AcceptChanges();
							SaveStateValue(m_SVINSTALLMENTPLANS,dtInstallmentPlan);
						}
						catch(Exception )
						{
							result += new Result(this,ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                                ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_OnClickUpdateInstallmentPlanFailedtoLoadPlanObj"));
						}
					}	
					else
					{
						result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                            ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_OnClickUpdateInstallmentPlanNullPlanObj"));
					}			
				}
				else
				{
					result += RefreshInstallmentPlans(gsInstallmentPlan.Data.Table);
				}
				
			}
			else
			{
				result += new Result(this,ResultCodesApplet.NOTFOUNDControl,ResultSeverity.Error, 
                    ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_OnClickUpdateInstallmentPlanNullPlanGridObj"));
			}
			return result ;		
		}

		public Result OnClickDeleteInstallmentPlan()
		{
			Result result = Result.Success;
            GridState gsInstallmentPlan = (GridState)GetControlValueContaining(m_INSTALLMENTPLANSGrid);
			
			if(gsInstallmentPlan != null)
			{
				// Deletion only marks the row: it stays in the table with gcMode Delete.
				// ValidateGrouptype then ignores it, and SaveInstallmentScheme receives the mark.
				object oInstallmentPlan = GetStateValue(m_SVINSTALLMENTPLANS);
				if(oInstallmentPlan != null)
				{
					DataTable dtInstallmentPlan = (DataTable) oInstallmentPlan ;
					try
					{
						// Only the first entry of DeletedKeys is handled, matched against the
						// search-key primary key.
						DataRow drInstallmentPlan = dtInstallmentPlan.Rows.Find(Converter.CastToInt(gsInstallmentPlan.DeletedKeys[0]));
						drInstallmentPlan.BeginEdit();
						drInstallmentPlan["gcMode"] = "Delete" ;
								
						dtInstallmentPlan.AcceptChanges();
						SaveStateValue(m_SVINSTALLMENTPLANS,dtInstallmentPlan);
					}
					catch
					{
						// Any exception, including one caused by a key absent from the table, is
						// reported as a failed delete.
						result += new Result(this,ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                            ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_OnClickDeleteInstallmentPlanFailedtoDeleteObj"));
					}			
				}
				else
				{
					result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_OnClickDeleteInstallmentPlanNullObj"));
				}
				
			}
			else
			{
				// Reached when the plan grid's state cannot be found on the page.
				result += new Result(this,ResultCodesApplet.NOTFOUNDControl,ResultSeverity.Error, 
                    ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_OnClickDeleteInstallmentPlanNullGroupGridObj"));
			}
			return result;
		}
		#endregion All button clickevent code added manually

		#region Private Methods

		/// <summary>
		/// Defines the plan table schema, with gcInstallmentPlanSearchKey as the primary key so
		/// that Rows.Find can locate grid rows. Column order matters because rows are added as
		/// positional object arrays.
		/// </summary>
		private Result CreateInstallmentPlanDataTable(DataTable p_dtInstallmentPlan)
		{
			Result result = Result.Success;
			DataColumn dcSearchKey = new DataColumn("gcInstallmentPlanSearchKey", typeof(int));
			p_dtInstallmentPlan.Columns.Add(dcSearchKey);
			DataColumn[] key = new DataColumn[1];
			key[0] = p_dtInstallmentPlan.Columns["gcInstallmentPlanSearchKey"];
			// The key is set before any rows exist; the Find calls in the update and delete
			// handlers rely on it.
			p_dtInstallmentPlan.PrimaryKey = key;
			p_dtInstallmentPlan.Columns.Add(new DataColumn("gcInstallmentPlanKey", typeof(int)));
			p_dtInstallmentPlan.Columns.Add(new DataColumn("gcPlanCode", typeof(string)));
			p_dtInstallmentPlan.Columns.Add(new DataColumn("gcPlanDescription", typeof(string)));
			p_dtInstallmentPlan.Columns.Add(new DataColumn("gcBillingCycle", typeof(string)));
			p_dtInstallmentPlan.Columns.Add(new DataColumn("gcAccountClass", typeof(string)));
			p_dtInstallmentPlan.Columns.Add(new DataColumn("gcMode", typeof(string)));
			// Committing the empty schema leaves no pending changes before rows are added.
			p_dtInstallmentPlan.AcceptChanges();
			return result ;
		}
		/// <summary>
		/// Resolves a message ID and shows the text in an OK message box. With an empty ID no
		/// lookup is made, and the box opens with NullDefault.StringDefault.
		/// </summary>
		private Result DisplayMessage(string p_sMessageID)
		{
			Result result = Result.Success ;
			string sMessage = NullDefault.StringDefault;

			if(p_sMessageID.Length > 0)
			{
				result +=GetMessage(p_sMessageID,out sMessage);
			}
			if(result.IsSuccess)
			{			
				result += OpenMessageBox(sMessage , Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxType.OK);
			}
			return result;
		}

		/// <summary>
		/// Finds a group area by ID and disables its contents; a missing control is reported as
		/// NOTFOUNDControl.
		/// </summary>
		private Result DisablePageControls(string p_sGroupAreaName)
		{
			Result result = Result.Success;
			object oGroupArea = FindControl(p_sGroupAreaName) ;
			if(oGroupArea!=null)
			{
				GroupArea gpInstallmentScheme = (GroupArea)oGroupArea;
				result += DisablePageControls(gpInstallmentScheme);
			}
			else
			{
				result += new Result(this,ResultCodesApplet.NOTFOUNDControl,ResultSeverity.Error, ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_DisablePageControlsGroupAreaControlNotFound"));
			}
			return result;
		}

		/// <summary>
		/// Walks the group area's direct children and recurses into nested group areas. Edit boxes,
		/// drop-downs and check boxes are disabled, grids only lose CanAdd, and any other control
		/// type is left as is.
		/// </summary>
		private Result DisablePageControls(GroupArea p_gaInstallment)
		{
			Result result = Result.Success;

			// Disable all child controls by walking through my controls and checking their type.
			foreach(Control control in p_gaInstallment.Controls)
			{
				if (control is GroupArea)
				{
					result += DisablePageControls((GroupArea)control);
				}
				else if (control is EditBox)
				{
					((EditBox)control).Enabled = false;
				}
				else if (control is DropDownBox)
				{
					((DropDownBox)control).Enabled = false;
				}
				else if (control is Welririx.UI.Web.Controls.CheckBox)
				{
					((Welririx.UI.Web.Controls.CheckBox)control).Enabled = false;
				}
				else if (control is Grid)
				{
					((Grid)control).CanAdd = false;
				}
			}
			return result;
		}


		/// <summary>
		/// Deletes the stored bill schedules of every plan of the scheme, but only when
		/// BillFrequency or NoOfInstallments is dirty; other edits leave schedules alone.
		/// </summary>
		private Result DeleteInstallmentSchedule(IInstallmentScheme p_objInstallmentScheme)
		{
			Result result = Result.Success;
			
			bool bDeleteSchedule = NullDefault.BoolDefault ;
			if (p_objInstallmentScheme.IsDirty("BillFrequency"))
			{
                bDeleteSchedule = true;
			}
			else if (p_objInstallmentScheme.IsDirty("NoOfInstallments"))
			{
				bDeleteSchedule = true;
			}
			
			if(bDeleteSchedule)
			{
				// All plans of the scheme are loaded by scheme key, and then each plan's schedules
				// are loaded by plan key.
				IInstallmentPlanCollection colInstallmentPlans = NewComponent(m_INSTALLMENTPLANSMoniker) as IInstallmentPlanCollection;
				if(colInstallmentPlans != null)
				{
					colInstallmentPlans.InstallmentScheme = p_objInstallmentScheme.InstallmentSchemeKey;
					result += colInstallmentPlans.Load();
					if(result.IsSuccess) 
					{
						foreach (IInstallmentPlan objInstallmentPlan in colInstallmentPlans)
						{
							IInstallmentPlanBillScheduleCollection objInstallmentBillSchedule = NewComponent(m_INSTALLMENTPLANBILLSCHEDULESMoniker,CurrentUser) as IInstallmentPlanBillScheduleCollection;
							if(objInstallmentBillSchedule != null)
							{
								objInstallmentBillSchedule.InstallmentPlan = objInstallmentPlan.InstallmentPlanKey;
								result += objInstallmentBillSchedule.Load() ;
								if(result.IsSuccess)
								{
									foreach (IInstallmentPlanBillSchedule objBillSchedule in objInstallmentBillSchedule)
									{
										// Each schedule is deleted and is cleared only if
										// everything so far has succeeded.
										result += objBillSchedule.Delete();
										if(result.IsSuccess)
										{
											result += objBillSchedule.Clear();
										}
									}
								}
							}
							else
							{
								result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                    ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_DeleteInstallmentScheduleNullPlanScheduleObj"));
							}
						}
					}
				}
				else
				{
					result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                        ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_DeleteInstallmentScheduleNullPlanCollectionObj"));
				}
			}
			return result ;
		}
		/// <summary>
		/// Loads the localized string for the message ID. When the ID is not longer than
		/// NullDefault.IntDefault, the out value keeps NullDefault.StringDefault.
		/// </summary>
		private Result GetMessage(string p_sMessageID, out string p_sMessage)
		{
			Result result = Result.Success;
			p_sMessage = NullDefault.StringDefault ;
			if(p_sMessageID.Length > NullDefault.IntDefault)
			{
				result += ServerApplication.Strings.LoadLocalString(out p_sMessage,this,p_sMessageID,new string[]{});
			}
			return result ;
		}

		/// <summary>
		/// This method loads the installment plan data and puts those datas in the installment plan grid.
		/// </summary>
		private Result LoadInstallmentPlans(int p_iInstallmentSchemeKey , int p_iInstallmentPlanKey)
		{
			Result result = Result.Success ;
			
			// Builds a fresh table with the plan schema, configures the grid columns for the group
			// type and binds the table. The table is saved to state only after the grid was found
			// and bound.
			DataTable dtInstallmentPlan = new DataTable();
			result += CreateInstallmentPlanDataTable(dtInstallmentPlan);
			if(result.IsSuccess)
			{
				// A scheme key that is not positive gets an empty table, so the grid starts with
				// no plans.
				if(p_iInstallmentSchemeKey > 0)
				{
					result += LoadInstallmentPlans(p_iInstallmentSchemeKey,p_iInstallmentPlanKey,dtInstallmentPlan);
				}
				
				if(result.IsSuccess)
				{
					Grid gdInstallmentGrid = FindControl(m_INSTALLMENTPLANSGrid) as Grid;
					if(gdInstallmentGrid != null)
					{
						result += SetInstallmentPlanGrid(gdInstallmentGrid);
						if(result.IsSuccess)
						{
							gdInstallmentGrid.AddData(dtInstallmentPlan);
						}
					}
					else
					{
						result += new Result(this,ResultCodesApplet.NOTFOUNDControl,ResultSeverity.Error, 
                            ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_LoadInstallmentPlansPlanGridObjNotFound"));
					}

					if(result.IsSuccess)
					{
						// This is the table that every grid handler and OnSaveInstallmentScheme
						// reads back.
						SaveStateValue(m_SVINSTALLMENTPLANS,dtInstallmentPlan);
					}
				}
			}
			return result ;
		}

		/// <summary>
		/// This method loads the installment plan data and adds it to the given plan table.
		/// </summary>
		private Result LoadInstallmentPlans(int p_iInstallmentSchemeKey, int p_iInstallmentPlanKey, DataTable dtInstallmentPlan)
		{
			Result result = Result.Success;

			IInstallmentPlanCollection colInstallmentPlans = NewComponent(m_INSTALLMENTPLANSMoniker,CurrentUser) as IInstallmentPlanCollection;
			if(colInstallmentPlans != null)
			{
				colInstallmentPlans.InstallmentScheme = p_iInstallmentSchemeKey;
				// A positive plan key narrows the load to that single plan, as in modify-plan
				// mode.
				if(p_iInstallmentPlanKey > 0)
				{
					colInstallmentPlans.InstallmentPlanKey = p_iInstallmentPlanKey;
				}
				result += colInstallmentPlans.Load();
				if(result.IsSuccess && colInstallmentPlans.Count > 0)
				{
					// Search keys are a running count, so three loaded plans get 1, 2 and 3; they
					// need to be unique only within this table.
					int iPlanCount = 0;
					foreach (IInstallmentPlan objInstallmentPlan in colInstallmentPlans)
					{
						iPlanCount += 1 ;
						
						try
						{
							// Mode None marks rows that came from storage and have not yet been
							// touched in the dialog.
							dtInstallmentPlan.Rows.Add(new object[]	{	iPlanCount,
																		objInstallmentPlan.InstallmentPlanKey,
																		objInstallmentPlan.PlanCode,
																		objInstallmentPlan.Description,
																		objInstallmentPlan.BillingCycle.Code,
																		objInstallmentPlan.AccountClass.Code,
																		"None"
																	});
						}
						catch
						{
							// A row that fails to add is reported, and the loop moves on to the
							// next plan.
							result += new Result(this,ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                                ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_LoadInstallmentPlansFaildtoLoadPlanObj"));
						}
					}
				}
			}
			else
			{
				result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_LoadInstallmentPlansNullPlanCollection"));
			}
			return result ;
		}
		
		/// <summary>
		/// This method will fill the installment plan data into grid. 
		/// </summary>
		private Result RefreshInstallmentPlans(DataTable p_dtInstallmentPlan)
		{
			Result result = Result.Success;

			// Hands the given table to the posted grid state; the Add and Update handlers use this
			// to redisplay the grid's own data after a rejection.
			GridState gsInstallmentPlan = GetControlValueContaining(m_INSTALLMENTPLANSGrid) as GridState ;
			if(gsInstallmentPlan != null)
			{
				gsInstallmentPlan.AddData(p_dtInstallmentPlan);
			}
			else
			{
				result += new Result(this,ResultCodesApplet.NOTFOUNDControl,ResultSeverity.Error, 
                    ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_RefreshInstallmentPlansNullPlanGridObj"));
			}
			
			return result ;
		}

		/// <summary>
		/// Updates the page controls based on the given Object .
		/// </summary>
		private Result RenderPageControls()
		{
			Result result = Result.Success;

			IInstallmentScheme objInstallmentScheme = CompList.GetByID(m_INSTALLMENTSCHEME) as IInstallmentScheme;
			if(objInstallmentScheme != null)
			{
				// A positive scheme key loads that scheme. Otherwise a positive group key loads
				// through LoadByID, and with neither key an error is added.
				if(objInstallmentScheme.InstallmentSchemeKey > 0) 
				{
					result += objInstallmentScheme.LoadByKey();
				}
				else if(objInstallmentScheme.InstallmentGroup.InstallmentGroupKey > 0)
				{
					result += objInstallmentScheme.LoadByID();
				}
				else
				{
					result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                        ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_RenderPageControlsNullGroupObj"));
				}
				if(result.IsSuccess)
				{
					// The scheme user control is swapped into the UCCInstallmentScheme container
					// that the page adds during OnInit, before any of its controls are looked up.
					result += SwapView(m_INSTALLMENTSCHEMEUCC , PagePath + "/" +m_INSTALLMENTSCHEMEUserControl) ;
					if(result.IsSuccess)
					{						
						// A stored plan key means modify-plan mode: the controls in
						// gaInstallmentScheme are disabled, and only that plan is loaded.
						object oInstallmentPlanKey = GetStateValue(m_SVINSTALLMENTPLANKEY);
						if(oInstallmentPlanKey  != null)
						{
							result += DisablePageControls(m_INSTALLMENTSCHEMEGroupArea);
						}
						if(result.IsSuccess)
						{
							if(objInstallmentScheme.InstallmentSchemeKey > 0)
							{
								if(oInstallmentPlanKey != null)
								{
									result += LoadInstallmentPlans(objInstallmentScheme.InstallmentSchemeKey , Converter.CastToInt(oInstallmentPlanKey));
								}
								else
								{
									result += LoadInstallmentPlans(objInstallmentScheme.InstallmentSchemeKey , NullDefault.IntDefault);
								}
							}
							else
							{
								// A new scheme loads no plans from storage and binds an empty
								// table.
								result += LoadInstallmentPlans(NullDefault.IntDefault , NullDefault.IntDefault);
							}
						}	
					}
				}
				else
				{
					result += new Result(this,ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                        ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_RenderPageControlsFailedtoLoadGroupObj"));
				}
			}
			else
			{
				result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_RenderPageControlsNullGroupObj"));
			}
			return result;
		}
		/// <summary>
		/// Shows and requires grid columns by group type. BillingCycle shows only the billing
		/// cycle, AccountClass shows only the account class, Account shows both, and All or any
		/// other type hides both and makes them optional.
		/// </summary>
		private Result SetInstallmentPlanGrid(Grid p_gdInstallmentGrid)
		{
			Result result = Result.Success;
			IInstallmentScheme objInstallmentScheme = CompList.GetByID(m_INSTALLMENTSCHEME) as IInstallmentScheme ;
			if(objInstallmentScheme != null)
			{
				if(objInstallmentScheme.InstallmentGroup.GroupType == GroupType.BillingCycle || objInstallmentScheme.InstallmentGroup.GroupType == GroupType.Account)
				{
					p_gdInstallmentGrid.Columns["gcBillingCycle"].HideAlways = false;
					p_gdInstallmentGrid.Columns["gcBillingCycle"].Required = true;
				}
				else
				{
					p_gdInstallmentGrid.Columns["gcBillingCycle"].HideAlways = true;
					p_gdInstallmentGrid.Columns["gcBillingCycle"].Required = false;
				}
				if(objInstallmentScheme.InstallmentGroup.GroupType == GroupType.AccountClass || objInstallmentScheme.InstallmentGroup.GroupType == GroupType.Account)
				{
					p_gdInstallmentGrid.Columns["gcAccountClass"].HideAlways = false;
					p_gdInstallmentGrid.Columns["gcAccountClass"].Required = true;
				}
				else
				{
					p_gdInstallmentGrid.Columns["gcAccountClass"].HideAlways = true;
					p_gdInstallmentGrid.Columns["gcAccountClass"].Required = false;
				}

				if(objInstallmentScheme.InstallmentGroup.GroupType == GroupType.All)
				{
					p_gdInstallmentGrid.Columns["gcBillingCycle"].HideAlways = true;
					p_gdInstallmentGrid.Columns["gcBillingCycle"].Required = false;
					p_gdInstallmentGrid.Columns["gcAccountClass"].HideAlways = true;
					p_gdInstallmentGrid.Columns["gcAccountClass"].Required = false;
				}
			}
			else
			{
				result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_SetInstallmentPlanGridNullSchemeObj"));
			}
			return result ;
		}

		/// <summary>
		/// Validation logic for no of installments set
		/// </summary>
		private Result ValidateNoOfInstallments(FixedChargesFrequency p_eBillFrequency,int p_iNoOfInstallment,out bool p_bValid)
		{
			// The limit is an exclusive upper bound per frequency: under 13 for Monthly and
			// OneTime, under 4 for Quarter, under 6 for Semi and under 5 for Twice. For example,
			// Quarter with 3 passes, while Quarter with 4 fails and puts the invalid-count message
			// on ebnoOfInstallment with focus.
			Result result = Result.Success ;
			// p_bValid starts at NullDefault.BoolDefault and is set true only by a passing case,
			// so frequencies without a case keep that default.
			p_bValid = NullDefault.BoolDefault;
			switch (p_eBillFrequency)
			{
				case FixedChargesFrequency.Monthly:
					if(p_iNoOfInstallment < 13)
					{
						p_bValid = true ;
					}
					break;
				case FixedChargesFrequency.OneTime:
					if(p_iNoOfInstallment < 13)
					{
						p_bValid = true ;
					}
					break;
				case FixedChargesFrequency.Quarter:
					if(p_iNoOfInstallment < 4)
					{
						p_bValid = true;
					}
					break;
				case FixedChargesFrequency.Semi:
					if(p_iNoOfInstallment < 6)
					{
						p_bValid = true ;
					}
					break;
				case FixedChargesFrequency.Twice:
					if(p_iNoOfInstallment < 5)
					{
						p_bValid = true ;
					}
					break;
				// Yearly is rejected outright: the frequency message goes to ddlFrequency, and the
				// method returns before the count check, leaving p_bValid at its default.
				case FixedChargesFrequency.Yearly:
				{
					string sFrequencyMessage = NullDefault.StringDefault;
					result += GetMessage(m_INVALIDFREQUENCY,out sFrequencyMessage);
					if(result.IsSuccess && sFrequencyMessage.Length > 0)
					{
						result += this.Page.AddCommand(new CmdSetValidationMsg(m_FREQUENCYDropDown,sFrequencyMessage));
						result += this.Page.AddCommand(new CmdSetFocus(m_FREQUENCYDropDown));
					}
					return result;
				}
			}
			if(p_bValid == false)
			{
				string sNoOfInstallmentMessage = NullDefault.StringDefault;
				result += GetMessage(m_INVALIDNOOFINSTALLMENTS,out sNoOfInstallmentMessage);
				// The message and focus commands are queued only when the lookup succeeded and
				// returned text; the out flag is what stops the caller.
				if(result.IsSuccess && sNoOfInstallmentMessage.Length > 0)
				{
					result += this.Page.AddCommand(new CmdSetValidationMsg(m_NOOFINSTALLMENTEditBox,sNoOfInstallmentMessage));
					result += this.Page.AddCommand(new CmdSetFocus(m_NOOFINSTALLMENTEditBox));
				}
			}
			return result ;
		}

		private Result ValidateExistingPlan(GridState.GridRow p_drInstallmentPlan , 
											GridState p_gsInstallmentPlan,
									        string p_sMode, 
									        out bool p_bValid)
		{
			Result result = Result.Success;
			p_bValid = true ;
			// The row is first checked against the other rows in the grid, and storage is checked
			// only if that passes. The initial true is replaced by the out value.
			result += ValidateInstallmentPlan(p_drInstallmentPlan,p_gsInstallmentPlan,p_sMode,out p_bValid) ;
			if(p_bValid)
			{
				IInstallmentScheme objInstallmentScheme = CompList.GetByID(m_INSTALLMENTSCHEME) as IInstallmentScheme;
				if(objInstallmentScheme != null)
				{
					int iSchemeKey = objInstallmentScheme.InstallmentSchemeKey;
					// Saved scheme: any stored plan of this scheme with the same plan code rejects
					// the row.
					if(iSchemeKey > 0)
					{
						IInstallmentPlanCollection objInstallmentPlanCollection = NewComponent(m_INSTALLMENTPLANSMoniker) as IInstallmentPlanCollection;
						if(objInstallmentPlanCollection != null)
						{
							result += objInstallmentPlanCollection.LoadInstallmentPlan(iSchemeKey, Converter.CastToString(p_drInstallmentPlan.Cells["gcPlanCode"].Value));
						}
						else
						{
							result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_LoadInstallmentPlansNullPlanCollection"));
						}
						if(result.IsSuccess && objInstallmentPlanCollection.Count > 0)
						{
							p_bValid = false ;
							result += DisplayMessage(m_UNACCEPTABLEPLAN);
						}
					}
					else
					{
						// Unsaved scheme: a stored plan found by code, meaning a load that is not
						// NoDataFound, rejects the row.
						IInstallmentPlan objInstallmentPlan = NewComponent(m_INSTALLMENTPLANMoniker) as IInstallmentPlan;
						if(objInstallmentPlan!=null)
						{
							objInstallmentPlan.PlanCode = Converter.CastToString(p_drInstallmentPlan.Cells["gcPlanCode"].Value);
							result += objInstallmentPlan.Load();
						}
						else
						{
							result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_LoadInstallmentPlansNullPlanCollectionObj"));
						}

						if(result.IsSuccess && result.IsNoDataFound != true)
						{
							p_bValid = false ;
							result += DisplayMessage(m_UNACCEPTABLEPLAN);
						}
					}
					if(p_bValid)
					{
						// In modify-plan mode the row is also compared with the scheme's stored
						// plans, skipping the one whose key equals the stored plan key. A code
						// match ignoring case gives UNACCEPTABLEPLAN; otherwise equal joined
						// billing cycle and account class codes, upper-cased and trimmed, give
						// INVALIDACCOUNTBILLINGPLAN. The first conflict ends the loop.
						object oInstallmentPlanKey = GetStateValue(m_SVINSTALLMENTPLANKEY);
						if(oInstallmentPlanKey  != null)
						{
							IInstallmentPlanCollection objInstallmentPlanCollection = NewComponent(m_INSTALLMENTPLANSMoniker) as IInstallmentPlanCollection;
							if(objInstallmentPlanCollection != null)
							{
								objInstallmentPlanCollection.InstallmentScheme = iSchemeKey;
								result += objInstallmentPlanCollection.Load() ;
								if(result.IsSuccess)
								{
									foreach (IInstallmentPlan objInstallmentPlan in objInstallmentPlanCollection)
									{
										if(objInstallmentPlan.InstallmentPlanKey != Converter.CastToInt(oInstallmentPlanKey))
										{
											if(objInstallmentPlan.PlanCode.ToUpper().Equals(Converter.CastToString(p_drInstallmentPlan.Cells["gcPlanCode"].Value).ToUpper()))
											{
												p_bValid = false ;
												result += DisplayMessage(m_UNACCEPTABLEPLAN);
												break ;
											}
											else if((objInstallmentPlan.BillingCycle.Code + objInstallmentPlan.AccountClass.Code).ToUpper().Trim().Equals((Converter.CastToString(p_drInstallmentPlan.Cells["gcBillingCycle"].Value) + 
												         																								Converter.CastToString(p_drInstallmentPlan.Cells["gcAccountClass"].Value)).ToUpper().Trim()))
											{
												p_bValid = false ;
												result += DisplayMessage(m_INVALIDACCOUNTBILLINGPLAN);
												break ;
											}
										}
									}
								}
							}
						}
					}
				}
				else
				{
					result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                        ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_ValidateExistingPlanNullGroubObj"));
				}
			}
			return result;
		}

		private Result ValidateInstallmentPlan(GridState.GridRow p_drInstallmentPlan , 
			                                   GridState p_gsInstallmentPlan,
												string p_sMode, 
				                                out bool p_bValid)
		{
			Result result = Result.Success ;
			p_bValid = true ;
			// Compares the given row with each row of the grid's posted table and stops at the
			// first conflict. ADD and UPDATE rows are compared unless they share the row's search
			// key, and rows in any other mode than ADD, UPDATE or NONE, such as Delete, are
			// ignored. A plan code that matches ignoring case gives UNACCEPTABLEPLAN; otherwise a
			// matching billing cycle plus account class gives INVALIDACCOUNTBILLINGPLAN.
			foreach(DataRow drNewInstallmentPlan in p_gsInstallmentPlan.Data.Table.Rows)
			{
				if(Converter.CastToString(drNewInstallmentPlan["gcMode"]).ToUpper().Equals("ADD") && Converter.CastToString(drNewInstallmentPlan["gcInstallmentPlanSearchKey"]).ToUpper() != (Converter.CastToString(p_drInstallmentPlan.Cells["gcInstallmentPlanSearchKey"].Value).ToUpper()))
				{
					// For example, against a row P1 with cycle M and class A, a row p1 is rejected
					// as a duplicate plan, and a row P2 with cycle M and class A as a duplicate
					// combination.
					if(Converter.CastToString(drNewInstallmentPlan["gcPlanCode"]).ToUpper().Equals(Converter.CastToString(p_drInstallmentPlan.Cells["gcPlanCode"].Value).ToUpper()))
					{
						p_bValid = false ;
						result += DisplayMessage(m_UNACCEPTABLEPLAN);
						break ;
					}
					else if((Converter.CastToString(drNewInstallmentPlan["gcBillingCycle"]) + 
						     Converter.CastToString(drNewInstallmentPlan["gcAccountClass"]).ToUpper()).Equals(Converter.CastToString(p_drInstallmentPlan.Cells["gcBillingCycle"].Value) + 
							                                                           Converter.CastToString(p_drInstallmentPlan.Cells["gcAccountClass"].Value).ToUpper())) 
					{
						p_bValid = false ;
						result += DisplayMessage(m_INVALIDACCOUNTBILLINGPLAN);
						break ;
					}
				}
				else if(Converter.CastToString(drNewInstallmentPlan["gcMode"]).ToUpper().Equals("UPDATE"))
				{
					if(Converter.CastToString(drNewInstallmentPlan["gcInstallmentPlanSearchKey"]).ToUpper() != (Converter.CastToString(p_drInstallmentPlan.Cells["gcInstallmentPlanSearchKey"].Value).ToUpper()))
					{
						if(Converter.CastToString(drNewInstallmentPlan["gcPlanCode"]).ToUpper().Equals(Converter.CastToString(p_drInstallmentPlan.Cells["gcPlanCode"].Value).ToUpper())) 
						{
							p_bValid = false ;
							result += DisplayMessage(m_UNACCEPTABLEPLAN);
							break ;
						}
						else if((Converter.CastToString(drNewInstallmentPlan["gcBillingCycle"])  + 
							Converter.CastToString(drNewInstallmentPlan["gcAccountClass"]).ToUpper()).Equals(Converter.CastToString(p_drInstallmentPlan.Cells["gcBillingCycle"].Value) + 
							Converter.CastToString(p_drInstallmentPlan.Cells["gcAccountClass"].Value).ToUpper())) 
						{
							p_bValid = false ;
							result += DisplayMessage(m_INVALIDACCOUNTBILLINGPLAN);
							break ;
						}
					}
				}
				else if(Converter.CastToString(drNewInstallmentPlan["gcMode"]).ToUpper().Equals("NONE"))
				{
					// In UPDATE mode the edited row is skipped by its search key; otherwise every
					// NONE row is compared.
					if(p_sMode.ToUpper().Equals("UPDATE"))
					{
						if(Converter.CastToString(drNewInstallmentPlan["gcInstallmentPlanSearchKey"]).ToUpper() != (Converter.CastToString(p_drInstallmentPlan.Cells["gcInstallmentPlanSearchKey"].Value).ToUpper()))
						{
							if(Converter.CastToString(drNewInstallmentPlan["gcPlanCode"]).ToUpper().Equals(Converter.CastToString(p_drInstallmentPlan.Cells["gcPlanCode"].Value).ToUpper()))
							{
								p_bValid = false ;
								result += DisplayMessage(m_UNACCEPTABLEPLAN);
								break ;
							}
							else if((Converter.CastToString(drNewInstallmentPlan["gcBillingCycle"])  + 
								Converter.CastToString(drNewInstallmentPlan["gcAccountClass"]).ToUpper()).Equals(Converter.CastToString(p_drInstallmentPlan.Cells["gcBillingCycle"].Value) + 
								Converter.CastToString(p_drInstallmentPlan.Cells["gcAccountClass"].Value).ToUpper())) 
							{
								p_bValid = false ;
								result += DisplayMessage(m_INVALIDACCOUNTBILLINGPLAN);
								break ;
							}
						}
					}
					else
					{
						if(Converter.CastToString(drNewInstallmentPlan["gcPlanCode"]).ToUpper().Equals(Converter.CastToString(p_drInstallmentPlan.Cells["gcPlanCode"].Value).ToUpper()))
						{
							p_bValid = false ;
							result += DisplayMessage(m_UNACCEPTABLEPLAN);
							break ;
						}
						else if((Converter.CastToString(drNewInstallmentPlan["gcBillingCycle"]).ToUpper()  + 
							Converter.CastToString(drNewInstallmentPlan["gcAccountClass"]).ToUpper()).Equals((Converter.CastToString(p_drInstallmentPlan.Cells["gcBillingCycle"].Value) + 
							Converter.CastToString(p_drInstallmentPlan.Cells["gcAccountClass"].Value)).ToUpper())) 
						{
							p_bValid = false ;
							result += DisplayMessage(m_INVALIDACCOUNTBILLINGPLAN);
							break ;
						}
					}
				}
			}
			return result;
		}

		private Result ValidateInstallmentSchemeCode(IInstallmentScheme p_objInstallmentScheme , out bool p_bProceed)
		{
			Result result = Result.Success;
			p_bProceed = true ;
			// A separate scheme component is used for the count, so the edited scheme's own state
			// is not touched.
			IInstallmentScheme objInstallmentScheme = NewComponent(m_INSTALLMENTSCHEMEMoniker,CurrentUser) as IInstallmentScheme;
			if(objInstallmentScheme != null)
			{
				int iRecordCount = NullDefault.IntDefault;
				objInstallmentScheme.SchemeCode = p_objInstallmentScheme.SchemeCode ;
				// Storage is asked how many schemes share the code, given the scheme's own key. A
				// count above NullDefault.IntDefault puts INVALIDSCHEMENAME on ebInstallmentScheme
				// with focus and sets p_bProceed false.
				result += objInstallmentScheme.GetSchemeCount(p_objInstallmentScheme.InstallmentSchemeKey, 
															  p_objInstallmentScheme.SchemeCode,
															  out iRecordCount);
				if(result.IsSuccess)
				{
					if(iRecordCount > NullDefault.IntDefault)
					{
						string sSchemeNameMessage = NullDefault.StringDefault;
						result += GetMessage(m_INVALIDSCHEMENAME,out sSchemeNameMessage);
						if(result.IsSuccess)
						{
							result += this.Page.AddCommand(new CmdSetValidationMsg(m_INSTALLMENTSCHEMEEditBox,sSchemeNameMessage));
							result += this.Page.AddCommand(new CmdSetFocus(m_INSTALLMENTSCHEMEEditBox));
						}
						p_bProceed = false;
					}
				}
				else
				{
					// A failed count is reported with the same resource string as a missing
					// component.
					result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                        ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_CheckInstallmentGroupNameNullGroupObj"));
				}
			}
			else
			{
				result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_CheckInstallmentGroupNameNullGroupObj"));
			}
			return result;
		}
		private Result ValidateGrouptype(out bool bValid)
		{
			Result result = Result.Success ;
			bValid = true ;
			IInstallmentScheme objInstallmentScheme = CompList.GetByID(m_INSTALLMENTSCHEME) as IInstallmentScheme ;
			if(objInstallmentScheme != null)
			{
				// Only an All group is restricted: once the state table holds any row not marked
				// Delete, a further Add is rejected with UNACCEPTABLEGROUPTYPE. Through this
				// dialog such a group therefore keeps at most one active plan.
				if(objInstallmentScheme.InstallmentGroup.GroupType == GroupType.All)
				{
					object oInstallmentPlan = GetStateValue(m_SVINSTALLMENTPLANS);
					if(oInstallmentPlan != null)
					{
						DataTable dtInstallmentPlan = (DataTable) oInstallmentPlan ;
						// For example, an empty table, or one whose only row is marked Delete,
						// selects nothing and passes; a missing state table also passes.
						if(dtInstallmentPlan.Select("gcMode <> 'Delete'").Length > 0)
						{
							bValid = false;
							result += DisplayMessage(m_UNACCEPTABLEGROUPTYPE);
						}
					}
				}
			}
			else
			{
				result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    ServerApplication.Strings.LoadLocalString("InstallmentsModifySchemeApplet_ValidateGrouptypeNullSchemeObj"));
			}
			return result ;
		}


		#endregion
	}
}
