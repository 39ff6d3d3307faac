namespace Welririx.Billing
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Globalization;
	using System.IO;
	using Mono.Data.Sqlite;
	using Welririx.Core;

	/// <summary>
	/// The SQLite database of the installments setup: the file named by the environment variable INSTALLMENTS_DB
	/// (default installments.db in the current folder), with the embedded schema Installments.sql.
	/// </summary>
	internal static class InstallmentsDatabase
	{
		#region Constants
		private const string m_DATABASEVariable		= "INSTALLMENTS_DB";
		private const string m_DATABASEDefault		= "installments.db";
		private const string m_SCHEMAResource		= "Installments.sql";
		private const string m_DATEFormat			= "yyyy-MM-dd";
		#endregion

		#region Member Variables
		// Full paths of the files whose schema was applied in this process.
		private static readonly HashSet<string> m_Prepared = new HashSet<string>(StringComparer.Ordinal);
		#endregion

		#region Open
		/// <summary>
		/// Opens a connection with foreign keys on; applies the schema the first time the file is opened.
		/// </summary>
		internal static SqliteConnection Open()
		{
			string l_sFile = Environment.GetEnvironmentVariable(m_DATABASEVariable);
			string l_sPath = Path.GetFullPath(string.IsNullOrEmpty(l_sFile) ? m_DATABASEDefault : l_sFile);
			bool l_bNewFile = !File.Exists(l_sPath);

			SqliteConnection l_oConnection = new SqliteConnection("Data Source=" + l_sPath);
			try
			{
				l_oConnection.Open();
				Execute(l_oConnection, "PRAGMA foreign_keys = ON");

				lock (m_Prepared)
				{
					if (l_bNewFile || !m_Prepared.Contains(l_sPath))
					{
						using (StreamReader l_oReader = new StreamReader(typeof(InstallmentsDatabase).Assembly.GetManifestResourceStream(m_SCHEMAResource)))
						{
							Execute(l_oConnection, l_oReader.ReadToEnd());
						}
						m_Prepared.Add(l_sPath);
					}
				}
			}
			catch
			{
				l_oConnection.Dispose();
				throw;
			}
			return l_oConnection;
		}
		#endregion

		#region Select / Execute
		/// <summary>
		/// Runs a query on its own connection; the values bind to @p0, @p1, ...
		/// </summary>
		internal static DataTable Select(string p_sSql, params object[] p_oValues)
		{
			DataTable l_dtRows = new DataTable();
			l_dtRows.Locale = CultureInfo.InvariantCulture;

			using (SqliteConnection l_oConnection = Open())
			using (SqliteCommand l_oCommand = NewCommand(l_oConnection, p_sSql, p_oValues))
			using (SqliteDataReader l_oReader = l_oCommand.ExecuteReader())
			{
				for (int l_iColumn = 0; l_iColumn < l_oReader.FieldCount; l_iColumn++)
				{
					l_dtRows.Columns.Add(l_oReader.GetName(l_iColumn), typeof(object));
				}

				while (l_oReader.Read())
				{
					object[] l_oRow = new object[l_oReader.FieldCount];
					l_oReader.GetValues(l_oRow);
					l_dtRows.Rows.Add(l_oRow);
				}
			}
			return l_dtRows;
		}

		/// <summary>
		/// Runs a statement on its own connection and returns the first value it selects (0 when none).
		/// </summary>
		internal static int Execute(string p_sSql, params object[] p_oValues)
		{
			using (SqliteConnection l_oConnection = Open())
			{
				return Execute(l_oConnection, p_sSql, p_oValues);
			}
		}

		/// <summary>
		/// Runs a statement on the connection (and so in its transaction) and returns the first value
		/// it selects (0 when none): an insert that ends with "SELECT last_insert_rowid();" gives the new key.
		/// </summary>
		internal static int Execute(SqliteConnection p_oConnection, string p_sSql, params object[] p_oValues)
		{
			using (SqliteCommand l_oCommand = NewCommand(p_oConnection, p_sSql, p_oValues))
			{
				return Converter.CastToInt(l_oCommand.ExecuteScalar());
			}
		}

		private static SqliteCommand NewCommand(SqliteConnection p_oConnection, string p_sSql, object[] p_oValues)
		{
			SqliteCommand l_oCommand = p_oConnection.CreateCommand();
			l_oCommand.CommandText = p_sSql;
			for (int l_iValue = 0; l_iValue < p_oValues.Length; l_iValue++)
			{
				object l_oValue = p_oValues[l_iValue];
				if (l_oValue is Enum)
				{
					l_oValue = Convert.ToInt32(l_oValue);
				}
				else if (l_oValue is bool)
				{
					l_oValue = (bool)l_oValue ? 1 : 0;
				}
				l_oCommand.Parameters.AddWithValue("@p" + l_iValue, l_oValue ?? DBNull.Value);
			}
			return l_oCommand;
		}
		#endregion

		#region Dates
		/// <summary>
		/// A date as it is stored (yyyy-MM-dd).
		/// </summary>
		internal static string ToDateText(DateTime p_dDate)
		{
			return p_dDate.ToString(m_DATEFormat, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A stored date (yyyy-MM-dd).
		/// </summary>
		internal static DateTime ToDate(object p_oDateText)
		{
			return DateTime.ParseExact(Converter.CastToString(p_oDateText), m_DATEFormat, CultureInfo.InvariantCulture);
		}
		#endregion
	}
}
