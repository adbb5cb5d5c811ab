/*
 * Browses and deletes banking codes through the stored procedures named in the DatabaseCommand
 * attributes. Construction populates the DinnerMoney cache and captures the three Active filter
 * values. Browse turns blank filters into wildcards and wraps the result table in summaries.
 * Delete runs inside a transaction and, after the commit, removes the summary from the cached
 * banking code list. It reports an in-use failure through the BankingCodeDeleteException delegate
 * instead of throwing it.
 */
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Processes.DinnerMoney {
	[ThirdPartyPublication]
	public sealed class BrowseBankingCode : AbstractProcess {
		public const string PROCESS_NAME = "DinnerMoney.BrowseBankingCode";

		private Active	activeAny;
		private Active	activeTrue;
		private Active	activeFalse;

		public Active ActiveAny {
			get {return activeAny;}
		}

		public Active ActiveTrue {
			get {return activeTrue;}
		}

		public Active ActiveFalse {
			get {return activeFalse;}
		}

		/// <summary>
		/// Optional handler. When it is unset, an in-use failure is still caught, and Delete just
		/// returns false.
		/// </summary>
		public BankingCodeDeleteExceptionDelegate BankingCodeDeleteException;

		private void onBankingCodeDeleteException(DatabaseExceptionDeleteInUse caught) {
			if (BankingCodeDeleteException != null)
				BankingCodeDeleteException(caught);
		}

		public bool CanUpdate {
			get { return Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.BankingCode); }
		}

		/// <summary>
		/// Runs once, before the first instance is created or a static member is used, and
		/// registers the in-use exception type with DatabaseException.
		/// </summary>
		static BrowseBankingCode() {
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteInUse));
		}

		public BrowseBankingCode() {
			Cache.Populate();
			fillLookups();
		}

		private void fillLookups() {
			activeAny	= Entities.DinnerMoney.Cache.ActiveAny;
			activeTrue	= Entities.DinnerMoney.Cache.ActiveTrue;
			activeFalse	= Entities.DinnerMoney.Cache.ActiveFalse;
		}

		[DatabaseCommand("symetro.dyn_pix_BrowseBankingCode_Browse")]
		public BankingCodeSummarys Browse(string code,  string description, Active active) {
			// A null or empty code or description becomes the wildcard, and a null active becomes
			// ActiveAny, so Browse(null, null, null) sends a wildcard for all three parameters.
			if (string.IsNullOrEmpty(code))
				code = Entities.Cache.WildcardAny;

			if (string.IsNullOrEmpty(description))
				description = Entities.Cache.WildcardAny;

			if (active == null )
				active = activeAny;

			IDbCommand databaseCommand	= createDatabaseCommandFromAttribute();

			databaseCommand.CommandType		= CommandType.StoredProcedure;

			addCommandParameter(databaseCommand, "@code",		ReplaceWildcards(code));
			addCommandParameter(databaseCommand, "@description",	ReplaceWildcards(description));
			addCommandParameter(databaseCommand, "@active",		ReplaceWildcards(active.Code));

			DataTable Results			= Entities.Cache.CurrentDatabase.RetrieveDataTable(databaseCommand);

			return new BankingCodeSummarys(Results);
		}

		[DatabaseCommand("symetro.dyn_pix_BrowseBankingCode_Delete")]
		public bool Delete(BankingCodeSummary bankingCodeSummary) {
			bool Success = false;

			// A read-only process, missing update permission on banking codes, or a null summary
			// makes Delete return false without touching the database.
			if (!ReadOnly && CanUpdate && bankingCodeSummary != null) {
				IDbCommand databaseCommand			= createDatabaseCommandFromAttribute();

				databaseCommand.CommandType			= CommandType.StoredProcedure;

				addCommandParameter(databaseCommand, "@banking_code_id",	bankingCodeSummary.BankingCodeIDAttribute);
				addCommandParameter(databaseCommand, "@user_id",	Entities.Cache.CurrentUser.UserID);

				try {
					using (DatabaseTransaction databaseTransaction = new DatabaseTransaction()) {
						Entities.Cache.CurrentDatabase.ExecuteNoResult(databaseCommand);

						databaseTransaction.Commit();

						// The cached list changes only after Commit returns, so an exception from
						// the execute or the commit leaves it untouched.
						Entities.DinnerMoney.Cache.BankingCodes.Remove(bankingCodeSummary);

						Success = true;
					}
				}
				catch (DatabaseExceptionDeleteInUse caught) {
					// Only DatabaseExceptionDeleteInUse is caught here; any other exception
					// propagates to the caller.
					onBankingCodeDeleteException(caught);
				}
			}

			return Success;
		}
	}
}
