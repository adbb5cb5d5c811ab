using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for RelationTypes.
	/// </summary>
	public class RelationTypes : AbstractCollection
	{
		public RelationTypes()
		{
		}
		public RelationTypes(DataRowCollection rows)
		{
			foreach (DataRow row in rows)
			{
				this.Add(new RelationType(row));
			}
		}
		public RelationTypes(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				this.Add(new RelationType(row));
			}
		}
		public void Add(RelationType item)
		{
			base.Add(item);
		}
	}
}
