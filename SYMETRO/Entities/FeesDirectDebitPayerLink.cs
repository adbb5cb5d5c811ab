/*
 * Holds one direct debit line that ties a payer and pupil to an instalment, with its amount,
 * refund flag, date, schedule and bank details, each kept in an attribute object instead of a
 * plain field. Populate fills the attributes from a DataRow, swaps a zero payment type id for a
 * negative one and marks the line checked. It then calls ClearChangeFlags, so everything set
 * during loading is covered by that last step. The plain properties read and write the attributes'
 * Value, while the ...Attribute properties hand out the attribute objects themselves. Valid,
 * Changed, UndoChanges and ClearChangeFlags all pass the whole entity to AbstractAttribute.
 */
using System;
using System.Data;


using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Proxies;



using System.Configuration.Assemblies;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A direct debit line linking a payer to an instalment.
	/// </summary>
	public class FeesDirectDebitPayerLink : IValidateable
	{
		// variants
		private IntegerAttribute instalmentId = new IntegerAttribute( 0, 999999, InformationDomainEnum.NONE );
		/// <summary>
		/// Every field is an attribute object, and the properties below only read or write its
		/// Value. The integer attributes here are built with bounds 0 and 999999.
		/// </summary>
		private IntegerAttribute instalmentScheduleId = new IntegerAttribute( 0, 999999, InformationDomainEnum.NONE );
        private IntegerAttribute payerPayforLinkId = new IntegerAttribute( 0, 999999, InformationDomainEnum.NONE );
        /// <summary>
        /// The name and reference strings are built with bounds 0 and 120.
        /// </summary>
        private StringAttribute pupilName = new StringAttribute( 0, 120, InformationDomainEnum.NONE );        
		private StringAttribute payerName = new StringAttribute( 0, 120, InformationDomainEnum.NONE );
        private StringAttribute pupilRef = new StringAttribute( 0, 120, InformationDomainEnum.NONE );
        private StringAttribute payerRef = new StringAttribute( 0, 120, InformationDomainEnum.NONE );
		/// <summary>
		/// This field is protected, unlike the rest, which lets subclasses reach the amount
		/// directly. Its bounds run from -999999.99 to 999999.99. The list class adds or subtracts
		/// it depending on Refund and InstalmentScheduleId.
		/// </summary>
		protected DoubleAttribute totalAmount = new DoubleAttribute ( -999999.99D, 999999.99D, 2, InformationDomainEnum.NONE );
        /// <summary>
        /// Populate reads this flag to choose the payment type for a zero id. The list class reads
        /// it to decide whether TotalAmount counts towards or against its totals.
        /// </summary>
        private BoolAttribute refund = new BoolAttribute( InformationDomainEnum.NONE );
        /// <summary>
        /// Bounded by Cache.DBMinDate and Cache.DBMaxDate. The list's XML writes this value under
        /// the DueDate column.
        /// </summary>
        private DateAttribute date = new DateAttribute( Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.NONE );
        /// <summary>
        /// Schedule and the three bank strings below are built with bounds 1 and 100, where the
        /// other strings start at 0.
        /// </summary>
        private StringAttribute schedule = new StringAttribute( 1, 100, InformationDomainEnum.NONE );
        private IntegerAttribute paymentTypeId = new IntegerAttribute( 0, 999999, InformationDomainEnum.NONE );
		/// <summary>
		/// Selection flag for the line. Populate sets it to true whatever the row holds, and the
		/// list class reads and toggles it.
		/// </summary>
		private BoolAttribute isChecked = new BoolAttribute( InformationDomainEnum.NONE );  
        private StringAttribute sortCode = new StringAttribute( 1, 100, InformationDomainEnum.NONE );
        private StringAttribute accountNo = new StringAttribute( 1, 100, InformationDomainEnum.NONE );
        private StringAttribute accountName = new StringAttribute( 1, 100, InformationDomainEnum.NONE );
        private StringAttribute transactionCode = new StringAttribute( 0, 100, InformationDomainEnum.NONE );
        private IntegerAttribute bankAccountId = new IntegerAttribute( 0, 999999, InformationDomainEnum.NONE );
        private IntegerAttribute payerId = new IntegerAttribute( 0, 999999, InformationDomainEnum.NONE );
        private IntegerAttribute paymentNo = new IntegerAttribute( 0, 999999, InformationDomainEnum.NONE );
		// ctors
		public FeesDirectDebitPayerLink()
		{
		}
		/// <summary>
		/// Loads from a row through the two-table Populate, which ends by clearing change flags.
		/// </summary>
		public FeesDirectDebitPayerLink( DataRow dataRow, DataTable tableInstalments )
		{
			Populate( dataRow, tableInstalments );
		}
		/// <summary>
		/// Loads from a row alone. The row must carry every column that Populate binds.
		/// </summary>
		public FeesDirectDebitPayerLink( DataRow dataRow )
		{
			Populate( dataRow );
		}
		/// <summary>
		/// Runs the one-argument Populate, which already clears change flags, and then calls
		/// ClearChangeFlags once more.
		/// </summary>
		public void Populate( DataRow dataRow, DataTable tableInstalments )
		{
			Populate( dataRow );
			ClearChangeFlags();
		}
		public void Populate( DataRow dataRow )
		{			
            // Each call binds one named column of the row into one attribute. The column names mix
            // lower case, camel case and underscores, and they are used exactly as written.
            SqlBinding.BindAttribute(dataRow, "payerpayforlinkid", payerPayforLinkId);
            SqlBinding.BindAttribute(dataRow, "instalmentscheduleid", instalmentScheduleId);
            SqlBinding.BindAttribute(dataRow, "instalmentid", instalmentId);
            SqlBinding.BindAttribute(dataRow, "payername", payerName);
            SqlBinding.BindAttribute(dataRow, "pupilname", pupilName);
            SqlBinding.BindAttribute(dataRow, "payerref", payerRef);
            SqlBinding.BindAttribute(dataRow, "pupilref", pupilRef);            
            SqlBinding.BindAttribute(dataRow, "totalAmount", totalAmount);
            SqlBinding.BindAttribute(dataRow, "refund", refund);
            SqlBinding.BindAttribute(dataRow, "schedule", schedule);
            SqlBinding.BindAttribute(dataRow, "date", date);
            SqlBinding.BindAttribute(dataRow, "paymenttypeid", paymentTypeId);
            // Refund is bound above, and this test depends on that order. A zero payment type id
            // becomes -2 for a refund and -1 for any other row. For example, paymenttypeid 0 with
            // refund true ends as PaymentTypeId -2, while paymenttypeid 7 stays 7.
            if (paymentTypeId.Value == 0)
            {
                if (refund.Value)
                    paymentTypeId.Value = -2;
                else
                    paymentTypeId.Value = -1;
            }
            SqlBinding.BindAttribute(dataRow, "sortCode", sortCode);
            SqlBinding.BindAttribute(dataRow, "accountNumber", accountNo);
            SqlBinding.BindAttribute(dataRow, "accountName", accountName);
            SqlBinding.BindAttribute(dataRow, "transactionCode", transactionCode);
            SqlBinding.BindAttribute(dataRow, "payer_bank_account_id", bankAccountId);
            SqlBinding.BindAttribute(dataRow, "payer_id", payerId);
            SqlBinding.BindAttribute(dataRow, "payment_number", paymentNo);
            // Every loaded line starts checked, so a fresh list has all its lines selected until
            // AppendCheck or the IsChecked setter clears some.
            this.isChecked.Value = true;
            // This runs after every assignment above, so the bound values, the replaced payment
            // type and the forced IsChecked all fall under it.
            ClearChangeFlags();
		}
		/// <summary>
		/// Copies the other line's values into this line's own attribute objects, so the two
		/// entities stay independent. Refund, Date and Schedule are not copied, and this line keeps
		/// its existing values for them.
		/// </summary>
		public void Assign( FeesDirectDebitPayerLink rel )
		{
			this.instalmentId.Value = rel.instalmentId.Value;
            this.payerName.Value = rel.payerName.Value;
            this.payerPayforLinkId.Value = rel.payerPayforLinkId.Value;
            this.pupilName.Value = rel.pupilName.Value;
            this.totalAmount.Value = rel.totalAmount.Value;
            this.paymentTypeId.Value = rel.paymentTypeId.Value;
            this.instalmentScheduleId.Value = rel.instalmentScheduleId.Value;
            this.accountName.Value = rel.accountName.Value;
            this.accountNo.Value = rel.accountNo.Value;
            this.sortCode.Value = rel.sortCode.Value;
            this.transactionCode.Value = rel.transactionCode.Value;
            this.payerRef.Value = rel.payerRef.Value;
            this.pupilRef.Value = rel.pupilRef.Value;
            this.isChecked.Value = rel.isChecked.Value;                                         
            this.payerId.Value = rel.payerId.Value;
            this.bankAccountId.Value = rel.bankAccountId.Value;
            this.paymentNo.Value = rel.paymentNo.Value;
        }
		// properties
        public int InstalmentId
		{
			get { return instalmentId.Value; }
			set { instalmentId.Value = value; }
		}

		public int InstalmentScheduleId
		{
			get { return instalmentScheduleId.Value; }
			set { instalmentScheduleId.Value = value; }
		}

        public int PayerPayForLinkId
        {
            get { return payerPayforLinkId.Value; }
            set { payerPayforLinkId.Value = value; }
        }

        public string PayerName
		{
			get { return payerName.Value; }
			set { payerName.Value = value; }
		}

        public string PupilName
        {
            get { return pupilName.Value; }
            set { pupilName.Value = value; }
        }

        public string PayerRef
        {
            get { return payerRef.Value; }
            set { payerRef.Value = value; }
        }

        public string PupilRef
        {
            get { return pupilRef.Value; }
            set { pupilRef.Value = value; }
        }

		public double TotalAmount
		{
			get { return totalAmount.Value; }
			set { totalAmount.Value = value; }
		}

        public bool Refund
        {
            get { return refund.Value; }
            set { refund.Value = value; }
        }

        public DateTime Date
        {
            get { return date.Value; }
            set { date.Value = value; }
        }

        public string Schedule
        {
            get { return schedule.Value; }
            set { schedule.Value = value; }
        }
		
        /// <summary>
        /// After Populate this holds -1 or -2 where the row had 0. The list's GetInstalment
        /// compares this id with the selected payment types' ids.
        /// </summary>
        public int PaymentTypeId
		{
			get { return paymentTypeId.Value; }
			set { paymentTypeId.Value = value; }
		}

		/// <summary>
		/// The list class's AppendCheck sets this, its IsChecked reads it, and GetCheckedInstalment
		/// filters on it.
		/// </summary>
		public bool IsChecked
		{
			get { return isChecked.Value; }
			set { isChecked.Value = value; }
		}

        public string SortCode
        {
            get { return sortCode.Value; }
            set { sortCode.Value = value; }
        }

        public string AccountNo
        {
            get { return accountNo.Value; }
            set { accountNo.Value = value; }
        }

        public string AccountName
        {
            get { return accountName.Value; }
            set { accountName.Value = value; }
        }

        public string TransactionCode
        {
            get { return transactionCode.Value; }
            set { transactionCode.Value = value; }
        }

        public int BankAccountId
        {
            get { return bankAccountId.Value; }
            set { bankAccountId.Value = value; }
        }

        public int PayerId
        {
            get { return payerId.Value; }
            set { payerId.Value = value; }
        }

        public int PaymentNo
        {
            get { return paymentNo.Value; }
            set { paymentNo.Value = value; }
        }
        
        // expose attributes
		public IntegerAttribute InstalmentIdAttribute
		{
			// This and the properties below return the live attribute objects rather than their
			// values. Anything done through them, such as binding or setting Value, is seen by
			// this entity's plain properties too.
			get { return this.instalmentId; }
        }
        public IntegerAttribute InstalmentScheduleIdAttribute
        {
            get { return this.instalmentScheduleId; }
        }
        public IntegerAttribute PayerPayForLinkIdAttribute
        {
            get { return this.payerPayforLinkId; }
        }
        public StringAttribute PayerNameAttribute
		{
			get { return this.payerName; }
		}
        public StringAttribute PupilNameAttribute
        {
            get { return this.pupilName; }
        }
        public StringAttribute PayerRefAttribute
        {
            get { return this.payerRef; }
        }
        public StringAttribute PupilRefAttribute
        {
            get { return this.pupilRef; }
        }
		public DoubleAttribute TotalAmountAttribute
		{
			get { return this.totalAmount; }
        }
        public BoolAttribute RefundAttribute
        {
            get { return this.refund; }
        }
        public DateAttribute DateAttribute
        {
            get { return this.date;  }
        }
        public StringAttribute ScheduleAttribute
        {
            get { return this.schedule; }
        }
		public IntegerAttribute PaymentTypeIdAttribute
		{
			get { return this.paymentTypeId; }
		}
		public BoolAttribute IsCheckedAttribute
		{
			get { return this.isChecked; }
        }
        public StringAttribute SortCodeAttribute
        {
            get { return this.sortCode; }
        }
        public StringAttribute AccountNoAttribute
        {
            get { return this.accountNo; }
        }
        public StringAttribute AccountNameAttribute
        {
            get { return this.accountName; }
        }
        public StringAttribute TransactionCodeAttribute
        {
            get { return this.transactionCode; }
        }        
        public IntegerAttribute PayerIdAttribute
        {
            get { return this.payerId; }
        }
        public IntegerAttribute BankAccountIdAttribute
        {
            get { return this.bankAccountId; }
        }
        public IntegerAttribute PaymentNoAttribute
        {
            get { return this.paymentNo; }
        }
        // methods
		public virtual void ClearChangeFlags()
		{
			// Hands the whole entity to AbstractAttribute. Populate calls this as its last step,
			// and the two-table Populate calls it a second time.
			AbstractAttribute.ClearChangeFlags(this);
		}

		public virtual bool Valid()
		{
			// AbstractAttribute decides validity for the entity as a whole, not field by field
			// here.
			return AbstractAttribute.Valid(this);
		}

		/// <summary>
		/// AbstractAttribute answers this for the whole entity, and ClearChangeFlags is what
		/// Populate calls after loading.
		/// </summary>
		public virtual bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public virtual void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}
	}
}
