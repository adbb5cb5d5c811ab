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
	/// A Banking Return Section.
	/// </summary>
	[DebuggerDisplay("Count={Count}")]
	public class BankingReturnSectionLines : IEnumerable<BankingReturnSectionLine>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public BankingReturnSectionLines()
		{
			// Set all attributes to read-only by default.
			this.countTotal.ReadOnly =
			this.amountTotal.ReadOnly = true;
		}

		/// <summary>
		/// Construct a Banking Return Section from the result of a database query.
		/// </summary>
		/// <param name = "dataTable">The dataTable.</param>
		public BankingReturnSectionLines(DataTable dataTable)
		{
			// A null table is rejected. An empty table gives a section with no lines, whose totals
			// are 0.
			if (dataTable == null)
				throw new ArgumentNullException("dataTable");

			// Populate the Lines.
			list = new List<BankingReturnSectionLine>(dataTable.Rows.Count);
			foreach (DataRow dataRow in dataTable.Rows)
				list.Add(new BankingReturnSectionLine(dataRow));
		}

		// Internal implementation.
		private List<BankingReturnSectionLine> list = new List<BankingReturnSectionLine>();

		// Attributes.
		protected readonly IntegerAttribute countTotal = new IntegerAttribute(0, InformationDomainEnum.DBOutlookConsole);
		/// <summary>
		/// The totals attributes are only ever written by the getters below, from the current
		/// lines.
		/// </summary>
		protected readonly DoubleAttribute amountTotal = new DoubleAttribute(0, 2, InformationDomainEnum.DBOutlookConsole);

		#region Public Properties

		/// <summary>
		/// Return the number of lines.
		/// </summary>
		public int Count
		{
			get { return list.Count; }
		}

		/// <summary>
		/// Get the Count Total attribute.
		/// </summary>
		public IntegerAttribute CountTotalAttribute
		{
			get
			{
				// The total is recomputed on every read and written into the shared countTotal
				// attribute, so it always reflects the current lines and marks that attribute as
				// changed.
				int total = 0;
				foreach (BankingReturnSectionLine line in this)
					total += line.Count;
				countTotal.Value = total;
				return countTotal;
			}
		}

		/// <summary>
		/// Get the Amount Total attribute.
		/// </summary>
		public DoubleAttribute AmountTotalAttribute
		{
			get
			{
				// Summed as a double, so totals across many lines may show small floating point
				// drift. For example, 0.10 + 0.20 yields 0.30000000000000004 before the 2 decimal
				// place rule is applied.
				double total = 0;
				foreach (BankingReturnSectionLine line in this)
					total += line.Amount;
				amountTotal.Value = total;
				return amountTotal;
			}
		}

		#endregion

		#region IEnumerable<BankingReturnSectionLine> Members

		/// <summary>
		/// Return an enumerator over the lines.
		/// </summary>
		/// <returns>The enumerator.</returns>
		public IEnumerator<BankingReturnSectionLine> GetEnumerator()
		{
			return list.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Return an enumerator over the lines.
		/// </summary>
		/// <returns>The enumerator.</returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return list.GetEnumerator();
		}

		#endregion
	}
}
