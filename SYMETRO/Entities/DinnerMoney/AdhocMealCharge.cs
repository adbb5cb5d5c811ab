using System.Data;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// AdhocMealCharge entity model class.
    /// 
    /// {The name of this entity as seen by the user, after spelling and occupation replacements have been made: Adhoc Meal Charge}
    /// </summary>
    public class AdhocMealCharge
        : AbstractMealCharge
    {
        /// <summary>
        /// 
        /// </summary>
        internal override string DateRangeIDColumnName
        {
            get { return "adhoc_meal_charge_id"; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal override string MealDefinitionIDColumnName
        {
            get { return "adhoc_meal_definition_id"; }
        }

        /// <summary>
        /// The name of this entity as seen by the user, after spelling and occupation replacements have been made
        /// </summary>
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("Adhoc Meal Charge");

        /// <summary>
        /// 
        /// </summary>
        private AdhocMealCharge()
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="mealDefinitionID"></param>
        public AdhocMealCharge(int mealDefinitionID)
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
        public AdhocMealCharge(DataRow dataRow)
            : this()
        {
            // The base populate binds the columns, then locks the charge if it has been used.
            base.populate(dataRow);
        }
        
        /// <summary>
        /// 
        /// </summary>
        public AdhocMealCharge(AdhocMealCharge adhocMealCharge)
            : this()
        {
            Assign(adhocMealCharge);
            ClearChangeFlags();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="element"></param>
        /// <param name="mealDefinitionId"></param>
        public AdhocMealCharge(XmlElement element, int mealDefinitionId)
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
            return new AdhocMealCharge();
        }
    }
}
