/*
 * A collection of GroupLookupCategory entities. Populate appends one category per table row and
 * does not clear existing items first.
 */
namespace SYMETRO.Entities
{
	using System.Data;

	/// <summary>
	/// Summary description for GroupLookupCategorys.
	/// </summary>
	public class GroupLookupCategorys : AbstractCollection
	{
		#region Constructors

		public GroupLookupCategorys()
		{	
		}

		#endregion
		#region Methods

		public void Populate(DataTable dataTable)
		{
			foreach (DataRow row in dataTable.Rows)
				Add(new GroupLookupCategory(row));
		}
		
		public void Add(GroupLookupCategory lookupCategory)
		{
			base.Add(lookupCategory);
		}
		#endregion
	}
}
