/*
 * Typed recoupment groups: the table constructor wraps each DataRow as a Recoupment with the
 * collection's RECOUP base group type, and the Item overloads cast the base lookups by index or
 * code.
 */
using System;

namespace SYMETRO.Entities
{
	public class Recoupment : AbstractGroup
	{
		public Recoupment()
			: base(BaseGroupTypeEnum.RECOUP) {}

		public Recoupment(BaseGroupType type, System.Data.DataRow row)
			: base(type, row) {}
	}

	public class Recoupments : AbstractGroups
	{
		public Recoupments(System.Data.DataTable table)
			: base(BaseGroupTypeEnum.RECOUP)
		{
			foreach (System.Data.DataRow row in table.Rows)
				Add(new Recoupment(this.BaseGroupType, row));
		}

		public void Add(Recoupment group)
		{
			base.Add(group);
		}

		public new Recoupment Item(int index)
		{
			return(Recoupment)base.Item(index);
		}

		public new Recoupment Item(String code)
		{
			return(Recoupment)base.ItemByCode(code);
		}
	}
}
