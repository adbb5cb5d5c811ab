using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Dravitec Eal Stage, from Group TYpe DRAVITEC_EAL, used to specify the SW on classes/courses.
	/// </summary>
	public class DRAVITECEal : AbstractGroup
	{
		/// <summary>
		/// Uses the DFESEAL base group type.
		/// </summary>
		public DRAVITECEal() : base(BaseGroupTypeEnum.DFESEAL)
		{}

		public DRAVITECEal(BaseGroupType type, DataRow row) : base(type, row)
		{}
	}
}
