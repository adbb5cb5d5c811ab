/*
 * Holds one shared, fixed list of two main-flag lookups: "T"/"Yes" at index 0 and "F"/"No" at
 * index 1. GetMain and GetSecondary return these by position, and the private constructor keeps
 * this the only instance.
 */
namespace SYMETRO.Entities
{
	public class EMailMainCollection : AbstractCollection
	{
		private EMailMainCollection()
		{
			Add(new CodeDescriptionEntity(1, "T", "Yes"));
			Add(new CodeDescriptionEntity(2, "F", "No"));
		}

		private static EMailMainCollection
			values = new EMailMainCollection();

		public static AbstractCollection GetValues()
		{
			return values;
		}
		internal static IIDCodeDescriptionEntity GetMain()
		{
			return values.ItemByIndex(0);
		}
		internal static IIDCodeDescriptionEntity GetSecondary()
		{
			return values.ItemByIndex(1);
		}
	}
}
