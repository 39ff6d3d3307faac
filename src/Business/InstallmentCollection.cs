namespace Welririx.Billing
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using Welririx.Core;

	/// <summary>
	/// A list of installment items, in the order they were loaded.
	/// </summary>
	public abstract class InstallmentCollection : IEnumerable
	{
		#region Constants
		private const long m_FAILEDLoad = 1L;
		#endregion

		#region Member Variables
		private readonly List<object> m_Items = new List<object>();
		private readonly string m_sLoadFailed;
		#endregion

		#region Properties
		/// <summary>
		/// Number of items.
		/// </summary>
		public int Count { get { return m_Items.Count; } }
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor; the message is the one of a failed load.
		/// </summary>
		protected InstallmentCollection(string p_sLoadFailed)
		{
			m_sLoadFailed = p_sLoadFailed;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Empties the list.
		/// </summary>
		public Result Clear()
		{
			m_Items.Clear();

			return Result.Success;
		}

		/// <summary>
		/// Enumerates the items.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Replaces the items with one made from each row the query selects; the values bind to @p0, @p1, ...
		/// </summary>
		protected Result LoadRows(string p_sSql, Func<DataRow, object> p_fItem, params object[] p_oValues)
		{
			Result l_oResult = Result.Success;

			m_Items.Clear();
			try
			{
				foreach (DataRow l_drRow in InstallmentsDatabase.Select(p_sSql, p_oValues).Rows)
				{
					m_Items.Add(p_fItem(l_drRow));
				}
			}
			catch (Exception l_oException)
			{
				l_oResult += new Result(this, m_FAILEDLoad, ResultSeverity.Error, m_sLoadFailed, l_oException);
			}

			return l_oResult;
		}
		#endregion
	}
}
