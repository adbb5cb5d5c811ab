/*
 * Browses and deletes catering returns. Browse passes the optional date range to the stored
 * procedure without defaulting either end and wraps the result table in summaries. Delete is
 * guarded and transactional but has no catch, so any database exception from it reaches the
 * caller. No cached list is updated after a delete.
 */
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;
using System;
using System.Data;

namespace SYMETRO.Processes.DinnerMoney {
	[ThirdPartyPublication]
	public sealed class BrowseCateringReturn : AbstractProcess {
		public const string PROCESS_NAME = "DinnerMoney.BrowseCateringReturn";

		public bool CanUpdate {
			get { return Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.CateringReturn); }
		}

		public BrowseCateringReturn() {
			Cache.Populate();
		}

		[DatabaseCommand("symetro.dyn_pix_BrowseCateringReturn_Browse")]
		public CateringReturnSummarys Browse(DateTime? startDate, DateTime? endDate) {
			IDbCommand databaseCommand	= createDatabaseCommandFromAttribute();

			databaseCommand.CommandType		= CommandType.StoredProcedure;

			addCommandParameter(databaseCommand, "@dateFrom",	startDate);
			addCommandParameter(databaseCommand, "@dateTo",	endDate);

			DataTable Results			= Entities.Cache.CurrentDatabase.RetrieveDataTable(databaseCommand);

			return new CateringReturnSummarys(Results);
		}

		[DatabaseCommand("symetro.dyn_pix_BrowseCateringReturn_Delete")]
		public bool Delete(CateringReturnSummary cateringReturnSummary) {
			bool Success = false;

			// Returns false without touching the database when the process is read-only, the user
			// may not update catering returns, or the summary is null.
			if (!ReadOnly && CanUpdate && cateringReturnSummary != null) {
				IDbCommand databaseCommand			= createDatabaseCommandFromAttribute();

				databaseCommand.CommandType			= CommandType.StoredProcedure;

				addCommandParameter(databaseCommand, "@catering_return_id",	cateringReturnSummary.CateringReturnIDAttribute);
				addCommandParameter(databaseCommand, "@user_id",	Entities.Cache.CurrentUser.UserID);

				using (DatabaseTransaction databaseTransaction = new DatabaseTransaction()) {
					Entities.Cache.CurrentDatabase.ExecuteNoResult(databaseCommand);

					databaseTransaction.Commit();

					Success = true;
				}
			}

			return Success;
		}
	}
}
