/*
 * Wraps one meal pattern and its collection for editing, choosing a process name and an entity
 * name from whether the pattern is a student or an employee pattern. Update permission comes from
 * the information domain of the pattern's date range attribute, and Valid and Changed pass through
 * to the pattern, returning false when it is null.
 */
namespace SYMETRO.Processes.DinnerMoney
{
    using System.Runtime.CompilerServices;
    using SYMETRO.Entities;
    using SYMETRO.Entities.DinnerMoney;

    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Public)]
    public class EditMealPattern : AbstractProcess
    {
        #region fields

        public const string PROCESS_NAME_STUDENT = "DinnerMoney.EditStudentMealPattern";

        public const string PROCESS_NAME_EMPLOYEE = "DinnerMoney.EditEmployeeMealPattern";

        public const string PROCESS_NAME_DEFAULT = "DinnerMoney.EditMealPattern";

        #endregion

        #region constructors

        /// <summary>
        /// The pattern is passed to the base constructor as well as stored; the members below treat
        /// a null pattern as not updatable, not valid and unchanged.
        /// </summary>
        public EditMealPattern(AbstractMealPattern mealPattern, AbstractMealPatterns mealPatterns)
            : base(mealPattern)
        {
            this.mealPattern = mealPattern;
            this.mealPatterns = mealPatterns;
        }

        #endregion

        #region properties

        /// <summary>
        /// Matches on the runtime type: a student pattern gives the student name, an employee
        /// pattern the employee name, and null or any other type the default name.
        /// </summary>
        protected override string GetTypeName(object discriminator)
        {
            if (discriminator is StudentMealPattern)
            {
                return PROCESS_NAME_STUDENT;
            }

            if (discriminator is EmployeeMealPattern)
            {
                return PROCESS_NAME_EMPLOYEE;
            }

            return PROCESS_NAME_DEFAULT;
        }

        public bool CanUpdate
        {
            get
            {
                if (this.mealPattern == null)
                {
                    return false;
                }

                // Permission follows the domain of the pattern's own date range attribute rather
                // than a fixed domain.
                return SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted(this.mealPattern.DateRangeIDAttribute.InformationDomain);
            }
        }

        public AbstractMealPattern MealPattern
        {
            get { return this.mealPattern; }
        }

        public AbstractMealPatterns MealPatterns
        {
            get { return this.mealPatterns; }
        }

        public string EntityName
        {
            get
            {
                // Starts as the unknown text, which is kept for a null pattern or for a type other
                // than student or employee.
                string entityName = SYMETRO.Entities.DinnerMoney.Cache.UnknownText;

                if (this.mealPattern is StudentMealPattern)
                {
                    entityName = StudentMealPattern.ENTITY_NAME;
                }
                else if (this.mealPattern is EmployeeMealPattern)
                {
                    entityName = EmployeeMealPattern.ENTITY_NAME;
                }

                return entityName;
            }
        }

        #endregion

        #region private fields

        private AbstractMealPattern mealPattern;
        private AbstractMealPatterns mealPatterns;

        #endregion

        #region methods

        public bool Valid()
        {
            return ((this.mealPattern != null) && this.mealPattern.Valid());
        }

        public bool Changed()
        {
            return ((this.mealPattern != null) && this.mealPattern.Changed());
        }

        #endregion
    }
}
