/*
 * Represents one charge line of a charge bill batch, holding its fields in typed attributes that
 * carry bounds and a null state. Instances are built from a database row through Populate, from an
 * apply-charge or surcharge entry, or as copies through CloneTo and Assign. Changes to the amount
 * attribute recompute VatAmount through a handler wired up in initialiseAttributes. SetAmount and
 * SetPercentage convert between a share of a total and an amount, and mark the line Updated.
 * BuildSaveXML emits 27 values in the column order of GetSaveXMLColumnNames, and only when Status
 * is not Unchanged.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Summary Charge Abstract Type entity.
    /// </summary>
    public class ChargeSummary : FeesCharge, IIDEntity
    {
        /// <summary>
        /// Every other constructor chains here through this(), so the defaults and the amount
        /// handler from initialiseAttributes are in place before any field is filled.
        /// </summary>
        public ChargeSummary()
        {
            this.initialiseAttributes();
        }

        /// <summary>
        /// Sets the starting values: all three dates to today, no interim, a zero VAT rate and
        /// fix-by "N". It also marks the charge date and the charge description as required.
        /// </summary>
        public void initialiseAttributes()
        {
            this.ChargeDate = DateTime.Today.Date;
            this.LastUpdate = DateTime.Today.Date;
            this.CreatedDate = DateTime.Today.Date;
            this.ChargeDateAttribute.Required = true;
            this.interim.Value = false;
            this.VatRate = 0;
            this.fixBy.Value = "N";
            // From here on, value changes on the amount attribute run
            // amount_AttributeValueChanged, which reads ChargeCode.VatCode. This is why the
            // constructors below set ChargeCode before Amount.
            this.AmountAttribute.AttributeValueChanged += new AttributeValueChangedHandler(this.amount_AttributeValueChanged);
            // Starting as Unchanged means BuildSaveXML writes nothing for this object until
            // something sets Status to another value, as SetAmount and SetPercentage do.
            this.Status = (int)FeesEntityStatusEnum.Unchanged;
            this.ChargeDescriptionAttribute.Required = true;
            // Valid passes this description through Cache.UserInterfaceLabel to build the "... is
            // required" message for a missing or blank description.
            this.ChargeDescriptionAttribute.Description = "Charge Description";
        }

        /// <summary>
        /// ChargeBill Entity constructor
        /// </summary>
        /// <param name="dataRow">Data row</param>
        public ChargeSummary(DataRow dataRow)
            : this()
        {
            // Populate binds the columns, clears change flags, then applies the description
            // default and the credit sign handling. Status is reset afterwards, so a freshly
            // loaded row counts as Unchanged and is not written back by BuildSaveXML.
            this.Populate(dataRow);
            this.Status = (int)FeesEntityStatusEnum.Unchanged;
        }

        /// <summary>
        /// Create an instance of this type uisng the interim apply charge entry
        /// </summary>
        /// <param name="batchId">The charge bill batch to which the charge should belong</param>
        /// <param name="applyChargeDetails"></param>
        public ChargeSummary(int batchId, FeesApplyChargeEntryHeader applyChargeDetails)
            : this()
        {
            this.chargeBillBatchId.Value = batchId;
            this.chargeBillEntryHeaderId.Value = applyChargeDetails.ChargeBillEntryHeaderId;
            // The apply-charge entry header itself is stored as the charge code, so its code,
            // type, VAT code and GL account serve this line. It is set before Amount so the amount
            // handler can read its VAT code when it computes VAT.
            this.ChargeCode = applyChargeDetails;
            this.ChargeDescription = applyChargeDetails.Description;

            // An entry without a charge date falls back to today; otherwise the entry's date is
            // copied.
            if (applyChargeDetails.ChargeDateAttribute.IsNull)
            {
                this.ChargeDate = DateTime.Today.Date;
            }
            else
            {
                this.ChargeDate = applyChargeDetails.ChargeDate;
            }

            this.Amount = applyChargeDetails.StandardAmount;

            // When the entry has no VAT code, the line keeps the VatCode it already holds.
            if (applyChargeDetails.VatCode != null)
            {
                this.VatCode = applyChargeDetails.VatCode.VATCode;
            }
            this.interim.Value = applyChargeDetails.InterimCharge;
            this.allowDuplicates.Value = applyChargeDetails.AllowDuplicates;
            // Takes a temporary ID from the shared static counter. Each read is one lower than the
            // last, for example -1 for the first new line and -2 for the next.
            this.ID = NextNewChargeBillLineID;
            this.Status = (int)FeesEntityStatusEnum.Unchanged;
        }

        /// <summary>
        /// Creates a line tied only to a batch and an entry header. Unlike the entry-based
        /// constructors, it assigns no ID, charge code or amount.
        /// </summary>
        public ChargeSummary(int batchId, int entryHeaderId)
            :this()
        {
            this.chargeBillBatchId.Value = batchId;
            this.chargeBillEntryHeaderId.Value = entryHeaderId;
            this.Status = (int)FeesEntityStatusEnum.Unchanged;
        }

        /// <summary>
        /// Clone a new ChargeSummary
        /// </summary>
        /// <param name="charge"></param>
        public ChargeSummary(ChargeSummary charge)
            : this()
        {
            // Defaults are set by this() first, then the source charge copies its state into this
            // new instance through CloneTo.
            charge.CloneTo(this);
        }

        /// <summary>
        /// Create an instance of this type using the Surcharge entry
        /// </summary>
        /// <param name="batchId">The charge bill batch to which the charge should belong</param>
        /// <param name="applyChargeDetails"></param>
        public ChargeSummary(int batchId, SurchargeEntry applyChargeDetails)
            : this()
        {
            this.chargeBillBatchId.Value = batchId;
            // As in the apply-charge constructor, the surcharge entry serves as the charge code
            // and is set before Amount, so VAT is computed against its VAT code.
            this.ChargeCode = applyChargeDetails;
            this.ChargeDescription = applyChargeDetails.Description;
            this.ChargeDate = applyChargeDetails.ChargeDate;
            this.Amount = applyChargeDetails.StandardAmount;
            this.VatCode = applyChargeDetails.VatCode.VATCode;
            this.interim.Value = applyChargeDetails.InterimCharge;
            // Surcharge lines never allow duplicates, whereas the apply-charge constructor copies
            // the flag from its entry.
            this.allowDuplicates.Value = false;
            this.ID = NextNewChargeBillLineID;
            this.Status = (int)FeesEntityStatusEnum.Unchanged;
        }

        /// <summary>
        /// Clone this charge to another entity, also carrying payer, charge code and discount details
        /// </summary>
        public override void CloneTo(ExtendedAbstractEntity assignTo, Type cloneAtTypeLevel, bool bCloneState)
        {
            // The base class copies the common charge fields first. The members below are copied
            // only when the target is itself a ChargeSummary; a target of any other type keeps
            // just the base copy.
            base.CloneTo(assignTo, cloneAtTypeLevel, bCloneState);
            ChargeSummary target = assignTo as ChargeSummary;
            if (target != null)
            {
                target.Payer = this.Payer;
                target.ChargeCode = this.ChargeCode;
                target.siblingDiscountPosition = this.siblingDiscountPosition;
                target.ChargePercentage = this.ChargePercentage;
            }
        }

        /// <summary>
        /// Wraps masterSequenceNo, which is declared with a lower bound of -999999 where the other
        /// sequence fields start at 0.
        /// </summary>
        public int MaterSequenceNo
        {
            get { return this.masterSequenceNo.Value; }
            set { this.masterSequenceNo.Value = value; }
        }
        public int SequenceNo
        {
            get { return this.sequenceNo.Value; }
            set { this.sequenceNo.Value = value; }
        }

        /// <summary>
        /// Has no setter. The value is filled from the payer_payfor_link_id column in Populate or
        /// copied in Assign, and ChargeSummarys.AssociateRelationships matches it against
        /// relationship IDs to attach the payer.
        /// </summary>
        public int FinancialRelationshipId
        {
            get { return this.finacicalRealtionshipId.Value; }
        }

        public int ChargeBillId
        {
            get { return this.chargeBillId.Value; }
            set { this.chargeBillId.Value = value; }
        }

        public int ChargeBillBatchId
        {
            get { return this.chargeBillBatchId.Value; }
            set { this.chargeBillBatchId.Value = value; }
        }

        public int BatchNo
        {
            get { return this.batchNo.Value; }
            set { this.batchNo.Value = value; }
        }

        public int ChargeBillEntryHeaderId
        {
            get { return this.chargeBillEntryHeaderId.Value; }
            set { this.chargeBillEntryHeaderId.Value = value; }
        }

        /// <summary>
        /// Populate does not fill the payer; populatePayer or AssociateRelationships supply it.
        /// Reference, PayerRef, PayerName, PupilRef and PupilName all read from it.
        /// </summary>
        public FinancialRelationshipSummary Payer
        {
            get { return payer; }
            set { payer = value; }
        }

        public double Percentage
        {
            get { return this.percentage.Value; }
            set { this.percentage.Value = value; }
        }

        public bool Interim
        {
            get { return this.interim.Value; }
            set { this.interim.Value = value; }
        }

        public int BillNumber
        {
            get { return this.billNumber.Value; }
            set { this.billNumber.Value = value; }
        }

        public int PayerTransactionID
        {
            get { return this.payerTransactionID.Value; }
            set { this.payerTransactionID.Value = value; }
        }

        public bool AllowDuplicates
        {
            get { return this.allowDuplicates.Value; }
            set { this.allowDuplicates.Value = value; }
        }

        public string FixBy
        {
            get { return this.fixBy.Value; }
            set { this.fixBy.Value = value; }
        }

        public int NoOfPeriods
        {
            get { return this.noOfPeriods.Value; }
            set { this.noOfPeriods.Value = value;}
        }

        public FinancialRelationshipSummarys Pupils
        {
            get { return this.pupils; }
            set { this.pupils = value; }
        }

        public int SiblingDiscountPosition
        {
            get { return this.siblingDiscountPosition.Value; }
            set { this.siblingDiscountPosition.Value = value; }
        }

        /// <summary>
        /// Declared with bounds 0 and 999999; the same pair is used for most of the integer fields
        /// below.
        /// </summary>
        private IntegerAttribute sequenceNo = new IntegerAttribute(0,
            999999, InformationDomainEnum.Unknown);

        private IntegerAttribute finacicalRealtionshipId = new IntegerAttribute(InformationDomainEnum.Unknown);
        private IntegerAttribute masterSequenceNo = new IntegerAttribute(-999999,
            999999, InformationDomainEnum.Unknown);

        private IntegerAttribute chargeBillId = new IntegerAttribute(0,
            999999, InformationDomainEnum.Unknown);

        private IntegerAttribute chargeBillBatchId = new IntegerAttribute(0,
            999999, InformationDomainEnum.Unknown);

        private IntegerAttribute batchNo = new IntegerAttribute(0,
            999999, InformationDomainEnum.Unknown);

        private IntegerAttribute chargeBillEntryHeaderId = new IntegerAttribute(0,
            999999, InformationDomainEnum.Unknown);
                
        /// <summary>
        /// Starts as an empty payer rather than null, so the payer-derived properties and Valid
        /// have an object to read before populatePayer or AssociateRelationships replaces or fills
        /// it.
        /// </summary>
        private FinancialRelationshipSummary payer = new FinancialRelationshipSummary();
        
        /// <summary>
        /// Declared with bounds 0.00 and 100.00. SetAmount reads it as a percentage of a total, and
        /// SetPercentage writes it that way.
        /// </summary>
        private DoubleAttribute percentage = new DoubleAttribute(0.00, 100.00, 2, InformationDomainEnum.Unknown);
        private BoolAttribute interim = new BoolAttribute(InformationDomainEnum.Unknown);
        /// <summary>
        /// Filled only by Populate and copied by Assign; BuildSaveXML does not send it.
        /// </summary>
        private DateAttribute postDate = new DateAttribute(InformationDomainEnum.Unknown);
        private IntegerAttribute billNumber = new IntegerAttribute(InformationDomainEnum.Unknown);
        private IntegerAttribute payerTransactionID = new IntegerAttribute(InformationDomainEnum.Unknown);

        /// <summary>
        /// Unlike the other attributes, this is a public field with no wrapping property. Populate
        /// binds it from billing_term_id, and neither Assign nor BuildSaveXML uses it.
        /// </summary>
        public EntityAttribute BillingTerm = new EntityAttribute(InformationDomainEnum.Unknown,
            (new AbstractCollectionReference(FeesCache.GetParametersBillingTerms)));

        private BoolAttribute allowDuplicates = new BoolAttribute(InformationDomainEnum.Unknown);
        /// <summary>
        /// Declared with bounds 0 and 1; initialiseAttributes sets it to "N".
        /// </summary>
        private StringAttribute fixBy = new StringAttribute(0, 1, InformationDomainEnum.Unknown);
        private IntegerAttribute noOfPeriods = new IntegerAttribute(0,
            999999, InformationDomainEnum.Unknown);
        private FinancialRelationshipSummarys pupils = new FinancialRelationshipSummarys();
        private IntegerAttribute siblingDiscountPosition = new IntegerAttribute(0,
            999, InformationDomainEnum.Unknown);
        /// <summary>
        /// Exposed through AssociatedCharges and AssociatedChargesAttribute. Populate binds it from
        /// the Associatedcharges column and Assign copies it, but it is not among the saved
        /// columns.
        /// </summary>
        private IntegerAttribute associatedcharges = new IntegerAttribute(0,
            999, InformationDomainEnum.Unknown);

        /// <summary>
        /// Returns an empty string instead of dereferencing a missing charge code.
        /// </summary>
        public string AppliedChargeCode
        {
            get
            {
                if (!this.ChargeCodeAttribute.IsNull)
                {
                    return this.ChargeCode.Code;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Chooses the payer grouping from the charging parameter's reference code, compared after
        /// trimming and upper-casing. For example " reg " gives RegGroup and "YEAR" gives
        /// YearGroup; any other code gives House.
        /// </summary>
        public string Reference
        {
            get
            {
                // Reference depends upon the reference set for the charging module
                if (FeesCache.ParameterCharging.ChargeReferenceAttribute.Value.Code.Trim().ToUpper() == "REG")
                {
                    return payer.RegGroup;
                }
                else if (FeesCache.ParameterCharging.ChargeReferenceAttribute.Value.Code.Trim().ToUpper() == "YEAR")
                {
                    return payer.YearGroup;
                }   
                else
                {
                    return payer.House;
                }
            }
        }

        public string PayerRef
        {
            get
            {
                return payer.PayerRef;
            }
        }

        public string PayerName
        {
            get
            {
                return payer.PayerName;
            }
        }

        public string PupilRef
        {
            get
            {
                return payer.PupilRef;
            }
        }

        public string PupilName
        {
            get
            {
                return payer.ChargeablePersonName;
            }
        }

        /// <summary>
        /// Grid text for the interim flag: "Yes" or "No" when a charge code is set, and an empty
        /// string when there is none, whatever the flag holds.
        /// </summary>
        public string InterimForGrid
        {
            get
            {
                if (! this.ChargeCodeAttribute.IsNull)
                {
                    if (this.Interim)
                    {
                        return "Yes";
                    }
                    else
                    {
                        return "No";
                    }
                }
                return string.Empty;
            }

        }


        /// <summary>
        /// Populates the ChargeSummary entity from the row of datatable.
        /// </summary>
        /// <param name="dataRow">Data row</param>
        public void Populate(DataRow dataRow)
        {
            // The payer_payfor_link_id column fills the ID that
            // ChargeSummarys.AssociateRelationships later uses to attach the matching payer.
            SqlBinding.BindAttribute(dataRow, "payer_payfor_link_id", this.finacicalRealtionshipId);
            SqlBinding.BindAttribute(dataRow, "batch_no", this.BatchNoAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_bill_line_id", this.ChargeBillLineIdAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_bill_id", this.ChargeBillIdAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_bill_batch_id", this.ChargeBillBatchIdAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_bill_entry_header_id", this.ChargeBillEntryHeaderIdAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_date", this.ChargeDateAttribute);
            SqlBinding.BindAttribute(dataRow, "amount", this.AmountAttribute);
            SqlBinding.BindAttribute(dataRow, "vat_code", this.VatCodeAttribute);
            SqlBinding.BindAttribute(dataRow, "vat_amount", this.VatAmountAttribute);
            SqlBinding.BindAttribute(dataRow, "percentage", this.PercentageAttribute);
            SqlBinding.BindAttribute(dataRow, "last_update", this.LastUpdateAttribute);
            SqlBinding.BindAttribute(dataRow, "created_date", this.CreatedDateAttribute);
            SqlBinding.BindAttribute(dataRow, "interim", this.InterimAttribute);
            SqlBinding.BindAttribute(dataRow, "VAT_rate", this.VatRateAttribute);
            SqlBinding.BindAttribute(dataRow, "billing_term_id", this.BillingTerm);
            SqlBinding.BindAttribute(dataRow, "bill_number", this.billNumber);
            SqlBinding.BindAttribute(dataRow, "post_date", this.postDate);
            SqlBinding.BindAttribute(dataRow, "payer_transaction_id", this.payerTransactionID);
            SqlBinding.BindAttribute(dataRow, "sequence_number", this.SequenceNoAttribute);
            SqlBinding.BindAttribute(dataRow, "authorised", this.AuthorisedAttribute);
            SqlBinding.BindAttribute(dataRow, "fix_by", this.FixByAttribute);
            SqlBinding.BindAttribute(dataRow, "master_sequence_number", this.masterSequenceNo);
            SqlBinding.BindAttribute(dataRow, "no_of_periods", this.noOfPeriods);
            SqlBinding.BindAttribute(dataRow, "chargePercentage", ChargePercentageAttribute);
            SqlBinding.BindAttribute(dataRow, "Associatedcharges", AssociatedChargesAttribute);
            // The charge code is bound near the end, and every step after this block depends on
            // whether it came back null.
            SqlBinding.BindAttribute(dataRow, "charge_code_id", this.ChargeCodeAttribute);
            SqlBinding.BindAttribute(dataRow, "charge_description", this.ChargeDescriptionAttribute);

            // assignVatCode reads ChargeCode.VatCode and GlAccount without a null check, so it
            // is only called when charge_code_id has produced a charge code.
            if (!this.ChargeCodeAttribute.IsNull)
            {
                assignVatCode();
            }
            // Change flags are cleared after binding and VAT code assignment but before the
            // description default and the sign handling below, so those later assignments are not
            // covered by this clear.
            this.ClearChangeFlags();

            // Set the charge code if not already
            if (this.ChargeDescriptionAttribute.IsNull && !this.ChargeCodeAttribute.IsNull)
            {
                // Falls back to the charge code's own description when the row has none.
                this.ChargeDescription = this.ChargeCode.Description;
            }

            if (!this.ChargeCodeAttribute.IsNull)
            {
                // A credit-type code (CREDIT or CEXTRA) flips the bound amount: a row amount of 50
                // becomes Amount -50 and CreditAmount 50. Any other type keeps 50 and sets
                // DebitAmount 50. BuildSaveXML writes the absolute value back.
                if (this.ChargeCode.TypeAttribute.Value.Code == "CREDIT" || this.ChargeCode.TypeAttribute.Value.Code == "CEXTRA")
                {
                    this.Amount = -this.Amount;
                    this.CreditAmount = -this.Amount;
                }
                else
                {
                    this.DebitAmount = this.Amount;
                }
            }
        }

        /// <summary>
        /// Writes a VAT code onto the charge code object itself, not onto this line's VatCode, and
        /// only when that object has no VAT code or a blank one. GL type "IN" takes the out VAT
        /// code and "EX" the in VAT code from the GL account settings. Any other type leaves it
        /// unset, and a missing GL type attribute takes the out code.
        /// </summary>
        private void assignVatCode()
        {
            // If not already assigned one, assign a vat code for this charge
            if (this.ChargeCode.VatCode == null || this.ChargeCode.VatCode.Code == "")
            {
                if (this.ChargeCode.GlAccount.GlTypeAttribute != null)
                {
                    if (this.ChargeCode.GlAccount.GlTypeAttribute.Value == "IN")
                    {
                        this.ChargeCode.VatCode = (FeesVATCode)FeesCache.ParameterGLAccountSetting.OutVATCodeAttribute.Value;
                    }
                    else if (this.ChargeCode.GlAccount.GlTypeAttribute.Value == "EX")
                    {
                        this.ChargeCode.VatCode = (FeesVATCode)FeesCache.ParameterGLAccountSetting.InVATCodeAttribute.Value;
                    }
                }
                else
                {
                    // Codes without a GL type get the default out VAT code
                    this.ChargeCode.VatCode = (FeesVATCode)FeesCache.ParameterGLAccountSetting.OutVATCodeAttribute.Value;
                }
            }
        }

        /// <summary>
        /// Populates the payer details from the supplied row of the datatable
        /// </summary>
        /// <param name="dataRow">Data row</param>
        public void populatePayer(DataRow dataRow)
        {
            // Loads the payer separately from Populate, from a row that carries payer columns, and
            // clears the payer's change flags so that loading does not count as an edit.
            this.payer.Populate(dataRow);
            this.payer.ClearChangeFlags();
        }

        /// <summary>
        /// Assign this charge summary to the input parameter and return true 
        /// </summary>
        /// <param name="chargeSum">The input parameter to assign to</param>
        public void Assign(ChargeSummary chargeSum)
        {
            // Copies the scalar fields value by value from chargeSum. Payer, Pupils and
            // BillingTerm are not copied, so a copy made by ChargeSummarys.Assign keeps the
            // default empty payer.
            this.AllowDuplicates = chargeSum.AllowDuplicates;
            this.Amount = chargeSum.Amount;
            this.Authorised = chargeSum.Authorised;
            this.BatchNo = chargeSum.BatchNo;
            this.BillNumber = chargeSum.BillNumber;
            this.ChargeBillBatchId = chargeSum.ChargeBillBatchId;
            this.ChargeBillEntryHeaderId = chargeSum.ChargeBillEntryHeaderId;
            this.ChargeBillId = chargeSum.ChargeBillId;
            this.ChargeBillLineId = chargeSum.ChargeBillLineId; ;
            this.ChargeCode = chargeSum.ChargeCode;
            this.ChargeDate = chargeSum.ChargeDate;
            this.ChargeDescription = chargeSum.ChargeDescription;
            this.CreatedDate = chargeSum.CreatedDate;
            this.Description = chargeSum.Description;
            // The relationship ID has no public setter, so its attribute value is copied directly.
            this.finacicalRealtionshipId.Value = chargeSum.finacicalRealtionshipId.Value;
            this.FixBy = chargeSum.FixBy;
            this.ID = chargeSum.ID;
            this.Interim = chargeSum.Interim;
            this.LastUpdate = chargeSum.LastUpdate;
            this.MaterSequenceNo = chargeSum.MaterSequenceNo;
            this.NoOfPeriods = chargeSum.NoOfPeriods;
            this.PayerTransactionID = chargeSum.PayerTransactionID;
            this.Percentage = chargeSum.Percentage;
            // The post date is copied only when it is later than Cache.DBMinDate, so a source
            // holding the minimum date leaves this line's post date as it was.
            if (chargeSum.postDate.Value > Cache.DBMinDate)
            {
                this.postDate.Value = chargeSum.postDate.Value;
            }
            this.SequenceNo = chargeSum.SequenceNo;
            // Status is copied too, so the copy is written by BuildSaveXML exactly when the source
            // would be.
            this.Status = chargeSum.Status;
            // VatAmount is copied after Amount, so the source's VAT amount replaces whatever the
            // amount handler computed when Amount was set.
            this.VatAmount = chargeSum.VatAmount;
            this.VatCode = chargeSum.VatCode;
            this.VatRate = chargeSum.VatRate;
            // Unlike the other members, this assigns the attribute field itself rather than its
            // Value.
            this.siblingDiscountPosition = chargeSum.siblingDiscountPosition;
            this.ChargePercentage = chargeSum.ChargePercentage;
            // The null state is copied after the value, so a source with no charge percentage
            // stays null here and BuildSaveXML then sends null for it.
            this.ChargePercentageAttribute.IsNull = chargeSum.ChargePercentageAttribute.IsNull;
            this.DebitAmount = chargeSum.DebitAmount;
            this.CreditAmount = chargeSum.CreditAmount;
            this.AssociatedCharges = chargeSum.AssociatedCharges;
        }

        /// <summary>
        /// Sets Amount by the Percentage of the totalAmount of the charge code
        /// </summary>       
        public void SetAmount()
        {
            // Uses the charge code's standard amount as the total, so ChargeCode must be set
            // before this is called.
            SetAmount(ChargeCode.StandardAmount);
        }

        /// <summary>
        /// Sets Amount by the Percentage of the totalAmount of the charge code
        /// </summary>
        /// <param name="totalAmount">Total Charge amount</param>
        public void SetAmount(double totalAmount)
        {
            // Only the FEE, CREDIT, EXTRA and CEXTRA types use Percentage. Any other type leaves
            // the local percentage at 0, so Amount becomes 0. For example, a total of 1200 with
            // Percentage 25 gives Amount 300.
            double localPercentage = 0;
            // If charge type is a FEE or a CREDIT set Amount to percentage of original Amount
            if (this.ChargeCode.TypeAttribute.Value.Code == "FEE" || this.ChargeCode.TypeAttribute.Value.Code == "CREDIT")
            {
                localPercentage = Percentage;
            }
            // If charge type is a EXTRA or a CEXTRA set Amount to percentage of original Amount
            if (this.ChargeCode.TypeAttribute.Value.Code == "EXTRA" || this.ChargeCode.TypeAttribute.Value.Code == "CEXTRA")
            {
                localPercentage = Percentage;
            }
            Amount = totalAmount * (localPercentage / 100);
            // A New line keeps New; any other status, including Unchanged, becomes Updated so
            // BuildSaveXML writes it.
            if (this.Status != (int)FeesEntityStatusEnum.New)
            {
                this.Status = (int)FeesEntityStatusEnum.Updated;
            }
        }

        /// <summary>
        /// Set Percentage to area of total amounts that this amount represents
        /// </summary>
        /// <param name="totalAmount"></param>
        public void SetPercentage(double totalAmount)
        {
            // Works in the reverse direction from SetAmount. For the four percentage types and a
            // non-zero total, Percentage becomes Amount as a share of the total, so 300 of 1200
            // gives 25. A zero total or another type leaves Percentage as it was, yet the status
            // still moves to Updated whenever a charge code is present.
            if (this.ChargeCode != null)
            {
                    // If charge type is a FEE or a CREDIT set percentage to percentage of total that it represents
                    if (this.ChargeCode.TypeAttribute.Value.Code == "FEE" || this.ChargeCode.TypeAttribute.Value.Code == "CREDIT")
                    {
                        if (totalAmount != 0)
                        {
                            Percentage = (this.Amount / totalAmount) * 100;
                        }
                    }
                    // If charge type is a EXTRA or a CEXTRA set percetage to percenatge of total that it represents
                    if (this.ChargeCode.TypeAttribute.Value.Code == "EXTRA" || this.ChargeCode.TypeAttribute.Value.Code == "CEXTRA")
                    {
                        if (totalAmount != 0)
                        {
                            Percentage = (this.Amount / totalAmount) * 100;
                        }
                    }
                if (this.Status != (int)FeesEntityStatusEnum.New)
                {
                    this.Status = (int)FeesEntityStatusEnum.Updated;
                }
            }
        }

        /// <summary>
        /// Checks the consistency of all the attributes in this entity.
        /// validationErrors contains a list of ValidationError
        /// </summary>
        /// <param name="validationErrors">Validation errors</param>
        /// <returns>True/False, according to whether the entity is valid</returns>
        public bool Valid(ValidationErrors validationErrors)
        {
            this.ChargeDescription.Trim();
            // Attribute-level checks and the payer's own checks run first. If either fails, the
            // method returns before the charge-specific checks below.
            bool isValid = AbstractAttribute.Valid(this, validationErrors);

            isValid = isValid && this.payer.Valid();

            if (!isValid)
            {
                return isValid;
            }
            
            // Check for the different possibility of an incomplete charge
            if (this.ChargeCode == null)
            {
                string errorMessage = "Charge code is required";
                validationErrors.Add(new ValidationError(errorMessage, "", null));
                isValid = false;
                return isValid;
            }

            // Reached when a charge code object exists but its attribute is marked null.
            if (this.ChargeCodeAttribute.IsNull)
            {
                string errorMessage = "Charge code is required";
                validationErrors.Add(new ValidationError(errorMessage, "", null));
                isValid = false;
                return isValid;
            }

            if (this.ChargeDescriptionAttribute.IsNull)
            {
                string errorMessage = Cache.UserInterfaceLabel(this.ChargeDescriptionAttribute.Description) + " is required";
                validationErrors.Add(new ValidationError(errorMessage, "", null));
                isValid = false;
                return isValid;
            }

            // Catches a description that is not null but is empty or only white space, such as "
            // ".
            if (this.ChargeDescription.Trim().Length == 0)
            {
                string errorMessage = Cache.UserInterfaceLabel(this.ChargeDescriptionAttribute.Description) + " is required";
                validationErrors.Add(new ValidationError(errorMessage, "", null));
                isValid = false;
                return isValid;
            }

            // The payer is checked last, after all the charge fields have passed.
            if (this.payer.PayerRefAttribute.IsNull)
            {
                string errorMessage = "Payer Ref. is required";
                validationErrors.Add(new ValidationError(errorMessage, "", null));
                isValid = false;
                return isValid;
            }
            return isValid;
        }

        /// <summary>
        /// Build the XML document used for saving the ChargeSummary entity.
        /// </summary>
        /// <param name="xmlParameter">The XML parameter to which to add the detail</param>
        public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
        {
            // Unchanged lines contribute no row. Otherwise the 27 values sit at the same indexes
            // as the names in GetSaveXMLColumnNames, so adding a column means changing both in
            // step.
            if (this.Status != (int)FeesEntityStatusEnum.Unchanged)
            {
                object[] paramList = new object[27];

                paramList[0] =
                    this.ChargeBillLineId;
                // A charge bill ID of 0 is sent as null; any other value is sent as the attribute.
                if (this.chargeBillId.Value == 0)
                {
                    paramList[1] = null;
                }
                else
                {
                    paramList[1] = this.chargeBillId;
                }
                // ChargeCode and its GlAccount are dereferenced here and below without checks, so
                // both must be set before saving; Valid reports a missing charge code.
                paramList[2] =
                    this.ChargeCode.ID;
                paramList[3] =
                    this.chargeBillBatchId;
                paramList[4] =
                    this.ChargeDescription;
                paramList[5] =
                    this.ChargeDateAttribute;
                paramList[6] =
                    this.CreatedDateAttribute;

                // Amounts are sent as absolute values, so a credit held as -50 is written as 50;
                // VatAmount below is treated the same way.
                if (this.Amount < 0)
                {
                    paramList[7] = -this.Amount;
                }
                else
                {
                    paramList[7] = this.Amount;
                }

                paramList[8] =
                    this.VatCode;
                paramList[9] =
                    this.VatRate;

                if (this.VatAmount < 0)
                {
                    paramList[10] = -this.VatAmount;
                }
                else
                {
                    paramList[10] = this.VatAmount;
                }

                paramList[11] =
                    this.ChargeCode.GlAccount.GlCode;
                paramList[12] =
                    this.Percentage;

                // The boolean flags are sent as 1 or 0.
                if (this.interim.Value)
                {
                    paramList[13] = 1;
                }
                else
                {
                    paramList[13] = 0;
                }

                if (this.Authorised)
                {
                    paramList[14] = 1;
                }
                else
                {
                    paramList[14] = 0;
                }

                paramList[15] =
                    this.LastUpdateAttribute;
                paramList[16] =
                    this.noOfPeriods;
                paramList[17] =
                    this.masterSequenceNo;
                paramList[18] =
                    null; // Do not need to supply this field because we update with the LastUpdate anyway
                paramList[19] =
                    this.fixBy;
                paramList[20] =
                    this.sequenceNo;
                paramList[21] =
                    this.Status;
                paramList[22] =
                    this.payer.PayerPayForLinkIDAttribute.Value;
                paramList[23] =
                    this.payer.PayerRef;
                paramList[24] =
                    this.payer.PupilRef;
                paramList[25] =
                    this.ChargeCode.Description;
                // A null charge percentage is sent as null rather than as the attribute's current
                // value.
                if (!this.ChargePercentageAttribute.IsNull)
                {
                    paramList[26] = this.ChargePercentage;
                }
                else
                {
                    paramList[26] = null;
                }
                xmlParameter.AppendData(paramList);
            }
        }

        /// <summary>
        /// Shared by all instances and lowered through NextNewChargeBillLineID. It is public, so
        /// other code can also read or reset it.
        /// </summary>
        public static int LastNewChargeBillLineID = 0;

        public static string[] GetSaveXMLColumnNames()
        {
            // The names follow the same order as paramList in BuildSaveXML; index 18,
            // master_sequence_id, matches the slot that is always sent as null.
            string[] parameters = {
                         "charge_bill_line_id",
                         "charge_bill_id",
                         "charge_code_id",
                         "charge_bill_batch_id",
                         "charge_description",
						"charge_date",
							"created_date",
						"amount",
						"vat_code",
						"VAT_rate",
						"vat_amount",
						"gl_code",
						"percentage",
						"interim",
						"authorised",
						"last_update",
						"no_of_periods",
                        "master_sequence_number",
                         "master_sequence_id",
                         "fix_by",
                         "sequence_number",
                         "status",
                         "payer_payfor_link_id",
                         "payer_ref",
                         "pupil_ref",
                         "charge_code",
                         "chargePercentage"
                         };
            return parameters;
        }

        public static int NextNewChargeBillLineID
        {
            get
            {
                // Decrements the shared counter and returns the new value, so reads starting from
                // 0 yield -1, -2, -3 and so on.
                return (LastNewChargeBillLineID = LastNewChargeBillLineID - 1);
            }
        }


        private void amount_AttributeValueChanged(object sender, AttributeValueChangedEventArgs args)
        {
            // VAT stays 0 unless the line has a charge code with a VAT code and the VAT-applied
            // setting is on. When all three hold, the rate is applied and rounded to two places,
            // so 123.45 at a rate of 20 gives 24.69; Math.Round rounds midpoint values to even by
            // default.
            double vat = 0;
            if (this.ChargeCode != null)
            {
                if (this.ChargeCode.VatCode != null)
                {
                    if (FeesCache.ParameterSetting.VatAppliedAttribute.Value)
                    {
                        vat = (this.Amount * this.ChargeCode.VatCode.VATRate) / 100;
                        vat = Math.Round(vat, 2);
                    }
                }
            }
            // VatAmount is always written here, so an amount change on a line without VAT resets
            // any earlier VAT amount to 0.
            this.VatAmount = vat;
        }

        /// <summary>
        /// These accessors hand out the attribute objects themselves; several of them are what
        /// Populate passes to SqlBinding.BindAttribute.
        /// </summary>
        public IntegerAttribute NoOfPeriodsAttribute
        {
            get { return this.noOfPeriods; }
        }

        public IntegerAttribute AssociatedChargesAttribute
        {
            get { return this.associatedcharges; }
        }

        public int AssociatedCharges
        {
            get { return this.associatedcharges.Value; }
            set { this.associatedcharges.Value = value; }
        }

        // Expose interim attributes
        public IntegerAttribute MasterSequenceNoAttribute
        {
            get
            {
                return this.masterSequenceNo;
            }
        }
        public StringAttribute FixByAttribute
        {
            get
            {
                return this.fixBy;
            }
        }
        public IntegerAttribute SequenceNoAttribute
        {
            get
            {
                return this.sequenceNo;
            }
        }

        public IntegerAttribute ChargeBillIdAttribute
        {
            get
            {
                return this.chargeBillId;
            }
        }

        public IntegerAttribute ChargeBillBatchIdAttribute
        {
            get
            {
                return this.chargeBillBatchId;
            }
        }

        public IntegerAttribute BatchNoAttribute
        {
            get
            {
                return this.batchNo;
            }
        }

        public IntegerAttribute ChargeBillEntryHeaderIdAttribute
        {
            get
            {
                return this.chargeBillEntryHeaderId;
            }
        }

        public DoubleAttribute PercentageAttribute
        {
            get
            {
                return this.percentage;
            }
        }

        public BoolAttribute InterimAttribute
        {
            get
            {
                return this.interim;
            }
        }

        public IntegerAttribute BillNumberAttribute
        {
            get
            {
                return this.billNumber;
            }
        }

        public IntegerAttribute PayerTransactionIDAttribute
        {
            get
            {
                return this.payerTransactionID;
            }
        }

        public BoolAttribute AllowDuplicatesAttribute
        {
            get
            {
                return this.allowDuplicates;
            }
        }

    }
}
