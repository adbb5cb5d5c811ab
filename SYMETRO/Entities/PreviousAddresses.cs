/*
 * A list attribute of PreviousAddress items, backed by an ArrayList and filled row by row from a
 * DataTable.
 */
namespace SYMETRO.Entities 
{
	using System.Collections;
	using System.Data;

	/// <summary>
	/// Collection of previous addresses
	/// </summary>
	public class PreviousAddresses: ListAttribute
	{
		public PreviousAddresses( InformationDomainEnum infoDomain ) : base (infoDomain )
		{
		}
		public PreviousAddresses(InformationDomainEnum infoDomain, DataTable data):this(infoDomain)
		{
			Populate(data);
		}
		protected override IList createEmptyList()
		{
			return new ArrayList() ;
		}
		public void Populate(DataTable data)
		{
			foreach (DataRow dataRow in data.Rows)
			{
				// Each item gets this list's information domain. Populate only appends, so calling
				// it twice keeps the earlier rows.
				Add(new PreviousAddress(base.InformationDomain, dataRow,data.Columns)) ;
				
			}
		}
		public void Add(PreviousAddress instance)
		{
			this.Value.Add(instance) ;
		}
	}
}
