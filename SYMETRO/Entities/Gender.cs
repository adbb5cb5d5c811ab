/*
 * A fixed lookup keyed by a GenderType value, with GetGender returning the lookup's code.
 */
namespace SYMETRO.Entities
{
	public class Gender: AbstractLookup
	{
		public Gender(GenderType id, string code, string description, bool active) : 
			base((int)id, code, description, active)
		{
		}
		public string GetGender
		{
			get
			{			
				return this.Code;
			}
		}
	}
}
