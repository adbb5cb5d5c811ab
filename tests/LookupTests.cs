/*
 * Drives the lookup-type browser and detail processes, the lookup cache, the medical event
 * editors, the ethnic-code configuration and the export and import of lookups against queued
 * database answers. It then checks both the process results and the parameters recorded for each
 * call. Tests sign in with the processes they drive, and AReadOnlyUserDeletesNothing shows that
 * without that permission Delete makes no call. LoadMaintenanceCache queues the areas and modes
 * that summaries and types resolve their area and mode ids against. Saves run inside transactions,
 * and the recorded BEGIN, COMMIT and ROLLBACK calls show how a failure unwinds.
 */
using System.Linq;
using SYMETRO.Entities;
using SYMETRO.Processes;
using SYMETRO.StandIn;
using Xunit;

namespace SYMETRO.Tests
{
    public class LookupTests
    {
        const string Browse = "symetro.sta_pix_LookupTypeBrowser_Browse";
        const string Delete = "symetro.sta_pix_LookupTypeBrowser_Delete";

        static void LoadMaintenanceCache()
        {
            // Invalidating first makes the next use read the freshly queued areas and modes
            // instead of a cache left over from an earlier test.
            SYMETRO.Entities.LookupMaintenanceCache.Invalidate();
            DatabaseServer.Answer("symetro.sta_pix_LookupMaintenanceCache_Populate")
                .Table("lookup_area_id:Int32,code,description", new object[] { 1, "STUD", "Student" }, new object[] { 2, "STAFF", "Staff" })
                .Table("lookup_mode_id:Int32,code,description", new object[] { 1, "STD", "Standard" }, new object[] { 2, "SYS", "System" }, new object[] { 3, "STATFIX", "Statutory fixed" });
        }

        [Fact]
        public void BrowsesLookupTypesWithTheUsersWildcardsTurnedIntoTheServers()
        {
            Server.SignIn("LookupTypeBrowser");
            LoadMaintenanceCache();
            // The browse answer carries two tables, true types and then group types, and both
            // kinds end up in one summary list in that order.
            DatabaseServer.Answer(Browse)
                .Table("lookup_true_type_id:Int32,lookup_area_id:Int32,lookup_mode_id:Int32,code,description,used", new object[] { 11, 1, 1, "ETHNIC", "Ethnicity", "T" })
                .Table("lookup_group_type_id:Int32,lookup_area_id:Int32,lookup_mode_id:Int32,code,description", new object[] { 21, 2, 3, "HOUSE", "Houses" });

            var browser = new LookupTypeBrowser();
            LookupTypeSummarys found = browser.Browse("Eth*", null);

            Assert.Equal(new[] { "Ethnicity", "Houses" }, found.Cast<AbstractLookupTypeSummary>().Select(s => s.Description));
            // Area id 1 on the true-type row resolves through the maintenance cache to the Student
            // area.
            Assert.Equal("Student", ((TrueLookupTypeSummary)found[0]).LookupArea.Description);
            Call call = DatabaseServer.CallsTo(Browse).Single();
            // The user's * wildcard reaches the server as %: "Eth*" is sent as "Eth%", and the
            // null area is sent as "%".
            Assert.Equal("Eth%", call["@description"]);
            Assert.Equal("%", call["@lookup_area"]);
        }

        [Fact]
        public void DeletingALookupTypeInUseReachesTheProcessAsItsRegisteredException()
        {
            Server.SignIn("LookupTypeBrowser");
            LoadMaintenanceCache();
            // When routes an answer by parameter value. Id 11 gets the registered in-use error,
            // and id 12 gets an empty, successful answer.
            DatabaseServer.Answer(Delete).When("@lookup_type_id", "11").Error(DatabaseExceptionDeleteInUse.ExceptionID, "Ethnicity");
            DatabaseServer.Answer(Delete).When("@lookup_type_id", "12");
            var browser = new LookupTypeBrowser();
            var inUse = new TrueLookupTypeSummary();
            inUse.LookupTypeIDAttribute.Value = 11;
            var unused = new TrueLookupTypeSummary();
            unused.LookupTypeIDAttribute.Value = 12;

            // The in-use error becomes a false result and a formatted message naming the
            // description, not an exception.
            Assert.False(browser.Delete(inUse));
            Assert.Equal("Error: The Lookup Type with the description 'Ethnicity' cannot be deleted as it is in use.", Server.Messages.Single());
            Assert.True(browser.Delete(unused));
            // Each delete runs in its own transaction, so the failed one rolls back and the next
            // still commits. SkipWhile drops the calls made before the first transaction, such as
            // the maintenance cache load.
            Assert.Equal(new[] { "BEGIN TRANSACTION", Delete, "ROLLBACK TRANSACTION", "BEGIN TRANSACTION", Delete, "COMMIT TRANSACTION" },
                DatabaseServer.Calls.SkipWhile(c => c.Procedure != "BEGIN TRANSACTION").Select(c => c.Procedure));
        }

        [Fact]
        public void AReadOnlyUserDeletesNothing()
        {
            Server.SignIn();
            LoadMaintenanceCache();
            var summary = new TrueLookupTypeSummary();
            summary.LookupTypeIDAttribute.Value = 11;

            // Signed in with no processes, Delete returns false without calling the procedure.
            Assert.False(new LookupTypeBrowser().Delete(summary));
            Assert.Empty(DatabaseServer.CallsTo(Delete));
        }
    
        static void LoadEthnicityType()
        {
            // Loads one true type holding one used value. The tests that edit it call this after
            // LoadMaintenanceCache, so the area and mode ids resolve.
            DatabaseServer.Answer("symetro.sta_pix_LookupTypeDetail_Load_True")
                .Table("lookup_true_type_id:Int32,lookup_area_id:Int32,lookup_mode_id:Int32,code,description,number_of_categories:Int32",
                    new object[] { 11, 1, 1, "ETHNIC", "Ethnicity", 0 })
                .Table("lookup_value_id:Int32,lookup_type_id:Int32,code,description,active,display_order:Int32,used,system",
                    new object[] { 101, 11, "WBRI", "White British", "T", 1, "T", "F" });
        }

        [Fact]
        public void EditsALookupTypeAndSavesOnlyItsChangedValues()
        {
            Server.SignIn("LookupTypeDetail");
            LoadMaintenanceCache();
            LoadEthnicityType();
            var detail = new LookupTypeDetail();
            var summary = new TrueLookupTypeSummary();
            summary.LookupTypeIDAttribute.Value = 11;

            Assert.True(detail.Load(summary));
            // GetNewTrueLookupValue only creates the value; AddLookupValue is what puts it into
            // the type.
            TrueLookupValue added = detail.GetNewTrueLookupValue();
            added.Code = "WIRI";
            added.Description = "White Irish";
            detail.AddLookupValue(added);
            var copied = new DatabaseXMLParameter();
            // A SimpleLookupValue built from the added value already writes the new code into its
            // save XML before the type is saved.
            new SimpleLookupValue(added).BuildLookupValueSaveXML(copied);
            Assert.Contains("code=\"WIRI\"", copied.XMLContent(SimpleLookupValue.GetSaveXMLColumnNames()));
            DatabaseServer.Answer("symetro.sta_pix_LookupTypeDetail_Save_True")
                .Table("lookup_true_type_id:Int32,lookup_area_id:Int32,lookup_mode_id:Int32,code,description,number_of_categories:Int32",
                    new object[] { 11, 1, 1, "ETHNIC", "Ethnicity", 0 })
                .Table("lookup_value_id:Int32,lookup_type_id:Int32,code,description,active,display_order:Int32",
                    new object[] { 101, 11, "WBRI", "White British", "T", 1 }, new object[] { 102, 11, "WIRI", "White Irish", "T", 2 });

            // The save answer returns the type with both values, and the detail reloads from it.
            Assert.True(detail.Save());
            Call save = DatabaseServer.CallsTo("symetro.sta_pix_LookupTypeDetail_Save_True").Single();
            Assert.Equal("11", save["@lookup_type_id"]);
            // Only changed values are sent: the untouched existing value is absent, while the
            // added one is present.
            Assert.DoesNotContain("White British", save["@lookup_values_XML"]);
            Assert.Contains("code=\"WIRI\"", save["@lookup_values_XML"]);
            // The count of 2 comes from the reloaded save answer, which numbers the new value 102.
            Assert.Equal(2, ((TrueLookupType)detail.LookupType).LookupValues.Value.Count);
        }

        [Fact]
        public void ADuplicateDescriptionBecomesAValidationErrorOfTheType()
        {
            Server.SignIn("LookupTypeDetail");
            LoadMaintenanceCache();
            LoadEthnicityType();
            var detail = new LookupTypeDetail();
            var summary = new TrueLookupTypeSummary();
            summary.LookupTypeIDAttribute.Value = 11;
            detail.Load(summary);
            detail.LookupType.Description = "Religion";
            // A duplicate-description error on save is expected to turn into a validation error on
            // the type rather than a message.
            DatabaseServer.Answer("symetro.sta_pix_LookupTypeDetail_Save_True").Error(DatabaseExceptionDuplicateDescription.ExceptionID, "Religion");

            Assert.False(detail.Save());
            Assert.Contains("Religion", detail.LookupType.ValidationErrors.Item(0).Message);
            // The failed save leaves ROLLBACK TRANSACTION as the last recorded call.
            Assert.Equal("ROLLBACK TRANSACTION", DatabaseServer.Calls.Last().Procedure);
        }
    
        [Fact]
        public void FillsTheLookupCacheFromItsResultTablesByPosition()
        {
            Server.SignIn();
            Answer lookups = DatabaseServer.Answer("symetro.sta_pix_Lookups_MaintainCache_705");
            // The cache reads its 38 result tables by position. Positions 1, 17 and 18 get rows,
            // and every other position gets an empty one-column table so the indexes stay aligned.
            for (int table = 0; table < 38; table++)
            {
                switch (table)
                {
                    case 1:
                        lookups.Table("on_roll_mode_id:Int32,code,description,active",
                            new object[] { 1, "C", "Current", "T" }, new object[] { 2, "Future", "Future", "T" });
                        break;
                    case 17:
                        lookups.Table("MedicalEventType_Id:Int32,MedicalEventType_Code,MedicalEventType_Description,MedicalEventType_Active",
                            new object[] { 3, "INJ", "Injury", "T" });
                        break;
                    case 18:
                        lookups.Table("MedicalEvent_Id:Int32,MedicalEventType_Id:Int32,MedicalEvent_Code,MedicalEvent_Description,MedicalEvent_Active",
                            new object[] { 31, 3, "ARM", "Broken arm", "T" }, new object[] { 41, 4, "FLU", "Flu", "T" });
                        break;
                    default:
                        lookups.Table("id:Int32");
                        break;
                }
            }

            SYMETRO.Processes.LookupCache.Repopulate();

            // Both on-roll modes are active, yet only code "C" is expected among the current
            // enrolment statuses.
            Assert.Equal(new[] { "C" }, SYMETRO.Entities.LookupCache.CurrentEnrolmentStatuses.Cast<IIDCodeDescriptionEntity>().Select(s => s.Code));
            Assert.Equal("Broken arm", SYMETRO.Entities.LookupCache.GetMedicalEventsByType(3).Cast<IIDCodeDescriptionEntity>().Single().Description);
            // Populate after Repopulate must not call the procedure again, so exactly one call is
            // recorded.
            SYMETRO.Processes.LookupCache.Populate();
            Assert.Single(DatabaseServer.CallsTo("symetro.sta_pix_Lookups_MaintainCache_705"));
        }

        [Fact]
        public void EditsTheEventsOfAMedicalEventType()
        {
            Server.SignIn("LookupEventTypeBrowser", "LookupEventTypeDetail");
            LoadMaintenanceCache();
            DatabaseServer.Answer("symetro.sta_pix_LoadMedicalEventTypes")
                .Table("MedicalEventType_Id:Int32,MedicalEventType_Code,MedicalEventType_Description,MedicalEventType_Active", new object[] { 3, "INJ", "Injury", "T" });
            // "Inj*" is sent as "Inj%", as the next assertion checks.
            MedicalEventType injury = (MedicalEventType)new LookupEventTypeBrowser().Browse("Inj*").Item(0);
            Assert.Equal("Inj%", DatabaseServer.CallsTo("symetro.sta_pix_LoadMedicalEventTypes").Single()["@description"]);

            var detail = new LookupEventTypeDetail();
            DatabaseServer.Answer("symetro.sta_pix_Lookups_LoadMedicalEvents")
                .Table("lookup_true_type_id:Int32,lookup_area_id:Int32,lookup_mode_id:Int32,code,description,number_of_categories:Int32", new object[] { 3, 1, 1, "INJ", "Injury", 0 })
                .Table("lookup_value_id:Int32,lookup_type_id:Int32,code,description,active,display_order:Int32",
                    new object[] { 31, 3, "ARM", "Broken arm", "T", 1 }, new object[] { 32, 3, "LEG", "Broken leg", "T", 2 });
            // The detail loads a medical event type through the same true-type and value columns
            // that a lookup type uses.
            Assert.True(detail.Load(injury));
            TrueLookupValue arm = ((TrueLookupType)detail.LookupType).LookupValues.Item(0);
            // Deleting a loaded value keeps it for the save. The XML still carries id 31 with
            // status 2, next to the remaining value.
            detail.DeleteLookupValue(arm);
            DatabaseServer.Answer("symetro.sta_pix_Lookups_SaveMedicalEvents")
                .Table("lookup_true_type_id:Int32,code,description,number_of_categories:Int32", new object[] { 3, "INJ", "Injury", 0 })
                .Table("lookup_value_id:Int32,lookup_type_id:Int32,code,description,active,display_order:Int32", new object[] { 32, 3, "LEG", "Broken leg", "T", 1 });

            Assert.True(detail.Save());
            string saved = DatabaseServer.CallsTo("symetro.sta_pix_Lookups_SaveMedicalEvents").Single()["@lookup_values_XML"];
            Assert.Contains("lookup_value_id=\"31\"", saved);
            Assert.Contains("status=\"2\"", saved);
            Assert.Contains("code=\"LEG\"", saved);
            // The type id goes to the server as @event_type_id.
            Assert.Equal("3", DatabaseServer.CallsTo("symetro.sta_pix_Lookups_SaveMedicalEvents").Single()["@event_type_id"]);
        }

        [Fact]
        public void ConfiguresEthnicCodesAndShowsTheRuleTheServerRefusedThemBy()
        {
            Server.SignIn("CTFConfigureEthnicCodes");
            const string configure = "symetro.ctf_pix_CTFConfigureEthnicCodes_ConfigureEthnicity";
            // The two answers are routed by the exact XML text that is passed in.
            DatabaseServer.Answer(configure).When("@xml", "<codes good='1'/>").Table("ok");
            DatabaseServer.Answer(configure).When("@xml", "<codes/>").Error(DatabaseExceptionInvalidTextFile.ExceptionID, "");
            var codes = new CTFConfigureEthnicCodes();

            Assert.True(codes.ConfigureEthnicity("<codes good='1'/>"));
            // An invalid-text-file error gives false and its registered message instead of an
            // exception.
            Assert.False(codes.ConfigureEthnicity("<codes/>"));
            Assert.Equal("Error: Invalid Ethnic Codes found in the text file.", Server.Messages.Single());
        }
    
        [Fact]
        public void ExportedLookupsImportBackIntoTheDatabase()
        {
            Server.SignIn("ExportLookups", "ImportLookups");
            LoadMaintenanceCache();
            // The export answer starts with the true-type and group-type tables. The loop then
            // adds 52 value tables, so positions 2 to 53 all exist.
            Answer export = DatabaseServer.Answer("symetro.sta_pix_ExportLookups_GetLookupsData")
                .Table("lookup_true_type_id:Int32,lookup_area_id:Int32,lookup_mode_id:Int32,code,description,number_of_categories:Int32",
                    new object[] { 34, 1, 1, "TITLE", "Titles", 0 }, new object[] { 46, 1, 2, "Religion", "Religions", 1 })
                .Table("lookup_group_type_id:Int32,lookup_area_id:Int32,lookup_mode_id:Int32,code,description");
            for (int table = 2; table < 54; table++)
            {
                export.Table("code,description,category_id:Int32,active,display_order:Int32");
            }
            // Value rows are added at positions 34 and 46, the same numbers as the ids of the
            // TITLE and Religion types.
            export.Tables()[34].Rows.Add("MR", "Mr", null, "T", 1);
            export.Tables()[34].Rows.Add("DR", "Dr", null, "F", 2);
            export.Tables()[46].Rows.Add("CHR", "Christian", null, "T", 1);
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lookups-" + System.Guid.NewGuid().ToString("N") + ".xml");

            // The export writes to a uniquely named temporary file, and the import then reads it
            // back.
            Assert.True(new ExportLookups(file, System.IO.Path.GetTempPath()).GenerateExportLookups());
            var import = new ImportLookups(file);
            Assert.True(import.LoadDataFromXMLFile());
            DatabaseServer.Answer("symetro.sta_pix_ImportLookups_Save");
            Assert.True(import.SaveLookups());

            Call save = DatabaseServer.CallsTo("symetro.sta_pix_ImportLookups_Save").Single();
            Assert.Contains("\"TITLE\"", save["@lookupTypes_xml"]);
            // The Religion type, in mode 2, is expected to be left out of the imported types,
            // while both TITLE values are kept, including the inactive one.
            Assert.DoesNotContain("Religion", save["@lookupTypes_xml"]);
            Assert.Contains("\"Mr\"", save["@lookupValues_xml"]);
            Assert.Contains("\"Dr\"", save["@lookupValues_xml"]);
        }

        [Fact]
        public void AFileTheSchemaRefusesIsNotImported()
        {
            Server.SignIn("ImportLookups");
            string file = System.IO.Path.GetTempFileName();
            // The file lacks the elements the import's schema requires, so loading fails and
            // reports validation errors.
            System.IO.File.WriteAllText(file, "<Data><Version>1.0</Version><Lookups><Lookup><LookupCode>TITLE</LookupCode></Lookup></Lookups></Data>");
            var import = new ImportLookups(file);

            Assert.False(import.LoadDataFromXMLFile());
            Assert.NotEqual(0, import.ValidationErrors.Count);
            // A path that doesn't exist also gives false.
            Assert.False(new ImportLookups(file + ".missing").LoadDataFromXMLFile());
        }

        [Fact]
        public void AFileOpeningWithAnXmlDeclarationIsImported()
        {
            Server.SignIn("ImportLookups");
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lookups-" + System.Guid.NewGuid().ToString("N") + ".xml");
            // An XML declaration in front of the root element must not stop the file from loading.
            System.IO.File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Data><Version>1.0</Version><Lookups><Lookup><LookupCode>TITLE</LookupCode><Mode>STD</Mode>"
                + "<Type>True</Type><Values><Value><Code>MR</Code><Description>Mr</Description><Category /><Active>T</Active><DisplayOrder>1</DisplayOrder></Value></Values></Lookup></Lookups></Data>");
            var import = new ImportLookups(file);

            Assert.True(import.LoadDataFromXMLFile());
            DatabaseServer.Answer("symetro.sta_pix_ImportLookups_Save");
            Assert.True(import.SaveLookups());
            // The single value from the file reaches the save parameters.
            Assert.Contains("\"Mr\"", DatabaseServer.CallsTo("symetro.sta_pix_ImportLookups_Save").Single()["@lookupValues_xml"]);
        }
    }
}
