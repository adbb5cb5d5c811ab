

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesDatabaseExceptionDeleteBatch.
	/// </summary>
	public class FeesDatabaseExceptionDeleteBatch : DatabaseException
	{
		/// <summary>
		/// This property holds exception id.
		/// </summary>
		public static int ExceptionID = -1582356199;

		private string message;

		/// <summary>
		/// FeesDatabaseExceptionDeleteBatch.
		/// </summary>
		/// <param name="errorParameters">Database exceptions.</param>
		public FeesDatabaseExceptionDeleteBatch(string[] errorParameters)
		{
			// The first error parameter wins. An empty array falls back to the translated default
			// label.
			if (errorParameters.Length > 0)
				message = errorParameters[0];
			else
				message = Cache.UserInterfaceLabel("This batch is an BACS generated batch,hence cannot be deleted.");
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
