/*
 * Loads giro detail rows from a DataTable into a list, one FeesBillGiroDetail per row, replacing
 * earlier contents and clearing change flags so the freshly loaded list reads as unchanged.
 */
namespace SYMETRO.Entities
{
	using System.Data;

	public class FeesBillGiroDetails : ListAttribute
	{
		public FeesBillGiroDetails(InformationDomainEnum domain) : base(domain)
		{
		}

		public FeesBillGiroDetails(InformationDomainEnum domain, DataTable dataTableDetails) : base(domain)
		{
			Populate(dataTableDetails);
		}

		public void Populate(DataTable dataTableDetails)
		{
			Value.Clear();
			foreach (DataRow row in dataTableDetails.Rows)
				Value.Add(new FeesBillGiroDetail(row));
			ClearChangeFlag();
		}

		public FeesBillGiroDetail Item(int itemIndex)
		{
			// The as cast gives null rather than an exception for an element of another type.
			return Value[itemIndex] as FeesBillGiroDetail;
		}

		override protected System.Collections.IList createEmptyList()
		{
			return new System.Collections.ArrayList();
		}
	}
}
