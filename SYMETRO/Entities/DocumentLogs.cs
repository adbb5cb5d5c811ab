/*
 * Keeps a list of DocumentLog entries, each built from a DataTable row with the given information
 * domain and stored in an ArrayList that backs Value.
 */
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Container of Document Log entities
	/// </summary>
	public class DocumentLogs : ListAttribute
	{

		public DocumentLogs(InformationDomainEnum informationDomainEnum) : base(informationDomainEnum) {}

		public DocumentLogs(InformationDomainEnum informationDomainEnum,DataTable table) : base(informationDomainEnum)
		{
			Populate(informationDomainEnum,table);
		}
	
		/// <summary>
		/// A null table leaves the list unchanged. Rows are appended after any existing entries
		/// rather than replacing them.
		/// </summary>
		public void Populate(InformationDomainEnum informationDomainEnum,DataTable dataTable)
		{
			if (dataTable == null)
				return;

			foreach (DataRow row in dataTable.Rows)
			{
				this.Add(new DocumentLog(informationDomainEnum,row));
			}
		}
	
		/// <summary>
		/// Supplies a new ArrayList as the empty list; Add and Remove below work on Value.
		/// </summary>
		protected override IList createEmptyList()
		{
			return new ArrayList();
		}

		public void Add(DocumentLog instance)
		{
			Value.Add(instance);
		}
		public void Remove(DocumentLog instance)
		{
			Value.Remove(instance);
		}
	}
}
