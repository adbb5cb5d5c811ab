/*
 * Holds standing-order frequencies, with one entry created for each row of the given table.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesStandingOrderFrequencys:AbstractCollection
	{
		public FeesStandingOrderFrequencys()
		{
		}
		public FeesStandingOrderFrequencys(DataTable dataTable)
		{
			foreach(DataRow lxDataRow in dataTable.Rows)
			{
				this.Add(new FeesStandingOrderFrequency(lxDataRow));
			}
		}
	}
}
