/*
 * List attribute holding AdditionalTransaction objects in a List<AdditionalTransaction>, filled
 * with one transaction per DataTable row. Change detection, clearing flags and undo pass through
 * to each transaction after the list's own handling. Valid gathers list errors plus the first
 * error of each invalid transaction. The two save methods each build one XML parameter across all
 * transactions: one for the transactions and one for their lines.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;


namespace SYMETRO.Entities.DinnerMoney
{
	public class AdditionalTransactions : ListAttribute
	{
		public ValidationErrors ValidationErrors = new ValidationErrors();

		public AdditionalTransactions() : base(InformationDomainEnum.None)
		{
		}

		public AdditionalTransactions(DataTable dataTable, DataRelation dataRelation)
			: this()
		{
			if (dataTable == null)
			{
				throw new ArgumentNullException("dataTable");
			}
			if (dataRelation == null)
			{
				throw new ArgumentNullException("dataRelation");
			}

			Populate(dataTable, dataRelation);
		}

		public void Populate(DataTable dataTable, DataRelation dataRelation)
		{
			if (dataTable == null)
			{
				throw new ArgumentNullException("dataTable");
			}
			if (dataRelation == null)
			{
				throw new ArgumentNullException("dataRelation");
			}

			foreach (DataRow dataRow in dataTable.Rows)
			{
				Add(new AdditionalTransaction(dataRow, dataRelation));
			}
		}

		public void Add(AdditionalTransaction instance)
		{
			Value.Add(instance);
		}

		public void Sort() {
			// The cast relies on createEmptyList supplying a List<AdditionalTransaction>. Sorting
			// ascending and then reversing puts the latest date first, and on one date unnumbered
			// transactions come before numbered ones.
			List<AdditionalTransaction> list = (List<AdditionalTransaction>)Value;
			list.Sort();
			list.Reverse();
		}

		#region ListAttribute abstract methods

		protected override IList createEmptyList()
		{
			return new List<AdditionalTransaction>();
		}

		protected override bool isChanged()
		{
			// The list counts as changed if the list itself changed or any one transaction reports
			// a change. The loop stops at the first changed transaction.
			bool changed = base.isChanged();
			if (!changed)
			{
				foreach (AdditionalTransaction cashRefund in Value)
				{
					if (cashRefund.Changed())
					{
						changed = true;
						break;
					}
				}
			}
			return changed;
		}

		public override bool Valid()
		{
			ValidationErrors.Clear();

			if (!base.Valid())
			{
				// Falls back to "Field" when the list has no description.
				string description = !String.IsNullOrEmpty(Description) ? Description : "Field";
				string message = string.Format(lastValidationError, description);
				ValidationErrors.Add(new ValidationError(message, ""));
			}
			foreach (AdditionalTransaction cashRefund in Value)
			{
				if (!cashRefund.Valid())
				{
					// Only the first error of each invalid transaction is reported, prefixed with
					// "Additional Transaction: ".
					ValidationErrors.Add(new ValidationError("Additional Transaction: " + cashRefund.ValidationErrors.Item(0).Message, ""));
				}
			}

			return ValidationErrors.Count == 0;
		}

		public override void ClearChangeFlag()
		{
			base.ClearChangeFlag();
			foreach (AdditionalTransaction cashRefund in Value)
			{
				cashRefund.ClearChangeFlags();
			}
		}

		public override void UndoChanges()
		{
			base.UndoChanges();
			foreach (AdditionalTransaction cashRefund in Value)
			{
				cashRefund.UndoChanges();
			}
		}

		#endregion

		#region Utility methods

		/// <summary>
		/// Transactions with a null ID are skipped. Returns null when none matches.
		/// </summary>
		public AdditionalTransaction AdditionalTransactionByID(int transactionID)
		{
			foreach (AdditionalTransaction additionalTransaction in Value)
			{
				if (!additionalTransaction.FinancialTransactionIDAttribute.IsNull &&
					additionalTransaction.FinancialTransactionID == transactionID)
				{
					return additionalTransaction;
				}
			}

			return null;
		}

		public override string ToString()
		{
			return string.Format("Count = {0}, PreviousCount = {1}", Value.Count, PreviousValue.Count);
		}

		#endregion

		/// <summary>
		/// Transactions whose status is Unchanged contribute no row. The column names come from the
		/// static list, so they line up with each row's slots.
		/// </summary>
		public string GetAdditionalTransactionsSaveXMLContent()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

			foreach (AdditionalTransaction cashRefund in Value)
			{
				cashRefund.BuildXMLForSaving(xmlParameter);
			}

			return xmlParameter.XMLContent(AdditionalTransaction.GetSaveXMLColumnNames());
		}

		public string GetTransactionLinesSaveXMLContent()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

			foreach (AdditionalTransaction cashRefund in Value)
			{
				cashRefund.BuildTransactionLinesSaveXML(xmlParameter);
			}

			return xmlParameter.XMLContent(TransactionLine.GetSaveXMLColumnNames());
		}
	}
}
