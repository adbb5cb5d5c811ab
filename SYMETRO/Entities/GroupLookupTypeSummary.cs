/*
 * A header-only view of a group lookup type that binds the type ID, area, mode, code and
 * description from a row. Unlike GroupLookupType, it binds no base group type ID, loads no values
 * and clears no change flags.
 */
namespace SYMETRO.Entities
{
	using System.Data;

	/// <summary>
	/// Summary description for GroupLookupTypeSummary.
	/// </summary>
	public class GroupLookupTypeSummary : AbstractLookupTypeSummary
	{
		public GroupLookupTypeSummary()
		{}

		public GroupLookupTypeSummary(DataRow dataRow) : this()
		{
			Populate(dataRow);
		}

		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "lookup_group_type_id", lookupTypeID);
			SqlBinding.BindAttribute(dataRow, "lookup_area_id", lookupArea);
			SqlBinding.BindAttribute(dataRow, "lookup_mode_id", lookupMode);
			SqlBinding.BindAttribute(dataRow, "code", code);
			SqlBinding.BindAttribute(dataRow, "description", description);
		}
	}
}
