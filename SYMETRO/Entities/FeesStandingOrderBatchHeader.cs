/*
 * Holds the header of a standing-order fee batch: the batch fields inherited from
 * FeesBatchSummary, standing-order settings, a GL account and the payers in the batch. Populate
 * fills it from a two-table DataSet, with header data in the first table and payers in the second.
 * After loading, change flags are cleared so only later edits count as changes. Valid runs the
 * base checks first, then the GL account and payer checks, then attribute rules. BuildBatchXML and
 * BuildPayersXML turn the header and payers into XML for the database. The value order in
 * GenerateXML must match the column names returned by GetXMLColumnNames.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesStandingOrderBatchHeader:FeesBatchSummary,IValidateable
	{
		/// <summary>
		/// Accepts values from 0 to 999999.
		/// </summary>
		private IntegerAttribute				payerTransactionEntryHeaderId = new IntegerAttribute(0,999999, InformationDomainEnum.Select);
		private EntityAttribute					transactionEntryType = new EntityAttribute(InformationDomainEnum.Select,new AbstractCollectionReference(FeesCache.GetTransactionBatchEnterBys));
		private EntityAttribute					transactionType= new EntityAttribute(InformationDomainEnum.Select,new AbstractCollectionReference(FeesCache.GetTransactionTypeSummarys));
		private	StringAttribute					reference=new StringAttribute(0,30,InformationDomainEnum.Select);
		/// <summary>
		/// The frequency choices come from GetStandingOrderFrequency below, which keeps only MONTH
		/// and TERM. The other entity attributes use full FeesCache lists.
		/// </summary>
		private EntityAttribute					installmentFrequency = new EntityAttribute(InformationDomainEnum.Select,new AbstractCollectionReference(FeesStandingOrderBatchHeader.GetStandingOrderFrequency));
		private EntityAttribute					installmentType = new EntityAttribute(InformationDomainEnum.Select,new AbstractCollectionReference(FeesCache.GetStandingOrderInstallmentTypes));
		private DateAttribute					transactionDate = new DateAttribute(Cache.DBMinDate,Cache.DBMaxDate,InformationDomainEnum.Select);
		/// <summary>
		/// Created in initialiseAttributes. The setter copies the given ledger into this object
		/// instead of replacing it, so the instance must exist before anything is assigned.
		/// </summary>
		private FeesGeneralLedger				glAccount;
		private FeesBillPayerSummarys			payers;

		/// <summary>
		/// Cleared and filled again on every Valid call.
		/// </summary>
		public ValidationErrors  Errors = new ValidationErrors();

		public int PayerTransactionEntryHeaderId
		{
			get {return payerTransactionEntryHeaderId.Value;}
			set { payerTransactionEntryHeaderId.Value = value;}
		}
		public FeesBatchEnterBy TransactionEntryType
		{
			get {return transactionEntryType.Value as FeesBatchEnterBy;}
			set {transactionEntryType.Value=value;}
		}
		public FeesTransactionTypeSummary TransactionType
		{
			get { return transactionType.Value as FeesTransactionTypeSummary;}
			set { transactionType.Value=value;}
		}
		public string Reference
		{
			get {return reference.Value;}
			set { reference.Value = value;}
		}
		/// <summary>
		/// Has no setter. It is set through InstallmentFrequencyAttribute or by Populate.
		/// </summary>
		public FeesStandingOrderFrequency InstallmentFrequency
		{
			get { return installmentFrequency.Value as FeesStandingOrderFrequency;}
		}
		public FeesStandingOrderInstallmentType InstallmentType
		{
			get { return  installmentType.Value as FeesStandingOrderInstallmentType;}
		}
		public DateTime TransactionDate
		{
			get { return transactionDate.Value;}
			set { transactionDate.Value = value;}
		}
		public FeesGeneralLedger GlAccount
		{
			get {return glAccount;}
			set { glAccount.Assign(value);}
		}
		public FeesBillPayerSummarys Payers
		{
			get { return payers;}
		}
		public IntegerAttribute PayerTransactionEntryHeaderIdAttribute
		{
			get {return payerTransactionEntryHeaderId;}
		}
		public EntityAttribute TransactionEntryTypeAttribute
		{
			get {return transactionEntryType;}
		}
		public EntityAttribute TransactionTypeAttribute
		{
			get {return transactionType;}
		}
		public StringAttribute ReferenceAttribute
		{
			get {return reference;}
		}
		public EntityAttribute InstallmentFrequencyAttribute
		{
			get {return installmentFrequency;}
		}
		public EntityAttribute InstallmentTypeAttribute
		{
			get {return installmentType;}
		}
		public DateAttribute TransactionDateAttribute
		{
			get { return transactionDate;}
		}
		public FeesStandingOrderBatchHeader()
		{
			initialiseAttributes();
		}
		/// <summary>
		/// The base setup runs first. After it, the totals and batch number are made read-only, and
		/// reference, frequency, installment type and date are marked required.
		/// </summary>
		public override void initialiseAttributes()
		{
			base.initialiseAttributes ();
			glAccount = new FeesGeneralLedger();
			payers=new FeesBillPayerSummarys();
			TotalAmountAttribute.ReadOnly = true;
			TotalEntriesAttribute.ReadOnly = true;
			BatchNoAttribute.ReadOnly=true;
			reference.Required = true;
			installmentFrequency.Required= true;
			installmentType.Required = true;
			transactionDate.Required = true;
		}
		/// <summary>
		/// Calling this() runs initialiseAttributes first, so glAccount and payers exist before
		/// Populate writes into them.
		/// </summary>
		public FeesStandingOrderBatchHeader(DataSet dataSet):this()
		{
			Populate(dataSet);
		}
		public void Populate(DataSet dataSet)
		{
			// Needs at least two tables. Only the first row of table 0 is read. With fewer tables
			// or no header row, the object keeps its freshly built state.
			if (dataSet.Tables.Count >= 2)
			{
				if (dataSet.Tables[0].Rows.Count > 0)
				{
					Populate (dataSet.Tables[0].Rows[0]);
					// Populate(DataRow) has already cleared flags on the old payer collection. The
					// replacement is a new object, so its own change flag must be cleared here.
					payers = new FeesBillPayerSummarys(dataSet.Tables[1]);
					payers.ClearChangeFlag();
				}					
			}
		}
		public void Populate(DataRow dataRow)
		{
			base.Populate(dataRow);
			SqlBinding.BindAttribute(dataRow, "payer_transaction_entry_header_id", this.PayerTransactionEntryHeaderIdAttribute);
			SqlBinding.BindAttribute(dataRow, "transaction_entry_type_id", this.TransactionEntryTypeAttribute);
			SqlBinding.BindAttribute(dataRow, "transaction_type_id", this.TransactionTypeAttribute);
			SqlBinding.BindAttribute(dataRow, "reference", this.ReferenceAttribute);			
			SqlBinding.BindAttribute(dataRow, "standing_order_frequency_id", this.InstallmentFrequencyAttribute);
			SqlBinding.BindAttribute(dataRow, "standing_order_installment_type_id", this.InstallmentTypeAttribute);			
			SqlBinding.BindAttribute(dataRow, "transaction_date", this.TransactionDateAttribute);
			SqlBinding.BindAttribute(dataRow, "gl_account_id", this.glAccount.GlAccountIdAttribute);			
			// Only the ID comes from the row. The full ledger record is then copied in from the
			// cached general ledgers by that ID.
			this.glAccount.Assign(FeesCache.GetGeneralLedgers().ItemByID(this.glAccount.GlAccountId) as FeesGeneralLedger);
			// Clears flags so values just loaded do not count as user changes.
			this.ClearChangeFlags();
		}
		public override void ClearChangeFlags()
		{
			base.ClearChangeFlags ();
			glAccount.ClearChangeFlags();
			payers.ClearChangeFlag();
			AbstractAttribute.ClearChangeFlags(this);
		}
		/// <summary>
		/// The checks run in stages. GL account and payer checks run only if base validation
		/// passes, and attribute rules run only if everything before passes. For example, if the
		/// base passes with GlAccountId 0 and no payers, two errors are added and the attribute
		/// checks are skipped.
		/// </summary>
		public override bool Valid()
		{
			this.Errors.Clear();
			bool isValid = true;
			isValid = base.Valid();
			if (isValid)
			{
				if (this.glAccount == null)
				{
					Errors.Add(new ValidationError("GlAccount is required",null,this));
					isValid = false;
				}
				else if (this.glAccount.GlAccountIdAttribute.IsNull)
				{
					Errors.Add(new ValidationError("GlAccount is required",null,this));
					isValid = false;
				}
				else if (this.glAccount.GlAccountId == 0)
				{
					Errors.Add(new ValidationError("GlAccount is required",null,this));
					isValid = false;
				}
				if (this.payers == null)
				{
					Errors.Add(new ValidationError("No Payers to process",null,this));
					isValid = false;					
				}
				else if (this.payers.Value.Count == 0)
				{
					Errors.Add(new ValidationError("No Payers to process",null,this));
					isValid = false;
				}
			}			
			if (isValid)
			{
				isValid = isValid && AbstractAttribute.Valid(this,this.Errors);
			}
			return isValid;
		}
		/// <summary>
		/// Checks the base, then the GL account, then this object's attributes, and stops at the
		/// first change. The payer collection is not consulted.
		/// </summary>
		public override bool Changed()
		{
			bool changed = false;
			changed = base.Changed ();
			if (!changed)
			{
				changed = glAccount.Changed();
			}
			if (!changed)
			{
				changed = AbstractAttribute.Changed(this);
			}
			return changed;
		}
		/// <summary>
		/// Undoes only the base fields and this object's attributes. The GL account and payer
		/// collection are left as they are.
		/// </summary>
		public override void UndoChanges()
		{
			base.UndoChanges ();
			AbstractAttribute.UndoChanges(this);
		}

		/// <summary>
		/// The value order must match GetXMLColumnNames position by position. Batch status is
		/// passed as its raw ID, not as an attribute.
		/// </summary>
		public void GenerateXML(DatabaseXMLParameter xmlParameter)
		{
			xmlParameter.AppendData(
				BatchIdAttribute,
				BatchNoAttribute,
				DescriptionAttribute,
				BatchStatusAttribute.Value.ID, 
				CreatedDateAttribute,
				LastUpdateAttribute,
				PrintDateAttribute,
				CreatedByAttribute,
				TotalEntriesAttribute,
				TotalAmountAttribute,
				LastUpdatedByAttribute,
				LastPrintedByAttribute,
				
				this.payerTransactionEntryHeaderId,
				this.transactionEntryType,
				this.transactionType,
				this.reference,
				this.installmentFrequency,
				this.installmentType,
				this.transactionDate,
				this.glAccount.GlAccountIdAttribute);
		}
		/// <summary>
		/// Returns twenty names, one for each value that GenerateXML appends, in the same order.
		/// </summary>
		public static string[] GetXMLColumnNames()
		{
			return new string[]{
								   "batch_id",
								   "batch_no",
								   "description",
								   "batch_status_id",
								   "created_date",
								   "last_update",
								   "print_date",
								   "created_by",
								   "total_entries",
								   "total_amount",
								   "last_updated_by",
								   "last_printed_by",
								   "payer_transaction_entry_header_id",
								   "transaction_entry_type_id",
								   "transaction_type_id",
								   "reference",
								   "standing_order_frequency_id",
								   "standing_order_installment_type_id",
								   "transaction_date",
								   "gl_account_id"};
		}
		/// <summary>
		/// Pairs the values from GenerateXML with the matching column names to produce the batch
		/// XML.
		/// </summary>
		public string BuildBatchXML()
		{
			DatabaseXMLParameter lcXMLParameter ;
			string[] lcArray;
			lcXMLParameter= new DatabaseXMLParameter();
			this.GenerateXML(lcXMLParameter);
			lcArray=FeesStandingOrderBatchHeader.GetXMLColumnNames();
			return lcXMLParameter.XMLContent(lcArray);
		}
		/// <summary>
		/// Payer rows use the column names defined by FeesBillPayerSummary, not the header's names.
		/// </summary>
		public string BuildPayersXML()
		{
			DatabaseXMLParameter lcXMLParameter ;
			lcXMLParameter= new DatabaseXMLParameter();
			this.payers.GenerateXML(lcXMLParameter);
			return lcXMLParameter.XMLContent(FeesBillPayerSummary.getXmlColumnName());
		}
		/// <summary>
		/// Builds a new collection on each call. The code match ignores case, so "Month" is kept
		/// and "WEEK" is dropped.
		/// </summary>
		public static AbstractCollection GetStandingOrderFrequency()
		{
			AbstractCollection returnValue = new AbstractCollection();
			foreach(FeesStandingOrderFrequency lxStandingOrderFrequency in FeesCache.StandingOrderFrequencys)
			{
				if (lxStandingOrderFrequency.CodeAttribute.Value.ToUpper() == "MONTH" || lxStandingOrderFrequency.CodeAttribute.Value.ToUpper() == "TERM")
				{
					returnValue.Add(lxStandingOrderFrequency);
				}
			}
			return returnValue;
		}
	}
}
