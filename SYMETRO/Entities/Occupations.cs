using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for Occupations.
	/// </summary>
	public class Occupations : AbstractCollection
	{
		/// <summary>
		/// Builds one Occupation per row in table order; an empty table gives an empty collection.
		/// </summary>
		public Occupations(DataTable table)
		{
			foreach(DataRow row in table.Rows)
			{
				this.Add( new Occupation(row) );
			}
		}
	}
}
