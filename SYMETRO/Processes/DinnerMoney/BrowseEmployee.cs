using System.Data;


using SYMETRO;
using SYMETRO.Processes;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// Encapsulate process responsible for browsing employee's
	/// </summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.Builder)]
	public sealed class BrowseEmployee : AbstractBrowseEmployee
	{
		/// <summary>
		/// The unique identifying name for this process.
		/// </summary>
		public const string PROCESS_NAME = "DinnerMoney.BrowseEmployee";

		/// <summary>
		/// Browse the employees based on the surname and forename supplied, all arguments will be
		/// given default values if null is supplied and wildcard '%' Any can be used as input.
		/// </summary>
		[DatabaseCommand("symetro.dyn_pix_BrowseEmployee_Browse")]
		public StudentEmployeeSummarys Browse(string surname, string forename, bool useDoubleMetaphone, EmployeeStatus status, string staffCode)
		{
			fillArguments(ref surname, ref forename, ref status, ref staffCode);

			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(dbCommand, "@surname", ReplaceWildcards(surname));
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@forename", ReplaceWildcards(forename));
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@status", ReplaceWildcards(status.Code));
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@staff_code", ReplaceWildcards(staffCode));
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@use_dm", useDoubleMetaphone == true ? 1 : 0);
			
			DataTable studentEmployees = Entities.Cache.CurrentDatabase.RetrieveDataTable(dbCommand);
			return new StudentEmployeeSummarys(studentEmployees);
		}

	}
}
