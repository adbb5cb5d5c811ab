using System;
using System.Globalization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A date, without its time of day, within a range.
    /// </summary>
    public class DateAttribute : AbstractAttribute, IComparable
    {
        /// <summary>How a date closing a range is read: as the day itself, or up to the end of that day.</summary>
        public enum DateMode
        {
            Date,
            RangeEndDate
        }

        /// <summary>The first and last dates the database holds.</summary>
        public static readonly DateTime DBMinDate = new DateTime(1753, 1, 1);
        public static readonly DateTime DBMaxDate = new DateTime(9999, 12, 31);

        private DateTime minValue = DBMinDate;
        private DateTime maxValue = DBMaxDate;
        private DateMode mode = DateMode.Date;

        public DateAttribute()
        {
        }

        public DateAttribute(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }

        public DateAttribute(DateTime minValue, DateTime maxValue) : this(minValue, maxValue, noDomain)
        {
        }

        public DateAttribute(DateTime minValue, DateTime maxValue, InformationDomainEnum informationDomain) : base(informationDomain)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        /// <summary>DateTime.MinValue while the attribute is null.</summary>
        public DateTime Value
        {
            get { return RawValue == null ? DateTime.MinValue : (DateTime)RawValue; }
            set { SetValue(value); }
        }

        public DateTime PreviousValue
        {
            get { return RawPreviousValue == null ? DateTime.MinValue : (DateTime)RawPreviousValue; }
        }

        public DateTime MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }

        public DateTime MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }

        public DateMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        protected override object DefaultValue()
        {
            return DateTime.Today;
        }

        protected override object Normalise(object newValue)
        {
            return newValue == null ? null : (object)Convert.ToDateTime(newValue, CultureInfo.InvariantCulture).Date;
        }

        protected override object Parse(string text)
        {
            return DateTime.Parse(text, CultureInfo.CurrentCulture);
        }

        protected override string FormatForDatabase(object current)
        {
            return ((DateTime)current).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>The date in the given format (invariant culture), or empty text when null.</summary>
        public string ToString(string format)
        {
            return IsNull ? string.Empty : Value.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>A range-end date goes to the database as the last moment of its day.</summary>
        public override object ToSQLCommandParameter(IProtectedValueDecoder decoder)
        {
            if (IsNull)
            {
                return DBNull.Value;
            }
            return mode == DateMode.RangeEndDate ? Value.AddDays(1).AddSeconds(-1) : Value;
        }

        protected override string CheckValue(object current)
        {
            DateTime date = (DateTime)current;
            if (date < minValue.Date || date > maxValue.Date)
            {
                return "{0} must be between " + minValue.ToShortDateString() + " and " + maxValue.ToShortDateString() + ".";
            }
            return null;
        }

        /// <summary>Orders by date, nulls first.</summary>
        public int CompareTo(object obj)
        {
            DateAttribute other = (DateAttribute)obj;
            if (IsNull || other.IsNull)
            {
                return other.IsNull.CompareTo(IsNull);
            }
            return Value.CompareTo(other.Value);
        }
    }
}
