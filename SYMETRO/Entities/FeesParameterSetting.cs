/*
 * Holds the single row of general fees parameters as attribute objects, each with its own range,
 * read-only, required and change-tracking state. Construction runs initialiseAttributes for
 * defaults, then SetTerms to copy up to four billing-term descriptions from FeesCache, and, given
 * a DataRow, Populate to overwrite the bound columns and clear change flags. Validation, change
 * detection and undo are handed to AbstractAttribute, which works over this object's attributes.
 * BuildSaveXML and GetSaveXMLColumnNames together describe the values sent when the settings are
 * saved.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
    public class FeesParameterSetting: IIDEntity
    {
        /// <summary>
        /// Identifier limited to 1..999999; initialiseAttributes makes it read-only, and it is also
        /// exposed as ID.
        /// </summary>
        private IntegerAttribute feesSettingId  =  new IntegerAttribute(1, 999999, InformationDomainEnum.SYMETRO);
        /// <summary>
        /// Term descriptions of 1 to 15 characters, filled by SetTerms from the cached billing
        /// terms rather than from the data row.
        /// </summary>
        private StringAttribute currentTerm  =  new StringAttribute(1, 15, InformationDomainEnum.SYMETRO);
		private StringAttribute previousTerm  =  new StringAttribute(1, 15, InformationDomainEnum.SYMETRO);
		private StringAttribute previousTerm2  =  new StringAttribute(1, 15, InformationDomainEnum.SYMETRO);
		private StringAttribute previousTerm3  =  new StringAttribute(1, 15, InformationDomainEnum.SYMETRO);
		/// <summary>
		/// Lookup attributes resolve their values against the FeesCache list handed to
		/// AbstractCollectionReference.
		/// </summary>
		private EntityAttribute pupilNameOnBill =
            new EntityAttribute(InformationDomainEnum.SYMETRO,
            new AbstractCollectionReference(FeesCache.GetParametersPupilNameSettings));
		
		private BoolAttribute vatApplied 
		    = new BoolAttribute(InformationDomainEnum.SYMETRO);
		private BoolAttribute printControlAccount
            = new BoolAttribute(InformationDomainEnum.SYMETRO);
        
		private EntityAttribute paymentType 
		    = new EntityAttribute(InformationDomainEnum.SYMETRO, 
		     new AbstractCollectionReference(FeesCache.GetPaymentTypes));
		/// <summary>
		/// Bound from the last_update column and limited to Cache.DBMinDate through
		/// Cache.DBMaxDate.
		/// </summary>
		private DateAttribute lastChangedDate
		    = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.SYMETRO);

        private EntityAttribute financialRelationType 
            = new EntityAttribute(InformationDomainEnum.SYMETRO, 
            new AbstractCollectionReference(FeesCache.GetFinancialRelationTypes));

        private BoolAttribute useAdmissionNumber
            = new BoolAttribute(InformationDomainEnum.SYMETRO);
        private EntityAttribute generatePayerRef
            = new EntityAttribute(InformationDomainEnum.SYMETRO,
            new AbstractCollectionReference(FeesCache.GetGeneratePayerRefs));

        private BoolAttribute updateExistingPayerRefs
            = new BoolAttribute(InformationDomainEnum.SYMETRO);

		public int FeesSettingId
		{
			get { return feesSettingId.Value; }
		}
		
		public string CurrentTerm
		{
		    get {return currentTerm.Value;}
		}
		
		public string PreviousTerm
		{
		    get {return previousTerm.Value;}
		}
		public string PreviousTerm2
		{
		    get {return previousTerm2.Value;}
		}
		public string PreviousTerm3
		{
		    get {return previousTerm3.Value;}
		}
		
		public FeesParametersPupilNameSetting PupilNameOnBill
		{
		    get {return pupilNameOnBill.Value as FeesParametersPupilNameSetting;}
		}
		
        public bool VatApplied
        {
            get { return vatApplied.Value; }
        }
        
        public bool PrintControlAccount
        {
            get { return printControlAccount.Value; }
        }

        public bool UseAdmissionNumber
        {
            get { return useAdmissionNumber.Value; }
            set { useAdmissionNumber.Value = value; }
        }
        
        public FeesParametersGeneratePayerRefSetting GeneratePayerRef
        {
            get { return generatePayerRef.Value as FeesParametersGeneratePayerRefSetting; }
        }

		public bool UpdateExistingPayerRefs
		{
			get { return updateExistingPayerRefs.Value; }
			set { updateExistingPayerRefs.Value = value; }
		}
		
		public FeesPaymentType FeesPaymentType
		{
		    get {return paymentType.Value as FeesPaymentType;}
		    set {paymentType.Value = value;}
		}
		
		public DateTime LastChangedDate
		{
		    get {return lastChangedDate.Value;}
		    set {lastChangedDate.Value = value;}
		}

        public FeesFinancialRelationType FinancialRelationType
        {
            get { return financialRelationType.Value as FeesFinancialRelationType; }
            set { financialRelationType.Value = value; }
        }

        public FeesParameterSetting()
        {
            initialiseAttributes();
            SetTerms();
        }

        /// <summary>
        /// Order matters: defaults and terms are set first so Populate can overwrite the bound
        /// columns, and its closing ClearChangeFlags makes the loaded state the baseline for
        /// Changed and UndoChanges.
        /// </summary>
        public FeesParameterSetting(DataRow dataRow)
        {
            initialiseAttributes();
            SetTerms();
            this.Populate(dataRow);
        }

        /// <summary>
        /// Fills the terms by position in the cached list: index 0 is the current term and 1 to 3
        /// the earlier ones. With two cached terms, for example, CurrentTerm and PreviousTerm get
        /// descriptions while PreviousTerm2 and PreviousTerm3 keep their initial values; with none,
        /// nothing is set.
        /// </summary>
        private void SetTerms()
        {
            FeesBillingTerms terms = FeesCache.GetParametersBillingTerms() as FeesBillingTerms;
            if (terms.Count > 0)
            {
                currentTerm.Value = terms.ItemByIndex(0).Description;

                if (terms.Count > 1)
                {
                    previousTerm.Value = terms.ItemByIndex(1).Description;
                }

                if (terms.Count > 2)
                {
                    previousTerm2.Value = terms.ItemByIndex(2).Description;
                }

                if (terms.Count > 3)
                {
                    previousTerm3.Value = terms.ItemByIndex(3).Description;
                }
            }
        }

		/// <summary>
		/// Sets the flags and defaults a new settings object starts with, before any data row is
		/// bound: the identifier and terms are marked read-only, and pupil name and payer reference
		/// generation are made required.
		/// </summary>
		public void initialiseAttributes()
		{
		    feesSettingId.ReadOnly = true;
		    currentTerm.ReadOnly   = true;
		    previousTerm.ReadOnly  = true;
		    previousTerm2.ReadOnly = true;
		    previousTerm3.ReadOnly = true;
		    pupilNameOnBill.Required = true;
            generatePayerRef.Required = true;

            // Payer reference generation defaults to the cached entry with code NONE, and the
            // three flags start false.
            generatePayerRef.Value = FeesCache.GeneratePayerRefs.ItemByCode("NONE");
			updateExistingPayerRefs.Value = false;
			vatApplied.Value = false;
			printControlAccount.Value = false;
			// Takes the first cached payment type whose code is "1"; if none matches, the payment
			// type keeps its initial value.
			foreach(FeesPaymentType ft in FeesCache.paymentTypes.Value)
			{
				if(ft.Code == "1"){
					paymentType.Value = ft;
					break;
				}
			}
		}

		/// <summary>
		/// Attributes not bound here, such as the terms and UpdateExistingPayerRefs, keep the
		/// values from initialiseAttributes and SetTerms. ClearChangeFlags runs last so freshly
		/// loaded values are not reported by Changed.
		/// </summary>
		public void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "fees_setting_id", this.FeesSettingIdAttribute);
			SqlBinding.BindAttribute(dataRow, "pupil_name_on_bill_id", this.PupilNameOnBillAttribute);
			SqlBinding.BindAttribute(dataRow, "vat_applied", this.VatAppliedAttribute);
			SqlBinding.BindAttribute(dataRow, "print_control_account", this.PrintControlAccountAttribute);
			SqlBinding.BindAttribute(dataRow, "payment_type_id", this.FeesPaymentTypeAttribute);
			SqlBinding.BindAttribute(dataRow, "last_update", this.LastChangedDateAttribute);
            SqlBinding.BindAttribute(dataRow, "financial_relation_type_id", this.FinancialRelationTypeAttribute);
            SqlBinding.BindAttribute(dataRow, "use_adno", this.UseAdmissionNumberAttribute);
            SqlBinding.BindAttribute(dataRow, "generate_payer_ref_id", this.GeneratePayerRefAttribute);
            ClearChangeFlags();
		}

        public void ClearChangeFlags()
        {
			AbstractAttribute.ClearChangeFlags(this);
        }

        public bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }

		public bool Valid(ValidationErrors errors)
		{
			bool result = false;
			result = AbstractAttribute.Valid(this);
			return result;
		}

		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}

        public string Description
        {
            get { return null; }
        }

        public int ID
        {
            get { return feesSettingId.Value; }
            set { feesSettingId.Value = value; }
        }

        public IntegerAttribute FeesSettingIdAttribute
        {
            get { return feesSettingId; }
        }

        public StringAttribute CurrentTermAttribute
        {
            get { return currentTerm; }
        }
        
        public StringAttribute PreviousTermAttribute
        {
            get { return previousTerm; }
        }
        
        public StringAttribute PreviousTerm2Attribute
        {
            get { return previousTerm2; }
        }
       
        public StringAttribute PreviousTerm3Attribute
        {
            get { return previousTerm3; }
        }
        
        public EntityAttribute PupilNameOnBillAttribute
        {
            get { return pupilNameOnBill; }
        }
        
        public BoolAttribute VatAppliedAttribute
        {
            get { return vatApplied; }
        }
        
        public BoolAttribute PrintControlAccountAttribute
        {
            get { return printControlAccount; }
        }
        
        public BoolAttribute UseAdmissionNumberAttribute
        {
            get { return useAdmissionNumber; }
        }
        
        public EntityAttribute GeneratePayerRefAttribute
        {
            get { return generatePayerRef; }
        }
        
        public BoolAttribute UpdateExistingPayerRefsAttribute
        {
            get { return updateExistingPayerRefs; }
        }
        
        public EntityAttribute FeesPaymentTypeAttribute
        {
            get { return paymentType; }
        }
        
        public DateAttribute LastChangedDateAttribute
        {
            get { return lastChangedDate; }
        }
        
        public EntityAttribute FinancialRelationTypeAttribute
        {
            get { return financialRelationType; }
        }

		#region IIDEntity Members

		/// <summary>
		/// Booleans are sent as 1 or 0, and the current user's ID goes last. These ten values are
		/// kept in the same order as the ten names from GetSaveXMLColumnNames, so a value added,
		/// removed or moved here needs the matching change there.
		/// </summary>
		public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
		{
			xmlParameter.AppendData(
				this.FeesSettingIdAttribute,
				this.VatApplied ? 1:0,
				this.PrintControlAccount ? 1:0,
				this.PupilNameOnBillAttribute,
				this.FeesPaymentTypeAttribute,
                this.FinancialRelationTypeAttribute,
				this.UseAdmissionNumberAttribute.Value ? 1:0,
                this.GeneratePayerRefAttribute,
				this.UpdateExistingPayerRefsAttribute.Value ? 1:0,
				Cache.CurrentUser.UserID
				);
		}

		public static string[] GetSaveXMLColumnNames()
		{
			return new string[] 
			{
				"feesSettingId",
				"vatApplied",
				"printControlAccount", 
				"pupilNameOnBill", 
				"paymentType",
				"contact_status_id",
				"use_admission_number", 
				"generate_payer_ref_id", 
				"update_existing_PayerRefs",
				"user_id"
			};
		}
		#endregion

    }
}
