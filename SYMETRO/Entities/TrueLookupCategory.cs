using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// TrueLookupCategory represents an entity that resides in the true_lookup_category
	/// table. A true_lookup_category is a category that the true_associate_lookup resides
	/// in (in effect, it's just another lookup which groups together associate lookups).
	/// </summary>
	public class TrueLookupCategory : IIDCodeDescriptionInactiveEntity, IIDCodeDescriptionEntity
	{
        #region IIDCodeDescriptionEntity Members
 
        int IIDCodeDescriptionEntity.ID
        {
            // The interface ID maps to CategoryID.
            get { return this.CategoryID; }
        }

        string IIDCodeDescriptionEntity.Code
        {
            get { return this.Code; }
        }

        string IIDCodeDescriptionEntity.Description
        {
            get { return this.Description; }
            // Assignments made through the interface are discarded, and the description keeps its
            // current value.
            set {}
        }

        #endregion

        #region IIDCodeDescriptionInactiveEntity Members

        bool IIDCodeDescriptionInactiveEntity.Active
        {
            get { return this.Active; }
        }

        #endregion

		/// <summary>All items need to implement this method because of IIDCodeDescriptionEntity,
		/// but just have it return null.</summary>
		public static AbstractCollection GetNulls() 
		{ 
			// Always returns null.
			return null;
		}

		#region Constructors
		/// <summary>Class constructor for an empty true_lookup_category.
		/// Caller sets property values using attributes.
		/// </summary>
		private TrueLookupCategory()
		{
			// The ID cannot be edited through its attribute.
			categoryID.ReadOnly = true;
		}

		/// <summary>
		/// To be used by programmer to create an entity for a specific code.
		/// </summary>
		public TrueLookupCategory(string code)
		{
			categoryID.ReadOnly = true;
			// -1 marks a category not read from a row. The description repeats the code, so
			// ToString gives, for example, "XYZ - XYZ".
			this.categoryID.Value = -1;
			this.code.Value = code;
			this.description.Value = code;
		}

		/// <summary>
		/// Class constructor for an initialized true_lookup_category object.
		/// </summary>
		/// <param name="dataRow">Data row containing the category id, code,
		/// description and whether it's active.</param>
		public TrueLookupCategory(DataRow dataRow) : this()
		{
			// Either bind attributes to SQL source or initialize them from SQL source.
			SqlBinding.BindAttribute(dataRow, "category_id", categoryID);
			// this() has already made categoryID read-only before these bindings run.
			SqlBinding.BindAttribute(dataRow, "code", code);
			SqlBinding.BindAttribute(dataRow, "description", description);
			SqlBinding.BindAttribute(dataRow, "active", active);

			// Clear change flags on object after loading data attributes.
			AbstractAttribute.ClearChangeFlags(this);
		}
		#endregion

		#region Attribute members
		/// <summary>Lets caller determine whether the attribute is immutable.
		/// Used by parent collection object when determining whether the
		/// members are in valid state.</summary>
		public IntegerAttribute CategoryIDAttribute
		{
			// DebuggerStepThrough makes the debugger step over these getters.
			[System.Diagnostics.DebuggerStepThrough]
			get { return categoryID; }
		}

		/// <summary>Lets caller determine whether the attribute is mutable.
		/// Used by parent collection object when determining whether the
		/// members are in valid state.</summary>
		public StringAttribute CodeAttribute
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return code; }
		}

		/// <summary>Lets caller determine whether the attribute is mutable and required.
		/// Used by parent collection object when determining whether the
		/// members are in valid state.</summary>
		public StringAttribute DescriptionAttribute
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return description;  }
		}

		/// <summary>Lets caller determine whether the attribute is mutable.
		/// Used by parent collection object when determining whether the
		/// members are in valid state.</summary>
		public BoolAttribute ActiveAttribute
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return active;  }
		}
		#endregion

		#region Attribute access members
		/// <summary>Lets caller determine the category's id.</summary>
		public int CategoryID
		{
			[System.Diagnostics.DebuggerStepThrough]
			get {return categoryID.Value;}
		}

		/// <summary>Lets caller determine the category's code.</summary>
		public string Code
		{
			// There is no setter here, but CodeAttribute still exposes the underlying attribute to
			// callers.
			[System.Diagnostics.DebuggerStepThrough]
			get {return code.Value;}
			// No set method since this is an immutable attribute.
		}

		/// <summary>Lets caller determine the category's description.</summary>
		public string Description
		{
			[System.Diagnostics.DebuggerStepThrough]
			get {return description.Value;}
			// No set method since this is an immutable attribute.
		}

		/// <summary>Lets caller determine the category's active status.</summary>
		public bool Active
		{
			[System.Diagnostics.DebuggerStepThrough]
			get {return active.Value;}
			// No set method since this is an immutable attribute.
		}
		#endregion

		#region Base class overrides
		public override string ToString() 
		{
			// An empty description gives just the code, so the result is "ABC" and not "ABC - ". A
			// null description would throw here.
			return this.Code + (this.Description.Length > 0 ? " - " + this.Description : "");
		}
		#endregion

		/// <summary>Attributes forming this entity.</summary>
		private IntegerAttribute categoryID = new IntegerAttribute(InformationDomainEnum.None);
		private StringAttribute code = new StringAttribute(true, InformationDomainEnum.None);
		private StringAttribute description = new StringAttribute(true, InformationDomainEnum.None);
		private BoolAttribute active = new BoolAttribute(InformationDomainEnum.None, true);
	}

	/// <summary>
	/// TrueLookupCategorys represents a collection of TrueLookupCategory objects (entities).
	/// </summary>
	public class TrueLookupCategorys : AbstractCollection
	{
		/// <summary>Class constructor.</summary>
		public TrueLookupCategorys()
		{
		}

		/// <summary>Populates the collection with data from a given DataTable.</summary>
		public void Populate(DataTable dataTable) 
		{
			// Rows are appended, so calling Populate twice adds each category again.
			foreach (DataRow row in dataTable.Rows) 
			{
				this.Add(new TrueLookupCategory(row));
			}
		}

		/// <summary>Adds lookup category to collection.</summary>
		public void Add(TrueLookupCategory lookupCategory) 
		{
			base.Add(lookupCategory);
		}
	}
}
