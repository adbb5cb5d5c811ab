/*
 * Drives the staff performance processes against DatabaseServer's answers: CPD records, lesson
 * observations, objectives, reviews, school setup, line managers, full-time hours and two reports.
 * Each test signs in with the personnel rights and its own processes, loads the shared caches and
 * answers the staff browse. It then loads or creates an entity, edits it and saves it. Assertions
 * read the recorded procedure calls, mainly the XML parameters in which each sent row carries a
 * status of I, U or D. Report tests check the HTML that the predefined transform makes from the
 * report's XML.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using SYMETRO.Entities;
using SYMETRO.Processes;
using SYMETRO.StandIn;
using SYMETRO.XMLServices;
using Xunit;

namespace SYMETRO.Tests
{
    public class StaffPerformanceTests
    {
        /// <summary>
        /// The staff browse answer is set at sign-in, so any process that fills a staff list finds
        /// persons 70 and 500.
        /// </summary>
        const string Staff = "symetro.sta_pix_PersonBrowse_Browse_byRole";

        // The member of staff whose records are edited (the signed-in user is person 70).
        static Employee AnnSmith()
        {
            var employee = new Employee();
            // Only the person ID is set, and the processes under test take the member of staff
            // from it.
            employee.PersonIDAttribute.Value = 500;
            return employee;
        }

        static void SignIn(params string[] processes)
        {
            // EditEmployee and AddEmployee are granted in every test, and the processes named by
            // the test are appended to them.
            Server.SignIn(new[] { "EditEmployee", "AddEmployee" }.Concat(processes).ToArray(),
                InformationDomainEnum.PersonnelSensitive, InformationDomainEnum.Personal, InformationDomainEnum.ReligionEthnicity,
                InformationDomainEnum.Personnel);
            StaffTests.LoadCaches();
            DatabaseServer.Answer(Staff).Table("person_id:Int32,surname,forename", new object[] { 70, "Tester", "Terry" }, new object[] { 500, "Smith", "Ann" });
        }

        /// <summary>
        /// Renders a report the way it is printed. GenerateXml writes into a string, the string is
        /// parsed back into a document, and the first predefined report's transform turns that
        /// document into HTML.
        /// </summary>
        static string Html(IXmlReport report)
        {
            var xml = new StringWriter();
            var writer = new XmlTextWriter(xml);
            report.GenerateXml(writer);
            // The writer buffers output, so it must be flushed before the StringWriter is read, or
            // LoadXml would get incomplete XML.
            writer.Flush();
            var document = new XmlDocument();
            document.LoadXml(xml.ToString());
            var html = new StringWriter();
            report.PredefinedReport(0).Transform(document, null, html);
            return html.ToString();
        }

        [Fact]
        public void RecordsCPDPrintsItsFormAndDeletesIt()
        {
            SignIn("SPEditCPDRecord");
            DatabaseServer.Answer("symetro.per_pix_CPDDetails_Get")
                .Table("cpd_id:Int32,person_id:Int32,cpd_type_id:Int32,appraisal_period_id:Int32,cpd_author_id:Int32,cpd_summary,external_id", new object[] { 30, 500, 1, 4, 70, "Safeguarding course", "CPD-30" })
                .Table("document_id:Int32");
            // StaffMemberName supplies the name in the printed form's title, "CPD Details for Ann
            // Smith".
            var edit = new EditCPDRecord(AnnSmith()) { StaffMemberName = "Ann Smith" };

            Assert.True(edit.Load(30, new AbstractCollection()));
            // Only the detail is edited, yet the save XML holds every detail field with status U.
            edit.CPD.CPDDetailAttribute.Value = "Half a day.";
            DatabaseServer.Answer("symetro.per_pix_EditCPDDetails_Save").Table("cpd_id:Int32,cpd_summary", new object[] { 30, "Safeguarding course" });
            Assert.True(edit.Save());

            Call save = DatabaseServer.CallsTo("symetro.per_pix_EditCPDDetails_Save").Single();
            Assert.Equal(new[] { "30", "500" }, new[] { save["@cpd_id"], save["@person_id"] });
            Assert.Equal("<data><row cpd_type_id=\"1\" appraisal_period_id=\"4\" cpd_author_id=\"70\" cpd_summary=\"Safeguarding course\" cpd_detail=\"Half a day.\" external_id=\"CPD-30\" status=\"U\" /></data>", save["@cpd_details_XML"]);
            // The document table in the load answer was empty, so no staff documents parameter is
            // sent.
            Assert.False(save.Parameters.ContainsKey("@cpd_staff_documents_XML"));
            Assert.Equal(30, edit.CPDSummary.CPDId);
            string html = Html(edit);
            Assert.Contains("CPD Details for Ann Smith", html);
            Assert.Contains("Safeguarding course", html);

            DatabaseServer.Answer("symetro.per_pix_CPD_Delete");
            var editEmployee = new EditEmployee();
            // A CPD ID of 0 is refused without a delete call. Only the second delete reaches the
            // database, and it sends the signed-in user's ID, 7.
            Assert.False(editEmployee.DeleteCPD(0, 500));
            Assert.True(editEmployee.DeleteCPD(30, 500));
            Assert.Equal(new[] { "30", "7" }, new[] { DatabaseServer.CallsTo("symetro.per_pix_CPD_Delete").Single()["@cpd_id"], DatabaseServer.CallsTo("symetro.per_pix_CPD_Delete").Single()["@user_id"] });
        }

        [Fact]
        public void ANewObservationSavesTheGradesOfEveryStandardAndAspect()
        {
            SignIn("SPEditLessonObservation");
            // Standards and aspects come in two tables linked by standard_id, and each of them
            // becomes one result row in the save.
            DatabaseServer.Answer("symetro.spm_pix_GetStandardsAspects")
                .Table("standard_id:Int32,description", new object[] { 11, "Teaching" })
                .Table("aspect_id:Int32,standard_id:Int32,description", new object[] { 111, 11, "Planning" });
            var edit = new EditLessonObservation(AnnSmith());
            // Load(0) returns false, and the test goes on to fill in the new observation that the
            // process holds.
            Assert.False(edit.Load(0));
            edit.LoadStandardsAspects(1);
            LessonObservation observation = edit.LessonObservation;
            observation.PersonID = 500;
            // Lookups are picked from the caches by position. The grade at index 1 is later sent
            // as grade_id 2.
            observation.ObservationTypeAttribute.Value = SYMETRO.Entities.SPCache.GetObservationTypes().Item(0);
            observation.AppraisalPeriodAttribute.Value = SYMETRO.Entities.SPCache.GetAppraisalPeriods().Item(0);
            observation.ObservationDate = new DateTime(2025, 1, 6);
            // Only the standard is graded, so the aspect's row is sent without a grade_id
            // attribute.
            observation.StandardObservations.Single().PerformanceGradeAttribute.Value = SYMETRO.Entities.SPCache.GetPerformanceGrades().Item(1);
            DatabaseServer.Answer("symetro.per_pix_LessonObservationEdit_Save").Table("observation_id:Int32,observation_type", new object[] { 60, "First" });

            Assert.True(edit.Save());
            Call save = DatabaseServer.CallsTo("symetro.per_pix_LessonObservationEdit_Save").Single();
            // New result rows have entity_id 0 and status I.
            Assert.Equal("<data><row entity_id=\"0\" standard_id=\"11\" aspect_id=\"0\" grade_id=\"2\" status=\"I\" /><row entity_id=\"0\" standard_id=\"11\" aspect_id=\"111\" status=\"I\" /></data>", save["@observation_results_XML"]);
            Assert.Contains("observation_date=\"2025-01-06T00:00:00\"", save["@observation_details_XML"]);
            // With no other staff, this parameter is an empty string rather than <data />.
            Assert.Equal("", save["@observation_other_staff_XML"]);
            // The new ID 60 is taken from the save answer.
            Assert.Equal(60, edit.LessonObservationSummary.ID);
        }

        [Fact]
        public void ReviewsAnObjectiveSetByAnotherMemberOfStaff()
        {
            SignIn("SPViewStaffObjective", "SPEditStaffObjective");
            DatabaseServer.Answer("symetro.per_pix_StaffObjective_Get")
                .Table("objective_id:Int32,person_id:Int32,set_by_id:Int32,appraisal_period_id:Int32,set_on_date:DateTime,objective_summary",
                    new object[] { 40, 500, 70, 4, new DateTime(2024, 9, 20), "Raise reading ages" })
                .Table("cpd_id:Int32,cpd_summary")
                .Table("document_id:Int32");
            var edit = new EditStaffObjective(AnnSmith());

            Assert.True(edit.Load(40));
            Assert.Equal(70, edit.StaffObjective.SetByStaffAttribute.Value.ID);
            // The setter's ID, 70, is passed to the staff browse as @exemployee_person_id.
            Assert.Equal("70", DatabaseServer.CallsTo(Staff).Last()["@exemployee_person_id"]);
            // Only the actual review date is set, so the details XML has actual_review_date but no
            // planned_review_date attribute.
            edit.StaffObjective.ActualReviewDateAttribute.Value = new DateTime(2025, 7, 1);
            DatabaseServer.Answer("symetro.per_pix_StaffObjectiveEdit_Save").Table("objective_id:Int32,objective_summary", new object[] { 40, "Raise reading ages" });

            Assert.True(edit.Save());
            string details = DatabaseServer.CallsTo("symetro.per_pix_StaffObjectiveEdit_Save").Single()["@objective_details_XML"];
            Assert.Contains("set_by_id=\"70\"", details);
            Assert.Contains("actual_review_date=\"2025-07-01T00:00:00\"", details);
            Assert.Contains("status=\"U\"", details);
            Assert.DoesNotContain("planned_review_date", details);
        }

        [Fact]
        public void AReviewOffersTheContractsPaidOnItsDateAndSavesTheChangedGrade()
        {
            SignIn("SPEditStaffReview");
            // Contract 900 is worked for 18.75 of 37.5 hours a week and 39 of 52 weeks a year.
            DatabaseServer.Answer("symetro.per_pix_StaffReview_PayScaleDetails")
                .Table("contract_id:Int32,code,description,contract_start_date:DateTime,hours_week:Double,hours_worked_per_week:Double,weeks_year:Double,maximum_weeks_worked_year:Double,staff_role",
                    new object[] { 900, "C900", "Teacher", new DateTime(2020, 9, 1), 18.75, 37.5, 39.0, 52.0, "Class teacher" })
                .Table("contract_id:Int32,start_date:DateTime,point:Int32,annual_salary:Double",
                    new object[] { 900, new DateTime(2020, 9, 1), 2, 28000.0 }, new object[] { 900, new DateTime(2024, 9, 1), 3, 30000.0 });
            var edit = new EditStaffReview(AnnSmith());
            edit.PopulatePayScaleDetails(500);

            // On 2020-10-01 the award from 2020-09-01 applies: point 2 at 28000. Scaled by
            // 18.75/37.5 and by 39/52, that gives 28000 × 0.5 × 0.75 = 10500.
            SPCodeDescriptionContract paid = (SPCodeDescriptionContract)edit.GetContractPayScaleDetails(new DateTime(2020, 10, 1)).Item(0);
            Assert.Equal(2, paid.PayScalePoint);
            Assert.Equal(10500.00m, paid.AwardedSalary);
            // No contract is offered for a date before the contract started.
            Assert.Equal(0, edit.GetContractPayScaleDetails(new DateTime(2019, 1, 1)).Count);

            DatabaseServer.Answer("symetro.per_pix_StaffReview_Get")
                .Table("review_id:Int32,person_id:Int32,reviewer_id:Int32,review_date:DateTime,appraisal_period_id:Int32,review_type_id:Int32,review_status_id:Int32,contract_id:Int32",
                    new object[] { 50, 500, 70, new DateTime(2025, 7, 1), 4, 1, 1, 900 })
                .Table("standard_id:Int32,description,entity_id:Int32,grade_id:Int32", new object[] { 11, "Teaching", 55, 2 })
                .Table("aspect_id:Int32,standard_id:Int32,description,entity_id:Int32,grade_id:Int32", new object[] { 111, 11, "Planning", 55, 2 })
                .Table("document_id:Int32");
            // The standard and aspect rows share entity_id 55. Regrading the standard to the grade
            // at index 0 sends only that row, with grade_id 1 and status U.
            Assert.True(edit.Load(50, 500, new AbstractCollection()));
            Assert.Equal(900, edit.StaffReview.ContractAttribute.Value.ID);
            edit.StaffReview.StandardObservations.Single().PerformanceGradeAttribute.Value = SYMETRO.Entities.SPCache.GetPerformanceGrades().Item(0);
            DatabaseServer.Answer("symetro.per_pix_StaffReviewEdit_Save").Table("review_id:Int32,review_type", new object[] { 50, "First" });

            Assert.True(edit.Save());
            Call save = DatabaseServer.CallsTo("symetro.per_pix_StaffReviewEdit_Save").Single();
            Assert.Equal("<data><row entity_id=\"55\" standard_id=\"11\" aspect_id=\"0\" grade_id=\"1\" status=\"U\" /></data>", save["@review_results_XML"]);
            Assert.Contains("contract_id=\"900\"", save["@review_details_XML"]);
            // A review with no comments gives an empty string.
            Assert.Equal("", save["@review_comments_XML"]);
        }

        [Fact]
        public void SchoolSetupReportsAReferencedPeriodItMayNotDeleteAndUndoes()
        {
            SignIn("SPViewSchoolSetup", "SPEditSchoolSetup");
            // The setup load returns seven tables, and the last one carries the show-salary flag
            // as T, which is read as true.
            DatabaseServer.Answer("symetro.spm_pix_Setup_Load")
                .Table("appraisal_period_id:Int32", new object[] { 4 })
                .Table("id:Int32")
                .Table("appraisal_period_id:Int32,code,description,start_date:DateTime", new object[] { 4, "2024", "2024/25", new DateTime(2024, 9, 1) })
                .Table("school_objective_id:Int32,code,description")
                .Table("standard_id:Int32,code,description", new object[] { 11, "T1", "Teaching" })
                .Table("aspect_id:Int32,standard_id:Int32,code,description", new object[] { 111, 11, "T1A", "Planning" })
                .Table("show_salary_values", new object[] { "T" });
            var setup = new SYMETRO.Processes.SPSchoolSetup();
            setup.LoadSPSetupDetails();
            Assert.True(setup.SPSetUp.ShowSalaryValuesAttribute.Value);
            Assert.Equal("Planning", setup.SPSetUp.SPStandards.Single().Items.Single().DescriptionAttribute.Value);

            setup.SPSetUp.SPAppraisalPeriods.Single().State = EmployeeState.Deleted;
            // Deleting the period is answered with error 130611, and the status message shows the
            // referenced-period text instead of the empty database message.
            DatabaseServer.Answer("symetro.spm_pix_Setup_Save").Error(130611, "");
            Assert.False(setup.Save());
            Assert.Equal("Error: An Appraisal Period that is referenced can not be deleted", Server.Messages.Single());
            // The deleted period is sent with a date-only start_date and status D.
            Assert.Equal("<data><row appraisal_period_id=\"4\" code=\"2024\" description=\"2024/25\" start_date=\"2024-09-01\" status=\"D\" /></data>",
                DatabaseServer.CallsTo("symetro.spm_pix_Setup_Save").Single()["@appraisalPeriodsXML"]);

            // Undo returns the period to Unchanged, so nothing is left to save.
            setup.Undo();
            Assert.False(setup.Changed());
            Assert.Equal(EmployeeState.Unchanged, setup.SPSetUp.SPAppraisalPeriods.Single().State);
        }

        [Fact]
        public void LineManagersAreSavedFromTodayOnly()
        {
            SignIn("SPViewLineManagerSetup", "SPEditLineManagerSetup");
            string[] structure = { "person_id:Int32,name,line_manager_id:Int32,start_date:DateTime", "person_id:Int32,name,appraiser_id:Int32,start_date:DateTime" };
            DatabaseServer.Answer("symetro.spm_pix_LineManagerSetup_Load")
                .Table(structure[0], new object[] { 500, "Ann Smith", 70, new DateTime(2024, 9, 1) })
                .Table(structure[1], new object[] { 500, "Ann Smith", 70, new DateTime(2024, 9, 1) });
            var setup = new SPLineManagerSetup();

            // With a date before today, the save is refused and no call is made, even though a
            // manager was changed.
            setup.Load(DateTime.Today.AddDays(-1));
            setup.LineManagers.Single().ManagerIdAttribute.Value = 71;
            Assert.True(setup.IsChanged);
            Assert.False(setup.Save());
            Assert.Empty(DatabaseServer.CallsTo("symetro.spm_pix_LineManagerSetup_Save"));

            // Today at 15:00 is accepted, and the save sends midnight of today as the effective
            // date.
            setup.Load(DateTime.Today.AddHours(15));
            setup.LineManagers.Single().ManagerIdAttribute.Value = 71;
            DatabaseServer.Answer("symetro.spm_pix_LineManagerSetup_Save")
                .Table(structure[0], new object[] { 500, "Ann Smith", 71, DateTime.Today })
                .Table(structure[1], new object[] { 500, "Ann Smith", 70, new DateTime(2024, 9, 1) });
            Assert.True(setup.Save());
            Call save = DatabaseServer.CallsTo("symetro.spm_pix_LineManagerSetup_Save").Single();
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-ddTHH:mm:ss"), save["@effective_date"]);
            // Only the changed line manager row is sent, keeping its start date, and the unchanged
            // appraisers go as <data />.
            Assert.Equal("<data><row person_id=\"500\" line_manager_id=\"71\" start_date=\"2024-09-01\" status=\"U\" /></data>", save["@line_managers_xml"]);
            Assert.Equal("<data />", save["@appraisers_xml"]);
            // The save answer is reloaded, so the setup no longer reports changes.
            Assert.False(setup.IsChanged);
        }

        [Fact]
        public void SavesTheFullTimeHoursOfTeachersAndOtherStaff()
        {
            SignIn();
            // There is one row per kind of staff, T for teachers and F for the others; the
            // non-teacher setting reads 37 from the F row.
            DatabaseServer.Answer("symetro.per_pix_FTEhours_setting_Load")
                .Table("teacher,hours_per_week:Double", new object[] { "T", 32.5 }, new object[] { "F", 37.0 })
                .Table("historical_spot_allowance_type", new object[] { "T" });
            var fte = new MaintainFTEHour();
            fte.Load();
            Assert.Equal(37, fte.FTENonTeachersettingAttribute.Value);

            fte.FTENonTeachersettingAttribute.Value = 36;
            Assert.True(fte.Changed());
            DatabaseServer.Answer("symetro.per_pix_FTEhours_setting_Save")
                .Table("teacher,hours_per_week:Double", new object[] { "T", 32.5 }, new object[] { "F", 36.0 });
            Assert.True(fte.Save());
            Call save = DatabaseServer.CallsTo("symetro.per_pix_FTEhours_setting_Save").Single();
            // Both rows are sent on every save, with the teacher flag as 1 or 0. The historical
            // spot allowance type from the load goes back unchanged.
            Assert.Equal("<data><row teacher=\"1\" hours_per_week=\"32.5\" /><row teacher=\"0\" hours_per_week=\"36\" /></data>", save["@FTEhoursXml"]);
            Assert.Equal("T", save["@historical_spot_allowance_type"]);
            Assert.False(fte.Changed());
        }

        [Fact]
        public void PrintsTheLineManagementReport()
        {
            SignIn("SPRptLineManagement");
            string columns = "Name,Reportee,StartDate,EndDate";
            // Two tables share the same columns, and hasLeaver is 1, so the HTML is expected to
            // carry the note that explains the (*) mark.
            DatabaseServer.Answer("symetro.per_pix_LineManagement_Report_Get")
                .Table(columns, new object[] { "Terry Tester", "Ann Smith", "01/09/2024 00:00:00", "" })
                .Table(columns, new object[] { "Terry Tester", "Bob Jones (*)", "01/09/2024", "" })
                .Table("hasLeaver", new object[] { "1" });
            var report = new SPRptLineManagement();

            report.LoadSPLineManagement(new DateTime(2025, 1, 6), "Any");

            Assert.Equal("Any", DatabaseServer.CallsTo("symetro.per_pix_LineManagement_Report_Get").Single()["@management_Type"]);
            string html = Html(report);
            Assert.Contains("Line Management Report", html);
            Assert.Contains("<td>Ann Smith</td>", html);
            Assert.Contains("<td>Bob Jones (*)</td>", html);
            Assert.Contains("where (*) denotes the person is a leaver.", html);
            // Times are dropped from dates such as 01/09/2024 00:00:00.
            Assert.DoesNotContain("00:00:00", html);
        }

        [Fact]
        public void TheAuditLogReportLeavesOutTheColumnsItsFiltersFix()
        {
            SignIn("SPRptAuditLogStaffPerformance");
            DatabaseServer.Answer("symetro.spm_pix_AuditLog_AppraisalData_Report_Get")
                .Table("ActivityDatetime,UserName,AuditLogID,StaffCode,StaffMember,AuditArea,AppraisalPeriod,Activity,Description,FieldName,OldValue,NewValue",
                    new object[] { "06/01/2025 10:00", "T. Tester", "77", "SMI", "Ann Smith", "Review", "2024/25", "Updated", "Review", "Grade", "Good", "Outstanding" })
                .Table("ResultIndex,StandardId,AspectId,Summary");
            var report = new SPRptAuditLogStaffPerformance();
            // The title filters are set before loading. With one user chosen, the user column is
            // left out, so T. Tester does not appear in the HTML.
            report.GenerateReportTitleFromFilters("", "01/01/2025", "31/01/2025", "Terry Tester", "<Any>", "All Staff");

            report.LoadSPAuditLog(0, new DateTime(2025, 1, 1), new DateTime(2025, 1, 31), 70, 0, 1);
            // GenerateHtmlReport returns bytes that are decoded here with Encoding.Unicode.
            string html = Encoding.Unicode.GetString(report.GenerateHtmlReport());

            Assert.Contains("Appraisal Data Audit Log Report", html);
            Assert.Contains("<td>Outstanding</td>", html);
            Assert.DoesNotContain("T. Tester", html);
            // The person filter 70 is sent to the procedure as @login_user_person_id.
            Assert.Equal("70", DatabaseServer.CallsTo("symetro.spm_pix_AuditLog_AppraisalData_Report_Get").Single()["@login_user_person_id"]);
        }
    }
}
