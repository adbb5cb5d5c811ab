/*
 * Models one charge line on a fees bill. Each value sits in a typed attribute object that carries
 * its own bounds and change tracking, and a plain property wraps it. A line can be created in
 * several ways: from a database row, from a charge entry header or surcharge entry, from bare
 * batch and header ids, or by copying another line. After creation it can be checked with Valid,
 * written to the save XML batch through BuildSaveXML (whose positions match
 * GetSaveXMLColumnNames), or turned into a posting Transaction element through ToXml. A change to
 * the amount recomputes the VAT amount through an event handler that is wired up on every
 * construction path.
 */
using System;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Extends the shared charge base, which supplies ChargeCode, Amount, VatAmount, VatRate,
    /// ChargeDate, Status and Authorised. The base must also supply the ID used in ToXml through
    /// IIDEntity.
    /// </summary>
    public class FeesApplyChargeBillLine : FeesCharge, IIDEntity
    {
        /// <summary>
        /// Wraps masterSequenceNo. Unlike SequenceNo, its range goes down to -999999.
        /// </summary>
        public int MaterSequenceNo
        {
            get { return masterSequenceNo.Value; }
            set { masterSequenceNo.Value = value; }
        }

        public int SequenceNo
        {
            get { return sequenceNo.Value; }
            set { sequenceNo.Value = value; }
        }

        public int ChargeBillId
        {
            get { return chargeBillId.Value; }
            set { chargeBillId.Value = value; }
        }

        public int ChargeBillBatchId
        {
            get { return chargeBillBatchId.Value; }
            set { chargeBillBatchId.Value = value; }
        }

        public int BatchNo
        {
            get { return batchNo.Value; }
            set { batchNo.Value = value; }
        }

        public int ChargeBillEntryHeaderId
        {
            get { return chargeBillEntryHeaderId.Value; }
            set { chargeBillEntryHeaderId.Value = value; }
        }

        /// <summary>
        /// Filled by populatePayer or populatePayerDetailsForJournals. Its ID is saved at index 15
        /// and its PayerRef is checked in Valid.
        /// </summary>
        public FeesBillPayerSummary Payer
        {
            get { return payer; }
            set { payer = value; }
        }

        /// <summary>
        /// Its PersonID is saved as student_id and must be set for Valid to pass. Its PupilRef and
        /// CostCode go into ToXml.
        /// </summary>
        public FeesStudentSummary Pupil
        {
            get { return pupil; }
            set { pupil = value; }
        }

        public FeesChargeableStudent ChargeableStudent
        {
            get { return chargeableStudent; }
            set { chargeableStudent = value; }
        }

        public double Percentage
        {
            get { return percentage.Value; }
            set { percentage.Value = value; }
        }

        public FeesGeneralLedger GlAccount
        {
            get { return glAccount; }
            set { glAccount = value; }
        }

        public bool Interim
        {
            get { return interim.Value; }
            set { interim.Value = value; }
        }

        public int BillNumber
        {
            get { return billNumber.Value; }
            set { billNumber.Value = value; }
        }

        public DateTime PostDate
        {
            get { return postDate.Value; }
            set { postDate.Value = value; }
        }

        public int PayerTransactionID
        {
            get { return payerTransactionID.Value; }
            set { payerTransactionID.Value = value; }
        }

        public bool AllowDuplicates
        {
            get { return allowDuplicates.Value; }
            set { allowDuplicates.Value = value; }
        }

        /// <summary>
        /// Has no setter. The `as` cast returns null when the attribute is empty or holds an entity
        /// of another type.
        /// </summary>
        public FeesApplyChargeDatabaseField DbField
        {
            get { return dbField.Value as FeesApplyChargeDatabaseField; }
        }

        /// <summary>
        /// Has no setter. The `as` cast gives null when no award type is chosen, and BuildSaveXML
        /// then leaves awardTypeId empty.
        /// </summary>
        public FeesAwardType AwardType
        {
            get { return awardType.Value as FeesAwardType; }
        }

        public bool IncludeInterest
        {
            get { return includeInterest.Value; }
            set { includeInterest.Value = value; }
        }

        public bool IncludeDeposit
        {
            get { return includeDeposit.Value; }
            set { includeDeposit.Value = value; }
        }

        public double MinBalance
        {
            get { return minBalance.Value; }
            set { minBalance.Value = value; }
        }

        public double InterestRate
        {
            get { return interestRate.Value; }
            set { interestRate.Value = value; }
        }

        public double MinInterest
        {
            get { return minInterest.Value; }
            set { minInterest.Value = value; }
        }

        public DateTime SurchargeStartDate
        {
            get { return surchargeStartDate.Value; }
            set { surchargeStartDate.Value = value; }
        }

        public DateTime SurchargeEndDate
        {
            get { return surchargeEndDate.Value; }
            set { surchargeEndDate.Value = value; }
        }

        public int ChargeBillLineEntryHeaderId
        {
            get { return chargeBillLineEntryHeaderId.Value; }
            set { chargeBillLineEntryHeaderId.Value = value; }
        }

        public DateTime DispatchDate
        {
            get { return dispatchDate.Value; }
            set { dispatchDate.Value = value; }
        }

        public string FixBy
        {
            get { return fixBy.Value; }
            set { fixBy.Value = value; }
        }

        public double BillAmount
        {
            get { return billAmount.Value; }
            set { billAmount.Value = value; }
        }

        public double BillVatAmount
        {
            get { return billvatAmount.Value; }
            set { billvatAmount.Value = value; }
        }

        public bool AmountChanged
        {
            get { return amountChanged.Value; }
            set { amountChanged.Value = value; }
        }

        public bool TempAdded
        {
            get { return tempAdded.Value; }
            set { tempAdded.Value = value; }
        }

        public DateTime CancelledDate
        {
            get { return cancelledDate.Value; }
            set { cancelledDate.Value = value; }
        }

        public string CancelReason
        {
            get { return cancelReason.Value; }
            set { cancelReason.Value = value; }
        }

        /// <summary>
        /// Resolved against the cached ledgers only in the journal Populate. ToXml reads its Code
        /// and GlDescription.
        /// </summary>
        public FeesGeneralLedger VATGlAccount
        {
            get { return vatGlAccount; }
            set { vatGlAccount = value; }
        }

        public int GiroNumber
        {
            get { return giroNumber.Value; }
            set { giroNumber.Value = value; }
        }

        public string RefundType
        {
            get { return refundType.Value; }
            set { refundType.Value = value; }
        }

        /// <summary>
        /// These accessors hand out the attribute objects themselves rather than their values.
        /// SqlBinding can then write into them, and their IsNull and change flags stay visible to
        /// callers.
        /// </summary>
        public IntegerAttribute MasterSequenceNoAttribute
        {
            get { return masterSequenceNo; }
        }

        public StringAttribute FixByAttribute
        {
            get { return fixBy; }
        }

        public IntegerAttribute SequenceNoAttribute
        {
            get { return sequenceNo; }
        }

        public IntegerAttribute ChargeBillIdAttribute
        {
            get { return chargeBillId; }
        }

        public IntegerAttribute ChargeBillBatchIdAttribute
        {
            get { return chargeBillBatchId; }
        }

        public IntegerAttribute BatchNoAttribute
        {
            get { return batchNo; }
        }

        public IntegerAttribute ChargeBillEntryHeaderIdAttribute
        {
            get { return chargeBillEntryHeaderId; }
        }

        public DoubleAttribute PercentageAttribute
        {
            get { return percentage; }
        }

        public BoolAttribute InterimAttribute
        {
            get { return interim; }
        }

        public IntegerAttribute BillNumberAttribute
        {
            get { return billNumber; }
        }

        public DateAttribute PostDateAttribute
        {
            get { return postDate; }
        }

        public IntegerAttribute PayerTransactionIDAttribute
        {
            get { return payerTransactionID; }
        }

        public BoolAttribute AllowDuplicatesAttribute
        {
            get { return allowDuplicates; }
        }

        public EntityAttribute DbFieldAttribute
        {
            get { return dbField; }
        }

        public EntityAttribute AwardTypeAttribute
        {
            get { return awardType; }
        }

        public BoolAttribute IncludeInterestAttribute
        {
            get { return includeInterest; }
        }

        public BoolAttribute IncludeDepositAttribute
        {
            get { return includeDeposit; }
        }

        public DoubleAttribute MinBalanceAttribute
        {
            get { return minBalance; }
        }

        public DoubleAttribute InterestRateAttribute
        {
            get { return interestRate; }
        }

        public DoubleAttribute MinInterestAttribute
        {
            get { return minInterest; }
        }

        public DateAttribute SurchargeStartDateAttribute
        {
            get { return surchargeStartDate; }
        }

        public DateAttribute SurchargeEndDateAttribute
        {
            get { return surchargeEndDate; }
        }

        public IntegerAttribute ChargeBillLineEntryHeaderIdAttribute
        {
            get { return chargeBillLineEntryHeaderId; }
        }

        public DateAttribute DispatchDateAttribute
        {
            get { return dispatchDate; }
        }

        public DoubleAttribute BillAmountAttribute
        {
            get { return billAmount; }
        }

        public DoubleAttribute BillVatAmountAttribute
        {
            get { return billvatAmount; }
        }

        public DateAttribute CancelledDateAttribute
        {
            get { return cancelledDate; }
        }

        public StringAttribute CancelReasonAttribute
        {
            get { return cancelReason; }
        }

        /// <summary>
        /// Filled only from the current_term column in the journal Populate overload.
        /// </summary>
        public StringAttribute TermAttribute
        {
            get
            {
                return term;
            }
        }

        public IntegerAttribute GiroNumberAttribute
        {
            get { return giroNumber; }
        }

        /// <summary>
        /// Each IntegerAttribute here takes bounds as its first two arguments. Sequence numbers and
        /// ids are kept between 0 and 999999.
        /// </summary>
        private IntegerAttribute sequenceNo = new IntegerAttribute(0, 999999, InformationDomainEnum.Both);
        /// <summary>
        /// This is the only id-like field that allows negative values, down to -999999.
        /// </summary>
        private IntegerAttribute masterSequenceNo = new IntegerAttribute(-999999, 999999, InformationDomainEnum.Both);
        private IntegerAttribute chargeBillId = new IntegerAttribute(0, 999999, InformationDomainEnum.Both);
        private IntegerAttribute chargeBillBatchId = new IntegerAttribute(0, 999999, InformationDomainEnum.Both);
        private IntegerAttribute batchNo = new IntegerAttribute(0, 999999, InformationDomainEnum.Both);
        private IntegerAttribute chargeBillEntryHeaderId = new IntegerAttribute(0, 999999, InformationDomainEnum.Both);
        private FeesBillPayerSummary payer = new FeesBillPayerSummary();
        private FeesStudentSummary pupil = new FeesStudentSummary();
        private FeesChargeableStudent chargeableStudent = new FeesChargeableStudent();
        /// <summary>
        /// Percentage is bounded to the range 0 to 100.
        /// </summary>
        private DoubleAttribute percentage = new DoubleAttribute(0D, 100D, 2, InformationDomainEnum.Both);
        private FeesGeneralLedger glAccount = new FeesGeneralLedger();
        private BoolAttribute interim = new BoolAttribute(InformationDomainEnum.Both);
        private DateAttribute postDate = new DateAttribute(InformationDomainEnum.Both);
        private IntegerAttribute billNumber = new IntegerAttribute(InformationDomainEnum.Both);
        private IntegerAttribute payerTransactionID = new IntegerAttribute(InformationDomainEnum.Both);
        /// <summary>
        /// A public field, not a wrapped property. Its allowed entities come from
        /// FeesCache.GetParametersBillingTerms, and both row Populate methods bind it from
        /// billing_term_id.
        /// </summary>
        public EntityAttribute BillingTerm = new EntityAttribute(InformationDomainEnum.Both, new AbstractCollectionReference(FeesCache.GetParametersBillingTerms));
        private BoolAttribute allowDuplicates = new BoolAttribute(InformationDomainEnum.Both);
        /// <summary>
        /// The choices come from the cached enter-charge database fields. BuildSaveXML passes the
        /// whole attribute at index 25 (db_field).
        /// </summary>
        private EntityAttribute dbField = new EntityAttribute(InformationDomainEnum.Both, new AbstractCollectionReference(FeesCache.GetEnterChargeDatabaseFields));
        private EntityAttribute awardType = new EntityAttribute(InformationDomainEnum.Both, new AbstractCollectionReference(FeesCache.GetAwardTypes));

        private BoolAttribute includeInterest = new BoolAttribute(InformationDomainEnum.Both);
        private BoolAttribute includeDeposit = new BoolAttribute(InformationDomainEnum.Both);

        /// <summary>
        /// Balance and minimum interest are bounded at 0 to 9999999.99. The interest rate is
        /// bounded at 0 to 100.
        /// </summary>
        private DoubleAttribute minBalance = new DoubleAttribute(0, 9999999.99, 2, InformationDomainEnum.Both);
        private DoubleAttribute interestRate = new DoubleAttribute(0, 100.00, 2, InformationDomainEnum.Both);
        private DoubleAttribute minInterest = new DoubleAttribute(0, 9999999.99, 2, InformationDomainEnum.Both);

        /// <summary>
        /// Surcharge and dispatch dates are limited to the database's date range taken from Cache.
        /// </summary>
        private DateAttribute surchargeStartDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Both);
        private DateAttribute surchargeEndDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Both);
        private IntegerAttribute chargeBillLineEntryHeaderId = new IntegerAttribute(0, 999999, InformationDomainEnum.Both);
        private DateAttribute dispatchDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Both);
        /// <summary>
        /// Bounded to lengths of 0 and 1, which matches the single-character "N" set in
        /// initialiseAttributes.
        /// </summary>
        private StringAttribute fixBy = new StringAttribute(0, 1, InformationDomainEnum.Both);
        /// <summary>
        /// Bill amounts allow negative values, from -9999999.99 up to 9999999.99.
        /// </summary>
        private DoubleAttribute billAmount = new DoubleAttribute(-9999999.99, 9999999.99, 2, InformationDomainEnum.Both);
        private DoubleAttribute billvatAmount = new DoubleAttribute(-9999999.99, 9999999.99, 2, InformationDomainEnum.Both);
        private BoolAttribute amountChanged = new BoolAttribute(InformationDomainEnum.Both);
        private BoolAttribute tempAdded = new BoolAttribute(InformationDomainEnum.Both);
        private DateAttribute cancelledDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Both);
        /// <summary>
        /// Cancellation reasons can be up to 500 characters; term is limited to 15 and refund type
        /// to 10.
        /// </summary>
        private StringAttribute cancelReason = new StringAttribute(0, 500, InformationDomainEnum.Both);
        private FeesGeneralLedger vatGlAccount = new FeesGeneralLedger();
        private StringAttribute term = new StringAttribute(0, 15, InformationDomainEnum.Both);
        private IntegerAttribute giroNumber = new IntegerAttribute(InformationDomainEnum.Both);
        private StringAttribute refundType = new StringAttribute(0, 10, InformationDomainEnum.Both);

        /// <summary>
        /// Every other constructor chains here through this(), so the defaults and the amount
        /// handler are in place before any values are copied in.
        /// </summary>
        public FeesApplyChargeBillLine()
        {
            initialiseAttributes();
        }

        /// <summary>
        /// Sets the defaults for a fresh line. It also subscribes the VAT recalculation to Amount
        /// changes. Calling it again on the same object subscribes the handler a second time.
        /// </summary>
        public void initialiseAttributes()
        {
            // The dispatch, charge, update, creation and surcharge dates all start as today's date
            // with the time part removed.
            dispatchDate.Value = DateTime.Today.Date;
            ChargeDate = DateTime.Today.Date;
            LastUpdate = DateTime.Today.Date;
            CreatedDate = DateTime.Today.Date;
            surchargeStartDate.Value = DateTime.Today.Date;
            surchargeEndDate.Value = DateTime.Today.Date;
            // Makes charge date mandatory, so the base attribute check in Valid fails when it is
            // empty.
            ChargeDateAttribute.Required = true;
            // A new object starts as Unchanged. Changed and BuildSaveXML therefore ignore it until
            // a constructor or caller moves Status to New or another state.
            Status = (int)FeesEntityStatusEnum.Unchanged;

            // Inverts the charging parameter: when that parameter's Authorised is true, new lines
            // start unauthorised; otherwise they start authorised.
            if (FeesCache.ParameterCharging.Authorised)
 { Authorised = false; } else { Authorised = true; }
            
            interim.Value = false;
            VatRate = 0;
            // fix_by defaults to the single character "N".
            fixBy.Value = "N";
            // From here on, every assignment to Amount recomputes VatAmount. Any explicit
            // VatAmount therefore has to be set after Amount.
            AmountAttribute.AttributeValueChanged += amount_AttributeValueChanged;
        }

        /// <summary>
        /// Runs the defaults first, then overwrites them with the row's columns through Populate.
        /// Populate also resolves the charge code and GL account from the cache.
        /// </summary>
        public FeesApplyChargeBillLine(DataRow dataRow) : this()
        {
            this.Populate(dataRow);
        }

        /// <summary>
        /// Builds a New line from a charge entry header. It carries over the header's charge,
        /// description, date, standard amount, VAT code, GL account, interim flag and duplicate
        /// setting.
        /// </summary>
        public FeesApplyChargeBillLine(int batchId, FeesApplyChargeEntryHeader entryHeader) : this()
        {
            chargeBillBatchId.Value = batchId;
            chargeBillEntryHeaderId.Value = entryHeader.ChargeBillEntryHeaderId;

            // The charge code must be filled before Amount is set at the line below, because the
            // amount handler reads ChargeCode.VatCode to compute VAT.
            entryHeader.CloneTo(ChargeCode);

            ChargeDescription = entryHeader.Description;
            // Falls back to today when the header has no charge date.
            if (entryHeader.ChargeDateAttribute.IsNull) ChargeDate = DateTime.Today.Date;
            else ChargeDate = entryHeader.ChargeDate;
            // Setting Amount fires amount_AttributeValueChanged. For example, 100 with a VAT rate
            // of 20 gives a VatAmount of 20.00 when VAT is applied.
            Amount = entryHeader.StandardAmount;
            VatCode = entryHeader.VatCode.VATCode;
            glAccount = entryHeader.GlAccount;
            Status = (int)FeesEntityStatusEnum.New;
            interim.Value = entryHeader.InterimCharge;
            // The rate is copied only when the charge code has a VAT code with a non-null rate;
            // otherwise VatRate stays at the 0 set by initialiseAttributes.
            if (ChargeCode.VatCode != null && !ChargeCode.VatCode.VATRateAttribute.IsNull)
            {
                VatRate = ChargeCode.VatCode.VATRate;
            }
            allowDuplicates.Value = entryHeader.AllowDuplicates;
            // Stores the header's entry type ID. BuildSaveXML saves it at index 30 as
            // entry_type_id.
            chargeBillLineEntryHeaderId.Value = entryHeader.ChargeEntryType.IDAttribute.Value;
        }

        /// <summary>
        /// Builds a New line from a surcharge entry. No entry header id is recorded, and duplicates
        /// are always allowed.
        /// </summary>
        public FeesApplyChargeBillLine(int batchId, SurchargeEntry entryHeader) : this()
        {
            chargeBillBatchId.Value = batchId;
            entryHeader.CloneTo(ChargeCode);

            ChargeDescription = entryHeader.Description;
            ChargeDate = entryHeader.ChargeDate;
            Amount = entryHeader.StandardAmount;
            glAccount = entryHeader.GlAccount;
            Status = (int)FeesEntityStatusEnum.New;
            interim.Value = entryHeader.InterimCharge;
            if ((ChargeCode.VatCode != null) && (!ChargeCode.VatCode.VATRateAttribute.IsNull))
            {
                VatRate = ChargeCode.VatCode.VATRate;
            }
            allowDuplicates.Value = true;
        }

        /// <summary>
        /// Sets up a line that only knows its batch and header. The same header id fills both the
        /// entry header field and the entry type field.
        /// </summary>
        public FeesApplyChargeBillLine(int batchId, int entryHeaderId) : this()
        {
            chargeBillBatchId.Value = batchId;
            chargeBillEntryHeaderId.Value = entryHeaderId;
            chargeBillLineEntryHeaderId.Value = entryHeaderId;
        }

        /// <summary>
        /// Makes a copy of another line. The defaults are set first, then Assign overwrites them.
        /// </summary>
        public FeesApplyChargeBillLine(FeesApplyChargeBillLine chargeBillLine) : this()
        {
            Assign(chargeBillLine);
        }

        /// <summary>
        /// Copies field by field from another line. Order matters: Amount is set at 519 and fires
        /// the VAT handler, then VatAmount at 521 replaces the computed value with the source
        /// line's own value.
        /// </summary>
        public void Assign(FeesApplyChargeBillLine billLine)
        {
            sequenceNo.Value = billLine.sequenceNo.Value;
            ChargeBillLineId = billLine.ChargeBillLineId;
            chargeBillId.Value = billLine.chargeBillId.Value;
            ChargeCode = billLine.ChargeCode;
            chargeBillBatchId.Value = billLine.chargeBillBatchId.Value;
            chargeBillEntryHeaderId.Value = billLine.chargeBillEntryHeaderId.Value;
            ChargeDescription = billLine.ChargeDescription;
            ChargeDate = billLine.ChargeDate;
            Amount = billLine.Amount;
            VatCode = billLine.VatCode;
            VatAmount = billLine.VatAmount;
            glAccount = billLine.glAccount;
            percentage.Value = billLine.percentage.Value;
            LastUpdate = billLine.LastUpdate;
            CreatedDate = billLine.CreatedDate;
            payer = billLine.payer;
            pupil = billLine.pupil;
            Status = billLine.Status;
            interim.Value = billLine.interim.Value;
            batchNo.Value = billLine.batchNo.Value;
            VatRate = billLine.VatRate;
            allowDuplicates.Value = billLine.allowDuplicates.Value;
            minInterest.Value = billLine.minInterest.Value;
            minBalance.Value = billLine.minBalance.Value;
            includeDeposit.Value = billLine.includeDeposit.Value;
            includeInterest.Value = billLine.includeInterest.Value;
            dbField.Value = billLine.dbField.Value;
            interestRate.Value = billLine.interestRate.Value;
            surchargeStartDate.Value = billLine.surchargeStartDate.Value;
            surchargeEndDate.Value = billLine.surchargeEndDate.Value;
            awardType.Value = billLine.awardType.Value;
            chargeBillLineEntryHeaderId.Value = billLine.chargeBillLineEntryHeaderId.Value;
            dispatchDate.Value = billLine.dispatchDate.Value;
            postDate = billLine.postDate;
            fixBy.Value = billLine.fixBy.Value;
            masterSequenceNo.Value = billLine.MasterSequenceNoAttribute.Value;
            // The null flag is copied after the value, so a source with no charge percentage stays
            // null here even though a value was assigned.
            ChargePercentage = billLine.ChargePercentage;
            ChargePercentageAttribute.IsNull = billLine.ChargePercentageAttribute.IsNull;
            billNumber.Value = billLine.billNumber.Value;
        }

        /// <summary>
        /// Binds the same columns as Populate, plus refund_type, for display. It does not look up
        /// the charge code or GL account in the cache, so those keep only the id and code read from
        /// the row.
        /// </summary>
        internal void PopulateForFeesStudentDetailUI(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "batch_no", BatchNoAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_bill_line_id", ChargeBillLineIdAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_bill_id", ChargeBillIdAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_bill_batch_id", ChargeBillBatchIdAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_bill_entry_header_id", ChargeBillEntryHeaderIdAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_date", ChargeDateAttribute);
            SqlBinding.BindAttribute(dataRow, "amount", AmountAttribute);
            SqlBinding.BindAttribute(dataRow, "vat_code", VatCodeAttribute);
            SqlBinding.BindAttribute(dataRow, "vat_amount", VatAmountAttribute);
            SqlBinding.BindAttribute(dataRow, "percentage", PercentageAttribute);
            SqlBinding.BindAttribute(dataRow, "last_update", LastUpdateAttribute);
            SqlBinding.BindAttribute(dataRow, "created_date", CreatedDateAttribute);
            SqlBinding.BindAttribute(dataRow, "interim", InterimAttribute);
            SqlBinding.BindAttribute(dataRow, "VAT_rate", VatRateAttribute);
            SqlBinding.BindAttribute(dataRow, "billing_term_id", BillingTerm);
            SqlBinding.BindAttribute(dataRow, "bill_number", billNumber);
            SqlBinding.BindAttribute(dataRow, "post_date", postDate);
            SqlBinding.BindAttribute(dataRow, "payer_transaction_id", payerTransactionID);
            SqlBinding.BindAttribute(dataRow, "sequence_number", SequenceNoAttribute);
            SqlBinding.BindAttribute(dataRow, "authorised", AuthorisedAttribute);
            SqlBinding.BindAttribute(dataRow, "dispatch_date", DispatchDateAttribute);
            SqlBinding.BindAttribute(dataRow, "fix_by", FixByAttribute);
            SqlBinding.BindAttribute(dataRow, "master_sequence_number", masterSequenceNo);
            SqlBinding.BindAttribute(dataRow, "chargePercentage", ChargePercentageAttribute);
            SqlBinding.BindAttribute(dataRow, "cancelled_date", CancelledDateAttribute);
            SqlBinding.BindAttribute(dataRow, "cancel_reason", CancelReasonAttribute);

            if(dataRow["refund_type"] != null)
            {
                SqlBinding.BindAttribute(dataRow, "refund_type", refundType);
            }

            // The student and payer are filled before financial_relation_type_id is bound into
            // payer.FinancialRelationId.
            populateStudent(dataRow);
            populatePayer(dataRow);

            SqlBinding.BindAttribute(dataRow, "charge_code_id", ChargeCodeAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_description", ChargeDescriptionAttribute);
            SqlBinding.BindAttribute(dataRow, "financial_relation_type_id", payer.FinancialRelationId);
            SqlBinding.BindAttribute(dataRow, "gl_code", glAccount.GlCodeAttribute);
            // Clears change flags after loading, so a freshly read line does not count as edited.
            ClearChangeFlags();
        }

        /// <summary>
        /// Loads a stored bill line from a row. It binds the columns, fills the pupil and payer,
        /// then expands the charge code and GL account from FeesCache, and finally clears the
        /// change flags.
        /// </summary>
        public override void Populate(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "batch_no", BatchNoAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_bill_line_id", ChargeBillLineIdAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_bill_id", ChargeBillIdAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_bill_batch_id", ChargeBillBatchIdAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_bill_entry_header_id", ChargeBillEntryHeaderIdAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_date", ChargeDateAttribute);
            // Amount is bound before vat_amount. If binding raises the change event, the computed
            // VAT is overwritten by the stored vat_amount.
            SqlBinding.BindAttribute(dataRow, "amount", AmountAttribute);
            SqlBinding.BindAttribute(dataRow, "vat_code", VatCodeAttribute);
            SqlBinding.BindAttribute(dataRow, "vat_amount", VatAmountAttribute);
            SqlBinding.BindAttribute(dataRow, "percentage", PercentageAttribute);
            SqlBinding.BindAttribute(dataRow, "last_update", LastUpdateAttribute);
            SqlBinding.BindAttribute(dataRow, "created_date", CreatedDateAttribute);
            SqlBinding.BindAttribute(dataRow, "interim", InterimAttribute);
            SqlBinding.BindAttribute(dataRow, "VAT_rate", VatRateAttribute);
            SqlBinding.BindAttribute(dataRow, "billing_term_id", BillingTerm);
            SqlBinding.BindAttribute(dataRow, "bill_number", billNumber);
            SqlBinding.BindAttribute(dataRow, "post_date", postDate);
            SqlBinding.BindAttribute(dataRow, "payer_transaction_id", payerTransactionID);
            SqlBinding.BindAttribute(dataRow, "sequence_number", SequenceNoAttribute);
            SqlBinding.BindAttribute(dataRow, "authorised", AuthorisedAttribute);
            SqlBinding.BindAttribute(dataRow, "dispatch_date", DispatchDateAttribute);
            SqlBinding.BindAttribute(dataRow, "fix_by", FixByAttribute);
            SqlBinding.BindAttribute(dataRow, "master_sequence_number", masterSequenceNo);
            SqlBinding.BindAttribute(dataRow, "chargePercentage", ChargePercentageAttribute);
            SqlBinding.BindAttribute(dataRow, "cancelled_date", CancelledDateAttribute);
            SqlBinding.BindAttribute(dataRow, "cancel_reason", CancelReasonAttribute);

            populateStudent(dataRow);
            populatePayer(dataRow);

            SqlBinding.BindAttribute(dataRow, "charge_code_id", ChargeCodeAttribute);
            // Must follow the charge_code_id binding, because the cache lookup matches on
            // ChargeCode.ChargeCodeID.
            populateChargeCode();
            // Bound after populateChargeCode, so a description from the row replaces the charge
            // code's default description set there.
            SqlBinding.BindAttribute(dataRow, "charge_description", ChargeDescriptionAttribute);
            SqlBinding.BindAttribute(dataRow, "financial_relation_type_id", payer.FinancialRelationId);
            SqlBinding.BindAttribute(dataRow, "gl_code", glAccount.GlCodeAttribute);
            // Must follow the gl_code binding, because the lookup matches on glAccount.GlCode.
            populateGlAccount();
            ClearChangeFlags();
        }

        /// <summary>
        /// Fills the payer in two passes, the general fields and then the bill-payer fields, and
        /// clears its change flags afterwards.
        /// </summary>
        public void populatePayer(DataRow dataRow)
        {
            payer.Populate(dataRow);
            payer.PopulateBillPayer(dataRow);
            payer.ClearChangeFlags();
        }

        public void populateStudent(DataRow dataRow)
        {
            pupil.PopulateStudent(dataRow);
            pupil.ClearChangeFlags();
        }

        /// <summary>
        /// Fills only the payer fields used for journal postings.
        /// </summary>
        private void populatePayerDetailsForJournals(DataRow dataRow)
        {
            payer.PopulatePayerFieldsForJournals(dataRow);
            payer.ClearChangeFlags();
        }

        /// <summary>
        /// Fills only the pupil fields used for journal postings.
        /// </summary>
        private void popluatePupilDetailsForJournals(DataRow dataRow)
        {
            pupil.PopulatePupilFieldsForJournals(dataRow);
            pupil.ClearChangeFlags();
        }

        /// <summary>
        /// Finds the cached charge code with the same ChargeCodeID and copies it in, stopping at
        /// the first match. With no match, ChargeCode keeps whatever it held.
        /// </summary>
        private void populateChargeCode()
        {
            foreach (ChargeCode chargeCode in FeesCache.ChargeCodes)
            {

                if (ChargeCode.ChargeCodeID == chargeCode.ChargeCodeID)
                {
                    ChargeCode.Assign(chargeCode); break;
                }
            }
            ChargeCode.ClearChangeFlags();
            // When no description is set, it falls back to the charge code's own description.
            if (ChargeDescription == null) ChargeDescription = ChargeCode.Description;
        }

        /// <summary>
        /// Expands glAccount from the first cached ledger with the same GlCode. With no match, the
        /// account keeps its code and nothing else is filled in.
        /// </summary>
        private void populateGlAccount()
        {

            foreach (FeesGeneralLedger generalLedger in FeesCache.GeneralLedgers.Value)
            {

                if (glAccount.GlCode == generalLedger.GlCode)
                {
                    glAccount.Assign(generalLedger); break;
                }
            }
            glAccount.ClearChangeFlags();
        }

        /// <summary>
        /// Does the same lookup for the VAT account, matching on vatGlAccount.GlCode.
        /// </summary>
        private void populateVATGlAccount()
        {
            foreach (FeesGeneralLedger generalLedger in FeesCache.GeneralLedgers.Value)
            {

                if (vatGlAccount.GlCode == generalLedger.GlCode)
                {
                    vatGlAccount.Assign(generalLedger); break;
                }
            }
            vatGlAccount.ClearChangeFlags();
        }

        /// <summary>
        /// Loads the journal-posting view of a line. The columns differ from Populate, for example
        /// bill_no instead of bill_number. Both the sales and VAT GL accounts are resolved from the
        /// cache.
        /// </summary>
        public void Populate(DataRow dataRow, bool fromTransferBills)
        {
            SqlBinding.BindAttribute(dataRow, "charge_code_id", ChargeCodeAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_description", ChargeDescriptionAttribute);
            SqlBinding.BindAttribute(dataRow, "gl_code", glAccount.GlCodeAttribute);
            // The VAT GL code is bound before populateVATGlAccount, which needs it for its match.
            SqlBinding.BindAttribute(dataRow, "vat_gl_account", vatGlAccount.GlCodeAttribute);
            SqlBinding.BindAttribute(dataRow, "amount", AmountAttribute);
            SqlBinding.BindAttribute(dataRow, "vat_amount", VatAmountAttribute);
            SqlBinding.BindAttribute(dataRow, "bill_no", billNumber);
            SqlBinding.BindAttribute(dataRow, "charge_bill_line_id", ChargeBillLineIdAttribute);
            SqlBinding.BindAttribute(dataRow, "current_term", term);
            SqlBinding.BindAttribute(dataRow, "giro_number", GiroNumberAttribute);
            SqlBinding.BindAttribute(dataRow, "vat_description", vatGlAccount.GlDescriptionAttribute);
            // The pupil's journal fields are filled before fees_cost_group_id is bound into
            // pupil.CostCodeAttribute further down.
            popluatePupilDetailsForJournals(dataRow);
            populatePayerDetailsForJournals(dataRow);
            populateGlAccount();
            populateVATGlAccount();
            SqlBinding.BindAttribute(dataRow, "fees_cost_group_id", pupil.CostCodeAttribute);
            ClearChangeFlags();
        }

        /// <summary>
        /// Recomputes VatAmount whenever Amount changes. It uses the charge code's VAT code rate,
        /// not the line's VatRate field.
        /// </summary>
        void amount_AttributeValueChanged(object sender, AttributeValueChangedEventArgs args)
        {
            double billVatAmount = 0;
            // VAT is charged only when there is a charge code with a VAT code and the cached
            // settings say VAT is applied. In every other case VatAmount becomes 0.
            if (ChargeCode != null && ChargeCode.VatCode != null && FeesCache.ParameterSetting.VatAppliedAttribute.Value)
            {
                // For example, an Amount of 99.99 at a rate of 17.5 gives 17.49825, which rounds
                // to 17.50.
                billVatAmount = (Amount * ChargeCode.VatCode.VATRate) / 100;
                billVatAmount = Math.Round(billVatAmount, 2);
            }
            VatAmount = billVatAmount;
        }

        /// <summary>
        /// Clears change tracking across all of this entity's attributes.
        /// </summary>
        public override void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// Runs the generic attribute checks first and returns at once if any fail. It then applies
        /// its own rules in a fixed order and stops at the first failure, so at most one of its own
        /// errors is added per call.
        /// </summary>
        public bool Valid(ValidationErrors validationErrors)
        {
            if (ChargeDescription != null) ChargeDescription.Trim();

            bool result = AbstractAttribute.Valid(this, validationErrors);

            if (!result) return result;

            // The checks for a missing charge code object and for a null charge code id produce
            // the same message.
            if (ChargeCode == null)
            {
                string message = "Charge code is required";
                validationErrors.Add(new ValidationError(message, string.Empty, null));
                result = false;
                return result;
            }

            if (ChargeCodeAttribute.IsNull)
            {
                string message = "Charge code is required";
                validationErrors.Add(new ValidationError(message, string.Empty, null));
                result = false;
                return result;
            }

            // A description that is null and one that is only whitespace are both rejected, using
            // the UI label for the description.
            if (ChargeDescriptionAttribute.IsNull)
            {
                string message = Cache.UserInterfaceLabel(ChargeDescriptionAttribute.Description) + " is required";
                validationErrors.Add(new ValidationError(message, string.Empty, null));
                result = false;
                return result;
            }

            if (ChargeDescription.Trim().Length == 0)
            {
                string message = Cache.UserInterfaceLabel(ChargeDescriptionAttribute.Description) + " is required";
                validationErrors.Add(new ValidationError(message, string.Empty, null));
                result = false;
                return result;
            }

            // A line needs a pupil, and the error names the surname label. It also needs a payer
            // reference, checked next.
            if (pupil.PersonIDAttribute.IsNull)
            {
                string message = Cache.UserInterfaceLabel(pupil.SurnameAttribute.Description) + " is required";
                validationErrors.Add(new ValidationError(message, string.Empty, null));
                result = false;
                return result;
            }

            if (payer.PayerRefAttribute.IsNull)
            {
                string message = "Payer Ref. is required";
                validationErrors.Add(new ValidationError(message, string.Empty, null));
                result = false;
                return result;
            }

            return result;
        }

        /// <summary>
        /// Reports a change if any attribute changed or Status is anything other than Unchanged, so
        /// New lines always count as changed.
        /// </summary>
        public override bool Changed()
        {
            bool result = AbstractAttribute.Changed(this);

            if ((Status != (int)FeesEntityStatusEnum.Unchanged)) result = true;

            return result;
        }

        /// <summary>
        /// Reverts every attribute to its tracked value through the shared helper. Status and the
        /// nested payer and pupil objects are handled only as far as that helper reaches.
        /// </summary>
        public override void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }

        /// <summary>
        /// Adds one row of 35 values to the save batch, but only for lines whose Status is not
        /// Unchanged. Index i corresponds to the i-th name in GetSaveXMLColumnNames, so both lists
        /// must change together.
        /// </summary>
        public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
        {
            if ((Status != (int)FeesEntityStatusEnum.Unchanged))
            {
                // Indexes that are not filled stay null. An example is index 29 when there is no
                // award type.
                object[] parameters = new object[35];
                parameters[0] = ChargeBillLineId;

                if ((Status != (int)FeesEntityStatusEnum.Unchanged))
                {
                    parameters[1] = chargeBillId;
                    parameters[2] = ChargeCode.ID;
                    parameters[3] = chargeBillBatchId;
                    // This slot, named charge_bill_entry_header_id, is filled with the ID of the
                    // cached batch-enter-by item whose code is "0".
                    parameters[4] = (FeesCache.BatchEnterBys.ItemByCode("0") as FeesBatchEnterBy).IDAttribute.Value;
                    parameters[5] = ChargeDescription;
                    
                    parameters[6] = ChargeDateAttribute;
                    // Only the size of the amount is saved: -12.50 is written as 12.50. The VAT
                    // amount below is treated the same way.
                    if (Amount < 0) parameters[7] = -Amount;
                    else parameters[7] = Amount;
                    parameters[8] = VatCode;
                    if (VatAmount < 0) parameters[9] = -VatAmount;
                    else parameters[9] = VatAmount;
                    // The GL code saved is taken from the charge code's account, not from this
                    // line's glAccount.
                    parameters[10] = ChargeCode.GlAccount.GlCode;
                    parameters[11] = percentage;
                    parameters[12] = LastUpdateAttribute;
                    parameters[13] = CreatedDateAttribute;
                    parameters[14] = pupil.PersonID;
                    parameters[15] = payer.ID;
                    // Booleans are written as 1 or 0.
                    if (Authorised) parameters[16] = 1;
                    else parameters[16] = 0;
                    if (interim.Value) parameters[17] = 1;
                    else parameters[17] = 0;
                    parameters[18] = VatRate;
                }

                parameters[19] = Status;
                parameters[20] = allowDuplicates.Value ? 1 : 0;
                parameters[21] = minInterest;
                parameters[22] = minBalance;
                parameters[23] = includeDeposit.Value ? 1 : 0;
                parameters[24] = includeInterest.Value ? 1 : 0;
                // Whole attribute objects are passed here rather than their values, and AppendData
                // works with them as they are.
                parameters[25] = dbField;
                parameters[26] = interestRate;
                parameters[27] = surchargeStartDate;
                parameters[28] = surchargeEndDate;

                // awardTypeId is left null when no award type is chosen.
                if (!AwardTypeAttribute.IsNull)
                {
                    parameters[29] = awardType.Value.ID;
                }

                // The entry type header id is stored under the entry_type_id column.
                parameters[30] = chargeBillLineEntryHeaderId;
                parameters[31] = sequenceNo;
                parameters[32] = dispatchDate;
                parameters[33] = fixBy;
                parameters[34] = masterSequenceNo;
                xmlParameter.AppendData(parameters);
            }
        }

        /// <summary>
        /// Gives the 35 column names, in the same order BuildSaveXML fills its parameter array.
        /// </summary>
        public static string[] GetSaveXMLColumnNames()
        {
            return new string[]
			{
				"charge_bill_line_id",
				"charge_bill_id",
				"charge_code_id",
				"charge_bill_batch_id",
				"charge_bill_entry_header_id",
				"charge_description",
				"charge_date",
				"amount",
				"vat_code",
				"vat_amount",

				"gl_code",
				"percentage",	
				"last_update",
				"created_date",

				"student_id",
				"payer_id",
                "authorised",
				"interim",
				"VAT_rate",
				
				
				"status",
				"allow_duplicates",
				"min_interest",
				"min_balance",
				"include_deposits",
				"include_interest",
                "db_field",
				"interest_rate",
				 "surcharge_startdate",
				 "surcharge_enddate",
                "awardTypeId",
                "entry_type_id",
                "sequence_number",
                "dispatch_date",
                "fix_by",
                "master_sequence_number"
			};
        }

        /// <summary>
        /// Builds one Transaction element for posting. The postingInfo row must have current_term,
        /// fees_control_account, post_date, sourceID and the fees and extra posting year and period
        /// columns, because the DataRow indexer throws for a missing column.
        /// </summary>
        public virtual XmlElement ToXml(XmlDocument document, bool forTransfer, DataRow postingInfo, string transactionRef)
        {
            XmlElement transaction = document.CreateElement("Transaction");
            XmlElement element = null;

            element = document.CreateElement("charge_code");
            element.InnerText = ChargeCode.Code;
            transaction.AppendChild(element);

            element = document.CreateElement("charge_description");
            element.InnerText = ChargeDescriptionAttribute.Value;
            transaction.AppendChild(element);

            element = document.CreateElement("gl_code");
            element.InnerText = GlAccount.Code;
            transaction.AppendChild(element);

            element = document.CreateElement("vat_gl_code");
            element.InnerText = VATGlAccount.Code;
            transaction.AppendChild(element);

            element = document.CreateElement("amount");
            // FEE and EXTRA charges are posted as negative amounts; other charge types keep their
            // sign. For example, an Amount of 150 on a FEE becomes "-150".
            if (ChargeCode.Type.Code == "FEE" || ChargeCode.Type.Code == "EXTRA")
            {
                element.InnerText = Convert.ToString(0 - (Amount));
            }
            else
            {
                element.InnerText = Amount.ToString();
            }

            transaction.AppendChild(element);

            element = document.CreateElement("vat_amount");
            if (ChargeCode.Type.Code == "FEE" || ChargeCode.Type.Code == "EXTRA")
            {
                element.InnerText = Convert.ToString(0 - (VatAmount));
            }
            else
            {
                element.InnerText = VatAmount.ToString();
            }
            transaction.AppendChild(element);

            element = document.CreateElement("pupil_ref");
            element.InnerText = pupil.PupilRef;
            transaction.AppendChild(element);

            element = document.CreateElement("payer_ref");
            element.InnerText = payer.PayerRef;
            transaction.AppendChild(element);

            element = document.CreateElement("bill_term");
            element.InnerText = postingInfo["current_term"].ToString();
            transaction.AppendChild(element);

            element = document.CreateElement("charge_code_type");
            element.InnerText = ChargeCode.TypeAttribute.Value.Code;
            transaction.AppendChild(element);

            element = document.CreateElement("bill_number");
            element.InnerText = BillNumber.ToString();
            transaction.AppendChild(element);

            element = document.CreateElement("fees_control_account");
            element.InnerText = postingInfo["fees_control_account"].ToString();
            transaction.AppendChild(element);

            element = document.CreateElement("posting_date");
            element.InnerText = postingInfo["post_date"].ToString();
            transaction.AppendChild(element);

            element = document.CreateElement("charge_bill_line_id");
            element.InnerText = ID.ToString();
            transaction.AppendChild(element);

            element = document.CreateElement("source_type");
            element.InnerText = postingInfo["sourceID"].ToString();
            transaction.AppendChild(element);

            // The CG cost-group element is written only when the pupil has a cost code.
            if (pupil.CostCode != null)
            {
                element = document.CreateElement("CG");
                element.InnerText = pupil.CostCode.Code;
                transaction.AppendChild(element);
            }

            element = document.CreateElement("giro_number");
            element.InnerText = GiroNumber.ToString();
            transaction.AppendChild(element);

            element = document.CreateElement("vat_description");
            element.InnerText = VATGlAccount.GlDescription;
            transaction.AppendChild(element);

            element = document.CreateElement("reference");
            element.InnerText = transactionRef;
            transaction.AppendChild(element);

            element = document.CreateElement("gl_type");
            element.InnerText = GlAccount.GlType;

            transaction.AppendChild(element);

            // Holds the opposite of the summary-posting setting for the charge type. For example,
            // PostFeesSummary true gives "False". For types other than FEE, EXTRA, CREDIT and
            // CEXTRA the element is still appended, but empty.
            element = document.CreateElement("post_in_detail");

            if (ChargeCode.TypeAttribute.Value.Code == "FEE")
            {
                element.InnerText = Convert.ToString(!FeesCache.ParameterBilling.PostFeesSummary);
            }
            else if (ChargeCode.TypeAttribute.Value.Code == "EXTRA")
            {
                element.InnerText = Convert.ToString(!FeesCache.ParameterBilling.PostExtrasSummary);
            }
            else if (ChargeCode.TypeAttribute.Value.Code == "CREDIT")
            {
                element.InnerText = Convert.ToString(!FeesCache.ParameterBilling.PostCreditSummary);
            }
            else if (ChargeCode.TypeAttribute.Value.Code == "CEXTRA")
            {
                element.InnerText = Convert.ToString(!FeesCache.ParameterBilling.PostCreditExtraSummary);
            }

            transaction.AppendChild(element);


            // FEE and CREDIT charges use the fees posting year. Every other type uses the extra
            // posting year. The fiscal period below follows the same split.
            element = document.CreateElement("fiscal_year");
            if (ChargeCode.TypeAttribute.Value.Code == "FEE" ||
                ChargeCode.TypeAttribute.Value.Code == "CREDIT")
            {
                element.InnerText = postingInfo["fees_posting_year"].ToString();
            }
            else
            {
                element.InnerText = postingInfo["extra_posting_year"].ToString();
            }

            transaction.AppendChild(element);

            element = document.CreateElement("fiscal_period");
            if (ChargeCode.TypeAttribute.Value.Code == "FEE" ||
                ChargeCode.TypeAttribute.Value.Code == "CREDIT")
            {
                element.InnerText = postingInfo["fees_posting_period"].ToString();
            }
            else
            {
                element.InnerText = postingInfo["extra_posting_period"].ToString();
            }
            transaction.AppendChild(element);

            return transaction;
        }
    }
}
