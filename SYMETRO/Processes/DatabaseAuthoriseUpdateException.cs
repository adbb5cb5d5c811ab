
/*
 * Keeps a database error's first parameter and returns it through the cache's user-interface label
 * lookup.
 */
namespace SYMETRO.Processes
{
	public class DatabaseAuthoriseUpdateException : SYMETRO.Entities.DatabaseException
	{
		public static int ExceptionID=57719882;
		private string message = null;
		/// <summary>
		/// The array needs at least one element; any later elements are ignored.
		/// </summary>
		public DatabaseAuthoriseUpdateException( string[] errorParameters )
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
