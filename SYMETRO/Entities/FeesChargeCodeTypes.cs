/*
 * Collection of charge-code type lookups; the DataTable constructor clears it and adds one
 * FeesChargeCodeType per row.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesChargeCodeTypes : AbstractCollection
	{
		public FeesChargeCodeTypes()
		{
		}


		public FeesChargeCodeTypes( DataTable dataTable )
		{
			Clear();

			foreach ( DataRow row in dataTable.Rows )
				( (IIDCodeDescriptionEntityCollection)this ).Add( new FeesChargeCodeType( row ) );
		}
	}
}
