/*
 * Exercises the staff processes (browsing, editing and adding employees, next of kin and training
 * courses) against a scripted database. Each test signs in, fills the lookup caches, queues the
 * result sets each procedure will return, drives a process, then checks the parameters recorded on
 * the calls it made. SignIn and LoadCaches run first in every test because the processes read
 * their rights and cached lookups when they start. AnswerEmployee builds the employee result sets
 * reused for load, add and update, and the ids in its contract row match the entries LoadCaches
 * puts in the caches.
 */
using System;
using System.Data;
using System.Linq;
using SYMETRO.Entities;
using SYMETRO.Processes;
using SYMETRO.StandIn;
using Xunit;

namespace SYMETRO.Tests
{
    public class StaffTests
    {
        /// <summary>
        /// Procedure names shared by the answers a test queues and the calls it checks afterwards,
        /// so both sides name the same procedure.
        /// </summary>
        const string UpdateEmployee = "symetro.sta_pix_update_employee";
        const string AddEmployee = "symetro.sta_pix_add_employee";
        const string LoadEmployee = "symetro.sta_pix_get_employee_data";

        // EditEmployee works its rights out once per run, so every test signs in with all of them.
        static void SignIn(params string[] processes)
        {
            // The extra processes a test asks for are added after the two employee processes, and
            // every test gets the same information domains.
            Server.SignIn(new[] { "EditEmployee", "AddEmployee" }.Concat(processes).ToArray(),
                InformationDomainEnum.PersonnelSensitive, InformationDomainEnum.Personal, InformationDomainEnum.ReligionEthnicity,
                InformationDomainEnum.EmployeeTraining, InformationDomainEnum.TrainingCourse);
        }

        /// <summary>The caches the staff processes fill when they start (employee and ex-employee roles, an employment type, a service term).</summary>
        internal static void LoadCaches()
        {
            // Called without an argument, staff performance counts as unlicensed.
            LoadCaches(false);
        }

        /// <summary>
        /// Queues result sets for each cache procedure, then reloads the caches at the end, after
        /// every answer is in place. The licensing flag becomes the single 'T' or 'F' row in the
        /// last table of the employee cache answer, and later shows up as
        /// EmployeeCache.IsStaffPerformanceLicensed.
        /// </summary>
        internal static void LoadCaches(bool staffPerformanceLicensed)
        {
            Answer groups = DatabaseServer.Answer("symetro.sta_pix_Groups_MaintainCache_730");
            // Each cache procedure gets a fixed number of result sets, most of them empty
            // placeholders with one id column.
            for (int table = 0; table < 27; table++) groups.Table("ID:Int32");
            Answer lookups = DatabaseServer.Answer("symetro.sta_pix_Lookups_MaintainCache_705");
            for (int table = 0; table < 38; table++)
            {
                // Table 5 holds the roles, 8 for Employee and 16 for Ex-Employee, which the
                // employee answers and the add test's role sum rely on.
                if (table == 5) lookups.Table("role:Int32,description", new object[] { 8, "Employee" }, new object[] { 16, "Ex-Employee" });
                else lookups.Table("id:Int32");
            }
            Answer persons = DatabaseServer.Answer("symetro.sta_pix_lookups_maintain_PersonCache");
            for (int table = 0; table < 6; table++) persons.Table("id:Int32");
            // One row per lookup entry, keyed by lookup name. School 1, employment type 1 and
            // destination 2 (category 3) are what AnswerEmployee's contract points at, and
            // relationship 1 is the Spouse the next-of-kin test expects.
            DatabaseServer.Answer("symetro.per_pix_EmployeeCache_Populate")
                .Table("lookup,lookup_value_id:Int32,code,description,active,category_id:Int32", new object[] { "EmploymentType", 1, "FT", "Full time", "T", null },
                    new object[] { "School", 1, "HILL", "Hill School", "T", null }, new object[] { "NameOrder", 1, "FS", "Forename Surname", "T", null },
                    new object[] { "ContractDestination", 2, "RET", "Retired", "T", 3 }, new object[] { "NextOfKinRelationship", 1, "SP", "Spouse", "T", null })
                .Table("staff_performance_licensed", new object[] { staffPerformanceLicensed ? "T" : "F" });
            Answer sp = DatabaseServer.Answer("symetro.per_pix_SPCache_Populate");
            for (int table = 0; table < 12; table++)
            {
                // Table 0 holds one active cycle and table 1 the grades, and every other table
                // gets the same single row.
                if (table == 1) sp.Table("grade_id:Int32,code,description", new object[] { 1, "OUTSTANDING", "Outstanding" }, new object[] { 2, "GOOD", "Good" });
                else if (table == 0) sp.Table("id:Int32,code,description,active", new object[] { 4, "2024", "2024/25", "T" });
                else sp.Table("id:Int32,code,description,active", new object[] { 1, "ONE", "First", "T" });
            }
            DatabaseServer.Answer("symetro.sta_pix_get_udf_definitions").Table("udf_id:Int32,sub_entity_code,description,active");
            DatabaseServer.Answer("symetro.dm_pix_cache_populate_710")
                .Table("lookup_value_id:Int32,code,description,active")
                .Table("lookup_value_id:Int32,code,description,active")
                .Table("server_id:Int32,description,in_use,priority:Int32,protocol,port:Int32,server_name,path")
                .Table("lookup_value_id:Int32,code,description,active", new object[] { 23, "CONFIDENTIAL", "Confidential", "T" })
                .Table("user_id:Int32,base_group_id:Int32,code,description,user_name")
                .Table("lookup_value_id:Int32,information_domain:Int32,is_default");
            // Service term 5, TEACH, is the term the AnswerEmployee contract refers to.
            DatabaseServer.Answer("symetro.per_pix_ServiceTermCache_Populate")
                .Table("service_term_id:Int32,code,description,rowversion", new object[] { 5, "TEACH", "Teachers", "0x01" });
            DatabaseServer.Answer("symetro.per_pix_P7B2BEmployeeCache_Populate").Table("enable_b2b", new object[] { "F" });
            Answer dinnerMoney = DatabaseServer.Answer("symetro.dyn_pix_Cache_Populate");
            for (int table = 0; table < 38; table++)
            {
                if (table == 0 || table == 5) dinnerMoney.Table("licensed", new object[] { "T" });
                else if (table == 29 || table == 30) dinnerMoney.Table("audit_category_id:Int32");
                else dinnerMoney.Table("id:Int32");
            }
            // Other tests may have filled these caches with other data.
            SYMETRO.Processes.LookupCache.Repopulate();
            SYMETRO.Processes.EmployeeCache.Repopulate();
            SYMETRO.Processes.SPCache.Repopulate();
            SYMETRO.Entities.ServiceTermCache.DataChanged = true;
            SYMETRO.Processes.ServiceTermCache.Populate();
            SYMETRO.Processes.P7B2BEmployeeCache.Populate();
        }

        /// <summary>
        /// An employee as sta_pix_get_employee_data (and the add and update) return them: the person
        /// (Employee role), tables up to the contracts (one contract), then empty tables up to 46.
        /// </summary>
        static Answer AnswerEmployee(string procedure, string niNumber, double hoursWeek)
        {
            // Queued under whichever procedure is named, so the same employee can come back from
            // load, add or update. The NI number and weekly hours vary by call, so a test can tell
            // which answer it got.
            Answer answer = DatabaseServer.Answer(procedure);
            // Person 500 has role 8, the Employee role, and the timestamp '0x0A' that the update
            // test expects to be sent back.
            answer.Table("ID:Int32,person_id:Int32,Surname,Forename,Role:Int32,employee_code,employment_start:DateTime,ni_number,timestamp",
                new object[] { 500, 500, "Smith", "Ann", 8, "SMI", new DateTime(2020, 9, 1), niNumber, "0x0A" });
            for (int table = 1; table < 47; table++)
            {
                // Table 11 holds the single contract, 900, which has school 1, service term 5,
                // employment type 1 and destination 2.
                if (table == 11)
                    answer.Table("contract_id:Int32,school_id:Int32,person_id:Int32,service_term_id:Int32,employment_type_id:Int32,contract_start_date:DateTime,hours_week:Double,weeks_year:Double,external_id,destination_id:Int32",
                        new object[] { 900, 1, 500, 5, 1, new DateTime(2020, 9, 1), hoursWeek, 39.0, "C-900", 2 });
                else answer.Table("id:Int32");
            }
            return answer;
        }

        [Fact]
        public void FindsStaffWithTheProcedureTheFilterAndPhotoChoose()
        {
            SignIn();
            LoadCaches();
            DatabaseServer.Answer("symetro.sta_pix_BrowseTeachers_Photo")
                .Table("person_id:Int32,surname,forename,photo", new object[] { 500, "Smith", "Ann", null });
            var browse = new BrowseEmployee();

            // The CurrentTeachers filter with the photo flag true routes the search to
            // BrowseTeachers_Photo. Base group 3 and staff type 2 are the trailing arguments.
            browse.Load(EmployeeFilter.CurrentTeachers, "Sm*", "", "", "", "", "", true, new DateTime(2025, 1, 6), 3, null, 2);

            // Because the photo procedure was used, each result is an EmployeePhotoSummary.
            Assert.IsType<EmployeePhotoSummary>(browse.Employees[0]);
            Assert.Equal(500, browse.Employees[0].PersonID);
            Call call = DatabaseServer.CallsTo("symetro.sta_pix_BrowseTeachers_Photo").Single();
            // Traced: 'Sm*' is sent as 'Sm%%' and each blank name field as '%'. Staff type is sent
            // as '0' rather than the 2 passed, because LoadCaches() reports staff performance as
            // unlicensed.
            Assert.Equal(new[] { "Sm%%", "%", "%", "3", "0" }, new[] { call["@surname"], call["@forename"], call["@title"], call["@base_group_id"], call["@myStaff_type_id"] });

            // An Unknown filter calls no browse procedure and leaves the list empty, so the Single
            // below still counts only the first load's call.
            browse.Load(EmployeeFilter.Unknown, "", "", "", "", "", "", false, DateTime.Today, 0);
            Assert.Equal(0, browse.Employees.Count);
            Assert.Single(DatabaseServer.Calls.Where(c => c.Procedure.StartsWith("symetro.sta_pix_Browse")));
        }

        [Fact]
        public void TheStaffTypeFilterIsSentOnlyWhenStaffPerformanceIsLicensed()
        {
            SignIn();
            LoadCaches(true);
            DatabaseServer.Answer("symetro.sta_pix_BrowseAllEmployees").Table("person_id:Int32,surname,forename");

            // With the licence flag set, the 2 given as staff type reaches @myStaff_type_id
            // unchanged.
            new BrowseEmployee().Load(EmployeeFilter.AllCurrent, "", "", "", "", "", "", false, DateTime.Today, 0, null, 2);

            Call call = DatabaseServer.CallsTo("symetro.sta_pix_BrowseAllEmployees").Single();
            // No argument to Load carries '70', so @users_person_id comes from the signed-in
            // session.
            Assert.Equal(new[] { "70", "2" }, new[] { call["@users_person_id"], call["@myStaff_type_id"] });
            Assert.True(SYMETRO.Entities.EmployeeCache.IsStaffPerformanceLicensed);
        }

        [Fact]
        public void LoadsAnEmployeeAndSavesOnlyWhatChanged()
        {
            SignIn();
            LoadCaches();
            // The load answer has 30 hours on the contract and is queued before Load reads it.
            AnswerEmployee(LoadEmployee, "AB123456C", 30.0);
            var edit = new EditEmployee();
            edit.Load(500, new DateTime(2025, 1, 6));

            // Nothing has been edited since Load, so Save returns false, records a validation
            // message and calls no update procedure.
            Assert.False(edit.Save(DateTime.Today));
            Assert.Equal("There are no changes to save.", edit.Employee.ValidationErrors[0].Message);
            Assert.Empty(DatabaseServer.CallsTo(UpdateEmployee));

            // The separators are stripped before sending, so 'AB-12-34-56-C' goes out as
            // 'AB123456C', as checked below.
            edit.Employee.NINumber = "AB-12-34-56-C";
            edit.Employee.Contracts.Single().HoursWeeksAttribute.Value = 32.5;
            // The update answer carries the new 32.5 hours, which the employee holds after the
            // save.
            AnswerEmployee(UpdateEmployee, "AB123456C", 32.5);

            Assert.True(edit.Save(new DateTime(2025, 1, 6)));
            Call update = DatabaseServer.CallsTo(UpdateEmployee).Single();
            // The timestamp sent is the '0x0A' read at load, and with the photo untouched the
            // photo state goes as 'N'.
            Assert.Equal(new[] { "500", "AB123456C", "0x0A", "N" }, new[] { update["@person_id"], update["@ni_number"], update["@timestamp"], update["@photo_state"] });
            // The edited contract is written with its id, new hours and status U. Scales and
            // checks were not edited, so their XML parameters are empty strings.
            Assert.Contains("contract_id=\"900\" ", update["@Contract_XML"]);
            Assert.Contains("hours_week=\"32.5\"", update["@Contract_XML"]);
            Assert.Contains("status=\"U\"", update["@Contract_XML"]);
            Assert.Equal("", update["@ContractScale_XML"]);
            Assert.Equal("", update["@CheckXML"]);
            Assert.Equal(EmployeeState.Unchanged, edit.Employee.State);
            Assert.Equal(32.5, edit.Employee.Contracts.Single().HoursWeeksAttribute.Value);
            Assert.Empty(Server.Messages);

            // The category lookup answers per code: RET gives 3 and DEC gives 4. The contract's
            // destination 2 is the Retired entry in category 3, so only RET finds a match.
            DatabaseServer.Answer("symetro.sta_pix_Get_DestinationCategeryID").When("@code", "RET").Table("ID:Int32", new object[] { 3 });
            DatabaseServer.Answer("symetro.sta_pix_Get_DestinationCategeryID").When("@code", "DEC").Table("ID:Int32", new object[] { 4 });
            Assert.True(edit.HasContractDestinationForCategory("RET"));
            Assert.False(edit.HasContractDestinationForCategory("DEC"));
        }

        [Fact]
        public void AddsANewMemberOfStaffWithTheEmployeeRole()
        {
            SignIn();
            LoadCaches();
            var edit = new EditEmployee();
            var person = new Person();
            person.SurnameAttribute.Value = "Jones";
            // The add sends aggregate role 10, which is this 2 plus the Employee role 8 from the
            // cache.
            person.RoleAttribute.Value = 2;
            edit.CreateEmployee(person);
            edit.Employee.EmployeeCodeAttribute.Value = "JON";
            // Item(0) is the only NameOrder entry in the cache, 'Forename Surname'.
            edit.Employee.NameOrderAttribute.Value = SYMETRO.Entities.EmployeeCache.GetLookup("NameOrder").Item(0);
            edit.Employee.StartDate = new DateTime(2025, 1, 6);
            // The add answers with person 500, which gives the new employee its PersonID.
            AnswerEmployee(AddEmployee, "", 30.0);

            Assert.True(EditEmployee.CanCreateEmployee());
            // CreateEmployee leaves the employee in the Adding state, so Save goes to the add
            // procedure and not the update.
            Assert.Equal(EmployeeState.Adding, edit.Employee.State);
            Assert.True(edit.Save(new DateTime(2025, 1, 6)));
            Call add = DatabaseServer.CallsTo(AddEmployee).Single();
            // The start date is sent as an ISO date-time string, and the unset photo date as an
            // empty string.
            Assert.Equal(new[] { "Jones", "10", "JON", "2025-01-06T00:00:00", "" }, new[] { add["@surname"], add["@aggregate_role"], add["@employee_code"], add["@employment_start"], add["@photo_date"] });
            Assert.Equal(500, edit.Employee.PersonID);
            Assert.Equal(EmployeeState.Unchanged, edit.Employee.State);
        }

        [Fact]
        public void SavesANextOfKinKeepingTheirRelationship()
        {
            SignIn();
            LoadCaches();
            // Tables in order: the person with relationship 1, then empty phone, address and id
            // tables.
            DatabaseServer.Answer("symetro.sta_pix_EditNextOfKin_LoadNextOfKin")
                .Table("person_id:Int32,surname,forename,relationship_type_id:Int32", new object[] { 600, "Smith", "Bob", 1 })
                .Table("telephone_id:Int32")
                .Table("address_id:Int32")
                .Table("id:Int32");
            var edit = new EditNextOfKin();
            edit.Load(600, DateTime.Today);
            edit.NextOfKin.ForenameAttribute.Value = "Robert";
            // The save answer has no relationship column, yet the relationship stays Spouse
            // afterwards.
            DatabaseServer.Answer("symetro.sta_pix_EditNextOfKin_SaveNextOfKin")
                .Table("person_id:Int32,surname,forename", new object[] { 600, "Smith", "Robert" });

            edit.Save();

            Call save = DatabaseServer.CallsTo("symetro.sta_pix_EditNextOfKin_SaveNextOfKin").Single();
            // With no phones loaded, the XML holds only an empty phones element.
            Assert.Equal(new[] { "600", "Robert", "<nextOfKin><phones /></nextOfKin>" }, new[] { save["@person_id"], save["@forename"], save["@xml"] });
            Assert.Equal("Spouse", edit.NextOfKin.RelationshipType.Description);
            Assert.False(edit.NextOfKin.Changed());
        }

        [Fact]
        public void SavesATrainingCourseGivingNewStaffItsAbsences()
        {
            // The training processes need their own rights on top of the two employee ones.
            SignIn("EditTraining", "ManageTraining");
            LoadCaches();
            DatabaseServer.Answer("symetro.per_pix_BrowseTraining_Load")
                .Table("training_course_id:Int32,title,venue", new object[] { 70, "First aid", "Hall" });
            var browse = new BrowseTraining();
            // 'First*' is sent as 'First%%', and MinValue dates count as not given, so no
            // @start_date parameter is added.
            browse.Load("First*", "", DateTime.MinValue, DateTime.MinValue);
            Assert.Equal("First aid", browse.Trainings.Single().Title);
            Call search = DatabaseServer.CallsTo("symetro.per_pix_BrowseTraining_Load").Single();
            Assert.Equal("First%%", search["@title"]);
            Assert.False(search.Parameters.ContainsKey("@start_date"));

            // Course 70 has one absence, on 3 February 2025 costing 1 working day, and no staff
            // yet. Its rowversion 0x07 must be sent back on update.
            DatabaseServer.Answer("symetro.per_pix_EditTraining_Load")
                .Table("training_course_id:Int32,title,full_time,rowversion", new object[] { 70, "First aid", "F", "0x07" })
                .Table("training_course_absence_id:Int32,training_course_id:Int32,start_date:DateTime,working_days_lost:Double", new object[] { 71, 70, new DateTime(2025, 2, 3), 1.0 })
                .Table("person_id:Int32,surname,staff_training_id:Int32,training_course_id:Int32")
                .Table("staff_training_absence_id:Int32,staff_training_id:Int32");
            var edit = new EditTraining();
            edit.Load(70);
            var staff = new DataTable();
            staff.Columns.Add("person_id", typeof(int));
            staff.Columns.Add("surname");
            staff.Rows.Add(500, "Smith");
            // The same person is added twice, but the staff XML below has a single row, so the
            // duplicate is ignored.
            edit.AddTrainingStaff(new EmployeeSummary(staff.Rows[0]));
            edit.AddTrainingStaff(new EmployeeSummary(staff.Rows[0]));
            DatabaseServer.Answer("symetro.per_pix_EditTraining_Update")
                .Table("training_course_id:Int32,title,full_time,rowversion", new object[] { 70, "First aid", "F", "0x08" });

            Assert.True(edit.Save());
            Call update = DatabaseServer.CallsTo("symetro.per_pix_EditTraining_Update").Single();
            Assert.Equal("0x07", update["@rowversion"]);
            Assert.Equal("", update["@xml_training_course_absence"]);
            Assert.Equal("<data><row staff_training_id=\"0\" training_course_id=\"70\" person_id=\"500\" completed=\"0\" other_costs=\"0\" notes=\"\" status=\"I\" rowversion=\"0x07\" /></data>", update["@xml_staff_training"]);
            // The new staff absence gets a negative id, so the pattern matches any negative number
            // rather than a fixed value.
            Assert.Matches("<data><row staff_training_absence_id=\"-\\d+\" staff_training_id=\"0\" person_id=\"500\" start_date=\"2025-02-03T00:00:00\" status=\"I\" working_days_lost=\"1\" /></data>", update["@xml_staff_training_absence"]);
            Assert.False(edit.Training.Changed());
        }
    }
}
