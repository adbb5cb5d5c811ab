/*
 * Keeps the first database error parameter as a label key and looks up its display text through
 * the cache when ErrorMessage is read.
 */
namespace SYMETRO.Processes
{
    /// <summary>
    /// Summary description for DatabaseExceptionDeleteTrainingCourse.
    /// </summary>
    public class DatabaseExceptionDeleteTrainingCourse : SYMETRO.Entities.DatabaseException
    {
        public static int ExceptionID = 1002;
        private string message;

        public DatabaseExceptionDeleteTrainingCourse(string[] errorParameters) : base()
        {
            // Needs at least one parameter; there is no fallback for an empty array.
            message = errorParameters[0];
        }
    
        public string ErrorMessage
        {
            get { return SYMETRO.Entities.Cache.UserInterfaceLabel(message);	}
        }
    }
}
