/*
 * Carries a label key taken from the database error parameters and turns it into display text when
 * ErrorMessage is read.
 */
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Summary description for DatabaseExceptionConcurrenceUpdate.
    /// </summary>
    public class DatabaseExceptionConcurrenceUpdate : SYMETRO.Entities.DatabaseException
    {
        public static int ExceptionID = -86855346;
        private string message;
        public DatabaseExceptionConcurrenceUpdate(string[] errorParameters)
            : base()
        {
            // Takes the first parameter, so the array must hold at least one element.
            message = errorParameters[0];

        }

        public string ErrorMessage
        {
            get { return Cache.UserInterfaceLabel(message); }
        }

    }
}
