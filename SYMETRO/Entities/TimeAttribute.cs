/*
 * Holds a time of day as a TimeSpan and checks it against a minimum and maximum, which default to
 * midnight through 23:59:59. It plugs into the base attribute's hooks. DateTime input is cut down
 * to its time of day, text is parsed with the invariant culture, database output is written as
 * hours, minutes and seconds, and a value out of range yields a message template.
 */
using System;
using System.Globalization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A time of day, within a range.
    /// </summary>
    public class TimeAttribute : AbstractAttribute, IComparable
    {
        private TimeSpan minValue = TimeSpan.Zero;
        /// <summary>
        /// A value with fractional seconds past 23:59:59, such as 23:59:59.5, fails the default
        /// range.
        /// </summary>
        private TimeSpan maxValue = new TimeSpan(23, 59, 59);

        public TimeAttribute(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }

        public TimeAttribute(TimeSpan minValue, TimeSpan maxValue, InformationDomainEnum informationDomain) : base(informationDomain)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        /// <summary>Midnight while the attribute is null.</summary>
        public TimeSpan Value
        {
            get { return RawValue == null ? TimeSpan.Zero : (TimeSpan)RawValue; }
            set { SetValue(value); }
        }

        protected override object DefaultValue()
        {
            return TimeSpan.Zero;
        }

        /// <summary>A date and time read from the database keeps only its time of day.</summary>
        protected override object Normalise(object newValue)
        {
            if (newValue is DateTime)
            {
                return ((DateTime)newValue).TimeOfDay;
            }
            return newValue;
        }

        protected override object Parse(string text)
        {
            return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
        }

        protected override string FormatForDatabase(object current)
        {
            // Days and fractions of a second are dropped. For example, 1.02:03:04.5 is written as
            // "02:03:04".
            return ((TimeSpan)current).ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
        }

        protected override string CheckValue(object current)
        {
            TimeSpan time = (TimeSpan)current;
            if (time < minValue || time > maxValue)
            {
                // The {0} is left for the caller to fill in. The bounds appear as TimeSpan text,
                // such as "00:00:00".
                return "{0} must be between " + minValue + " and " + maxValue + ".";
            }
            return null;
        }

        /// <summary>Orders by time of day, nulls first.</summary>
        public int CompareTo(object obj)
        {
            // An object that is not a TimeAttribute makes the cast throw InvalidCastException.
            TimeAttribute other = (TimeAttribute)obj;
            if (IsNull || other.IsNull)
            {
                // If this is null and the other is not, false.CompareTo(true) gives -1, so this
                // sorts first. If both are null, the result is 0.
                return other.IsNull.CompareTo(IsNull);
            }
            return Value.CompareTo(other.Value);
        }
    }
}
