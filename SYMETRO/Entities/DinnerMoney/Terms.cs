using System;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Represents a collection of terms.
    /// </summary>
    public class Terms : List<Term>
    {
        /// <summary>
        /// Public constructor from database.
        /// </summary>
        /// <param name="dataTable">DataTable from which the term collection is populated.</param>
        /// <exception cref="ArgumentNullException">dataTable is null.</exception>
        public Terms(DataTable dataTable)
        {
            // An empty table is accepted and gives an empty collection; only null is rejected.
            if (dataTable == null) throw new ArgumentNullException("dataTable");

            foreach (DataRow dataRow in dataTable.Rows)
            {
                Term term = new Term(dataRow);
                this.Add(term);
            }
        }

        /// <summary>
        /// Does any term include the given date?
        /// </summary>
        /// <param name="dateToCheck">The date to consider as being between two given dates.</param>
        /// <returns>True if date is between, or equal to, one of the two given dates.</returns>
        public bool ContainsDate(DateTime dateToCheck)
        {
            // True as soon as any term contains the date; an empty collection gives false.
            foreach (Term term in this)
            {
                if (term.ContainsDate(dateToCheck)) return true;
            }
            return false;
        }

        /// <summary>
        /// Find the term containing the specified date, if any.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns>The term containing the specified date, if any, otherwise null.</returns>
        public Term ContainingTerm(DateTime date)
        {
            // Returns the first matching term in list order, so with overlapping terms the earlier
            // loaded one wins.
            foreach (Term term in this)
            {
                if (term.ContainsDate(date)) return term;
            }
            return null;
        }

        /// <summary>
        /// The current term, if any.
        /// </summary>
        public Term CurrentTerm { get { return ContainingTerm(dateTimeNow); } }


        /// <summary>
        /// Determines what the next term is.
        /// If there is no current term, return a term in the future (if any).
        /// </summary>
        public Term NextTerm
        {
            get
            {
                // Picks the term with the earliest start strictly after now, so a term starting
                // today but earlier than now is skipped. This does not depend on a current term
                // existing, and null means no later term.
                DateTime date = dateTimeNow;
                DateTime startDate = DateTime.MaxValue;
                Term nextTerm = null;

                foreach (Term term in this)
                {
                    // Strict comparison: when two terms share the same earliest start, the first
                    // in list order is kept.
                    if (term.StartDate > date && term.StartDate < startDate)
                    {
                        nextTerm = term;
                        startDate = term.StartDate;
                    }
                }
                return nextTerm;
            }
        }

        [CoverageExcludeAttribute]
        private static DateTime dateTimeNow {
            get { return DateTime.Now; }
        }
    }
}
