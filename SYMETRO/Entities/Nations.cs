/*
 * Holds Nation entries built one per row, from either a whole table or a row collection, and
 * offers a typed Add.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for Nations.
	/// </summary>
	public class Nations : ExtendedDataLookups
	{
		public Nations()
		{
		}
		

		public Nations(DataRowCollection rows)
		{
			foreach (DataRow row in rows)
			{
				this.Add(new Nation(row));
			}
		}
		public Nations(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				this.Add(new Nation(row));
			}
		}
		public void Add(Nation item)
		{
			base.Add(item);
		}
	}
}
