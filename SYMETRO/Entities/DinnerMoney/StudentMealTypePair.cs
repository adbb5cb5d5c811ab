/*
 * Holds an imported student meal type together with an existing one as a fixed pair. The
 * constructor sets both sides once and two getters read them back.
 */
namespace SYMETRO.Entities.DinnerMoney
{
	public class
	StudentMealTypePair
	{
		#region Fields
		private readonly StudentMealType importedMealType;
		private readonly StudentMealType existingMealType;
		#endregion

		#region Properties
		public StudentMealType ImportedMealType
		{
			get
			{
				return importedMealType;
			}
		}

		public StudentMealType ExistingMealType
		{
			get
			{
				return existingMealType;
			}
		}
		#endregion

		#region Constructors
		public StudentMealTypePair(
			StudentMealType importedMealType,
			StudentMealType existingMealType
		)
		{
            // Neither argument is checked, so either side may be null.
            this.importedMealType = importedMealType;
            this.existingMealType = existingMealType;
		}
		#endregion
	}
}
