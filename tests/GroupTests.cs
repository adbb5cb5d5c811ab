/*
 * Exercises the group cache by queuing answers for its maintain-cache procedure, letting
 * GroupCache repopulate from them, and then checking the year groups, travel groups, tiers,
 * browsable group types and pre-admission groups it exposes. Each test calls LoadGroups first,
 * which signs in, queues the result tables and repopulates, so every later lookup reads what was
 * queued. The cache reads its tables by position, so a row queued at the wrong index lands in the
 * wrong collection.
 */
using System;
using System.Linq;
using SYMETRO.Entities;
using SYMETRO.StandIn;
using Xunit;

namespace SYMETRO.Tests
{
    public class GroupTests
    {
        const string MaintainCache = "symetro.sta_pix_Groups_MaintainCache_730";
        const string Groups = "ID:Int32,BaseGroupTypeID:Int32,Active,Code,Description,ShortName,PromoteToGroup:Int32";

        /// <summary>The group cache's 27 tables, in the procedure's order, with the given ones filled.</summary>
        static void AnswerGroups(params Tuple<int, string, object[][]>[] filled)
        {
            Answer answer = DatabaseServer.Answer(MaintainCache);
            // Every one of the 27 positions gets a table so later positions keep their index. A
            // position with no matching tuple gets an empty table with the Groups columns. If two
            // tuples share an index, FirstOrDefault uses the first one.
            for (int index = 0; index < 27; index++)
            {
                var table = filled.FirstOrDefault(t => t.Item1 == index);
                answer.Table(table == null ? Groups : table.Item2, table == null ? new object[0][] : table.Item3);
            }
        }

        static void LoadGroups()
        {
            Server.SignIn();
            AnswerGroups(
                Tuple.Create(0, "base_group_type_id:Int32,code,description,has_groups", new[] {
                    new object[] { 1, "YearGp", "Year", "T" }, new object[] { 2, "Academic", "Academic", "T" },
                    new object[] { 3, "Diet", "Diet", "T" }, new object[] { 4, "House", "House", "T" },
                    new object[] { 5, "Travel", "Travel", "T" }, new object[] { 6, "Intake", "Intake", "T" } }),
                Tuple.Create(1, "base_group_type_id:Int32,action,scope", new[] {
                    new object[] { 1, "View", "All" }, new object[] { 2, "Edit", "Own" }, new object[] { 3, "View", "All" } }),
                Tuple.Create(13, Groups, new[] { new object[] { 50, 5, "A", "BUS", "Bus", "BUS", 0 } }),
                Tuple.Create(14, Groups, new[] {
                    new object[] { 70, 1, "I", "Y7OLD", "Year 7 (old)", "7", 0 }, new object[] { 71, 1, "A", "Y7", "Year 7", "7", 80 },
                    new object[] { 80, 1, "A", "Y8", "Year 8", "8", 0 } }),
                Tuple.Create(22, Groups + ",Current:Int32", new[] {
                    new object[] { 90, 7, "A", "LOW", "Lower", "L", 0, 1 }, new object[] { 91, 7, "I", "UP", "Upper", "U", 0, 0 } }),
                Tuple.Create(23, Groups + ",DateOfAdmission:DateTime,MemberQuota:Int32", new[] {
                    new object[] { 60, 6, "A", "SEP25", "September 2025", "S25", 71, new DateTime(2025, 9, 1), 30 } }));
            // Repopulate reads the queued answer, so the tables must already be queued when it
            // runs.
            SYMETRO.Processes.GroupCache.Repopulate();
        }

        [Fact]
        public void FillsTheGroupCacheOnceForTheSignedInPerson()
        {
            LoadGroups();
            SYMETRO.Processes.GroupCache.Populate();

            // Populate after Repopulate makes no second call, as a single call is asserted, and
            // that call carried the signed-in person's id.
            Assert.Equal("70", DatabaseServer.CallsTo(MaintainCache).Single()["@person_id"]);
            // The inactive year group stays in YearGroups, and the order follows the rows.
            Assert.Equal(new[] { "Year 7 (old)", "Year 7", "Year 8" }, GroupCache.YearGroups.Cast<YearGroup>().Select(g => g.Description));
            Assert.Equal("YearGp", GroupCache.YearGroups.Item("Y8").BaseGroupType.Code);
            Assert.Equal("Travel", GroupCache.Travels.Item(0).BaseGroupType.Code);
            // Tiers keeps only the active tier, while AllTiers also holds the inactive one.
            Assert.Equal(new[] { "LOW" }, GroupCache.Tiers.Cast<Tier>().Select(t => t.Code));
            Assert.Equal(2, GroupCache.AllTiers.Count);
        }

        [Fact]
        public void BrowsesOnlyGroupTypesTheUserMaySeeAndThatAreNotHidden()
        {
            LoadGroups();

            // Of the three types that have permission rows, only YearGp is expected in
            // BrowsableGroupTypes, while AllBrowsableGroupTypes also holds Diet.
            Assert.Equal(new[] { "YearGp" }, GroupCache.BrowsableGroupTypes.Cast<BaseGroupType>().Select(t => t.Code));
            Assert.Equal(new[] { "YearGp", "Diet" }, GroupCache.AllBrowsableGroupTypes.Cast<BaseGroupType>().Select(t => t.Code));

            // A type built straight from its row and given a View/All permission is reported
            // Browsable.
            var house = new BaseGroupType(FeesEntityTests.Table("base_group_type_id:Int32,code,description,has_groups", new object[] { 4, "House", "House", "T" }).Rows[0]);
            house.LoadPermissions(FeesEntityTests.Table("base_group_type_id:Int32,action,scope", new object[] { 4, "View", "All" }));
            Assert.Equal(GroupTypeBrowsableEnum.Browsable, house.CanBrowse);
        }

        [Fact]
        public void LooksUpGroupsByShortNameAndIntakeGroupsByTheirStateAndYear()
        {
            LoadGroups();

            // Two year groups share the short name "7". The default is expected to be the active
            // Y7, not the inactive Y7OLD.
            Assert.Equal("Y7", GroupCache.YearGroups.DefaultItemByShortName("7").Code);
            PreAdmissionGroup intake = GroupCache.PreAdmissionGroups.Item("SEP25");
            Assert.Equal("Active", intake.ActiveStateLookup.Description);
            // PromoteToGroup 71 resolves through the year groups to its description, and the "A"
            // state resolves to "Active".
            Assert.Equal("Year 7", intake.PromoteToGroupLookup.Description);
            Assert.True(intake.Valid());
        }
    }
}
