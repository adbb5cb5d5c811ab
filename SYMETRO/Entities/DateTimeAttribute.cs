/*
 * Holds a date with its time of day as an attribute value, bounded by default by the first and
 * last dates DateAttribute gives for the database. It supplies the base class's hooks for the
 * default, normalising, parsing, database text and range checking. Unlike DateAttribute, it never
 * drops the time of day.
 */
using System;
using System.Globalization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A date with its time of day, within a range.
    /// </summary>
    public class DateTimeAttribute : AbstractAttribute
    {
        /// <summary>
        /// The upper bound is midnight at the start of its last day, so a later moment on that same
        /// day fails CheckValue.
        /// </summary>
        private DateTime minValue = DateAttribute.DBMinDate;
        private DateTime maxValue = DateAttribute.DBMaxDate;

        public DateTimeAttribute()
        {
        }

        public DateTimeAttribute(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }

        public DateTimeAttribute(DateTime minValue, DateTime maxValue) : this(minValue, maxValue, noDomain)
        {
        }

        public DateTimeAttribute(DateTime minValue, DateTime maxValue, InformationDomainEnum informationDomain) : base(informationDomain)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        /// <summary>DateTime.MinValue while the attribute is null.</summary>
        public DateTime Value
        {
            // A null value reads as DateTime.MinValue, so IsNull is the only way to tell an unset
            // value from a stored minimum.
            get { return RawValue == null ? DateTime.MinValue : (DateTime)RawValue; }
            set { SetValue(value); }
        }

        public DateTime PreviousValue
        {
            get { return RawPreviousValue == null ? DateTime.MinValue : (DateTime)RawPreviousValue; }
        }

        protected override object DefaultValue()
        {
            // The default keeps the current time of day, where DateAttribute defaults to today's
            // date only.
            return DateTime.Now;
        }

        protected override object Normalise(object newValue)
        {
            // No .Date truncation, so the time of day is kept. A DateTime passes through
            // unchanged, while text here is read with the invariant culture.
            return newValue == null ? null : (object)Convert.ToDateTime(newValue, CultureInfo.InvariantCulture);
        }

        protected override object Parse(string text)
        {
            // Text is read in the current culture, so the same string can give a different moment
            // under other regional settings.
            return DateTime.Parse(text, CultureInfo.CurrentCulture);
        }

        protected override string FormatForDatabase(object current)
        {
            // Written to whole seconds: 14:05:30.750 becomes 14:05:30.
            return ((DateTime)current).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        protected override string CheckValue(object current)
        {
            DateTime moment = (DateTime)current;
            // Compares full moments, inclusive at both ends.
            if (moment < minValue || moment > maxValue)
            {
                // The bounds use DateTime's default current-culture text, and the {0} placeholder
                // stays in the message.
                return "{0} must be between " + minValue + " and " + maxValue + ".";
            }
            return null;
        }
    }
}
