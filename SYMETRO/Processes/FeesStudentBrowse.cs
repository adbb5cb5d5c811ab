/*
 * Builds the filter state and pick lists for a fees student search, runs the search against the
 * database and returns one summary per matching row. Filter values a UI can bind to live in
 * attribute fields, and each list field draws its choices from a static builder that reads the
 * group, lookup or fees caches. The constructor decides which pupil-status list applies.
 * GetStudents picks one of three stored procedures from the ShowAllPupils and
 * CalledFromFeesDetails flags and sends the method arguments plus the date and balance attributes
 * held on the instance. Callers therefore set those attributes, and ShowAllPupils, before calling
 * GetStudents, because they are read at call time.
 */
using System;
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Process object for the fees student browse; one instance carries the filter state from UI
    /// binding through to the GetStudents call.
    /// </summary>
    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.SharedLibrary)]
    public sealed class FeesStudentBrowse : ProcessBase
    {
        /// <summary>
        /// Each of these IDs must match the ID on one of the DatabaseCommandAttributes on
        /// GetStudents, because createDatabaseCommandFromAttribute is given the ID to choose the
        /// stored procedure.
        /// </summary>
        private const string ID_NORMAL_BROWSER = "1";
        private const string ID_EXCEPTION_BROWSER = "2";
        private const string ID_FEES_DETAILS = "3";
        /// <summary>
        /// anyLabel and noneLabel become the Code and Description of the synthetic entries at the
        /// head of the lookup lists, and anyLabel is also the key passed to
        /// Cache.UserInterfaceLabel.
        /// </summary>
        private const string anyLabel = "<Any>";
        private const string noneLabel = "<None>";
        private const string onRollLabel = "On Roll";
        public bool CalledFromGlobalUpdate = false;
        public bool CalledFromFeesDetails = false;      //True indicates that Class is Called from Fees Detail Reports. So Fees Status will be only displayed for current and leavers in the browse;
        public bool CalledFromExceptionReport = false;
        /// <summary>
        /// Not set by the constructor. When true it takes precedence over CalledFromFeesDetails:
        /// GetStudents uses the exception procedure and skips the parameters that only the normal
        /// procedure gets.
        /// </summary>
        public bool ShowAllPupils = false;

        #region Labels

        public string OnRollLabel
        {
            get
            {
                // Returns the display text that the cache holds for the "On Roll" key.
                return Cache.UserInterfaceLabel(onRollLabel);
            }
        }

        public string AnyLabel
        {
            get
            {
                // Looks up the text for the anyLabel key and wraps whatever comes back in angle
                // brackets.
                return "<" + Cache.UserInterfaceLabel(anyLabel) + ">";
            }
        }
        #endregion

        #region Attributes

        /// <summary>
        /// These getters expose the private attributes for binding. GetStudents reads back only the
        /// effective, admission and leaving dates and OSGreaterThan; the other filters reach it
        /// only as arguments the caller supplies.
        /// </summary>
        public SYMETRO.Entities.EntityAttribute BoarderStatussAttribute
        {
            get { return this.boarderStatuss; }
        }
        public SYMETRO.Entities.EntityAttribute UserDefinedGroupsAttribute
        {
            get { return this.userDefinedGroups; }
        }
        public SYMETRO.Entities.DateAttribute AdmissionDateFromAttribute
        {
            get { return this.admissionDateFrom; }
        }
        public SYMETRO.Entities.DateAttribute AdmissionDateToAttribute
        {
            get { return this.admissionDateTo; }
        }
        public SYMETRO.Entities.DateAttribute EffectiveDateAttribute
        {
            get { return this.effectiveDate; }
        }
        public SYMETRO.Entities.DoubleAttribute OSGreaterThanAttribute
        {
            get { return this.osGreaterThan; }
        }
        public SYMETRO.Entities.DateAttribute LeavingDateFromAttribute
        {
            get { return this.leavingDateFrom; }
        }
        public SYMETRO.Entities.DateAttribute LeavingDateToAttribute
        {
            get { return this.leavingDateTo; }
        }
        public SYMETRO.Entities.EntityAttribute TypeAttribute
        {
            get { return this.type; }
        }
        public SYMETRO.Entities.StringAttribute PayerRefAttribute
        {
            get { return this.payerRef; }
        }
        public SYMETRO.Entities.StringAttribute SurnameAttribute
        {
            get { return this.surname; }
        }
        public SYMETRO.Entities.StringAttribute ForenameAttribute
        {
            get { return this.forename; }
        }
        public SYMETRO.Entities.EntityAttribute PupilStatusAttribute
        {
            get { return this.pupilStatus; }
        }
        public SYMETRO.Entities.EntityAttribute TierAttribute
        {
            get { return this.tier; }
        }
        public SYMETRO.Entities.EntityAttribute YearGroupAttribute
        {
            get { return this.yearGroup; }
        }
        public SYMETRO.Entities.EntityAttribute RegGroupAttribute
        {
            get { return this.regGroup; }
        }
        public SYMETRO.Entities.EntityAttribute TransportAttribute
        {
            get { return this.transport; }
        }
        public SYMETRO.Entities.EntityAttribute HouseAttribute
        {
            get { return this.house; }
        }
        public SYMETRO.Entities.StringAttribute PupilRefAttribute
        {
            get { return this.pupilRef; }
        }
        //Private
        private EntityAttribute pupilStatus = new EntityAttribute(InformationDomainEnum.Both, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetStudentTypes));
        private StringAttribute pupilRef = new StringAttribute(0, 20, InformationDomainEnum.Both);
        private StringAttribute payerRef = new StringAttribute(0, 20, InformationDomainEnum.Both);
        private StringAttribute surname = new StringAttribute(0, 60, InformationDomainEnum.Both);
        private StringAttribute forename = new StringAttribute(0, 60, InformationDomainEnum.Both);
        /// <summary>
        /// Each list attribute gets its choices from the builder named in its reference. The
        /// builders for year, tier, registration group, house and boarder read GroupCache, and the
        /// transport builder reads LookupCache; the constructor populates both caches.
        /// </summary>
        private EntityAttribute yearGroup = new EntityAttribute(InformationDomainEnum.Both, new AbstractCollectionReference(GetYearGroup));
        private EntityAttribute tier = new EntityAttribute(InformationDomainEnum.Both, new AbstractCollectionReference(GetTier));
        private EntityAttribute regGroup = new EntityAttribute(InformationDomainEnum.Both, new AbstractCollectionReference(GetRegGroup));
        private EntityAttribute house = new EntityAttribute(InformationDomainEnum.Both, new AbstractCollectionReference(GetHouse));
        private EntityAttribute boarderStatuss = new EntityAttribute(InformationDomainEnum.Both, new AbstractCollectionReference(getBoarderStatus));
        private EntityAttribute transport = new EntityAttribute(InformationDomainEnum.Both, new AbstractCollectionReference(GetTransportTypes));
        private EntityAttribute userDefinedGroups = new EntityAttribute(InformationDomainEnum.Both, new AbstractCollectionReference(getUserDefinedGroups));
        /// <summary>
        /// Date filters are bounded by the cache's DBMinDate and DBMaxDate.
        /// </summary>
        private DateAttribute admissionDateFrom = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Both);
        private DateAttribute admissionDateTo = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Both);
        private DateAttribute effectiveDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Both);
        private DoubleAttribute osGreaterThan = new DoubleAttribute(-9.999999999999998e+06, 9.999999999999998e+06, 2, InformationDomainEnum.Both);
        private DateAttribute leavingDateFrom = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Both);
        private DateAttribute leavingDateTo = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Both);
        /// <summary>
        /// The type filter reaches GetStudents as the typeFilterCode string argument, not through
        /// this attribute.
        /// </summary>
        private EntityAttribute type = new EntityAttribute(InformationDomainEnum.Both, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetDepositAdvPaymentTypes));
        
        #endregion

        /// <summary>
        /// The two flags that swap the status list are checked in sequence. For example, with
        /// calledFromGlobalUpdate and calledFromFeesDetails both true, pupilStatus is first set to
        /// GetPupilStatus and then overwritten with GetPupilStatusForFeesDetails.
        /// </summary>
        public FeesStudentBrowse(bool calledFromGlobalUpdate, bool calledFromFeesDetails, bool calledFromExceptionReport)
        {
            // Force groups to be cached.
            GroupCache.Populate();
            // LookupCache is filled here as well because GetTransportTypes reads
            // LookupCache.GetTransportTypes.
            LookupCache.Populate();
            CalledFromGlobalUpdate = calledFromGlobalUpdate;
            CalledFromFeesDetails = calledFromFeesDetails;
            CalledFromExceptionReport = calledFromExceptionReport;
            if (calledFromGlobalUpdate)
            {
                pupilStatus = new EntityAttribute(InformationDomainEnum.Both, new AbstractCollectionReference(GetPupilStatus));
            }

            // Runs after the global-update branch, so the fees-details list wins when both flags
            // are set.
            if (CalledFromFeesDetails)
            {
                pupilStatus = new EntityAttribute(InformationDomainEnum.Both, new AbstractCollectionReference(GetPupilStatusForFeesDetails));
            }           
        }

        private static FeesStudentSummarys NoStudents()
        {
            return new FeesStudentSummarys();
        }

        /// <summary>
        /// Wraps each row of the table in a FeesStudentSummary in row order; an empty table gives
        /// an empty collection.
        /// </summary>
        private FeesStudentSummarys CreateStudents(ref DataTable dt)
        {
            FeesStudentSummarys result = new FeesStudentSummarys();
            foreach (DataRow ds in dt.Rows)
            {
                result.Add(new FeesStudentSummary(ds));
            }
            return result;
        }

        /// <summary>
        /// Retrieves details of students(calledFromFeesDetails==false) and Type of fees students for given filter data 
        /// Or Used for to Retrieve Account Balance Details
        /// </summary>
        [DatabaseCommandAttribute("symetro.fees_pix_FeesStudentBrowse_GetStudents", ID = ID_NORMAL_BROWSER)]
        [DatabaseCommandAttribute("symetro.fees_pix_FeesStudentBrowseException_GetStudents", ID = ID_EXCEPTION_BROWSER)]
        [DatabaseCommandAttribute("symetro.fees_pix_FeesStudentBrowseFeesDetails_GetStudents", ID = ID_FEES_DETAILS)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FeesStudentSummarys GetStudents(string view, string surname, string forename,
            int reg, int year, int house, int tier, int boarder, int usergroup,
            string status, string pupilRef, string payerRef, bool CheckForAuditReport, string typeFilterCode,
            string transportFilterCode)
        {
            FeesStudentSummarys result = null;

            
            // Procedure choice: ShowAllPupils selects the exception procedure, otherwise
            // CalledFromFeesDetails selects the fees-details one, otherwise the normal one is
            // used. For example, with ShowAllPupils true and CalledFromFeesDetails true, the
            // exception procedure runs.
            IDbCommand dbc;
            if (this.ShowAllPupils)
            {
                dbc = createDatabaseCommandFromAttribute(ID_EXCEPTION_BROWSER);
            }
            else if (CalledFromFeesDetails)
            {
                dbc = createDatabaseCommandFromAttribute(ID_FEES_DETAILS);
            }
            else
            {
                dbc = createDatabaseCommandFromAttribute(ID_NORMAL_BROWSER);
            }

            // IDbCommand.CommandTimeout is in seconds, so the search may run for five minutes
            // before timing out.
            dbc.CommandTimeout = 300;//Command Time Out.
            dbc.CommandType = CommandType.StoredProcedure;

            // Text filters go through ReplaceWildcards so the application's wildcard characters
            // become the database's own, and a null filter stays null. The group IDs are passed
            // unchanged; the synthetic Any and None entries in those lists carry IDs -1 and -2.
            addCommandParameter(dbc, "@surname", ReplaceWildcards(surname));
            addCommandParameter(dbc, "@forename", ReplaceWildcards(forename));
            addCommandParameter(dbc, "@year_group", year);
            addCommandParameter(dbc, "@reg_group", reg);
            addCommandParameter(dbc, "@house", house);
            addCommandParameter(dbc, "@tier", tier);
            addCommandParameter(dbc, "@boarder_status", boarder);
            addCommandParameter(dbc, "@user", usergroup);
            // These values come from the instance's attributes rather than from the arguments, so
            // they must be set on the object before this call.
            addCommandParameter(dbc, "@effective_date", this.effectiveDate);
            addCommandParameter(dbc, "@admission_date_from", this.admissionDateFrom);
            addCommandParameter(dbc, "@admission_date_to", this.admissionDateTo);
            addCommandParameter(dbc, "@pupil_status", status);
            addCommandParameter(dbc, "@pupil_Ref", ReplaceWildcards(pupilRef));
            addCommandParameter(dbc, "@payer_Ref", ReplaceWildcards(payerRef));
            addCommandParameter(dbc, "@os_greater_than", this.osGreaterThan);

            // Only the normal procedure gets these parameters. A null typeFilterCode is sent as
            // DBNull, and the transport code is wildcard-replaced like the text filters.
            if (!this.ShowAllPupils && !CalledFromFeesDetails) 
            {
                addCommandParameter(dbc, "@from_global_update", (CalledFromGlobalUpdate ? 1 : 0));
                addCommandParameter(dbc, "@from_BillAudit", (CheckForAuditReport ? 1 : 0));
                addCommandParameter(dbc, "@leaving_date_from", this.leavingDateFrom);
                addCommandParameter(dbc, "@leaving_date_to", this.leavingDateTo);
                
                //Recipient Type
                if (typeFilterCode == null)
                    addCommandParameter(dbc, "@type", System.DBNull.Value);
                else
                    addCommandParameter(dbc, "@type", typeFilterCode);
            
                //Transport Type
                addCommandParameter(dbc, "@transport", ReplaceWildcards(transportFilterCode));
            
            }
            // This check is separate from the procedure choice above, so @transport is also added
            // when the exception or fees-details procedure is used.
            if (CalledFromExceptionReport)
            {
                //Transport Type
                addCommandParameter(dbc, "@transport", ReplaceWildcards(transportFilterCode));
            }
            DataTable dt = Cache.CurrentDatabase.RetrieveDataTable(dbc,false);
            // The collection built here is the method's result.
            result = CreateStudents(ref dt);
            return result;
        }


        /// <summary>
        /// Null is returned unchanged. Otherwise every occurrence of the application's any-wildcard
        /// is replaced with the current database's any-wildcard.
        /// </summary>
        public string ReplaceWildcardAny(string val)
        {
            if (val == null)
            {
                return val;
            }
            return val.Replace(Cache.WildcardAny, Cache.CurrentDatabase.WildcardAny);
        }
        
        /// <summary>
        /// Same as ReplaceWildcardAny, but for the single-character wildcard.
        /// </summary>
        public string ReplaceWildcardSingle(string val)
        {
            if (val == null)
            {
                return val;
            }
            return val.Replace(Cache.WildcardSingle, Cache.CurrentDatabase.WildcardSingle);
        }
        
        /// <summary>
        /// Replaces the any-wildcard first and the single-character wildcard second. Null goes
        /// straight back as null without calling either helper.
        /// </summary>
        public string ReplaceWildcards(string val)
        {
            if (val == null)
            {
                return val;
            }
            return ReplaceWildcardSingle(ReplaceWildcardAny(val));
        }

        /// <summary>
        /// Boarder list: a synthetic Any entry with ID -1 and a None entry with ID -2 are added
        /// first, both marked Active "A". Each cached boarder follows unless result.Exists already
        /// reports it.
        /// </summary>
        private static AbstractCollection getBoarderStatus()
        {
            AbstractCollection result = new AbstractCollection();

            Boarder bg = new Boarder();
            bg.ID = -1;
            bg.Code = anyLabel;
            bg.Description = anyLabel;
            bg.Active = "A";
            if (!result.Exists(bg))
            {
                result.Add(bg);
            }

            bg = new Boarder();
            bg.ID = -2;
            bg.Code = noneLabel;
            bg.Description = noneLabel;
            bg.Active = "A";
            if (!result.Exists(bg))
            {
                result.Add(bg);
            }
            foreach (Boarder r in SYMETRO.Entities.GroupCache.Boarders)
            {
                if (!result.Exists(r))
                {
                    result.Add(r);
                }
            }
            return result;
        }

        /// <summary>
        /// User group list with the same Any (-1) and None (-2) head as the boarder list. Each
        /// cached group is copied into a new instance that carries only ID, Code and Description,
        /// so the list does not hold the cached objects themselves.
        /// </summary>
        private static AbstractCollection getUserDefinedGroups()
        {
            AbstractCollection result = new AbstractCollection();

            UserDefinedGroup bg = new UserDefinedGroup();
            bg.ID = -1;
            bg.Code = anyLabel;
            bg.Description = anyLabel;
            if (!result.Exists(bg))
            {
                result.Add(bg);
            }

            bg = new UserDefinedGroup();
            bg.ID = -2;
            bg.Code = noneLabel;
            bg.Description = noneLabel;
            if (!result.Exists(bg))
            {
                result.Add(bg);
            }
            foreach (UserDefinedGroup r in SYMETRO.Entities.FeesCache.UserDefinedGroups)
            {
                if (!result.Exists(r))
                {
                    UserDefinedGroup kri = new UserDefinedGroup();
                    kri.ID = r.ID;
                    kri.Code = r.Code;
                    kri.Description = r.Description;
                    if (!result.Exists(kri))
                    {
                        result.Add(kri);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Year group list built through the attribute Values rather than plain properties: Any
        /// gets -1, None gets -2, both are Active "A", and cached year groups not already present
        /// follow.
        /// </summary>
        private static AbstractCollection GetYearGroup()
        {
            AbstractCollection result = new AbstractCollection();

            YearGroup bg = new YearGroup();
            bg.BaseGroupIDAttribute.Value = -1;
            bg.CodeAttribute.Value = anyLabel;
            bg.DescriptionAttribute.Value = anyLabel;
            bg.ActiveAttribute.Value = "A";
            if (!result.Exists(bg))
            {
                result.Add(bg);
            }

            bg = new YearGroup();
            bg.BaseGroupIDAttribute.Value = -2;
            bg.CodeAttribute.Value = noneLabel;
            bg.DescriptionAttribute.Value = noneLabel;
            bg.ActiveAttribute.Value = "A";
            if (!result.Exists(bg))
            {
                result.Add(bg);
            }
            foreach (YearGroup r in SYMETRO.Entities.GroupCache.YearGroups)
            {
                if (!result.Exists(r))
                {
                    result.Add(r);
                }
            }
            return result;
        }

        /// <summary>
        /// Registration group list with the same Any and None head as GetYearGroup, followed by the
        /// cached registration groups.
        /// </summary>
        private static AbstractCollection GetRegGroup()
        {
            AbstractCollection result = new AbstractCollection();

            RegistrationGroup bg = new RegistrationGroup();
            bg.BaseGroupIDAttribute.Value = -1;
            bg.CodeAttribute.Value = anyLabel;
            bg.DescriptionAttribute.Value = anyLabel;
            bg.ActiveAttribute.Value = "A";
            if (!result.Exists(bg))
            {
                result.Add(bg);
            }

            bg = new RegistrationGroup();
            bg.BaseGroupIDAttribute.Value = -2;
            bg.CodeAttribute.Value = noneLabel;
            bg.DescriptionAttribute.Value = noneLabel;
            bg.ActiveAttribute.Value = "A";
            if (!result.Exists(bg))
            {
                result.Add(bg);
            }
            foreach (RegistrationGroup r in SYMETRO.Entities.GroupCache.RegistrationGroups)
            {
                if (!result.Exists(r))
                {
                    result.Add(r);
                }
            }
            return result;
        }

        /// <summary>
        /// House list built like GetYearGroup from GroupCache.Houses.
        /// </summary>
        private static AbstractCollection GetHouse()
        {
            AbstractCollection result = new AbstractCollection();

            House bg = new House();
            bg.BaseGroupIDAttribute.Value = -1;
            bg.CodeAttribute.Value = anyLabel;
            bg.DescriptionAttribute.Value = anyLabel;
            bg.ActiveAttribute.Value = "A";
            if (!result.Exists(bg))
            {
                result.Add(bg);
            }

            bg = new House();
            bg.BaseGroupIDAttribute.Value = -2;
            bg.CodeAttribute.Value = noneLabel;
            bg.DescriptionAttribute.Value = noneLabel;
            bg.ActiveAttribute.Value = "A";
            if (!result.Exists(bg))
            {
                result.Add(bg);
            }
            foreach (House r in SYMETRO.Entities.GroupCache.Houses)
            {
                if (!result.Exists(r))
                {
                    result.Add(r);
                }
            }
            return result;
        }

        /// <summary>
        /// Tier list built like GetYearGroup from GroupCache.Tiers.
        /// </summary>
        private static AbstractCollection GetTier()
        {
            AbstractCollection result = new AbstractCollection();

            Tier bg = new Tier();
            bg.BaseGroupIDAttribute.Value = -1;
            bg.CodeAttribute.Value = anyLabel;
            bg.DescriptionAttribute.Value = anyLabel;
            bg.ActiveAttribute.Value = "A";
            if (!result.Exists(bg))
            {
                result.Add(bg);
            }

            bg = new Tier();
            bg.BaseGroupIDAttribute.Value = -2;
            bg.CodeAttribute.Value = noneLabel;
            bg.DescriptionAttribute.Value = noneLabel;
            bg.ActiveAttribute.Value = "A";
            if (!result.Exists(bg))
            {
                result.Add(bg);
            }
            foreach (Tier r in SYMETRO.Entities.GroupCache.Tiers)
            {
                if (!result.Exists(r))
                {
                    result.Add(r);
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike the other lists, the synthetic entries here use IDs int.MaxValue - 1 and
        /// int.MaxValue, and their codes are the cache wildcards. Nothing is checked with Exists,
        /// so every lookup entry is appended. If a caller passes the Any entry's Code as
        /// transportFilterCode, ReplaceWildcards turns it into the database's any-wildcard.
        /// </summary>
        public static AbstractCollection GetTransportTypes()
        {
            AbstractCollection result = new AbstractCollection();

            FeesTransportType bg = new FeesTransportType();
            bg.ID = int.MaxValue - 1;
            bg.Description = anyLabel;    //Custom entry
            bg.Code = Cache.WildcardAny;
            bg.Active = true;
            result.Add(bg);

            FeesTransportType bg1 = new FeesTransportType();
            bg1.ID = int.MaxValue;
            bg1.Description = noneLabel;    //Custom entry 
            bg1.Code = Cache.WildcardNone;
            bg1.Active = true;
            result.Add(bg1);

            foreach (FeesTransportType r in SYMETRO.Entities.LookupCache.GetTransportTypes())
            {
                result.Add(r);
            }
            return result;
        }

        /// <summary>
        /// Global-update status list: the cached student types not already present come first, then
        /// three fixed entries with IDs 5, 6 and 7, each added only when Exists does not report it.
        /// No Any or None entries are added here.
        /// </summary>
        private static AbstractCollection GetPupilStatus()
        {
            AbstractCollection result = new AbstractCollection();

            foreach (FeesStudentType r in SYMETRO.Entities.FeesCache.StudentTypes)
            {
                if (!result.Exists(r))
                {
                   result.Add(r);
                }
            }

            FeesStudentType bg = new FeesStudentType();
            bg.ID = 5;
            bg.CodeAttribute.Value = "Withdrawn Applicants";
            bg.DescriptionAttribute.Value = "Withdrawn Applicants";
            bg.ActiveAttribute.Value = true;
            if (!result.Exists(bg))
            {
                result.Add(bg);
            }

            bg = new FeesStudentType();
            bg.ID = 6;
            bg.CodeAttribute.Value = "Rejected Applicants";
            bg.DescriptionAttribute.Value = "Rejected Applicants";
            bg.ActiveAttribute.Value = true;
            if (!result.Exists(bg))
            {
                result.Add(bg);
            }

            bg = new FeesStudentType();
            bg.ID = 7;
            bg.CodeAttribute.Value = "All Applicants";
            bg.DescriptionAttribute.Value = "All Applicants";
            bg.ActiveAttribute.Value = true;
            if (!result.Exists(bg))
            {
                result.Add(bg);
            }

            return result;
        }

        /// <summary>
        /// Fees-details status list: only the cached types whose Code is "Current", "All Leavers"
        /// or anyLabel are kept. Two fixed entries with IDs 5 and 6 then follow, but their codes
        /// differ from those in GetPupilStatus, so the same ID names a different choice in each
        /// list.
        /// </summary>
        private static AbstractCollection GetPupilStatusForFeesDetails()
        {
            AbstractCollection result = new AbstractCollection();
            foreach (FeesStudentType r in SYMETRO.Entities.FeesCache.StudentTypes)
            {
                if ((r.Code == "Current") || (r.Code == "All Leavers") || (r.Code == anyLabel))
                {
                    if (!result.Exists(r))
                    {
                        result.Add(r);
                    }
                }
            }

            FeesStudentType bg = new FeesStudentType();
            bg.ID = 5;
            bg.CodeAttribute.Value = "All Applicants";
            bg.DescriptionAttribute.Value = "All Applicants";
            bg.ActiveAttribute.Value = true;
            if (!result.Exists(bg))
            {
                result.Add(bg);
            }

            bg = new FeesStudentType();
            bg.ID = 6;
            bg.CodeAttribute.Value = "Guest";
            bg.DescriptionAttribute.Value = "Guest";
            bg.ActiveAttribute.Value = true;
            if (!result.Exists(bg))
            {
                result.Add(bg);
            }

            return result;
        }

        /// <summary>
        /// True only when the admission from and to dates, the effective date and the balance
        /// threshold all pass their own Valid checks; one failing attribute makes the result false.
        /// </summary>
        public bool Valid()
        {
            bool result = false;
            result = (admissionDateFrom.Valid() && admissionDateTo.Valid() && effectiveDate.Valid() && osGreaterThan.Valid());
            return result;
        }
    }
}
