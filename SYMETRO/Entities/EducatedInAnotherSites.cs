/*
 * Builds one EducatedInAnotherSite per table row under the PASTORAL type, and offers typed lookups
 * by index or by code.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class EducatedInAnotherSites : AbstractGroups
	{
		public EducatedInAnotherSites (DataTable table) : base (BaseGroupTypeEnum.PASTORAL)
		{
			foreach (DataRow row in table.Rows)
			{
				this.Add(new EducatedInAnotherSite (this.BaseGroupType, row));
			}
		}

		public void Add(EducatedInAnotherSite group)
		{
			base.Add(group);
		}

		public new EducatedInAnotherSite  Item(int index)
		{
			return base.Item(index) as EducatedInAnotherSite ;
		}

        public new EducatedInAnotherSite  Item(string code)
		{
			// An item of another class under that code gives null, not an exception.
			return base.ItemByCode(code) as EducatedInAnotherSite ;
		}
	}
}
