using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Dravitec Mothertongue Item, from Group Type DRAVITEC_MOTHERTONGUE. Individual 
	/// body of mothertongues as defined by the Department Of Education.
	/// </summary>
	public class DRAVITECMotherTongue : AbstractGroup
	{
		/// <summary>
		/// Uses the DFESTONGUE base group type for mother tongue entries.
		/// </summary>
		public DRAVITECMotherTongue() : base(BaseGroupTypeEnum.DFESTONGUE)
		{}

		public DRAVITECMotherTongue(BaseGroupType type, DataRow row) : base(type, row)
		{}
	}
}
