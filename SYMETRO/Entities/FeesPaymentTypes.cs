/*
 * Holds the list of payment types, backed by an ArrayList. Populate replaces the contents with one
 * FeesPaymentType per row and clears the change flag, so a freshly loaded list reads as unchanged.
 */
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesPaymentTypes:ListAttribute
	{
		#region - Constructor -
		public FeesPaymentTypes() : base(InformationDomainEnum.Database)
		{}

		public FeesPaymentTypes(DataTable dataTable):base(InformationDomainEnum.Database)
		{
			Populate(dataTable.Rows);
		}
		#endregion

		public void Populate(DataRowCollection rows)
		{
			Value.Clear();
			foreach(DataRow dataRow in rows)
			{
				Value.Add(new FeesPaymentType(dataRow));
			}
			ClearChangeFlag();
		}

		override protected IList createEmptyList()
		{
			return new ArrayList();
		}
	}
}
