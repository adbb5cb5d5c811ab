namespace SYMETRO.Entities
{
	using System;
	using System.Data;

	/// <summary>
	/// Represents header information for Full and quick charge entry screens.
	/// </summary>
	public class FeesApplyChargeEntryHeader : ChargeCode
	{

		/// <summary>
		/// Incrementing id that allows us to uniquley refer to
		/// a ChargebillEntryHeader, eg when we want to switch to
		/// the payment entry screen and re-call this object.
		/// </summary>
		private IntegerAttribute chargeBillEntryHeaderId = new IntegerAttribute( 1, 999999, InformationDomainEnum.EditsRest);
		/// <summary>
		/// Id of the batch.
		/// </summary>
		private IntegerAttribute chargeBillBatchId = new IntegerAttribute( 0, 999999, InformationDomainEnum.EditsRest);
		/// <summary>
		/// Whether this is a charge for a student or group.
		/// </summary>
		private EntityAttribute chargeEntryType = new EntityAttribute(InformationDomainEnum.EditsRest, new AbstractCollectionReference(FeesCache.GetBatchEnterBys));
		/// <summary>
		/// Date of charge.
		/// </summary>
		private DateAttribute chargeDate = new DateAttribute( Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.EditsRest);
		/// <summary>
		/// Whether we are permitted to add more than one bill with the same charge code.
		/// </summary>
		private BoolAttribute allowDuplicates = new BoolAttribute(InformationDomainEnum.EditsRest);
		/// <summary>
		/// Whether this charge code is a interim charge
		/// </summary>
		private BoolAttribute interimCharge = new BoolAttribute(InformationDomainEnum.EditsRest);
		/// <summary>
		/// Has no setter and Populate binds nothing, so this keeps its default value.
		/// </summary>
		private BoolAttribute headerRecordIncluded = new BoolAttribute(InformationDomainEnum.EditsRest);
		/// <summary>
		/// Indicates whether a user override of interim charge code calculation method on Full or quick charge entry screens
		/// </summary>
		private BoolAttribute interimOverride = new BoolAttribute(InformationDomainEnum.EditsRest);

		/// <summary>
		/// Current status.
		/// </summary>
		public FeesChargeBatchEntryHeaderStatusEnum Status;

		#region Constructors

		/// <summary>
		/// Calls initialiseAttributes even though the base ChargeCode constructor has already
		/// called it, so both run.
		/// </summary>
		public FeesApplyChargeEntryHeader( )
		{
			initialiseAttributes();
		}

		/// <summary>
		/// Create a header entity 
		/// </summary>
		/// <param name="batchID"></param>
		/// <param name="enterBy"></param>
		public FeesApplyChargeEntryHeader( int batchID, FeesBatchEnterBy enterBy  )
			: this()
		{
			// The date defaults to today, and duplicate charge codes are disallowed until set
			// otherwise.
			chargeBillBatchId.Value = batchID;
			chargeEntryType.Value = enterBy;
			chargeDate.Value = DateTime.Today.Date;
			allowDuplicates.Value = false;
		}

		/// <summary>
		/// Create a new ApplyChargeEntryHeader entity from a DataRow of a DataSet.
		/// </summary>
		/// <param name="dataRow"></param>
		public FeesApplyChargeEntryHeader(DataRow dataRow )
			: this()
		{
			// Status is set to Initialized before Populate, which here reads nothing from the row.
			Status = FeesChargeBatchEntryHeaderStatusEnum.Initialized ;
			Populate( dataRow );
		}

		#endregion

		/// <summary>
		/// Initialise entity attributes.
		/// </summary>
		public override void initialiseAttributes()
		{
			base.initialiseAttributes();
			// The header id starts at 1, the lowest value its 1 to 999999 range allows.
			chargeBillEntryHeaderId.Value = 1;
			chargeEntryType.Required = true;
			chargeBillBatchId.Required = true;
			// A new header starts as NotInitialized; only the DataRow constructor marks it
			// Initialized.
			Status = FeesChargeBatchEntryHeaderStatusEnum.NotInitialized ;
			chargeDate.Value = System.DateTime.Today.Date;
			interimCharge.Value = false;
		}

		/// <summary>
		/// This empty override stops ChargeCode.Populate from running, so no charge code fields are
		/// read from the row.
		/// </summary>
		public override void Populate( DataRow dataRow )
		{
			// charge bill entry header attribute binding not needed
		}

		#region Properties

		public int ChargeBillEntryHeaderId
		{
			get{ return chargeBillEntryHeaderId.Value; }
			set{ chargeBillEntryHeaderId.Value = value; }
		}

		/// <summary>
		/// Id of the ChargeBillBatch entry that has 
		/// generated these bills.
		/// </summary>
		public int ChargeBillBatchId
		{
			get{ return chargeBillBatchId.Value; }
			set{ chargeBillBatchId.Value = value; }
		}

		public FeesBatchEnterBy ChargeEntryType
		{
			get{ return chargeEntryType.Value as FeesBatchEnterBy; }
		}

		public bool HeaderRecordIncluded
		{
			get{ return headerRecordIncluded.Value; }
		}

		public DateTime ChargeDate
		{
			get{ return chargeDate.Value; }
			set{ chargeDate.Value = value;}
		}

		public bool AllowDuplicates
		{
			get{ return allowDuplicates.Value; }
			set{ allowDuplicates.Value = value;}
		}

		public bool InterimCharge
		{
			get{ return interimCharge.Value; }
			set{ interimCharge.Value = value;}
		}

		public bool InterimOverride
		{
			get{ return interimOverride.Value; }
			set{ interimOverride.Value = value;}
		}
		#endregion

		#region Properties - Attribute

		/// <summary>
		/// Gets charge bill entry header id
		/// </summary>
		public IntegerAttribute ChargeBillEntryHeaderIdAttribute
		{
			get{return chargeBillEntryHeaderId;}
		}
	
		public IntegerAttribute ChargeBillBatchIdAttribute
		{
			get{return chargeBillBatchId;}
		}

		public EntityAttribute ChargeEntryTypeAttribute
		{
			get{return chargeEntryType;}
		}
	
		/// <summary>
		/// Gets charge entry date
		/// </summary>
		public DateAttribute ChargeDateAttribute
		{
			get{return chargeDate;}
		}
	
		public BoolAttribute AllowDuplicatesAttribute
		{
			get{return allowDuplicates;}
		}

		public BoolAttribute InterimChargeAttribute
		{
			get{return interimCharge;}
		}

		public BoolAttribute HeaderRecordIncludedAttribute
		{
			get{return headerRecordIncluded;}
		}

		public BoolAttribute InterimOverrideAttribute
		{
			get{return interimOverride;}
		}
		#endregion Properties

	}
}
