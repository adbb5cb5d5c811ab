/*
 * Keeps one process-wide set of lookup collections that Populate builds from a single selections
 * DataSet whose tables arrive in a fixed order. Populate reads each table by the positional
 * constants below, wraps it in its typed collection and stores it in a static field. The
 * properties hand out those shared instances, and the Get methods return them as
 * AbstractCollection so they can serve as parameterless delegates, as PreAdmissionGroup does.
 * Until Populate runs, every collection field is null, so the properties return null and the
 * filtering properties and CurrentTier throw.
 */
using System.Data;

namespace SYMETRO.Entities
{
    public class GroupCache
    {
        /// <summary>
        /// Set as the first step of Populate, before any table is read, so it reports that
        /// population has started rather than that every collection was built; nothing sets it back
        /// to false.
        /// </summary>
        private static bool initialised = false;
        /// <summary>
        /// Positions of tables in the DataSet passed to Populate. Each must match the order in
        /// which the DataSet was filled, because tables are read by index and not by name, so a
        /// shifted index hands one collection another table's rows.
        /// </summary>
        private const int TABLE_BASE_GROUP_TYPE = 0;	//index in selection datasets tables for base group types
        /// <summary>
        /// Holds the permission rows that Populate applies to the base group types built from table
        /// 0.
        /// </summary>
        private const int TABLE_BASE_GROUP_TYPE_PERMISSIONS = 1;
        private const int TABLE_REG_GROUP = 2;	//index in selection datasets tables for registration groups
        private const int TABLE_BOARDER = 3;		//index in selection datasets tables for boarders
        private const int TABLE_DIET = 4;		//index in selection datasets tables for dietary needs
        private const int TABLE_ETHNIC = 5;		//index in selection datasets tables for ethnicitys
        private const int TABLE_HOUSE = 6;		//index in selection datasets tables for houses
        private const int TABLE_LANGUAGE = 7;	//index in selection datasets tables for languages
        private const int TABLE_MEAL = 8;	//index in selection datasets tables for meals
        private const int TABLE_NCYEAR = 9;	//index in selection datasets tables for national curriculum years
        private const int TABLE_RECOUP = 10;	//index in selection datasets tables for recoupments
        private const int TABLE_RELIGION = 11;	//index in selection datasets tables for religions
        private const int TABLE_ROUTE = 12;	//index in selection datasets tables for routes
        private const int TABLE_TRAVEL = 13;	//index in selection datasets tables for travels
        private const int TABLE_YEAR_GROUP = 14;	//index in selection datasets tables for year groups
        private const int TABLE_ETHNIC_CAT = 15;	//index in selection datasets tables for ethnic categories
        private const int TABLE_ATTENDANCE_MODE = 16;	//index in selection datasets tables for attendance mode
        private const int TABLE_DRAVITEC_EAL = 17;	//index in selection datasets tables for DRAVITEC EAL code
        private const int TABLE_DRAVITEC_TONGUE = 18;	//index in selection datasets tables for DRAVITEC Mother Tongue code
        private const int TABLE_ETHNIC_SRC = 19;	//index in selection datasets tables for Ethnic Data Source
        private const int TABLE_SEN_STATUS = 20;    // index in selection dataset tables for SEN Status
        private const int TABLE_CARE_AUTH = 21;		// index in selection dataset tables for Care Authority
        private const int TABLE_TIER_GROUP = 22;	// index in selection dataset tables for tier groups
        private const int TABLE_INTAKE = 23;	// index in selection dataset tables for Pre-Admission
        private const int TABLE_PARAMEDICAL_SUPPORT = 24; // index in selection dataset tables for Paramedical Support
        private const int TABLE_EDUSITES = 25; //index in selection datasets tables for Educated in Another Site
        private const int TABLE_LANGUAGE_SRC = 26;	//index in selection datasets tables for Language Source
        private const int TABLE_COUNT = 27;

        /// <summary>
        /// Every collection field below starts null, and each Populate call replaces it with a new
        /// instance; code that kept a reference from an earlier call keeps the old collection.
        /// </summary>
        private static BaseGroupTypes baseGroupTypes = null;
        private static AttendanceModes attendanceModes = null;
        private static Boarders boarders = null;
        private static DRAVITECEals draviTecEals = null;
        private static EducatedInAnotherSites s_EducatedInAnotherSites = null;
        private static DRAVITECMotherTongues draviTecMotherTongues = null;
        private static DietaryNeeds dietaryNeeds = null;
        private static EthnicCategorys ethnicCategories = null;
        private static EthnicDataSources ethnicDataSources = null;
        private static LanguageSources languageSources = null;
        private static Ethnicitys ethnicities = null;
        private static Houses houses = null;
        private static Languages languages = null;
        private static Meals meals = null;
        private static NationalCurriculumYears nationalCurriculumYears = null;
        private static Recoupments recoupments = null;
        private static RegistrationGroups registrationGroups = null;
        private static Religions religions = null;
        private static Routes routes = null;
        private static Travels travels = null;
        private static YearGroups yearGroups = null;
        private static SENStatuses senStatuses = null;
        private static LEACareAuthoritys leaCareAuthoritys = null;
        private static Tiers tiers = null;
        /// <summary>
        /// Built from the same tier table as tiers but with the flag off, so it keeps inactive
        /// tiers as well; CurrentTier searches this one, so a stored tier still resolves after it
        /// is made inactive.
        /// </summary>
        private static Tiers allTiers = null;
        /// <summary>
        /// Not read from the DataSet: Populate creates it with the three fixed states defined in
        /// GroupStates.
        /// </summary>
        private static GroupStates groupStates = null;
        private static PreAdmissionGroups preAdmissionGroups = null;
        private static ParamedicalSupports paramedicalSupports = null;

        /// <summary>
        /// Tells only whether Populate has been entered; the other properties are not guarded by it
        /// and return null before then.
        /// </summary>
        public static bool Initialised
        {
            get { return initialised; }
        }

        public static BaseGroupTypes BaseGroupTypes
        {
            get { return baseGroupTypes; }
        }

        public static AttendanceModes AttendanceModes
        {
            get { return attendanceModes; }
        }

        public static Boarders Boarders
        {
            get { return boarders; }
        }

        public static DRAVITECEals DRAVITECEals
        {
            get { return draviTecEals; }
        }

        public static EducatedInAnotherSites EducatedInAnotherSites
        {
            get { return s_EducatedInAnotherSites; }
        }

        public static DRAVITECMotherTongues DRAVITECMotherTongues
        {
            get { return draviTecMotherTongues; }
        }

        public static DietaryNeeds DietaryNeeds
        {
            get { return dietaryNeeds; }
        }

        public static EthnicCategorys EthnicCategories
        {
            get { return ethnicCategories; }
        }

        public static EthnicDataSources EthnicDataSources
        {
            get { return ethnicDataSources; }
        }

        public static LanguageSources LanguageSources
        {
            get { return languageSources; }
        }

        public static Ethnicitys Ethnicities
        {
            get { return ethnicities; }
        }

        public static Houses Houses
        {
            get { return houses; }
        }

        public static Languages Languages
        {
            get { return languages; }
        }

        public static Meals Meals
        {
            get { return meals; }
        }

        public static NationalCurriculumYears NationalCurriculumYears
        {
            get { return nationalCurriculumYears; }
        }

        public static Recoupments Recoupments
        {
            get { return recoupments; }
        }

        public static RegistrationGroups RegistrationGroups
        {
            get { return registrationGroups; }
        }

        public static Religions Religions
        {
            get { return religions; }
        }

        public static Routes Routes
        {
            get { return routes; }
        }

        public static Travels Travels
        {
            get { return travels; }
        }

        public static YearGroups YearGroups
        {
            get { return yearGroups; }
        }

        public static SENStatuses SENStatuses
        {
            get { return senStatuses; }
        }

        public static LEACareAuthoritys LEACareAuthoritys
        {
            get { return leaCareAuthoritys; }
        }

        public static Tiers Tiers
        {
            get { return tiers; }
        }

        public static Tiers AllTiers
        {
            get { return allTiers; }
        }

        public static GroupStates GroupStates
        {
            get { return groupStates; }
        }

        public static PreAdmissionGroups PreAdmissionGroups
        {
            get { return preAdmissionGroups; }
        }

        public static ParamedicalSupports ParamedicalSupports
        {
            get { return paramedicalSupports; }
        }

        /// <summary>
        /// Builds a new collection on every read, holding only the types whose CanBrowse is
        /// Browsable, in the cache's order, so types marked BrowsableButSuppressed are left out.
        /// Adding to or removing from the result does not change which types the cached list holds.
        /// Reading it before Populate throws, because the loop enumerates a null field.
        /// </summary>
        public static BaseGroupTypes BrowsableGroupTypes
        {
            get
            {
                BaseGroupTypes browsableBaseGroupTypes = new BaseGroupTypes();
                foreach (BaseGroupType type in baseGroupTypes)
                    if (type.CanBrowse == GroupTypeBrowsableEnum.Browsable)
                        browsableBaseGroupTypes.Add(type);
                return browsableBaseGroupTypes;
            }
        }
        
        /// <summary>
        /// Uses the same filter as BrowsableGroupTypes and also accepts BrowsableButSuppressed, so
        /// its result contains every item of BrowsableGroupTypes in the same order and differs only
        /// by the suppressed ones.
        /// </summary>
        public static BaseGroupTypes AllBrowsableGroupTypes
        {
            get
            {
                BaseGroupTypes browsableBaseGroupTypes = new BaseGroupTypes();
                foreach (BaseGroupType type in baseGroupTypes)
                    if (type.CanBrowse == GroupTypeBrowsableEnum.Browsable || type.CanBrowse == GroupTypeBrowsableEnum.BrowsableButSuppressed)
                        browsableBaseGroupTypes.Add(type);
                return browsableBaseGroupTypes;
            }
        }

        /// <summary>
        /// The Get methods return the same instances as the matching properties, typed as
        /// AbstractCollection. Each reads its field when invoked, so a delegate bound to one before
        /// Populate returns whatever collection is current at the moment it is called.
        /// </summary>
        public static AbstractCollection GetBaseGroupTypes()
        {
            return BaseGroupTypes;
        }

        /// <summary>
        /// Unlike the plain Get methods, this one and GetAllBrowsableBaseGroupTypes produce a new
        /// filtered collection on every call.
        /// </summary>
        public static AbstractCollection GetBrowsableBaseGroupTypes()
        {
            return BrowsableGroupTypes;
        }

        public static AbstractCollection GetAllBrowsableBaseGroupTypes()
        {
            return AllBrowsableGroupTypes;
        }

        public static AbstractCollection GetAttendanceModes()
        {
            return AttendanceModes;
        }

        public static AbstractCollection GetBoarders()
        {
            return Boarders;
        }
        
        public static AbstractCollection GetDRAVITECEals()
        {
            return DRAVITECEals;
        }

        public static AbstractCollection GetEducatedInAnotherSites()
        {
            return EducatedInAnotherSites;
        }

        public static AbstractCollection GetDRAVITECMotherTongues()
        {
            return DRAVITECMotherTongues;
        }

        public static AbstractCollection GetDietaryNeeds()
        {
            return DietaryNeeds;
        }

		public static AbstractCollection GetEthnicCategories()
		{
			return EthnicCategories;
		}

        public static AbstractCollection GetEthnicDataSources()
        {
            return EthnicDataSources;
        }

        public static AbstractCollection GetLanguageSources()
        {
            return LanguageSources;
        }

        public static AbstractCollection GetEthnicities()
        {
            return Ethnicities;
        }

        public static AbstractCollection GetHouses()
        {
            return Houses;
        }

        public static AbstractCollection GetLanguages()
        {
            return Languages;
        }

        public static AbstractCollection GetMeals()
        {
            return Meals;
        }

        public static AbstractCollection GetNationalCurriculumYears()
        {
            return NationalCurriculumYears;
        }

        public static AbstractCollection GetRecoupments()
        {
            return Recoupments;
        }

        public static AbstractCollection GetRegistrationGroups()
        {
            return RegistrationGroups;
        }

        public static AbstractCollection GetReligions()
        {
            return Religions;
        }

        public static AbstractCollection GetRoutes()
        {
            return Routes;
        }

        public static AbstractCollection GetTravels()
        {
            return Travels;
        }

        public static AbstractCollection GetYearGroups()
        {
            return YearGroups;
        }

        public static AbstractCollection GetSENStatuses()
        {
            return SENStatuses;
        }

        public static AbstractCollection GetLEACareAuthoritys()
        {
            return LEACareAuthoritys;
        }

		/// <summary>
		/// Returns the active-only tiers; no Get method here exposes allTiers.
		/// </summary>
		public static AbstractCollection GetTiers()
		{
			return Tiers;
		}

        /// <summary>
        /// Returns the states built in code, so once Populate has run it does not depend on any
        /// DataSet table.
        /// </summary>
        public static AbstractCollection GetGroupStates()
        {
            return GroupStates;
        }

        public static AbstractCollection GetPreAdmissionGroups()
        {
            return PreAdmissionGroups;
        }

        public static AbstractCollection GetParamedicalSupports()
        {
            return ParamedicalSupports;
        }

        /// <summary>
        /// Looks up the tier ID stored in the user's options in allTiers rather than the
        /// active-only tiers, so an inactive current tier is still found. If ItemByID returns null,
        /// the direct cast passes the null through, while an item of another type throws
        /// InvalidCastException. Before Populate, allTiers is null and the lookup throws.
        /// </summary>
        public static Tier CurrentTier
        {
            get
            {
                int tierId = UserOptionsCache.UserOptions.CurrentTier;
                return (Tier)allTiers.ItemByID(tierId);
            }
        }

        /// <summary>
        /// Needs a DataSet with at least 27 tables, since index 26 is the highest read, laid out as
        /// the constants describe. A missing table makes the Tables indexer throw
        /// IndexOutOfRangeException, and every field assigned after that point keeps its value from
        /// any earlier call.
        /// </summary>
        public static void Populate(System.Data.DataSet selections)
        {
            initialised = true;

            baseGroupTypes = new BaseGroupTypes(selections.Tables[TABLE_BASE_GROUP_TYPE]);
            // Must follow the line above: it applies table 1's permissions to the instance just
            // created, and a later reassignment of baseGroupTypes would lose them.
            baseGroupTypes.LoadPermissions(selections.Tables[TABLE_BASE_GROUP_TYPE_PERMISSIONS]);
            registrationGroups = new RegistrationGroups(selections.Tables[TABLE_REG_GROUP]);
            boarders = new Boarders(selections.Tables[TABLE_BOARDER]);
            dietaryNeeds = new DietaryNeeds(selections.Tables[TABLE_DIET]);
            ethnicities = new Ethnicitys(selections.Tables[TABLE_ETHNIC]);
            houses = new Houses(selections.Tables[TABLE_HOUSE]);
            languages = new Languages(selections.Tables[TABLE_LANGUAGE]);
            meals = new Meals(selections.Tables[TABLE_MEAL]);
            nationalCurriculumYears = new NationalCurriculumYears(selections.Tables[TABLE_NCYEAR]);
            recoupments = new Recoupments (selections.Tables[TABLE_RECOUP]);
            religions = new Religions(selections.Tables[TABLE_RELIGION]);
            routes = new Routes(selections.Tables[TABLE_ROUTE]);
            travels = new Travels(selections.Tables[TABLE_TRAVEL]);
            yearGroups = new YearGroups(selections.Tables[TABLE_YEAR_GROUP]);
            ethnicCategories = new EthnicCategorys(selections.Tables[TABLE_ETHNIC_CAT]);
            attendanceModes = new AttendanceModes(selections.Tables[TABLE_ATTENDANCE_MODE]);
            draviTecEals = new DRAVITECEals(selections.Tables[TABLE_DRAVITEC_EAL]);
            draviTecMotherTongues = new DRAVITECMotherTongues(selections.Tables[TABLE_DRAVITEC_TONGUE]);
            ethnicDataSources = new EthnicDataSources(selections.Tables[TABLE_ETHNIC_SRC]);
            languageSources = new LanguageSources(selections.Tables[TABLE_LANGUAGE_SRC]);
            senStatuses = new SENStatuses(selections.Tables[TABLE_SEN_STATUS]);
            leaCareAuthoritys = new LEACareAuthoritys(selections.Tables[TABLE_CARE_AUTH]);
            // The same tier table is read twice into two separate collections; the boolean selects
            // the active-only view here and the full view on the next line.
            tiers = new Tiers(selections.Tables[TABLE_TIER_GROUP], true);	// true == show active only 
            allTiers = new Tiers(selections.Tables[TABLE_TIER_GROUP], false);	// show all 
            // Built in code from fixed entries, so no DataSet table is read for it.
            groupStates = new GroupStates();
            // Each PreAdmissionGroup builds lookups over GetGroupStates and GetYearGroups, which
            // read fields assigned above. Keeping this line after those assignments means that
            // when the lookups call them during this load, they get this load's collections rather
            // than null or a previous load's.
            preAdmissionGroups = new PreAdmissionGroups(selections.Tables[TABLE_INTAKE]);
            paramedicalSupports = new ParamedicalSupports(selections.Tables[TABLE_PARAMEDICAL_SUPPORT]);
            s_EducatedInAnotherSites = new EducatedInAnotherSites(selections.Tables[TABLE_EDUSITES]);
        }
    }
}
