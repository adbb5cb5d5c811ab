using System;
using System.Diagnostics;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Represents a date and a description
    /// </summary>
    [DebuggerDisplay("Date={date}, Description={description}")]
    public class LinearDate : IComparable
    {
        /// <summary>
        /// A single day with a description; instances cannot be changed.
        /// </summary>
        private readonly DateTime date;
        private readonly string description;

        public LinearDate(DateTime date, string description)
        {
            // The time is dropped so that comparisons and equality go by day only.
            this.date = date.Date; // force to just day
            this.description = description;
        }

        public DateTime Date
        {
            get
            {
                return this.date;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
        }

        #region IComparable implementation

        /// <summary>
        /// Compare this instance to a specified object (implements IComparable).
        /// </summary>
        /// <param name="obj">The object to compare to.</param>
        /// <returns>A signed number indicating the relative values of this instance and the value parameter.  Zero if the two objects are
        /// the same or both null.  1 if this instance is greater, and -1 if this instance is less.  Not implemented if given an object
        /// not of the same class.</returns>
        int IComparable.CompareTo(object obj)
        {
            // A non-null instance is ranked above null, as IComparable requires.
            if (obj == null)
                return 1; // anything is greater than null, even null!
            if (!(obj is LinearDate))
                throw new ArgumentException("Object must be of type LinearDate");

            LinearDate judge = (LinearDate)obj;
            // Only the day is compared; two dates on the same day rank equal whatever their
            // descriptions.
            return Date.CompareTo(judge.Date);
        }
        #endregion
	}
}
