/*
 * Batch status collection holding one entry for each row of the given table, in row order.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class BAVBatchStatuses : ExtendedDataLookups
	{

		public BAVBatchStatuses(DataTable dataTable)
		{
			foreach (DataRow row in dataTable.Rows)
			{
				this.Add(new BAVBatchStatus(row));
			}
		}
		
	}
}
