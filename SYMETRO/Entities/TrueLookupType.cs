using System;
using System.Data;
using System.Data.SqlClient;
using SYMETRO.Common;

namespace SYMETRO.Entities
{
	/// <summary>
	/// This is the master entity for holding lookup data that is True - i.e. Index 0.
	/// Biz processes should always expect this to be returned when an int 0 is passed to life method GetLookupEntity
	/// </summary>
	public class TrueLookupType : AbstractLookupType
	{
		#region Constants

		/// <summary>
		/// Compared against the type's Code in CategoryText here and in TrueLookupValue, where it
		/// keeps category 1 editable on system values of this type.
		/// </summary>
		internal const string BEHAVIOUR_STATUS_CODE = "BEHAVSTA";

		/// <summary>
		/// Index of each result table in the DataTableCollection passed to Populate: 0 is the type
		/// row, 1 the values, and 2 to 10 the nine category sets in order. The load relies on this
		/// order.
		/// </summary>
		private const int TABLE_LOOKUP_TYPE = 0;
		private const int TABLE_LOOKUP_VALUES = 1;
		private const int TABLE_LOOKUP_CATEGORY = 2;
		private const int TABLE_LOOKUP_CATEGORY2 = 3;
		private const int TABLE_LOOKUP_CATEGORY3 = 4;
		private const int TABLE_LOOKUP_CATEGORY4 = 5;
		private const int TABLE_LOOKUP_CATEGORY5 = 6;
		private const int TABLE_LOOKUP_CATEGORY6 = 7;
		private const int TABLE_LOOKUP_CATEGORY7 = 8;
		private const int TABLE_LOOKUP_CATEGORY8 = 9;
		private const int TABLE_LOOKUP_CATEGORY9 = 10;

		/// <summary>
		/// Minimum number of undeleted values. TrueLookupValues.Valid reports an error when a
		/// changed, editable list drops below this, for example when every value is marked Deleted.
		/// </summary>
		private const int TABLE_COUNT_MINIMUM = 1;

		#endregion Constants

		#region Attributes

		// Select back the real list of lookup values
		private TrueLookupValues		lookupValues = new TrueLookupValues(InformationDomainEnum.DomainTrueLookup);

		// also keep hold of the category values
		private TrueLookupCategorys		lookupCategorys = new TrueLookupCategorys();
		/// <summary>
		/// Sets 2 to 9 are separate collections. Populate fills only the first NumberOfCategories
		/// of them, so the others stay empty.
		/// </summary>
		private TrueLookupCategorys		lookupCategorys2 = new TrueLookupCategorys();
		private TrueLookupCategorys		lookupCategorys3 = new TrueLookupCategorys();
		private TrueLookupCategorys		lookupCategorys4 = new TrueLookupCategorys();
		private TrueLookupCategorys		lookupCategorys5 = new TrueLookupCategorys();
		private TrueLookupCategorys		lookupCategorys6 = new TrueLookupCategorys();
		private TrueLookupCategorys		lookupCategorys7 = new TrueLookupCategorys();
		private TrueLookupCategorys		lookupCategorys8 = new TrueLookupCategorys();
		private TrueLookupCategorys		lookupCategorys9 = new TrueLookupCategorys();

		// number of categories used by this lookup type
		protected IntegerAttribute		numberOfCategories = new IntegerAttribute(InformationDomainEnum.DomainTrueLookup);

		#endregion Attributes

		#region Constructors

		/// <summary>
		/// Construct a new lookup type entity
		/// </summary>
		public TrueLookupType()
			: base()
		{
			// Set here so the minimum applies before any data is loaded.
			lookupValues.MinLength = TABLE_COUNT_MINIMUM;
			// The category count comes only from the database row. It drives which value
			// categories are required, so users cannot edit it.
			numberOfCategories.ReadOnly = true;
		}

		/// <summary>
		/// Construct a new lookup type entity populated from the given datarow
		///		- the datarow can contain all the required fields of the entity
		/// </summary>
		/// <param name="dataRow">data row structure</param>
		public TrueLookupType(DataRow dataRow)
			: this()
		{
			Populate(dataRow);
		}

		#endregion Constructors

		#region Get Attribute Methods

		/// <summary>
		/// Public method to get the category attribute by Category Number
		/// </summary>
		public AbstractCollection GetLookupCategorys()
		{
			// These getters exist so TrueLookupValue can wrap them in AbstractCollectionReference
			// delegates. Each call returns whatever set the field holds at that moment, so a set
			// swapped in through a setter is still seen by existing values.
			return lookupCategorys;
		}

		/// <summary>
		/// Public method to get the category2 attribute by Category Number
		/// </summary>
		public AbstractCollection GetLookupCategorys2()
		{
			return lookupCategorys2;
		}

		/// <summary>
		/// Public method to get the category3 attribute by Category Number
		/// </summary>
		public AbstractCollection GetLookupCategorys3()
		{
			return lookupCategorys3;
		}

		/// <summary>
		/// Public method to get the category4 attribute by Category Number
		/// </summary>
		public AbstractCollection GetLookupCategorys4()
		{
			return lookupCategorys4;
		}

		/// <summary>
		/// Public method to get the category5 attribute by Category Number
		/// </summary>
		public AbstractCollection GetLookupCategorys5()
		{
			return lookupCategorys5;
		}

		/// <summary>
		/// Public method to get the category6 attribute by Category Number
		/// </summary>
		public AbstractCollection GetLookupCategorys6()
		{
			return lookupCategorys6;
		}

		/// <summary>
		/// Public method to get the category7 attribute by Category Number
		/// </summary>
		public AbstractCollection GetLookupCategorys7()
		{
			return lookupCategorys7;
		}

		/// <summary>
		/// Public method to get the category8 attribute by Category Number
		/// </summary>
		public AbstractCollection GetLookupCategorys8()
		{
			return lookupCategorys8;
		}

		/// <summary>
		/// Public method to get the category9 attribute by Category Number
		/// </summary>
		public AbstractCollection GetLookupCategorys9()
		{
			return lookupCategorys9;
		}

		#endregion Get Attribute Methods

		#region Properties

		/// <summary>
		/// Get a reference to the number of categories attribute
		/// </summary>
		public IntegerAttribute NumberOfCategoriesAttribute
		{
			get { return numberOfCategories; }
		}

		/// <summary>
		/// Gets the number of categories attribute value
		/// </summary>
		public int NumberOfCategories
		{
			get { return numberOfCategories.Value; }
		}

		/// <summary>
		/// Gets or sets the values for this lookup type
		/// </summary>
		public TrueLookupValues LookupValues
		{
			get { return lookupValues; }
			// Replacing the collection drops the MinLength set in the constructor unless the new
			// one carries its own.
			set { lookupValues = value; }
		}

		/// <summary>
		/// Gets or sets the category lookup types
		/// </summary>
		public TrueLookupCategorys LookupCategorys
		{
			get { return lookupCategorys; }
			set { lookupCategorys = value; }
		}

		/// <summary>
		/// Gets or sets the category2 lookup types
		/// </summary>
		public TrueLookupCategorys LookupCategorys2
		{
			get { return lookupCategorys2; }
			set { lookupCategorys2 = value; }
		}

		/// <summary>
		/// Gets or sets the category3 lookup types
		/// </summary>
		public TrueLookupCategorys LookupCategorys3
		{
			get { return lookupCategorys3; }
			set { lookupCategorys3 = value; }
		}

		/// <summary>
		/// Gets or sets the category4 lookup types
		/// </summary>
		public TrueLookupCategorys LookupCategorys4
		{
			get { return lookupCategorys4; }
			set { lookupCategorys4 = value; }
		}

		/// <summary>
		/// Gets or sets the category5 lookup types
		/// </summary>
		public TrueLookupCategorys LookupCategorys5
		{
			get { return lookupCategorys5; }
			set { lookupCategorys5 = value; }
		}

		/// <summary>
		/// Gets or sets the category6 lookup types
		/// </summary>
		public TrueLookupCategorys LookupCategorys6
		{
			get { return lookupCategorys6; }
			set { lookupCategorys6 = value; }
		}

		/// <summary>
		/// Gets or sets the category7 lookup types
		/// </summary>
		public TrueLookupCategorys LookupCategorys7
		{
			get { return lookupCategorys7; }
			set { lookupCategorys7 = value; }
		}

		/// <summary>
		/// Gets or sets the category8 lookup types
		/// </summary>
		public TrueLookupCategorys LookupCategorys8
		{
			get { return lookupCategorys8; }
			set { lookupCategorys8 = value; }
		}

		/// <summary>
		/// Gets or sets the category9 lookup types
		/// </summary>
		public TrueLookupCategorys LookupCategorys9
		{
			get { return lookupCategorys9; }
			set { lookupCategorys9 = value; }
		}

		/// <summary>
		/// Determines if the user can change the type description
		/// </summary>
		public override bool CanChangeTypeDescription
		{
			// The same single-mode rule decides whether the type can be deleted in
			// TrueLookupTypeSummary.CanAddDeleteType.
			get
			{
				// user may change their own type descriptions
				return getLookupModeCode() == LookupMode.USER_OWNED_CODE;
			}
		}

		/// <summary>
		/// Determines if the user can add a delete a lookup value
		/// </summary>
		public override bool CanAddDeleteValue
		{
			get
			{
				// standard category lookup types may be altered by the user as well as customisable ones
				string lookupModeCode = getLookupModeCode();
				// CanAddDeleteValue, CanChangeValueCode and CanChangeValueActive share these four
				// modes. SYSTEM_CODE is allowed only for value descriptions.
				return (lookupModeCode == LookupMode.STANDARD_CODE ||
						lookupModeCode == LookupMode.STATUTORY_CATEGORY_CODE ||
						lookupModeCode == LookupMode.USER_OWNED_CODE ||
						lookupModeCode == LookupMode.STANDARD_CATEGORY_CODE);
			}
		}

		/// <summary>
		/// Determines if the user can change the value code
		/// </summary>
		public override bool CanChangeValueCode
		{
			get
			{
				// standard category lookup types may be altered by the user as well as customisable ones
				string lookupModeCode = getLookupModeCode();
				return (lookupModeCode == LookupMode.STANDARD_CODE ||
						lookupModeCode == LookupMode.STATUTORY_CATEGORY_CODE ||
						lookupModeCode == LookupMode.USER_OWNED_CODE ||
						lookupModeCode == LookupMode.STANDARD_CATEGORY_CODE);
			}
		}

		/// <summary>
		/// Determines if the user can change the value description
		/// </summary>
		public override bool CanChangeValueDescription
		{
			get
			{
				// admins can also alter the values in standard category lookups
				string lookupModeCode = getLookupModeCode();
				// This is the only permission that includes SYSTEM_CODE, so system-mode values can
				// be relabelled but not recoded, added, deleted or deactivated.
				return (lookupModeCode == LookupMode.SYSTEM_CODE ||
						lookupModeCode == LookupMode.STANDARD_CODE ||
						lookupModeCode == LookupMode.STATUTORY_CATEGORY_CODE ||
						lookupModeCode == LookupMode.USER_OWNED_CODE ||
						lookupModeCode == LookupMode.STANDARD_CATEGORY_CODE);
			}
		}

		/// <summary>
		/// Determines if the user can change the value category
		/// </summary>
		public override bool CanChangeValueCategory
		{
			get
			{
				// only category lookup types allow the value category to be altered
				string lookupModeCode = getLookupModeCode();
				// TrueLookupValue.prepareCategories reads this. When it is false, all nine value
				// categories become read only and none are required, whatever NumberOfCategories
				// says.
				return (lookupModeCode == LookupMode.STATUTORY_CATEGORY_CODE ||
						lookupModeCode == LookupMode.STANDARD_CATEGORY_CODE);
			}
		}

		/// <summary>
		/// Determines if the user can change the value active status
		/// </summary>
		public override bool CanChangeValueActive
		{
			get
			{
				// users can deactivate standard category lookup types
				string lookupModeCode = getLookupModeCode();
				return (lookupModeCode == LookupMode.STANDARD_CODE ||
						lookupModeCode == LookupMode.STATUTORY_CATEGORY_CODE ||
						lookupModeCode == LookupMode.USER_OWNED_CODE ||
						lookupModeCode == LookupMode.STANDARD_CATEGORY_CODE);
			}
		}

		/// <summary>
		/// Determines if the user can change the value display order
		/// </summary>
		public override bool CanChangeValueDisplayOrder
		{
			get
			{
				//always true no matter what
				return true;
			}
		}

		/// <summary>
		/// Determines if the user an LOV must have a value for category
		/// </summary>
		public override bool RequiresValueCategory
		{
			get
			{
				// if there are 1 or more categories then this one must be valid
				return numberOfCategories.Value >= 1;
			}
		}

		/// <summary>
		/// Determines if the user an LOV must have a value for category2
		/// </summary>
		public override bool RequiresValueCategory2
		{
			get
			{
				// if there are 2 or more categories then this one must be valid
				return numberOfCategories.Value >= 2;
			}
		}

		/// <summary>
		/// Determines if the user an LOV must have a value for category3
		/// </summary>
		public override bool RequiresValueCategory3
		{
			get
			{
				// if there are 3 or more categories then this one must be valid
				return numberOfCategories.Value >= 3;
			}
		}

		/// <summary>
		/// Determines if the user an LOV must have a value for category4
		/// </summary>
		public override bool RequiresValueCategory4
		{
			get
			{
				// if there are 4 or more categories then this one must be valid
				return numberOfCategories.Value >= 4;
			}
		}

		/// <summary>
		/// Determines if the user an LOV must have a value for category5
		/// </summary>
		public override bool RequiresValueCategory5
		{
			get
			{
				// if there are 5 or more categories then this one must be valid
				return numberOfCategories.Value >= 5;
			}
		}

		/// <summary>
		/// Determines if the user an LOV must have a value for category6
		/// </summary>
		public override bool RequiresValueCategory6
		{
			get
			{
				// if there are 6 or more categories then this one must be valid
				return numberOfCategories.Value >= 6;
			}
		}

		/// <summary>
		/// Determines if the user an LOV must have a value for category7
		/// </summary>
		public override bool RequiresValueCategory7
		{
			get
			{
				// if there are 7 or more categories then this one must be valid
				return numberOfCategories.Value >= 7;
			}
		}

		/// <summary>
		/// Determines if the user an LOV must have a value for category8
		/// </summary>
		public override bool RequiresValueCategory8
		{
			get
			{
				// if there are 8 or more categories then this one must be valid
				return numberOfCategories.Value >= 8;
			}
		}

		/// <summary>
		/// Determines if the user an LOV must have a value for category9
		/// </summary>
		public override bool RequiresValueCategory9
		{
			get
			{
				// if there are 9 or more categories then this one must be valid
				return numberOfCategories.Value >= 9;
			}
		}

		/// <summary>
		/// Determines if the user an LOV must have a value for Active
		/// </summary>
		public override bool RequiresValueActive
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// By default this property returns the base category text,
		/// except for the behaviour status lookup type.
		/// </summary>
		public override string CategoryText
		{
			get
			{
				// This is a case-sensitive ordinal string comparison against the code bound from
				// the database.
				if(this.Code == TrueLookupType.BEHAVIOUR_STATUS_CODE)
				{
					return "Publish To SLG Roles";
				}
				else
				{
					return base.CategoryText;
				}
			}
		}
		#endregion Properties

		#region Populate Methods

		/// <summary>
		/// Populate an entity from the dataRow provided
		/// </summary>
		/// <param name="dataRow">data containing entity details</param>
		public override void Populate(DataRow dataRow)
		{
			// The column names must match the result set for the type row. number_of_categories
			// must be bound before the category sets are loaded.
			SqlBinding.BindAttribute(dataRow,"lookup_true_type_id",this.lookupTypeID);
			SqlBinding.BindAttribute(dataRow,"lookup_area_id",this.lookupArea);
			SqlBinding.BindAttribute(dataRow,"lookup_mode_id",this.lookupMode);
			SqlBinding.BindAttribute(dataRow,"code",this.code);
			SqlBinding.BindAttribute(dataRow,"description",this.description);
			SqlBinding.BindAttribute(dataRow,"number_of_categories",this.numberOfCategories);

			// Now check the change state flag
			description.ReadOnly = !CanChangeTypeDescription;

			// allow setting of Use Category:- only apply if ExportLookups flag is true
			if(lookupMode.IsNull == false &&
				Cache.ProcessAvailable("ExportLookups") &&
				LookupMode.Code.Equals("STD"))
			{
				lookupMode.ReadOnly = false;
				// The editable mode is then restricted to the modes supplied by
				// LookupMaintenanceCache.GetEditableLookupModes.
				lookupMode.ValidValuesDelegate = new AbstractCollectionReference(LookupMaintenanceCache.GetEditableLookupModes);
			}

			// Called last, so binding and the read-only adjustments above do not leave the freshly
			// loaded type marked as changed.
			ClearChangeFlags();
		}

		/// <summary>
		/// Populate an entity from the dataTables provided
		/// </summary>
		/// <param name="dataTables">Master details and children where present</param>
		/// <param name="processReadOnly">Whether we are processing read only</param>
		public override void Populate(DataTableCollection dataTables, bool processReadOnly)
		{
			// populate appropriately
			Populate(dataTables[TABLE_LOOKUP_TYPE].Rows[0]);

			// Clear out the categories
			lookupCategorys.Clear();
			// All nine sets are cleared so that reloading a type with fewer categories leaves no
			// stale entries in the higher sets.
			lookupCategorys2.Clear();
			lookupCategorys3.Clear();
			lookupCategorys4.Clear();
			lookupCategorys5.Clear();
			lookupCategorys6.Clear();
			lookupCategorys7.Clear();
			lookupCategorys8.Clear();
			lookupCategorys9.Clear();

			// Set n is read only when NumberOfCategories is at least n. For example, 3 reads
			// tables 2, 3 and 4, and the collection must contain them. Categories load before the
			// values so that each value is built against filled sets.
			if (numberOfCategories.Value >= 1)
			{
				lookupCategorys.Populate(dataTables[TABLE_LOOKUP_CATEGORY]);
				if (numberOfCategories.Value >= 2)
				{
					lookupCategorys2.Populate(dataTables[TABLE_LOOKUP_CATEGORY2]);
					if (numberOfCategories.Value >= 3)
					{
						lookupCategorys3.Populate(dataTables[TABLE_LOOKUP_CATEGORY3]);
						if (numberOfCategories.Value >= 4)
						{
							lookupCategorys4.Populate(dataTables[TABLE_LOOKUP_CATEGORY4]);
							if (numberOfCategories.Value >= 5)
							{
								lookupCategorys5.Populate(dataTables[TABLE_LOOKUP_CATEGORY5]);
								if (numberOfCategories.Value >= 6)
								{
									lookupCategorys6.Populate(dataTables[TABLE_LOOKUP_CATEGORY6]);
									if (numberOfCategories.Value >= 7)
									{
										lookupCategorys7.Populate(dataTables[TABLE_LOOKUP_CATEGORY7]);
										if (numberOfCategories.Value >= 8)
										{
											lookupCategorys8.Populate(dataTables[TABLE_LOOKUP_CATEGORY8]);
											if (numberOfCategories.Value >= 9)
											{
												lookupCategorys9.Populate(dataTables[TABLE_LOOKUP_CATEGORY9]);
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// only populate the values when the values table is present
			if (dataTables.Count > TABLE_LOOKUP_VALUES)
			{
				// the values Load will establish all the corrct categories and matches them up appropriately
				lookupValues.Populate(dataTables[TABLE_LOOKUP_VALUES], this);
			}

			// Flags are cleared before the display order check so that any renumbering below still
			// shows as a change and gets saved.
			ClearChangeFlags();

			// ensure that we have the correct display order ordering - but only if we are processing for edit purposes
			// do not fire any validation exceptions if this is a read only process
			if (!processReadOnly)
			{
				// Renumbering is skipped for read-only loads, so nothing is marked Updated there.
				checkLookupValuesDisplayOrder();
			}
		}

		
		/// <summary>
		/// Check that the values are all in display order sequence
		/// </summary>
		private void checkLookupValuesDisplayOrder()
		{
			// Every value is renumbered from 1 in list order, including ones marked Deleted.
			// Example: orders 1, 3, 3 become 1, 2, 3. Only the second value changes and is marked
			// Updated, and a null order is always replaced.
			int displayOrder = 1;
			foreach(TrueLookupValue lookupValue in lookupValues.Value)
			{
				if (lookupValue.DisplayOrderAttribute.IsNull || lookupValue.DisplayOrder != displayOrder)
				{
					lookupValue.DisplayOrder = displayOrder;
					lookupValue.Status = LookupValueStatus.Updated;
				}
				displayOrder++;
			}
		}

		#endregion Populate Methods

		#region save methods

		/// <summary>
		/// Creates the XML including the list of lookup values
		/// </summary>
		/// <returns>An XML string of the lookup values</returns>
		public override string GetLookupValuesSaveXMLContent()
		{
			// Only values whose Status is not Unchanged add rows. The column names must stay in
			// the same order as the data array in TrueLookupValue.BuildLookupValueSaveXML.
			DatabaseXMLParameter xmlParamter = new DatabaseXMLParameter();
			this.LookupValues.BuildLookupValuesSaveXML(xmlParamter);
			return xmlParamter.XMLContent(TrueLookupValue.GetSaveXMLColumnNames());
		}

		/// <summary>
		/// Creates the XML including the list of lookup values
		/// </summary>
		/// <returns>An XML Paramter for the lookup values</returns>
		public UnicodeParamValue GetLookupValuesUnicodeSaveXMLContent()
		{
			DatabaseXMLParameter xmlParamter = new DatabaseXMLParameter();
			this.LookupValues.BuildLookupValuesSaveXML(xmlParamter);
			// These are the same rows as GetLookupValuesSaveXMLContent. The only difference is the
			// true argument to XMLContent and the UnicodeParamValue wrapper.
			return new UnicodeParamValue(xmlParamter.XMLContent(true, TrueLookupValue.GetSaveXMLColumnNames()));
		}

		#endregion save methods
	}
}
