/*
 * Represents a lookup entry read from a row: lookup_value_id becomes its ID, and code, description
 * and active are bound from their own columns.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesAwardType.
	/// </summary>
	public class FeesAwardType : AbstractDataLookup
	{
		public FeesAwardType(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "lookup_value_id", IDAttribute);
			SqlBinding.BindAttribute(dataRow, "code", CodeAttribute);
			SqlBinding.BindAttribute(dataRow, "description", DescriptionAttribute);
			SqlBinding.BindAttribute(dataRow, "active", ActiveAttribute);
        }

        public FeesAwardType() { }
	}
}
