/*
 * Records one meal taken by a student, adding a free school meals eligibility flag to the shared
 * meal-taken fields. The only constructor binds from a data row, and populate adds the
 * fsm_eligible column after the base columns. Every instance shares one static reference to the
 * cached student meal types. The grid and tooltip text are built on each read from the meal type,
 * the two options, whether the type counts as a school meal on that date, and how many courses
 * that date has.
 */
using System;
using System.Data;

#region SYMETRO Using Directives

using SYMETRO.Entities;

#endregion

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// StudentMealTaken entity model class.
    /// 
    /// {The name of this entity as seen by the user, after spelling and occupation replacements have been made: Student Meal Taken}
    /// </summary>
    /// 
    [System.Diagnostics.DebuggerDisplay("PersonID={personID}, MealDate={mealDate}, MealType={mealType}, DefaultMealType={defaultMealType}, Comments={comments}, MealOption1={mealOption1}, MealOption2={mealOption2}, FSMEligible={fsmEligible}")]
    public class StudentMealTaken
        : 
        AbstractMealTaken
    {

        /// <summary>
        /// The name of this entity as seen by the user, after spelling and occupation replacements have been made
        /// </summary>
		public static readonly string ENTITY_NAME = Text.ReplaceTexts("Student Meal Taken");
        
        #region Attribute logical names
        
        /// <summary>
		/// 
		/// </summary>
        protected readonly BoolAttribute fsmEligible = new BoolAttribute(InformationDomainEnum.PersonStudentMeals, true);

        #endregion

        #region AbstractAttribute Overridden Methods

        /// <summary>
		/// 
		/// </summary>
		/// <param name="dataRow"></param>
        public StudentMealTaken(DataRow dataRow)
            : base(InformationDomainEnum.PersonStudentMeals, InformationDomainEnum.PersonMealCustodialNote)
        {
            // C# field initializers run before the base constructor, so fsmEligible already exists
            // when this override binds it.
            populate(dataRow);
        }

        #endregion

        #region Abstract Property Implementations

        #region AbstractCollectionReference members

        /// <summary>
        /// One static reference is shared by every instance, rather than a new one being created on
        /// each read as the meal pattern does.
        /// </summary>
        private static AbstractCollectionReference mealTypeAbstractCollectionReference
            = new AbstractCollectionReference(Cache.GetStudentMealTypes);
        
        /// <summary>
		/// 
		/// </summary>
        /// <returns></returns>
        protected override AbstractCollectionReference getMealTypesDelegate
        {
            get
            {
                return mealTypeAbstractCollectionReference;
            }
        }

        #endregion

        #endregion

        #region Attribute properties

        /// <summary>
        /// 
        /// </summary>
        public BoolAttribute FsmEligibleAttribute
        {
            get { return fsmEligible; }
        }

        /// <summary>
		/// 
		/// </summary>
        public StudentMealType MealType
        {
            get { return mealType.Value as StudentMealType; }
            set { mealType.Value = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public StudentMealType DefaultMealType
        {
            // There is no setter, so the default meal type changes only through loading.
            get { return defaultMealType.Value as StudentMealType; }
        }

        /// <summary>
		/// 
		/// </summary>
		public bool FsmEligible
		{
			// This reads only the value from the row, as it has no setter.
			get { return fsmEligible.Value ; }
		}

        #endregion

        #region Database

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataRow"></param>
        protected override void populate(DataRow dataRow)
        {
            // The base columns are bound first, then the one column this class adds.
            base.populate( dataRow);

            SqlBinding.BindAttribute(dataRow, "fsm_eligible", fsmEligible);
        }
        #endregion

        #region Other Students attributes

        /// <summary>
        /// 
        /// </summary>
        /// 
        public string ToolTipExtraText
        {
            // The tooltip shows codes and descriptions, while MealCodes shows codes only; both
            // come from the same builder.
            get { return GetGridText(FormatType.CodesAndDescriptions); }
        }

        /// <summary>
        /// 
        /// </summary>
        public string MealCodes
        {
            get { return GetGridText(FormatType.CodesOnly); }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="formatType"></param>
        /// <returns></returns>
        private string GetGridText(FormatType formatType)
        {
            // The school meal check depends on both the meal type and the meal date.
            bool isSchoolMeal = Cache.IsSchoolMealType(MealType, MealDate);
            
            // The course count is looked up for the same date.
            int mealCourseCountForSpecifiedDate = Cache.GetMealCoursesCountForDate(this.MealDate);

            StudentMealTypeWithOptions studentMealType = new StudentMealTypeWithOptions(MealType,
                MealOption1, MealOption2, isSchoolMeal, mealCourseCountForSpecifiedDate);
            
            // A new helper is built on each call, so the text always reflects the current meal
            // type and options.
            return studentMealType.GetGridText(formatType);
        }

        #endregion
    }
}
