namespace SYMETRO.Entities
{
	/// <summary>
	/// Raised when a main code and its extended code are both set as active.
	/// </summary>
	public class DatabaseExceptionParentChildMismatch : DatabaseException
	{

		#region constructors

		/// <summary>
		/// Constructs a new exception.
		/// </summary>
		/// <param name="errorParameters">The error parameters.</param>
		public DatabaseExceptionParentChildMismatch(string[] errorParameters)
		{

		}

		#endregion
		#region Fields
		public override string Message
		{
			get
			{
                // Fixed text passed through UserInterfaceLabel; errorParameters is ignored, so the
                // message does not say which main and extended codes clashed.
                return Cache.UserInterfaceLabel("Main code and Extended code cannot be set as active simultaneously.");
			}
		}

		public static int ExceptionID = 102;
		#endregion
	}
}
