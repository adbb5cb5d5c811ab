namespace SYMETRO.Processes.DinnerMoney {
	using System;
	using System.Data;
	using SYMETRO.Entities;
	using SYMETRO.Entities.DinnerMoney;

	/// <summary>
	/// Process BrowseBankingReturn returns a list of Banking Returns that match the specified search criteria.
	/// </summary>
	[ThirdPartyPublication(default(ThirdPartyPublicationAttribute.enumType))]
	public sealed class BrowseBankingReturn : AbstractProcess {
		public const string PROCESS_NAME = "DinnerMoney.BrowseBankingReturn";

		/// <summary>
		/// Tied to student transactions rather than basic setups; Browse does not consult it.
		/// </summary>
		public bool CanUpdate {
			get {
				return SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.DinnerMoneyStudentTransactions);
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public BrowseBankingReturn() {
			Cache.Populate();
		}

		/// <summary>
		/// Browse Banking Returns.
		/// </summary>
		/// <param name="dateFrom">Start Date, null implies no limit.</param>
		/// <param name="dateTo">End Date, null implies no limit.</param>
		/// <param name="numberFrom">Start Number, null implies no limit.</param>
		/// <param name="numberTo">End Number, null implies no limit.</param>
		[DatabaseCommand("symetro.dyn_pix_BrowseBankingReturn_Browse")]
		public BankingReturnSummarys Browse(DateTime? dateFrom, DateTime? dateTo, int? numberFrom, int? numberTo) {
			IDbCommand command = this.createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			// Null bounds go to the procedure as they are; the documented meaning is no limit on
			// that side.
			addCommandParameter(command, "@dateFrom", dateFrom);
			addCommandParameter(command, "@dateTo", dateTo);
			addCommandParameter(command, "@numberFrom", numberFrom);
			addCommandParameter(command, "@numberTo", numberTo);

			DataTable result = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(command);

			return new BankingReturnSummarys(result);
		}
	}
}
