/*
 * A group sharing the BOARDER type with Boarder, built empty or from a row.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class DRAVITECBoarderStatus : AbstractGroup
	{
		public DRAVITECBoarderStatus() : base(BaseGroupTypeEnum.BOARDER)
		{}

		public DRAVITECBoarderStatus(BaseGroupType type, DataRow row) : base(type, row)
		{}
	}
}
