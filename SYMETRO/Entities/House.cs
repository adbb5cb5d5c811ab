/*
 * Typed house groups: the table constructor wraps each DataRow, in row order, in a House tagged
 * with the collection's base group type, and the Item overloads cast the base lookups by position
 * or code to House.
 */
using System;

namespace SYMETRO.Entities
{
	public class House : AbstractGroup
	{
		public House()
			: base(BaseGroupTypeEnum.HOUSE) {}

		public House(BaseGroupType type, System.Data.DataRow row)
			: base(type, row) {}
	}

	public class Houses : AbstractGroups
	{
		public Houses(System.Data.DataTable table)
			: base(BaseGroupTypeEnum.HOUSE)
		{
			foreach (System.Data.DataRow row in table.Rows)
				Add(new House(this.BaseGroupType, row));
		}

		public void Add(House group)
		{
			base.Add(group);
		}

		public new House Item(int index)
		{
			return(House)base.Item(index);
		}

		public new House Item(String code)
		{
			return(House)base.ItemByCode(code);
		}
	}
}
