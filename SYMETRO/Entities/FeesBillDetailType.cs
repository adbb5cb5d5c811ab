
/*
 * Represents a lookup entry whose four-argument constructor sets the ID, code, description and
 * active flag through the base class's attribute properties.
 */
namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesBillDetailType.
	/// </summary>
	public class FeesBillDetailType : AbstractDataLookup
	{
		public FeesBillDetailType() {}

		public FeesBillDetailType(int id, string code, string description, bool active)
		{
			IDAttribute.Value = id;
			CodeAttribute.Value = code;
			DescriptionAttribute.Value = description;
			ActiveAttribute.Value = active;
		}
	}
}
