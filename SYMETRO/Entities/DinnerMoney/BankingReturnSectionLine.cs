using System;
using System.Data;
using System.Diagnostics;

/// <using>
using SYMETRO.Entities;
/// </using>

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// A Banking Return Section Line.
	/// </summary>
	[DebuggerDisplay("description={description}, count={count}, amount={amount}")]
	public class BankingReturnSectionLine
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public BankingReturnSectionLine()
		{
			// Set all attributes to read-only by default.
			this.description.ReadOnly =
			this.count.ReadOnly =
			this.amount.ReadOnly = true;
			// Amounts are rounded or shown to 2 decimal places, as currency values.
			amount.DecimalPlaces = 2;
		}

		/// <summary>
		/// Construct a Banking Return Section Line from the result of a database query.
		/// </summary>
		/// <param name = "dataRow">The dataRow.</param>
		public BankingReturnSectionLine(DataRow dataRow)
			: this()
		{
			// A null row is rejected before any binding is attempted.
			if (dataRow == null)
				throw new ArgumentNullException("dataRow");

			// Populate the attributes.
			SqlBinding.BindAttribute(dataRow, "description", description);
			SqlBinding.BindAttribute(dataRow, "count", count);
			SqlBinding.BindAttribute(dataRow, "amount", amount);
		}

		// Attributes.
		protected readonly StringAttribute description = new StringAttribute(InformationDomainEnum.DBOutlookConsole);
		/// <summary>
		/// A count must be at least 0.
		/// </summary>
		protected readonly IntegerAttribute count = new IntegerAttribute(0, InformationDomainEnum.DBOutlookConsole);
		protected readonly DoubleAttribute amount = new DoubleAttribute(InformationDomainEnum.DBOutlookConsole);

		#region Public Properties

		/// <summary>
		/// Get the Description attribute.
		/// </summary>
		public StringAttribute DescriptionAttribute
		{
			get { return description; }
		}

		/// <summary>
		/// Get the Count attribute.
		/// </summary>
		public IntegerAttribute CountAttribute
		{
			get { return count; }
		}

		/// <summary>
		/// Get the Amount attribute.
		/// </summary>
		public DoubleAttribute AmountAttribute
		{
			get { return amount; }
		}

		/// <summary>
		/// Get the Description.
		/// </summary>
		public string Description
		{
			get { return description.Value; }
		}

		/// <summary>
		/// Get the Count.
		/// </summary>
		public int Count
		{
			get { return count.Value; }
		}

		/// <summary>
		/// Get the Amount.
		/// </summary>
		public double Amount
		{
			get { return amount.Value; }
		}

		#endregion
	}
}
