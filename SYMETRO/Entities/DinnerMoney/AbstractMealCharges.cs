/*
 * Collects the meal charges of one definition and turns them into a single save XML document.
 * GetMealChargesSaveXMLContent appends one row per charge that needs saving, then names the
 * columns using the ID column names of the first item.
 */
using System;


namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Summary description for AbstractMealCharges.
    /// </summary>
    public abstract class AbstractMealCharges
        : AbstractUsableDateRanges
    {
        /// <summary>
		/// 
		/// </summary>
        protected AbstractMealCharges(InformationDomainEnum domain)
            : base(domain)
		{
        }

        #region Database

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
		public string GetMealChargesSaveXMLContent()
		{
			// A new parameter object is created on each call, so separate calls never share rows.
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter() ;

			// Unchanged charges add no rows here; see BuildMealChargeSaveXML.
			BuildMealChargesSaveXML ( xmlParameter ) ;

            // Only the first item supplies the column names, so all items are assumed to share its
            // subclass. An empty collection gives empty names for both ID columns.
            string dateRangeIdColumnName = Value.Count > 0 ? (this.Value[0] as AbstractMealCharge).DateRangeIDColumnName : String.Empty;
            string mealDefinitionIdColumnName = Value.Count > 0 ? (this.Value[0] as AbstractMealCharge).MealDefinitionIDColumnName : String.Empty;
            // The column list and the rows from BuildMealChargeSaveXML follow the same fixed
            // order.
            return xmlParameter.XMLContent(AbstractMealCharge.GetMealChargeSaveXMLColumnNames(dateRangeIdColumnName, mealDefinitionIdColumnName));
		}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="xmlParameter"></param>
        public void BuildMealChargesSaveXML(DatabaseXMLParameter xmlParameter)
        {
            // The loop casts each item to AbstractMealCharge, and an item of any other type throws
            // InvalidCastException.
            foreach (AbstractMealCharge mealCharge in Value)
            {
                mealCharge.BuildMealChargeSaveXML(xmlParameter);
            }
        }

        #endregion
    }
}
