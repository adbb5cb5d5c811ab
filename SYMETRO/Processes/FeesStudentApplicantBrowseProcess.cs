/*
 * Backs a student and applicant browse screen. The constructor checks that the process is
 * available, fills the group and lookup caches, builds "Any" and "None" placeholder entries for
 * each group type plus the list of browse filters, and sets the date-of-birth filter to today.
 * GetStudents and GetStudents_CloseMatchOnName turn application wildcards into the database's own,
 * pass every filter as a stored-procedure parameter, and build one StudentSummary per returned
 * row. The two methods differ only in the @use_dm flag. A date-of-birth filter is sent only when
 * SearchBasedOnDOB is true, so callers set it and EffectiveDateforDOB.Value before searching.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Net.Mail;
using System.Net.Mime;
using SYMETRO.Entities;
using Group = SYMETRO.Entities.AbstractGroup;
using Cache = SYMETRO.Entities.Cache;


namespace SYMETRO.Processes
{
    public sealed class FeesStudentApplicantBrowseProcess : ProcessBase
    {
        private DateAttribute effectiveDateforDOB = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.AnyTime);

        /// <summary>
        /// Raw label keys: they are translated through Cache.UserInterfaceLabel for display, and
        /// anyLabel and onRollLabel are also given untranslated as the last BrowseFilter argument.
        /// </summary>
        private const string anyLabel = "Any";
        private const string noneLabel = "None";
        private const string onRollLabel = "On Roll";

        // These can be presented to the user, but are data-driven
        // so may not be used at this school.
        public Houses Houses;
        /// <summary>
        /// The Any and None placeholders for each group type are built in fillLookups, not loaded
        /// from the database.
        /// </summary>
        public House HouseAny;
        public House HouseNone;
        public RegistrationGroups RegistrationGroups;
        public RegistrationGroup RegistrationGroupAny;
        public RegistrationGroup RegistrationGroupNone;
        public YearGroups YearGroups;
        public YearGroup YearGroupAny;
        public YearGroup YearGroupNone;
        public Tiers Tiers;
        public Tier TierAny;
        public Tier TierNone;

        // These are list of types which can be presented to the user
        // and are real DB values (as opposed to data-driven groups).
        public BrowseFilters BrowseFilters;

        /// <summary>
        /// Defaults to false, so the date of birth is ignored until a caller turns this on.
        /// </summary>
        private bool searchBasedOnDOB;

        /// <summary>
        /// The availability check is done under the key "StudentBrowseProcess". It comes first, so
        /// an unavailable process throws before any cache is touched.
        /// </summary>
        public FeesStudentApplicantBrowseProcess() : base()
        {
            if (!Cache.ProcessAvailable("StudentBrowseProcess")) 
            {
                throw new ProcessUnavailableException();
            }

            // The caches must be populated before fillLookups, which reads the year groups,
            // registration groups, houses and tiers from GroupCache.
            GroupCache.Populate();
            LookupCache.Populate();
            fillLookups();
            // Set after fillLookups, so the date-of-birth filter starts as today whenever the
            // process is created.
            effectiveDateforDOB.Value = DateTime.Today;
        }

        /// <summary>
        /// The translated label is wrapped in angle brackets, so a label X shows as "&lt;X&gt;".
        /// </summary>
        public string AnyLabel
        {
            get
            {
                return ("<" + Cache.UserInterfaceLabel(anyLabel) + ">");
            }
        }

        public string NoneLabel
        {
            get
            {
                return ("<" + Cache.UserInterfaceLabel(noneLabel) + ">");
            }
        }


        /// <summary>
        /// Unlike AnyLabel and NoneLabel, this label gets no angle brackets.
        /// </summary>
        public string OnRollLabel
        {
            get
            {
                return (Cache.UserInterfaceLabel(onRollLabel));
            }
        }

        public DateAttribute EffectiveDateforDOB 
        {
            get
            {
                return(this.effectiveDateforDOB);
            }
        }

        public bool SearchBasedOnDOB
        {
            get
            {
                return searchBasedOnDOB;
            }
            set
            {
                searchBasedOnDOB = value;
            }
        }

        /// <summary>
        /// Each "as" cast leaves its field null if GroupCache returns a different type. Every
        /// placeholder Code is an application wildcard, which ReplaceWildcards turns into the
        /// database form when the code is passed as a search value.
        /// </summary>
        [DatabaseCommand("symetro.sta_pix_StudentBrowse_FillLookups_705")]
        void fillLookups()
        {
                  // Populate the lookups from the group cache.
            YearGroups = SYMETRO.Entities.GroupCache.GetYearGroups() as YearGroups;
            RegistrationGroups = SYMETRO.Entities.GroupCache.GetRegistrationGroups() as RegistrationGroups;
            Houses = SYMETRO.Entities.GroupCache.GetHouses() as Houses;
            Tiers = SYMETRO.Entities.GroupCache.GetTiers() as Tiers;
                                                                     
            // In every group type, Any takes ID int.MaxValue - 1 (2147483646) and None takes
            // int.MaxValue (2147483647), so the two placeholders never share an ID.
            TierAny = new Tier();
            TierAny.ID = int.MaxValue - 1;
            TierAny.Description = AnyLabel;
            TierAny.Code = Cache.WildcardAny;
   
            TierNone = new Tier();
            TierNone.ID = int.MaxValue;
            TierNone.Description = NoneLabel;
            TierNone.Code = Cache.WildcardNone;

            YearGroupAny = new YearGroup();
            YearGroupAny.ID = int.MaxValue - 1;
            YearGroupAny.Description = AnyLabel;
            YearGroupAny.Code = Cache.WildcardAny;
            YearGroupNone = new YearGroup();
            YearGroupNone.ID = int.MaxValue;
            YearGroupNone.Description = NoneLabel;
            YearGroupNone.Code = Cache.WildcardNone;

            RegistrationGroupAny = new RegistrationGroup();
            RegistrationGroupAny.ID = int.MaxValue - 1;
            RegistrationGroupAny.Description = AnyLabel;
            RegistrationGroupAny.Code = Cache.WildcardAny;
            RegistrationGroupNone = new RegistrationGroup();
            RegistrationGroupNone.ID = int.MaxValue;
            RegistrationGroupNone.Description = NoneLabel;
            RegistrationGroupNone.Code = Cache.WildcardNone;

            HouseAny = new House();
            HouseAny.ID = int.MaxValue - 1;
            HouseAny.Description = AnyLabel;
            HouseAny.Code = Cache.WildcardAny;
            HouseNone = new House();
            HouseNone.ID = int.MaxValue;
            HouseNone.Description = NoneLabel;
            HouseNone.Code = Cache.WildcardNone;

            // Each filter takes an enum value, display text, a stored-procedure name and a label
            // key. Of the seven filters, only All (…_Any) and Preferred (…_OnRoll) name a
            // procedure other than …_Current. Only All and Preferred use translated display text.
            BrowseFilters = new BrowseFilters();
            BrowseFilters.Add(new BrowseFilter(StudentFilter.All, AnyLabel, "symetro.sta_pix_StudentBrowse_Browse_Any", anyLabel));
            BrowseFilters.Add(new BrowseFilter(StudentFilter.Current, "Current", "symetro.sta_pix_StudentBrowse_Browse_Current", "Current"));
            BrowseFilters.Add(new BrowseFilter(StudentFilter.Leavers, "Ever On Roll", "symetro.sta_pix_StudentBrowse_Browse_Current", "Ever On Roll"));
            BrowseFilters.Add(new BrowseFilter(StudentFilter.Guest, "Guest", "symetro.sta_pix_StudentBrowse_Browse_Current", "Guest"));
            BrowseFilters.Add(new BrowseFilter(StudentFilter.Recent, "Leavers", "symetro.sta_pix_StudentBrowse_Browse_Current", "Leaver"));
            BrowseFilters.Add(new BrowseFilter(StudentFilter.Preferred, OnRollLabel, "symetro.sta_pix_StudentBrowse_Browse_OnRoll", onRollLabel));
            BrowseFilters.Add(new BrowseFilter(StudentFilter.Tours, "Future", "symetro.sta_pix_StudentBrowse_Browse_Current", "Future"));
        }

        [DatabaseCommand("symetro.fees_pix_StudentBrowse_GetStudents")]
        public StudentSummarys GetStudents(string view, string surname, string forename, string reg, string year, string house, string tier, DateTime currentDate, bool PhotosRequired)
        {
            StudentSummarys students = null;

            IDbCommand cmd = createDatabaseCommandFromAttribute();

            cmd.CommandType = CommandType.StoredProcedure;

            // ReplaceWildcards returns null for null, so a missing surname or forename is passed
            // on as null.
            addCommandParameter(cmd, "@surname", ReplaceWildcards(surname));
            addCommandParameter(cmd, "@forename", ReplaceWildcards(forename));
            addCommandParameter(cmd, "@year", (year == null) ? null : ReplaceWildcards(year));
            addCommandParameter(cmd, "@reg", (reg == null) ? null : ReplaceWildcards(reg));
            addCommandParameter(cmd, "@house", (house == null) ? null : ReplaceWildcards(house));
            addCommandParameter(cmd, "@tier", (tier == null) ? null : ReplaceWildcards(tier));
            addCommandParameter(cmd, "@effective_date", currentDate);
            // The view string is passed through unchanged as the roll mode.
            addCommandParameter(cmd, "@roll_mode", view);
            // Boolean options travel as the strings "T" and "F", not as bit values.
            addCommandParameter(cmd, "@show_photo", PhotosRequired ? "T":"F");
            addCommandParameter(cmd, "@use_dm", "F");
            // When this is false, the @dob parameter is left out entirely rather than being sent
            // as null.
            if (searchBasedOnDOB)
            {
                addCommandParameter(cmd, "@dob",effectiveDateforDOB.Value);
            }

            DataTable dt = Cache.CurrentDatabase.RetrieveDataTable(cmd, false);
            // CreateStudents never reassigns dt, so the table disposed on the next line is the
            // same one that was read.
            students = CreateStudents(ref dt, PhotosRequired);
            dt.Dispose();
            return students;
        }


        [DatabaseCommand("symetro.fees_pix_StudentBrowse_GetStudents")]
        public StudentSummarys GetStudents_CloseMatchOnName(string view, string surname, string forename, string reg, string year, string house, string tier, DateTime currentDate, bool PhotosRequired)
        {
            StudentSummarys students = null;

            IDbCommand cmd = createDatabaseCommandFromAttribute();

            cmd.CommandType = CommandType.StoredProcedure;

            addCommandParameter(cmd, "@surname", ReplaceWildcards(surname));
            addCommandParameter(cmd, "@forename", ReplaceWildcards(forename));
            addCommandParameter(cmd, "@year", (year == null) ? null : ReplaceWildcards(year));
            addCommandParameter(cmd, "@reg", (reg == null) ? null : ReplaceWildcards(reg));
            addCommandParameter(cmd, "@house", (house == null) ? null : ReplaceWildcards(house));
            addCommandParameter(cmd, "@tier", (tier == null) ? null : ReplaceWildcards(tier)); 
            addCommandParameter(cmd, "@effective_date", currentDate);
            addCommandParameter(cmd, "@roll_mode", view);
            addCommandParameter(cmd, "@show_photo", PhotosRequired ? "T" : "F");
            // This flag is the only parameter that differs from GetStudents.
            addCommandParameter(cmd, "@use_dm", "T");
            if (searchBasedOnDOB)
            {
                addCommandParameter(cmd, "@dob", effectiveDateforDOB.Value);
            }


            DataTable dt = Cache.CurrentDatabase.RetrieveDataTable(cmd, false);
            students = CreateStudents(ref dt, PhotosRequired);
            dt.Dispose();
            return students;
        }
         


        /// <summary>
        /// Returns a new, empty collection on each call.
        /// </summary>
        private static StudentSummarys NoStudents()
        {
            return(new StudentSummarys());
        }
        /// <summary>
        /// Adds one StudentSummary per row, in row order, so an empty table gives an empty
        /// collection. Each row is parsed by the StudentSummary constructor.
        /// </summary>
        private StudentSummarys CreateStudents(ref DataTable dt, bool PhotosRequired)
        {
            StudentSummarys students = new StudentSummarys();

            foreach (DataRow row in dt.Rows)
            {
                students.Add(new StudentSummary(row));
            }

            return(students);
        }

        /// <summary>
        /// Replaces each occurrence of the application's single-character wildcard with the
        /// database's single-character wildcard. Null is passed back unchanged.
        /// </summary>
        public string ReplaceWildcardSingle(string val)
        {
            if (val == null) return val;

            return (val.Replace(Cache.WildcardSingle, Cache.CurrentDatabase.WildcardSingle));
        }

        public string ReplaceWildcards(string val)
        {
            if (val == null) return val;

            // The any-wildcard is replaced first. Because the single-character replacement runs
            // second, it also acts on any text the first step inserted.
            return ReplaceWildcardSingle(ReplaceWildcardAny(val));
        }

        /// <summary>
        /// Replaces each occurrence of the application's any-sequence wildcard with the database's
        /// equivalent. Null is passed back unchanged.
        /// </summary>
        public string ReplaceWildcardAny(string val)
        {
            if (val == null) return val;

            return (val.Replace(Cache.WildcardAny, Cache.CurrentDatabase.WildcardAny));
        }

        /// <summary>
        /// Chooses the exact-match or DoubleMetaphone base name and appends "_WithPhoto" when
        /// photos are wanted. Both branches set a non-empty name, so the length test always passes.
        /// </summary>
        string GetStoredProcName(bool PhotosRequired, bool ExactMatch)
        {
            string procName="";

            if (ExactMatch == true)
            {
                procName = "symetro.sta_pix_StudentBrowse_Browse";
            }
            else
            {
                procName = "symetro.sta_pix_StudentBrowse_Browse_DoubleMetaphone";
            }
            
            if (PhotosRequired == true && procName.Length > 0)
            { 
                procName += "_WithPhoto";
            }

            // Only exact-match names get the "_705" suffix. For example, exact with photos gives
            // "symetro.sta_pix_StudentBrowse_Browse_WithPhoto_705", while sound-alike with photos
            // gives "symetro.sta_pix_StudentBrowse_Browse_DoubleMetaphone_WithPhoto".
            return (ExactMatch ? procName + "_705" : procName);   
        }
    }

}
