/*
 * A group of the ETHNICCAT type, built empty or from a row.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class EthnicCategory : AbstractGroup
	{
		public EthnicCategory() : base(BaseGroupTypeEnum.ETHNICCAT)
		{}

		public EthnicCategory(BaseGroupType type, DataRow row) : base(type, row)
		{}
	}
}
