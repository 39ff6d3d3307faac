namespace Welririx.Billing
{
    #region   USING
    using System;
    using System.Data;
    using Welririx.Core;
    #endregion

    public partial class InstallmentsCreateScheduleApplet
    {
        #region FillInstallmentSchedule

        /// <summary>
        /// Method : FillInstallmentSchedule
        /// Fills the bill and installment issue dates of a plan, with their keys, in the plan's schedule datarow.
        /// The stored bill schedule of the plan is loaded; installment 1 of a bill is the bill's own issue date.
        /// </summary>
        /// <param name="p_iInstallmentPlanKey">Installment Plan key.</param>
        /// <param name="p_drInstallmentSchedule">Datarow of the installment schedule on which the dates and their keys are entered.</param>
        /// <returns>
        /// Returns the status of the operation. <see cref="Welririx.Core.Result"/>
        /// </returns>
        private Result FillInstallmentSchedule(int p_iInstallmentPlanKey, DataRow p_drInstallmentSchedule)
        {
            Result result = Result.Success;

            IInstallmentPlanBillScheduleCollection l_icPlanBillSchedule = NewComponent(m_INSTALLMENTPLANBILLSCHEDULESMoniker) as IInstallmentPlanBillScheduleCollection;
            if (l_icPlanBillSchedule != null)
            {
                l_icPlanBillSchedule.InstallmentPlan = p_iInstallmentPlanKey;
                result += l_icPlanBillSchedule.Load();
                // When the load fails, the row keeps its empty cells and the error is passed back
                // in result.
                if (result.IsSuccess)
                {
                    foreach (IInstallmentPlanBillSchedule l_objBillSchedule in l_icPlanBillSchedule)
                    {
                        int l_iBill = l_objBillSchedule.BillSequence;
                        int l_iInstallment = l_objBillSchedule.InstallmentSequence;

                        // Installment 1 of a bill carries the bill's own issue date, so it also
                        // fills the bill columns. For example, bill 3 installment 1 sets "gcBill3"
                        // and "gcBillIssuedateKey3".
                        if (l_iInstallment == 1)
                        {
                            p_drInstallmentSchedule["gcBill" + l_iBill] = l_objBillSchedule.IssueDate;
                            p_drInstallmentSchedule["gcBillIssuedateKey" + l_iBill] = l_objBillSchedule.InstallmentPlanBillScheduleKey;
                        }

                        // A scheme without installments has no installment columns.
                        if (p_drInstallmentSchedule.Table.Columns.Contains("gcInstallment" + l_iBill + l_iInstallment))
                        {
                            // The two sequences are joined with no separator, so bill 3
                            // installment 2 gives "gcInstallment32". The key column is created in
                            // the same step as the date column, so one check covers both.
                            p_drInstallmentSchedule["gcInstallment" + l_iBill + l_iInstallment] = l_objBillSchedule.IssueDate;
                            p_drInstallmentSchedule["gcInstallmentIssuedateKey" + l_iBill + l_iInstallment] = l_objBillSchedule.InstallmentPlanBillScheduleKey;
                        }
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("InstallmentsCreateScheduleApplet_FillInstallmentScheduleNullCollection"));
            }

            return result;
        }

        #endregion
    }
}
