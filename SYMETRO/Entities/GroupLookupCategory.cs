/*
 * A read-only category entity for group lookups, built either from a data row or from a bare code.
 * Each value lives in a typed attribute, and the plain properties and explicit interface members
 * only read them, so lookup lists can treat it as an ID/code/description entity. The data-row
 * constructor first runs the private constructor to mark the base group ID read-only, then binds
 * four columns, then clears change flags so that a freshly loaded category does not count as
 * edited.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Data;

	/// <summary>
	/// Summary description for GroupLookupCategory.
	/// </summary>
	public class GroupLookupCategory : IIDCodeDescriptionInactiveEntity, IIDCodeDescriptionEntity
	{
        #region Static Methods
        public static AbstractCollection GetNulls()
		{
			// Always returns null.
			return null;
		}
	#endregion
	
		#region Members

		private IntegerAttribute	baseGroupID		= new IntegerAttribute(InformationDomainEnum.Read);
		private StringAttribute		code			= new StringAttribute(true, InformationDomainEnum.Read);
		private StringAttribute     description     = new StringAttribute(true, InformationDomainEnum.Read);
        private BoolAttribute       active          = new BoolAttribute(InformationDomainEnum.Read, true);
		#endregion
	
		#region Member accessors

		public IntegerAttribute BaseGroupIDAttribute 
		{
			get { return baseGroupID; }
		}

		public StringAttribute CodeAttribute 
		{
			get { return code; }
		}

		public StringAttribute DescriptionAttribute 
		{
			get { return description; }
		}

		public BoolAttribute ActiveAttribute
		{
			get{ return active; }
		}

		public int BaseGroupID 
		{
			get { return baseGroupID.Value; }
		}

		public string Code
		{
			get { return code.Value; }
		}

		public string Description
		{
			get { return description.Value;}
		}	
	
		public bool Active
		{
			get { return active.Value; }
		}

	#endregion

		#region Constructors

		private GroupLookupCategory() { baseGroupID.ReadOnly = true;}

		/// <summary>
		/// This constructor is for those screens where mulitple codes maps to
		/// one underlying category (currently the case only in the
		/// GroupType screen). Note that we set a BaseGroupID of -1. This screen
		/// does not allow you to add/edit categories so that value is never
		/// used.
		/// </summary>
		/// <param name="code"></param>
		public GroupLookupCategory(string code) 
		{
			baseGroupID.ReadOnly = true;
			baseGroupID.Value = -1;
			this.code.Value = code;
			description.Value = code;
		}

		public GroupLookupCategory(DataRow dataRow) : this()
		{
			SqlBinding.BindAttribute(dataRow, "base_group_id", baseGroupID);
			SqlBinding.BindAttribute(dataRow, "code", code);
			SqlBinding.BindAttribute(dataRow, "description", description);
			SqlBinding.BindAttribute(dataRow, "active", active);

            // Clearing the flags after binding makes the loaded values the baseline for change
            // tracking.
            AbstractAttribute.ClearChangeFlags(this);
		}
		#endregion
	
        #region IIDCodeDescriptionEntity Members
        /// <summary>
        /// The interface ID is the base group ID, so an instance built from a bare code reports -1.
        /// </summary>
        int IIDCodeDescriptionEntity.ID
        {
            get { return BaseGroupID; }
        }

        string IIDCodeDescriptionEntity.Code
        {
            get { return Code; }
        }

        string IIDCodeDescriptionEntity.Description
        {
            get { return Description; }
            // The setter discards the value, so a description cannot be changed through the
            // interface.
            set { return; }
        }

        bool IIDCodeDescriptionInactiveEntity.Active
        {
            get { return Active; }
        }
        #endregion

        #region Object override methods
		override public string ToString() 
		{
            // For example, code "AB" with description "Alpha" gives "AB - Alpha".
            return Code + " - " + Description; 
		}
		#endregion
	}
}
