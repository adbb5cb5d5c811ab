/*
 * Batch category collection holding one entry for each row of the given table, in row order.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class BAVBatchCategorys : ExtendedDataLookups
	{
		public BAVBatchCategorys(DataTable dataTable)
		{
			foreach (DataRow row in dataTable.Rows)
			{
				this.Add(new BAVBatchCategory(row));
			}
		}
		
	}
}
