/*
 * Builds selection event arguments instead of querying. The filters are normalised by the
 * inherited fillArguments, while useDoubleMetaphone and effectiveDate, which may be null, are
 * passed through unchanged.
 */
using SYMETRO.Entities.DinnerMoney;
using System;

namespace SYMETRO.Processes.DinnerMoney {
	[Entities.ThirdPartyPublication]
	public sealed class BrowseStudents : AbstractBrowseStudent {
		public const string PROCESS_NAME = "DinnerMoney.BrowseStudents";

		public SelectStudentsEventArgs CreateSelectStudentsEventArgs(string surname, string forename, bool useDoubleMetaphone, StudentStatus status, Tier tier, YearGroup yearGroup, RegistrationGroup registrationGroup, House house, DateTime? effectiveDate) {
			fillArguments(ref surname, ref forename, ref status, ref tier, ref yearGroup, ref registrationGroup, ref house);

			return new SelectStudentsEventArgs(surname, forename, useDoubleMetaphone, status, tier, yearGroup, registrationGroup, house, effectiveDate);
		}
	}
}
