/*
 * Holds one PersonPayment per payment row and lets a caller build, check and save them as a set.
 * The DataSet constructor links payment rows to transaction line rows through a relation on
 * financial_transaction_id, and each PersonPayment reads its lines through that relation.
 * Validation, change flags, undo and save XML loop over every entry and delegate to it, with
 * separate XML built for payments and for their transaction lines. The total methods sum one
 * amount attribute across all entries and return it as a formatted string.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Encapsulates the entities that can have payments or other sales (Students and Staff)
	/// </summary>
	public class PersonPayments : List<PersonPayment>, IValidateable
	{
        #region Constants
        // Index of tables within constructor's parameter dataset
        private const int TABLE_PAYMENTS			= 0;
        private const int TABLE_TRANSACTION_LINES	= 1;
        // Number of tables expected
		private const int TABLE_COUNT				= 2;
		#endregion

		#region Fields
		public ValidationErrors ValidationErrors = new ValidationErrors();
		#endregion

		#region Constructors
		public PersonPayments()
		{
		}

		/// <param name="dataSet">Must contain one table of payment rows
		/// and another table of transaction line rows</param>
		public PersonPayments(DataSet dataSet)
		{
			if (dataSet == null)
			{
				throw new ArgumentNullException("dataSet");
			}

			// Exactly two tables are required, with payments first and transaction lines second.
			if (dataSet.Tables.Count != TABLE_COUNT)
			{
				throw new
					ArgumentException(
					string.Format("Table count should be {0} (not {1}) within set", TABLE_COUNT, dataSet.Tables.Count),
					"dataSet");
			}

			// Transaction lines join with payments via financial_transaction_id
			DataRelation paymentDefinitionMealTypes =
				new
				DataRelation(
				"Payment2TransactionLines",
				dataSet.Tables[TABLE_PAYMENTS].Columns["financial_transaction_id"],
				dataSet.Tables[TABLE_TRANSACTION_LINES].Columns["financial_transaction_id"],
				false);

			// Adding the relation changes the caller's DataSet, and passing the same set again
			// fails because a relation with this name is already in its collection.
			dataSet.Relations.Add(paymentDefinitionMealTypes);

			// Construct each PersonPayment from its row and the relation to its transaction lines
			foreach (DataRow row in dataSet.Tables[TABLE_PAYMENTS].Rows)
			{
				Add(new PersonPayment(row, paymentDefinitionMealTypes));
			}
		}
		#endregion

		#region Operations
		/// <summary>
		/// Where a payment hasn't got a transaction line, add a default one
		/// </summary>
		public void AddDefaultTransactionLines()
		{
			foreach (PersonPayment payment in this)
			{
				payment.AddDefaultTransactionLine();
			}
		}

        public bool Valid()
        {
			ValidationErrors.Clear();

			foreach (PersonPayment personPayment in this)
			{
				// Only changed entries are validated, and each of their errors is copied with the
				// person's chosen full name prefixed.
				if (personPayment.Changed() && ! personPayment.Valid())
				{
					string context = "Validation error for " + personPayment.Person.ChosenFullName + ": ";
					foreach (ValidationError validationError in personPayment.ValidationErrors)
					{
						this.ValidationErrors.Add(
							new
							ValidationError(
							context + validationError.Message,
							"",
							null));
					}
				}
			}

			return ValidationErrors.Count == 0;
        }

		/// <summary>
		/// Stops at the first changed entry; an empty list reports no change.
		/// </summary>
		public bool Changed()
		{
			foreach (PersonPayment personPayment in this)
			{
				if (personPayment.Changed())
				{
					return true;
				}
			}

			return false;
		}
	
		public void ClearChangeFlags()
		{
			foreach (PersonPayment personPayment in this)
			{
				personPayment.ClearChangeFlags();
			}
		}

		public void UndoChanges()
		{
			foreach (PersonPayment personPayment in this)
			{
				personPayment.UndoChanges();
			}
		}

		public string GetPaymentsSaveXMLContent()
		{
			DatabaseXMLParameter xml = new DatabaseXMLParameter();

			foreach (PersonPayment personPayment in this)
			{
				personPayment.BuildPaymentSaveXML(xml);
			}

			return xml.XMLContent(PersonPayment.GetSaveXMLColumnNames());
		}

		public string GetTransactionLinesSaveXMLContent()
		{
			DatabaseXMLParameter xml = new DatabaseXMLParameter();

			foreach (PersonPayment personPayment in this)
			{
				personPayment.BuildTransactionLinesSaveXML(xml);
			}

			// Transaction line column names are used here, whereas the payment XML uses
			// PersonPayment's column names.
			return xml.XMLContent(TransactionLine.GetSaveXMLColumnNames());
		}

		public bool ExistsUnconfirmedPayments()
		{
			foreach (PersonPayment personPayment in this)
			{
				// Returns true as soon as an entry has a positive transaction ID and is not
				// confirmed.
				if (personPayment.FinancialTransactionID > 0 &&
					! personPayment.Confirmed)
				{
					return true;
				}
			}

			return false;
		}

		public string GetTotalAmount()
		{
			double total = 0;

			foreach (PersonPayment personPayment in this)
			{
				// One invalid amount makes the whole total an empty string, while null amounts are
				// skipped.
				if (! personPayment.TransactionAmountAttribute.Valid())
				{
					return string.Empty;
				}
				else if (! personPayment.TransactionAmountAttribute.IsNull)
				{
					total += personPayment.TransactionAmount;
				}
			}

			string format;

			if (this.Count == 0)
			{
				format = "#,0.00";
			}
			else
			{
				// Decimal places come from the first entry only. With 2 places the format is
				// #,0.00, and a total of 1234.5 prints as 1,234.50, with separators following the
				// current culture. An empty list prints 0.00.
				format = "#,0." + new string('0', this[0].TransactionAmountAttribute.DecimalPlaces);
			}

			return total.ToString(format);;
		}
		public string GetTotalCashAmount()
		{
			double total = 0;

			foreach (PersonPayment personPayment in this)
			{
				// Follows the same rules as GetTotalAmount, applied to the cash amount.
				if (! personPayment.CashTransactionAmountAttribute.Valid())
				{
					return string.Empty;
				}
				else if (! personPayment.CashTransactionAmountAttribute.IsNull)
				{
					total += personPayment.CashTransactionAmount;
				}
			}

			string format;

			if (this.Count == 0)
			{
				format = "#,0.00";
			}
			else
			{
				format = "#,0." + new string('0', this[0].CashTransactionAmountAttribute.DecimalPlaces);
			}

			return total.ToString(format);
		}

		public string GetTotalChequeAmount()
		{
			double total = 0;

			foreach (PersonPayment personPayment in this)
			{
				// Follows the same rules as GetTotalAmount, applied to the cheque amount.
				if (! personPayment.ChequeTransactionAmountAttribute.Valid())
				{
					return string.Empty;
				}
				else if (! personPayment.ChequeTransactionAmountAttribute.IsNull)
				{
					total += personPayment.ChequeTransactionAmount;
				}
			}

			string format;

			if (this.Count == 0)
			{
				format = "#,0.00";
			}
			else
			{
				format =
					"#,0." + new string('0', this[0].ChequeTransactionAmountAttribute.DecimalPlaces);
			}

			return total.ToString(format);
		}
		#endregion
		public void UpdateUnconfirmedResaves()
		{
			foreach (PersonPayment payment in this)
			{
				// Only entries with a non-null, non-zero amount whose status is Unchanged are
				// marked Updated, and their transaction lines get the same call.
				if (
					!payment.TransactionAmountAttribute.IsNull &&
					payment.TransactionAmountAttribute.Value != 0 &&
					payment.Status == StatusEnum.Unchanged
				)
				{
					payment.Status = StatusEnum.Updated;
					payment.TransactionLines.UpdateUnconfirmedResaves();
				}
			}
		}
	}
}
