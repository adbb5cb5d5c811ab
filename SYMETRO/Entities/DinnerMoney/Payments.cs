/*
 * Keeps a list of Payment objects as the value of a list attribute and fills it from a table whose
 * rows link to child rows through a relation. Change tracking, validation, clearing and undo each
 * run the base list logic first and then repeat it on every payment. Save XML is built by letting
 * each payment append its rows to one shared parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Represents a collection of <see cref="Payment" /> within an <see cref="EntityAttribute"/> 
	/// </summary>
	[DebuggerDisplay("{ToString()}")]
	public class
	Payments
	:
		ListAttribute
	{
		#region Fields
		public ValidationErrors ValidationErrors = new ValidationErrors();
		#endregion

		#region Constructors
		public Payments()
			:
			base(InformationDomainEnum.DinnerMoneyAndroid)
		{
		}

		public Payments(DataTable dataTable, DataRelation dataRelation)
			:
			this()
		{
			Populate(dataTable, dataRelation);
		}
		#endregion

		#region Operations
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

			foreach (DataRow row in dataTable.Rows)
			{
				Add(
					new
					Payment(row, dataRelation)
					);
			}
		}

		public void Add(Payment instance)
		{
			Value.Add(instance);
		}

		/// <summary>
		/// A linear search that returns the first payment whose transaction ID is set and equal to
		/// transactionID, or null when none matches or the list is empty.
		/// </summary>
		public Payment PaymentByID(int transactionID)
		{
			foreach (Payment payment in Value)
			{
				if (
					! payment.FinancialTransactionIDAttribute.IsNull &&
					payment.FinancialTransactionID == transactionID
				)
				{
					return payment;
				}
			}

			return null;
		}
		#endregion

		#region Debugging
		public override string ToString()
		{
			return 
				string.Format("Count = {0}, PreviousCount = {1}",Value.Count, PreviousValue.Count);
		}
		#endregion

		#region Inherited
		protected override IList createEmptyList()
		{
			return new List<Payment>();
		}

		/// <summary>
		/// Any change to the list itself counts; otherwise the loop stops at the first changed
		/// payment.
		/// </summary>
		protected override bool isChanged()
		{
			bool hasChanges = base.isChanged();

			if (! hasChanges)
			{
				foreach (Payment payment in Value)
				{
					if (payment.Changed())
					{
						hasChanges = true;
						break;
					}
				}
			}

			return  hasChanges;
		}

		public override bool Valid()
		{
			ValidationErrors.Clear();

			if (! base.Valid())
			{
				// Formats the base's last validation message with the description, or with Field
				// when the description is null or empty.
				string description = ! string.IsNullOrEmpty(Description) ? Description : "Field";
				string message = string.Format(lastValidationError, description);
	
				ValidationErrors.Add(new ValidationError(message, "", null));
			}

			foreach (Payment payment in Value)
			{
				if (! payment.Valid())
				{
					// Each invalid payment contributes only its first error.
					ValidationErrors.Add(payment.ValidationErrors.Item(0));
				}
			}

			return ValidationErrors.Count == 0;
		}

		public override void ClearChangeFlag()
		{
			base.ClearChangeFlag();

			foreach (Payment payment in Value)
			{
				payment.ClearChangeFlags();
			}
		}

		public override void UndoChanges()
		{
			base.UndoChanges();

			foreach (Payment payment in Value)
			{
				payment.UndoChanges();
			}
		}
		#endregion

		public string GetPaymentsSaveXMLContent()
		{
			DatabaseXMLParameter xml = new DatabaseXMLParameter();

			foreach (Payment payment in Value)
			{
				payment.BuildXMLForSaving(xml);
			}

			// Column names come from Payment, so they describe the rows each payment appended.
			return xml.XMLContent(Payment.GetSaveXMLColumnNames());
		}

	}
}
