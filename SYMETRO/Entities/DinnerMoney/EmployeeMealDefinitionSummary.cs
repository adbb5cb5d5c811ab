using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// EmployeeMealDefinitionSummary entity model class.
    /// </summary>
    public class EmployeeMealDefinitionSummary
        : AbstractMealDefinition
    {
        /// <summary>
        /// 
        /// </summary>
        public EmployeeMealDefinitionSummary()
            : base()
		{
		}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="mealDefinitionID"></param>
        public EmployeeMealDefinitionSummary(int mealDefinitionID)
            : this()
        {
            // Only the ID is set; description and meal type stay empty.
            this.mealDefinitionID.Value = mealDefinitionID;
          }
        
        /// <summary>
		/// 
		/// </summary>
		/// <param name="dataRow"></param>
		public EmployeeMealDefinitionSummary ( DataRow dataRow )
			: this()
		{
			populate( dataRow ) ;
        }
        
        #region Attribute properties

        /// <summary>
        /// 
        /// </summary>
        public EmployeeMealType MealType
        {
            // The value is null if the stored type is not an EmployeeMealType.
            get { return mealType.Value as EmployeeMealType ; }
            set { mealType.Value = value ; }
        }

        #endregion

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal override AbstractMealCharges InternalMealCharges
        {
           // A summary carries no charges.
           get { return null; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override AbstractCollectionReference getMealTypesDelegate
        {
            get
            {
                // A new reference is built on each read; it wraps Cache.GetEmployeeMealTypes.
                return new AbstractCollectionReference(Cache.GetEmployeeMealTypes);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// 
        internal override string MealDefinitionIDColumnName
        {
            get { return "employee_meal_definition_id"; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal override string MealTypeIDColumnName
        {
            get
            {
                return "employee_meal_type_id"; 
            }
        }
    }
}
