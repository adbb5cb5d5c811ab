using System;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Represents financial transaction for one student or staff member.
    /// This is used when making money transactions for one student or staff member.
    /// </summary>
    public class PersonPayment : Payment
    {
        /// <summary>
        /// Details of the pupil or staff member this payment belongs to, filled from the same row
        /// as the payment.
        /// </summary>
        protected readonly StudentEmployeeSummary person = new StudentEmployeeSummary(DiscriminatorEnum.Unknown);
        /// <summary>
        /// Previous unbanked and current balance are read-only, loaded only for display and never
        /// saved.
        /// </summary>
        protected readonly DoubleAttribute	previousUnbanked	= new DoubleAttribute(double.MinValue, double.MaxValue, 2, InformationDomainEnum.DinnerMoney);
        protected readonly DoubleAttribute	currentBalance		= new DoubleAttribute(double.MinValue, double.MaxValue, 2, InformationDomainEnum.DinnerMoney);
        protected readonly BoolAttribute             freeSchoolMealDeclined          = new BoolAttribute( InformationDomainEnum.DinnerMoney);
        private   AttributesCollection	detailsAttributes;
                
        /// <summary>
        /// Read-only flags as they were after the base constructor, so amountsReadOnlyIfSplit can
        /// restore them before applying its own rules.
        /// </summary>
        private   bool transactionAmountReadOnly;
        private   bool cashTransactionAmountReadOnly;
        private   bool chequeTransactionAmountReadOnly;

        
        private	  bool relationsRetrieved;
	
        /// <summary>
        /// Constructs a new PersonPayment.
        /// </summary>
        public PersonPayment() : base()
        {
            this.transactionAmountReadOnly = this.transactionAmount.ReadOnly;
            this.cashTransactionAmountReadOnly = this.cashTransactionAmount.ReadOnly;
            this.chequeTransactionAmountReadOnly = this.chequeTransactionAmount.ReadOnly;
            
            previousUnbanked.ReadOnly = true;
            currentBalance.ReadOnly = true;
        }


		/// <summary>
		/// Constructs a new PersonPayment from a picked row
		/// </summary>
		public PersonPayment(DataRow dataRow, DataRelation dataRelation) : this()
		{
			// Loading a row runs the cash and cheque handlers, which change the read-only flags,
			// so the split rule is applied afterwards to settle them.
			Populate(dataRow, dataRelation);
            this.amountsReadOnlyIfSplit();
		}
	
        /// <summary>
        /// Constructs a new PersonPayment with copy of attributes from given PersonPayment
        /// </summary>
        public PersonPayment(PersonPayment personPayment) : this()
        {
            Assign(personPayment);
        }
                
              
        /// <summary>
        /// Restores the original read-only flags, then locks amounts that must not be edited: all
        /// three when the payment is split between several people, otherwise the total and the
        /// unused cash or cheque field.
        /// </summary>
        private void amountsReadOnlyIfSplit()
        {
            this.transactionAmount.ReadOnly = this.transactionAmountReadOnly;
            this.cashTransactionAmount.ReadOnly = this.cashTransactionAmountReadOnly;
            this.chequeTransactionAmount.ReadOnly = this.chequeTransactionAmountReadOnly;

            // With no total there is nothing to protect, so every amount field stays editable.
            if (this.transactionAmount.IsNull)
            {
                return;
            }
            
            if (this.HasSplit)
            {
                this.transactionAmount.ReadOnly = this.cashTransactionAmount.ReadOnly = this.chequeTransactionAmount.ReadOnly = true;
            }
            else if (this.PaymentType == Cache.PaymentTypeCash)
            {
                this.transactionAmount.ReadOnly = true;
                this.chequeTransactionAmount.ReadOnly = true;
            }
            
            else if (this.PaymentType == Cache.PaymentTypeCheque)
            {
                this.transactionAmount.ReadOnly = true;
                this.cashTransactionAmount.ReadOnly = true;                
            }
        }
                

        #region Attributes
			
        public DoubleAttribute PreviousUnbankedAttribute
        {
            get {return this.previousUnbanked;}
        }

        public DoubleAttribute CurrentBalanceAttribute
        {
            get {return this.currentBalance;}
        }

        public BoolAttribute FreeSchoolMealDeclinedAttribute
		{
			get{ return this.freeSchoolMealDeclined;}
		}
		#endregion

		#region Properties
        /// <summary>
        /// The previous unbanked balance for the student this transaction. 
        /// This is only for GUI display purposes and not saved to table.
        /// </summary>
		public double PreviousUnbanked	
		{
			get { return this.previousUnbanked.Value;  }
        }

        /// <summary>
        /// The current balance for the student this transaction. 
        /// This is only for GUI display purposes and not saved to table.
        /// </summary>
		public double CurrentBalance
		{
			get { return this.currentBalance.Value;  }
		}

        /// <summary>
        /// Returns the Free School Meal Declined setting. This is only used for GUI display.
        /// </summary>
		public bool FreeSchoolMealDeclined
		{
			get { return this.freeSchoolMealDeclined.Value; }
        }
				
        /// <summary>
        /// The student or staff summary related to this payment.
        /// </summary>
        public StudentEmployeeSummary Person
        {
            get { return this.person; }
        }

        public bool RelationsRetrieved
        {
            get { return this.relationsRetrieved; }
        }

        /// <summary>
        /// The person for this payment identified by application ID.
        /// </summary>
        public IIDEntity Application
        {
            get { return new IDEntity(this.person.ApplicationID, this.person.ChosenFullName); }
        }
	
        /// <summary>
        /// Indicates whether this transaction has any details, such as party name or reference.
        /// </summary>
        public bool HasDetails
        {
            // Reference, payer name and notes are assumed never to return null here, since Length
            // is read directly.
            get {return (this.reference.Value.Length > 0 || this.payerName.Value.Length > 0 || this.notes.Value.Length > 0);}
        }

        /// <summary>
        /// Indicates whether this transaction has more than one person having a share of the transaction amount.
        /// </summary>
        public bool HasSplit
        {
            get {return (this.TransactionLines.GetAllocateesCount() > 1 ? true : false);}
        }

        /// <summary>
        /// Returns details such as reference, payer name and notes as formatted strings.
        /// </summary>
        public string DetailsDescription
        {
            get
            {
                List<string> details = new List<string>(3);

                if (this.reference.Value.Length > 0)
                {
                    details.Add("Reference: " +  this.reference.Value);
                }

                if (this.payerName.Value.Length > 0)
                {
                    details.Add("Payer Name: " +  this.payerName.Value);
                }

                if (this.notes.Value.Length > 0)
                {
                    details.Add("Notes: " +  this.notes.Value);
                }

                return string.Join(Environment.NewLine, details.ToArray());
            }
        }

        /// <summary>
        /// Returns description for transaction line split
        /// </summary>
        public string SplitDescription
        {
            get
            {
                // Only lines that are not deleted and carry a positive amount are listed, one per
                // line, as name and amount.
                List<string> lines = new List<string>(this.TransactionLines.Count);

                foreach (TransactionLine line in TransactionLines)
                {
                    if (line.Status != StatusEnum.Deleted )
                    {
                        if (!line.LineAmountAttribute.IsNull && line.LineAmount >0)
                        {
                            lines.Add(line.ChosenFullName + ": " + line.LineAmountAttribute.ToString());
                        }	
                    }
                }

                return string.Join(Environment.NewLine, lines.ToArray());
            }
        }
        
        /// <summary>
        /// Returns true if transaction amount is really valid, regardless of whether readonly flag is turned on or off.
        /// </summary>
        public bool TransactionAmountReallyValid()
        {
            bool	readOnlyFlag = this.transactionAmount.ReadOnly;
                        
            try
            {
                this.transactionAmount.ReadOnly = false;

                return this.transactionAmount.Valid();
            }
            finally
            {
                this.transactionAmount.ReadOnly = readOnlyFlag;
            }
        }

        /// <summary>
        /// Returns true if there is nonzero value in transaction amount.
        /// </summary>
        public bool TransactionAmountHasValidValue
        {
            get {return this.TransactionAmountReallyValid() && !this.transactionAmount.IsNull && this.transactionAmount.Value != 0;}
        }

        #endregion
		
        #region Methods
        /// <summary>
        /// add a default Transaction Line for the given Person, if possible.
        /// </summary>
        public void AddDefaultTransactionLine()
        {
            // Adds a line for the payment's own person with the whole amount when there are no
            // allocatees, or updates the single existing line; a split payment is left alone.
            if (this.TransactionAmountReallyValid())
            {
                if (this.TransactionAmount != 0 && this.TransactionLines.GetAllocateesCount() == 0)
                {
                    TransactionLine transactionLine = new TransactionLine(this.Person.Discriminator, InformationDomainEnum.DinnerMoney);

                    transactionLine.Assign(this.Person);
                    transactionLine.FinancialTransactionIDAttribute.Value = this.FinancialTransactionID;
                    transactionLine.DisplayOrder = 1;
			
                    transactionLine.LineAmount = this.TransactionAmount;
			
                    // Flags are cleared so a line generated from existing data does not by itself
                    // mark the payment as changed.
                    transactionLine.ClearChangeFlags();
                    // Inserted at the front with display order 1, which is the line the total
                    // amount handler keeps in step.
                    this.TransactionLines.Insert(0, transactionLine);
                }
                else if (this.TransactionLines.GetAllocateesCount() == 1)
                {
                    this.TransactionLines.ItemByDisplayOrder(1).LineAmount = this.TransactionAmount;
                }
            }
        }

        public override void Populate(DataRow dataRow, DataRelation dataRelation)
		{
			if (dataRow == null){ throw new ArgumentNullException("dataRow"); }
			if (dataRelation == null){ throw new ArgumentNullException("dataRelation"); }
			
			base.Populate(dataRow,dataRelation);

            // Person, balances and free school meal flag come from the same row as the payment.
            person.Populate(dataRow);

            SqlBinding.BindAttribute(dataRow, "previous_unbanked",   this.previousUnbanked);		
            SqlBinding.BindAttribute(dataRow, "current_balance",   this.currentBalance);
            SqlBinding.BindAttribute(dataRow, "free_school_meal_declined",		this.freeSchoolMealDeclined );
		}

        public void PopulateRelations(DataTable dataTable)
		{  
            // New lines are numbered after the highest display order already present.
            int	lastDisplayOrder = transactionLines.GetLastDisplayOrder();

            transactionLines.PopulateRelation(dataTable, this.FinancialTransactionID, lastDisplayOrder, InformationDomainEnum.DinnerMoney);

            this.relationsRetrieved = true;
		}

        /// <summary>
        /// Built once and reused so the detail checks below always cover date, reference, payer
        /// name and notes.
        /// </summary>
        private AttributesCollection getDetailsAttributes()
        {
            if (detailsAttributes == null)
            {
                detailsAttributes = new AttributesCollection();

                detailsAttributes.Add(this.transactionDate);
                detailsAttributes.Add(this.reference);
                detailsAttributes.Add(this.payerName);
                detailsAttributes.Add(this.notes);
            }

            return detailsAttributes;
        }

		/// <summary>
        /// Validates all the data in this object and its children so it can be saved.
		/// This is just wrapped in order to set a link to relative attribute of this object.
		/// </summary>
        public override bool Valid()
        {
            // Base result is ignored; the base errors stay in ValidationErrors and decide the
            // final count below.
            base.Valid();

            if (!person.Valid())
            {
                this.ValidationErrors.Add(person.ValidationErrors);
            }

            // Comparing formatted strings rather than doubles avoids false mismatches from
            // floating point sums, for example 0.1 + 0.2 against 0.3.
            if (this.TransactionAmountAttribute.ToFormattedString(this.transactionLines.SumOfLineAmounts())
                != this.TransactionAmountAttribute.ToFormattedString(this.TransactionAmountAttribute.Value))
            {
                this.ValidationErrors.Add(new ValidationError(string.Format("Sum of line amounts for the payment for {0} must be equal to the transaction amount.",
                    this.person.ChosenFullName), string.Empty, null));
            }
            return (this.ValidationErrors.Count == 0);
        }

        /// <summary>
        /// Validates the additional details of this transaction.
        /// </summary>
        public bool ValidDetails()
        {
            // clear errors
            this.ValidationErrors.Clear();
            getDetailsAttributes().Valid(this.ValidationErrors);
                        
            return (this.ValidationErrors.Count == 0);
        }
        /// <summary>
        /// Indicates whether one of details attributes of this object has changed attribute
        /// </summary>
        public bool ChangedDetails()
        {            
            return getDetailsAttributes().Changed();
        }
        
        /// <summary>
        /// Clears the change flags for details attributes.
        /// </summary>
        public void ClearChangeFlagsDetails()
        {
            getDetailsAttributes().ClearChangeFlags();
        }

        /// <summary>
        /// Resets all attributed of this entity and its relations back to their original values.
        /// </summary>
        public override void UndoChanges()
        {
            base.UndoChanges();
            // Lines were reset, so they must be fetched again before use.
            this.relationsRetrieved = false;
            this.amountsReadOnlyIfSplit();
        }
		

		/// <summary>
		/// In addition to base method, copies the student.
		/// </summary>
        public void Assign(PersonPayment that)
		{
            if (that == null)
			{
                throw new ArgumentNullException("that");
			}

            base.Assign(that);

			person.Assign(that.person);
            previousUnbanked.Value= that.previousUnbanked.Value;
			previousUnbanked.IsNull = that.previousUnbanked.IsNull;
			currentBalance.Value= that.currentBalance.Value;
			currentBalance.IsNull = that.currentBalance.IsNull;
            freeSchoolMealDeclined.Value   = that.freeSchoolMealDeclined.Value;
			freeSchoolMealDeclined.IsNull  = that.freeSchoolMealDeclined.IsNull;
            // Copies the retrieved flag, then reapplies read-only rules, since the base copy
            // leaves the flags as the base handlers set them.
            this.relationsRetrieved = that.relationsRetrieved;
            amountsReadOnlyIfSplit();
		}
        
        /// <summary>
        /// Builds the XML required to save the Payment in this object to the database. 
        /// </summary>
        /// <param name="xmlParameter">XML string builder helper.</param>
        public void BuildPaymentSaveXML(DatabaseXMLParameter xmlParameter)
        {
            // ignore status because table will be keyed by person_id instead of Id.
            if (!this.Changed())
            {
                return;
            }

			// Raises the amount change event so a single line matches the total before saving.
			TransactionAmount = TransactionAmount;
						
            // Values must stay in the same order as GetSaveXMLColumnNames of this class.
            xmlParameter.AppendData(
                this.person.PersonIDAttribute,
                this.financialTransactionID, this.transactionDate, this.transactionAmount,
                this.externalRef, this.externalID, this.paymentType,
                 this.reference, 	this.payerName,	this.notes
                );
        }

        /// <summary>
        /// Gets the column names for the database table in correct order to save the data.
        /// </summary>
        /// <returns>String array of column names.</returns>
        public static string[] GetSaveXMLColumnNames()
        {
            return new string[]
            {"person_id", "financial_transaction_id",
                "transaction_date", "transaction_amount",
                "external_ref", "external_id", "payment_type_id",
                "reference", "payer_name", "notes"
			};
        }

		/// <summary>
		/// Builds the XML required to save the Payments in this object to the database. 
		/// Includes the relation.
		/// </summary>
		/// <param name="xmlParameter">XML string builder helper.</param>
		public void BuildTransactionLinesSaveXML(DatabaseXMLParameter xmlParameter)
		{
			// ignore status because table will be keyed by person_id instead of Id.
            if (!this.Changed())
            {
                return;
            }

            transactionLines.BuildTransactionLinesSaveXML(xmlParameter);
		}
				
		#endregion
	}

}
