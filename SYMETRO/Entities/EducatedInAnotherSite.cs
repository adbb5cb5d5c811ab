/*
 * A group of the PASTORAL type, built empty or from a row.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class EducatedInAnotherSite : AbstractGroup
	{
		public EducatedInAnotherSite() : base(BaseGroupTypeEnum.PASTORAL)
		{}

		public EducatedInAnotherSite(BaseGroupType type, DataRow row) : base(type, row)
		{}
	}
}
