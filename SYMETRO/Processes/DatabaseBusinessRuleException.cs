
/*
 * Wraps a business-rule database error, keeping its first parameter for display through the
 * cache's label lookup.
 */
namespace SYMETRO.Processes
{
	public class DatabaseBusinessRuleException : SYMETRO.Entities.DatabaseException
	{
		public static int ExceptionID=351969273;
		private string message = null;
		/// <summary>
		/// At least one parameter is required; only index zero is kept.
		/// </summary>
		public DatabaseBusinessRuleException( string[] errorParameters )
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
