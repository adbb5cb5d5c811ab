namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesUniqueCodeException.
	/// </summary>
	public class FeesUniqueCodeException : DatabaseException
    {
		private string message;

        /// <summary>
        /// This id identifies a database error caused by a duplicate code.
        /// </summary>
        public static int ExceptionID = 31001;

		public FeesUniqueCodeException(string[] errorParameters)
		{
			// The first parameter becomes the message; with no parameters a default label is used
			// instead.
			if (errorParameters.Length>0)
				message = errorParameters[0];
			else
				message = Cache.UserInterfaceLabel("The code entered already exists in the database .");
		}


		/// <summary>
		/// Overrides default message getter
		/// </summary>
		public override string Message
		{
			get
			{
				return message;
			}
		}
	}
}
