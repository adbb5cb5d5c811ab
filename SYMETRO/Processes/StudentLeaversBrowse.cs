namespace SYMETRO.Processes
{
    using System;
    using System.Data;
    using System.Linq;

    using SYMETRO.Entities;
    
    using Filter = SYMETRO.Entities.BrowseFilter;

    /// <summary>
    /// Looks up current pupils and leavers for the browse grid, with filter choices for year and
    /// registration groups.
    /// </summary>
    public sealed class StudentLeaversBrowse : AbstractProcess
    {
        #region Fields

        //Attributes
        public RegistrationGroup anyReg;
        public RegistrationGroup noReg;
        public RegistrationGroups RegistrationGroups;

        public YearGroup anyYears;
        public YearGroup noYears;
        public YearGroups YearGroups;

        public BrowseFilters BrowseFilters;

        #endregion Attributes

        #region Properties

        /// <summary>
        /// Any year/form group.
        /// </summary>
        public string AnyLabel
        {
            get { return '<' + Cache.UserInterfaceLabel(anyLabel) + '>'; }
        }
        private const string anyLabel = "Any" ;
      
        /// <summary>
        /// No year/form group.
        /// </summary>
        public string NoneLabel
        {
            get { return '<' + Cache.UserInterfaceLabel(noneLabel) + '>'; }
        }
        private const string noneLabel = "None";

        /// <summary>
        /// Student is On Roll.
        /// </summary>
        public string OnRollLabel
        {
            get { return Cache.UserInterfaceLabel(onRollLabel); }
        }
        private const string onRollLabel = "On Roll";

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Builds the year and registration group lists, the two marker entries for Any and None,
        /// and the On Roll and Leavers filters.
        /// </summary>
        private void fillLookups()
        {
            YearGroups = SYMETRO.Entities.GroupCache.GetYearGroups() as YearGroups;
            RegistrationGroups = SYMETRO.Entities.GroupCache.GetRegistrationGroups() as RegistrationGroups;

            // No Reg
            noReg = new RegistrationGroup();
            // int.MaxValue and int.MaxValue - 1 are used as IDs for the None and Any entries so
            // they do not clash with group IDs from the database.
            noReg.ID = int.MaxValue;
            noReg.Description = NoneLabel;
            noReg.Code = "";

            // Any Reg
            anyReg = new RegistrationGroup();
            anyReg.ID = int.MaxValue - 1;
            anyReg.Description = AnyLabel;
            // An asterisk code stands for Any; this marks the entry as a wildcard.
            anyReg.Code = "*";

            // No Year
            noYears = new YearGroup();
            noYears.ID = int.MaxValue;
            noYears.Description = NoneLabel;
            noYears.Code = "";

            // Any Year
            anyYears = new YearGroup();
            anyYears.ID = int.MaxValue - 1;
            anyYears.Description = AnyLabel;
            anyYears.Code = "*";

            BrowseFilters = new BrowseFilters();
            // On Roll passes F and Leavers passes T as the filter value.
            BrowseFilters.Add(new Filter(StudentFilter.OnRoll, OnRollLabel, null, "F"));
            BrowseFilters.Add(new Filter(StudentFilter.Leavers, "Leavers", null, "T"));

        }


        public StudentLeaversBrowse()
        {
            // The caches must be filled before fillLookups reads groups from them.
            GroupCache.Populate();
            LookupCache.Populate();

            this.fillLookups();
        }

        /// <summary>
        /// Empty list
        /// </summary>
        /// <returns></returns>
        private static StudentLeavers NoStudents()
        {
            return new StudentLeavers();
        }

        /// <summary>
        /// Extracts Students from their respective DataRows object and adds it to 
        /// the Students list.
        /// </summary>
        /// <param name="dt">
        /// Data containing the Students.
        /// </param>        
        /// <returns>
        /// StudentLeavers object.
        /// </returns>
        private StudentLeavers CreateStudents(ref DataTable dt)
        {
            StudentLeavers result = new StudentLeavers();

            foreach (DataRow row in dt.Rows)
            {
                result.Add(new StudentLeaver(row));
            }

            return result;
        }

        /// <summary>
        /// Gets a list of students for the Browse grid
        /// </summary>        
        /// 
        /// USED
        /// symetro.sta_pix_StudentLeaversBrowse_Browse_705
        /// 
        /// <param name="view">
        /// Whether to bring all or only on Roll students.
        /// </param>
        /// <param name="surname"></param>
        /// <param name="forename"></param>
        /// <param name="reg"></param>
        /// <param name="year"></param>
        /// <param name="currentDate"></param>
        /// <param name="EffDate">To Retrieve Leavers and sorted by leaving date</param>
        /// <returns></returns>
        [DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_StudentLeaversBrowse_Browse_705")]
        public StudentLeavers GetStudents(string view, string surname, string forename, string reg, string year, DateTime currentDate, DateTime EffDate)
        {
            StudentLeavers result = null;

            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;

            addCommandParameter(dbCommand, "@surname", ReplaceWildcards(surname));
            addCommandParameter(dbCommand, "@forename", ReplaceWildcards(forename));
            // A null year or reg is passed as null rather than to ReplaceWildcards.
            addCommandParameter(dbCommand, "@year", year == null ? (object)null : ReplaceWildcards(year));
            addCommandParameter(dbCommand, "@reg", reg == null ? (object)null : ReplaceWildcards(reg));
            addCommandParameter(dbCommand, "@effectivedate", currentDate);
            // DateTime.MinValue means no leaver date and is sent as null.
            addCommandParameter(dbCommand, "@LeaverEffDate", EffDate == DateTime.MinValue ? null : (object)EffDate);
            addCommandParameter(dbCommand, "@Leaver", view);
            DataTable dt = Cache.CurrentDatabase.RetrieveDataTable(dbCommand, false);


            result = CreateStudents(ref dt);

            return result;
        }

        #endregion Public methods
    }
}
