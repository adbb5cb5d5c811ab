/*
 * Collection of validated address types, with one entry added for each row of the given table, in
 * row order.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class BAVAddressValidatedTypes : ExtendedDataLookups
	{
		public BAVAddressValidatedTypes(DataTable dataTable)
		{
			foreach (DataRow row in dataTable.Rows)
			{
				this.Add(new BAVAddressValidatedType(row));
			}
		}
		
	}
}
