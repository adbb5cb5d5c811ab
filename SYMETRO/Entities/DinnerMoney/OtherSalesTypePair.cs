/*
 * Holds an imported other-sales type together with an existing one as a fixed pair. The
 * constructor sets both sides once and two getters read them back.
 */
namespace SYMETRO.Entities.DinnerMoney
{
	public class
	OtherSalesTypePair
	{
		#region Fields
		private readonly OtherSalesType importedMealType;
		private readonly OtherSalesType existingMealType;
		#endregion

		#region Properties
		public OtherSalesType ImportedMealType
		{
			get
			{
				return importedMealType;
			}
		}

		public OtherSalesType ExistingMealType
		{
			get
			{
				return existingMealType;
			}
		}
		#endregion

		#region Constructors
		public OtherSalesTypePair(
			OtherSalesType importedMealType,
			OtherSalesType existingMealType
		)
		{
            // Neither argument is checked, so either side may be null.
            this.importedMealType = importedMealType;
            this.existingMealType = existingMealType;
		}
		#endregion
	}
}
