namespace Welririx.Billing
{
	using System;
	using System.Data;
	using Welririx.Core;

	/// <summary>
	/// An installment plan of a scheme, stored in the table InstallmentPlan.
	/// </summary>
	public class InstallmentPlan : IInstallmentPlan
	{
		#region Constants
		/// <summary>
		/// The select of plans with their scheme and its group; the descriptions are read as PlanDescription,
		/// SchemeDescription and GroupDescription.
		/// </summary>
		internal const string m_SELECT = "SELECT p.InstallmentPlanKey, p.PlanCode, p.Description AS PlanDescription, p.BillingCycle, p.AccountClass, " +
										 "s.InstallmentSchemeKey, s.SchemeCode, s.Description AS SchemeDescription, s.BillFrequency, s.NoOfInstallments, " +
										 "g.InstallmentGroupKey, g.GroupCode, g.Description AS GroupDescription, g.GroupType, g.DefaultGroupFlag " +
										 "FROM InstallmentPlan p JOIN InstallmentScheme s ON s.InstallmentSchemeKey = p.InstallmentSchemeKey " +
										 "JOIN InstallmentGroup g ON g.InstallmentGroupKey = s.InstallmentGroupKey";

		private const long m_FAILEDOperation = 1L;
		#endregion

		#region Properties
		/// <summary>
		/// Key of the plan.
		/// </summary>
		public int InstallmentPlanKey { get; set; }

		/// <summary>
		/// Code (name) of the plan.
		/// </summary>
		public string PlanCode { get; set; }

		/// <summary>
		/// Description of the plan.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Billing cycle of the plan; never null.
		/// </summary>
		public BillingCycle BillingCycle { get; private set; }

		/// <summary>
		/// Account class of the plan; never null.
		/// </summary>
		public AccountClass AccountClass { get; private set; }

		/// <summary>
		/// The scheme of the plan, with its group; never null.
		/// </summary>
		public IInstallmentScheme InstallmentScheme { get; private set; }
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public InstallmentPlan()
		{
			PlanCode = NullDefault.StringDefault;
			Description = NullDefault.StringDefault;
			BillingCycle = new BillingCycle();
			AccountClass = new AccountClass();
			InstallmentScheme = new InstallmentScheme();
		}
		#endregion

		#region Load / Delete
		/// <summary>
		/// Loads the plan by InstallmentPlanKey; no row gives NoDataFound.
		/// </summary>
		public Result LoadByKey()
		{
			return LoadWhere(" WHERE p.InstallmentPlanKey = @p0", InstallmentPlanKey);
		}

		/// <summary>
		/// Loads the (first) plan that has PlanCode, ignoring case; no row gives NoDataFound.
		/// </summary>
		public Result Load()
		{
			return LoadWhere(" WHERE UPPER(p.PlanCode) = UPPER(@p0)", PlanCode);
		}

		/// <summary>
		/// Deletes the plan with its schedule.
		/// </summary>
		public Result Delete()
		{
			Result l_oResult = Result.Success;

			try
			{
				InstallmentsDatabase.Execute("DELETE FROM InstallmentPlan WHERE InstallmentPlanKey = @p0", InstallmentPlanKey);
			}
			catch (Exception l_oException)
			{
				l_oResult += new Result(this, m_FAILEDOperation, ResultSeverity.Error, "Failed to delete the installment plan.", l_oException);
			}

			return l_oResult;
		}
		#endregion

		#region Internal / Private Methods
		/// <summary>
		/// Fills the plan, its scheme and the scheme's group from a row of m_SELECT.
		/// </summary>
		internal void Fill(DataRow p_drRow)
		{
			InstallmentScheme l_oInstallmentScheme = new InstallmentScheme();

			InstallmentPlanKey = Converter.CastToInt(p_drRow["InstallmentPlanKey"]);
			PlanCode = Converter.CastToString(p_drRow["PlanCode"]);
			Description = Converter.CastToString(p_drRow["PlanDescription"]);
			BillingCycle = new BillingCycle();
			BillingCycle.Code = Converter.CastToString(p_drRow["BillingCycle"]);
			AccountClass = new AccountClass();
			AccountClass.Code = Converter.CastToString(p_drRow["AccountClass"]);
			l_oInstallmentScheme.Fill(p_drRow);
			InstallmentScheme = l_oInstallmentScheme;
		}

		private Result LoadWhere(string p_sWhere, params object[] p_oValues)
		{
			Result l_oResult = Result.Success;

			try
			{
				DataTable l_dtRows = InstallmentsDatabase.Select(m_SELECT + p_sWhere + " ORDER BY p.InstallmentPlanKey LIMIT 1", p_oValues);
				if (l_dtRows.Rows.Count > NullDefault.IntDefault)
				{
					Fill(l_dtRows.Rows[0]);
				}
				else
				{
					l_oResult += Result.NoDataFound;
				}
			}
			catch (Exception l_oException)
			{
				l_oResult += new Result(this, m_FAILEDOperation, ResultSeverity.Error, "Failed to load the installment plan.", l_oException);
			}

			return l_oResult;
		}
		#endregion
	}

	/// <summary>
	/// A list of installment plans, ordered by key; each knows its scheme and the scheme its group.
	/// </summary>
	public class InstallmentPlanCollection : InstallmentCollection, IInstallmentPlanCollection
	{
		#region Properties
		/// <summary>
		/// Key of the scheme whose plans Load() loads (not a filter when not set).
		/// </summary>
		public int InstallmentScheme { get; set; }

		/// <summary>
		/// Key of the plan that Load() and LoadByKey() load (not a filter of Load() when not set).
		/// </summary>
		public int InstallmentPlanKey { get; set; }
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public InstallmentPlanCollection() : base("Failed to load the installment plans.")
		{
		}
		#endregion

		#region Load
		/// <summary>
		/// Loads the plans of InstallmentScheme and/or InstallmentPlanKey, whichever are set.
		/// </summary>
		public Result Load()
		{
			return LoadWhere(" WHERE (@p0 <= 0 OR p.InstallmentSchemeKey = @p0) AND (@p1 <= 0 OR p.InstallmentPlanKey = @p1)",
							 InstallmentScheme, InstallmentPlanKey);
		}

		/// <summary>
		/// Loads the plan of InstallmentPlanKey.
		/// </summary>
		public Result LoadByKey()
		{
			return LoadWhere(" WHERE p.InstallmentPlanKey = @p0", InstallmentPlanKey);
		}

		/// <summary>
		/// Loads the plans whose code or description contains the keyword, ignoring case.
		/// </summary>
		public Result LoadInstallmentPlan(string p_sKeyword)
		{
			return LoadWhere(" WHERE instr(UPPER(p.PlanCode), UPPER(@p0)) > 0 OR instr(UPPER(p.Description), UPPER(@p0)) > 0", p_sKeyword);
		}

		/// <summary>
		/// Loads the plans of the other schemes that have the code, ignoring case.
		/// </summary>
		public Result LoadInstallmentPlan(int p_iInstallmentSchemeKey, string p_sPlanCode)
		{
			return LoadWhere(" WHERE p.InstallmentSchemeKey <> @p0 AND UPPER(p.PlanCode) = UPPER(@p1)", p_iInstallmentSchemeKey, p_sPlanCode);
		}
		#endregion

		#region Private Methods
		private Result LoadWhere(string p_sWhere, params object[] p_oValues)
		{
			return LoadRows(InstallmentPlan.m_SELECT + p_sWhere + " ORDER BY p.InstallmentPlanKey", l_drRow =>
			{
				InstallmentPlan l_oInstallmentPlan = new InstallmentPlan();
				l_oInstallmentPlan.Fill(l_drRow);
				return l_oInstallmentPlan;
			}, p_oValues);
		}
		#endregion
	}
}
