using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Weekly staff meal pattern holding one staff meal type per day, Sunday to Saturday.
    /// </summary>
    public class EmployeeMealPattern : AbstractMealPattern
    {
        /// <summary>	 
        /// The Entities name.	
        /// </summary>
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("Staff Meal Pattern");
  
 
        /// <summary>		
        /// Initializes a new instance of the EmployeeMealPattern class.
        /// </summary>
        public EmployeeMealPattern() : base(InformationDomainEnum.EmployeeDinnerMoney) { }


        /// <summary>
		/// Initialises a new instance of the EmployeeMealPattern class based upon the given
		/// parameters.
		/// </summary>
        public EmployeeMealPattern(DataRow dataRow) : base(dataRow, InformationDomainEnum.EmployeeDinnerMoney) { }


        /// <summary>
		/// Initialises a new instance of the EmployeeMealPattern class based upon the given
        /// parameters.
		/// </summary>                
        public EmployeeMealPattern(EmployeeMealPattern employeeMealPattern) : this()
        {
            // Change flags are cleared after copying so the copy starts as unchanged rather than
            // as edited.
            Assign(employeeMealPattern);
            ClearChangeFlags();
        }


        // This block of code gets & sets the Sunday meal type.        
        public EmployeeMealType SundayMealType
        {
            // The "as" cast returns null when the stored value is not an EmployeeMealType.
            get { return sundayMealType.Value as EmployeeMealType; }
            set { sundayMealType.Value = value; }
        }


        // This block of code gets & sets the Monday meal type.        
        public EmployeeMealType MondayMealType
        {
            get { return mondayMealType.Value as EmployeeMealType; }
            set { mondayMealType.Value = value; }
        }


        // This block of code gets & sets the Tuesday meal type.        
        public EmployeeMealType TuesdayMealType
        {
            get { return tuesdayMealType.Value as EmployeeMealType; }
            set { tuesdayMealType.Value = value; }
        }


        // This block of code gets & sets the Wednesday meal type.        
        public EmployeeMealType WednesdayMealType
        {
            get { return wednesdayMealType.Value as EmployeeMealType; }
            set { wednesdayMealType.Value = value; }
        }


        // This block of code gets & sets the Thursday meal type.        
        public EmployeeMealType ThursdayMealType
        {
            get { return thursdayMealType.Value as EmployeeMealType; }
            set { thursdayMealType.Value = value; }
        }


        // This block of code gets & sets the Friday meal type.        
        public EmployeeMealType FridayMealType
        {
            get { return fridayMealType.Value as EmployeeMealType; }
            set { fridayMealType.Value = value; }
        }


        // This block of code gets & sets the Saturday meal type.        
        public EmployeeMealType SaturdayMealType
        {
            get { return saturdayMealType.Value as EmployeeMealType; }
            set { saturdayMealType.Value = value; }
        }


        /// <summary>
        /// Meal types for this pattern come from the staff meal type list in the cache.
        /// </summary>
        protected override AbstractCollectionReference getMealTypesDelegate
        {
            get { return new AbstractCollectionReference(Cache.GetEmployeeMealTypes); }
        }

        /// <summary>
        /// New staff patterns take their default meal type from the setup value in the cache.
        /// </summary>
        protected override IIDCodeDescriptionEntity getDefaultMealType
        {
            get { return Cache.Setup.EmployeeNewMealPatternMealType; }
        }

        /// <summary>
        /// Makes a blank staff pattern of the same kind, for base code that needs a new instance.
        /// </summary>
        internal override AbstractUsableDateRange NewInstance()
        {
            return new EmployeeMealPattern();
        }

        /// <summary>
        /// ID column name used when this pattern is bound to or saved to the database.
        /// </summary>
        internal override string DateRangeIDColumnName
        {
            get { return "employee_meal_pattern_id"; }
        }
    }
}
