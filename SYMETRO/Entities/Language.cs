/*
 * Typed language groups: the table constructor turns each DataRow into a Language that shares the
 * collection's base group type, and the Item overloads return the base lookups by index or code
 * cast to Language.
 */
using System;

namespace SYMETRO.Entities
{
	public class Language : AbstractGroup
	{
		public Language()
			: base(BaseGroupTypeEnum.LANGUAGE) {}

		public Language(BaseGroupType type, System.Data.DataRow row)
			: base(type, row) {}
	}

	public class Languages : AbstractGroups
	{
		public Languages(System.Data.DataTable table)
			: base(BaseGroupTypeEnum.LANGUAGE)
		{
			foreach (System.Data.DataRow row in table.Rows)
				Add(new Language(this.BaseGroupType, row));
		}

		public void Add(Language group)
		{
			base.Add(group);
		}

		public new Language Item(int index)
		{
			return(Language)base.Item(index);
		}

		public new Language Item(String code)
		{
			return(Language)base.ItemByCode(code);
		}
	}
}
