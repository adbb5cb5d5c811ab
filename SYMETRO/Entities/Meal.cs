/*
 * Typed meal groups: the parameterless constructor gives an empty MEAL collection, the table
 * constructor adds one Meal per DataRow in row order, and the Item overloads cast the base lookups
 * to Meal.
 */
using System;

namespace SYMETRO.Entities
{
	public class Meal : AbstractGroup
	{
		public Meal()
			: base(BaseGroupTypeEnum.MEAL) {}

		public Meal(BaseGroupType type, System.Data.DataRow row)
			: base(type, row) {}
	}

	public class Meals : AbstractGroups
	{
		public Meals()
			: base(BaseGroupTypeEnum.MEAL){}

		public Meals(System.Data.DataTable table)
			: base(BaseGroupTypeEnum.MEAL)
		{
			foreach (System.Data.DataRow row in table.Rows)
				Add(new Meal(this.BaseGroupType, row));
		}

		public void Add(Meal group)
		{
			base.Add(group);
		}

		public new Meal Item(int index)
		{
			return(Meal)base.Item(index);
		}

		public new Meal Item(String code)
		{
			return(Meal)base.ItemByCode(code);
		}
	}
}
