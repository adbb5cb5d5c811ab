/*
 * A collection of P16EmploymentType entities, one per table row and in row order.
 */
namespace SYMETRO.Entities
{
	using System.Data;

	/// <summary>
	/// Summary description for P16EmploymentTypes.
	/// </summary>
	public class P16EmploymentTypes : SYMETRO.Entities.ExtendedDataLookups
	{
		public P16EmploymentTypes(DataTable table)
		{
			foreach (DataRow row in table.Rows)
				Add(new P16EmploymentType(row));
		}
	}
}
