/*
 * Models one line of a fees transaction batch, tied to a payer, a pupil, a transaction type and a
 * GL account, with most values held in attribute objects that track nulls, changes and validation
 * rules. A line is built empty, from batch and header IDs, from an entry header, from a DataRow or
 * as a copy of another line, and every constructor first runs initialiseAttributes. Populate loads
 * stored values and then clears change flags. Valid applies rules that depend on a type code.
 * GenerateXML writes a row only for lines whose Status is not Unchanged, in the column order from
 * GetXMLColumnNames. Lines created from an entry header get temporary negative IDs from a counter
 * shared by all instances.
 */
namespace SYMETRO.Entities
{
    using System;
    using System.Data;

    /// <summary>
    /// Transaction Batch Line
    /// </summary>

    public class FeesTransactionBatchLine : IValidateable, EntityDataSetMapper.IGetAttributes
    {

        #region Declarations

        // Contains the collection of errors produced by create or update
        public ValidationErrors Errors = new ValidationErrors();

        /// <summary>
        /// Constructed with bounds 0 and 999999. It is made read-only in initialiseAttributes and
        /// is loaded from the "sequence_number" column.
        /// </summary>
        private IntegerAttribute sequenceNo = new IntegerAttribute(0, 999999, InformationDomainEnum.AmADatabase);
        private IntegerAttribute payerTransactionID = new IntegerAttribute(InformationDomainEnum.AmADatabase);

        private IntegerAttribute payerStudentLinkId = new IntegerAttribute(InformationDomainEnum.AmADatabase);
        private IntegerAttribute payerTransactionBatchId = new IntegerAttribute(InformationDomainEnum.AmADatabase);
        private IntegerAttribute payerTransactionEntryHeaderId = new IntegerAttribute(InformationDomainEnum.AmADatabase);
        private StringAttribute transactionReference = new StringAttribute(0, 30, InformationDomainEnum.AmADatabase);
        /// <summary>
        /// Limited to the database date range held in Cache. initialiseAttributes sets it to today
        /// as a default.
        /// </summary>
        private DateAttribute transactionDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.AmADatabase);
        private EntityAttribute glAccount = new EntityAttribute(
            InformationDomainEnum.AmADatabase,
            new AbstractCollectionReference(FeesCache.GetGeneralLedgers));
        private EntityAttribute transactionType = new EntityAttribute(
            InformationDomainEnum.AmADatabase,
            new AbstractCollectionReference(FeesCache.GetTransactionTypeSummarys));
        private FeesBillPayerSummary payer = new FeesBillPayerSummary();
        private FeesStudentSummary pupil = new FeesStudentSummary();
        private FeesBillGiroDetail billDetail = new FeesBillGiroDetail();
        private FeesBillGiroDetail giroDetail = new FeesBillGiroDetail();
        /// <summary>
        /// amount, vatAmount and vatRate share the bounds 0 to 9999999.99. Only amount is marked
        /// required.
        /// </summary>
        private DoubleAttribute amount = new DoubleAttribute(0, 9999999.99, 2, InformationDomainEnum.AmADatabase);
        private DoubleAttribute vatAmount = new DoubleAttribute(0, 9999999.99, 2, InformationDomainEnum.AmADatabase);
        private DoubleAttribute vatRate = new DoubleAttribute(0, 9999999.99, 2, InformationDomainEnum.AmADatabase);
        /// <summary>
        /// Static, so it is shared by every line in the process. It starts at 0 and changes only
        /// through nextNewID.
        /// </summary>
        private static int lastNewID;

        /* Value that can be used following a create
		 * to obtain a new entity from the entity manager cache */
        public FeesEntityStatusEnum Status = FeesEntityStatusEnum.Unchanged;

        private StringAttribute transactionBaseType = new StringAttribute(0, 10, InformationDomainEnum.AmADatabase);
        private IntegerAttribute failedTransactionID = new IntegerAttribute(InformationDomainEnum.AmADatabase);
        /// <summary>
        /// Constructed with bounds 0 and 999999. It is read from and written to the
        /// "payment_number" column, and FeesTransactionBatchLines.Valid compares it across lines.
        /// </summary>
        private IntegerAttribute paymentId = new IntegerAttribute(0, 999999, InformationDomainEnum.AmADatabase);

        private DoubleAttribute totalAmountAssigned = new DoubleAttribute(0, 9999999.99, 2, InformationDomainEnum.AmADatabase);
        private DoubleAttribute amountLeft = new DoubleAttribute(0, 9999999.99, 2, InformationDomainEnum.AmADatabase);

        private StringAttribute paymentType = new StringAttribute(InformationDomainEnum.AmADatabase);
        private StringAttribute pupilName = new StringAttribute(InformationDomainEnum.AmADatabase);
        /// <summary>
        /// Populate derives HasReceiptNumber from this value. Assign uses its null state to decide
        /// whether Amount stays editable.
        /// </summary>
        private IntegerAttribute receiptNo = new IntegerAttribute(0, 999999999, InformationDomainEnum.AmADatabase);
        private BoolAttribute processLine = new BoolAttribute(InformationDomainEnum.AmADatabase);
        private BoolAttribute displayInConfDlg = new BoolAttribute(InformationDomainEnum.AmADatabase);
        /// <summary>
        /// FeesTransactionBatchLines.CountOfShouldSave counts lines with this flag set. Nothing in
        /// this class sets it.
        /// </summary>
        private BoolAttribute shouldSave = new BoolAttribute(InformationDomainEnum.AmADatabase);
        private BoolAttribute hasReceiptNumber = new BoolAttribute(InformationDomainEnum.AmADatabase);
        private StringAttribute transactionTypeAbbr = new StringAttribute(InformationDomainEnum.AmADatabase);
        private BoolAttribute email = new BoolAttribute(InformationDomainEnum.AmADatabase);
        /// <summary>
        /// A plain nullable field rather than an attribute. Populate does not load it and Assign
        /// does not copy it. It is only written out, as the last column of GenerateXML.
        /// </summary>
        private Guid? externalId = null;

        private static int nextNewID
        {
            get
            {
                // Decrements before returning, so successive calls give -1, -2, -3 and so on.
                // These negative values cannot clash with positive IDs that come from storage.
                return (lastNewID = lastNewID - 1);
            }
        }
        #endregion

        #region Class Properties

        public int SequenceNo
        {
            get { return sequenceNo.Value; }
            set { sequenceNo.Value = value; }
        }

        public int PayerTransactionID
        {
            get { return payerTransactionID.Value; }
        }

        public int PayerStudentLinkId
        {
            get { return payerStudentLinkId.Value; }
        }

        public int PayerTransactionBatchId
        {
            get { return payerTransactionBatchId.Value; }
        }

        public int PayerTransactionEntryHeaderId
        {
            get { return payerTransactionEntryHeaderId.Value; }
        }

        public string TransactionReference
        {
            get { return transactionReference.Value; }
        }

        public DateTime TransactionDate
        {
            get { return transactionDate.Value; }
        }


        public FeesGeneralLedger GLAccount
        {
            // The "as" cast gives null when no account is set or when the stored value is not a
            // FeesGeneralLedger.
            get { return glAccount.Value as FeesGeneralLedger; }
            set { glAccount.Value = value; }
        }

        public FeesTransactionType TransactionType
        {
            // The "as" cast gives null when the stored value is not a FeesTransactionType. Other
            // code in this file reads the same value as a FeesTransactionTypeSummary.
            get { return transactionType.Value as FeesTransactionType; }
            set { transactionType.Value = value; }
        }


        public FeesBillPayerSummary Payer
        {
            get { return payer; }
            set { payer = value; }
        }

        public FeesStudentSummary Pupil
        {
            get { return pupil; }
            set { pupil = value; }
        }
        public FeesBillGiroDetail BillDetail
        {
            get
            {
                return billDetail;
            }
            set
            {
                billDetail = value;
            }
        }

        public FeesBillGiroDetail GiroDetail
        {
            get
            {
                return giroDetail;
            }
            set
            {
                giroDetail = value;
            }
        }

        public double Amount
        {
            get { return amount.Value; }
            set { amount.Value = value; }
        }

        public double VatAmount
        {
            get { return vatAmount.Value; }
            set { vatAmount.Value = value; }
        }

        public double VatRate
        {
            get { return vatRate.Value; }
            set { vatRate.Value = value; }
        }

        public string TransactionBaseType
        {
            get { return transactionBaseType.Value; }
            set { transactionBaseType.Value = value; }
        }

        // dummy id is used to identify pairs of transactions 
        public int FailedTransactionID
        {
            get { return failedTransactionID.Value; }
        }

        public int PaymentId
        {
            get { return paymentId.Value; }
            set { paymentId.Value = value; }
        }

        public double TotalAmountAssigned
        {
            get { return totalAmountAssigned.Value; }
            set { totalAmountAssigned.Value = value; }
        }

        public double AmountLeft
        {
            get { return amountLeft.Value; }
            set { amountLeft.Value = value; }
        }

        public string PaymentType
        {
            get { return paymentType.Value; }
            set { paymentType.Value = value; }
        }

        public string PupilName
        {
            get { return pupilName.Value; }
            set { pupilName.Value = value; }
        }

        public int ReceiptNo
        {
            get { return receiptNo.Value; }
            set { receiptNo.Value = value; }
        }

        public bool ProcessLine
        {
            get { return processLine.Value; }
            set { processLine.Value = value; }
        }

        public bool ShouldSave
        {
            get { return shouldSave.Value; }
            set { shouldSave.Value = value; }
        }

        public bool DisplayInConfDlg
        {
            get { return displayInConfDlg.Value; }
            set { displayInConfDlg.Value = value; }
        }

        public bool HasReceiptNumber
        {
            get { return hasReceiptNumber.Value; }
            set { hasReceiptNumber.Value = value; }
        }

        public string TransactionTypeAbbr
        {
            get { return transactionTypeAbbr.Value; }
            set { transactionTypeAbbr.Value = value; }
        }

        public bool Email
        {
            get { return email.Value; }
            set { email.Value = value; }
        }

        public Guid? ExternalId
        {
            get { return externalId; }
            set { externalId = value; }
        }

        public IntegerAttribute SequenceNoAttribute
        {
            get { return sequenceNo; }
        }

        public IntegerAttribute PayerTransactionIDAttribute
        {
            get { return payerTransactionID; }
        }

        public IntegerAttribute PayerStudentLinkIdAttribute
        {
            get { return payerStudentLinkId; }
        }

        public IntegerAttribute PayerTransactionBatchIdAttribute
        {
            get { return payerTransactionBatchId; }
        }

        public IntegerAttribute PayerTransactionEntryHeaderIdAttribute
        {
            get { return payerTransactionEntryHeaderId; }
        }

        public StringAttribute TransactionReferenceAttribute
        {
            get { return transactionReference; }
        }

        public DateAttribute TransactionDateAttribute
        {
            get { return transactionDate; }
        }

        /// <summary>
        /// Unlike the other attribute accessors, this one can replace the attribute object itself.
        /// Code that holds the old object will then no longer see this line's type.
        /// </summary>
        public EntityAttribute TransactionTypeAttribute
        {
            get { return transactionType; }
            set { transactionType = value; }
        }

        public DoubleAttribute AmountAttribute
        {
            get { return amount; }
        }

        public DoubleAttribute VatAmountAttribute
        {
            get { return vatAmount; }
        }

        public DoubleAttribute VatRateAttribute
        {
            get { return vatRate; }
        }

        public StringAttribute TransactionBaseTypeAttribute
        {
            get { return transactionBaseType; }
        }

        public IntegerAttribute FailedTransactionIDAttribute
        {
            get { return failedTransactionID; }
        }

        public EntityAttribute GLAccountAttribute
        {
            get { return glAccount; }
        }

        public IntegerAttribute PaymentIdAttribute
        {
            get { return paymentId; }
        }

        public DoubleAttribute AmountLeftAttribute
        {
            get { return amountLeft; }
        }

        public DoubleAttribute TotalAmountAssignedAttribute
        {
            get { return totalAmountAssigned; }
        }

        public StringAttribute PaymentTypeAttribute
        {
            get { return paymentType; }
        }

        public StringAttribute PupilNameAttribute
        {
            get { return pupilName; }
        }

        public StringAttribute TransactionTypeAbbrAttribute
        {
            get { return transactionTypeAbbr; }
        }

        public IntegerAttribute ReceiptNoAttribute
        {
            get { return receiptNo; }
        }

        public BoolAttribute EmailAttribute
        {
            get { return email; }
        }

        #endregion

        // Constructor
        public FeesTransactionBatchLine()
        {
            // Mark foreign keys as read-only, these will be set by the update procedure
            this.initialiseAttributes();
        }

        // Constructor
        public FeesTransactionBatchLine(int batchId, int batchHeaderId)
            : this()
        {
            // Both IDs go through .Value even though initialiseAttributes has just made these
            // attributes read-only.
            payerTransactionBatchId.Value = batchId;
            payerTransactionEntryHeaderId.Value = batchHeaderId;
        }

        // Constructor
        public FeesTransactionBatchLine(int batchId, FeesTransactionBatchEntryHeader entryHeader)
            : this()
        {

            payerTransactionBatchId.Value = batchId;
            payerTransactionEntryHeaderId.Value = entryHeader.PayerTransactionEntryHeaderId;

            // Copy GL account from entry header
            glAccount.Value = entryHeader.GlAccount;

            // Copies the header's type, reference and GL account. The date is copied only when it
            // is set, so a header without a date leaves today's default in place.
            transactionType.Value = entryHeader.TransactionTypeAttribute.Value;
            transactionReference.Value = entryHeader.ReferenceAttribute.Value;
            if (!entryHeader.TransactionDateAttribute.IsNull)
            {
                transactionDate.Value = entryHeader.TransactionDateAttribute.Value;
            }

            if (!entryHeader.TransactionTypeAttribute.IsNull)
            {

                // Requires the header's type to be a FeesTransactionTypeSummary whose credit
                // attribute holds a FeesTransactionTypeNormally, otherwise the casts throw. The
                // code is stored as the line's base type. FeesTransactionBatchLines.Valid later
                // compares it with the cached type to find types that have been edited since the
                // line was entered.
                FeesTransactionTypeSummary tranType = (FeesTransactionTypeSummary)entryHeader.TransactionTypeAttribute.Value;
                FeesTransactionTypeNormally normally = (FeesTransactionTypeNormally)tranType.CreditAttribute.Value;
                transactionBaseType.Value = normally.CodeAttribute.Value;

            }

            // Status New makes GenerateXML include this line and makes the owning list report a
            // change even before any attribute is edited.
            Status = FeesEntityStatusEnum.New;

            // This value can be used to get the item from the cache following the update
            payerTransactionID.Value = FeesTransactionBatchLine.nextNewID;

        }


        // initialise the attributes
        public void initialiseAttributes()
        {
            // The five key and sequence attributes are made read-only.
            payerTransactionID.ReadOnly = true;
            payerStudentLinkId.ReadOnly = true;
            payerTransactionBatchId.ReadOnly = true;

            payerTransactionEntryHeaderId.ReadOnly = true;
            sequenceNo.ReadOnly = true;

            // These four attributes become required, so AbstractAttribute.Valid reports them when
            // empty.
            transactionType.Required = true;
            amount.Required = true;
            transactionDate.Required = true;
            transactionDate.Value = DateTime.Today;
            transactionReference.Required = true;

            // amountLeft starts at zero and cannot be edited.
            amountLeft.Value = 0;
            amountLeft.ReadOnly = true;

            // These descriptions label five of the six attributes that Attributes() returns.
            amount.Description = "Amount Assigned";
            pupil.PupilRefAttribute.Description = "Pupil Ref";
            paymentType.Description = "Payment Type";
            pupilName.Description = "Pupil Name";
            pupil.OSBalanceAttribute.Description = "O/S Balance";
        }

        // Constructor
        public FeesTransactionBatchLine(DataRow dataRow)
            : this()
        {
            this.Populate(dataRow);
        }

        // Constructor
        public FeesTransactionBatchLine(FeesTransactionBatchLine batchLine)
            : this()
        {
            this.Assign(batchLine);
        }

        public void Populate(DataRow dataRow)
        {
            // Each database column is bound to its matching attribute. The GL account, bill number
            // and giro number bind into the contained objects.
            SqlBinding.BindAttribute(dataRow, "payer_transaction_id", this.PayerTransactionIDAttribute);
            SqlBinding.BindAttribute(dataRow, "transaction_type_id", this.TransactionTypeAttribute);
            SqlBinding.BindAttribute(dataRow, "payer_student_link_id", this.PayerStudentLinkIdAttribute);
            SqlBinding.BindAttribute(dataRow, "payer_transaction_batch_id", this.PayerTransactionBatchIdAttribute);
            SqlBinding.BindAttribute(dataRow, "payer_transaction_entry_header_id", this.PayerTransactionEntryHeaderIdAttribute);
            SqlBinding.BindAttribute(dataRow, "transaction_reference", this.TransactionReferenceAttribute);
            SqlBinding.BindAttribute(dataRow, "transaction_date", this.TransactionDateAttribute);
            SqlBinding.BindAttribute(dataRow, "amount", this.AmountAttribute);
            SqlBinding.BindAttribute(dataRow, "gl_account_id", this.glAccount);

            SqlBinding.BindAttribute(dataRow, "bill_number", this.billDetail.BillNumberAttribute);
            SqlBinding.BindAttribute(dataRow, "giro_number", this.giroDetail.GiroNumberAttribute);

            SqlBinding.BindAttribute(dataRow, "transaction_base_type", this.TransactionBaseTypeAttribute);

            SqlBinding.BindAttribute(dataRow, "sequence_number", this.SequenceNoAttribute);
            SqlBinding.BindAttribute(dataRow, "failed_transaction_id", this.FailedTransactionIDAttribute);
            SqlBinding.BindAttribute(dataRow, "payment_number", this.paymentId);

            SqlBinding.BindAttribute(dataRow, "vat_amount", this.VatAmountAttribute);
            SqlBinding.BindAttribute(dataRow, "vat_rate", this.VatRateAttribute);
            SqlBinding.BindAttribute(dataRow, "receipt_number", this.ReceiptNoAttribute);
            SqlBinding.BindAttribute(dataRow, "statement_abbreviation", this.TransactionTypeAbbrAttribute);
            SqlBinding.BindAttribute(dataRow, "payment_type", this.PaymentTypeAttribute);
            SqlBinding.BindAttribute(dataRow, "email_statement", EmailAttribute);

            // A receipt number of 0 means no receipt. For example, 0 gives false and 1234 gives
            // true.
            HasReceiptNumber = !(ReceiptNo == 0);

            // bind the payer
            this.PopulatePayer(dataRow);

            // bind the student 
            this.PopulateStudent(dataRow);

            // certain fields aren't in these entities
            SqlBinding.BindAttribute(dataRow, "pupil_os_balance", this.pupil.OSBalanceAttribute);
            // Both balances are bound after the payer and pupil have been populated.
            SqlBinding.BindAttribute(dataRow, "payer_os_balance", this.payer.OSBalanceAttribute);


            // Clear the change flags on all attributes belonging to this object
            this.ClearChangeFlags();
        }

        public void PopulatePayer(DataRow dataRow)
        {
            // Fills the payer's core values, then its bill payer details, then its address, all
            // from the same row. It then resets only the payer's flags.
            this.payer.Populate(dataRow);
            this.payer.PopulateBillPayer(dataRow);
            this.payer.PopulateBillPayerAddress(dataRow);

            // Clear the change flags on all attributes belonging to this object
            this.payer.ClearChangeFlags();
        }

        public void PopulateStudent(DataRow dataRow)
        {
            this.pupil.Populate(dataRow);
            // Copies the link ID from the populated pupil. This is how the line gets its link to
            // the pupil and payer.
            payerStudentLinkId.Value = pupil.StudentPayerLinkIdAttribute.Value;

            // Clear the change flags on all attributes belonging to this object
            this.pupil.ClearChangeFlags();

            // Builds the display name as surname, comma, space, forename; surname "X" and forename
            // "Y" give "X, Y". PupilName is set after the pupil's flags are cleared, and is not
            // reset here.
            PupilName = pupil.Surname + ", " + pupil.Forename;
        }

        /// <summary>
        ///  Undo the changes made to this FeesTransactionBatchLine
        /// </summary>
        public void UndoChanges()
        {
            // The attribute fields are undone first, then the GL account, payer and pupil. The
            // bill and giro details are not undone here.
            AbstractAttribute.UndoChanges(this);
            this.glAccount.UndoChanges();
            this.payer.UndoChanges();
            this.pupil.UndoChanges();
        }


        /// <summary>
        /// Assigns all values from the given batchLine. This is used by the 
        /// create method to update the entity returned from the create, with all
        ///  attributes required by the client.
        /// </summary>
        public void Assign(FeesTransactionBatchLine batchLine)
        {
            // Copies values rather than attribute objects for most fields, so this line keeps its
            // own read-only and required settings.
            this.sequenceNo.Value = batchLine.sequenceNo.Value;
            this.payerTransactionID.Value = batchLine.payerTransactionID.Value;
            this.payerTransactionBatchId.Value = batchLine.payerTransactionBatchId.Value;
            this.glAccount.Assign(batchLine.glAccount);
            this.payerStudentLinkId.Value = batchLine.payerStudentLinkId.Value;
            this.payerTransactionEntryHeaderId.Value = batchLine.payerTransactionEntryHeaderId.Value;

            this.transactionType.Value = batchLine.transactionType.Value;
            // Copying IsNull after Value makes a null type on the source stay null here.
            this.transactionType.IsNull = batchLine.transactionType.IsNull;

            this.transactionDate.Value = batchLine.transactionDate.Value;
            this.transactionReference.Value = batchLine.transactionReference.Value;
            this.amount.Value = batchLine.amount.Value;
            this.vatAmount.Value = batchLine.vatAmount.Value;

            this.payer.AssignPayerValues(batchLine.payer);
            this.pupil.Assign(batchLine.pupil);
            this.billDetail.Assign(batchLine.billDetail);
            this.giroDetail.Assign(batchLine.giroDetail);

            this.transactionBaseType.Value = batchLine.transactionBaseType.Value;
            // Copying Status means a copy of a New line is still written by GenerateXML.
            this.Status = batchLine.Status;
            this.failedTransactionID = batchLine.failedTransactionID;
            this.paymentId.Value = batchLine.paymentId.Value;
            this.pupilName.Value = batchLine.pupilName.Value;
            this.receiptNo.Value = batchLine.receiptNo.Value;

            // The receipt number's null state is copied first. Amount then becomes read-only
            // exactly when this line now has a non-null receipt number.
            this.ReceiptNoAttribute.IsNull = batchLine.ReceiptNoAttribute.IsNull;
            this.AmountAttribute.ReadOnly = !ReceiptNoAttribute.IsNull;

        }

        // copy the transaction details only from the header
        public void AssignTransactionDetails(FeesTransactionBatchLine batchLine)
        {
            // Copies only the batch, header, GL account, type, date, reference, base type, status,
            // failed ID and payment ID. Sequence, amounts, payer, pupil and receipt values are
            // left as they were.
            this.payerTransactionBatchId.Value = batchLine.payerTransactionBatchId.Value;
            this.glAccount.Assign(batchLine.glAccount);
            this.payerTransactionEntryHeaderId.Value = batchLine.payerTransactionEntryHeaderId.Value;

            this.transactionType.Value = batchLine.transactionType.Value;
            this.transactionType.IsNull = batchLine.transactionType.IsNull;

            this.transactionDate.Value = batchLine.transactionDate.Value;
            this.transactionReference.Value = batchLine.transactionReference.Value;

            this.transactionBaseType.Value = batchLine.transactionBaseType.Value;
            this.Status = batchLine.Status;
            this.failedTransactionID = batchLine.failedTransactionID;
            this.paymentId.Value = batchLine.paymentId.Value;
        }

        public void ClearChangeFlags()
        {
            // Resets flags on the attribute fields and on every contained object, including the
            // bill and giro details that UndoChanges leaves alone.
            AbstractAttribute.ClearChangeFlags(this);
            this.glAccount.ClearChangeFlag();
            this.payer.ClearChangeFlags();
            this.pupil.ClearChangeFlags();
            this.billDetail.ClearChangeFlags();
            this.giroDetail.ClearChangeFlags();
        }

        /// <summary>
        /// The code argument selects extra rules: "1", "4" and "5" need a payer reference, "2" a
        /// bill number and "3" a giro number. Errors is cleared first, so it holds only this call's
        /// messages.
        /// </summary>
        public bool Valid(string code)
        {
            bool isValid = true;
            Errors.Clear();

            // Trims the stored reference itself, not a copy, so validating also changes the value.
            // This throws if the reference Value is null.
            transactionReference.Value = transactionReference.Value.Trim();

            if ((code == "1") || (code == "4") || (code == "5"))
            {
                if (payer.PayerRefAttribute.IsNull)
                {
                    isValid = false;
                    string transDescription = "Payer Ref is required.";
                    Errors.Add(new ValidationError(transDescription, "", null));
                }
            }
            // this.Valid() is placed before && so the attribute checks always run and add their
            // errors, even when the payer check has already failed.
            isValid = this.Valid() && isValid;

            if (code == "2")
            {
                // Setting Required stays on the bill detail after this call. Its check runs only
                // if everything so far passed, because of the short-circuit.
                billDetail.BillNumberAttribute.Required = true;
                isValid = isValid && billDetail.Valid(Errors);
            }
            else
            {
                if (code == "3")
                {
                    giroDetail.GiroNumberAttribute.Required = true;
                    isValid = isValid && giroDetail.Valid(Errors);

                }

            }
            // A GL account with ID 0 counts as missing. A type with code "BFBALANCE" needs no
            // account, and neither does a line with no type. For example, type "CASH" with account
            // ID 0 fails.
            if ((transactionType.Value != null && (((FeesTransactionTypeSummary)transactionType.Value).TransactionTypeCode != "BFBALANCE")) && (glAccount.Value == null || glAccount.Value.ID == 0))
            {
                // The GL message is added only when no earlier rule failed, so a line already
                // invalid gets no GL error.
                if (isValid)
                {
                    isValid = false;
                    string glAccount = "GL Account is required.";
                    Errors.Add(new ValidationError(glAccount, "", null));
                }
            }

            return isValid;
        }

        public bool Valid()
        {

            // Validates every attribute field through AbstractAttribute and adds failures to this
            // line's Errors. Unlike Valid(string), it does not clear Errors first.
            return AbstractAttribute.Valid(this, Errors);
        }

        public bool Changed()
        {
            bool changed = false;
            // The line counts as changed if any attribute field or contained object reports a
            // change. Once one is true, the remaining checks short-circuit.
            changed = AbstractAttribute.Changed(this);
            changed = changed || billDetail.Changed();
            changed = changed || giroDetail.Changed();
            changed = changed || glAccount.Changed();
            changed = changed || payer.Changed();
            changed = changed || pupil.Changed();

            return changed;
        }

        public void GenerateXML(DatabaseXMLParameter xmlParameter)
        {
            // The 18 entries must stay in the same order as GetXMLColumnNames. The GL account is
            // written as its ID, or 0 when none is set. Status is written as its integer value.
            object[] data = new object[]
                                {
                                    PayerTransactionIDAttribute,
                                    TransactionTypeAttribute,
                                    PayerStudentLinkIdAttribute,
                                    PayerTransactionBatchIdAttribute,
                                    PayerTransactionEntryHeaderIdAttribute,
                                    TransactionReferenceAttribute,
                                    TransactionDateAttribute,
                                    (glAccount.Value != null) ? glAccount.Value.ID : 0,
                                    AmountAttribute,
                                    billDetail.BillNumberAttribute,
                                    giroDetail.GiroNumberAttribute,
                                    TransactionBaseTypeAttribute,
                                    (int)Status,
                                    SequenceNoAttribute,
                                    FailedTransactionIDAttribute,
                                    PaymentIdAttribute,
                                    VatAmountAttribute,
                                    ExternalId
                                };
            // The array is built before this check, but lines whose Status is Unchanged add no
            // row, even when their attributes have been edited.
            if (this.Status == FeesEntityStatusEnum.Unchanged)
                return;

            xmlParameter.AppendData(data);
        }

        /// <summary>
        /// Gives the column names for the rows that GenerateXML appends. Adding or moving a column
        /// here needs the same change in GenerateXML's data array.
        /// </summary>
        public static string[] GetXMLColumnNames()
        {
            return new string[] {
                                    "payer_transaction_id",
                                    "transaction_type_id",
                                    "payer_student_link_id",
                                    "payer_transaction_batch_id",
                                    "payer_transaction_entry_header_id",
                                    "transaction_reference",
                                    "transaction_date",
                                    "gl_account_id",
                                    "amount",
                                    "bill_number",
                                    "giro_number",
                                    "transaction_base_type",
                                    "status",
                                    "sequence_number",
                                    "failed_transaction_id",
                                    "payment_number",
                                    "vat_amount",
                                    "external_id"
                                };
        }


        /// <summary>
        /// Called from Income module, build XML to store Transaction Batch Line in log table.
        /// </summary>
        public void BuildSaveXMLForAuditLog(DatabaseXMLParameter xmlParameter)
        {
            // Adds a single value: a readable summary of batch, sequence, pupil reference, payer
            // reference and receipt number. For example, batch 12, sequence 3 and receipt 0 give
            // text starting "Batch No: 12 Seq No: 3".
            object[] data = new object[] { "Batch No: " + PayerTransactionBatchId.ToString() + " Seq No: " + SequenceNo.ToString() + " Pupil Ref: " + pupil.PupilRef + " Payer Ref: " + payer.PayerRef + " Receipt No: " + ReceiptNo.ToString() };
            xmlParameter.AppendData(data);
        }

        #region IGetAttributes Members

        public AbstractAttribute[] Attributes()
        {
            // Returns six attributes in this fixed order for EntityDataSetMapper. Five of them
            // carry the descriptions set in initialiseAttributes.
            return new AbstractAttribute[] {
                pupil.PupilRefAttribute,
                PupilNameAttribute,
                PaymentTypeAttribute,
                pupil.OSBalanceAttribute,
                AmountAttribute,
                payerStudentLinkId
            };
        }

        #endregion
    }
}
