/*
 * Holds standing-order installment types, with one entry created for each row of the given table.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesStandingOrderInstallmentTypes:AbstractCollection
	{
		public FeesStandingOrderInstallmentTypes()
		{
		}
		public FeesStandingOrderInstallmentTypes(DataTable dataTable)
		{
			foreach(DataRow lxDataRow in dataTable.Rows)
			{
				this.Add(new FeesStandingOrderInstallmentType(lxDataRow));
			}
		}
	}
}
