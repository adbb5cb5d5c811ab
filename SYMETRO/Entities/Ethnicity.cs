/*
 * A group of the ETHNIC type, built empty or from a row.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class Ethnicity : AbstractGroup
	{
		public Ethnicity() : base(BaseGroupTypeEnum.ETHNIC)
		{}

		public Ethnicity(BaseGroupType type, DataRow row) : base(type, row)
		{}
	}
}
