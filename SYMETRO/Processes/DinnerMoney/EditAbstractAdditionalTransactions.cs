namespace SYMETRO.Processes.DinnerMoney
{
	using System;
	using System.Collections.Generic;
	using SYMETRO.Entities.DinnerMoney;

	/// <summary>
	/// Process class for editing the Payments and Additional Transactions of a Financial Summary object
	/// </summary>
	[Entities.ThirdPartyPublication]
	public abstract class EditAbstractAdditionalTransactions : AbstractProcess
	{
		/// <summary>
		/// Reason payment does not qualify for reversal: not confirmed
		/// </summary>
		public const string REASON_CANNOT_REVERSE_UNCONFIRMED_PAYMENT = "this Payment has not been confirmed, you can just delete it.";

		/// <summary>
		/// Reason payment does not qualify for reversal: already reversed
		/// </summary>
		public const string REASON_CANNOT_REVERSE_PAYMENT_ALREADY_REVERSED = "this Payment has already been reversed";

		/// <summary>
		/// Reason payment does not qualify for reversal: already banked
		/// </summary>
		public const string REASON_CANNOT_REVERSE_PAYMENT_BANKED = "only an Unbanked Payment can be reversed";

		/// <summary>
		/// Reason payment does not qualify for reversal: external source
		/// </summary>
		public const string REASON_CANNOT_REVERSE_PAYMENT_EXTERNAL = "it came from an external source";

		/// <summary>
		/// Reason transaction does not qualify for reversal: transaction is another reversal
		/// </summary>
		public const string REASON_CANNOT_REVERSE_TRANSACTION_REVERSAL = "you cannot reverse a Reversal";

		/// <summary>
		/// Reason transaction does not qualify for reversal: transaction not yet saved
		/// </summary>
		public const string REASON_CANNOT_REVERSE_TRANSACTION_NEW = "this Transaction has not been saved yet, you can just delete it.";

		/// <summary>
		/// Reason transaction does not qualify for reversal: transaction already reversed
		/// </summary>
		public const string REASON_CANNOT_REVERSE_TRANSACTION_ALREADY_REVERSED = "this Transaction has already been reversed";

		/// <summary>
		/// Reason transaction does not qualify for reversal: transaction already banked
		/// </summary>
		public const string REASON_CANNOT_REVERSE_TRANSACTION_BANKED = "only an Unbanked Transaction can be reversed";

		/// <summary>
		/// Reason transaction does not qualify for reversal: transaction came from external source
		/// </summary>
		public const string REASON_CANNOT_REVERSE_TRANSACTION_EXTERNAL = "it came from an external source";

		/// <summary>
		/// Reason cheque does not qualify for return: already returned
		/// </summary>
		public const string REASON_CANNOT_RETURN_ALREADY_RETURNED = "it is already returned";

		/// <summary>
		/// Reason cheque does not qualify for return: not banked yet
		/// </summary>
		public const string REASON_CANNOT_RETURN_UNBANKED_CHEQUES = "only Banked Cheques can be returned";

		/// <summary>
		/// Default reason for a returned payment
		/// </summary>
		public const string DEFAULT_REASON_FOR_PAYMENT_RETURN = "Payment Returned as Unpaid";

		/// <summary>
		/// Financial Summary object
		/// </summary>
		protected AbstractFinancial financial;

		/// <summary>
		/// Static constructor to register all local database exceptions
		/// </summary>
		static EditAbstractAdditionalTransactions()
		{
			// The exception types are registered once per AppDomain, before the first instance is
			// made, so database errors from saving transactions can be mapped onto these types.
			Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionTransactionIncorrectTotal));
            Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionRefundWriteOffNotPermitted));
            Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionStatusNoLongerValid));
		    Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DataBaseExceptionArithmeticOverflow));
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public EditAbstractAdditionalTransactions() : base()
		{
			// The caches are filled here because the checks below compare against cached
			// transaction types, payment types and academic years.
			Cache.Populate();
			Processes.LookupCache.Populate();
		}

		/// <summary>
		/// Flag to indicate if the current user has update permission on the Additional Transactions basic card
		/// </summary>
		public bool CanUpdateBasic
		{
			get { return Entities.Cache.InformationDomains.UpdatePermitted(Entities.InformationDomainEnum.DinnerMoneyRefundWriteOffRecord); }
		}

		/// <summary>
		/// Flag to indicate if the current user has update permission on the Additional Transactions extended card
		/// </summary>
		public bool CanUpdateExtended
		{
			get { return Entities.Cache.InformationDomains.UpdatePermitted(Entities.InformationDomainEnum.DinnerMoneyRefundWriteOffExtended); }
		}

		/// <summary>
		/// Undo all changes made
		/// </summary>
		/// <returns>True if any changes were made to undo</returns>
		public bool Undo()
		{
			// Returns false only when no financial summary is loaded. When one is loaded it
			// reports true even if nothing had changed.
			if (financial != null)
			{
				financial.UndoChanges();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Test to see if the selected Payment can be deleted
		/// </summary>
		/// <param name="payment">Selected payment</param>
		public bool CanDeletePayment(Payment payment)
		{
			// Only a payment with none of the four flags set can be deleted: unconfirmed,
			// unbanked, not reversed and not returned.
			return (!payment.Confirmed && !payment.Banked && !payment.Reversed && !payment.Returned);
		}

		/// <summary>
		/// Test to see if the selected Additional Transaction can be deleted
		/// </summary>
		/// <param name="transaction">Selected transaction</param>
		public bool CanDeleteTransaction(AdditionalTransaction transaction)
		{
			// Only transactions that have never been saved can be deleted.
			return (transaction.Status == StatusEnum.New);
		}

		/// <summary>
		/// Test to see if the selected Payment can be reversed
		/// </summary>
		/// <param name="payment">Selected payment</param>
		/// <param name="reason">Reason why it cannot be reversed (return parameter)</param>
		public bool CanReversePayment(Payment payment, ref string reason)
		{
			
			// External
            if (payment.PaymentType == Entities.DinnerMoney.Cache.PaymentTypeExternal)
			{
				// The checks run in a fixed order and the first match sets the reason, so an
				// external payment always reports the external reason whatever its other flags
				// are.
				reason = REASON_CANNOT_REVERSE_PAYMENT_EXTERNAL;
				return false;
			}
			// Unconfirmed
			if (!payment.Confirmed)
			{
				reason = REASON_CANNOT_REVERSE_UNCONFIRMED_PAYMENT;
				return false;
			}
			// Already reversed
			if (payment.Reversed)
			{
				reason = REASON_CANNOT_REVERSE_PAYMENT_ALREADY_REVERSED;
				return false;
			}
			// Banked
			if (payment.Banked)
			{
				reason = REASON_CANNOT_REVERSE_PAYMENT_BANKED;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Test to see if the selected Additional Transaction can be reversed
		/// </summary>
		/// <param name="transaction">Selected Additional Transaction</param>
		/// <param name="reason">Reason why it cannot be reversed (return parameter)</param>
		public bool CanReverseTransaction(AdditionalTransaction transaction, ref string reason)
		{
			// Transaction Reversal
			if (transaction.AdditionalTransactionType == Entities.DinnerMoney.Cache.AdditionalTransactionTypePaymentReversal ||
				transaction.AdditionalTransactionType == Entities.DinnerMoney.Cache.AdditionalTransactionTypeTransactionReversal)
			{
				// Reversals of either kind are rejected first, before the saved, reversed and
				// banked checks.
				reason = REASON_CANNOT_REVERSE_TRANSACTION_REVERSAL;
				return false;
			}
			// External Adjustment
			if (transaction.AdditionalTransactionType == Entities.DinnerMoney.Cache.AdditionalTransactionTypeExternalAdjustment)
			{
				reason = REASON_CANNOT_REVERSE_TRANSACTION_EXTERNAL;
				return false;
			}
			// Unsaved
			if (transaction.Status == StatusEnum.New)
			{
				reason = REASON_CANNOT_REVERSE_TRANSACTION_NEW;
				return false;
			}
			// Already reversed
			if (transaction.Reversed)
			{
				reason = REASON_CANNOT_REVERSE_TRANSACTION_ALREADY_REVERSED;
				return false;
			}
			// Banked
			if (transaction.Banked)
			{
				reason = REASON_CANNOT_REVERSE_TRANSACTION_BANKED;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Test to see if the selected Payment can be returned
		/// </summary>
		/// <param name="payment">Selected payment</param>
		/// <param name="reason">Reason why it cannot be returned (return parameter)</param>
		public bool CanReturnPayment(Payment payment, ref string reason)
		{
			if (payment.Returned)
			{
				reason = REASON_CANNOT_RETURN_ALREADY_RETURNED;
				return false;
			}
			// A payment must be banked and of type "CH" to be returned. Any other type gets the
			// unbanked cheques reason even when it is banked.
			if (!payment.Banked || payment.PaymentType.Code != "CH")
			{
				reason = REASON_CANNOT_RETURN_UNBANKED_CHEQUES;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Test to see if a Refund can be made for the current financial summary
		/// </summary>
		public bool CanRefund()
		{
			// A positive balance allows a refund, and a negative balance allows a write-off. A
			// zero balance, or no summary, allows neither.
			return (financial != null && financial.CurrentBalance > 0);
		}

		/// <summary>
		/// Test to see if a Write-Off can be made for the current financial summary
		/// </summary>
		public bool CanWriteOff()
		{
			return (financial != null && financial.CurrentBalance < 0);
		}

		/// <summary>
		/// Prepares the supplied payment for display by switching all attributes to read-only
		/// </summary>
		/// <param name="paymentToDisplay">Payment to prepare</param>
		public void PreparePaymentToDisplay(Payment paymentToDisplay)
		{
			if (paymentToDisplay == null)
				throw new ArgumentNullException("paymentToDisplay");

			// Every editable attribute is locked, including each line amount, so the payment shows
			// as view-only.
			paymentToDisplay.TransactionDateAttribute.ReadOnly = true;
			paymentToDisplay.TransactionNumberAttribute.ReadOnly = true;
			paymentToDisplay.PaymentTypeAttribute.ReadOnly = true;
			paymentToDisplay.ExternalRefAttribute.ReadOnly = true;
			paymentToDisplay.TransactionAmountAttribute.ReadOnly = true;
			paymentToDisplay.ReferenceAttribute.ReadOnly = true;
			paymentToDisplay.PayerNameAttribute.ReadOnly = true;
			paymentToDisplay.NotesAttribute.ReadOnly = true;
			foreach (TransactionLine line in paymentToDisplay.TransactionLines)
				line.LineAmountAttribute.ReadOnly = true;
		}

		/// <summary>
		/// Prepares the supplied transaction for display by switching all attributes to read-only
		/// </summary>
		/// <param name="additionalTransaction">Transaction to prepare</param>
		public void PrepareTransactionToDisplay(AdditionalTransaction additionalTransaction)
		{
			if (additionalTransaction == null)
				throw new ArgumentNullException("additionalTransaction");

			additionalTransaction.TransactionDateAttribute.ReadOnly = true;
			additionalTransaction.ReasonAttribute.ReadOnly = true;
			additionalTransaction.AdditionalTransactionTypeAttribute.ReadOnly = true;
			additionalTransaction.ExternalRefAttribute.ReadOnly = true;
			additionalTransaction.TransactionAmountAttribute.ReadOnly = true;
			additionalTransaction.TransactionNumberAttribute.ReadOnly = true;
			additionalTransaction.OriginalTransactionNumberAttribute.ReadOnly = true;
			foreach (TransactionLine line in additionalTransaction.TransactionLines)
				line.LineAmountAttribute.ReadOnly = true;
		}

		/// <summary>
		/// Prepares the transaction attributes based on the transaction type selected.
		/// </summary>
		private void prepareTransactionAttributes(AdditionalTransaction additionalTransaction, DateTime originalTransactionDate)
		{
			// The numbers are never editable here. The date is locked for "PR" and "TR" because it
			// is copied from the original. The type can be changed only between "CR" and "ER". The
			// amount is locked where it comes from the original: "PR", "RP" and "TR".
			additionalTransaction.TransactionNumberAttribute.ReadOnly = true;
		    additionalTransaction.OriginalTransactionNumberAttribute.ReadOnly = true;
            additionalTransaction.TransactionDateAttribute.ReadOnly = ("PR" == additionalTransaction.AdditionalTransactionType.Code || "TR" == additionalTransaction.AdditionalTransactionType.Code);
            additionalTransaction.ReasonAttribute.ReadOnly = false;
            additionalTransaction.AdditionalTransactionTypeAttribute.ReadOnly = ("CR" != additionalTransaction.AdditionalTransactionType.Code && "ER" != additionalTransaction.AdditionalTransactionType.Code);
            additionalTransaction.TransactionAmountAttribute.ReadOnly = ("PR" == additionalTransaction.AdditionalTransactionType.Code ||
                                                                         "RP" == additionalTransaction.AdditionalTransactionType.Code ||
                                                                         "TR" == additionalTransaction.AdditionalTransactionType.Code);

		    // Set transaction/receipt date default value, restrict valid values and application logic as appropriate
			switch (additionalTransaction.AdditionalTransactionType.Code)
			{
				// Payment Reversal
				// Transaction Reversal
                case ("PR"):
				// For a reversal the date is the original date, and a reason must be given.
				case ("TR"):
					// Set transaction/receipt date to the original date of the transaction being reversed
    				additionalTransaction.TransactionDate = originalTransactionDate;
                    additionalTransaction.ReasonAttribute.Required = true;
					break;

				// Returned Payment
                case ("RP"):
					// Restrict the transaction/receipt date to between the original date (if within the current or previous academic year) and today
					// Additional Transaction Type is not applicable (ReadOnly = true)
                    if ((Entities.DinnerMoney.Cache.AcademicYears.CurrentAcademicYear != null && Entities.DinnerMoney.Cache.AcademicYears.CurrentAcademicYear.ContainsDate(originalTransactionDate)) ||
                        (Entities.DinnerMoney.Cache.AcademicYears.PreviousAcademicYear != null && Entities.DinnerMoney.Cache.AcademicYears.PreviousAcademicYear.ContainsDate(originalTransactionDate)))
						additionalTransaction.TransactionDateAttribute.MinValue = originalTransactionDate;
                    else
						additionalTransaction.TransactionDateAttribute.MinValue = System.DateTime.Today;

                    // For "RP", the earliest date is the original date only when that date falls
                    // in the current or previous academic year. Otherwise the only allowed date is
                    // today.
                    additionalTransaction.TransactionDateAttribute.MaxValue = System.DateTime.Today;
					break;
                    
				// Cash Refund
				// External Refund
				// Balance Transfer
				// Write-off
                case ("CR"):
                case ("ER"):
                case ("BT"):
                case ("WO"):
                    // The earliest date is the start of the previous academic year, or else the
                    // current one, or else today. The latest date is always today.
                    if (Entities.DinnerMoney.Cache.AcademicYears.PreviousAcademicYear != null)
					// Set the minimum valid value for the transaction/receipt date to be the start of the previous accademic year
					// ...the current date will be the default date
						additionalTransaction.TransactionDateAttribute.MinValue = Entities.DinnerMoney.Cache.AcademicYears.PreviousAcademicYear.StartDate;
                    else if (Entities.DinnerMoney.Cache.AcademicYears.CurrentAcademicYear != null)
						additionalTransaction.TransactionDateAttribute.MinValue = Entities.DinnerMoney.Cache.AcademicYears.CurrentAcademicYear.StartDate;
                    else
						additionalTransaction.TransactionDateAttribute.MinValue = System.DateTime.Today;
                        
                    additionalTransaction.TransactionDateAttribute.MaxValue = System.DateTime.Today;

					// Balance Transfer
                    if (additionalTransaction.AdditionalTransactionType.Code != "BT")
					{
						// Set the minimum ans maximum valid values of the transaction amount
						// ...the default value will be blank - as is the default behaviour
						additionalTransaction.TransactionAmountAttribute.MinValue = 0.01;
						// The amount must be from 0.01 up to the size of the balance. For example,
						// a balance of -12.50 allows 0.01 to 12.50.
						additionalTransaction.TransactionAmountAttribute.MaxValue = Math.Abs(financial.CurrentBalance);
					}
					else
					{
						// Force the line amount of the first transaction line to be mandatory
                        TransactionLine line = additionalTransaction.TransactionLines[0];
						line.LineAmountAttribute.Required = true;
                        line.ZeroLineAmountConsideredInvalid();
					}
					// Restrict the Additional Transaction Type to the refund types
                    if (additionalTransaction.AdditionalTransactionType.Code == "CR" || additionalTransaction.AdditionalTransactionType.Code == "ER")
						additionalTransaction.AdditionalTransactionTypeAttribute.ValidValuesDelegate = new Entities.AbstractCollectionReference(Entities.DinnerMoney.Cache.GetRefundTransactionTypes);
					break;
			}
            // "RP" gets the default reason only when the reason is empty, so a reason already
            // entered is kept.
            if (additionalTransaction.Reason == string.Empty && additionalTransaction.AdditionalTransactionType.Code == "RP")
            {
                // Default Reason for "RP"
                additionalTransaction.Reason = DEFAULT_REASON_FOR_PAYMENT_RETURN;
            }
		}

		/// <summary>
		/// Creates a new Additional Transaction object of the supplied transaction type, and intialises the linked transaction lines and date information based on the original payment.
		/// Generates the transaction and or receipt numbers based on the setup of the Transaction Numbering Lookup.
		/// </summary>
        /// <param name="transactionType">New Additional Transaction Type</param>
		/// <param name="originalPayment">Original payment</param>
		public AdditionalTransaction CreateNewTransaction(AdditionalTransactionType transactionType, Payment originalPayment)
		{
			if (transactionType == null)
				throw new ArgumentNullException("transactionType");
			if (null == originalPayment)
				throw new ArgumentNullException("originalPayment");
			// The overload taking a payment accepts only payment reversal or returned payment. The
			// amount and lines are copied from the payment, and the original date drives the date
			// rules.
			if (transactionType != Entities.DinnerMoney.Cache.AdditionalTransactionTypePaymentReversal && transactionType != Entities.DinnerMoney.Cache.AdditionalTransactionTypeReturnedPayment)
				throw new ArgumentException("Transaction Type can only be 'Payment Reversal' or 'Returned Payment'", "transactionType");
					
			AdditionalTransaction newTransaction = createNewTransaction(transactionType, originalPayment.TransactionAmount);
			newTransaction.OriginalTransactionID = originalPayment.FinancialTransactionID;
			newTransaction.OriginalTransactionNumber = originalPayment.TransactionNumber;
			newTransaction.AssignTransactionLines(originalPayment.TransactionLines);
			prepareTransactionAttributes(newTransaction, originalPayment.TransactionDate);
			return newTransaction;
		}

        /// <summary>
        /// Creates a new Additional Transaction object of the supplied transaction type, and intialises the linked transaction lines and date information based on the original transaction.
        /// Generates the transaction and or receipt numbers based on the setup of the Transaction Numbering Lookup.
        /// </summary>
        /// <param name="transactionType">New Additional Transaction Type</param>
        /// <param name="originalTransaction">Original Additional Transaction</param>
        public AdditionalTransaction CreateNewTransaction(AdditionalTransactionType transactionType, AdditionalTransaction originalTransaction)
        {
            if (null == transactionType)
                throw new ArgumentNullException("transactionType");
            if (null == originalTransaction)
                throw new ArgumentNullException("originalTransaction");
            if (transactionType != Entities.DinnerMoney.Cache.AdditionalTransactionTypeTransactionReversal)
                throw new ArgumentException("Transaction Type can only be 'Transaction Reversal'", "transactionType");

            AdditionalTransaction newTransaction = createNewTransaction(transactionType, originalTransaction.TransactionAmount);
            newTransaction.OriginalTransactionID = originalTransaction.FinancialTransactionID;
            newTransaction.OriginalTransactionNumber = originalTransaction.TransactionNumber;
            newTransaction.AssignTransactionLines(originalTransaction.TransactionLines);
            prepareTransactionAttributes(newTransaction, originalTransaction.TransactionDate);
            return newTransaction;
        }

		/// <summary>
        /// Creates a new Additional Transaction object of the supplied transaction type and intialises the date information based on the original date. 
        /// For Balance Transactions and Write-offs also adds a transaction line using the financial summary for the current person and the transaction category of the financial summary type.
		/// Generates the transaction and or receipt numbers based on the setup of the Transaction Numbering Lookup.
		/// </summary>
        /// <param name="transactionType">New Additional Transaction Type</param>
		/// <param name="originalDate">Date to base date info on</param>
		public AdditionalTransaction CreateNewTransaction(AdditionalTransactionType transactionType, DateTime originalDate)
		{
			if (null == transactionType)
				throw new ArgumentNullException("transactionType");
            if (transactionType != Entities.DinnerMoney.Cache.AdditionalTransactionTypeBalanceTransfer && transactionType != Entities.DinnerMoney.Cache.AdditionalTransactionTypeCashRefund && transactionType != Entities.DinnerMoney.Cache.AdditionalTransactionTypeExternalRefund && transactionType != Entities.DinnerMoney.Cache.AdditionalTransactionTypeWriteOff)
				throw new ArgumentException("Transaction Type can only be 'Balance Transfer', 'Cash Refund', 'External Refund' or 'Write Off'", "transactionType");

            // A write-off starts at the negated balance; for example, a balance of -8.00 gives
            // 8.00. The other types start at 0, and the single line for this person copies that
            // amount.
            double transactionAmount = transactionType == Entities.DinnerMoney.Cache.AdditionalTransactionTypeWriteOff ? 0 - financial.CurrentBalance : 0.0;
			AdditionalTransaction newTransaction = createNewTransaction(transactionType, transactionAmount);
			TransactionLine line = new TransactionLine(financial.Discriminator, Entities.InformationDomainEnum.DinnerMoneyRefundWriteOffExtended);
			line.FinancialTransactionIDAttribute.Value = newTransaction.FinancialTransactionID;
			line.PersonIDAttribute.Value = financial.PersonID;
			line.LineAmount = newTransaction.TransactionAmount;
			line.DisplayOrder = 1;
			newTransaction.TransactionLines.Add(line);
			prepareTransactionAttributes(newTransaction, originalDate);
			return newTransaction;
		}

        /// <summary>
        /// Creates a new Additional Transaction object of the supplied transaction type. Initialises the Transaction Date default value as being today, and the Additional Transaction Type.
        /// </summary>
        /// <param name="transactionType">New Additional Transaction Type</param>
        /// <param name="transactionAmount">Set the transaction amount</param> 
        private AdditionalTransaction createNewTransaction(AdditionalTransactionType transactionType, double transactionAmount)
        {
            AdditionalTransaction newTransaction = new AdditionalTransaction();
            newTransaction.TransactionDate = System.DateTime.Today;
            newTransaction.AdditionalTransactionType = transactionType;
            newTransaction.TransactionAmount = transactionAmount;
            return newTransaction;
        }

		/// <summary>
		/// Adds the supplied Additional Transaction to the collection of transactions, updating the payment and transaction to add any status changes
		/// </summary>
		/// <param name="newTransaction">New additional transaction</param>
		/// <param name="paymentAffected">Original payment (can be null if no payment is affected)</param>
		/// <param name="transactionAffected">Original transaction (can be null if no transaction is affected)</param>
		/// <param name="reversed">Flag to force the reverse flag on the payment or transaction to be true</param>
		/// <param name="returned">Flag to force the returned flag on the payment to be true</param>
		/// <param name="negativeAmount">Flag to indicate whether the transaction amount should be negated (used on Reversals)</param>
        public void AddTransaction(AdditionalTransaction newTransaction, Payment paymentAffected, AdditionalTransaction transactionAffected, bool reversed, bool returned, bool negativeAmount)
		{
			if (newTransaction == null)
				throw new ArgumentNullException("newTransaction");

			// The transaction amount and every line are negated together, so their signs stay
			// consistent.
			if (negativeAmount)
				newTransaction.TransactionAmount = -newTransaction.TransactionAmount;

			// Adjust current balance for all transaction lines
			foreach (TransactionLine line in newTransaction.TransactionLines)
			{
				if (negativeAmount)
					line.LineAmount = -line.LineAmount;
				// Only lines for this summary's person change the balance. Lines for other people,
				// such as the other side of a transfer, do not.
				if (line.PersonID == financial.PersonID)
					financial.CurrentBalance += line.LineAmount;
			}

			// Add new additional transaction and sort in date order (for display purposes only)
            financial.AdditionalTransactions.Add(newTransaction);
            financial.AdditionalTransactions.Sort();


            if (paymentAffected != null)
			{
                // The flags are assigned directly from the parameters, not only set to true, so
                // passing false clears them.
                paymentAffected.Reversed = reversed;
                paymentAffected.Returned = returned;
			    paymentAffected.Status = StatusEnum.Unchanged;
			}

			if (transactionAffected != null)
			{
                transactionAffected.Reversed = reversed;
			    transactionAffected.Status = StatusEnum.Unchanged;

				// Reversing a returned payment clears the Returned flag on the payment it
				// replaced.
				if (transactionAffected.AdditionalTransactionType.Code == "RP")
				{
					Payment replacedPayment = financial.Payments.PaymentByID(transactionAffected.OriginalTransactionID);
					if (replacedPayment != null)
					{
                        replacedPayment.Returned = false;
				        replacedPayment.Status = StatusEnum.Unchanged;
					}
				}
			}
			
			// Force the transaction amount validation range to be wide, in case the balance goes way over in the next render
			newTransaction.TransactionAmountAttribute.MinValue = -999999.99;
			newTransaction.TransactionAmountAttribute.MaxValue = 999999.99;
		}

		/// <summary>
		/// Marks the supplied payment as pending deletion
		/// </summary>
		/// <param name="selectedPayment">Selected payment</param>
		public void DeletePayment(Payment selectedPayment)
		{
			if (selectedPayment == null)
				throw new ArgumentNullException("selectedPayment");

		    selectedPayment.Status = StatusEnum.Deleted;
		}

		/// <summary>
		/// Marks the supplied transaction as pending deletion
		/// </summary>
		/// <param name="selectedTransaction">Selected transaction</param>
		public void DeleteAdditionalTransaction(AdditionalTransaction selectedTransaction)
		{
			if (selectedTransaction == null)
				throw new ArgumentNullException("selectedTransaction");

			// Adjust current balance for all transaction lines
			foreach (TransactionLine line in selectedTransaction.TransactionLines)
			{
				// Only the first line for this person is taken off the balance, because of the
				// break below.
				if (line.PersonID == financial.PersonID)
				{
					financial.CurrentBalance -= line.LineAmount;
					break;
				}
			}

			// Check for reversal/undone transaction
			if (!selectedTransaction.OriginalTransactionIDAttribute.IsNull)
			{
				// Undo a transaction reversal
				if (selectedTransaction.AdditionalTransactionType.Code == "TR")
				{
					AdditionalTransaction originalTransaction = financial.AdditionalTransactions.AdditionalTransactionByID(selectedTransaction.OriginalTransactionID);
					if (originalTransaction != null)
					{
						originalTransaction.Reversed = false;
					    // Using ~Unchanged leaves the original flagged as something other than
					    // unchanged, so it is picked up when the changes are saved.
					    originalTransaction.Status = ~StatusEnum.Unchanged;
						if (!originalTransaction.OriginalTransactionIDAttribute.IsNull && originalTransaction.AdditionalTransactionType == Entities.DinnerMoney.Cache.AdditionalTransactionTypeReturnedPayment)
						{
							Payment revertedPayment = financial.Payments.PaymentByID(originalTransaction.OriginalTransactionID);
							if (revertedPayment != null)
							{
								revertedPayment.Returned = true;
							    revertedPayment.Status = ~StatusEnum.Unchanged;
							}
						}
					}
				}
				else
				{
					// Undo a payment reversal
					Payment originalPayment = financial.Payments.PaymentByID(selectedTransaction.OriginalTransactionID);
					if (originalPayment != null)
					{
						if (selectedTransaction.AdditionalTransactionType.Code == "RP")
							originalPayment.Returned = false;
						if (selectedTransaction.AdditionalTransactionType.Code == "PR")
							originalPayment.Reversed = false;
					    originalPayment.Status = ~StatusEnum.Unchanged;
					}
				}
			}

			// The transaction is removed from the underlying list, not marked for deletion, so it
			// is simply not saved.
			financial.AdditionalTransactions.Value.Remove(selectedTransaction);
		}

		/// <summary>
		/// Whether the current Payment Information and Additional Transactions is valid
		/// </summary>
		/// <returns>TRUE if the entire object is valid</returns>
		public bool Valid()
		{
			return (financial != null && financial.Valid());
		}

		/// <summary>
		/// Whether the current Payment Information and Additional Transactions has been changed
		/// </summary>
		public bool Changed()
		{
		    return (financial != null && financial.Changed());
		}

		/// <summary>
		/// Clears all the change flags on the Payment Information and Additional Transactions
		/// </summary>
		public void ClearChangeFlags()
		{
			if (financial != null)
				financial.ClearChangeFlags();
		}
	}
}
