

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesDatabaseExceptionBFTransactionAlreadyExists.
	/// </summary>
	public class FeesDatabaseExceptionBFTransactionAlreadyExists : DatabaseException
	{
		/// <summary>
		/// This property holds exception id.
		/// </summary>
		public static int ExceptionID = -1041017789;

		private string message;

		/// <summary>
		/// FeesDatabaseExceptionBFTransactionAlreadyExists.
		/// </summary>
		/// <param name="errorParameters">Database exceptions.</param>
		public FeesDatabaseExceptionBFTransactionAlreadyExists(string[] errorParameters)
        {
            // A message passed back from the database takes precedence. With no parameters, a
            // translated default is used instead.
            if (errorParameters.Length > 0)
                message = errorParameters[0];
            else
                message = Cache.UserInterfaceLabel("Only one brought forward balance transaction is allowed for payer/pupil relationship.");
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
