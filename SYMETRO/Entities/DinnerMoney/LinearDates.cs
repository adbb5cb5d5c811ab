using System;
using System.Collections.Generic;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// LinearDates class presents a set of LinearDates.
    /// </summary>
    public class LinearDates : List<LinearDate>
	{
        /// <summary>
        /// Built once per process from the interface label, so a later label change is not seen.
        /// </summary>
        private static readonly string todayText = "<" + Entities.Cache.UserInterfaceLabel("Today") + ">";
  
 
		public LinearDates()
		{
		}
		
		/// <summary>
		/// See if this collection contains a date. If it does
		/// return it, otherwise return null
		/// </summary>
		public LinearDate ContainsDate(DateTime date)
		{
			// The time is dropped to match the stored day-only dates.
			date = date.Date; // ignore time
			foreach (LinearDate judge in this) 
			{
				if (judge.Date == date)
				{
					return judge;
				}
			}
			return null;
		}

        /// <summary>
        /// Get whether any date is in the dateRange
        /// </summary>
        public bool Intersects(DateRange dateRange)
        {
            // A null range is refused here, but Intersection returns an empty result for null.
            if (dateRange == null)
                throw new ArgumentNullException("dateRange");
            foreach (LinearDate judge in this)
            {
                if (dateRange.ContainsDate(judge.Date))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Return a LinearTimeLine (this could contain only one date!)
        /// Could be empty if there is no intersection
        /// </summary>
        public LinearDates Intersection(DateRange dateRange, bool addToday)
        {
            // A new list is returned; the LinearDate objects in it are shared with this list.
            LinearDates intersection = new LinearDates();
            if (dateRange == null) 
                return intersection; // all dates are after null!
            foreach (LinearDate judge in this)
            {
                if (dateRange.ContainsDate(judge.Date))
                {
                    intersection.Add(judge);
                }
            }
            DateTime today = DateTime.Today;
            if (addToday && dateRange.ContainsDate(today))
            {
                // Description is today then optionally any other description
                string newDescription = todayText;
                // If today is already in the result, it is replaced by one entry whose description
                // starts with the today marker, for example "<Today>, Open Day".
                LinearDate existingLinearDate = intersection.ContainsDate(today);
                if (existingLinearDate != null)
                {
                    // remove existing date and append it's description
                    newDescription = string.Format("{0}, {1}", newDescription, existingLinearDate.Description);
                    intersection.Remove(existingLinearDate);
                }
                intersection.Add(new LinearDate(today, newDescription));
                // Sorting puts the added today entry in date order.
                intersection.Sort();
            }
            return intersection;
        }
	}
}
