/*
 * Holds one PriorAttainmentCode per row of the given data table, in row order.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for PriorAttainmentCodes.
	/// </summary>
	public class PriorAttainmentCodes : AbstractCollection
	{
		public PriorAttainmentCodes()
		{
		}
		public PriorAttainmentCodes(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				this.Add(new PriorAttainmentCode(row));
			}
		}

	}
}
