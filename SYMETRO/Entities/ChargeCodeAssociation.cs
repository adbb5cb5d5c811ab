/*
 * Holds one parent-to-child link between two charge codes, with a percentage, a calculation method
 * and an integer status, each kept in a typed attribute object that tracks changes. A new link
 * takes an ID from IDFactory and gets placeholder charge codes, while a loaded link is filled from
 * a DataRow by Populate. Both paths set Status to 3 and then clear the change flags. To save,
 * GenerateXML appends the values in the same order as the names from GetXMLColumnNames, and
 * BuildSaveXML turns them into XML. ChargeCodeAssociations.GetSaveXMLContent leaves out every link
 * whose Status is still 3.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Data;

	// ============================================================================////
	//  Class: ChargeCodeAssociation
	/// <summary>
	/// This class encapsulates all data and business rules for a
	/// ChargeCodeAssociation.
	/// </summary>
	// ----------------------------------------------------------------------------
	public class ChargeCodeAssociation : ExtendedAbstractEntity
	{
		#region Public Instance Properties and Attributes
		/// <summary>
		/// This property only reads the link ID; the ID property further down reads and writes the
		/// same chargeCodeGroupLinkId attribute.
		/// </summary>
		public int ChargeCodeGroupLinkId
		{
			get { return chargeCodeGroupLinkId.Value; }
		}

		public double Percentage
		{
			get { return percentage.Value; }
			set { percentage.Value = value; }
		}

		/// <summary>
		/// The cast uses as, so the result is null whenever the stored entity is not a ChargeCode.
		/// </summary>
		public ChargeCode ChildChargeCode
		{
			get { return childChargeCode.Value as ChargeCode; }
		}

		public ChargeCode ParentChargeCode
		{
			get { return parentChargeCode.Value as ChargeCode; }
		}

		public int Status
		{
			get { return status.Value; }
			set { status.Value = value; }
		}

		public IntegerAttribute ChargeCodeGroupLinkIdAttribute
		{
			get { return chargeCodeGroupLinkId; }
		}

		public DoubleAttribute PercentageAttribute
		{
			get { return percentage; }
		}

		public EntityAttribute ParentChargeCodeAttribute
		{
			get { return parentChargeCode; }
		}

		public EntityAttribute ChildChargeCodeAttribute
		{
			get { return childChargeCode; }
		}

		/// <summary>
		/// The calculation method is exposed only as this attribute and has no typed value
		/// property; GenerateXML passes it as the last column.
		/// </summary>
		public EntityAttribute CalulationMethodAttribute
		{
			get { return calculationMethod; }
		}


		#endregion

		#region Attribute Member Variables
		// --------------------------------
		private IntegerAttribute chargeCodeGroupLinkId = new IntegerAttribute(InformationDomainEnum.Server);
		private DoubleAttribute percentage = new DoubleAttribute(0, 100, 2, InformationDomainEnum.Server);

		private EntityAttribute childChargeCode = new EntityAttribute(InformationDomainEnum.Server,
			new AbstractCollectionReference(FeesCache.GetAllChargeCodeSummarys),
			true);

		private EntityAttribute parentChargeCode = new EntityAttribute(InformationDomainEnum.Server,
			new AbstractCollectionReference(FeesCache.GetAllChargeCodeSummarys),
			true);

		private EntityAttribute calculationMethod = new EntityAttribute(InformationDomainEnum.Server,
			new AbstractCollectionReference(FeesCache.GetChargeCalculationMethods),
			false);

		private IntegerAttribute status = new IntegerAttribute(InformationDomainEnum.Server);
		#endregion
			//----------------------------------Public Instance Methods-----------------------------------

		#region Constructor
		public ChargeCodeAssociation()
		{
			// The ID is assigned before the defaults are set, and ClearChangeFlags runs last, so a
			// fresh link starts with no pending changes.
			chargeCodeGroupLinkId.Value = IDFactory.GetID();
			initialiseAttributes();
			ClearChangeFlags();

		}
		public void initialiseAttributes()
		{
			chargeCodeGroupLinkId.ReadOnly = true;                                                                  
			chargeCodeGroupLinkId.Required = true;
			
			// Placeholder ChargeCode objects keep ParentChargeCode and ChildChargeCode non-null,
			// and GenerateXML reads ChargeCodeIDAttribute from both.
			childChargeCode.Value = new ChargeCode()  as IIDCodeDescriptionEntity;
			parentChargeCode.Value =new ChargeCode() as IIDCodeDescriptionEntity;
			// With Status 3, ChargeCodeAssociations.GetSaveXMLContent skips this link until the
			// status is changed.
			status.Value=3;
		}

		public ChargeCodeAssociation(System.Data.DataRow dataRow)
		{
			// No ID is taken from IDFactory here; the ID comes from the charge_code_group_link_id
			// column during Populate.
			Populate(dataRow);
		}

		#endregion

		#region Public Methods
		// --------------------

		// --------------------------------------------------------------------

		public override void Populate(DataRow dataRow)
		{
			// Both charge-code attributes switch to EntireCollection binding before the
			// BindAttribute calls below, because those calls do the reading.
			childChargeCode.TypeOfBindingUsedWhenReading = EntityAttribute.enumEntityAttributeBinding.EntireCollection;
			parentChargeCode.TypeOfBindingUsedWhenReading = EntityAttribute.enumEntityAttributeBinding.EntireCollection;
			SqlBinding.BindAttribute(dataRow, "charge_code_group_link_id", ChargeCodeGroupLinkIdAttribute);
			SqlBinding.BindAttribute(dataRow, "child_charge_code_id", childChargeCode);
			SqlBinding.BindAttribute(dataRow, "parent_charge_code_id", parentChargeCode);
			SqlBinding.BindAttribute(dataRow, "percentage", PercentageAttribute);
			SqlBinding.BindAttribute(dataRow, "child_charge_code_calc_method_id", CalulationMethodAttribute);	
			status.Value=3;		

			// Change flags are cleared only after every column is bound and the status is set, so
			// loading from the database does not mark the association as changed.
			ClearChangeFlags();
		}

		/// <summary>
		/// Every attribute value is copied, ID and status included, so the copy matches the source
		/// on ID; ChargeCodeAssociations.Remove matches items by ID.
		/// </summary>
		public void Assign(ChargeCodeAssociation chargeCodeAssociation)
		{
			status.Value=chargeCodeAssociation.status.Value;			
			ChargeCodeGroupLinkIdAttribute.Value = chargeCodeAssociation.ChargeCodeGroupLinkIdAttribute.Value;
			ChildChargeCodeAttribute.Value = chargeCodeAssociation.ChildChargeCodeAttribute.Value;
			ParentChargeCodeAttribute.Value = chargeCodeAssociation.ParentChargeCodeAttribute.Value;
			PercentageAttribute.Value = chargeCodeAssociation.PercentageAttribute.Value;
			CalulationMethodAttribute.Value = chargeCodeAssociation.CalulationMethodAttribute.Value;		
		}


		public int ID
		{
			get { return chargeCodeGroupLinkId.Value; }
			set { chargeCodeGroupLinkId.Value = value; }
		}

		/// <summary>
		/// Generate XML data for child/parent association
		/// </summary>
		/// <param name="xmlParameter"></param>
		public void GenerateXML(DatabaseXMLParameter xmlParameter)
		{
			// The arguments follow GetXMLColumnNames in order: link ID, parent ID, child ID,
			// percentage, status and calculation method. Status is passed as a plain int, not as
			// an attribute.
			xmlParameter.AppendData(ChargeCodeGroupLinkIdAttribute,
				ParentChargeCode.ChargeCodeIDAttribute,
				ChildChargeCode.ChargeCodeIDAttribute,
				PercentageAttribute,	
				status.Value,
				calculationMethod);
		}
		/// <summary>
		/// Return the predefined column names which is same as the XML attribute name
		/// </summary>
		public static string[] GetXMLColumnNames()
		{
			return new string[]{ "chargeCodeGroupLinkId", "parentChargeCodeId", "childChargeCodeId", "percentage", "status", "calulationMethod" };
		}
		/// <summary>
		/// This method builds the save XML for this association
		/// </summary>
		public string BuildSaveXML(DatabaseXMLParameter xmlParameter)
		{
			// GenerateXML must run first, because XMLContent reads the rows already appended to
			// xmlParameter.
			GenerateXML(xmlParameter);		
			return xmlParameter.XMLContent(ChargeCodeAssociation.GetXMLColumnNames());
		}
		#endregion
	}
}
