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
            DatabaseServer.Answer(Browse)
                .Table("lookup_true_type_id:Int32,lookup_area_id:Int32,lookup_mode_id:Int32,code,description,used", new object[] { 11, 1, 1, "ETHNIC", "Ethnicity", "T" })
                .Table("lookup_group_type_id:Int32,lookup_area_id:Int32,lookup_mode_id:Int32,code,description", new object[] { 21, 2, 3, "HOUSE", "Houses" });

            var browser = new LookupTypeBrowser();
            LookupTypeSummarys found = browser.Browse("Eth*", null);

            Assert.Equal(new[] { "Ethnicity", "Houses" }, found.Cast<AbstractLookupTypeSummary>().Select(s => s.Description));
            Assert.Equal("Student", ((TrueLookupTypeSummary)found[0]).LookupArea.Description);
            Call call = DatabaseServer.CallsTo(Browse).Single();
            Assert.Equal("Eth%", call["@description"]);
            Assert.Equal("%", call["@lookup_area"]);
        }

        [Fact]
        public void DeletingALookupTypeInUseReachesTheProcessAsItsRegisteredException()
        {
            Server.SignIn("LookupTypeBrowser");
            LoadMaintenanceCache();
            DatabaseServer.Answer(Delete).When("@lookup_type_id", "11").Error(DatabaseExceptionDeleteInUse.ExceptionID, "Ethnicity");
            DatabaseServer.Answer(Delete).When("@lookup_type_id", "12");
            var browser = new LookupTypeBrowser();
            var inUse = new TrueLookupTypeSummary();
            inUse.LookupTypeIDAttribute.Value = 11;
            var unused = new TrueLookupTypeSummary();
            unused.LookupTypeIDAttribute.Value = 12;

            Assert.False(browser.Delete(inUse));
            Assert.Equal("Error: The Lookup Type with the description 'Ethnicity' cannot be deleted as it is in use.", Server.Messages.Single());
            Assert.True(browser.Delete(unused));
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

            Assert.False(new LookupTypeBrowser().Delete(summary));
            Assert.Empty(DatabaseServer.CallsTo(Delete));
        }
    }
}
