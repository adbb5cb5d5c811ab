using System;
using System.Data;
using SYMETRO.Common;

namespace SYMETRO.Entities
{
	/// <summary>
	/// This is the transient entity for holding lookup data that is True - i.e. Index 0.
	/// </summary>
	public class TrueLookupValue : SimpleLookupValue
	{
		#region Attributes

		/// <summary>
		/// Each category starts with TrueLookupCategory.GetNulls as its valid values.
		/// prepareCategories replaces these with the type's sets, but the private constructor and
		/// Assign(SimpleLookupValue) leave them in place.
		/// </summary>
		private 	EntityAttribute		category				= new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
		private 	EntityAttribute		category2				= new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
		private 	EntityAttribute		category3				= new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
		private 	EntityAttribute		category4				= new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
		private 	EntityAttribute		category5				= new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
		private 	EntityAttribute		category6				= new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
		private 	EntityAttribute		category7				= new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
		private 	EntityAttribute		category8				= new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
		private 	EntityAttribute		category9				= new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
		private 	BoolAttribute		system					= new BoolAttribute(InformationDomainEnum.DomainTrueLookup, true);

		#endregion Attributes

		#region Constructors

		/// <summary>
		/// Construct a new lookup value entity with the given data
		/// </summary>
		private TrueLookupValue()
			: base()
		{
		}

		/// <summary>
		/// Construct a new empty entity with the appropriate categoriesets based on the type
		/// </summary>
		/// <param name="lookupType">lookup type the value is to be a part of</param>
		public TrueLookupValue(TrueLookupType lookupType)
			: this()
		{
			// This is needed so that a new value takes its required and read-only rules from the
			// type before the user fills it in.
			prepareCategories(lookupType);
		}

		/// <summary>
		/// Construct a new lookup value entity with the given data
		/// </summary>
		/// <param name="lookupValue">lookup value to be copied</param>
		public TrueLookupValue(TrueLookupValue lookupValue)
			: this()
		{
			Assign(lookupValue);
		}

		/// <summary>
		/// Construct a new lookup value entity populated from the given datarow.  The data and type are passed to the parent to initialise the base class.
		/// </summary>
		/// <param name="dataRow"></param>
		/// <param name="lookupType"></param>
		public TrueLookupValue(DataRow dataRow, TrueLookupType lookupType)
			: base(dataRow, (AbstractLookupType) lookupType)
		{
			// This must run before binding and before the System block below. Otherwise it would
			// reset ReadOnly to the type-wide rule and undo the lock on system values.
			prepareCategories(lookupType);
			// populate appropriately
			SqlBinding.BindAttribute(dataRow,"category_id",this.category);
			SqlBinding.BindAttribute(dataRow,"category2_id",this.category2);
			SqlBinding.BindAttribute(dataRow,"category3_id",this.category3);
			SqlBinding.BindAttribute(dataRow,"category4_id",this.category4);
			SqlBinding.BindAttribute(dataRow,"category5_id",this.category5);
			SqlBinding.BindAttribute(dataRow,"category6_id",this.category6);
			SqlBinding.BindAttribute(dataRow,"category7_id",this.category7);
			SqlBinding.BindAttribute(dataRow,"category8_id",this.category8);
			SqlBinding.BindAttribute(dataRow,"category9_id",this.category9);
			SqlBinding.BindAttribute(dataRow,"system",this.system);

			// system generated values cannot be altered
			if (System)
			{
				code.ReadOnly = true;
				description.ReadOnly = true;
				// For the behaviour status type, category 1 of a system value is left as
				// prepareCategories set it, so it stays editable when the type allows category
				// changes.
				if(lookupType.Code != TrueLookupType.BEHAVIOUR_STATUS_CODE)
				{
					category.ReadOnly = true;
				}
				category2.ReadOnly = true;
				category3.ReadOnly = true;
				category4.ReadOnly = true;
				category5.ReadOnly = true;
				category6.ReadOnly = true;
				category7.ReadOnly = true;
				category8.ReadOnly = true;
				category9.ReadOnly = true;
			}

			// Clearing here makes a value loaded from the database report Unchanged until it is
			// edited.
			ClearChangeFlags();
		}

		/// <summary>
		/// Private routine to sort out the categorysets and requiredness
		/// </summary>
		/// <param name="lookupType"></param>
		private void prepareCategories(TrueLookupType lookupType)
		{
			// and set the validation appropriately
			bool readOnly = !lookupType.CanChangeValueCategory;
			// All nine categories share one read-only state, including sets beyond
			// NumberOfCategories.
			category.ReadOnly = category2.ReadOnly = category3.ReadOnly = category4.ReadOnly =
			category5.ReadOnly = category6.ReadOnly = category7.ReadOnly = category8.ReadOnly = category9.ReadOnly = readOnly;

			// Example: a STANDARD_CATEGORY_CODE type with two categories makes category and
			// category2 required. A STANDARD_CODE type with two categories makes none required,
			// because its categories are read only.
			category.Required = !readOnly && lookupType.NumberOfCategories >= 1;
			category2.Required = !readOnly && lookupType.NumberOfCategories >= 2;
			category3.Required = !readOnly && lookupType.NumberOfCategories >= 3;
			category4.Required = !readOnly && lookupType.NumberOfCategories >= 4;
			category5.Required = !readOnly && lookupType.NumberOfCategories >= 5;
			category6.Required = !readOnly && lookupType.NumberOfCategories >= 6;
			category7.Required = !readOnly && lookupType.NumberOfCategories >= 7;
			category8.Required = !readOnly && lookupType.NumberOfCategories >= 8;
			category9.Required = !readOnly && lookupType.NumberOfCategories >= 9;

			// set the valid value for this attribute
			category.ValidValuesDelegate = new AbstractCollectionReference(lookupType.GetLookupCategorys);
			// Each delegate is bound to this lookupType instance, so validation always uses that
			// type's current sets.
			category2.ValidValuesDelegate = new AbstractCollectionReference(lookupType.GetLookupCategorys2);
			category3.ValidValuesDelegate = new AbstractCollectionReference(lookupType.GetLookupCategorys3);
			category4.ValidValuesDelegate = new AbstractCollectionReference(lookupType.GetLookupCategorys4);
			category5.ValidValuesDelegate = new AbstractCollectionReference(lookupType.GetLookupCategorys5);
			category6.ValidValuesDelegate = new AbstractCollectionReference(lookupType.GetLookupCategorys6);
			category7.ValidValuesDelegate = new AbstractCollectionReference(lookupType.GetLookupCategorys7);
			category8.ValidValuesDelegate = new AbstractCollectionReference(lookupType.GetLookupCategorys8);
			category9.ValidValuesDelegate = new AbstractCollectionReference(lookupType.GetLookupCategorys9);
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Gets the reference to the Value Category Attribute
		/// </summary>
		public EntityAttribute CategoryAttribute
		{
			get { return category; }
		}

		/// <summary>
		/// Gets the reference to the Value Category2 Attribute
		/// </summary>
		public EntityAttribute Category2Attribute
		{
			get { return category2; }
		}

		/// <summary>
		/// Gets the reference to the Value Category3 Attribute
		/// </summary>
		public EntityAttribute Category3Attribute
		{
			get { return category3; }
		}

		/// <summary>
		/// Gets the reference to the Value Category4 Attribute
		/// </summary>
		public EntityAttribute Category4Attribute
		{
			get { return category4; }
		}

		/// <summary>
		/// Gets the reference to the Value Category5 Attribute
		/// </summary>
		public EntityAttribute Category5Attribute
		{
			get { return category5; }
		}

		/// <summary>
		/// Gets the reference to the Value Category6 Attribute
		/// </summary>
		public EntityAttribute Category6Attribute
		{
			get { return category6; }
		}

		/// <summary>
		/// Gets the reference to the Value Category7 Attribute
		/// </summary>
		public EntityAttribute Category7Attribute
		{
			get { return category7; }
		}

		/// <summary>
		/// Gets the reference to the Value Category8 Attribute
		/// </summary>
		public EntityAttribute Category8Attribute
		{
			get { return category8; }
		}

		/// <summary>
		/// Gets the reference to the Value Category9 Attribute
		/// </summary>
		public EntityAttribute Category9Attribute
		{
			get { return category9; }
		}

		/// <summary>
		/// Gets the reference to the Value System Attribute
		/// </summary>
		public BoolAttribute SystemAttribute
		{
			get { return system; }
		}

		/// <summary>
		/// Gets or sets the Value category code
		/// </summary>
		public TrueLookupCategory Category
		{
			get { return category.Value as TrueLookupCategory; }
			set { category.Value = value; }
		}

		/// <summary>
		/// Gets or sets the Value category2 code
		/// </summary>
		public TrueLookupCategory Category2
		{
			get { return category2.Value as TrueLookupCategory; }
			set { category2.Value = value; }
		}

		/// <summary>
		/// Gets or sets the Value category3 code
		/// </summary>
		public TrueLookupCategory Category3
		{
			get { return category3.Value as TrueLookupCategory; }
			set { category3.Value = value; }
		}

		/// <summary>
		/// Gets or sets the Value category4 code
		/// </summary>
		public TrueLookupCategory Category4
		{
			get { return category4.Value as TrueLookupCategory; }
			set { category4.Value = value; }
		}

		/// <summary>
		/// Gets or sets the Value category5 code
		/// </summary>
		public TrueLookupCategory Category5
		{
			get { return category5.Value as TrueLookupCategory; }
			set { category5.Value = value; }
		}

		/// <summary>
		/// Gets or sets the Value category6 code
		/// </summary>
		public TrueLookupCategory Category6
		{
			get { return category6.Value as TrueLookupCategory; }
			set { category6.Value = value; }
		}

		/// <summary>
		/// Gets or sets the Value category7 code
		/// </summary>
		public TrueLookupCategory Category7
		{
			get { return category7.Value as TrueLookupCategory; }
			set { category7.Value = value; }
		}

		/// <summary>
		/// Gets or sets the Value category8 code
		/// </summary>
		public TrueLookupCategory Category8
		{
			get { return category8.Value as TrueLookupCategory; }
			set { category8.Value = value; }
		}

		/// <summary>
		/// Gets or sets the Value category9 code
		/// </summary>
		public TrueLookupCategory Category9
		{
			get { return category9.Value as TrueLookupCategory; }
			set { category9.Value = value; }
		}

		/// <summary>
		/// Gets or sets the Value system
		/// </summary>
		public bool System
		{
			get { return system.Value; }
			set
			{
				system.Value = value;
			}
		}
		#endregion Properties

		#region Methods

		/// <summary>
		/// Assign the contents of the parameter to this instance
		/// </summary>
		/// <param name="lookupValue">lookup value to be copied</param>
		public void Assign(TrueLookupValue lookupValue)
		{
			// assign the superclass first
			base.Assign(lookupValue);
			// copy all the categories across
			copyCategory(category, lookupValue.category);
			// The valid-values delegate is copied too, so the copy validates against the source
			// value's lookup type.
			copyCategory(category2, lookupValue.category2);
			copyCategory(category3, lookupValue.category3);
			copyCategory(category4, lookupValue.category4);
			copyCategory(category5, lookupValue.category5);
			copyCategory(category6, lookupValue.category6);
			copyCategory(category7, lookupValue.category7);
			copyCategory(category8, lookupValue.category8);
			copyCategory(category9, lookupValue.category9);
			// copy the system details
			system.Value = lookupValue.system.Value;
			// The null state is copied separately from Value so that the copy's system flag is
			// null exactly when the source's is.
			system.IsNull = lookupValue.system.IsNull;
			// and the state
			Status = lookupValue.Status;
			// only clear the attributes if this is to be an unchanged entity
			// assume that a new value cannot be originally copied through from a database entity
			if( Status == LookupValueStatus.Unchanged)
			{
				// New, Updated and Deleted copies keep their change flags, so they still count as
				// changed when the list is saved.
				ClearChangeFlags();
			}
		}
		
		/// <summary>
		/// Copies the category values correctly from one entity to another
		/// </summary>
		/// <param name="from">Attribute to copy into</param>
		/// <param name="to">Attribute to copy from</param>
		private void copyCategory(EntityAttribute from, EntityAttribute to)
		{
			// The first argument receives the second's value, null state, read-only and required
			// flags, and valid-values delegate.
			from.Value = to.Value;
			from.IsNull = to.IsNull;
			from.ReadOnly = to.ReadOnly;
			from.Required = to.Required;
			from.ValidValuesDelegate = to.ValidValuesDelegate;
		}

		/// <summary>
		/// Assign the contents of the parameter to this instance
		/// </summary>
		/// <param name="lookupValue">lookup value to be copied</param>
		public override void Assign(SimpleLookupValue lookupValue)
		{
			// copy as much as we can - base class will check the type of the parameter
			base.Assign(lookupValue);
			// reset the specialist items
			category = new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
			category2 = new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
			category3 = new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
			category4 = new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
			category5 = new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
			category6 = new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
			category7 = new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
			category8 = new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
			category9 = new EntityAttribute(InformationDomainEnum.DomainTrueLookup, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
			// All nine categories and system are replaced with fresh attributes, and the new
			// categories validate against GetNulls rather than a type's set.
			system = new BoolAttribute(InformationDomainEnum.DomainTrueLookup, true);
			// Clearing stops the replaced attributes from marking the value as changed.
			ClearChangeFlags();
		}

		/// <summary>
		/// Create the appropriate XML element to do the stored procedure action required
		/// </summary>
		/// <param name="xmlParameter">Parameter to accumulate on</param>
		public override void BuildLookupValueSaveXML(DatabaseXMLParameter xmlParameter)
		{
			// only process actions on values that have changed
			if (Status != LookupValueStatus.Unchanged)
			{
				// no need to check if there has been a change, caller has already done this
				object[] data = new object[]
				{
					lookupValueID,
					// for the moment there is no difference between insert and update
					// the sp can determine if this is an insert or update
					// however we have to know when we need to do a complete delete
					Status == LookupValueStatus.Deleted ? null : lookupTypeID,
					Status == LookupValueStatus.Deleted ? null : code,
					Status == LookupValueStatus.Deleted ? null : description,
					Status == LookupValueStatus.Deleted ? null : category,
					Status == LookupValueStatus.Deleted ? null : category2,
					Status == LookupValueStatus.Deleted ? null : category3,
					Status == LookupValueStatus.Deleted ? null : category4,
					Status == LookupValueStatus.Deleted ? null : category5,
					Status == LookupValueStatus.Deleted ? null : category6,
					Status == LookupValueStatus.Deleted ? null : category7,
					Status == LookupValueStatus.Deleted ? null : category8,
					Status == LookupValueStatus.Deleted ? null : category9,
					Status == LookupValueStatus.Deleted ? null : active,
					Status == LookupValueStatus.Deleted ? null : displayOrder,
					(int) Status
				};

				// The array has 16 entries, matched by position to GetSaveXMLColumnNames. A
				// Deleted value sends only its ID and status 2, with every other column null.
				// Unchanged values never reach this point.
				xmlParameter.AppendData(data);
			}
		}

		/// <summary>
		/// Utility to override and give the correct set of column names for save XML
		/// </summary>
		/// <returns></returns>
		public static string[] GetSaveXMLColumnNames()
		{
			// Keep this list aligned with the data array in BuildLookupValueSaveXML. Adding a
			// column means changing both in the same position.
			return new string[]{
				"lookup_value_id",
				"lookup_type_id",
				"code",
				"description",
				"category_id",
				"category2_id",
				"category3_id",
				"category4_id",
				"category5_id",
				"category6_id",
				"category7_id",
				"category8_id",
				"category9_id",
				"active",
				"display_order",
				"status"
			};
		}
		#endregion Methods

	}
}
