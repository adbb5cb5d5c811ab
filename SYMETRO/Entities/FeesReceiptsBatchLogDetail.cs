/*
 * Holds one transaction line inside a fees receipts batch, loaded from a single DataRow. Values
 * are kept in typed attribute fields. Plain properties read or write each attribute's Value, and
 * ...Attribute properties expose the attribute objects that Populate passes to SqlBinding. The
 * constructor only calls Populate. Code backs IIDEntity ID, and description backs IIDEntity
 * Description. FeesReceiptsBatchLogDetails builds one of these for each row of a DataTable.
 */
using System;
using System.Data;


namespace SYMETRO.Entities
{
    /// <summary>
    /// This class defines the attributes and captures the detals of the payers transaction.
    /// </summary>
    public class FeesReceiptsBatchLogDetail : IIDEntity
    {
        /// <summary>
        /// code value
        /// </summary>
        public int Code
        {
            // Code is not among the columns Populate binds, so after loading it keeps its initial
            // value unless a caller sets it or ID; both read the same code attribute.
            get
            {
                return code.Value;
            }
            set
            {
                code.Value = value;
            }
        }

        /// <summary>
        /// Batch Description value
        /// </summary>
        public string BatchDescription
        {
            // Filled from the description column and shared with the IIDEntity Description; here
            // it allows up to 99 characters, while the batch header allows 30.
            get
            {
                return description.Value;
            }
            set
            {
                description.Value = value;
            }
        }

        /// <summary>
        /// Payer ref value
        /// </summary>
        public string PayerRef
        {
            // Filled from bill_payer_ref, up to 60 characters.
            get
            {
                return payerRef.Value;
            }
            set
            {
                payerRef.Value = value;
            }
        }

        /// <summary>
        /// TotalAmount value
        /// </summary>
        public double Amount
        {
            // Filled from the row's total_amount column, the same column name that the batch
            // header uses for its TotalAmount.
            get
            {
                return amount.Value;
            }
            set
            {
                amount.Value = value;
            }
        }

        /// <summary>
        /// transactions date
        /// </summary>
        public DateTime TransactionDate
        {
            // Unlike the header's DateTimeAttribute fields, this is a DateAttribute built with no
            // range arguments.
            get
            {
                return transactionDate.Value;
            }
            set
            {
                transactionDate.Value = value;
            }
        }

        /// <summary>
        /// student name
        /// </summary>
        public string Student
        {
            // Filled from the studentname column.
            get
            {
                return student.Value;
            }
            set
            {
                student.Value = value;
            }
        }

        /// <summary>
        /// payer name
        /// </summary>
        public string Payer
        {
            // Filled from the payername column.
            get
            {
                return payer.Value;
            }
            set
            {
                payer.Value = value;
            }
        }

        /// <summary>
        /// transaction reference
        /// </summary>
        public string TransactionReference
        {
            // Filled from transaction_reference; the attribute allows up to 10 characters.
            get
            {
                return transactionReference.Value;
            }
            set
            {
                transactionReference.Value = value;
            }
        }

        /// <summary>
        /// pupil ref
        /// </summary>
        public string PupilRef
        {
            // Filled from pupil_ref, up to 15 characters.
            get
            {
                return pupilRef.Value;
            }
            set
            {
                pupilRef.Value = value;
            }
        }

        /// <summary>
        /// sequence number
        /// </summary>
        public int SequenceNumber
        {
            // Read-only here; its only writer is Populate, which fills sequeneceNumber from
            // sequence_number through SequenceNumberAttribute.
            get
            {
                return sequeneceNumber.Value;
            }
        }

        /// <summary>
        /// Code Attribute
        /// </summary>
        public IntegerAttribute CodeAttribute
        {
            // Returns the field's object reference, so changes made through it, including binding,
            // land on this entity.
            get { return code; }
        }

        /// <summary>
        /// BatchDescription Attribute
        /// </summary>
        public StringAttribute BatchDescriptionAttribute
        {
            get
            {
                return description;
            }
        }

        /// <summary>
        /// PayerRef Attribute
        /// </summary>
        public StringAttribute PayerRefAttribute
        {
            get
            {
                return payerRef;
            }
        }

        /// <summary>
        /// Amount Attribute
        /// </summary>
        public DoubleAttribute AmountAttribute
        {
            get
            {
                return amount;
            }
        }

        /// <summary>
        /// TransactionDate Attribute
        /// </summary>
        public DateAttribute TransactionDateAttribute
        {
            get
            {
                return transactionDate;
            }
        }

        /// <summary>
        /// Payer Attribute
        /// </summary>
        public StringAttribute PayerAttribute
        {
            get
            {
                return payer;
            }
        }

        /// <summary>
        /// Student Attribute
        /// </summary>
        public StringAttribute StudentAttribute
        {
            get
            {
                return student;
            }
        }

        /// <summary>
        /// TransactionReference Attribute
        /// </summary>
        public StringAttribute TransactionReferenceAttribute
        {
            get
            {
                return transactionReference;
            }
        }

        /// <summary>
        /// PupilRef Attribute
        /// </summary>
        public StringAttribute PupilRefAttribute
        {
            get
            {
                return pupilRef;
            }
        }

        /// <summary>
        /// SequenceNumber Attribute
        /// </summary>
        public IntegerAttribute SequenceNumberAttribute
        {
            get
            {
                return sequeneceNumber;
            }
        }

        /// <summary>
        /// code allows 0 to 999999 and backs both Code and ID.
        /// </summary>
        private IntegerAttribute code = new IntegerAttribute(0, 999999, InformationDomainEnum.Staff);
        private StringAttribute description = new StringAttribute(0, 99, InformationDomainEnum.Staff);
        private StringAttribute payerRef = new StringAttribute(0, 60, InformationDomainEnum.Staff);
        /// <summary>
        /// Amount has a lower bound of 0 and no practical upper bound.
        /// </summary>
        private DoubleAttribute amount = new DoubleAttribute(0, double.MaxValue, InformationDomainEnum.Staff);
        private DateAttribute transactionDate = new DateAttribute(InformationDomainEnum.Staff);
        private StringAttribute student = new StringAttribute(0, 60, InformationDomainEnum.Staff);
        private StringAttribute payer = new StringAttribute(0, 60, InformationDomainEnum.Staff);
        private StringAttribute transactionReference = new StringAttribute(0, 10, InformationDomainEnum.Staff);
        private StringAttribute pupilRef = new StringAttribute(0, 15, InformationDomainEnum.Staff);
        /// <summary>
        /// The field name sequeneceNumber is used as it stands by SequenceNumber and
        /// SequenceNumberAttribute; it allows 0 to 99999999.
        /// </summary>
        private IntegerAttribute sequeneceNumber = new IntegerAttribute(0, 99999999, InformationDomainEnum.Staff);

        /// <summary>
        /// Constructor
        /// </summary>

        public FeesReceiptsBatchLogDetail(DataRow dataRow)
        {
            Populate(dataRow);
        }

        /// <summary>
        /// Populate
        /// </summary>
        /// <param name="dataRow"></param>

        public void Populate(DataRow dataRow)
        {
            // Nine columns are bound. code has no column here, so Code and ID stay at their
            // initial value after loading.
            SqlBinding.BindAttribute(dataRow, "bill_payer_ref", PayerRefAttribute);
            SqlBinding.BindAttribute(dataRow, "studentname", StudentAttribute);
            SqlBinding.BindAttribute(dataRow, "payername", PayerAttribute);
            SqlBinding.BindAttribute(dataRow, "transaction_date", TransactionDateAttribute);
            SqlBinding.BindAttribute(dataRow, "total_amount", AmountAttribute);
            SqlBinding.BindAttribute(dataRow, "description", BatchDescriptionAttribute);
            SqlBinding.BindAttribute(dataRow, "transaction_reference", TransactionReferenceAttribute);
            SqlBinding.BindAttribute(dataRow, "pupil_ref", PupilRefAttribute);
            SqlBinding.BindAttribute(dataRow, "sequence_number", SequenceNumberAttribute);
        }

	    /// <summary>
	    /// IIDEntity.Description
	    /// </summary>
	    public String Description
	    {
		    get{ return description.Value; }
	    }

	    /// <summary>
	    /// IIDEntity.ID
	    /// </summary>
	    public int ID
	    {
            // ID reads and writes code, so for a loaded row it reports code's initial value until
            // a caller sets it.
            get { return code.Value; }
            set { code.Value = value; }
	    }
    }
}
