
/*
 * Reports a suspense update failure by passing its stored first parameter to the user-interface
 * label lookup.
 */
namespace SYMETRO.Processes
{
	public class DatabaseSuspenseUpdateException : SYMETRO.Entities.DatabaseException
	{
		public static int ExceptionID=-914077815;
		private string message = null;
		/// <summary>
		/// An empty array throws here; parameters after the first are dropped.
		/// </summary>
		public DatabaseSuspenseUpdateException( string[] errorParameters )
		{
			this.message=errorParameters[0];
		}

		public string ErrorMessage
		{
			get
			{
				return SYMETRO.Entities.Cache.UserInterfaceLabel(message);
			}
		}
	}
}
