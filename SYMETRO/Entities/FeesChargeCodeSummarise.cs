/*
 * Lookup entity for a charge-code summarise option, bound from a row's charge_code_summarise_id,
 * Code, Description and active columns.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesChargeCodeSummarise : AbstractDataLookup
	{
		public FeesChargeCodeSummarise()
		{
			initialiseAttributes();
		}

		public void initialiseAttributes()
		{

		}


		public FeesChargeCodeSummarise( DataRow dataRow )
		{
			SqlBinding.BindAttribute( dataRow, "charge_code_summarise_id", id );
			SqlBinding.BindAttribute( dataRow, "Code", code );
			SqlBinding.BindAttribute( dataRow, "Description", description );
			SqlBinding.BindAttribute( dataRow, "active", active );

			// Overrides the bound active value so every row-built instance starts active.
			active.Value = true;
		}
	}
}
