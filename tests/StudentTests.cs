/*
 * Drives the student, contact, exclusion, concession, census, pupil premium and import processes
 * against queued database answers, then checks the results and the parameters and XML that each
 * save sends. Every test starts with SignIn, which queues the loads of all the shared caches and
 * repopulates them. Lookups such as relation types, exclusion types and concession types then
 * resolve from those rows. YearStart pins dates inside the current academic year, so expected XML
 * is built at run time from it and from today. Answers queued for one procedure are used in order,
 * which lets a test script a failing save followed by one that succeeds.
 */
using System;
using System.Linq;
using SYMETRO.Entities;
using SYMETRO.Processes;
using SYMETRO.StandIn;
using Xunit;

namespace SYMETRO.Tests
{
    public class StudentTests
    {
        /// <summary>
        /// Holds the 1 September that opens the current school year. On 15 March 2025 the month is
        /// below 9, so it is 1 September 2024; on 10 October 2025 it is 1 September 2025.
        /// </summary>
        static readonly DateTime YearStart = new DateTime(DateTime.Today.Month >= 9 ? DateTime.Today.Year : DateTime.Today.Year - 1, 9, 1);
        const string Group = "ID:Int32,BaseGroupTypeID:Int32,Code,Description,Active";
        /// <summary>
        /// Each string lists columns as name or name:Type, in the order the row values follow.
        /// </summary>
        const string StudentRow = "person_id:Int32,surname,forename,dob:DateTime,admission_number,doa:DateTime,enrolment_status_id:Int32";
        const string Membership = "person_id:Int32,base_group_id:Int32,base_group_type_id:Int32,group_type_code,start_date:DateTime,end_date:DateTime";
        const string ContactRow = "student_id:Int32,person_id:Int32,surname,forename,relation_type_id:Int32,priority:Int32,telephone_id:Int32,telephone_number";

        /// <summary>
        /// Lets a row be written inline as a params array of mixed values.
        /// </summary>
        static object[] Row(params object[] values)
        {
            return values;
        }

        /// <summary>
        /// Signs in and answers the loads of the shared caches the student and contact processes
        /// fill when they start: roles, enrolment statuses and relation types; registration groups
        /// 7A and 8B (in year groups 7 and 8) and the attendance modes; one academic year.
        /// </summary>
        static void SignIn(string[] processes, params InformationDomainEnum[] domains)
        {
            Server.SignIn(processes, domains);
            // In the lookup cache answer, table 1 holds statuses C and G, table 2 the parent
            // relation type and table 5 the roles. Tables 0, 3 and 4 are empty one-column tables.
            Answer lookups = DatabaseServer.Answer("symetro.sta_pix_Lookups_MaintainCache_705")
                .Table("id:Int32")
                .Table("on_roll_mode_id:Int32,code,description,active", Row(1, "C", "On Roll", "T"), Row(2, "G", "Guest", "T"))
                .Table("relation_type_id:Int32,code,description,active", Row(1, "PAR", "Parent", "T"))
                .Table("id:Int32").Table("id:Int32")
                .Table("role:Int32,description", Row(1, "Student"), Row(2, "Contact"), Row(8, "Employee"));
            // Fills positions 6 to 37 with empty tables, so every position the cache reads exists.
            for (int table = 6; table < 38; table++) lookups.Table("id:Int32");
            Answer groups = DatabaseServer.Answer("symetro.sta_pix_Groups_MaintainCache_730");
            // Registration groups go at position 2, year groups at 14 and attendance modes at 16.
            // Every other position gets an empty group table.
            for (int table = 0; table < 27; table++)
            {
                if (table == 2) groups.Table(Group, Row(71, 22, "7A", "Form 7A", "A"), Row(81, 22, "8B", "Form 8B", "A"));
                else if (table == 14) groups.Table(Group, Row(70, 24, "7", "Year 7", "A"), Row(80, 24, "8", "Year 8", "A"));
                else if (table == 16) groups.Table(Group, Row(160, 18, "AM", "Mornings", "A"));
                else groups.Table(Group);
            }
            Answer persons = DatabaseServer.Answer("symetro.sta_pix_lookups_maintain_PersonCache");
            for (int table = 0; table < 6; table++) persons.Table("id:Int32");
            // The document-management answer has one CONFIDENTIAL lookup row in its fourth table,
            // and its other tables are empty.
            DatabaseServer.Answer("symetro.dm_pix_cache_populate_710")
                .Table("lookup_value_id:Int32,code,description,active").Table("lookup_value_id:Int32,code,description,active")
                .Table("server_id:Int32,description,in_use,priority:Int32,protocol,port:Int32,server_name,path")
                .Table("lookup_value_id:Int32,code,description,active", Row(23, "CONFIDENTIAL", "Confidential", "T"))
                .Table("user_id:Int32,base_group_id:Int32,code,description,user_name").Table("lookup_value_id:Int32,information_domain:Int32,is_default");
            // The first table gives the one academic-year event, running from YearStart to the day
            // before the next YearStart.
            DatabaseServer.Answer("symetro.sta_pix_initialise_student_cache")
                .Table("event_id:Int32,description,start_date:DateTime,end_date:DateTime", Row(1, "This year", YearStart, YearStart.AddYears(1).AddDays(-1)))
                .Table("calc_day:Int32,calc_month:Int32", Row(1, 9))
                .Table("nc_year_id:Int32,age:Int32")
                .Table("year_group_id:Int32,nc_year_id:Int32")
                .Table("concession_type_id:Int32,code,description,active", Row(1, "BUR", "Bursary", "T"))
                .Table("id:Int32").Table("lookup_value_id:Int32,code,description,active")
                .Table("exclusion_type_id:Int32,code,description", Row(1, "FIXD", "Fixed"), Row(2, "PERM", "Permanent"))
                .Table("session_id:Int32,code,description", Row(1, "AM", "Morning"))
                .Table("result_id:Int32,code,description", Row(1, "REIN", "Reinstated"), Row(2, "UPHD", "Upheld"))
                .Table("result_id:Int32,code,description");
            DatabaseServer.Answer("symetro.sta_pix_get_contact_lookups").Table("occupation_lookup_id:Int32,code,description,active").Table("id:Int32");
            DatabaseServer.Answer("symetro.sta_pix_get_udf_definitions").Table("udf_id:Int32,sub_entity_code,description,active", Row(5, "STUDENT", "Locker", "T"));
            DatabaseServer.Answer("symetro.sta_pix_get_schools").Table("school_id:Int32,code,description", Row(1, "HILL", "Hill School"));
            DatabaseServer.Answer("symetro.sta_pix_get_agency_lookups").Table("agency_type_id:Int32,code,description,active");
            DatabaseServer.Answer("symetro.sta_pix_get_nursery_care_provision_types").Table("provision_type_id:Int32,code,description");
            // Positions 0 and 5 of this answer carry one row each, and 29 and 30 use a different
            // column. All the others are empty.
            Answer dinnerMoney = DatabaseServer.Answer("symetro.dyn_pix_Cache_Populate");
            for (int table = 0; table < 38; table++)
            {
                if (table == 0 || table == 5) dinnerMoney.Table("id:Int32", Row(1));
                else if (table == 29 || table == 30) dinnerMoney.Table("audit_category_id:Int32");
                else dinnerMoney.Table("id:Int32");
            }
            // The caches are repopulated only after every answer is queued, since each Repopulate
            // reads its own procedure's answer.
            SYMETRO.Processes.LookupCache.Repopulate();
            SYMETRO.Processes.GroupCache.Repopulate();
            SYMETRO.Processes.PersonCache.Repopulate();
            SYMETRO.Processes.StudentCache.Repopulate();
            SYMETRO.Processes.ContactCache.Repopulate();
            SYMETRO.Processes.UDFCache.Repopulate();
            SYMETRO.Processes.DocManagementCache.Refresh();
        }

        static void SignIn(params string[] processes)
        {
            // Signs in with no information domains.
            SignIn(processes, new InformationDomainEnum[0]);
        }

        /// <summary>A student (person 501) in form 7A since the start of the year, with their mother as contact.</summary>
        static void AnswerStudent(string procedure)
        {
            // The memberships start at YearStart with no end date, so they are current on any day
            // of the year. The contact row links person 601 to student 501 with a main telephone.
            DatabaseServer.Answer(procedure)
                .Table(StudentRow, Row(501, "Smith", "Ann", new DateTime(2012, 3, 4), "A100", YearStart, 1))
                .Table(Membership, Row(501, 71, 22, "RegGrp", YearStart, DBNull.Value), Row(501, 70, 24, "YearGp", YearStart, DBNull.Value))
                .Table("telephone_id:Int32").Table("email_id:Int32")
                .Table(ContactRow, Row(501, 601, "Smith", "Jane", 1, 1, 9, "0123 456"));
        }

        [Fact]
        public void EditsAStudentAndSavesTheRecordWithItsMemberships()
        {
            SignIn(new[] { "EditStudentInformation" }, InformationDomainEnum.StudentPersonal);
            AnswerStudent("symetro.sta_pix_EditStudentInformation_GetStudentDetails_705");
            DatabaseServer.Answer("symetro.sta_pix_EditStudentInformation_Save_705");
            var process = new EditStudentInformation();

            // Loading for today finds the open registration membership and resolves group 71 to
            // its description through the group cache.
            Assert.Equal(StudentEditResult.Success, process.Load(new PersonID(501), DateTime.Today));
            Assert.Equal("Form 7A", process.Student.RegGroupAttribute.Value.Description);
            Assert.Equal("0123 456", process.Student.StudentContacts.Value.Cast<StudentContact>().Single().ContactPerson.MainTelephone.Number);
            process.Student.Forename = "Anne";
            // The save sends the changed forename together with the current memberships as XML,
            // inside a committed transaction.
            Assert.Equal(StudentEditResult.Success, process.Save());

            Call save = DatabaseServer.CallsTo("symetro.sta_pix_EditStudentInformation_Save_705").Single();
            Assert.Equal("501", save["@PersonID"]);
            Assert.Equal("Anne", save["@forename"]);
            Assert.Contains("base_group_id=\"71\"", save["@memberships_xml"]);
            Assert.Equal("COMMIT TRANSACTION", DatabaseServer.Calls.Last().Procedure);
            // After a successful save nothing is left pending.
            Assert.False(process.Student.Changed());
        }

        [Fact]
        public void AddsANewStudentAfterCheckingForDuplicatesAndTakesTheIdTheSaveGives()
        {
            SignIn("AddStudent", "PersonBrowse");
            DatabaseServer.Answer("symetro.sta_pix_PersonBrowse_BrowseDuplicates").Table("ID:Int32,Surname,Forename", Row(44, "Jones", "Tom"));
            DatabaseServer.Answer("symetro.sta_pix_AddStudent_Save_705").Output("@PersonID", 777);
            var process = new AddStudent();
            Assert.Equal(StudentEditResult.Success, process.Load(null, DateTime.Today));
            process.Student.Surname = "Jones";
            process.Student.Forename = "Tom";
            process.Student.DateOfBirth = new DateTime(2013, 5, 6);
            ((UDFValue)process.Student.UDFValues.Value[0]).Value = "L12";

            // CheckForDuplicates is expected to return the person from the browse answer, checked
            // before the save.
            Assert.Equal(44, ((Person)process.CheckForDuplicates()[0]).PersonID);
            Assert.Equal(StudentEditResult.Success, process.Save());

            // Before the save the new student's id is -1 in every parameter, including the UDF
            // XML. The @PersonID output of 777 then becomes the student's id.
            Assert.Equal(777, process.Student.PersonID);
            Call save = DatabaseServer.CallsTo("symetro.sta_pix_AddStudent_Save_705").Single();
            Assert.Equal("-1", save["@PersonID"]);
            Assert.Equal("T", save["@new_student"]);
            // The one UDF from the cache, id 5, is the first value, so its row carries the entered
            // value against entity -1.
            Assert.Equal("<data><row udf_id=\"5\" entity_id=\"-1\" value=\"L12\" /></data>", save["@udf_values_XML"]);
        }

        [Fact]
        public void AFailedSaveShowsItsMessageAndKeepsTheEditsPending()
        {
            SignIn("EditStudentInformation");
            AnswerStudent("symetro.sta_pix_EditStudentInformation_GetStudentDetails_705");
            // The two answers are used in turn: the first save gets error 201, and the second gets
            // the unique-code error with its text.
            DatabaseServer.Answer("symetro.sta_pix_EditStudentInformation_Save_705").Error(201, "");
            DatabaseServer.Answer("symetro.sta_pix_EditStudentInformation_Save_705").Error(DatabaseExceptionUniqueCodeViolated.ExceptionID, "The code is in use");
            var process = new EditStudentInformation();
            process.Load(new PersonID(501), DateTime.Today);
            process.Student.AdmissionNumber = "A-1";

            Assert.Equal(StudentEditResult.Failure, process.Save());
            // Error 201 is expected to show as the trivial UPN-format message rather than as its
            // empty text.
            Assert.Equal("Trivial: The UPN Format is invalid", Server.Messages.Single());
            // After a failure the edits stay pending and the transaction is rolled back.
            Assert.True(process.Student.Changed());
            Assert.Equal("ROLLBACK TRANSACTION", DatabaseServer.Calls.Last().Procedure);
            Assert.Equal(StudentEditResult.Failure, process.Save());
            Assert.Equal("Trivial: The code is in use", Server.Messages.Last());

            // With a leaving date the day before YearStart, the third save also fails, but without
            // calling the procedure, since only two calls are recorded.
            process.Student.DateOfLeaving = YearStart.AddDays(-1);
            Assert.Equal(StudentEditResult.Failure, process.Save());
            Assert.Equal(2, DatabaseServer.CallsTo("symetro.sta_pix_EditStudentInformation_Save_705").Length);
        }

        [Fact]
        public void PreviousNameDatesMustDifferAndAnApplicantsMustFollowTheLastByADay()
        {
            SignIn();
            var process = new MaintainPreviousNames(new DateAttribute());
            var first = new PreviousName { EndDate = new DateTime(2020, 3, 10) };
            var second = new PreviousName { EndDate = new DateTime(2020, 3, 10) };
            process.PreviousNames.Value.Add(first);
            process.PreviousNames.Value.Add(second);

            // Two names with the same end date make each other non-unique.
            Assert.False(process.IsUniqueDate(second));
            // A deleted name no longer counts, so the first name becomes unique.
            second.Status = GeneralEntity.Status.Deleted;
            Assert.True(process.IsUniqueDate(first));
            // The first name ends on 10 March 2020. An applicant date of 11 March is refused, and
            // 12 March is accepted.
            Assert.False(process.IsApllicantUniqueDate(second, "2020-03-11"));
            Assert.True(process.IsApllicantUniqueDate(second, "2020-03-12"));
        }

        [Fact]
        public void LoadsAndSavesTier4DetailsAndRefusesThemWithoutACategory()
        {
            SignIn();
            DatabaseServer.Answer("symetro.sta_pix_stud_tier4_load_lookups").Table("tier4_category_id:Int32,code,description", Row(3, "GEN", "General student"));
            DatabaseServer.Answer("symetro.sta_pix_stud_tier4_load")
                .Table("person_id:Int32,has_tier4,visa_number", Row(501, "T", "V123"))
                .Table("cas_id:Int32,cas_number", Row(9, "CAS9")).Table("report_id:Int32");
            DatabaseServer.Answer("symetro.sta_pix_stud_tier4_save");
            var process = new EditStudentNationalityProcess();

            // Loading reads the person row, one CAS row and the category lookups. The loaded
            // person row has no category column.
            Assert.True(process.LoadTier4(501));
            // Without a category the save is refused with a message and makes no call, as only one
            // save call is recorded at the end.
            Assert.False(process.SaveTier4());
            Assert.StartsWith("Error: The Tier 4 category must be given.", Server.Messages.Single());
            // The category is picked from the lookup list by code, and its id 3 then appears in
            // the saved XML.
            process.Tier4.CategoryAttribute.Value = process.Tier4.CategoryList.ItemByCode("GEN");
            Assert.True(process.SaveTier4());

            Call save = DatabaseServer.CallsTo("symetro.sta_pix_stud_tier4_save").Single();
            Assert.Equal("501", save["@person_id"]);
            // The tier-4 row and the CAS rows go to the server as two separate XML parameters.
            Assert.Equal("<data><row person_id=\"501\" has_tier4=\"T\" tier4_category_id=\"3\" visa_number=\"V123\" /></data>", save["@tier4_xml"]);
            Assert.Equal("<data><row cas_id=\"9\" cas_number=\"CAS9\" /></data>", save["@tier4_cas_xml"]);
        }

        [Fact]
        public void SplitsAVerticalRegistrationGroupWhereTheStudentsYearGroupChanges()
        {
            SignIn();
            // january is 1 January following YearStart, and yearEnd is one minute before the next
            // YearStart.
            DateTime january = new DateTime(YearStart.Year + 1, 1, 1);
            DateTime yearEnd = YearStart.AddYears(1).AddMinutes(-1);
            // Registration group 81 spans the whole year but has two parents, year groups 70 and
            // 80. The student's year group changes from 70 to 80 at january.
            DatabaseServer.Answer("symetro.sta_pix_get_person_historical_memberships_and_context")
                .Table(Membership, Row(501, 81, 22, "RegGrp", YearStart, yearEnd), Row(501, 70, 24, "YearGp", YearStart, january.AddMinutes(-1)), Row(501, 80, 24, "YearGp", january, yearEnd))
                .Table("base_group_id:Int32,base_group_type_id:Int32,code,description", Row(81, 22, "8B", "Form 8B"), Row(70, 24, "7", "Year 7"), Row(80, 24, "8", "Year 8"))
                .Table("base_group_id:Int32,parent_base_group_id:Int32", Row(81, 70), Row(81, 80));
            var details = new StudentRegistrationDetails { PersonID = 501 };
            // an unsaved education on another site is kept over the history load
            details.EducatedInAnotherSites.Add(new StudentMembership { BaseGroupID = 95, StartDate = YearStart });

            // The loader is expected to split the registration membership at that change. One
            // piece runs from YearStart to one minute before january, and the other from january
            // to yearEnd.
            new MaintainStudentPastoral().LoadHistoricalRegistrationDetails(details, YearStart, yearEnd, "<data />");

            Assert.Equal(new[] { YearStart, january }, details.RegGroups.Cast<StudentMembership>().Select(m => m.StartDate));
            Assert.Equal(new[] { january.AddMinutes(-1), yearEnd }, details.RegGroups.Cast<StudentMembership>().Select(m => m.EndDate));
            Assert.Equal(2, details.YearGroups.Count);
            // The education on another site, added before the load, survives it unchanged.
            Assert.Equal(95, details.EducatedInAnotherSites.Cast<StudentMembership>().Single().BaseGroupID);
            Call load = DatabaseServer.CallsTo("symetro.sta_pix_get_person_historical_memberships_and_context").Single();
            // The person id is sent under the lowercase name @personid.
            Assert.Equal("501", load["@personid"]);
        }

        [Fact]
        public void LoadsALearningPlatformLearnerAndSavesTheChanges()
        {
            SignIn("EditStudentInformation");
            AnswerStudent("symetro.px_pix_Student_Load");
            DatabaseServer.Answer("symetro.px_pix_Student_Save").Output("@PersonID", 501);
            DatabaseServer.Answer("symetro.px_pix_Identify_Learners").Table("person_id:Int32,ref_id", Row(501, "A-1"));
            var process = new EditStudentInformation();

            // IdentifyLearners returns the raw data set, whose first cell is the matched person
            // id.
            Assert.Equal(501, (int)process.IdentifyLearners("<learners />").Tables[0].Rows[0][0]);
            process.LoadPXStudent(501);
            process.Student.Forename = "Anne";
            // The save sends the edited forename with user id 7 inside a committed transaction.
            Assert.True(process.SavePXStudent());

            // TempPXStudent keeps the forename as it was loaded, before the edit.
            Assert.Equal("Ann", process.TempPXStudent.Forename);
            Call save = DatabaseServer.CallsTo("symetro.px_pix_Student_Save").Single();
            Assert.Equal("Anne", save["@forename"]);
            Assert.Equal("7", save["@user_id"]);
            Assert.Equal("COMMIT TRANSACTION", DatabaseServer.Calls.Last().Procedure);
        }

        [Fact]
        public void EditsAContactAndSavesTheStudentsTheyAreLinkedTo()
        {
            SignIn("EditContact");
            // The populate answer gives the contact, four empty tables and one link to student 501
            // at priority 1.
            DatabaseServer.Answer("symetro.sta_pix_EditContact_Populate")
                .Table("person_id:Int32,surname,forename,ni_number", Row(601, "Smith", "Jane", "AB123456C"))
                .Table("address_id:Int32").Table("cohabitee_id:Int32").Table("telephone_id:Int32").Table("email_id:Int32")
                .Table("person_id:Int32,student_id:Int32,forename,surname,gender,relation_type_id:Int32,priority:Int32", Row(601, 501, "Ann", "Smith", "F", 1, 1));
            DatabaseServer.Answer("symetro.sta_pix_AbstractContactProcess_Save").Table("person_id:Int32,surname,forename", Row(601, "Smith", "Janet"));
            DatabaseServer.Answer("symetro.sta_pix_validate_contact").Error(DatabaseExceptionUniqueCodeViolated.ExceptionID, "The NI number is in use");
            var process = new EditContact();
            process.Populate(new PersonID(601));
            // SetStudentContact supplies the student and relation type that the save sends as
            // @studentID and @relationTypeID.
            var relation = new StudentContact(501) { RelationType = (RelationType)SYMETRO.Entities.LookupCache.RelationTypes.ItemByCode("PAR") };
            process.SetStudentContact(relation);
            process.Contact.Forename = "Janet";
            // The new link is expected to take priority 2, one above the existing link's priority
            // of 1.
            StudentRelationshipExt added = process.NewContactStudent();
            added.StudentIDAttribute.Value = 502;
            process.AddContactStudent(added);
            // Deleting the loaded link only marks it. It is still sent with status 3, while the
            // new link goes with status 1 and all its flags set to F.
            process.DeleteContactStudent((StudentRelationshipExt)process.Contact.Relationships.Value[0]);

            Assert.Equal(2, added.Priority);
            // validateContact turns the unique-code error into a false result with an Info
            // message.
            Assert.False(process.validateContact());
            Assert.Equal("Info: The NI number is in use", Server.Messages.Single());
            // The save answer returns the forename as saved. Afterwards the contact holds it and
            // reports no pending change.
            Assert.True(process.Save());

            Call save = DatabaseServer.CallsTo("symetro.sta_pix_AbstractContactProcess_Save").Single();
            Assert.Equal("601", save["@personID"]);
            Assert.Equal("Janet", save["@forename"]);
            Assert.Equal("501", save["@studentID"]);
            Assert.Equal("1", save["@relationTypeID"]);
            Assert.Equal("<data><row person_id=\"601\" student_id=\"501\" relation_type_id=\"1\" priority=\"1\" status=\"3\" />"
                + "<row person_id=\"601\" student_id=\"502\" priority=\"2\" correspondence=\"F\" pupil_report=\"F\" legal_order=\"F\" copy_bills=\"F\" status=\"1\" /></data>", save["@relation_XML"]);
            Assert.Equal("Janet", process.Contact.Forename);
            Assert.False(process.Contact.Changed());
            // A second save still sends the student and relation type set before the first.
            Assert.True(process.Save());
            save = DatabaseServer.CallsTo("symetro.sta_pix_AbstractContactProcess_Save").Last();
            Assert.Equal(new[] { "501", "1" }, new[] { save["@studentID"], save["@relationTypeID"] });
        }

        [Fact]
        public void KeepsAContactsPhotoOnSaveAndRemovesItOnceCleared()
        {
            SignIn("EditContact");
            DatabaseServer.Answer("symetro.sta_pix_EditContact_Populate")
                .Table("person_id:Int32,surname,forename,photo:Byte[],photo_id:Int32", Row(601, "Smith", "Jane", new byte[] { 1, 2 }, 9));
            DatabaseServer.Answer("symetro.sta_pix_AbstractContactProcess_Save").Table("person_id:Int32");
            var process = new EditContact();
            process.Populate(new PersonID(601));
            process.SetStudentContact(new StudentContact(501) { RelationType = (RelationType)SYMETRO.Entities.LookupCache.RelationTypes.ItemByCode("PAR") });

            // With the photo kept, @removePhoto is 0. After Photo is set to null, the next save
            // sends 1.
            Assert.True(process.Save());
            Assert.Equal("0", DatabaseServer.CallsTo("symetro.sta_pix_AbstractContactProcess_Save").Last()["@removePhoto"]);
            process.Contact.Photo = null;
            Assert.True(process.Save());
            Assert.Equal("1", DatabaseServer.CallsTo("symetro.sta_pix_AbstractContactProcess_Save").Last()["@removePhoto"]);
        }

        [Fact]
        public void FindsContactsWithTheUsersWildcardsAndLooksOneUp()
        {
            SignIn();
            DatabaseServer.Answer("symetro.sta_pix_ContactBrowse_Browse").Table("person_id:Int32,surname,forename,town", Row(601, "Smith", "Jane", "Leeds"));
            DatabaseServer.Answer("symetro.sta_pix_BrowseContacts_GetContactSummary").When("@PersonId", "601").Table("person_id:Int32,surname,postcode", Row(601, "Smith", "LS1 1AA"));
            DatabaseServer.Answer("symetro.sta_pix_BrowseContacts_GetContactSummary").When("@PersonId", "602").Table("person_id:Int32,surname,postcode");
            var process = new BrowseContacts();

            // The user's wildcards become the server's: * becomes %, ? becomes _, and an empty
            // postcode stays empty.
            process.Search("Sm*", "J?ne", "*", "");

            Assert.Equal("Leeds", process.ContactSummarys[0].Town);
            Call search = DatabaseServer.CallsTo("symetro.sta_pix_ContactBrowse_Browse").Single();
            Assert.Equal(new[] { "Sm%", "J_ne", "%", "" }, new[] { search["@surname"], search["@forename"], search["@town"], search["@postCode"] });
            // The summary lookup is routed by person id, and an empty answer table gives null.
            Assert.Equal("LS1 1AA", process.GetContactSummary(601).Postcode);
            Assert.Null(process.GetContactSummary(602));
        }

        [Fact]
        public void FindsStudentsExactlyOrByCloseMatchAndTellsWhetherAnyAreVeryYoung()
        {
            SignIn("StudentBrowseProcess");
            DatabaseServer.Answer("symetro.sta_pix_StudentBrowse_GetStudents").Table("person_id:Int32,surname,forename,reg_group", Row(501, "Smith", "Ann", "7A"));
            DatabaseServer.Answer("symetro.sta_pix_StudentCache_AnyVeryYoungPupils").Table("any:Int32", Row(1));
            var process = new StudentBrowseProcess();

            // The first search sends "Sm*" as "Sm%", the null registration group as an empty
            // string and no date of birth, with @use_dm F.
            StudentSummarys found = process.GetStudents("Current", "Sm*", "*", null, "7", null, null, DateTime.Today, false);
            process.SearchBasedOnDOB = true;
            // With SearchBasedOnDOB set, the close-match search adds @dob and sends @use_dm as T.
            process.GetStudents_CloseMatchOnName("Current", "Smyth", "*", null, null, null, null, DateTime.Today, false);

            Assert.Equal("7A", found[0].RegGroup);
            Assert.Equal(7, process.BrowseFilters.Count);
            Call[] calls = DatabaseServer.CallsTo("symetro.sta_pix_StudentBrowse_GetStudents");
            Assert.Equal(new[] { "Sm%", "%", "", "7", "F", "%" }, new[] { calls[0]["@surname"], calls[0]["@forename"], calls[0]["@reg"], calls[0]["@year"], calls[0]["@use_dm"], calls[0]["@admission_no"] });
            Assert.False(calls[0].Parameters.ContainsKey("@dob"));
            Assert.Equal("T", calls[1]["@use_dm"]);
            Assert.True(calls[1].Parameters.ContainsKey("@dob"));
            // The very-young check reads the single row of its answer, here 1, as true.
            Assert.True(SYMETRO.Processes.StudentCache.AnyVeryYoungPupils());
        }

        [Fact]
        public void FetchesStudentsPhotosInOneCall()
        {
            SignIn();
            DatabaseServer.Answer("symetro.sta_pix_GetStudent_Photos").Table("student_id:Int32,photo:Byte[]", Row(501, new byte[] { 1, 2 }));
            var summary = new StudentSummary();
            summary.PersonIDAttribute.Value = 502;

            // Ids can be given as a PersonID or as a StudentSummary. Both go into one XML
            // parameter, in the order they were given.
            StudentPhotos photos = DisplayStudentPhotoProcess.Instance.GetStudentPhotos(new object[] { new PersonID(501), summary });

            Assert.Equal(new byte[] { 1, 2 }, photos[0].Photo);
            Assert.Equal("<data><row studentId=\"501\" /><row studentId=\"502\" /></data>", DatabaseServer.CallsTo("symetro.sta_pix_GetStudent_Photos").Single()["@student_xml"]);
            // An empty list gives an empty result.
            Assert.Empty(DisplayStudentPhotoProcess.Instance.GetStudentPhotos(new object[0]));
        }

        [Fact]
        public void FindsDoctorsByNamePrefix()
        {
            SignIn();
            DatabaseServer.Answer("symetro.sta_pix_DoctorsBrowse_Browse").Table("doctor_id:Int32,surname,surgery", Row(31, "Smith", "High Street"));
            var process = new DoctorsBrowse();

            // "Sm?th" becomes "Sm_th%" and the empty forename becomes "%", so this browse matches
            // by prefix. The contact search instead leaves an empty value empty.
            process.GetDoctors("Sm?th", "", DateTime.Today);

            Assert.Equal(31, process.Doctors[0].PersonID);
            Assert.Equal("High Street", process.Doctors[0].SurgeryAttribute.Value);
            Call browse = DatabaseServer.CallsTo("symetro.sta_pix_DoctorsBrowse_Browse").Single();
            Assert.Equal(new[] { "Sm_th%", "%" }, new[] { browse["@surname"], browse["@forename"] });
        }

        [Fact]
        public void ChangesAnEnrolmentStatusWithItsLogEntryOrUndoesItWhenTheSaveFails()
        {
            SignIn("ChangeEnrolmentStatus");
            DatabaseServer.Answer("symetro.sta_pix_ChangeEnrolmentStatus_Populate")
                .Table("person_id:Int32,surname,forename,enrol_status_id:Int32", Row(501, "Smith", "Ann", 1)).Table("on_roll_mode_id:Int32");
            // The first save answer fails with the partnership-student error, and the second
            // succeeds.
            DatabaseServer.Answer("symetro.sta_pix_ChangeEnrolmentStatus_Save").Error(DatabaseExceptionIsPartnershipStudent.ExceptionID, "");
            DatabaseServer.Answer("symetro.sta_pix_ChangeEnrolmentStatus_Save");
            DatabaseServer.Answer("symetro.sta_pix_ChangeEnrolmentStatuslog_Save");
            DatabaseServer.Answer("symetro.sta_pix_BrowseEnrolmentStatus_Populate").Table("person_id:Int32,surname,forename,enrolment_status", Row(501, "Smith", "Ann", "On Roll"));
            var browse = new BrowseEnrolmentStatus();
            // Browsing gives the summary that the change process is built from.
            browse.Populate("Smith", "Ann", "F", "C");
            Assert.Equal("On Roll", ((StudentEnrolmentSummary)browse.students[0]).EnrolmentStatus);
            var process = new ChangeEnrolmentStatus(browse.students[0] as IIDEntity);
            DRAVITECEnrolmentStatus guest = (DRAVITECEnrolmentStatus)SYMETRO.Entities.LookupCache.DRAVITECEnrolmentStatuses.ItemByCode("G");

            process.Student.EnrolStatus = guest;
            // The failed save puts the previous status back and shows the partnership message.
            process.Save();
            Assert.Equal("On Roll", process.Student.EnrolStatus.Description);
            Assert.Equal("Error: The enrolment status of a partnership guest can not be edited.", Server.Messages.Single());

            process.Student.EnrolStatus = guest;
            // The second save succeeds and logs the old and new descriptions with user 7.
            process.Save();
            Call log = DatabaseServer.CallsTo("symetro.sta_pix_ChangeEnrolmentStatuslog_Save").Single();
            Assert.Equal(new[] { "On Roll", "Guest", "7" }, new[] { log["@changed_from_status"], log["@changed_to_status"], log["@user_id"] });
            // The log call shares the transaction of the last status save, so both commit or roll
            // back together.
            Assert.Equal(log.Transaction, DatabaseServer.CallsTo("symetro.sta_pix_ChangeEnrolmentStatus_Save").Last().Transaction);
            // After the successful save nothing is left pending.
            Assert.False(process.Changed());
        }

        [Fact]
        public void RecordsLeaversDestinationsAndSavesOnlyWhatChanged()
        {
            SignIn("StudentLeaversBrowse", "EditLeavingDetails");
            DatabaseServer.Answer("symetro.sta_pix_StudentLeaversBrowse_Browse_705")
                .Table("person_id:Int32,surname,forename,doa:DateTime", Row(501, "Smith", "Ann", YearStart), Row(502, "Jones", "Tom", YearStart));
            DatabaseServer.Answer("symetro.sta_pix_update_leaving_details");
            // The surname "*" reaches the browse as "%", and DateTime.MinValue as an empty
            // @LeaverEffDate.
            StudentLeavers leavers = new StudentLeaversBrowse().GetStudents("T", "*", "*", null, null, DateTime.Today, DateTime.MinValue);
            var process = new EditLeavingDetails();
            process.LoadStudents(leavers);

            // With nothing changed, Save succeeds without calling the update procedure.
            Assert.Equal(LeaverEditResult.Success, process.Save());
            Assert.Empty(DatabaseServer.CallsTo("symetro.sta_pix_update_leaving_details"));
            ((StudentLeaver)leavers[1]).DateOfLeavingAttribute.Value = DateTime.Today;
            // Only the edited leaver is sent, with the date written as yyyy-MM-dd, and afterwards
            // it is no longer marked changed.
            Assert.Equal(LeaverEditResult.Success, process.Save());

            Call browse = DatabaseServer.CallsTo("symetro.sta_pix_StudentLeaversBrowse_Browse_705").Single();
            Assert.Equal(new[] { "%", "", "T" }, new[] { browse["@surname"], browse["@LeaverEffDate"], browse["@Leaver"] });
            Assert.Equal("<data><row person_id=\"502\" dol=\"" + DateTime.Today.ToString("yyyy-MM-dd") + "\" /></data>",
                DatabaseServer.CallsTo("symetro.sta_pix_update_leaving_details").Single()["@leaving_data"]);
            Assert.False(((StudentLeaver)leavers[1]).Changed());
        }

        [Fact]
        public void AddsAnExclusionAndSelectsItOnceSaved()
        {
            SignIn("MaintainExclusionDetails");
            DatabaseServer.Answer("symetro.sta_pix_get_exclusion_details")
                .Table("person_id:Int32,surname,forename", Row(501, "Smith", "Ann"))
                .Table("exclusion_id:Int32,person_id:Int32,exclusion_type_id:Int32,start_date:DateTime,length:Double", Row(11, 501, 1, YearStart.AddDays(10), 2.0))
                .Table("start_date:DateTime,end_date:DateTime", Row(YearStart, DBNull.Value));
            // The update answer's last table gives the id of the new exclusion.
            DatabaseServer.Answer("symetro.sta_pix_update_exclusion_details")
                .Table("person_id:Int32")
                .Table("exclusion_id:Int32,person_id:Int32,exclusion_type_id:Int32,start_date:DateTime", Row(11, 501, 1, YearStart.AddDays(10)), Row(12, 501, 1, YearStart.AddDays(20)))
                .Table("start_date:DateTime").Table("NewExclusionId:Int32", Row(12));
            var process = new MaintainExclusionDetails(new PersonID(501));
            process.LoadExclusionDetails();
            StudentExclusion exclusion = process.CreateExclusion();
            // FIXD resolves through the exclusion lookups queued at sign-in to type id 1.
            exclusion.ExclusionType = (ExclusionType)ExclusionLookups.GetExclusionTypes().ItemByCode("FIXD");
            exclusion.StartDate = YearStart.AddDays(20);
            process.StudentExclusions.Add(exclusion);

            process.SaveExclusionDetails();

            // The new exclusion goes to the server with id -1. After the save, the exclusion
            // carrying id 12 from NewExclusionId is the selected one.
            Assert.Equal(12, process.StudentExclusion.ExclusionId);
            Call save = DatabaseServer.CallsTo("symetro.sta_pix_update_exclusion_details").Single();
            // The length of 2.0 is written as "2", and the new row has no length attribute.
            Assert.Equal("<data><row exclusion_id=\"11\" person_id=\"501\" exclusion_type_id=\"1\" start_date=\"" + YearStart.AddDays(10).ToString("yyyy-MM-dd") + "\" length=\"2\" />"
                + "<row exclusion_id=\"-1\" person_id=\"501\" exclusion_type_id=\"1\" start_date=\"" + YearStart.AddDays(20).ToString("yyyy-MM-dd") + "\" /></data>", save["@exclusion_data"]);
        }

        [Fact]
        public void ExclusionsOutsideTheStudentsTimeOnRollAreRefusedAndOldLongOnesNeedAHearing()
        {
            SignIn("MaintainExclusionDetails");
            // The school-day calculation answers 12 days, with the first day valid and no valid
            // end date.
            DatabaseServer.Answer("symetro.sta_pix_calc_school_days").Output("@duration", 12).Output("@first_day_valid", true).Output("@valid_end_date", DBNull.Value);
            var process = new MaintainExclusionDetails(new PersonID(501));
            process.StudentExclusions = new StudentExclusions();
            // The start date is a day before the date of admission, and the save is expected to
            // refuse it with a ValidationException.
            StudentExclusion early = new StudentExclusion { DOA = YearStart, ExclusionType = (ExclusionType)ExclusionLookups.GetExclusionTypes().ItemByCode("FIXD"), StartDate = YearStart.AddDays(-1) };
            process.StudentExclusions.Add(early);

            Assert.Throws<ValidationException>(() => process.SaveExclusionDetails());
            // Without a committee result, CanBeDeleted returns the hearing message. Once the
            // upheld result is set, it returns null.
            Assert.Equal("Committee hearing result must be recorded.", process.CanBeDeleted(early).Message);
            early.CommitteeResult = ExclusionLookups.GetCommitteeResults().ItemByCode("UPHD");
            Assert.Null(process.CanBeDeleted(early));
        }

        [Fact]
        public void GeneratesSalutationsAndSavesThem()
        {
            SignIn();
            var row = new System.Data.DataTable();
            row.Columns.Add("person_id", typeof(int));
            row.Rows.Add(501);
            DatabaseServer.Answer("symetro.sta_pix_EditSalutationAddresseeDetails_Generate").Table("person_id:Int32,salutation,addressee", Row(501, "Dear Ann", "Miss A Smith"));
            DatabaseServer.Answer("symetro.sta_pix_EditSalutationAddresseeDetails_Save");
            var process = new EditSalutationAddresseeDetails();
            var summarys = new StudentExtendedSummarys();
            summarys.Add(new StudentExtendedSummary(row.Rows[0]));
            process.LoadStudents(summarys);

            // The flags arrive as @OverWrite F and @updateSalutation T, with the students sent as
            // XML of their person ids.
            Assert.True(process.Generate(false, true, true, DateTime.Today));
            Assert.True(process.Save(false, true, true, DateTime.Today));

            Call generate = DatabaseServer.CallsTo("symetro.sta_pix_EditSalutationAddresseeDetails_Generate").Single();
            Assert.Equal(new[] { "<data><row person_id=\"501\" /></data>", "F", "T" }, new[] { generate["@StudentsXml"], generate["@OverWrite"], generate["@updateSalutation"] });
            // Save sends back the salutation and addressee that Generate produced.
            Assert.Equal("<data><row person_id=\"501\" salutation=\"Dear Ann\" addressee=\"Miss A Smith\" /></data>",
                DatabaseServer.CallsTo("symetro.sta_pix_EditSalutationAddresseeDetails_Save").Single()["@StudentsXml"]);
        }

        [Fact]
        public void GivesAStudentAConcessionAndSavesThemAll()
        {
            SignIn("EditStudentConcessions", "EditConcessionDetails");
            string[] concessionTables = { "person_id:Int32,surname", "concession_link_id:Int32,person_id:Int32,fee_concession_id:Int32,start_date:DateTime", "fees_transport_link_id:Int32", "fee_concession_id:Int32,code,description" };
            Answer load = DatabaseServer.Answer("symetro.sta_pix_EditStudentConcessions_GetStudentConcessions")
                .Table(concessionTables[0], Row(501, "Smith")).Table(concessionTables[1], Row(21, 501, 4, YearStart))
                .Table(concessionTables[2]).Table(concessionTables[3], Row(4, "SIB", "Sibling"), Row(5, "BUR", "Bursary"));
            DatabaseServer.Answer("symetro.sta_pix_EditStudentConcessions_SaveStudentConcessions").Table(concessionTables[0], Row(501, "Smith"));
            var process = new MaintainStudentConcessions();
            process.LoadConcessionDetails(new PersonID(501));
            LinkedConcession added = process.GetNewLinkedConcession();
            // The new link takes the BUR concession by code, which is id 5 in the available list.
            added.ConcessionAttribute.Value = StudentConcession.GetAvailableConcessions().ItemByCode("BUR");
            process.AddLinkedConcession(added);
            // Removing and then re-adding the same link still leaves a single new row in the saved
            // XML.
            process.RemoveLinkedConcession(added);
            process.AddLinkedConcession(added);

            process.SaveConcessionDetails();

            Assert.False(process.IsReadOnly);
            string xml = DatabaseServer.CallsTo("symetro.sta_pix_EditStudentConcessions_SaveStudentConcessions").Single()["@concession_data"];
            Assert.Equal("<data><row concession_link_id=\"21\" person_id=\"501\" fee_concession_id=\"4\" start_date=\"" + YearStart.ToString("yyyy-MM-dd") + "\" />"
                + "<row concession_link_id=\"" + added.ConcessionLinkId + "\" person_id=\"501\" fee_concession_id=\"5\" start_date=\"" + DateTime.Today.ToString("yyyy-MM-dd") + "\" /></data>", xml);
            Assert.True(added.ConcessionLinkId < 0);

            DatabaseServer.Answer("symetro.sta_pix_EditConcessions_LoadConcessionDetails").Table("fee_concession_id:Int32,code,description,concession_type_id:Int32", Row(5, "BUR", "Bursary", 1));
            // The concession set-up save gets the unique-code error and shows it as an Error
            // message.
            DatabaseServer.Answer("symetro.sta_pix_EditConcessions_SaveConcessionDetails").Error(DatabaseExceptionUniqueCodeViolated.ExceptionID, "The code SIB is in use");
            var setUp = new MaintainConcessions();
            setUp.LoadConcessionDetails(new ConcessionSummary { FeeConcessionId = 5 });
            setUp.Concession.CodeAttribute.Value = "SIB";
            Assert.False(setUp.Save());
            Assert.Equal("Error: The code SIB is in use", Server.Messages.Single());

            // no document server is set up, so a new document can't be uploaded and nothing is saved
            string file = System.IO.Path.GetTempFileName();
            setUp.Concession.Documents.Add(new Document(new DocumentLinkedEntity(5, "CONCESSION"), InformationDomainEnum.Fees) { LocalFilename = file });
            Assert.False(setUp.Save());
            // With the document that can't be uploaded, the second save fails before the
            // procedure, so the call count stays at one.
            Assert.Single(DatabaseServer.CallsTo("symetro.sta_pix_EditConcessions_SaveConcessionDetails"));
            LinkedConcession withLetter = process.GetNewLinkedConcession();
            withLetter.ConcessionAttribute.Value = StudentConcession.GetAvailableConcessions().ItemByCode("SIB");
            withLetter.Documents.Add(new Document(new DocumentLinkedEntity(501, "PERSON"), InformationDomainEnum.Fees) { LocalFilename = file });
            process.AddLinkedConcession(withLetter);
            // With a new document and no document server, neither the concession save nor the
            // combined concession-and-transport save reaches its procedure.
            process.SaveConcessionDetails();
            process.SaveConcessionAndTransportDetails();
            System.IO.File.Delete(file);
            Assert.Single(DatabaseServer.CallsTo("symetro.sta_pix_EditStudentConcessions_SaveStudentConcessions"));
            Assert.Empty(DatabaseServer.CallsTo("symetro.sta_pix_student_concessions_and_transport_save"));
        }

        [Fact]
        public void FillsClassTypesFromLastTermAndKeepsEditingTheSavedPupils()
        {
            SignIn();
            string classes = "person_id:Int32,surname,forename,reg_group,year_group,class_type,prev_term_class_type";
            DatabaseServer.Answer("symetro.census_pix_PopulateCensusLookups").Table("census_term_id:Int32");
            DatabaseServer.Answer("symetro.plasc_pix_EditStudentPLASCClassType_GetDetails")
                .Table(classes, Row(501, "Smith", "Ann", "N1", "N", DBNull.Value, "N")).Table("is_previous_term_data_present", Row("T"));
            DatabaseServer.Answer("symetro.plasc_pix_EditStudentPLASCClassType_SaveDetails")
                .Table(classes, Row(501, "Smith", "Ann", "N1", "N", "N", "N")).Table("is_previous_term_data_present", Row("T"));
            var process = new EditStudentPLASCClassType();
            // The loaded pupil has no class type but has a previous-term type of N.
            process.LoadStudents("AUT", "24");

            // LoadClassTypefromPrevterm copies the previous-term type into the empty class type,
            // so the first save sends N.
            process.LoadClassTypefromPrevterm();
            Assert.True(process.SaveDetails("AUT", "24"));
            ((StudentPLASCClass)process.VisibleStudClassesTypes[0]).ClassType = "O";
            // An edit made after the first save is sent too, with the previous-term value kept.
            Assert.True(process.SaveDetails("AUT", "24"));

            Call[] saves = DatabaseServer.CallsTo("symetro.plasc_pix_EditStudentPLASCClassType_SaveDetails");
            Assert.Equal("<data><row person_id=\"501\" class_type=\"N\" prev_term_class_type=\"N\" /></data>", saves[0]["@studentClasses_XML"]);
            Assert.Equal("<data><row person_id=\"501\" class_type=\"O\" prev_term_class_type=\"N\" /></data>", saves[1]["@studentClasses_XML"]);
        }

        [Fact]
        public void ATeacherWhoManagesOnlyTheirOwnHomeworkCannotChangeAnothersButSavesTheirOwn()
        {
            SignIn("ManageOwnHomework");
            string homework = "homework_id:Int32,title,start_date:DateTime,due_date:DateTime,created_by:Int32";
            // Homework 1 was created by 99 and homework 2 by 70. The answers are routed by
            // @homework_id.
            DatabaseServer.Answer("symetro.sta_pix_EditStudentHomeworkDetails_Get").When("@homework_id", "1")
                .Table(homework, Row(1, "Essay", YearStart, YearStart.AddDays(7), 99)).Table("person_id:Int32,surname", Row(501, "Smith")).Table("homework_id:Int32");
            DatabaseServer.Answer("symetro.sta_pix_EditStudentHomeworkDetails_Get").When("@homework_id", "2")
                .Table(homework, Row(2, "Poem", YearStart, YearStart.AddDays(7), 70)).Table("person_id:Int32,surname", Row(501, "Smith")).Table("homework_id:Int32");
            DatabaseServer.Answer("symetro.sta_pix_EditStudentHomeworkDetails_Save").Table(homework).Table("person_id:Int32").Table("homework_id:Int32");
            var process = new EditStudentHomeworkDetails();

            process.GetHomeworkDetails(1);
            // With only ManageOwnHomework, homework 1 is read-only down to its title attribute,
            // while homework 2 is editable.
            Assert.True(process.ReadOnly);
            Assert.True(process.StudentHomeworkDetails.TitleAttribte.ReadOnly);
            process.GetHomeworkDetails(2);
            Assert.False(process.ReadOnly);
            Assert.True(Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.HomeworkBaseDomain));
            var student = new StudentSummary();
            student.PersonIDAttribute.Value = 502;
            process.StudentHomeworkDetails.StudentSummarys.Add(student);
            Assert.True(process.Save());

            Call save = DatabaseServer.CallsTo("symetro.sta_pix_EditStudentHomeworkDetails_Save").Single();
            // The added student goes with action I, and with no link changes the link XML is an
            // empty data element.
            Assert.Equal("<data><row student_id=\"502\" action=\"I\" /></data>", save["@homework_student_XML"]);
            Assert.Equal("<data />", save["@homework_link_XML"]);
        }

        [Fact]
        public void ShowsStudentsWithoutFundedHoursAndSavesEveryonesHours()
        {
            SignIn();
            string hours = "person_id:Int32,surname,age,reg_group,funded_hours:Double,hours_at_setting:Double";
            DatabaseServer.Answer("symetro.census_pix_EditStudentFundedHours_LoadDetails")
                .Table(hours, Row(501, "Smith", "3", "N1", 15.0, 15.0), Row(502, "Jones", "4", "N1", DBNull.Value, DBNull.Value))
                .Table("is_previous_term_data_present", Row("T"));
            DatabaseServer.Answer("symetro.census_pix_EditStudentFundedHours_SaveDetails").Table(hours).Table("is_previous_term_data_present", Row("T"));
            var process = new EditStudentUpdateFundedHours();
            process.LoadStudents(3, "AUT", "2024");

            // Showing only students without funded hours leaves student 502, whose hours are null.
            process.MakeAllStudentsVisible(false);
            Assert.Equal(502, process.VisibleStudFundedHours.Value.Cast<StudentFundedHour>().Single().ID);
            // The filtered overload, given age 4 and group N1, also leaves only 502.
            process.MakeAllStudentsVisible(4, 0, "N1", "*");
            Assert.Equal(502, process.VisibleStudFundedHours.Value.Cast<StudentFundedHour>().Single().ID);
            ((StudentFundedHour)process.StudFundedHours.Value[1]).FundedHoursAttribute.Value = 0;
            // Setting 502's hours to 0 makes CheckZeroExists true.
            Assert.True(process.CheckZeroExists());
            Assert.True(process.SaveDetails(3, "AUT", "2024"));

            Call save = DatabaseServer.CallsTo("symetro.census_pix_EditStudentFundedHours_SaveDetails").Single();
            // Every student is sent, not just the visible one, and 502's null hours at setting go
            // as -1.
            Assert.Equal("<data><row person_id=\"501\" funded_hours=\"15\" hours_at_setting=\"15\" /><row person_id=\"502\" funded_hours=\"0\" hours_at_setting=\"-1\" /></data>", save["@studentFundedHours_XML"]);
            Assert.True(process.IsPreviousTermDataPresentFlag);
        }

        [Fact]
        public void ImportsTheDepartmentsPupilPremiumFileOneRowAChosenPremiumAndSavesIt()
        {
            SignIn();
            string lookup = "premium_type_id:Int32,code,description";
            // The first table lists the three premium types, and the second lists the indicator
            // type DEP.
            DatabaseServer.Answer("symetro.sta_pix_PopulatePupilPremiumTypeLookup")
                .Table(lookup, Row(1, "DEP", "Deprivation Pupil Premium"), Row(2, "SER", "Service Child Premium"), Row(3, "LAC", "Looked After Premium")).Table(lookup, Row(1, "DEP", "Deprivation Pupil Premium"));
            DatabaseServer.Answer("symetro.sta_pix_PupilPremium_Save").Table("person_id:Int32,upn", Row(501, "A123")).Table("head_count", Row("2"));
            string file = System.IO.Path.GetTempFileName();
            // The quoted "Jones, Jr" keeps its comma inside one field. Dates are read day first,
            // so 04/03/2012 becomes 2012-03-04.
            System.IO.File.WriteAllLines(file, new[] {
                "UPN,Surname,Forename,Gender,DOB,NCYear,Deprivation Pupil Premium,Service Child Premium,Adopted from Care Premium,Looked After Premium,PupilPremiumFTE,PupilPremiumCashAmount,PupilPremiumFYStartDate,PupilPremiumFYEndDate,LastFSM",
                "A123,Smith,Ann,F,04/03/2012,7,1,1,0,1,1,1345,01/04/2024,31/03/2025,",
                "B456,\"Jones, Jr\",Tom,M,05/06/2012,7,0,0,0,0,1,0,01/04/2024,31/03/2025," });
            var process = new PupilPremium();
            process.LoadPremiumTypes();
            // Only DEP and LAC are chosen, so the first pupil's SER flag is ignored. The second
            // pupil has no premium flags set and yields no row.
            process.ChosenPremiumType = new[,] { { "DEP", "Deprivation Pupil Premium" }, { "LAC", "Looked After Premium" } };
            process.ChosenPupilPremiumIndicator = new System.Collections.ArrayList { "1" };

            process.PopulateDataFromCSV(file);
            System.IO.File.Delete(file);
            Assert.True(process.Save());

            Call save = DatabaseServer.CallsTo("symetro.sta_pix_PupilPremium_Save").Single();
            string row = "upn=\"A123\" surname=\"Smith\" forename=\"Ann\" gender=\"F\" dob=\"2012-03-04\" nc_year=\"7\" premium_type_id=\"{0}\" fte=\"1\" cash_amount=\"1345\" fy_start_date=\"2024-04-01\" fy_end_date=\"2025-03-31\"";
            // The first pupil yields one row for each chosen premium set to 1: type 1 for DEP and
            // type 3 for LAC.
            Assert.Equal("<data><row " + string.Format(row, 1) + " /><row " + string.Format(row, 3) + " /></data>", save["@premium_data"]);
            Assert.Equal("<data><row premium_type_id=\"1\" /></data>", save["@premium_indicator_data"]);
            // HeadCount comes from the second table of the save answer.
            Assert.Equal("2", process.HeadCount);
        }

        [Fact]
        public void ReportsTheChosenPupilsPupilPremium()
        {
            SignIn();
            DatabaseServer.Answer("symetro.sta_pix_PopulatePupilPremiumLookups")
                .Table("id:Int32,code,description", Row(1, "2024", "01/04/2024")).Table("id:Int32,code,description").Table("id:Int32,code,description")
                .Table("premium_type_id:Int32,code,description", Row(1, "DEP", "Deprivation Pupil Premium"));
            DatabaseServer.Answer("symetro.sta_pix_pupil_premium_maintain_search")
                .Table("person_id:Int32,upn,surname,forename,premium_type_id:Int32,premium_type,cash_amount:Double,fy_start_date:DateTime",
                    Row(501, "A123", "Smith", "Ann", 1, "Deprivation Pupil Premium", 1345.0, new DateTime(2024, 4, 1)),
                    Row(502, "B456", "Jones", "Tom", 1, "Deprivation Pupil Premium", 1345.0, new DateTime(2024, 4, 1)));
            var process = new MaintainPupilPremium();
            // Only pupil 501 is chosen, so the other pupil is left out of the report.
            var chosen = new System.Collections.Hashtable { { 501, process.PupilPremiumDetails.Value[0] } };
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pp" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            string current = Environment.CurrentDirectory;
            // The working directory is switched to the test's base directory for the report. The
            // finally block puts it back even if opening the report fails.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                process.CreateReport(folder, chosen);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // No desktop here to open the report with; it has been written.
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }

            // The report is written as PupilPremiumReport.HTML in the given folder.
            string html = System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "PupilPremiumReport.HTML"));
            Assert.Contains("<td>Smith</td>", html);
            Assert.DoesNotContain("Jones", html);
            Assert.Contains("Produced by: tester", html);
            Assert.Equal(4, process.FyStartDate.ValidValues().Count + process.PremiumTypes.ValidValues().Count);
            System.IO.Directory.Delete(folder, true);
        }

        [Fact]
        public void ImportsTelephoneNumbersFromASpreadsheetForTheMatchedStudents()
        {
            SignIn();
            DatabaseServer.Answer("symetro.sta_pix_PupilDataImport_GetStudentDetails_TelEmail").Table("tid:Int32,person_id:Int32,surname,forename", Row(1, 501, "Smith", "Ann"));
            DatabaseServer.Answer("symetro.sta_pix_PupilDataImport_SavePhoneEmailDetails")
                .Table("surname,message,count:Int32", Row("Smith", "Imported", 1)).Table("imported:Int32", Row(1)).Table("not_imported:Int32", Row(1));
            string file = System.IO.Path.GetTempFileName();
            // The quoted number keeps its comma, the quoted forename loses its quotes, and the
            // trailing blank line adds no student.
            System.IO.File.WriteAllLines(file, new[] { "Surname,Home,Forename", "Smith,\"0123, 456\",\"Ann\"", "Brown,0789,Bob", "" });
            var process = new PupilDataImportResult { ImportFile = file, Importfiletype = PupilDataImportType.TELEMAIL };

            Assert.Equal(0, process.PopulateResultsFromImportFile());
            System.IO.File.Delete(file);
            System.Data.DataTable rows = process.Results;
            // The first two rows of Results are removed, so the later @StudentXML lists only the
            // two data rows, as tid 1 and 2.
            rows.Rows.RemoveAt(0);
            rows.Rows.RemoveAt(0);
            string[] labels = { "Surname", "Home Telephone (Primary)", "Forename" };
            // Each column is tagged through its ExtendedProperties. The Home Telephone (Primary)
            // label makes the number go with location H and isprimary T.
            for (int column = 0; column < labels.Length; column++) rows.Columns[column].ExtendedProperties["TaggedColumn"] = labels[column];
            process.StudentsFromFile = new PupilDataImportStudents();
            process.StudentsFromFile.Populate(rows.Rows, rows.Columns, process.Importfiletype);
            Assert.True(process.GetStudentDetails());
            // The file student is matched to the database row with tag id 1, which gives it person
            // 501.
            process.StudentsFromFile[0].PersonID = process.StudentsFromDatabase.Single(s => s.TagID == 1).PersonID;
            Assert.True(process.Save());

            Call save = DatabaseServer.CallsTo("symetro.sta_pix_PupilDataImport_SavePhoneEmailDetails").Single();
            // Only the matched student's number is sent, with the comma from the file kept.
            Assert.EndsWith("<data><row tid=\"1\" sid=\"501\" number=\"0123, 456\" location=\"H\" isprimary=\"T\" ismain=\"F\"/></data>", save["@PhoneDetailXml"]);
            // The activity log reports the imported count from the save answer.
            Assert.Contains("Number of records imported successfully : 1", process.ActivityLogData);
            Assert.Equal("<data><row tid=\"1\" surname=\"Smith\" forename=\"Ann\" /><row tid=\"2\" surname=\"Brown\" forename=\"Bob\" /></data>",
                DatabaseServer.CallsTo("symetro.sta_pix_PupilDataImport_GetStudentDetails_TelEmail").Single()["@StudentXML"]);
        }
    }
}
