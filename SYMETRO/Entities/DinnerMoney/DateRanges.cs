using System;
using System.Collections.Generic;
using System.Text;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// DateRanges represents a time line allowing for spaces where the DateRanges don't provide coverage.
    /// </summary>
    public class DateRanges : List<DateRange>
    {
        #region Construction

        /// <summary>
        /// A list of date ranges that may leave gaps and, when filled with AddClone, may overlap.
        /// </summary>
        public DateRanges()
        {
        }
        #endregion

        /// <summary>
        /// Add a DateRange to the DateRanges. Just add it - don't care if it intersects something else,
        /// since the date range might have open ended dates. Note, we deliberately add a copy so the original
        /// can't be modified by the client code.
        /// </summary>
        public void AddClone(DateRange dateRange)
        {
            // The copy means later edits to the caller's range do not reach this list.
            Add(new DateRange(dateRange));
        }

        /// <summary>
        /// Add a bunch of date ranges (continuous and disjoint).
        /// </summary>
        public void AddClone(DateRanges dateRanges)
        {
            foreach (DateRange dateRange in dateRanges)
            {
                AddClone(dateRange);
            }
        }
        /// <summary>
        /// Add a DateRange to the DateRanges,
        /// Then joinTogether those date ranges 
        /// which are adjacent to each other and have similar properties.
        /// </summary>
        public void UpdateAndMunge(DateRange dateRange)
        {
            // Merging comes before sorting so that the merged ranges are the ones sorted.
            AddClone(dateRange);
            mungeDates(); 
            Sort();
        }
        /// <summary>
        /// All ranges are added before a single merge pass, not merged one at a time.
        /// </summary>
        public void UpdateAndMunge(DateRanges dateRanges)
        {
            foreach (DateRange dateRange in dateRanges)
            {
                AddClone(dateRange);
            }
            mungeDates();
            Sort();
        }


        /// <summary>
        /// Remove a DateRange from the DateRanges and allow the gap to exist.
        /// </summary>
        public void RemoveAndHeal(DateRange dateRange)
        {
            // Runs backwards so RemoveAt and the Add for a split do not move items not yet
            // visited.
            for (int i = Count - 1; i >= 0; i--)
            {
                DateRange oldDateRange = this[i]; // cache it in case we remove from collection
                // Range lies wholly inside the removed span, so it is dropped.
                if (oldDateRange.StartDate >= dateRange.StartDate
                    && oldDateRange.EndDate <= dateRange.EndDate)
                {
                    RemoveAt(i);
                }
                else if (oldDateRange.StartDate < dateRange.StartDate
                         && oldDateRange.EndDate > dateRange.EndDate)
                {
                    // Removed span lies inside this range: the tail after the span is added as a
                    // new range and the head is cut. For example 1 to 30 less 10 to 12 gives 1 to
                    // 9 at 23:59 and 13 to 30.
                    Add(new DateRange(dateRange.EndDate.AddDays(1D).Date, oldDateRange.EndDate, oldDateRange.StartDateAttribute.InformationDomain));
                    oldDateRange.EndDate = dateRange.StartDate.AddDays(-1D).Date.AddHours(23).AddMinutes(59);
                }
                else if (oldDateRange.StartDate < dateRange.StartDate
                    && oldDateRange.EndDate >= dateRange.StartDate)
                {
                    // Overlaps only the start of the span, so the range ends at 23:59 on the day
                    // before.
                    oldDateRange.EndDate = dateRange.StartDate.AddDays(-1D).Date.AddHours(23).AddMinutes(59);
                }
                else if (oldDateRange.StartDate <= dateRange.EndDate
                     && oldDateRange.EndDate > dateRange.EndDate)
                {
                    // Overlaps only the end of the span, so the range starts at midnight on the
                    // day after.
                    oldDateRange.StartDate = dateRange.EndDate.AddDays(1D).Date; 
                }
            }
        }

        /// <summary>
        /// Remove a bunch of date ranges (continuous and disjoint) from those in the
        /// DateRanges and allow the gaps to exist.
        /// </summary>
        public void RemoveAndHeal(DateRanges dateRanges)
        {
            // Each range is removed in turn, so the result reflects them all.
            foreach (DateRange dateRange in dateRanges)
            {
                RemoveAndHeal(dateRange);
            }
        }

        /// <summary>
        /// Does this DateRanges cover the specified date?
        /// </summary>
        public bool ContainsDate(DateTime dateToCheck)
        {
            // True if any range holds the date; an empty list gives false.
            foreach (DateRange judge in this)
            {
                if (judge.ContainsDate(dateToCheck))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does this DateRanges intersect the specified DateRange?
        /// </summary>
        public bool Intersects(DateRange otherDateRange)
        {
            foreach (DateRange judge in this)
            {
                if (otherDateRange.Intersects(judge))
                {
                    return true;
                }
            }
            return false;
        }
 
        /// <summary>
        /// Does this DateRanges intersect the specified DateRanges?
        /// </summary>
        public bool Intersects(DateRanges otherDateRanges)
        {
            // True if any range here meets any range in the other list.
            foreach (DateRange judge in this)
            {
                if (otherDateRanges.Intersects(judge))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Get the date range that is the intersection of this and the otherTimeline. May be empty
        /// </summary>
        public DateRanges Intersection(DateRange otherDateRange)
        {
            // The result is merged as it is built, so overlapping parts join into fewer ranges.
            DateRanges intersection = new DateRanges();
            foreach (DateRange judge in this)
            {
                DateRange intersectionDateRange = judge.Intersection(otherDateRange);
                if (intersectionDateRange != null)
                {
                    intersection.UpdateAndMunge(intersectionDateRange);
                }
            }
            return intersection;
        }
        /// <summary>
        /// Get the date range that is the intersection of this and the otherTimeline. May be empty
        /// </summary>
        public DateRanges Intersection(DateRanges otherDateRanges)
        {
            // Every pair is tried, so the cost grows with the product of the two counts.
            DateRanges intersection = new DateRanges();
            foreach (DateRange judge in this)
            {
                foreach (DateRange otherDateRange in otherDateRanges)
                {
                    DateRange intersectionDateRange = judge.Intersection(otherDateRange);
                    if (intersectionDateRange != null)
                    {
                        intersection.UpdateAndMunge(intersectionDateRange);
                    }
                }
            }
            return intersection;
        }
        /// <summary>
        /// Convert to string
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // For example "{<Empty>}" for no ranges, else "{a, b}".
            sb.Append("{");
            foreach (DateRange judge in this)
            {
                if (sb.Length > 1) sb.Append(", ");
                sb.Append(judge);
            }
            if (sb.Length == 1) sb.Append("<Empty>");
            sb.Append("}");
            return sb.ToString();
        }
        #region Private Methods
       
        /// <summary>
        /// Merges until no pair touches or overlaps, so at the end all ranges are disjoint and
        /// apart.
        /// </summary>
        private void mungeDates()
        {
            // Each pass merges only one pair and the list changes, so the search starts again
            // after each.
            do
            {
            }
            while (mungeOneDateRangePair());
        }
        /// <summary>
        ///  Look for a pair of date ranges that either intersect or that adjoin each other.
        ///  Munge them together into one date range. 
        ///  Return true if we did a munge, since the caller then might want to loop and munge some more.
        /// </summary>
        private bool mungeOneDateRangePair()
        {
            // Finds the first touching or overlapping pair, widens the first range to cover both
            // and removes the second.
            if (Count > 1)
            {
                for (int i = 0; i < Count; i++)
                {
                    DateRange judgeI = this[i];
                    for (int j = Count - 1; j >= 0; j--)
                    {
                        DateRange judgeJ = this[j];
                        if (i != j && judgeI.IntersectsOrAdjoins(judgeJ))
                        {
                            judgeI.StartDate = earliest(judgeI.StartDate, judgeJ.StartDate);
                            judgeI.EndDate = latest(judgeI.EndDate, judgeJ.EndDate);
                            // Removing j is safe because the method returns straight away, before
                            // the loops go on.
                            RemoveAt(j);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Return the earlier of two dates
        /// </summary>
        private static DateTime earliest(DateTime d1, DateTime d2)
        {
            return d1 < d2 ? d1 : d2;
        }

        /// <summary>
        /// Return the later of two dates
        /// </summary>
        private static DateTime latest(DateTime d1, DateTime d2)
        {
            return d1 > d2 ? d1 : d2;
        }
        #endregion
    }
}
