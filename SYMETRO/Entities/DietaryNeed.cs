using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A DietaryNeed is a type of group, it is the actual template for one of the
	/// student's dietary needs (or preferences?).  It only stores the type of dietarty
	/// need, not which student has it.  
	/// </summary>
	public class DietaryNeed : AbstractGroup
	{
		/// <summary>
		/// Uses the DIET base group type for dietary need templates.
		/// </summary>
		public DietaryNeed() : base(BaseGroupTypeEnum.DIET)
		{}

		public DietaryNeed(BaseGroupType type, DataRow row) : base(type, row)
		{}
	}
}
