/*
 * Collection of additional transaction types loaded from a DataTable, adding one
 * AdditionalTransactionType per row through the IIDCodeDescriptionEntityCollection Add. A null
 * table throws.
 */
using System;
using System.Data;


namespace SYMETRO.Entities.DinnerMoney
{
	public class AdditionalTransactionTypes : AbstractCollection
	{
		public AdditionalTransactionTypes()
		{
		}

		#region Utility methods

		public AdditionalTransactionTypes(DataTable dataTable)
			: this()
		{
			if (dataTable == null)
			{
				throw new ArgumentNullException("dataTable");
			}

			foreach (DataRow lookupRow in dataTable.Rows)
			{
				((IIDCodeDescriptionEntityCollection)this).Add(new AdditionalTransactionType(lookupRow));
			}
		}
		#endregion
	}
}
