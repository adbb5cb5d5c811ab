

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesDatabaseExceptionCRTemplateDeleteInUse.
	/// </summary>
	public class FeesDatabaseExceptionCRTemplateDeleteInUse : DatabaseException
	{
		private string deletedDescription;
		private static readonly string MSG_EXCEPT_TEMPLATE_DELETE_IN_USE = "Report is imported and hence could not be deleted.";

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
		/// FeesDatabaseExceptionCRTemplateDeleteInUse.
		/// </summary>
		/// <param name="errorParameters">Error parameters.</param>
		public FeesDatabaseExceptionCRTemplateDeleteInUse(string[] errorParameters)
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
				return string.Format(FeesDatabaseExceptionCRTemplateDeleteInUse.MSG_EXCEPT_TEMPLATE_DELETE_IN_USE, deletedDescription);
			}
		}

		/// <summary>
		/// This property holds exception id.
		/// </summary>
		public static int ExceptionID = 177547;

	}
}
