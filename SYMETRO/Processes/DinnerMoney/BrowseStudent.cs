/*
 * Runs the student browse stored procedure with normalised filters and returns the rows as
 * StudentEmployeeSummarys. Lookup loading and filter defaults come from AbstractBrowseStudent.
 */
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;
using System.Data;

namespace SYMETRO.Processes.DinnerMoney {
	[ThirdPartyPublication]
	public sealed class BrowseStudent : AbstractBrowseStudent {
		public const string PROCESS_NAME = "DinnerMoney.BrowseStudent";

		[DatabaseCommand("symetro.dyn_pix_BrowseStudent_Browse")]
		public StudentEmployeeSummarys Browse(string surname, string forename, bool useDoubleMetaphone, StudentStatus status, Entities.DinnerMoney.Tier tier, Entities.DinnerMoney.YearGroup yearGroup, Entities.DinnerMoney.RegistrationGroup registrationGroup, Entities.DinnerMoney.House house) {
			// This call must come first: each filter's Code is read below, and fillArguments is
			// what replaces nulls, so without it a missing filter would throw.
			fillArguments(ref surname, ref forename, ref status, ref tier, ref yearGroup, ref registrationGroup, ref house);
			
			IDbCommand databaseCommand	= createDatabaseCommandFromAttribute();

			databaseCommand.CommandType	= CommandType.StoredProcedure;

			addCommandParameter(databaseCommand, "@surname",		ReplaceWildcards(surname));
			addCommandParameter(databaseCommand, "@forename",			ReplaceWildcards(forename));
			addCommandParameter(databaseCommand, "@status",				ReplaceWildcards(status.Code));
			addCommandParameter(databaseCommand, "@tier",				ReplaceWildcards(tier.Code));
			addCommandParameter(databaseCommand, "@year_group",			ReplaceWildcards(yearGroup.Code));
			addCommandParameter(databaseCommand, "@registration_group",	ReplaceWildcards(registrationGroup.Code));
			addCommandParameter(databaseCommand, "@house",				ReplaceWildcards(house.Code));
			// The flag is sent as an integer, so true becomes 1 and false becomes 0.
			addCommandParameter(databaseCommand, "@use_dm", useDoubleMetaphone ? 1 : 0);
			DataTable Results			= Entities.Cache.CurrentDatabase.RetrieveDataTable(databaseCommand);

			return new StudentEmployeeSummarys(Results);
		}
	}
}
