/*
 * Exercises the service-term and superannuation processes against DatabaseServer. Each test signs
 * in, sets the tables that named procedures will return, drives a browse or edit process, and then
 * inspects the recorded calls and their parameters. The assertions pin down how search patterns
 * become SQL wildcards, how only changed child records are written into XML parameters with a
 * status letter, how database errors reach both the status messages and the entity's validation
 * errors, and how saving marks ServiceTermCache as changed. Answers are always set before the call
 * that reads them, because Server.SignIn resets DatabaseServer.
 */
using System;
using System.Linq;
using SYMETRO.Entities;
using SYMETRO.Processes;
using SYMETRO.StandIn;
using Xunit;

namespace SYMETRO.Tests
{
    public class ServiceTermTests
    {
        /// <summary>
        /// The tests look up recorded calls by these exact procedure names, so each name must match
        /// what the processes call.
        /// </summary>
        const string LoadTerm = "symetro.per_pix_EditServiceTerm_LoadServiceTerm";
        const string UpdateTerm = "symetro.per_pix_EditServiceTerm_UpdateServiceTerm";
        const string CachePopulate = "symetro.per_pix_ServiceTermCache_Populate";

        // EditServiceTerm works its rights out once per run, so every test signs in with all of them.
        static void SignIn()
        {
            // Every SERVICE_TERM_SAVE domain is granted with can_update T, so a save of any kind
            // of award, range or history passes the rights check.
            Server.SignIn(new[] { "EditServiceTerm", "ManageServiceTerm", "EditSuperannuation", "ManageSuperannuation" },
                InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY, InformationDomainEnum.SERVICE_TERM_SAVE_ALLOWANCE_AWARD,
                InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD, InformationDomainEnum.SERVICE_TERM_SAVE_SINGLE_SPINE_AWARD,
                InformationDomainEnum.SERVICE_TERM_SAVE_SALARY_RANGE_AWARD, InformationDomainEnum.SERVICE_TERM_SAVE_SALARY_RANGE_TYPE,
                InformationDomainEnum.Superannuation);
            // The cache population procedure returns four tables in order: service terms, posts,
            // superannuation schemes and financial subgroups. The same answer serves every
            // repopulation, including the one after a save.
            DatabaseServer.Answer(CachePopulate)
                .Table("service_term_id:Int32,code,description,rowversion", new object[] { 5, "TEACH", "Teachers", "0x01" })
                .Table("post_id:Int32,reference,description")
                .Table("superannuation_id:Int32,code,description", new object[] { 3, "TPS", "Teachers' Pension" })
                .Table("financial_subgroup_id:Int32,code,description");
        }

        // The term as the load (and update) procedure returns it: term, posts, scales (A1, and
        // range type R1), scale awards, single spine awards, allowances, allowance awards,
        // superannuation schemes, financial subgroups, salary range awards.
        static Answer AnswerTerm(string procedure, double awardAmount)
        {
            // The load and the update procedures are answered with identical tables, so after a
            // save the term can be rebuilt from the update's result. The awardAmount parameter
            // lets the update answer carry the amount just saved.
            return DatabaseServer.Answer(procedure)
                .Table("service_term_id:Int32,code,description,single_pay_spine,minimum_point:Int32,maximum_point:Int32,salaried,increment_month:Int32,by_salary_range,salary_range_effective_date:DateTime,rowversion",
                    new object[] { 5, "TEACH", "Teachers", "F", 1, 9, "T", 9, "T", new DateTime(2024, 9, 1), "0x01" })
                .Table("post_id:Int32,reference,description", new object[] { 40, "HT", "Head" })
                .Table("scale_id:Int32,code,description,minimum_point:Int32,maximum_point:Int32,hidden,range_type",
                    new object[] { 11, "A1", "Main", 1, 6, "F", "F" }, new object[] { 12, "R1", "Range", 0, 0, "F", "T" })
                .Table("award_id:Int32,scale_id:Int32,scale_code,award_date:DateTime,scale_point:Int32,scale_amount:Double",
                    new object[] { 100, 11, "A1", new DateTime(2024, 9, 1), 1, awardAmount })
                .Table("award_id:Int32,scale_id:Int32,award_date:DateTime,scale_point:Int32,scale_amount:Double")
                .Table("allowance_id:Int32,code,description,hidden")
                .Table("allowance_award_id:Int32,allowance_id:Int32,award_date:DateTime,amount:Double")
                .Table("superannuation_id:Int32,code,description", new object[] { 3, "TPS", "Teachers' Pension" })
                .Table("financial_subgroup_id:Int32,code,description")
                .Table("award_id:Int32,scale_id:Int32,scale_code,award_date:DateTime,minimum_amount:Double,maximum_amount:Double",
                    new object[] { 200, 12, "R1", new DateTime(2024, 1, 1), 20000.0, 30000.0 });
        }

        [Fact]
        public void SearchesServiceTermsByCodeAndDescriptionPrefixes()
        {
            SignIn();
            DatabaseServer.Answer("symetro.per_pix_BrowseServiceTerm_Load")
                .Table("service_term_id:Int32,code,description", new object[] { 5, "TEACH", "Teachers" }, new object[] { 6, "TA", "Teaching assistants" });

            var browse = new BrowseServiceTerm();
            // The code filter T* is sent as T%%, and the empty description is sent as a lone %, as
            // the call assertions show.
            browse.Load("T*", "");

            // Both rows come back in the order the procedure returned them, with no filtering in
            // the process; TA also starts with T.
            Assert.Equal(new[] { "TEACH", "TA" }, browse.ServiceTerms.Cast<ServiceTermSummary>().Select(t => t.Code));
            // Single() also proves that the browse calls the procedure exactly once.
            Call call = DatabaseServer.CallsTo("symetro.per_pix_BrowseServiceTerm_Load").Single();
            Assert.Equal("T%%", call["@code"]);
            Assert.Equal("%", call["@description"]);
        }

        [Fact]
        public void SavesAnEditedServiceTermSendingOnlyItsChangedRecords()
        {
            SignIn();
            // Loading records the term as unchanged, so a save with nothing edited is refused
            // before any update call is made.
            AnswerTerm(LoadTerm, 25000.0);
            var edit = new EditServiceTerm();
            edit.Load(5);

            Assert.False(edit.Save());
            Assert.Equal("There are no changes to save", edit.ServiceTerm.ValidationErrors[0].Message);
            Assert.Empty(DatabaseServer.CallsTo(UpdateTerm));

            Scale scale = edit.ServiceTerm.Scales.Single();
            // Three different changes are made: the amount of an existing award, a new post, and
            // the code in lower case.
            scale.Awards.Single().ScaleAmount = 26000;
            var post = new Post();
            post.PostReference = "DHT";
            post.Description = "Deputy";
            edit.ServiceTerm.Posts.Add(post);
            edit.ServiceTerm.CodeAttribute.Value = "teach";
            // The update answer is set before Save because the term is reloaded from the update's
            // result. It carries 26000 so that the reloaded award matches the edit.
            AnswerTerm(UpdateTerm, 26000.0);

            Assert.True(edit.Save());
            Call update = DatabaseServer.CallsTo(UpdateTerm).Single();
            // The lower-case code teach is sent upper-cased, and @state U marks an update of an
            // existing term.
            Assert.Equal("TEACH", update["@code"]);
            Assert.Equal("U", update["@state"]);
            Assert.Equal("0", update["@jan_pattern"]);
            // Only the modified award is sent, with all its columns and status U.
            Assert.Equal("<data><row award_id=\"100\" scale_id=\"11\" scale_code=\"A1\" award_date=\"2024-09-01T00:00:00\" scale_point=\"1\" scale_amount=\"26000\" status=\"U\" /></data>", update["@scale_awards_XML"]);
            // The scales did not change, so their parameter is an empty <data /> element rather
            // than being left out.
            Assert.Equal("<data />", update["@scales_XML"]);
            // The new post is sent with post_id 0, post_category_id 0 and status I.
            Assert.Equal("<data><row post_id=\"0\" reference=\"DHT\" description=\"Deputy\" post_category_id=\"0\" status=\"I\" /></data>", update["@posts_XML"]);
            // The login timestamp parameter starts with an element named after the signed-in
            // login.
            Assert.StartsWith("<tester ", update["@login_datetime"]);
            // After a successful save the term is back to UNCHANGED and holds the amount from the
            // update answer.
            Assert.Equal(ServiceTermStateEnum.UNCHANGED, edit.ServiceTerm.State);
            Assert.Equal(26000, edit.ServiceTerm.Scales.Single().Awards.Single().ScaleAmount);
            // the cache is reloaded after the save, as its scales may have changed
            Assert.True(DatabaseServer.CallsTo(CachePopulate).Length >= 1);
            // DataChanged is cleared again once the cache has been repopulated.
            Assert.False(SYMETRO.Entities.ServiceTermCache.DataChanged);
        }

        [Fact]
        public void AConcurrentChangeIsReportedAndLeavesTheTermToSaveAgain()
        {
            SignIn();
            AnswerTerm(LoadTerm, 25000.0);
            var edit = new EditServiceTerm();
            edit.Load(5);
            edit.ServiceTerm.DescriptionAttribute.Value = "Teaching staff";
            // The update is answered with the concurrency exception's ID, so the save fails in the
            // database rather than in validation.
            DatabaseServer.Answer(UpdateTerm).Error(DatabaseExceptionConcurrenceUpdateServiceTerm.ExceptionID, "The service term was changed by another user.");

            Assert.False(edit.Save());
            // The same message reaches the status list, prefixed with the PROCESSFAILURE type, and
            // the term's first validation error.
            Assert.Equal("PROCESSFAILURE: The service term was changed by another user.", Server.Messages.Single());
            Assert.Equal("The service term was changed by another user.", edit.ServiceTerm.ValidationErrors[0].Message);
            // The term stays MODIFIED so it can be saved again, and the last recorded call is a
            // rollback.
            Assert.Equal(ServiceTermStateEnum.MODIFIED, edit.ServiceTerm.State);
            Assert.Equal("ROLLBACK TRANSACTION", DatabaseServer.Calls.Last().Procedure);
        }

        [Fact]
        public void AScaleMayChangeOnlyWhenTheCheckReturnsNoContracts()
        {
            SignIn();
            var edit = new EditServiceTerm();
            // No Load is needed here, because the checks take the scale directly and send its ID
            // and new point range.
            var scale = new Scale { ID = 11, MinPoint = 2, MaxPoint = 5 };
            // An empty contract table means no contract blocks the change. The single row for
            // contract 900 blocks the delete.
            DatabaseServer.Answer("symetro.per_pix_EditServiceTerm_CheckPayScaleValidity").Table("contract_id:Int32");
            DatabaseServer.Answer("symetro.per_pix_EditServiceTerm_CheckPayScaleDelete").Table("contract_id:Int32", new object[] { 900 });

            Assert.True(edit.CheckPayScaleValidity(scale));
            Assert.False(edit.CheckPayScaleDelete(scale));
            // A null subgroup gives false without calling the database, as the empty call list
            // below confirms.
            Assert.False(edit.CheckFinancialSubGroupDelete(null));
            Call check = DatabaseServer.CallsTo("symetro.per_pix_EditServiceTerm_CheckPayScaleValidity").Single();
            // The recorded parameters are compared as text, so the points 2 and 5 arrive as "2"
            // and "5".
            Assert.Equal("2", check["@new_min_point"]);
            Assert.Equal("5", check["@new_max_point"]);
            Assert.Empty(DatabaseServer.CallsTo("symetro.per_pix_EditServiceTerm_CheckFinancialSubGroupDelete"));
        }

        [Fact]
        public void ListsTheActiveScalesWhoseContractsFallOutsideTheirSalaryRange()
        {
            SignIn();
            AnswerTerm(LoadTerm, 25000.0);
            var edit = new EditServiceTerm();
            edit.Load(5);
            // Mapping scale A1 to the range code R1 ties it to the salary range award in
            // AnswerTerm, which runs from 20000 to 30000.
            edit.ServiceTerm.Scales.Single().MappedRangeCode = "R1";
            // Contracts on scale 11 run from 21000 to 31000. The maximum of 31000 exceeds the
            // range's 30000, so A1 is reported as outside the range.
            DatabaseServer.Answer("symetro.per_pix_ServiceTerm_OpenContractDetails_Get")
                .Table("scale_id:Int32,min_scale_amount:Double,max_scale_amount:Double", new object[] { 11, 21000.0, 31000.0 });

            edit.PopulateOpenContractDetails(5, new DateTime(2024, 10, 1));

            Assert.True(edit.IsActiveScalesExists());
            Assert.Equal(1, edit.GetCountofActiveScales());
            // The code comes back with a leading space, giving " A1".
            Assert.Equal(" A1", edit.GetsScalePointsThatFallOutsideSalaryRange());
            // The effective date is sent in ISO form with a midnight time.
            Assert.Equal("2024-10-01T00:00:00", DatabaseServer.CallsTo("symetro.per_pix_ServiceTerm_OpenContractDetails_Get").Single()["@effective_date"]);
        }

        [Fact]
        public void SearchesSuperannuationSchemesWithTheirValues()
        {
            SignIn();
            DatabaseServer.Answer("symetro.per_pix_BrowseSuperannuation_Load")
                .Table("superannuation_id:Int32,code,description", new object[] { 3, "TPS", "Teachers' Pension" });
            // Search returns the schemes in one table and their dated values in a second table,
            // linked by superannuation_id.
            DatabaseServer.Answer("symetro.per_pix_BrowseSuperannuation_Search")
                .Table("superannuation_id:Int32,code,description", new object[] { 3, "TPS", "Teachers' Pension" }, new object[] { 4, "LGPS", "Local Government" })
                .Table("superannuation_value_id:Int32,superannuation_id:Int32,application_date:DateTime,value:Double",
                    new object[] { 31, 3, new DateTime(2024, 4, 1), 23.6 }, new object[] { 41, 4, new DateTime(2024, 4, 1), 19.1 }, new object[] { 42, 4, new DateTime(2025, 4, 1), 19.5 });

            var browse = new BrowseSuperannuation();
            browse.Load("T", "*");
            browse.Search("", "");

            Assert.Equal("TPS", ((SuperannuationSummary)browse.Superannuations.Item(0)).Code);
            // The "*" description given to Load is sent as %%.
            Assert.Equal("%%", DatabaseServer.CallsTo("symetro.per_pix_BrowseSuperannuation_Load").Single()["@description"]);
            // Values are grouped under their scheme: TPS gets one and LGPS gets two. The last LGPS
            // value is the 2025 rate of 19.5.
            Assert.Equal(new[] { 1, 2 }, browse.ServiceTermSuperannuations.Select(s => s.SuperannuationValues.Count));
            Assert.Equal(19.5, browse.ServiceTermSuperannuations.Last().SuperannuationValues.Last().TheValue);
        }

        [Fact]
        public void CreatesASuperannuationSchemeAndMarksTheServiceTermListsChanged()
        {
            SignIn();
            var edit = new EditSuperannuation();
            edit.CreateSuperannuation();
            edit.Superannuation.Code = "NEST";
            edit.Superannuation.Description = "Workplace pension";
            var value = new SuperannuationValue { ApplicationDate = new DateTime(2025, 4, 1), TheValue = 5 };
            edit.Superannuation.SuperannuationValues.Add(value);
            // A value that is already Deleted when created is never sent, so the insert XML holds
            // only the 2025-04-01 row.
            var dropped = new SuperannuationValue { ApplicationDate = new DateTime(2025, 5, 1), TheValue = 6, State = ServiceTermStateEnum.Deleted };
            edit.Superannuation.SuperannuationValues.Add(dropped);
            // DataChanged is cleared first, so the later assertion shows that the save set it.
            SYMETRO.Entities.ServiceTermCache.DataChanged = false;
            // The insert answer returns the new ID 8 and the stored value row. The scheme takes
            // its ID from this answer and afterwards reports no changes.
            DatabaseServer.Answer("symetro.per_pix_EditSuperannuation_Insert")
                .Table("superannuation_id:Int32,superannuation_code,superannuation_description,imported", new object[] { 8, "NEST", "Workplace pension", "F" })
                .Table("superannuation_value_id:Int32,superannuation_id:Int32,application_date:DateTime,value:Double", new object[] { 81, 8, new DateTime(2025, 4, 1), 5.0 });

            Assert.True(edit.Save());
            Call insert = DatabaseServer.CallsTo("symetro.per_pix_EditSuperannuation_Insert").Single();
            Assert.Equal("NEST", insert["@superannuation_code"]);
            // A new value row carries zero IDs, an empty code and status I, while the scheme's own
            // code goes in a separate parameter.
            Assert.Equal("<data><row superannuation_value_id=\"0\" superannuation_id=\"0\" superannuation_code=\"\" application_date=\"2025-04-01T00:00:00\" value=\"5\" imported=\"0\" status=\"I\" /></data>", insert["@xml_superannuation_value"]);
            Assert.Equal(8, edit.Superannuation.ID);
            Assert.False(edit.Superannuation.Changed());
            Assert.True(SYMETRO.Entities.ServiceTermCache.DataChanged);

            // editing the saved scheme marks the lists changed too
            SYMETRO.Entities.ServiceTermCache.DataChanged = false;
            edit.Superannuation.Description = "Workplace pension scheme";
            // The scheme now has ID 8, so this second save calls the Update procedure instead of
            // Insert and needs its own answer.
            DatabaseServer.Answer("symetro.per_pix_EditSuperannuation_Update")
                .Table("superannuation_id:Int32,superannuation_code,superannuation_description,imported", new object[] { 8, "NEST", "Workplace pension scheme", "F" })
                .Table("superannuation_value_id:Int32,superannuation_id:Int32,application_date:DateTime,value:Double");
            Assert.True(edit.Save());
            Assert.True(SYMETRO.Entities.ServiceTermCache.DataChanged);
        }

        [Fact]
        public void SchemesAreCreatedOnlyWithTheManageRightAndUpdateErrorsAreReported()
        {
            // Only EditSuperannuation is granted, without ManageSuperannuation, so creating a
            // scheme is denied while editing one is allowed.
            Server.SignIn(new[] { "EditSuperannuation" }, InformationDomainEnum.Superannuation);
            var edit = new EditSuperannuation();
            edit.CreateSuperannuation();
            edit.Superannuation.Code = "NEST";
            edit.Superannuation.Description = "Workplace pension";

            Assert.False(EditSuperannuation.CanCreateSuperannuation());
            Assert.True(EditSuperannuation.CanEditSuperannuation());
            // Saving the new scheme fails on the rights check before any insert call is made.
            Assert.False(edit.Save());
            Assert.Empty(DatabaseServer.CallsTo("symetro.per_pix_EditSuperannuation_Insert"));

            DatabaseServer.Answer("symetro.per_pix_EditSuperannuation_Load")
                .Table("superannuation_id:Int32,superannuation_code,superannuation_description,rowversion", new object[] { 3, "TPS", "Teachers' Pension", "0x07" })
                .Table("superannuation_value_id:Int32,superannuation_id:Int32,application_date:DateTime,value:Double", new object[] { 31, 3, new DateTime(2024, 4, 1), 23.6 });
            edit.Load(3);
            // Marking the loaded value Removed makes the update send only its ID, with status D.
            edit.Superannuation.SuperannuationValues.Single().State = ServiceTermStateEnum.Removed;
            // The update fails with the update exception's ID. The message is shown as a Warning
            // and stored in ValidationErrorsAll.
            DatabaseServer.Answer("symetro.per_pix_EditSuperannuation_Update").Error(DatabaseExceptionUpdateSuperannuation.ExceptionID, "The scheme is in use.");

            Assert.False(edit.Save());
            Call update = DatabaseServer.CallsTo("symetro.per_pix_EditSuperannuation_Update").Single();
            // The rowversion returned by the load is sent back with the update.
            Assert.Equal("0x07", update["@rowversion"]);
            Assert.Equal("<data><row superannuation_value_id=\"31\" status=\"D\" /></data>", update["@xml_superannuation_value"]);
            Assert.Equal("Warning: The scheme is in use.", Server.Messages.Single());
            Assert.Equal("The scheme is in use.", edit.Superannuation.ValidationErrorsAll[0].Message);
        }
    }
}
