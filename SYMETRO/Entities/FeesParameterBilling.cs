namespace SYMETRO.Entities
{
	/// <summary>
	/// This is an entity class which encapsulates a fee parameter billing record.
	/// </summary>
	public class FeesParameterBilling : IIDEntity
	{
		/// <summary>
		/// Billing Setting Id primary key field.
		/// </summary>
		public int BillSettingId
		{
			get { return this.billSettingId.Value; }
		}
		/// <summary>
		/// billing_setting_id direct access to the underlying attribute.
		/// </summary>
		public IntegerAttribute BillSettingIdAttribute
		{
			get { return this.billSettingId; }
		}
		/// <summary>
		/// The key is read-only once initialised and is only changed through ID. Its range is 1 to
		/// 999999.
		/// </summary>
		private IntegerAttribute billSettingId = new IntegerAttribute(1, 999999,  InformationDomainEnum.Mandatory);
		/// <summary>
		/// Next Bill Number cannot be decreased, if this value has been used, but can be forwarded.
		/// </summary>
		public int NextBillNumber
		{
			get { return this.nextBillNumber.Value; }
			set { this.nextBillNumber.Value = value; }
		}
		/// <summary>
		/// next_bill_number direct access to the underlying attribute.
		/// </summary>
		public IntegerAttribute NextBillNumberAttribute
		{
			get { return this.nextBillNumber; }
		}
		/// <summary>
		/// Range 1 to 999999. Once Populate sees a value other than 1, the attribute becomes
		/// read-only, and Valid rejects any value lower than the loaded one.
		/// </summary>
		private IntegerAttribute nextBillNumber = new IntegerAttribute(1,999999, InformationDomainEnum.Mandatory);
		/// <summary>
		/// Bill Stationary Setting attribute.
		/// </summary>
		public FeesParameterBillingStationarySetting BillStationery
		{
			get { return this.billStationery.Value as FeesParameterBillingStationarySetting; }
		}
		/// <summary>
		/// bill_stationery_id direct access to the underlying attribute.
		/// </summary>
		public EntityAttribute BillStationeryAttribute
		{
			get { return this.billStationery; }
		}
		/// <summary>
		/// The stationery setting is resolved against the cached stationery lookup collection. When
		/// reading, it binds by code rather than by id; see initialiseAttributes.
		/// </summary>
		private EntityAttribute billStationery = new EntityAttribute(InformationDomainEnum.Mandatory, new AbstractCollectionReference(FeesCache.GetParameterBillingStationarySettings));

		/// <summary>
		/// Additional Bill Detail Settings attribute.
		/// </summary>
		public FeesParametersAdditionalBillDetailSetting AdditionalBillSetting
		{
			get { return this.additionalBillDetail.Value as FeesParametersAdditionalBillDetailSetting; }
		}
		/// <summary>
		/// additional_bill_id direct access to the underlying attribute.
		/// </summary>
		public EntityAttribute AdditionalBillDetailAttribute
		{
			get { return this.additionalBillDetail; }
		}
		/// <summary>
		/// Initialised to the cached "NOTHING" setting, so the value is never left empty after
		/// construction.
		/// </summary>
		private EntityAttribute additionalBillDetail = new EntityAttribute(
		InformationDomainEnum.Mandatory, new AbstractCollectionReference(FeesCache.GetParametersAdditionalBillDetailSettings));

		/// <summary>
		/// Bill Sub Total Settings attribute.
		/// </summary>
		public FeesParametersBillSubTotalSetting BillSubTotalSetting
		{
			get { return this.billSubTotal.Value as FeesParametersBillSubTotalSetting; }
		}
		/// <summary>
		/// BillSubTotal direct access to the underlying attribute.
		/// </summary>
		public EntityAttribute BillSubTotalSettingAttribute
		{
			get { return this.billSubTotal; }
		}
		/// <summary>
		/// Initialised to the cached "SEP" subtotal setting.
		/// </summary>
		private EntityAttribute billSubTotal = new EntityAttribute(InformationDomainEnum.Mandatory, new AbstractCollectionReference(FeesCache.GetParameterBillingSubTotalSettings));

		/// <summary>
		/// Boolean attribute.
		/// </summary>
		public bool TransferBills
		{
			get { return this.transferBills.Value; }
		}
		/// <summary>
		/// Transfer Bills direct access to the underlying attribute.
		/// </summary>
		public BoolAttribute TransferBillsAttribute
		{
			get { return this.transferBills; }
		}
		private BoolAttribute transferBills = new BoolAttribute(InformationDomainEnum.Mandatory);


		/// <summary>
		/// Boolean attribute.
		/// </summary>
		public bool PrintReceiptDate
		{
			get { return this.printReceiptDate.Value; }
		}
		/// <summary>
		/// Print Receipt Date direct access to the underlying attribute.
		/// </summary>
		public BoolAttribute PrintReceiptDateAttribute
		{
			get { return this.printReceiptDate; }
		}
		private BoolAttribute printReceiptDate = new BoolAttribute(InformationDomainEnum.Mandatory);
		/// <summary>
		/// Boolean attribute.
		/// </summary>
		public bool PrintChargeDate
		{
			get { return this.printChargeDate.Value; }
			set { this.printChargeDate.Value = value; }
		}
		/// <summary>
		/// Print Charge Date direct access to the underlying attribute.
		/// </summary>
		public BoolAttribute PrintChargeDateAttribute
		{
			get { return this.printChargeDate; }
		}
		private BoolAttribute printChargeDate = new BoolAttribute(InformationDomainEnum.Mandatory);
		/// <summary>
		/// A flag indicating whether bills are annual.
		/// </summary>
		public bool AnnualBills
		{
			get { return this.annualBills.Value; }
			set { this.annualBills.Value = value; }
		}
		/// <summary>
		/// Annual Bills direct access to the underlying attribute.
		/// </summary>
		public BoolAttribute AnnualBillsAttribute
		{
			get { return this.annualBills; }
		}
		private BoolAttribute annualBills = new BoolAttribute(InformationDomainEnum.Mandatory);
		/// <summary>
		/// Is Giro the auto increment?
		/// </summary>
		public bool IncrementalGiroNo
		{
			get { return this.incrementalGiroNo.Value; }
			set { this.incrementalGiroNo.Value = value; }
		}
		/// <summary>
		/// incremental_giro_no direct access to the underlying attribute.
		/// </summary>
		public BoolAttribute IncrementalGiroNoAttribute
		{
			get { return this.incrementalGiroNo; }
		}
		private BoolAttribute incrementalGiroNo = new BoolAttribute(InformationDomainEnum.Mandatory);
		/// <summary>
		/// Next Giro Number cannot be decreased, only forwarded.
		/// </summary>
		public double NextGiroNumber
		{
			get { return this.nextGiroNo.Value; }
			set { this.nextGiroNo.Value = value; }
		}
		/// <summary>
		/// next_giro_no direct access to the underlying attribute.
		/// </summary>
		public DoubleAttribute NextGiroNoAttribute
		{
			get { return this.nextGiroNo; }
		}
		/// <summary>
		/// Held as a double so the range can reach 999999999, which is beyond the 999999 limit of
		/// the integer counters. Populate makes it read-only once its value is not 1.0, and Valid
		/// rejects a decrease.
		/// </summary>
		private DoubleAttribute nextGiroNo = new DoubleAttribute(1, 999999999, InformationDomainEnum.Mandatory);
		/// <summary>
		/// String attribute.
		/// </summary>
		public string TextFeesTotal
		{
			get { return this.textFeesTotal.Value; }
			set { this.textFeesTotal.Value = value; }
		}
		/// <summary>
		/// Text Fees Total direct access to the underlying attribute.
		/// </summary>
		public StringAttribute TextFeesTotalAttribute
		{
			get { return this.textFeesTotal; }
		}
		/// <summary>
		/// Each caption allows from 0 to 100 characters, so an empty caption passes the length
		/// check. initialiseAttributes supplies the default wording.
		/// </summary>
		private StringAttribute textFeesTotal = new StringAttribute(0, 100, InformationDomainEnum.Mandatory);
		/// <summary>
		/// String attribute.
		/// </summary>
		public string TextCreditTotal
		{
			get { return this.textCreditTotal.Value; }
			set { this.textCreditTotal.Value = value; }
		}
		/// <summary>
		/// Text Credit Total direct access to the underlying attribute.
		/// </summary>
		public StringAttribute TextCreditTotalAttribute
		{
			get { return this.textCreditTotal; }
		}
		private StringAttribute textCreditTotal = new StringAttribute(0, 100, InformationDomainEnum.Mandatory);
		/// <summary>
		/// String attribute.
		/// </summary>
		public string TextFeesCreditTotal
		{
			get { return this.textFeesCreditTotal.Value; }
			set { this.textFeesCreditTotal.Value = value; }
		}
		/// <summary>
		/// Text Fees Credit Total direct access to the underlying attribute.
		/// </summary>
		public StringAttribute TextFeesCreditTotalAttribute
		{
			get { return this.textFeesCreditTotal; }
		}
		private StringAttribute textFeesCreditTotal = new StringAttribute(0, 100, InformationDomainEnum.Mandatory);
		/// <summary>
		/// String attribute.
		/// </summary>
		public string TextExtrasCreditTotal
		{
			get { return this.textExtrasCreditTotal.Value; }
			set { this.textExtrasCreditTotal.Value = value; }
		}
		/// <summary>
		/// Text Extras Credit Total direct access to the underlying attribute.
		/// </summary>
		public StringAttribute TextExtraCreditTotalAttribute
		{
			get { return this.textExtrasCreditTotal; }
		}
		private StringAttribute textExtrasCreditTotal = new StringAttribute(0, 100, InformationDomainEnum.Mandatory);
		/// <summary>
		/// String attribute.
		/// </summary>
		public string TextCExtrasTotal
		{
			get { return this.textCExtrasTotal.Value; }
			set { this.textCExtrasTotal.Value = value; }
		}
		/// <summary>
		/// Text CExtras Total direct access to the underlying attribute.
		/// </summary>
		public StringAttribute TextCExtraTotalAttribute
		{
			get { return this.textCExtrasTotal; }
		}
		private StringAttribute textCExtrasTotal = new StringAttribute(0, 100, InformationDomainEnum.Mandatory);
		/// <summary>
		/// String attribute.
		/// </summary>
		public string TextExtrasTotal
		{
			get { return this.textExtrasTotal.Value; }
			set { this.textExtrasTotal.Value = value; }
		}
		/// <summary>
		/// Text Extras Total direct access to the underlying attribute.
		/// </summary>
		public StringAttribute TextExtrasTotalAttribute
		{
			get { return this.textExtrasTotal; }
		}
		private StringAttribute textExtrasTotal = new StringAttribute(0, 100, InformationDomainEnum.Mandatory);
		/// <summary>
		/// String attribute.
		/// </summary>
		public string TextOpenBalTotal
		{
			get { return this.textOpenBalTotal.Value; }
			set { this.textOpenBalTotal.Value = value; }
		}
		/// <summary>
		/// Text Open Bal Total direct access to the underlying attribute.
		/// </summary>
		public StringAttribute TextOpenBalTotalAttribute
		{
			get { return this.textOpenBalTotal; }
		}
		private StringAttribute textOpenBalTotal = new StringAttribute(0, 100, InformationDomainEnum.Mandatory);
		/// <summary>
		/// Boolean attribute.
		/// </summary>
		public bool PrintIncome
		{
			get { return this.printIncome.Value; }
			set { this.printIncome.Value = value; }
		}
		/// <summary>
		/// Print Income direct access to the underlying attribute.
		/// </summary>
		public BoolAttribute PrintIncomeAttribute
		{
			get { return this.printIncome; }
		}
		private BoolAttribute printIncome = new BoolAttribute(InformationDomainEnum.Mandatory);
		/// <summary>
		/// Boolean attribute.
		/// </summary>
		public bool PostFeesSummary
		{
			get { return this.postFeesSummary.Value; }
			set { this.postFeesSummary.Value = value; }
		}
		/// <summary>
		/// Post Fees Summary direct access to the underlying attribute.
		/// </summary>
		public BoolAttribute PostFeesSummaryAttribute
		{
			get { return this.postFeesSummary; }
		}
		private BoolAttribute postFeesSummary = new BoolAttribute(InformationDomainEnum.Mandatory);
		/// <summary>
		/// Boolean attribute.
		/// </summary>
		public bool PostExtrasSummary
		{
			get { return this.postExtrasSummary.Value; }
			set { this.postExtrasSummary.Value = value; }
		}
		/// <summary>
		/// Post Extras Summary direct access to the underlying attribute.
		/// </summary>
		public BoolAttribute PostExtrasSummaryAttribute
		{
			get { return this.postExtrasSummary; }
		}
		private BoolAttribute postExtrasSummary = new BoolAttribute(InformationDomainEnum.Mandatory);
		/// <summary>
		/// Boolean attribute.
		/// </summary>
		public bool PostCreditSummary
		{
			get { return this.postCreditSummary.Value; }
			set { this.postCreditSummary.Value = value; }
		}
		/// <summary>
		/// Post Credit Summary direct access to the underlying attribute.
		/// </summary>
		public BoolAttribute PostCreditSummaryAttribute
		{
			get { return this.postCreditSummary; }
		}
		private BoolAttribute postCreditSummary = new BoolAttribute(InformationDomainEnum.Mandatory);
		/// <summary>
		/// Boolean attribute.
		/// </summary>
		public bool PostCreditExtraSummary
		{
			get { return this.postCreditExtraSummary.Value; }
			set { this.postCreditExtraSummary.Value = value; }
		}
		/// <summary>
		/// Post Credit Extra Summary direct access to the underlying attribute.
		/// </summary>
		public BoolAttribute PostCreditExtraSummaryAttribute
		{
			get { return this.postCreditExtraSummary; }
		}
		private BoolAttribute postCreditExtraSummary = new BoolAttribute(InformationDomainEnum.Mandatory);
		/// <summary>
		/// Transfer bill on printing?.
		/// </summary>
		public bool TransferOnPrinting
		{
			get { return this.transferOnPrinting.Value; }
			set { this.transferOnPrinting.Value = value; }
		}
		/// <summary>
		/// Transfer On Printing direct access to the underlying attribute.
		/// </summary>
		public BoolAttribute TransferOnPrintingAttribute
		{
			get { return this.transferOnPrinting; }
		}

		private BoolAttribute transferOnPrinting = new BoolAttribute(InformationDomainEnum.Mandatory);
		/// <summary>
		/// Max no of Bill Details that can be shown in a Bill/Invoice.
		/// </summary>
		public int BillLinesNumber
		{
			get { return this.billLinesNumber.Value; }
		}
		/// <summary>
		/// Bill lines No direct access to the underlying attribute.
		/// </summary>
		public IntegerAttribute BillLinesNumberAttribute
		{
			get { return this.billLinesNumber; }
		}
		/// <summary>
		/// Range 2 to 99. The default of 2 is the lowest value allowed.
		/// </summary>
		private IntegerAttribute billLinesNumber = new IntegerAttribute(2, 99, InformationDomainEnum.Mandatory);

		/// <summary>
		/// Use Template V2?
		/// </summary>
		public bool UseTemplateV2
		{
			get { return this.useTemplateV2.Value; }
		}
		/// <summary>
		/// UseTemplateV2 direct access to the underlying attribute.
		/// </summary>
		public BoolAttribute UseTemplateV2Attribute
		{
			get { return this.useTemplateV2; }
		}
		BoolAttribute useTemplateV2 = new BoolAttribute(InformationDomainEnum.Mandatory);

		public int PrintBatchSize
		{
			get { return this.printBatchSize.Value; }
		}
		public IntegerAttribute PrintBatchSizeAttribute
		{
			get { return this.printBatchSize; }
		}
		/// <summary>
		/// Range 1 to 999999. No default is set in initialiseAttributes, so the value comes only
		/// from the row.
		/// </summary>
		IntegerAttribute printBatchSize = new IntegerAttribute(1, 999999, InformationDomainEnum.Mandatory);

		/// <summary>
		/// default_to_interim
		/// </summary>
		public bool DefaultToInterim
		{
			get { return this.defaultToInterim.Value; }
			set { this.defaultToInterim.Value = value; }
		}
		/// <summary>
		/// Attribute
		/// </summary>
		public BoolAttribute DefaultToInterimAttribute
		{
			get { return this.defaultToInterim; }
		}
		BoolAttribute defaultToInterim = new BoolAttribute(InformationDomainEnum.Mandatory);

		/// <summary>
		/// passwordProtectPdfDocuments
		/// </summary>
		public bool PasswordProtectPdfDocuments
		{
			get { return this.passwordProtectPdfDocuments.Value; }
		}
		/// <summary>
		/// Attribute
		/// </summary>
		public BoolAttribute PasswordProtectPdfDocumentsAttribute
		{
			get { return this.passwordProtectPdfDocuments; }
		}
		BoolAttribute passwordProtectPdfDocuments = new BoolAttribute(InformationDomainEnum.Mandatory);

		/// <summary>
		/// Constructor with no arguments.
		/// </summary>
		public FeesParameterBilling()
		{
			// Sets flags and defaults so that a new, unsaved record already holds valid lookups
			// and captions.
			this.initialiseAttributes();
		}

		/// <summary>This method initialises all the attributes.</summary>
		public void initialiseAttributes()
		{
			// set the mandatory flags
			this.billSettingId.ReadOnly = true;
			this.nextBillNumber.Required = true;
			this.billStationery.Required = true;
			this.additionalBillDetail.Required = false;
			this.billSubTotal.Required = false;
			this.transferOnPrinting.Required = true;
			this.printReceiptDate.Required = false;
			this.printChargeDate.Required = false;
			this.printIncome.Required = true;
			this.annualBills.Required = true;
			this.incrementalGiroNo.Required = true;
			this.postCreditSummary.Required = true;
			this.postExtrasSummary.Required = true;
			this.postFeesSummary.Required = true;
			this.postCreditExtraSummary.Required = true;
			this.nextGiroNo.Required = true;
			this.billLinesNumber.Required = true;

			// set the defaults
			this.nextBillNumber.Value = 1;
			this.incrementalGiroNo.Value = false;
			this.nextGiroNo.Value = 1;
			// Lookups are taken by code from FeesCache. If a code is absent, the "as" cast leaves
			// the attribute without an entity rather than throwing.
			this.additionalBillDetail.Value = FeesCache.AdditionalBillSettings.ItemByCode("NOTHING") as FeesParametersAdditionalBillDetailSetting;
			this.billSubTotal.Value = FeesCache.BillSubTotalSettings.ItemByCode("SEP") as FeesParametersBillSubTotalSetting;
			this.printChargeDate.Value = false;
			this.printIncome.Value = false;
			this.printReceiptDate.Value = false;
			this.annualBills.Required = false;
			this.transferOnPrinting.Value = false;
			postCreditSummary.Value = true;
			postExtrasSummary.Value = true;
			postFeesSummary.Value = true;
			postCreditExtraSummary.Value = true;
			this.textCreditTotal.Value = "Total Credits";
			this.textFeesTotal.Value = "Total Fees";
			this.textExtrasTotal.Value = "Total Extras";
			this.textCExtrasTotal.Value = "Total Credit Extras";
			this.textFeesCreditTotal.Value = "Fees and Credit Total";
			this.textExtrasCreditTotal.Value = "Extras and Credit Extras Total";
			this.textOpenBalTotal.Value = "Total Balance B/F";
			this.billLinesNumber.Value = 2;
			// The binding type must be set before Populate runs so that bill_stationery_id is read
			// as a code.
			this.billStationery.TypeOfBindingUsedWhenReading = EntityAttribute.enumEntityAttributeBinding.Code;
			this.billStationery.Value = FeesCache.GetParameterBillingStationarySettings().ItemByCode("REMITT") as FeesParameterBillingStationarySetting;
		}

		/// <summary>
		/// This is a constructor, that accepts one parameter.
		/// A data row, which should contains a row for a fee parameter billing record of data.
		/// </summary>
		/// <param name="dataRow">A data row to populate this entity.</param>
		public FeesParameterBilling(System.Data.DataRow dataRow)
		{
			// Defaults come first, so any column that the binding leaves unset keeps its default
			// value.
			this.initialiseAttributes();
			this.Populate(dataRow);
		}
		/// <summary>
		/// This method populates the entity from a data row.
		/// </summary>
		/// <param name="dataRow">The datarow which conains all the database fields for a fee parameter billing record, that is used to populate the entity.</param>
		public void Populate(System.Data.DataRow dataRow)
		{
			// All columns are bound before the read-only decisions below, because those decisions
			// test the loaded counter values.
			SqlBinding.BindAttribute(dataRow, "billing_setting_id", this.billSettingId);
			SqlBinding.BindAttribute(dataRow, "bill_stationery_id", this.billStationery);
			SqlBinding.BindAttribute(dataRow, "additional_bill_id", this.additionalBillDetail);
			SqlBinding.BindAttribute(dataRow, "bill_sub_total_id", this.billSubTotal);
			SqlBinding.BindAttribute(dataRow, "print_receipt_date", this.printReceiptDate);
			SqlBinding.BindAttribute(dataRow, "annual_bills", this.annualBills);
			SqlBinding.BindAttribute(dataRow, "print_charge_date", this.printChargeDate);
			SqlBinding.BindAttribute(dataRow, "incremental_giro_no", this.incrementalGiroNo);
			SqlBinding.BindAttribute(dataRow, "next_giro_no", this.nextGiroNo);
			SqlBinding.BindAttribute(dataRow, "text_fees_total", this.textFeesTotal);
			SqlBinding.BindAttribute(dataRow, "text_extras_total", this.textExtrasTotal);
			SqlBinding.BindAttribute(dataRow, "text_credit_total", this.textCreditTotal);
			SqlBinding.BindAttribute(dataRow, "text_fees_credit_total", this.textFeesCreditTotal);
			SqlBinding.BindAttribute(dataRow, "text_extras_credit_total", this.textExtrasCreditTotal);
			SqlBinding.BindAttribute(dataRow, "text_cextras_total", this.textCExtrasTotal);
			SqlBinding.BindAttribute(dataRow, "text_open_bal_total", this.textOpenBalTotal);
			SqlBinding.BindAttribute(dataRow, "print_income", this.printIncome);
			SqlBinding.BindAttribute(dataRow, "post_fees_summary", this.postFeesSummary);
			SqlBinding.BindAttribute(dataRow, "post_credits_summary", this.postCreditSummary);
			SqlBinding.BindAttribute(dataRow, "post_extras_summary", this.postExtrasSummary);
			SqlBinding.BindAttribute(dataRow, "post_creditextras_summary", this.postCreditExtraSummary);
			SqlBinding.BindAttribute(dataRow, "transfer_on_printing", this.transferOnPrinting);
			SqlBinding.BindAttribute(dataRow, "next_bill_number", this.nextBillNumber);
			SqlBinding.BindAttribute(dataRow, "bill_lines_number", this.billLinesNumber);
			SqlBinding.BindAttribute(dataRow, "use_template_v2", this.useTemplateV2);
            SqlBinding.BindAttribute(dataRow, "print_batch_size", this.printBatchSize);
			SqlBinding.BindAttribute(dataRow, "default_to_interim", this.defaultToInterim);
			SqlBinding.BindAttribute(dataRow, "password_protect_pdf_documents", this.passwordProtectPdfDocuments);

			// domain enforcing
			if (this.nextBillNumber.IsNull == true || this.nextBillNumber.Value == 1)
			{
				this.nextBillNumber.ReadOnly = false;
			}
			else
			{
				this.nextBillNumber.ReadOnly = true;
			}
			// Same rule as the bill counter, compared as a double against 1.0.
			if (nextGiroNo.IsNull == true || nextGiroNo.Value == 1.0)
			{
				this.nextGiroNo.ReadOnly = false;
			}
			else
			{
				this.nextGiroNo.ReadOnly = true;
			}
			// Runs last so the values just loaded, not the defaults, form the unchanged baseline
			// that Changed and the Previous values refer to.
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
		/// Errors are returned in the form of the strongly typed collection of ValidationErrors,
		/// which is passed as a parameter.
		/// </summary>
		/// <param name="Errors">A collection of ValidationErrors, where the results of the validation are returned.</param>
		/// <returns>True if all attributes were valid</returns>
		public bool Valid(ValidationErrors Errors)
		{
			bool isvalid = true;
			// The generic attribute checks decide the starting result. The counter checks below
			// can only turn it false, never true.
			isvalid = AbstractAttribute.Valid(this, Errors);

			// passed as OK,  now do any unique validation
			if (!nextGiroNo.PreviousIsNull)
			{
				if (nextGiroNo.Value < nextGiroNo.PreviousValue)
				{
					isvalid = false;

					string lErrorMessage = "Next Giro Number cannot be less than the current value.";

					// The error is added without an attribute name, so it is reported against the
					// record as a whole.
					Errors.Add(new ValidationError(lErrorMessage, "", null));
				}
			}
			if (!nextBillNumber.PreviousIsNull)
			{
				if (nextBillNumber.Value < nextBillNumber.PreviousValue)
				{
					isvalid = false;

					string lErrorMessage = "Next Bill Number cannot be less than the current value.";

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
		/// Returns the BillStationary description because the entity has no description.
		/// </summary>
		public string Description
		{
			get
			{
				// Returns the stationery lookup's description, so the stationery setting must be
				// set before this is read.
				return this.billStationery.Value.Description;
			}
		}
		/// <summary>
		/// ID is the same as Billing Setting Id primary key field.
		/// </summary>
		public int ID
		{
			get
			{
				return this.billSettingId.Value;
			}
			set
			{
				this.billSettingId.Value = value;
			}
		}

		/// <summary>
		/// This method builds the DatabaseXMLParameter object from this entity object.
		/// The resulting XML will be in the format below, when using the result of GetSaveXMLColumnNames()
		/// as the XML Attribute names to populate the stored procedures "column_name" parameter,
		/// which is of type XML.
		/// 
		/// <column
		///		name = "billing_setting_id"
		///		bill_stationery_id = "1"
		/// />
		/// </summary>
		/// <param name="xmlParameter">The object for which XML will be built.</param>
		public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
		{
			// The position of each value must match the same position in GetSaveXMLColumnNames,
			// because the two lists are paired by index. Changing the order of either list without
			// the other writes values into the wrong columns. Booleans are sent as 1 or 0.
			// Captions are sent as plain strings. The stationery setting is sent as its entity ID.
			xmlParameter.AppendData(
				this.BillSettingIdAttribute,
				this.BillStationeryAttribute.Value.ID,
				this.AdditionalBillDetailAttribute,
				this.BillSubTotalSettingAttribute,
				this.PrintReceiptDate ? 1 : 0,
				this.AnnualBills ? 1 : 0,
				this.PrintChargeDate ? 1 : 0,
				this.IncrementalGiroNo ? 1 : 0,
				this.NextGiroNoAttribute,
				this.TextFeesTotal,
				this.TextExtrasTotal,
				this.TextCreditTotal,
				this.TextOpenBalTotal,
				this.PrintIncome ? 1 : 0,
				this.PostFeesSummary ? 1 : 0,
				this.PostCreditSummary ? 1 : 0,
				this.PostExtrasSummary ? 1 : 0,
				this.TransferOnPrinting ? 1 : 0,
				this.NextBillNumber,
				this.BillLinesNumber,
				this.TextFeesCreditTotal,
				this.PostCreditExtraSummary ? 1 : 0,
				this.TextCExtrasTotal,
				this.TextExtrasCreditTotal,
				this.UseTemplateV2 ? 1 : 0,
				this.DefaultToInterim ? 1 : 0,
				this.PasswordProtectPdfDocuments ? 1 : 0
				);
		}
		/// <summary>
		/// This method returns the Column Names as a string array to be used
		/// to call the stored procedure (XML Attribute Names).
		/// </summary>
		/// <returns>An string array of XML column names to be used.</returns>
		public static string[] GetSaveXMLColumnNames()
		{
			// The order here must match BuildSaveXML exactly, one name per value, 27 in total.
			return new string[]
				{
					"billing_setting_id",
					"bill_stationery_id",
					"additional_bill_id",
					"bill_sub_total_id",
					"print_receipt_date",
					"annual_bills",
					"print_charge_date",
					"incremental_giro_no",
					"next_giro_no",
					"text_fees_total",
					"text_extras_total",
					"text_credit_total",
					"text_open_bal_total",
					"print_income",
					"post_fees_summary",
					"post_credits_summary",
					"post_extras_summary",
					"transfer_on_printing",
					"next_bill_number",
					"bill_lines_number",
					"text_fees_credit_total",
					"post_creditextras_summary",
					"text_cextras_total",
					"text_extras_credit_total",
					"use_template_v2",
					"default_to_interim",
					"password_protect_pdf_documents"
				};
		}
	}
}
