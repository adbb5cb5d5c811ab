/*
 * A fixed collection that the constructor fills with a male and a female Gender, offering typed
 * adds and lookup by position or code.
 */
namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for Genders.
	/// </summary>
	public class Genders : AbstractCollection
	{
		public Genders() 
		{
			Add(new Gender(GenderType.Male, "M", "Male", true));
			Add(new Gender(GenderType.Female, "F", "Female", true));
		}

		public void Add(Gender g)
		{
			base.Add(g);
		}

		public Gender Item(int index) 
		{
			return base.Item(index) as Gender;
		}

		public Gender Item(string code)
		{
			// A null or empty code is looked up as "U", a code the constructor does not add.
			if (code == null || code == "")
				return base.ItemByCode("U") as Gender; 
			
			return base.ItemByCode(code) as Gender; 
		}
	}
}
