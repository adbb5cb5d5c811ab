/*
 * Loads EthnicDataSource groups from a table under the ETHNICSRC type; when the group cache is not
 * initialised, the collection's type stays null and each row's group gets null as its type.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A collection of EthnicDataSource entities.
	/// </summary>
	public class EthnicDataSources : AbstractGroups
	{
		public EthnicDataSources (DataTable table) : base (BaseGroupTypeEnum.ETHNICSRC)
		{
			foreach (DataRow row in table.Rows)
			{
				this.Add(new EthnicDataSource (this.BaseGroupType, row));
			}
		}

		public void Add(EthnicDataSource group)
		{
			base.Add(group);
		}

		public new EthnicDataSource  Item(int index)
		{
			// Uses as, so an item of another class gives null.
			return base.Item(index) as EthnicDataSource ;
		}

        public new EthnicDataSource  Item(string code)
		{
			return base.ItemByCode(code) as EthnicDataSource ;
		}
	}
}
