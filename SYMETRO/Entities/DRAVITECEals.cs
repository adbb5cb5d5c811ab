using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Collection of Dravitec EAL stages.  From Group Type EAL_DRAVITEC from base group type tabel.
	/// </summary>
	public class DRAVITECEals : AbstractGroups
	{
		/// <summary>
		/// Builds one DRAVITECEal per row, in row order, under the DFESEAL type.
		/// </summary>
		public DRAVITECEals (DataTable table) : base (BaseGroupTypeEnum.DFESEAL)
		{
			foreach (DataRow row in table.Rows)
			{
				this.Add(new DRAVITECEal (this.BaseGroupType, row));
			}
		}

		public void Add(DRAVITECEal group)
		{
			base.Add(group);
		}

		/// <summary>
		/// Uses as, so an item of another type gives null rather than throwing.
		/// </summary>
		public new DRAVITECEal  Item(int index)
		{
			return base.Item(index) as DRAVITECEal ;
		}

		public new DRAVITECEal  Item(string code)
		{
			return base.ItemByCode(code) as DRAVITECEal ;
		}
	}
}
