/*
 * Builds a basic transaction type lookup entry from a data row by binding its id, code,
 * description and active columns.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A basic transaction type
	/// </summary>
	public class FeesTransactionTypeBasic : AbstractDataLookup
	{
         public FeesTransactionTypeBasic()
		{
		}

		public FeesTransactionTypeBasic(DataRow dataRow)
		{
	        SqlBinding.BindAttribute(dataRow, "basic_transaction_type_id", id);
		    SqlBinding.BindAttribute(dataRow, "Code", code);
		    SqlBinding.BindAttribute(dataRow, "Description", description);
		    SqlBinding.BindAttribute(dataRow, "active", active);
		    // Replaces the bound active value, so every entry built from a row is active.
		    active.Value = true;

		}
    }
}
