using System;
using System.Data;
using System.Diagnostics;

/// <using>
using SYMETRO.Entities;
/// </using>

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// A Banking Return Summary.
	/// </summary>
	[DebuggerDisplay("BankingReturnID={bankingReturnID}, BankingReturnDate={bankingReturnDate}, BankNumber={bankNumber}, Reference={reference}, TotalBanked={totalBanked}")]
	public class BankingReturnSummary : IIDEntity
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public BankingReturnSummary()
		{
			// Set all attributes to read-only by default.
			this.bankingReturnID.ReadOnly =
			this.bankingReturnDate.ReadOnly =
			this.bankNumber.ReadOnly =
			this.reference.ReadOnly =
			this.cashAmountReceived.ReadOnly =
			this.cashAmountRefunded.ReadOnly =
			this.chequesAmountReceived.ReadOnly =
			this.adhocAmountReceived.ReadOnly =
			this.otherSalesAmountReceived.ReadOnly =
			this.totalBanked.ReadOnly = true;

			// Set specific field validation requirements.
			this.bankingReturnDate.Required = true;
			// The reference is optional. The amount fields are required but are only checked while
			// Valid temporarily lifts read-only in BankingReturn.
			this.reference.Required = false;
			this.cashAmountReceived.Required = true;
			this.cashAmountRefunded.Required = true;
			this.chequesAmountReceived.Required = true;
			this.adhocAmountReceived.Required = true;
			this.otherSalesAmountReceived.Required = true;

			// Default the ID for new Banking Returns.
			bankingReturnID.Value = -1;
		}

		/// <summary>
		/// Construct a Banking (Summary) from the result of a database query.
		/// </summary>
		/// <param name = "dataRow">The dataRow.</param>
		public BankingReturnSummary(DataRow dataRow)
			: this()
		{
			// Populate using the data.
			populate(dataRow);
		}

		// Attributes.
		protected readonly IntegerAttribute bankingReturnID = new IntegerAttribute(InformationDomainEnum.DBOutlookConsole);
		/// <summary>
		/// Every field is read-only by default, so edits go through the attribute objects or the
		/// BankingReturnDate setter.
		/// </summary>
		protected readonly IntegerAttribute bankNumber = new IntegerAttribute(InformationDomainEnum.DBOutlookConsole);
		protected readonly DateAttribute bankingReturnDate = new DateAttribute(Entities.Cache.DBMinDate, Entities.Cache.DBMaxDate, InformationDomainEnum.DBOutlookConsole);
		protected readonly StringAttribute reference = new StringAttribute(0, 30, InformationDomainEnum.DBOutlookConsole);
		/// <summary>
		/// Received amounts run from 0 to 999999.99, and the refund amount runs from -999999.99 to
		/// 0. Refunds are stored as negative values so that they can simply be added into the
		/// total.
		/// </summary>
		protected readonly DoubleAttribute cashAmountReceived = new DoubleAttribute(0, 999999.99, 2, InformationDomainEnum.DBOutlookConsole);
		protected readonly DoubleAttribute cashAmountRefunded = new DoubleAttribute(-999999.99, 0, 2, InformationDomainEnum.DBOutlookConsole);
		protected readonly DoubleAttribute chequesAmountReceived = new DoubleAttribute(0, 999999.99, 2, InformationDomainEnum.DBOutlookConsole);
		/// <summary>
		/// Ad hoc amounts, other sales amounts and the total may be negative.
		/// </summary>
		protected readonly DoubleAttribute adhocAmountReceived = new DoubleAttribute(-999999.99, 999999.99, 2, InformationDomainEnum.DBOutlookConsole);
		protected readonly DoubleAttribute otherSalesAmountReceived = new DoubleAttribute(-999999.99, 999999.99, 2, InformationDomainEnum.DBOutlookConsole);
		protected readonly DoubleAttribute totalBanked = new DoubleAttribute(-999999.99, 999999.99, 2, InformationDomainEnum.DBOutlookConsole);

		#region Public Properties

		/// <summary>
		/// Get the Banking Return ID attribute.
		/// </summary>
		public IntegerAttribute BankingReturnIDAttribute
		{
			get { return bankingReturnID; }
		}

		/// <summary>
		/// Get the Bank Number attribute.
		/// </summary>
		public IntegerAttribute BankNumberAttribute
		{
			get { return bankNumber; }
		}

		/// <summary>
		/// Get the Banking Return Date attribute.
		/// </summary>
		public DateAttribute BankingReturnDateAttribute
		{
			get { return bankingReturnDate; }
		}

		/// <summary>
		/// Get the Reference attribute.
		/// </summary>
		public StringAttribute ReferenceAttribute
		{
			get { return reference; }
		}

		/// <summary>
		/// Get the Cash Amount Received attribute.
		/// </summary>
		public DoubleAttribute CashAmountReceivedAttribute
		{
			get { return cashAmountReceived; }
		}

		/// <summary>
		/// Get the Cash Amount Refunded attribute.
		/// </summary>
		public DoubleAttribute CashAmountRefundedAttribute
		{
			get { return cashAmountRefunded; }
		}

		/// <summary>
		/// Get the Cheques Amount Received attribute.
		/// </summary>
		public DoubleAttribute ChequesAmountReceivedAttribute
		{
			get { return chequesAmountReceived; }
		}

		/// <summary>
		/// Get the Adhoc Amount Received attribute.
		/// </summary>
		public DoubleAttribute AdhocAmountReceivedAttribute
		{
			get { return adhocAmountReceived; }
		}

		/// <summary>
		/// Get the Other Sales Amount Received attribute.
		/// </summary>
		public DoubleAttribute OtherSalesAmountReceivedAttribute
		{
			get { return otherSalesAmountReceived; }
		}

		/// <summary>
		/// Get the Total Banked attribute.
		/// </summary>
		public DoubleAttribute TotalBankedAttribute
		{
			get { return totalBanked; }
		}

		/// <summary>
		/// Get the Banking Return ID.
		/// </summary>
		public int BankingReturnID
		{
			get { return bankingReturnID.Value; }
		}

		/// <summary>
		/// Get the Bank Number.
		/// </summary>
		public int BankNumber
		{
			get { return bankNumber.Value; }
		}

		/// <summary>
		/// Get the Banking Return Date.
		/// </summary>
		public DateTime BankingReturnDate
		{
			get { return bankingReturnDate.Value; }
			// This is the only writable property on the summary.
			set { bankingReturnDate.Value = value; }
		}

		/// <summary>
		/// Get the Reference.
		/// </summary>
		public string Reference
		{
			get { return reference.Value; }
		}

		/// <summary>
		/// Get the Cash Amount Received.
		/// </summary>
		public double CashAmountReceived
		{
			get { return cashAmountReceived.Value; }
		}

		/// <summary>
		/// Get the Cash Amount Refunded.
		/// </summary>
		public double CashAmountRefunded
		{
			get { return cashAmountRefunded.Value; }
		}

		/// <summary>
		/// Get the Cheques Amount Received.
		/// </summary>
		public double ChequesAmountReceived
		{
			get { return chequesAmountReceived.Value; }
		}

		/// <summary>
		/// Get the Adhoc Amount Received.
		/// </summary>
		public double AdhocAmountReceived
		{
			get { return adhocAmountReceived.Value; }
		}

		/// <summary>
		/// Get the Other Sales Amount Received.
		/// </summary>
		public double OtherSalesAmountReceived
		{
			get { return otherSalesAmountReceived.Value; }
		}

		/// <summary>
		/// Get the Total Banked.
		/// </summary>
		public double TotalBanked
		{
			get { return totalBanked.Value; }
		}

		#endregion

		#region Utilities

		/// <summary>
		/// Populate.
		/// </summary>
		/// <param name = "dataRow">The dataRow</param>
		protected void populate(DataRow dataRow)
		{
			// Binding requires a row, so a null row fails here rather than inside the binder.
			if (dataRow == null)
				throw new ArgumentNullException("dataRow");

			// Populate the attributes.
			SqlBinding.BindAttribute(dataRow, "banking_return_id", bankingReturnID);
			SqlBinding.BindAttribute(dataRow, "banking_return_date", bankingReturnDate);
			SqlBinding.BindAttribute(dataRow, "bank_number", bankNumber);
			SqlBinding.BindAttribute(dataRow, "reference", reference);
			SqlBinding.BindAttribute(dataRow, "cash_amount_received", cashAmountReceived);
			SqlBinding.BindAttribute(dataRow, "cash_amount_refunded", cashAmountRefunded);
			SqlBinding.BindAttribute(dataRow, "cheques_amount_received", chequesAmountReceived);
			SqlBinding.BindAttribute(dataRow, "adhoc_amount_received", adhocAmountReceived);
			SqlBinding.BindAttribute(dataRow, "other_sales_amount_received", otherSalesAmountReceived);
			// The total is the plain sum, with the refund already negative. For example, 100.00 +
			// (-10.00) + 50.00 + 5.00 + 0 gives 145.00. A null component counts as whatever its
			// Value returns.
			totalBanked.Value = CashAmountReceived + CashAmountRefunded + ChequesAmountReceived + AdhocAmountReceived + OtherSalesAmountReceived;
		}

		#endregion

		#region IIDEntity Members

		int IIDEntity.ID
		{
			get { return bankingReturnID.Value; }
			// Setting the ID through the interface is ignored, so the ID only ever changes through
			// binding or the constructor.
			set { ;}
		}

		string IIDEntity.Description
		{
			// The attribute objects are formatted directly, so the text depends on how those
			// attributes convert to strings.
			get { return string.Format("Bank Number {0} : Dated {1}", bankNumber, bankingReturnDate); }
		}

		#endregion
	}
}
