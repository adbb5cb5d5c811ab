/*
 * Pairs one date with its own list of event instances, and orders days by date so a collection of
 * them can be sorted chronologically.
 */
using System;

namespace SYMETRO.Entities
{
    public class CalendarDay : IComparable
    {
        private DateTime date;
        private EventInstances events = new EventInstances();

        public CalendarDay(DateTime date)
        {
            this.date = date;
        }

        public DateTime Date
        {
            get
            {
                return this.date;
            }
        }

        public EventInstances Events
        {
            get
            {
                return this.events;
            }
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // The argument must be a CalendarDay; the whole DateTime is compared, so two days that
            // differ only in time of day do not compare equal.
            CalendarDay cd = obj as CalendarDay;
            if (this.Date < cd.Date)
            {
                return -1;
            }
            else if (this.Date > cd.Date)
            {
                return 1;
            }
            return 0;
        }

        #endregion
    }
}
