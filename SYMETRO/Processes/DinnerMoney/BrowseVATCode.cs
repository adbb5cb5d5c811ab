/*
 * Browses and deletes VAT codes with the same structure as the banking-code process: cached Active
 * filter values, wildcard defaults in Browse, and a guarded, transactional Delete that updates the
 * cached VAT code list after the commit. Delete handles two failure types, in-use and ever-used.
 * Both go to the single VATCodeDeleteException delegate, which takes the base DatabaseException.
 */
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Processes.DinnerMoney {
	[ThirdPartyPublication]
	public sealed class BrowseVATCode : AbstractProcess {
		public const string PROCESS_NAME = "DinnerMoney.BrowseVATCode";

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
        
        public bool CanUpdate {
            get { return Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.BankingCode); }
        }

		/// <summary>
		/// The handler receives either exception type as a DatabaseException, so a handler that
		/// must tell them apart has to check the runtime type.
		/// </summary>
		public VATCodeDeleteExceptionDelegate VATCodeDeleteException;

		private void onVATCodeDeleteException(DatabaseException caught) {
			if (VATCodeDeleteException != null)
				VATCodeDeleteException(caught);
		}

		/// <summary>
		/// Runs once per type and registers both delete exception types that Delete catches.
		/// </summary>
		static BrowseVATCode() {
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteInUse));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteEverUsed));
		}

		public BrowseVATCode() {
			Cache.Populate();
			fillLookups();
		}

		private void fillLookups() {
			activeAny = Entities.DinnerMoney.Cache.ActiveAny;
			activeTrue		= Entities.DinnerMoney.Cache.ActiveTrue;
			activeFalse		= Entities.DinnerMoney.Cache.ActiveFalse;
		}

		[DatabaseCommand("symetro.dyn_pix_BrowseVATCode_Browse")]
		public VATCodeSummarys Browse(string code, string description, Active active) {
			

			// Null or empty text becomes the wildcard, and a null active becomes ActiveAny, before
			// every value goes through ReplaceWildcards.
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

			return new VATCodeSummarys(Results);
		}

		[DatabaseCommand("symetro.dyn_pix_BrowseVATCode_Delete")]
		public bool Delete(VATCodeSummary vatCodeSummary) {
			bool Success = false;

			// A read-only process, failing the CanUpdate check, or a null summary makes Delete
			// return false without a database call.
			if (!ReadOnly && CanUpdate && vatCodeSummary != null) {
				IDbCommand databaseCommand			= createDatabaseCommandFromAttribute();

				databaseCommand.CommandType			= CommandType.StoredProcedure;

				addCommandParameter(databaseCommand, "@vat_code_id",	vatCodeSummary.VATCodeIDAttribute);
				addCommandParameter(databaseCommand, "@user_id",	Entities.Cache.CurrentUser.UserID);

				try {
					using (DatabaseTransaction databaseTransaction = new DatabaseTransaction()) {
						Entities.Cache.CurrentDatabase.ExecuteNoResult(databaseCommand);

						databaseTransaction.Commit();

						// This runs only after a successful commit, so a failed delete leaves the
						// cached VAT code list unchanged.
						Entities.DinnerMoney.Cache.VATCodes.Remove(vatCodeSummary);

						Success = true;
					}
				}
				catch (DatabaseExceptionDeleteInUse caught) {
					// Both caught types go to the same handler and leave Success false; other
					// exceptions propagate.
					onVATCodeDeleteException(caught);
				}
				catch (DatabaseExceptionDeleteEverUsed caught) {
					onVATCodeDeleteException(caught);
				}
			}

			return Success;
		}
	}
}
