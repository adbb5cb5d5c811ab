/*
 * Holds a whole number for an entity: assigned values are turned into an int by Normalise, text by
 * Parse, and CheckValue returns a message template with a {0} placeholder, or null when the value
 * passes. The value must lie within an inclusive range and have a minimum number of digits.
 * CompareTo orders these attributes for sorting.
 */
using System;
using System.Globalization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A whole number within a range.
    /// </summary>
    public class IntegerAttribute : AbstractAttribute, IComparable
    {
        /// <summary>
        /// Both bounds start at the full int range, so a constructor that omits them adds no range
        /// check. The one taking only minValue leaves the top open.
        /// </summary>
        private int minValue = int.MinValue;
        private int maxValue = int.MaxValue;

        public IntegerAttribute()
        {
        }

        public IntegerAttribute(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }

        public IntegerAttribute(int minValue, InformationDomainEnum informationDomain) : base(informationDomain)
        {
            this.minValue = minValue;
        }

        public IntegerAttribute(int minValue, int maxValue) : this(minValue, maxValue, noDomain)
        {
        }

        public IntegerAttribute(int minValue, int maxValue, InformationDomainEnum informationDomain) : base(informationDomain)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        /// <summary>0 while the attribute is null.</summary>
        public int Value
        {
            // A null attribute reads as 0 here, so check IsNull to tell null apart from a stored
            // 0.
            get { return RawValue == null ? 0 : (int)RawValue; }
            set { SetValue(value); }
        }

        public int PreviousValue
        {
            get { return RawPreviousValue == null ? 0 : (int)RawPreviousValue; }
        }

        public int MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }

        protected override object DefaultValue()
        {
            return 0;
        }

        protected override object Normalise(object newValue)
        {
            // Convert.ToInt32 rounds a tie to the even number (2.5 becomes 2) and throws
            // OverflowException outside the int range. Invariant culture keeps the parsing of
            // strings the same in every locale.
            return newValue == null ? null : (object)Convert.ToInt32(newValue, CultureInfo.InvariantCulture);
        }

        protected override object Parse(string text)
        {
            return int.Parse(text, CultureInfo.InvariantCulture);
        }

        protected override string CheckValue(object current)
        {
            int number = (int)current;
            if (number < minValue || number > maxValue)
            {
                return "{0} must be between " + minValue + " and " + maxValue + ".";
            }
            // Digits are counted without the sign, and the cast to long lets int.MinValue take its
            // absolute value without overflowing. For example, -42 gives "42", which is two
            // digits, so a MinLength of 3 fails.
            if (Math.Abs((long)number).ToString(CultureInfo.InvariantCulture).Length < MinLength)
            {
                return "{0} must have at least " + MinLength + " digits.";
            }
            return null;
        }

        /// <summary>Orders by value, nulls first.</summary>
        public int CompareTo(object obj)
        {
            IntegerAttribute other = (IntegerAttribute)obj;
            if (IsNull || other.IsNull)
            {
                // Nulls sort first: if this is null and other is not, false.CompareTo(true) gives
                // -1; the reverse gives 1, and two nulls are equal.
                return other.IsNull.CompareTo(IsNull);
            }
            return Value.CompareTo(other.Value);
        }
    }
}
