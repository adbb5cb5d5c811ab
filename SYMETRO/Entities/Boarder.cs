/*
 * A group of the BOARDER type, built empty or from a row.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class Boarder : AbstractGroup
	{
		public Boarder() : base(BaseGroupTypeEnum.BOARDER)
		{}

		public Boarder(BaseGroupType type, DataRow row) : base(type, row)
		{}
	}
}
