/*
 * Typed collection of DRAVITECBoarderStatus groups loaded from a table.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class DRAVITECBoarderStatuses : AbstractGroups
	{
		/// <summary>
		/// Builds one DRAVITECBoarderStatus per row under the BOARDER type.
		/// </summary>
		public DRAVITECBoarderStatuses (DataTable table) : base (BaseGroupTypeEnum.BOARDER)
		{
			foreach (DataRow row in table.Rows)
			{
				this.Add(new DRAVITECBoarderStatus (this.BaseGroupType, row));
			}
		}

		public void Add(DRAVITECBoarderStatus group)
		{
			// Goes through the base Add, which stamps the collection's type on the group when that
			// type was resolved.
			base.Add(group);
		}

		public new DRAVITECBoarderStatus  Item(int index)
		{
			// Uses as rather than a cast, so an item of another class yields null instead of an
			// exception.
			return base.Item(index) as DRAVITECBoarderStatus ;
		}

		public new DRAVITECBoarderStatus  Item(string code)
		{
			return base.ItemByCode(code) as DRAVITECBoarderStatus ;
		}
	}
}
