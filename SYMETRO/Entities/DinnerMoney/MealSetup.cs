/*
 * Builds a meal setup, a date range tied to four student meal types, from a database row. The
 * constructor hands the local data source domain to the DateRange base and then calls populate,
 * which binds the base columns first and then the setup ID and four meal type references. Each
 * meal type field resolves against the cached student meal type collection, and the convenience
 * properties cast the bound values to StudentMealType. MealSetups builds one instance per table
 * row and uses the inherited ContainsDate to pick the setup for a date.
 */
using System;
using System.Data;
using System.Diagnostics;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// This is the BE class for an editable information holder
    /// </summary>
	[DebuggerDisplay("MealSetupID={mealSetupID}, StartDate={startDate}, EndDate={endDate}, SchoolMealStudentMealType={schoolMealStudentMealType}, PackedLunchStudentMealType={packedLunchStudentMealType}, HomeStudentMealType={homeStudentMealType}, AbsentStudentMealType={absentStudentMealType}")]
    public class MealSetup : DateRange
    {
        #region "Attribute fields"

        /// <summary>
        /// Primary key, bound from the meal_setup_id column and exposed both as the attribute and
        /// as a plain int.
        /// </summary>
        protected readonly IntegerAttribute mealSetupID = new IntegerAttribute(InformationDomainEnum.LocalDataSource);

        /// <summary>
        /// Each meal type attribute refers to the collection from Cache.GetStudentMealTypes, so the
        /// ID bound from its _id column is matched to an entry of that collection.
        /// </summary>
        protected readonly EntityAttribute schoolMealStudentMealType = new EntityAttribute(InformationDomainEnum.LocalDataSource, new AbstractCollectionReference(Cache.GetStudentMealTypes));

        protected readonly EntityAttribute packedLunchStudentMealType = new EntityAttribute(InformationDomainEnum.LocalDataSource, new AbstractCollectionReference(Cache.GetStudentMealTypes));

        protected readonly EntityAttribute homeStudentMealType = new EntityAttribute(InformationDomainEnum.LocalDataSource, new AbstractCollectionReference(Cache.GetStudentMealTypes));

        protected readonly EntityAttribute absentStudentMealType = new EntityAttribute(InformationDomainEnum.LocalDataSource, new AbstractCollectionReference(Cache.GetStudentMealTypes));

        #endregion

        #region "Constructors"

        /// <summary>
        ///  Fully populated 
        /// </summary>
        public MealSetup(DataRow dataRow) : base(InformationDomainEnum.LocalDataSource)
        {
            // The base constructor has already run with only the domain, so every bound value
            // comes from this populate call.
            this.populate(dataRow);
        }

        /// <summary>
        ///  Populate from a DataRow 
        /// </summary>
        /// <param name="dataRow">DataRow</param>
        protected override void populate(DataRow dataRow)
        {
            // The inherited date range columns are bound before the setup's own columns.
            base.populate(dataRow);
            SqlBinding.BindAttribute(dataRow, "meal_setup_id", mealSetupID);
            // The four meal type columns hold IDs, one for each way a student can be recorded:
            // school meal, packed lunch, home and absent.
            SqlBinding.BindAttribute(dataRow, "school_meal_student_meal_type_id", this.schoolMealStudentMealType);
            SqlBinding.BindAttribute(dataRow, "packed_lunch_student_meal_type_id", this.packedLunchStudentMealType);
            SqlBinding.BindAttribute(dataRow, "home_student_meal_type_id", this.homeStudentMealType);
            SqlBinding.BindAttribute(dataRow, "absent_student_meal_type_id", this.absentStudentMealType);
        }

        #endregion

        #region "Attribute Properties"

        /// <summary>
        ///  Convenient access to mealSetupID 
        /// </summary>
        public IntegerAttribute MealSetupIDAttribute
        {
            get { return this.mealSetupID; }
        }

        public EntityAttribute SchoolMealStudentMealTypeAttribute
        {
            get
            {
                return this.schoolMealStudentMealType;
            }
        }

        public EntityAttribute PackedLunchStudentMealTypeAttribute
        {
            get
            {
                return this.packedLunchStudentMealType;
            }
        }

        public EntityAttribute HomeStudentMealTypeAttribute
        {
            get
            {
                return this.homeStudentMealType;
            }
        }

        public EntityAttribute AbsentStudentMealTypeAttribute
        {
            get
            {
                return this.absentStudentMealType;
            }
        }

        #endregion

        #region Convenience properties
        /// <summary>
        ///  Convenient access to mealSetupID 
        /// </summary>
        public int MealOptionID
        {
            // Returns the value bound from meal_setup_id.
            get { return this.mealSetupID.Value; }
        }

        public StudentMealType SchoolMealStudentMealType
        {
            // The explicit cast fails at run time if the attribute holds an object that is not a
            // StudentMealType.
            get { return (StudentMealType)this.schoolMealStudentMealType.Value; }
        }

        public StudentMealType PackedLunchStudentMealType
        {
            get { return (StudentMealType)this.packedLunchStudentMealType.Value; }
        }

        public StudentMealType HomeStudentMealType
        {
            get { return (StudentMealType)this.homeStudentMealType.Value; }
        }

        public StudentMealType AbsentStudentMealType
        {
            get { return (StudentMealType)this.absentStudentMealType.Value; }
        }
        #endregion

        /// <summary>
        /// Text for Dinner Money Meal Setup
        /// </summary>
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("Meal Setup");
    }
}
