
/*
 * Fixed lookup collection of four bill types, IDs 1 to 4, built in code rather than loaded from
 * data.
 */
namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesBillTypes.
	/// </summary>
	public class FeesBillTypes : AbstractCollection
	{
		public FeesBillTypes()
		{
			Add(new FeesBillType(1, "OS", "Outstanding Charges", true));
			Add(new FeesBillType(2, "CB", "Current Bill", true));
			Add(new FeesBillType(3, "PB", "Previous Bills", true));
			Add(new FeesBillType(4, "" +
				"CAB", "Cancelled Bills", true));
		}
	}
}
