/*
 * Builds a lookup entry from a data row, taking its id from the transaction_base_type_id column
 * plus code, description and active.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A transaction type normally
	/// </summary>
	public class FeesTransactionTypeNormally : AbstractDataLookup
	{
        public FeesTransactionTypeNormally()
		{
		}

		public FeesTransactionTypeNormally(DataRow dataRow)
		{
	        SqlBinding.BindAttribute(dataRow, "transaction_base_type_id", id);
		    SqlBinding.BindAttribute(dataRow, "Code", code);
		    SqlBinding.BindAttribute(dataRow, "Description", description);
		    SqlBinding.BindAttribute(dataRow, "active", active);
		    // Replaces the bound active value, so every entry built from a row is active.
		    active.Value = true;
		}
    }
}
