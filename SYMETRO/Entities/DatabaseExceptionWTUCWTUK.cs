namespace SYMETRO.Entities
{
	/// <summary>
	/// Raised when only one of the WTUC and WTUK codes is included.
	/// </summary>
	public class DatabaseExceptionWTUCWTUK : DatabaseException
	{

		#region constructors

		/// <summary>
		/// Constructs a new exception.
		/// </summary>
		/// <param name="errorParameters">The error parameters.</param>
		public DatabaseExceptionWTUCWTUK(string[] errorParameters)
		{

		}

		#endregion
		#region Fields
		public override string Message
		{
			get
			{
                // Fixed text passed through UserInterfaceLabel; errorParameters is ignored. The
                // rule is all or nothing: both codes, or neither.
                return Cache.UserInterfaceLabel("Either both WTUC and WTUK should be included or none of them should be included.");
			}
		}

		public static int ExceptionID = 105;
		#endregion
	}
}
