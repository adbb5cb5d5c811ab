namespace SYMETRO.Entities
{
	using System.Data;

	/// <summary>
	/// StudentGroundsForRemovals represents a collection of StudentGroundsForRemoval
	/// flyweight entities (each representing a student ground for removal custodial
	/// value (lookup).
	/// </summary>
	public class StudentGroundsForRemovals : ExtendedDataLookups
	{
		/// <summary>StudentGroundsForRemovals default constructor.</summary>
		public StudentGroundsForRemovals() {}

		/// <summary>Create collection given a row collection.</summary>
		public StudentGroundsForRemovals(DataRowCollection rows)
		{
			// Builds one StudentGroundsForRemoval per row, in row order. Having no rows gives an
			// empty collection.
			foreach (DataRow row in rows)
			{
				this.Add(new StudentGroundsForRemoval(row));
			}
		}

		/// <summary>Create collection given a DataTable.</summary>
		public StudentGroundsForRemovals(DataTable table) 
		{
			// Same construction as above, reading the rows of the table.
			foreach (DataRow row in table.Rows) 
			{
				this.Add(new StudentGroundsForRemoval (row));
			}
		}

		/// <summary>Adds ground for removal to collection.</summary>
		public void Add(StudentGroundsForRemoval item) 
		{
			base.Add(item);
		}
	}
}
