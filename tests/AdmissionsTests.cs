using System.Linq;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using SYMETRO.Processes.Admissions;
using SYMETRO.StandIn;
using Xunit;

namespace SYMETRO.Tests
{
    public class AdmissionsTests
    {
        /// <summary>The shared caches the admissions processes fill when they start, as their procedures return them (empty).</summary>
        static void LoadCaches()
        {
            // Each cache procedure is answered before the Repopulate calls below read from it.
            Answer groups = DatabaseServer.Answer("symetro.sta_pix_Groups_MaintainCache_730");
            // One empty table is answered for each result set the group cache procedure returns:
            // 27 here, 38 for lookups and 6 for persons. Every answer is registered before the
            // Repopulate and Refresh calls below, which call these procedures.
            for (int table = 0; table < 27; table++) groups.Table("ID:Int32");
            Answer lookups = DatabaseServer.Answer("symetro.sta_pix_Lookups_MaintainCache_705");
            for (int table = 0; table < 38; table++) lookups.Table("id:Int32");
            Answer persons = DatabaseServer.Answer("symetro.sta_pix_lookups_maintain_PersonCache");
            for (int table = 0; table < 6; table++) persons.Table("id:Int32");
            // The document cache's fourth table carries the single row 23 "CONFIDENTIAL". Every
            // other table is empty.
            DatabaseServer.Answer("symetro.dm_pix_cache_populate_710")
                .Table("lookup_value_id:Int32,code,description,active")
                .Table("lookup_value_id:Int32,code,description,active")
                .Table("server_id:Int32,description,in_use,priority:Int32,protocol,port:Int32,server_name,path")
                .Table("lookup_value_id:Int32,code,description,active", new object[] { 23, "CONFIDENTIAL", "Confidential", "T" })
                .Table("user_id:Int32,base_group_id:Int32,code,description,user_name")
                .Table("lookup_value_id:Int32,information_domain:Int32,is_default");
            SYMETRO.Processes.GroupCache.Repopulate();
            SYMETRO.Processes.LookupCache.Repopulate();
            SYMETRO.Processes.PersonCache.Repopulate();
            SYMETRO.Processes.DocManagementCache.Refresh();
        }

        [Fact]
        public void SearchesEnquiriesWithTheNamesAsPrefixesAndDeletesOne()
        {
            Server.SignIn("ADMViewEnquiries", "ADMDeleteEnquiry");
            DatabaseServer.Answer("symetro.adm_pix_browse_enquiries")
                .Table("enquiry_id:Int32,reference:Int32,enquirer_forename,enquirer_surname,postcode,pupils", new object[] { 5, 105, "Ann", "Smith", "AB1 2CD", "Bob Smith" });
            DatabaseServer.Answer("symetro.adm_pix_delete_enquiry");
            var browser = new EnquiryBrowser();

            Assert.Equal(1, browser.Search("", "", "Sm", "", "AB1", "", "", "%", -1, "O"));
            Assert.Equal(105, ((EnquirySummary)browser.Enquiries[0]).Reference);
            Call search = DatabaseServer.CallsTo("symetro.adm_pix_browse_enquiries").Single();
            // Search turns each non-empty name into a prefix pattern: "Sm" becomes "Sm%" and "AB1"
            // becomes "AB1%". An empty forename goes out as "%", but an empty agency name stays
            // "".
            Assert.Equal(new[] { "Sm%", "%", "", "AB1%" }, new[] { search["@surname"], search["@forename"], search["@agencyname"], search["@postcode"] });
            // When no reference is given, the @reference parameter is left off entirely rather
            // than sent empty.
            Assert.False(search.Parameters.ContainsKey("@reference"));
            Assert.True(browser.CanDelete);
            Assert.True(browser.DeleteEnquiry(5));
            // The delete sends the enquiry id inside a one-row XML document, not as a plain
            // parameter.
            Assert.Equal("<data><row enquiry_id='5' /></data>", DatabaseServer.CallsTo("symetro.adm_pix_delete_enquiry").Single()["@enquiry_xml"]);
        }

        static void AnswerAdmissionDefaults()
        {
            DatabaseServer.Answer("symetro.symetro_pix_GetCommunicationTypes")
                .Table("id:Int32,code,description,active", new object[] { 3, "LET", "Letter", "T" }, new object[] { 4, "TEL", "Telephone", "T" });
            DatabaseServer.Answer("symetro.adm_pix_AdmissionSetup_Populate")
                .Table("admission_no_prefix,next_admission_no:Int32,multiple_admission_groups,default_followup_type_id:Int32,default_application_status_id:Int32", new object[] { "A", 100, "F", 3, 1 })
                .Table("lookup_value_id:Int32,code,description,active", new object[] { 1, "APP", "Applied", "T" })
                .Table("id:Int32,code,description,active", new object[] { 1, "MOT", "Mother", "T" })
                .Table("id:Int32,code,description,active", new object[] { 1, "AGT", "Agent", "T" });
        }

        [Fact]
        public void LoadsAndSavesTheAdmissionDefaultsAndTakesTheSchoolBackFromTheSave()
        {
            Server.SignIn("ADMSetupDefaults");
            AnswerAdmissionDefaults();
            DatabaseServer.Answer("symetro.adm_pix_AdmissionSetup_Save")
                .Table("school_id:Int32,school_name,lea_number,school_number,nursery_uses_oaa", new object[] { 1, "Hill School", "123", "4567", "T" })
                .Table("admission_no_prefix,next_admission_no:Int32,multiple_admission_groups,default_followup_type_id:Int32", new object[] { "B", 100, "F", 4 })
                .Table("id:Int32").Table("id:Int32").Table("id:Int32");
            var setup = new SYMETRO.Processes.Admissions.AdmissionSetup();

            setup.LoadRASetupDetails();
            Assert.Equal("Letter", setup.RASetUp.DefaultCommunicationTypeAttribute.Value.Description);
            Assert.False(setup.Changed());
            setup.RASetUp.AdmisssionNumberPrefix = "B";

            Assert.True(setup.Save());
            Call save = DatabaseServer.CallsTo("symetro.adm_pix_AdmissionSetup_Save").Single();
            // Only the prefix changed. The next admission number 100 goes out as
            // @AdmissionNoSuffix, the "F" flag as "0", and the follow-up type is still the loaded
            // 3.
            Assert.Equal(new[] { "B", "100", "0", "3" }, new[] { save["@AdmissionNoPrefix"], save["@AdmissionNoSuffix"], save["@MultipleAdmissionGroups"], save["@DefaultFollowupTypeId"] });
            // The first table of the save's answer replaces the current school, and its "T" flag
            // becomes NurseryUsesOaa = true.
            Assert.True(((HomeSchoolBasic)Cache.CurrentSchool).NurseryUsesOaa);
            // The save's answer names follow-up type 4, so after the save the setup shows
            // "Telephone" instead of the loaded "Letter". The setup takes its values back from the
            // save's result.
            Assert.Equal("Telephone", setup.RASetUp.DefaultCommunicationTypeAttribute.Value.Description);
        }

        static void LoadApplicationBrowser()
        {
            LoadCaches();
            DatabaseServer.Answer("symetro.adm_pix_ApplicantBrowser_Populate")
                .Table("id:Int32,code,description,active,year:Int32", new object[] { 1, "2025", "2025", "T", 2025 })
                .Table("id:Int32,code,description,active")
                .Table("ID:Int32,Code,Description,Active")
                .Table("admission_policy_id:Int32,name,active")
                .Table("lookup_value_id:Int32,code,description,active", new object[] { 1, "APP", "Applied", "T" }, new object[] { 2, "OFF", "Offered", "T" })
                .Table("intake_group_id:Int32,name,admission_year_id:Int32,active", new object[] { 10, "Reception 2025", 1, "T" })
                .Table("admission_group_id:Int32,intake_group_id:Int32,name", new object[] { 20, 10, "Reception A" }, new object[] { 21, 99, "Elsewhere" });
        }

        [Fact]
        public void BrowsesApplicationsAndReportsTheServersRefusalToDeleteOneWithFees()
        {
            Server.SignIn("ADMViewApplications", "ADMDeleteApplications");
            LoadApplicationBrowser();
            DatabaseServer.Answer("symetro.adm_pix_ApplicantBrowser_Search")
                .Table("application_id:Int32,person_id:Int32,surname,forename,intake_group_id:Int32,admission_group_id:Int32,application_status_id:Int32", new object[] { 31, 301, "Smith", "Bob", 10, 20, 2 });
            DatabaseServer.Answer("symetro.adm_pix_ApplicantBrowser_Delete").Error(DatabaseExceptionApplicationHasFees.ExceptionID, "");
            var browser = new ApplicationBrowser();

            // Admission group 21 points at intake 99, which is not among the intakes, so intake 10
            // lists only "Reception A".
            Assert.Equal(new[] { "Reception A" }, browser.IntakeGroups.Cast<IntakeGroup>().Single().AdmissionGroups.Cast<AdmissionGroup>().Select(g => g.Description));
            browser.Search("B", "Sm", 10, -1, -1);
            Application found = browser.Applications[0];
            // The application shows status 2 as "Offered", and its intake and admission group by
            // name, all resolved from the populate lookups.
            Assert.Equal(new[] { "Offered", "Reception 2025", "Reception A" }, new[] { found.StatusAttribute.Value.Description, found.AppliedIntakeGroupAttribute.Value.Description, found.AppliedAdmissionGroupAttribute.Value.Description });
            // The search passes @tier as "%".
            Assert.Equal("%", DatabaseServer.CallsTo("symetro.adm_pix_ApplicantBrowser_Search").Single()["@tier"]);

            ValidationError refused = browser.DeleteApplications(found);
            Assert.Equal("The application cannot be deleted as it has fees recorded against it.", refused.Message);
            Assert.Contains("IDAttribute=\"31\"", DatabaseServer.CallsTo("symetro.adm_pix_ApplicantBrowser_Delete").Single()["@xml"]);
            // The server's fees error is turned into a validation message, and the transaction is
            // rolled back as the last call.
            Assert.Equal("ROLLBACK TRANSACTION", DatabaseServer.Calls.Last().Procedure);
        }

        [Fact]
        public void AnApplicationBrowserWithoutLookupsStillOffersAnEmptyStatusList()
        {
            Server.SignIn("ADMViewApplications");
            LoadCaches();
            DatabaseServer.Answer("symetro.adm_pix_ApplicantBrowser_Populate");

            var browser = new ApplicationBrowser(false);

            // Constructing with false sends @includeAdmittedStatuses as "0".
            Assert.Equal("0", DatabaseServer.CallsTo("symetro.adm_pix_ApplicantBrowser_Populate").Single()["@includeAdmittedStatuses"]);
            // With no tables answered, the status list and intakes come back empty rather than
            // failing.
            Assert.Empty(browser.ApplicationStatusCollection);
            Assert.Empty(browser.IntakeGroups);
        }

        /// <summary>
        /// Status rows carry a category id and code as well as the usual lookup columns. Applied,
        /// Accepted and Admitted use ids 1, 2 and 3 with matching categories.
        /// </summary>
        const string Statuses = "lookup_value_id:Int32,code,description,active,category_id:Int32,category_code";
        static readonly object[] Applied = { 1, "APP", "Applied", "T", 1, "Applied" };
        static readonly object[] Accepted = { 2, "ACC", "Accepted", "T", 2, "Accepted" };
        static readonly object[] Admitted = { 3, "ADM", "Admitted", "T", 3, "Admitted" };

        [Fact]
        public void AcceptsApplicantsOfAnIntakeWithinItsPlannedNumberAndKeepsTheServersWarnings()
        {
            Server.SignIn("ADMRoutinesAcceptApplicants");
            LoadCaches();
            Answer populate = DatabaseServer.Answer("symetro.adm_pix_AcceptApplicationDetail_Populate")
                .Table(Statuses, Applied, Accepted)
                .Table("intake_group_id:Int32,name,planned_admission:Int32,admitted:Int32", new object[] { 10, "Reception 2025", 30, 29 })
                .Table("application_id:Int32,person_id:Int32,surname,forename,application_status_id:Int32", new object[] { 31, 301, "Smith", "Bob", 1 }, new object[] { 32, 302, "Jones", "Cy", 1 })
                .Table("id:Int32,code,description,active")
                .Table("id:Int32,code,description,active")
                .Table(Statuses, Applied, Accepted);
            // The save answers a message table first, followed by the populate's own tables, so
            // its result has the shape of a fresh populate. This is why Changed is false after the
            // save.
            DatabaseServer.Answer("symetro.adm_pix_AcceptApplicationDetail_Save")
                .Table("severity,message", new object[] { "Warning", "Bob has no address" })
                .Tables().AddRange(populate.Tables());
            var accept = new AcceptApplicationDetail();
            accept.Populate(10, 1);

            accept.UpdateApplicationStatus(accept.ApplicationStatusChangeCollection[0], "ACC");
            // The intake plans 30 places and already has 29 admitted. Accepting Bob makes 30,
            // which still fits. Accepting Cy as well would make 31, and CheckQuota refuses that.
            Assert.True(accept.CheckQuota());
            accept.UpdateApplicationStatus(accept.ApplicationStatusChangeCollection[1], "ACC");
            Assert.False(accept.CheckQuota());
            // Cy goes back to APP so the save stays within quota. The XML sent then carries status
            // 2 for Bob and 1 for Cy, in application order.
            accept.UpdateApplicationStatus(accept.ApplicationStatusChangeCollection[1], "APP");

            System.Data.DataTable messages;
            Assert.True(accept.Save(10, out messages));
            // A Warning row still lets Save return true, and the message is handed back to the
            // caller.
            Assert.Equal("Bob has no address", messages.Rows[0]["message"]);
            Call save = DatabaseServer.CallsTo("symetro.adm_pix_AcceptApplicationDetail_Save").Single();
            var sent = new System.Xml.XmlDocument();
            sent.LoadXml(save["@intake_group_xml"]);
            Assert.Equal(new[] { "2", "1" }, sent.DocumentElement.ChildNodes.Cast<System.Xml.XmlElement>().Select(e => e.GetAttribute("ApplicationStatusAttribute")));
            Assert.Equal("COMMIT TRANSACTION", DatabaseServer.Calls.Last().Procedure);
            Assert.False(accept.Changed());
        }

        [Fact]
        public void AdmitsApplicantsButRollsBackWhenTheServerReportsAnErrorAndPrintsTheIntake()
        {
            Server.SignIn("ADMRoutinesAdmitApplicants");
            DatabaseServer.Answer("symetro.adm_pix_AdmitApplicantDetail_PopulateDataLookup")
                .Table(Statuses, Accepted)
                .Table(Statuses, Accepted, Admitted)
                .Table("record_withdrawal_info:Boolean", new object[] { false })
                .Table("id:Int32,code,description,active")
                .Table("id:Int32,code,description,active")
                .Table("on_roll_mode_id:Int32,code,description,active", new object[] { 1, "C", "Current", "T" });
            DatabaseServer.Answer("symetro.adm_pix_AdmitApplicantDetail_PopulateIntakeGroupSummary")
                .Table("intake_group_id:Int32,name,planned_admission:Int32,admitted:Int32", new object[] { 10, "Reception 2025", 30, 0 });
            DatabaseServer.Answer("symetro.adm_pix_AdmitApplicantDetail_PopulateApplications")
                .Table("application_id:Int32,person_id:Int32,surname,forename,application_status_id:Int32", new object[] { 31, 301, "Smith", "Bob", 2 });
            DatabaseServer.Answer("symetro.adm_pix_ApplicationStatus_Update").Table("severity,message", new object[] { "Error", "No year group" });
            DatabaseServer.Answer("symetro.adm_pix_ApplicationStatus_Update").Table("severity,message");
            var admit = new AdmitApplicantDetail();
            admit.PopulateDataLookup();
            admit.PopulateIntakeGroupSummary(10);
            admit.PopulateApplications(10);
            // PopulateApplications(10) sends a status category of 0.
            Assert.Equal("0", DatabaseServer.CallsTo("symetro.adm_pix_AdmitApplicantDetail_PopulateApplications").Single()["@status_category_id"]);
            admit.FilteredApplications[0].ApplicationStatus = (ApplicationStatus)admit.ApplicationStatuses.ItemByCode("ADM");

            System.Data.DataTable messages;
            // ApplicationStatus_Update is answered twice, and the answers are used in the order
            // given. The first save gets an Error row and must roll back. The second gets an empty
            // message table and commits.
            Assert.False(admit.Save(new ValidationErrors(), out messages));
            Assert.Equal("ROLLBACK TRANSACTION", DatabaseServer.Calls.Last().Procedure);
            Assert.True(admit.Save(new ValidationErrors(), out messages));
            Assert.Equal("COMMIT TRANSACTION", DatabaseServer.Calls.Last().Procedure);
            // The last update call carries Bob's new status, 3, the id of the "ADM" row.
            Assert.Contains("ApplicationStatusAttribute=\"3\"", DatabaseServer.CallsTo("symetro.adm_pix_ApplicationStatus_Update").Last()["@applicationxml"]);

            string html = System.Text.Encoding.UTF8.GetString(new SYMETRO.XMLServices.XmlReporter().GenerateHtmlReport(admit, admit.PredefinedReport(0)));
            Assert.Contains("Reception 2025", html);
            Assert.Contains("<td>Smith</td>", html);
            Assert.Contains("<td>Admitted</td>", html);
        }

        /// <summary>The lookups of intake groups: a year 2025 with its Reception year group, an autumn season, one policy; one admission group per intake.</summary>
        static void AnswerIntakeLookups()
        {
            DatabaseServer.Answer("symetro.adm_pix_IntakeGroup_PopulateDataLookup")
                .Table("id:Int32,code,description,active,year:Int32", new object[] { 1, "2025", "2025", "T", 2025 })
                .Table("id:Int32,code,description,active", new object[] { 2, "AUT", "Autumn", "T" })
                .Table("ID:Int32,Code,Description,Active", new object[] { 3, "R", "Reception", "T" })
                .Table("admission_policy_id:Int32,name,active", new object[] { 4, "Standard", "T" })
                .Table("multiple_admission_groups:Boolean", new object[] { false })
                .Table("start_day:Int32,start_month:Int32,duration:Int32", new object[] { 1, 9, 365 })
                .Table("admission_year_id:Int32,year_group_id:Int32", new object[] { 1, 3 });
        }

        const string IntakeRow = "intake_group_id:Int32,name,admission_year_id:Int32,admission_season_id:Int32,year_group_id:Int32,admission_policy_id:Int32,planned_admission_number:Int32,active";

        [Fact]
        public void EditsAnIntakeGroupAndReportsADuplicateNameFromTheServer()
        {
            Server.SignIn("ADMSetupAdmissionGroups");
            AnswerIntakeLookups();
            Answer intake = DatabaseServer.Answer("symetro.adm_pix_IntakeGroupDetail_Populate")
                .Table(IntakeRow, new object[] { 10, "Reception 2025", 1, 2, 3, 4, 30, "T" })
                .Table("admission_group_id:Int32,intake_group_id:Int32,name,date_of_admission:DateTime", new object[] { 20, 10, "Reception 2025", new System.DateTime(2025, 9, 4) });
            DatabaseServer.Answer("symetro.adm_pix_IntakeGroupDetail_Save").Error(DatabaseExceptionDuplicateEntity.ExceptionID, "");
            // The intake save is answered twice. The first answer raises the duplicate-entity
            // error. The second returns the populate tables, so the second save succeeds and
            // leaves nothing changed.
            DatabaseServer.Answer("symetro.adm_pix_IntakeGroupDetail_Save").Tables().AddRange(intake.Tables());
            DatabaseServer.Answer("symetro.adm_pix_IntakeGroup_IntakeGroupAssociatedApplications").Output("@applications_count", 12);
            var detail = new IntakeGroupDetail();
            detail.Populate(10);
            Assert.Equal("Reception", detail.IntakeGroup.EntryYearGroupAttribute.Value.Description);
            // The lookups set the 2025 admission year to start on 1 September and run for 365
            // days, so the span is 2025-09-01 to 2026-09-01. The two asserts fix the edge: 31
            // August 2026 is inside and 1 September 2026 is outside.
            Assert.True(detail.IsInAcademicYearRange(new System.DateTime(2026, 8, 31)));
            Assert.False(detail.IsInAcademicYearRange(new System.DateTime(2026, 9, 1)));
            detail.IntakeGroup.PlannedAdmissionNumber = 28;

            Assert.False(detail.Save());
            // The duplicate-entity error becomes a server message prefixed "Operational: ".
            Assert.Equal("Operational: An item with this name already exists.", Server.Messages.Single());
            Assert.True(detail.Save());
            var sent = new System.Xml.XmlDocument();
            sent.LoadXml(DatabaseServer.CallsTo("symetro.adm_pix_IntakeGroupDetail_Save").Last()["@intake_group_xml"]);
            // The sent XML carries the edited planned number 28, not the loaded 30.
            Assert.Equal("28", sent.DocumentElement.GetAttribute("planned_admission_number"));
            Assert.False(detail.Changed());
            // The count comes from the procedure's @applications_count output parameter, not from
            // a result table.
            Assert.Equal(12, detail.DataLookupProcess.GetIntakeGroupApplicationsCount(10));
        }

        [Fact]
        public void TransfersAnApplicantToAnotherAdmissionGroupAndSavesOnlyThatApplication()
        {
            Server.SignIn("ADMGroupTransferApplicants");
            LoadCaches();
            AnswerIntakeLookups();
            Answer dinnerMoney = DatabaseServer.Answer("symetro.dyn_pix_Cache_Populate");
            for (int table = 0; table < 38; table++)
            {
                // The dinner-money cache gets 38 tables. Tables 0 and 5 carry a licensed flag of
                // "T", tables 29 and 30 an audit_category_id column, and every other table an
                // empty id column.
                if (table == 0 || table == 5) dinnerMoney.Table("licensed", new object[] { "T" });
                else if (table == 29 || table == 30) dinnerMoney.Table("audit_category_id:Int32");
                else dinnerMoney.Table("id:Int32");
            }
            DatabaseServer.Answer("symetro.sta_pix_get_nursery_care_provision_types").Table("provision_type_id:Int32,code,description");
            DatabaseServer.Answer("symetro.adm_pix_EditAdmissionGroupMembers_Populate")
                .Table(IntakeRow, new object[] { 10, "Reception 2025", 1, 2, 3, 4, 30, "T" })
                .Table("admission_group_id:Int32,intake_group_id:Int32,name", new object[] { 20, 10, "Reception A" }, new object[] { 21, 10, "Reception B" })
                .Table(Statuses, Applied)
                .Table("application_id:Int32,person_id:Int32,surname,forename,intake_group_id:Int32,admission_group_id:Int32,application_status_id:Int32",
                    new object[] { 31, 301, "Smith", "Bob", 10, 20, 1 }, new object[] { 32, 302, "Jones", "Cy", 10, 20, 1 });
            DatabaseServer.Answer("symetro.adm_pix_EditAdmissionGroupMembers_Save");
            var members = new EditAdmissionGroupMembers();
            members.Populate();

            // AvailableApplications[1] is Cy, application 32, moved from group 20 to 21.
            members.TransferApplication(members.AvailableApplications[1], (AdmissionGroup)members.AvailableAdmissionGroups.ItemByID(21));
            Assert.True(members.Save());
            var sent = new System.Xml.XmlDocument();
            sent.LoadXml(DatabaseServer.CallsTo("symetro.adm_pix_EditAdmissionGroupMembers_Save").Single()["@ApplicationXML"]);
            System.Xml.XmlElement moved = (System.Xml.XmlElement)sent.DocumentElement.SelectSingleNode("Application");
            // Only the moved application is sent. Bob, left in group 20, is not.
            Assert.Single(sent.DocumentElement.ChildNodes);
            Assert.Equal(new[] { "32", "21" }, new[] { moved.GetAttribute("IDAttribute"), moved.GetAttribute("AppliedAdmissionGroupAttribute") });
            Assert.False(members.Changed());
        }

        const string CriterionColumns = "criterion_id:Int32,name,criterion_type,active";

        [Fact]
        public void FindsPoliciesAndSavesOneOnlyWhenNoCriterionIsBothOversubscriptionAndTieBreak()
        {
            Server.SignIn("ADMSetupPolicies");
            LoadCaches();
            DatabaseServer.Answer("symetro.adm_pix_browse_admission_policy").Table("admission_policy_id:Int32,name,active", new object[] { 4, "Standard", "T" });
            DatabaseServer.Answer("symetro.adm_pix_GetFilterRuleOperators").Table("id:Int32,description", new object[] { 1, "=" });
            DatabaseServer.Answer("symetro.adm_pix_GetActiveCriteria").Table(CriterionColumns, new object[] { 41, "Sibling", "B", "T" }, new object[] { 42, "Distance", "D", "T" });
            DatabaseServer.Answer("symetro.adm_pix_get_admission_policy")
                .Table("admission_policy_id:Int32,name,active", new object[] { 4, "Standard", "T" })
                .Table("criterion_id:Int32,policy_criterion_id:Int32,priority:Int32,weighting:Int32", new object[] { 41, 1, 1, 10 })
                .Table("band_id:Int32,name").Table("band_id:Int32").Table("band_id:Int32")
                .Table("id:Int32,description", new object[] { 1, "=" })
                .Table(CriterionColumns, new object[] { 41, "Sibling", "B", "T" }, new object[] { 42, "Distance", "D", "T" });
            DatabaseServer.Answer("symetro.adm_pix_save_admission_policy").Table("id:Int32", new object[] { 4 });
            DatabaseServer.Answer("symetro.adm_pix_delete_admission_policy").Error(DatabaseExceptionPolicyAssociatedIntake.ExceptionID, "");
            var browse = new BrowseAdmissionPolicies();
            // The active-state filter offers two codes, "A" and "I".
            Assert.Equal(new[] { "A", "I" }, browse.ActiveStates.Cast<IIDCodeDescriptionEntity>().Select(s => s.Code));
            Assert.True(browse.FindPolicies("Stan*", "A"));
            // A trailing "*" in the name becomes the "%" wildcard, and the "A" state goes out as
            // "1".
            Assert.Equal(new[] { "Stan%", "1" }, new[] { DatabaseServer.CallsTo("symetro.adm_pix_browse_admission_policy").Single()["@name"], DatabaseServer.CallsTo("symetro.adm_pix_browse_admission_policy").Single()["@active"] });

            var setup = new PolicySetup();
            Assert.True(setup.LoadPolicy(4));
            Assert.Equal("Sibling", setup.AdmissionPolicy.OversubscriptionCriteria[0].Name);
            // Associating Sibling as a tie-break as well is accepted at that point (null means no
            // error). The conflict only shows up when saving.
            Assert.Null(setup.AssociateTieBreakCriterionWithPolicy(setup.ActiveCriteria.ItemByID(41)));
            Assert.Equal("Oversubscription and Tie-break criteria cannot contain the same criterion.", setup.Save().Item(0).Message);
            // The validation failure stops the save before any call to the save procedure.
            Assert.Empty(DatabaseServer.CallsTo("symetro.adm_pix_save_admission_policy"));
            // Removing the conflicting tie-break and adding Distance instead leaves the policy
            // valid, so the next save goes through.
            setup.DeleteTiebreakCriterion(setup.AdmissionPolicy.TieBreakCriteria[0]);
            Assert.Null(setup.AssociateTieBreakCriterionWithPolicy(setup.ActiveCriteria.ItemByID(42)));

            Assert.Null(setup.Save());
            var sent = new System.Xml.XmlDocument();
            sent.LoadXml(DatabaseServer.CallsTo("symetro.adm_pix_save_admission_policy").Single()["@xml"]);
            // The newly added tie-break is the last criterion in the sent XML, with Distance's
            // type code "D".
            Assert.Equal("D", ((System.Xml.XmlElement)sent.SelectSingleNode("AdmissionsPolicy/TieBreakCriteria/Criterion[last()]")).GetAttribute("TypeCode"));
            Assert.Equal("COMMIT TRANSACTION", DatabaseServer.Calls.Last().Procedure);
            // The server's policy-in-use error comes back as a validation message, not as an
            // exception.
            Assert.Equal("Unable to delete: The policy is used by an intake group.", setup.DeletePolicy(4).Item(0).Message);
        }

        [Fact]
        public void EditsALookupCriterionMarkingARemovedValueAndThenDeletesTheCriterion()
        {
            Server.SignIn("ADMSetupCriterion");
            Answer criterion = DatabaseServer.Answer("symetro.adm_pix_GetCriterion")
                .Table("criterion_id:Int32,name,criterion_type,active,lookup_item_id:Int32,lookup_item_description,lookup_item_value:Double",
                    new object[] { 43, "Faith", "L", "T", 1, "Practising", 10.0 }, new object[] { 43, "Faith", "L", "T", 2, "Other", 0.0 });
            DatabaseServer.Answer("symetro.adm_pix_GetCriterionTypes").Table("id:Int32,code,description", new object[] { 1, "L", "Lookup" });
            // The criterion save answers with the loaded tables, so the setup reads the same
            // criterion back.
            DatabaseServer.Answer("symetro.adm_pix_CriterionSetupSave").Tables().AddRange(criterion.Tables());
            var setup = new CriteriaSetup();
            setup.Load(43);
            var faith = (LookupCriterion)setup.Criterion;
            Assert.Equal(2, faith.LookupItems.Count);

            setup.DeleteLookupItem((LookupItem)faith.LookupItems.ItemByID(2));
            Assert.True(setup.Changed());
            Assert.Empty(setup.Save());
            var sent = new System.Xml.XmlDocument();
            sent.LoadXml(DatabaseServer.CallsTo("symetro.adm_pix_CriterionSetupSave").Single()["@xml"]);
            // A removed lookup item is still sent, marked Deleted, so the server can remove it. It
            // is not simply dropped from the XML.
            Assert.Equal(((int)enumEntityState.Deleted).ToString(), ((System.Xml.XmlElement)sent.SelectSingleNode("//LookupItem[@IDAttribute='2']")).GetAttribute("State"));
            Assert.Equal("COMMIT TRANSACTION", DatabaseServer.Calls.Last().Procedure);

            Assert.True(setup.DeleteCriterion());
            sent.LoadXml(DatabaseServer.CallsTo("symetro.adm_pix_CriterionSetupSave").Last()["@xml"]);
            // Deleting the criterion goes through the same save procedure, with the criterion's
            // state set to PersistedForDeleting.
            Assert.Equal(((int)enumEntityState.PersistedForDeleting).ToString(), ((System.Xml.XmlElement)sent.SelectSingleNode("//*[@TypeCode='L']")).GetAttribute("State"));
        }

        /// <summary>
        /// Builds a DataTable in the same column notation the Answer tables use, for entities
        /// populated directly without a database call.
        /// </summary>
        static System.Data.DataTable Rows(string columns, params object[][] rows)
        {
            var table = new System.Data.DataTable();
            foreach (string column in columns.Split(','))
            {
                string[] parts = column.Split(':');
                // Columns are given as "name" or "name:Type". The type must name a type in the
                // System namespace, such as Int32, DateTime, Boolean or Double. A column without a
                // type is a string.
                table.Columns.Add(parts[0], parts.Length > 1 ? System.Type.GetType("System." + parts[1]) : typeof(string));
            }
            // Each row's values must follow the column order.
            foreach (object[] row in rows) table.Rows.Add(row);
            return table;
        }

        /// <summary>
        /// An intake of two places with the policy Sibling (yes/no, weighting 10) and the tie-break
        /// Distance (a number): Bob has a sibling, Cy and Di have none but distances 1.5 and 2.
        /// </summary>
        static Answer AnswerRankedIntake(string procedure)
        {
            return DatabaseServer.Answer(procedure)
                .Table(CriterionColumns, new object[] { 41, "Sibling", "B", "T" })
                .Table(CriterionColumns, new object[] { 42, "Distance", "D", "T" })
                .Table("application_id:Int32,person_id:Int32,surname,forename,dob:DateTime,gender,application_status_id:Int32",
                    new object[] { 31, 301, "Smith", "Bob", new System.DateTime(2021, 1, 5), "M", 1 },
                    new object[] { 32, 302, "Jones", "Cy", new System.DateTime(2021, 2, 5), "M", 1 },
                    new object[] { 33, 303, "Brown", "Di", new System.DateTime(2021, 3, 5), "F", 1 })
                .Table("application_id:Int32,criterion_id:Int32,value", new object[] { 31, 41, "T" }, new object[] { 32, 42, "1.5" }, new object[] { 33, 42, "2" })
                .Table("admission_policy_id:Int32,name,active", new object[] { 4, "Standard", "T" })
                .Table("criterion_id:Int32,policy_criterion_id:Int32,priority:Int32,weighting:Int32,is_tie_break", new object[] { 41, 1, 1, 10, "F" }, new object[] { 42, 2, 1, 1, "T" })
                .Table("band_id:Int32,name", new object[] { 51, "All" })
                .Table("band_id:Int32").Table("band_id:Int32")
                .Table("id:Int32,description")
                .Table(CriterionColumns, new object[] { 41, "Sibling", "B", "T" }, new object[] { 42, "Distance", "D", "T" })
                .Table(Statuses, new object[] { 1, "Applied", "Applied", "T", 1, "Applied" }, new object[] { 2, "Offered", "Offered", "T", 2, "Offered" })
                .Table("planned_admission:Int32,total_applications:Int32", new object[] { 2, 3 });
        }

        static IntakeGroup RankedIntake()
        {
            // The intake gets policy 4 and 2 planned places straight from rows, so the ranking
            // tests need no intake procedure.
            var policies = new AdmissionsPolicyCollection(Rows("admission_policy_id:Int32,name,active", new object[] { 4, "Standard", "T" }));
            var intake = new IntakeGroup(null, null, null, new AbstractCollectionReference(policies.AsAbstractCollection));
            intake.Populate(Rows("intake_group_id:Int32,name,admission_policy_id:Int32,planned_admission_number:Int32", new object[] { 10, "Reception 2025", 4, 2 }).Rows[0]);
            return intake;
        }

        [Fact]
        public void RecordsCriteriaAnswersRanksTheIntakeAndFindsTheApplicantsOnlyATieBreakCanPart()
        {
            Server.SignIn("ADMRoutinesRecordApplicationCriteria");
            LoadCaches();
            AnswerRankedIntake("symetro.adm_pix_RecordApplicationCriteria_LoadResults");
            DatabaseServer.Answer("symetro.adm_pix_RecordApplicationCriteria_Save");
            IntakeGroup intake = RankedIntake();
            var recorder = new SYMETRO.Processes.Admissions.Statutory.RecordCriteriaResult();
            Assert.True(recorder.Load(intake));

            object cy = recorder.ProxyHost.Proxies[1];
            Assert.Equal("Jones", cy.GetType().GetProperty("Surname").GetValue(cy, null));
            // Each criterion shows up on the proxy as a "prop" property named after its criterion
            // id. Setting prop41 to "F" records that Cy has no sibling, and that single answer is
            // the only row the save sends.
            cy.GetType().GetProperty("prop41").SetValue(cy, "F", null);
            Assert.True(recorder.Changed());
            Assert.True(recorder.Save());
            Assert.Equal("<data><row application_id='32' criterion_id='41' value='F'/></data>".Replace("'", "\""),
                DatabaseServer.CallsTo("symetro.adm_pix_RecordApplicationCriteria_Save").Single()["@CriterionScoreData_XML"].Replace("'", "\"").Replace(" />", "/>"));

            var ranked = new SYMETRO.Processes.Admissions.Statutory.RankApplications().GetRankedBands(intake, recorder.Policy, recorder.Items);
            // Bob alone has a sibling, so the weighted criterion puts him first. Di and Cy both
            // have none, so only their tie-break distances (2 and 1.5) order them, and the assert
            // fixes Di ahead of Cy.
            Assert.Equal(new[] { "Bob:1:Sibling", "Di:2:Unassigned", "Cy:3:Unassigned" },
                ranked[0].Applications.Cast<SYMETRO.Entities.Admissions.Statutory.RankedApplication>().Select(a => a.ApplicationCriteriaResult.Forename + ":" + a.RankNumber + ":" + a.Group.Name));
            // The intake plans two places, so the third applicant in the band is not allocated
            // one.
            Assert.Equal(SYMETRO.Entities.Admissions.Statutory.AdmissionPlaceEnum.NotAllocated, ranked[0].Applications[2].AdmissionPlace);

            recorder.DisplayResults(true, intake);
            // After DisplayResults(true, ...) only Di and Cy remain, the two applicants whose
            // order comes from the tie-break alone.
            Assert.Equal(new[] { "Di", "Cy" }, recorder.Items.Cast<SYMETRO.Entities.Admissions.Statutory.ApplicationCriteriaResult>().Select(a => a.Forename));
        }

        [Fact]
        public void FinalisesOffersForTheIntakesPlacesAndPrintsThem()
        {
            Server.SignIn("ADMRoutinesFinaliseOffers");
            LoadCaches();
            AnswerRankedIntake("symetro.adm_pix_FinaliseOffers_Load");
            AnswerRankedIntake("symetro.adm_pix_FinaliseOffers_Save");
            var finalise = new SYMETRO.Processes.Admissions.Statutory.FinaliseOffers();
            finalise.Load(RankedIntake(), false);
            Assert.Equal(2, finalise.FinalOffer.PlannedAdmission);

            bool multipleEntryFound = false, multipleEntryPossible = false;
            finalise.UpdateStatus(ref multipleEntryFound, ref multipleEntryPossible);
            Assert.True(finalise.Save());
            var sent = new System.Xml.XmlDocument();
            sent.LoadXml(DatabaseServer.CallsTo("symetro.adm_pix_FinaliseOffers_Save").Single()["@applicationXML"]);
            // With two places, the first two in rank order (Bob rank 1, Di rank 2) go out with
            // status 2, the "Offered" row of the ranked statuses. Cy, ranked 3, keeps status 1.
            Assert.Equal(new[] { "31:2:1", "33:2:2", "32:1:3" }, sent.SelectNodes("data/row").Cast<System.Xml.XmlElement>()
                .Select(r => r.GetAttribute("application_id") + ":" + r.GetAttribute("application_status_id") + ":" + r.GetAttribute("rank")));

            finalise.PredefinedReports();
            string html = System.Text.Encoding.UTF8.GetString(new SYMETRO.XMLServices.XmlReporter().GenerateHtmlReport(finalise, finalise.PredefinedReport(0)));
            Assert.Contains("Reception 2025", html);
            Assert.Contains("Smith", html);
        }

        [Fact]
        public void EntersAslRanksAndExportsTheListAsAValidatedFileOnABackgroundThread()
        {
            Server.SignIn("ADMRoutinesASLDataEntry", "ADMRoutinesExportASL");
            LoadCaches();
            DatabaseServer.Answer("symetro.adm_pix_load_asl_structure")
                .Table("nc_year,intake_date:DateTime", new object[] { "R", new System.DateTime(2025, 9, 1) })
                .Table("policy_criterion_id:Int32,name,description,priority:Int32", new object[] { 1, "Sibling", "Has a sibling", 1 })
                .Table("band_id:Int32,description,planned_admission_number:Int32", new object[] { 51, "All", 1 })
                .Table("application_id:Int32,band_id:Int32,application_reference,surname,forename,dob:DateTime,gender,policy_criterion_id:Int32,rank:Int32",
                    new object[] { 31, 51, "ARN00000000000000031", "Smith", "Bob", new System.DateTime(2021, 1, 5), "M", 1, 1 },
                    new object[] { 32, 51, "ARN00000000000000032", "Jones", "Cy", new System.DateTime(2021, 2, 5), "F", 1, 2 });
            DatabaseServer.Answer("symetro.adm_pix_save_asl_structure");
            DatabaseServer.Answer("symetro.adm_pix_GetNextFileSerial").Table("serial:Int32", new object[] { 7 });
            var years = new AdmissionYears(Rows("id:Int32,code,description,active,year:Int32", new object[] { 1, "2025", "2025", "T", 2025 }));
            var intake = new IntakeGroup(new AbstractCollectionReference(() => years), null, null, null);
            intake.Populate(Rows("intake_group_id:Int32,name,admission_year_id:Int32", new object[] { 10, "Reception 2025", 1 }).Rows[0]);

            ASLData asl = BasicAslEntry.Instance.Load(intake);
            ((ASLEntryItem)asl.Members[1]).Rank = 3;
            BasicAslEntry.Instance.Save(asl);
            Assert.Contains("application_id=\"32\" band_id=\"51\" policy_criterion_id=\"1\" rank=\"3\"", DatabaseServer.CallsTo("symetro.adm_pix_save_asl_structure").Single()["@asl_xml"]);

            // The folder is shared across runs. CreateDirectory does nothing if it already exists,
            // and the export writes its file into it.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "h6asl");
            System.IO.Directory.CreateDirectory(folder);
            ASLExportResult result = null;
            var done = new System.Threading.ManualResetEvent(false);
            // The export runs on a background thread and reports through the callback. The event
            // lets the test wait up to 30 seconds for it, and if it never fires, result stays
            // null.
            ExportBasicAsl.Instance.Export(folder, intake, r => { result = r; done.Set(); });
            Assert.True(done.WaitOne(30000));
            Assert.Empty(result.Errors);
            string file = result.FileNames.Single();
            // The file name ends with the serial 7 that GetNextFileSerial returns, padded to three
            // digits.
            Assert.Equal("1234567_ASL_123LLLL_25007.xml", System.IO.Path.GetFileName(file));
            var written = new System.Xml.XmlDocument();
            written.Load(file);
            Assert.Equal(new[] { "Bob:1", "Cy:2" }, written.SelectNodes("ASLfile/Message/Groups/RankedGroup/Pupils/Pupil").Cast<System.Xml.XmlElement>()
                .Select(p => p["Forename"].InnerText + ":" + p["Rank"].InnerText));
        }

        [Fact]
        public void ReportsProjectedPupilNumbersForTheChosenYearGroupsAndStatuses()
        {
            Server.SignIn("ProjectedPupilNumbers");
            LoadCaches();
            DatabaseServer.Answer("symetro.adm_pix_ProjectedPupil_Lookup_Populate")
                .Table("id:Int32,code,description,active,year:Int32", new object[] { 1, "2025", "2025/26", "T", 2025 })
                .Table("id:Int32,code,description,active", new object[] { 2, "AUT", "Autumn", "T" })
                .Table("admission_year_id:Int32,year_group_id:Int32")
                .Table("id:Int32");
            DatabaseServer.Answer("symetro.adm_pix_ProjectedPupil_Numbers_Get")
                .Table("year_group_id:Int32,on_roll_at_start:Int32,on_roll_after_start:Int32,leavers_before_end:Int32,leavers_at_end:Int32,total:Int32", new object[] { 3, 28, 2, 1, 0, 29 })
                .Table("id:Int32")
                .Table("year_group_id:Int32,app_status_id:Int32,Count:Int32")
                .Table("year_group_id:Int32,app_status_id:Int32,Count:Int32", new object[] { 3, 1, 12 });
            var report = new SYMETRO.Processes.ProjectedPupilNumbers();
            report.PopulateDataLookup();
            report.SelectedAdmissionYear = (AdmissionYear)report.AdmissionYears.ItemByIndex(0);
            report.SelectedTiers = new AbstractGroups(BaseGroupTypeEnum.TIER);
            report.SelectedYearGroups = new YearGroups(Rows("ID:Int32,Code,Description,Active", new object[] { 3, "R", "Reception", "T" }));
            report.SelectedAdmissionSeasons = report.AdmissionSeasons;
            report.SelectedApplicationStatues = new ApplicationStatuses(Rows(Statuses, Applied));
            report.SelectedHouse = new House();
            // The feeder type is a House with the code "ALL". That code is what goes out as
            // @applicant_type.
            report.SelectedApplicantFeederType = new House { Code = "ALL" };

            report.LoadProjectedPupilNumbers("F", 0);
            Call load = DatabaseServer.CallsTo("symetro.adm_pix_ProjectedPupil_Numbers_Get").Single();
            // The chosen year, gender, feeder code and status-category flag go out as
            // @admission_year_id "1", @gender "F", @applicant_type "ALL" and
            // @use_application_status_category "0".
            Assert.Equal(new[] { "1", "F", "ALL", "0" }, new[] { load["@admission_year_id"], load["@gender"], load["@applicant_type"], load["@use_application_status_category"] });
            Assert.Contains("id=\"3\"", load["@year_groups_xml"]);
            // Whitespace between tags is removed so the row checks below match however the HTML is
            // indented.
            string html = System.Text.RegularExpressions.Regex.Replace(System.Text.Encoding.UTF8.GetString(
                new SYMETRO.XMLServices.XmlReporter().GenerateHtmlReport(report, report.PredefinedReport(0))), @">\s+<", "><");
            Assert.Contains("Gender: Female", html);
            // The on-roll figure 28 appears twice in the row, and so does the Applied count 12
            // below.
            Assert.Contains("<th>On roll at start of year</th><td>28</td><td>28</td>", html);
            Assert.Contains("<th>Applied</th><td>12</td><td>12</td>", html);
        }

        [Fact]
        public void LogsACommunicationByTheSignedInEmployeeAndStartsAFollowUp()
        {
            Server.SignIn("ViewCommunications", "AddCommunications");
            LoadCaches();
            DatabaseServer.Answer("symetro.symetro_pix_GetCommunicationLookups")
                .Table("id:Int32,code,description,active", new object[] { 3, "LET", "Letter", "T" })
                .Table("id:Int32,code,description,active")
                .Table("id:Int32,code,description,active", new object[] { 1, "F", "Fees", "T" }, new object[] { 2, "N", "General", "T" })
                .Table("user_is_employee:Int32", new object[] { 1 });
            DatabaseServer.Answer("symetro.symetro_pix_save_communication")
                .Table("communication_id:Int32,communication_date:DateTime,type_id:Int32,context_id:Int32,notes,person_id:Int32,surname,forename",
                    new object[] { 61, new System.DateTime(2025, 3, 3), 3, 2, "Asked about Reception places", 501, "Smith", "Ann" })
                .Table("entity_code").Table("person_id:Int32")
                .Table("communication_id:Int32,parent_id:Int32,is_top_most:Int32", new object[] { 61, null, 1 })
                .Table("document_id:Int32")
                .Table("person_id:Int32,surname,forename", new object[] { 70, "Tester", "Terry" });
            var detail = new CommunicationDetail();
            detail.New();
            // A new communication starts in the "General" context.
            Assert.Equal("General", detail.Communication.ContextAttribute.Value.Description);
            // New sets the communicator before any save, from the signed-in user who is answered
            // as an employee.
            Assert.Equal(70, detail.Communication.Communicator.PersonID);
            detail.Communication.TypeAttribute.Value = detail.GetCommunicationTypes().ItemByCode("LET");
            detail.Communication.Notes = "Asked about Reception places";
            detail.SetCommunicatee(new CommunicationPerson("Smith", "Ann", 501, "Contact"));

            Assert.True(detail.Save());
            var sent = new System.Xml.XmlDocument();
            sent.LoadXml(DatabaseServer.CallsTo("symetro.symetro_pix_save_communication").Single()["@xml"]);
            // Type 3 and context 2 are the ids of "Letter" and "General".
            Assert.Equal(new[] { "3", "2", "Asked about Reception places" }, new[] { "type_id", "context_id", "notes" }.Select(a => sent.DocumentElement.GetAttribute(a)));
            Assert.Equal("501", ((System.Xml.XmlElement)sent.SelectSingleNode("Communication/Communicatee")).GetAttribute("PersonIDAttribute"));
            Assert.Equal(61, detail.Communication.ID);
            Assert.Null(detail.ConversationRoot);
            string html = System.Text.Encoding.UTF8.GetString(new SYMETRO.XMLServices.XmlReporter().GenerateHtmlReport(detail, detail.PredefinedReport(0)));
            Assert.Contains("<td>Letter</td>", html);
            Assert.Contains("Ann Smith", html);

            // A follow-up takes the saved communication 61 as its parent and starts as a new
            // communication with a fresh id and empty notes.
            detail.CreateFollowup();
            Assert.Equal(61, detail.Communication.Parent.ID);
            Assert.NotEqual(61, detail.Communication.ID);
            Assert.True(detail.Communication.NotesAttribute.IsNull);
            Assert.Equal(enumEntityState.New, detail.Communication.State);
        }

        [Fact]
        public void BooksAVisitInASchoolRoomLeavingOutARemovedVisitorAndReportsARefusedDelete()
        {
            Server.SignIn("ADMViewVisit", "ADMAddVisit", "ADMEditVisit", "ADMDeleteVisit", "ADMViewApplications");
            LoadCaches();
            var visitDate = new System.DateTime(2025, 3, 7);
            DatabaseServer.Answer("symetro.adm_pix_visits_select_lookup_values")
                .Table("id:Int32,code,description,active", new object[] { 1, "TOUR", "School tour", "T" })
                .Table("id:Int32,code,description,active").Table("id:Int32,code,description,active")
                .Table("id:Int32,code,description,active,year:Int32", new object[] { 1, "2025", "2025", "T", 2025 });
            DatabaseServer.Answer("symetro.adm_pix_visits_select_internal_visit_locations").Table("location_id:Int32,room_id:Int32", new object[] { 5, 71 });
            DatabaseServer.Answer("symetro.sta_pix_browse_rooms").Table("room_id:Int32,code,description", new object[] { 71, "HALL", "Main hall" });
            string visitColumns = "visit_id:Int32,visit_date:DateTime,visit_type_id:Int32,location_id:Int32,description";
            DatabaseServer.Answer("symetro.adm_pix_visits_select_visits").Table(visitColumns, new object[] { 81, visitDate, 1, 5, "Open morning" });
            DatabaseServer.Answer("symetro.adm_pix_visits_select_visit")
                .Table(visitColumns, new object[] { 81, visitDate, 1, 5, "Open morning" })
                .Table("application_id:Int32,person_id:Int32,surname,forename,attended", new object[] { 31, 301, "Smith", "Bob", "F" }, new object[] { 32, 302, "Jones", "Cy", "F" })
                .Table("person_id:Int32,surname,forename", new object[] { 501, "Smith", "Ann" })
                .Table("document_id:Int32");
            DatabaseServer.Answer("symetro.adm_pix_visits_save_visit").Table("id:Int32", new object[] { 81 });
            // Error 50000 carries the server's own text. DeleteVisits wraps it with the "Unable to
            // Delete : " prefix and rolls back.
            DatabaseServer.Answer("symetro.adm_pix_visits_delete").Error(50000, "The visit has attendance recorded");
            InternalVisitLocationProcess.Instance.GetVisitLocations();
            InternalVisitProcess visits = InternalVisitProcess.Instance;

            VisitSummary open = visits.GetVisits((VisitType)visits.GetVisitTypes().ItemByCode("TOUR"), visitDate, null)[0];
            Assert.Equal("Main hall", open.LocationAttribute.Value.Description);
            // The date goes out in ISO form, and a null location goes out as an empty string.
            Assert.Equal(new[] { "1", "2025-03-07T00:00:00", "" }, new[] { "@visit_type_id", "@visit_date", "@location_id" }.Select(p => DatabaseServer.CallsTo("symetro.adm_pix_visits_select_visits").Single()[p]));
            InternalVisit visit = visits.LoadVisit(open);
            visit.ApplicantVisitors[0].AttendedAttribute.Value = true;
            // The removed visitor is left out of the save XML entirely. Only Bob is sent, with
            // attended "T".
            visit.ApplicantVisitors[1].SetDeleted();

            visits.SaveVisit(visit);
            var sent = new System.Xml.XmlDocument();
            sent.LoadXml(DatabaseServer.CallsTo("symetro.adm_pix_visits_save_visit").Single()["@visit_xml"]);
            Assert.Equal(new[] { "31:T" }, sent.SelectNodes("//ApplicantVisitor").Cast<System.Xml.XmlElement>().Select(v => v.GetAttribute("application_id") + ":" + v.GetAttribute("attended")));
            Assert.False(visit.Changed());
            Assert.StartsWith("Unable to Delete : ", visits.DeleteVisits(open).Message);
            Assert.Equal("ROLLBACK TRANSACTION", DatabaseServer.Calls.Last().Procedure);
        }

        /// <summary>
        /// Writes the content under a shared temp folder and returns its path. A file of the same
        /// name is overwritten.
        /// </summary>
        static string WriteImportFile(string name, string content)
        {
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "h6imports");
            System.IO.Directory.CreateDirectory(folder);
            string file = System.IO.Path.Combine(folder, name);
            System.IO.File.WriteAllText(file, content);
            return file;
        }

        [Fact]
        public void ImportsAnAdtFileLeavingOutAPupilWithoutADateOfBirthAndMatchesAndSavesTheRest()
        {
            Server.SignIn("ADMRoutinesImportADT");
            LoadCaches();
            DatabaseServer.Answer("symetro.adm_pix_get_import_groups")
                .Table("id:Int32,code,description,active,year:Int32", new object[] { 1, "2025", "2025", "T", 2025 })
                .Table("id:Int32,code,description,active", new object[] { 2, "AUT", "Autumn", "T" })
                .Table("ID:Int32,Code,Description,Active", new object[] { 3, "R", "Reception", "T" })
                .Table("admission_policy_id:Int32,name,active", new object[] { 4, "Standard", "T" })
                .Table(IntakeRow, new object[] { 10, "Reception 2025", 1, 2, 3, 4, 30, "T" })
                .Table("admission_group_id:Int32,intake_group_id:Int32,name", new object[] { 20, 10, "Reception A" });
            DatabaseServer.Answer("symetro.adm_pix_import_match_people")
                .Table("pkeyid:Int32,person_id:Int32,surname,forename", new object[] { 1, 901, "Smith", "Bob" })
                .Table("pkeyid:Int32,person_id:Int32,surname,forename");
            DatabaseServer.Answer("symetro.adm_pix_adt_Import")
                .Table("reference,name,item,message,severity")
                .Table("applicants_imported:Int32,applicants_updated:Int32,applicants_rejected:Int32", new object[] { 1, 0, 0 });
            string file = WriteImportFile("123LLLL_ADT_1234567_25001.xml",
                "<ADTfile><Message><Header><DocumentName>Admissions Data Transfer</DocumentName><ADTversion>18.0</ADTversion>" +
                "<SourceLEA>123</SourceLEA><DestinationLEA>123</DestinationLEA><DestinationSchool>4567</DestinationSchool>" +
                "<EntryYearGroup>R</EntryYearGroup><EntryYearAndMonth>2025-09</EntryYearAndMonth><Status>Offer</Status></Header><Pupils>" +
                "<Pupil><ApplicationReference>ARN00000000000000032</ApplicationReference><Surname>Jones</Surname><Forename>Cy</Forename><Gender>M</Gender></Pupil>" +
                "<Pupil><ApplicationReference>ARN00000000000000031</ApplicationReference><Surname>Smith</Surname><Forename>Bob</Forename><DOB>2021-01-05</DOB><Gender>M</Gender>" +
                "<Address><PAON>1</PAON><Street>High Street</Street><Town>Hill</Town><PostCode>AB1 2CD</PostCode></Address>" +
                "<Applicant><Surname>Smith</Surname><Forename>Ann</Forename><Relationship>Mother</Relationship></Applicant></Pupil>" +
                "</Pupils></Message></ADTfile>");
            var import = new ImportADTFile();
            var errors = new ImportExceptionCollection();

            Assert.True(import.Validate(file, errors));
            // Cy's pupil has no DOB. Validate records that as an import exception and still
            // returns true, and Load then keeps only Bob.
            Assert.Contains("DOB", ((ImportException)errors[0]).Message);
            Assert.True(import.Load());
            Assert.Equal("Smith", ((SYMETRO.Entities.Admissions.ImportApplication)import.ImportedApplications[0]).BasicDetails["surname"]);
            Assert.Equal(1, import.ImportedApplications.Count);
            Assert.Equal("Reception 2025", import.IntakeGroups.Cast<IntakeGroup>().Single().Description);
            Assert.True(import.FindMatchingPeople());
            Assert.Equal(901, import.Matches.Rows[0]["person_id"]);

            // The chosen admission group's id, 20, is sent as @pagID.
            Assert.True(import.Save((IIDCodeDescriptionEntity)import.IntakeGroups.Cast<IntakeGroup>().Single().AdmissionGroups[0]));
            Call save = DatabaseServer.CallsTo("symetro.adm_pix_adt_Import").Single();
            Assert.Equal("20", save["@pagID"]);
            var sent = new System.Xml.XmlDocument();
            sent.LoadXml(save["@xmlText"]);
            // Bob's address from the file arrives as an address element with a street attribute.
            Assert.Equal("High Street", ((System.Xml.XmlElement)sent.SelectSingleNode("data/applications/application[@surname='Smith']/address")).GetAttribute("street"));
            Assert.Equal(1, import.SummaryInformation.ApplicantsImported);
        }

        const string EnquiryFileHeader = "<EnquiryImport><Header><DocumentName>Enquiry Import File</DocumentName><Version>1.0</Version>" +
            "<DateTime>2025-03-01T10:00:00</DateTime><DestSchool><SchoolID>1234567</SchoolID></DestSchool></Header><EnquiryCollection>";

        [Fact]
        public void ImportsAnEnquiryFileCheckedAgainstItsSchemaAndSavesTheEnquiriesWithTheirMatches()
        {
            Server.SignIn("ADMImportEnquiries", "ADMSetupDefaults");
            LoadCaches();
            AnswerAdmissionDefaults();
            DatabaseServer.Answer("symetro.sta_pix_get_contact_lookups").Table("id:Int32");
            DatabaseServer.Answer("symetro.adm_pix_GroupsForIntake_Populate")
                .Table("id:Int32,code,description,active,year:Int32", new object[] { 1, "2025", "2025", "T", 2025 })
                .Table("id:Int32,code,description,active", new object[] { 2, "AUT", "Autumn", "T" })
                .Table("admission_policy_id:Int32,name,active")
                .Table(IntakeRow).Table("admission_group_id:Int32,intake_group_id:Int32,name")
                .Table("payment_type", new object[] { "" }).Table("payment_type", new object[] { "" });
            DatabaseServer.Answer("symetro.adm_pix_VisitTypes_Populate").Table("id:Int32,code,description,active", new object[] { 1, "TOUR", "School tour", "T" });
            DatabaseServer.Answer("symetro.adm_pix_ConcessionTypes_Populate").Table("id:Int32,code,description,active");
            DatabaseServer.Answer("symetro.adm_pix_ApplicationSubjects_Populate").Table("id:Int32");
            DatabaseServer.Answer("symetro.adm_pix_enquiry_Import_MatchingPersons")
                .Table("import_enquiry_id:Int32", new object[] { 7 })
                .Table("import_enquiry_id:Int32,import_person_id:Int32,surname,forename", new object[] { 7, 1, "Smith", "Ann" })
                .Table("import_person_id:Int32,person_id:Int32,match", new object[] { 1, 501, "T" })
                .Table("import_enquiry_id:Int32,import_person_id:Int32,surname,forename", new object[] { 7, 2, "Smith", "Bob" })
                .Table("import_person_id:Int32,person_id:Int32,match");
            DatabaseServer.Answer("symetro.adm_pix_enquiry_Import_MatchingEnquiries")
                .Table("import_enquiry_id:Int32").Table("import_enquiry_id:Int32,enquiry_id:Int32", new object[] { 7, 44 })
                .Table("import_person_id:Int32,person_id:Int32", new object[] { 2, 301 }).Table("import_person_id:Int32,person_id:Int32");
            DatabaseServer.Answer("symetro.adm_pix_enquiry_Import_Save").Table("message");
            var import = new ADMImportDetail();

            string refused = import.ValidateImportFile(WriteImportFile("refused.xml", EnquiryFileHeader +
                "<Enquiry><EnquiryID>8</EnquiryID><Enquirer><Forename>Ann</Forename></Enquirer></Enquiry></EnquiryCollection></EnquiryImport>"), ImportTypeEnum.Enquiry);
            // The refused file has an enquirer without a Surname. The message names the failing
            // enquiry by its id and the missing element.
            Assert.Contains("EnquiryID: 8", refused);
            Assert.Contains("Surname", refused);

            string file = WriteImportFile("enquiries.xml", EnquiryFileHeader +
                "<Enquiry><EnquiryID>7</EnquiryID><Enquirer><Surname>Smith</Surname><Forename>Ann</Forename></Enquirer>" +
                "<ProspectivePupilCollection><ProspectivePupil><Surname>Smith</Surname><Forename>Bob</Forename><Gender>M</Gender><ProposedYearOfEntry>2025</ProposedYearOfEntry></ProspectivePupil></ProspectivePupilCollection>" +
                "<Visits><Visit><Type>School tour</Type><Date>2025-03-07</Date><Time>10:30</Time></Visit></Visits></Enquiry></EnquiryCollection></EnquiryImport>");
            // A file that passes schema validation gives back an empty string, not null.
            Assert.Equal("", import.ValidateImportFile(file, ImportTypeEnum.Enquiry));
            Assert.True(import.ImportMatchingPersons());
            Assert.True(import.ImportMatchingEnquiries());
            // Only enquirer matches marked "T" go into the enquiry matching XML: import enquiry 7
            // against person 501.
            Assert.Equal("<EnquiryMatching><Enquiry import_enquiry_id='7' person_id='501'/></EnquiryMatching>", DatabaseServer.CallsTo("symetro.adm_pix_enquiry_Import_MatchingEnquiries").Single()["@xmlEnquiryMatching"]);

            Assert.True(import.SaveImportedEnquiries());
            Call save = DatabaseServer.CallsTo("symetro.adm_pix_enquiry_Import_Save").Single();
            // The saved XML joins the header's DateTime as import_date, the matched enquiry 44,
            // the enquirer 501 and the pupil match 2 → 301.
            Assert.Equal("<data import_date='2025-03-01T10:00:00'><enquiry import_enquiry_id='7' matched_enquiry_id='44' enquirer_person_id='501'><pupil import_person_id='2' person_id='301'/></enquiry></data>", save["@xmlEnquiries"]);
            // The full enquiry text from the file is sent alongside the matches.
            Assert.Contains("<Enquiry><EnquiryID>7</EnquiryID><Enquirer>", save["@xmlDetailedEnquiries"]);
            Assert.Equal("COMMIT TRANSACTION", DatabaseServer.Calls.Last().Procedure);
        }

        static void AnswerVisitLocations()
        {
            DatabaseServer.Answer("symetro.adm_pix_visits_select_internal_visit_locations").Table("location_id:Int32,room_id:Int32", new object[] { 5, 71 });
            DatabaseServer.Answer("symetro.sta_pix_browse_rooms").Table("room_id:Int32,code,description", new object[] { 71, "HALL", "Main hall" });
        }

        /// <summary>Smith's enquiry 5 (reference 105) for Bob, with one linked communication, as the load and the save return it.</summary>
        static void AnswerEnquiry(string procedure)
        {
            DatabaseServer.Answer(procedure)
                .Table("enquiry_id:Int32,reference:Int32,enquiry_date:DateTime,is_for_enquirer", new object[] { 5, 105, new System.DateTime(2025, 2, 1), "T" })
                .Table("id:Int32")
                .Table("udf_id:Int32")
                .Table("document_id:Int32")
                .Table("prospective_pupil_id:Int32,person_id:Int32,surname,forename,admission_year_id:Int32", new object[] { 11, 301, "Smith", "Bob", 1 })
                .Table("prospective_pupil_id:Int32,reason_id:Int32")
                .Table("communication_id:Int32,communication_date:DateTime,type,notes", new object[] { 61, new System.DateTime(2025, 2, 2), "Letter", "Prospectus sent" })
                .Table("visit_id:Int32,visit_date:DateTime,location_id:Int32")
                .Table("udf_id:Int32")
                .Table("ID:Int32,Surname,Forename", new object[] { 501, "Smith", "Ann" })
                .Table("id:Int32").Table("id:Int32").Table("id:Int32").Table("id:Int32").Table("id:Int32")
                .Table("id:Int32");
        }

        [Fact]
        public void EditsAnEnquiryAndSendsTheCommunicationsTakenOffItForDeletion()
        {
            Server.SignIn("ADMViewEnquiries", "ADMEditEnquiry");
            LoadCaches();
            DatabaseServer.Answer("symetro.sta_pix_get_udf_definitions").Table("sub_entity_code");
            AnswerVisitLocations();
            InternalVisitLocationProcess.Instance.GetVisitLocations();
            string lookup = "id:Int32,code,description,active";
            DatabaseServer.Answer("symetro.adm_pix_GetEnquiryLookups")
                .Table(lookup)
                .Table("id:Int32,code,description,active,year:Int32", new object[] { 1, "2025", "2025", "T", 2025 })
                .Table(lookup).Table("ID:Int32,Code,Description,Active").Table(lookup).Table(lookup).Table(lookup).Table(lookup).Table(lookup).Table(lookup)
                .Table(Statuses, Applied)
                .Table(lookup).Table(lookup)
                .Table("record_withdrawal_info:Boolean", new object[] { true })
                .Table("relation_type_id,relation_type_status", new object[] { "1", "0" })
                .Table("agent_relationship_type_id,agent_relationship_type_status", new object[] { "0", "0" });
            AnswerEnquiry("symetro.adm_pix_get_enquiry");
            // The enquiry save is answered with the load's tables, so the detail reads the enquiry
            // back after saving.
            AnswerEnquiry("symetro.adm_pix_save_enquiry");
            var detail = new EnquiryDetail();
            Assert.True(detail.IsRelationTypeSet);
            detail.Populate(5);
            Assert.Equal("Smith", detail.Enquiry.Enquirer.Surname);
            Assert.Equal("2025", ((ProspectivePupil)detail.Enquiry.ProspectivePupils[0]).YearAttribute.Value.Description);
            Assert.False(detail.AllProspectivePupilsAreWithdrawn());
            Assert.False(detail.Changed());

            ((CommunicationSummary)detail.Enquiry.LinkedCommunications[0]).SetDeleted();
            Assert.True(detail.Save());
            Call save = DatabaseServer.CallsTo("symetro.adm_pix_save_enquiry").Single();
            // A communication taken off the enquiry goes out in the separate
            // deleted-communications XML, not in the enquiry XML.
            Assert.Contains("communication_id=\"61\"", save["@deleted_communications_xml"]);
            Assert.Contains("105", save["@enquiry_xml"]);
            // The commit must come straight after the save call, not merely last, because other
            // calls may follow it.
            Assert.Equal("COMMIT TRANSACTION", DatabaseServer.Calls.SkipWhile(c => c.Procedure != "symetro.adm_pix_save_enquiry").ElementAt(1).Procedure);
            // After the save the communication reads back as Persisted.
            Assert.Equal(enumEntityState.Persisted, ((CommunicationSummary)detail.Enquiry.LinkedCommunications[0]).State);
        }

        static void AnswerApplication(string procedure)
        {
            DatabaseServer.Answer(procedure)
                .Table("application_id:Int32,application_reference,intake_group_id:Int32,admission_group_id:Int32,application_status_id:Int32,admission_date:DateTime,ID:Int32,Surname,Forename,LegalSurname,DOB:DateTime",
                    new object[] { 31, "ARN00000000000000031", 10, 20, 1, new System.DateTime(2025, 9, 4), 301, "Smith", "Bob", "Smith", new System.DateTime(2021, 1, 5) })
                .Table("contact_id:Int32").Table("id:Int32").Table("id:Int32")
                .Table("communication_id:Int32,communication_date:DateTime,notes", new object[] { 62, new System.DateTime(2025, 2, 2), "Offer letter" })
                .Table("visit_id:Int32");
        }

        [Fact]
        public void MaintainsAnApplicationMovingItToAnotherAdmissionGroup()
        {
            Server.SignIn("ADMViewApplications", "ADMEditApplications");
            LoadCaches();
            AnswerVisitLocations();
            InternalVisitLocationProcess.Instance.GetVisitLocations();
            string lookup = "id:Int32,code,description,active";
            DatabaseServer.Answer("symetro.adm_pix_Populate_Application_Registration_Lookups")
                .Table("id:Int32,code,description,active,year:Int32", new object[] { 1, "2025", "2025", "T", 2025 })
                .Table(lookup).Table("ID:Int32,Code,Description,Active").Table(lookup)
                .Table(Statuses, Applied)
                .Table(IntakeRow, new object[] { 10, "Reception 2025", 1, 2, 3, 4, 30, "T" })
                .Table("admission_group_id:Int32,intake_group_id:Int32,name", new object[] { 20, 10, "Reception A" }, new object[] { 21, 10, "Reception B" })
                .Table(lookup).Table("ID:Int32,Code,Description,Active").Table(lookup)
                .Table("record_withdrawal_info:Boolean", new object[] { false });
            DatabaseServer.Answer("symetro.adm_pix_GetApplicationDetail_Lookups")
                .Table(lookup).Table(lookup).Table("lookup_value_id:Int32,code,description").Table("subject_choices", new object[] { "F" });
            DatabaseServer.Answer("symetro.adm_pix_GetSelectionCriteria_Lookups")
                .Table("id:Int32,code,description").Table(CriterionColumns, new object[] { 41, "Sibling", "B", "T" });
            AnswerApplication("symetro.adm_pix_Retrieve_Application_Details");
            DatabaseServer.Answer("symetro.adm_pix_ApplicationDetail_Save")
                .Table("person_id:Int32,application_id:Int32", new object[] { 301, 31 })
                .Table("severity,message");
            var maintain = new MaintainApplication();
            // The application object has to be set before RetrieveApplication fills it.
            maintain.SetApplication(new DetailedApplication());
            Assert.True(maintain.RetrieveApplication(31));
            Assert.Equal("Sibling", maintain.AllCriteria[0].Name);
            Assert.Equal("Reception A", maintain.DetailedApplication.AppliedAdmissionGroupAttribute.Value.Description);
            Assert.False(maintain.Changed());

            maintain.DetailedApplication.AppliedAdmissionGroupAttribute.Value = maintain.GetAdmissionGroups().ItemByID(21);
            System.Data.DataTable messages;
            Assert.True(maintain.Save(false, out messages));
            Call save = DatabaseServer.CallsTo("symetro.adm_pix_ApplicationDetail_Save").Single();
            Assert.Contains("21", save["@application_xml"]);
            // Saving with false sends @issue_upn as "J".
            Assert.Equal("J", save["@issue_upn"]);
            // With no communications removed, the deleted-communications XML is an empty data
            // element.
            Assert.Equal("<data />", save["@deleted_communications_xml"]);
            // The application is retrieved again after the save, giving two retrieve calls in all.
            Assert.Equal(2, DatabaseServer.CallsTo("symetro.adm_pix_Retrieve_Application_Details").Length);
            Assert.Equal("COMMIT TRANSACTION", DatabaseServer.Calls.Last().Procedure);
        }

        [Fact]
        public void ImportsAnAtfFileWithTheApplicantsContactsAndSchoolHistory()
        {
            Server.SignIn("ADMRoutinesImportATF");
            LoadCaches();
            DatabaseServer.Answer("symetro.adm_pix_get_import_groups")
                .Table("id:Int32,code,description,active,year:Int32").Table("id:Int32,code,description,active").Table("ID:Int32,Code,Description,Active")
                .Table("admission_policy_id:Int32,name,active").Table(IntakeRow, new object[] { 10, "Year 7 2025", null, null, null, null, 30, "T" })
                .Table("admission_group_id:Int32,intake_group_id:Int32,name", new object[] { 20, 10, "Year 7 A" });
            DatabaseServer.Answer("symetro.adm_pix_atf_Import_main")
                .Table("reference,name,item,message,severity")
                .Table("applicants_imported:Int32,applicants_updated:Int32,applicants_rejected:Int32", new object[] { 0, 1, 0 });
            string file = WriteImportFile("transfer.xml",
                "<ATfile><Header><DocumentName>Common Transfer File</DocumentName><ATFversion>18.0</ATFversion>" +
                "<SourceSchool><LEA>999</LEA><Estab>1111</Estab></SourceSchool><DestSchool><LEA>123</LEA><Estab>4567</Estab></DestSchool></Header>" +
                "<ATFpupilData><Pupil><UPN>A123456789012</UPN><Surname>Smith</Surname><Forename>Bob</Forename><DOB>2014-01-05</DOB><Gender>M</Gender>" +
                "<Contacts><Contact><Surname>Smith</Surname><Forename>Ann</Forename><Relationship>PAM</Relationship>" +
                "<Phones><Phone><TelephoneType>H</TelephoneType><TelephoneNumber>01234 567890</TelephoneNumber></Phone></Phones></Contact></Contacts>" +
                "<SchoolHistory><School><LEA>999</LEA><Estab>1111</Estab><SchoolName>Hill Primary</SchoolName><EntryDate>2018-09-05</EntryDate></School></SchoolHistory>" +
                "</Pupil></ATFpupilData></ATfile>");
            var import = new ImportATFFile();
            var errors = new ImportExceptionCollection();

            Assert.True(import.Validate(file, errors));
            Assert.Empty(errors);
            Assert.True(import.Load());
            Assert.Equal("18.0", import.ImportATFHeader.ATFVersion);

            Assert.True(import.Save((IIDCodeDescriptionEntity)import.IntakeGroups.Cast<IntakeGroup>().Single().AdmissionGroups[0]));
            var sent = new System.Xml.XmlDocument();
            sent.LoadXml(DatabaseServer.CallsTo("symetro.adm_pix_atf_Import_main").Single()["@xmltext"]);
            System.Xml.XmlElement application = (System.Xml.XmlElement)sent.SelectSingleNode("data/applications/application");
            Assert.Equal("A123456789012", application.GetAttribute("upn"));
            // The school history entry sits under the application as an element carrying
            // school_name.
            Assert.Equal("Hill Primary", ((System.Xml.XmlElement)application.SelectSingleNode("*[@school_name]")).GetAttribute("school_name"));
            // The contact's phone number sits under the contact element matched by surname.
            Assert.Equal("01234 567890", ((System.Xml.XmlElement)application.SelectSingleNode("*[@surname='Smith']//*[@telephone_number]")).GetAttribute("telephone_number"));
            // The save's summary counts one updated applicant and none imported.
            Assert.Equal(1, import.SummaryInformation.ApplicantsUpdated);
        }

        [Fact]
        public void ImportsAnApplicationFileCheckedAgainstItsSchemaWithTheDefaultStatus()
        {
            SignInForApplicationImport();
            DatabaseServer.Answer("symetro.adm_pix_application_Import_MatchingPersons")
                .Table("import_application_id:Int32", new object[] { 3 })
                .Table("import_application_id:Int32,surname,forename", new object[] { 3, "Smith", "Bob" })
                .Table("import_application_id:Int32,person_id:Int32,match", new object[] { 3, 301, "T" })
                .Table("import_application_id:Int32,import_contact_id:Int32,surname,forename", new object[] { 3, 1, "Smith", "Ann" })
                .Table("import_contact_id:Int32,person_id:Int32,match");
            DatabaseServer.Answer("symetro.adm_pix_application_Import_Save").Table("message").Table("application_id:Int32");
            string header = "<ApplicationImport><Header><DocumentName>Application Import File</DocumentName><AIFVersion>1.0</AIFVersion>" +
                "<DateTime>2025-03-01T10:00:00</DateTime><DestSchool><SchoolID>1234567</SchoolID></DestSchool></Header><ApplicationCollection>";
            var import = new ADMImportDetail();

            string refused = import.ValidateImportFile(WriteImportFile("refused-applications.xml", header +
                "<Application><ApplicationID>4</ApplicationID><Surname>Jones</Surname><Forename>Cy</Forename><Gender>M</Gender></Application></ApplicationCollection></ApplicationImport>"), ImportTypeEnum.Application);
            // The refused application has no DOB, and the validation message names it.
            Assert.Contains("DOB", refused);
            string file = WriteImportFile("applications.xml", header +
                "<Application><ApplicationID>3</ApplicationID><Surname>Smith</Surname><Forename>Bob</Forename><DOB>2021-01-05</DOB><Gender>M</Gender>" +
                "<Contacts><Contact><Surname>Smith</Surname><Forename>Ann</Forename></Contact></Contacts></Application></ApplicationCollection></ApplicationImport>");
            Assert.Equal("", import.ValidateImportFile(file, ImportTypeEnum.Application));
            Assert.True(import.ImportApplicationMatchingPersons());

            Assert.True(import.SaveImportedApplications());
            Call save = DatabaseServer.CallsTo("symetro.adm_pix_application_Import_Save").Single();
            // The status id 1 on the saved data comes from the default application status in the
            // admission setup answer.
            Assert.StartsWith("<data import_date='2025-03-01T10:00:00' application_status_id='1'><application import_application_id='3' person_id='301'", save["@xmlMatchedApplications"]);
            // The full application text from the file is sent alongside the matches.
            Assert.Contains("<Application><ApplicationID>3</ApplicationID>", save["@xmlDetailedApplications"]);
        }

        [Fact]
        public void ValidatesAnApplicationFileWhereOnlySomeApplicantsHaveAPupilRef()
        {
            SignInForApplicationImport();
            string file = WriteImportFile("pupilref-applications.xml",
                "<ApplicationImport><Header><DocumentName>Application Import File</DocumentName><AIFVersion>1.0</AIFVersion>" +
                "<DateTime>2025-03-01T10:00:00</DateTime><DestSchool><SchoolID>1234567</SchoolID></DestSchool></Header><ApplicationCollection>" +
                "<Application><ApplicationID>5</ApplicationID><Surname>Brown</Surname><Forename>Eve</Forename><DOB>2021-02-05</DOB><Gender>F</Gender></Application>" +
                "<Application><ApplicationID>6</ApplicationID><Surname>Green</Surname><Forename>Tom</Forename><DOB>2021-03-05</DOB><Gender>M</Gender><PupilRef>A12</PupilRef></Application>" +
                "</ApplicationCollection></ApplicationImport>");

            // Validation accepts a file in which only one of the two applications carries a
            // PupilRef.
            Assert.Equal("", new ADMImportDetail().ValidateImportFile(file, ImportTypeEnum.Application));
        }

        /// <summary>Signs in for the application import and answers the lookups its validation loads.</summary>
        static void SignInForApplicationImport()
        {
            // Only the lookups the validation loads are answered here. Tests that also match or
            // save answer those procedures themselves.
            Server.SignIn("ADMImportApplications", "ADMSetupDefaults");
            LoadCaches();
            AnswerAdmissionDefaults();
            DatabaseServer.Answer("symetro.sta_pix_get_contact_lookups").Table("id:Int32");
            DatabaseServer.Answer("symetro.adm_pix_GroupsForIntake_Populate")
                .Table("id:Int32,code,description,active,year:Int32").Table("id:Int32,code,description,active").Table("admission_policy_id:Int32,name,active")
                .Table(IntakeRow).Table("admission_group_id:Int32,intake_group_id:Int32,name")
                .Table("payment_type", new object[] { "" }).Table("payment_type", new object[] { "" });
            DatabaseServer.Answer("symetro.adm_pix_VisitTypes_Populate").Table("id:Int32,code,description,active");
            DatabaseServer.Answer("symetro.adm_pix_ConcessionTypes_Populate").Table("id:Int32,code,description,active");
            DatabaseServer.Answer("symetro.adm_pix_ApplicationSubjects_Populate").Table("id:Int32");
        }
    }
}
