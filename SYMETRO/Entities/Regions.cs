using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for Regions.
	/// </summary>
	public class Regions : AbstractCollection
	{
		public Regions()
		{
		}
		/// <summary>
		/// Adds one region per row, in table order.
		/// </summary>
		public Regions(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				this.Add(new Region(row));
			}
		}

	}
}
