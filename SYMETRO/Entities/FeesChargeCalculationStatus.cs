/*
 * Lookup entity for a charge calculation status, filled from a row whose charge_code_status_id,
 * Code, Description and active columns bind to the inherited attributes.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesChargeCalculationStatus : AbstractDataLookup
	{
		public FeesChargeCalculationStatus()
		{
			initialiseAttributes();
		}

		public void initialiseAttributes()
		{
		}


		public FeesChargeCalculationStatus( DataRow dataRow )
		{
			SqlBinding.BindAttribute( dataRow, "charge_code_status_id", id );
			SqlBinding.BindAttribute( dataRow, "Code", code );
			SqlBinding.BindAttribute( dataRow, "Description", description );
			SqlBinding.BindAttribute( dataRow, "active", active );

			// Active is forced true regardless of the bound column.
			active.Value = true;
		}
	}
}
