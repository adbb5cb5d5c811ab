/*
 * Holds one PriorAttainmentGrade per row of the given data table, in row order.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for PriorAttainmentGrades.
	/// </summary>
	public class PriorAttainmentGrades : AbstractCollection
	{
		public PriorAttainmentGrades()
		{
		}
		public PriorAttainmentGrades(DataTable dataTable)
		{
			foreach (DataRow row in dataTable.Rows)
			{
				this.Add(new PriorAttainmentGrade(row));
			}
		}
	}
}
