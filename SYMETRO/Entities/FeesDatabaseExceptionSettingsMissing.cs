

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesDatabaseExceptionSettingsMissing.
	/// </summary>
	public class FeesDatabaseExceptionSettingsMissing : DatabaseException
	{
		/// <summary>
		/// This property holds exception id 
		/// </summary>
		public static int ExceptionID = -1041013358;

		private string message;

		/// <summary>
		/// FeesDatabaseExceptionSettingsMissing.
		/// </summary>
		/// <param name="errorParameters">Database exceptions.</param>
		public FeesDatabaseExceptionSettingsMissing(string[] errorParameters)
		{
			// The first error parameter wins. An empty array falls back to the translated default
			// label.
			if (errorParameters.Length > 0)
				message = errorParameters[0];
			else
				message = Cache.UserInterfaceLabel("Default database settings are missing.");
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
