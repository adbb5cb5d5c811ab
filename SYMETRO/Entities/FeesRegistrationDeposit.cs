/*
 * Models one payment line against an application: a deposit, advance payment, registration fee or
 * refund, held as typed attributes. Construction sets defaults and subscribes a handler so that
 * each change of payment type code re-derives the debit or credit flag. Populate loads a row and
 * then clears change flags, so Changed and UndoChanges only see later edits. Valid(balance) adds
 * business checks on top of attribute validation. FeesRegistrationDeposits loads many lines,
 * totals balances by payment type, sorts them newest first, and serialises every line through
 * GenerateXML against the column list in GetXMLColumnNames.
 */
using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// customised attribute to maintain applcaition payment-deposit entity and its properties for Fees.
	/// </summary>
	public class FeesRegistrationDeposit : IIDEntity, IEntity, IValidateable
    {
        /// <summary>
        /// Built with no domain argument, unlike the other fields; it backs both
        /// ApplicationIdAttribute and the IIDEntity ID.
        /// </summary>
        private IntegerAttribute applicationId = new IntegerAttribute();
        
        private IntegerAttribute paymentId = new IntegerAttribute(InformationDomainEnum.FeesOperations);
        /// <summary>
        /// Its AttributeValueChanged event drives debitCredit; it allows 1 to 10 characters.
        /// </summary>
        private StringAttribute paymentTypeCode = new StringAttribute(1, 10, InformationDomainEnum.FeesOperations);
        private StringAttribute paymentTypeDescription = new StringAttribute(1, 100, InformationDomainEnum.FeesOperations);

        /// <summary>
        /// The amount is bounded from 0 to 9999999.99.
        /// </summary>
        private DoubleAttribute amount = new DoubleAttribute(0, 9999999.99, 2, InformationDomainEnum.FeesOperations);
        /// <summary>
        /// Exactly one character, written as "D" or "C" by paymentTypeCode_AttributeValueChanged or
        /// taken from a row.
        /// </summary>
        private StringAttribute debitCredit = new StringAttribute(1,1, InformationDomainEnum.FeesOperations);
        private BoolAttribute interest = new BoolAttribute(InformationDomainEnum.FeesOperations);
        /// <summary>
        /// DateTime.Now is read when the instance is built, so the upper bound of a long-lived
        /// instance stays at its construction time.
        /// </summary>
        private DateAttribute paymentDate = new DateAttribute(Cache.DBMinDate, DateTime.Now, InformationDomainEnum.FeesOperations);
        private DateAttribute refundDate = new DateAttribute(Cache.DBMinDate, DateTime.Now, InformationDomainEnum.FeesOperations);
        
        private StringAttribute receiptDescription = new StringAttribute(0, 200, InformationDomainEnum.FeesOperations);
        private IntegerAttribute payerId = new IntegerAttribute(InformationDomainEnum.FeesOperations);
        private IntegerAttribute receiptId = new IntegerAttribute(InformationDomainEnum.FeesOperations);
        private StringAttribute receiptNumber = new StringAttribute(0, 20, InformationDomainEnum.FeesOperations);
        private StringAttribute code = new StringAttribute(0, 10, InformationDomainEnum.FeesOperations);

		private StringAttribute payerName = new StringAttribute(0, 300, InformationDomainEnum.FeesOperations);
		private StringAttribute intakeGroup = new StringAttribute(0, 120, InformationDomainEnum.FeesOperations);
        private StringAttribute applicationStatus = new StringAttribute(0, 120, InformationDomainEnum.FeesOperations);
        private StringAttribute status = new StringAttribute(0, 100, InformationDomainEnum.FeesOperations);

		/// <summary>
		/// Shared by both Valid overloads and exposed through Errors; each validation run clears it
		/// first, so it holds only the latest run's results.
		/// </summary>
		private ValidationErrors errors = new ValidationErrors();
		/// <summary>
		/// A deleted line still goes into the XML, as the deleted flag, but the balance totals in
		/// FeesRegistrationDeposits skip it.
		/// </summary>
		private BoolAttribute delete = new BoolAttribute();
        private IntegerAttribute personId = new IntegerAttribute(InformationDomainEnum.FeesOperations);
        private StringAttribute payee = new StringAttribute(0, 500, InformationDomainEnum.FeesOperations);
		
		/// <summary>
		/// Sets defaults: receipt and payment ids 0, payment date today with no time part, and not
		/// deleted. It also marks amount and payment date as required for Valid.
		/// </summary>
		public FeesRegistrationDeposit()
		{
			ReceiptId = 0;
			paymentDate.Value = DateTime.Now.Date;
            paymentId.Value = 0;
			AmountAttribute.Required = true;
			paymentDate.Required = true;
			delete.Value = false;
            // The handler is subscribed after the defaults are set and before any Populate or
            // Assign, so every later payment type change re-derives debitCredit.
            paymentTypeCode.AttributeValueChanged += new AttributeValueChangedHandler(paymentTypeCode_AttributeValueChanged);
		}

        /// <summary>
        /// Chaining to this() puts the defaults, required flags and handler in place before the row
        /// is bound.
        /// </summary>
        public FeesRegistrationDeposit(DataRow row)
            : this()
        {
            Populate(row);
        }

        #region Public functions

		public void Populate(DataRow dataRow)
		{
            SqlBinding.BindAttribute(dataRow, "application_id", applicationId);
            SqlBinding.BindAttribute(dataRow, "intake_group", intakeGroup);
			SqlBinding.BindAttribute(dataRow, "payment_id", paymentId);
			// payment_type_Code is bound before debit_credit, so when the row supplies
			// debit_credit, that value is the one left standing after any derivation by the
			// handler.
			SqlBinding.BindAttribute(dataRow, "payment_type_Code", paymentTypeCode);
			SqlBinding.BindAttribute(dataRow, "payment_type_description", paymentTypeDescription);
			SqlBinding.BindAttribute(dataRow, "payer_name", payerName);
			SqlBinding.BindAttribute(dataRow, "amount", amount);
			SqlBinding.BindAttribute(dataRow, "debit_credit", debitCredit);
			SqlBinding.BindAttribute(dataRow, "payment_date", paymentDate);
			SqlBinding.BindAttribute(dataRow, "receipt_description", receiptDescription);
			SqlBinding.BindAttribute(dataRow, "payer_id", payerId);
			SqlBinding.BindAttribute(dataRow, "receipt_id", receiptId);
            SqlBinding.BindAttribute(dataRow, "receipt_number", receiptNumber);
            SqlBinding.BindAttribute(dataRow, "payee", payee);

			// Clearing flags after binding makes the loaded values the baseline, so a freshly
			// loaded line reports Changed as false and UndoChanges returns to these values.
			ClearChangeFlags();
		}

		/// <summary>
		/// dataColumns is not read; this overload loads the row just as the one-argument Populate
		/// does.
		/// </summary>
		public void Populate(DataRow dataRow, DataColumnCollection dataColumns)
		{
			Populate(dataRow);
			ClearChangeFlags();
		}

        /// <summary>
        /// Derives the flag from the new code: "DEP" or "ADVPAY" gives "D", and any other code,
        /// such as "DEPREF", "REG" or an empty string, gives "C".
        /// </summary>
        private void paymentTypeCode_AttributeValueChanged(object sender, AttributeValueChangedEventArgs args)
        {
            if(paymentTypeCode.Value == "DEP" || paymentTypeCode.Value == "ADVPAY")
                debitCredit.Value = "D";
            else
                debitCredit.Value = "C";


        }

		/// <summary>
		/// Copies values field by field.
		/// </summary>
		public virtual void Assign(FeesRegistrationDeposit regDeposit)
		{
			// Copies field values rather than attribute objects, so each copied value goes through
			// this instance's own attributes.
			applicationId.Value = regDeposit.applicationId.Value;
			intakeGroup.Value = regDeposit.intakeGroup.Value;
			code.Value = regDeposit.code.Value;
			debitCredit.Value = regDeposit.debitCredit.Value;
			delete.Value = regDeposit.delete.Value;
			// Description and ID write receiptDescription and applicationId, the same targets the
			// surrounding lines also fill.
			Description = regDeposit.Description;
			ID = regDeposit.ID;
			interest.Value = regDeposit.interest.Value;
			payerId.Value = regDeposit.payerId.Value;
			payerName.Value = regDeposit.payerName.Value;
			paymentDate.Value = regDeposit.paymentDate.Value;
			paymentId.Value = regDeposit.paymentId.Value;
			// paymentTypeCode is copied after debitCredit, so if setting it raises the change
			// event, the derived "D" or "C" replaces the copied flag.
			paymentTypeCode.Value = regDeposit.paymentTypeCode.Value;
			paymentTypeDescription.Value = regDeposit.paymentTypeDescription.Value;
			receiptDescription.Value = regDeposit.receiptDescription.Value;
			receiptId.Value = regDeposit.receiptId.Value;
			receiptNumber.Value = regDeposit.receiptNumber.Value;
			amount.Value = regDeposit.amount.Value;
            // personId and payee are copied with Assign on the attribute, unlike the Value copies
            // above.
            personId.Assign(regDeposit.personId);
            payee.Assign(regDeposit.payee);
		}

		/// <summary>
		/// To generate xml content of FeesRegistrationDeposit entity.
		/// </summary>
		/// <param name="xmlParameter">xmlParameter.</param>
		public void GenerateXML(DatabaseXMLParameter xmlParameter)
		{
            // Values are appended by position and must line up with GetXMLColumnNames: intake
            // group goes to reference, the payment type code to transaction_type_code,
            // receiptDescription to description, the payment date to transaction_date and
            // paymentId to transaction_id. delete goes to deleted as 0 or 1.
            xmlParameter.AppendData(IntakeGroupAttribute,
                PayerIdAttribute, PaymentTypeCodeAttribute, InterestAttribute,
                DebitCreditAttribute, receiptDescription, AmountAttribute, PaymentDateAttribute, ApplicationIdAttribute,
                receiptId, paymentId, Convert.ToInt16(delete.Value), personId, payee, null);

		}
		/// <summary>
		/// The order of these fourteen names is the column order GenerateXML relies on, so adding
		/// or moving a field means changing both places together.
		/// </summary>
		public static string[] GetXMLColumnNames()
		{
            return new string[] { "reference", "payer_id", "transaction_type_code", "interest", "debit_credit", "description", "amount", "transaction_date", "application_id", "receipt_id", "transaction_id", "deleted", "person_id", "payee"};
		}


		/// <summary>
		/// Set the attribute as just entered data-base.
		/// </summary>
		public void ClearChangeFlags()
		{
			// Resets every attribute's change flag on this entity through the shared
			// AbstractAttribute helper.
			AbstractAttribute.ClearChangeFlags(this);
		}

        /// <summary>
        /// Returns false straight away when attribute validation fails, skipping the business
        /// checks; otherwise every failing check adds its own error, and the result is true only
        /// when none were added.
        /// </summary>
        public bool Valid(double balance)
        {
            errors.Clear();

            if (!Valid())
                return false;

            // An empty payer name is rejected even though the attribute itself allows zero length.
            if (PayerName == "")
                errors.Add(new ValidationError("Contact Name is required", "", null));

            if (Amount == 0)
                errors.Add(new ValidationError("Amount cannot be 0", "", null));

            // A refund is compared with the balance passed in; for example, "DEPREF" with Amount
            // 150 against a balance of 100 adds an error, while Amount 100 passes.
            if (PaymentTypeCode == "DEPREF" && Amount > balance)
                errors.Add(new ValidationError("Refund cannot be greater than the deposit balance", "", null));

            if (PaymentTypeCode == "ADVPAYREF" && Amount > balance)
                errors.Add(new ValidationError("Refund cannot be greater than the Advanced payment balance", "", null));
            
            // A deposit fails when it would leave the balance below zero; for example, "DEP" with
            // Amount -50 and balance 30 gives -20 and adds an error.
            if (PaymentTypeCode == "DEP" && Amount + balance < 0)
                errors.Add(new ValidationError("Refund cannot be greater than the deposit balance", "", null));

            if (PaymentTypeCode == "ADVPAY" && Amount + balance < 0)
                errors.Add(new ValidationError("Refund cannot be greater than the Advanced payment balance", "", null));

            // The caller reads the messages through Errors.
            return (errors.Count == 0);
        }

		/// <summary>
		/// To check whether attributes are valid.
		/// </summary>
		/// <returns>True if all the attributes are valid.</returns>
		public bool Valid()
		{
			// Clears errors and lets AbstractAttribute.Valid check every attribute of this entity,
			// including the Required flags set in the constructor.
			errors.Clear();

			return AbstractAttribute.Valid(this, errors);
		}

		/// <summary>
		/// To enable attributes to its last data-bind value.
		/// </summary>
		public void UndoChanges()
		{
			// Returns each attribute to the value it had when change flags were last cleared,
			// typically at Populate.
			AbstractAttribute.UndoChanges(this);
		}

		/// <summary>
		/// To check whether attributes have been changed or not.
		/// </summary>
		/// <returns>True if atleast one attribute is changed.</returns>
		public bool Changed()
		{
			// True when any attribute differs from its last cleared value.
			return AbstractAttribute.Changed(this);
		}

        #endregion Public functions

        public IntegerAttribute ApplicationIdAttribute
        {
            get { return applicationId; }
        }

		public IntegerAttribute PaymentIdAttribute
		{
			get { return paymentId; }
		}

		public StringAttribute PaymentTypeCodeAttribute
		{
			get { return paymentTypeCode; }
		}

		public StringAttribute PaymentTypeDescriptionAttribute
		{
			get { return paymentTypeDescription; }
		}

        /// <summary>
        /// The setter swaps in a different attribute object, so later reads, XML output and
        /// validation use the new object, and references obtained earlier no longer track this
        /// entity.
        /// </summary>
        public DoubleAttribute AmountAttribute
		{
            get { return amount; }
            set { amount = value; }
		}
		public IntegerAttribute PayerIdAttribute
		{
			get { return payerId; }
		}
		public StringAttribute DebitCreditAttribute
		{
			get { return debitCredit; }
		}

		public StringAttribute PayerNameAttribute
		{
			get { return payerName; }
		}
		public BoolAttribute InterestAttribute
		{
			get { return interest; }
		}

		public DateAttribute PaymentDateAttribute
		{
			get { return paymentDate; }
		}

		public DateAttribute RefundDateAttribute
		{
			get { return refundDate; }
		}

		/// <summary>
		/// Exposes receiptDescription, the field behind Description and the XML description column.
		/// </summary>
		public StringAttribute DescriptionAttribute
		{
			get { return receiptDescription; }
		}
		public IntegerAttribute ReceiptIdAttribute
		{
			get { return receiptId; }
		}
		public StringAttribute ReceiptNumberAttribute
		{
			get { return receiptNumber; }
		}

        public BoolAttribute DeleteAttribute
        {
            get { return delete; }
        }

		public StringAttribute IntakeGroupAttribute
		{
			get { return intakeGroup; }
		}

		public StringAttribute ApplicationStatusAttribute
		{
			get { return applicationStatus; }
		}

		public StringAttribute StatusAttribute
		{
			get { return status; }
		}

		/// <summary>
		/// Filled by the most recent Valid call.
		/// </summary>
		public ValidationErrors Errors
		{
			get { return this.errors; }
		}

        public IntegerAttribute PersonIdAttribute
        {
            get { return personId; }
        }

        public StringAttribute PayeeAttribute
        {
            get { return payee; }
        }
        #region Properties

		/// <summary>
		/// Setting this to true keeps the line in the XML as deleted but removes it from every
		/// balance total.
		/// </summary>
		public bool Deleted
		{
			get { return delete.Value; }
			set { delete.Value = value; }
		}

		public int PaymentId
		{
			get { return paymentId.Value; }
            set { paymentId.Value = value; }
		}

		public string PaymentTypeCode
		{
			get { return paymentTypeCode.Value; }
			set { paymentTypeCode.Value = value; }
		}

		public string PaymentTypeDescription
		{
			get { return paymentTypeDescription.Value; }
			set { paymentTypeDescription.Value = value; }
		}

		public double Amount
		{
			get { return amount.Value; }
			set { amount.Value = value; }
		}

		public int PayerId
		{
			get { return payerId.Value; }
            set { payerId.Value = value; }
		}

		public string PayerName
		{
            get { return payerName.Value; }
            set { payerName.Value = value; }
		}

		public string DebitCredit
		{
			get { return debitCredit.Value; }
			set { debitCredit.Value = value; }
		}

		public bool Interest
		{
			get { return interest.Value; }
			set { interest.Value = value; }
		}

		public DateTime PaymentDate
		{
			get { return paymentDate.Value; }
			set { paymentDate.Value = value; }
		}

		public DateTime RefundDate
		{
			get { return refundDate.Value; }
			set { refundDate.Value = value; }
		}

		public string Description
		{
			get { return receiptDescription.Value; }
			set { receiptDescription.Value = value; }
		}
        
		public string IntakeGroup
		{
			get { return intakeGroup.Value; }
			set { intakeGroup.Value = value; }
		}

		public string ApplicationStatus
		{
            get { return applicationStatus.Value; }
            set { applicationStatus.Value = value; }
		}

		/// <summary>
		/// Read-only, and Populate binds no column to it.
		/// </summary>
		public string Status
		{
			get { return status.Value; }
		}


		public int ReceiptId
		{
			get { return receiptId.Value; }
			set { receiptId.Value = value; }
		}

		public string ReceiptNumber
		{
			get { return receiptNumber.Value; }
			set { receiptNumber.Value = value; }
		}


		#endregion Properties

        #region IIDEntity Members

        /// <summary>
        /// The IIDEntity ID is the application id, so every deposit line of one application reports
        /// the same ID.
        /// </summary>
        public int ID
        {
            get{ return applicationId.Value;}
            set { applicationId.Value = value;}
        }

        #endregion

        #region IEntity Members
        /// <summary>
        /// Code reads a field that Populate does not bind and GenerateXML does not emit.
        /// </summary>
        public string Code
        {
            get { return code.Value; }
            set { code.Value = value; }
        }

        public int PersonId
        {
            get { return personId.Value; }
            set { personId.Value = value; }
        }

        public string Payee
        {
            get { return payee.Value; }
            set { payee.Value = value; }
        }
        #endregion
    }
	
	/// <summary>
	/// This entity maintains collection of FeesRegistrationDeposit entities.
	/// </summary>
	public class FeesRegistrationDeposits : ListAttribute, IComparer
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public FeesRegistrationDeposits():base(InformationDomainEnum.FeesOperations)
		{
		}
        /// <summary>
        /// populate the data table. rows
        /// </summary>
        /// <param name="rows"></param>
        public void Populate(DataRow[] rows)
        {
            // Clears the current items first, so calling Populate again replaces the list instead
            // of appending to it.
            Value.Clear();

            FeesRegistrationDeposit registrationDeposit;
            foreach (DataRow row in rows)
            {
                registrationDeposit = new FeesRegistrationDeposit(row);
                this.Add(registrationDeposit);
            }
        }

		/// <summary>
		/// Popualte data 
		/// </summary>
		/// <param name="table"></param>
		public void Populate(DataTable table)
		{
			// Same load as the array overload, driven by the table's rows.
			Value.Clear();

		    FeesRegistrationDeposit registrationDeposit;
			foreach(DataRow row in table.Rows)
			{
			    registrationDeposit = new FeesRegistrationDeposit(row);
				this.Add(registrationDeposit);
			}
		}

		/// <summary>
		/// To generate xml content of FeesRegistrationDeposits entity.
		/// </summary>
		public string GetSaveXmlContent()
		{
			// All lines, including deleted ones, are appended to one parameter, and the column
			// list is applied once at the end to produce the content.
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			string content;
			foreach(FeesRegistrationDeposit registrationDeposit in Value)
			{
				registrationDeposit.GenerateXML(xmlParameter);
			}
			content = xmlParameter.XMLContent(FeesRegistrationDeposit.GetXMLColumnNames());

			return content;
		}

		/// <summary>
		/// This returns emptry Array list which implements IList interface.
		/// </summary>
		/// <returns>Returns emptry Array list.</returns>
		protected override IList createEmptyList() 
		{
			return new ArrayList();
		}

		/// <summary>
		/// This enables to add registration deposit to list.
		/// </summary>
		/// <param name="registrationDeposit">To add registration deposit.</param>
		public void Add(FeesRegistrationDeposit registrationDeposit)
		{
			Value.Add (registrationDeposit);
		}

		/// <summary>
		/// Clears the changes. of the list.
		/// </summary>
		public override void ClearChangeFlag()
		{
			// Resets change flags on each line, making the current values the new baseline.
			foreach (FeesRegistrationDeposit registrationDeposit in Value)
			{
				registrationDeposit.ClearChangeFlags();
			}
		}

		/// <summary>
		/// Stops at the first changed line; an empty list returns false.
		/// </summary>
		public bool Changed()
		{
			bool hasChanged = false;
			
			foreach (FeesRegistrationDeposit registrationDeposit in Value)
			{
				hasChanged = registrationDeposit.Changed();
				if(hasChanged)
				{
					break;
				}
			}

			return hasChanged;
		}

		/// <summary>
		/// Undoes unapplied changes
		/// </summary>
		public override void UndoChanges()
		{
			// Rolls each line back to its values at its last cleared flag.
			foreach (FeesRegistrationDeposit registrationDeposit in Value)
			{
				registrationDeposit.UndoChanges();
			}
		}

        /// <summary>
        /// Only non-deleted lines count: "DEP" adds and "DEPREF" subtracts. For example, DEP 500,
        /// DEPREF 200 and a deleted DEP 100 give 300. This is the balance that Valid(balance)
        /// expects for refund checks.
        /// </summary>
        public double TotalDepositBalance()
        {
            double balance = 0;

            foreach(FeesRegistrationDeposit registrationDeposit in Value)
            {
                if (registrationDeposit.Deleted == false)
                {
                    if (registrationDeposit.PaymentTypeCode == "DEP")
                        balance += registrationDeposit.Amount;
                    else if (registrationDeposit.PaymentTypeCode == "DEPREF")
                        balance -= registrationDeposit.Amount;
                }
            }

            return balance;
        }

        /// <summary>
        /// Same scheme for "ADVPAY" and "ADVPAYREF"; for example, ADVPAY 400 and ADVPAYREF 150 give
        /// 250.
        /// </summary>
        public double TotalAdvancePaymentBalance()
        {
            double balance = 0;

            foreach (FeesRegistrationDeposit registrationDeposit in Value)
            {
                if (registrationDeposit.Deleted == false)
                {
                    if (registrationDeposit.PaymentTypeCode == "ADVPAY")
                        balance += registrationDeposit.Amount;
                    else if (registrationDeposit.PaymentTypeCode == "ADVPAYREF")
                        balance -= registrationDeposit.Amount;
                }
            }

            return balance;
        }

        /// <summary>
        /// Sums only non-deleted "REG" lines; no code reduces this total.
        /// </summary>
        public double TotalRegFeeBalance()
        {
            double balance = 0;

            foreach (FeesRegistrationDeposit registrationDeposit in Value)
            {
               if ((registrationDeposit.Deleted == false)&&(registrationDeposit.PaymentTypeCode == "REG"))
                {
                     balance += registrationDeposit.Amount;
                }
            }

            return balance;
        }

		/// <summary>
		/// Orders later payment dates first. Both arguments are taken as FeesRegistrationDeposit,
		/// and equal dates compare as 0.
		/// </summary>
		public int Compare(Object x, Object y)
		{
			FeesRegistrationDeposit firstDeposit = x as FeesRegistrationDeposit;
			FeesRegistrationDeposit secondDeposit = y as FeesRegistrationDeposit;

			if(firstDeposit.PaymentDate == secondDeposit.PaymentDate)
				return 0;
			else if(firstDeposit.PaymentDate > secondDeposit.PaymentDate)
				return -1;
			else
				return 1;
		}

		/// <summary>
		/// Sorts a copy and then refills the existing Value list, so the list object itself is
		/// kept. ArrayList.Sort is not stable, so lines with equal dates may change order.
		/// </summary>
		public void SortByDateDesc()
		{
			ArrayList list = new ArrayList(this.Value);
			list.Sort(this);
            
            this.Value.Clear();
            foreach(Object obj in list)
                this.Value.Add(obj);
		}

	}
}
