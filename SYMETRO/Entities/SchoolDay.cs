/*
 * Holds one weekday's operating settings: whether the site is open, how much of the timetable
 * runs, and the kind of morning and afternoon attendance session. The static conversions map each
 * of the three enums to a single letter and back, and SchoolDays uses them to read and write the
 * per-day letter strings of a week pattern.
 */
using System;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Description of a single school day (when the school is operating, when we run timetables
	/// when we run registration, AM and PM).
	/// </summary>
	public class SchoolDay
	{
        #region Conversions

        /// <summary>
        /// Closed, Open and Partial map to C, O and P; any other value gives an empty string.
        /// </summary>
        public static string SchoolStateToString( SchoolState state )
        {
            switch( state )
            {
                case SchoolState.Closed: return "C";
                case SchoolState.Open: return "O";
                case SchoolState.Partial: return "P";
                default: return "";
            }
        }
        /// <summary>
        /// Reads only the first character and is case-sensitive, so "Open" gives Open but "o" or
        /// any unknown letter falls back to Closed; the string must hold at least one character.
        /// </summary>
        public static SchoolState StringToSchoolState( string state )
        {
            switch( state[0] )
            {
                case 'C': return SchoolState.Closed;
                case 'O': return SchoolState.Open;
                case 'P': return SchoolState.Partial;
                default:
                    return SchoolState.Closed;
            }
        }

        public static string TimetableStateToString( TimetableState state )
        {
            switch( state )
            {
                case TimetableState.Full: return "F";
                case TimetableState.Partial: return "P";
                case TimetableState.None: return "N";
                default: return "";
            }
        }
        /// <summary>
        /// 'O' is listed but, like any unknown letter, maps to None; only F and P give another
        /// value. Only the first character is read, so the string must not be empty.
        /// </summary>
        public static TimetableState StringToTimetableState( string state )
        {
            switch( state[0] )
            {
                case 'F': return TimetableState.Full;
                case 'P': return TimetableState.Partial;
                case 'N': return TimetableState.None;
                case 'O':
                default: return TimetableState.None;
            }
        }

        public static string AttendanceSessionToString( AttendanceSession session )
        {
            switch( session )
            {
                case AttendanceSession.Statutory: return "S";
                case AttendanceSession.Internal: return "I";
                case AttendanceSession.None: return "N";
                default: return "";
            }
        }
        /// <summary>
        /// Unknown letters map to None, so Statutory and Internal need an exact uppercase S or I.
        /// </summary>
        public static AttendanceSession StringToAttendanceSession( string session )
        {
            switch( session[0] )
            {
                case 'S': return AttendanceSession.Statutory;
                case 'I': return AttendanceSession.Internal;
                case 'N': return AttendanceSession.None;
                default: return AttendanceSession.None;
            }
        }

        #endregion
        #region Private Members

        /// <summary>
        /// day is fixed at construction and has no setter, so SchoolDays can find each entry by
        /// weekday; the other four fields are settable.
        /// </summary>
        private DayOfWeek day;
        private SchoolState schoolState;
        private TimetableState timetableState;
        private AttendanceSession amSession;
        private AttendanceSession pmSession;
        #endregion

        /// <summary>
        /// Sets the state fields through their properties; nothing checks that the values are
        /// defined enum members.
        /// </summary>
        public SchoolDay(DayOfWeek day, SchoolState schoolState, TimetableState timetableState, AttendanceSession amSession, AttendanceSession pmSession)
        {
            this.day = day;
            this.SchoolState = schoolState;
            this.TimetableState = timetableState;
            this.AMSession = amSession;
            this.PMSession = pmSession;
        }

        #region Public Properties

        public DayOfWeek Day
        {
            get { return this.day; }
        }

        public SchoolState SchoolState
        {
            get { return this.schoolState; }
            set { this.schoolState = value; }
        }

        public TimetableState TimetableState
        {
            get { return this.timetableState; }
            set { this.timetableState = value; }
        }

        public AttendanceSession AMSession
        {
            get { return this.amSession; }
            set { this.amSession = value; }
        }

        public AttendanceSession PMSession
        {
            get { return this.pmSession; }
            set { this.pmSession = value; }
        }
        #endregion
    }
}
