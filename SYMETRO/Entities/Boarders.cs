/*
 * Builds one Boarder per table row under the BOARDER type, with typed lookups.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class Boarders : AbstractGroups
	{
		public Boarders(DataTable table) : base (BaseGroupTypeEnum.BOARDER)
		{
			foreach(DataRow row in table.Rows)
			{
				this.Add(new Boarder (this.BaseGroupType, row));
			}
		}

		public void Add(Boarder group)
		{
			base.Add(group);
		}

		public new Boarder Item(int index)
		{
			// The cast throws if the item at that index is not a Boarder.
			return (Boarder) base.Item(index);
		}

		public new Boarder Item(string code)
		{
			return (Boarder) base.ItemByCode(code);
		}
	}
}
