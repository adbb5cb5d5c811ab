/*
 * Typed registration groups: the parameterless constructor yields an empty REGGRP collection, the
 * table constructor adds one RegistrationGroup per DataRow in row order, and the Item overloads
 * cast the base lookups by index or code to RegistrationGroup.
 */
using System;

namespace SYMETRO.Entities
{
	public class RegistrationGroup : AbstractGroup
	{
		public RegistrationGroup()
			: base(BaseGroupTypeEnum.REGGRP) {}

		public RegistrationGroup(BaseGroupType type, System.Data.DataRow row)
			: base(type, row) {}
	}

	public class RegistrationGroups : AbstractGroups
	{
		public RegistrationGroups() 
			: base(BaseGroupTypeEnum.REGGRP) {}

		public RegistrationGroups(System.Data.DataTable table)
			: base(BaseGroupTypeEnum.REGGRP)
		{
			foreach (System.Data.DataRow row in table.Rows)
				Add(new RegistrationGroup(this.BaseGroupType, row));
		}

		public void Add(RegistrationGroup group)
		{
			base.Add(group);
		}

		public new RegistrationGroup Item(int index)
		{
			return(RegistrationGroup)base.Item(index);
		}

		public new RegistrationGroup Item(String code)
		{
			return(RegistrationGroup)base.ItemByCode(code);
		}
	}
}
