namespace SYMETRO.Entities 
{
	using System.Collections;

	/// <summary>
	/// A collection of <see cref="Person"/> class instances.
	/// </summary>
	public class Persons : System.Collections.ArrayList
	{
		/// <summary>
		/// Adds a <see cref="Person"/> to the end of the Persons.
		/// </summary>
		public int Add (Person p)
		{
			// The typed overload is offered for Person, but the inherited object-typed Add still
			// accepts anything.
			return base.Add (p);
		}
	}
}
