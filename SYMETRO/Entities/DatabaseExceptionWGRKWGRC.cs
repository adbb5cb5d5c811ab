namespace SYMETRO.Entities
{
	/// <summary>
	/// Raised when only one of the WGRK and WGRC codes is included.
	/// </summary>
	public class DatabaseExceptionWGRKWGRC : DatabaseException
	{

		#region constructors

		/// <summary>
		/// Constructs a new exception.
		/// </summary>
		/// <param name="errorParameters">The error parameters.</param>
		public DatabaseExceptionWGRKWGRC(string[] errorParameters)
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
                return Cache.UserInterfaceLabel("Either both WGRK and WGRC should be included or none of them should be included");
			}
		}

		public static int ExceptionID = 104;
		#endregion
	}
}
