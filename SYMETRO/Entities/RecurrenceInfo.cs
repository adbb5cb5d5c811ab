using System;
using System.Globalization;
using System.Text;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Calendar event recurrence information
	/// </summary>
	public class RecurrenceInfo
    {
        #region Private Members

        private RecurrencePattern pattern;
        private bool skipHoliday;
        /// <summary>
        /// The defaults MinValue and MaxValue stand for no time set, and that pair never counts as
        /// AllDayEvent.
        /// </summary>
        private TimeSpan startTime = TimeSpan.MinValue;
        private TimeSpan endTime = TimeSpan.MaxValue;
        private DateTime startDate = DateTime.MinValue;
        private DateTime endDate = DateTime.MaxValue;
        private int occurrencesCount;

        private DailyRecurrenceInfo dailyRecurrenceInfo;
        private WeeklyRecurrenceInfo weeklyRecurrenceInfo;
        private MonthlyRecurrenceInfo monthlyRecurrenceInfo;
        #endregion

		public RecurrenceInfo()
		{}

        #region Public Properties

        public RecurrencePattern Pattern
        {
            get { return this.pattern; }
            set
            {
                // Setting the pattern drops the settings of the previous pattern and makes a fresh
                // sub-object. Set Pattern before touching the Daily, Weekly or Monthly info,
                // because only the one that matches is non-null.
                pattern = value;
                this.dailyRecurrenceInfo = null;
                this.weeklyRecurrenceInfo = null;
                this.monthlyRecurrenceInfo = null;
                switch( pattern )
                {
                    case RecurrencePattern.Daily:
                        dailyRecurrenceInfo = new DailyRecurrenceInfo();
                        break;
                    case RecurrencePattern.Weekly:
                        weeklyRecurrenceInfo = new WeeklyRecurrenceInfo();
                        break;
                    case RecurrencePattern.Monthly:
                        monthlyRecurrenceInfo = new MonthlyRecurrenceInfo();
                        break;
                    default:
                        break;
                }
            }
        }

        public TimeSpan StartTime
        {
            get { return this.startTime; }
            set { this.startTime = value; }
        }

        public TimeSpan EndTime
        {
            get { return this.endTime; }
            set { this.endTime = value; }
        }

        public bool AllDayEvent
        {
            // Ignores seconds, so 00:00 to 23:59:30 still counts as all day.
            get { return StartTime.Hours==0 && StartTime.Minutes==0 && 23==EndTime.Hours && 59==EndTime.Minutes; }
        }

        public bool SkipHoliday
        {
            get { return this.skipHoliday; }
            set { this.skipHoliday = value; }
        }

        public DateTime StartDate
        {
            get { return this.startDate; }
            set { this.startDate = value; }
        }

        public DateTime EndDate
        {
            get { return this.endDate; }
            set { this.endDate = value; }
        }

        public int OccurrencesCount
        {
            get { return this.occurrencesCount; }
            set { this.occurrencesCount = value; }
        }

        public DailyRecurrenceInfo DailyRecurrenceInfo
        {
            get { return this.dailyRecurrenceInfo; }
        }

        public WeeklyRecurrenceInfo WeeklyRecurrenceInfo
        {
            get { return this.weeklyRecurrenceInfo; }
        }

        public MonthlyRecurrenceInfo MonthlyRecurrenceInfo
        {
            get { return this.monthlyRecurrenceInfo; }
        }
        #endregion

        /// <summary>
        /// Validate this object
        /// </summary>
        /// <returns></returns>
        public ValidationErrors Validate()
        {
            ValidationErrors errors = new ValidationErrors();

            // Category specific validation
            switch( Pattern )
            {
                case RecurrencePattern.Daily:
                    errors.Add( this.dailyRecurrenceInfo.Validate() );
                    break;
                case RecurrencePattern.Weekly:
                    errors.Add( this.weeklyRecurrenceInfo.Validate() );
                    break;
                case RecurrencePattern.Monthly:
                    errors.Add( this.monthlyRecurrenceInfo.Validate() );
                    break;
            }
            return errors;
        }

        /// <summary>
        /// Get the first date that would match this recurrence pattern
        /// </summary>
        public DateTime GetFirstEventDate( DateTime currDate )
        {

            // In this method we are only interested in returning the 
            // first matching date of the event. In the monthly 
            // recurrence, the start date of a recurring event
            // can vary.  For instance, if the pattern showed that
            // it first occurs every month, then the first matching date
            // could be a difference months, depending on your starting date.
            // The below code basically works the date backwards until it
            // determines the correct start time of the first month.

            if( Pattern == RecurrencePattern.Monthly )
            {
                // Moves back one full interval and steps forward again, so the first date can fall
                // in the same month as currDate. For example, with every 2 months from 10 March,
                // the search starts from 10 January and lands in March.
                int mn = - this.MonthlyRecurrenceInfo.EveryMonth;
                currDate = this.MonthlyRecurrenceInfo.GetNextEventDate( currDate.AddMonths( mn ) );
            }
            else
                currDate = GetNextEventDate( currDate );

            // The below code just means to determines the date that will
            // immediately follow the currecnt date.  It is used in the other
            // areas of code except here. Thus, I separated it to its own function
            // named GetNextEventDate and called this method GetFirstEventDate to
            // make things easy to understand.
            return currDate;
        }
        
        /// <summary>
        /// Get the next date that would match this recurrence pattern
        /// </summary>
        public DateTime GetNextEventDate( DateTime currDate )
        {
            // With no recognised pattern the date is returned unchanged, so a loop waiting for the
            // date to move on would never end.
            switch( Pattern )
            {
                case RecurrencePattern.Daily:
                    currDate = this.DailyRecurrenceInfo.GetNextEventDate( currDate );
                    break;
                case RecurrencePattern.Weekly:
                    currDate = this.WeeklyRecurrenceInfo.GetNextEventDate( currDate );
                    break;
                case RecurrencePattern.Monthly:
                    currDate = this.MonthlyRecurrenceInfo.GetNextEventDate( currDate );
                    break;
                default:
                    break;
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
            switch( Pattern )
            {
                case RecurrencePattern.Daily:
                    return this.DailyRecurrenceInfo.IsValidDate( date );
                case RecurrencePattern.Weekly:
                    return this.WeeklyRecurrenceInfo.IsValidDate( date );
                case RecurrencePattern.Monthly:
                    return this.MonthlyRecurrenceInfo.IsValidDate( date );
                default:
                    break;
            }
            // A pattern that is not Daily, Weekly or Monthly never matches any date.
            return false;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            switch( Pattern )
            {
                case RecurrencePattern.Daily:
                    sb.Append( this.DailyRecurrenceInfo.ToString() );
                    break;
                case RecurrencePattern.Weekly:
                    sb.Append( this.WeeklyRecurrenceInfo.ToString() );
                    break;
                case RecurrencePattern.Monthly:
                    sb.Append( this.MonthlyRecurrenceInfo.ToString() );
                    break;
                default:
                    break;
            }

            sb.AppendFormat( " effective {0}", StartDate.ToShortDateString() );
            // A count of zero means the end date bounds the series; any other count is shown
            // instead of the end date.
            if( OccurrencesCount == 0 )
                sb.AppendFormat( " until {0}", EndDate.ToShortDateString() );
            else
                sb.AppendFormat( " for {0} times", OccurrencesCount );

            if( AllDayEvent )
                sb.Append( " all day." );
            else if( StartTime != TimeSpan.MinValue && EndTime != TimeSpan.MaxValue )
            {
                // A TimeSpan is added to day zero only so it can be shown with the culture's short
                // time format.
                DateTime sd = new DateTime(0);
                DateTime ed = new DateTime(0);

                // Convert into a date time
                sd += StartTime;
                ed += EndTime;
                sb.AppendFormat( " from {0}", sd.ToShortTimeString() );
                sb.AppendFormat( " to {0}", ed.ToShortTimeString() );
                sb.Append( "." );
            }

            if( SkipHoliday )
                sb.Append( " Skip holiday." );

            return sb.ToString();
        }
	}
}
