using System.Data;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// OtherSalesCharge entity model class.
    /// 
    /// {The name of this entity as seen by the user, after spelling and occupation replacements have been made: Other Sales Charge}
    /// </summary>
    public class OtherSalesCharge
        : AbstractMealCharge
    {
        /// <summary>
        /// 
        /// </summary>
        internal override string DateRangeIDColumnName
        {
            get { return "other_sales_charge_id"; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal override string MealDefinitionIDColumnName
        {
            get { return "other_sales_definition_id"; }
        }

        /// <summary>
        /// The name of this entity as seen by the user, after spelling and occupation replacements have been made
        /// </summary>
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("Other Sales Charge");

        /// <summary>
        /// 
        /// </summary>
        private OtherSalesCharge()
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="mealDefinitionID"></param>
        public OtherSalesCharge(int mealDefinitionID)
            : this()
        {
			// Only the definition ID is set; the other attributes keep their defaults until they
			// are assigned.
			this.mealDefinitionID.Value = mealDefinitionID;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataRow"></param>
        public OtherSalesCharge(DataRow dataRow)
            : this()
        {
            // The base populate binds the columns, then locks the charge if it has been used.
            base.populate(dataRow);
        }
        
        /// <summary>
        /// 
        /// </summary>
        public OtherSalesCharge(OtherSalesCharge otherSalesCharge)
            : this()
        {
            Assign(otherSalesCharge);
            ClearChangeFlags();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="element"></param>
        /// <param name="mealDefinitionId"></param>
        public OtherSalesCharge(XmlElement element, int mealDefinitionId)
            : base(element, mealDefinitionId)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal override AbstractUsableDateRange NewInstance()
        {
            // Gives the base a blank instance of the same concrete type for copying.
            return new OtherSalesCharge();
        }
    }
}
