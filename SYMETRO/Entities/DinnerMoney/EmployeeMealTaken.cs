/*
 * Wraps one database row of an employee's meal for a date and adds an availability flag to the
 * meal data bound by AbstractMealTaken. The constructor hands the row to populate, which lets the
 * base class bind its columns first and then reads the "available" column. Meal types come from a
 * single static collection reference built on Cache.GetEmployeeMealTypes, which is returned by the
 * getMealTypesDelegate override. The MealType and DefaultMealType accessors narrow the stored
 * values to EmployeeMealType.
 */
using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
    [System.Diagnostics.DebuggerDisplay("PersonID={personID}, MealDate={mealDate}, MealType={mealType}, DefaultMealType={defaultMealType}, Comments={comments}")]
    public class EmployeeMealTaken : AbstractMealTaken
    {
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("Employee Meal Taken");

        /// <summary>
        /// Holds true until populate binds the "available" column.
        /// </summary>
        protected readonly BoolAttribute available = new BoolAttribute(InformationDomainEnum.DinnerMoney, true);

        /// <summary>
        /// Public constructor from database.
        /// </summary>
        /// <param name="dataRow">DataRow from which the meal taken is populated.</param>
        public EmployeeMealTaken(DataRow dataRow) : base(InformationDomainEnum.DinnerMoney, InformationDomainEnum.DinnerMoney)
        {
            populate(dataRow);
        }

        /// <summary>
        /// The base populate runs first, so its columns are bound before "available" is read from
        /// the same row.
        /// </summary>
        protected override void populate(DataRow dataRow)
        {
            base.populate(dataRow);
            SqlBinding.BindAttribute(dataRow, "available", available);
        }

        /// <summary>
        /// Static, so every instance returns the same reference, which wraps the
        /// Cache.GetEmployeeMealTypes method.
        /// </summary>
        private static AbstractCollectionReference mealTypeAbstractCollectionReference =
            new AbstractCollectionReference(Cache.GetEmployeeMealTypes);

        protected override AbstractCollectionReference getMealTypesDelegate { get { return mealTypeAbstractCollectionReference; } }

        #region Accessors & Mutators
        /// <summary>
        /// Available Attribute.
        /// </summary>
        public BoolAttribute AvailableAttribute
        {
            get { return available; }
        }

        /// <summary>
        /// The meal type.
        /// </summary>
        public EmployeeMealType MealType
        {
            // The "as" cast gives null when the stored value is not an EmployeeMealType, and also
            // when no value is set.
            get { return mealType.Value as EmployeeMealType; }

            set { mealType.Value = value; }
        }

        /// <summary>
        /// The default meal type.
        /// </summary>
        public EmployeeMealType DefaultMealType
        {
            get { return defaultMealType.Value as EmployeeMealType; }
        }

        /// <summary>
        /// Is the employee available for this meal?
        /// </summary>
        public bool Available
        {
            get { return available.Value; }
        }
        #endregion
    }
}
