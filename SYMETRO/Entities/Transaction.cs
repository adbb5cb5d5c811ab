/*
 * Holds one transaction as a set of attribute objects, fills them from a database row and writes
 * them out as XML. Each value property reads or writes the Value of a private attribute field, and
 * the matching Attribute property returns the field object itself. A caller first runs a Populate
 * overload to bind DataRow columns into the fields, then a ToXml overload to emit an element. Two
 * overloads produce a Row of statement columns, with or without pupil details; the third produces
 * a Transaction element with batch, ledger and type details filled by the non-statement Populate
 * branch.
 */
using SYMETRO.Entities;
using System;
using System.Data;
using System.Xml.Serialization;
using System.Xml;

namespace SYMETRO.Entities
{
	/// <summary>
	/// XmlRoot only affects XmlSerializer; the ToXml methods build their Row and Transaction
	/// elements by hand and never consult it.
	/// </summary>
	[XmlRoot(ElementName= "Row", IsNullable=false)]
	public class Transaction
	{
		#region Properties

		// Used for updates and coalsece (for un-updated transactions in updates)
		public int PayerTransactionId
		{
			// Every property in this region forwards to the Value of its backing attribute field,
			// so a read returns whatever Populate bound or a setter last stored.
			get { return payerTransactionId.Value; }
			set { payerTransactionId.Value = value; }
		}

		public string TransactionType
		{
			get { return transactionType.Value; }
			set { transactionType.Value = value; }
		}

		//"transaction_type_abb"
		public string TransactionTypeAbbr
		{
			get { return transactionTypeAbbr.Value; }
			set { transactionTypeAbbr.Value = value; }
		}

		public string TransactionDescription
		{
			get { return transactionDescription.Value; }
			set { transactionDescription.Value = value; }
		}

		public DateTime TransactionDate
		{
			get { return transactionDate.Value; }
			set { transactionDate.Value = value; }
		}

		public int PayerStudentLinkId
		{
			get { return payerStudentLinkId.Value; }
			set { payerStudentLinkId.Value = value; }
		}

		public double TransAmount
		{
			get { return transAmount.Value; }
			set { transAmount.Value = value; }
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

		public string TransactionReference
		{
			get { return transactionReference.Value; }
			set { transactionReference.Value = value; }
		}

		public int BatchNumber
		{
			get { return batchNumber.Value; }
			set { batchNumber.Value = value; }
		}

		public int SeqNumber
		{
			get { return seqNumber.Value; }
			set { seqNumber.Value = value; }
		}

		public string BillPayerReference
		{
			get { return billPayerRef.Value; }
			set { billPayerRef.Value = value; }
		}

		public string FiscalYear
		{
			get { return fiscalYear.Value; }
			set { fiscalYear.Value = value; }
		}

		public int Period
		{
			get { return period.Value; }
			set { period.Value = value; }
		}

		public string VatLedgerCode
		{
			get { return vatLedgerCode.Value; }
			set { vatLedgerCode.Value = value; }
		}

		public string GlSourceCode
		{
			get { return glSourceCode.Value; }
			set { glSourceCode.Value = value; }
		}

		public string BatchDescription
		{
			get { return batchDescription.Value; }
			set { batchDescription.Value = value; }
		}

		public string PupilRef
		{
			get { return pupilRef.Value; }
			set { pupilRef.Value = value; }
		}

		public int PaymentNumber
		{
			get { return paymentNumber.Value; }
			set { paymentNumber.Value = value; }
		}

		public string SourceType
		{
			get { return sourceType.Value; }
			set { sourceType.Value = value; }
		}

		public string GLType
		{
			get { return glType.Value; }
			set { glType.Value = value; }
		}

		public int BatchId
		{
			get { return batchId.Value; }
			set { batchId.Value = value; }
		}

		public bool PostInDetail
		{
			get { return postInDetail.Value; }
			set { postInDetail.Value = value; }
		}

		public FeesTransactionType FeesTransactionType
		{
			// The as cast yields null instead of throwing when the stored Value isn't a
			// FeesTransactionType, so callers must check for null, as the transfer ToXml does
			// before reading Code and Description.
			get { return feesTransactionType.Value as FeesTransactionType; }
			set { feesTransactionType.Value = value; }
		}

		public string FeesControlAccount
		{
			get { return feesControlAccount.Value; }
			set { feesControlAccount.Value = value; }
		}

		public DateTime BACSDate
		{
			get { return bacsDate.Value; }
			set { bacsDate.Value = value; }
		}

		public string CostCode
		{
			get { return costCode.Value; }
			set { costCode.Value = value; }
		}

		#endregion

		#region Attribute Properties

		/// <summary>
		/// These getters return the backing field objects used by the value properties above,
		/// giving callers the attribute object rather than only its Value.
		/// </summary>
		public IntegerAttribute PayerTransactionIdAttribute
		{
			get { return payerTransactionId; }
		}

		public StringAttribute TransactionTypeAttribute
		{
			get { return transactionType; }
		}

		public StringAttribute TransactionTypeAbbrAttribute
		{
			get { return transactionTypeAbbr; }
		}
		
		public StringAttribute TransactionDecsriprionAttribute
		{
			get { return transactionDescription; }
		}
		
		public DateAttribute TransactionDateAttribute
		{
			get { return transactionDate; }
		}

		public IntegerAttribute PayerStudentLinkIdAttribute
		{
			get { return payerStudentLinkId; }
		}

		public DoubleAttribute TransAmountAttribute
		{
			get { return transAmount; }
		}

		public DoubleAttribute VatAmountAttribute
		{
			get { return vatAmount; }
		}
		
		public DoubleAttribute VatRateAttribute
		{
			get { return vatRate; }
		}

		public StringAttribute TransactionReferenceAttribute
		{
			get { return transactionReference; }
		}

		public IntegerAttribute BatchNumberAttribute
		{
			get { return batchNumber; }
		}

		public StringAttribute BillPayerReferenceAttribute
		{
			get { return billPayerRef; }
		}

		public StringAttribute FiscalYearAttribute
		{
			get { return fiscalYear; }
		}

		public IntegerAttribute PeriodAttribute
		{
			get { return period; }
		}

		public StringAttribute VatLedgerCodeAttribute
		{
			get { return vatLedgerCode; }
		}

		public StringAttribute GlSourceCodeAttribute
		{
			get { return glSourceCode; }
		}

		public StringAttribute BatchDescriptionAttribute
		{
			get { return batchDescription; }
		}

		public StringAttribute PupilRefAttribute
		{
			get { return pupilRef; }
		}

		public IntegerAttribute PaymentNumberAttribute
		{
			get { return paymentNumber; }
		}

		public StringAttribute SourceTypeAttribute
		{
			get { return sourceType; }
		}

		public StringAttribute GLTypeAttribute
		{
			get { return glType; }
		}

		public IntegerAttribute BatchIdAttribute
		{
			get { return batchId; }
		}

		public BoolAttribute PostInDetailAttribute
		{
			get { return postInDetail; }
		}

		public EntityAttribute FeesTransactionTypeAttribute
		{
			get { return feesTransactionType; }
			// Only this attribute property has a setter; assigning replaces the whole field, so
			// FeesTransactionType and the transfer XML read from the new object afterwards.
			set { feesTransactionType = value; }
		}

		public StringAttribute FeesControlAccountAttribute
		{
			get { return feesControlAccount; }
		}

		public DateAttribute BacsDateAttribute
		{
			get { return bacsDate; }
		}

		public StringAttribute CostCodeAttribute
		{
			get { return costCode; }
		}

		#endregion

		#region Fields - Columns

		/// <summary>
		/// Every Transaction builds its own attribute objects here, before the empty constructor
		/// body runs; the argument pairs differ per column, e.g. transactionType,
		/// transactionTypeAbbr and transactionDescription all take (1, 32) while the later string
		/// columns start at 0.
		/// </summary>
		private IntegerAttribute payerTransactionId = new IntegerAttribute(1, 999999);
		private StringAttribute transactionType = new StringAttribute(1, 32);
		private StringAttribute transactionTypeAbbr = new StringAttribute(1, 32);
		private StringAttribute transactionDescription = new StringAttribute(1, 32);
		private DateAttribute transactionDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate);
		private IntegerAttribute payerStudentLinkId = new IntegerAttribute(1, 999999);
		private DoubleAttribute transAmount = new DoubleAttribute(-9999999.99, 9999999.99, 2);
		/// <summary>
		/// The VAT amount may be negative, like the transaction amount. The VAT rate has a lower limit of zero.
		/// </summary>
		private DoubleAttribute vatAmount = new DoubleAttribute(-9999999.99, 9999999.99, 2);
		/// <summary>
		/// vatRate is built like vatAmount except that its first argument is 0 rather than
		/// -9999999.99.
		/// </summary>
		private DoubleAttribute vatRate = new DoubleAttribute(0, 9999999.99, 2);

		private IntegerAttribute payerId = new IntegerAttribute();
		private StringAttribute transactionReference = new StringAttribute(0, 32);
		private IntegerAttribute batchNumber = new IntegerAttribute();
		private IntegerAttribute seqNumber = new IntegerAttribute();
		private StringAttribute billPayerRef = new StringAttribute(0, 32);
		private StringAttribute fiscalYear = new StringAttribute(0, 100);
		private IntegerAttribute period = new IntegerAttribute();
		private StringAttribute vatLedgerCode = new StringAttribute(0, 32);
		private StringAttribute glSourceCode = new StringAttribute(0, 32);
		private StringAttribute batchDescription = new StringAttribute(0, 32);
		private StringAttribute pupilRef = new StringAttribute(0, 32);
		private IntegerAttribute paymentNumber = new IntegerAttribute();
		private StringAttribute sourceType = new StringAttribute(0, 50);
		private StringAttribute glType = new StringAttribute(0, 50);
		private IntegerAttribute batchId = new IntegerAttribute();
		private BoolAttribute postInDetail = new BoolAttribute();
		/// <summary>
		/// FeesCache.GetTransactionTypeSummarys is passed as a method group, so the attribute
		/// receives a delegate to it rather than the result of calling it here; Populate binds
		/// transaction_type_id into this field.
		/// </summary>
		private EntityAttribute feesTransactionType = new EntityAttribute(new AbstractCollectionReference( FeesCache.GetTransactionTypeSummarys ));
		private StringAttribute feesControlAccount = new StringAttribute(0,50);
		private DateAttribute bacsDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate);
		/// <summary>
		/// costCode is the only column attribute created with no constructor arguments.
		/// </summary>
		private StringAttribute costCode = new StringAttribute();
		/// <summary>
		/// vatDescription has no public property; it is filled only by the non-statement Populate
		/// branch and read only by the transfer ToXml.
		/// </summary>
		private StringAttribute vatDescription = new StringAttribute(0, 32);

		#endregion
		#region Constructors

		/// <summary>
		/// Does nothing itself; every field gets its attribute object from its initializer, so a
		/// new Transaction has all attributes present but unbound until Populate or the setters
		/// run.
		/// </summary>
		public Transaction()
		{
		}

		#endregion


		#region Methods

		/// <summary>
		/// Builds a statement Row from the eight transaction columns followed by pupil and
		/// statement columns. pupil must not be null, since its members are read with no check.
		/// Every element is appended even when left empty, so each Row has the same children in the
		/// same order.
		/// </summary>
		public virtual XmlElement ToXml(XmlDocument document, FeesPupil pupil, DateTime statementDate, string statementNotes)
		{
			XmlElement transElem = document.CreateElement("Row");

			//--- fees_transaction ---//
			XmlElement elem = null;

			elem= document.CreateElement("transaction_date");
			// new DateTime(1,1,1) equals DateTime.MinValue, the default of DateTime; for that
			// value the element stays empty instead of showing year one. ToShortDateString follows
			// the current culture, so day and month order depend on the machine's settings.
			if(transactionDate.Value != new DateTime(1,1,1))
				elem.InnerText= TransactionDate.ToShortDateString();
			transElem.AppendChild(elem);
			
			elem= document.CreateElement("transaction_type");
			elem.InnerText= TransactionType;
			transElem.AppendChild(elem);

			elem= document.CreateElement("transaction_type_abbr");
			elem.InnerText= TransactionTypeAbbr;
			transElem.AppendChild(elem);

			elem= document.CreateElement("transactiondesc");
			elem.InnerText= TransactionDescription;
			transElem.AppendChild(elem);

			elem= document.CreateElement("transaction_ref");
			elem.InnerText= TransactionReference;
			transElem.AppendChild(elem);

			elem= document.CreateElement("vat_amount");
			// double.ToString also uses the current culture, so the decimal separator can be a
			// comma; the amounts are written in VAT, transaction, rate order.
			elem.InnerText= VatAmount.ToString();
			transElem.AppendChild(elem);

			elem= document.CreateElement("trans_amount");
			elem.InnerText= TransAmount.ToString();
			transElem.AppendChild(elem);
			
			elem= document.CreateElement("vat_rate");
			elem.InnerText= VatRate.ToString();
			transElem.AppendChild(elem);

			//--- fees_pupil ---//
			elem= document.CreateElement("pupil_name");
			elem.InnerText= pupil.PupilName;
			transElem.AppendChild(elem);

			elem= document.CreateElement("statement_date");
			// statementDate gets the same default-date check as the transaction date, leaving the
			// element empty when no date was given.
			if(statementDate != new DateTime(1,1,1))
				elem.InnerText= statementDate.ToShortDateString();
			transElem.AppendChild(elem);

			elem= document.CreateElement("statement_notes");
			elem.InnerText= statementNotes;
			transElem.AppendChild(elem);

			// The boarder element carries pupil.RegGroup.
			elem= document.CreateElement("boarder");
			elem.InnerText= pupil.RegGroup;
			transElem.AppendChild(elem);

			elem= document.CreateElement("school_tier");
			elem.InnerText= pupil.Tier;
			transElem.AppendChild(elem);

			elem= document.CreateElement("form");
			elem.InnerText= pupil.Form;
			transElem.AppendChild(elem);

			elem= document.CreateElement("house");
			elem.InnerText= pupil.House;
			transElem.AppendChild(elem);

			elem= document.CreateElement("payment_type");
			elem.InnerText= pupil.PaymentType;
			transElem.AppendChild(elem);

			elem= document.CreateElement("pupil_forename");
			elem.InnerText= pupil.PupilForename;
			transElem.AppendChild(elem);

			elem= document.CreateElement("pupil_legal_surname");
			// Read through the attribute's Value rather than through a plain property of the pupil
			// like the neighbouring names.
			elem.InnerText= pupil.PupilLegalSurnameAttribute.Value;
			transElem.AppendChild(elem);

			elem= document.CreateElement("pupil_middle_name");
			elem.InnerText= pupil.PupilMiddlename;
			transElem.AppendChild(elem);

			elem= document.CreateElement("pupil_preferred_name");
			elem.InnerText= pupil.PupilPreferredName;
			transElem.AppendChild(elem);

			elem= document.CreateElement("pupil_ref");
			elem.InnerText= pupil.PupilRef;
			transElem.AppendChild(elem);

			elem= document.CreateElement("pupil_surname");
			elem.InnerText= pupil.PupilSurname;
			transElem.AppendChild(elem);

			return transElem;
		}

		/// <summary>
		/// Emits the same eight transaction elements, with the same empty-date rule, as the pupil
		/// overload but none of the pupil or statement ones; keeping the two lists aligned keeps
		/// the shared columns of both Row kinds identical.
		/// </summary>
		public virtual XmlElement ToXml(XmlDocument document)
		{
			XmlElement transElem = document.CreateElement("Row");

			XmlElement elem = null;
			
			elem= document.CreateElement("transaction_date");
			if(transactionDate.Value != new DateTime(1,1,1))
				elem.InnerText= TransactionDate.ToShortDateString();
			transElem.AppendChild(elem);

			elem= document.CreateElement("transaction_type");
			elem.InnerText= TransactionType;
			transElem.AppendChild(elem);

			elem= document.CreateElement("transaction_type_abbr");
			elem.InnerText= TransactionTypeAbbr;
			transElem.AppendChild(elem);

			elem= document.CreateElement("transactiondesc");
			elem.InnerText= TransactionDescription;
			transElem.AppendChild(elem);

			elem= document.CreateElement("transaction_ref");
			elem.InnerText= TransactionReference;
			transElem.AppendChild(elem);

			elem= document.CreateElement("vat_amount");
			elem.InnerText= VatAmount.ToString();
			transElem.AppendChild(elem);

			elem= document.CreateElement("trans_amount");
			elem.InnerText= TransAmount.ToString();
			transElem.AppendChild(elem);
			
			elem= document.CreateElement("vat_rate");
			elem.InnerText= VatRate.ToString();
			transElem.AppendChild(elem);

			return transElem;
		}

		#endregion	

		/// <summary>
		/// Binds only the eight statement columns, using transaction_* names; every other attribute
		/// keeps its initial state, so this suits the Row ToXml overloads but not the transfer one.
		/// </summary>
		public void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row,"transaction_date",transactionDate);
			SqlBinding.BindAttribute(row,"transaction_type",transactionType);
			SqlBinding.BindAttribute(row,"transaction_type_abb",transactionTypeAbbr);
			SqlBinding.BindAttribute(row,"transaction_reference",transactionReference);
			SqlBinding.BindAttribute(row,"transaction_amount",transAmount);
			SqlBinding.BindAttribute(row,"transaction_description",transactionDescription);
			SqlBinding.BindAttribute(row,"vat_amount",vatAmount);
			SqlBinding.BindAttribute(row,"vat_rate",vatRate);
		}

		public void Populate(DataRow row,bool forStatements)
		{
			// True binds the same eight columns as Populate(row), in a slightly different order;
			// false reads a differently shaped row whose columns use names like trans_date,
			// debitAmount and creditAmount, and fills the remaining fields too.
			if(forStatements)
			{
				SqlBinding.BindAttribute(row,"transaction_date",transactionDate);
				SqlBinding.BindAttribute(row,"transaction_type",transactionType);
				SqlBinding.BindAttribute(row,"transaction_type_abb",transactionTypeAbbr);
				SqlBinding.BindAttribute(row,"transaction_reference",transactionReference);
				SqlBinding.BindAttribute(row,"transaction_description",transactionDescription);
				SqlBinding.BindAttribute(row,"transaction_amount",transAmount);
				SqlBinding.BindAttribute(row,"vat_amount",vatAmount);
				SqlBinding.BindAttribute(row,"vat_rate",vatRate);
			}
			else
			{
				SqlBinding.BindAttribute(row,"trans_date",transactionDate);
				SqlBinding.BindAttribute(row,"reference",transactionReference);
				if(Convert.ToDouble(row["debitAmount"]) > 0)
				{
					SqlBinding.BindAttribute(row,"debitAmount",transAmount);
					SqlBinding.BindAttribute(row,"vatAmount",vatAmount);
					// The negation must follow both binds; in the other order the binds would
					// overwrite the negated values with the positive ones from the row.
					transAmount.Value =-transAmount.Value;
					vatAmount.Value=-vatAmount.Value;
				}
				else 
				{
					SqlBinding.BindAttribute(row,"creditAmount",transAmount);
					SqlBinding.BindAttribute(row,"vatAmount",vatAmount);
				}
				// vat_rate keeps the statement column name in this branch, so both row shapes must
				// supply it.
				SqlBinding.BindAttribute(row,"vat_rate",vatRate);

				SqlBinding.BindAttribute(row,"Period",period);
				SqlBinding.BindAttribute(row,"sequenceNo",seqNumber);
				SqlBinding.BindAttribute(row,"batchNumber",batchNumber);
				SqlBinding.BindAttribute(row,"bill_payer_ref",billPayerRef);
				SqlBinding.BindAttribute(row,"Year",fiscalYear);
				SqlBinding.BindAttribute(row,"vatLedgerCode",vatLedgerCode);
				SqlBinding.BindAttribute(row,"batchDescription",batchDescription);
				SqlBinding.BindAttribute(row,"pupil_ref",pupilRef);
				SqlBinding.BindAttribute(row,"payment_number",paymentNumber);
				SqlBinding.BindAttribute(row,"glAccountCode",glSourceCode);
				SqlBinding.BindAttribute(row,"sourceType",sourceType);
				SqlBinding.BindAttribute(row,"vatLedgerCode",vatLedgerCode);
				SqlBinding.BindAttribute(row,"GLAccountType",glType);
				SqlBinding.BindAttribute(row,"payerTransactionBatchId",batchId);
				// baseTransType feeds the same transactionType field that the statement branch
				// fills from transaction_type; the transfer XML writes it as
				// base_transaction_type.
				SqlBinding.BindAttribute(row,"baseTransType",transactionType);
				SqlBinding.BindAttribute(row,"postInDetail",postInDetail);
				SqlBinding.BindAttribute(row,"payerTransactionId",payerTransactionId);
				
				// These columns fill fields read only by the transfer ToXml: the fees type,
				// control account, BACS date, cost code and VAT description.
				SqlBinding.BindAttribute(row, "transaction_type_id", feesTransactionType);
				SqlBinding.BindAttribute(row, "fees_control_account", feesControlAccount);
				SqlBinding.BindAttribute(row, "bacs_date", bacsDate);
				SqlBinding.BindAttribute(row, "fees_cost_group_code", costCode );
				SqlBinding.BindAttribute(row, "vatDescription", vatDescription );
				
			}
		}

		/// <summary>
		/// Builds a Transaction element, not a Row, and reads the fields filled by Populate(row,
		/// false). Element names, spelling included, are exactly what the output carries, so
		/// renaming one changes the XML produced.
		/// </summary>
		public virtual XmlElement ToXml(XmlDocument document, bool forTransfer)
		{
			XmlElement transElem = document.CreateElement("Transaction");

			//--- fees_transaction ---//
			XmlElement elem = null;

			elem = document.CreateElement("batch_number");
			elem.InnerText = this.batchNumber.ToString();
			transElem.AppendChild(elem);

			elem = document.CreateElement("batch_description");
			elem.InnerText = BatchDescription;
			transElem.AppendChild(elem);

			elem = document.CreateElement("payer_ref");
			elem.InnerText = BillPayerReference;
			transElem.AppendChild(elem);

			elem = document.CreateElement("pupil_ref");
			elem.InnerText = PupilRef;
			transElem.AppendChild(elem);

			elem = document.CreateElement("sequence_number");
			elem.InnerText = SeqNumber.ToString();
			transElem.AppendChild(elem);

			elem = document.CreateElement("tranasction_reference");
			elem.InnerText = TransactionReference;
			transElem.AppendChild(elem);

			elem = document.CreateElement("payment_number");
			elem.InnerText = this.paymentNumber.ToString();
			transElem.AppendChild(elem);

			elem = document.CreateElement("gl_code");
			elem.InnerText = GlSourceCode;
			transElem.AppendChild(elem);

			elem = document.CreateElement("amount");
			elem.InnerText = TransAmount.ToString();
			transElem.AppendChild(elem);

			elem = document.CreateElement("transaction_date");
			// Unlike the Row overloads there is no default-date check here, so an unset date is
			// written as DateTime.MinValue in short form.
			elem.InnerText = TransactionDate.ToShortDateString();
			transElem.AppendChild(elem);

			elem = document.CreateElement("source_type");
			elem.InnerText = SourceType;
			transElem.AppendChild(elem);

			elem = document.CreateElement("fiscal_year");
			// FiscalYear is already a string, so ToString returns the same text.
			elem.InnerText = FiscalYear.ToString();
			transElem.AppendChild(elem);

			elem = document.CreateElement("fiscal_period");
			elem.InnerText = Period.ToString();
			transElem.AppendChild(elem);

			elem = document.CreateElement("vat_gl_code");
			elem.InnerText = VatLedgerCode;
			transElem.AppendChild(elem);

			elem = document.CreateElement("vat_amount");
			elem.InnerText = VatAmount.ToString();
			transElem.AppendChild(elem);

			elem = document.CreateElement("gl_type");
			elem.InnerText = GLType;
			transElem.AppendChild(elem);

			elem = document.CreateElement("payer_transaction_id");
			elem.InnerText = PayerTransactionId.ToString();
			transElem.AppendChild(elem);

			elem = document.CreateElement("transaction_type");
			// With no fees type set, the element is still appended empty, keeping the element
			// count fixed; the description element below follows the same rule.
			if (feesTransactionType.Value != null)
			{
				elem.InnerText = feesTransactionType.Value.Code;
			}
			transElem.AppendChild(elem);

			elem = document.CreateElement("transaction_type_description");
			if (feesTransactionType.Value != null)
			{
				elem.InnerText = feesTransactionType.Value.Description;
			}
			transElem.AppendChild(elem);

			elem = document.CreateElement("base_transaction_type");
			elem.InnerText = TransactionType;
			transElem.AppendChild(elem);

			elem = document.CreateElement("fees_control_account");
			elem.InnerText = FeesControlAccount;
			transElem.AppendChild(elem);

			elem = document.CreateElement("bacs_date");
			// BACSDate gets no default-date check either, so an unbound bacs_date column shows
			// DateTime.MinValue.
			elem.InnerText = BACSDate.ToShortDateString();
			transElem.AppendChild(elem);

			elem = document.CreateElement("post_in_detail");
			// bool.ToString gives True or False with a capital first letter.
			elem.InnerText = PostInDetail.ToString();
			transElem.AppendChild(elem);

			// if costcode is not required then we don't need to send to backend
			//as it's sensitive information for some schools. So, only create element if it needs.
			if (CostCode != "")
			{
				// CG is the only element that can be absent from the output, so anything reading
				// this XML must tolerate its absence.
				elem = document.CreateElement("CG");
				elem.InnerText = CostCode;
				transElem.AppendChild(elem);
			}

			// Read from the field directly, as vatDescription has no public property.
			elem = document.CreateElement("vat_description");
			elem.InnerText = vatDescription.Value;
			transElem.AppendChild(elem);

			return transElem;
		}
	}
}
