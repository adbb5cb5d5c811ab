using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Dinner meal option for a date and course, extending SystemLookup for convenience
    /// </summary>
    public class MealOption : AbstractSystemLookup
    {
        /// <summary>
        /// Standard code and description for the unknown meal option.
        /// </summary>
        public const string UNKNOWN_CODE = "?";

        /// <summary>
        /// Standard code and description for the unknown meal option.
        /// </summary>
        public const string UNKNOWN_DESCRIPTION = "No choice expressed";

        /// <summary>
        /// These three are bound only by the DataRow constructor. The default constructor leaves
        /// them unpopulated.
        /// </summary>
        protected readonly DateAttribute mealDate = new DateAttribute(InformationDomainEnum.LocalDataSource);
        protected readonly IntegerAttribute course = new IntegerAttribute(InformationDomainEnum.LocalDataSource);
        protected readonly BoolAttribute vegetarian = new BoolAttribute(InformationDomainEnum.LocalDataSource);

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public MealOption()
        {
        }

        /// <summary>
        ///  Fully populated 
        /// </summary>
        public MealOption(DataRow dataRow) : base(dataRow)
        {
            // Binding runs after the base constructor has bound the ID, code and description.
            SqlBinding.BindAttribute(dataRow, "meal_date", this.mealDate);
            SqlBinding.BindAttribute(dataRow, "course", this.course);
            SqlBinding.BindAttribute(dataRow, "vegetarian", this.vegetarian);
        }

        #endregion

        #region Attribute properties

        public IntegerAttribute MealOptionIDAttribute
        {
            get
            {
                return this.lookupValueID;
            }
        }

        public DateAttribute MealDateAttribute
        {
            get { return this.mealDate; }
        }

        public IntegerAttribute CourseAttribute
        {
            get { return this.course; }
        }

        public BoolAttribute VegetarianAttribute
        {
            get { return this.vegetarian; }
        }

        #endregion

        #region Convenience Properties

        /// <summary>
        ///  Convenient access to the column name to use in SQL binding, to be defined by concrete subclass 
        /// </summary>
        internal override string LookupValueIDColumnName
        {
            get
            {
                return "meal_option_id";
            }
        }

        /// <summary>
        /// Returns Code member prefixed with Date and Course. 
        /// Used by IIDCodeDescriptionEntity.Code.
        /// </summary>
        internal override string CodeForIIDCodeDescriptionEntity
        {
            get
            {
                // Uses the prefix so the same code on different dates or courses gives distinct
                // collection codes. For example, course 2 with code "V" becomes "yyyy-MM-dd|2|V"
                // with that meal date.
                return MealDateAndCoursePrefix + this.code.Value;
            }
        }

        /// <summary>
        /// Returns Description member prefixed with Date and Course. 
        /// Used by IIDCodeDescriptionEntity.Description.
        /// </summary>
        internal override string DescriptionForIIDCodeDescriptionEntity
        {
            get
            {
                return MealDateAndCoursePrefix + this.description.Value;
            }
        }

        /// <summary>
        /// Unique prefix for Code and Description to holds meal option against specific date and course.
        /// </summary>
        private string MealDateAndCoursePrefix
        {
            get
            {
                // The date is written to the day only, so the time of day never affects the
                // prefix.
                return String.Concat(mealDate.Value.ToString("yyyy-MM-dd"), "|", course.Value, "|");
            }
        }

        public int MealOptionID
        {
            get { return this.lookupValueID.Value; }
        }

        public DateTime MealDate
        {
            get { return this.mealDate.Value; }
            set { mealDate.Value = value; }
        }

        public int Course
        {
            get { return this.course.Value; }
            set { course.Value = value; }
        }

        public bool Vegetarian
        {
            get { return this.vegetarian.Value; }
            set { vegetarian.Value = value; }
        }

        #endregion

        #region Methods of a general default nature - AS A RULE DON'T EDIT!

        /// <summary>
        ///  Copies all non-ReadOnly Attribute values (including individual lookup options') from another instance of this class 
        /// </summary>
        /// <param name="that">The instance to copy from</param>
        public void Assign(MealOption that)
        {
            // There is no null check, so a null argument throws on the first access. The ID is
            // copied too, while ReadOnly flags are not.
            this.lookupValueID.Value = that.lookupValueID.Value;
            this.lookupValueID.IsNull = that.lookupValueID.IsNull;
            this.code.Value = that.code.Value;
            this.code.IsNull = that.code.IsNull;
            this.description.Value = that.description.Value;
            this.description.IsNull = that.description.IsNull;
            this.mealDate.Value = that.mealDate.Value;
            this.mealDate.IsNull = that.mealDate.IsNull;
            this.course.Value = that.course.Value;
            this.course.IsNull = that.course.IsNull;
            this.vegetarian.Value = that.vegetarian.Value;
            this.vegetarian.IsNull = that.vegetarian.IsNull;
        }

        #endregion

        /// <summary>
        /// Text for Dinner Money Meal Option
        /// </summary>
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("Meal Option");
    }
}
