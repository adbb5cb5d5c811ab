/*
 * Lookup entry for a fees cost group. Its row constructor binds the lookup_value_id, code,
 * description and active columns into the ID, code, description and active attributes of the
 * AbstractDataLookup base.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesCostGroupCode.
	/// </summary>
	public class FeesCostGroupCode : AbstractDataLookup
	{
		public FeesCostGroupCode() { /* Default Constructor */ }

		public FeesCostGroupCode(DataRow dataRow)
		{      
			SqlBinding.BindAttribute(dataRow, "lookup_value_id", base.IDAttribute);
			SqlBinding.BindAttribute(dataRow, "code", base.CodeAttribute);
			SqlBinding.BindAttribute(dataRow, "description", base.DescriptionAttribute);
			SqlBinding.BindAttribute(dataRow, "active", base.ActiveAttribute);
		}
	}
}
