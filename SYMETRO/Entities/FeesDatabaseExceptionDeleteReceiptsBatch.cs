/*
 * Signals a failure to delete a receipts batch. The message is the first error parameter when one
 * is given; otherwise it is a fixed prompt passed through Cache.UserInterfaceLabel. ExceptionID is
 * a public static value.
 */
namespace SYMETRO.Entities
{
	public class FeesDatabaseExceptionDeleteReceiptsBatch : DatabaseException
	{
		public FeesDatabaseExceptionDeleteReceiptsBatch( string[] errorParameters )
		{
			if ( errorParameters.Length > 0 )
			{
				message = errorParameters[0];
			}
			else
			{
				message = Cache.UserInterfaceLabel( "Receipts have been printed for transactions within this batch which cannot be removed." +
					"Do you wish to remove any non receipted transactions?");
			}
		}

		public override string Message
		{
			get
			{
				return message;
			}
		}


		private string message;

		public static int ExceptionID = -1582356133;
	}
}
