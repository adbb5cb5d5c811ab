/*
 * A collection of PaymentType lookups, one per row of the given table, added through the
 * IIDCodeDescriptionEntityCollection interface; a null table throws.
 */
using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	public class
	PaymentTypes
	:
		AbstractCollection
	{
		public PaymentTypes()
		{
		}

		public PaymentTypes(DataTable dataTable)
			:
			this()
		{
			if (dataTable == null)
			{
				throw new ArgumentNullException("dataTable");
			}
			foreach (DataRow row in dataTable.Rows)
			{
				((IIDCodeDescriptionEntityCollection)this).Add(new PaymentType(row));
			}
		}
	}
}
