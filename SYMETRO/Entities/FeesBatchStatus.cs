/*
 * Represents a batch status lookup built from a row, with batch_status_id as its ID.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesBatchStatus.
	/// </summary>
	public class FeesBatchStatus : AbstractDataLookup
	{
        public FeesBatchStatus() { }
        public FeesBatchStatus(DataRow dataRow)
		{
            SqlBinding.BindAttribute(dataRow, "batch_status_id", IDAttribute);
			SqlBinding.BindAttribute(dataRow, "code", CodeAttribute);
			SqlBinding.BindAttribute(dataRow, "description", DescriptionAttribute);
            // Active is not read from the row, so every status built from one is set active.
            active.Value = true;
        }
    }
}
