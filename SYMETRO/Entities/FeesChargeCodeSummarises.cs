/*
 * Collection of summarise lookups; the DataTable constructor clears it and adds one
 * FeesChargeCodeSummarise per row.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesChargeCodeSummarises : AbstractCollection
	{
		public FeesChargeCodeSummarises()
		{
		}


		public FeesChargeCodeSummarises( DataTable dataTable )
		{
			Clear();

			foreach ( DataRow row in dataTable.Rows )
				( (IIDCodeDescriptionEntityCollection)this ).Add( new FeesChargeCodeSummarise( row ) );
		}
	}
}
