using System;
using System.Data;
using SYMETRO.Entities;
			
namespace SYMETRO.Entities
{
	/// <summary>
	/// Payer transaction
	/// </summary>
	public class FeesTransaction: ExtendedAbstractEntity, EntityDataSetMapper.IGetAttributes
	{
		/// <summary>
		/// Range 1 to 999999 caps transaction ids at six digits.
		/// </summary>
		private IntegerAttribute		payerTransactionId = new IntegerAttribute(1, 999999, InformationDomainEnum.Internal);
		private EntityAttribute			transactionBaseType = new EntityAttribute(InformationDomainEnum.Internal,new AbstractCollectionReference(FeesCache.GetDefaultTransactionTypes));
		private StringAttribute 		transactionTypeDescription = new StringAttribute(1, 32 , InformationDomainEnum.Internal);
		private StringAttribute 		transactionReference = new StringAttribute(1, 30, InformationDomainEnum.Internal);
		private DateAttribute			transactionDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Internal);
		private IntegerAttribute	    payerStudentLinkId = new IntegerAttribute(1, 999999, InformationDomainEnum.Internal);
		private StringAttribute			pupilRef = new StringAttribute(0, 20, InformationDomainEnum.Internal);
		/// <summary>
		/// Amount and allocated figures can be negative, down to -9999999.99 with 2 decimals, but
		/// VAT cannot go below 0.
		/// </summary>
		private DoubleAttribute 		amount = new DoubleAttribute(-9999999.99, 9999999.99, 2, InformationDomainEnum.Internal);
		private DoubleAttribute 		vatAmount = new DoubleAttribute(0, 9999999.99, 2, InformationDomainEnum.Internal);
		private DoubleAttribute 		amountAllocated = new DoubleAttribute(-9999999.99, 9999999.99, 2, InformationDomainEnum.Internal);
		private DoubleAttribute 		amountOutstanding = new DoubleAttribute(-9999999.99, 9999999.99, 2, InformationDomainEnum.Internal);
		private IntegerAttribute 		batchNumber = new IntegerAttribute(InformationDomainEnum.Internal);
		private IntegerAttribute 		sequenceNumber = new IntegerAttribute(InformationDomainEnum.Internal);
		private IntegerAttribute		studentID = new IntegerAttribute(InformationDomainEnum.Internal);
		private BoolAttribute			onHold = new BoolAttribute(InformationDomainEnum.Internal);
		private StringAttribute			notes = new StringAttribute(0, 100, InformationDomainEnum.Internal);
		private IntegerAttribute		payerId = new IntegerAttribute(InformationDomainEnum.Internal);

		/// <summary>
		/// This status is written into the save XML and is not tracked by the attribute change
		/// flags.
		/// </summary>
		public FeesEntityStatusEnum Status = FeesEntityStatusEnum.Unchanged;

		private BoolAttribute			posted = new BoolAttribute( InformationDomainEnum.Internal);
		private IntegerAttribute		billingTermId = new IntegerAttribute( InformationDomainEnum.Internal);
		private IntegerAttribute		billNumber = new IntegerAttribute( InformationDomainEnum.Internal);
		private IntegerAttribute		paymentId = new IntegerAttribute( InformationDomainEnum.Internal);
		private StringAttribute			receiptType = new StringAttribute( 0, 20, InformationDomainEnum.Internal);
		private IntegerAttribute		receiptNo = new IntegerAttribute( 0, 99999999, InformationDomainEnum.Internal);

		/// <summary>
		/// default constructor
		/// </summary>
		public FeesTransaction()
		{
			initialiseAttributes();
		}
		/// <summary>
		/// initialises the values of different attributes
		/// </summary>
		public void initialiseAttributes()
		{
			// Only amountAllocated is left editable, since allocation is the one value the screen
			// changes on a loaded transaction.
			payerTransactionId.ReadOnly = true;
			payerTransactionId.Visible = false;
			transactionBaseType.Visible = false;
			transactionBaseType.ReadOnly = true;;
			transactionTypeDescription.ReadOnly = true;
			transactionReference.ReadOnly = true;
			transactionDate.ReadOnly = true;
			payerStudentLinkId.ReadOnly = true;
			pupilRef.ReadOnly  = true;
			amount.ReadOnly = true;
			amountAllocated.ReadOnly = false;
			amountOutstanding.ReadOnly = true;
			batchNumber.ReadOnly = true;
			sequenceNumber.ReadOnly = true;
			// Descriptions are set after the attributes are configured, and the Pupil Ref label
			// takes its wording from the user interface label for "Pupil".
			SetAttributeDescriptions();
		}
		/// <summary>
		/// Description tooltip.
		/// </summary>
		private void SetAttributeDescriptions()
		{
			PayerTransactionIdAttribute.Description = "Payer Transaction Id";
			TransactionBaseTypeAttribute.Description = "Base Type Id";
			TransactionTypeDescriptionAttribute.Description = "Transaction Type";
			TransactionDateAttribute.Description = "Date";
			TransactionReferenceAttribute.Description = "Reference";
			PayerStudentLinkIdAttribute.Description = "Payer Student Link Id";
			PupilRefAttribute.Description = Cache.UserInterfaceLabel("Pupil")+" Ref";
			AmountAttribute.Description = "Amount";
			AmountAllocatedAttribute.Description = "Amount Allocated";
			AmountOutstandingAttribute.Description = "Amount O/S";
			BillNumberAttribute.Description = "Bill Number";
			BatchNumberAttribute.Description = "Batch Number";
			SequenceNumberAttribute.Description = "Sequence Number";
			PaymentIdAttribute.Description = "Payment Id";
			ReceiptNoAttribute.Description = "Receipt Number";
		}

		/// <summary>
		/// FeesTransaction constructor
		/// </summary>
		/// <param name="dataRow">DataRow object</param>
		public FeesTransaction(DataRow dataRow):this()
		{
			Populate(dataRow);
		}

		/// <summary>
		/// fees payer transaction constructor
		/// </summary>
		/// <param name="tran"></param>
		public FeesTransaction (FeesTransaction tran):this()
		{
			Assign (tran);
		}
		/// <summary>
		/// assigns a FeesTransaction object to another FeesTransaction object
		/// </summary>
		/// <param name="tran"></param>
		public void Assign (FeesTransaction tran)
		{
			payerTransactionId.Value = tran.payerTransactionId.Value;
			transactionBaseType.Value = tran.transactionBaseType.Value;
			transactionTypeDescription.Value = tran.transactionTypeDescription.Value;
			transactionReference.Value = tran.transactionReference.Value;
			transactionDate.Value = tran.transactionDate.Value;
			payerStudentLinkId.Value = tran.payerStudentLinkId.Value;
			pupilRef.Value = tran.pupilRef.Value;
			amount.Value = tran.amount.Value;
			amountAllocated.Value = tran.amountAllocated.Value;
			amountOutstanding.Value = tran.amountOutstanding.Value;
			onHold.Value = tran.onHold.Value;
			notes.Value = tran.notes.Value;
			studentID.Value = tran.studentID.Value;
			payerId.Value = tran.payerId.Value;
			batchNumber.Value = tran.batchNumber.Value;
			sequenceNumber.Value = tran.sequenceNumber.Value;
			posted.Value = tran.posted.Value;
			billingTermId.Value = tran.billingTermId.Value;
			billNumber.Value = tran.billNumber.Value;
			paymentId.Value = tran.paymentId.Value;
			receiptType.Value = tran.receiptType.Value;
			vatAmount.Value = tran.vatAmount.Value;
			receiptNo.Value = tran.receiptNo.Value;
		}

		/// <summary>
		/// populates the attribute value recieved from the databasse
		/// </summary>
		/// <param name="dataRow"></param>
		public override void Populate(DataRow dataRow)
		{
			// The column names are display-style strings such as "Amount O/S", so they must match
			// the query's aliases exactly.
			SqlBinding.BindAttribute( dataRow, "Payer Transaction Id", PayerTransactionIdAttribute);
			SqlBinding.BindAttribute( dataRow, "Base Type Id", TransactionBaseTypeAttribute);
			SqlBinding.BindAttribute( dataRow, "Transaction Type", TransactionTypeDescriptionAttribute);
			SqlBinding.BindAttribute( dataRow, "Reference", TransactionReferenceAttribute);
			SqlBinding.BindAttribute( dataRow, "Transaction Date", TransactionDateAttribute);
			SqlBinding.BindAttribute( dataRow, "Payer Student Link Id", PayerStudentLinkIdAttribute);
			SqlBinding.BindAttribute( dataRow, "Pupil Ref", PupilRefAttribute);
			SqlBinding.BindAttribute( dataRow, "student_id", StudentIDAttribute);
			SqlBinding.BindAttribute( dataRow, "Amount", AmountAttribute);
			SqlBinding.BindAttribute( dataRow, "Amount Allocated", AmountAllocatedAttribute);
			SqlBinding.BindAttribute( dataRow, "Amount O/S", AmountOutstandingAttribute);
			SqlBinding.BindAttribute( dataRow, "Batch Number", BatchNumberAttribute);
			SqlBinding.BindAttribute( dataRow, "Sequence Number", SequenceNumberAttribute);
			SqlBinding.BindAttribute( dataRow, "On Hold", OnHoldAttribute);
			SqlBinding.BindAttribute( dataRow, "Notes", NotesAttribute);
			SqlBinding.BindAttribute( dataRow, "payer_id", payerId);			
			SqlBinding.BindAttribute( dataRow, "posted", posted);
			SqlBinding.BindAttribute( dataRow, "billing_term_id", billingTermId);
			SqlBinding.BindAttribute( dataRow, "bill_number", billNumber);
			SqlBinding.BindAttribute( dataRow, "Payment Id", paymentId);
			SqlBinding.BindAttribute( dataRow, "Receipt_Type_Code", receiptType);
			SqlBinding.BindAttribute( dataRow, "VAT Amount", VatAmountAttribute);
			SqlBinding.BindAttribute( dataRow, "receipt_number", ReceiptNoAttribute);
			// On Hold is defaulted to false when the column is null, because GenerateXML reads
			// onHold.Value to write "1" or "0".
			if (onHold.IsNull)
			{
				onHold.Value = false;
			}
			// Flags are cleared last, so the onHold default does not mark a freshly loaded row as
			// changed.
			ClearChangeFlags();
		}
        public string Description
        {
            get
            {
                return this.transactionTypeDescription.Value;
            }
        }
	    #region Properties
        /// <summary>
        /// Gets or sets a payer transaction ID.
        /// </summary>
		public int ID 
		{
			get
			{
				return this.payerTransactionId.Value;
			}
			set
			{
				this.payerTransactionId.Value = value;
			}
		}
	
		/// <summary>
		/// Gets the payer transaction Id from the Attribute.
		/// </summary>
		public int PayerTransactionId
		{
			get
			{
				return this.payerTransactionId.Value;
			}
		}
		
		/// <summary>
		/// Gets the transaction base type.
		/// </summary>
		public FeesTransactionTypeNormally TransactionBaseType 
		{
			get
			{
				return this.transactionBaseType.Value as FeesTransactionTypeNormally;
			}
		}

		/// <summary>
		/// Gets the transaction description from the Attribute.
		/// </summary>
		public string TransactionTypeDescription
		{
			get
			{
				return this.transactionTypeDescription.Value;
			}
		}
		
		/// <summary>
		/// Gets the transaction reference from the Attribute.
		/// </summary>
		public string TransactionReference
		{
			get
			{
				return this.transactionReference.Value;
			}
		}
		
		/// <summary>
		/// Gets the transaction date from the Attribute.
		/// </summary>
		public DateTime TransactionDate
		{
			get
			{
				return this.transactionDate.Value;
			}
		}
		
		/// <summary>
		/// Gets the payer student link Id from the Attribute.
		/// </summary>
		public int PayerStudentLinkId
		{
			get
			{
				return this.payerStudentLinkId.Value;
			}
		}
		
		/// <summary>
		/// Gets the pupil reference from the Attribute.
		/// </summary>
		public string PupilRef
		{
			get
			{
				return this.pupilRef.Value;
			}
		}
		
		/// <summary>
		/// Gets the amount of the transaction.
		/// </summary>
		public double Amount
		{
			get
			{
				return this.amount.Value;
			}
		}
	
		/// <summary>
		/// Gets the Vat amount of the transaction.
		/// </summary>
		public double VatAmount
		{
			get
			{
				return this.vatAmount.Value;
			}
		}

		/// <summary>
		/// Gets the amount of the transaction allocated.
		/// </summary>
		public double AmountAllocated
		{
			get
			{
				return this.amountAllocated.Value;
			}
			set
			{
				this.amountAllocated.Value = value;
			}
		}
		/// <summary>
		/// Gets the amount of the transaction outstanding.
		/// </summary>
		public double AmountOutstanding
		{
			get
			{
				return this.amountOutstanding.Value;
			}
		}
		
		/// <summary>
		/// Gets the batch number from the transaction.
		/// </summary>
		public int BatchNumber
		{
			get
			{
				return this.batchNumber.Value;
			}
			set
			{
				this.batchNumber.Value = value;
			}
		}
		
		/// <summary>
		/// Gets the sequence number from the transaction.
		/// </summary>
		public int SequenceNumber
		{
			get
			{
				return this.sequenceNumber.Value;
			}
			set
			{
				this.sequenceNumber.Value = value;
			}
		}
		
		/// <summary>
		/// Gets the student ID link with this transaction from the database.
		/// </summary>
		public int StudentID
		{
			get
			{
				return this.studentID.Value;
			}
		}
		
		/// <summary>
		/// Returns true if this transaction has been placed on hold
		/// </summary>
		public bool OnHold
		{
			get
			{
				return this.onHold.Value;
			}
		}
		/// <summary>
		/// Gets the notes from the database for this transasction.
		/// </summary>
		public string Notes
		{
			get
			{
				return this.notes.Value;
			}
		}
		
		/// <summary>
		/// Gets the ID of the payer associated with this transaction.
		/// </summary>
		public int PayerID
		{
			get
			{
				return this.payerId.Value;
			}
		}

		/// <summary>
		/// Returns true if this transaction has been posted.
		/// </summary>
		public bool Posted
		{
			get
			{
				return this.posted.Value;
			}
		}

		/// <summary>
		/// Gets the billing term ID of this transaction.
		/// </summary>
		public int BillingTermId
		{
			get
			{
				return this.billingTermId.Value;
			}
		}
		#endregion
		#region Attribute Properties
		/// <summary>
		/// Gets the payer transaction ID as an integer attribute.
		/// </summary>
		public IntegerAttribute PayerTransactionIdAttribute
		{
			get
			{
				return this.payerTransactionId;
			}
		}
		
		/// <summary>
		/// Gets the transaction base type as an entity attribute.
		/// </summary>
		public EntityAttribute TransactionBaseTypeAttribute
		{
			get
			{
				return this.transactionBaseType;
			}
		}
		
		/// <summary>
		/// Gets the transactionDescription as a string attribute.
		/// </summary>
		public StringAttribute TransactionTypeDescriptionAttribute
		{
			get
			{
				return transactionTypeDescription;
			}
		}

		/// <summary>
		/// Gets the transaction reference as a string attribute.
		/// </summary>
		public StringAttribute TransactionReferenceAttribute
		{
			get
			{
				return this.transactionReference;
			}
		}
		
		/// <summary>
		/// Gets the transaction date as a date attribute.
		/// </summary>
		public DateAttribute TransactionDateAttribute
		{
			get
			{
				return this.transactionDate;
			}
		}
		
		/// <summary>
		/// Gets the paye student link ID as an integer attribute.
		/// </summary>
		public IntegerAttribute PayerStudentLinkIdAttribute
		{
			get
			{
				return this.payerStudentLinkId;
			}
		}
		
		/// <summary>
		/// Gets the pupil reference as a string attribute.
		/// </summary>
		public StringAttribute PupilRefAttribute
		{
			get
			{
				return this.pupilRef;
			}
		}
		
		/// <summary>
		/// Gets the transaction amount as a double attribute.
		/// </summary>
		public DoubleAttribute AmountAttribute
		{
			get
			{
				return this.amount;
			}
		}

		/// <summary>
		/// Gets the VAT amount as a double attribute.
		/// </summary>
		public DoubleAttribute VatAmountAttribute
		{
			get
			{
				return this.vatAmount;
			}
		}

		/// <summary>
		/// Gets the Amount allocated as a double attribute.
		/// </summary>
		public DoubleAttribute AmountAllocatedAttribute
		{
			get
			{
				return this.amountAllocated;
			}
		}
		
		/// <summary>
		/// Gets the amount outstanding as a double attribute.
		/// </summary>
		public DoubleAttribute AmountOutstandingAttribute
		{
			get
			{
				return this.amountOutstanding;
			}
		}
		
		/// <summary>
		/// Gets the batch number as an integer attribute.
		/// </summary>
		public IntegerAttribute BatchNumberAttribute
		{
			get
			{
				return this.batchNumber;
			}
		}
		
		/// <summary>
		/// Gets the sequence number as an integer attribute
		/// </summary>
		public IntegerAttribute SequenceNumberAttribute
		{
			get
			{
				return this.sequenceNumber;
			}
		}
		
		/// <summary>
		/// Gets the student ID as an integer attribute.
		/// </summary>
		public IntegerAttribute StudentIDAttribute
		{
			get
			{
				return this.studentID;
			}
		}
		
		/// <summary>
		/// gets On hold status as a boolean attribute.
		/// </summary>
		public BoolAttribute OnHoldAttribute
		{
			get
			{
				return this.onHold;
			}
		}

		/// <summary>
		/// gets the notes as a string attribute.
		/// </summary>
		public StringAttribute NotesAttribute
		{
			get
			{
				return this.notes;
			}
		}
		/// <summary>
		/// gets the payer ID as an integer attribute.
		/// </summary>
		public IntegerAttribute PayerIDAttribute
		{
			get
			{
				return this.payerId;
			}
		}

		/// <summary>
		/// gets the posted status as a boolean attribute.
		/// </summary>
		public BoolAttribute PostedAttribute
		{
			get
			{
				return this.posted;
			}
		}
		/// <summary>
		/// gets the billing term ID as a integer attribute.
		/// </summary>
		public IntegerAttribute BillingTermIdAttribute
		{
			get
			{
				return this.billingTermId;
			}
		}

		/// <summary>
		/// gets the bill number as a integer attribute.
		/// </summary>
		public IntegerAttribute BillNumberAttribute
		{
			get
			{
				return this.billNumber;
			}
		}

		/// <summary>
		/// Gets the payment id for this transaction.
		/// </summary>
		public int PaymentId
		{
			get
			{
				return this.paymentId.Value;
			}
			set
			{
				this.paymentId.Value = value;
			}
		}

		/// <summary>
		/// Gets the reciept type for this transaction.
		/// </summary>
		public string ReceiptType
		{
			get
			{
				return this.receiptType.Value;
			}
		}

		/// <summary>
		/// gets the payment id as a integer attribute.
		/// </summary>
		public IntegerAttribute PaymentIdAttribute 
		{
			get
			{
				return this.paymentId;
			}
		}

		/// <summary>
		/// gets the reciept type as a string attribute
		/// </summary>
		public StringAttribute ReceiptTypeAttribute
		{
			get
			{
				return this.receiptType;
			}
		}

		/// <summary>
		/// Represents the receipt number against this transaction.
		/// </summary>
		public int ReceiptNo
		{
			get
			{
				return this.receiptNo.Value;
			}
			set
			{
				this.receiptNo.Value = value;
			}
		}

		/// <summary>
		/// Represents the receipt number against this transaction
		/// as an IntegerAttribute.
		/// </summary>
		public IntegerAttribute ReceiptNoAttribute
		{
			get
			{
				return this.receiptNo;
			}
		}
		#endregion

		#region IGetAttributes Members

		/// <summary>
		/// Lists the attributes mapped to dataset columns, in column order. On hold, notes, VAT and
		/// receipt fields are not included.
		/// </summary>
		public AbstractAttribute[] Attributes()
		{
			return  new AbstractAttribute[]
				{ 
					this.PayerTransactionIdAttribute,
					this.TransactionBaseTypeAttribute,
					this.PayerStudentLinkIdAttribute,
					this.PupilRefAttribute , 
					this.TransactionTypeDescriptionAttribute ,
					this.TransactionDateAttribute ,
					this.TransactionReferenceAttribute ,
					this.AmountAttribute ,
					this.AmountAllocatedAttribute ,
					this.AmountOutstandingAttribute ,
					this.BillingTermIdAttribute, 
					this.BatchNumberAttribute ,
					this.SequenceNumberAttribute, 
					this.PaymentIdAttribute,
				} ;
		}

		#endregion
		#region XML Save methods

		/// <summary>
		/// Generates an XML element that represents the FeesTransaction.
		/// </summary>
		/// <param name="xmlParameter">DatabaseXMLParameter object.</param>

		public void GenerateXML(DatabaseXMLParameter xmlParameter)
		{
			// The argument order must match GetXMLColumnNames: id, on_hold, onhold_notes, status.
			xmlParameter.AppendData( 
				this.PayerTransactionIdAttribute,
				this.OnHoldAttribute.Value ? "1":"0",
				this.NotesAttribute,
				(int)this.Status
				) ;
		}

		/// <summary>
		/// Returns a list of collumn names that match the DatabaseXMLParameter object.
		/// </summary>
		/// <returns>A list of the collumn names</returns>
		static public string[] GetXMLColumnNames()
		{
			// Any change here needs the same change in GenerateXML, because the values are matched
			// by position.
			return new string[] { "payer_transaction_id" , "on_hold" , "onhold_notes", "status" } ;
		}

		/// <summary>
		/// Generates the XML string representing this transaction
		/// </summary>
		/// <returns></returns>
		public string BuildSaveXML(DatabaseXMLParameter xmlParameter)
		{
			this.GenerateXML(xmlParameter );
			return xmlParameter.XMLContent(FeesTransaction.GetXMLColumnNames());
		}
		#endregion

  }

}
