

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesDatabaseExceptionDuplicateCustomReportName.
	/// </summary>
	public class FeesDatabaseExceptionDuplicateCustomReportName : DatabaseException
	{
		private string deletedDescription;
		private static readonly string MSG_EXCEPT_NAME_DUPLICATE_SAVE = "Individual Report cannot be saved as Name is already present, try saving with different Name";

		/// <summary>
		/// This property represents the the deleted template description.
		/// </summary>
		public string DeletedDescription
		{
			get
			{		
				return deletedDescription;
			}
		}

		/// <summary>
		/// FeesDatabaseExceptionDuplicateCustomReportName.
		/// </summary>
		/// <param name="errorParameters">Error parameters.</param>
		public FeesDatabaseExceptionDuplicateCustomReportName(string[] errorParameters)
		{
			// With no parameters, the description becomes "<Unknown>" with the word translated.
			deletedDescription = errorParameters.Length > 0 ? errorParameters[0] : "<" + Cache.UserInterfaceLabel("Unknown") + ">";
		}

		/// <summary>
		/// This method returns the message provided in DB exception.
		/// </summary>
		public override string Message
		{
			get
			{
				return string.Format(FeesDatabaseExceptionDuplicateCustomReportName.MSG_EXCEPT_NAME_DUPLICATE_SAVE, deletedDescription);
			}
		}

		/// <summary>
		/// This property holds exception id.
		/// </summary>
		public static int ExceptionID = 1209892492;
	}
}
