namespace Welririx.Billing
{
	using System;
	using System.Data;
	using Mono.Data.Sqlite;
	using Welririx.Core;

	/// <summary>
	/// An installment scheme of a group, stored in the table InstallmentScheme.
	/// </summary>
	public class InstallmentScheme : IInstallmentScheme
	{
		#region Constants
		/// <summary>
		/// The select of schemes with their group; the descriptions are read as SchemeDescription and GroupDescription.
		/// </summary>
		internal const string m_SELECT = "SELECT s.InstallmentSchemeKey, s.SchemeCode, s.Description AS SchemeDescription, s.BillFrequency, s.NoOfInstallments, " +
										 "g.InstallmentGroupKey, g.GroupCode, g.Description AS GroupDescription, g.GroupType, g.DefaultGroupFlag " +
										 "FROM InstallmentScheme s JOIN InstallmentGroup g ON g.InstallmentGroupKey = s.InstallmentGroupKey";

		private const long m_FAILEDOperation = 1L;

		// The properties that IsDirty tells about, in the order of Values().
		private static readonly string[] m_DIRTYProperties = { "SchemeCode", "Description", "BillFrequency", "NoOfInstallments" };
		#endregion

		#region Member Variables
		private object[] m_oLoadedValues;
		private InstallmentGroup m_oInstallmentGroup = new InstallmentGroup();
		private InstallmentPlanCollection m_oInstallmentPlans;
		#endregion

		#region Properties
		/// <summary>
		/// Key of the scheme.
		/// </summary>
		public int InstallmentSchemeKey { get; set; }

		/// <summary>
		/// Code (name) of the scheme.
		/// </summary>
		public string SchemeCode { get; set; }

		/// <summary>
		/// Description of the scheme.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Bill frequency of the scheme.
		/// </summary>
		public FixedChargesFrequency BillFrequency { get; set; }

		/// <summary>
		/// Number of installments of each bill.
		/// </summary>
		public int NoOfInstallments { get; set; }

		/// <summary>
		/// The group of the scheme; never null.
		/// </summary>
		public IInstallmentGroup InstallmentGroup { get { return m_oInstallmentGroup; } }

		/// <summary>
		/// The plans of the scheme; loaded with the scheme by LoadByKey, or on first use.
		/// </summary>
		public IInstallmentPlanCollection InstallmentPlans
		{
			get
			{
				if (m_oInstallmentPlans == null)
				{
					LoadInstallmentPlans();
				}
				return m_oInstallmentPlans;
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public InstallmentScheme()
		{
			Clear();
		}
		#endregion

		#region Load / Save
		/// <summary>
		/// Loads the scheme by InstallmentSchemeKey, with its group and plans; no row gives NoDataFound.
		/// </summary>
		public Result LoadByKey()
		{
			Result l_oResult = Result.Success;

			try
			{
				DataTable l_dtRows = InstallmentsDatabase.Select(m_SELECT + " WHERE s.InstallmentSchemeKey = @p0", InstallmentSchemeKey);
				if (l_dtRows.Rows.Count > NullDefault.IntDefault)
				{
					Fill(l_dtRows.Rows[0]);
					l_oResult += LoadInstallmentPlans();
				}
				else
				{
					l_oResult += Result.NoDataFound;
				}
			}
			catch (Exception l_oException)
			{
				l_oResult += new Result(this, m_FAILEDOperation, ResultSeverity.Error, "Failed to load the installment scheme.", l_oException);
			}

			return l_oResult;
		}

		/// <summary>
		/// Loads the group of a new scheme by the key set on InstallmentGroup, so that its type is known.
		/// </summary>
		public Result LoadByID()
		{
			return m_oInstallmentGroup.LoadByKey();
		}

		/// <summary>
		/// Deletes the scheme with its plans and schedules.
		/// </summary>
		public Result Delete()
		{
			Result l_oResult = Result.Success;

			try
			{
				InstallmentsDatabase.Execute("DELETE FROM InstallmentScheme WHERE InstallmentSchemeKey = @p0", InstallmentSchemeKey);
			}
			catch (Exception l_oException)
			{
				l_oResult += new Result(this, m_FAILEDOperation, ResultSeverity.Error, "Failed to delete the installment scheme.", l_oException);
			}

			return l_oResult;
		}

		/// <summary>
		/// Counts the other schemes (key differs) that have the code, ignoring case.
		/// </summary>
		public Result GetSchemeCount(int p_iInstallmentSchemeKey, string p_sSchemeCode, out int p_iCount)
		{
			Result l_oResult = Result.Success;

			p_iCount = NullDefault.IntDefault;
			try
			{
				p_iCount = Converter.CastToInt(InstallmentsDatabase.Select("SELECT COUNT(*) FROM InstallmentScheme " +
																		   "WHERE InstallmentSchemeKey <> @p0 AND UPPER(SchemeCode) = UPPER(@p1)",
																		   p_iInstallmentSchemeKey, p_sSchemeCode).Rows[0][0]);
			}
			catch (Exception l_oException)
			{
				l_oResult += new Result(this, m_FAILEDOperation, ResultSeverity.Error, "Failed to count the installment schemes.", l_oException);
			}

			return l_oResult;
		}

		/// <summary>
		/// Saves the scheme ("INSERT" under InstallmentGroup, setting its key, or "UPDATE"), then each row of the plans
		/// table by its gcMode: "ADD" inserts the plan, "Update" updates it, "Delete" deletes it, "None" leaves it.
		/// All in one transaction.
		/// </summary>
		public Result SaveInstallmentScheme(string p_sMode, DataTable p_dtInstallmentPlans)
		{
			Result l_oResult = Result.Success;
			int l_iInstallmentSchemeKey = InstallmentSchemeKey;

			try
			{
				using (SqliteConnection l_oConnection = InstallmentsDatabase.Open())
				using (SqliteTransaction l_oTransaction = l_oConnection.BeginTransaction())
				{
					if (IsMode(p_sMode, "INSERT"))
					{
						l_iInstallmentSchemeKey = InstallmentsDatabase.Execute(l_oConnection,
															"INSERT INTO InstallmentScheme (InstallmentGroupKey, SchemeCode, Description, BillFrequency, NoOfInstallments) " +
															"VALUES (@p0, @p1, @p2, @p3, @p4); SELECT last_insert_rowid();",
															m_oInstallmentGroup.InstallmentGroupKey, SchemeCode, Description, BillFrequency, NoOfInstallments);
					}
					else if (IsMode(p_sMode, "UPDATE"))
					{
						InstallmentsDatabase.Execute(l_oConnection,
													 "UPDATE InstallmentScheme SET SchemeCode = @p1, Description = @p2, BillFrequency = @p3, NoOfInstallments = @p4 " +
													 "WHERE InstallmentSchemeKey = @p0",
													 l_iInstallmentSchemeKey, SchemeCode, Description, BillFrequency, NoOfInstallments);
					}

					if (p_dtInstallmentPlans != null)
					{
						foreach (DataRow l_drPlan in p_dtInstallmentPlans.Rows)
						{
							SaveInstallmentPlan(l_oConnection, l_iInstallmentSchemeKey, l_drPlan);
						}
					}

					l_oTransaction.Commit();
				}

				InstallmentSchemeKey = l_iInstallmentSchemeKey;
				m_oInstallmentPlans = null;
				m_oLoadedValues = Values();
			}
			catch (Exception l_oException)
			{
				l_oResult += new Result(this, m_FAILEDOperation, ResultSeverity.Error, "Failed to save the installment scheme.", l_oException);
			}

			return l_oResult;
		}
		#endregion

		#region Clear / IsDirty
		/// <summary>
		/// Empties the scheme. The group it belongs to stays.
		/// </summary>
		public Result Clear()
		{
			InstallmentSchemeKey = NullDefault.IntDefault;
			SchemeCode = NullDefault.StringDefault;
			Description = NullDefault.StringDefault;
			BillFrequency = FixedChargesFrequency.None;
			NoOfInstallments = NullDefault.IntDefault;
			m_oInstallmentPlans = null;
			m_oLoadedValues = Values();

			return Result.Success;
		}

		/// <summary>
		/// True when the property's value differs from its value when the scheme was last loaded, saved or cleared.
		/// </summary>
		public bool IsDirty(string p_sPropertyName)
		{
			int l_iIndex = Array.IndexOf(m_DIRTYProperties, p_sPropertyName);

			return l_iIndex >= NullDefault.IntDefault && !object.Equals(Values()[l_iIndex], m_oLoadedValues[l_iIndex]);
		}
		#endregion

		#region Internal / Private Methods
		/// <summary>
		/// Fills the scheme and its group from a row of m_SELECT (or of a select that joins it); the plans load on first use.
		/// </summary>
		internal void Fill(DataRow p_drRow)
		{
			InstallmentSchemeKey = Converter.CastToInt(p_drRow["InstallmentSchemeKey"]);
			SchemeCode = Converter.CastToString(p_drRow["SchemeCode"]);
			Description = Converter.CastToString(p_drRow["SchemeDescription"]);
			BillFrequency = (FixedChargesFrequency)Converter.CastToInt(p_drRow["BillFrequency"]);
			NoOfInstallments = Converter.CastToInt(p_drRow["NoOfInstallments"]);
			m_oInstallmentGroup = new InstallmentGroup();
			m_oInstallmentGroup.Fill(p_drRow);
			m_oInstallmentPlans = null;
			m_oLoadedValues = Values();
		}

		private object[] Values()
		{
			return new object[] { SchemeCode, Description, BillFrequency, NoOfInstallments };
		}

		private Result LoadInstallmentPlans()
		{
			m_oInstallmentPlans = new InstallmentPlanCollection();
			m_oInstallmentPlans.InstallmentScheme = InstallmentSchemeKey;

			return InstallmentSchemeKey > NullDefault.IntDefault ? m_oInstallmentPlans.Load() : Result.Success;
		}

		private static bool IsMode(object p_oMode, string p_sMode)
		{
			return string.Equals(Converter.CastToString(p_oMode), p_sMode, StringComparison.OrdinalIgnoreCase);
		}

		private static void SaveInstallmentPlan(SqliteConnection p_oConnection, int p_iInstallmentSchemeKey, DataRow p_drPlan)
		{
			object l_oMode = p_drPlan["gcMode"];

			// A plan added and then updated before the scheme is saved has no key yet: it is inserted.
			if (IsMode(l_oMode, "ADD") || (IsMode(l_oMode, "UPDATE") && Converter.CastToInt(p_drPlan["gcInstallmentPlanKey"]) == NullDefault.IntDefault))
			{
				InstallmentsDatabase.Execute(p_oConnection,
											 "INSERT INTO InstallmentPlan (InstallmentSchemeKey, PlanCode, Description, BillingCycle, AccountClass) " +
											 "VALUES (@p0, @p1, @p2, @p3, @p4)",
											 p_iInstallmentSchemeKey,
											 Converter.CastToString(p_drPlan["gcPlanCode"]),
											 Converter.CastToString(p_drPlan["gcPlanDescription"]),
											 Converter.CastToString(p_drPlan["gcBillingCycle"]),
											 Converter.CastToString(p_drPlan["gcAccountClass"]));
			}
			else if (IsMode(l_oMode, "UPDATE"))
			{
				InstallmentsDatabase.Execute(p_oConnection,
											 "UPDATE InstallmentPlan SET PlanCode = @p1, Description = @p2, BillingCycle = @p3, AccountClass = @p4 " +
											 "WHERE InstallmentPlanKey = @p0",
											 Converter.CastToInt(p_drPlan["gcInstallmentPlanKey"]),
											 Converter.CastToString(p_drPlan["gcPlanCode"]),
											 Converter.CastToString(p_drPlan["gcPlanDescription"]),
											 Converter.CastToString(p_drPlan["gcBillingCycle"]),
											 Converter.CastToString(p_drPlan["gcAccountClass"]));
			}
			else if (IsMode(l_oMode, "DELETE"))
			{
				InstallmentsDatabase.Execute(p_oConnection, "DELETE FROM InstallmentPlan WHERE InstallmentPlanKey = @p0",
											 Converter.CastToInt(p_drPlan["gcInstallmentPlanKey"]));
			}
		}
		#endregion
	}

	/// <summary>
	/// A list of installment schemes, ordered by key; each knows its group and its plans.
	/// </summary>
	public class InstallmentSchemeCollection : InstallmentCollection, IInstallmentSchemeCollection
	{
		#region Constants
		private const long m_FAILEDSave = 2L;
		#endregion

		#region Properties
		/// <summary>
		/// Key of the group whose schemes Load() loads (all schemes when not set).
		/// </summary>
		public int InstallmentGroup { get; set; }
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public InstallmentSchemeCollection() : base("Failed to load the installment schemes.")
		{
		}
		#endregion

		#region Load / Save
		/// <summary>
		/// Loads the schemes of the group set in InstallmentGroup.
		/// </summary>
		public Result Load()
		{
			return InstallmentGroup > NullDefault.IntDefault ? LoadInstallmentScheme(InstallmentGroup) : LoadWhere(NullDefault.StringDefault);
		}

		/// <summary>
		/// Loads the schemes of a group.
		/// </summary>
		public Result LoadInstallmentScheme(int p_iInstallmentGroupKey)
		{
			return LoadWhere(" WHERE s.InstallmentGroupKey = @p0", p_iInstallmentGroupKey);
		}

		/// <summary>
		/// Loads the schemes whose code or description contains the keyword, ignoring case.
		/// </summary>
		public Result SearchInstallmentScheme(string p_sKeyword)
		{
			return LoadWhere(" WHERE instr(UPPER(s.SchemeCode), UPPER(@p0)) > 0 OR instr(UPPER(s.Description), UPPER(@p0)) > 0", p_sKeyword);
		}

		/// <summary>
		/// Saves the issue dates of every schedule row whose gcBill1 is set: bill i under gcBillIssuedateKey{i},
		/// installment j (from 2) of bill i under gcInstallmentIssuedateKey{i}{j}; a key above 0 is updated, an empty one inserted.
		/// All in one transaction.
		/// </summary>
		public Result SaveInstallmentSchedule(DataTable p_dtInstallmentSchedule)
		{
			Result l_oResult = Result.Success;

			try
			{
				using (SqliteConnection l_oConnection = InstallmentsDatabase.Open())
				using (SqliteTransaction l_oTransaction = l_oConnection.BeginTransaction())
				{
					foreach (DataRow l_drSchedule in p_dtInstallmentSchedule.Rows)
					{
						if (l_drSchedule["gcBill1"] != DBNull.Value)
						{
							int l_iInstallmentPlanKey = Converter.CastToInt(l_drSchedule["gcPlanKey"]);

							for (int l_iBill = 1; l_iBill <= Converter.CastToInt(l_drSchedule["gcNoOfBills"]); l_iBill++)
							{
								SaveIssueDate(l_oConnection, l_iInstallmentPlanKey, l_iBill, 1,
											  l_drSchedule["gcBill" + l_iBill], l_drSchedule["gcBillIssuedateKey" + l_iBill]);

								for (int l_iInstallment = 2; l_iInstallment <= Converter.CastToInt(l_drSchedule["gcNoOfInstallments"]); l_iInstallment++)
								{
									SaveIssueDate(l_oConnection, l_iInstallmentPlanKey, l_iBill, l_iInstallment,
												  l_drSchedule["gcInstallment" + l_iBill + l_iInstallment],
												  l_drSchedule["gcInstallmentIssuedateKey" + l_iBill + l_iInstallment]);
								}
							}
						}
					}

					l_oTransaction.Commit();
				}
			}
			catch (Exception l_oException)
			{
				l_oResult += new Result(this, m_FAILEDSave, ResultSeverity.Error, "Failed to save the installment schedule.", l_oException);
			}

			return l_oResult;
		}
		#endregion

		#region Private Methods
		private Result LoadWhere(string p_sWhere, params object[] p_oValues)
		{
			return LoadRows(InstallmentScheme.m_SELECT + p_sWhere + " ORDER BY s.InstallmentSchemeKey", l_drRow =>
			{
				InstallmentScheme l_oInstallmentScheme = new InstallmentScheme();
				l_oInstallmentScheme.Fill(l_drRow);
				return l_oInstallmentScheme;
			}, p_oValues);
		}

		private static void SaveIssueDate(SqliteConnection p_oConnection, int p_iInstallmentPlanKey, int p_iBillSequence, int p_iInstallmentSequence,
										  object p_oIssueDate, object p_oScheduleKey)
		{
			string l_sIssueDate = InstallmentsDatabase.ToDateText(Convert.ToDateTime(p_oIssueDate));
			int l_iScheduleKey = Converter.CastToInt(p_oScheduleKey);

			if (l_iScheduleKey > NullDefault.IntDefault)
			{
				InstallmentsDatabase.Execute(p_oConnection,
											 "UPDATE InstallmentPlanBillSchedule SET InstallmentPlanKey = @p1, BillSequence = @p2, InstallmentSequence = @p3, IssueDate = @p4 " +
											 "WHERE InstallmentPlanBillScheduleKey = @p0",
											 l_iScheduleKey, p_iInstallmentPlanKey, p_iBillSequence, p_iInstallmentSequence, l_sIssueDate);
			}
			else
			{
				InstallmentsDatabase.Execute(p_oConnection,
											 "INSERT INTO InstallmentPlanBillSchedule (InstallmentPlanKey, BillSequence, InstallmentSequence, IssueDate) " +
											 "VALUES (@p0, @p1, @p2, @p3)",
											 p_iInstallmentPlanKey, p_iBillSequence, p_iInstallmentSequence, l_sIssueDate);
			}
		}
		#endregion
	}
}
