using System.Data;
using System.Xml;


namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesDebitCreditTransactionLink.
	/// </summary>
	public class FeesDebitCreditTransactionLink : IValidateable
	{
		/// <summary>
		/// The allocation, credit and link ids accept any value up to 9999999, including zero and
		/// negatives. The debit id must be between 1 and 9999999.
		/// </summary>
		private IntegerAttribute	debitAllocationId = new IntegerAttribute(int.MinValue, 9999999, InformationDomainEnum.General);
		private IntegerAttribute	debitTransactionId = new IntegerAttribute(1, 9999999, InformationDomainEnum.General);
		private IntegerAttribute	creditTransactionId	= new IntegerAttribute(int.MinValue, 9999999, InformationDomainEnum.General);
		/// <summary>
		/// The amount must be between 0 and 9999999.99 with 2 decimal places, so a negative
		/// allocation fails Valid().
		/// </summary>
		private DoubleAttribute		amountAllocated = new DoubleAttribute(0, 9999999.99, 2, InformationDomainEnum.General);
		private IntegerAttribute	payerPayforLinkID	= new IntegerAttribute(int.MinValue, 9999999, InformationDomainEnum.General);

		//validation error holder
		public ValidationErrors ValidErrors = new ValidationErrors();


		/// <summary>
		/// FeesDebitCreditTransactionLink.
		/// </summary>
		public FeesDebitCreditTransactionLink()
		{
		}

		/// <summary>
		/// This method Fees Debit Credit Transaction Link.
		/// </summary>
		public FeesDebitCreditTransactionLink(DataRow dataRow):this()
		{
			this.Populate(dataRow);
		}

		/// <summary>
		/// This method Populate Data row.
		/// </summary>
		public void Populate(DataRow dataRow)
		{
			// Change flags are cleared after binding, so a loaded link starts out unchanged.
			SqlBinding.BindAttribute(dataRow, "debit_allocation_id", this.DebitAllocationIdAttribute);
			SqlBinding.BindAttribute(dataRow, "debit_id", this.DebitTransactionIdAttribute);
			SqlBinding.BindAttribute(dataRow, "credit_id", this.CreditTransactionIdAttribute);
			SqlBinding.BindAttribute(dataRow, "amount", this.AmountAllocatedAttribute);
			SqlBinding.BindAttribute(dataRow, "payer_payfor_link_id", this.PayerPayforLinkIDAttribute);
			ClearChangeFlags();
		}

		/// <summary>
		/// Assign.
		/// </summary>
		public void Assign(FeesDebitCreditTransactionLink newLink)
		{
			// Copies values only. Change flags are left set, so after Assign the link reports
			// Changed() wherever values differ.
			this.debitAllocationId.Value = newLink.debitAllocationId.Value;
			this.debitTransactionId.Value = newLink.debitTransactionId.Value;
			this.creditTransactionId.Value = newLink.creditTransactionId.Value;
			this.amountAllocated.Value = newLink.amountAllocated.Value;
			this.payerPayforLinkID.Value = newLink.payerPayforLinkID.Value;
		}

		/// <summary>
		/// This method builds the XML content required in database call
		/// </summary>
		/// <param name="xmlParameter">Used to store the Xml fragment.</param>
		public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
		{

			// payerPayforLinkID is not sent. The four entries must stay in the same order as
			// GetXMLColumnNames.
			object[] data = {
								this.DebitAllocationIdAttribute,
								this.DebitTransactionIdAttribute,
								this.CreditTransactionIdAttribute,
								this.AmountAllocatedAttribute
							};
			xmlParameter.AppendData(data);

		}

		/// <summary>
		/// This method returns columns name of the xml. See buildSaveXML method.
		/// </summary>
		public static string[] GetXMLColumnNames()
		{
			//Ensure that the array passed here and to the ...Xml... calls in buildSaveXML
			// contain the same members and in the same order.
			return new string[] {"debit_allocation_id",
									"payer_debit_transaction_id", 
									"payer_credit_transaction_id",
									"amount"};
		}

		/// <summary>
		/// This method clears the change flag of this entity.
		/// </summary>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// This method valids this entity.
		/// </summary>
		/// <returns>True if this entity is valid.</returns>
		public bool Valid()
		{
			bool ret = true;
			this.ValidErrors.Clear();
			// Errors are cleared first, so the list only holds the result of this call.
			ret = AbstractAttribute.Valid(this, this.ValidErrors);
			return ret;
		}

		/// <summary>
		/// This method tests if this entity has been changed.
		/// </summary>
		/// <returns>True if and only if this entity has been changed.</returns>
		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		/// <summary>
		/// This method makes this entity NOT changed.
		/// </summary>
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}

		/// <summary>
		/// This property represents the identifier of a DebitCreditTransactionLink.
		/// </summary>
		public int DebitAllocationId
		{
			get
			{
				return debitAllocationId.Value;
			}
			set
			{
				debitAllocationId.Value = value;
			}
		}

		/// <summary>
		/// This property represents the Transaction Id of a DebitCreditTransactionLink.
		/// </summary>
		public int DebitTransactionId
		{
			get
			{
				return debitTransactionId.Value;
			}
			set
			{
				debitTransactionId.Value = value;
			}
		}

		/// <summary>
		/// CreditTransactionId.
		/// </summary>
		public int CreditTransactionId
		{
			get
			{
				return creditTransactionId.Value;
			}
			set
			{
				creditTransactionId.Value = value;
			}
		}

		/// <summary>
		/// This property represents the Allocated Amount of a DebitCreditTransactionLink.
		/// </summary>
		public double AmountAllocated
		{
			get
			{
				return amountAllocated.Value;
			}
			set
			{
				amountAllocated.Value = value;
			}
		}

		/// <summary>
		/// This property represents the PayerPayforLinkID of a DebitCreditTransactionLink.
		/// </summary>
		public int PayerPayforLinkID
		{
			get
			{
				return payerPayforLinkID.Value;
			}
			set
			{
				payerPayforLinkID.Value = value;
			}
		}

		/// <summary>
		/// This property returns access to the IntegerAttribute DebitAllocationIdAttribute.
		/// </summary>
		public IntegerAttribute DebitAllocationIdAttribute
		{
			get
			{
				return this.debitAllocationId;
			}
		}

		/// <summary>
		/// This property returns access to the IntegerAttribute DebitTransactionIdAttribute.
		/// </summary>
		public IntegerAttribute DebitTransactionIdAttribute
		{
			get
			{
				return this.debitTransactionId;
			}
		}

		/// <summary>
		/// This property returns access to the IntegerAttribute CreditTransactionIdAttribute.
		/// </summary>
		public IntegerAttribute CreditTransactionIdAttribute
		{
			get
			{
				return this.creditTransactionId;
			}
		}

		/// <summary>
		/// This property returns access to the DoubleAttribute AmountAllocatedAttribute.
		/// </summary>
		public DoubleAttribute AmountAllocatedAttribute
		{
			get
			{
				return this.amountAllocated;
			}
		}

		/// <summary>
		/// This property returns access to the IntegerAttribute PayerPayforLinkIDAttribute.
		/// </summary>
		public IntegerAttribute PayerPayforLinkIDAttribute
		{
			get
			{
				return this.payerPayforLinkID;
			}
		}
	}
}
