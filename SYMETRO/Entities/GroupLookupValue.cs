/*
 * One editable value of a group lookup type, holding its fields as typed attributes with change
 * tracking, validation and a Status that drives saving. The type-based constructor copies from the
 * owning GroupLookupType which fields are read-only or required. The data-row constructor builds
 * on it, binds the stored columns, locks system values and clears change flags. Every construction
 * draws a negative temporary ID from a shared static counter, so unsaved values get IDs distinct
 * from each other, and UniqueLookupValue relies on those IDs to skip the value being compared.
 * BuildLookupValueSaveXML turns any value whose status is not Unchanged into one row of the XML
 * save parameter.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Data;

	/// <summary>
	/// Summary description for GroupLookupValue.
	/// </summary>
	public class GroupLookupValue  : IValidateable
	{
		/// <summary>
		/// The {0} placeholder is not filled here; the message is stored on the code attribute as
		/// it is.
		/// </summary>
		protected const string MSG_ERROR_CONTAINS_INVALID_CHARS = "{0} contains invalid character(s).";

		#region Status


		public GroupLookupValueStatus Status = GroupLookupValueStatus.Unchanged;
		
		#endregion
	
		#region Validation
		public ValidationErrors ValidationErrors = new ValidationErrors();
	
		/// <summary>
		/// This counter is shared by all instances and never reset, so temporary IDs keep falling
		/// for the life of the process: -1, then -2, then -3.
		/// </summary>
		private static int lastNewID = 0;
		private static int nextNewID
		{ 
			// The getter decrements the counter and returns the new value, because an assignment
			// expression yields the value it stored.
			get { return lastNewID = lastNewID - 1; }
		}

		/// <summary>
		/// The code is rejected when it is exactly one space or contains an apostrophe or a comma.
		/// For example, "A,B" and "O'K" fail while "AB" passes, and a failure records the
		/// invalid-character message on the code attribute.
		/// </summary>
		public bool code_ValidationDelegate()
		{
			bool success = true;

			if (code.Value == " " || code.Value.IndexOf("'") != -1 || code.Value.IndexOf(",") != -1)
				success = false;

			if (!success)
				code.ValidationFailureDescription = MSG_ERROR_CONTAINS_INVALID_CHARS;

			return success;
		}

		#endregion

		#region Members

		private IntegerAttribute	baseGroupID		= new IntegerAttribute(InformationDomainEnum.Read);
		private IntegerAttribute	baseGroupTypeID	= new IntegerAttribute(InformationDomainEnum.Read);
		private StringAttribute		code			= new StringAttribute(1, 10, InformationDomainEnum.Read);
		private StringAttribute		description		= new StringAttribute(1, 32, InformationDomainEnum.Read);
		/// <summary>
		/// Valid categories initially come from TrueLookupCategory.GetNulls, until the type
		/// constructor replaces the delegate with the type's own categories.
		/// </summary>
		private EntityAttribute		category		= new EntityAttribute(InformationDomainEnum.Read, new AbstractCollectionReference(TrueLookupCategory.GetNulls));
		private BoolAttribute		system			= new BoolAttribute(InformationDomainEnum.Read, true);
		private BoolAttribute		active			= new BoolAttribute(InformationDomainEnum.Read);
		private IntegerAttribute	displayOrder	= new IntegerAttribute(0, InformationDomainEnum.Read);
		private BoolAttribute		used			= new BoolAttribute(InformationDomainEnum.Read, true);
		#endregion
	
		#region Member accessors
		public IntegerAttribute BaseGroupIDAttribute 
		{
			get { return baseGroupID; }
		}

		public IntegerAttribute BaseGroupTypeIDAttribute 
		{
			get { return baseGroupTypeID; }
		}

		public StringAttribute CodeAttribute 
		{
			get { return code; }
		}

		public StringAttribute DescriptionAttribute 
		{
			get { return description; }
		}

		public EntityAttribute CategoryAttribute 
		{
			get { return category; }
		}

		public BoolAttribute SystemAttribute
		{
			get { return system; }
		}

		public BoolAttribute ActiveAttribute 
		{
			get { return active; }
		}

		public IntegerAttribute DisplayOrderAttribute 
		{
			get { return displayOrder; }
		}
		
		public BoolAttribute UsedAttribute 
		{
			get { return used; }
		}

		public int BaseGroupID 
		{
			get { return baseGroupID.Value; }
		}

		public int BaseGroupTypeID 
		{
			get { return baseGroupTypeID.Value; }
		}

		public string Code
		{
			get { return code.Value; }
			set { code.Value = value; }
		}

		public string Description
		{
			get { return description.Value;}
			set {description.Value = value; }
		}

		public GroupLookupCategory Category
		{
			get { return category.Value as GroupLookupCategory; }
			set { category.Value = value; }
		}

		public bool System
		{
			get { return system.Value; }
			set { system.Value = value; }
		}
		
		public bool Active
		{
			get { return active.Value; }
			set { active.Value = value; }
		}

		public int DisplayOrder
		{
			get { return displayOrder.Value; }
			set { displayOrder.Value = value; }
		}

		public bool Used
		{
			get { return used.Value; }
		}

	#endregion

		#region Constructors

		/// <summary>
		/// Every constructor chains here. It wires the code check, marks code and description as
		/// required and draws a fresh negative ID, which the data-row binding or Assign may later
		/// overwrite.
		/// </summary>
		private GroupLookupValue()
		{
			code.ValidationDelegate = new Valid(code_ValidationDelegate);
			code.Required = true;
			description.Required = true;
			baseGroupID.Value = nextNewID;
		}

		public GroupLookupValue(GroupLookupType lookupType) : this()
		{
			// Copying the null flag as well as the value means a type whose base group type ID is
			// null produces a value whose ID is also null.
			baseGroupTypeID.Value = lookupType.BaseGroupTypeIDAttribute.Value;
			baseGroupTypeID.IsNull = lookupType.BaseGroupTypeIDAttribute.IsNull;

			// Each field's read-only state mirrors the type's mode rules, so the same value is
			// editable in one mode and locked in another.
			code.ReadOnly = !lookupType.CanChangeValueCode;
			description.ReadOnly = !lookupType.CanChangeValueDescription;
			category.ReadOnly = !lookupType.CanChangeValueCategory;
			active.ReadOnly = !lookupType.CanChangeValueActive;
			displayOrder.ReadOnly = !lookupType.CanChangeValueDisplayOrder;

			// A category is required exactly when the type lets it change. Its choices are read
			// through the type's GetLookupCategorys each time the delegate is invoked.
			category.Required = lookupType.CanChangeValueCategory;
			category.ValidValuesDelegate = new AbstractCollectionReference(lookupType.GetLookupCategorys); 
		}

		/// <summary>
		/// The private constructor draws a new temporary ID first, and Assign then replaces it with
		/// the source's ID.
		/// </summary>
		public GroupLookupValue(GroupLookupValue lookupValue) : this()
		{
			Assign(lookupValue);
		}

        /// <summary>
        /// The type constructor runs first so that the read-only rules are in place before the
        /// stored columns are bound.
        /// </summary>
        public GroupLookupValue(DataRow dataRow, GroupLookupType lookupType) : this(lookupType)
        {
            SqlBinding.BindAttribute(dataRow, "base_group_id", baseGroupID);
            SqlBinding.BindAttribute(dataRow, "base_group_type_id", baseGroupTypeID);
            SqlBinding.BindAttribute(dataRow, "code", code);
            SqlBinding.BindAttribute(dataRow, "description", description);
            SqlBinding.BindAttribute(dataRow, "category_id", category);
            SqlBinding.BindAttribute(dataRow, "system", system);
            SqlBinding.BindAttribute(dataRow, "active", active);
            SqlBinding.BindAttribute(dataRow, "display_order", displayOrder);
            SqlBinding.BindAttribute(dataRow, "used", used);

            // A system value locks code, description and category whatever the mode allows, while
            // active and display order keep the type's rules.
            if (this.System)
            {
                code.ReadOnly = true;
                description.ReadOnly = true;
                category.ReadOnly = true;
            }

            // Status and change flags are reset last so that a value just loaded from the database
            // is not saved again.
            Status = GroupLookupValueStatus.Unchanged;

            this.ClearChangeFlags();
        }

		/// <summary>
		/// Assign copies each attribute's value, its null flag and, for the editable fields, its
		/// read-only state, plus the category's required flag and valid-values delegate and finally
		/// the Status. Change flags are cleared only when the status is Unchanged, so a copy with
		/// any other status still reports changes.
		/// </summary>
		public void Assign(GroupLookupValue lookupValue)
		{
			baseGroupID.Value = lookupValue.baseGroupID.Value;
			
			baseGroupTypeID.Value = lookupValue.baseGroupTypeID.Value;
			baseGroupTypeID.IsNull = lookupValue.baseGroupTypeID.IsNull;
			
			code.Value = lookupValue.code.Value;
			code.IsNull = lookupValue.code.IsNull;
			code.ReadOnly = lookupValue.code.ReadOnly;
			
			description.Value = lookupValue.description.Value;
			description.IsNull = lookupValue.description.IsNull;
			description.ReadOnly = lookupValue.description.ReadOnly;

			category.Value = lookupValue.category.Value;
			category.IsNull = lookupValue.category.IsNull;
			category.ReadOnly = lookupValue.category.ReadOnly;
			category.Required = lookupValue.category.Required;
			category.ValidValuesDelegate = lookupValue.category.ValidValuesDelegate;
			
			system.Value = lookupValue.system.Value;
			system.IsNull = lookupValue.system.IsNull;
        	
			active.Value = lookupValue.active.Value;
			active.IsNull = lookupValue.active.IsNull;
			active.ReadOnly = lookupValue.active.ReadOnly;
			
			displayOrder.Value = lookupValue.displayOrder.Value;
			displayOrder.IsNull = lookupValue.displayOrder.IsNull;
			displayOrder.ReadOnly = lookupValue.displayOrder.ReadOnly;
			
			used.Value = lookupValue.used.Value;
			used.IsNull = lookupValue.used.IsNull;
        	
			Status = lookupValue.Status;
			if (Status == GroupLookupValueStatus.Unchanged)
				this.ClearChangeFlags();
		}
		#endregion
	
		#region Interface implementations
	 
        #region IValidateable Members    
    	/// <summary>
    	/// Errors from a previous run are cleared first, then failures are collected from the
    	/// attributes of this object; the result is true only when none were recorded.
    	/// </summary>
    	public bool Valid()
		{
			ValidationErrors.Clear();
			AbstractAttribute.Valid(this, ValidationErrors);
			
			return ValidationErrors.Count == 0;
		}
 
        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// After the attributes are restored, the status returns to Unchanged, so the value drops
        /// out of the next save.
        /// </summary>
        public virtual void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
            this.Status = GroupLookupValueStatus.Unchanged;
        }
		#endregion

		#endregion

		#region Methods

		///<param name="xmlParameter">XML required to update database</param>
		///<remarks>Normally at least one prior property must exist for an entity when saving through
		///SQL XML, which in this case is the base_group_id for the group lookup, this is to always
		///accommodate new groups</remarks>
		public void BuildLookupValueSaveXML(DatabaseXMLParameter xmlParameter)
		{
			// Unchanged values add nothing to the save XML.
			if (this.Status == GroupLookupValueStatus.Unchanged)
				return;

			// The eight slots line up with the eight names from GetSaveXMLColumnNames, in order.
			object[] groupAttributes = new object[8];
			groupAttributes[0] = baseGroupID;
			// A deleted value sends only its ID and its status, leaving slots 1 to 6 null. The
			// system and used attributes are never sent.
			if (this.Status != GroupLookupValueStatus.Deleted)
			{
				groupAttributes[1] = baseGroupTypeID;
				groupAttributes[2] = this.code;
				groupAttributes[3] = this.description;
				groupAttributes[4] = this.category;
				groupAttributes[5] = this.active;
				groupAttributes[6] = this.displayOrder;
			}
			// The status travels as its integer enum value.
			groupAttributes[7] = (int) this.Status;

			xmlParameter.AppendData(groupAttributes);
		}

		public static string[] GetSaveXMLColumnNames()
		{
			return new string[]
			{
				"base_group_id",
				"base_group_type_id",
				"code",
				"description",
				"category_id",
				"active",
				"display_order",
				"status"
			};
		}

		#endregion

		#region Object override methods
		/// <summary>
		/// A value displays as its description alone.
		/// </summary>
		override public string ToString() 
		{
			return Description; 
		}
		#endregion
	}
}
