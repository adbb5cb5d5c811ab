/*
 * Typed collection of DietaryNeed groups, loaded from a table under the DIET type.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class DietaryNeeds : AbstractGroups
	{
		/// <summary>
		/// Leaves the collection's type null, so Add does not stamp a type on added groups.
		/// </summary>
		public DietaryNeeds()
		{
		}

		public DietaryNeeds(DataTable table) : base (BaseGroupTypeEnum.DIET)
		{
			foreach (DataRow row in table.Rows)
			{
				this.Add(new DietaryNeed (this.BaseGroupType, row));
			}
		}

		public void Add(DietaryNeed group)
		{
			base.Add(group);
		}

		public new DietaryNeed  Item(int index)
		{
			return base.Item(index) as DietaryNeed ;
		}

		public new DietaryNeed  Item(string code)
		{
			return base.ItemByCode(code) as DietaryNeed ;
		}
	}
}
