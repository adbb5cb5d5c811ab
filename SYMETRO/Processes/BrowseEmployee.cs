/*
 * Runs staff browse searches and tier lookups through stored procedures, and keeps the latest
 * employee results. Every Load overload fills in defaults and passes on to the twelve-argument
 * Load. That Load maps the filter and photo flag to a command ID, adds the search parameters and
 * turns each returned row into a summary in Employees. GetAllEmployees builds nearly the same
 * query but hands back the raw table instead. Filter and Photo record the arguments of the latest
 * Load or GetAllEmployees call, so read them after one of those has run. The three Tiers helpers
 * wrap one active-tier query, optionally adding Any and None entries.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// This class represents a page control in SYMETRO 
    /// It contains methods that are invoked in response to user action
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.No)]
    public sealed class BrowseEmployee : AbstractProcess
    {
        /// <summary>
        /// Reused across calls: Load, GetAllEmployees and GetSPLineManagersAppraisers each clear it
        /// first, so it holds at most the rows of the latest Load.
        /// </summary>
        private EmployeeSummaryCollection employees = new EmployeeSummaryCollection();
        /// <summary>
        /// Stays at its default until Load or GetAllEmployees sets it. It is set even when the
        /// filter is not handled and no query runs.
        /// </summary>
        private EmployeeFilter filter;
        /// <summary>
        /// True when the latest Load or GetAllEmployees asked for photos; after such a Load,
        /// Employees holds EmployeePhotoSummary items.
        /// </summary>
        private bool photo;

        /// <summary>Public constructor.</summary>
        public BrowseEmployee()
            : base()
        {
            // Runs once per instance, during construction, so it happens before any Load or tier
            // query on this object.
            LookupCache.Populate();
        }

        /// <summary>Public property providing access to coresponding class data member.</summary>
        public EmployeeSummaryCollection Employees
        {
            get { return employees; }
        }

        /// <summary>Public property providing access to coresponding class data member.</summary>
        public EmployeeFilter Filter
        {
            get { return filter; }
        }

        /// <summary>Public property providing access to coresponding class data member.</summary>
        public bool Photo
        {
            get { return photo; }
        }

        /// <summary>Public method.</summary>
        public void Load(EmployeeFilter filter, string surname, string forename, string previousName, string title, string gender, string employeeCode, bool loadPhoto, DateTime effectiveDate, int baseGroupId)
        {
            // Passes null as the message code. The chain then reaches the twelve-argument Load
            // with myStaffTypeId 0, so the user and staff-type parameters go out as zeros.
            Load(filter, surname, forename, previousName, title, gender, employeeCode, 
                loadPhoto, effectiveDate, baseGroupId, null);
        }

        /// <summary>Public method.</summary>
        public void Load(EmployeeFilter filter, string surname, string forename, string previousName, string title, string gender, string employeeCode, bool loadPhoto, DateTime effectiveDate, int baseGroupId, string messageCode)
        {
            // Adds myStaffTypeId 0, which keeps the full Load out of its staff-performance branch
            // even when that feature is licensed.
            Load(filter, surname, forename, previousName, title, gender, employeeCode, 
                loadPhoto, effectiveDate, baseGroupId, messageCode, 0);
        }

        /// <summary>Public method.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.sta_pix_BrowseAll_Staff", ID = "AllStaff")]
        [DatabaseCommand("symetro.sta_pix_BrowseNonTeachers", ID = "NonTeachers")]
        [DatabaseCommand("symetro.sta_pix_BrowseEmployees_Photo", ID = "EmployeesWithPhoto")]
        [DatabaseCommand("symetro.sta_pix_BrowseEmployees", ID = "Employees")]
        [DatabaseCommand("symetro.sta_pix_BrowseTeachers_Photo", ID = "TeachersWithPhoto")]
        [DatabaseCommand("symetro.sta_pix_BrowseTeachers", ID = "Teachers")]
        [DatabaseCommand("symetro.sta_pix_BrowseAllEmployees_Photo", ID = "AllEmployeesWithPhoto")]
        [DatabaseCommand("symetro.sta_pix_BrowseAllEmployees", ID = "AllEmployees")]
        [DatabaseCommand("symetro.sta_pix_BrowseAllFutureEmployees", ID = "AllFutureEmployees")]
        [DatabaseCommand("symetro.sta_pix_BrowseAllFutureEmployees_Photo", ID = "AllFutureEmployeesWithPhoto")]
        [DatabaseCommand("symetro.sta_pix_BrowseAllSupportStaff_Leavers", ID = "AllLeaverSupportStaff")]
        [DatabaseCommand("symetro.sta_pix_BrowseAllSupportStaff_Leavers_Photo", ID = "AllLeaverSupportStaffWithPhoto")]
        [DatabaseCommand("symetro.sta_pix_BrowseAll_Leavers", ID = "AllLeaverStaff")]
        [DatabaseCommand("symetro.sta_pix_BrowseAll_Leavers_Photo", ID = "AllLeaverStaffWithPhoto")]
        [DatabaseCommand("symetro.sta_pix_BrowseAllTeacher_Leavers", ID = "AllLeaverTeacher")]
        [DatabaseCommand("symetro.sta_pix_BrowseAllTeacher_Leavers_Photo", ID = "AllLeaverTeacherWithPhoto")]
        [DatabaseCommand("symetro.sta_pix_BrowseNonTeachers_Photo", ID = "NonTeachersWithPhoto")]
        [DatabaseCommand("symetro.sta_pix_BrowseAll_Staff_Photo", ID = "AllStaffWithPhoto")]
        public void Load(EmployeeFilter filter, string surname, string forename, string previousName, string title, string gender, string employeeCode, bool loadPhoto, DateTime effectiveDate, int baseGroupId, string messageCode, int myStaffTypeId)
        {
            // Recorded before the filter is checked, so Filter and Photo reflect this call even
            // when the default branch returns without querying.
            this.filter = filter;
            photo = loadPhoto;

            // Cleared before anything else, so an unhandled filter or an empty result leaves an
            // empty collection rather than rows from an earlier search.
            Employees.Clear();

            string commandID = string.Empty;
            // Each handled filter picks a pair of command IDs, one with photo data and one
            // without. For example, AllFuture with loadPhoto true gives
            // AllFutureEmployeesWithPhoto, and ExTeachers maps to the teacher-leaver procedures.
            // The chosen ID must match one of the DatabaseCommand attributes declared on this
            // method.
            switch (filter)
            {
                case EmployeeFilter.CurrentNonTeachers:
                    commandID = loadPhoto ? "NonTeachersWithPhoto" : "NonTeachers";
                    break;
                case EmployeeFilter.ExTeachers:
                    commandID = loadPhoto ? "AllLeaverTeacherWithPhoto" : "AllLeaverTeacher";
                    break;
                case EmployeeFilter.CurrentTeachers:
                    commandID = loadPhoto ? "TeachersWithPhoto" : "Teachers";
                    break;
                case EmployeeFilter.AllCurrent:
                    commandID = loadPhoto ? "AllEmployeesWithPhoto" : "AllEmployees";
                    break;
                case EmployeeFilter.AllFuture:
                    commandID = loadPhoto ? "AllFutureEmployeesWithPhoto" : "AllFutureEmployees";
                    break;
                case EmployeeFilter.AllLeaverSupportStaff:
                    commandID = loadPhoto ? "AllLeaverSupportStaffWithPhoto" : "AllLeaverSupportStaff";
                    break;
                case EmployeeFilter.AllLeaverStaff:
                    commandID = loadPhoto ? "AllLeaverStaffWithPhoto" : "AllLeaverStaff";
                    break;
                case EmployeeFilter.All:
                    commandID = loadPhoto ? "AllStaffWithPhoto" : "AllStaff";
                    break;
                default:
                    // Any other filter value ends the call with no query and Employees left empty.
                    return;
            }

            // Builds the command for the stored procedure whose attribute ID equals commandID.
            IDbCommand dbSelectCommand = createDatabaseCommandFromAttribute(commandID);
            dbSelectCommand.CommandType = CommandType.StoredProcedure;

            // A trailing % is appended to whatever ReplaceWildcards returns, so the surname is
            // sent as a pattern ending in %. Forename, previous name and employee code follow the
            // same rule.
            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@surname",
                ReplaceWildcards(surname) + "%");

            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@forename",
                ReplaceWildcards(forename) + "%");

            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@previous_name",
                ReplaceWildcards(previousName) + "%");

            // Unlike the name fields, title and gender get no trailing %. An empty value becomes %
            // alone, and any other value is sent exactly as ReplaceWildcards returns it, for
            // example gender "F" with nothing appended.
            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@title",
                title != string.Empty ? ReplaceWildcards(title) : "%");

            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@gender",
                gender != string.Empty ? ReplaceWildcards(gender) : "%");

            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@employee_code",
                ReplaceWildcards(employeeCode) + "%");

            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@effective_date",
                effectiveDate);

            // Arrives as 0 when one of the shorter overloads was called.
            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@base_group_id",
                baseGroupId);

            // Arrives as null when the call came through the ten-argument overload or a shorter
            // one.
            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@message_code",
                messageCode);

            // The current user's person ID and the staff type are sent only when staff performance
            // is licensed and a positive myStaffTypeId was given. Otherwise both parameters are
            // still added, as 0, so the procedure always receives the full parameter set. For
            // example, myStaffTypeId 0 sends 0 and 0 even when licensed.
            if (SYMETRO.Entities.EmployeeCache.IsStaffPerformanceLicensed && myStaffTypeId > 0)
            {
                DatabaseCommandCreator.addCommandParameter(dbSelectCommand,
                    "@users_person_id", Cache.CurrentUser.PersonID);
                DatabaseCommandCreator.addCommandParameter(dbSelectCommand,
                    "@myStaff_type_id", myStaffTypeId);
            }
            else
            {
                DatabaseCommandCreator.addCommandParameter(dbSelectCommand,
                                "@users_person_id", 0);
                DatabaseCommandCreator.addCommandParameter(dbSelectCommand,
                        "@myStaff_type_id", 0);

            }

            DataTable dataTable = Cache.CurrentDatabase.RetrieveDataTable(dbSelectCommand);

            foreach (DataRow row in dataTable.Rows)
            {
                // The loadPhoto flag that chose the WithPhoto procedure above also picks
                // EmployeePhotoSummary here, so each row is read by the summary type paired with
                // its procedure.
                Employees.Add(loadPhoto ? new EmployeePhotoSummary(row) : new EmployeeSummary(row));
            }
        }

        //To be able to export data we need to get it in a data table rather than a collection
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.sta_pix_BrowseAllFutureEmployees", ID = "AllFutureEmployees")]
        [DatabaseCommand("symetro.sta_pix_BrowseNonTeachers", ID = "NonTeachers")]
        [DatabaseCommand("symetro.sta_pix_BrowseEmployees_Photo", ID = "EmployeesWithPhoto")]
        [DatabaseCommand("symetro.sta_pix_BrowseAllFutureEmployees_Photo", ID = "AllFutureEmployeesWithPhoto")]
        [DatabaseCommand("symetro.sta_pix_BrowseAll_Staff_Photo", ID = "AllStaffWithPhoto")]
        [DatabaseCommand("symetro.sta_pix_BrowseEmployees", ID = "Employees")]
        [DatabaseCommand("symetro.sta_pix_BrowseTeachers_Photo", ID = "TeachersWithPhoto")]
        [DatabaseCommand("symetro.sta_pix_BrowseTeachers", ID = "Teachers")]
        [DatabaseCommand("symetro.sta_pix_BrowseAllEmployees_Photo", ID = "AllEmployeesWithPhoto")]
        [DatabaseCommand("symetro.sta_pix_BrowseAllEmployees", ID = "AllEmployees")]
        [DatabaseCommand("symetro.sta_pix_BrowseNonTeachers_Photo", ID = "NonTeachersWithPhoto")]
        [DatabaseCommand("symetro.sta_pix_BrowseAllSupportStaff_Leavers", ID = "AllLeaverSupportStaff")]
        [DatabaseCommand("symetro.sta_pix_BrowseAllSupportStaff_Leavers_Photo", ID = "AllLeaverSupportStaffWithPhoto")]
        [DatabaseCommand("symetro.sta_pix_BrowseAll_Leavers", ID = "AllLeaverStaff")]
        [DatabaseCommand("symetro.sta_pix_BrowseAll_Leavers_Photo", ID = "AllLeaverStaffWithPhoto")]
        [DatabaseCommand("symetro.sta_pix_BrowseAllTeacher_Leavers", ID = "AllLeaverTeacher")]
        [DatabaseCommand("symetro.sta_pix_BrowseAllTeacher_Leavers_Photo", ID = "AllLeaverTeacherWithPhoto")]
        [DatabaseCommand("symetro.sta_pix_BrowseAll_Staff", ID = "AllStaff")]
        public DataTable GetAllEmployees(EmployeeFilter filter, string surname, string forename,
            string previousName, string title, string gender, string employeeCode, 
            bool loadPhoto, DateTime effectiveDate, int baseGroupId, string messageCode)
        {
            // Sets Filter and Photo as Load does, although the result comes back as the returned
            // table rather than through Employees.
            this.filter = filter;
            photo = loadPhoto;

            // Employees is cleared and never refilled in this method, so it is empty after this
            // call.
            Employees.Clear();

            string commandID = string.Empty;
            switch (filter)
            {
                case EmployeeFilter.CurrentNonTeachers:
                    commandID = loadPhoto ? "NonTeachersWithPhoto" : "NonTeachers";
                    break;
                case EmployeeFilter.ExTeachers:
                    commandID = loadPhoto ? "AllLeaverTeacherWithPhoto" : "AllLeaverTeacher";
                    break;
                case EmployeeFilter.CurrentTeachers:
                    commandID = loadPhoto ? "TeachersWithPhoto" : "Teachers";
                    break;
                case EmployeeFilter.AllCurrent:
                    commandID = loadPhoto ? "AllEmployeesWithPhoto" : "AllEmployees";
                    break;
                case EmployeeFilter.AllFuture:
                    commandID = loadPhoto ? "AllFutureEmployeesWithPhoto" : "AllFutureEmployees";
                    break;
                case EmployeeFilter.AllLeaverSupportStaff:
                    commandID = loadPhoto ? "AllLeaverSupportStaffWithPhoto" : "AllLeaverSupportStaff";
                    break;
                case EmployeeFilter.AllLeaverStaff:
                    commandID = loadPhoto ? "AllLeaverStaffWithPhoto" : "AllLeaverStaff";
                    break;
                case EmployeeFilter.All:
                    commandID = loadPhoto ? "AllStaffWithPhoto" : "AllStaff";
                    break;
                default:
                    // An unhandled filter returns null instead of a table, so callers must check
                    // for null before reading rows.
                    return null;
            }

            IDbCommand dbSelectCommand = createDatabaseCommandFromAttribute(commandID);
            dbSelectCommand.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@surname",
                ReplaceWildcards(surname) + "%");

            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@forename",
                ReplaceWildcards(forename) + "%");

            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@previous_name",
                ReplaceWildcards(previousName) + "%");

            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@title",
                title != string.Empty ? ReplaceWildcards(title) : "%");

            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@gender",
                gender != string.Empty ? ReplaceWildcards(gender) : "%");

            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@employee_code",
                ReplaceWildcards(employeeCode) + "%");

            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@effective_date",
                effectiveDate);

            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@base_group_id",
                baseGroupId);

            // Unlike Load, this method adds no user or staff-type parameters; the procedure
            // receives only the search parameters set above.
            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@message_code",
                messageCode);

            DataTable dataTable = Cache.CurrentDatabase.RetrieveDataTable(dbSelectCommand);

            return dataTable;
        }

        /// <summary>Public method.</summary>
        public void Load(EmployeeFilter filter, string surname, string forename, string title, string gender, string employeeCode, bool loadPhoto, DateTime effectiveDate)
        {
            // This overload takes no previous name, so it passes an empty string and the
            // previous-name pattern is built from that. baseGroupId becomes 0.
            Load(filter, surname, forename, "", title, gender, employeeCode, loadPhoto, effectiveDate, 0);
        }

        /// <summary>Public method.</summary>
        public void Load(EmployeeFilter filter, string surname, string forename, string previousName, string title, string gender, string employeeCode, bool loadPhoto, DateTime effectiveDate)
        {
            // Same as the overload above, except it keeps the given previous name. baseGroupId is
            // still passed as 0.
            Load(filter, surname, forename, previousName, title, gender, employeeCode, loadPhoto, effectiveDate, 0);
        }

        /// <summary>Public method.</summary>
        public Tiers GetActiveTiersWithAnyAndNone(DateTime effectiveDate)
        {
            // The rows from getActiveTiers become the tier list, then TierAny goes to the front
            // and TierNone to the end. For tiers A and B the result is Any, A, B, None.
            Tiers result = new Tiers(getActiveTiers(effectiveDate));
            result.AddAt(0, Tiers.TierAny);
            result.Add(Tiers.TierNone);

            return result;
        }

        /// <summary>Public method.</summary>
        public Tiers GetActiveTiersWithAny(DateTime effectiveDate)
        {
            Tiers result = new Tiers(getActiveTiers(effectiveDate));
            // Only TierAny is added, at index 0, giving Any, A, B for tiers A and B.
            result.AddAt(0, Tiers.TierAny);

            return result;
        }

        /// <summary>Public method.</summary>
        public Tiers GetActiveTiersWithoutAny(DateTime effectiveDate)
        {
            return new Tiers(getActiveTiers(effectiveDate));
        }

        /// <summary>
        /// Shared by the three public tier methods. Each of them wraps the same query result
        /// differently.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.sta_pix_get_ActiveTiers")]
        private DataTable getActiveTiers(DateTime effectiveDate)
        {
            IDbCommand dbSelectCommand = createDatabaseCommandFromAttribute();
            dbSelectCommand.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@effective_date", 
                effectiveDate);

            return Cache.CurrentDatabase.RetrieveDataTable(dbSelectCommand);
        }
        
                
        /// <summary>
        /// Sends the staff XML string to the validation procedure and returns whatever table it
        /// produces. It does not touch Employees, Filter or Photo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.SM_pix_Validate_Staff")]
        public DataTable VerifyEmployeeData(string staff_Xml)
        {
            IDbCommand dbSelectCommand = createDatabaseCommandFromAttribute();
            dbSelectCommand.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@staff_xml", staff_Xml);
            // Unlike the other queries in this class, RetrieveDataTable is called here with a
            // second argument of false.
            return Cache.CurrentDatabase.RetrieveDataTable(dbSelectCommand,false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.spm_pix_PersonBrowse_SPLineManAppraiser")]
        public PersonSummaryCollection GetSPLineManagersAppraisers(DateTime startDate, DateTime endDate, string spManCode)
        {
           
            // Clears the employee results even though the line managers and appraisers come back
            // as a separate PersonSummaryCollection. Employees therefore stays empty after this
            // call.
            employees.Clear();
            IDbCommand dbSelectCommand = createDatabaseCommandFromAttribute();
            dbSelectCommand.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@start_date", startDate);
            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@end_date", endDate);
            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@spManCode", spManCode);
            DataTable tblResult = Cache.CurrentDatabase.RetrieveDataTable(dbSelectCommand);
            // The whole result table is passed to the collection constructor rather than being
            // mapped row by row here.
            return new PersonSummaryCollection(tblResult);
             
        }

    }
}
