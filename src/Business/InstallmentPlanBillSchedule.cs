namespace Welririx.Billing
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using Welririx.Core;

	/// <summary>
	/// One issue date of a plan's bill schedule, stored in the table InstallmentPlanBillSchedule:
	/// installment InstallmentSequence of bill BillSequence (installment 1 is the bill itself).
	/// </summary>
	public class InstallmentPlanBillSchedule : IInstallmentPlanBillSchedule
	{
		#region Constants
		/// <summary>
		/// The select of issue dates.
		/// </summary>
		internal const string m_SELECT = "SELECT InstallmentPlanBillScheduleKey, InstallmentPlanKey, BillSequence, InstallmentSequence, IssueDate " +
										 "FROM InstallmentPlanBillSchedule";

		private const long m_FAILEDOperation = 1L;
		#endregion

		#region Properties
		/// <summary>
		/// Key of the issue date.
		/// </summary>
		public int InstallmentPlanBillScheduleKey { get; set; }

		/// <summary>
		/// Key of the plan.
		/// </summary>
		public int InstallmentPlanKey { get; set; }

		/// <summary>
		/// Sequence of the bill.
		/// </summary>
		public int BillSequence { get; set; }

		/// <summary>
		/// Sequence of the installment within the bill; 1 is the bill itself.
		/// </summary>
		public int InstallmentSequence { get; set; }

		/// <summary>
		/// Issue date.
		/// </summary>
		public DateTime IssueDate { get; set; }
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public InstallmentPlanBillSchedule()
		{
			Clear();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Deletes the issue date.
		/// </summary>
		public Result Delete()
		{
			Result l_oResult = Result.Success;

			try
			{
				InstallmentsDatabase.Execute("DELETE FROM InstallmentPlanBillSchedule WHERE InstallmentPlanBillScheduleKey = @p0", InstallmentPlanBillScheduleKey);
			}
			catch (Exception l_oException)
			{
				l_oResult += new Result(this, m_FAILEDOperation, ResultSeverity.Error, "Failed to delete the installment issue date.", l_oException);
			}

			return l_oResult;
		}

		/// <summary>
		/// Empties the issue date.
		/// </summary>
		public Result Clear()
		{
			InstallmentPlanBillScheduleKey = NullDefault.IntDefault;
			InstallmentPlanKey = NullDefault.IntDefault;
			BillSequence = NullDefault.IntDefault;
			InstallmentSequence = NullDefault.IntDefault;
			IssueDate = NullDefault.DateTimeDefault;

			return Result.Success;
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// Fills the issue date from a row of m_SELECT.
		/// </summary>
		internal void Fill(DataRow p_drRow)
		{
			InstallmentPlanBillScheduleKey = Converter.CastToInt(p_drRow["InstallmentPlanBillScheduleKey"]);
			InstallmentPlanKey = Converter.CastToInt(p_drRow["InstallmentPlanKey"]);
			BillSequence = Converter.CastToInt(p_drRow["BillSequence"]);
			InstallmentSequence = Converter.CastToInt(p_drRow["InstallmentSequence"]);
			IssueDate = InstallmentsDatabase.ToDate(p_drRow["IssueDate"]);
		}
		#endregion
	}

	/// <summary>
	/// The bill schedule (issue dates) of a plan.
	/// </summary>
	public class InstallmentPlanBillScheduleCollection : InstallmentCollection, IInstallmentPlanBillScheduleCollection
	{
		#region Constants
		private const long m_FAILEDLoad = 1L;
		private const string m_BILL = "B";
		private const string m_INSTALLMENT = "I";
		#endregion

		#region Properties
		/// <summary>
		/// Key of the plan whose schedule Load() loads (all issue dates when not set).
		/// </summary>
		public int InstallmentPlan { get; set; }
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public InstallmentPlanBillScheduleCollection() : base("Failed to load the bill schedule.")
		{
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Loads the plan's issue dates, ordered by bill and installment sequence.
		/// </summary>
		public Result Load()
		{
			return Read(" WHERE @p0 <= 0 OR InstallmentPlanKey = @p0 ORDER BY InstallmentPlanKey, BillSequence, InstallmentSequence", InstallmentPlan);
		}

		/// <summary>
		/// Gives a new data set with one table of the plan's issue dates from the start date to one year later, ordered by date,
		/// leaving out the schedule keys listed (comma separated): IssueMonth (1-12), BillInstallment ("B" for a bill,
		/// "I" for an installment) and SEQUENCENO (the bill sequence of a "B", the installment sequence of an "I").
		/// </summary>
		public Result GetBillsScheduleDataSet(int p_iInstallmentPlanKey, DateTime p_dStartDate, string p_sScheduleKeys, ref DataSet p_dsBillSchedule)
		{
			Result l_oResult = Result.Success;
			InstallmentPlanBillScheduleCollection l_oIssueDates = new InstallmentPlanBillScheduleCollection();
			List<int> l_ExcludedKeys = new List<int>();

			p_dsBillSchedule = new DataSet();
			try
			{
				foreach (string l_sKey in Converter.CastToString(p_sScheduleKeys).Split(','))
				{
					if (l_sKey.Trim().Length > NullDefault.IntDefault)
					{
						l_ExcludedKeys.Add(Converter.CastToInt(l_sKey));
					}
				}

				l_oResult += l_oIssueDates.Read(" WHERE InstallmentPlanKey = @p0 AND IssueDate >= @p1 AND IssueDate < @p2 ORDER BY IssueDate, BillSequence, InstallmentSequence",
												p_iInstallmentPlanKey, InstallmentsDatabase.ToDateText(p_dStartDate), InstallmentsDatabase.ToDateText(p_dStartDate.AddYears(1)));

				if (l_oResult.IsSuccess)
				{
					DataTable l_dtBillSchedule = new DataTable("BillSchedule");
					l_dtBillSchedule.Columns.Add("IssueMonth", typeof(int));
					l_dtBillSchedule.Columns.Add("BillInstallment", typeof(string));
					l_dtBillSchedule.Columns.Add("SEQUENCENO", typeof(int));

					foreach (IInstallmentPlanBillSchedule l_oIssueDate in l_oIssueDates)
					{
						if (!l_ExcludedKeys.Contains(l_oIssueDate.InstallmentPlanBillScheduleKey))
						{
							bool l_bBill = l_oIssueDate.InstallmentSequence == 1;
							l_dtBillSchedule.Rows.Add(l_oIssueDate.IssueDate.Month,
													  l_bBill ? m_BILL : m_INSTALLMENT,
													  l_bBill ? l_oIssueDate.BillSequence : l_oIssueDate.InstallmentSequence);
						}
					}
					p_dsBillSchedule.Tables.Add(l_dtBillSchedule);
				}
			}
			catch (Exception l_oException)
			{
				l_oResult += new Result(this, m_FAILEDLoad, ResultSeverity.Error, "Failed to read the bill schedule.", l_oException);
			}

			return l_oResult;
		}
		#endregion

		#region Private Methods
		private Result Read(string p_sWhere, params object[] p_oValues)
		{
			return LoadRows(InstallmentPlanBillSchedule.m_SELECT + p_sWhere, l_drRow =>
			{
				InstallmentPlanBillSchedule l_oIssueDate = new InstallmentPlanBillSchedule();
				l_oIssueDate.Fill(l_drRow);
				return l_oIssueDate;
			}, p_oValues);
		}
		#endregion
	}
}
