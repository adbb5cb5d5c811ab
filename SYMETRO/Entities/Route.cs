/*
 * Typed route groups: the table constructor wraps each DataRow as a Route carrying the ROUTE base
 * group type, and the Item overloads cast the base lookups by index or code to Route.
 */
using System;

namespace SYMETRO.Entities
{
	public class Route : AbstractGroup
	{
		public Route()
			: base(BaseGroupTypeEnum.ROUTE) {}

		public Route(BaseGroupType type, System.Data.DataRow row)
			: base(type, row) {}
	}

	public class Routes : AbstractGroups
	{
		public Routes(System.Data.DataTable table)
			: base(BaseGroupTypeEnum.ROUTE)
		{
			foreach (System.Data.DataRow row in table.Rows)
				Add(new Route(this.BaseGroupType, row));
		}

		public void Add(Route group)
		{
			base.Add(group);
		}

		public new Route Item(int index)
		{
			return(Route)base.Item(index);
		}

		public new Route Item(String code)
		{
			return(Route)base.ItemByCode(code);
		}
	}
}
