/*
 * Defines five database exception types, each with its own public static ExceptionID. Every
 * constructor takes an error parameter array. If the array has a first element, that element
 * becomes the message unchanged. Otherwise a fixed default text is passed through
 * Cache.UserInterfaceLabel. The overridden Message property returns whichever text was stored.
 */
using System.Data.SqlClient;
using System.Resources;
using SYMETRO.Entities;
using Microsoft.Win32;


namespace SYMETRO.Entities
{
    #region DatabaseExceptions

    public class DatabaseExceptionInvalidDate : DatabaseException
    {
        /// <summary>
        /// A null array throws NullReferenceException at the Length check. Elements after the first
        /// are ignored, so {"Bad date", "x"} gives the message "Bad date".
        /// </summary>
        public DatabaseExceptionInvalidDate(string[] errorParameters)
        {
			if (errorParameters.Length>0)
				this.message=errorParameters[0];
			else
				this.message=Cache.UserInterfaceLabel("Invalid date.");
        }

        /// <summary>
        /// Overrides the base Message so callers see the text chosen in the constructor, not
        /// anything set by DatabaseException.
        /// </summary>
        public override string Message
        {
            get{return this.message;}
        }

        /// <summary>
        /// Static and not readonly, so one value is shared by all instances and any assignment
        /// changes it for the whole class.
        /// </summary>
        static public int ExceptionID =  30101;

        private string message;
    }
    
    public class DatabaseExceptionBaseGroupTypeNotFound : DatabaseException
    {
        public DatabaseExceptionBaseGroupTypeNotFound(string[] errorParameters)
        {
			if (errorParameters.Length>0)
				this.message=errorParameters[0];
			else
				this.message=Cache.UserInterfaceLabel("Invalid base group type");
		}

        public override string Message
        {
			get{return this.message;}
        }
           static public int ExceptionID =  30103;
		private string message;
    }
    
    public class DatabaseExceptionEventTypeNotFound : DatabaseException
    {
        public DatabaseExceptionEventTypeNotFound(string[] errorParameters)
        {
			// An empty array falls through to the localized default, so a caller can pass new
			// string[0] to get the standard wording.
			if (errorParameters.Length>0)
				this.message = errorParameters[0];
			else
				this.message = Cache.UserInterfaceLabel("Event type does not exist.");
		}

        public override string Message
        {
			get{return this.message;}
        }
           static public int ExceptionID =  30110;
		private string message;
    }
	public class DatabaseExceptionInvalidAcademicYearID : DatabaseException
	{
		public DatabaseExceptionInvalidAcademicYearID(string[]errorParameters)
		{
			if (errorParameters.Length>0)
				this.message=errorParameters[0];
			else
				this.message=Cache.UserInterfaceLabel("Invalid academic year ID.");
		}

		public override string Message
		{
			get{return this.message;}
		}

		static public int ExceptionID = 30111;

		private string message;
	}
	public class DatabaseExceptionLockTimeout : DatabaseException
	{
		private string message;
		/// <summary>
		/// Same rule as the other constructors: a supplied first parameter wins, otherwise the
		/// lock-timeout default label is used.
		/// </summary>
		public DatabaseExceptionLockTimeout (string[] errorParameters)
		{
			if (errorParameters.Length>0)
				this.message=errorParameters[0];
			else
				this.message=Cache.UserInterfaceLabel("Database lock timeout");
		}

		public override string Message
		{
			get{return this.message;}
		}
		/// <summary>
		/// Each class here carries a different ExceptionID.
		/// </summary>
		static public int ExceptionID=30113;

	   
	}


    #endregion
}
