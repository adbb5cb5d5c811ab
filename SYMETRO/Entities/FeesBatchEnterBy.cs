/*
 * Represents a batch entry-type lookup built from a row, taking its ID from batch_entry_type_id
 * along with its code and description.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesBatchEnterBy.
	/// </summary>
	public class FeesBatchEnterBy : AbstractDataLookup
	{
        public FeesBatchEnterBy() { }
        public FeesBatchEnterBy(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "batch_entry_type_id", IDAttribute);
            SqlBinding.BindAttribute(dataRow, "code", CodeAttribute);
            SqlBinding.BindAttribute(dataRow, "description", DescriptionAttribute);
            // Active is not bound from the row, so each entry built from one is marked active.
            active.Value = true;
        }
    }
}
