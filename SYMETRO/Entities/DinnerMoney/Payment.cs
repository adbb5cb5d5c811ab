/*
 * Holds one financial transaction as a set of attribute objects that are filled from a DataRow by
 * Populate, copied by Assign and written out as one row of values by BuildXMLForSaving, in the
 * column order that GetSaveXMLColumnNames returns. The constructor wires change handlers into a
 * chain. Entering a cash or cheque amount copies it into transactionAmount, locks the other box
 * and sets the payment type. A change to transactionAmount then pushes the amount into the first
 * transaction line when there is no split. The status field, the lines and the attribute change
 * flags together decide Changed, and saving is skipped entirely while status is Unchanged.
 */
using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Represents financial transaction table attributes. 
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("TransactionDate={transactionDate}, TransactionAmount={transactionAmount}")]
	public class Payment : IValidateable, IAttributeItemEntity
	{
		public static readonly string ENTITY_NAME = Text.ReplaceTexts("Payment");	
	
			
		/// <summary>
		/// Key of the transaction; BuildXMLForSaving writes it in slot 0 even for a deleted
		/// payment, so the row can still be identified.
		/// </summary>
		protected readonly IntegerAttribute	financialTransactionID = new IntegerAttribute(InformationDomainEnum.DinnerMoney);
		/// <summary>
		/// The upper bound DateTime.Today is read once when the Payment is constructed, so an
		/// object kept past midnight still uses the earlier day as its limit.
		/// </summary>
		protected readonly DateAttribute	transactionDate = new DateAttribute(SYMETRO.Entities.Cache.DBMinDate, System.DateTime.Today, InformationDomainEnum.DinnerMoney);
		/// <summary>
		/// Built with the same arguments as the cash and cheque amounts, so a value copied from
		/// either box stays within the same limits.
		/// </summary>
		protected readonly DoubleAttribute transactionAmount = new DoubleAttribute(0, 999999.99, 2, InformationDomainEnum.DinnerMoney);
		/// <summary>
		/// Read from the row and copied by Assign, but it is not among the values BuildXMLForSaving
		/// writes.
		/// </summary>
		protected readonly IntegerAttribute transactionNumber = new IntegerAttribute(InformationDomainEnum.DinnerMoney);

		protected readonly StringAttribute	externalRef = new StringAttribute(0, 10, InformationDomainEnum.DinnerMoney);
		protected readonly StringAttribute	externalID = new StringAttribute(0, 36, InformationDomainEnum.DinnerMoney);
		/// <summary>
		/// Allowed values come from Cache.GetPaymentTypes; the handlers and PaymentStatus compare
		/// the value against Cache.PaymentTypeCash and Cache.PaymentTypeCheque.
		/// </summary>
		protected readonly EntityAttribute paymentType = new EntityAttribute(InformationDomainEnum.DinnerMoney, new AbstractCollectionReference(Cache.GetPaymentTypes));
		protected readonly BoolAttribute confirmed = new BoolAttribute(InformationDomainEnum.DinnerMoney, false);
		/// <summary>
		/// No property exposes this value; only whether it is null matters, through Banked.
		/// </summary>
		protected readonly IntegerAttribute bankingReturnID = new IntegerAttribute(InformationDomainEnum.DinnerMoney);
		/// <summary>
		/// Reversed and returned are built with the same flag as confirmed; their values come
		/// from the row in Populate or from Assign.
		/// </summary>
		protected readonly BoolAttribute reversed = new BoolAttribute(InformationDomainEnum.DinnerMoney, false);
		protected readonly BoolAttribute returned = new BoolAttribute(InformationDomainEnum.DinnerMoney, false);
		protected readonly StringAttribute	reference = new StringAttribute(0, 30, InformationDomainEnum.DinnerMoney);
		protected readonly StringAttribute	payerName = new StringAttribute(0, 100, InformationDomainEnum.DinnerMoney);
		protected readonly StringAttribute	notes = new StringAttribute(0, 1000, InformationDomainEnum.DinnerMoney);

		/// <summary>
		/// Allocation lines for the payment; the line with display order 1 is kept in step with
		/// transactionAmount while at most one allocatee exists.
		/// </summary>
		protected readonly TransactionLines transactionLines = new TransactionLines();

		/// <summary>
		/// The cheque and cash boxes are alternative inputs; whichever is filled first drives
		/// transactionAmount and locks the other.
		/// </summary>
		protected readonly DoubleAttribute chequeTransactionAmount = new DoubleAttribute(0, 999999.99, 2, InformationDomainEnum.DinnerMoney);
		protected readonly DoubleAttribute cashTransactionAmount = new DoubleAttribute(0, 999999.99, 2, InformationDomainEnum.DinnerMoney);

		/// <summary>
		/// Reset to Unchanged by Populate and UndoChanges; BuildXMLForSaving writes nothing while
		/// it is Unchanged, and otherwise saves its byte value in the last column.
		/// </summary>
		protected StatusEnum status      = StatusEnum.Unchanged;

		/// <summary>
		/// Validation errors.
		/// </summary>
		public ValidationErrors	ValidationErrors = new ValidationErrors();


		/// <summary>
		/// Constructs a new Payment.
		/// </summary>
		public Payment() : base()
		{
            // Combined with the delegate below, a date must be present, within its range, and pass
            // the academic-year check.
            transactionDate.Required = true;
            transactionDate.ValidationDelegate = transactionDate_ValidationDelegate;
            // The handlers chain: a cash or cheque handler sets transactionAmount.Value, which
            // raises this handler in turn, so one cash entry reaches the first transaction line.
            this.transactionAmount.AttributeValueChanged += new AttributeValueChangedHandler(transactionAmount_AttributeValueChanged);
            this.cashTransactionAmount.AttributeValueChanged += new AttributeValueChangedHandler(cashTransactionAmount_AttributeValueChanged);
            this.chequeTransactionAmount.AttributeValueChanged += new AttributeValueChangedHandler(chequeTransactionAmount_AttributeValueChanged);
		}


		/// <summary>
		/// Constructs a new Payment from a picked row
		/// </summary>
		public Payment(DataRow dataRow, DataRelation dataRelation) : this()
		{
			// Populate is virtual, so in a subclass its override runs here, before that subclass's
			// constructor body.
			this.Populate(dataRow, dataRelation);
		}


        /// <summary>
        /// Example: entering 12.50 as cheque sets transactionAmount to 12.50 and locks it, then
        /// locks and clears the cash box and sets the type to cheque. Clearing the cheque box
        /// instead nulls transactionAmount, unlocks cash and clears the type.
        /// </summary>
        private void chequeTransactionAmount_AttributeValueChanged(object sender, AttributeValueChangedEventArgs args)
        {
            // The cash handler locks this box before clearing it, so any change event raised by
            // that clearing stops here instead of overwriting transactionAmount again.
            if (this.chequeTransactionAmount.ReadOnly)
            {
                return;
            }

            this.transactionAmount.Value = this.chequeTransactionAmount.Value;
            // IsNull is copied after Value, so the final null state matches the cheque box
            // whatever setting Value did to it.
            this.transactionAmount.IsNull = this.chequeTransactionAmount.IsNull;
            // transactionAmount stays locked in both branches once either box has driven it.
            this.transactionAmount.ReadOnly = true;

            if (this.transactionAmount.IsNull)
            {
                this.cashTransactionAmount.ReadOnly = false;
                this.paymentType.Value = null;
            }
            else
            {
                // Locking before FromString(null) makes the cash handler return at once for this
                // clearing, so it cannot null transactionAmount.
                this.cashTransactionAmount.ReadOnly = true;
                this.cashTransactionAmount.FromString(null);
                this.paymentType.Value = Cache.PaymentTypeCheque;
            }
        }
		
        
        /// <summary>
        /// Mirror of the cheque handler with the roles swapped: a cash entry locks and clears the
        /// cheque box and sets the type to cash.
        /// </summary>
        private void cashTransactionAmount_AttributeValueChanged(object sender, AttributeValueChangedEventArgs args)
        {
            if (this.cashTransactionAmount.ReadOnly)
            {
                return;
            }

            this.transactionAmount.Value = this.cashTransactionAmount.Value;
            this.transactionAmount.IsNull = this.cashTransactionAmount.IsNull;
            this.transactionAmount.ReadOnly = true;

            if (this.transactionAmount.IsNull)
            {
                this.chequeTransactionAmount.ReadOnly = false;
                this.paymentType.Value = null;
            }
            else
            {
                // Locked before being cleared so that the cheque handler ignores the resulting
                // change.
                this.chequeTransactionAmount.ReadOnly = true;
                this.chequeTransactionAmount.FromString(null);
                this.paymentType.Value = Cache.PaymentTypeCash;			
            }
        }
		
		
        /// <summary>
        /// Keeps the first line equal to the total only when there is no split. Example: with two
        /// allocatees at 6 and 4, changing the total from 10 to 12 leaves both lines untouched.
        /// </summary>
        private void transactionAmount_AttributeValueChanged(object sender, AttributeValueChangedEventArgs args)
        {
            TransactionLine transactionLine = this.transactionLines.ItemByDisplayOrder(1);
            // No line with display order 1 yet, for example before any lines are loaded, so there
            // is nothing to keep in step.
            if (transactionLine == null)
            {
                return;
            }

            if (this.transactionLines.GetAllocateesCount() <= 1)
            {
                // Copied as a value plus a null flag so that a cleared total also clears the line
                // amount.
                transactionLine.LineAmountAttribute.Value = this.transactionAmount.Value;
                transactionLine.LineAmountAttribute.IsNull = this.transactionAmount.IsNull;
            }
        }
	    		

		#region Attributes

		public IntegerAttribute	FinancialTransactionIDAttribute
		{
			get{ return this.financialTransactionID;}
		}

		public DateAttribute	TransactionDateAttribute
		{
			get{ return this.transactionDate;}
		}

		public DoubleAttribute TransactionAmountAttribute
		{
			get{ return this.transactionAmount;}
		}
        
        public IntegerAttribute	TransactionNumberAttribute
		{
			get{ return this.transactionNumber;}
		}

		public StringAttribute	ExternalRefAttribute
		{
			get{ return this.externalRef;}
		}

		public StringAttribute	ExternalIDAttribute
		{
			get{ return this.externalID;}
		}

		public EntityAttribute PaymentTypeAttribute
		{
			get{ return this.paymentType;}
		}

		public BoolAttribute ConfirmedAttribute
		{
			get{ return this.confirmed;}
		}

        public BoolAttribute ReversedAttribute
		{
			get{ return this.reversed;}
		}

        public BoolAttribute ReturnedAttribute
		{
			get{ return this.returned;}
		}

        public StringAttribute ReferenceAttribute
		{
			get{ return this.reference;}
		}

        public StringAttribute PayerNameAttribute
		{
			get{ return this.payerName;}
		}

        public StringAttribute NotesAttribute
		{
			get{ return this.notes;}
		}

        public DoubleAttribute CashTransactionAmountAttribute
		{
			get{ return this.cashTransactionAmount;}
		}

        public DoubleAttribute ChequeTransactionAmountAttribute
		{
			get{ return this.chequeTransactionAmount;}
		}
        #endregion

        #region Simple Properties

		/// <summary>
		/// No setter; the ID changes only through Populate or Assign.
		/// </summary>
		public int FinancialTransactionID
		{
			get{ return this.financialTransactionID.Value; }
		}
		
		/// <summary>
		/// The date of the transaction.
		/// </summary>
		public DateTime			TransactionDate	
		{
			get { return this.transactionDate.Value;  }
			set { this.transactionDate.Value = value; }
		}
		
		public double TransactionAmount	
		{
			get { return this.transactionAmount.Value;  }
			set { this.transactionAmount.Value = value; }
		}
		
        public int TransactionNumber
		{
			get { return this.transactionNumber.Value; }
			set { this.transactionNumber.Value = value; }
		}
		
		public string ExternalRef
		{
			get { return this.externalRef.Value; }
			set { this.externalRef.Value = value; }
		}
		
		public string ExternalID
		{
			get { return this.externalID.Value; }
			set { this.externalID.Value = value; }
		}
		
		/// <summary>
		/// The payment type for  this payment.
		/// </summary>
		public PaymentType PaymentType
		{	
			// The as cast yields null when the stored value is not a PaymentType.
			get { return this.paymentType.Value as PaymentType;  }
			set { this.paymentType.Value = value;}
		}


        /// <summary>
            /// Indicates whether this payment or reversal of a payment has been confirmed.
            /// </summary>
        public bool Confirmed
        {
            get { return this.confirmed.Value; }
            set { this.confirmed.Value = value; }
        }

        /// <summary>
        /// Indicates whether this payment has been banked.
        /// </summary>
        public bool Banked
        {
            // Banked depends only on whether a banking return ID is present, not on its value.
            get { return ! this.bankingReturnID.IsNull; }
        }

        /// <summary>
        ///	Indicates whether this payment has been reversed.
        /// </summary>
        public bool Reversed
        {
            get { return this.reversed.Value; }
            set { this.reversed.Value = value; }
        }

        /// <summary>
        /// Indicates whether this payment has been returned.
        /// </summary>
        public bool Returned
        {

            get { return this.returned.Value; }
            set { this.returned.Value = value; }
        }

        public string Reference
        {
            get { return this.reference.Value; }
            set { this.reference.Value = value; }
        }

        public string PayerName
        {
            get { return this.payerName.Value; }
            set { this.payerName.Value = value; }
        }

        public string Notes
        {
            get { return this.notes.Value; }
            set { this.notes.Value = value; }
        }

        public TransactionLines TransactionLines
        {
            get { return this.transactionLines; }
        }
    
        /// <summary>
        /// For cash and cheque the first match wins, in the order Returned, Reversed, Banked,
        /// Unbanked, Unconfirmed. Example: a confirmed, banked cash payment that is later reversed
        /// reads "Reversed". Any other type, including a null type, shows only "Reversed" or
        /// "Created"; its confirmed, banked and returned flags are ignored.
        /// </summary>
        public string PaymentStatus
        {
            get
            {
                string status = String.Empty;
                if (this.PaymentType == Cache.PaymentTypeCash || this.PaymentType == Cache.PaymentTypeCheque)
                {
                    if (this.returned.Value)
                    {
                        status = "Returned";
                    }
                    else if (this.reversed.Value)
                    {
                        status = "Reversed";
                    }
                    else if (this.Banked)
                    {
                        status = "Banked";
                    }
                    else if (this.confirmed.Value)
                    {
                        status = "Unbanked";
                    }
                    else
                    {
                        status = "Unconfirmed";
                    }
                }
                else
                {
                    if (this.reversed.Value)
                    {
                        status = "Reversed";
                    }
                    else
                    {
                        status = "Created";
                    }
                }
                return status;
            }
        }

        /// <summary>
        /// CashTransactionAmount is only for GUI display purposes and not saved to table.
        /// </summary>
        public double CashTransactionAmount
        {
            get { return this.cashTransactionAmount.Value; }
            set { this.cashTransactionAmount.Value = value; }
        }
		
        /// <summary>
        /// chequeTransactionAmount is only for GUI display purposes and not saved to table.
        /// </summary>
        public double ChequeTransactionAmount
        {
            get { return this.chequeTransactionAmount.Value; }
            set { this.chequeTransactionAmount.Value = value; }
        }
	   
		/// <summary>
		/// Gets or sets the Status of this entity
		/// </summary>
		public StatusEnum Status
		{
			get{ return status; }
			// Set directly with no checks; callers must set a status other than Unchanged for
			// BuildXMLForSaving to write anything.
			set{ status = value; }
		}
		
        #endregion
		#region Methods

		/// <summary>
		/// Both arguments are required. Columns are bound first, the display amounts are then
		/// derived from the type, lines are loaded, and status is reset to Unchanged last.
		/// </summary>
		public virtual void Populate(DataRow dataRow, DataRelation dataRelation)
		{
			if (dataRow == null){ throw new ArgumentNullException("dataRow"); }
			if (dataRelation == null){ throw new ArgumentNullException("dataRelation"); }

			SqlBinding.BindAttribute(dataRow, "financial_transaction_id",	 this.financialTransactionID);		
			SqlBinding.BindAttribute(dataRow, "transaction_date",	 this.transactionDate);		
			SqlBinding.BindAttribute(dataRow, "transaction_amount",	 this.transactionAmount);
            SqlBinding.BindAttribute(dataRow, "transaction_number",  this.transactionNumber);
			SqlBinding.BindAttribute(dataRow, "external_ref",	 this.externalRef);		
			SqlBinding.BindAttribute(dataRow, "external_id",	 this.externalID);		
			SqlBinding.BindAttribute(dataRow, "payment_type_id", this.paymentType);		
            SqlBinding.BindAttribute(dataRow, "confirmed",  this.confirmed);        
            SqlBinding.BindAttribute(dataRow, "banking_return_id",  this.bankingReturnID);       
            SqlBinding.BindAttribute(dataRow, "reversed",   this.reversed);      
            SqlBinding.BindAttribute(dataRow, "returned",   this.returned);      
            SqlBinding.BindAttribute(dataRow, "reference", this.reference);		
            SqlBinding.BindAttribute(dataRow, "payer_name",    this.payerName);		        
            SqlBinding.BindAttribute(dataRow, "notes",	   this.notes);		

            //need to set the cash transaction amount and cheque transaction amount fields
            //so that reports reading the amounts from these fields are correct.
            if (this.PaymentType == Cache.PaymentTypeCash)
            {
                // The cash and cheque split is not read from any column; it is rebuilt from the
                // payment type. If the box is not read-only, its change handler also locks
                // transactionAmount and the other box. Other types leave both boxes empty.
                this.cashTransactionAmount.Value = this.transactionAmount.Value;
            }
            else if (this.PaymentType == Cache.PaymentTypeCheque)
            {
                this.chequeTransactionAmount.Value = this.transactionAmount.Value;
            }


            // Loads the related line rows through dataRelation after the amounts are set.
            this.transactionLines.Populate(dataRow, dataRelation, InformationDomainEnum.DinnerMoney);
			this.status = StatusEnum.Unchanged;
		}

        /// <summary>
        /// Returns true only when neither the attribute checks nor the line checks add an error;
        /// earlier errors are cleared first.
        /// </summary>
        public virtual bool Valid()
        {
            // clear errors
            this.ValidationErrors.Clear();

            // validate attributes (only)
            AbstractAttribute.Valid(this, ValidationErrors);

            if (!transactionLines.Valid())
            {
                // Only the first error from the lines is carried over, so later line errors are
                // not reported here.
                this.ValidationErrors.Add(transactionLines.ValidationErrors.Item(0));
            }
			
            return (this.ValidationErrors.Count == 0);
        }


		/// <summary>
		/// Indicates whether this entity or any of its relations have changed attributes
		/// </summary>
		/// <returns></returns>
		public virtual bool Changed()
		{	
			// Any one of the three is enough; the status test alone makes a Created or Deleted
			// payment count as changed even with untouched attributes.
			return status != StatusEnum.Unchanged
				|| transactionLines.Changed()
				|| AbstractAttribute.Changed(this);
		}
	
		/// <summary>
		/// Clears the changed flags
		/// </summary>
		public virtual void ClearChangeFlags()
		{
			// Status is not reset here, unlike in UndoChanges, so a payment whose status is not
			// Unchanged still reports Changed afterward.
			transactionLines.ClearChangeFlags();
			AbstractAttribute.ClearChangeFlags(this);
		}
		
		/// <summary>
		/// Resets attribute values to their original values
		/// </summary>
		public virtual void UndoChanges()
		{
			transactionLines.UndoChanges();
			AbstractAttribute.UndoChanges(this);			
			// Status returns to Unchanged after the values are reverted, so the payment no longer
			// reports itself as changed by status.
			status = StatusEnum.Unchanged;
		}

		/// <summary>
		/// Gets one of this objects attributes by its name as a string
		/// </summary>
		public AbstractAttribute GetAttribute(string fieldName)
		{
			// Only the three listed keys return an attribute, each mapped to one of the amount
			// attributes; any other name, including null, gives null.
			AbstractAttribute result = null;

			switch (fieldName)
			{
				case "Attribute0": result = this.transactionAmount; break;
				case "Attribute1": result = this.cashTransactionAmount; break;
				case "Attribute2": result = this.chequeTransactionAmount; break;
			}

			return result;
		}

        public void Assign(Payment that)
        {
            if (that == null)
            {
                throw new ArgumentNullException("that");
            }

            // The lines are copied first, so the transactionAmount handler, which stays attached,
            // works on the copied lines when the amount is copied below.
            this.transactionLines.Assign(that.transactionLines);

            // The status is copied too, so the copy saves the same way as the source.
            status = that.status;

            // Each attribute gets its value and then its null flag, so a null source stays null
            // even though a value was written.
            financialTransactionID.Value = that.financialTransactionID.Value;
            financialTransactionID.IsNull = that.financialTransactionID.IsNull;
            transactionDate.Value = that.transactionDate.Value;
            transactionDate.IsNull = that.transactionDate.IsNull;
            transactionNumber.Value = that.transactionNumber.Value;
            transactionNumber.IsNull = that.transactionNumber.IsNull;
            externalRef.Value = that.externalRef.Value;
            externalRef.IsNull = that.externalRef.IsNull;
            externalID.Value = that.externalID.Value;
            externalID.IsNull = that.externalID.IsNull;
            paymentType.Value = that.paymentType.Value;
            paymentType.IsNull = that.paymentType.IsNull;
            confirmed.Value = that.confirmed.Value;
            confirmed.IsNull = that.confirmed.IsNull;
            bankingReturnID.Value = that.bankingReturnID.Value;
            bankingReturnID.IsNull = that.bankingReturnID.IsNull;
            reversed.Value = that.reversed.Value;
            reversed.IsNull = that.reversed.IsNull;
            returned.Value = that.returned.Value;
            returned.IsNull = that.returned.IsNull;
            reference.Value = that.reference.Value;
            reference.IsNull = that.reference.IsNull;
            payerName.Value = that.payerName.Value;
            payerName.IsNull = that.payerName.IsNull;
            notes.Value = that.notes.Value;
            notes.IsNull = that.notes.IsNull;
            payerName.Value = that.payerName.Value;
            payerName.IsNull = that.payerName.IsNull;

            //suspend attribute events
            this.cashTransactionAmount.AttributeValueChanged -= new AttributeValueChangedHandler(cashTransactionAmount_AttributeValueChanged);
            this.chequeTransactionAmount.AttributeValueChanged -= new AttributeValueChangedHandler(chequeTransactionAmount_AttributeValueChanged);
            
            // The amounts are copied while the cash and cheque handlers are detached, so copying
            // them does not overwrite transactionAmount, lock a box or change the payment type.
            transactionAmount.Value = that.transactionAmount.Value; 
            transactionAmount.IsNull = that.transactionAmount.IsNull;

            chequeTransactionAmount.Value = that.chequeTransactionAmount.Value; 
            chequeTransactionAmount.IsNull = that.chequeTransactionAmount.IsNull;

            cashTransactionAmount.Value = that.cashTransactionAmount.Value; 
            cashTransactionAmount.IsNull = that.cashTransactionAmount.IsNull;

            //enable amount events
            this.cashTransactionAmount.AttributeValueChanged += new AttributeValueChangedHandler(cashTransactionAmount_AttributeValueChanged);
            // Re-attaching restores the constructor's wiring. ReadOnly flags are not copied, so
            // each box keeps this object's own lock state.
            this.chequeTransactionAmount.AttributeValueChanged += new AttributeValueChangedHandler(chequeTransactionAmount_AttributeValueChanged);
        }
		
		/// <summary>
		/// Builds the XML required to add this object to the database. 
		/// </summary>
		/// <param name="xmlParameter">XML string builder helper.</param>
		public void BuildXMLForSaving(DatabaseXMLParameter xmlParameter)
		{
			// Only status is checked here, not Changed(), so edited attributes on an Unchanged
			// payment produce no row.
			if (status == StatusEnum.Unchanged)
			{
				return;
			}

			// The fourteen slots line up one-to-one with GetSaveXMLColumnNames; both must change
			// together. For a deleted payment only slots 0 and 13 are filled, and slots 1 to 12
			// stay null.
			object[] values = new object[14];
			values[0] = financialTransactionID;

            if (status != StatusEnum.Deleted)
            {
                // re-assigning the amount raises its change event so that dependent attributes are updated
			    TransactionAmount = TransactionAmount;

                values[1] = transactionDate;
                values[2] = transactionAmount;
                values[3] = externalRef;
                values[4] = externalID;
                values[5] = paymentType;
                // The flags are written as 1 or 0 rather than as attribute objects; the other
                // slots pass the attribute objects themselves.
                values[6] = confirmed.Value ? 1 : 0;
                values[7] = bankingReturnID;
                values[8] = reversed.Value ? 1 : 0;
                values[9] = returned.Value ? 1 : 0;
                values[10] = reference;
                values[11] = payerName;
                values[12] = notes;
            }

			// The last slot always carries the status as a byte, so the receiving side can tell an
			// insert, update or delete apart from the same row shape.
			values[13] = (byte)status;

			xmlParameter.AppendData(values);
		}

		/// <summary>
		/// Gets the column names for the database table in correct order to save the data.
		/// </summary>
		/// <returns>String array of column names.</returns>
		public static string[] GetSaveXMLColumnNames()
		{
            // The order must match the value indices in BuildXMLForSaving; transaction_number is
            // not included.
            return new string[]{"financial_transaction_id" ,
                "transaction_date", "transaction_amount",
                "external_ref", "external_id", "payment_type_id",
                "confirmed", "banking_return_id",
                "reversed", "returned",
                "reference", "payer_name", "notes",
				"status"};
		}

		/// <summary>
		/// Date field must be in the current or previous academic year.
		/// </summary>
		private bool transactionDate_ValidationDelegate()
		{
			// Used as the transactionDate validation delegate set in the constructor; it adds the
			// academic-year rule on top of the attribute's own date range.
			return Validation.DateInCurrentOrPreviousAcademicYear(transactionDate);
		}		
		#endregion
	}	
}
