/*
 * Holds the application's lookup lists in static caches and defines several of the lookup entities
 * and collections they contain. LookupCache.Populate takes one DataSet and builds each typed
 * collection from a table at a fixed position; it also builds a few collections without a table,
 * or derives them from other lists. The static properties and Get methods then return those shared
 * instances to callers. LookupMaintenanceCache does the same for lookup areas and modes, and
 * Invalidate resets it. Each entity reads a DataRow by binding named columns onto attribute
 * objects through SqlBinding, and LookupType adds change tracking, validation and its own list of
 * LookupValue rows.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Data;

    #region HealthAndPhysicalActivities Entity

    /// <summary>
    /// Collection of HealthAndPhysicalActivity items. The DataTable constructor creates one entry
    /// per row in table order, so an empty table gives an empty collection.
    /// </summary>
    public class HealthAndPhysicalActivities : AbstractCollection
    {
        public HealthAndPhysicalActivities() {}

        public HealthAndPhysicalActivities(DataTable dataTable)
        {
            foreach (DataRow row in dataTable.Rows)
                Add(new HealthAndPhysicalActivity(row));
        }

        /// <summary>
        /// Declared with new, so it hides the base Add and accepts only HealthAndPhysicalActivity
        /// items through this type. A call made through an AbstractCollection reference still
        /// reaches the base method.
        /// </summary>
        public new void Add(HealthAndPhysicalActivity parentalConsent)
        {
            base.Add(parentalConsent);
        }
    }

    public class HealthAndPhysicalActivity : AbstractDataLookup
    {
        /// <summary>
        /// Binds the lookup_value_id, code, description and active columns onto the inherited
        /// attributes. SqlBinding reads and converts each column.
        /// </summary>
        public HealthAndPhysicalActivity(DataRow thisRow)
        {
            SqlBinding.BindAttribute(thisRow, "lookup_value_id", IDAttribute);
            SqlBinding.BindAttribute(thisRow, "code", CodeAttribute);
            SqlBinding.BindAttribute(thisRow, "description", DescriptionAttribute);
            SqlBinding.BindAttribute(thisRow, "active", ActiveAttribute);
        }
    }
    #endregion

    #region JobTitles Entity

    public class JobTitle : AbstractDataLookup
    {
        public JobTitle(DataRow row)
        {
            SqlBinding.BindAttribute(row, "id", IDAttribute);
            // Code is bound from the same "id" column as the ID. For a row whose id is 12, both
            // the ID and the code are taken from 12.
            SqlBinding.BindAttribute(row, "id", CodeAttribute);
            SqlBinding.BindAttribute(row, "description", DescriptionAttribute);
            SqlBinding.BindAttribute(row, "active", ActiveAttribute);
        }
    }

    public class JobTitles : AbstractCollection
    {
        public JobTitles() {}

        /// <summary>
        /// Creates one JobTitle per row, in table order.
        /// </summary>
        public JobTitles(DataTable table)
        {
            foreach (DataRow row in table.Rows)
                this.Add(new JobTitle(row));
        }

        public void Add(JobTitle title)
        {
            base.Add(title);
        }

        /// <summary>
        /// Typed to JobTitle and passes the item straight to the base collection.
        /// </summary>
        public void Remove(JobTitle title)
        {
            base.Remove(title);
        }
    }
    #endregion

    #region LeavingReasons Entity

	public class LeavingReason : ExtendedDataLookup
    {
		/// <summary>
		/// The row goes to the base constructor first. These bindings then set the ID, code,
		/// description and active attributes using this table's own column names.
		/// </summary>
		public LeavingReason(DataRow thisRow) : base(thisRow)
		{
			SqlBinding.BindAttribute(thisRow, "reason_for_leaving_id", this.IDAttribute);
			SqlBinding.BindAttribute(thisRow, "Code", this.CodeAttribute);
			SqlBinding.BindAttribute(thisRow, "Description", this.DescriptionAttribute);
			SqlBinding.BindAttribute(thisRow, "active", this.ActiveAttribute);
		}

		/// <summary>
		/// Leaves every attribute unbound.
		/// </summary>
		public LeavingReason() {}
    }

	public class LeavingReasons : ExtendedDataLookups
	{
		public LeavingReasons(){}
      
		/// <summary>
		/// This constructor takes a row collection and the next one takes a whole table. Both
		/// create one LeavingReason per row, in order.
		/// </summary>
		public LeavingReasons(DataRowCollection rows)  
		{
			foreach (DataRow row in rows)
				this.Add(new LeavingReason(row));
		}

		public LeavingReasons(DataTable table)  
		{
			foreach (DataRow row in table.Rows)
				this.Add(new LeavingReason(row));
		}
  
		public void Add(LeavingReason item)
		{
			base.Add(item);
		}
	}
    #endregion	

    #region LookupAreas & LookupArea (ValueObject)
    public class LookupArea : AbstractDataLookup
	{
        public static readonly string SPECIAL_EDUCATIONAL_NEEDS_CODE = "SEN";
		public static readonly string USER_DEFINED_FIELDS_CODE = "UDF";
		public static readonly string SELECTION_FIELDS_CODE = "SEL";

		/// <summary>
		/// Sets the length limits of 10 for code and 32 for description. The DataRow constructor
		/// chains to this one, so the limits are in place on every construction path before any
		/// value is bound.
		/// </summary>
		public LookupArea()
		{
			this.code.MaxLength = 10;
			this.description.MaxLength = 32;
		}

		public LookupArea(DataRow dataRow) : this()
		{
			SqlBinding.BindAttribute(dataRow, "lookup_area_id", id);
			SqlBinding.BindAttribute(dataRow, "code", this.code);
			SqlBinding.BindAttribute(dataRow, "description", description);
			// No active column is bound for areas, so Active is forced to true. ClearChangeFlags
			// then marks the loaded values, including this assignment, as unchanged, so a freshly
			// read area does not look edited.
			this.Active = true;
			AbstractAttribute.ClearChangeFlags(this);
		}
    }

	public class LookupAreas : AbstractCollection
	{
		public LookupAreas(){}
  
		/// <summary>
		/// Creates one LookupArea per row, in table order.
		/// </summary>
		public LookupAreas(DataTable dataTable)
		{
			foreach (DataRow row in dataTable.Rows)
				this.Add(new LookupArea(row));
		}
  
		public void Add(LookupArea lookupArea)
		{
			base.Add(lookupArea);
		}
	}
	#endregion

	#region LookupCache
	/// <summary>
	/// Process-wide static cache. Every field stays null until Populate runs, so each property and
	/// Get method returns null before then.
	/// </summary>
	public class LookupCache
	{
		/// <summary>
		/// Positions of the later tables in the DataSet passed to Populate. Tables 0 to 15 are read
		/// by literal index. No line reads index 24, but a table must still sit at that position,
		/// or every later table would shift down by one.
		/// </summary>
		private const int TABLE_MEDICAL_CONDITIONS		= 16;
		private const int TABLE_MEDICAL_EVENT_TYPES		= 17;
		private const int TABLE_MEDICAL_EVENTS			= 18;
		private const int TABLE_COUNTRY_CATEGORIES		= 19;
		private const int TABLE_COUNTRIES				= 20;
		private const int TABLE_CONTACT_PRIORITY_SOURCE	= 21;
		private const int TABLE_PARENTAL_CONSENT        = 22;
		private const int TABLE_HEALTH_AND_PHYSICAL_ACTIVITIES = 23;
		private const int TABLE_P16EMPLOYMENT_TYPE = 25;
		private const int TABLE_WITHDRAWAL_REASON = 26;
		private const int TABLE_CHILDCARE_TYPE = 27;
		private const int TABLE_CHILDCARE_PROVIDER = 28;
		private const int TABLE_FUNDING_EXEMPTION = 29;
		private const int TABLE_PRATTAINMENT_GRADES = 30;
		private const int TABLE_PRATTAINMENT_CODES = 31;
		private const int TABLE_CHILDCARE_SITE = 32;
		private const int TABLE_CHILDCARE_SIGNPOSTED = 33;
		private const int TABLE_REFERRAL_REASON_EOTAS = 34;
        private const int TABLE_GROUNDS_FOR_REMOVAL = 35;
		private const int TABLE_AP_PROVIDER_REASON = 36;
		private const int TABLE_FEEE_TRANSPORT = 37;

		/// <summary>
		/// Populate sets this before it reads any table, so it reads true even if a later step
		/// throws part way through.
		/// </summary>
		private static bool initialised = false;

		private static BloodGroups			bloodGroups;
		private static DRAVITECEnrolmentStatuses draviTecEnrolmentStatuses;
		private static ReferralReasonsEotas	referralReasonsEotas;
		private static APProviderReasons	apProviderReasons;
		/// <summary>
		/// Populate derives this list from draviTecEnrolmentStatuses instead of loading it from a
		/// table.
		/// </summary>
		private static DRAVITECEnrolmentStatuses currentEnrolmentStatuses;
        private static LeavingReasons		leavingReasons;
        private static Genders				genders;
		private static PXGuests				pxguests;
        private static RelationTypes		relationTypes;
        private static StudentDestinations	studentDestinations;
		private static LearningAimsWithdrawalReasons learningAimsWithdrawalReasons;
        private static Titles				titles;
        private static Roles				roles;
        private static SupervisorTitles		supervisorTitles;
        private static GroupSupervisorTitles groupSupervisorTitles;
        private static Regions				regions;
        private static JobTitles			jobTitles;
        private static Nations				nations;
        private static ApplicationStatuses	applicationStatuses;
		private static TeacherCategories	teacherCategories;
		private static TeachesWelshCollection teachesWelshCollection;
		private static StaffEthnicities		staffEthnicities;
		private static DisabilityCollection disabilityCollection;
		private static MedicalConditions	medicalconditions;
		private static MedicalEvents		medicalevents;
		private static MedicalEventTypes	medicaleventtypes;
		private static ActiveStates			activeStates;
		private static CountryCollection	countries;
		private static CountryCategoryCollection	countryCategories;
		private static ContactPrioritySources		contactPrioritySources;
		private static ParentalConsents parentalConsents;
		private static HealthAndPhysicalActivities healthAndPhysicalActivities;
		private static P16EmploymentTypes p16employmentTypes;
		private static ChildCareProvidedForOtherSchools childCareForOthers;
		private static SchoolChildCareTypes childCareTypes;
		private static SchoolChildCareProviders childCareProviders;
		private static SchoolChildCareSites childCareSites;
		private static FundingExemptions fundingExemptions;
		private static PriorAttainmentGrades paGrades;
		private static PriorAttainmentCodes paCodes;
		private static SchoolChildCareSignposteds childCareSignposteds;

        private static StudentGroundsForRemovals studentGroundsForRemovals;

		private static FeesTransportTypes feesTransportTypes;

		public static bool Initialised
		{
			get { return initialised; }
		}

		public static BloodGroups BloodGroups
		{
			get { return bloodGroups; }
		}

		public static DRAVITECEnrolmentStatuses DRAVITECEnrolmentStatuses
		{
			get { return draviTecEnrolmentStatuses; }
		}

		public static DRAVITECEnrolmentStatuses CurrentEnrolmentStatuses
		{
			get { return currentEnrolmentStatuses; }
		}

		public static LeavingReasons LeavingReasons
		{
			get { return leavingReasons; }
		}

		public static PXGuests PXGuests
		{
			get { return pxguests; }
		}

		public static Genders Genders
		{
			get { return genders; }
		}
  
		public static RelationTypes RelationTypes
		{
			get { return relationTypes; }
		}
  
		public static StudentDestinations StudentDestinations
		{
			get { return studentDestinations; }
		}

		public static LearningAimsWithdrawalReasons LearningAimsWithdrawalReasons
		{
			get { return learningAimsWithdrawalReasons; }
		}

		public static Titles Titles
		{
			get { return titles; }
		}
  
		public static Roles Roles
		{
			get { return roles; }
		}
  
		public static SupervisorTitles SupervisorTitles
		{
			get { return supervisorTitles; }
		}
  
		public static GroupSupervisorTitles GroupSupervisorTitles
		{
			get { return groupSupervisorTitles; }
		}
  
		public static Regions Regions
		{
			get { return regions; }
		}
  
		public static JobTitles JobTitles
		{
			get { return jobTitles; }
		}
  
		public static Nations Nations
		{
			get { return nations; }
		}
  
		public static ApplicationStatuses ApplicationStatuses
		{
			get { return applicationStatuses; }
		}
  
		public static TeacherCategories TeacherCategories
		{
			get { return teacherCategories; }
		}
  
		public static TeachesWelshCollection TeachesWelshCollection
		{
			get { return teachesWelshCollection; }
		}
  
		public static StaffEthnicities StaffEthnicities
		{
			get { return staffEthnicities; }
		}

		public static DisabilityCollection DisabilityCollection
		{
			get { return disabilityCollection; }
		}

		public static MedicalConditions MedicalConditions
		{
			get { return medicalconditions; }
		}
  
		public static MedicalEventTypes MedicalEventTypes
		{
			get { return medicaleventtypes; }
		}
  
		public static MedicalEvents MedicalEvents
		{
			get { return medicalevents; }
		}
  
		public static ActiveStates ActiveStates
		{
			get { return activeStates; }
		}
 
		public static CountryCollection Countries
		{
			get { return countries; }
		}
  
        public static CountryCategoryCollection CountryCategories
		{
			get { return countryCategories; }
		}
  
        public static ContactPrioritySources ContactPrioritySources
		{
			get { return contactPrioritySources; }
		}

		public static ParentalConsents ParentalConsents
		{
			get { return parentalConsents; }
		}

		public static HealthAndPhysicalActivities HealthAndPhysicalActivities
		{
			get { return healthAndPhysicalActivities; }
		}

		public static P16EmploymentTypes P16EmploymentTypes
		{
			get { return p16employmentTypes; }
		}

		public static ChildCareProvidedForOtherSchools ChildCareForOtherSchools
		{
			get { return childCareForOthers; }
		}
  
		public static SchoolChildCareTypes ChildCareTypes
		{
			get { return childCareTypes; }
		}
  
		public static SchoolChildCareProviders ChildCareProviders
		{
			get { return childCareProviders; }
		}
  
		public static SchoolChildCareSites ChildCareSites
		{
			get { return childCareSites; }
		}
  
		public static FundingExemptions PrAttainmentFundingExemptions
		{
			get { return fundingExemptions; }
		}
  
		public static PriorAttainmentGrades PrAttainmentGrades
		{
			get { return paGrades; }
		}
  
		public static PriorAttainmentCodes PrAttainmentCodes
		{
			get { return paCodes; }
		}
  
		public static SchoolChildCareSignposteds ChildCareSignposteds
		{
			get { return childCareSignposteds; }
		}

        public static ReferralReasonsEotas ReferralReasonsEotas
        {
            get { return referralReasonsEotas; }
        }

		public static APProviderReasons APProviderReasons
		{
			get { return apProviderReasons; }
		}

        public static StudentGroundsForRemovals StudentGroundsForRemovals
        {
            get { return studentGroundsForRemovals; }
        }

		/// <summary>
		/// Each of these Get methods returns the same cached instance, typed as AbstractCollection.
		/// </summary>
		public static AbstractCollection GetBloodGroups()
		{
			return BloodGroups;
		}


		public static AbstractCollection GetDRAVITECEnrolmentStatuses()
		{
			return DRAVITECEnrolmentStatuses;
		}

        public static AbstractCollection GetReferralReasonEOTAS()
        {
            return referralReasonsEotas;
        }

		public static AbstractCollection GetReasonForAPadmission()
		{
			return apProviderReasons;
		}

        public static AbstractCollection GetCurrentEnrolmentStatuses()
        {
			return CurrentEnrolmentStatuses;
        }

		public static AbstractCollection GetLeavingReasons()
		{
			return LeavingReasons;
		}


		public static AbstractCollection GetGenders()
		{
			return Genders;
		}


		public static AbstractCollection GetPXGuest()
		{
			return PXGuests;
		}


		public static AbstractCollection GetRelationTypes()
		{
			return RelationTypes;
		}


		public static AbstractCollection GetStudentDestinations()
		{
			return StudentDestinations;
		}

		public static AbstractCollection GetLearningAimsWithrawalReasons()
		{
			return LearningAimsWithdrawalReasons;
		}
  
		public static AbstractCollection GetTitles()
		{
			return Titles;
		}

		/// <summary>
		/// Each call wraps the cached Roles in a new CollectionBaseWrapper instead of returning it
		/// directly. The other wrapped lists below work the same way.
		/// </summary>
		public static AbstractCollection GetRoles()
		{
			return new CollectionBaseWrapper(Roles);
		}

		public static AbstractCollection GetSupervisorTitles()
		{
			return new CollectionBaseWrapper(SupervisorTitles);
		}

		public static AbstractCollection GetGroupSupervisorTitles()
		{
			return new CollectionBaseWrapper(GroupSupervisorTitles);
		}

		public static AbstractCollection GetRegions()
		{
			return new CollectionBaseWrapper(Regions);
		}

		public static AbstractCollection GetJobTitles()
		{
			return JobTitles;
		}

		public static AbstractCollection GetNations()
		{
			return Nations;
		}

		public static AbstractCollection GetContactPrioritySources()
		{
			return ContactPrioritySources;
		}

		public static AbstractCollection GetApplicationStatuses()
		{
			return new CollectionBaseWrapper(ApplicationStatuses);
		}

		public static AbstractCollection GetTeacherCategories()
		{
			return new CollectionBaseWrapper(TeacherCategories);
		}

		public static AbstractCollection GetTeachesWelsh()
		{
			return new CollectionBaseWrapper(TeachesWelshCollection);
		}

		public static AbstractCollection GetStaffEthnicities()
		{
			return new CollectionBaseWrapper(StaffEthnicities);
		}

		public static AbstractCollection GetDisabilityCollection()
		{
			return new CollectionBaseWrapper(disabilityCollection);
		}

		public static AbstractCollection GetMedicalConditions()
		{
			return MedicalConditions;
		}

		public static AbstractCollection GetMedicalEventTypes()
		{
			return MedicalEventTypes;
		}

		public static AbstractCollection GetMedicalEvents()
		{
			return MedicalEvents;
		}

		public static AbstractCollection GetMedicalEventsByType(int EventTypeId)
		{
			// Leaves the filtering to MedicalEvents. Before Populate, medicalevents is null and
			// this call throws NullReferenceException.
			return medicalevents.GetMedicalEventsByEventType(EventTypeId);
		}

		public static MedicalEventType GetMedicalEventTypeByEvent(int EventId)
		{
			// Works in two steps. It finds the event's type id through medicalevents, then looks
			// that id up in medicaleventtypes, so both caches must be populated first.
			return medicaleventtypes.GetMedicalEventTypeById(medicalevents.GetMedicalEventTypeIdByEvent(EventId));
		}

		public static AbstractCollection GetActiveStates()
		{
			return new CollectionBaseWrapper(activeStates);
		}

		public static AbstractCollection GetCountriesCollection()
		{
			return new CollectionBaseWrapper(Countries);
		}

		public static AbstractCollection GetCountryCategoriesCollection()
		{
			return new CollectionBaseWrapper(CountryCategories);
		}

		public static AbstractCollection GetParentalConsents()
		{
			return ParentalConsents;
		}

		public static AbstractCollection GetChildCareForOtherSchools()
		{
			return ChildCareForOtherSchools;
		}

		public static AbstractCollection GetChildCareTypes()
		{
			return ChildCareTypes;
		}

		public static AbstractCollection GetChildCareProviders()
		{
			return ChildCareProviders;
		}

		public static AbstractCollection GetChildCareSites()
		{
			return ChildCareSites;
		}

		public static AbstractCollection GetHealthAndPhysicalActivities()
		{
			return HealthAndPhysicalActivities;
		}

		public static AbstractCollection GetP16EmploymentTypes()
		{
			return p16employmentTypes;
		}

		public static AbstractCollection GetFundingExemptions()
		{
			return PrAttainmentFundingExemptions;
		}

		public static AbstractCollection GetPriorAttainmentGrades()
		{
			return PrAttainmentGrades;
		}

		public static AbstractCollection GetPriorAttainmentCodes()
		{
			return PrAttainmentCodes;
		}

		public static AbstractCollection GetChildCareSignposteds()
		{
			return ChildCareSignposteds;
		}

		public static AbstractCollection GetStudentGroundsForRemovals()
		{
			return StudentGroundsForRemovals;
		}

		public static AbstractCollection GetTransportTypes()
		{
			// Reads the field directly, because no FeesTransportTypes property is declared.
			return feesTransportTypes;
		}


		/// <summary>
		/// Rebuilds every cached list from a DataSet whose tables come in a fixed order. A
		/// reordered data set loads lists from the wrong tables, and a short one throws when
		/// Tables[index] is out of range. A second call replaces every instance, and references
		/// taken earlier still point at the old collections.
		/// </summary>
		public static void Populate(DataSet selections)
		{
			initialised = true;

			// Extract us some data first...
			leavingReasons		= new LeavingReasons(selections.Tables[0]);
			// Table 1 must be loaded here, before the derived currentEnrolmentStatuses is built
			// below.
			draviTecEnrolmentStatuses = new DRAVITECEnrolmentStatuses(selections.Tables[1]);
			relationTypes		= new RelationTypes(selections.Tables[2]);
			studentDestinations = new StudentDestinations(selections.Tables[3]);
			titles				= new Titles(selections.Tables[4]);
			roles				= new Roles(selections.Tables[5]);
			supervisorTitles	= new SupervisorTitles(selections.Tables[6]);
			groupSupervisorTitles = new GroupSupervisorTitles(selections.Tables[7]);
			regions				= new Regions(selections.Tables[8]);
			jobTitles			= new JobTitles(selections.Tables[9]);
			nations				= new Nations(selections.Tables[10]);
			applicationStatuses = new ApplicationStatuses(selections.Tables[11]);
			teacherCategories	= new TeacherCategories(selections.Tables[12]);
			teachesWelshCollection = new TeachesWelshCollection(selections.Tables[13]);
			staffEthnicities	= new StaffEthnicities(selections.Tables[14]);
			disabilityCollection = new DisabilityCollection(selections.Tables[15]);

			// From index 16 on, tables are read through the named constants.
			medicalconditions	= new MedicalConditions(selections.Tables[TABLE_MEDICAL_CONDITIONS]);
			medicaleventtypes	= new MedicalEventTypes(selections.Tables[TABLE_MEDICAL_EVENT_TYPES]);
			medicalevents		= new MedicalEvents(selections.Tables[TABLE_MEDICAL_EVENTS]);

			// Build the gender datasource
			genders = new Genders();

			// Build the parental responsibility datasource
			pxguests = new PXGuests();

			// Build the blood group datasource
			bloodGroups = new BloodGroups();

			// Build the current enrolment statuses
			currentEnrolmentStatuses = new DRAVITECEnrolmentStatuses();
			// Must run after draviTecEnrolmentStatuses is loaded from table 1. It copies every status
			// except code "Future"; the same objects are shared by both collections.
			foreach (DRAVITECEnrolmentStatus status in DRAVITECEnrolmentStatuses)
            {
				// String != compares by value and is case-sensitive, so a status coded "future"
				// would still be kept.
				if(status.Code!="Future")
					CurrentEnrolmentStatuses.Add(status);
            }
			// ActiveStates reads no table from the data set, and neither do Genders, PXGuests,
			// BloodGroups or ChildCareProvidedForOtherSchools.
			activeStates = new ActiveStates();

			// Countries and country categories start empty and are filled by Load. Most other
			// lists take their table in the constructor instead.
			countries = new CountryCollection();
			countries.Load(selections.Tables[TABLE_COUNTRIES]);

			countryCategories = new CountryCategoryCollection();
			countryCategories.Load(selections.Tables[TABLE_COUNTRY_CATEGORIES]);

			// Add contact priority source to cache
			contactPrioritySources = new ContactPrioritySources(selections.Tables[TABLE_CONTACT_PRIORITY_SOURCE]);

			parentalConsents   = new ParentalConsents(selections.Tables[TABLE_PARENTAL_CONSENT]);
			healthAndPhysicalActivities = new HealthAndPhysicalActivities(selections.Tables[TABLE_HEALTH_AND_PHYSICAL_ACTIVITIES]);
			p16employmentTypes = new P16EmploymentTypes(selections.Tables[TABLE_P16EMPLOYMENT_TYPE]);
			learningAimsWithdrawalReasons		= new LearningAimsWithdrawalReasons(selections.Tables[TABLE_WITHDRAWAL_REASON]);
			childCareForOthers	= new ChildCareProvidedForOtherSchools();
			childCareTypes = new SchoolChildCareTypes(selections.Tables[TABLE_CHILDCARE_TYPE]);
			childCareProviders	= new SchoolChildCareProviders(selections.Tables[TABLE_CHILDCARE_PROVIDER]);
			// Load order here does not follow table order: table 32 is read before tables 29 to
			// 31.
			childCareSites					= new SchoolChildCareSites(selections.Tables[TABLE_CHILDCARE_SITE]);
			fundingExemptions = new FundingExemptions(selections.Tables[TABLE_FUNDING_EXEMPTION]);
			paGrades = new PriorAttainmentGrades(selections.Tables[TABLE_PRATTAINMENT_GRADES]);
			paCodes = new PriorAttainmentCodes(selections.Tables[TABLE_PRATTAINMENT_CODES]);
			childCareSignposteds = new SchoolChildCareSignposteds(selections.Tables[TABLE_CHILDCARE_SIGNPOSTED]);
			referralReasonsEotas = new ReferralReasonsEotas(selections.Tables[TABLE_REFERRAL_REASON_EOTAS]);
			studentGroundsForRemovals = new StudentGroundsForRemovals(selections.Tables[TABLE_GROUNDS_FOR_REMOVAL]);
			apProviderReasons	= new APProviderReasons(selections.Tables[TABLE_AP_PROVIDER_REASON]);
			feesTransportTypes	= new FeesTransportTypes(selections.Tables[TABLE_FEEE_TRANSPORT]);
		}

		/// <summary>
		/// Formats a boolean for display: true gives "Yes" and false gives "No".
		/// </summary>
		public static string YesOrNo(bool data)
		{
			return data ? "Yes" : "No";
		}

	}
	#endregion

	#region LookupMaintenanceCache
	/// <summary>
	/// Separate static cache for lookup areas and modes. Populate fills it from tables 0 and 1 of a
	/// data set, and Invalidate clears it.
	/// </summary>
	public class LookupMaintenanceCache
	{
		private const string MSG_LOOKUP_MAINTENANCE_CACHE_NOT_INITIALISED = "Lookup Maintenance cache is NOT initialised";

		// Indexes into the lookup maintenance data set
		private const int TABLE_AREAS	= 0;
		private const int TABLE_MODES	= 1;
		private const int TABLE_COUNT	= 2;

		private static bool initialised = false;
 
		private static LookupAreas lookupAreas;
  
		private static LookupModes lookupModes;
  
		/// <summary>
		/// Holds the same LookupMode objects as lookupModes, filtered by code in Populate.
		/// </summary>
		private static LookupModes editableLookupModes;

		public static bool Initialised
		{
			get { return initialised; }
		}

		public static LookupAreas LookupAreas
		{
			get { return lookupAreas; }
		}
  
		public static LookupModes LookupModes
		{
			get { return lookupModes; }
		}

		public static LookupModes EditableLookupModes
		{
			get { return editableLookupModes; }
		}
  
		public static AbstractCollection GetLookupAreas()
		{
			return LookupAreas;
		}
    
		public static AbstractCollection GetLookupModes()
		{
			return LookupModes;
		}

		public static AbstractCollection GetEditableLookupModes()
		{
			return EditableLookupModes;
		}

		/// <summary>
		/// Loads areas from table 0 and modes from table 1. The editable list is derived
		/// afterwards, so it must come after lookupModes is set. If the modes are SYS, STD and
		/// STATFIX, the editable list ends up with STD and STATFIX only.
		/// </summary>
		public static void Populate(DataSet dataSet)
		{
			initialised = true;

			lookupAreas   = new LookupAreas(dataSet.Tables[TABLE_AREAS]);
			lookupModes   = new LookupModes(dataSet.Tables[TABLE_MODES]);

			editableLookupModes = new LookupModes();
			foreach (LookupMode lm in LookupModes)
			{
				// String == compares values, so matching uses the exact, case-sensitive code text.
				if (lm.Code == LookupMode.STANDARD_CODE || lm.Code == LookupMode.STATUTORY_FIXED_CODE)
					editableLookupModes.Add(lm);
			}
		}

		/// <summary>
		/// Sets every field back to null. The properties and Get methods then return null, and
		/// Initialised stays false until Populate runs again.
		/// </summary>
		public static void Invalidate()
		{
			initialised   = false;
			lookupAreas   = null;
			lookupModes   = null;
			editableLookupModes = null;
		}
	}
	#endregion

	#region LookupMode
	/// <summary>
	/// Lookup mode value object. LookupMaintenanceCache.Populate uses STANDARD_CODE and
	/// STATUTORY_FIXED_CODE to pick the editable modes.
	/// </summary>
	public class LookupMode : AbstractDataLookup
	{
        public static readonly string SYSTEM_CODE = "SYS";
		public static readonly string STANDARD_CODE = "STD";
        public static readonly string STANDARD_CATEGORY_CODE = "STDCAT";
        public static readonly string STATUTORY_CATEGORY_CODE = "STATCAT";
		public static readonly string STATUTORY_FIXED_CODE = "STATFIX";
		public static readonly string STATUTORY_CATEGORY_FIXED_CODE = "STATCATFIX";
		public static readonly string USER_OWNED_CODE = "USER";

		public LookupMode()
		{
			this.code.MaxLength = 10;
			this.description.MaxLength = 32;
		}

		/// <summary>
		/// Follows the same pattern as LookupArea. The chained constructor sets the limits, Active
		/// is forced to true, and the change flags are cleared so a freshly read mode starts
		/// unchanged.
		/// </summary>
		public LookupMode(DataRow dataRow) : this()
		{
			SqlBinding.BindAttribute(dataRow, "lookup_mode_id", this.id);
			SqlBinding.BindAttribute(dataRow, "code", this.code);
			SqlBinding.BindAttribute(dataRow, "description", this.description);
			this.Active = true;
			AbstractAttribute.ClearChangeFlags(this);
		}
    }

    public class LookupModes : AbstractCollection
	{
		public LookupModes()
		{
		}
  
		public LookupModes(DataTable dataTable)
		{
			foreach (DataRow row in dataTable.Rows)
				this.Add(new LookupMode(row));
		}
  
		public void Add(LookupMode lookupMode)
		{
			base.Add(lookupMode);
		}
	}
	#endregion

	#region LookupType
	/// <summary>
	/// Editable lookup type that tracks changes and validation through its attribute objects. It
	/// also keeps a LookupValues list holding the values that belong to this type.
	/// </summary>
	public class LookupType : IIDCodeDescriptionInactiveEntity, IIDCodeDescriptionEntity, IComparable, IValidateable, IIDEntity
	{
		private LookupValues  lookupValues;
		/// <summary>
		/// Built over this object in the constructor. Changed, Valid, UndoChanges and
		/// ClearChangeFlags all iterate it.
		/// </summary>
		private AttributesCollection attributes;

		private IntegerAttribute idAttribute  = new IntegerAttribute();
		private IntegerAttribute actualIdAttribute = new IntegerAttribute();
		private IntegerAttribute moduleIdAttribute = new IntegerAttribute();
		private StringAttribute codeAttribute = new StringAttribute(1, 10);
		private StringAttribute descriptionAttribute = new StringAttribute(1, 100);
		private StringAttribute externalCodeAttribute = new StringAttribute(1, 32);
		private BoolAttribute activeAttribute = new BoolAttribute();
		private BoolAttribute	systemAttribute = new BoolAttribute();
		private BoolAttribute fixedListAttribute	= new BoolAttribute();
		private StringAttribute rowTypeAttribute = new StringAttribute(1, 32);
		private StringAttribute tableNameAttribute = new StringAttribute(1, 32);

		/// <summary>
		/// Order matters here. lookupValues must exist before FixedList is set, because the
		/// FixedList setter writes lookupValues.CanExtend. Clearing the change flags stops the
		/// defaults (Active true, FixedList false) from counting as edits, and controlAccess
		/// applies the read-only rules for the current System value.
		/// </summary>
		public LookupType()
		{
			attributes   = new AttributesCollection(this);
			lookupValues = new LookupValues(true);
			Active       = true;
			FixedList    = false;
			ClearChangeFlags();
			controlAccess();
		}

		public LookupType(DataRow row) : this()
		{
			SqlBinding.BindAttribute(row, "lookup_type_id", this.idAttribute);
			SqlBinding.BindAttribute(row, "actual_id", this.actualIdAttribute);
			SqlBinding.BindAttribute(row, "module_id", this.moduleIdAttribute);
			SqlBinding.BindAttribute(row, "code", this.codeAttribute, "-");
			SqlBinding.BindAttribute(row, "description", this.descriptionAttribute, "-");
			SqlBinding.BindAttribute(row, "external_code", this.externalCodeAttribute, "-");
			SqlBinding.BindAttribute(row, "active", this.activeAttribute);
			SqlBinding.BindAttribute(row, "system", this.systemAttribute);
			SqlBinding.BindAttribute(row, "fixed", this.fixedListAttribute);
			SqlBinding.BindAttribute(row, "type", this.rowTypeAttribute);
			SqlBinding.BindAttribute(row, "Table_name", this.tableNameAttribute);
			// Binding writes fixedListAttribute directly and skips the FixedList setter, so
			// CanExtend is recomputed here: a fixed list gives false. The change flags are cleared
			// again after binding, and controlAccess runs again because System may now be true.
			lookupValues.CanExtend = !fixedListAttribute.Value;
			ClearChangeFlags();
			controlAccess();
		}

		public LookupType(LookupType valueToClone) : this()
		{
			// Copies the attribute values from the source, then shares its LookupValues instance
			// instead of building a new list. Values added through either object therefore appear
			// in both.
			Attributes.CloneValues(valueToClone.Attributes);
			lookupValues = valueToClone.lookupValues;
			controlAccess();
		}

		/// <summary>
		/// Works like the copy constructor, but on an existing object. CloneValues is called with
		/// false, and the lookup value list is shared with the source.
		/// </summary>
		public void Assign(LookupType valueToAssign)
		{
			Attributes.CloneValues(valueToAssign.Attributes, false);
			lookupValues = valueToAssign.lookupValues;
			controlAccess();
		}

		/// <summary>
		/// On a system type, the Active flag and the external code become read-only; on any other
		/// type, both become writable. This must run again whenever System changes.
		/// </summary>
		private void controlAccess()
		{
			this.activeAttribute.ReadOnly = this.System;
			this.externalCodeAttribute.ReadOnly = this.System;
		}

		#region General Class Methods

		/// <summary>
		/// Returns true at the first changed attribute. It returns false only when no attribute
		/// reports a change, including when there are no attributes.
		/// </summary>
		public virtual bool Changed()
		{
			bool hasChanged = false;

			foreach (AbstractAttribute attribute in attributes)
			{
				hasChanged = hasChanged || attribute.Changed();
				if (hasChanged)
					return hasChanged;
			}
			return hasChanged;
		}
		/// <summary>
		/// The &amp;&amp; short-circuits, so once one attribute is invalid the rest are not asked
		/// to validate. An empty attribute collection counts as valid.
		/// </summary>
		public virtual bool Valid()
		{
			bool attributesValid = true;

			foreach (AbstractAttribute attribute in attributes)
				attributesValid = attributesValid && attribute.Valid();

			return attributesValid;
		}

		/// <summary>
		/// Asks each attribute to undo its own changes. The lookup value list is left untouched.
		/// </summary>
		public virtual void UndoChanges()
		{
			foreach (AbstractAttribute attribute in Attributes)
				attribute.UndoChanges();
		}

		public virtual void ClearChangeFlags()
		{
			foreach (AbstractAttribute attribute in Attributes)
				attribute.ClearChangeFlag();
		}

		/// <summary>
		/// A type counts as new when its ID is 0 or negative, or when the ID attribute is null. An
		/// ID of 0 gives true, while an ID of 5 with a non-null attribute gives false.
		/// </summary>
		public virtual bool IsNew()
		{
			return ID <= 0 || IDAttribute.IsNull;
		}

		public object[] FieldValues()
		{
			// Values sit in the same eleven positions as the names in GetFieldNames, so value i
			// belongs with name i. Booleans go through SqlBinding.BoolToTF, and any change here
			// must be matched in GetFieldNames.
			object[] fieldValues = new object[] { ID.ToString(),
													  this.actualIdAttribute.ToString(),
													  ModuleId.ToString(),
													  Code,
													  Description,
													  ExternalCode,
													  SqlBinding.BoolToTF(this.FixedList),
													  SqlBinding.BoolToTF(Active),
													  SqlBinding.BoolToTF(this.System),
													  this.rowTypeAttribute,
													  this.tableNameAttribute
												  };
			return fieldValues;
		}
		public static string[] GetFieldNames()
		{
			// Column names in the order FieldValues uses. Keep the two arrays in step.
			string[] names = new string[] { "lookup_type_id",
												"actual_id",
												"module_id",
												"code",
												"description",
												"external_code",
												"fixed",
												"active", 
												"system",
												"type",
												"table_Name"};
			return names;
		}
		#endregion

		public void LoadValues(DataTable table)
		{
			LookupValue look;
			// Scans every row and keeps only those whose lookup_type_id matches this type's ID, so
			// one shared values table can feed many types. int.Parse throws FormatException when
			// that column is DBNull, because its ToString gives an empty string. Each added value
			// has its change flags cleared so it starts unchanged.
			foreach(DataRow row in table.Rows)
			{
				if(int.Parse(row["lookup_type_id"].ToString())==this.idAttribute.Value)
				{
					look = new LookupValue(row);
					lookupValues.Add(look);
					look.ClearChangeFlags();
				}
			}
		}
  
		#region Properties
		public IntegerAttribute IDAttribute
		{
			get { return this.idAttribute; }
		}

		public IntegerAttribute ActualIdAttribute
		{
			get { return this.actualIdAttribute; }
		}

		public IntegerAttribute ModuleIdAttribute
		{
			get { return this.moduleIdAttribute; }
		}

		public StringAttribute DescriptionAttribute
		{
			get { return this.descriptionAttribute; }
		}

		public StringAttribute CodeAttribute
		{
			get { return this.codeAttribute; }
		}

		public StringAttribute ExternalCodeAttribute
		{
			get { return this.externalCodeAttribute; }
		}

		public BoolAttribute ActiveAttribute
		{
			get { return this.activeAttribute; }
		}

		public BoolAttribute SystemAttribute
		{
			get { return this.systemAttribute; }
		}

		public BoolAttribute FixedListAttribute
		{
			get { return this.fixedListAttribute; }
		}

		public StringAttribute RowTypeAttribute
		{
			get { return this.rowTypeAttribute; }
		}

		public StringAttribute TableNameAttribute
		{
			get { return this.tableNameAttribute; }
		}

		public int ID
		{
			get { return this.idAttribute.Value; }
			set { this.idAttribute.Value = value; }
		}

		/// <summary>
		/// Reads and writes the actual_id attribute as an int.
		/// </summary>
		public int ActuaId
		{
			get { return this.actualIdAttribute.Value; }
			set { this.actualIdAttribute.Value = value; }
		}

		public int ModuleId
		{
			get { return this.moduleIdAttribute.Value; }
			set { this.moduleIdAttribute.Value = value; }
		}

		public string Description
		{
			get { return this.descriptionAttribute.Value; }
			set { this.descriptionAttribute.Value = value; }
		}

		public string Code
		{
			get { return this.codeAttribute.Value; }
			set { this.codeAttribute.Value = value; }
		}

		public string ExternalCode
		{
			get { return this.externalCodeAttribute.Value; }
			set { this.externalCodeAttribute.Value = value; }
		}

		public bool Active
		{
			get { return this.activeAttribute.Value; }
			set { this.activeAttribute.Value = value; }
		}

		public bool System
		{
			get { return this.systemAttribute.Value; }
			set { this.systemAttribute.Value = value; }
		}

		public bool FixedList
		{
			get { return this.fixedListAttribute.Value; }
			// Also sets lookupValues.CanExtend to the opposite value, so setting FixedList to true
			// stops the value list from being extended.
			set 
			{ 
				this.fixedListAttribute.Value = value; 
				this.lookupValues.CanExtend = !fixedListAttribute.Value;
			}
		}

		/// <summary>
		/// RowType and TableName have no setter. They are filled only from the row's "type" and
		/// "Table_name" columns.
		/// </summary>
		public string RowType
		{
			get	{ return this.rowTypeAttribute.Value; }
		}

		public string TableName
		{
			get	{ return this.tableNameAttribute.Value; }
		}

		public LookupValues LookupValues
		{
			get {return lookupValues;}
		}

		/// <summary>
		/// Returns the description, so wherever a type is shown as text it appears under that name.
		/// </summary>
		public override string ToString()
		{
			return this.Description;
		}

		public AttributesCollection Attributes
		{
			get { return attributes; }
		}

		/// <summary>
		/// These explicit interface members forward to the public properties. The interface's
		/// Description setter writes the same attribute.
		/// </summary>
		int IIDCodeDescriptionEntity.ID
		{
			get { return ID; }
		}

		string IIDCodeDescriptionEntity.Code
		{
			get { return Code; }
		}

		string IIDCodeDescriptionEntity.Description
		{
			get { return Description; }
			set { Description = value; }
		}
		#endregion

		public int CompareTo(object obj)
		{
			// Orders types by description, ignoring case. Because obj is cast with as, a null or
			// non-LookupType argument leaves other null, and other.Description then throws
			// NullReferenceException.
			LookupType other = obj as LookupType;
			return string.Compare(Description, other.Description, true);
		}
	}
	#endregion
}
