using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Represents the source from which an ethnicity can be determined.
	/// </summary>
	public class EthnicDataSource : AbstractGroup
	{
		/// <summary>
		/// Uses the ETHNICSRC base group type.
		/// </summary>
		public EthnicDataSource() : base(BaseGroupTypeEnum.ETHNICSRC)
		{}

		public EthnicDataSource(BaseGroupType type, DataRow row) : base(type, row)
		{}
	}
}
