using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// StudentMealDefinitionSummary entity model class.
    /// </summary>
    public class StudentMealDefinitionSummary
        : AbstractMealDefinition
    {
        /// <summary>
        /// 
        /// </summary>
        public StudentMealDefinitionSummary()
            : base()
		{
		}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="mealDefinitionID"></param>
        public StudentMealDefinitionSummary(int mealDefinitionID)
            : this()
        {
            // Only the ID is set; description and meal type stay empty.
            this.mealDefinitionID.Value = mealDefinitionID;
          }
        
        /// <summary>
		/// 
		/// </summary>
		/// <param name="dataRow"></param>
		public StudentMealDefinitionSummary ( DataRow dataRow )
			: this()
		{
			populate( dataRow ) ;
        }
        
        #region Attribute properties

        /// <summary>
        /// 
        /// </summary>
        public StudentMealType MealType
        {
            // The value is null if the stored type is not an StudentMealType.
            get { return mealType.Value as StudentMealType ; }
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
                // A new reference is built on each read; it wraps Cache.GetStudentMealTypes.
                return new AbstractCollectionReference(Cache.GetStudentMealTypes);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// 
        internal override string MealDefinitionIDColumnName
        {
            get { return "student_meal_definition_id"; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal override string MealTypeIDColumnName
        {
            get
            {
                return "student_meal_type_id"; 
            }
        }
    }
}
