

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesDatabaseExceptionPayerPupilRel.
	/// </summary>
	public class FeesDatabaseExceptionPayerPupilRel: DatabaseException
	{
		/// <summary>
		/// This property holds exception id 
		/// </summary>
		public static int ExceptionID = -1041017790;

		private string message;

		/// <summary>
		/// FeesDatabaseExceptionPayerPupilRel.
		/// </summary>
		/// <param name="errorParameters">Database exceptions.</param>
		public FeesDatabaseExceptionPayerPupilRel(string[] errorParameters)
		{
			// The first error parameter wins. An empty array falls back to the translated default
			// label.
			if (errorParameters.Length > 0)
				message = errorParameters[0];
			else
				message = Cache.UserInterfaceLabel("Payer/pupil relationship does not exist or has been deleted.");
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
