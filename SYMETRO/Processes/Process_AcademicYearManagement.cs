using System;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Enum that states what elements of an AcademicTermStructure to validate.
    /// This is used where the whole AcademicTermStructure have not been filled out eg. on the first stage
    /// of the Academic year generation, not everything is filled out yet. The rest are filled out as the user
    /// progresses along the wizard. At the end, the whole academicTermStructure object is filled out and can be saved.
    /// In later screens in the wizard you may be inserting multiple Holidays from a single grid, Holidays is to validate the whole grid
    /// rather than the single item.
    /// </summary>
    [FlagsAttribute]
    public enum AcademicYearValidation
    {
        /// <summary>
        /// Each value is a distinct power of two so stages can be combined with |.
        /// </summary>
        YearName = 1,
        WeekPattern = 2,
        Terms = 4,
        Holidays = 8,
        HalfTermHolidays = 16,
        PublicHolidays = 32,
        StaffTrainingDays = 64,
        /// <summary>
        /// 255 sets all eight low bits, covering every flag above (total 127) plus the unused 128;
        /// a flag added at 256 or higher would not be included.
        /// </summary>
        Everything = 255
    }

    public enum AcademicYearWizardMode
    {
        /// <summary>
        /// As zero, Create is the default for an unassigned mode.
        /// </summary>
        Create = 0,
        Edit = 1
    }
}
