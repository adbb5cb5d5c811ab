

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesDatabaseExceptionDeleteCharge.
	/// </summary>
	public class FeesDatabaseExceptionDeleteCharge : DatabaseException
	{
		/// <summary>
		/// This property holds exception id.
		/// </summary>
		public static int ExceptionID = -1582356166;

		private string message;

		/// <summary>
		/// FeesDatabaseExceptionDeleteCharge.
		/// </summary>
		/// <param name="errorParameters">Database exceptions.</param>
		public FeesDatabaseExceptionDeleteCharge(string[] errorParameters)
		{
			// The first error parameter wins. An empty array falls back to the translated default
			// label.
			if (errorParameters.Length > 0)
				message = errorParameters[0];
			else
				message = Cache.UserInterfaceLabel("Batch is either posted or closed, hence cannot be deleted.");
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
