using System;
using System.Data;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;

/// <using>
using SYMETRO.Entities;
/// </using>

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// A collection of Banking Return Summaries.
	/// </summary>
	[DebuggerDisplay("Count={Count}")]
	public class BankingReturnSummarys : IEnumerable<BankingReturnSummary>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name = "dataTable">The data table.</param>
		public BankingReturnSummarys(DataTable dataTable)
		{
			// A null table is rejected. Each row is built into its own summary, and any row that
			// cannot be bound raises an error from that summary.
			if (dataTable == null)
				throw new ArgumentNullException("dataTable");

			// Populate banking return summaries.
			list = new List<BankingReturnSummary>(dataTable.Rows.Count); 
			foreach (DataRow dataRow in dataTable.Rows)
				list.Add(new BankingReturnSummary(dataRow));
		}

		// Internal implementation.
		private List<BankingReturnSummary> list = new List<BankingReturnSummary>();

		#region Public Properties

		/// <summary>
		/// Return the number of banking return summaries.
		/// </summary>
		public int Count
		{
			get { return list.Count; }
		}

		#endregion

		#region IEnumerable<BankingReturnSummary> Members

		/// <summary>
		/// Return an enumerator over the banking return summaries.
		/// </summary>
		/// <returns>The enumerator.</returns>
		public IEnumerator<BankingReturnSummary> GetEnumerator()
		{
			return list.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Return an enumerator over the banking return summaries.
		/// </summary>
		/// <returns>The enumerator.</returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return list.GetEnumerator();
		}

		#endregion
	}
}
