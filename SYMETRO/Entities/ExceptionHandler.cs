using System;
using System.Data.SqlClient;
using System.Security.Cryptography;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Raised for database error 200. The Message property hides the base one, so it is used only
    /// when the exception is referenced by this type.
    /// </summary>
    public class DatabaseExceptionChangeNameFailed : DatabaseException
    {

        // -- VARIABLES -------------------------------------------------
        public static int ExceptionID = 200;
        // --------------------------------------------------------------


        public DatabaseExceptionChangeNameFailed(string[] errorParameters) : base() { }

        // -------------------------------------------------------------------------------
        // Returns an error message for this type of exception, customised with the given
        // parameters
        //--------------------------------------------------------------------------------
        public string Message
        {
            get
            {
                return Cache.UserInterfaceLabel("Change of name failed.");

            }
        }
    }

    public class DatabaseExceptionDataInUse : DatabaseException
    {
        private string message;

        //customised Exception ID.
        public static int ExceptionID = 30117;

        /// <summary>
        /// The first error parameter, when given, is used as the message in place of the default
        /// label.
        /// </summary>
        public DatabaseExceptionDataInUse(string[] errorParameters)
            : base()
        {
            if (errorParameters.Length > 0)
            {
                message = errorParameters[0];
                return;
            }
            else
            {
                message = Cache.UserInterfaceLabel("Data in use.");
            }

        }

        // -------------------------------------------------------------------------------
        // Returns an error message for this type of exception, customised with the given
        // parameters
        //--------------------------------------------------------------------------------
        public override string Message
        {
            get
            {
                return message;
            }
        }
    }

    class DatabaseExceptionDuplicateUPN : DatabaseException
    {
        private string _error = "The UPN entered is a duplicate";

        //customised Exception ID.
        public static int ExceptionID = 202;

        /// <summary>
        /// A supplied error text replaces the default, and both pass through UserInterfaceLabel.
        /// </summary>
        public DatabaseExceptionDuplicateUPN(string[] errorParameters)
            : base()
        {
            if (errorParameters.Length > 0)
            {
                _error = errorParameters[0];
            }
        }

        // -------------------------------------------------------------------------------
        // Returns an error message for this type of exception, customised with the given
        // parameters
        //--------------------------------------------------------------------------------
        public override string Message
        {
            get
            {
                return Cache.UserInterfaceLabel(_error);
            }
        }
    }

    public class DatabaseExceptionInvalidData : DatabaseException
    {
        private string message;

        //customised Exception ID.
        public static int ExceptionID = 30116;

        public DatabaseExceptionInvalidData(string[] errorParameters)
            : base()
        {
            if (errorParameters.Length > 0)
            {
                message = errorParameters[0];
                return;
            }
            else
            {
                message = Cache.UserInterfaceLabel("Invalid data.");
            }

        }
        // -------------------------------------------------------------------------------
        // Returns an error message for this type of exception, customised with the given
        // parameters
        //--------------------------------------------------------------------------------
        public override string Message
        {
            get
            {
                return message;
            }
        }
    }

    /// <summary>
    /// Error 201. Message hides rather than overrides, so callers holding a DatabaseException see
    /// the base message.
    /// </summary>
    class DatabaseExceptionInvalidUPNFormat : DatabaseException
    {
        // -- VARIABLES -------------------------------------------------
        public static int ExceptionID = 201;
        // --------------------------------------------------------------

        public DatabaseExceptionInvalidUPNFormat(string[] errorParameters)
            : base()
        { } 

        // -------------------------------------------------------------------------------
        // Returns an error message for this type of exception, customised with the given
        // parameters
        //-------------------------------------------------------------------------------
        public string Message
        {
            get
            {
                return Cache.UserInterfaceLabel("The UPN Format is invalid");

            }
        }
    }

    /// <summary>
    /// Error 203. Message hides the base property, as in the UPN format exception.
    /// </summary>
    class DatabaseExceptionPreviousName : DatabaseException
    {
        //customised Exception ID.
        public static int ExceptionID = 203;

        public DatabaseExceptionPreviousName(string[] errorParameters) : base() { }

        // Returns an error message for this type of exception, customised with the given parameters.
        public string Message
        {
            get
            {
                return Cache.UserInterfaceLabel("Start Dates are not unique for previous names");

            }
        }
    }

    public class DatabaseExceptionMultipleDolUpdate : DatabaseException
    {
        //customised Exception ID.
        public static int ExceptionID = 12345;

        private readonly string message;

        /// <summary>
        /// With no parameters the default label explains that changing several DOL values at once
        /// has no defined outcome.
        /// </summary>
        public DatabaseExceptionMultipleDolUpdate(string[] errorParameters)
            : base()
        {
            if (errorParameters.Length > 0)
            {
                message = errorParameters[0];
            }
            else
            {
                message = Cache.UserInterfaceLabel("Multiple school history record DOL values have been modified. This is an invalid scenario and an indeterminate outcome would result.");
            }
        }

        // -------------------------------------------------------------------------------
        // Returns an error message for this type of exception, customised with the given
        // parameters
        //--------------------------------------------------------------------------------
        public override string Message
        {
            get
            {
                return message;
            }
        }
    }

    /// <summary>
    /// Both constructors ignore their arguments; the message is always the fixed label.
    /// </summary>
    public class DatabaseExceptionIsPartnershipStudent : DatabaseException
    {
        //customised Exception ID.
        public static int ExceptionID = 45682145;

        public DatabaseExceptionIsPartnershipStudent(string procedureName) { }

        public DatabaseExceptionIsPartnershipStudent(string[] exceptionParameters) { }

        // -------------------------------------------------------------------------------
        // Returns an error message for this type of exception, customised with the given
        // parameters
        //--------------------------------------------------------------------------------
        public override string Message
        {
            get
            {
                return Cache.UserInterfaceLabel("The enrolment status of a partnership guest can not be edited.");
            }
        }
    }
}
