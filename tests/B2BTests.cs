/*
 * Exercises the B2B employee feed processes against scripted database answers. Each test signs in
 * with the processes it needs and registers what stored procedures return with
 * DatabaseServer.Answer. It then drives one process and checks the recorded calls, their
 * parameters and XML, and the process state afterwards. The SuspenseTables and ExportTables
 * helpers build result sets with a fixed table layout, so a load answer and the update answer that
 * follows it match. SignIn also answers the two caches the B2B processes fill when they start.
 */
using System;
using System.Linq;
using SYMETRO.Entities;
using SYMETRO.Processes;
using SYMETRO.StandIn;
using Xunit;

namespace SYMETRO.Tests
{
    public class B2BTests
    {
        /// <summary>
        /// These procedure names are both answered and looked up with CallsTo, so the answer and
        /// the assertion refer to the same call.
        /// </summary>
        const string EditSuspenseUpdate = "symetro.per_pix_EditSuspense_Update";
        const string EditAuthorisationUpdate = "symetro.per_pix_EditAuthorisation_Update";

        /// <summary>Signs in and answers the caches the B2B processes load when they start (B2B switched on).</summary>
        static void SignIn(string[] processes, params InformationDomainEnum[] domains)
        {
            Server.SignIn(processes, domains);
            // Answering enable_b2b with T is what makes P7B2BEmployeeCache.EnableB2B true, as
            // LoadsTheB2BEmployeeCache checks on its own.
            DatabaseServer.Answer("symetro.per_pix_P7B2BEmployeeCache_Populate").Table("enable_b2b", new object[] { "T" });
            Answer persons = DatabaseServer.Answer("symetro.sta_pix_lookups_maintain_PersonCache");
            // The person cache answer gets six empty single-column tables, so it loads no persons.
            for (int table = 0; table < 6; table++) persons.Table("id:Int32");
        }

        /// <summary>
        /// An employee's incoming records as the suspense load returns them: person 40 (local 500),
        /// contract 71 (local 700, ending 2024-07-31) with scale 81, contract 72 coming in new
        /// (no local record, ending 2025-03-31) with scale 82, and absence 121.
        /// </summary>
        static Answer SuspenseTables(Answer answer)
        {
            // Table 0 links suspense person 40 to local person 500 and carries rowversion v1,
            // which Update sends back as @b2b_base_person_rowversion; table 1 holds basic details
            // 41.
            answer.Table("bb_per_suspense_person_id:Int32,p7_id:Int32,rowversion,comment", new object[] { 40, 500, "v1", null })
                .Table("bb_per_suspense_basic_details_id:Int32", new object[] { 41 });
            // Empty tables at indexes 2 to 6 and 9 to 11 keep contracts at index 7, scales at 8
            // and absences at 12, thirteen tables in all.
            for (int table = 2; table < 7; table++) answer.Table("id:Int32");
            // Contract 71 has local record 700 and is Modified; contract 72 has a null p7_id and
            // is Inserted, which is why its rows in the update XML carry no p7_id attribute.
            answer.Table("bb_per_suspense_contract_id:Int32,p7_id:Int32,bb_per_queue_message_type_id:Int32,contract_end_date:DateTime",
                    new object[] { 71, 700, (int)B2BSuspenseMessageStateEnum.Modified, new DateTime(2024, 7, 31) },
                    new object[] { 72, null, (int)B2BSuspenseMessageStateEnum.Inserted, new DateTime(2025, 3, 31) })
                .Table("bb_per_suspense_contract_scale_id:Int32,bb_per_suspense_contract_id:Int32,p7_id:Int32", new object[] { 81, 71, 800 }, new object[] { 82, 72, null });
            for (int table = 9; table < 12; table++) answer.Table("id:Int32");
            // Absence 121 is the only absence and has no local id.
            return answer.Table("bb_per_suspense_absence_id:Int32", new object[] { 121 });
        }

        static EditSuspense LoadSuspense()
        {
            SignIn(new[] { "EditSuspense" }, InformationDomainEnum.domEditB2BSuspension);
            SuspenseTables(DatabaseServer.Answer("symetro.per_pix_EditSuspense_Load").When("@person_id", "500"));
            var process = new EditSuspense();
            process.Load(500);
            return process;
        }

        [Fact]
        public void LoadsTheB2BEmployeeCache()
        {
            Server.SignIn();
            DatabaseServer.Answer("symetro.per_pix_P7B2BEmployeeCache_Populate").Table("enable_b2b", new object[] { "T" });

            // Both imported namespaces hold a P7B2BEmployeeCache, so the process and the entity
            // types are written in full.
            SYMETRO.Processes.P7B2BEmployeeCache.Populate();

            Assert.True(SYMETRO.Entities.P7B2BEmployeeCache.EnableB2B);
        }

        [Fact]
        public void ChecksForAWholeFeedAndImportsIt()
        {
            Server.SignIn("ImportB2BData");
            // CheckMessage reads import_all_data_status, and the T answer is what sets
            // HasAllDataMessage.
            DatabaseServer.Answer("symetro.per_pix_ImportB2BData_CheckMessage").Table("import_all_data_status", new object[] { "T" });
            DatabaseServer.Answer("symetro.per_pix_ImportB2BData_Import");
            var import = new ImportB2BData();

            import.CheckMessage();
            import.Import();

            Assert.True(import.HasAllDataMessage);
            Assert.True(ImportB2BData.CanImportB2BData());
            // Calls before BEGIN TRANSACTION, such as sign-in and CheckMessage, are skipped, so
            // the import procedure must run alone between BEGIN and COMMIT.
            Assert.Equal(new[] { "BEGIN TRANSACTION", "symetro.per_pix_ImportB2BData_Import", "COMMIT TRANSACTION" },
                DatabaseServer.Calls.SkipWhile(c => c.Procedure != "BEGIN TRANSACTION").Select(c => c.Procedure));
        }

        [Fact]
        public void ChecksWhatWaitsAndExportsTheFeed()
        {
            Server.SignIn("ExportB2BData");
            // The three flags map in order to HasDataInSuspense, HasDataInExport and
            // HasDataInImport.
            DatabaseServer.Answer("symetro.per_pix_ExportB2BData_CheckMessage")
                .Table("has_data_in_suspense,has_data_in_export,has_data_in_import", new object[] { "T", "F", "T" });
            DatabaseServer.Answer("symetro.per_pix_ExportB2BData_Export");
            var export = new ExportB2BData();

            export.CheckMessage();
            export.Export();

            Assert.Equal(new[] { true, false, true }, new[] { export.HasDataInSuspense, export.HasDataInExport, export.HasDataInImport });
            // The export procedure must run inside a transaction.
            Assert.True(DatabaseServer.CallsTo("symetro.per_pix_ExportB2BData_Export").Single().Transaction > 0);
            Assert.True(ExportB2BData.CanExportB2BData());
            // Signing in again with no processes removes the right, so CanExportB2BData follows
            // the current sign-in.
            Server.SignIn();
            Assert.False(ExportB2BData.CanExportB2BData());
        }

        [Fact]
        public void BrowsesTheMatchedIncomingEmployees()
        {
            Server.SignIn("BrowseSuspense");
            // The answer is tied to @matched being 1, so Load(true) must pass that value to get
            // the row.
            DatabaseServer.Answer("symetro.per_pix_BrowseSuspense_Load").When("@matched", "1")
                .Table("b2b_person_id:Int32,person_id:Int32,name", new object[] { 40, 500, "Ann Smith" });
            var browse = new BrowseSuspense();

            browse.Load(true);

            Assert.Equal(500, browse.B2BEmployeeSummarys[0].PersonID);
            // The summary exposes the name column as Name and person_id as PersonID.
            Assert.Equal("Ann Smith", browse.B2BEmployeeSummarys.Cast<B2BEmployeeSummary>().Single().Name);
        }

        [Fact]
        public void BrowsesTheEmployeesWithChangesAwaitingAuthorisation()
        {
            Server.SignIn("BrowseAuthorisation");
            DatabaseServer.Answer("symetro.per_pix_BrowseAuthorisation_Load")
                .Table("b2b_person_id:Int32,person_id:Int32,name", new object[] { 50, 500, "Ann Smith" }, new object[] { 51, 501, "Bob Jones" });
            var browse = new BrowseAuthorisation();

            browse.Load();

            // Both rows come back in the order the answer gave them.
            Assert.Equal(new[] { 50, 51 }, browse.B2BEmployeeSummarys.Cast<B2BEmployeeSummary>().Select(s => s.B2BPersonID));
        }

        [Fact]
        public void AppliesTheUsersChoicesOnASuspendedEmployee()
        {
            EditSuspense process = LoadSuspense();
            B2BEmployee employee = process.B2BInEmployee;
            // Contract 71 is matched to local 700, so it takes Update; contract 72 is new, so it
            // takes Create, and so does the absence.
            employee.Contracts[0].UserActionEnum = UserActionEnum.Update;
            employee.Contracts[1].UserActionEnum = UserActionEnum.Create;
            employee.Absences[0].UserActionEnum = UserActionEnum.Create;
            employee.BasePerson.Comment = "checked";
            // Pairs incoming contract 72 with local contract 705; they go out as
            // @unmatched_b2b_contract_id and @new_contract_id.
            process.UnmatchedB2BContractID = 72;
            process.NewContractID = 705;
            // The update answer returns the same suspense tables, which the process reloads from
            // after saving.
            SuspenseTables(DatabaseServer.Answer(EditSuspenseUpdate));

            // Both contracts are actioned, so the later of their end dates, contract 72's, is the
            // one sent as @b2b_emp_end_date.
            Assert.True(process.findMaxContractEndDate());
            Assert.True(process.Update());

            Call call = DatabaseServer.CallsTo(EditSuspenseUpdate).Single();
            // @b2b_contract_state is 0 because no matched contract is rejected; compare the
            // Finished state in the next test.
            Assert.Equal(new[] { "40", "v1", "72", "705", "0", "2025-03-31T00:00:00" },
                new[] { "@b2b_person_id", "@b2b_base_person_rowversion", "@unmatched_b2b_contract_id", "@new_contract_id", "@b2b_contract_state", "@b2b_emp_end_date" }.Select(p => call[p]));
            // No base person state parameter is sent in this case.
            Assert.False(call.Parameters.ContainsKey("@b2b_base_person_state"));
            // In the contract XML, Update is written as user_action 1 and Create as 2, every row
            // has a comment attribute, and p7_id appears only when the contract has a local
            // record.
            Assert.Equal("<data><row bb_per_suspense_contract_id=\"71\" user_action=\"1\" comment=\"\" p7_id=\"700\" /><row bb_per_suspense_contract_id=\"72\" user_action=\"2\" comment=\"\" /></data>", call["@b2b_contract_xml"]);
            // The new contract's scale follows the contract in; the matched contract's unchanged scale stays.
            Assert.Equal("<data><row bb_per_suspense_contract_scale_id=\"82\" user_action=\"2\" comment=\"\" /></data>", call["@b2b_contract_scale_xml"]);
            Assert.Equal("<data><row bb_per_suspense_absence_id=\"121\" user_action=\"2\" comment=\"\" /></data>", call["@b2b_absence_xml"]);
            // True because the sign-in named EditSuspense.
            Assert.True(EditSuspense.CanUpdateSuspension());
            // Reloaded, the comment being written is kept and the contract pairing has been sent.
            Assert.Equal("checked", process.B2BInEmployee.BasePerson.Comment);
            // After the save the reloaded employee has no pending actions, so a second Update
            // refuses with the no-changes message.
            Assert.False(process.Update());
            Assert.Equal("There are no changes to save", process.B2BInEmployee.ValidationErrors[0].Message);
        }

        [Fact]
        public void RejectingAMatchedContractFinishesItAndSendsAllItsScales()
        {
            EditSuspense process = LoadSuspense();
            // Rejects matched contract 71 and creates the scale of new contract 72 directly.
            process.B2BInEmployee.Contracts[0].UserActionEnum = UserActionEnum.Deleted;
            process.B2BInEmployee.Contracts[1].B2BScales[0].UserActionEnum = UserActionEnum.Create;
            SuspenseTables(DatabaseServer.Answer(EditSuspenseUpdate));

            Assert.True(process.Update());

            Call call = DatabaseServer.CallsTo(EditSuspenseUpdate).Single();
            // Rejecting a matched contract sets @b2b_contract_state to Finished.
            Assert.Equal(((int)B2BContractState.Finished).ToString(), call["@b2b_contract_state"]);
            // Scale 81 goes out with user_action -1 and its p7_id 800 although it was not touched,
            // because its contract was rejected; scale 82 goes out as its own Create.
            Assert.Equal("<data><row bb_per_suspense_contract_scale_id=\"81\" user_action=\"-1\" comment=\"\" p7_id=\"800\" /><row bb_per_suspense_contract_scale_id=\"82\" user_action=\"2\" comment=\"\" /></data>", call["@b2b_contract_scale_xml"]);
        }

        [Fact]
        public void ABrokenBusinessRuleKeepsTheChangesAndSaysWhy()
        {
            EditSuspense process = LoadSuspense();
            process.B2BInEmployee.Absences[0].UserActionEnum = UserActionEnum.Create;
            // The update procedure fails with the business-rule error id and the text the process
            // must surface.
            DatabaseServer.Answer(EditSuspenseUpdate).Error(DatabaseBusinessRuleException.ExceptionID, "The absence overlaps another");

            Assert.False(process.Update());

            // The message reaches both ErrorMessage and the employee's first validation error.
            Assert.Equal("The absence overlaps another", process.ErrorMessage);
            Assert.Equal("The absence overlaps another", process.B2BInEmployee.ValidationErrors[0].Message);
            // The user's choice survives the failure, so the save can be retried.
            Assert.Equal(UserActionEnum.Create, process.B2BInEmployee.Absences[0].UserActionEnum);
            // The failed save ends with a rollback as the last call.
            Assert.Equal("ROLLBACK TRANSACTION", DatabaseServer.Calls.Last().Procedure);
        }

        [Fact]
        public void UpdatesTheDateOfLeavingFromTheLatestChangedContract()
        {
            EditSuspense process = LoadSuspense();
            // Only contract 71 is actioned, so the maximum end date comes from it alone.
            process.B2BInEmployee.Contracts[0].UserActionEnum = UserActionEnum.Update;
            DatabaseServer.Answer("symetro.per_pix_UpdateDateOfLeaving").Output("@update", "1");

            Assert.True(process.findMaxContractEndDate());
            Assert.False(process.UpdateDateOfLeaving());

            Call call = DatabaseServer.CallsTo("symetro.per_pix_UpdateDateOfLeaving").Single();
            // The local person id 500 is sent, not the suspense id 40, together with contract 71's
            // end date.
            Assert.Equal(new[] { "500", "2024-07-31T00:00:00" }, new[] { call["@person_id"], call["@maxenddate"] });
        }

        /// <summary>
        /// Outgoing changes of one employee: export person 50 (local 500, rowversion v2), Modified
        /// basic details 51 and address 54, and Inserted contract 57 with scale 58; empty tables
        /// keep the address at index 4, the contract at 7 and the scale at 8.
        /// </summary>
        static Answer ExportTables(Answer answer)
        {
            answer.Table("bb_per_export_person_id:Int32,p7_id:Int32,rowversion", new object[] { 50, 500, "v2" })
                .Table("bb_per_export_basic_details_id:Int32,bb_per_queue_message_type_id:Int32", new object[] { 51, (int)B2BExportMessageStateEnum.Modified });
            for (int table = 2; table < 4; table++) answer.Table("id:Int32");
            answer.Table("bb_per_export_address_id:Int32,bb_per_queue_message_type_id:Int32", new object[] { 54, (int)B2BExportMessageStateEnum.Modified });
            for (int table = 5; table < 7; table++) answer.Table("id:Int32");
            return answer.Table("bb_per_export_contract_id:Int32,bb_per_queue_message_type_id:Int32", new object[] { 57, (int)B2BExportMessageStateEnum.Inserted })
                .Table("bb_per_export_contract_scale_id:Int32,bb_per_export_contract_id:Int32,bb_per_queue_message_type_id:Int32", new object[] { 58, 57, (int)B2BExportMessageStateEnum.Inserted });
        }

        [Fact]
        public void AuthorisesAnEmployeesOutgoingChanges()
        {
            SignIn(new[] { "EditAuthorisation" }, InformationDomainEnum.Authority);
            ExportTables(DatabaseServer.Answer("symetro.per_pix_EditAuthorisation_Load").When("@person_id", "500"));
            var process = new EditAuthorisation();
            process.Load(500);

            // Nothing is chosen yet, so Update refuses before any update call.
            Assert.False(process.Update());
            Assert.Equal("There are no changes to save", process.B2BOutEmployee.ValidationErrors[0].Message);

            // Authorises the basic details and the contract, and only comments the address, which
            // leaves it held.
            process.B2BOutEmployee.BasicDetails.UserActionEnum = UserActionEnum.Update;
            process.B2BOutEmployee.Contracts[0].UserActionEnum = UserActionEnum.Update;
            process.B2BOutEmployee.Addresss[0].Comment = "wait for the new lease";
            ExportTables(DatabaseServer.Answer(EditAuthorisationUpdate));
            Assert.True(process.Update());

            Call call = DatabaseServer.CallsTo(EditAuthorisationUpdate).Single();
            // @b2b_basic_details_issend is 1 for the authorised basic details, and no issend
            // parameter is sent for the base person.
            Assert.Equal(new[] { "50", "v2", "1" }, new[] { call["@b2b_person_id"], call["@b2b_base_person_rowversion"], call["@b2b_basic_details_issend"] });
            Assert.False(call.Parameters.ContainsKey("@b2b_base_person_issend"));
            // The authorised contract's row carries message type 1.
            Assert.Equal("<data><row bb_per_export_contract_id=\"57\" bb_per_queue_message_type_id=\"1\" comment=\"\" /></data>", call["@b2b_contract_xml"]);
            // The scale goes with its authorised contract; the address stays held, with its comment.
            Assert.Equal("<data><row bb_per_export_contract_scale_id=\"58\" bb_per_queue_message_type_id=\"1\" comment=\"\" /></data>", call["@b2b_contract_scale_xml"]);
            // The held address is sent with message type 0 and keeps its comment.
            Assert.Equal("<data><row bb_per_export_address_id=\"54\" bb_per_queue_message_type_id=\"0\" comment=\"wait for the new lease\" /></data>", call["@b2b_address_xml"]);
            // With no absences the absence parameter is an empty string, not an empty data
            // element.
            Assert.Equal("", call["@b2b_absence_xml"]);
            Assert.True(EditAuthorisation.CanUpdateAuthenticatedData());
        }

        [Fact]
        public void MatchesAnIncomingEmployeeToALocalOne()
        {
            SignIn(new string[0]);
            // The possible-matches answer sets output @unmatch_status_id to Error, returns one
            // local candidate with external id E500, and the incoming person's processing data.
            DatabaseServer.Answer("symetro.per_pix_MatchB2BEmployee_LoadPossibleMatches").When("@bb_per_suspense_person_id", "40")
                .Output("@unmatch_status_id", (int)B2BSuspenseMessageStateEnum.Error)
                .Table("p7_id:Int32,external_id,description", new object[] { 500, "E500", "Ann Smith" })
                .Table("bb_per_suspense_person_id:Int32,legal_surname", new object[] { 40, "Smith" });
            DatabaseServer.Answer("symetro.per_pix_MatchB2BEmployee_UpdateEmployee");
            DatabaseServer.Answer("symetro.per_pix_MatchB2BEmployee_CreateEmployee").Error(DatabaseBusinessRuleException.ExceptionID, "The employee has no contract");
            var match = new MatchB2BEmployee();
            B2BSuspenseMessageStateEnum state = B2BSuspenseMessageStateEnum.Original;

            // The state passed by ref is overwritten from the output parameter: Original goes in,
            // Error comes out.
            match.LoadPossibleMatches(40, ref state);
            Assert.Equal(B2BSuspenseMessageStateEnum.Error, state);
            Assert.Equal("Smith", match.B2BBasePerson.ProcessingData.LegalSurnameAttribute.Value);
            PossibleMatch candidate = match.PossibleMatches[0];
            // Matching by external id with the flag true sends @check_invalid_data as 1.
            Assert.True(match.UpdateEmployee(40, candidate.ExternalId, true));
            // CreateEmployee returns false on the business-rule error and keeps its text in
            // ErrorMessage.
            Assert.False(match.CreateEmployee(40));

            Call call = DatabaseServer.CallsTo("symetro.per_pix_MatchB2BEmployee_UpdateEmployee").Single();
            Assert.Equal(new[] { "40", "E500", "1" }, new[] { call["@bb_per_suspense_person_id"], call["@matched_external_person_id"], call["@check_invalid_data"] });
            // By the end the loaded incoming person has been cleared.
            Assert.Null(match.B2BBasePerson);
            Assert.Equal("The employee has no contract", match.ErrorMessage);
        }

        [Fact]
        public void MatchesIncomingSubRecordsToLocalOnes()
        {
            SignIn(new string[0]);
            // Two candidate scales are answered for suspense scale 82.
            DatabaseServer.Answer("symetro.per_pix_MatchB2BScale_LoadPossibleMatches").When("@bb_per_suspense_contract_scale_id", "82")
                .Table("p7_id:Int32,description", new object[] { 800, "MPS point 3" }, new object[] { 801, "MPS point 4" });
            DatabaseServer.Answer("symetro.per_pix_MatchB2BScale_Match");
            // The suspense screen the matches are made from registers the B2B business-rule error.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseBusinessRuleException));
            // This answer makes the contract candidate load fail with a business-rule error.
            DatabaseServer.Answer("symetro.per_pix_MatchB2BContract_LoadPossibleMatches").Error(DatabaseBusinessRuleException.ExceptionID, "Timeout");
            var scales = new MatchB2BScale();

            scales.LoadPossibleMatches(82);
            // Matches against the second candidate, so @scale_id is 801.
            scales.Match(82, scales.PossibleMatches[1].ID);
            // This load does not throw; the error is reported once as a server message starting
            // with US_WARNING.
            new MatchB2BContract().LoadPossibleMatches(72);

            Assert.Equal(new[] { "MPS point 3", "MPS point 4" }, scales.PossibleMatches.Cast<PossibleMatch>().Select(m => m.Description));
            Call call = DatabaseServer.CallsTo("symetro.per_pix_MatchB2BScale_Match").Single();
            Assert.Equal(new[] { "82", "801" }, new[] { call["@bb_per_suspense_contract_scale_id"], call["@scale_id"] });
            // The match runs inside a transaction.
            Assert.True(call.Transaction > 0);
            Assert.Single(Server.Messages, m => m.StartsWith("US_WARNING: "));
        }

        [Fact]
        public void ChangesTheRuleAKindOfRecordIsProcessedBy()
        {
            SignIn(new[] { "B2BProcessRule" }, InformationDomainEnum.INSTITUTION);
            // Both entities start on rule 10 (AUTO); the second table lists the selectable rules
            // 10 and 11.
            Answer rules = DatabaseServer.Answer("symetro.per_pix_B2BProcessRule_Load")
                .Table("bb_per_entity_id:Int32,description,processing_rule_id:Int32", new object[] { 1, "Contract", 10 }, new object[] { 2, "Address", 10 })
                .Table("processing_rule_id:Int32,code,description", new object[] { 10, "AUTO", "Automatic" }, new object[] { 11, "MAN", "Manual" });
            // The update answer repeats both load tables so the reload after saving sees the same
            // rows.
            DatabaseServer.Answer("symetro.per_pix_B2BProcessRule_Update").Table(rules.Tables()[0]).Table(rules.Tables()[1]);
            var process = new B2BProcessRule();
            process.Load();

            // Nothing has changed yet, so Save refuses with the no-changes message.
            Assert.False(process.Save());
            Assert.Equal("There are no changes to save", process.B2BEntitys.ValidationErrors[0].Message);
            EntityAttribute address = process.B2BEntitys[1].ProcessingRuleAttribute;
            // Picks the MAN rule by its code from the attribute's valid values, so the saved id is
            // 11.
            address.Value = address.ValidValues().ItemByCode("MAN");
            Assert.True(process.Save());

            // Only the changed entity 2 is written to @B2BEntitysXML.
            Assert.Equal("<data><row bb_per_entity_id=\"2\" processing_rule_id=\"11\" /></data>",
                DatabaseServer.CallsTo("symetro.per_pix_B2BProcessRule_Update").Single()["@B2BEntitysXML"]);
            Assert.True(B2BProcessRule.CanUpdateProcessRule());
        }

        [Fact]
        public void FindsTheEmployeesNearestHomeAddresses()
        {
            SignIn(new string[0]);
            Answer lookups = DatabaseServer.Answer("symetro.sta_pix_Lookups_MaintainCache_705");
            // The lookups cache answer holds 38 empty tables.
            for (int table = 0; table < 38; table++) lookups.Table("id:Int32");
            // Two addresses come back, one of type H and one of type W, plus an empty residence
            // table.
            DatabaseServer.Answer("symetro.per_pix_FindMatchedAddress_LoadNearestAddresses").When("@person_id", "500")
                .Table("address_id:Int32,address_type,house_number,street_description", new object[] { 1, "H", "3", "High Street" }, new object[] { 2, "W", "10", "Mill Lane" })
                .Table("address_id:Int32,residence_id:Int32");

            PersonAddressCollection found = new FindMatchedAddress().LoadNearestAddresses(500);

            // Only the type H row is returned.
            Assert.Equal("High Street", found.Cast<PersonAddress>().Single().Street);
        }
    }
}
