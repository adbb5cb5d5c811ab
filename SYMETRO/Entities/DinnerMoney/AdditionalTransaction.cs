/*
 * Models one additional transaction, such as a cash refund or balance transfer, as a set of typed
 * attribute objects plus a list of transaction lines. A new instance gets a temporary negative ID
 * and New status. One built from a DataRow is filled by Populate and marked Unchanged. Valid
 * checks every attribute and then the balance-transfer rule. BuildXMLForSaving writes one row
 * whose column order must match GetSaveXMLColumnNames, and BuildTransactionLinesSaveXML writes the
 * lines separately. Instances sort by date, then transaction number, then ID.
 */
using System;
using System.Data;


namespace SYMETRO.Entities.DinnerMoney
{
	public class AdditionalTransaction : IValidateable, IComparable<AdditionalTransaction>
	{
		public static readonly string ENTITY_NAME = Text.ReplaceTexts("Additional Transaction");
		/// <summary>
		/// Shared across all instances. nextNewID decrements it before returning, so successive new
		/// transactions get -1, -2, -3 and so on as temporary IDs.
		/// </summary>
		private static int lastNewID = 0;
		protected readonly IntegerAttribute financialTransactionID = new IntegerAttribute(InformationDomainEnum.DinnerMoney);
		protected readonly IntegerAttribute originalTransactionID = new IntegerAttribute(InformationDomainEnum.DinnerMoney);
		protected readonly IntegerAttribute transactionNumber = new IntegerAttribute(InformationDomainEnum.DinnerMoney);
		protected readonly IntegerAttribute originalTransactionNumber = new IntegerAttribute(InformationDomainEnum.DinnerMoney);
		protected readonly DateAttribute transactionDate = new DateAttribute(DateAttribute.DBMinDate, DateAttribute.DBMaxDate, InformationDomainEnum.DinnerMoney);
		/// <summary>
		/// The external reference and external ID are limited to 10 and 36 characters. Unlike the
		/// other fields, they use the read-only domain.
		/// </summary>
		protected readonly StringAttribute externalRef = new StringAttribute(0, 10, InformationDomainEnum.DinnerMoneyReadOnly);
		protected readonly StringAttribute externalID = new StringAttribute(0, 36, InformationDomainEnum.DinnerMoneyReadOnly);
		protected readonly EntityAttribute additionalTransactionType = new EntityAttribute(InformationDomainEnum.DinnerMoney, new AbstractCollectionReference(Cache.GetAdditionalTransactionTypes));
		/// <summary>
		/// Holds amounts from -999999.99 to 999999.99 with two decimal places.
		/// </summary>
		protected readonly DoubleAttribute transactionAmount = new DoubleAttribute(-999999.99, 999999.99, 2, InformationDomainEnum.DinnerMoney);
		protected readonly StringAttribute reason = new StringAttribute(1, 100, InformationDomainEnum.DinnerMoney);
		protected readonly BoolAttribute reversed = new BoolAttribute(InformationDomainEnum.DinnerMoney, false);
		/// <summary>
		/// Set only by Populate or Assign. When it holds a value, the transaction counts as Banked.
		/// </summary>
		protected readonly IntegerAttribute bankingReturnID = new IntegerAttribute(InformationDomainEnum.DinnerMoney);
		protected TransactionLines transactionLines = new TransactionLines();
		protected StatusEnum status = StatusEnum.Unchanged;
		private double maxTransactionAmount = double.MaxValue; // There shouldn't be a limit on additional transactions

		public ValidationErrors ValidationErrors = new ValidationErrors();

		private static int nextNewID
		{
			get { return --lastNewID; }
		}

		public AdditionalTransaction()
		{
			financialTransactionID.Required = true;
			// The transaction number is given by the server when the transaction is saved, so a new
			// transaction has none yet.
			transactionDate.Required = true;
			transactionAmount.Required = true;
			reason.Required = true;
			additionalTransactionType.Required = true;
			reason.ValidationDelegate = new Valid(reason_ValidationDelegate);

			status = StatusEnum.New;
			// Clearing the change flag right after setting the temporary ID keeps that assignment
			// from counting as a user change.
			financialTransactionID.Value = nextNewID;
			financialTransactionID.ClearChangeFlag();
		}

		/// <summary>
		/// Runs the default constructor first, so the required flags, the reason check and a
		/// temporary ID are in place before Populate binds the stored columns over them.
		/// </summary>
		public AdditionalTransaction(DataRow dataRow, DataRelation dataRelation)
			: this()
		{
			if (dataRow == null)
			{
				throw new ArgumentNullException("dataRow");
			}
			if (dataRelation == null)
			{
				throw new ArgumentNullException("dataRelation");
			}

			Populate(dataRow, dataRelation);
		}

		private bool reason_ValidationDelegate()
		{
			return Validation.StringRequired(reason);
		}

		#region Properties

		public IntegerAttribute FinancialTransactionIDAttribute
		{
			get { return financialTransactionID; }
		}

		public IntegerAttribute OriginalTransactionIDAttribute
		{
			get { return originalTransactionID; }
		}

		public IntegerAttribute TransactionNumberAttribute
		{
			get { return transactionNumber; }
		}

		public IntegerAttribute OriginalTransactionNumberAttribute
		{
			get { return originalTransactionNumber; }
		}

		public DateAttribute TransactionDateAttribute
		{
			get { return transactionDate; }
		}

		public StringAttribute ExternalRefAttribute
		{
			get { return externalRef; }
		}

		public StringAttribute ExternalIDAttribute
		{
			get { return externalID; }
		}

		public EntityAttribute AdditionalTransactionTypeAttribute
		{
			get { return additionalTransactionType; }
		}

		public DoubleAttribute TransactionAmountAttribute
		{
			get { return transactionAmount; }
		}

		public StringAttribute ReasonAttribute
		{
			get { return reason; }
		}

		public BoolAttribute ReversedAttribute
		{
			get { return reversed; }
		}

		/// <summary>
		/// Cash refunds report Reversed, Banked or Unbanked, and every other type reports Reversed
		/// or Created. In both cases Reversed wins, so a reversed refund that was banked still
		/// shows Reversed.
		/// </summary>
		public string TransactionStatus {
			get {
				string status = string.Empty;
				if (AdditionalTransactionType == Cache.AdditionalTransactionTypeCashRefund)
				{
					if (reversed.Value)
						status = "Reversed";
					else if (Banked)
						status = "Banked";
					else
						status = "Unbanked";
				}
				else
				{
					if (reversed.Value)
						status = "Reversed";
					else
						status = "Created";
				}

				return status;
			}
		}

		public int FinancialTransactionID
		{
			get { return financialTransactionID.Value; }
		}

		public int OriginalTransactionID
		{
			get { return originalTransactionID.Value; }
			set { originalTransactionID.Value = value; }
		}

		// This transaction number is not unique between financial transactions, it is unique between financial, ie purchase
		// meal card, transactions, and additional transactions, ie cash refunds, stock returns etc
		public int TransactionNumber
		{
			get { return transactionNumber.Value; }
		}

		public int OriginalTransactionNumber {
			get { return originalTransactionNumber.Value; }
			set { originalTransactionNumber.Value = value; }
		}

		public DateTime TransactionDate
		{
			get { return transactionDate.Value; }
			set { transactionDate.Value = value; }
		}

		public string ExternalRef
		{
			get { return externalRef.Value; }
			set { externalRef.Value = value; }
		}

		public string ExternalID
		{
			get { return externalID.Value; }
			set { externalID.Value = value; }
		}

		public AdditionalTransactionType AdditionalTransactionType
		{
			get { return additionalTransactionType.Value as AdditionalTransactionType; }
			set { additionalTransactionType.Value = value; }
		}

		public double TransactionAmount
		{
			get { return transactionAmount.Value; }
			set { transactionAmount.Value = value; }
		}

		public string Reason
		{
			get { return reason.Value; }
			set { reason.Value = value; }
		}

		public bool Reversed
		{
			get { return reversed.Value; }
			set { reversed.Value = value; }
		}

		// Access only
		public bool Banked {
			get {
				if (!bankingReturnID.IsNull) {
					return true;
				}

				return false;
			}
		}

		public TransactionLines TransactionLines
		{
			get { return transactionLines; }
			set { transactionLines = value; }
		}

		public StatusEnum Status
		{
			get { return status; }
			set { status = value; }
		}
		#endregion

		public double MaxTransactionAmount
		{
			get { return maxTransactionAmount; }
			set { maxTransactionAmount = value; }
		}

		/// <summary>
		/// Clears earlier errors, runs each attribute's own checks, then applies the
		/// balance-transfer rule. It returns true only when the error list ends up empty, and the
		/// errors stay in ValidationErrors for the caller to read.
		/// </summary>
		public bool Valid()
		{
			ValidationErrors.Clear();

			AbstractAttribute.Valid(this, ValidationErrors);

			if (AdditionalTransactionType == Cache.AdditionalTransactionTypeBalanceTransfer)
			{
				// A balance transfer needs exactly two lines. With any other count the message
				// reads "Transferee is required" after text replacement. When the count is right,
				// only the first line's amount is checked.
				if (transactionLines.Count != 2)
				{
					ValidationErrors.Add(
						new ValidationError(
						string.Format(VALIDATION_ERROR_MSG_NO_TRANSFEREE, Text.ReplaceTexts("Transferee")),
						string.Empty
						)
						);
				}
				else if (!transactionLines[0].LineAmountAttribute.Valid())
				{
					ValidationErrors.Add(
						new ValidationError(
						string.Format(transactionLines[0].LineAmountAttribute.ValidationFailureDescription, transactionLines[0].LineAmountAttribute.Description),
						""
						)
						);
				}
			}

			return ValidationErrors.Count == 0;
		}

		private const string VALIDATION_ERROR_MSG_NO_TRANSFEREE = "{0} is required";

		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// Status goes back to Unchanged whatever it was, so afterwards BuildXMLForSaving and
		/// BuildTransactionLinesSaveXML write nothing for this transaction.
		/// </summary>
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
			status = StatusEnum.Unchanged;
		}

		/// <summary>
		/// Lines are loaded through the relation before the columns are bound. Status ends as
		/// Unchanged, so a freshly loaded transaction is not written on save until its status is
		/// changed.
		/// </summary>
		public void Populate(DataRow dataRow, DataRelation dataRelation)
		{
			if (dataRow == null)
			{
				throw new ArgumentNullException("dataRow");
			}
			if (dataRelation == null)
			{
				throw new ArgumentNullException("dataRelation");
			}

			transactionLines.Populate(dataRow, dataRelation, InformationDomainEnum.DinnerMoney);

			SqlBinding.BindAttribute(dataRow, "financial_transaction_id", financialTransactionID);
			SqlBinding.BindAttribute(dataRow, "transaction_date", transactionDate);
			SqlBinding.BindAttribute(dataRow, "transaction_amount", transactionAmount);
			SqlBinding.BindAttribute(dataRow, "transaction_number", transactionNumber);
			SqlBinding.BindAttribute(dataRow, "external_ref", externalRef);
			SqlBinding.BindAttribute(dataRow, "external_id", externalID);
			SqlBinding.BindAttribute(dataRow, "additional_transaction_type_id", additionalTransactionType);
			SqlBinding.BindAttribute(dataRow, "banking_return_id", bankingReturnID);
			SqlBinding.BindAttribute(dataRow, "reversed", reversed);
			SqlBinding.BindAttribute(dataRow, "reason", reason);
			SqlBinding.BindAttribute(dataRow, "original_transaction_id", originalTransactionID);
			SqlBinding.BindAttribute(dataRow, "original_transaction_number", originalTransactionNumber);

			status = StatusEnum.Unchanged;
		}

		/// <summary>
		/// Copies each attribute's value and null flag, plus the status, from the other
		/// transaction. The type attribute copies only its value, and transaction lines are not
		/// copied.
		/// </summary>
		public void Assign(AdditionalTransaction additionalTransaction)
		{
			if (additionalTransaction == null)
			{
				throw new ArgumentNullException("additionalTransaction");
			}

			financialTransactionID.Value = additionalTransaction.financialTransactionID.Value; financialTransactionID.IsNull = additionalTransaction.financialTransactionID.IsNull;
			originalTransactionID.Value = additionalTransaction.originalTransactionID.Value; originalTransactionID.IsNull = additionalTransaction.originalTransactionID.IsNull;
			transactionNumber.Value = additionalTransaction.transactionNumber.Value; transactionNumber.IsNull = additionalTransaction.transactionNumber.IsNull;
			originalTransactionNumber.Value = additionalTransaction.originalTransactionNumber.Value; originalTransactionNumber.IsNull = additionalTransaction.originalTransactionNumber.IsNull;
			transactionDate.Value = additionalTransaction.transactionDate.Value; transactionDate.IsNull = additionalTransaction.transactionDate.IsNull;
			externalRef.Value = additionalTransaction.externalRef.Value; externalRef.IsNull = additionalTransaction.externalRef.IsNull;
			externalID.Value = additionalTransaction.externalID.Value; externalID.IsNull = additionalTransaction.externalID.IsNull;
			additionalTransactionType.Value = additionalTransaction.additionalTransactionType.Value;
			transactionAmount.Value = additionalTransaction.transactionAmount.Value; transactionAmount.IsNull = additionalTransaction.transactionAmount.IsNull;
			reason.Value = additionalTransaction.reason.Value; reason.IsNull = additionalTransaction.reason.IsNull;
			reversed.Value = additionalTransaction.reversed.Value; reversed.IsNull = additionalTransaction.reversed.IsNull;
			bankingReturnID.Value = additionalTransaction.bankingReturnID.Value; bankingReturnID.IsNull = additionalTransaction.bankingReturnID.IsNull;
			status = additionalTransaction.status;
		}

		/// <summary>
		/// Replaces the current lines with copies of the given ones and marks each copy New. Each
		/// copy is stamped with this transaction's ID, which is the temporary negative ID for an
		/// unsaved transaction.
		/// </summary>
		public void AssignTransactionLines(TransactionLines transactionLines)
		{
			if (transactionLines == null)
			{
				throw new ArgumentNullException("transactionLines");
			}

			this.transactionLines.Clear();

			foreach (TransactionLine transactionLine in transactionLines)
			{
				TransactionLine localTransactionLine = new TransactionLine(transactionLine, InformationDomainEnum.DinnerMoney);
				localTransactionLine.FinancialTransactionIDAttribute.Value = financialTransactionID.Value;
				localTransactionLine.Status = StatusEnum.New;
				this.TransactionLines.Add(localTransactionLine);
			}
		}

		/// <summary>
		/// Unchanged transactions add no row. Slot i holds the value for column i of
		/// GetSaveXMLColumnNames. A Deleted transaction sends only the ID and status, leaving the
		/// other slots null. The transaction number columns are not sent.
		/// </summary>
		public void BuildXMLForSaving(DatabaseXMLParameter xmlParameter)
		{
			if (status == StatusEnum.Unchanged)
				return;

			object[] parameters = new object[11];
			parameters[0] = financialTransactionID;
			if (status != StatusEnum.Deleted)
			{
				parameters[1] = transactionDate;
				parameters[2] = transactionAmount;
				parameters[3] = externalRef;
				parameters[4] = externalID;
				parameters[5] = additionalTransactionType;
				if (!reversed.IsNull)
					parameters[6] = reversed.Value ? 1 : 0;
				parameters[7] = bankingReturnID;
				parameters[8] = reason;
				parameters[9] = originalTransactionID;
			}
			// Status is sent as its byte value in the last column.
			parameters[10] = (byte)status;

			xmlParameter.AppendData(parameters);
		}

		public static string[] GetSaveXMLColumnNames()
		{ // must be in same order as BuildXMLForSaving
			return new string[] { "financial_transaction_id", "transaction_date", "transaction_amount", "external_ref", "external_id", "additional_transaction_type_id", "reversed", "banking_return_id", "reason", "original_transaction_id", "status" };
		}

		/// <summary>
		/// Follows the same rule as BuildXMLForSaving, so lines are written only for transactions
		/// whose status is not Unchanged.
		/// </summary>
		public void BuildTransactionLinesSaveXML(DatabaseXMLParameter xmlParameter)
		{
			if (status == StatusEnum.Unchanged)
				return;

			this.transactionLines.BuildTransactionLinesSaveXML(xmlParameter);
		}

		/// <summary>
		/// A null argument sorts first. Ties on date fall to the transaction number, where a
		/// missing number counts as int.MaxValue. So on the same date a numbered transaction, such
		/// as number 5, sorts before an unsaved one. A remaining tie compares the IDs with the
		/// result negated, reversing their order.
		/// </summary>
		int IComparable<AdditionalTransaction>.CompareTo(AdditionalTransaction that)
		{
			if (that == null) return 1;

			int comparison = this.transactionDate.CompareTo(that.transactionDate);
			if (comparison == 0)
			{
				int thisTransactionNumber = (!this.transactionNumber.IsNull) ? this.transactionNumber.Value : int.MaxValue;
				int thatTransactionNumber = (!that.transactionNumber.IsNull) ? that.transactionNumber.Value : int.MaxValue;
				comparison = thisTransactionNumber.CompareTo(thatTransactionNumber);
			}

			if (comparison == 0)
			{
				comparison = -this.financialTransactionID.CompareTo(that.financialTransactionID);
			}

			return comparison;
		}
	}

}
