using System;
using System.Data;

/// <using>
using SYMETRO.Entities;
/// </using>

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// A Banking Return.
	/// </summary>
	public class BankingReturn : BankingReturnSummary, IValidateable
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public BankingReturn()
		{
			// Set all attributes to read-only by default.
			this.chequesCountReceived.ReadOnly = true;
		}

		/// <summary>
		/// Construct a Banking Return from the result of a database query.
		/// </summary>
		/// <param name = "dataSet">The dataSet.</param>
		public BankingReturn(DataSet dataSet)
			: this()
		{
			// The table order is fixed by the query. Table 0 holds the return header, and tables 1
			// to 8 hold the section lines in the order of the constants below.
			if (dataSet == null)
				throw new ArgumentNullException("dataSet");

			// Check the structure of the DataSet because some of it is unforced.

			// Check the number of expected tables.
			const int TABLE_BANKING_RETURN = 0;
			const int TABLE_STUDENT_CASH_PAYMENTS = 1;
			const int TABLE_STUDENT_CASH_REFUNDS = 2;
			const int TABLE_STUDENT_CHEQUE_PAYMENTS = 3;
			const int TABLE_EMPLOYEE_CASH_PAYMENTS = 4;
			const int TABLE_EMPLOYEE_CASH_REFUNDS = 5;
			const int TABLE_EMPLOYEE_CHEQUE_PAYMENTS = 6;
			const int TABLE_ADHOC_MEAL_TAKEN_PAYMENTS = 7;
			const int TABLE_OTHER_SALES_TAKEN_PAYMENTS = 8;
			const int TABLE_COUNT = TABLE_OTHER_SALES_TAKEN_PAYMENTS + 1;
			// Any other table count means the order cannot be trusted, so the set is rejected
			// outright.
			if (dataSet.Tables.Count != TABLE_COUNT)
				throw new ArgumentException(string.Format("Table count should be {0} (not {1}) for set", TABLE_COUNT, dataSet.Tables.Count), "dataSet");

			// Check the number of expected rows for the Banking Return.
			if (dataSet.Tables[TABLE_BANKING_RETURN].Rows.Count != 1)
				throw new ArgumentException(string.Format("Row count should be {0} (not {1}) within table #{2} for set", 1, dataSet.Tables[TABLE_BANKING_RETURN].Rows.Count, TABLE_BANKING_RETURN), "dataSet");

			// Exactly one header row is required. Zero rows or duplicate rows are rejected above.
			DataRow dataRow = dataSet.Tables[TABLE_BANKING_RETURN].Rows[0];

			// Populate the base banking return.
			populate(dataRow);

			// Extra attributes.
			SqlBinding.BindAttribute(dataRow, "authorised_by", authorisedBy);
			SqlBinding.BindAttribute(dataRow, "payment_ids", paymentIDs);
			SqlBinding.BindAttribute(dataRow, "additional_transaction_ids", additionalTransactionIDs);
			SqlBinding.BindAttribute(dataRow, "adhoc_meal_takens", adhocMealTakens);
			SqlBinding.BindAttribute(dataRow, "other_sales_takens", otherSalesTakens);
			SqlBinding.BindAttribute(dataRow, "banking_codes_vat_codes", bankingCodesVATCodes);

			// Populate the payment groups.
			studentCashPayments = new BankingReturnSectionLines(dataSet.Tables[TABLE_STUDENT_CASH_PAYMENTS]);
			studentCashRefunds = new BankingReturnSectionLines(dataSet.Tables[TABLE_STUDENT_CASH_REFUNDS]);
			studentChequePayments = new BankingReturnSectionLines(dataSet.Tables[TABLE_STUDENT_CHEQUE_PAYMENTS]);
			employeeCashPayments = new BankingReturnSectionLines(dataSet.Tables[TABLE_EMPLOYEE_CASH_PAYMENTS]);
			employeeCashRefunds = new BankingReturnSectionLines(dataSet.Tables[TABLE_EMPLOYEE_CASH_REFUNDS]);
			employeeChequePayments = new BankingReturnSectionLines(dataSet.Tables[TABLE_EMPLOYEE_CHEQUE_PAYMENTS]);
			adhocMealTakenPayments = new BankingReturnSectionLines(dataSet.Tables[TABLE_ADHOC_MEAL_TAKEN_PAYMENTS]);
			otherSalesTakenPayments = new BankingReturnSectionLines(dataSet.Tables[TABLE_OTHER_SALES_TAKEN_PAYMENTS]);

			// Calculate the totals from the sections.
			if (cashAmountReceived.IsNull)
			{
				// This runs only when the stored amount is null. Here the total restarts from the
				// cash received rather than keeping the base sum, and each later null component
				// adds to it. If the cash amount is present but a later component is null, the
				// total keeps the base sum and the computed component is added on top.
				cashAmountReceived.Value = studentCashPayments.AmountTotalAttribute.Value + employeeCashPayments.AmountTotalAttribute.Value;
				totalBanked.Value = CashAmountReceived;
			}
			if (cashAmountRefunded.IsNull)
			{
				cashAmountRefunded.Value = studentCashRefunds.AmountTotalAttribute.Value + employeeCashRefunds.AmountTotalAttribute.Value;
				totalBanked.Value += CashAmountRefunded;
			}
			if (chequesAmountReceived.IsNull)
			{
				chequesAmountReceived.Value = studentChequePayments.AmountTotalAttribute.Value + employeeChequePayments.AmountTotalAttribute.Value;
				totalBanked.Value += ChequesAmountReceived;
			}
			// The cheque count is not part of the total. It is just the number of cheque lines
			// from students and employees.
			if (chequesCountReceived.IsNull)
			{
				chequesCountReceived.Value = studentChequePayments.CountTotalAttribute.Value + employeeChequePayments.CountTotalAttribute.Value;
			}
			if (adhocAmountReceived.IsNull)
			{
				adhocAmountReceived.Value = adhocMealTakenPayments.AmountTotalAttribute.Value;
				totalBanked.Value += AdhocAmountReceived;
			}
			if (otherSalesAmountReceived.IsNull)
			{
				otherSalesAmountReceived.Value = otherSalesTakenPayments.AmountTotalAttribute.Value;
				totalBanked.Value += OtherSalesAmountReceived;
			}
		}

		/// <summary>
		/// Entity name for this class.
		/// </summary>
		public static readonly string ENTITY_NAME = Text.ReplaceTexts("Banking Return");

		// Additional attributes.
		protected readonly StringAttribute authorisedBy = new StringAttribute(true, InformationDomainEnum.DBOutlookConsole);
		private readonly StringAttribute paymentIDs = new StringAttribute(true, InformationDomainEnum.DBOutlookConsole);
		private readonly StringAttribute additionalTransactionIDs = new StringAttribute(true, InformationDomainEnum.DBOutlookConsole);
		private readonly StringAttribute adhocMealTakens = new StringAttribute(true, InformationDomainEnum.DBOutlookConsole);
		private readonly StringAttribute otherSalesTakens = new StringAttribute(true, InformationDomainEnum.DBOutlookConsole);
		private readonly StringAttribute bankingCodesVATCodes = new StringAttribute(true, InformationDomainEnum.DBOutlookConsole);
		/// <summary>
		/// The count runs from 0 to int.MaxValue, so a negative count fails validation.
		/// </summary>
		private IntegerAttribute chequesCountReceived = new IntegerAttribute(0, int.MaxValue, InformationDomainEnum.DBOutlookConsole);

		// Sections that make up this banking return.
		private BankingReturnSectionLines studentCashPayments = new BankingReturnSectionLines();
		private BankingReturnSectionLines studentCashRefunds = new BankingReturnSectionLines();
		private BankingReturnSectionLines studentChequePayments = new BankingReturnSectionLines();
		private BankingReturnSectionLines employeeCashPayments = new BankingReturnSectionLines();
		private BankingReturnSectionLines employeeCashRefunds = new BankingReturnSectionLines();
		private BankingReturnSectionLines employeeChequePayments = new BankingReturnSectionLines();
		private BankingReturnSectionLines adhocMealTakenPayments = new BankingReturnSectionLines();
		private BankingReturnSectionLines otherSalesTakenPayments = new BankingReturnSectionLines();

		// Validation logic.
		public ValidationErrors ValidationErrors = new ValidationErrors();

		#region Public Properties

		/// <summary>
		/// Get the Authorised By attribute.
		/// </summary>
		public StringAttribute AuthorisedByAttribute
		{
			get { return authorisedBy; }
		}

		/// <summary>
		/// Get the Payment IDs attribute.
		/// </summary>
		public StringAttribute PaymentIDsAttribute
		{
			get { return paymentIDs; }
		}

		/// <summary>
		/// Get the Additional Transaction IDs attribute.
		/// </summary>
		public StringAttribute AdditionalTransactionIDsAttribute
		{
			get { return additionalTransactionIDs; }
		}

		/// <summary>
		/// Get the Adhoc Meal Takens attribute.
		/// </summary>
		public StringAttribute AdhocMealTakensAttribute
		{
			get { return adhocMealTakens; }
		}

		/// <summary>
		/// Get the Other Sales Takens attribute.
		/// </summary>
		public StringAttribute OtherSalesTakensAttribute
		{
			get { return otherSalesTakens; }
		}

		/// <summary>
		/// Get the Banking Codes VAT Codes attribute.
		/// </summary>
		public StringAttribute BankingCodesVATCodesAttribute
		{
			get { return bankingCodesVATCodes; }
		}

		/// <summary>
		/// Get the Cheques Count Received attribute.
		/// </summary>
		public IntegerAttribute ChequesCountReceivedAttribute
		{
			get { return chequesCountReceived; }
		}

		/// <summary>
		/// Get the Authorised By.
		/// </summary>
		public string AuthorisedBy
		{
			get { return authorisedBy.Value; }
		}

		/// <summary>
		/// Get the Payment IDs.
		/// </summary>
		public string PaymentIDs
		{
			get { return paymentIDs.Value; }
		}

		/// <summary>
		/// Get the Additional Transaction IDs.
		/// </summary>
		public string AdditionalTransactionIDs
		{
			get { return additionalTransactionIDs.Value; }
		}

		/// <summary>
		/// Get the Adhoc Meal Takens.
		/// </summary>
		public string AdhocMealTakens
		{
			get { return adhocMealTakens.Value; }
		}

		/// <summary>
		/// Get the Other Sales Takens.
		/// </summary>
		public string OtherSalesTakens
		{
			get { return otherSalesTakens.Value; }
		}

		/// <summary>
		/// Get the Banking Codes VAT Codes.
		/// </summary>
		public string BankingCodesVATCodes
		{
			get { return bankingCodesVATCodes.Value; }
		}

		/// <summary>
		/// Get the Cheques Count Received.
		/// </summary>
		public int ChequesCountReceived
		{
			get { return chequesCountReceived.Value; }
		}

		/// <summary>
		/// Get the Student Cash payments.
		/// </summary>
		public BankingReturnSectionLines StudentCashPayments
		{
			get { return studentCashPayments; }
		}

		/// <summary>
		/// Get the Student Cash refunds.
		/// </summary>
		public BankingReturnSectionLines StudentCashRefunds
		{
			get { return studentCashRefunds; }
		}

		/// <summary>
		/// Get the Student Cheque payments.
		/// </summary>
		public BankingReturnSectionLines StudentChequePayments
		{
			get { return studentChequePayments; }
		}

		/// <summary>
		/// Get the Employee Cash payments.
		/// </summary>
		public BankingReturnSectionLines EmployeeCashPayments
		{
			get { return employeeCashPayments; }
		}

		/// <summary>
		/// Get the Employee Cash refunds.
		/// </summary>
		public BankingReturnSectionLines EmployeeCashRefunds
		{
			get { return employeeCashRefunds; }
		}

		/// <summary>
		/// Get the Employee Cheque payments.
		/// </summary>
		public BankingReturnSectionLines EmployeeChequePayments
		{
			get { return employeeChequePayments; }
		}

		/// <summary>
		/// Get the Adhoc Meal Taken payments.
		/// </summary>
		public BankingReturnSectionLines AdhocMealTakenPayments
		{
			get { return adhocMealTakenPayments; }
		}

		/// <summary>
		/// Get the Other Sales Taken payments.
		/// </summary>
		public BankingReturnSectionLines OtherSalesTakenPayments
		{
			get { return otherSalesTakenPayments; }
		}

		#endregion

		#region Functions

		/// <summary>
		/// Perform validation.
		/// </summary>
		/// <returns>True if no errors encountered.</returns>
		public bool Valid()
		{
			// Clear previous errors.
			this.ValidationErrors.Clear();

			// Validation is carried out with read-only lifted. The finally block restores
			// read-only even if validation throws.
			try
			{
				// Allow editing for validation processing.
				bankingReturnDate.ReadOnly =
				reference.ReadOnly =
				cashAmountReceived.ReadOnly =
				cashAmountRefunded.ReadOnly =
				chequesAmountReceived.ReadOnly =
				chequesCountReceived.ReadOnly =
				adhocAmountReceived.ReadOnly =
				otherSalesAmountReceived.ReadOnly = false;

				// Custom validation text.
				bankingReturnDate.Description = "Banking Return";
				// These descriptions label the errors raised by validation, so changing them
				// changes the text the user sees.
				reference.Description = "Reference";
				cashAmountReceived.Description = "Cash Amount Received";
				cashAmountRefunded.Description = "Cash Amount Refunded";
				chequesAmountReceived.Description = "Cheques Amount Received";
				chequesCountReceived.Description = "Cheques Count";
				adhocAmountReceived.Description = "Adhoc Amount Received";
				otherSalesAmountReceived.Description = "Other Sales Amount Received";

				// Validate.
				AbstractAttribute.Valid(this, this.ValidationErrors);
			}
			finally
			{
				// Restore read-only.
				bankingReturnDate.ReadOnly =
				reference.ReadOnly =
				cashAmountReceived.ReadOnly =
				cashAmountRefunded.ReadOnly =
				chequesAmountReceived.ReadOnly =
				chequesCountReceived.ReadOnly =
				adhocAmountReceived.ReadOnly =
				otherSalesAmountReceived.ReadOnly = true;
			}

			return (this.ValidationErrors.Count == 0);
		}

		/// <summary>
		/// Indicate whether any attributes have been changed.
		/// </summary>
		/// <returns>True if an attribute has changed.</returns>
		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		/// <summary>
		/// Clear all change flags.
		/// </summary>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// Undo all changes since last clear of update status.
		/// </summary>
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}
		#endregion
	}
}
