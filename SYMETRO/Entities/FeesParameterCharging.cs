namespace SYMETRO.Entities
{
	/// <summary>
	/// This is an entity class which encapsulates a fee parameter charging record.
	/// </summary>
	public class FeesParameterCharging : IIDEntity
	{

		/// <summary>
		/// Charging Setting Id primary key field.
		/// </summary>
		public int ChargingSettingId
		{
			get { return this.chargingSettingId.Value; }
		}
		/// <summary>
		/// charging_setting_id direct access to the underlying attribute.
		/// </summary>
		public IntegerAttribute ChargingSettingIdAttribute
		{
			get { return this.chargingSettingId; }
		}
		private IntegerAttribute chargingSettingId = new IntegerAttribute(1, 999999, InformationDomainEnum.Mandatory);



		/// <summary>
		/// Charge Processing Setting attribute.
		/// </summary>
		public FeesParametersChargeProcessingSetting ChargeProcessing
		{
			get { return this.chargeProcessing.Value as FeesParametersChargeProcessingSetting; }
		}
		/// <summary>
		/// Charge Processing direct access to the underlying attribute.
		/// </summary>
		public EntityAttribute ChargeProcessingAttribute
		{
			get { return this.chargeProcessing; }
		}
		/// <summary>
		/// Defaults to the cached "SEP" charge processing setting.
		/// </summary>
		private EntityAttribute chargeProcessing = new EntityAttribute(InformationDomainEnum.Mandatory, new AbstractCollectionReference(FeesCache.GetChargeProcessings));



		/// <summary>
		/// Charge Reference Setting attribute.
		/// </summary>
		public FeesParametersChargeReferenceSetting ChargeReference
		{
			get { return this.chargeReference.Value as FeesParametersChargeReferenceSetting; }
		}
		/// <summary>
		/// Charge Reference direct access to the underlying attribute.
		/// </summary>
		public EntityAttribute ChargeReferenceAttribute
		{
			get { return this.chargeReference; }
		}
		/// <summary>
		/// Required, but initialiseAttributes sets no default, so a new record must have this
		/// chosen before Valid succeeds.
		/// </summary>
		private EntityAttribute chargeReference = new EntityAttribute(InformationDomainEnum.Mandatory, new AbstractCollectionReference(FeesCache.GetChargeReferences));


		/// <summary>
		/// A flag indicating whether the Summary Page is to be included in the change batch report or not.
		/// </summary>
		public bool OmitChargeBatchReport
		{
			get { return this.omitChargeBatchReport.Value; }
			set { this.omitChargeBatchReport.Value = value; }
		}
		/// <summary>
		/// Omit Charge Batch Report direct access to the underlying attribute.
		/// </summary>
		public BoolAttribute OmitChargeBatchReportAttribute
		{
			get { return this.omitChargeBatchReport; }
		}
		private BoolAttribute omitChargeBatchReport = new BoolAttribute(InformationDomainEnum.Mandatory);


		/// <summary>
		/// A flag indicating whether the bill is Interim or not.
		/// </summary>
		public bool InterimBill
		{
			get { return this.interimBill.Value; }
			set { this.interimBill.Value = value; }
		}
		/// <summary>
		/// Interim Bill direct access to the underlying attribute.
		/// </summary>
		public BoolAttribute InterimBillAttribute
		{
			get { return this.interimBill; }
		}
		private BoolAttribute interimBill = new BoolAttribute(InformationDomainEnum.Mandatory);

		/// <summary>
		/// The next batch number to use when a batch is created.
		/// </summary>
		public int NextBatchNumber
		{
			get { return this.nextBatchNumber.Value; }
			set { this.nextBatchNumber.Value = value; }
		}
		/// <summary>
		/// next_batch_number direct access to the underlying attribute.
		/// </summary>
		public IntegerAttribute NextBatchNumberAttribute
		{
			get { return this.nextBatchNumber; }
		}
		/// <summary>
		/// Range 1 to 999999, default 1. It is locked by Populate whenever the row reports that a
		/// batch is present.
		/// </summary>
		private IntegerAttribute nextBatchNumber = new IntegerAttribute(1,999999, InformationDomainEnum.Mandatory);

		/// <summary>
		/// Indicates if a batch has been authorised
		/// </summary>
		public bool Authorised
		{
			get { return this.authorised.Value; }
			set { this.authorised.Value = value; }
		}
		/// <summary>
		/// authorised direct access to the underlying attribute.
		/// </summary>
		public BoolAttribute AuthorisedAttribute
		{
			get { return this.authorised; }
		}
		private BoolAttribute authorised = new BoolAttribute(InformationDomainEnum.Mandatory);

		/// <summary>
		/// This attribute represents the number of tiem that interim charges have been applied
		/// </summary>
		public IntegerAttribute InterimChargesAppliedAttribute
		{
			get { return this.interim_charges_applied; }
		}
		/// <summary>
		/// A count from 0 to 999999. It is only loaded when the row carries its column and is not
		/// included in the save columns.
		/// </summary>
		private IntegerAttribute interim_charges_applied = new IntegerAttribute(0,999999, InformationDomainEnum.Mandatory);

		/// <summary>
		/// This attribute represents the number of interim codes that are active.
		/// </summary>
		public IntegerAttribute InterimCodesActiveAttribute
		{
			get { return this.interim_codes_active; }
		}
		/// <summary>
		/// Bound under the same condition as the interim charges count, and not saved.
		/// </summary>
		private IntegerAttribute interim_codes_active = new IntegerAttribute(0,999999, InformationDomainEnum.Mandatory);

		/// <summary>
		/// This attribute represents whether bill transfer has been fixed for the charging period
		/// </summary>
		public bool TransferBillsPeriodFixed
		{
			get { return this.transferBillsPeriodFixed.Value; }
			set { this.transferBillsPeriodFixed.Value = value; }
		}

		/// <summary>
		/// transfer_bills_period_fixed direct access to the underlying attribute.
		/// </summary>
		public BoolAttribute TransferBillsPeriodFixedAttribute
		{
			get { return this.transferBillsPeriodFixed; }
		}
		private BoolAttribute transferBillsPeriodFixed = new BoolAttribute(InformationDomainEnum.Mandatory);

		/// <summary>
		/// Constructor with no arguments.
		/// </summary>
		public FeesParameterCharging()
		{
			this.initialiseAttributes();
		}

		/// <summary>This method initialises all the attributes.</summary>
		public void initialiseAttributes()
		{
		// set the mandatory flags
			this.chargingSettingId.ReadOnly=true;
			this.chargeProcessing.Required=true;
			this.chargeReference.Required=true;
			this.nextBatchNumber.Required=true;
			this.omitChargeBatchReport.Required=true;
			this.interimBill.Required=true;
			// set the defaults
			this.authorised.Value = false;
			this.chargeProcessing.Value = FeesCache.ChargeProcessings.ItemByCode("SEP") as FeesParametersChargeProcessingSetting;
			this.nextBatchNumber.Value = 1;
			this.interimBill.Value=false;
		}


		/// <summary>
		/// This is a constructor, that accepts one parameter.
		/// A data row, which should contains a row for a charging batch record of data.
		/// </summary>
		/// <param name="dataRow">A data row to populate this entity.</param>
		public FeesParameterCharging(System.Data.DataRow dataRow)
		{
			// Defaults come first, so any column left unset by the row keeps its default value.
			this.initialiseAttributes();
			this.Populate(dataRow);
		}
		/// <summary>
		/// This method populates the entity from a data row.
		/// </summary>
		/// <param name="dataRow">The datarow which conains all the database fields for a charging batch record, that is used to populate the entity.</param>
		public void Populate(System.Data.DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "charging_setting_id", this.ChargingSettingIdAttribute);
			SqlBinding.BindAttribute(dataRow, "charge_processing_id", this.ChargeProcessingAttribute);
			SqlBinding.BindAttribute(dataRow, "charge_reference_id", this.ChargeReferenceAttribute);
			SqlBinding.BindAttribute(dataRow, "omit_charge_batch_report", this.OmitChargeBatchReportAttribute);
			SqlBinding.BindAttribute(dataRow, "interim_bill", this.InterimBillAttribute);
			SqlBinding.BindAttribute(dataRow, "next_batch_number", this.NextBatchNumberAttribute);
			SqlBinding.BindAttribute(dataRow, "authorised", this.AuthorisedAttribute);
			// Is_Batch_Present is cast directly to bool, so a DBNull value in the column would
			// make the cast throw. When a batch exists, the next batch number becomes read-only.
			if (dataRow != null && dataRow["Is_Batch_Present"] != null)
			{	
				this.nextBatchNumber.ReadOnly = (bool)dataRow["Is_Batch_Present"];
			}
			// Both columns must be present before either is bound, because some result sets that
			// load this entity do not include them.
			if (dataRow.Table.Columns.Contains("interim_charges_applied") && dataRow.Table.Columns.Contains("interim_codes_active"))
			{
				SqlBinding.BindAttribute(dataRow, "interim_charges_applied", this.InterimChargesAppliedAttribute);
				SqlBinding.BindAttribute(dataRow, "interim_codes_active", this.InterimCodesActiveAttribute);
			}
			SqlBinding.BindAttribute(dataRow, "transfer_bills_period_fixed", this.transferBillsPeriodFixed);

			// Called after every binding, so the loaded row becomes the baseline that Changed and
			// the decrease check compare against.
			this.ClearChangeFlags();
		}
		/// <summary>
		/// This method clears all the change flags of the attributes belonging to this entity.
		/// </summary>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
		/// <summary>
		/// This method validates all of the attributes of this entity.
		/// </summary>
		/// <returns>True if all attributes were valid</returns>
		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}
		/// <summary>
		/// This method validates all of the attributes of this entity.
		/// Errors are returned in the form of the strongly typed collection of ValidationErrors,
		/// which is passed as a parameter.
		/// </summary>
		/// <param name="Errors">A collection of ValidationErrors, where the results of the validation are returned.</param>
		/// <returns>True if all attributes were valid</returns>
		public bool Valid(ValidationErrors Errors)
		{
			bool isvalid = true;
			isvalid = AbstractAttribute.Valid(this, Errors);

			// passed as OK,  now do any unique validation
			if (!nextBatchNumber.PreviousIsNull)
			{
				if (nextBatchNumber.Value < nextBatchNumber.PreviousValue)
				{
					isvalid = false;

					string lErrorMessage = "Next Charging Batch Number cannot be less than the current value.";

					Errors.Add(new ValidationError(lErrorMessage, "", null));
				}
			}
			return isvalid;

		}
		/// <summary>
		/// This method checks if the change flags are changed for any of the attributes of this entity.
		/// </summary>
		/// <returns>True if any of the change flags are changed for all of the attributes.</returns>
		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}
		/// <summary>
		/// Undo all the changes within the attributes of this records.
		/// </summary>
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}
		/// <summary>
		/// Returns the Charge Processing description because the entity has no description.
		/// </summary>
		public string Description
		{
			get
			{
				// Returns the charge processing lookup's description, so a charge processing
				// setting must be set before this is read.
				return this.chargeProcessing.Value.Description;
			}
		}
		/// <summary>
		/// ID is the same as Charging Setting Id primary key field. 
		/// </summary>
		public int ID
		{
			get
			{
				return this.chargingSettingId.Value;
			}
			set
			{
				this.chargingSettingId.Value = value;
			}
		}

		/// <summary>
		/// This method builds the DatabaseXMLParameter object from this entity object.
		/// The resulting XML will be in the format below, when using the result of GetSaveXMLColumnNames()
		/// as the XML Attribute names to populate the stored procedures "column_name" parameter,
		/// which is of type XML.
		/// 
		/// <column
		///		name = "charging_setting_id"
		///		charge_processing_id = "1"
		/// />
		/// </summary>
		/// <param name="xmlParameter">The object for which XML will be built.</param>
		public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
		{
			// The value order must match GetSaveXMLColumnNames position by position. Booleans are
			// sent as 1 or 0.
			xmlParameter.AppendData(
				this.ChargingSettingIdAttribute,
				this.ChargeProcessingAttribute,
				this.ChargeReferenceAttribute,
				this.OmitChargeBatchReport?1:0,
				this.InterimBill?1:0,
				this.NextBatchNumberAttribute,
				this.Authorised?1:0,
				this.TransferBillsPeriodFixed?1:0
				);
		}
		/// <summary>
		/// This method returns the Column Names as a string array to be used
		/// to call the stored procedure (XML Attribute Names).
		/// </summary>
		/// <returns>An string array of XML column names to be used.</returns>
		public static string[] GetSaveXMLColumnNames()
		{
			// There are eight names, paired by index with the values in BuildSaveXML.
			return new string[]
				{
					"charging_setting_id",
					"charge_processing_id",
					"charge_reference_id",
					"omit_charge_batch_report",
					"interim_bill",
					"next_batch_number",
					"authorised",
					"transfer_bills_period_fixed"
				};
		}
	}
}
