/*
 * Lookup entity for a charge-code type, bound from a row's charge_code_type_id, Code, Description
 * and active columns.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesChargeCodeType : AbstractDataLookup
	{
		public FeesChargeCodeType()
		{
			initialiseAttributes();
		}

		public void initialiseAttributes()
		{

		}


		public FeesChargeCodeType( DataRow dataRow )
		{
			SqlBinding.BindAttribute( dataRow, "charge_code_type_id", id );
			SqlBinding.BindAttribute( dataRow, "Code", code );
			SqlBinding.BindAttribute( dataRow, "Description", description );
			SqlBinding.BindAttribute( dataRow, "active", active );

			// Active is set true after binding, overriding the row.
			active.Value = true;
		}
	}
}
