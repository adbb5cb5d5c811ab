/*
 * Holds one editable lookup value as typed attributes kept in an AttributesCollection, and change
 * checks, validation, undo and flag clearing all loop over that collection. A value is built from
 * a data row, copied from another value, or made as a new placeholder that takes a negative ID
 * from a counter shared by all instances. After fields are loaded or copied, controlAccess makes
 * Active and ExternalCode read-only for system values. GetFieldNames and FieldValues give matching
 * column names and values for export, and CompareTo orders values by DisplayOrder.
 */
using System;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for LookupValue.
	/// </summary>
	public class LookupValue : IIDCodeDescriptionInactiveEntity, System.IComparable, IValidateable
	{
		/// <summary>
		/// Shared by every instance: GenerateUniqueID counts down from here, so generated IDs run
		/// -1, -2, -3 and so on across all instances.
		/// </summary>
		static int idBase = 0;
		static int nextId = idBase;

		private AttributesCollection attributes;
		private IntegerAttribute id = new IntegerAttribute();
	    private IntegerAttribute actualId = new IntegerAttribute();
		private IntegerAttribute lookupTypeId = new IntegerAttribute();
		private StringAttribute code = new StringAttribute(1, 10);
		private StringAttribute description = new StringAttribute(1, 100);
		private StringAttribute externalCode = new StringAttribute(0, 32);
		private BoolAttribute active = new BoolAttribute();
		private BoolAttribute system = new BoolAttribute();
		private IntegerAttribute displayOrder = new IntegerAttribute();
        private StringAttribute rowType = new StringAttribute(1, 32);
        private StringAttribute tableName = new StringAttribute(1, 32);

		public LookupValue()
		{
            // The collection is built first and given this instance, because every Changed, Valid,
            // UndoChanges and ClearChangeFlags loop walks it.
            attributes = new AttributesCollection(this);
      
        // Default values that cannot be null
			Active = true;
			this.System = false;
			// controlAccess runs after System is set so the read-only flags match it, and the
			// change flags are then cleared on the defaults just set.
			controlAccess();
			ClearChangeFlags();
		}
        public LookupValue(int lupTypeId, string rowtype, string tablename)
        {
            attributes = new AttributesCollection(this);
      
            // Default values that cannot be null

            Active = false;
            this.System = false;
            controlAccess();
            // Change flags are cleared before LookupTypeId, ID, Code, Description, RowType and
            // TableName are set below, so that clearing does not cover those assignments.
            ClearChangeFlags();

            this.LookupTypeId = lupTypeId;
            // Takes the next negative number from the shared counter, so IsNew reports true.
            // Description shows the same number, for example "-1".
            this.ID = this.GenerateUniqueID();
            this.Code = "";
            this.Description = this.ID.ToString();
            
            this.RowType = rowtype;
            this.TableName = tablename;

        }

		public LookupValue(LookupValue valueToClone) : this()
		{
			// The chained constructor first builds the attributes and defaults. The values are
			// then copied from the source, and the read-only flags are recomputed from the copied
			// System value.
			this.Attributes.CloneValues(valueToClone.Attributes);
			this.controlAccess();
		}
		public void Assign(LookupValue valueToAssign)
		{
			// Unlike the copying constructor, this passes false to CloneValues. controlAccess
			// again follows the System value just copied.
			this.Attributes.CloneValues(valueToAssign.Attributes, false);
			this.controlAccess();
		}


		public LookupValue(System.Data.DataRow row) : this()
		{
			// Columns are bound straight into the attribute fields. Their names differ from the
			// export names in GetFieldNames, for example lookup_value_id against lookupValueId.
			SqlBinding.BindAttribute(row, "lookup_type_id", lookupTypeId);
			SqlBinding.BindAttribute(row, "actual_id", actualId);
            SqlBinding.BindAttribute(row, "lookup_value_id", id);
			SqlBinding.BindAttribute(row, "code", code, "-");
			SqlBinding.BindAttribute(row, "description", description, "-");
			SqlBinding.BindAttribute(row, "external_code", externalCode, "-");
			SqlBinding.BindAttribute(row, "active", active);
			SqlBinding.BindAttribute(row, "system", system);
			SqlBinding.BindAttribute(row, "display_order", displayOrder);
            SqlBinding.BindAttribute(row, "type", rowType);
            SqlBinding.BindAttribute(row, "Table_name", tableName);
      
      // Flags are cleared after binding, and controlAccess runs last because the read-only state
      // depends on the system column just loaded.
      ClearChangeFlags();
			controlAccess();
		}

		/// <summary>
		/// System values get both attributes locked, and non-system values get both unlocked again.
		/// Call this after any change to System to keep the flags in step.
		/// </summary>
		private void controlAccess()
		{
			active.ReadOnly = this.System;
			externalCode.ReadOnly = this.System;
		}

        /// <summary>
        /// Decrements before returning, so the first call on any instance yields -1.
        /// </summary>
        public int GenerateUniqueID()
        {
            nextId--;
            return nextId;
        }

		// ********** Standard Methods

		#region Standard Methods		
		public virtual bool Changed()
		{
			bool changed = false;
			foreach (AbstractAttribute attribute in this.Attributes)
			{
				// The || short-circuits: once one attribute reports a change, Changed() is not
				// called on the rest.
				changed = changed || attribute.Changed();
			}
			return changed;
		}
		public virtual bool Valid()
		{
			bool valid = true;
			foreach (AbstractAttribute attribute in this.Attributes)
			{
				// Once one attribute is invalid, later attributes are not asked.
				valid = valid && attribute.Valid();
			}
			return valid;
		}
        public virtual void UndoChanges()
        {
            foreach (AbstractAttribute attribute in this.Attributes)
            {
                attribute.UndoChanges();
            }
        }
		public virtual void ClearChangeFlags()
		{
			foreach (AbstractAttribute attribute in this.Attributes)
			{
				attribute.ClearChangeFlag();
			}
		}
        public virtual bool IsNew()
        {
            // True for generated placeholders with negative IDs, for an ID of zero, and when the
            // ID attribute holds no value.
            return (this.ID <= 0 || IDAttribute.IsNull);
        }

		public static string[] GetFieldNames()
		{
			// Eleven names whose positions must line up with the eleven values from FieldValues,
			// so reorder or extend both together.
			return new string[11] {"lookupValueId","actual_id","lookup_type_id","code","description","external_code","active","system","displayOrder","type","table_Name"};
		}

		public object[] FieldValues()
		{
			// Active and System go out through BoolToTF rather than as bool. The order matches
			// GetFieldNames.
			return new object[11]
                                          {
                                              this.ID, actualId.ToString(), this.LookupTypeId,
                                              this.Code, this.Description, this.ExternalCode, SqlBinding.BoolToTF(this.Active),
                                              SqlBinding.BoolToTF(this.System), this.DisplayOrder,rowType,tableName
                                          };
		}
		#endregion

		#region Properties

		public IntegerAttribute IDAttribute
		{
			get{return id;}
		}
        public IntegerAttribute ActualIdAttribute
	    {
	        get { return actualId; }
	    }
	    public IntegerAttribute LookupTypeIdAttribute
		{
			get{return lookupTypeId;}
		}
		public StringAttribute DescriptionAttribute
		{
			get	{return description;}
		}
		public StringAttribute CodeAttribute
		{
			get	{return code;}
		}
		public StringAttribute ExternalCodeAttribute
		{
			get	{return externalCode;}
		}
		public BoolAttribute ActiveAttribute
		{
			get	{return active;}
		}
		public BoolAttribute SystemAttribute
		{
			get	{return system;}
		}
		public IntegerAttribute DisplayOrderAttribute
		{
			get	{return displayOrder;}
		}
        public StringAttribute RowTypeAttribute
		{
			get	{return rowType;}
		}
          public StringAttribute TableNameAttribute
		{
			get	{return tableName;}
		}
		public int ID
		{
			get{return id.Value;}
			set{id.Value = value;}
		}
        public int ActuaId
        {
            get { return actualId.Value; }
            set { actualId.Value = value; }
        }
		public int LookupTypeId
		{
			get{return lookupTypeId.Value;}
			set{lookupTypeId.Value = value;}
		}
		public string Description
		{
			get	{return description.Value;}
			set	{description.Value = value;}
		}
		public string Code
		{
			get	{return code.Value;}
			set	{code.Value = value;}
		}
		public string ExternalCode
		{
			get	{return externalCode.Value;}
			set	{externalCode.Value = value;}
		}
		public bool Active
		{
			get	{return active.Value;}
			set	{active.Value = value;}
		}
		public bool System
		{
			get	{return system.Value;}
			set	{system.Value = value;}
		}
		public int DisplayOrder
		{
			get	{return displayOrder.Value;}
			set	{displayOrder.Value = value;}
		}

        public string RowType
		{
			get	{return rowType.Value;}
			set	{rowType.Value = value;}
		}
        public string TableName
		{
			get	{return tableName.Value;}
			set	{tableName.Value = value;}
        }
		public override string ToString()
		{
			return this.Description;
		}
		#endregion

		#region IIDCodeDescriptionEntity Members and implementation referral

		public AttributesCollection Attributes
		{
			get {return attributes;}
		}
		/// <summary>
		/// The explicit interface members pass through to the public properties, so both views read
		/// and write the same attributes.
		/// </summary>
		int IIDCodeDescriptionEntity.ID
		{
			get {return ID;}
		}
		string IIDCodeDescriptionEntity.Code
		{
			get {return Code;}
		}
		string IIDCodeDescriptionEntity.Description
		{
			get {return Description;}
			set {Description = value;}
		}
		bool IIDCodeDescriptionInactiveEntity.Active
		{
			get {return Active;}
		}
		#endregion

		#region IComparable Members

		public int CompareTo(object obj)
		{
			LookupValue tempObject = obj as LookupValue;
			int comparison;
			// Only the sign of the DisplayOrder difference is returned: 3 against 5 gives -2 and
			// so -1, 7 against 2 gives 1, and equal orders give 0.
			comparison = this.DisplayOrder - tempObject.DisplayOrder;
			if (comparison < 0)
			{
				return -1;
			}
			else
			{
				if (comparison > 0)
				{
					return 1;
				}
				else // ==
				{
					return comparison;
				}
			}
		}

		#endregion
	}
}
