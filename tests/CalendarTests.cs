/*
 * Exercises the calendar diary and the academic-year wizard against scripted database answers.
 * OpenDiary signs in, answers the group cache and the calendar load, and loads the diary for a
 * date in the first of two academic years. The calendar load returns event types, the years, the
 * diary's entries and their groups. CreateYear answers the previous-year load and enters a new
 * year's terms and holidays in the wizard. The tests drive recurrence, clash checks, saving and
 * error handling, then check the procedures called, their parameters and the XML sent.
 */
using System;
using System.Linq;
using SYMETRO.Entities;
using SYMETRO.Processes;
using SYMETRO.StandIn;
using Xunit;

namespace SYMETRO.Tests
{
    public class CalendarTests
    {
        /// <summary>
        /// Column layouts shared by every answer, so load, reload and wizard tables agree.
        /// </summary>
        const string Types = "event_type_id:Int32,code,description,concurency_rule,allow_default_time,default_duration:Double";
        const string Events = "event_id:Int32,event_type_id:Int32,description,active_state,allow_multiple,default_duration:Double,display_order:Int32";
        const string Instances = "event_instance_id:Int32,event_id:Int32,event_type_id:Int32,description,event_start:DateTime,event_end:DateTime,narrative,confidential";
        const string InstanceGroups = "event_instance_id:Int32,base_group_id:Int32";

        /// <summary>
        /// The staff-meeting type carries concurrency rule N and allows a default time.
        /// </summary>
        static readonly object[][] EventTypes = {
            new object[] { 1, "AcadYear", "Academic Year", null, "F", 365.0 }, new object[] { 2, "Term", "Term", "C", "F", 1.0 },
            new object[] { 3, "Holiday", "Holiday", "C", "F", 1.0 }, new object[] { 4, "StaffMtg", "Staff meeting", "N", "T", 1.0 } };
        /// <summary>
        /// One event per type, ids 10 to 13 for types 1 to 4. The staff meeting's default duration
        /// of 1.5 differs from its type's 1.0, so a test can tell which one is read.
        /// </summary>
        static readonly object[][] EventRows = {
            new object[] { 10, 1, "Academic Year", "T", "F", 365.0, 1 }, new object[] { 11, 2, "Term", "T", "T", 1.0, 2 },
            new object[] { 12, 3, "Holiday", "T", "T", 1.0, 3 }, new object[] { 13, 4, "Staff meeting", "T", "T", 1.5, 4 } };

        /// <summary>
        /// Builds a row in Instances order; the type id is eventID - 9, matching EventRows, so
        /// event 13 gives type 4, and confidential is always F.
        /// </summary>
        static object[] Instance(int id, int eventID, string description, DateTime start, DateTime end, string notes = null)
        {
            return new object[] { id, eventID, eventID - 9, description, start, end, notes, "F" };
        }

        static object[] Year(int id, int startYear)
        {
            // For startYear 2023 this gives "2023/2024", running from 1 September to 23:59 on 31
            // August of the next year.
            return Instance(id, 10, startYear + "/" + (startYear + 1), new DateTime(startYear, 9, 1), new DateTime(startYear + 1, 8, 31, 23, 59, 0));
        }

        /// <summary>The diary of 2023/2024 as the calendar load returns it (a group cache not yet filled is filled empty).</summary>
        static CalendarBuilder OpenDiary(params string[] processes)
        {
            Server.SignIn(processes);
            Answer groups = DatabaseServer.Answer("symetro.sta_pix_Groups_MaintainCache_730");
            // The group cache answer holds 27 empty tables.
            for (int table = 0; table < 27; table++)
            {
                groups.Table("ID:Int32");
            }
            // Table order of the load answer: types, the two years, start_dow, the current
            // entries, event definitions, and one link of entry 103 to group 7.
            DatabaseServer.Answer("symetro.cal_pix_calendar_load")
                .Table(Types, EventTypes)
                .Table(Instances, Year(100, 2023), Year(200, 2024))
                .Table("start_dow:Byte", new object[] { (byte)2 })
                .Table(Instances, Instance(101, 11, "Autumn", new DateTime(2023, 9, 4), new DateTime(2023, 12, 20, 23, 59, 0)),
                    Instance(102, 12, "Christmas", new DateTime(2023, 12, 21), new DateTime(2024, 1, 3, 23, 59, 0)),
                    Instance(103, 13, "Staff meeting", new DateTime(2023, 10, 10, 16, 0, 0), new DateTime(2023, 10, 10, 17, 0, 0), "Budget"))
                .Table(Events, EventRows)
                .Table(InstanceGroups, new object[] { 103, 7 });
            var diary = new CalendarBuilder();
            // The date falls in the first year, so that year becomes active.
            diary.Load(new DateTime(2023, 10, 10));
            return diary;
        }

        [Fact]
        public void ShowsTheDiaryOfTheYearHoldingTheDateAndFetchesOtherYearsWhenChosen()
        {
            CalendarBuilder diary = OpenDiary("ViewCalendar");

            // Signed in only for ViewCalendar, the diary is read-only, and deleting an entry
            // throws.
            Assert.True(diary.ReadOnly);
            Assert.Equal("2023/2024", diary.ActiveYear.Description);
            Call load = DatabaseServer.CallsTo("symetro.cal_pix_calendar_load").Single();
            // @effective_date is the date passed to Load, at midnight.
            Assert.Equal("2023-10-10T00:00:00", load["@effective_date"]);
            EventInstance meeting = diary.CurrentEvents[diary.CurrentEvents.IndexOf(103)];
            Assert.Equal("Budget", meeting.Notes);
            Assert.Equal(new[] { 7 }, meeting.AssignedGroupIDs.ToArray());
            // 1.5 comes from the event row, not from the type.
            Assert.Equal(1.5, diary.EventsCollection[diary.EventsCollection.IndexOf(13)].DefaultDuration);
            Assert.Contains(meeting, diary.Days[new DateTime(2023, 10, 10)].Events.Cast<EventInstance>());
            Assert.Throws<ApplicationException>(() => diary.DeleteEventInstance(meeting));

            DatabaseServer.Answer("symetro.cal_pix_load_active_year_calendar_events")
                .Table(Instances, Instance(201, 11, "Autumn", new DateTime(2024, 9, 2), new DateTime(2024, 12, 20, 23, 59, 0)))
                .Table(InstanceGroups);
            // Setting ActiveYear fetches that year's entries from the year's start date and
            // replaces CurrentEvents with them.
            diary.ActiveYear = diary.AcademicYears[1];
            Assert.Equal("2024-09-01T00:00:00", DatabaseServer.CallsTo("symetro.cal_pix_load_active_year_calendar_events").Single()["@event_start"]);
            Assert.Equal(new[] { "Autumn" }, diary.CurrentEvents.Cast<EventInstance>().Select(e => e.Description));
        }

        [Fact]
        public void SavesOnlyTheChangedEventDefinitionsAndReloadsThem()
        {
            CalendarBuilder diary = OpenDiary("EditCalendar");
            diary.EventsCollection[diary.EventsCollection.IndexOf(13)].Description = "Staff briefing";
            DatabaseServer.Answer("symetro.cal_pix_Calendar_create_events");
            // The reload returns only the changed row.
            DatabaseServer.Answer("symetro.cal_pix_calendar_load_events").Table(Events, new object[] { 13, 4, "Staff briefing", "T", "T", 1.5, 4 });

            // Only event 13, whose description changed, goes into @xml_events; the Holiday
            // definition does not.
            diary.UpdateEvents(diary.EventsCollection);

            string xml = DatabaseServer.CallsTo("symetro.cal_pix_Calendar_create_events").Single()["@xml_events"];
            Assert.Contains("<event_id>13</event_id>", xml);
            Assert.Contains("<default_duration>1.5</default_duration>", xml);
            Assert.DoesNotContain("Holiday", xml);
            // The reload runs after COMMIT, outside the transaction.
            Assert.Equal(new[] { "BEGIN TRANSACTION", "symetro.cal_pix_Calendar_create_events", "COMMIT TRANSACTION", "symetro.cal_pix_calendar_load_events" },
                DatabaseServer.Calls.SkipWhile(c => c.Procedure != "BEGIN TRANSACTION").Select(c => c.Procedure));
            // The collection is replaced by the one-row reload.
            Assert.Equal("Staff briefing", diary.EventsCollection[0].Description);
        }

        [Fact]
        public void AddsARecurringEntryAroundTheHolidaysWithRemindersThenEditsAndDeletesAnEntry()
        {
            CalendarBuilder diary = OpenDiary("EditCalendar");
            var entry = new EventInstance(diary.EventsCollection[diary.EventsCollection.IndexOf(13)]);
            entry.AssignedGroupIDs.Add(7);
            // A daily pattern limited to Tuesdays, three occurrences, skipping holidays, from
            // 08:30 to 09:00.
            var everyTuesday = new RecurrenceInfo { Pattern = RecurrencePattern.Daily, StartDate = new DateTime(2023, 12, 12), OccurrencesCount = 3,
                SkipHoliday = true, StartTime = new TimeSpan(8, 30, 0), EndTime = new TimeSpan(9, 0, 0) };
            everyTuesday.DailyRecurrenceInfo.DaysOfOccurence.Add(DayOfWeek.Tuesday);
            DatabaseServer.Answer("symetro.cal_pix_Calendar_create_event_instances");

            diary.CreateEventInstance(entry, everyTuesday, new ReminderInfo { ReminderPattern = ReminderPatternEnum.Week });

            Call create = DatabaseServer.CallsTo("symetro.cal_pix_Calendar_create_event_instances").Single();
            // The first two land on the 12th and 19th of December. The Tuesdays inside the
            // Christmas holiday entry, which runs to 3 January, are skipped, so the third lands on
            // 9 January.
            Assert.Equal(new[] { "2023-12-12T08:30:00", "2023-12-19T08:30:00", "2024-01-09T08:30:00" },
                System.Xml.Linq.XElement.Parse(create["@xml_event_instances"]).Descendants("event_start").Select(e => e.Value));
            // A week-before reminder for the last occurrence gives 2 January.
            Assert.Contains("<reminder_date>2024-01-02</reminder_date>", create["@xml_event_instances"]);
            // Each of the three occurrences gets its own group row for group 7.
            Assert.Equal(3, System.Xml.Linq.XElement.Parse(create["@xml_event_instance_groups"]).Elements("row").Count(r => (string)r.Attribute("base_group_id") == "7"));

            EventInstance meeting = diary.CurrentEvents[diary.CurrentEvents.IndexOf(103)];
            // The unchanged meeting is left out of ToXmlParameter(true).
            Assert.DoesNotContain("103", diary.CurrentEvents.ToXmlParameter(true));
            meeting.AssignedGroupIDs.Remove(7);
            meeting.AssignedGroupIDs.Add(8);
            // Swapping group 7 for group 8 is enough to mark the entry changed.
            Assert.True(meeting.Changed());
            meeting.Notes = "Budget and staffing";
            DatabaseServer.Answer("symetro.cal_pix_Calendar_update_event_instance");
            DatabaseServer.Answer("symetro.cal_pix_Calendar_delete_event_instance");
            diary.EditEventInstance(meeting);
            diary.DeleteEventInstance(meeting);
            Call update = DatabaseServer.CallsTo("symetro.cal_pix_Calendar_update_event_instance").Single();
            Assert.Equal("Budget and staffing", update["@narrative"]);
            // The update sends the whole new group list, here only group 8.
            Assert.Equal("<data><row base_group_id='8'/></data>", update["@xml_event_instance_groups"]);
            Assert.Equal("103", DatabaseServer.CallsTo("symetro.cal_pix_Calendar_delete_event_instance").Single()["@event_instance_id"]);
        }

        [Fact]
        public void AnEntryClashingWithAnotherOfANonConcurrentTypeIsRefused()
        {
            CalendarBuilder diary = OpenDiary("EditCalendar");
            // A 16:30 to 17:30 staff meeting overlaps the existing 16:00 to 17:00 one on the same
            // day.
            var clash = new EventInstance(diary.EventsCollection[diary.EventsCollection.IndexOf(13)])
                { StartDate = new DateTime(2023, 10, 10, 16, 30, 0), EndDate = new DateTime(2023, 10, 10, 17, 30, 0) };

            // Even with no recurrence the overlap is checked, and the throw comes before any
            // create call.
            var refused = Assert.Throws<ValidationException>(() => diary.CreateEventInstance(clash, null));
            Assert.Contains("overlapped with", refused.Message);
            Assert.Empty(DatabaseServer.CallsTo("symetro.cal_pix_Calendar_create_event_instances"));
        }
        [Fact]
        public void TheCacheProcessLoadsTheArchivedYearsEvenAfterTheDiaryLoadedTheEventTypes()
        {
            OpenDiary("ViewCalendar", "CreateAcademicYear");
            // The populate answer brings the types again plus an archived 2019/2020 year.
            DatabaseServer.Answer("symetro.cal_pix_Calendar_populate_cache").Table(Types, EventTypes).Table(Instances, Year(90, 2019));
            DatabaseServer.Answer("symetro.cal_pix_load_academic_years").Table(Instances, Year(100, 2023), Year(200, 2024));

            var wizard = new MaintainAcademicYear();
            // The archived years are filled even though the diary load had already supplied the
            // event types.
            wizard.LoadAcademicYears();

            Assert.Equal(new[] { "2019/2020" }, CalendarCache.ArchivedYears.Cast<EventInstance>().Select(y => y.Description));
            Assert.Equal("Staff meeting", CalendarCache.EventTypes["StaffMtg"].Description);
            Assert.Equal(2, wizard.AcademicYears.Count);
        }

        static EventInstance Add(MaintainAcademicYear wizard, int eventID, string description, DateTime start, DateTime end)
        {
            // Builds an entry from the wizard's event with the given id and adds it to the
            // wizard's EventInstances.
            var instance = new EventInstance(wizard.AcademicEvents[wizard.AcademicEvents.IndexOf(eventID)]) { Description = description, Notes = "", StartDate = start, EndDate = end };
            wizard.EventInstances.Add(instance);
            return instance;
        }

        /// <summary>A wizard creating the year after 2024/2025, with its two terms and holidays entered.</summary>
        static MaintainAcademicYear CreateYear()
        {
            Server.SignIn("CreateAcademicYear");
            // Previous year 2024/2025 with its Autumn and Summer entries, an empty week-pattern
            // table, only the term and holiday events (ids 11 and 12), the types and the two
            // existing years.
            DatabaseServer.Answer("symetro.cal_pix_load_previous_acad_Year")
                .Table(Instances, Year(200, 2024), Instance(201, 11, "Autumn", new DateTime(2024, 9, 2), new DateTime(2025, 7, 18, 23, 59, 0)),
                    Instance(202, 12, "Summer", new DateTime(2025, 7, 19), new DateTime(2025, 8, 31, 23, 59, 0)))
                .Table("start_dow:Int32,tt_week_pattern,reg_week_pattern,site_week_pattern")
                .Table(Events, EventRows.Skip(1).Take(2).ToArray())
                .Table(Types, EventTypes)
                .Table(Instances, Year(100, 2023), Year(200, 2024));
            var wizard = new MaintainAcademicYear();
            // CreateNew builds the year after the previous one, described as Academic Year
            // 2025/2026.
            wizard.CreateNew();
            // Two terms, each followed directly by a holiday, ending at 23:59 on 31 August.
            Add(wizard, 11, "Autumn", new DateTime(2025, 9, 1), new DateTime(2025, 12, 19, 23, 59, 0));
            Add(wizard, 12, "Christmas", new DateTime(2025, 12, 20), new DateTime(2026, 1, 4, 23, 59, 0));
            Add(wizard, 11, "Spring", new DateTime(2026, 1, 5), new DateTime(2026, 7, 17, 23, 59, 0));
            Add(wizard, 12, "Summer", new DateTime(2026, 7, 18), new DateTime(2026, 8, 31, 23, 59, 0));
            return wizard;
        }

        [Fact]
        public void CreatesTheNextAcademicYearFromItsTermsAndHolidaysAndReleasesItsLock()
        {
            // Disposing the wizard releases its application lock exactly once.
            using (MaintainAcademicYear wizard = CreateYear())
            {
                DatabaseServer.Answer("symetro.cal_pix_save_new_academic_year");
                Assert.Equal("Academic Year 2025/2026", wizard.NewAcademicYear.Description);

                wizard.Save();

                Call save = DatabaseServer.CallsTo("symetro.cal_pix_save_new_academic_year").Single();
                // The year runs from the first term's start to the last holiday's end.
                Assert.Equal("2025-09-01T00:00:00", save["@acad_year_start"]);
                Assert.Equal("2026-08-31T23:59:00", save["@acad_year_end"]);
                Assert.Equal("NSSSSSNNSSSSSN", save["@reg_week_pattern"]);
                // The five rows asserted are one more than the four entries added.
                Assert.Equal(5, System.Xml.Linq.XElement.Parse(save["@instances"]).Elements("row").Count());
                Assert.Contains("Description=\"Academic Year 2025/2026\"", save["@events"]);
                Assert.Equal("COMMIT TRANSACTION", DatabaseServer.Calls.Last().Procedure);
            }
            Assert.Single(DatabaseServer.CallsTo("sp_releaseapplock"));
        }

        [Fact]
        public void AYearWhoseHolidaysDoNotFollowItsTermsIsNotSaved()
        {
            MaintainAcademicYear wizard = CreateYear();
            // Moving the first Holiday entry's start later leaves a gap after the autumn term
            // ends.
            wizard.EventInstances.GetEventsByTypeCode("Holiday")[0].StartDate = new DateTime(2025, 12, 22);

            // Save throws before any save call and keeps the exception in SaveException.
            Assert.Throws<ValidationException>(() => wizard.Save());

            Assert.Equal("Autumn does not have appropriate holiday defined", wizard.SaveException.Message);
            Assert.Empty(DatabaseServer.CallsTo("symetro.cal_pix_save_new_academic_year"));
        }

        [Fact]
        public void TheCalendarsDatabaseErrorsReachTheWizardAsTheirRegisteredExceptions()
        {
            Server.SignIn("EditAcademicYear", "DeleteAcademicYear");
            // These error ids belong to the registered exception types, so the database errors
            // surface as those types.
            DatabaseServer.Answer("symetro.cal_pix_load_existing_acad_Year").Error(DatabaseExceptionInvalidAcademicYearID.ExceptionID, "Academic year 999 does not exist");
            DatabaseServer.Answer("symetro.cal_pix_delete_academic_year").Error(DatabaseExceptionLockTimeout.ExceptionID, "");
            var wizard = new MaintainAcademicYear();

            Assert.Equal("Academic year 999 does not exist", Assert.Throws<DatabaseExceptionInvalidAcademicYearID>(() => wizard.EditCurrent(999)).Message);
            // DeleteCurrent throws the lock timeout, keeps it in SaveException and rolls back.
            Assert.Throws<DatabaseExceptionLockTimeout>(() => wizard.DeleteCurrent());
            Assert.IsType<DatabaseExceptionLockTimeout>(wizard.SaveException);
            Assert.Equal("ROLLBACK TRANSACTION", DatabaseServer.Calls.Last().Procedure);
        }

        [Fact]
        public void AMonthlyEntryOnThe31stFallsOnTheLastDayOfShorterMonths()
        {
            CalendarBuilder diary = OpenDiary("EditCalendar");
            var entry = new EventInstance(diary.EventsCollection[diary.EventsCollection.IndexOf(13)]);
            // A monthly pattern from 31 October, three times, from 16:00 to 17:00.
            var monthEnd = new RecurrenceInfo { Pattern = RecurrencePattern.Monthly, StartDate = new DateTime(2023, 10, 31), OccurrencesCount = 3,
                StartTime = new TimeSpan(16, 0, 0), EndTime = new TimeSpan(17, 0, 0) };
            monthEnd.MonthlyRecurrenceInfo.EveryMonth = 1;
            monthEnd.MonthlyRecurrenceInfo.DayToOccur = 31;
            DatabaseServer.Answer("symetro.cal_pix_Calendar_create_event_instances");

            diary.CreateEventInstance(entry, monthEnd);

            Call create = DatabaseServer.CallsTo("symetro.cal_pix_Calendar_create_event_instances").Single();
            // Day 31 falls back to 30 in November and is 31 again in December.
            Assert.Equal(new[] { "2023-10-31T16:00:00", "2023-11-30T16:00:00", "2023-12-31T16:00:00" },
                System.Xml.Linq.XElement.Parse(create["@xml_event_instances"]).Descendants("event_start").Select(e => e.Value));
        }

        [Fact]
        public void ARecurrenceWithoutTimesIsDescribedWithoutThem()
        {
            var everyTuesday = new RecurrenceInfo { Pattern = RecurrencePattern.Daily, StartDate = new DateTime(2023, 12, 12), OccurrencesCount = 3 };
            everyTuesday.DailyRecurrenceInfo.DaysOfOccurence.Add(DayOfWeek.Tuesday);

            // With no start or end time set, the description ends with the count and no times.
            Assert.EndsWith(" for 3 times", everyTuesday.ToString());
        }
    }
}
