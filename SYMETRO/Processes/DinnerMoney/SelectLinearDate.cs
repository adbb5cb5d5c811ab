/*
 * Holds the state for choosing a linear date inside an academic year: the year list, the chosen
 * year and the dates that belong to it. The process name it reports depends on the type of object
 * it was created for.
 */
#region "Using"


using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

#endregion

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// Process class - selection of a linear date within an academic year.
	/// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Prod)]
	public sealed class SelectLinearDate : AbstractProcess
	{
        #region Public constants
        public const string PROCESS_NAME_STUDENT = "DinnerMoney.SelectStudentLinearDate";
        public const string PROCESS_NAME_EMPLOYEE = "DinnerMoney.SelectEmployeeLinearDate";
        public const string PROCESS_NAME_COMMON = "DinnerMoney.SelectCommonLinearDate";
        public const string PROCESS_NAME_REGISTER = "DinnerMoney.SelectRegisterLinearDate";
        public const string PROCESS_NAME_DEFAULT = "DinnerMoney.SelectLinearDate";
        #endregion

        #region Private Members
        SYMETRO.Entities.DinnerMoney.AcademicYears academicYears;
        SYMETRO.Entities.DinnerMoney.AcademicYear selectedAcademicYear;
        #endregion

        #region Constructors and Finalisers
        /// <summary>
        /// The chosen year starts as the current academic year, so LinearDates gives dates straight
        /// away even if the caller never sets a year.
        /// </summary>
        public SelectLinearDate(object discriminator) : base(discriminator)
		{
			Cache.Populate();
            academicYears = SYMETRO.Entities.DinnerMoney.Cache.AcademicYears;
            selectedAcademicYear = academicYears.CurrentAcademicYear;
		}
        /// <summary>
        /// Checks run in order and the first type that matches wins. Any other discriminator,
        /// including null, gets the default process name.
        /// </summary>
        protected override string GetTypeName(object discriminator)
        {
            if (discriminator is StudentMealPattern)
            {
                return PROCESS_NAME_STUDENT;
            }
            else if (discriminator is EmployeeMealPattern)
            {
                return PROCESS_NAME_EMPLOYEE;
            }
            else if (discriminator is SelectStudentsEventArgs)
            {
                return PROCESS_NAME_COMMON;
            }
            else if (discriminator is StudentMealTakens)
            {
                return PROCESS_NAME_REGISTER;
            }
            return PROCESS_NAME_DEFAULT;
        }
		#endregion

        #region Public Properties

        public SYMETRO.Entities.DinnerMoney.AcademicYears AcademicYears
        {
            get { return academicYears; }
        }

        /// <summary>
        /// The setter stores any value, including null, with no check that it comes from
        /// AcademicYears.
        /// </summary>
        public SYMETRO.Entities.DinnerMoney.AcademicYear SelectedAcademicYear
        {
            get { return selectedAcademicYear; }
            set
            {
                selectedAcademicYear = value;
            }
        }
        public SYMETRO.Entities.DinnerMoney.LinearDates LinearDates
        {
            // Worked out again on every read from the cached linear dates and the chosen year, so
            // after a year change the next read gives that year's dates.
            get { return SYMETRO.Entities.DinnerMoney.Cache.LinearDates.Intersection(selectedAcademicYear, false); }
        }

        #endregion
    }
}
