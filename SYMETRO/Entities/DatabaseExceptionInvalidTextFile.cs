namespace SYMETRO.Entities
{
	/// <summary>
	/// Raised when the text file holds invalid ethnic codes.
	/// </summary>
	public class DatabaseExceptionInvalidTextFile : DatabaseException
	{

		#region constructors

		/// <summary>
		/// Constructs a new exception.
		/// </summary>
		/// <param name="errorParameters">The error parameters.</param>
		public DatabaseExceptionInvalidTextFile(string[] errorParameters)
		{

		}

		#endregion
		#region Fields
		public override string Message
		{
			get
			{
                // Fixed text passed through UserInterfaceLabel; errorParameters is ignored, so the
                // message does not list which codes were invalid.
                return Cache.UserInterfaceLabel("Invalid Ethnic Codes found in the text file.");
			}
		}

		public static int ExceptionID = 101;
		#endregion
	}
}
