

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesDatabaseExceptionFiscalPeriodsCheck.
	/// </summary>
	public class FeesDatabaseExceptionFiscalPeriodsCheck : DatabaseException
	{
		/// <summary>
		/// This property holds exception id.
		/// </summary>
		public static int ExceptionID = 1428735697;

		private string message;

		/// <summary>
		/// FeesDatabaseExceptionFiscalPeriodsCheck.
		/// </summary>
		/// <param name="errorParameters">Database exceptions.</param>
		public FeesDatabaseExceptionFiscalPeriodsCheck(string[] errorParameters)
		{
			// The first error parameter wins. An empty array falls back to the translated default
			// label.
			if (errorParameters.Length > 0)
				message = errorParameters[0];
			else
				message = Cache.UserInterfaceLabel("The No of Fiscal Calendar Periods cannot be reduced, since they are in use.");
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
