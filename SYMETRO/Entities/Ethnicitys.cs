/*
 * Builds one Ethnicity per table row under the ETHNIC type, with typed lookups.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class Ethnicitys : AbstractGroups
	{
		public Ethnicitys (DataTable table) : base (BaseGroupTypeEnum.ETHNIC)
		{
			foreach (DataRow row in table.Rows)
			{
				this.Add(new Ethnicity (this.BaseGroupType, row));
			}
		}

		public void Add(Ethnicity group)
		{
			base.Add(group);
		}

		public new Ethnicity  Item(int index)
		{
			return (Ethnicity) base.Item(index);
		}

		public new Ethnicity Item(string code)
		{
			// The cast throws if the item under that code is not an Ethnicity.
			return (Ethnicity) base.ItemByCode(code);
		}
	}
}
