using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Dravitec Mothertongue Collection,from Group Type DRAVITEC_MOTHERTONGUE. From
	/// base_group_type table.
	/// </summary>
	public class DRAVITECMotherTongues : AbstractGroups
	{
		/// <summary>
		/// Builds one DRAVITECMotherTongue per row, in row order, under the DFESTONGUE type.
		/// </summary>
		public DRAVITECMotherTongues (DataTable table) : base (BaseGroupTypeEnum.DFESTONGUE)
		{
			foreach (DataRow row in table.Rows)
			{
				this.Add(new DRAVITECMotherTongue (this.BaseGroupType, row));
			}
		}

		public void Add(DRAVITECMotherTongue group)
		{
			base.Add(group);
		}

		/// <summary>
		/// Uses as, so an item of another type gives null rather than throwing.
		/// </summary>
		public new DRAVITECMotherTongue  Item(int index)
		{
			return base.Item(index) as DRAVITECMotherTongue ;
		}

		public new DRAVITECMotherTongue  Item(string code)
		{
			return base.ItemByCode(code) as DRAVITECMotherTongue ;
		}
	}
}
