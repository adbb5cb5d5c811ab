namespace SYMETRO.Entities
{
	using System.Data;

	/// <summary>
	/// The document servers of the cache, one SYMETRO Document Server definition a row, in order of
	/// priority (the servers are tried in this order).
	/// </summary>
	public class DocumentServerDefinitionCollection : AbstractCollection
	{
		public DocumentServerDefinitionCollection(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new SYMETRODocumentServerDefinition(row));
			}
			InnerList.Sort();
		}
	}
}
