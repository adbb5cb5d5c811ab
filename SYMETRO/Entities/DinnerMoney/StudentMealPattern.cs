using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// StudentMealPattern entity model class.
    /// 
    /// {The name of this entity as seen by the user, after spelling and occupation replacements have been made: Student Meal Pattern}
    /// </summary>
    public class StudentMealPattern 
		: 
		AbstractMealPattern
	{
		/// <summary>
        /// The name of this entity as seen by the user, after spelling and occupation replacements have been made
        /// </summary>
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("Student Meal Pattern");
        
		/// <summary>
		/// Null constructor
		/// </summary>
        public StudentMealPattern()
            : base(InformationDomainEnum.PersonStudentMeals)
		{
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataRow"></param>
        public StudentMealPattern ( DataRow dataRow )
            : base( dataRow , InformationDomainEnum.PersonStudentMeals )
        {
		}

        /// <summary>
        /// 
        /// </summary>
        public StudentMealPattern(StudentMealPattern studentMealPattern)
            : this()
        {
            // The copy starts with no pending changes, so it is not saved unless it is edited
            // afterwards.
            Assign(studentMealPattern);
            ClearChangeFlags();
        }

        #region Attribute properties

        /// <summary>
        /// 
        /// </summary>
        public StudentMealType SundayMealType
        {
            // Each day's getter gives null if the stored type is not a StudentMealType.
            get { return sundayMealType.Value as StudentMealType; }
            set { sundayMealType.Value = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public StudentMealType MondayMealType
        {
            get { return mondayMealType.Value as StudentMealType; }
            set { mondayMealType.Value = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public StudentMealType TuesdayMealType
        {
            get { return tuesdayMealType.Value as StudentMealType; }
            set { tuesdayMealType.Value = value; }
        }


        /// <summary>
        /// 
        /// </summary>
        public StudentMealType WednesdayMealType
        {
            get { return wednesdayMealType.Value as StudentMealType; }
            set { wednesdayMealType.Value = value; }
		}

        /// <summary>
        /// 
        /// </summary>
        public StudentMealType ThursdayMealType
        {
            get { return thursdayMealType.Value as StudentMealType; }
            set { thursdayMealType.Value = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public StudentMealType FridayMealType
        {
            get { return fridayMealType.Value as StudentMealType; }
            set { fridayMealType.Value = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public StudentMealType SaturdayMealType
        {
            get { return saturdayMealType.Value as StudentMealType; }
            set { saturdayMealType.Value = value; }
        }

        #endregion

        #region Abstract Property Implementations

        #region AbstractCollectionReference members

        /// <summary>
		/// 
		/// </summary>
        /// <returns></returns>
        protected override AbstractCollectionReference getMealTypesDelegate
        {
            get
            {
                // A new reference is built on each read, unlike StudentMealTaken, which shares
                // one.
                return new AbstractCollectionReference(Cache.GetStudentMealTypes);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override IIDCodeDescriptionEntity getDefaultMealType
        {
            // New patterns default every day to the meal type set up for new student meal
            // patterns.
            get { return Cache.Setup.StudentNewMealPatternMealType; }
        }

        #endregion

        #endregion

        #region Overridden methods

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal override AbstractUsableDateRange NewInstance()
        {
            // Gives the base a blank instance of the same concrete type for copying.
            return new StudentMealPattern();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal override string DateRangeIDColumnName
        {
            // Names the ID column that is written when this pattern is saved.
            get { return "student_meal_pattern_id"; }
        }
        #endregion
	}
}
