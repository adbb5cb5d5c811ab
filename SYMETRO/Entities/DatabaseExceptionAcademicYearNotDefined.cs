/*
 * Builds an exception whose Message is the first error parameter, or else the user-interface label
 * for a default text.
 */
namespace SYMETRO.Entities
{
	public class DatabaseExceptionAcademicYearNotDefined : DatabaseException
	{
		public DatabaseExceptionAcademicYearNotDefined(string[] errorParameters)
		{
			// Only the first parameter is used; an empty array falls back to the label.
			if (errorParameters.Length > 0) this.message = errorParameters[0];
			else this.message = Cache.UserInterfaceLabel("Current Academic Year not defined.");
		}

		public static int ExceptionID = 30105;

		private string message = null;
		public override string Message
		{
			get { return this.message; }
		}
	}
}
