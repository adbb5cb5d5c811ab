/*
 * Builds one standing-order frequency lookup entry by binding its ID, code, description and active
 * flag from a database row.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesStandingOrderFrequency:AbstractDataLookup
	{
		public FeesStandingOrderFrequency(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "standing_order_frequency_id", this.IDAttribute);
			SqlBinding.BindAttribute(dataRow, "code", this.CodeAttribute);
			SqlBinding.BindAttribute(dataRow, "description", this.DescriptionAttribute);
			SqlBinding.BindAttribute(dataRow, "active", this.ActiveAttribute);
		}
	}
}
