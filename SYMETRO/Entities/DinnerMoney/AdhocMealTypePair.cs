/*
 * Read-only pairing of an imported ad hoc meal type with an existing one. Both are set once by the
 * constructor and may be null.
 */
namespace SYMETRO.Entities.DinnerMoney
{
	public class AdhocMealTypePair
	{
		private readonly AdhocMealType importedMealType;
		private readonly AdhocMealType existingMealType;

		public AdhocMealType ImportedMealType {
			get { return importedMealType; }
		}

		public AdhocMealType ExistingMealType {
			get { return existingMealType; }
		}

		public AdhocMealTypePair (AdhocMealType importedMealType, AdhocMealType existingMealType) {
			this.importedMealType = importedMealType;
			this.existingMealType = existingMealType;
		}
	}
}
