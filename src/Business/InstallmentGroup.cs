namespace Welririx.Billing
{
	using System;
	using System.Collections;
	using System.Data;
	using Welririx.Core;

	/// <summary>
	/// An installment group, stored in the table InstallmentGroup.
	/// </summary>
	public class InstallmentGroup : IInstallmentGroup
	{
		#region Constants
		/// <summary>
		/// The select of groups; the description is read as GroupDescription.
		/// </summary>
		internal const string m_SELECT = "SELECT g.InstallmentGroupKey, g.GroupCode, g.Description AS GroupDescription, g.GroupType, g.DefaultGroupFlag " +
										 "FROM InstallmentGroup g";

		private const long m_FAILEDOperation = 1L;

		// The properties that IsDirty tells about, in the order of Values().
		private static readonly string[] m_DIRTYProperties = { "GroupCode", "Description", "GroupType", "DefaultGroupFlag" };
		#endregion

		#region Member Variables
		private object[] m_oLoadedValues;
		private InstallmentSchemeCollection m_oInstallmentSchemes;
		#endregion

		#region Properties
		/// <summary>
		/// Key of the group.
		/// </summary>
		public int InstallmentGroupKey { get; set; }

		/// <summary>
		/// Code (name) of the group.
		/// </summary>
		public string GroupCode { get; set; }

		/// <summary>
		/// Description of the group.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Type of the group.
		/// </summary>
		public GroupType GroupType { get; set; }

		/// <summary>
		/// True for the default group.
		/// </summary>
		public bool DefaultGroupFlag { get; set; }

		/// <summary>
		/// The schemes of the group; loaded with the group, or on first use.
		/// </summary>
		public IInstallmentSchemeCollection InstallmentSchemes
		{
			get
			{
				if (m_oInstallmentSchemes == null)
				{
					LoadInstallmentSchemes();
				}
				return m_oInstallmentSchemes;
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public InstallmentGroup()
		{
			Clear();
		}
		#endregion

		#region Load / Save
		/// <summary>
		/// Loads the group by InstallmentGroupKey, with its schemes; no row gives NoDataFound.
		/// </summary>
		public Result LoadByKey()
		{
			Result l_oResult = Result.Success;

			try
			{
				DataTable l_dtRows = InstallmentsDatabase.Select(m_SELECT + " WHERE g.InstallmentGroupKey = @p0", InstallmentGroupKey);
				if (l_dtRows.Rows.Count > NullDefault.IntDefault)
				{
					Fill(l_dtRows.Rows[0]);
					l_oResult += LoadInstallmentSchemes();
				}
				else
				{
					l_oResult += Result.NoDataFound;
				}
			}
			catch (Exception l_oException)
			{
				l_oResult += new Result(this, m_FAILEDOperation, ResultSeverity.Error, "Failed to load the installment group.", l_oException);
			}

			return l_oResult;
		}

		/// <summary>
		/// Inserts the group and sets its key.
		/// </summary>
		public Result Add()
		{
			Result l_oResult = Result.Success;

			try
			{
				InstallmentGroupKey = InstallmentsDatabase.Execute("INSERT INTO InstallmentGroup (GroupCode, Description, GroupType, DefaultGroupFlag) " +
																   "VALUES (@p0, @p1, @p2, @p3); SELECT last_insert_rowid();",
																   GroupCode, Description, GroupType, DefaultGroupFlag);
				m_oLoadedValues = Values();
			}
			catch (Exception l_oException)
			{
				l_oResult += new Result(this, m_FAILEDOperation, ResultSeverity.Error, "Failed to add the installment group.", l_oException);
			}

			return l_oResult;
		}

		/// <summary>
		/// Saves the group.
		/// </summary>
		public Result Update()
		{
			Result l_oResult = Result.Success;

			try
			{
				InstallmentsDatabase.Execute("UPDATE InstallmentGroup SET GroupCode = @p1, Description = @p2, GroupType = @p3, DefaultGroupFlag = @p4 " +
											 "WHERE InstallmentGroupKey = @p0",
											 InstallmentGroupKey, GroupCode, Description, GroupType, DefaultGroupFlag);
				m_oLoadedValues = Values();
			}
			catch (Exception l_oException)
			{
				l_oResult += new Result(this, m_FAILEDOperation, ResultSeverity.Error, "Failed to update the installment group.", l_oException);
			}

			return l_oResult;
		}

		/// <summary>
		/// Deletes the group with its schemes, plans and schedules.
		/// </summary>
		public Result Delete()
		{
			Result l_oResult = Result.Success;

			try
			{
				InstallmentsDatabase.Execute("DELETE FROM InstallmentGroup WHERE InstallmentGroupKey = @p0", InstallmentGroupKey);
			}
			catch (Exception l_oException)
			{
				l_oResult += new Result(this, m_FAILEDOperation, ResultSeverity.Error, "Failed to delete the installment group.", l_oException);
			}

			return l_oResult;
		}

		/// <summary>
		/// Counts the other groups (key differs) that have the code, ignoring case.
		/// </summary>
		public Result GetGroupCount(int p_iInstallmentGroupKey, string p_sGroupCode, ref int p_iCount)
		{
			Result l_oResult = Result.Success;

			try
			{
				p_iCount = Converter.CastToInt(InstallmentsDatabase.Select("SELECT COUNT(*) FROM InstallmentGroup " +
																		   "WHERE InstallmentGroupKey <> @p0 AND UPPER(GroupCode) = UPPER(@p1)",
																		   p_iInstallmentGroupKey, p_sGroupCode).Rows[0][0]);
			}
			catch (Exception l_oException)
			{
				l_oResult += new Result(this, m_FAILEDOperation, ResultSeverity.Error, "Failed to count the installment groups.", l_oException);
			}

			return l_oResult;
		}
		#endregion

		#region Clear / IsDirty
		/// <summary>
		/// Empties the group.
		/// </summary>
		public Result Clear()
		{
			InstallmentGroupKey = NullDefault.IntDefault;
			GroupCode = NullDefault.StringDefault;
			Description = NullDefault.StringDefault;
			GroupType = GroupType.Percentage;
			DefaultGroupFlag = NullDefault.BoolDefault;
			m_oInstallmentSchemes = null;
			m_oLoadedValues = Values();

			return Result.Success;
		}

		/// <summary>
		/// True when the property's value differs from its value when the group was last loaded, saved or cleared.
		/// </summary>
		public bool IsDirty(string p_sPropertyName)
		{
			int l_iIndex = Array.IndexOf(m_DIRTYProperties, p_sPropertyName);

			return l_iIndex >= NullDefault.IntDefault && !object.Equals(Values()[l_iIndex], m_oLoadedValues[l_iIndex]);
		}
		#endregion

		#region Internal / Private Methods
		/// <summary>
		/// Fills the group from a row of m_SELECT (or of a select that joins it).
		/// </summary>
		internal void Fill(DataRow p_drRow)
		{
			InstallmentGroupKey = Converter.CastToInt(p_drRow["InstallmentGroupKey"]);
			GroupCode = Converter.CastToString(p_drRow["GroupCode"]);
			Description = Converter.CastToString(p_drRow["GroupDescription"]);
			GroupType = (GroupType)Converter.CastToInt(p_drRow["GroupType"]);
			DefaultGroupFlag = Converter.CastToInt(p_drRow["DefaultGroupFlag"]) != NullDefault.IntDefault;
			m_oInstallmentSchemes = null;
			m_oLoadedValues = Values();
		}

		private object[] Values()
		{
			return new object[] { GroupCode, Description, GroupType, DefaultGroupFlag };
		}

		private Result LoadInstallmentSchemes()
		{
			m_oInstallmentSchemes = new InstallmentSchemeCollection();

			return InstallmentGroupKey > NullDefault.IntDefault ? m_oInstallmentSchemes.LoadInstallmentScheme(InstallmentGroupKey) : Result.Success;
		}
		#endregion
	}

	/// <summary>
	/// A list of installment groups, ordered by key.
	/// </summary>
	public class InstallmentGroupCollection : InstallmentCollection, IInstallmentGroupCollection
	{
		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public InstallmentGroupCollection() : base("Failed to load the installment groups.")
		{
		}
		#endregion

		#region Load
		/// <summary>
		/// Loads all groups.
		/// </summary>
		public Result Load()
		{
			return LoadWhere(NullDefault.StringDefault);
		}

		/// <summary>
		/// Loads the groups whose code or description contains the keyword, ignoring case.
		/// </summary>
		public Result LoadInstallmentGroup(string p_sKeyword)
		{
			return LoadWhere(" WHERE instr(UPPER(g.GroupCode), UPPER(@p0)) > 0 OR instr(UPPER(g.Description), UPPER(@p0)) > 0", p_sKeyword);
		}

		/// <summary>
		/// Loads the groups of the given keys (ints).
		/// </summary>
		public Result LoadInstallmentGroup(ArrayList p_arrInstallmentGroupKeys)
		{
			string[] l_sParameters = new string[p_arrInstallmentGroupKeys.Count];
			object[] l_oKeys = new object[p_arrInstallmentGroupKeys.Count];

			for (int l_iKey = 0; l_iKey < l_oKeys.Length; l_iKey++)
			{
				l_sParameters[l_iKey] = "@p" + l_iKey;
				l_oKeys[l_iKey] = Converter.CastToInt(p_arrInstallmentGroupKeys[l_iKey]);
			}

			return LoadWhere(" WHERE g.InstallmentGroupKey IN (" + string.Join(", ", l_sParameters) + ")", l_oKeys);
		}
		#endregion

		#region Private Methods
		private Result LoadWhere(string p_sWhere, params object[] p_oValues)
		{
			return LoadRows(InstallmentGroup.m_SELECT + p_sWhere + " ORDER BY g.InstallmentGroupKey", l_drRow =>
			{
				InstallmentGroup l_oInstallmentGroup = new InstallmentGroup();
				l_oInstallmentGroup.Fill(l_drRow);
				return l_oInstallmentGroup;
			}, p_oValues);
		}
		#endregion
	}
}
