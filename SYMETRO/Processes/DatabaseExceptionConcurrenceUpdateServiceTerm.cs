/*
 * Exception for a concurrency conflict while updating a service term. It takes the first error
 * parameter as a label key and reports that key's user interface label as its message. ExceptionID
 * is a static value shared by all instances.
 */
using System;

using System.Management.Instrumentation;
using System.Data.SqlClient;


namespace SYMETRO.Processes
{
	/// <summary>
	/// summary for DatabaseExceptionConcurrenceUpdateServiceTerm.
	/// </summary>
	public class DatabaseExceptionConcurrenceUpdateServiceTerm : SYMETRO.Entities.DatabaseException
	{
		#region Attribute declarations
		private string message;
		public static int ExceptionID = -782383540;
		#endregion

		#region Construction
		/// <summary> 
		/// Constructor
		/// </summary>
		public DatabaseExceptionConcurrenceUpdateServiceTerm(string[] errorParameters)
		{
			// With an empty array, message stays null, and that null is passed to
			// UserInterfaceLabel.
			if (errorParameters.Length > 0)
			{
				message = errorParameters[0];
			}
		}

		#endregion

		#region Known public properties
		public string ErrorMessage
		{
			get
			{
                return SYMETRO.Entities.Cache.UserInterfaceLabel(message);
			}
		}

		/// <summary>
		/// This delegates to ErrorMessage, so both properties always return the same label.
		/// </summary>
		public override string Message
		{
			get
			{
				return ErrorMessage;
			}
		}
		#endregion

		#region Known public procedures

		#endregion

	}
}
