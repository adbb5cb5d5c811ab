using System;
using System.Data;
using System.Data.SqlClient;
using SYMETRO.Common;

namespace SYMETRO.Entities
{
	/// <summary>
	/// This the Summary for holding lookup data with no children.
	/// </summary>
	public class TrueLookupTypeSummary : AbstractLookupTypeSummary
	{
		#region Attributes

		// attributes
		private BoolAttribute	used = new BoolAttribute(InformationDomainEnum.DomainTrueLookupSummary, true);

		#endregion Attributes

		#region Constructors

		/// <summary>
		/// Construct a new summary lookup type entity
		/// </summary>
		public TrueLookupTypeSummary() : base()
		{
		}

		/// <summary>
		/// Construct a new lookup type entity.
		/// </summary>
		/// <param name="lookupTypeID">Lookup Type ID</param>
		public TrueLookupTypeSummary(int lookupTypeID) : this()
		{
			// Only the ID is set. Mode, code and the other attributes stay as constructed, so
			// CanAddDeleteType sees no mode code.
			this.lookupTypeID.Value = lookupTypeID;
		}

		/// <summary>
		/// Construct a new summary lookup type entity populated from the given datarow
		///		- the datarow can contain all the required fields of the entity
		/// </summary>
		/// <param name="dataRow">data row structure</param>
		public TrueLookupTypeSummary(DataRow dataRow)
			: this()
		{
			Populate(dataRow);
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Gets a reference to the Used attribute
		/// </summary>
		public BoolAttribute UsedAttribute
		{
			get { return used; }
		}

		/// <summary>
		/// Gets the Used attribute value
		/// </summary>
		public bool Used
		{
			get { return used.Value; }
		}

		/// <summary>
		/// Determine if the current lookup type can be deleted - only user owned lookups
		/// </summary>
		public bool CanAddDeleteType
		{
			// Only user-owned types may be deleted. This matches the rule for changing the type
			// description in TrueLookupType.
			get
			{
				// user may delete their own types
				return getLookupModeCode() == LookupMode.USER_OWNED_CODE;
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
			// populate appropriately
			SqlBinding.BindAttribute(dataRow,"lookup_true_type_id",this.lookupTypeID);
			SqlBinding.BindAttribute(dataRow,"lookup_area_id",this.lookupArea);
			SqlBinding.BindAttribute(dataRow,"lookup_mode_id",this.lookupMode);
			SqlBinding.BindAttribute(dataRow,"code",this.code);
			SqlBinding.BindAttribute(dataRow,"description",this.description);
			// The summary reads a used column that the full type does not. number_of_categories is
			// not bound here.
			SqlBinding.BindAttribute(dataRow,"used",this.used);
		}

		#endregion Populate Methods

	}
}
