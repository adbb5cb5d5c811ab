namespace SYMETRO.Entities
{
	using System;
	using System.Data;
	using SYMETRO.Entities;

	/// <summary>
	///		School Fees ChargeCode entity.
	/// </summary>
	public class ChargeCode : FeesChargeCodeSummary
	{
		/// <summary>
		/// Holds the pieces of the GL account description split at '['; only the first piece is
		/// kept as the description.
		/// </summary>
		private string[] newDescription;
		private const string MECODE= "ME";

		/// <summary>
		/// Get set the id of the glAccountId of this chargeCode
		/// </summary>
		public FeesGeneralLedger GlAccount
		{
			// When no GL account is set, this returns the FakeNull placeholder, so callers get an
			// object rather than null.
			get
			{
				if ( glAccount.IsNull )
				{
					return glAccount.FakeNull as FeesGeneralLedger;
				}

				return glAccount.Value as FeesGeneralLedger;
			}
			set{glAccount.Value = value;}
		}

		
		/// <summary>
		/// Get set the id of the vatCodeId of this chargeCode
		/// </summary>
		public FeesVATCode VatCode
		{
			// When no VAT code is set, this returns the FakeNull placeholder.
			get
			{
				if ( vatCode.IsNull )
				{
					return vatCode.FakeNull as FeesVATCode;
				}

				return vatCode.Value as FeesVATCode;
			}
			set{vatCode.Value = value;}
		}

		/// <summary>
		/// Is this an interim charge
		/// </summary>
		public bool Interim
		{
			get{return interim.Value;}
			set{interim.Value = value;}
		}

		/// <summary>
		/// Number of periods for multi period based on academic year
		/// </summary>
		public int NoOfPeriods
		{
			get{return noOfPeriods.Value;}
			set{noOfPeriods.Value = value;}
		}

		/// <summary>
		/// Is the fees protection scheme applicable to this charges
		/// </summary>
		public bool SchoolFeesProtScheme
		{
			get{return schoolFeesProtScheme.Value;}
			set{schoolFeesProtScheme.Value = value;}
		}

		/// <summary>
		/// Default amount of this charge
		/// </summary>
		public double StandardAmount
		{
			get{return standardAmount.Value;}
			set{standardAmount.Value = value;}
		}

		/// <summary>
		/// How do we allow for summarising the chargecodes on the bills page.
		/// </summary>
		public FeesChargeCodeSummarise SummariseExtra
		{
			// There is no setter; the value comes only from Populate binding
			// charge_code_summarise_id.
			get{return summariseExtra.Value as FeesChargeCodeSummarise;}
		}

		/// <summary>
		/// The section on the screen description as to how
		/// the chargecodes are summarised.
		/// This will appear instead of the summariseExtra description.
		/// </summary>
		public string SummariseExtraAs
		{
			get{return summariseExtraAs.Value;}
			set{summariseExtraAs.Value = value;}
		}

		/// <summary>
		/// Sibling discounts applicable to this chargeCode
		/// </summary>
		public SiblingDiscount SiblingDiscount
		{
			get{return siblingDiscount;}
		}

		/// <summary>
		/// Collection of chargeCodes that this chargeCodes is based on
		/// </summary>
		public ChargeCodeAssociations Associations
		{
			get{return associations;}
		}

		/// <summary>
		/// Percentage amount that this charge code is charged at
		/// </summary>
		public double VarPercentage
		{
			get{return varPercentage.Value;}
			set{varPercentage.Value = value;}
		}

		/// <summary>
		/// Is this charge code linked to a day school
		/// </summary>
		public bool IsLinked
		{
			get{return isLinked.Value;}
			set{isLinked.Value = value;}
		}

		/// <summary>
		/// Has this charge code been authorised
		/// </summary>
		public bool IsAuthorised
		{
			get{return isAuthorised.Value;}
			set{isAuthorised.Value = value;}
		}

		#region Attribute Accessors

		public EntityAttribute GlAccountAttribute
		{
			get{return glAccount;}
		}

		public EntityAttribute VatCodeAttribute
		{
			get{return vatCode;}
		}

		public BoolAttribute InterimAttribute
		{
			get{return interim;}
		}

		public IntegerAttribute NoOfPeriodsAttribute
		{
			get{return noOfPeriods;}
		}

		public BoolAttribute SchoolFeesProtSchemeAttribute
		{
			get{return schoolFeesProtScheme;}
		}

		public DoubleAttribute StandardAmountAttribute
		{
			get{return standardAmount;}
		}

		public EntityAttribute SummariseExtraAttribute
		{
			get{return summariseExtra;}
		}

		public StringAttribute SummariseExtraAsAttribute
		{
			get{return summariseExtraAs;}
		}

		public IntegerAttribute UpdateBillsAttribute
		{
			get{return updateBills;}
		}

		public DoubleAttribute VarPercentageAttribute
		{
			get{return varPercentage;}
		}

		public BoolAttribute IslinkedAttribute
		{
			get{return isLinked;}
		}

		public BoolAttribute IsauthorisedAttribute
		{
			get{return isAuthorised;}
		}

		#endregion Attribute Accessors

		/// <summary>
		/// The final false argument is passed for the GL account and VAT code references but not
		/// for summariseExtra.
		/// </summary>
		private EntityAttribute glAccount = new EntityAttribute(InformationDomainEnum.EditsRest, new AbstractCollectionReference(FeesCache.GetGeneralLedgers), false);
		private EntityAttribute  vatCode = new EntityAttribute(InformationDomainEnum.EditsRest, new AbstractCollectionReference(FeesCache.GetVatCodes), false);
		private BoolAttribute interim = new BoolAttribute(InformationDomainEnum.EditsRest);
		/// <summary>
		/// Allowed range is 1 to 99; initialiseAttributes starts it at 1.
		/// </summary>
		private IntegerAttribute noOfPeriods = new IntegerAttribute(1, 99, InformationDomainEnum.EditsRest);
		private BoolAttribute schoolFeesProtScheme = new BoolAttribute(InformationDomainEnum.EditsRest);
		/// <summary>
		/// Non-negative with two decimals, at most 9999999.99.
		/// </summary>
		private DoubleAttribute standardAmount = new DoubleAttribute(0, 9999999.99, 2, InformationDomainEnum.EditsRest);
		private EntityAttribute summariseExtra = new EntityAttribute( InformationDomainEnum.EditsRest, new AbstractCollectionReference(FeesCache.GetChargeCodeSummarises));
		private StringAttribute summariseExtraAs = new StringAttribute(0, 30, InformationDomainEnum.EditsRest);
		private IntegerAttribute updateBills = new IntegerAttribute(InformationDomainEnum.EditsRest);
		private SiblingDiscount siblingDiscount = new SiblingDiscount();
		private ChargeCodeAssociations associations = new ChargeCodeAssociations();

		public ValidationErrors Errors = new ValidationErrors();

		/// <summary>
		/// Stores the percentage amount that a charge code is to be charged at if it is part of a VC chain
		/// </summary>
		private DoubleAttribute varPercentage = new DoubleAttribute(0, 100, InformationDomainEnum.EditsRest);

		/// <summary>
		/// Signifies that the charge code is linked to a day school 
		/// </summary>
		private BoolAttribute isLinked = new BoolAttribute(InformationDomainEnum.EditsRest);

		/// <summary>
		/// Signifies the charge code has been authorised by a liaison type login
		/// </summary>
		private BoolAttribute isAuthorised = new BoolAttribute(InformationDomainEnum.EditsRest);
		
		#region Constructors

		/// <summary>
		///	Create a new ChargeCode entity.
		/// </summary>
		public ChargeCode()
			: base()
		{
			initialiseAttributes();
		}

		/// <summary>
		/// ClearChangeFlags runs before the FakeNull and noOfPeriods assignments, so setting
		/// noOfPeriods to 1 is still counted as a change.
		/// </summary>
		public override void initialiseAttributes()
		{
			base.initialiseAttributes();
			standardAmount.Value = 0;
			ClearChangeFlags();
			glAccount.FakeNull = FeesCache.FeesGeneralLedgerFakeNull;
			vatCode.FakeNull = FeesCache.FeesVATCodeFakeNull;
			noOfPeriods.Value = 1;
		}

		/// <summary>
		/// Create a new ChargeCode entity from a DataRow of a DataSet.
		/// </summary>
		/// <param name="dataRow"></param>
		public ChargeCode(System.Data.DataRow dataRow) : base()
		{
			// This constructor does not call initialiseAttributes, so the FakeNull placeholders
			// and the default noOfPeriods are not set here.
			Populate( dataRow );
		}
		#endregion

		public override void Populate(System.Data.DataRow dataRow)
		{
			// The binding mode must be set before base.Populate and the BindAttribute calls so
			// both references read id, description and code from the row.
			glAccount.TypeOfBindingUsedWhenReading = EntityAttribute.enumEntityAttributeBinding.ByIdAndDescriptionAndCode;
			vatCode.TypeOfBindingUsedWhenReading =  EntityAttribute.enumEntityAttributeBinding.ByIdAndDescriptionAndCode;
			
			base.Populate(dataRow);
	
			SqlBinding.BindAttribute( dataRow, "interim", InterimAttribute );
			SqlBinding.BindAttribute( dataRow, "no_of_periods", NoOfPeriodsAttribute );
			SqlBinding.BindAttribute( dataRow, "gl_account_id", glAccount );
			SqlBinding.BindAttribute( dataRow, "school_fees_prot_scheme", SchoolFeesProtSchemeAttribute );
			SqlBinding.BindAttribute( dataRow, "standard_amount", StandardAmountAttribute );
			SqlBinding.BindAttribute( dataRow, "charge_code_summarise_id", SummariseExtraAttribute );
			SqlBinding.BindAttribute( dataRow, "summarise_extra_as", SummariseExtraAsAttribute );
			SqlBinding.BindAttribute( dataRow, "vat_code_id", vatCode );
			SqlBinding.BindAttribute( dataRow, "is_linked", isLinked );
			
			// Replaces the sibling discount object with one read from the same row, dropping the
			// instance created at construction.
			siblingDiscount = new SiblingDiscount(dataRow);

			// A saved charge code (non-zero id) has its code locked against editing.
			if (this.ChargeCodeID != 0)
				this.CodeAttribute.ReadOnly = true;

			// Only the text before the first '[' is kept, e.g. "Fees income [4000]" becomes "Fees
			// income ".
			if (glAccount.Value.Description.IndexOf("[") > -1)
			{
				newDescription= glAccount.Value.Description.Split(new char[] {'['});

				glAccount.Value.Description = newDescription[0];

			}

			// Rebuilds Associations from the cached list of all associations, keeping those whose
			// parent is this code.
			Associate(FeesCache.chargeCodeAssociations);
		}

		/// <summary>
		/// Set the change flags on all the attributes of this entity to
		/// false indicating that any value changes will be due to
		/// user action.
		/// </summary>
		public override void ClearChangeFlags()
		{
			base.ClearChangeFlags();
			AbstractAttribute.ClearChangeFlags(this);
			siblingDiscount.ClearChangeFlags();
			associations.ClearChangeFlags();
		}

		/// <summary>
		/// Fill validationErrors with any errors found in this entity.
		/// </summary>
		/// <param name="validationErrors">Variable to write validation errors into</param>
		public override void ValidationErrors(ValidationErrors validationErrors)
		{
			base.ValidationErrors( validationErrors );
			siblingDiscount.ValidationErrors( validationErrors );
			associations.ValidationErrors(validationErrors);
		}
	
		/// <summary>
		/// Check for changes made to the entity since it was loaded from the database
		/// </summary>
		/// <returns>True if changed</returns>
		public override bool Changed()
		{
			bool result = base.Changed();
			result = result || siblingDiscount.Changed();
			result = result || associations.Changed();
			return result;
		}

		/// <summary>
		/// Revert changed values to their original
		/// </summary>
		public override void UndoChanges()
		{
			base.UndoChanges();
			siblingDiscount.UndoChanges();
			associations.UndoChanges();
		}

		/// <summary>
		/// Provides common validation for Save and Save As
		/// </summary>
		/// <returns></returns>
		public bool Valid()
		{
			bool ok = false;
			Errors.Clear();

			// Trimming happens before the attribute validation so padded input is checked and
			// saved in trimmed form.
			CodeAttribute.Value = CodeAttribute.Value.Trim();
			DescriptionAttribute.Value = DescriptionAttribute.Value.Trim();
			SummariseExtraAsAttribute.Value = SummariseExtraAsAttribute.Value.Trim();

			ok = AbstractAttribute.Valid (this, Errors);

			// A GL account is required unless the calculation method code is ME; the check runs
			// only after the attribute checks pass.
			if (    ok
				&& (this.GlAccountAttribute.IsNull || this.GlAccount.ID == 0)
				&& this.CalculationMethod.CodeAttribute.Value != MECODE )
			{
				Errors.Add(new ValidationError(Cache.UserInterfaceLabel(this.GlAccount.GlCodeAttribute.Description) + " is required" ,"", this));
				ok = false;
			}
			
			if(ok)
			{
				if (!CalculationMethodAttribute.IsNull)
				{
					// FA, VA and IN need no linked codes; every other calculation method needs at
					// least one existing association.
					if(this.CalculationMethod.CodeAttribute.Value =="FA" ||
						this.CalculationMethod.CodeAttribute.Value =="VA" ||
						this.CalculationMethod.CodeAttribute.Value =="IN"
						) {}
					else
					{
						if(ok && this.Associations.GetExistingCount() == 0)
						{
							ok = false;
							Errors.Add(new ValidationError("Select at least one Charge Code for the " + CalculationMethod.Description + ".", "", this));
							return ok;
						}
					}
				}
			}
			
			// A fixed amount (FA) charge code must have a non-zero standard amount.
			if(ok && this.CalculationMethodAttribute.Value.Code == "FA" && this.StandardAmountAttribute.Value == 0)
			{
				ok = false;
				Errors.Add(new ValidationError("Fix Amount type charge code cannot be zero value.", "", this));
				return ok;
			}
			
			return ok;
		}

		/// <summary>
		/// Generates the XML that uses the paramaters of xmlParameter
		/// </summary>
		/// <param name="xmlParameter"></param>
		public void GenerateXML(DatabaseXMLParameter xmlParameter)
		{

			// A VAT code id of 0 is sent as null, so the placeholder is never saved as a real VAT
			// code.
			if (VatCode!=null && VatCode.ID!=0)
				xmlParameter.AppendData(this.ChargeCodeIDAttribute,
					this.CodeAttribute,
					this.DescriptionAttribute,
					this.TypeAttribute,
					this.CalculationMethodAttribute,
					boolToBit(this.InterimAttribute),
					this.NoOfPeriodsAttribute,
					this.GlAccount.ID,
					boolToBit(this.SchoolFeesProtSchemeAttribute),
					this.StandardAmountAttribute,
					this.SummariseExtraAttribute,
					this.SummariseExtraAsAttribute,
					this.VatCode.ID,
					boolToBit(this.OnHoldAttribute),
					this.siblingDiscount.FirstSiblingDiscountAttribute,
					this.siblingDiscount.SecondSiblingDiscountAttribute,
					this.siblingDiscount.ThirdSiblingDiscountAttribute,
					this.siblingDiscount.FourthSiblingDiscountAttribute,
					this.siblingDiscount.FifthSiblingDiscountAttribute);				
			else
				xmlParameter.AppendData(this.ChargeCodeIDAttribute,
					this.CodeAttribute,
					this.DescriptionAttribute,
					this.TypeAttribute,
					this.CalculationMethodAttribute,
					boolToBit(this.InterimAttribute),
					this.NoOfPeriodsAttribute,
					this.GlAccount.ID,
					boolToBit(this.SchoolFeesProtSchemeAttribute),
					this.StandardAmountAttribute,
					this.SummariseExtraAttribute,
					this.SummariseExtraAsAttribute,
					null,
					boolToBit(this.OnHoldAttribute),
					this.siblingDiscount.FirstSiblingDiscountAttribute,
					this.siblingDiscount.SecondSiblingDiscountAttribute,
					this.siblingDiscount.ThirdSiblingDiscountAttribute,
					this.siblingDiscount.FourthSiblingDiscountAttribute,
					this.siblingDiscount.FifthSiblingDiscountAttribute);				
		}

		/// <summary>
		/// Boolean attributes are written as 1 or 0 for the database.
		/// </summary>
		private int boolToBit(BoolAttribute a)
		{
			if(a.Value)
				return 1;
			else
				return 0;
		}

		/// <summary>
		/// Returns an array of columns that matches the values passed
		/// to AppendData() in the method GenerateXML().
		/// The order of the names must match the order of the values,
		/// otherwise the save of the charge code will fail.
		/// </summary>
		/// <returns>array</returns>
		public static string[] GetXMLColumnNames()
		{
			// The position of each name pairs it with the value at the same position in
			// GenerateXML.
			return new string[]{	
								"chargeCodeID",
								"code",
								"description",
								"type",
								"calculationMethod",
								"interim"	,
								"noOfPeriods"	,
								"glAccountId",
								"schoolFeesPromScheme",
								"standardAmount"	,
								"summariseExtra"	,
								"summariseExtraAs",
								"vatCodeId",
								"onHold",
								"firstSiblingDiscount",
								"secondSiblingDiscount",
								"thirdSiblingDiscount",
								"fourthSiblingDiscount",
								"fifthSiblingDiscount"													
								
			};
		}
		/// <summary>
		/// Builds the Save XML Statement for this charge code
		/// </summary>
		/// <returns></returns>
		public string BuildSaveXML()
		{
			DatabaseXMLParameter p = new DatabaseXMLParameter();
			GenerateXML(p);			
			return p.XMLContent(ChargeCode.GetXMLColumnNames());
		}

		public override void Assign(IAssignable source)
		{
			ChargeCode lSource = source as ChargeCode;
			// The id is copied too, so the target refers to the same stored record as the source.
			this.ChargeCodeIDAttribute.Value = lSource.ID;
			this.Code = lSource.Code;
			this.Description = lSource.Description;
			// A null source GL account or VAT code leaves the target's existing value in place
			// instead of clearing it.
			if (!lSource.GlAccountAttribute.IsNull)
				this.glAccount.Assign(lSource.glAccount);
			if (!lSource.VatCodeAttribute.IsNull)
				this.vatCode.Assign(lSource.vatCode);
			this.interim.Value = lSource.interim.Value;
			this.noOfPeriods.Value = lSource.noOfPeriods.Value;

			this.standardAmount.Value = lSource.standardAmount.Value;
			this.OnHoldAttribute.Value = lSource.OnHoldAttribute.Value;
			this.varPercentage.Value = lSource.varPercentage.Value;

			if (!lSource.CalculationMethodAttribute.IsNull)
				this.CalculationMethodAttribute.Value = lSource.CalculationMethodAttribute.Value;
			if (!lSource.TypeAttribute.IsNull)
				this.TypeAttribute.Value = lSource.TypeAttribute.Value;

			// The associations pass through an intermediate copy before being assigned to a fresh
			// collection.
			ChargeCodeAssociations associationsCopy = new ChargeCodeAssociations();
			associationsCopy.Assign(lSource.associations);
			this.associations = new ChargeCodeAssociations();
			this.associations.Assign(associationsCopy);

			// The sibling discount values are copied into a separate object, so edits on either
			// charge code do not show on the other.
			this.siblingDiscount = new SiblingDiscount();
			this.siblingDiscount.FirstSiblingDiscountAttribute.Assign(lSource.siblingDiscount.FirstSiblingDiscountAttribute);
			this.siblingDiscount.SecondSiblingDiscountAttribute.Assign(lSource.siblingDiscount.SecondSiblingDiscountAttribute);
			this.siblingDiscount.ThirdSiblingDiscountAttribute.Assign(lSource.siblingDiscount.ThirdSiblingDiscountAttribute);
			this.siblingDiscount.FourthSiblingDiscountAttribute.Assign(lSource.siblingDiscount.FourthSiblingDiscountAttribute);
			this.siblingDiscount.FifthSiblingDiscountAttribute.Assign(lSource.siblingDiscount.FifthSiblingDiscountAttribute);

		}
		public override void Clear()
		{
			// The id is zeroed before being marked null.
			ChargeCodeIDAttribute.Value =0;
			ChargeCodeIDAttribute.IsNull  = true;
			CodeAttribute.IsNull = true;
			DescriptionAttribute.IsNull = true;
			glAccount.IsNull = true;
			vatCode.IsNull = true;
			InterimAttribute.IsNull = true;
			noOfPeriods.IsNull = true;
			standardAmount.IsNull = true;
			OnHoldAttribute.IsNull = true;
			varPercentage.IsNull = true;
			CalculationMethodAttribute.IsNull = true;
			TypeAttribute.IsNull = true;
			associations.Clear();
		}

		/// <summary>
		/// Retrieves the compounding value from the chargeCode calculations
		/// </summary>
		public double compoundValue
		{
			// Codes not using the ME method return their standard amount. ME codes return the sum
			// of the standard amounts of every code found by ChargeCodesCodesToApply, e.g.
			// children of 100 and 50 give 150.
			get
			{
				double total = 0;
				
				if (this.CalculationMethodAttribute.Value.Code != MECODE)
				{
					total = this.StandardAmount;
				}
				else
				{
					total = 0;
					ChargeCodes cc = this.ChargeCodesCodesToApply;
					foreach(ChargeCode chargeCode in cc)
					{
						total += chargeCode.StandardAmount;
					}
				}

				return total;
			}
		}

		/// <summary>
		/// Get the ChargeCodes this chargeCode uses for its calculation
		/// 
		/// If this is the parent charge code then it will recursively get 
		/// all the child charge code structure, if a child charge code is 
		/// the parent of a chain then it will recursively get it's child charge codes 
		/// 
		/// If this is a child charge code then it will simply give this chargecode 
		/// </summary>
		public ChargeCodes ChargeCodesCodesToApply
		{
			get
			{
				ChargeCodes chargeCodes = new ChargeCodes(); 

				// A code on hold yields an empty set, and so does an ME chain below it; its
				// amounts drop out of compoundValue.
				if (!this.OnHold)
				{
					if (this.CalculationMethodAttribute.Value.Code == MECODE)
					{
						foreach(ChargeCodeAssociation association in this.associations)
						{
							// Recurses through nested ME codes. An association cycle would recurse
							// without end.
							chargeCodes.Add(association.ChildChargeCode.ChargeCodesCodesToApply);
						}
					}
					else
					{
						chargeCodes.Add(this);
					}
				}

				return chargeCodes;
			}
		}

		/// <summary>
		/// Associates charge codes to this charge code
		/// </summary>
		/// <param name="allAssociations">A collection of all charge code associations</param>
		public void Associate(ChargeCodeAssociations allAssociations)
		{
			// A null list leaves the current associations untouched.
			if (allAssociations != null)
			{
				this.associations = new ChargeCodeAssociations();
				foreach(ChargeCodeAssociation association in allAssociations)
				{ 
					// Associations without a child charge code are skipped.
					if (association.ParentChargeCodeAttribute.Value.ID == this.ID && association.ChildChargeCode != null)
					{
						this.associations.Add(association);
					}
				}

				// Flags are cleared so the associations just loaded do not count as user changes.
				this.associations.ClearChangeFlags();
			}
		}
	}
}
