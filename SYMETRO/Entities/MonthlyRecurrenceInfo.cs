/*
 * Describes a monthly recurrence, repeating every EveryMonth months, either as a fixed day number
 * or as a chosen weekday in the first to fourth or last week of the month. GetNextEventDate moves
 * forward by the interval, rewinds to the 1st and then picks the day. IsValidDate reuses it to
 * test a single date, and Validate checks the ranges that both rely on.
 */
using System;
using System.Text;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Monthly calendar event recurrence info
	/// </summary>
	public class MonthlyRecurrenceInfo
    {
        #region Private Members

        private int everyMonth;
        /// <summary>
        /// Zero selects weekday mode using dayOfWeekToOccur and dayOfWeekRecurrence; any other
        /// value is a fixed day of the month.
        /// </summary>
        private int dayToOccur;
        private DayOfWeek dayOfWeekToOccur;
        private DayOfWeekRecurrence dayOfWeekRecurrence;
        #endregion

        public MonthlyRecurrenceInfo()
		{}

        #region Public Properties

        public int EveryMonth
        {
            get { return this.everyMonth; }
            set { this.everyMonth = value; }
        }

        public int DayToOccur
        {
            get { return this.dayToOccur; }
            set { this.dayToOccur = value; }
        }

        public DayOfWeek DayOfWeekToOccur
        {
            get { return this.dayOfWeekToOccur; }
            set { this.dayOfWeekToOccur = value; }
        }

        public DayOfWeekRecurrence DayOfWeekRecurrence
        {
            get { return this.dayOfWeekRecurrence; }
            set { this.dayOfWeekRecurrence = value; }
        }
        #endregion

        /// <summary>
        /// Validate this object
        /// </summary>
        /// <returns></returns>
        public ValidationErrors Validate()
        {
            ValidationErrors errors = new ValidationErrors();

            // Zero is skipped because it selects weekday mode; 1 to 31 is accepted for any month
            // because GetNextEventDate clamps to the month length, so 31 in a 30-day month lands
            // on the 30th.
            if( DayToOccur != 0 )
            {
                if( DayToOccur < 0 || DayToOccur > 31 )
                    errors.Add( new ValidationError( "Invalid day value", "", null ));
            }
            if( EveryMonth < 1 || EveryMonth > 12 )
                errors.Add( new ValidationError( "Invalid month value", "", null ));

            return errors;
        }

        /// <summary>
        /// Get the next date that would match this recurrence pattern
        /// </summary>
        public DateTime GetNextEventDate( DateTime currDate )
        {
            // Add next n months
            currDate = currDate.AddMonths( EveryMonth );

            // Start at beginning of month
            while( currDate.Day > 1 )
                currDate = currDate.AddDays( -1 );

            // Choose a fixed date if specified else, a specific day of a specific week
            if( DayToOccur != 0 )
                currDate = currDate.AddDays( Math.Min( DayToOccur, DateTime.DaysInMonth( currDate.Year, currDate.Month ) ) - 1 );
            else
            {
                // Steps forward from the 1st by at most six days to the first matching weekday;
                // the switch then adds whole weeks.
                while( currDate.DayOfWeek != DayOfWeekToOccur )
                    currDate = currDate.AddDays( 1 );

                switch( DayOfWeekRecurrence )
                {
                    case DayOfWeekRecurrence.Second:
                        currDate = currDate.AddDays( 7 );
                        break;
                    case DayOfWeekRecurrence.Third:
                        currDate = currDate.AddDays( 14 );
                        break;
                    case DayOfWeekRecurrence.Fourth:
                        currDate = currDate.AddDays( 21 );
                        break;
                    // Last jumps to the fourth occurrence and adds one more week only if it still
                    // fits: when the first Monday is the 1st of a 31-day month, the 22nd becomes
                    // the 29th; when it is the 5th, the 26th stays because 33 exceeds 31.
                    case DayOfWeekRecurrence.Last:
                        currDate = currDate.AddDays( 21 );
                        if( currDate.Day + 7 <= DateTime.DaysInMonth( currDate.Year, currDate.Month ) )
                            currDate = currDate.AddDays( 7 );
                        break;
                    // First, and any value not listed, keep the first occurrence found above.
                    case DayOfWeekRecurrence.First:         // It's already first week
                    default:
                        break;
                }
            }
            return currDate;
        }

        /// <summary>
        /// Check if the specified date occurs on the pattern
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public bool IsValidDate( DateTime date )
        {
            // Grab informations about my start date
            DateTime nextEvent = GetNextEventDate( date.AddMonths( -EveryMonth ) );

            // Loop through till my beginning of my end date
            while( nextEvent < date )
                nextEvent = GetNextEventDate( nextEvent );

            // Starting one interval back makes GetNextEventDate land in the date's own month, so
            // the result is true only when the date is that month's computed day. For example,
            // with EveryMonth 2 and 15 March, the search starts from 15 January, reaches the March
            // occurrence, and returns true only if that is the 15th.
            return nextEvent == date;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append( "Occurs every " );
            // Weekday mode prints the lowercased recurrence name and then the weekday, e.g.
            // "Occurs every last Friday every month". Fixed mode prints "day" for 1 and "15 days"
            // for 15.
            if( DayToOccur == 0 )
            {
                sb.AppendFormat( DayOfWeekRecurrence.ToString( "G" ).ToLower() );
                sb.AppendFormat( " {0}", DayOfWeekToOccur.ToString( "G" ) );
            }
            else if( DayToOccur == 1 )
                sb.AppendFormat( "day" );
            else
                sb.AppendFormat( "{0} days", DayToOccur );

            // An interval of 1 reads "every month"; any other value prints the number, e.g. "
            // every 3 months".
            if( EveryMonth == 1 )
                sb.Append( " every month" );
            else
                sb.AppendFormat( " every {0} months", EveryMonth );
            return sb.ToString();
        }
	}
}
