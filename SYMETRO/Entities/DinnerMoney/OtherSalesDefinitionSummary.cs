using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// OtherSalesDefinitionSummary entity model class.
    /// </summary>
    public class OtherSalesDefinitionSummary
        : AbstractMealDefinition
    {
        /// <summary>
        /// 
        /// </summary>
        public OtherSalesDefinitionSummary()
            : base()
		{
		}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="mealDefinitionID"></param>
        public OtherSalesDefinitionSummary(int mealDefinitionID)
            : this()
        {
            // Only the ID is set; description and meal type stay empty.
            this.mealDefinitionID.Value = mealDefinitionID;
          }
        
        /// <summary>
		/// 
		/// </summary>
		/// <param name="dataRow"></param>
		public OtherSalesDefinitionSummary ( DataRow dataRow )
			: this()
		{
			populate( dataRow ) ;
        }
        
        #region Attribute properties

        /// <summary>
        /// 
        /// </summary>
        public OtherSalesType MealType
        {
            // The value is null if the stored type is not an OtherSalesType.
            get { return mealType.Value as OtherSalesType ; }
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
                // A new reference is built on each read; it wraps Cache.GetOtherSalesTypes.
                return new AbstractCollectionReference(Cache.GetOtherSalesTypes);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// 
        internal override string MealDefinitionIDColumnName
        {
            get { return "other_sales_definition_id"; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal override string MealTypeIDColumnName
        {
            get
            {
                return "other_sales_type_id"; 
            }
        }
    }
}
