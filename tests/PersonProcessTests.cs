/*
 * Drives the person processes (lookup and person caches, browsing, duplicate matching, role
 * deletion, the GDPR bulk delete and its job control, and personal data output) against scripted
 * database answers. Each test signs in and queues result tables for named procedures with
 * DatabaseServer.Answer. It then runs the process and checks both what the process returns and the
 * parameters each procedure received, read back through DatabaseServer.CallsTo. The SignIn helper
 * fills the lookup cache, so role names such as Teacher resolve to their role bits. The tests that
 * write files make a fresh temporary folder and delete it at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using SYMETRO.Entities;
using SYMETRO.Processes;
using SYMETRO.StandIn;
using Xunit;

namespace SYMETRO.Tests
{
    public class PersonProcessTests
    {
        /// <summary>
        /// Column list for the staff prepare-delete answer; a column without a type suffix carries
        /// text, and Role holds the person's role bits added together.
        /// </summary>
        const string StaffRow = "ID:Int32,Surname,Forename,Role:Int32,ni_number,teacher_number,PersonRoles,Photo";

        /// <summary>
        /// Packs loose values into one row array, so a table can be written as a list of Row(...)
        /// calls.
        /// </summary>
        static object[] Row(params object[] values)
        {
            return values;
        }

        /// <summary>Signs in and answers the lookups' load: the roles Student (1), Contact (2), Employee (8) and Teacher (65536).</summary>
        static void SignIn(params string[] processes)
        {
            Server.SignIn(processes);
            // The lookup load reads 38 result tables in order, so every one is answered; all but
            // one are empty, with just an id column.
            Answer lookups = DatabaseServer.Answer("symetro.sta_pix_Lookups_MaintainCache_705");
            for (int table = 0; table < 38; table++)
            {
                // Only the sixth table (index 5) holds roles; its bit values are the ones the
                // tests later expect as @rolebit and @delete_role.
                if (table == 5) lookups.Table("role:Int32,description", Row(1, "Student"), Row(2, "Contact"), Row(8, "Employee"), Row(65536, "Teacher"));
                else lookups.Table("id:Int32");
            }
            SYMETRO.Processes.LookupCache.Repopulate();
        }

        static string Folder()
        {
            // A GUID name gives each test its own folder, so parallel runs and leftovers cannot
            // collide.
            string folder = Path.Combine(Path.GetTempPath(), "pdo" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void LoadsThePersonCache()
        {
            Server.SignIn();
            // The person cache reads six tables, and only the fifth carries data: one sibling
            // type, which the assertion then finds by its code.
            DatabaseServer.Answer("symetro.sta_pix_lookups_maintain_PersonCache")
                .Table("id:Int32").Table("id:Int32").Table("id:Int32").Table("id:Int32")
                .Table("lookup_value_id:Int32,code,description,active", Row(4, "TWN", "Twin", "T")).Table("id:Int32");

            SYMETRO.Processes.PersonCache.Repopulate();

            Assert.True(SYMETRO.Entities.PersonCache.Initialised);
            Assert.Equal("Twin", SYMETRO.Entities.PersonCache.GetSiblingTypes().ItemByCode("TWN").Description);
        }

        [Fact]
        public void BrowsesPeopleByRoleOrByNameAloneWithTheServersWildcards()
        {
            SignIn();
            string people = "person_id:Int32,surname,forename";
            DatabaseServer.Answer("symetro.sta_pix_PersonBrowse_Browse_byRole").Table(people, Row(11, "Smith", "Ann"));
            DatabaseServer.Answer("symetro.sta_pix_PersonBrowse_Browse").Table(people, Row(12, "Smyth", "Bob"), Row(13, "Smith", "Cy"));
            DatabaseServer.Answer("symetro.sta_pix_PersonBrowse_Browse_byRoleNoDate").Table(people);
            var browse = new PersonBrowse();
            Role teacher = SYMETRO.Entities.LookupCache.Roles["Teacher"];

            // "Sm?th*" turns into "Sm_th%%": ? becomes _, * becomes % and one more % is appended.
            // The empty forename becomes "%", and the Teacher role goes out as its bit, 65536.
            Assert.Equal(11, browse.GetPersonsWithStaff("Sm?th*", "", teacher, DateTime.Today, true)[0].ID);
            // With no role given, the plain Browse procedure runs and returns both rows (Smyth and
            // Smith), and no @rolebit is sent.
            Assert.Equal(2, PersonBrowseShim.GetPersons("Sm", null, null, DateTime.Today).Count);
            // GetPersonsByRole takes no date, so it uses the NoDate procedure. That procedure's
            // answer is an empty table.
            Assert.Empty(browse.GetPersonsByRole("Sm", "", teacher));

            Call byRole = DatabaseServer.CallsTo("symetro.sta_pix_PersonBrowse_Browse_byRole").Single();
            Assert.Equal(new[] { "Sm_th%%", "%", "65536", "1" }, new[] { byRole["@surname"], byRole["@forename"], byRole["@rolebit"], byRole["@displayonlyStaff"] });
            Assert.False(DatabaseServer.CallsTo("symetro.sta_pix_PersonBrowse_Browse").Single().Parameters.ContainsKey("@rolebit"));
            Assert.Equal("65536", DatabaseServer.CallsTo("symetro.sta_pix_PersonBrowse_Browse_byRoleNoDate").Single()["@rolebit"]);
        }

        [Fact]
        public void FindsPeopleWhoMayBeTheSameLeavingOutAnUnknownGender()
        {
            SignIn();
            DatabaseServer.Answer("symetro.sta_pix_findMatchingPeople_Browse").Table("ID:Int32,Surname,Forename,town", Row(21, "Smith", "Ann", "Leeds"));
            var process = new FindMatchingPeople { MatchedPeopleScope = "STUDENT" };
            process.Person.Surname = "Smith";
            process.Person.Forename = "Ann";
            // An Unknown gender must not narrow the search, so the assertion below checks that
            // @gender is left out of the call entirely.
            process.Person.GenderAttribute.Value = new Gender(GenderType.Unknown, "U", "Unknown", true);

            // The ids passed here go to @people_to_ignor, so person 5 is kept out of its own
            // matches.
            process.Search(new object[] { 5 });

            Assert.Equal(21, ((Person)process.Persons[0]).PersonID);
            // Each matched person comes with one address summary, built from the town column of
            // the same row.
            Assert.Single(process.AddressSummarys);
            Call search = DatabaseServer.CallsTo("symetro.sta_pix_findMatchingPeople_Browse").Single();
            Assert.False(search.Parameters.ContainsKey("@gender"));
            Assert.Equal("STUDENT", search["@matchedPeopleScope"]);
            Assert.Contains("5", search["@people_to_ignor"]);

            // a later search by name and date of birth replaces the addresses as well as the people
            DatabaseServer.Answer("symetro.ra_pix_Applicant_BrowseDuplicates").Table("ID:Int32,Surname,Forename,town", Row(22, "Smith", "Anne", "York"));
            // With no date of birth (MinValue) this overload calls the applicant duplicates
            // procedure instead. The single-row results show that both lists are replaced, not
            // appended to.
            process.Search("Anne", "Smith", DateTime.MinValue, "");
            Assert.Equal(22, process.Persons.Cast<Person>().Single().PersonID);
            Assert.Single(process.AddressSummarys);
        }

        [Fact]
        public void DeletingAPersonsLastRoleDeletesTheirDetailsAndThemToo()
        {
            SignIn();
            DatabaseServer.Answer("symetro.sta_pix_browse_people_role").Table("person_id:Int32,surname,forename", Row(31, "Smith", "Ann"));
            // Role 3 is Student (1) plus Contact (2). The second and third tables give the year
            // and registration groups, and the empty reg_group table is shown later as "N/A".
            DatabaseServer.Answer("symetro.sta_pix_prepare_person_delete_role")
                .Table("ID:Int32,Surname,Forename,Role:Int32,Photo", Row(31, "Smith", "Ann", 3, DBNull.Value))
                .Table("year_group", Row("Year 7")).Table("reg_group");
            // A remaining roles value of 0 tells Delete that nothing is left, so it goes on to
            // call the details and person delete procedures.
            DatabaseServer.Answer("symetro.sta_pix_delete_role").Table("roles:Int32", Row(0));
            DatabaseServer.Answer("symetro.sta_pix_delete_person_details");
            DatabaseServer.Answer("symetro.sta_pix_delete_person");
            // The process is bound to the Student role by name, so the search sends @role "1" and
            // OtherRoles keeps only Contact.
            var process = new DeletePersonRole("Student");

            process.Search("Sm", "", "", "", DateTime.MinValue);
            Assert.True(process.Load(process.Persons[0].ID));
            Assert.Equal(new[] { "Year 7", "N/A" }, new[] { process.YearGroup, process.RegGroup });
            Assert.Equal("Contact", process.OtherRoles.Cast<Role>().Single().Description);
            Assert.True(process.Delete());

            Call search = DatabaseServer.CallsTo("symetro.sta_pix_browse_people_role").Single();
            // "Sm" gets a trailing %, and the empty admission number becomes "%". A MinValue date
            // of birth sends no @Dob at all.
            Assert.Equal(new[] { "Sm%", "%", "1" }, new[] { search["@Surname"], search["@admission_number"], search["@role"] });
            Assert.False(search.Parameters.ContainsKey("@Dob"));
            Assert.Equal("31", DatabaseServer.CallsTo("symetro.sta_pix_delete_person").Single()["@person_id"]);
            // An empty ErrorMessage confirms that the whole chain of deletes completed.
            Assert.Equal("", process.ErrorMessage);
        }

        [Fact]
        public void DeletesAStaffRoleAndWhenDetailsCannotGoDeletesAllThePersonsData()
        {
            SignIn();
            // Role 65544 is Employee (8) plus Teacher (65536). The teacher number is DBNull, and
            // only the National Insurance number is checked.
            DatabaseServer.Answer("symetro.per_pix_employee_prepare_person_delete_role").Table(StaffRow, Row(41, "Jones", "Tom", 8 + 65536, "AB123456C", DBNull.Value, "Employee, Teacher", DBNull.Value));
            DatabaseServer.Answer("symetro.per_pix_employee_delete_role").Table("roles:Int32", Row(0));
            // The details delete fails with a database error, which sends Delete to the full GDPR
            // removal of the person's data before the person row itself is deleted.
            DatabaseServer.Answer("symetro.sta_pix_delete_person_details").Error(547, "The person is still referenced");
            DatabaseServer.Answer("symetro.gdpr_pix_delete_all_person_data");
            DatabaseServer.Answer("symetro.sta_pix_delete_person");
            var process = new DeleteStaffRole("Employee");

            Assert.True(process.Load(41));
            Assert.Equal("AB123456C", process.NINumber);
            Assert.True(process.Delete());

            // The employee delete is sent the person's full loaded role bits (8 + 65536), not just
            // the Employee bit.
            Assert.Equal("65544", DatabaseServer.CallsTo("symetro.per_pix_employee_delete_role").Single()["@delete_role"]);
            Assert.Equal("41", DatabaseServer.CallsTo("symetro.gdpr_pix_delete_all_person_data").Single()["@person_id"]);
            // The person row is still deleted exactly once after the error path, and Delete still
            // returns true.
            Assert.Single(DatabaseServer.CallsTo("symetro.sta_pix_delete_person"));
        }

        [Fact]
        public void DeletesTheChosenFormerPupilsDataInTheBackground()
        {
            SignIn();
            DatabaseServer.Answer("symetro.gdpr_pix_load_student_domains")
                .Table("domain,hoverhelp", Row("Medical", "Conditions|Events"), Row("SEN", "Needs"))
                .Table("description,eventID:Int32,eventStart:DateTime,eventEnd:DateTime", Row("2017/2018", 1, new DateTime(2017, 9, 1), new DateTime(2018, 8, 31)));
            DatabaseServer.Answer("symetro.gdpr_pix_load_students").Table("person_id:Int32,surname,forename,everSEN", Row(51, "Smith", "Ann", "Yes"), Row(52, "Jones", "Tom", "No"));
            DatabaseServer.Answer("symetro.gdpr_pix_bulk_delete_student");
            var process = new DeletePersonRoleData();
            // The year's end of 31 Aug 2018 plus one day gives the @left_before_date of 2018-09-01
            // that is asserted at the end.
            process.SelectedAcademicYear = process.AcadYears[0];
            process.SelectedDomains = process.Domains.Select(d => d.Name).ToList();
            process.LoadStudents();
            // Clearing first and then ticking just the first student (51, the Ever SEN one) is why
            // the xml has a single row and the warning counts 1.
            process.ClearSelectedStudents();
            process.Students[0].Selected = true;

            // The domain name is followed by one line per hover-help item, each starting with \r
            // and three spaces.
            Assert.Equal("Medical Data includes the following:\r   Conditions\r   Events", process.Domains[0].Hoverhelp);
            Assert.Equal("You are about to permanently delete data for 1 student who left within or before 2017/2018\r\n\r\n"
                + "All data from the following areas will be deleted: Medical, SEN.\r\n\r\nWARNING: This includes 1 'Ever SEN'", process.GetDeleteConfirmationText(false));
            process.Delete();
            // Delete returns before the work finishes, so this polls the running flag every 50 ms
            // for at most 100 tries, about five seconds.
            for (int wait = 0; wait < 100 && Cache.GDPRStudentDeleteRunning; wait++) Thread.Sleep(50);

            Assert.False(Cache.GDPRStudentDeleteRunning);
            Call delete = DatabaseServer.CallsTo("symetro.gdpr_pix_bulk_delete_student").Single();
            // The year "2017/2018" is shortened to "2017/18". The chosen students and domains are
            // sent as attribute-only row xml.
            Assert.Equal(new[] { "2017/18", "<data><row person_id=\"51\" /></data>", "<data><row domain=\"Medical\" /><row domain=\"SEN\" /></data>" },
                new[] { delete["@academic_year"], delete["@student_xml"], delete["@data_domain_xml"] });
            Assert.Equal("2018-09-01T00:00:00", DatabaseServer.CallsTo("symetro.gdpr_pix_load_students").Single()["@left_before_date"]);
        }

        [Fact]
        public void FollowsAndStopsTheRunningDeleteJob()
        {
            SignIn();
            string job = "gdpr_job_id:Int32,job_status,person_count:Int32,person_total:Int32";
            DatabaseServer.Answer("symetro.gdpr_pix_job_control_get_running_job").Table(job, Row(61, "Running", 5, 10));
            DatabaseServer.Answer("symetro.gdpr_pix_job_control_get_job").Table(job, Row(61, "Running", 8, 10));
            DatabaseServer.Answer("symetro.gdpr_pix_job_control_stop_running_job");
            var process = new GdprDeleteProcess();

            // The first update reads the running job (5 of 10). The second reads that same job by
            // its id, 61, and so sees the later count of 8.
            Assert.Equal(5, process.UpdateCurrentJob().PersonCount);
            Assert.Equal(8, process.UpdateCurrentJob().PersonCount);
            // Stopping sends the current job's id and then clears CurrentJob, which is what the
            // last assertion checks.
            process.StopRunningJob();

            Assert.Equal("61", DatabaseServer.CallsTo("symetro.gdpr_pix_job_control_get_job").Single()["@job_id"]);
            Assert.Equal("61", DatabaseServer.CallsTo("symetro.gdpr_pix_job_control_stop_running_job").Single()["@jobid"]);
            Assert.Null(process.CurrentJob);
        }

        [Fact]
        public void WritesAPupilsPersonalDataAsADocxFile()
        {
            SignIn();
            // Tables in order: the comment, a list of output tables with a pivot flag, then one
            // table per listed name with the same name.
            DatabaseServer.Answer("symetro.pdo_pix_Student_Generate")
                .Table("Comment", Row("Ann Lee"))
                .Table("Table Name,Pivot:Boolean", Row("Basic Details", true), Row("Contacts", false))
                .Table("Surname,Forename,Middle,Gender,DOB:DateTime,UPN,ULN,Ethnicity,Religion,House", Row("Lee", "Ann", "", "F", new DateTime(2012, 3, 4), "A123", "U1", "White", "None", "Red"))
                .Table("Name,Relation,Unused", Row("Jane Lee", "Mother", ""), Row("Ron Lee", "Father", ""));
            var process = new PersonDataOutput();
            process.GenerateOutputData(31);
            string file = Path.Combine(Folder(), "pdo.docx");

            // Pivot turns Basic Details into two plain columns, one field per row, so the date can
            // be found by row and column.
            Assert.Equal(new[] { "Column1", "Column2" }, process.PDOData.Tables["Basic Details"].Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
            // The pivoted date of birth is written as day/month/year text, in the second column of
            // the fourth row.
            Assert.Equal("04/03/2012", process.PDOData.Tables["Basic Details"].Rows[3][1]);
            // The Contacts table loses its Unused column, whose values are all empty.
            Assert.False(process.PDOData.Tables["Contacts"].Columns.Contains("Unused"));
            try
            {
                // The export also tries to open the written file. Where nothing can open it this
                // throws Win32Exception, but the file is already on disk by then.
                process.ExportToDocx(file, new DateTime(2024, 5, 6, 7, 8, 0), "Student");
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // No desktop here to open the document with; it has been written.
            }

            byte[] written = File.ReadAllBytes(file);
            // A .docx is a zip package, so a valid file starts with the zip signature "PK".
            Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(written, 0, 2));
            Directory.Delete(Path.GetDirectoryName(file), true);
        }

        [Fact]
        public void WritesAMemberOfStaffsPersonalDataAsXmlThroughTheStylesheet()
        {
            SignIn();
            Answer staff = DatabaseServer.Answer("symetro.pdo_pix_Staff_GenerateXML");
            // The staff XML procedure returns 60 tables. Only the first two carry data (the
            // comment and the surname), and the rest are empty with shared id columns.
            for (int table = 0; table < 60; table++)
            {
                if (table == 0) staff.Table("Comment,ID:Int32", Row("Ann Lee", 1));
                else if (table == 1) staff.Table("Surname,ID:Int32", Row("Lee", 1));
                else staff.Table("ID:Int32,PersonId:Int32,CPDID:Int32,contract_id:Int32,Review_id:Int32");
            }
            var process = new PersonDataOutput { FolderLocation = Folder() };

            process.GenerateXMLStaffOutputData(31, "Head Teacher");

            // The file name is built from the comment and the role with spaces replaced by
            // underscores, and it ends in a part that varies per run, matched here by *.
            string file = Directory.GetFiles(process.FolderLocation, "PDO_Ann_Lee_Head_Teacher_*.xml").Single();
            var written = new System.Xml.XmlDocument();
            written.Load(file);
            // The school name in the header is not in any answered table.
            Assert.Equal("Hill School", written.DocumentElement.SelectSingleNode("Header/SchoolName").InnerText);
            Assert.Equal("Lee", written.DocumentElement.SelectSingleNode("BasicDetails/Surname").InnerText);
            Directory.Delete(process.FolderLocation, true);
        }

        [Fact]
        public void KeepsTheUsersOutputFolderAndChecksTheirRightToStaffReports()
        {
            SignIn();
            // Loading the configuration fills PdoConfigure from this row, including the output
            // folder.
            DatabaseServer.Answer("symetro.pdo_pix_Configure_Load").Table("user_id:Int32,staffpermission,output_file_location", Row(7, "T", "C:\\PDO"));
            DatabaseServer.Answer("symetro.pdo_pix_Configure_Save");
            // The permission answer depends on @user_id: "2" grants staff reports, while "1" for
            // user 8 does not.
            DatabaseServer.Answer("symetro.pdo_pix_VerifyforStaffPermission").When("@user_id", "7").Table("permission", Row("2"));
            DatabaseServer.Answer("symetro.pdo_pix_VerifyforStaffPermission").When("@user_id", "8").Table("permission", Row("1"));
            DatabaseServer.Answer("symetro.pdo_pix_AgreementText_Load").Table("text", Row("I agree"));
            var process = new PersonDataOutput();

            process.LoadConfigure();
            Assert.Equal("C:\\PDO", process.PdoConfigure.OutputFileLocation);
            process.PdoConfigure.OutputFileLocation = "D:\\Out";
            process.SaveConfigure();
            // The assertion at the end checks that this call reaches no AuditLog_Save procedure
            // here.
            process.SaveAuditLog();

            Assert.Equal("D:\\Out", DatabaseServer.CallsTo("symetro.pdo_pix_Configure_Save").Single()["@output_file_location"]);
            Assert.True(process.VerifyPermissionForStaffReport(7));
            Assert.False(process.VerifyPermissionForStaffReport(8));
            Assert.Equal("I agree", process.GetAgreementText());
            Assert.Empty(DatabaseServer.CallsTo("symetro.pdo_pix_AuditLog_Save"));
        }

        [Fact]
        public void DeletesTheRoleOfTheNewlyLoadedPersonNotOfTheOneBefore()
        {
            SignIn();
            DatabaseServer.Answer("symetro.per_pix_employee_prepare_person_delete_role").When("@person_id", "41").Table(StaffRow, Row(41, "Jones", "Tom", 8 + 65536, "AB123456C", "1234567", "Employee, Teacher", DBNull.Value));
            // Person 42 has every role and number column set to DBNull, so loading them must blank
            // what person 41 left behind.
            DatabaseServer.Answer("symetro.per_pix_employee_prepare_person_delete_role").When("@person_id", "42").Table(StaffRow, Row(42, "Brown", "Sue", DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value));
            // A remaining roles value of 1 stops Delete after the role delete, so no details or
            // person delete answers are needed.
            DatabaseServer.Answer("symetro.per_pix_employee_delete_role").Table("roles:Int32", Row(1));
            var process = new DeleteStaffRole("Employee");
            Assert.True(process.Load(41));
            Assert.True(process.Delete());

            Assert.True(process.Load(42));
            Assert.True(process.Delete());

            // The first delete sends 41's bits (65544). The second sends only the Employee bit, 8,
            // because 42 has no loaded roles.
            Assert.Equal(new[] { "65544", "8" }, DatabaseServer.CallsTo("symetro.per_pix_employee_delete_role").Select(c => c["@delete_role"]));
            Assert.Equal(new[] { "", "" }, new[] { process.NINumber, process.TeacherNumber });
        }
    }
}
