/*
 * Supplies student-browsing processes with shared lookup values and default filters. The
 * constructor populates the caches first and then copies the status, tier, year group,
 * registration group and house lists, with their "any" and "none" values, from the entity-level
 * DinnerMoney cache into fields that the properties expose read-only. Derived classes call
 * fillArguments before using any filter, so every filter they read is non-null. fillLookups reads
 * from the cache, so it has to run after both Populate calls.
 */
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney {
	public abstract class AbstractBrowseStudent : AbstractProcess {
		private StudentStatus		statusCurrentStudents;
		private StudentStatus		statusAcceptedApplicants;
		private StudentStatus		statusLeavers;
		private StudentStatus		statusCurrent;
		private StudentStatus		statusApplicants;
		private StudentStatus		statusAny;
		private Tiers				tiers;
		private Tier				tierAny;
		private Tier				tierNone;
		private YearGroups			yearGroups;
		private YearGroup			yearGroupAny;
		private YearGroup			yearGroupNone;
		private RegistrationGroups	registrationGroups;
		private RegistrationGroup	registrationGroupAny;
		private RegistrationGroup	registrationGroupNone;
		private Houses				houses;
		private House				houseAny;
		private House				houseNone;

		public StudentStatus StatusCurrentStudents {
			get {return statusCurrentStudents;}
		}

		public StudentStatus StatusAcceptedApplicants {
			get {return statusAcceptedApplicants;}
		}

		public StudentStatus StatusLeavers {
			get {return statusLeavers;}
		}

		public StudentStatus StatusCurrent {
			get {return statusCurrent;}
		}

		public StudentStatus StatusApplicants {
			get {return statusApplicants;}
		}

		public StudentStatus StatusAny {
			get {return statusAny;}
		}

		public Tiers Tiers {
			get {return tiers;}
		}

		public Tier TierAny {
			get {return tierAny;}
		}

		public Tier TierNone {
			get {return tierNone;}
		}

		public YearGroups YearGroups {
			get {return yearGroups;}
		}

		public YearGroup YearGroupAny {
			get {return yearGroupAny;}
		}

		public YearGroup YearGroupNone {
			get {return yearGroupNone;}
		}

		public RegistrationGroups RegistrationGroups {
			get {return registrationGroups;}
		}

		public RegistrationGroup RegistrationGroupAny {
			get {return registrationGroupAny;}
		}

		public RegistrationGroup RegistrationGroupNone {
			get {return registrationGroupNone;}
		}

		public Houses Houses {
			get {return houses;}
		}

		public House HouseAny {
			get {return houseAny;}
		}

		public House HouseNone {
			get {return houseNone;}
		}

		/// <summary>
		/// Cache here is the process-level DinnerMoney cache, and its Populate skips the database
		/// once the entity cache reports it is initialised, so constructing more instances after
		/// the first adds no query from that call.
		/// </summary>
		public AbstractBrowseStudent() {
			LookupCache.Populate();
			Cache.Populate();
			fillLookups();
		}

		/// <summary>
		/// Each field is assigned once, at construction, so a later reassignment of a cache
		/// property does not reach an existing instance; only a new instance picks it up.
		/// </summary>
		private void fillLookups() {
			statusCurrentStudents	= Entities.DinnerMoney.Cache.StatusCurrentStudents;
			statusAcceptedApplicants	= Entities.DinnerMoney.Cache.StatusAcceptedApplicants;
			statusLeavers			= Entities.DinnerMoney.Cache.StatusLeavers;
			statusAny				= Entities.DinnerMoney.Cache.StatusAny;
			statusApplicants			= Entities.DinnerMoney.Cache.StatusApplicants;
			statusCurrent				= Entities.DinnerMoney.Cache.StatusCurrent;
			tiers					= Entities.DinnerMoney.Cache.Tiers;
			yearGroups				= Entities.DinnerMoney.Cache.YearGroups;
			registrationGroups		= Entities.DinnerMoney.Cache.RegistrationGroups;
			houses					= Entities.DinnerMoney.Cache.Houses;
			tierAny					= Entities.DinnerMoney.Cache.TierAny;
			yearGroupAny			= Entities.DinnerMoney.Cache.YearGroupAny;
			registrationGroupAny	= Entities.DinnerMoney.Cache.RegistrationGroupAny;
			houseAny				= Entities.DinnerMoney.Cache.HouseAny;
			tierNone					= Entities.DinnerMoney.Cache.TierNone;
			yearGroupNone			= Entities.DinnerMoney.Cache.YearGroupNone;
			registrationGroupNone	= Entities.DinnerMoney.Cache.RegistrationGroupNone;
			houseNone				= Entities.DinnerMoney.Cache.HouseNone;
		}

		/// <summary>
		/// Normalises the filters in place through ref. Null or empty names become the wildcard, a
		/// null status becomes StatusCurrentStudents rather than StatusAny, and the other null
		/// filters become their "any" values. Values already given, including the "none" values,
		/// are left as they are. Example: surname "", forename "Sam" and status null come back as
		/// WildcardAny, "Sam" and StatusCurrentStudents.
		/// </summary>
		protected void fillArguments(ref string surname, ref string forename, ref StudentStatus status, ref Tier tier, ref YearGroup yearGroup, ref RegistrationGroup registrationGroup, ref House house) {
			if (string.IsNullOrEmpty(surname))
				surname = Entities.Cache.WildcardAny;

			if (string.IsNullOrEmpty(forename))
				forename = Entities.Cache.WildcardAny;

			if (status == null )
				status = StatusCurrentStudents;

			if (tier == null )
				tier = TierAny;

			if (yearGroup == null )
				yearGroup = YearGroupAny;

			if (registrationGroup == null )
				registrationGroup = RegistrationGroupAny;

			if (house == null )
				house = HouseAny;
		}
	}
}
