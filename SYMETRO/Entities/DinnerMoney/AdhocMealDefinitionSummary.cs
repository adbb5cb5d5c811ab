/*
 * Provides the light form of an ad hoc meal definition, without charges. It supplies the column
 * names and the source of valid meal types that the abstract base needs, and returns null for the
 * charges. It is used for list rows and as the base of AdhocMealDefinition.
 */
using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// AdhocMealDefinitionSummary entity model class.
    /// </summary>
    public class AdhocMealDefinitionSummary
        : AbstractMealDefinition
    {
        /// <summary>
        /// 
        /// </summary>
        public AdhocMealDefinitionSummary()
            : base()
		{
		}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="mealDefinitionID"></param>
        public AdhocMealDefinitionSummary(int mealDefinitionID)
            : this()
        {
            // The given ID is stored as the meal definition ID; other attributes are not loaded.
            this.mealDefinitionID.Value = mealDefinitionID;
          }
        
        /// <summary>
		/// 
		/// </summary>
		/// <param name="dataRow"></param>
		public AdhocMealDefinitionSummary ( DataRow dataRow )
			: this()
		{
			// The base populate binds the ID, description, meal type and current charge from the
			// row.
			populate( dataRow ) ;
        }
        
        #region Attribute properties

        /// <summary>
        /// 
        /// </summary>
        public AdhocMealType MealType
        {
            // The as cast returns null when the stored entity is not an AdhocMealType.
            get { return mealType.Value as AdhocMealType ; }
            set { mealType.Value = value ; }
        }

        #endregion

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal override AbstractMealCharges InternalMealCharges
        {
           // A summary holds no charges, so the base BuildMealChargesSaveXML cannot be used on it.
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
                // The base constructor reads this property, and each read wraps the cache's ad hoc
                // meal type getter in a new reference.
                return new AbstractCollectionReference(Cache.GetAdhocMealTypes);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// 
        internal override string MealDefinitionIDColumnName
        {
            // This column name matches the one AdhocMealCharge uses for its meal definition ID.
            get { return "adhoc_meal_definition_id"; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal override string MealTypeIDColumnName
        {
            get
            {
                // This is the meal type column bound by populate and used when naming save
                // columns.
                return "adhoc_meal_type_id"; 
            }
        }
    }
}
