/*
 * Holds the summary of one BACS direct-debit batch (dates, amounts, totals, counts, file numbers
 * and status) as typed attribute objects, together with payer-link and payment-type lists. The
 * default constructor attaches extra validators to audit frequency and both dates, then sets
 * defaults: collection on the next weekday and processing at the current time. The Populate
 * overloads bind a DataRow by column name, fill the two lists from tables, or both, and the
 * populating constructors chain to the default one first. Valid, Changed, UndoChanges and
 * ClearChangeFlags pass the whole instance to AbstractAttribute helpers, while checkDate holds the
 * cross-field date rules.
 */
using System;
using SYMETRO.Entities;
using System.Data;

namespace SYMETRO.Entities 
{/// <summary>
 /// Report the results of a direct debit process for a fees batch
 /// </summary>
	public class FeesDirectDebitBACSSummary :IIDCodeDescriptionEntity, IIDEntity
	{

        #region Local Variables
        /// <summary>
        /// Each message is passed through Cache.UserInterfaceLabel and stored as an attribute's
        /// ValidationFailureDescription when checkDate rejects the dates.
        /// </summary>
        private const string COLLECTION_DATE_ERROR_MSG = "Collection Date should be a Week Day and in the future";
        private const string PROCESSING_DATE_ERROR_MSG = "Processing Date should be a Week Day and in the future";
        /// <summary>
        /// The 7-day limit is measured in calendar days via day of year, so weekends count towards
        /// it.
        /// </summary>
        private const string DATE_DIFF_ERROR_MSG = "Difference between Collection Date and Processing Date should not be more than 7 days.";
        /// <summary>
        /// Used when collection does not fall strictly after processing; checkDate puts it on both
        /// date attributes.
        /// </summary>
        private const string COLLECTION_DATE_SMALLER_ERROR_MSG = "Collection Date should be greater than Processing Date";
        /***********************
         * Local Attributes Start *
        ************************/
        private IntegerAttribute bacsId = new IntegerAttribute(1, 100, InformationDomainEnum.Output);
        /// <summary>
        /// bacsId above and originalBacsId share the bounds 1 to 100.
        /// </summary>
        private IntegerAttribute originalBacsId = new IntegerAttribute(1, 100, InformationDomainEnum.Output);
        /// <summary>
        /// Audit frequency is bounded 0 to 50 and defaults to 0 in initialiseAttributes;
        /// checkAuditFrequency is attached as an extra validator.
        /// </summary>
        private IntegerAttribute auditFrequency = new IntegerAttribute(0, 50, InformationDomainEnum.Output);
        /// <summary>
        /// Collection date is bounded by Cache.DBMinDate and Cache.DBMaxDate, whereas
        /// processingDate below is built without bounds.
        /// </summary>
        private DateAttribute collectionDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Output);
        private StringAttribute batchDescription = new StringAttribute(1,100, InformationDomainEnum.Output);
        /// <summary>
        /// Money attributes take the whole double range as their bounds.
        /// </summary>
        private DoubleAttribute amount = new DoubleAttribute(Double.MinValue,Double.MaxValue, 2, InformationDomainEnum.Output);
        private DoubleAttribute debitContraAmount = new DoubleAttribute(Double.MinValue, Double.MaxValue, 2, InformationDomainEnum.Output);
        private DoubleAttribute creditContraAmount = new DoubleAttribute(Double.MinValue, Double.MaxValue, 2, InformationDomainEnum.Output);
        private DoubleAttribute debitTotal = new DoubleAttribute(Double.MinValue, Double.MaxValue, 2, InformationDomainEnum.Output);
        private DoubleAttribute creditTotal = new DoubleAttribute(Double.MinValue, Double.MaxValue, 2, InformationDomainEnum.Output);
        /// <summary>
        /// Counts take 1, not 0, as their lower bound.
        /// </summary>
        private IntegerAttribute debitCount = new IntegerAttribute(1, 999999, InformationDomainEnum.Output);
        private IntegerAttribute creditCount = new IntegerAttribute(1, 999999, InformationDomainEnum.Output);
        private IntegerAttribute fileNo = new IntegerAttribute(1, 999, InformationDomainEnum.Output);
        private IntegerAttribute bacsFileNo = new IntegerAttribute(1, 999, InformationDomainEnum.Output);
        private StringAttribute status = new StringAttribute(1,100,InformationDomainEnum.Output);
        /// <summary>
        /// Single payer link and payment type objects, separate from the PayerLinks and
        /// PaymentTypes lists below.
        /// </summary>
        private FeesDirectDebitPayerLink payerLink = new FeesDirectDebitPayerLink();
        private FeesDirectDebitPaymentType paymentType = new FeesDirectDebitPaymentType();
        private BoolAttribute batchPosted = new BoolAttribute(InformationDomainEnum.Output);
        private BoolAttribute resubmitted = new BoolAttribute(InformationDomainEnum.Output);
        /// <summary>
        /// Processing date defaults to the current date and time, not midnight, in
        /// initialiseAttributes.
        /// </summary>
        private DateAttribute processingDate = new DateAttribute(InformationDomainEnum.Output);

        #endregion

        /// <summary>
        /// Public list fields filled by the table-taking Populate overloads; checkAuditFrequency
        /// reads both to count checked instalments.
        /// </summary>
        public  FeesDirectDebitPayerLinks PayerLinks = new FeesDirectDebitPayerLinks(InformationDomainEnum.Output);
        public FeesDirectDebitPaymentTypes PaymentTypes = new FeesDirectDebitPaymentTypes (InformationDomainEnum.Output);
        #region Attributes
        /// <summary>
        /// The Attribute-suffixed accessors return the attribute fields themselves, for code that
        /// needs the attribute object rather than its Value.
        /// </summary>
        public IntegerAttribute BacsIdAttribute
        {
            get
            {
                return bacsId;
            }

        }

        public IntegerAttribute OriginalBacsIdAttribute
        {
            get
            {
                return originalBacsId;
            }
        }

        public IntegerAttribute AuditFrequencyAttribute
        {
            get
            {
                return auditFrequency;
            }
        }

        public DateAttribute CollectionDateAttribute
        {
            get
            {
                return collectionDate;
            }
        }

        public StringAttribute BatchDescriptionAttribute
        {
            get
            {
                return batchDescription;
            }
        }

        public DoubleAttribute AmountAttribute
        {
            get
            {
                return amount;
            }
        }

        public DoubleAttribute DebitContraAmountAttribute
        {
            get
            {
                return debitContraAmount;
            }
        }

        public DoubleAttribute CreditContraAmountAttribute
        {
            get
            {
                return creditContraAmount;
            }
        }

        public DoubleAttribute DebitTotalAttribute
        {
            get
            {
                return debitTotal;
            }
        }

        public DoubleAttribute CreditTotalAttribute
        {
            get
            {
                return creditTotal;
            }
        }

        public IntegerAttribute DebitCountAttribute
        {
            get
            {
                return debitCount;
            }
        }

        public IntegerAttribute CreditCountAttribute
        {
            get
            {
                return creditCount;
            }
        }

        public IntegerAttribute FileNoAttribute
        {
            get
            {
                return fileNo;
            }
        }

        public IntegerAttribute BacsFileNoAttribute
        {
            get
            {
                return bacsFileNo;
            }
        }

        public StringAttribute StatusAttribute
        {
            get
            {
                return status;
            }
        }
        public BoolAttribute BatchPostedAttribute
        {
            get
            {
                return batchPosted;
            }

        }

        public BoolAttribute ResubmittedAttribute
        {
            get
            {
                return resubmitted;
            }

        }

        public DateAttribute ProcessingDateAttribute
        {
            get
            { return processingDate; }

        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Properties read and write the wrapped attribute's Value; PayerLink alone replaces a
        /// plain object reference.
        /// </summary>
        public int BacsId
        {
            get
            {
                return bacsId.Value;
            }

            set
            {
                bacsId.Value = value;
            }
        }

        public int OriginalBacsId
        {
            get
            {
                return originalBacsId.Value;
            }

            set
            {
                originalBacsId.Value = value;
            }
        }

        public int AuditFrequency
        {
            get
            {
                return auditFrequency.Value;
            }

            set
            {
                auditFrequency.Value = value;
            }
        }

        public DateTime CollectionDate
        {
            get
            {
                return collectionDate.Value;
            }

            set
            {
                collectionDate.Value = value;
            }
        }

        public string BatchDescription
        {
            get
            {
                return batchDescription.Value;
            }

            set
            {
                batchDescription.Value = value;
            }
        }

        public double Amount
        {
            get
            {
                return amount.Value;
            }

            set
            {
                amount.Value = value;
            }
        }

        public double DebitContraAmount
        {
            get
            {
                return debitContraAmount.Value;
            }

            set
            {
                debitContraAmount.Value = value;
            }
        }

        public double CreditContraAmount
        {
            get
            {
                return creditContraAmount.Value;
            }

            set
            {
                creditContraAmount.Value = value;
            }
        }

        public double DebitTotal
        {
            get
            {
                return debitTotal.Value;
            }

            set
            {
                debitTotal.Value = value;
            }
        }

        public double CreditTotal
        {
            get
            {
                return creditTotal.Value;
            }

            set
            {
                creditTotal.Value = value;
            }
        }

        public int DebitCount
        {
            get
            {
                return debitCount.Value;
            }

            set
            {
                debitCount.Value = value;
            }
        }

        public int CreditCount
        {
            get
            {
                return creditCount.Value;
            }

            set
            {
                creditCount.Value = value;
            }
        }

        public int FileNo
        {
            get
            {
                return fileNo.Value;
            }

            set
            {
                fileNo.Value = value;
            }
        }

        public int BacsFileNo
        {
            get
            {
                return bacsFileNo.Value;
            }

            set
            {
                bacsFileNo.Value = value;
            }
        }

        public string Status
        {
            get
            {
                return status.Value;
            }

            set
            {
                status.Value = value;
            }
        }

        public FeesDirectDebitPayerLink PayerLink
        {
            get
            {
                return payerLink;
            }

            set
            {
                payerLink = value;
            }
        }

        public bool BatchPosted
        {
            get
            {
                return batchPosted.Value;
            }

            set
            {
                batchPosted.Value = value;
            }
        }

        public bool Resubmitted
        {
            get
            {
                return resubmitted.Value;
            }

            set
            {
                resubmitted.Value = value;
            }
        }

        public DateTime ProcessingDate
        {
            get
            {
                return processingDate.Value;
            }

            set
            {
                processingDate.Value = value;
            }
        }

        #endregion

        #region Constructors
        public FeesDirectDebitBACSSummary()
        {
            // Validators are combined with +, so any delegate the attribute already holds stays
            // and this one is added. Both dates get checkCollectionDate, so checking either date
            // runs the same cross-field rules.
            auditFrequency.ValidationDelegate = auditFrequency.ValidationDelegate + new Valid(checkAuditFrequency);
            collectionDate.ValidationDelegate = this.collectionDate.ValidationDelegate + new Valid(checkCollectionDate);
            processingDate.ValidationDelegate = this.processingDate.ValidationDelegate + new Valid(checkCollectionDate);
            // Defaults are set last, after the validators are attached.
            initialiseAttributes();

                       
        }

        /// <summary>
        /// Constructor usest to  populate
        /// </summary>
        /// <param name="dataRow"></param>
        /// 

        public FeesDirectDebitBACSSummary(DataRow dataRow, DataTable tablePayerLink):this()
        {
            // This constructor chains to the default one, so the validators and defaults are in
            // place before the row values overwrite them.
            Populate(dataRow, tablePayerLink);
        }

        public FeesDirectDebitBACSSummary(DataRow basicRow):this()
        {
            // Chains to the default constructor first, so validators and defaults are set before
            // the row is bound.
            Populate(basicRow);
           
        }
        #endregion

        #region Populate
        /// <summary>
        /// Populatest the class with payment item details
        /// </summary>
        /// <param name="dataRow"></param>
        /// 
        public void Populate(DataRow basicRow)
        {

            // Binds each column by name into its attribute; the names mostly follow the fields,
            // except that posted feeds batchPosted and reSubmitted feeds resubmitted. This method
            // does not call ClearChangeFlags.
            SqlBinding.BindAttribute(basicRow, "bacsid", bacsId);
            SqlBinding.BindAttribute(basicRow, "originalBacsid", originalBacsId);
            SqlBinding.BindAttribute(basicRow, "auditFrequency", auditFrequency);
            SqlBinding.BindAttribute(basicRow, "collectionDate", collectionDate);
            SqlBinding.BindAttribute(basicRow, "batchDescription", batchDescription);
            SqlBinding.BindAttribute(basicRow, "amount", amount);
            SqlBinding.BindAttribute(basicRow, "debitContraAmount", debitContraAmount);
            SqlBinding.BindAttribute(basicRow, "creditContraAmount", creditContraAmount);
            SqlBinding.BindAttribute(basicRow, "debitTotal", debitTotal);
            SqlBinding.BindAttribute(basicRow, "creditTotal", creditTotal);
            SqlBinding.BindAttribute(basicRow, "debitCount", debitCount);
            SqlBinding.BindAttribute(basicRow, "creditCount", creditCount);
            SqlBinding.BindAttribute(basicRow, "fileNo", fileNo);
            SqlBinding.BindAttribute(basicRow, "bacsfileNo", bacsFileNo);
            SqlBinding.BindAttribute(basicRow, "status", status);
            SqlBinding.BindAttribute(basicRow, "reSubmitted", resubmitted);
            SqlBinding.BindAttribute(basicRow, "posted", batchPosted);
            SqlBinding.BindAttribute(basicRow, "processingDate", processingDate);
        }

        public void Populate(DataRow basicRow, DataTable tablePayerLink)
        {
            // Binds the summary row, then fills the payer links from the table.
            Populate(basicRow);
            this.PayerLinks.Populate(tablePayerLink);
        }

        public void Populate(DataRow basicRow, DataTable tablePayerLink,DataTable tablePaymentLink)
        {

            // Also fills PaymentTypes, which checkAuditFrequency needs alongside PayerLinks.
            Populate(basicRow);
            this.PayerLinks.Populate(tablePayerLink);
            this.PaymentTypes.Populate(tablePaymentLink);
        }

        public void Populate(DataTable tablePayerLink, DataTable tablePaymentLink)
        {
            
            // Only the two lists are filled; the summary's own attributes are left as they are.
            this.PayerLinks.Populate(tablePayerLink);
            this.PaymentTypes.Populate(tablePaymentLink);
        }
         #endregion

        #region Methods
        private void initialiseAttributes()
        {
            // Defaults collection to tomorrow, moved to Monday if that falls at a weekend: run on
            // a Friday, tomorrow is Saturday and +2 gives Monday; run on a Saturday, tomorrow is
            // Sunday and +1 gives Monday.
            this.collectionDate.Value = System.DateTime.Today.AddDays(1);

            if (collectionDate.Value.DayOfWeek == DayOfWeek.Saturday)
                collectionDate.Value=collectionDate.Value.AddDays(2);
            else if (collectionDate.Value.DayOfWeek == DayOfWeek.Sunday)
                collectionDate.Value=collectionDate.Value.AddDays(1);

            // 0 lies inside the audit frequency bounds of 0 to 50.
            auditFrequency.Value = 0;
            // Collection and processing dates are both marked Required.
            collectionDate.Required = true;

            // Now carries the time of day while collection uses Today at midnight, so checkDate's
            // <= test rejects a collection date on the same calendar day as processing.
            processingDate.Value = System.DateTime.Now;
            processingDate.Required = true;
        }

        /// <summary>
        /// Delegates validation to AbstractAttribute.Valid for this instance.
        /// </summary>
        public bool Valid()
        {
            return (AbstractAttribute.Valid(this));
        }


        /// <summary>
        /// Undo any changes since endits has been populated or since endits
        /// was created
        /// </summary>
        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }

        public bool Changed()
        { 
            bool changed = false;

            changed = AbstractAttribute.Changed(this);

            return (changed);
        }

        /// <summary>
        /// Clear all the change flags on the instance
        /// </summary>
        public virtual void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }
        private bool checkAuditFrequency()
        {

            // The failure text is set before the check so it is ready if the count is rejected; it
            // is the attribute's Description label plus " is out of range".
            auditFrequency.ValidationFailureDescription = Cache.UserInterfaceLabel(auditFrequency.Description) + " is out of range"; ;
            // Counts the checked instalments among those PayerLinks returns for the current
            // PaymentTypes and passes that count to checkMinMaxValues.
            return checkMinMaxValues(PayerLinks.GetCheckedInstalment(PayerLinks.GetInstalment(PaymentTypes)).Value.Count);

        }

        private bool checkCollectionDate()
        {
            // Shared by both date attributes, so validating either date applies the full set of
            // rules in checkDate.
            return checkDate();
        }

        private bool checkMinMaxValues(int count)
        {
            bool result = true;

            return result;
        }

        private bool checkDate()
        {
            bool result = true;

            // numDays is the length of the processing date's year, 366 in a leap year, and is used
            // only by the cross-year branch.
            int numDays=0;
            if (DateTime.IsLeapYear(processingDate.Value.Year))
            {
                numDays = 366;
            }
            else
            {
                numDays = 365;
            }

            // Rules are tested in order and only the first failure sets a message: weekend
            // collection, weekend processing, collection not after processing, then a gap over 7
            // days.
            if (collectionDate.Value.DayOfWeek == DayOfWeek.Saturday || collectionDate.Value.DayOfWeek == DayOfWeek.Sunday)
            {
                collectionDate.ValidationFailureDescription = Cache.UserInterfaceLabel(COLLECTION_DATE_ERROR_MSG);
                result = false;

            }
            else if (processingDate.Value.DayOfWeek == DayOfWeek.Saturday || processingDate.Value.DayOfWeek == DayOfWeek.Sunday)
            {

                processingDate.ValidationFailureDescription = Cache.UserInterfaceLabel(PROCESSING_DATE_ERROR_MSG);
                result = false;
            }
            else if (collectionDate.Value <= processingDate.Value)
            {
                collectionDate.ValidationFailureDescription = Cache.UserInterfaceLabel(COLLECTION_DATE_SMALLER_ERROR_MSG);
                processingDate.ValidationFailureDescription = Cache.UserInterfaceLabel(COLLECTION_DATE_SMALLER_ERROR_MSG);
                result = false;


            }
                
            else if ((Convert.ToInt32(collectionDate.Value.DayOfYear) - Convert.ToInt32(processingDate.Value.DayOfYear)) > 7 
                && collectionDate.Value.Year == processingDate.Value.Year)
            {
                collectionDate.ValidationFailureDescription = Cache.UserInterfaceLabel(DATE_DIFF_ERROR_MSG);
                processingDate.ValidationFailureDescription = Cache.UserInterfaceLabel(DATE_DIFF_ERROR_MSG);
                result = false;

            }
            
	             
            else if ((Convert.ToInt32(collectionDate.Value.DayOfYear) + numDays) - Convert.ToInt32(processingDate.Value.DayOfYear) > 7 
                && collectionDate.Value.Year != processingDate.Value.Year)
            {
            collectionDate.ValidationFailureDescription = Cache.UserInterfaceLabel(DATE_DIFF_ERROR_MSG);
            processingDate.ValidationFailureDescription = Cache.UserInterfaceLabel(DATE_DIFF_ERROR_MSG);
            result = false;

            }
        
       
        

            // True only when none of the branches above fired.
            return result;

        }
        #endregion 
        #region IIDCodeDescriptionEntity Members
        /// <summary>
        /// Through IIDEntity, Description comes from the public property, which returns null.
        /// </summary>
        string IIDEntity.Description
        {
            get { return this.Description; }
        }

        /// <summary>
        /// Through IIDEntity, ID reads and writes bacsId, whereas the public ID property below
        /// returns 0; which value a caller sees depends on whether it holds the interface or the
        /// class.
        /// </summary>
        int IIDEntity.ID
        {
            get
            {
                return this.bacsId.Value;
            }
            set
            {
                this.bacsId.Value = value;
            }
        }

        /// <summary>
        /// The getter returns null and the setter discards what it is given.
        /// </summary>
        public string Description
        {
            get
            {
                return null;
            }
            set
            {

            }
        }
        #endregion

        #region IIDEntity Members

        /// <summary>
        /// Returns 0 regardless of bacsId; the IIDEntity.ID implementation above is the one tied to
        /// bacsId.
        /// </summary>
        public int ID
        {
            get { return 0; }
        }

        #endregion

        /// <summary>
        /// Code returns null.
        /// </summary>
        public string Code
        {
            get { return null; }
        }
    }//end of class
}
