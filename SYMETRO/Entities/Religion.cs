/*
 * Typed religion groups, built one per DataTable row with the RELIGION base group type. The Item
 * overloads cast the base lookups to Religion, and the static BaseGroupTypeCode is one writable
 * field shared by every instance.
 */
using System;

namespace SYMETRO.Entities
{
	public class Religion : AbstractGroup
	{
		public static string BaseGroupTypeCode = "Religion";

		public Religion()
			: base(BaseGroupTypeEnum.RELIGION) {}

		public Religion(BaseGroupType type, System.Data.DataRow row)
			: base(type, row) {}
	}

	public class Religions : AbstractGroups
	{
		public Religions(System.Data.DataTable table)
			: base(BaseGroupTypeEnum.RELIGION)
		{
			foreach (System.Data.DataRow row in table.Rows)
				Add(new Religion(this.BaseGroupType, row));
		}

		public void Add(Religion group)
		{
			base.Add(group);
		}

		public new Religion Item(int index)
		{
			return(Religion)base.Item(index);
		}

		public new Religion Item(String code)
		{
			return(Religion)base.ItemByCode(code);
		}
	}
}
