namespace SYMETRO.Entities
{
	/// <summary>
	/// Raised when the default extended code is missing from the file.
	/// </summary>
	public class DatabaseExceptionDefaultNotIncluded : DatabaseException
	{

		#region constructors

		/// <summary>
		/// Constructs a new exception.
		/// </summary>
		/// <param name="errorParameters">The error parameters.</param>
		public DatabaseExceptionDefaultNotIncluded(string[] errorParameters)
		{

		}

		#endregion
		#region Fields
		public override string Message
		{
			get
			{
                // Fixed text passed through UserInterfaceLabel; errorParameters is ignored, so the
                // message never names the missing code.
                return Cache.UserInterfaceLabel("Default extended code has to be included in the file.");
			}
		}

		public static int ExceptionID = 103;
		#endregion
	}
}
