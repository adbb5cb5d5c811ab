/*
 * Holds the first database error parameter and resolves it as an interface label each time
 * ErrorMessage is read.
 */
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Summary description for DatabaseExceptionContractUpdate.
    /// </summary>
    public class DatabaseExceptionContractUpdate : SYMETRO.Entities.DatabaseException
    {
        public static int ExceptionID = 1003;
        private string message;
        public DatabaseExceptionContractUpdate(string[] errorParameters)
            : base()
        {
            // Reads the first element, so an empty array throws IndexOutOfRangeException here.
            message = errorParameters[0];
        }

        public string ErrorMessage
        {
            get { return Cache.UserInterfaceLabel(message); }
        }
    }
}
