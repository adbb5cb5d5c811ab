/*
 * Holds an imported employee meal type together with an existing one as a fixed pair. The
 * constructor sets both sides once and two getters read them back.
 */
namespace SYMETRO.Entities.DinnerMoney
{
	public class
	EmployeeMealTypePair
	{
		#region Fields
		private readonly EmployeeMealType importedMealType;
		private readonly EmployeeMealType existingMealType;
		#endregion

		#region Properties
		public EmployeeMealType ImportedMealType
		{
			get
			{
				return importedMealType;
			}
		}

		public EmployeeMealType ExistingMealType
		{
			get
			{
				return existingMealType;
			}
		}
		#endregion

		#region Constructors
		public EmployeeMealTypePair(
			EmployeeMealType importedMealType,
			EmployeeMealType existingMealType
		)
		{
            // Neither argument is checked, so either side may be null.
            this.importedMealType = importedMealType;
            this.existingMealType = existingMealType;
		}
		#endregion
	}
}
