using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// One group of some base group type. Its row values are held as bound attributes so they can
	/// be length-checked, and sorting and ToString both use Description.
	/// </summary>
	public class AbstractGroup : IIDCodeDescriptionInactiveEntity, IComparable
	{
		IntegerAttribute baseGroupID = new IntegerAttribute();
		StringAttribute	description = new StringAttribute(1, 32);
		BaseGroupType baseGroupType;
		StringAttribute baseGroupTypeCode = new StringAttribute(1, 60);
		IntegerAttribute baseGroupTypeID = new IntegerAttribute();
		StringAttribute	code = new StringAttribute(1, 10);
		IntegerAttribute promoteToGroup = new IntegerAttribute();
		StringAttribute active = new StringAttribute(1, 1);
		StringAttribute populateMode = new StringAttribute(1, 1);
		IntegerAttribute memberQuota = new IntegerAttribute(0,32767);
		StringAttribute shortName = new StringAttribute(0, 10);
		DateTimeAttribute lastUpdated = new DateTimeAttribute();

		protected AbstractGroup()
		{
		}

		/// <summary>
		/// The type is found by its fixed code rather than by database id. If GroupCache is not yet
		/// initialised, BaseGroupType stays null. New groups start active ("A").
		/// </summary>
		public AbstractGroup(BaseGroupTypeEnum type)
		{
			//The BaseGroupTypeEnum needs to match with the BaseGroupTypeCodesFixed list
			//So that we know which type this should be.  Otherwise we could get into 
			//a  fix  where a type id  on the databbase is changed and  our  Enum  no
			//longer  relates  to that type. Note this needs to be maintained seperately
			//from the list of base_group_types in the database.
			if (GroupCache.Initialised)
			{
				this.baseGroupType = GroupCache.BaseGroupTypes.ItemByCode
					(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[type]) as BaseGroupType;
			}
			active.Value = "A";
		}

		/// <summary>
		/// Active is taken from the row here and is not defaulted to "A".
		/// </summary>
		public AbstractGroup(BaseGroupType type, DataRow row)
		{
			PopulateWithRow(type, row);
		}

		/// <summary>
		/// Sets Active to "A" so the group reads as active through
		/// IIDCodeDescriptionInactiveEntity.
		/// </summary>
		public AbstractGroup(BaseGroupType type, Int32 id, string code, string description)
		{
			this.baseGroupType = type;
			this.ID = id;
			this.Code = code;
			this.Description = description;
			this.Active = "A";
		}

		/// <summary>
		/// Allows an group to be populated when the base_group_type_id is already known.
		/// WARNING: No checking is done on whether the row is actually for the base type
		/// specified.
		/// </summary>
		/// <param name="type">The Group Type the row is actually for. </param>
		/// <param name="row"></param>
		public virtual void PopulateWithRow(BaseGroupType type, DataRow row)
		{
			// These are the aliased row column names ("ID", "BaseGroupTypeID"), not the snake_case
			// names that BaseGroupType binds.
			SqlBinding.BindAttribute(row, "ID", this.baseGroupID);
			SqlBinding.BindAttribute(row, "BaseGroupTypeID", this.baseGroupTypeID);
			SqlBinding.BindAttribute(row, "Active", this.active);
			SqlBinding.BindAttribute(row, "Code", this.code);
			SqlBinding.BindAttribute(row, "Description", this.DescriptionAttribute);
			SqlBinding.BindAttribute(row, "PopulateMode", this.populateMode);
			SqlBinding.BindAttribute(row, "PromoteToGroup", this.promoteToGroup);
			SqlBinding.BindAttribute(row, "MemberQuota", this.memberQuota);
			SqlBinding.BindAttribute(row, "ShortName", this.shortName);
			SqlBinding.BindAttribute(row, "LastUpdated", this.lastUpdated);
			this.baseGroupType = type;
		}

		public override string ToString()
		{
			return Description;
		}

		public IntegerAttribute BaseGroupIDAttribute
		{
			get{return this.baseGroupID;}
		}

		public StringAttribute DescriptionAttribute
		{
			get{return this.description;}
		}

		public IntegerAttribute BaseGroupTypeIDAttribute
		{
			get{return this.baseGroupTypeID;}
		}

		public StringAttribute CodeAttribute
		{
			get{return this.code;}
		}

		public IntegerAttribute PromoteToGroupAttribute
		{
			get{return this.promoteToGroup;}
		}

		public StringAttribute ActiveAttribute
		{
			get{return this.active;}
		}

		public StringAttribute PopulateModeAttribute
		{
			get{return this.populateMode;}
		}

		public IntegerAttribute MemberQuotaAttribute
		{
			get{return this.memberQuota;}
		}

		public StringAttribute ShortNameAttribute
		{
			get{return this.shortName;}
		}

		public DateTimeAttribute LastUpdatedAttribute
		{
			get{return this.lastUpdated;}
		}

		public int BaseGroupID
		{
			get{return this.baseGroupID.Value;}
			set{this.baseGroupID.Value = value;}
		}

		/// <summary>
		/// ID is an alias of BaseGroupID, so both read and write the same attribute.
		/// </summary>
		public Int32 ID
		{
			get{return BaseGroupID;}
			set{this.BaseGroupID = value;}
		}

		public string Description
		{
			get{return description.Value;}
			set{description.Value = value;}
		}

		public int BaseGroupTypeID
		{
			get{return this.baseGroupTypeID.Value;}
			set{this.baseGroupTypeID.Value = value;}
		}

		public string Code
		{
			get{return code.Value;}
			set{code.Value = value;}
		}

		public int PromoteToGroup
		{
			get{return this.promoteToGroup.Value;}
			set{this.promoteToGroup.Value = value;}
		}

		public string Active
		{
			get{return this.active.Value;}
			set{this.active.Value = value;}
		}

		public string PopulateMode
		{
			get{return this.populateMode.Value;}
			set{this.populateMode.Value = value;}
		}

		public int MemberQuota
		{
			get{return this.memberQuota.Value;}
			set{this.memberQuota.Value = value;}
		}

		public string ShortName
		{
			get{return this.shortName.Value;}
			set{this.shortName.Value = value;}
		}

		public DateTime LastUpdated
		{
			get{return this.lastUpdated.Value;}
			set{this.lastUpdated.Value = value;}
		}

		public BaseGroupType BaseGroupType
		{
			get{return this.baseGroupType;}
			set{this.baseGroupType = value;}
		}

		/// <summary>
		/// Only the exact flag "A" counts as active. Any other value, including null, reads as
		/// inactive.
		/// </summary>
		bool IIDCodeDescriptionInactiveEntity.Active
		{
			get
			{
				if (this.active.Value == "A")
					return true;
				else
					return false;
			}
		}

		#region IComparable Members

		/// <summary>
		/// Orders by Description, using string.CompareTo, which is culture-sensitive.
		/// </summary>
		public int CompareTo(object obj)
		{
			AbstractGroup other = obj as AbstractGroup;
			
			return Description.CompareTo(other.Description);
		}

		#endregion
	}
}
