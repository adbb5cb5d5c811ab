namespace SYMETRO.Entities
{
    /// <summary>
    /// Raised when a save would give a record the code (e.g. a contact's NI number, a
    /// concession's code) another record already has: the database's unique key violation, 2627.
    /// The first error parameter, when given, is the message.
    /// </summary>
    public class DatabaseExceptionUniqueCodeViolated : DatabaseException
    {
        private string message;

        //customised Exception ID.
        public static int ExceptionID = 2627;

        public DatabaseExceptionUniqueCodeViolated(string[] errorParameters)
            : base()
        {
            if (errorParameters.Length > 0 && errorParameters[0].Length > 0)
            {
                message = errorParameters[0];
            }
            else
            {
                message = Cache.UserInterfaceLabel("The code entered is already in use.");
            }
        }

        public override string Message
        {
            get
            {
                return message;
            }
        }
    }

    /// <summary>
    /// Raised for database error 204, when the unique learner number entered belongs to another
    /// student.
    /// </summary>
    public class DatabaseExceptionDuplicateUniqueLearnerNumber : DatabaseException
    {
        //customised Exception ID.
        public static int ExceptionID = 204;

        public DatabaseExceptionDuplicateUniqueLearnerNumber(string[] errorParameters)
            : base()
        {
        }

        public override string Message
        {
            get
            {
                return Cache.UserInterfaceLabel("The Unique Learner Number entered is a duplicate.");
            }
        }
    }

    /// <summary>
    /// Raised for database error 205, when the unique learner number entered is not a valid one.
    /// </summary>
    public class DatabaseExceptionInvalidUniqueLearnerNumber : DatabaseException
    {
        //customised Exception ID.
        public static int ExceptionID = 205;

        public DatabaseExceptionInvalidUniqueLearnerNumber(string[] errorParameters)
            : base()
        {
        }

        public override string Message
        {
            get
            {
                return Cache.UserInterfaceLabel("The Unique Learner Number entered is not valid.");
            }
        }
    }
}
