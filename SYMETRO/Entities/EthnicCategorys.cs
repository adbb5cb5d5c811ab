/*
 * Builds one EthnicCategory per table row under the ETHNICCAT type, with typed lookups.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class EthnicCategorys : AbstractGroups
	{
		public EthnicCategorys (DataTable table) : base (BaseGroupTypeEnum.ETHNICCAT)
		{
			foreach (DataRow row in table.Rows)
			{
				this.Add(new EthnicCategory (this.BaseGroupType, row));
			}
		}

		public void Add(EthnicCategory group)
		{
			base.Add(group);
		}

		public new EthnicCategory  Item(int index)
		{
			// The cast throws if the item at that index is not an EthnicCategory.
			return (EthnicCategory) base.Item(index);
		}

		public new EthnicCategory Item(string code)
		{
			return (EthnicCategory) base.ItemByCode(code);
		}
	}
}
