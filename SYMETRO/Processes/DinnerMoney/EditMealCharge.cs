using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// The process implementation for the edit meal charge process.
    /// </summary>
	public class EditMealCharge : AbstractProcess
	{
		/// <summary>
		/// Process name.
		/// </summary>
		public const string PROCESS_NAME = "DinnerMoney.EditMealCharge";
		
		/// <summary>
		/// Both references are held, not copied, so edits made through this process change the
		/// collection's own entries.
		/// </summary>
		private AbstractMealCharge mealCharge;
		private AbstractMealCharges mealCharges;
		
		/// <summary>
		/// Constructor for the edit meal charge process.
		/// </summary>
		/// <param name="mealCharge">The current meal charge owned by the collection.</param>
		/// <param name="mealCharges">The collection.</param>
		public EditMealCharge(AbstractMealCharge mealCharge, AbstractMealCharges mealCharges)
		{
			this.mealCharge = mealCharge;
			this.mealCharges = mealCharges;
		}
		
		
		/// <summary>
		/// Indicates whether user is allowed to use this process.
		/// </summary>
		public bool CanUpdate
		{
			get 
			{
				// Student charges are locked while menu charging applies; other charge types
				// depend only on the permission.
				return Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.DinnerMoney) 
                    && !(mealCharge is StudentMealCharge && Entities.DinnerMoney.Cache.MenuChargingApplies);
			}
		}

		/// <summary>
		/// The current meal charge owned by the collection.
		/// </summary>
		public AbstractMealCharge MealCharge
		{
			get { return mealCharge; }
		}
		
		/// <summary>
		/// The collection.
		/// </summary>
		public AbstractMealCharges MealCharges
		{
			get { return mealCharges; }
		}
		
		/// <summary>
		/// The entity name of the object.
		/// </summary>
		public string EntityName
		{
			get 
			{
                // Any charge type not listed below, or a null charge, reports the unknown text.
                string entityName = Entities.Cache.UnknownText;
				if (mealCharge is StudentMealCharge)
				{
					entityName = StudentMealCharge.ENTITY_NAME;
				}
				else if (mealCharge is EmployeeMealCharge)
				{
					entityName = EmployeeMealCharge.ENTITY_NAME;
				}
				else if (mealCharge is AdhocMealCharge)
				{
					entityName = AdhocMealCharge.ENTITY_NAME;
				}
				else if (mealCharge is OtherSalesCharge)
				{
					entityName = OtherSalesCharge.ENTITY_NAME;
				}
                return entityName;
            }
		}


		/// <summary>
		/// Determine if the instance is still valid.
		/// </summary>
		/// <returns>True if valid, otherwise false.</returns>
		public bool Valid()
		{
			return mealCharge != null && mealCharge.Valid();
        }
		
		
		/// <summary>
		/// Determine if any changes have been made since the last load.
		/// </summary>
		/// <returns>True if changes made, otherwise false.</returns>
        public bool Changed()
		{
			return mealCharge != null && mealCharge.Changed();  
		}
		
	}
}
