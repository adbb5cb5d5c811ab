/*
 * Collection of calculation-status lookups; the DataTable constructor empties it and adds one
 * FeesChargeCalculationStatus per row, in row order.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesChargeCalculationStatuss : AbstractCollection
	{
		public FeesChargeCalculationStatuss()
		{
		}


		public FeesChargeCalculationStatuss( DataTable dataTable )
		{
			Clear();

			foreach ( DataRow row in dataTable.Rows )
				( (IIDCodeDescriptionEntityCollection)this ).Add( new FeesChargeCalculationStatus( row ) );
		}
	}
}
