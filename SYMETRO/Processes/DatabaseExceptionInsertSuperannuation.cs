/*
 * Exception raised when inserting superannuation data fails. It keeps the first error parameter as
 * a label key, and Message turns that key into a user interface label. ExceptionID is static and
 * shared by every instance.
 */
using System;

using System.Management.Instrumentation;
using System.Data.SqlClient;


namespace SYMETRO.Processes
{
	/// <summary>
	/// summary for DatabaseExceptionInsertSuperannuation.
	/// </summary>
	public class DatabaseExceptionInsertSuperannuation : SYMETRO.Entities.DatabaseException
	{
		#region Attribute declarations
		private string message;
		public static int ExceptionID = -1442690424;
		#endregion

		#region Construction
		/// <summary> 
		/// Constructor
		/// </summary>
		public DatabaseExceptionInsertSuperannuation(string[] errorParameters)
		{
			// The extra parameters are ignored, and an empty array leaves message null.
			if (errorParameters.Length > 0)
			{
				message = errorParameters[0];
			}
		}

		#endregion

		#region Known public properties


		public override string Message
		{
			get
			{
                // The label is looked up each time Message is read, not once at construction.
                return SYMETRO.Entities.Cache.UserInterfaceLabel(message);
			}
		}
		#endregion

		#region Known public procedures

		#endregion

	}
}
