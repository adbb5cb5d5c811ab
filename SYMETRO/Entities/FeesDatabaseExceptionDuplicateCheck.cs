

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesDatabaseExceptionDuplicateCheck.
	/// </summary>
	public class FeesDatabaseExceptionDuplicateCheck : DatabaseException
	{
		/// <summary>
		/// This property holds exception id.
		/// </summary>
		public static int ExceptionID = 437666114;

		private string message;

		/// <summary>
		/// FeesDatabaseExceptionDuplicateCheck.
		/// </summary>
		/// <param name="errorParameters">Database exceptions.</param>
		public FeesDatabaseExceptionDuplicateCheck(string[] errorParameters)
		{
			// The first error parameter wins. An empty array falls back to the translated default
			// label.
			if (errorParameters.Length > 0)
				message = errorParameters[0];
			else
				message = Cache.UserInterfaceLabel("Code is already defined.");
		}
			
		/// <summary>
		/// This property returns the gtanslated message from XML.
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
