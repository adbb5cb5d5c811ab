/*
 * Lookup entity for a charge calculation method, filled from a database row into the inherited id,
 * code, description and active attributes.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesChargeCalculationMethod : AbstractDataLookup
	{
		public FeesChargeCalculationMethod()
		{
			initialiseAttributes();
		}

		public void initialiseAttributes()
		{
		}


		public FeesChargeCalculationMethod( DataRow dataRow )
		{
			SqlBinding.BindAttribute( dataRow, "charge_code_calc_method_id", id );
			SqlBinding.BindAttribute( dataRow, "Code", code );
			SqlBinding.BindAttribute( dataRow, "Description", description );
			SqlBinding.BindAttribute( dataRow, "active", active );

			// Forces active on after binding, whatever the row held.
			active.Value = true;
		}
	}
}
