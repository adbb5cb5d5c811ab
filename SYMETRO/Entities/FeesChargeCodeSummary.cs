/*
 * Represents a fee charge code summary. It binds a data row to attributes for ID, code,
 * description, type, calculation method and hold flag. Type and calculation method take their
 * valid values from FeesCache lookups. The class also provides XML parameter output, copying from
 * another summary through IAssignable, and resetting fields to null.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{

	
	public class FeesChargeCodeSummary : ExtendedAbstractEntity, IAssignable, IIDCodeDescriptionInactiveEntity
	{	
		public int ChargeCodeID
		{
			get {
				return chargeCodeID.Value;
			}
		}

		public string Code 
		{
			get 
			{
				// Case is normalised on both read and write, so "abc" is stored and returned as
				// "ABC". A null value makes ToUpper throw.
				return code.Value.ToUpper();
			}
			set 
			{
				code.Value = value.ToUpper();
			}
		}

		public string Description 
		{
			get 
			{
				return description.Value;
			}
			set 
			{
				description.Value = value;
			}
		}

		public FeesChargeCodeType Type
		{
			get 
			{
				return type.Value as FeesChargeCodeType;
			}
		}

		public FeesChargeCalculationMethod CalculationMethod
		{
			get 
			{
				return calculationMethod.Value as FeesChargeCalculationMethod;
			}
		}

		public bool OnHold 
		{
			get 
			{
				return onHold.Value; 
			}
			set
			{
				onHold.Value = value;
			}
		}

		public bool Active 
		{
			get 
			{
				// The inverse of OnHold: a held charge code counts as inactive.
				return !OnHold;
			}
		}

		public IntegerAttribute ChargeCodeIDAttribute
		{
			get
			{
				return chargeCodeID;
			}
		}

		public StringAttribute CodeAttribute
		{
			get
			{
				return code;
			}
		}

		public StringAttribute DescriptionAttribute
		{
			get
			{
				return description;
			}
		}

		public EntityAttribute TypeAttribute
		{
			get
			{
				return type;
			}
		}

		public EntityAttribute CalculationMethodAttribute
		{
			get
			{
				return calculationMethod;
			}
		}

		public BoolAttribute OnHoldAttribute
		{
			get
			{
				return onHold;
			}
		}

		private IntegerAttribute chargeCodeID = new IntegerAttribute(default(InformationDomainEnum));
		/// <summary>
		/// The attribute bounds are 1 and 6, and initialiseAttributes marks the code as Required.
		/// </summary>
		private StringAttribute code = new StringAttribute(1, 6, default(InformationDomainEnum));
		private StringAttribute description = new StringAttribute(1, 30, default(InformationDomainEnum));
		/// <summary>
		/// The true flag and the reference to FeesCache.GetChargeCodeTypes are passed to the
		/// attribute, which uses that reference for its valid values.
		/// </summary>
		private EntityAttribute type = new EntityAttribute(default(InformationDomainEnum), new AbstractCollectionReference(FeesCache.GetChargeCodeTypes), true);
		private EntityAttribute calculationMethod = new EntityAttribute(default(InformationDomainEnum), new AbstractCollectionReference(FeesCache.GetChargeCalculationMethods), true);
		private BoolAttribute onHold = new BoolAttribute(default(InformationDomainEnum));

		/// <summary>
		/// Standard constructor
		/// </summary>
		public FeesChargeCodeSummary() 
		{
			// Sets the Required and ReadOnly flags and a false OnHold default. The DataRow
			// constructor does not call this method.
			initialiseAttributes();			
		}

		public virtual void initialiseAttributes()
		{
			chargeCodeID.ReadOnly=true;
			code.Required = true;
			description.Required = true;
			calculationMethod.Required = true;
			type.Required = true;			
			onHold.Value = false;
		}

		/// <summary>
		/// Constructs a new fee entity from a data table row
		/// </summary>
		public FeesChargeCodeSummary(DataRow dataRow) 
		{
			Populate( dataRow );		
		}

		/// <summary>
		/// Populates the values from a data table row
		/// </summary>
		public override void Populate(DataRow dataRow) 
		{			
			SqlBinding.BindAttribute(dataRow, "charge_code_id", chargeCodeID);
			// Code and description are bound through their public attribute properties, which
			// return the same fields used elsewhere.
			SqlBinding.BindAttribute(dataRow, "code", CodeAttribute );
			SqlBinding.BindAttribute(dataRow, "description", DescriptionAttribute );
			SqlBinding.BindAttribute(dataRow, "charge_code_type_id", type);
			SqlBinding.BindAttribute(dataRow, "charge_code_calc_method_id", calculationMethod);
			SqlBinding.BindAttribute(dataRow, "on_hold", OnHoldAttribute );
		}

		/// <summary>
		/// Returns false when the cache is not initialised or no cached charge code has the given
		/// ID. Otherwise it returns the Interim flag of the first match.
		/// </summary>
		public bool GetInterimValueByID(int chargeCodeID) {	
			
			if(FeesCache.Initialised == false)
				return false;

			foreach (ChargeCode chargeCodeCache in FeesCache.ChargeCodes) 
				if (chargeCodeCache.ID == chargeCodeID) 
					return chargeCodeCache.Interim;			
			
			return false;
		}

		public int ID
		{
			get 
			{
				return chargeCodeID.Value;
			}
			set 
			{
				chargeCodeID.Value = value;
			}
		}

		public override string ToString()
		{
			return description.ToString();
		}		

		/// <summary>
		/// Passes the five attributes in the same order as the names from GetXMLColumnNames.
		/// </summary>
		public void GenerateXML(DatabaseXMLParameter xmlParameter)
		{
			xmlParameter.AppendData( ChargeCodeIDAttribute, CodeAttribute, DescriptionAttribute, TypeAttribute, CalculationMethodAttribute );		
		}

		public static string[] GetXMLColumnNames()
		{
			return new string[]{"chargeCodeID", "code", "description", "type", "calculationMethod"};
		}


		///////////////////////////////////////////////////////////////////////////
		// IAssignable Implementation
		///////////////////////////////////////////////////////////////////////////
		public virtual void Assign(IAssignable source)
		{
			// If the source is not a FeesChargeCodeSummary, the cast gives null and the next line
			// throws NullReferenceException.
			FeesChargeCodeSummary chargeCode = source as FeesChargeCodeSummary;

			chargeCodeID.Value = chargeCode.ID;
			CodeAttribute.Value = chargeCode.Code;
			description.Value = chargeCode.Description;
			// Copies the selected type entity itself, not a copy of it.
			TypeAttribute.Value = chargeCode.TypeAttribute.Value;
			CalculationMethodAttribute.Value = chargeCode.CalculationMethodAttribute.Value;					
		}


		///////////////////////////////////////////////////////////////////////////
		// IAssignable Implementation
		///////////////////////////////////////////////////////////////////////////
		public virtual void Clear()
		{
			// The ID is set to 0 before being marked null, so its underlying value is 0
			// afterwards. OnHold is left as it is.
			ChargeCodeIDAttribute.Value = 0;
			ChargeCodeIDAttribute.IsNull = true;
			code.IsNull = true;
			description.IsNull = true;
			type.IsNull = true;
			calculationMethod.IsNull = true;
		}
	}
}
