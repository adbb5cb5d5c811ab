/*
 * Represents one direct debit payment schedule row. Each value lives in a typed attribute object
 * that carries its range, length and required rules, and is exposed both as a plain property and
 * as the raw attribute. Populate binds database columns into those attributes and then clears
 * change flags. Attributes() lists the attributes that the shared AbstractAttribute helpers use
 * for validation, change detection and undo. GenerateXML appends five values in the order given by
 * GetSaveXMLColumnNames, and BuildSaveXML joins the two. IsValidDate and IsValidAmount are
 * standalone checks on dates and amount.
 */
using System;
using SYMETRO.Entities;
using System.Data;

namespace SYMETRO.Entities
{
    public class FeesDirectDebitPaymentSchedule : IValidateable, IIDEntity, EntityDataSetMapper.IGetAttributes
    {
        /// <summary>
        /// Has no public setter of its own; it is filled by Populate or through the ID property.
        /// </summary>
        private IntegerAttribute paymentScheduleId = new IntegerAttribute(InformationDomainEnum.IDM_ANY);
        /// <summary>
        /// Values outside the database minimum and maximum dates held in Cache fail this
        /// attribute's range rule.
        /// </summary>
        private DateAttribute paymentDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.IDM_ANY);
        /// <summary>
        /// The method group FeesCache.GetDirectDebitCalculationTypes is passed rather than its
        /// result, so the lookup collection is reached through this reference instead of being
        /// copied in here.
        /// </summary>
        private EntityAttribute calculationType = new EntityAttribute(InformationDomainEnum.IDM_ANY, new AbstractCollectionReference(FeesCache.GetDirectDebitCalculationTypes));
        private IntegerAttribute transactionId = new IntegerAttribute(InformationDomainEnum.IDM_ANY);
        /// <summary>
        /// Allows 0 to 999999999 with two decimals, so a negative amount falls outside this
        /// attribute's range.
        /// </summary>
        private DoubleAttribute amount = new DoubleAttribute(0.00, 999999999.00, 2, InformationDomainEnum.IDM_ANY);
        private DateAttribute processedDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.IDM_ANY);
        /// <summary>
        /// Limited to 0 to 50 characters; like pupilRef it has only a getter and is set through
        /// Populate.
        /// </summary>
        private StringAttribute payerRef = new StringAttribute(0, 50, InformationDomainEnum.IDM_ANY);
        private StringAttribute pupilRef = new StringAttribute(0, 50, InformationDomainEnum.IDM_ANY);
        private IntegerAttribute pupilId = new IntegerAttribute(InformationDomainEnum.IDM_ANY);
        /// <summary>
        /// Refund, payment date and pupil id together are what the collection's Valid compares when
        /// it checks for duplicate schedules.
        /// </summary>
        private BoolAttribute refund = new BoolAttribute(InformationDomainEnum.IDM_ANY);


        /// <summary>
        /// Payment Schedule Identifier
        /// </summary>
        public Int32 PaymentScheduleId
        {
            get { return paymentScheduleId.Value; }
        }

        /// <summary>
        /// Date of Payment
        /// </summary>
        public DateTime PaymentDate
        {
            get { return paymentDate.Value; }
            set { paymentDate.Value = value; }
        }

        /// <summary>
        /// Calculation Type
        /// </summary>
        public FeesDirectDebitCalculationType CalculationType
        {
            // The cast with as yields null when the attribute holds nothing or an object of
            // another type.
            get { return calculationType.Value as FeesDirectDebitCalculationType; }
            set { calculationType.Value = value; }
        }


        /// <summary>
        /// Transaction Identifier
        /// </summary>
        public Int32 TransactionId
        {
            get { return transactionId.Value; }
            set { transactionId.Value = value; }
        }

        /// <summary>
        /// Amount
        /// </summary>
        public Double Amount
        {
            get { return amount.Value; }
            set { amount.Value = value; }
        }

        /// <summary>
        /// Date of Processing
        /// </summary>
        public DateTime ProcessedDate
        {
            get { return processedDate.Value; }
            set { processedDate.Value = value; }
        }

        /// <summary>
        /// Payer Reference
        /// </summary>
        public String PayerRef
        {
            get { return payerRef.Value; }            
        }

        /// <summary>
        /// Pupil Reference
        /// </summary>
        public String PupilRef
        {
            get { return pupilRef.Value; }
        }

        /// <summary>
        /// Refund
        /// </summary>
        public Boolean Refund
        {
            get { return refund.Value; }
            set { refund.Value = value; }
        }

        /// <summary>
        /// Payment Schedule IDAttribute
        /// </summary>
        public IntegerAttribute PaymentScheduleIDAttribute
        {
            get { return paymentScheduleId; }
        }

        /// <summary>
        /// PaymentDateAttribute
        /// </summary>
        public DateAttribute PaymentDateAttribute
        {
            get { return paymentDate; }
        }

        /// <summary>
        /// CalculationTypeAttribute
        /// </summary>
        public EntityAttribute CalculationTypeAttribute
        {
            get { return calculationType; }
        }


        /// <summary>
        /// TransactionIdAttribute
        /// </summary>
        public IntegerAttribute TransactionIdAttribute
        {
            get { return transactionId; }
        }

        /// <summary>
        /// AmountAttribute
        /// </summary>
        public DoubleAttribute AmountAttribute
        {
            get { return amount; }
        }

        /// <summary>
        /// ProcessedDateAttribute
        /// </summary>
        public DateAttribute ProcessedDateAttribute
        {
            get { return processedDate; }
        }

        /// <summary>
        /// PayerRefAttribute
        /// </summary>
        public StringAttribute PayerRefAttribute
        {
            get { return payerRef; }
        }

        /// <summary>
        /// PupilRefAttribute
        /// </summary>
        public StringAttribute PupilRefAttribute
        {
            get { return pupilRef; }
        }

        /// <summary>
        /// PupilIDAttribute
        /// </summary>
        public IntegerAttribute PupilIDAttribute
        {
            get { return pupilId; }
        }

        /// <summary>
        /// Refund
        /// </summary>
        public BoolAttribute RefundAttribute
        {
            get { return refund; }
        }


        /// <summary>
        /// Empty Constructor
        /// </summary>
        public FeesDirectDebitPaymentSchedule()
        {
            // The payment date rules must be in place before the attributes are used, so every
            // constructor calls this first.
            initialiseAttributes();
        }

        /// <summary>
        /// Marks the payment date as required and sets the text shown when that rule fails; calling
        /// it again only reapplies the same settings.
        /// </summary>
        public void initialiseAttributes()
        {
            this.paymentDate.Required = true;
            this.paymentDate.Description = "Payment Date";
            this.paymentDate.ValidationFailureDescription = "Payment Date is required";            
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataRow">Database information</param>
        public FeesDirectDebitPaymentSchedule(DataRow dataRow)
        {
            initialiseAttributes();
            // Runs after initialiseAttributes, so the required rule is already set when the row's
            // values are bound.
            Populate(dataRow);
        }
      
        /// <summary>
        /// Populate
        /// </summary>
        /// <param name="dataRow">Database Information</param>
        public void Populate(DataRow dataRow)
        {
            // Each column name must exist in the row passed in; the value is bound into the
            // attribute object itself, not through the public setters.
            SqlBinding.BindAttribute(dataRow, "direct_debit_payment_schedule_id", PaymentScheduleIDAttribute);
            SqlBinding.BindAttribute(dataRow, "payment_date", PaymentDateAttribute);
            SqlBinding.BindAttribute(dataRow, "amount", AmountAttribute);
            SqlBinding.BindAttribute(dataRow, "processing_date", ProcessedDateAttribute);
            SqlBinding.BindAttribute(dataRow, "transaction_id", TransactionIdAttribute);
            SqlBinding.BindAttribute(dataRow, "bill_payer_ref", PayerRefAttribute);
            SqlBinding.BindAttribute(dataRow, "pupil_ref", PupilRefAttribute);
            SqlBinding.BindAttribute(dataRow, "student_id", PupilIDAttribute);
            // The calculation_type_id column is bound into the entity attribute that is linked to
            // the calculation type lookup.
            SqlBinding.BindAttribute(dataRow, "calculation_type_id", CalculationTypeAttribute);
            SqlBinding.BindAttribute(dataRow, "refund",RefundAttribute);
            // Loaded values become the baseline, so Changed() is false and UndoChanges() returns
            // to these values.
            ClearChangeFlags();
        }

        /// <summary>
        /// Appends the values of the object to the XML parameter for saving purposes.
        /// </summary>
        public void GenerateXML(DatabaseXMLParameter xmlParameter)
        {
            // Only id, payment date, processed date, amount and calculation type are appended;
            // transaction id, payer and pupil references, pupil id and refund are not saved here.
            xmlParameter.AppendData(PaymentScheduleIDAttribute, PaymentDateAttribute, ProcessedDateAttribute, AmountAttribute, CalculationTypeAttribute);
        }

        /// <summary>
        /// Returns the column names of the XML representation for saving purposes.
        /// </summary>
        /// <returns></returns>
        public static string[] GetSaveXMLColumnNames()
        {
            // Names match the values in GenerateXML by position, so any change to one list must be
            // mirrored in the other.
            return new string[] { "paymentScheduleId", "paymentDate", "processedDate", "amount", "calculationTypeId" };
        }

        /// <summary>
        /// Builds a string containing the XML representation of the parameter for saving purposes.
        /// </summary>
        /// <returns></returns>
        public string BuildSaveXML(DatabaseXMLParameter xmlParameter)
        {            
            // Appends this schedule's values, then renders the parameter using this type's column
            // names.
            GenerateXML(xmlParameter);
            return xmlParameter.XMLContent(GetSaveXMLColumnNames());
        }

        #region IIDEntity Members
        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            // Always empty; the schedule has no text description.
            get { return ""; }
        }

        /// <summary>
        /// ID
        /// </summary>
        public int ID
        {
            get
            {
                // ID reads and writes the same attribute as PaymentScheduleId, so it is the only
                // public way to set the schedule id apart from Populate.
                return paymentScheduleId.Value;
            }
            set
            {
                paymentScheduleId.Value = value;
            }
        }
        #endregion


        #region IValidateable Members

        public void ClearChangeFlags()
        {
            // This helper and the three that follow act only on the attributes returned by
            // Attributes().
            AbstractAttribute.ClearChangeFlags(this);
        }

        public bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }

        public bool Valid(ValidationErrors err)
        {
            // Adds failure details to err as well as returning the result.
            return AbstractAttribute.Valid(this, err);
        }


        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }
       

        /// <summary>
        /// UndoChanges
        /// </summary>
        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }
        #endregion

        /// <summary>
        /// Attributes
        /// </summary>
        /// <returns>AbstractAttribute</returns>
        public AbstractAttribute[] Attributes()
        {
            // Only paymentDate, amount and processedDate are exposed here, so the shared Valid,
            // Changed, ClearChangeFlags and UndoChanges helpers act on those attributes alone.
            // Edits to the other fields do not make Changed() return true.
            return new AbstractAttribute[] { this.paymentDate, this.amount, this.processedDate };
        }

        /// <summary>
        /// Assign
        /// </summary>
        /// <param name="source"></param>
        public void Assign(FeesDirectDebitPaymentSchedule source)
        {
            this.PaymentDate = source.PaymentDate;
            this.Amount = source.Amount;
            // The null state is copied on its own because a source with no amount or processed
            // date cannot be expressed by the plain value alone.
            this.AmountAttribute.IsNull = source.AmountAttribute.IsNull;
            this.ProcessedDate = source.ProcessedDate;
            this.ProcessedDateAttribute.IsNull = source.ProcessedDateAttribute.IsNull;
            // The schedule id, calculation type, references, pupil id and refund flag are not
            // copied.
            this.TransactionId = source.TransactionId;
        }

        /// <summary>
        /// IsValidDate
        /// </summary>
        /// <returns></returns>
        public bool IsValidDate()
        {
            bool status = true;
            // Fails only when the processed date is strictly later than the payment date; for
            // example, a processing date one day after the payment date fails, while equal dates
            // pass.
            if (processedDate.Value > paymentDate.Value)
            {
                return false;
            }
            return status;
        }

        /// <summary>
        /// IsValidAmount
        /// </summary>
        /// <returns></returns>
        public bool IsValidAmount()
        {
            bool status = true;
            // Only an exact 0.0 fails; any other value passes this check, negatives included.
            if (amount.Value == 0.0)
            {
                return false;
            }
            return status;
        }
    }
}
