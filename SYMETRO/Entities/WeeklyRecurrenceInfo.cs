using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Threading;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Weekly calendar event recurrence info
	/// </summary>
	public class WeeklyRecurrenceInfo
    {
        #region Private Members

        private int everyWeek;
        private ArrayList daysOfOccurence = new ArrayList();
        #endregion

        public WeeklyRecurrenceInfo()
		{}

        #region Public Properties

        public int EveryWeek
        {
            get { return this.everyWeek; }
            set { this.everyWeek = value; }
        }

        public System.Collections.ArrayList DaysOfOccurence
        {
            get { return daysOfOccurence; }
        }
        #endregion

        /// <summary>
        /// Validate this object
        /// </summary>
        /// <returns></returns>
        public ValidationErrors Validate()
        {
            ValidationErrors errors = new ValidationErrors();

            // The interval in weeks must be between 1 and 54.
            if( EveryWeek < 1 || EveryWeek > 54 )
                errors.Add( new ValidationError( "Invalid week value", "", null ));

            if( DaysOfOccurence.Count == 0 )
                errors.Add( new ValidationError( "No days selected", "", null ));

            return errors;
        }

        /// <summary>
        /// Get the next date that would match this recurrence pattern
        /// </summary>
        public DateTime GetNextEventDate( DateTime currDate )
        {
            DateTimeFormatInfo i = Thread.CurrentThread.CurrentCulture.DateTimeFormat;

            // Determine if there's any other day in this week that meets the pattern
            for( int j=0; j<DaysOfOccurence.Count; j++ )
            {              
                DayOfWeek currDay = (DayOfWeek)DaysOfOccurence[j];
                // Looks for a selected day later in the current culture's week than the current
                // day. Because the list order is used as it stands, DaysOfOccurence must be in
                // week order or a later day could be returned before an earlier one.
                if( getDayWeight( currDate.DayOfWeek ) < getDayWeight( currDay ) )
                {
                    // Got it! Extract the matching date
                    while( currDay != currDate.DayOfWeek )
                        currDate = currDate.AddDays( 1 );
                    return currDate;
                }
            }

            // Take it to the next week
            currDate = currDate.AddDays( 7 * EveryWeek );

            // Rewind to the first calendar date
            while( currDate.DayOfWeek != i.FirstDayOfWeek )
                currDate = currDate.AddDays( -1 );

            // Take it to the next valid date
            while( DaysOfOccurence.IndexOf( currDate.DayOfWeek ) < 0 )
                currDate = currDate.AddDays( 1 );

            return currDate;
        }

        /// <summary>
        /// Check if the specified date occurs on the pattern
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public bool IsValidDate( DateTime date )
        {
            // Checks only the weekday and ignores EveryWeek and the start date, so weeks between
            // occurrences also match.
            return DaysOfOccurence.IndexOf( date.DayOfWeek ) >= 0;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append( "Occurs every " );

            if( EveryWeek == 1 )
                sb.Append( "week on" );
            else
                sb.AppendFormat( "{0} weeks on", EveryWeek );

            for( int i = 0; i < DaysOfOccurence.Count; i++ )
            {
                DayOfWeek currDay = (DayOfWeek)DaysOfOccurence[i];
                if( i < DaysOfOccurence.Count - 1 )
                    sb.AppendFormat( " {0},", currDay.ToString( "G" ) );
                else
                    sb.AppendFormat( " {0}", currDay.ToString( "G" ) );
            }
            return sb.ToString();
        }

        #region Private Methods

        /// <summary>
        /// Ranks days within the culture's week: the first day is 0, later days keep their enum
        /// value, and earlier ones get 7 added. For example, with Monday first, Sunday ranks 7 and
        /// Saturday 6.
        /// </summary>
        private int getDayWeight( DayOfWeek day )
        {
            DateTimeFormatInfo dateFormat = Thread.CurrentThread.CurrentCulture.DateTimeFormat;

            if( day < dateFormat.FirstDayOfWeek )
                return 7 + (int)day;
            else if( day == dateFormat.FirstDayOfWeek )
                return 0;
            else
                return (int)day;
        }
        #endregion
    }
}
