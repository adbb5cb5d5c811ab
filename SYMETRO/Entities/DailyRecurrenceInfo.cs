/*
 * Describes a daily recurrence in one of two modes chosen by EveryDay: a nonzero value repeats
 * every that many days, while zero means the weekdays listed in DaysOfOccurence. Validate checks
 * the chosen mode, GetNextEventDate and IsValidDate step or test dates under it, and ToString
 * renders it as text.
 */
using System;
using System.Collections;
using System.Text;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Class to contain the values that specify the recurrence pattern for events
    /// which recurr on a daily basis.
    /// </summary>
    public class DailyRecurrenceInfo
    {
        private int everyDay = 0;

        /// <summary>
        /// Items must be DayOfWeek values, since IndexOf compares them against DayOfWeek and
        /// ToString casts them to it.
        /// </summary>
        private ArrayList daysOfOccurence = new ArrayList();

        public DailyRecurrenceInfo()
        {
        }

        public int EveryDay
        {
            get
            {
                return this.everyDay;
            }
            set
            {
                this.everyDay = value;
            }
        }



        public ArrayList DaysOfOccurence
        {
            get
            {
                return this.daysOfOccurence;
            }
        }

        public ValidationErrors Validate()
        {
            ValidationErrors errors = new ValidationErrors();
            // Zero needs at least one weekday; the else branch catches only negative intervals,
            // because zero is handled above.
            if (this.EveryDay == 0)
            {
                if (this.DaysOfOccurence.Count == 0)
                {
                    errors.Add(new ValidationError("No days selected", "", null));                    
                }
            }
            else if (this.EveryDay <= 0)
            {
                errors.Add(new ValidationError("Invalid day value", "", null));
            }
            return errors;
        }

        public DateTime GetNextEventDate(DateTime currDate)
        {
            if (this.EveryDay != 0)
            {
                currDate = currDate.AddDays(this.EveryDay);
            }
            else
            {
                currDate = currDate.AddDays(1);
                // Weekday mode starts from the following day and steps forward until a listed
                // weekday is reached, e.g. with Monday and Thursday listed, a Monday gives the
                // Thursday three days later; the list must not be empty, as Validate requires.
                while (this.DaysOfOccurence.IndexOf(currDate.DayOfWeek) < 0)
                {
                    currDate = currDate.AddDays(1);
                }
            }
            return currDate;
        }

        public bool IsValidDate(DateTime date)
        {
            if (this.EveryDay != 0)
            {
                return true;
            }
            else
            {
                return this.DaysOfOccurence.IndexOf(date.DayOfWeek) >= 0;
            }
        }

        public override string ToString()
        {
            StringBuilder pattern = new StringBuilder();
            pattern.Append("Occurs every");

            // Weekday mode lists days comma-separated in stored order, e.g. "Occurs every Monday,
            // Friday"; an interval of 1 gives "Occurs every day" and 3 gives "Occurs every 3
            // days".
            if (EveryDay == 0)
            {
                for (int i = 0; i < this.DaysOfOccurence.Count; i++)
                {
                    DayOfWeek day = (DayOfWeek)this.DaysOfOccurence[i];
                    if (i < this.DaysOfOccurence.Count - 1)
                    {
                        pattern.AppendFormat(" {0},", day.ToString("G"));
                    }
                    else
                    {
                        pattern.AppendFormat(" {0}", day.ToString("G"));
                    }
                }
            }
            else if (1 == EveryDay)
            {
                pattern.Append(" day");
            }
            else
            {
                pattern.AppendFormat(" {0} days", EveryDay);
            }
            return pattern.ToString();
        }
    }
}
