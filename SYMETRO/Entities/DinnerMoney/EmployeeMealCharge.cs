using System.Data;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// EmployeeMealCharge entity model class.
    /// 
    /// {The name of this entity as seen by the user, after spelling and occupation replacements have been made: Staff Meal Charge}
    /// </summary>
    public class EmployeeMealCharge
        : AbstractMealCharge
    {
        /// <summary>
        /// 
        /// </summary>
        internal override string DateRangeIDColumnName
        {
            get { return "employee_meal_charge_id"; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal override string MealDefinitionIDColumnName
        {
            get { return "employee_meal_definition_id"; }
        }

        /// <summary>
        /// The name of this entity as seen by the user, after spelling and occupation replacements have been made
        /// </summary>
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("Staff Meal Charge");

        /// <summary>
        /// 
        /// </summary>
        private EmployeeMealCharge()
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="mealDefinitionID"></param>
        public EmployeeMealCharge(int mealDefinitionID)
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
        public EmployeeMealCharge(DataRow dataRow)
            : this()
        {
            // The base populate binds the columns, then locks the charge if it has been used.
            base.populate(dataRow);
        }
        
        /// <summary>
        /// 
        /// </summary>
        public EmployeeMealCharge(EmployeeMealCharge employeeMealCharge)
            : this()
        {
            Assign(employeeMealCharge);
            ClearChangeFlags();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="element"></param>
        /// <param name="mealDefinitionId"></param>
        public EmployeeMealCharge(XmlElement element, int mealDefinitionId)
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
            return new EmployeeMealCharge();
        }
    }
}
