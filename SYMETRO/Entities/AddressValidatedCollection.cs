/*
 * Holds three fixed code and description entries with ids 0, 1 and 2, added in the constructor.
 * GetValues returns one shared static instance instead of building a new collection on each call.
 */
namespace SYMETRO.Entities
{
	public class AddressValidatedCollection : AbstractCollection
	{
		private static AddressValidatedCollection values = new AddressValidatedCollection();

		public AddressValidatedCollection()
		{
			((IIDCodeDescriptionEntityCollection)this).Add(new CodeDescriptionEntity(0, "F", "No"));
			((IIDCodeDescriptionEntityCollection)this).Add(new CodeDescriptionEntity(1, "S", "Star"));
			((IIDCodeDescriptionEntityCollection)this).Add(new CodeDescriptionEntity(2, "T", "Yes"));
		}

		public static AbstractCollection GetValues()
		{
			return values;
		}
	}

}
