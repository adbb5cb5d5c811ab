/*
 * Bill type lookup entry holding an ID, code, description and active flag in its inherited
 * attributes.
 */
namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesBillType.
	/// </summary>
	public class FeesBillType : AbstractDataLookup
	{
		public FeesBillType() 
		{
		}

		public FeesBillType(int id, string code, string description, bool active) 
		{
			IDAttribute.Value = id;
			CodeAttribute.Value = code;
			DescriptionAttribute.Value = description;
			ActiveAttribute.Value = active;

		}
	}
}
