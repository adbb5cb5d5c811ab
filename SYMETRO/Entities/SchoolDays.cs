/*
 * Keeps seven SchoolDay entries, one per weekday, with Monday to Friday starting open with a full
 * timetable and statutory sessions, and the weekend starting closed. LoadFrom and SaveTo translate
 * between these entries and a WeekPattern's letter strings. Position i in those strings is the day
 * numbered i+1, with Sunday as 1, and StartDOW uses the same numbering for FirstDay. Lookups by
 * weekday scan the list, so LoadFrom relies on the default constructor having created all seven
 * days.
 */
using System;
using System.Collections;
using System.Text;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Description of which days the school operates timetables and registration/attendance for.
	/// </summary>
	public class SchoolDays : CollectionBase
	{
        #region Private Members

        /// <summary>
        /// Stays Monday until a pattern is loaded or the property is set.
        /// </summary>
        private DayOfWeek firstDay = DayOfWeek.Monday;
        #endregion

        #region Constructors

        public SchoolDays()
        {
            // Timetable/attendance by default
            List.Add( new SchoolDay( DayOfWeek.Monday, SchoolState.Open, TimetableState.Full, AttendanceSession.Statutory, AttendanceSession.Statutory ) );
            List.Add( new SchoolDay( DayOfWeek.Tuesday, SchoolState.Open, TimetableState.Full, AttendanceSession.Statutory, AttendanceSession.Statutory ) );
            List.Add( new SchoolDay( DayOfWeek.Wednesday, SchoolState.Open, TimetableState.Full, AttendanceSession.Statutory, AttendanceSession.Statutory ) );
            List.Add( new SchoolDay( DayOfWeek.Thursday, SchoolState.Open, TimetableState.Full, AttendanceSession.Statutory, AttendanceSession.Statutory ) );
            List.Add( new SchoolDay( DayOfWeek.Friday, SchoolState.Open, TimetableState.Full, AttendanceSession.Statutory, AttendanceSession.Statutory ) );
            List.Add( new SchoolDay( DayOfWeek.Saturday, SchoolState.Closed, TimetableState.None, AttendanceSession.None, AttendanceSession.None ) );
            List.Add( new SchoolDay( DayOfWeek.Sunday, SchoolState.Closed, TimetableState.None, AttendanceSession.None, AttendanceSession.None ) );
        }

        /// <summary>
        /// Chains to the default constructor first, so all seven entries exist before LoadFrom
        /// writes into them.
        /// </summary>
        public SchoolDays( WeekPattern pattern )
            : this()
        {
            LoadFrom( pattern );
        }

        public void LoadFrom( WeekPattern pattern )
        {
            // Establish the starting day of the week
            FirstDay = this.getDayByIndex(pattern.StartDOW);

            // Get the actual timetable and registration info
            for( int i = 0; i < 7; i++ )
            {
                // Character i belongs to day i+1, so position 0 is Sunday and position 6 is
                // Saturday, unlike the list order, which starts at Monday.
                SchoolDay d = this[getDayByIndex( i + 1 )];

                // Split the patterns into individual definitions
                string tt = pattern.TTWeekPattern.Substring( i, 1 );
                // The registration string holds 14 letters: the first seven are mornings and the
                // next seven are afternoons, so Sunday's afternoon is at position 7.
                string am = pattern.RegWeekPattern.Substring( i, 1 );
                string pm = pattern.RegWeekPattern.Substring( 7+i, 1 );
                string op = pattern.SiteWeekPattern.Substring( i, 1 );

                // Turn them into meaningful status values
                d.TimetableState = SchoolDay.StringToTimetableState( tt );
                d.SchoolState = SchoolDay.StringToSchoolState( op );
                d.AMSession = SchoolDay.StringToAttendanceSession( am );
                d.PMSession = SchoolDay.StringToAttendanceSession( pm );
            }
        }

        public void SaveTo( WeekPattern pattern )
        {
            // Writes FirstDay back in the 1-to-7 numbering, e.g. Monday becomes 2.
            pattern.StartDOW = this.getIndexByDay( FirstDay );

            // Splitting each day into morning and afternoon sessions
            StringBuilder timetables = new StringBuilder();
            // Pre-filled with 14 spaces so the morning and afternoon letters can be written by
            // index into slots i and i+7 in a single pass.
            StringBuilder registrations = new StringBuilder( "              " );
            StringBuilder sites = new StringBuilder();
            for( int i = 0; i < 7; i++ )
            {
                SchoolDay d = this[getDayByIndex( i + 1 )];

                // Create patterns for each day of the week
                timetables.Append( SchoolDay.TimetableStateToString( d.TimetableState ) );
                sites.Append( SchoolDay.SchoolStateToString( d.SchoolState ) );
                registrations[i] = SchoolDay.AttendanceSessionToString( d.AMSession )[0];
                registrations[i + 7] = SchoolDay.AttendanceSessionToString( d.PMSession )[0];
            }
            pattern.TTWeekPattern = timetables.ToString();
            pattern.RegWeekPattern = registrations.ToString();
            pattern.SiteWeekPattern = sites.ToString();
        }
        #endregion

        #region Public Properties

        public DayOfWeek FirstDay
        {
            get { return this.firstDay; }
            set { this.firstDay = value; }
        }

        /// <summary>
        /// Linear search by weekday; returns null when no entry has that day.
        /// </summary>
        public SchoolDay this[DayOfWeek day]
        {
            get
            {
                foreach( SchoolDay d in List )
                    if( day == d.Day )
                        return d;
                return null;
            }
        }

        /// <summary>
        /// Indexes the list order, Monday at 0 through Sunday at 6, which differs from the
        /// Sunday-first numbering of the pattern strings.
        /// </summary>
        public SchoolDay this[int index]
        {
            get { return (SchoolDay)List[index]; }
        }
        #endregion

        #region
        /// <summary>
        /// Maps the pattern numbering, 1 for Sunday through 7 for Saturday, onto DayOfWeek; any
        /// other number gives Monday.
        /// </summary>
        private DayOfWeek getDayByIndex( int index )
        {
            switch( index )
            {
                case 1: return DayOfWeek.Sunday;
                case 2: return DayOfWeek.Monday;
                case 3: return DayOfWeek.Tuesday;
                case 4: return DayOfWeek.Wednesday;
                case 5: return DayOfWeek.Thursday;
                case 6: return DayOfWeek.Friday;
                case 7: return DayOfWeek.Saturday;
                default: return DayOfWeek.Monday;
            }
        }

        /// <summary>
        /// Inverse of getDayByIndex; the fallback of 2 is Monday, matching getDayByIndex's own
        /// fallback.
        /// </summary>
        private int getIndexByDay( DayOfWeek day )
        {
            switch( day )
            {
                case DayOfWeek.Sunday: return 1;
                case DayOfWeek.Monday: return 2;
                case DayOfWeek.Tuesday: return 3;
                case DayOfWeek.Wednesday: return 4;
                case DayOfWeek.Thursday: return 5;
                case DayOfWeek.Friday: return 6;
                case DayOfWeek.Saturday: return 7;
                default: return 2;
            }
        }
        #endregion
	}
}
