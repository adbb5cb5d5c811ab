/*
 * An editable group lookup type that loads its header row, values and categories from a
 * multi-table result. It uses the lookup mode code to decide which parts of each value may be
 * changed or are required. GroupLookupValue reads these Can/Requires properties when each value is
 * constructed, so the mode must be bound before values are built. The DataTableCollection overload
 * ensures this by loading table 0 first. Saving walks the values list and turns every changed
 * value into one XML row.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Data;

	/// <summary>
	/// Summary description for GroupLookupType.
	/// </summary>
	public class GroupLookupType : AbstractLookupType
	{
		#region MemberVariables

		/// <summary>
		/// These are table positions in the DataTableCollection: 0 holds the type row, 1 the values
		/// and 2 the categories.
		/// </summary>
		private const int TABLE_LOOKUP_TYPE = 0;
		private const int TABLE_LOOKUP_VALUES = 1;
		private const int TABLE_LOOKUP_CATEGORYS = 2;
		/// <summary>
		/// These give the table counts without and with the categories table, that is 2 and 3.
		/// </summary>
		private const int TABLE_COUNT_WITHOUT = (TABLE_LOOKUP_CATEGORYS); 
		private const int TABLE_COUNT_WITH = (TABLE_LOOKUP_CATEGORYS + 1); 

		/// <summary>
		/// The constructor sets MinLength to 1, so validating a changed, editable list needs at
		/// least one undeleted value.
		/// </summary>
		private GroupLookupValues	lookupValues	= new GroupLookupValues(InformationDomainEnum.Read);
		private GroupLookupCategorys	lookupCategorys	= new GroupLookupCategorys();
		/// <summary>
		/// The base group type ID starts at 0 until a row binds it, and it is copied into each new
		/// GroupLookupValue.
		/// </summary>
		protected IntegerAttribute  baseGroupTypeID = new IntegerAttribute(0, InformationDomainEnum.Read);
		
		#endregion 

		#region Accessors

		public AbstractCollection GetLookupCategorys()
		{
			return LookupCategorys;
		}

		public IntegerAttribute BaseGroupTypeIDAttribute
		{
			get { return baseGroupTypeID; }
		}

		public int BaseGroupTypeID
		{
			get{ return baseGroupTypeID.Value; }
		}

		public GroupLookupValues LookupValues
		{
			get { return lookupValues; }
			set { lookupValues = value; }
		}

		public GroupLookupCategorys LookupCategorys
		{
			get {return lookupCategorys;}
			set {lookupCategorys = value;}
		}
		
		public override bool CanChangeTypeDescription 
		{
			get { return false; }
		}

		/// <summary>
		/// Values may be added or deleted only in the standard and statutory-category modes.
		/// </summary>
		public override bool CanAddDeleteValue
		{
			get 
			{ 
				string typeCode = this.getLookupModeCode();
			
				return typeCode == SYMETRO.Entities.LookupMode.STANDARD_CODE || 
				       typeCode == SYMETRO.Entities.LookupMode.STATUTORY_CATEGORY_CODE; 
			}
		}
		
		public override bool CanChangeValueCode
		{
			get 
			{ 
				string typeCode = this.getLookupModeCode();

				// Codes are editable in the system, standard and statutory-category modes, which
				// excludes the fixed statutory-category mode.
				return typeCode == SYMETRO.Entities.LookupMode.SYSTEM_CODE || 
					   typeCode == SYMETRO.Entities.LookupMode.STANDARD_CODE ||
					   typeCode == SYMETRO.Entities.LookupMode.STATUTORY_CATEGORY_CODE; 
			}
		}

		public override bool CanChangeValueDescription
		{
			get 
			{ 
				string typeCode = this.getLookupModeCode();

				return typeCode == SYMETRO.Entities.LookupMode.SYSTEM_CODE || 
					   typeCode == SYMETRO.Entities.LookupMode.STANDARD_CODE ||
					   typeCode == SYMETRO.Entities.LookupMode.STATUTORY_CATEGORY_CODE; 
			}
		}

		public override bool CanChangeValueCategory
		{
			// Only the statutory-category mode lets a value's category change.
			get { return this.getLookupModeCode() == SYMETRO.Entities.LookupMode.STATUTORY_CATEGORY_CODE; }
		}

		public override bool CanChangeValueActive
		{
			get 
			{ 
				string typeCode = this.getLookupModeCode();

				return typeCode == SYMETRO.Entities.LookupMode.STANDARD_CODE || 
					typeCode == SYMETRO.Entities.LookupMode.STATUTORY_CATEGORY_CODE; 
			}
		}

		public override bool CanChangeValueDisplayOrder
		{
			get { return false; }
		}

		public override bool RequiresValueCategory
		{
			get 
			{ 
				string typeCode = this.getLookupModeCode();

				// Both statutory-category modes require a category, including the fixed mode,
				// where CanChangeValueCategory is false.
				return typeCode == SYMETRO.Entities.LookupMode.STATUTORY_CATEGORY_CODE || 
						typeCode == SYMETRO.Entities.LookupMode.STATUTORY_CATEGORY_FIXED_CODE;
			}
		}
		
		public override bool RequiresValueActive
		{
			get { return true; }
		}

		#endregion

		#region Constructors

		public GroupLookupType()
		{
			lookupValues.MinLength = 1;
		}

		public GroupLookupType(DataRow dataRow) : this()
		{
			Populate(dataRow);
		}

		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "lookup_group_type_id", lookupTypeID);
			SqlBinding.BindAttribute(dataRow, "base_group_type_id", baseGroupTypeID);
			SqlBinding.BindAttribute(dataRow, "lookup_area_id", lookupArea);
			SqlBinding.BindAttribute(dataRow, "lookup_mode_id", lookupMode);
			SqlBinding.BindAttribute(dataRow, "code", code);
			SqlBinding.BindAttribute(dataRow, "description", description);
			// CanChangeTypeDescription is always false here, so the description is always made
			// read-only.
			this.description.ReadOnly = !this.CanChangeTypeDescription;
			
			//Allow 'Export Lookups' roles to edit some types
			if ((!this.lookupMode.IsNull) 
				&&	(Cache.ProcessAvailable("ExportLookups"))
				&&	this.LookupMode.Code.Equals("STD"))
			{
				this.lookupMode.ReadOnly = false;
				this.lookupMode.ValidValuesDelegate = new AbstractCollectionReference(LookupMaintenanceCache.GetEditableLookupModes);	
			}


			// Clearing last means the bound values count as unchanged.
			ClearChangeFlags();
		}

		public override void Populate(DataTableCollection dataTables, bool processReadOnly)
		{
			// Only the first row of table 0 is read. It sets the mode before the values below
			// consult the Can/Requires properties.
			this.Populate(dataTables[TABLE_LOOKUP_TYPE].Rows[0]);
			
			// Categories load only when at least three tables are present; otherwise the list is
			// emptied. Because Populate appends, a repeated call adds to any categories already
			// held.
			if (dataTables.Count > TABLE_LOOKUP_CATEGORYS)
				this.lookupCategorys.Populate(dataTables[TABLE_LOOKUP_CATEGORYS]);
			else
				this.lookupCategorys.Clear();

			// Values need at least two tables. GroupLookupValues.Populate clears the list before
			// adding rows, whereas with fewer tables the existing values are left as they are.
			if (dataTables.Count > TABLE_LOOKUP_VALUES)
			{
				this.lookupValues.Populate(dataTables[TABLE_LOOKUP_VALUES], this);
			}

			ClearChangeFlags();

			if (!processReadOnly)
				checkLookupValuesDisplayOrder();
		}

		private void checkLookupValuesDisplayOrder()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Each changed value appends one eight-slot row, and GroupLookupValue supplies the
		/// matching eight column names in the same order.
		/// </summary>
		public override string GetLookupValuesSaveXMLContent()
		{
			DatabaseXMLParameter pLookupValues = new DatabaseXMLParameter();
			
			LookupValues.BuildLookupValuesSaveXML(pLookupValues);
			
			return pLookupValues.XMLContent(GroupLookupValue.GetSaveXMLColumnNames());
		}


		#endregion
	}
}
