using System;

namespace SYMETRO.Entities
{
	/// <summary>
	/// The database exception class is to encapsulate errors that occur in the database and which are
	/// generated and returned to the caller program via the RAISERROR statement in SQL Server.
	/// </summary>
	public class DatabaseExceptionSqlAccessDenied : SYMETRO.Entities.DatabaseException
	{
		const string MSG_PERMISSION_DESCRIPTION = "'{0}'";
		private string description;
		public string Description
		{
			get {return description;}
		}

		public DatabaseExceptionSqlAccessDenied(string[] errorParameters)
		{
			// Without parameters the description is the translated "Unknown" label in angle
			// brackets.
			this.description = errorParameters.Length>0 ? errorParameters[0]: "<" + Cache.UserInterfaceLabel("Unknown") +">";
		
		}

		/// <summary>
		/// This hides the base Message rather than overriding it, so code using a DatabaseException
		/// reference gets the base text.
		/// </summary>
		public string Message 
		{
			get {return String.Format(MSG_PERMISSION_DESCRIPTION, description);}
		}

		/// <summary>
		/// Do not change these values.
		/// This value is being referenced in the sp_pix_ReceiveTrace stored procedure.
		/// If this value is changed, the stored procedure must be changed also.
		/// </summary>
        public static int ExceptionID = 125849900;
	}
}
