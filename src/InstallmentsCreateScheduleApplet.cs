/*
 * Drives a modal page where installment schedules are set up or viewed for an installment group, a
 * scheme or a single plan. An InitView overload opens the modal and stores the chosen keys and
 * page mode in state. On load, those keys decide which business component is loaded. A shared
 * DataTable of plan rows is built from it, kept in state and split into one grid per scheme. Row
 * edits in an edit grid re-check the dates against existing bill schedules, move them to working
 * days and write them back to the stored table. Saving validates that table and hands it to the
 * scheme collection.
 */
namespace Welririx.Billing
{
    #region   USING
    using System;
    using System.Data;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using Welririx.Core;
    using Welririx.Core.Security.Authentication;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using Welririx.Utility;
    #endregion

    /// <summary>
    /// This is the documentation for the InstallmentsCreateScheduleApplet applet.
    /// Applet which supports specifing of current/monthly schedule for Installments Schemes and Plans.
    /// 
    /// </summary>
    public partial class InstallmentsCreateScheduleApplet : ChildVisualApplet
    {
        #region Applet Specific Result Codes

        /// <summary>
        /// The result codes supported by this applet.
        /// </summary>
        public struct ResultCodesApplet
        {
            /// <summary>
            /// The Result Code indicating that it encountered a parameter with a null value.
            /// </summary>
            public const Int64 NULLComponent = 0;
            /// <summary>
            /// The Result Code indicating that the operation specified has encountered failure.
            /// </summary>
            public const Int64 FAILEDOperation = 1;
            /// <summary>
            /// The Result Code indicating that the object we are trying to load has failed.
            /// </summary>
            public const Int64 FAILEDLoad = 2;
            /// <summary>
            /// The Result Code indicating that the control specified is not found.
            /// </summary>
            public const Int64 NOTFOUNDControl = 3;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// The PageURL of the InstallmentsCreateSchedule applet.
        /// </summary>
        protected override string PageUrl { get { return PagePath + "/" + m_INSTALLMENTSCREATESCHEDULEPage; } }
        /// <summary>
        /// State key under which InitView stores the InstallmentSetup struct of group, scheme and
        /// plan keys. CreateInstallmentScheduleDataTable reads it back to decide what to load, and
        /// CleanUpStateSettings removes it.
        /// </summary>
        private const string m_INSTALLMENTSETUP = "InstallmentSetup";
        /// <summary>
        /// The monikers from here down name the business components created through NewComponent.
        /// Each result is cast with 'as' to the matching interface, and every caller reports a null
        /// cast as a NULLComponent result.
        /// </summary>
        private const string m_INSTALLMENTGROUPMoniker = "Welririx.Billing.InstallmentGroup";
        private const string m_INSTALLMENTSCHEMESMoniker = "Welririx.Billing.InstallmentSchemeCollection";
        private const string m_INSTALLMENTPLANSMoniker = "Welririx.Billing.InstallmentPlanCollection";
        private const string m_INSTALLMENTSCHEMEMoniker = "Welririx.Billing.InstallmentScheme";
        private const string m_INSTALLMENTPLANBILLSCHEDULESMoniker = "Welririx.Billing.InstallmentPlanBillScheduleCollection";
        private const string m_INSTALLMENTISSUEDATESMoniker = "Welririx.Billing.InstallmentIssueDatesCollection";
        /// <summary>
        /// State key holding the whole schedule DataTable between requests. OnClickScheduleLoad
        /// saves it, OnClickChangeSchedule and SetInstallmentsDates update it, and
        /// OnSaveInstallmentSchedule reads it for saving.
        /// </summary>
        private const string m_SVINSTALLMENTSCHEDULE = "InstallmentSchedule";
        /// <summary>
        /// State key holding the page mode passed to InitView. A value equal to VIEW in any letter
        /// case switches the page to the read-only monthly view; every other value means the
        /// editable schedule.
        /// </summary>
        private const string m_SVPAGEMODE = "PageMode";
        /// <summary>
        /// ID of the view slot that SwapView fills with the blank user control named next. The swap
        /// happens both when the page is cleared and before the scheme grids are rendered.
        /// </summary>
        private const string m_DISPLAYINSTALLMENTSETUPUCC = "UCCInstallmentSchedule";
        private const string m_BLANKINSTALMENTSETUPUCC = "InstalmentsBlankPage.ascx";
        /// <summary>
        /// Edit box holding the schedule start date. In view mode InitialLoad relabels and widens
        /// it, and OnClickScheduleLoad reads its value as the first of the twelve months shown.
        /// </summary>
        private const string m_INSTALLMENTYEARLYSCHEDULEDATEEditBox = "ebInstallmentYearlyScheduledate";
        /// <summary>
        /// Group area that receives the per-scheme header templates and the grids built at run
        /// time. When it cannot be found, rendering adds no controls.
        /// </summary>
        private const string m_INSTALLMENTSETUPGroupArea = "gaInstallmentSetup";
        /// <summary>
        /// Navigation bar whose first item InitialLoad hides in view mode.
        /// </summary>
        private const string m_INSTALLMENTSCHEDULENavigationBar = "nbInstallmentSchedule";
        /// <summary>
        /// The message IDs from here to WITHINMONTH are resource keys that DisplayMessage turns
        /// into local text for an information box.
        /// </summary>
        private const string m_INVALIDSCHEDULE = "INVALIDSCHEDULE";
        private const string m_UNACCEPTABLEBILLSCHEDULE = "UNACCEPTABLEBILLCHEDULE";
        private const string m_WITHINYEARBILLSCHEDULE = "WITHINYEARBILLSCHEDULE";
        private const string m_UNACCEPTABLEINSTALLMENTSCHEDULE = "UNACCEPTABLEINSTALLMENTCHEDULE";
        private const string m_WITHINYEARINSTALLMENTSCHEDULE = "WITHINYEARINSTALLMENTSCHEDULE";
        private const string m_BLANKISSUEDATE = "BLANKISSUEDATE";
        private const string m_WITHINMONTH = "WITHINMONTH";
        /// <summary>
        /// Page file opened in the modal window; PageUrl joins it to PagePath with a slash.
        /// </summary>
        private const string m_INSTALLMENTSCREATESCHEDULEPage = "InstallmentsCreateSchedule.aspx";
        /// <summary>
        /// Modal titles chosen by InitView: the create title for any page mode other than VIEW, the
        /// view title for VIEW.
        /// </summary>
        private const string m_INSTALLMENTSETUPTitle = "Create Installment Schedule";
        private const string m_INSTALLMENTSETUPVIEWTitle = "View Installment Schedule";
        /// <summary>
        /// Modal window size passed to OpenModalWindow. m_HEIGHT is also reused as the width of
        /// each read-only view grid.
        /// </summary>
        private const int m_WIDTH = 1000;
        private const int m_HEIGHT = 500;
        /// <summary>
        /// Keys saved in state by InitView. As a struct, its int fields start at zero, so a key
        /// that InitView did not set reads as zero. CreateInstallmentScheduleDataTable relies on
        /// this to tell a group, scheme or plan request apart.
        /// </summary>
        private struct InstallmentSetup
        {
            public int InstallmentGroupKey;
            public int InstallmentSchemeKey;
            public int InstallmentPlanKey;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Method: InstallmentsCreateScheduleApplet
        /// Initializes a new instance of the 'InstallmentsCreateScheduleApplet' class.
        /// </summary>
        public InstallmentsCreateScheduleApplet()
            : base()
        {
        }
        #endregion

        #region Extensions
        /// <summary>
        /// Method: SetDefaultValues
        /// Applet - Sets default values for the applet. This method is called somewhere between 'OnInit' and 'OnPreRender'.
        /// </summary>
        /// <returns>
        /// Returns the status of the operation. <see cref="Welririx.Core.Result"/>
        /// </returns>
        protected override Result SetDefaultValues()
        {
            // Adds the base class defaults to a success result; the applet sets no defaults of its
            // own.
            Result result = Result.Success;
            result += base.SetDefaultValues();
            return result;
        }

        /// <summary>
        /// Method: CleanUpStateSettings
        /// Applet - Cleans up State values for the applet. This method is called somewhere between 'OnInit' and 'OnPreRender'.
        /// </summary>
        /// <returns>
        /// void.
        /// </returns>
        protected override void CleanUpStateSettings()
        {
            // After the base clean-up, removes the three state entries this applet owns. A later
            // InitView then starts without the previous schedule table, keys or page mode.
            base.CleanUpStateSettings();
            ClearStateValue(m_SVINSTALLMENTSCHEDULE);
            ClearStateValue(m_INSTALLMENTSETUP);
            ClearStateValue(m_SVPAGEMODE);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Method : InitView
        /// Initialize the Create/View/Edit Installment Schedule Page for Installment Groups
        /// </summary>
        /// <param name="p_iInstallmentGroupKey">Installment Group key.</param>
        /// <param name="p_sPAGEMODE">Page mode; "VIEW" opens the view schedule.</param>
        /// <returns>
        /// The result of the OpenModal operation is returned.
        /// </returns>
        public Result InitView(int p_iInstallmentGroupKey, string p_sPAGEMODE)
        {
            // The result of opening the modal is combined with the state writes that follow. The
            // state is saved even if OpenModalWindow reports a failure.
            Result result = Result.Success;

            // The comparison goes through ToUpper, so 'view' or 'View' also selects the view
            // title. Any other string selects the create title.
            if (!p_sPAGEMODE.ToUpper().Equals("VIEW"))
            {
                result += OpenModalWindow(PageUrl, m_WIDTH, m_HEIGHT, m_INSTALLMENTSETUPTitle);
            }
            else
            {
                result += OpenModalWindow(PageUrl, m_WIDTH, m_HEIGHT, m_INSTALLMENTSETUPVIEWTitle);
            }

            // Only the group key is set. Scheme and plan keys stay zero, which later makes
            // CreateInstallmentScheduleDataTable build the schedule for the whole group.
            InstallmentSetup l_istInstallmentSetup = new InstallmentSetup();
            l_istInstallmentSetup.InstallmentGroupKey = p_iInstallmentGroupKey;
            SaveStateValue(m_INSTALLMENTSETUP, l_istInstallmentSetup);
            // The page mode is stored as given, not upper-cased. Every reader upper-cases it again
            // before comparing.
            SaveStateValue(m_SVPAGEMODE, p_sPAGEMODE);
            return result;

        }

        /// <summary>
        /// Method : InitView
        /// Initialize the Create/View/Edit Installment Schedule Page for Installment Schemes
        /// </summary>
        /// <param name="p_iInstallmentGroupKey">Installment Group key.</param>
        /// <param name="p_iInstallmentSchemeKey">Installment Scheme key.</param>
        /// <param name="p_sPAGEMODE">Page mode; "VIEW" opens the view schedule.</param>
        /// <returns>
        /// The result of the OpenModal operation is returned.
        /// </returns>
        public Result InitView(int p_iInstallmentGroupKey, int p_iInstallmentSchemeKey, string p_sPAGEMODE)
        {
            // Same flow as the group overload. The title choice and the state writes do not depend
            // on each other.
            Result result = Result.Success;

            if (!p_sPAGEMODE.ToUpper().Equals("VIEW"))
            {
                result += OpenModalWindow(PageUrl, m_WIDTH, m_HEIGHT, m_INSTALLMENTSETUPTitle);
            }
            else
            {
                result += OpenModalWindow(PageUrl, m_WIDTH, m_HEIGHT, m_INSTALLMENTSETUPVIEWTitle);
            }

            // Group and scheme keys are set and the plan key stays zero, so a non-zero scheme key
            // leads to the scheme-level builders. A scheme key of zero passed here falls into the
            // group branch instead.
            InstallmentSetup l_istInstallmentSetup = new InstallmentSetup();
            l_istInstallmentSetup.InstallmentGroupKey = p_iInstallmentGroupKey;
            l_istInstallmentSetup.InstallmentSchemeKey = p_iInstallmentSchemeKey;
            SaveStateValue(m_INSTALLMENTSETUP, l_istInstallmentSetup);
            SaveStateValue(m_SVPAGEMODE, p_sPAGEMODE);
            return result;

        }

        /// <summary>
        /// Method : InitView
        /// Initialize the Create/View/Edit Installment Schedule Page for Installment Plans
        /// </summary>
        /// <param name="p_iInstallmentGroupKey">Installment Group key.</param>
        /// <param name="p_iInstallmentSchemeKey">Installment Scheme key.</param>
        /// <param name="p_iInstallmentPlanKey">Installment Plan key.</param>
        /// <param name="p_sPAGEMODE">Page mode; "VIEW" opens the view schedule.</param>
        /// <returns>
        /// The result of the OpenModal operation is returned.
        /// </returns>
        public Result InitView(int p_iInstallmentGroupKey, int p_iInstallmentSchemeKey, int p_iInstallmentPlanKey, string p_sPAGEMODE)
        {
            // Same flow as the other overloads; only the number of keys stored differs.
            Result result = Result.Success;

            if (!p_sPAGEMODE.ToUpper().Equals("VIEW"))
            {
                result += OpenModalWindow(PageUrl, m_WIDTH, m_HEIGHT, m_INSTALLMENTSETUPTitle);
            }
            else
            {
                result += OpenModalWindow(PageUrl, m_WIDTH, m_HEIGHT, m_INSTALLMENTSETUPVIEWTitle);
            }

            // All three keys are stored. Any plan key above zero makes the plan-level builders
            // run, whatever the scheme key holds.
            InstallmentSetup l_istInstallmentSetup = new InstallmentSetup();
            l_istInstallmentSetup.InstallmentGroupKey = p_iInstallmentGroupKey;
            l_istInstallmentSetup.InstallmentSchemeKey = p_iInstallmentSchemeKey;
            l_istInstallmentSetup.InstallmentPlanKey = p_iInstallmentPlanKey;
            SaveStateValue(m_INSTALLMENTSETUP, l_istInstallmentSetup);
            SaveStateValue(m_SVPAGEMODE, p_sPAGEMODE);
            return result;

        }


        /// <summary>
        /// Method: InitialLoad
        /// Applet - Performs the initial rendering that was deferred during 'OnLoad'.
        /// </summary>
        /// <returns>
        /// Returns the status of the operation. <see cref="Welririx.Core.Result"/>
        /// </returns>
        protected override Result InitialLoad()
        {
            // Reads the page mode stored by InitView. Without it the method reports NULLComponent
            // and makes no view-mode changes.
            Result result = Result.Success;
            object l_psPAGEMODE = GetStateValue(m_SVPAGEMODE);

            if (l_psPAGEMODE != null)
            {
                string l_sPAGEMODE = Converter.CastToString(l_psPAGEMODE);

                // In view mode the start-date edit box gets a new label, label offset and width
                // for the monthly view, and the first navigation item is hidden. In create mode
                // both controls keep their design-time settings.
                if (l_sPAGEMODE.ToUpper().Equals("VIEW"))
                {
                    object l_oControl = FindControl(m_INSTALLMENTYEARLYSCHEDULEDATEEditBox);
                    if (l_oControl != null)
                    {
                        EditBox l_ebInstallmentsYearlyScheduleDateEditBox = (EditBox)l_oControl;
                        l_ebInstallmentsYearlyScheduleDateEditBox.LabelOffset = 162;
                        l_ebInstallmentsYearlyScheduleDateEditBox.Width = 250;
                        l_ebInstallmentsYearlyScheduleDateEditBox.LabelText = "Monthly Schedule Start Date";
                    }
                    else
                    {
                        // A missing edit box also stops the navigation bar change below, because
                        // that step only runs while the result is still successful.
                        result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_InitialLoadObjNotFound"));
                    }

                    if (result.IsSuccess)
                    {
                        object l_oNavigationbar = FindControl(m_INSTALLMENTSCHEDULENavigationBar);
                        if (l_oNavigationbar != null)
                        {
                            NavigationBar l_nbInstallmentsScheduleNavigationBar = (NavigationBar)l_oNavigationbar;
                            // Index 0 is the first item of the navigation bar. When the bar itself
                            // is not found nothing is hidden, and that case adds no error to the
                            // result.
                            l_nbInstallmentsScheduleNavigationBar[0].Visible = false;
                        }
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_InitialLoadNullObj"));
            }

            DataTable l_dtInst = new DataTable();
            CreateInstallmentScheduleDataTable(l_dtInst, true, DateTime.Now);

            return result;
        }

        #endregion

        #region Rules

        /// <summary>
        /// Rule: DefaultClearRule
        /// The clear rule invoked when the page is loaded or the 'Cancel' button is hit.
        /// Clears the schedule start date and shows the blank page.
        /// </summary>
        /// <returns>
        /// Returns the status of the operation.
        /// </returns>
        public override Result DefaultClearRule()
        {
            // The schedule start date is reset first. The view is swapped to the blank control
            // only if that reset succeeded.
            Result result = Result.Success;
            result += SetControlValueContaining(m_INSTALLMENTYEARLYSCHEDULEDATEEditBox, NullDefault.StringDefault);
            if (result.IsSuccess)
            {
                // RenderSchemeDataGrids does the same blank-control swap before it builds grids,
                // so a cleared page and a freshly rendered one start from the same slot content.
                result += SwapView(m_DISPLAYINSTALLMENTSETUPUCC, PagePath + "/" + m_BLANKINSTALMENTSETUPUCC);
            }
            return result;
        }

        /// <summary>
        /// Method : OnClickChangeSchedule
        /// During a change in a grid row the bill and installment issue dates are checked against the
        /// existing bill schedule and recalculated to working days.
        /// </summary>
        public Result OnClickChangeSchedule()
        {
            // Runs as the OnRowChangeRuleId of each edit grid. If the source control's value is
            // not a GridState, nothing happens and success is returned.
            Result result = Result.Success;
            GridState l_gsInstallments = GetControlValueContaining(VContext.SourceID) as GridState;
            bool l_bScheduleError = NullDefault.BoolDefault;
            if (l_gsInstallments != null)
            {
                // Only the first updated row is handled. Its first bill date is cast straight to
                // DateTime, so the cell must hold a date. That date is the start date for the bill
                // schedule check below.
                DateTime l_dStartDate = (DateTime)l_gsInstallments.UpdatedRows[0].Cells["gcBill1"].Value;
                // Cell 0 is the hidden search key column, the first column CreateSchemeDataGrid
                // adds. It is the primary key used to find the row in the stored table.
                int l_iInstallmentSearchKey = Converter.CastToInt(l_gsInstallments.UpdatedRows[0].Cells[0].Value);

                // The source ID is split on dots and read in the shape CreateSchemeDataGrid gives
                // its grid IDs. For the ID InstallmentScheme.7.4.3, part 1 gives scheme key 7,
                // part 2 gives 4 bills and part 3 gives 3 installments.
                int l_iSchemeKey = Converter.CastToInt(VContext.SourceID.Split('.')[1]);
                int l_iNoOfBills = Converter.CastToInt(VContext.SourceID.Split('.')[2]);
                int l_iNoOfInstallments = Converter.CastToInt(VContext.SourceID.Split('.')[3]);

                // This component is created without CurrentUser, unlike the group, scheme and plan
                // components elsewhere.
                IInstallmentPlanBillScheduleCollection l_icPlanBillSchedule = NewComponent(m_INSTALLMENTPLANBILLSCHEDULESMoniker) as IInstallmentPlanBillScheduleCollection;

                if (l_icPlanBillSchedule != null)
                {
                    DataSet l_dsBillSchedule = null;
                    string l_sSchedulekey = NullDefault.StringDefault;
                    // Builds the comma-joined list of the row's hidden issue date keys, in bill
                    // then installment order, for the schedule lookup below.
                    result += GetIssueDatekeys(l_gsInstallments.UpdatedRows[0], l_iNoOfBills, l_iNoOfInstallments, out l_sSchedulekey);
                    if (result.IsSuccess)
                    {
                        // Asks for the bill schedule of the row's plan from the first bill date,
                        // passing the row's own issue date keys. Any returned row is treated as a
                        // conflict: the INVALIDSCHEDULE message is shown and the date
                        // recalculation below is skipped.
                        result += l_icPlanBillSchedule.GetBillsScheduleDataSet(Converter.CastToInt(l_gsInstallments.UpdatedRows[0].Cells["gcPlanKey"].Value), l_dStartDate, l_sSchedulekey, ref l_dsBillSchedule);
                        if (result.IsSuccess && l_dsBillSchedule.Tables.Count > 0 && l_dsBillSchedule.Tables[0].Rows.Count > 0)
                        {
                            result += DisplayMessage(m_INVALIDSCHEDULE);
                            l_bScheduleError = true;
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_OnClickChangeScheduleNullSchedule"));
                }

                // Runs even after a schedule conflict, so the grid is always refilled from the
                // stored table. When the dates were not recalculated, the grid gets back the
                // values already stored for its plans.
                if (result.IsSuccess)
                {
                    object l_pdtInstallmentSchedule = GetStateValue(m_SVINSTALLMENTSCHEDULE);
                    if (l_pdtInstallmentSchedule != null)
                    {
                        DataTable l_dtInstallmentSchedule = l_pdtInstallmentSchedule as DataTable;
                        if (!l_bScheduleError)
                        {
                            // Checks the edited dates, moves them to working days and writes them
                            // into the stored row; skipped when the bill schedule check found a
                            // conflict.
                            result += this.SetInstallmentsDates(l_iInstallmentSearchKey, l_gsInstallments, l_dtInstallmentSchedule, l_iNoOfBills, l_iNoOfInstallments);
                        }
                        if (result.IsSuccess)
                        {
                            DataTable l_dtTempSchemeDataTable = new DataTable();
                            // Selects every plan row of the grid's scheme, because the grid shows
                            // the whole scheme and not only the edited plan. The rows are copied
                            // into a scheme-sized table and loaded back into the grid state.
                            DataRow[] l_drInstallmentSchemes = l_dtInstallmentSchedule.Select("gcSchemeKey = " + l_iSchemeKey);
                            result += FillsTempSchemeDataTable(l_dtTempSchemeDataTable, l_drInstallmentSchemes);
                            if (result.IsSuccess)
                            {
                                result += l_gsInstallments.AddData(l_dtTempSchemeDataTable);
                            }
                        }
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_OnClickChangeScheduleNullDataTable"));
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// Method : OnClickScheduleLoad
        /// Event occurs on loading the page,This method gets the datatable which consists of the list of installment plans 
        /// and list of bills and installments in the state.
        /// </summary>
        public Result OnClickScheduleLoad()
        {
            // Builds the schedule table on page load, keeps it in state and renders it. The start
            // date stays at its default unless the page is in view mode.
            Result result = Result.Success;
            DataTable l_dtInstallmentSchedule = new DataTable();
            object l_psPAGEMODE = GetStateValue(m_SVPAGEMODE);
            bool l_bView = NullDefault.BoolDefault;
            DateTime l_dMonthlyScheduleStartdate = NullDefault.DateTimeDefault;

            if (l_psPAGEMODE != null)
            {
                if (Converter.CastToString(l_psPAGEMODE).ToUpper().Equals("VIEW"))
                {
                    l_bView = true;

                    // In view mode the start date comes from the edit box value through
                    // Convert.ToDateTime. Nothing here catches a conversion failure, so a value
                    // that is not a date throws.
                    object l_oControl = GetControlValueContaining(m_INSTALLMENTYEARLYSCHEDULEDATEEditBox);
                    if (l_oControl != null)
                    {
                        l_dMonthlyScheduleStartdate = Convert.ToDateTime(l_oControl);
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_OnClickScheduleLoadObjNotFound"));
                    }

                    if (result.IsSuccess)
                    {
                        // The view table has one column per month for twelve months from the start
                        // date. In create mode the table holds bill and installment date columns
                        // instead, and the start date is not used.
                        result += CreateInstallmentScheduleDataTable(l_dtInstallmentSchedule, true, l_dMonthlyScheduleStartdate);
                    }
                }
                else
                {
                    result += CreateInstallmentScheduleDataTable(l_dtInstallmentSchedule, false, l_dMonthlyScheduleStartdate);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_OnClickScheduleLoadNullObj"));
            }

            // The table is saved to state before rendering, so the row-change and save rules can
            // find it on later requests.
            if (result.IsSuccess)
            {
                SaveStateValue(m_SVINSTALLMENTSCHEDULE, l_dtInstallmentSchedule);
                result += RenderSchemeDataGrids(l_dtInstallmentSchedule, l_bView, l_dMonthlyScheduleStartdate);
            }
            return result;
        }

        /// <summary>
        /// Method : OnSaveInstallmentSchedule
        /// Saves the bill and installment dates entered by the user. Installment Issue Dates collection will be created for each plan
        /// in all the schemes present. When the plan has more more than one term,installment issue dates collection will be created for 
        /// each term.
        /// </summary>
        public Result OnSaveInstallmentSchedule()
        {
            // Without a stored schedule table the method returns success and does nothing.
            Result result = Result.Success;
            object l_pdtInstallmentSchedule = GetStateValue(m_SVINSTALLMENTSCHEDULE);
            if (l_pdtInstallmentSchedule != null)
            {
                DataTable l_dtInstallmentSchedule = l_pdtInstallmentSchedule as DataTable;
                // The scheme collection is created before validation, but it is only used if
                // validation lets the save go ahead.
                IInstallmentSchemeCollection l_ictSchemes = NewComponent(m_INSTALLMENTSCHEMESMoniker, CurrentUser) as IInstallmentSchemeCollection;
                if (l_ictSchemes != null)
                {
                    bool l_bProceed = NullDefault.BoolDefault;
                    // Validation shows its own message when dates are blank and returns proceed
                    // false. In that case neither the save nor the close happens, and the modal
                    // stays open for input.
                    result += ValidateInstallmentSchedule(l_dtInstallmentSchedule, out l_bProceed);

                    if (result.IsSuccess)
                    {
                        if (l_bProceed)
                        {
                            result += l_ictSchemes.SaveInstallmentSchedule(l_dtInstallmentSchedule);
                        }
                    }

                    if (result.IsSuccess)
                    {
                        if (l_bProceed)
                        {
                            // CloseModalView(true) runs only after a successful save, so a failing
                            // save leaves the modal open with its error result.
                            result += CloseModalView(true);
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_OnSaveInstallmentScheduleNullObj"));
                }
            }
            return result;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Method : AddSchemeTextTemplate
        /// Create the Text Template of the Scheme
        /// </summary>
        /// <param name="p_objDynamicGui">Dynamic GUI builder of the group area.</param>
        /// <param name="p_sTextTemplateId">Id of the text template.</param>
        /// <param name="p_sLabelId1">Id of the first label.</param>
        /// <param name="p_sLabelText1">Text of the first label.</param>
        /// <param name="p_sLabelId2">Id of the second label.</param>
        /// <param name="p_sLabelText2">Text of the second label.</param>
        /// <param name="p_sGroupAreaId">Id of the group area set back as parent.</param>
        /// <param name="p_bNextLine">Not used.</param>
        private Result AddSchemeTextTemplate(DynamicGUI p_objDynamicGui, string p_sTextTemplateId, string p_sLabelId1, string p_sLabelText1, string p_sLabelId2, string p_sLabelText2, string p_sGroupAreaId, bool p_bNextLine)
        {
            // The template string has two slots, filled by the two labels that are added while the
            // template is the current parent.
            Result result = Result.Success;

            result += p_objDynamicGui.AddTextTemplate(p_sTextTemplateId, "{0}{1}", 600, false);
            // SetParent makes the next Add calls place controls inside the template. The parent is
            // set back to the group area at the end, so the next template or grid is not nested in
            // this one.
            p_objDynamicGui.SetParent(p_sTextTemplateId);
            result += p_objDynamicGui.AddLabel(p_sLabelId1, p_sLabelText1, NullDefault.StringDefault, false);
            // The second label is pushed right by five non-breaking spaces, so the scheme
            // description sits apart from the SCHEME caption.
            result += p_objDynamicGui.AddLabel(p_sLabelId2, "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;" + p_sLabelText2, NullDefault.StringDefault, true);
            p_objDynamicGui.SetParent(p_sGroupAreaId);
            return (result);
        }

        /// <summary>
        /// Method : CheckBillDate
        /// </summary>
        /// <param name="p_dStartDate">Issue Date which isto be checked for working day.</param>
        /// <param name="p_NextBillDate">Passes Workday if p_dStartDate is workday,else passes the next working day.</param>
        private Result CheckBillDate(DateTime p_dStartDate, out DateTime p_NextBillDate)
        {
            // The output starts at NullDefault.DateTimeDefault and keeps that value if
            // DateUtils.GetDays fails or returns an empty array.
            Result result = Result.Success;
            p_NextBillDate = NullDefault.DateTimeDefault;
            DateTime[] l_Dates = null;
            // Only the first date of the array returned by GetDays is used; any further dates are
            // ignored.
            result += DateUtils.GetDays(ref l_Dates, p_dStartDate, 0, 1, true, false, false, CurrentUser);
            if (result.IsSuccess)
            {
                if (l_Dates.Length > 0)
                {
                    p_NextBillDate = l_Dates[0];
                }
            }
            return result;
        }

        /// <summary>
        /// Method : CreateInstallmentDataColumns
        /// Create the data table columns with the bills and installment columns,needed for the installment schedule grid to be rendered
        /// </summary>
        /// <param name="p_dtInstallmentSchedule">Datatable from which the dataset will be created for each datagrid.</param>
        /// <param name="p_iNoOfBills">Number of bills in the installment plan.</param>
        /// <param name="p_iNoOfInstallments">Number of installments in the installment plan.</param>
        private Result CreateInstallmentDataColumns(DataTable p_dtInstallmentSchedule, int p_iNoOfBills, int p_iNoOfInstallments)
        {
            // Defines the shared schedule table that holds every plan row, sized to the given bill
            // and installment counts. Any exception while adding columns becomes a FAILEDOperation
            // result, and the table may then hold only some of its columns.
            Result result = Result.Success;
            try
            {
                DataColumn l_dcInsideGridColumn = new DataColumn("gcInstallmentScheduleSearchKey", typeof(int));
                p_dtInstallmentSchedule.Columns.Add(l_dcInsideGridColumn);
                // The search key auto-increments from 1000 in steps of 1, so the first plan row
                // gets 1000 and the second 1001. Making it the primary key lets
                // SetInstallmentsDates find a row with Rows.Find.
                p_dtInstallmentSchedule.Columns["gcInstallmentScheduleSearchKey"].AutoIncrement = true;
                p_dtInstallmentSchedule.Columns["gcInstallmentScheduleSearchKey"].AutoIncrementSeed = 1000;
                p_dtInstallmentSchedule.Columns["gcInstallmentScheduleSearchKey"].AutoIncrementStep = 1;
                DataColumn[] l_dcKeyColumn = new DataColumn[1];
                l_dcKeyColumn[0] = p_dtInstallmentSchedule.Columns["gcInstallmentScheduleSearchKey"];
                p_dtInstallmentSchedule.PrimaryKey = l_dcKeyColumn;

                p_dtInstallmentSchedule.Columns.Add(new DataColumn("gcSchemeKey", typeof(int)));
                p_dtInstallmentSchedule.Columns.Add(new DataColumn("gcSchemeCode", typeof(string)));
                p_dtInstallmentSchedule.Columns.Add(new DataColumn("gcPlanCode", typeof(string)));
                p_dtInstallmentSchedule.Columns.Add(new DataColumn("gcBillingCycle", typeof(string)));
                p_dtInstallmentSchedule.Columns.Add(new DataColumn("gcAccountClass", typeof(string)));
                p_dtInstallmentSchedule.Columns.Add(new DataColumn("gcPlanKey", typeof(int)));
                p_dtInstallmentSchedule.Columns.Add(new DataColumn("gcNoOfBills", typeof(int)));
                p_dtInstallmentSchedule.Columns.Add(new DataColumn("gcNoOfInstallments", typeof(int)));
                // Column names join the indexes with no separator. With 4 bills and 3 installments
                // this adds gcBill1 to gcBill4, gcBillIssuedateKey1 to 4, and gcInstallment11 to
                // gcInstallment43 with their key columns: 32 columns on top of the 9 fixed ones.
                for (int i = 1; i <= p_iNoOfBills; i++)
                {
                    p_dtInstallmentSchedule.Columns.Add(new DataColumn("gcBill" + i, typeof(string)));
                    p_dtInstallmentSchedule.Columns.Add(new DataColumn("gcBillIssuedateKey" + i, typeof(int)));
                    for (int j = 1; j <= p_iNoOfInstallments; j++)
                    {
                        p_dtInstallmentSchedule.Columns.Add(new DataColumn("gcInstallment" + i + j, typeof(string)));
                        p_dtInstallmentSchedule.Columns.Add(new DataColumn("gcInstallmentIssuedateKey" + i + j, typeof(int)));
                    }
                }

                // Bill and installment columns are created as strings, and only the first bill
                // column is switched to DateTime. The switch is allowed here because the table has
                // no rows yet; ValidateInstallmentSchedule tests that column against DBNull.
                p_dtInstallmentSchedule.Columns["gcBill1"].DataType = typeof(DateTime);
                p_dtInstallmentSchedule.AcceptChanges();
            }
            catch
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_CreateInstallmentDataColumnsFailOperation"));
            }
            return result;
        }

        /// <summary>
        /// Method : CreateInstallmentSchedule
        /// Creates Installment Schedule. InstallmentPlans,InstallmentSchemes and InstallmentGroups object is 
        /// loaded and used to generate dataset and datagrids for each plan.
        /// </summary>
        /// <param name="p_iInstallmentGroupKey">Installment Group key which is used to load the InstallmentGroup component.</param>
        /// <param name="p_dtInstallmentSchedule">Datatable from which the dataset will be created for each datagrid.</param>
        private Result CreateInstallmentSchedule(int p_iInstallmentGroupKey, DataTable p_dtInstallmentSchedule)
        {
            // Loads the group, then sizes the shared table to the widest scheme before adding
            // rows, because all schemes of the group share one set of columns.
            Result result = Result.Success;
            IInstallmentGroup l_objInstallmentGroup = NewComponent(m_INSTALLMENTGROUPMoniker, CurrentUser) as IInstallmentGroup;
            if (l_objInstallmentGroup != null)
            {
                l_objInstallmentGroup.InstallmentGroupKey = p_iInstallmentGroupKey;
                result += l_objInstallmentGroup.LoadByKey();
                if (result.IsSuccess)
                {
                    // A group with no schemes leaves the table without columns or rows and still
                    // returns success.
                    if (l_objInstallmentGroup.InstallmentSchemes.Count > 0)
                    {
                        int l_iNoOfBills = NullDefault.IntDefault;
                        int l_iNoOfInstallments = NullDefault.IntDefault;
                        // Example: a quarterly scheme with 3 installments and a monthly scheme
                        // with 1 installment give 12 bills and 3 installments. Every row then has
                        // room for the largest of each count.
                        result += GetMaximumInstallmentsCount(l_objInstallmentGroup.InstallmentSchemes, out l_iNoOfBills, out l_iNoOfInstallments);
                        if (result.IsSuccess)
                        {
                            result += CreateInstallmentDataColumns(p_dtInstallmentSchedule, l_iNoOfBills, l_iNoOfInstallments);
                        }
                        if (result.IsSuccess)
                        {
                            foreach (IInstallmentScheme l_objInstallmentScheme in l_objInstallmentGroup.InstallmentSchemes)
                            {
                                // Schemes without plans add no rows; every other scheme adds one
                                // row per plan.
                                if (l_objInstallmentScheme.InstallmentPlans.Count > 0)
                                {
                                    result += LoadScheduleInstallmentDataTable(l_objInstallmentScheme.InstallmentPlans, p_dtInstallmentSchedule);
                                }
                            }
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_CreateInstallmentScheduleFailLoadObj"));
                }

            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_CreateInstallmentScheduleNullObj"));
            }
            return (result);
        }

        /// <summary>
        /// Method : CreateInstallmentSchedule
        /// Creates Installment Schedule. InstallmentPlans and InstallmentScheme object is 
        /// loaded and used to generate dataset and datagrids for each plan.
        /// </summary>
        /// <param name="p_iInstallmentGroupKey">Installment Group key given,loads only the installmentschemes of this group.</param>
        /// <param name="p_iInstallmentSchemeKey">Installment Scheme key which is used to load the InstallmentSchemes component.</param>
        /// <param name="p_dtInstallmentSchedule">Datatable from which the dataset will be created for each datagrid.</param>
        private Result CreateInstallmentSchedule(int p_iInstallmentGroupKey, int p_iInstallmentSchemeKey, DataTable p_dtInstallmentSchedule)
        {
            // Loads the single scheme by key. The table is sized from this scheme's bill frequency
            // and installment count, then filled with one row per plan.
            Result result = Result.Success;
            IInstallmentScheme l_objInstallmentScheme = NewComponent(m_INSTALLMENTSCHEMEMoniker, CurrentUser) as IInstallmentScheme;
            if (l_objInstallmentScheme != null)
            {
                l_objInstallmentScheme.InstallmentSchemeKey = p_iInstallmentSchemeKey;
                result += l_objInstallmentScheme.LoadByKey();
                if (result.IsSuccess)
                {
                    int l_iNoOfBills = NullDefault.IntDefault;
                    result += GetNoOfBills(l_objInstallmentScheme.BillFrequency, out l_iNoOfBills);
                    if (result.IsSuccess)
                    {
                        result += CreateInstallmentDataColumns(p_dtInstallmentSchedule, l_iNoOfBills, l_objInstallmentScheme.NoOfInstallments);
                    }
                    if (result.IsSuccess)
                    {
                        // A scheme with no plans leaves the table with columns but no rows, and
                        // the result stays successful.
                        if (l_objInstallmentScheme.InstallmentPlans.Count > 0)
                        {
                            result += LoadScheduleInstallmentDataTable(l_objInstallmentScheme.InstallmentPlans, p_dtInstallmentSchedule);
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_CreateInstallmentScheduleFaillLoadObj"));
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_CreateInstallmentScheduleNullScheme"));
            }
            return (result);
        }

        /// <summary>
        /// Method : CreateInstallmentSchedule
        /// Creates Installment Schedule. InstallmentPlanCollection is loaded with required InstallmentPlanKey,
        /// this object is used to generate dataset and datagrids for the given plan.
        /// </summary>
        /// <param name="p_iInstallmentGroupKey">Installment Group key given,loads only the installmentschemes and plans of this group.</param>
        /// <param name="p_iInstallmentSchemeKey">Installment Scheme key given,loads only the installment plans of this scheme.</param>
        /// <param name="p_iInstallmentPlanKey">Installment Plan key which is used to load the InstallmentPlanCollection component.</param>
        /// <param name="p_dtInstallmentSchedule">Datatable from which the dataset will be created for each datagrid.</param>
        private Result CreateInstallmentSchedule(int p_iInstallmentGroupKey, int p_iInstallmentSchemeKey, int p_iInstallmentPlanKey, DataTable p_dtInstallmentSchedule)
        {
            // Loads the plan collection by plan key and builds the table from the plans it holds.
            Result result = Result.Success;
            IInstallmentPlanCollection l_ictInstallmentPlans = NewComponent(m_INSTALLMENTPLANSMoniker, CurrentUser) as IInstallmentPlanCollection;
            if (l_ictInstallmentPlans != null)
            {
                l_ictInstallmentPlans.InstallmentPlanKey = p_iInstallmentPlanKey;
                result += l_ictInstallmentPlans.LoadByKey();
                if (result.IsSuccess)
                {
                    if (l_ictInstallmentPlans.Count > 0)
                    {
                        int l_iNoOfBills = NullDefault.IntDefault;
                        // The loop body ends with break, so it runs at most once. The first plan's
                        // scheme sizes the columns, and then the whole collection is loaded into
                        // rows in that single pass.
                        foreach (IInstallmentPlan l_objInstallmentPlan in l_ictInstallmentPlans)
                        {
                            result += GetNoOfBills(l_objInstallmentPlan.InstallmentScheme.BillFrequency, out l_iNoOfBills);
                            if (result.IsSuccess)
                            {
                                result += CreateInstallmentDataColumns(p_dtInstallmentSchedule, l_iNoOfBills, l_objInstallmentPlan.InstallmentScheme.NoOfInstallments);
                            }
                            if (result.IsSuccess)
                            {
                                result += LoadScheduleInstallmentDataTable(l_ictInstallmentPlans, p_dtInstallmentSchedule);
                            }
                            break;
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_CreateInstallmentScheduleFailedLoadPlanObj"));
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_CreateInstallmentSchedulePlanNullObj"));
            }
            return (result);
        }

        /// <summary>
        /// Method : CreateInstallmentScheduleDataTable
        /// Based on the given Installment Group,Scheme or Plan key a data table is created with required columns
        /// </summary>
        /// <param name="p_dtInstallmentSchedule">Datatable to be filled.</param>
        /// <param name="p_bView">True to build the view schedule.</param>
        /// <param name="p_dMonthlyScheduleStartDate">Start date of the monthly view schedule.</param>
        private Result CreateInstallmentScheduleDataTable(DataTable p_dtInstallmentSchedule, bool p_bView, DateTime p_dMonthlyScheduleStartDate)
        {
            // Without the setup keys in state, nothing is added and success is returned, so the
            // table stays empty.
            Result result = Result.Success;
            object l_psINSTALLMENTSETUP = GetStateValue(m_INSTALLMENTSETUP);
            if (l_psINSTALLMENTSETUP != null)
            {
                InstallmentSetup l_instInstallmentSetup = (InstallmentSetup)l_psINSTALLMENTSETUP;

                // Picks the builder from the stored keys: plan and scheme both zero builds for the
                // group, plan zero with a non-zero scheme builds for the scheme, and a plan key
                // above zero builds for the plan. A negative plan key matches no branch and leaves
                // the table untouched. Each branch uses the view builder when p_bView is true.
                if ((l_instInstallmentSetup.InstallmentPlanKey == 0) && (l_instInstallmentSetup.InstallmentSchemeKey == 0))
                {
                    if (!p_bView)
                    {
                        result += CreateInstallmentSchedule(l_instInstallmentSetup.InstallmentGroupKey, p_dtInstallmentSchedule);
                    }
                    else
                    {
                        result += CreateInstallmentViewSchedule(l_instInstallmentSetup.InstallmentGroupKey, p_dtInstallmentSchedule, p_dMonthlyScheduleStartDate);
                    }
                }
                else if ((l_instInstallmentSetup.InstallmentPlanKey == 0) && (l_instInstallmentSetup.InstallmentSchemeKey != 0))
                {
                    if (!p_bView)
                    {
                        result += CreateInstallmentSchedule(l_instInstallmentSetup.InstallmentGroupKey, l_instInstallmentSetup.InstallmentSchemeKey, p_dtInstallmentSchedule);
                    }
                    else
                    {
                        result += CreateInstallmentViewSchedule(l_instInstallmentSetup.InstallmentGroupKey, l_instInstallmentSetup.InstallmentSchemeKey, p_dtInstallmentSchedule, p_dMonthlyScheduleStartDate);
                    }
                }
                else if (l_instInstallmentSetup.InstallmentPlanKey > 0)
                {
                    if (!p_bView)
                    {
                        result += CreateInstallmentSchedule(l_instInstallmentSetup.InstallmentGroupKey, l_instInstallmentSetup.InstallmentSchemeKey, l_instInstallmentSetup.InstallmentPlanKey, p_dtInstallmentSchedule);
                    }
                    else
                    {
                        result += CreateInstallmentViewSchedule(l_instInstallmentSetup.InstallmentGroupKey, l_instInstallmentSetup.InstallmentSchemeKey, l_instInstallmentSetup.InstallmentPlanKey, p_dtInstallmentSchedule, p_dMonthlyScheduleStartDate);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Method : CreateInstallmentSchemeDataColumns
        /// Creates the required DataColumns in the data table,needed for the dataset of the given Installment Scheme.
        /// </summary>
        /// <param name="p_dtInstallmentScheme">Datatable of the InstallmentScheme.</param>
        /// <param name="p_iNoOfBills">Number of Bill Dates.</param>
        /// <param name="p_iNoOfInstallments">Number of Installment Dates.</param>
        private Result CreateInstallmentSchemeDataColumns(System.Data.DataTable p_dtInstallmentScheme, int p_iNoOfBills, int p_iNoOfInstallments)
        {
            // Defines a per-scheme table for one grid. It mirrors the shared table's column names
            // but has no primary key or auto-increment, and every bill and installment date column
            // is DateTime.
            Result result = Result.Success;
            try
            {
                p_dtInstallmentScheme.Columns.Add(new DataColumn("gcInstallmentScheduleSearchKey", typeof(int)));
                p_dtInstallmentScheme.Columns.Add(new DataColumn("gcSchemeKey", typeof(int)));
                p_dtInstallmentScheme.Columns.Add(new DataColumn("gcSchemeCode", typeof(string)));
                p_dtInstallmentScheme.Columns.Add(new DataColumn("gcPlanCode", typeof(string)));
                p_dtInstallmentScheme.Columns.Add(new DataColumn("gcBillingCycle", typeof(string)));
                p_dtInstallmentScheme.Columns.Add(new DataColumn("gcAccountClass", typeof(string)));
                p_dtInstallmentScheme.Columns.Add(new DataColumn("gcPlanKey", typeof(int)));
                p_dtInstallmentScheme.Columns.Add(new DataColumn("gcNoOfBills", typeof(int)));
                p_dtInstallmentScheme.Columns.Add(new DataColumn("gcNoOfInstallments", typeof(int)));
                // The counts come from the scheme's own rows, so the grid gets only as many
                // columns as this scheme needs, even when the shared table was sized for a wider
                // scheme.
                for (int i = 1; i <= p_iNoOfBills; i++)
                {
                    p_dtInstallmentScheme.Columns.Add(new DataColumn("gcBill" + i, typeof(DateTime)));
                    p_dtInstallmentScheme.Columns.Add(new DataColumn("gcBillIssuedateKey" + i, typeof(int)));
                    for (int j = 1; j <= p_iNoOfInstallments; j++)
                    {
                        p_dtInstallmentScheme.Columns.Add(new DataColumn("gcInstallment" + i + j, typeof(DateTime)));
                        p_dtInstallmentScheme.Columns.Add(new DataColumn("gcInstallmentIssuedateKey" + i + j, typeof(int)));
                    }
                }

                p_dtInstallmentScheme.AcceptChanges();

            }
            catch
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_CreateInstallmentSchemeDataColumnsFailOperation"));
            }
            return result;
        }

        /// <summary>
        /// Method : CreateInstallmentSchemeViewDataColumns
        /// Creates the scheme and plan columns and one column for each of the twelve months of the view schedule.
        /// </summary>
        /// <param name="p_dtViewInstallmentScheme">Datatable of the view schedule.</param>
        /// <param name="p_dMonthlyScheduleStartDate">Start date of the monthly schedule.</param>
        private Result CreateInstallmentSchemeViewDataColumns(System.Data.DataTable p_dtViewInstallmentScheme, DateTime p_dMonthlyScheduleStartDate)
        {
            // Month columns are named by month number, not by position. A start date in April
            // gives gsMonth4 to gsMonth12, then gsMonth1 to gsMonth3. Twelve consecutive months
            // cover each number once, so no column name repeats.
            Result result = Result.Success;
            try
            {
                p_dtViewInstallmentScheme.Columns.Add(new DataColumn("gcSchemeKey", typeof(int)));
                p_dtViewInstallmentScheme.Columns.Add(new DataColumn("gcSchemeCode", typeof(string)));
                p_dtViewInstallmentScheme.Columns.Add(new DataColumn("gcPlanCode", typeof(string)));
                p_dtViewInstallmentScheme.Columns.Add(new DataColumn("gcBillingCycle", typeof(string)));
                p_dtViewInstallmentScheme.Columns.Add(new DataColumn("gcAccountClass", typeof(string)));
                p_dtViewInstallmentScheme.Columns.Add(new DataColumn("gcPlanKey", typeof(int)));
                for (int i = 1; i <= 12; i++)
                {
                    p_dtViewInstallmentScheme.Columns.Add(new DataColumn("gsMonth" + p_dMonthlyScheduleStartDate.Month, typeof(string)));
                    // The parameter is a DateTime value, so advancing it here does not change the
                    // caller's start date.
                    p_dMonthlyScheduleStartDate = p_dMonthlyScheduleStartDate.AddMonths(1);
                }

                p_dtViewInstallmentScheme.AcceptChanges();

            }
            catch
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_CreateInstallmentSchemeDataColumnsFailOperation"));
            }
            return result;
        }

        /// <summary>
        /// Method : CreateInstallmentViewSchedule
        /// Creates the view schedule for all plans of the given Installment Group.
        /// </summary>
        /// <param name="p_iInstallmentGroupKey">Installment Group key.</param>
        /// <param name="p_dtInstallmentSchedule">Datatable of the view schedule.</param>
        /// <param name="p_dMonthlyScheduleStartDate">Start date of the monthly schedule.</param>
        private Result CreateInstallmentViewSchedule(int p_iInstallmentGroupKey, DataTable p_dtInstallmentSchedule, DateTime p_dMonthlyScheduleStartDate)
        {
            // Same loading path as the group create schedule, but the columns are the fixed twelve
            // months, so no bill or installment counts are needed.
            Result result = Result.Success;
            IInstallmentGroup l_objInstallmentGroup = NewComponent(m_INSTALLMENTGROUPMoniker, CurrentUser) as IInstallmentGroup;
            if (l_objInstallmentGroup != null)
            {
                l_objInstallmentGroup.InstallmentGroupKey = p_iInstallmentGroupKey;
                result += l_objInstallmentGroup.LoadByKey();
                if (result.IsSuccess)
                {
                    if (l_objInstallmentGroup.InstallmentSchemes.Count > 0)
                    {
                        if (result.IsSuccess)
                        {
                            result += CreateInstallmentSchemeViewDataColumns(p_dtInstallmentSchedule, p_dMonthlyScheduleStartDate);
                        }
                        if (result.IsSuccess)
                        {
                            foreach (IInstallmentScheme l_objInstallmentScheme in l_objInstallmentGroup.InstallmentSchemes)
                            {
                                if (l_objInstallmentScheme.InstallmentPlans.Count > 0)
                                {
                                    // Each plan row is filled from its own bill schedule for the
                                    // twelve months starting at the given date.
                                    result += LoadScheduleInstallmentViewDataTable(l_objInstallmentScheme.InstallmentPlans, p_dtInstallmentSchedule, p_dMonthlyScheduleStartDate);
                                }
                            }
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_CreateInstallmentScheduleFailedtoLoadGroupObj"));
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_CreateInstallmentScheduleNullGroupObj"));
            }
            return result;
        }

        /// <summary>
        /// Method : CreateInstallmentViewSchedule
        /// Creates the view schedule for all plans of the given Installment Scheme.
        /// </summary>
        /// <param name="p_iInstallmentGroupKey">Installment Group key.</param>
        /// <param name="p_iInstallmentSchemeKey">Installment Scheme key.</param>
        /// <param name="p_dtInstallmentSchedule">Datatable of the view schedule.</param>
        /// <param name="p_dMonthlyScheduleStartDate">Start date of the monthly schedule.</param>
        private Result CreateInstallmentViewSchedule(int p_iInstallmentGroupKey, int p_iInstallmentSchemeKey, DataTable p_dtInstallmentSchedule, DateTime p_dMonthlyScheduleStartDate)
        {
            // Loads one scheme, builds the month columns and adds one row per plan. A scheme
            // without plans gives a table with columns only.
            Result result = Result.Success;
            IInstallmentScheme l_objInstallmentScheme = NewComponent(m_INSTALLMENTSCHEMEMoniker, CurrentUser) as IInstallmentScheme;

            if (l_objInstallmentScheme != null)
            {
                l_objInstallmentScheme.InstallmentSchemeKey = p_iInstallmentSchemeKey;
                result += l_objInstallmentScheme.LoadByKey();
                if (result.IsSuccess)
                {
                    result += this.CreateInstallmentSchemeViewDataColumns(p_dtInstallmentSchedule, p_dMonthlyScheduleStartDate);
                    if (result.IsSuccess)
                    {
                        if (l_objInstallmentScheme.InstallmentPlans.Count > 0)
                        {
                            result += this.LoadScheduleInstallmentViewDataTable(l_objInstallmentScheme.InstallmentPlans, p_dtInstallmentSchedule, p_dMonthlyScheduleStartDate);
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_CreateInstallmentScheduleFailedtoLoadSchemeObj"));
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_CreateInstallmentScheduleNullSchemeObj"));
            }
            return result;
        }

        /// <summary>
        /// Method : CreateInstallmentViewSchedule
        /// Creates the view schedule for the given Installment Plan.
        /// </summary>
        /// <param name="p_iInstallmentGroupKey">Installment Group key.</param>
        /// <param name="p_iInstallmentSchemeKey">Installment Scheme key.</param>
        /// <param name="p_iInstallmentPlanKey">Installment Plan key.</param>
        /// <param name="p_dtInstallmentSchedule">Datatable of the view schedule.</param>
        /// <param name="p_dMonthlyScheduleStartDate">Start date of the monthly schedule.</param>
        private Result CreateInstallmentViewSchedule(int p_iInstallmentGroupKey, int p_iInstallmentSchemeKey, int p_iInstallmentPlanKey, DataTable p_dtInstallmentSchedule, DateTime p_dMonthlyScheduleStartDate)
        {
            // The loop body runs at most once because of the break at its end. Columns are created
            // a single time, and if that fails the loop exits before any row is loaded.
            Result result = Result.Success;
            IInstallmentPlanCollection l_ictInstallmentPlans = NewComponent(m_INSTALLMENTPLANSMoniker, CurrentUser) as IInstallmentPlanCollection;
            if (l_ictInstallmentPlans != null)
            {
                l_ictInstallmentPlans.InstallmentPlanKey = p_iInstallmentPlanKey;
                result += l_ictInstallmentPlans.LoadByKey();
                if (result.IsSuccess)
                {
                    if (l_ictInstallmentPlans.Count > 0)
                    {
                        foreach (IInstallmentPlan l_objInstallmentPlan in l_ictInstallmentPlans)
                        {
                            if (result.IsSuccess)
                            {
                                result += CreateInstallmentSchemeViewDataColumns(p_dtInstallmentSchedule, p_dMonthlyScheduleStartDate);
                            }
                            if (!result.IsSuccess)
                            {
                                break;
                            }
                            // The whole loaded collection is passed, so every plan it holds
                            // becomes a view row.
                            result += LoadScheduleInstallmentViewDataTable(l_ictInstallmentPlans, p_dtInstallmentSchedule, p_dMonthlyScheduleStartDate);
                            break;
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_CreateInstallmentScheduleFailedtoLoadPlanObj"));
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_CreateInstallmentScheduleFailedLoadPlanObj"));
            }

            return result;
        }


        /// <summary>
        /// Method : CreateSchemeDataGrid
        /// Dynamically, Creates Data Grid for the given Installmentscheme alog side with Bills and Installment 
        /// Columns equal to the number of Bills and installments in each plan of the given Installmentscheme.
        /// </summary>
        /// <param name="p_drInstallmentSchemes">Installment Scheme Data rows which consist of all the plans of the given InstallmentScheme.</param>
        /// <param name="p_iPositionRow">Position of the row where the datagrid needs to be placed.</param>
        private Result CreateSchemeDataGrid(DataRow[] p_drInstallmentSchemes, int p_iPositionRow)
        {
            // Builds one editable grid for a scheme. All the rows passed in share the same scheme
            // key, so the first row's counts describe every row.
            Result result = Result.Success;
            Grid l_grPlanGrid = new Grid();
            // The ID carries the scheme key, bill count and installment count separated by dots.
            // OnClickChangeSchedule splits the source ID on dots to recover them, so this format
            // and that parser must change together.
            l_grPlanGrid.ID = "InstallmentScheme." + p_drInstallmentSchemes[0]["gcSchemeKey"] + "." + p_drInstallmentSchemes[0]["gcNoOfBills"] + "." + p_drInstallmentSchemes[0]["gcNoOfInstallments"];
            l_grPlanGrid.Columns.Clear();
            // Rows can be edited but not added, deleted or sorted, and the grid follows the right
            // and bottom edges of its container.
            l_grPlanGrid.CanAdd = false;
            l_grPlanGrid.CanSort = false;
            l_grPlanGrid.CanDelete = false;
            l_grPlanGrid.CanEdit = true;
            l_grPlanGrid.FollowsRightEdge = true;
            l_grPlanGrid.FollowsBottomEdge = true;
            // Each row change in this grid runs the OnClickChangeSchedule rule.
            l_grPlanGrid.OnRowChangeRuleId = "OnClickChangeSchedule";

            // Hidden search key, added first so that it is cell 0 of each grid row.
            // OnClickChangeSchedule reads that cell as the row's key into the stored table.
            GridColumn l_gcColumn = new GridColumn("gcInstallmentScheduleSearchKey", "Search Key");
            l_gcColumn.DataType = DataType.Integer;
            l_gcColumn.HideAlways = true;
            l_gcColumn.CanUpdate = false;
            l_gcColumn.ConvertNullRecs = true;
            l_grPlanGrid.Columns.Add(l_gcColumn);

            l_gcColumn = new GridColumn("gcPlanKey", "Plan Key");
            l_gcColumn.DataType = DataType.Integer;
            l_gcColumn.HideAlways = true;
            l_gcColumn.CanUpdate = false;
            l_gcColumn.ConvertNullRecs = true;
            l_grPlanGrid.Columns.Add(l_gcColumn);
            // The grid's key column is the hidden plan key, not the search key.
            l_grPlanGrid.KeyColumn = l_gcColumn.ID;

            l_gcColumn = new GridColumn("gcPlanCode", "Plan Name");
            l_gcColumn.DataType = DataType.String;
            l_gcColumn.HideAlways = false;
            l_gcColumn.CanUpdate = false;
            l_gcColumn.Width = 75;
            l_gcColumn.ConvertNullRecs = true;
            l_grPlanGrid.Columns.Add(l_gcColumn);

            l_gcColumn = new GridColumn("gcBillingCycle", "Billing Cycle");
            l_gcColumn.DataType = DataType.String;
            l_gcColumn.HideAlways = false;
            l_gcColumn.CanUpdate = false;
            l_gcColumn.Width = 80;
            l_gcColumn.ConvertNullRecs = true;
            l_grPlanGrid.Columns.Add(l_gcColumn);

            l_gcColumn = new GridColumn("gcAccountClass", "Account Class");
            l_gcColumn.DataType = DataType.String;
            l_gcColumn.HideAlways = false;
            l_gcColumn.CanUpdate = false;
            l_gcColumn.Width = 90;
            l_grPlanGrid.Columns.Add(l_gcColumn);

            // For each bill the grid gets a visible date column and a hidden issue date key. Then,
            // for each installment of that bill, it gets a hidden key and a visible date column.
            for (int i = 1; i <= Converter.CastToInt(p_drInstallmentSchemes[0]["gcNoOfBills"]); i++)
            {
                // With 12 bills the headers are plain Bill1 to Bill12. Otherwise they read Bill1/
                // I1 and so on, since the bill column also stands for the first installment of
                // that bill.
                if (Converter.CastToInt(p_drInstallmentSchemes[0]["gcNoOfBills"]) == 12)
                {
                    l_gcColumn = new GridColumn("gcBill" + i, "Bill" + i);
                }
                else
                {
                    l_gcColumn = new GridColumn("gcBill" + i, "Bill" + i + "/ I1");
                }
                // Bill dates are required, editable, entered through a popup in MMddyyyy format,
                // and limited to ten characters.
                l_gcColumn.DataType = DataType.DateTime;
                l_gcColumn.Format = EditBox.TextFormats.MMddyyyy;
                l_gcColumn.CanUpdate = true;
                l_gcColumn.HasPopup = true;
                l_gcColumn.HideAlways = false;
                l_gcColumn.Width = new System.Web.UI.WebControls.Unit(80);
                l_gcColumn.MaxSize = 10;
                l_gcColumn.ConvertNullRecs = true;
                l_grPlanGrid.Columns.Add(l_gcColumn);
                l_gcColumn.Required = true;
                l_gcColumn = new GridColumn("gcBillIssuedateKey" + i, "Bill" + i);
                l_gcColumn.DataType = DataType.Integer;
                l_gcColumn.HideAlways = true;
                l_gcColumn.ConvertNullRecs = true;
                l_grPlanGrid.Columns.Add(l_gcColumn);

                for (int j = 1; j <= Converter.CastToInt(p_drInstallmentSchemes[0]["gcNoOfInstallments"]); j++)
                {
                    l_gcColumn = new GridColumn("gcInstallmentIssuedateKey" + i + j, "IssueKey" + j);
                    l_gcColumn.DataType = DataType.Integer;
                    l_gcColumn.HideAlways = true;
                    l_gcColumn.ConvertNullRecs = true;
                    l_grPlanGrid.Columns.Add(l_gcColumn);

                    l_gcColumn = new GridColumn("gcInstallment" + i + j, "I" + j);
                    l_gcColumn.HideAlways = false;
                    l_gcColumn.DataType = DataType.DateTime;
                    l_gcColumn.Format = EditBox.TextFormats.MMddyyyy;
                    l_gcColumn.HasPopup = true;
                    l_gcColumn.Width = 80;
                    l_gcColumn.MaxSize = 10;
                    l_gcColumn.ConvertNullRecs = true;
                    l_gcColumn.Required = true;
                    l_grPlanGrid.Columns.Add(l_gcColumn);
                    // The first installment column of each bill is hidden because
                    // SetInstallmentsDates always sets it to the bill's own adjusted date. Only
                    // the later installments are entered by the user.
                    if (j == 1)
                    {
                        l_gcColumn.HideAlways = true;
                    }
                }
            }
            if (result.IsSuccess)
            {
                GroupArea l_gaInstallmentSetup = FindControl(m_INSTALLMENTSETUPGroupArea) as GroupArea;
                if (l_gaInstallmentSetup != null)
                {
                    // The grid is placed in the group area at column 1 and at the row given by
                    // RenderSchemeDataGrids. When the group area is not found, the grid is still
                    // filled but not placed.
                    l_gaInstallmentSetup.PositionedControls.AddAtPosition(l_grPlanGrid, 1, p_iPositionRow);
                }
            }
            // The rows are copied into a scheme-sized table with DateTime columns before binding,
            // instead of binding the shared table's string columns directly.
            DataTable l_dtTempSchemeDataTable = new DataTable();
            result += FillsTempSchemeDataTable(l_dtTempSchemeDataTable, p_drInstallmentSchemes);
            if (result.IsSuccess)
            {
                result += l_grPlanGrid.AddData(l_dtTempSchemeDataTable);
            }
            return result;
        }

        /// <summary>
        /// Method: CreateSchemeViewDataGrid
        /// Dynamically creates the read-only view grid of the given Installmentscheme with one column per month.
        /// </summary>
        /// <param name="p_drInstallmentSchemes">Installment Scheme Data rows which consist of all the plans of the given InstallmentScheme.</param>
        /// <param name="p_iPositionRow">Position of the row where the datagrid needs to be placed.</param>
        /// <param name="p_dMonthlyScheduleStartDate">Start date of the monthly schedule.</param>
        private Result CreateSchemeViewDataGrid(DataRow[] p_drInstallmentSchemes, int p_iPositionRow, DateTime p_dMonthlyScheduleStartDate)
        {
            // Builds a read-only grid for a scheme with the plan columns and twelve month columns.
            // Its ID holds only the scheme key, because these grids set no row-change rule.
            Result result = Result.Success;
            Grid l_grPlanGrid = new Grid();
            l_grPlanGrid.ID = "InstallmentScheme." + p_drInstallmentSchemes[0]["gcSchemeKey"];
            l_grPlanGrid.Columns.Clear();
            // No refresh, single selection, and no add, delete or edit make the view grid
            // display-only. Its width reuses m_HEIGHT, which is 500.
            l_grPlanGrid.RefreshRate = 0;
            l_grPlanGrid.MultiSelect = false;
            l_grPlanGrid.CanAdd = false;
            l_grPlanGrid.CanDelete = false;
            l_grPlanGrid.CanEdit = false;
            l_grPlanGrid.Width = m_HEIGHT;

            if (result.IsSuccess)
            {
                GroupArea l_gaInstallmentSetup = FindControl(m_INSTALLMENTSETUPGroupArea) as GroupArea;
                if (l_gaInstallmentSetup != null)
                {
                    l_gaInstallmentSetup.PositionedControls.AddAtPosition(l_grPlanGrid, 1, p_iPositionRow);
                }
            }


            GridColumn l_gcColumn = new GridColumn("gcPlanKey", "Plan Key");
            l_gcColumn.DataType = DataType.Integer;
            l_gcColumn.HideAlways = true;
            l_gcColumn.ConvertNullRecs = true;
            l_grPlanGrid.Columns.Add(l_gcColumn);

            l_gcColumn = new GridColumn("gcPlanCode", "Plan Name");
            l_gcColumn.DataType = DataType.String;
            l_gcColumn.HideAlways = false;
            l_gcColumn.ConvertNullRecs = true;
            l_gcColumn.Width = 50;
            l_grPlanGrid.Columns.Add(l_gcColumn);

            l_gcColumn = new GridColumn("gcBillingCycle", "Billing Cycle");
            l_gcColumn.DataType = DataType.String;
            l_gcColumn.HideAlways = false;
            l_gcColumn.ConvertNullRecs = true;
            l_gcColumn.Width = 50;
            l_grPlanGrid.Columns.Add(l_gcColumn);

            l_gcColumn = new GridColumn("gcAccountClass", "Account Class");
            l_gcColumn.DataType = DataType.String;
            l_gcColumn.HideAlways = false;
            l_gcColumn.ConvertNullRecs = true;
            l_gcColumn.Width = 50;
            l_grPlanGrid.Columns.Add(l_gcColumn);

            // A copy of the start date is advanced for the headers, so the original value is still
            // passed unchanged to the data copy below.
            DateTime l_dMonthlyScheduleStartDate = p_dMonthlyScheduleStartDate;
            for (int i = 1; i <= 12; i++)
            {
                // Column IDs follow the gsMonth plus month number names of the view tables. The
                // header is the abbreviated month name in the current culture.
                l_gcColumn = new GridColumn("gsMonth" + l_dMonthlyScheduleStartDate.Month, l_dMonthlyScheduleStartDate.ToString("MMM"));
                l_gcColumn.DataType = DataType.String;
                l_gcColumn.HideAlways = false;
                l_gcColumn.ConvertNullRecs = true;
                l_gcColumn.Width = 40;
                l_dMonthlyScheduleStartDate = l_dMonthlyScheduleStartDate.AddMonths(1);
                l_grPlanGrid.Columns.Add(l_gcColumn);
            }

            DataTable l_dtTempSchemeDataTable = new DataTable();
            result += FillsTempSchemeDataTable(l_dtTempSchemeDataTable, p_drInstallmentSchemes, p_dMonthlyScheduleStartDate);
            if (result.IsSuccess)
            {
                result += l_grPlanGrid.AddData(l_dtTempSchemeDataTable);
            }

            return result;
        }

        /// <summary>
        /// Method : DisplayMessage
        /// Displays the Message based on the Message Id passed.
        /// </summary>
        /// <param name="p_sMessageID">Message Id.</param>
        private Result DisplayMessage(string p_sMessageID)
        {
            // Loads the local text for the message ID and opens an information message box only if
            // that load succeeded. The message box's outcome is part of the returned result.
            Result l_ctResult = Result.Success;

            string l_sMessage = NullDefault.StringDefault;

            if (p_sMessageID.Length > NullDefault.IntDefault)
                l_ctResult += Welririx.Core.ServerApplication.Strings.LoadLocalString(ref l_sMessage, this, p_sMessageID);


            if (l_ctResult.IsSuccess)
                l_ctResult += OpenMessageBox(l_sMessage, CmdShowMessageBox.MessageBoxType.Information);


            return (l_ctResult);
        }

        /// <summary>
        /// Method : FillInstallmentViewSchedule
        /// Fills the Installment Schedule months. The bill schedule of the given plan is retrieved and the
        /// bill and installment sequence numbers are filled in the datarow for the month in which each issue date falls.
        /// </summary>
        /// <param name="p_iInstallmentPlanKey">Installment Plan key.</param>
        /// <param name="p_drInstallmentSchedule">Datarow of the installment schedule on which values are entered.</param>
        /// <param name="p_dMonthlyScheduleStartDate">Start date of the monthly schedule.</param>
        private Result FillInstallmentViewSchedule(int p_iInstallmentPlanKey, DataRow p_drInstallmentSchedule, DateTime p_dMonthlyScheduleStartDate)
        {
            // Fills the twelve month columns of one plan row from the plan's bill schedule,
            // starting at the given date. The schedule component is created without CurrentUser.
            Result result = Result.Success;

            IInstallmentPlanBillScheduleCollection l_icPlanBillSchedule = NewComponent(m_INSTALLMENTPLANBILLSCHEDULESMoniker) as IInstallmentPlanBillScheduleCollection;
            if (l_icPlanBillSchedule != null)
            {
                DataSet l_dsBillSchedule = null;
                result += l_icPlanBillSchedule.GetBillsScheduleDataSet(p_iInstallmentPlanKey, p_dMonthlyScheduleStartDate, NullDefault.StringDefault, ref l_dsBillSchedule);
                // If the call fails or the data set has no tables, the month columns are left
                // unset and the result is returned as it stands.
                if (result.IsSuccess && l_dsBillSchedule.Tables.Count > 0)
                {
                    for (Int16 i = 1; i <= 12; i++)
                    {
                        DataRow[] l_drIssueDatesByMonth = l_dsBillSchedule.Tables[0].Select("IssueMonth = " + p_dMonthlyScheduleStartDate.Month);
                        string l_sBillInstallmentSequence = NullDefault.StringDefault;
                        foreach (DataRow l_drDates in l_drIssueDatesByMonth)
                        {
                            if (Converter.CastToString(l_drDates["BillInstallment"]).ToUpper().Equals("B"))
                            {
                                if (l_sBillInstallmentSequence != NullDefault.StringDefault)
                                {
                                    l_sBillInstallmentSequence = l_sBillInstallmentSequence + ", " + "B" + Converter.CastToString(l_drDates["SEQUENCENO"]);
                                }
                                else
                                {
                                    l_sBillInstallmentSequence = l_sBillInstallmentSequence + "B" + Converter.CastToString(l_drDates["SEQUENCENO"]);
                                }
                            }
                            if (Converter.CastToString(l_drDates["BillInstallment"]).ToUpper().Equals("I"))
                            {
                                if (l_sBillInstallmentSequence != NullDefault.StringDefault)
                                {
                                    l_sBillInstallmentSequence = l_sBillInstallmentSequence + ", " + "I" + Converter.CastToString(l_drDates["SEQUENCENO"]);
                                }
                                else
                                {
                                    l_sBillInstallmentSequence = l_sBillInstallmentSequence + "I" + Converter.CastToString(l_drDates["SEQUENCENO"]);
                                }
                            }
                        }
                        // The column name matches the one CreateInstallmentSchemeViewDataColumns
                        // made, since both advance a month at a time from the same start date.
                        p_drInstallmentSchedule["gsMonth" + p_dMonthlyScheduleStartDate.Month] = l_sBillInstallmentSequence;
                        p_dMonthlyScheduleStartDate = p_dMonthlyScheduleStartDate.AddMonths(1);
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_FillInstallmentScheduleNullCollection"));
            }

            return result;
        }

        /// <summary>
        /// Method : FillsTempSchemeDataTable
        /// Copies the Installment schedule dates for a plan,from the datatable which aggregates all the schemes and plans
        /// to Installment schedule data table.
        /// </summary>
        /// <param name="p_dtTempSchemeDataTable">Copies to this datatable.</param>
        /// <param name="p_drInstallmentSchemes">Copies from these datarows.</param>
        private Result FillsTempSchemeDataTable(System.Data.DataTable p_dtTempSchemeDataTable, DataRow[] p_drInstallmentSchemes)
        {
            // Copies the plan rows of one scheme into a new scheme-sized table. Columns are made
            // from the first row's counts, and each row copies up to its own counts. These agree
            // because both counts in a row come from that row's scheme.
            Result result = Result.Success;

            result += CreateInstallmentSchemeDataColumns(p_dtTempSchemeDataTable, Converter.CastToInt(p_drInstallmentSchemes[0]["gcNoOfBills"]), Converter.CastToInt(p_drInstallmentSchemes[0]["gcNoOfInstallments"]));
            if (result.IsSuccess)
            {
                foreach (DataRow l_drInstallmentScheme in p_drInstallmentSchemes)
                {
                    System.Data.DataRow l_drTempRecord = p_dtTempSchemeDataTable.NewRow();

                    l_drTempRecord["gcInstallmentScheduleSearchKey"] = l_drInstallmentScheme["gcInstallmentScheduleSearchKey"];
                    l_drTempRecord["gcSchemeCode"] = l_drInstallmentScheme["gcSchemeCode"];
                    l_drTempRecord["gcPlanCode"] = l_drInstallmentScheme["gcPlanCode"];
                    l_drTempRecord["gcBillingCycle"] = l_drInstallmentScheme["gcBillingCycle"];
                    l_drTempRecord["gcAccountClass"] = l_drInstallmentScheme["gcAccountClass"];
                    l_drTempRecord["gcPlanKey"] = l_drInstallmentScheme["gcPlanKey"];
                    l_drTempRecord["gcSchemeKey"] = l_drInstallmentScheme["gcSchemeKey"];
                    l_drTempRecord["gcNoOfInstallments"] = l_drInstallmentScheme["gcNoOfInstallments"];
                    l_drTempRecord["gcNoOfBills"] = l_drInstallmentScheme["gcNoOfBills"];

                    // Copies each bill date and key, then that bill's installment dates and keys.
                    // The new table's DateTime columns take the values held in the shared table's
                    // string columns.
                    for (int i = 1; i <= Converter.CastToInt(l_drInstallmentScheme["gcNoOfBills"]); i++)
                    {
                        if (i == 1)
                        {
                            l_drTempRecord["gcBill" + i] = l_drInstallmentScheme["gcBill" + i];
                        }
                        else
                        {
                            l_drTempRecord["gcBill" + i] = l_drInstallmentScheme["gcBill" + i];
                        }

                        l_drTempRecord["gcBillIssuedateKey" + i] = l_drInstallmentScheme["gcBillIssuedateKey" + i];
                        for (int j = 1; j <= Converter.CastToInt(l_drInstallmentScheme["gcNoOfInstallments"]); j++)
                        {
                            l_drTempRecord["gcInstallment" + i + j] = l_drInstallmentScheme["gcInstallment" + i + j];
                            l_drTempRecord["gcInstallmentIssuedateKey" + i + j] = l_drInstallmentScheme["gcInstallmentIssuedateKey" + i + j];
                        }
                    }
                    p_dtTempSchemeDataTable.Rows.Add(l_drTempRecord);
                    // AcceptChanges after each added row leaves every copied row in the Unchanged
                    // state.
                    p_dtTempSchemeDataTable.AcceptChanges();
                }
            }
            return result;
        }

        /// <summary>
        /// Method : FillsTempSchemeDataTable
        /// Copies the Installment view schedule dates for a plan,from the datatable which aggregates all the schemes and plans
        /// to Installment schedule data table.
        /// </summary>
        /// <param name="p_dtTempSchemeDataTable">View Installment Schedule Datatable.</param>
        /// <param name="p_drInstallmentSchemes">Installment Schedule Datarows.</param>
        /// <param name="p_dMonthlyScheduleStartDate">Start Date of the Month for which the schedule needs to be rendered.</param>
        private Result FillsTempSchemeDataTable(DataTable p_dtTempSchemeDataTable, DataRow[] p_drInstallmentSchemes, DateTime p_dMonthlyScheduleStartDate)
        {
            // Creates the month columns from the start date, then copies the plan fields and the
            // twelve month strings of each row.
            Result result = Result.Success;

            result += CreateInstallmentSchemeViewDataColumns(p_dtTempSchemeDataTable, p_dMonthlyScheduleStartDate);
            if (result.IsSuccess)
            {
                foreach (DataRow l_drInstallmentScheme in p_drInstallmentSchemes)
                {
                    System.Data.DataRow l_drTempRecord = p_dtTempSchemeDataTable.NewRow();

                    l_drTempRecord["gcSchemeCode"] = l_drInstallmentScheme["gcSchemeCode"];
                    l_drTempRecord["gcPlanCode"] = l_drInstallmentScheme["gcPlanCode"];
                    l_drTempRecord["gcBillingCycle"] = l_drInstallmentScheme["gcBillingCycle"];
                    l_drTempRecord["gcAccountClass"] = l_drInstallmentScheme["gcAccountClass"];
                    l_drTempRecord["gcPlanKey"] = l_drInstallmentScheme["gcPlanKey"];

                    // The start date parameter is advanced inside the row loop and never reset.
                    // Twelve steps always bring it back to the same month number, so every row
                    // uses the same twelve column names.
                    for (Int16 j = 1; j <= 12; j++)
                    {
                        l_drTempRecord["gsMonth" + p_dMonthlyScheduleStartDate.Month] = l_drInstallmentScheme["gsMonth" + p_dMonthlyScheduleStartDate.Month];
                        p_dMonthlyScheduleStartDate = p_dMonthlyScheduleStartDate.AddMonths(1);
                    }
                    p_dtTempSchemeDataTable.Rows.Add(l_drTempRecord);
                    p_dtTempSchemeDataTable.AcceptChanges();
                }
            }

            return result;
        }

        /// <summary>
        /// Method : GetIssueDatekeys
        /// </summary>
        /// <param name="p_grInstallments">Row in the datagrid for a plan,the dates in a row is concatenated to pass
        /// it as a string to the GetBillsScheduleDataSet collection.</param>
        /// <param name="p_iNoOfBills">Number of Bills for the given plan.</param>
        /// <param name="p_iNoOfInstallments">Number of Installments for the given plan.</param>
        /// <param name="p_sSchedulekey">Contactenated list of installment issue date keys.</param>
        private Result GetIssueDatekeys(GridState.GridRow p_grInstallments, int p_iNoOfBills, int p_iNoOfInstallments, out string p_sSchedulekey)
        {
            // Builds a comma-separated list of the hidden issue date keys, each bill key followed
            // by that bill's installment keys. With 2 bills and 2 installments the order is bill
            // 1, installments 11 and 12, bill 2, installments 21 and 22. It always returns
            // success.
            Result result = Result.Success;
            p_sSchedulekey = NullDefault.StringDefault;
            for (int i = 1; i <= p_iNoOfBills; i++)
            {
                // The first bill key starts the list; every later key, bill or installment, is
                // joined with a comma.
                if (p_sSchedulekey.Equals(NullDefault.StringDefault))
                {
                    p_sSchedulekey = Converter.CastToString(p_grInstallments.Cells["gcBillIssuedateKey" + i].Value);
                }
                else
                {
                    p_sSchedulekey = p_sSchedulekey + "," + Converter.CastToString(p_grInstallments.Cells["gcBillIssuedateKey" + i].Value);
                }
                for (int j = 1; j <= p_iNoOfInstallments; j++)
                {
                    p_sSchedulekey = p_sSchedulekey + "," + Converter.CastToString(p_grInstallments.Cells["gcInstallmentIssuedateKey" + i + j].Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Method : GetMaximumInstallmentsCount
        /// </summary>
        /// <param name="p_objInstallmentSchemes">Collection of Installment Schemes for the given Installmentgroup.</param>
        /// <param name="p_iNoOfBills">Number of Bill Columns to be added.</param>
        /// <param name="p_iNoOfInstallments">Number of Installment Columns to be added.</param>
        private Result GetMaximumInstallmentsCount(IInstallmentSchemeCollection p_objInstallmentSchemes, out int p_iNoOfBills, out int p_iNoOfInstallments)
        {
            // Takes the largest bill count and the largest installment count over all schemes,
            // each on its own, so the two maxima may come from different schemes. A scheme is
            // skipped if its GetNoOfBills call fails, though GetNoOfBills as written always
            // returns success.
            Result result = Result.Success;
            p_iNoOfBills = NullDefault.IntDefault;
            p_iNoOfInstallments = NullDefault.IntDefault;
            int l_iNoOfBills = NullDefault.IntDefault;
            foreach (IInstallmentScheme l_objInstallmentScheme in p_objInstallmentSchemes)
            {
                result += GetNoOfBills(l_objInstallmentScheme.BillFrequency, out l_iNoOfBills);
                if (result.IsSuccess)
                {
                    if (p_iNoOfBills < l_iNoOfBills)
                    {
                        p_iNoOfBills = l_iNoOfBills;
                    }
                    if (p_iNoOfInstallments < l_objInstallmentScheme.NoOfInstallments)
                    {
                        p_iNoOfInstallments = l_objInstallmentScheme.NoOfInstallments;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Method : GetNoOfBills
        /// Returns the Number of Bills based on each Billing Frequency.
        /// </summary>
        /// <param name="p_eBillingFrequency">Billing Frequency.</param>
        /// <param name="p_iNoOfBills">Number of Bills</param>
        private Result GetNoOfBills(FixedChargesFrequency p_eBillingFrequency, out int p_iNoOfBills)
        {
            // Maps a billing frequency to bills per year: annual 1, semi-annual 2, triannual 3,
            // quarterly 4, monthly 12. None and any other value leave the count at
            // NullDefault.IntDefault. The result is always success.
            Result result = Result.Success;
            p_iNoOfBills = NullDefault.IntDefault;
            switch (p_eBillingFrequency)
            {
                case FixedChargesFrequency.Annual:
                    p_iNoOfBills = 1;
                    break;
                case FixedChargesFrequency.Monthly:
                    p_iNoOfBills = 12;
                    break;
                case FixedChargesFrequency.Quarterly:
                    p_iNoOfBills = 4;
                    break;
                case FixedChargesFrequency.SemiAnnual:
                    p_iNoOfBills = 2;
                    break;
                case FixedChargesFrequency.Triannual:
                    p_iNoOfBills = 3;
                    break;
                case FixedChargesFrequency.None:
                default:
                    break;
            }
            return result;
        }
        /// <summary>
        /// Method : LoadScheduleInstallmentDataTable
        /// Fills the Installment schedule data table with the required values
        /// from the installmentplan object used to render installment schedule.
        /// </summary>
        /// <param name="p_objInstallmentPlans">List of InstallmentPlan objects,for eg:if there is an 
        /// InstallmentScheme with three plans,this collection consists of three plans.</param>
        /// <param name="p_dtInstallmentSchedule">DataTable where the installment schedule dates are added.</param>
        private Result LoadScheduleInstallmentDataTable(IInstallmentPlanCollection p_objInstallmentPlans, System.Data.DataTable p_dtInstallmentSchedule)
        {
            // Adds one row to the shared table for each plan. The scheme key and description, plan
            // code, billing cycle code and account class code come from the plan and its scheme.
            // The bill count comes from the scheme's frequency, and the search key from the
            // auto-increment column.
            Result result = Result.Success;
            System.Data.DataRow l_drInstallmentSchedule = null;

            try
            {
                int l_iNoOfBills = NullDefault.IntDefault;

                foreach (IInstallmentPlan l_objInstallmentPlan in p_objInstallmentPlans)
                {
                    l_drInstallmentSchedule = p_dtInstallmentSchedule.NewRow();

                    l_drInstallmentSchedule["gcSchemeKey"] = l_objInstallmentPlan.InstallmentScheme.InstallmentSchemeKey;
                    l_drInstallmentSchedule["gcSchemeCode"] = l_objInstallmentPlan.InstallmentScheme.Description;
                    l_drInstallmentSchedule["gcPlanCode"] = l_objInstallmentPlan.PlanCode;
                    l_drInstallmentSchedule["gcBillingCycle"] = l_objInstallmentPlan.BillingCycle.Code;
                    l_drInstallmentSchedule["gcAccountClass"] = l_objInstallmentPlan.AccountClass.Code;
                    l_drInstallmentSchedule["gcPlanKey"] = l_objInstallmentPlan.InstallmentPlanKey;
                    l_drInstallmentSchedule["gcNoOfInstallments"] = l_objInstallmentPlan.InstallmentScheme.NoOfInstallments;

                    result += GetNoOfBills(l_objInstallmentPlan.InstallmentScheme.BillFrequency, out l_iNoOfBills);
                    if (result.IsSuccess)
                    {
                        l_drInstallmentSchedule["gcNoOfBills"] = l_iNoOfBills;
                        // FillInstallmentSchedule gets the plan key and the new row before the row
                        // is added. The row is added even when that call fails, but not when
                        // GetNoOfBills fails.
                        result += FillInstallmentSchedule(l_objInstallmentPlan.InstallmentPlanKey, l_drInstallmentSchedule);
                        p_dtInstallmentSchedule.Rows.Add(l_drInstallmentSchedule);
                        p_dtInstallmentSchedule.AcceptChanges();
                    }

                }
            }
            catch (System.Exception l_exception)
            {
                // Any exception while reading plan properties or adding rows ends the loop. Rows
                // already added stay in the table, and the error is reported with the
                // NULLComponent code and the exception attached.
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_FillLineItemFailedtoLoadObj"), l_exception);
            }

            return result;
        }

        /// <summary>
        /// Method: LoadScheduleInstallmentViewDataTable
        /// Fills the view schedule data table with one row per installment plan.
        /// </summary>
        /// <param name="p_objInstallmentPlans">List of InstallmentPlan objects.</param>
        /// <param name="p_dtInstallmentSchedule">DataTable where the view schedule rows are added.</param>
        /// <param name="p_dMonthlyScheduleStartdate">Start date of the monthly schedule.</param>
        private Result LoadScheduleInstallmentViewDataTable(IInstallmentPlanCollection p_objInstallmentPlans, System.Data.DataTable p_dtInstallmentSchedule, DateTime p_dMonthlyScheduleStartdate)
        {
            // Adds one view row per plan, holding the plan fields and the month strings. Once the
            // result has failed, later plans are skipped. A row is added only if its month
            // schedule was filled successfully.
            Result result = Result.Success;
            System.Data.DataRow l_drInstallmentSchedule = null;

            try
            {
                foreach (IInstallmentPlan l_objInstallmentPlan in p_objInstallmentPlans)
                {
                    l_drInstallmentSchedule = p_dtInstallmentSchedule.NewRow();

                    l_drInstallmentSchedule["gcSchemeKey"] = l_objInstallmentPlan.InstallmentScheme.InstallmentSchemeKey;
                    l_drInstallmentSchedule["gcSchemeCode"] = l_objInstallmentPlan.InstallmentScheme.Description;
                    l_drInstallmentSchedule["gcPlanCode"] = l_objInstallmentPlan.PlanCode;
                    l_drInstallmentSchedule["gcBillingCycle"] = l_objInstallmentPlan.BillingCycle.Code;
                    l_drInstallmentSchedule["gcAccountClass"] = l_objInstallmentPlan.AccountClass.Code;
                    l_drInstallmentSchedule["gcPlanKey"] = l_objInstallmentPlan.InstallmentPlanKey;

                    if (result.IsSuccess)
                    {
                        result += FillInstallmentViewSchedule(l_objInstallmentPlan.InstallmentPlanKey, l_drInstallmentSchedule, p_dMonthlyScheduleStartdate);
                        if (result.IsSuccess)
                        {
                            p_dtInstallmentSchedule.Rows.Add(l_drInstallmentSchedule);
                            p_dtInstallmentSchedule.AcceptChanges();
                        }
                    }

                }
            }
            catch (System.Exception l_exception)
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_FillLineItemFailedtoLoadObj"), l_exception);
            }

            return result;
        }

        /// <summary>
        /// Method : RenderSchemeDataGrids
        /// Renders a title and a datagrid for each scheme in the datatable which has all the installment schedule information.
        /// </summary>
        /// <param name="p_dtInstallmentSchedule">DataTable which has installment schedule information for all the schemes.</param>
        /// <param name="p_bView">True to render the view grids.</param>
        /// <param name="p_dMonthlyScheduleStartDate">Start date of the monthly schedule.</param>
        private Result RenderSchemeDataGrids(DataTable p_dtInstallmentSchedule, bool p_bView, DateTime p_dMonthlyScheduleStartDate)
        {
            // Renders each distinct scheme in the table as a header plus a grid, in create or view
            // form.
            Result result = Result.Success;
            // ToTable with true returns the distinct scheme keys of the rows, so a scheme with
            // several plans gets only one grid.
            DataTable l_dtSchemeKeys = p_dtInstallmentSchedule.DefaultView.ToTable(true, new string[1] { "gcSchemeKey" });
            result += SwapView(m_DISPLAYINSTALLMENTSETUPUCC, PagePath + "/" + m_BLANKINSTALMENTSETUPUCC);
            GroupArea l_gaInstallmentSetup = FindControl(m_INSTALLMENTSETUPGroupArea) as GroupArea;
            if (l_gaInstallmentSetup != null)
            {
                // Controls from a previous render are removed before new ones are built. When the
                // group area is not found, the result is whatever SwapView returned.
                l_gaInstallmentSetup.Controls.Clear();
                DynamicGUI l_dgInstallmentSetup = new DynamicGUI(l_gaInstallmentSetup);

                int l_iPositionRow = 1;
                foreach (DataRow l_drInstallmentScheme in l_dtSchemeKeys.Rows)
                {
                    // Every key came from this same table, so the select returns at least one row
                    // and index 0 is present.
                    DataRow[] l_drInstallmentSchemes = p_dtInstallmentSchedule.Select("gcSchemeKey = " + l_drInstallmentScheme["gcSchemeKey"]);
                    result += AddSchemeTextTemplate(l_dgInstallmentSetup, "sTextTemplate" + l_drInstallmentSchemes[0]["gcSchemeKey"],
                                           "Scheme" + l_drInstallmentSchemes[0]["gcSchemeKey"],
                                           "SCHEME",
                                           "SchemeDESC" + l_drInstallmentSchemes[0]["gcSchemeKey"],
                                           Converter.CastToString(l_drInstallmentSchemes[0]["gcSchemeCode"]), m_INSTALLMENTSETUPGroupArea, false);
                    if (result.IsSuccess)
                    {
                        if (!p_bView)
                        {
                            result += CreateSchemeDataGrid(l_drInstallmentSchemes, l_iPositionRow);
                        }
                        else
                        {
                            result += CreateSchemeViewDataGrid(l_drInstallmentSchemes, l_iPositionRow, p_dMonthlyScheduleStartDate);
                        }
                        // Positions advance by two per scheme, giving rows 1, 3, 5 and so on. The
                        // row only advances when the header was added successfully.
                        l_iPositionRow = l_iPositionRow + 2;
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_RenderSchemeDataGridsNullObj"));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Method : SetInstallmentsDates
        /// </summary>
        /// <param name="p_iInstallmentSearchKey">primary key of the datatable.</param>
        /// <param name="p_gsInstallments">Grid properties which has dates for Billings and Installments.</param>
        /// <param name="p_dtInstallmentSchedule">Installment Schedule Datatable.</param>
        /// <param name="p_iNoOfBills">No of Bills in the given plan.</param>
        /// <param name="p_iNoOfInstallments">No of Installments in the given plan.</param>
        private Result SetInstallmentsDates(int p_iInstallmentSearchKey, GridState p_gsInstallments, DataTable p_dtInstallmentSchedule, int p_iNoOfBills, int p_iNoOfInstallments)
        {
            // Checks the edited dates of one grid row in order and writes working-day dates into
            // the stored row found by its search key. Each bill date, and each installment after
            // the first, must be later than the date accepted just before it, no later than one
            // year after the first bill, and in a different month from the previous adjusted date.
            // A date breaking any rule sets an error flag and is replaced by the default date.
            Result result = Result.Success;
            DateTime l_dtStartDate = NullDefault.DateTimeDefault;
            DateTime l_dNextBill = NullDefault.DateTimeDefault;
            // The limit is one year after the first bill as entered. With the first bill on the
            // 10th of a month, the 10th of that month one year later is still accepted, but the
            // 11th is not.
            DateTime l_dtEndDate = ((DateTime)p_gsInstallments.UpdatedRows[0].Cells["gcBill1"].Value).AddYears(1);
            bool l_bIsError = NullDefault.BoolDefault;
            // Rows.Find depends on the primary key that CreateInstallmentDataColumns sets on the
            // search key column.
            System.Data.DataRow l_drInstallmentSchedule = p_dtInstallmentSchedule.Rows.Find(p_iInstallmentSearchKey);
            l_drInstallmentSchedule.BeginEdit();

            for (int i = 1; i <= p_iNoOfBills; i++)
            {
                // From the second bill on, the date is compared with the last accepted date. After
                // the first bill this is the last installment of the previous bill, so the whole
                // row must run forward in time.
                if (i > 1)
                {
                    if (l_dNextBill >= ((DateTime)p_gsInstallments.UpdatedRows[0].Cells["gcBill" + i].Value))
                    {
                        l_dNextBill = NullDefault.DateTimeDefault;
                        if (!l_bIsError)
                        {
                            l_bIsError = true;
                        }
                    }
                    else if (((DateTime)p_gsInstallments.UpdatedRows[0].Cells["gcBill" + i].Value) > l_dtEndDate)
                    {
                        l_dNextBill = NullDefault.DateTimeDefault;
                        if (!l_bIsError)
                        {
                            l_bIsError = true;
                        }
                    }
                    else if (((DateTime)p_gsInstallments.UpdatedRows[0].Cells["gcBill" + i].Value).Month == l_dtStartDate.Month)
                    {
                        l_dNextBill = NullDefault.DateTimeDefault;
                        if (!l_bIsError)
                        {
                            l_bIsError = true;
                        }
                    }
                    else
                    {
                        l_dNextBill = (DateTime)p_gsInstallments.UpdatedRows[0].Cells["gcBill" + i].Value;
                    }
                }
                else
                {
                    l_dNextBill = (DateTime)p_gsInstallments.UpdatedRows[0].Cells["gcBill" + i].Value;
                }

                // CheckBillDate moves the accepted date, or the default date after an error, to a
                // working day. The adjusted date is written to the bill column and becomes the
                // month compared against next.
                result += CheckBillDate(l_dNextBill, out l_dtStartDate);

                if (result.IsSuccess)
                {
                    l_drInstallmentSchedule["gcBill" + i] = l_dtStartDate;
                }

                for (int j = 1; j <= p_iNoOfInstallments; j++)
                {
                    if (j == 1)
                    {
                        // The first installment of each bill always equals that bill's adjusted
                        // date, which is why the grid hides this column.
                        l_drInstallmentSchedule["gcInstallment" + i + "1"] = l_dtStartDate;
                    }
                    else
                    {
                        if (l_dNextBill >= ((DateTime)p_gsInstallments.UpdatedRows[0].Cells["gcInstallment" + i + j].Value))
                        {
                            l_dNextBill = NullDefault.DateTimeDefault;
                            if (!l_bIsError)
                            {
                                l_bIsError = true;
                            }
                        }
                        else if (((DateTime)p_gsInstallments.UpdatedRows[0].Cells["gcInstallment" + i + j].Value) > l_dtEndDate)
                        {
                            l_dNextBill = NullDefault.DateTimeDefault;
                            if (!l_bIsError)
                            {
                                l_bIsError = true;
                            }
                        }
                        else if (((DateTime)p_gsInstallments.UpdatedRows[0].Cells["gcInstallment" + i + j].Value).Month == l_dtStartDate.Month)
                        {
                            l_dNextBill = NullDefault.DateTimeDefault;
                            if (!l_bIsError)
                            {
                                l_bIsError = true;
                            }
                        }
                        else
                        {
                            l_dNextBill = (DateTime)p_gsInstallments.UpdatedRows[0].Cells["gcInstallment" + i + j].Value;
                        }
                        result += CheckBillDate(l_dNextBill, out l_dtStartDate);
                        if (result.IsSuccess)
                        {
                            l_drInstallmentSchedule["gcInstallment" + i + j] = l_dtStartDate;
                        }
                    }
                }
            }
            // Errors do not stop the loops, so every column is still written, and the message is
            // shown once at the end.
            if (l_bIsError)
            {
                result += DisplayMessage(m_UNACCEPTABLEBILLSCHEDULE);
            }
            // The edits are committed, and the table saved back to state, only while the result is
            // successful.
            if (result.IsSuccess)
            {
                p_dtInstallmentSchedule.AcceptChanges();
                SaveStateValue(m_SVINSTALLMENTSCHEDULE, p_dtInstallmentSchedule);
            }
            return result;
        }

        /// <summary>
        /// Method : ValidateInstallmentSchedule
        /// Validates if the Installment schedule dates are entered for the displayed scheme plans,
        /// if the dates are not entered it will display the message to enter the schedule issue dates.
        /// </summary>
        /// <param name="p_dtInstallmentSchedule">Installment Schedule Datatable.</param>
        /// <param name="p_bProceed">Returns false if the issue dates are not entered otherwise true.</param>
        private Result ValidateInstallmentSchedule(DataTable p_dtInstallmentSchedule, out bool p_bProceed)
        {
            // Starts with proceed true and turns false at the first blank date found. False is
            // kept for all remaining rows, so the BLANKISSUEDATE message appears at most once.
            Result result = Result.Success;
            p_bProceed = true;
            foreach (System.Data.DataRow l_drInstallmentSchedule in p_dtInstallmentSchedule.Rows)
            {
                // Rows whose first bill is DBNull are skipped entirely and do not block saving.
                if (l_drInstallmentSchedule["gcBill1"] != System.DBNull.Value)
                {
                    for (int i = 1; i <= Converter.CastToInt(l_drInstallmentSchedule["gcNoOfBills"]); i++)
                    {
                        if (!p_bProceed)
                        {
                            break;
                        }
                        // A date equal to NullDefault.DateTimeDefault counts as blank.
                        // CheckBillDate's output also starts at that value.
                        if (Convert.ToDateTime(l_drInstallmentSchedule["gcBill" + i]) == NullDefault.DateTimeDefault)
                        {
                            p_bProceed = false;
                        }

                        if (p_bProceed)
                        {
                            for (int j = 1; j <= Converter.CastToInt(l_drInstallmentSchedule["gcNoOfInstallments"]); j++)
                            {
                                if (Convert.ToDateTime(l_drInstallmentSchedule["gcInstallment" + i + j]) == NullDefault.DateTimeDefault)
                                {
                                    p_bProceed = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if (!p_bProceed)
            {
                result += DisplayMessage(m_BLANKISSUEDATE);
            }

            return result;
        }

        #endregion
    }
}
