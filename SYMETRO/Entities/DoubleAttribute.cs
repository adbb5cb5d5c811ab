/*
 * Holds a nullable double for an entity field, checks it against an inclusive range and a count of
 * decimal places, and converts it between display text in the current culture and database text in
 * the invariant culture. The overrides supply the base class's default, normalised value, parsing,
 * database text and check, and their (double) casts rely on the stored value being a boxed double.
 */
using System;
using System.Globalization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A number with a fractional part, within a range, shown to a number of decimal places.
    /// </summary>
    public class DoubleAttribute : AbstractAttribute
    {
        /// <summary>
        /// With these defaults the range check never fails for a finite number, and two decimal
        /// places apply unless a constructor or DecimalPlaces sets another count.
        /// </summary>
        private double minValue = double.MinValue;
        private double maxValue = double.MaxValue;
        private int decimalPlaces = 2;

        public DoubleAttribute()
        {
        }

        public DoubleAttribute(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }

        public DoubleAttribute(double minValue, double maxValue) : this(minValue, maxValue, noDomain)
        {
        }

        public DoubleAttribute(double minValue, double maxValue, InformationDomainEnum informationDomain) : base(informationDomain)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        public DoubleAttribute(double minValue, double maxValue, int decimalPlaces) : this(minValue, maxValue, decimalPlaces, noDomain)
        {
        }

        public DoubleAttribute(double minValue, double maxValue, int decimalPlaces, InformationDomainEnum informationDomain) : base(informationDomain)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.decimalPlaces = decimalPlaces;
        }

        /// <summary>0 while the attribute is null.</summary>
        public double Value
        {
            get { return RawValue == null ? 0 : (double)RawValue; }
            set { SetValue(value); }
        }

        public double PreviousValue
        {
            get { return RawPreviousValue == null ? 0 : (double)RawPreviousValue; }
        }

        public double MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }

        public double MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }

        public int DecimalPlaces
        {
            get { return decimalPlaces; }
            set { decimalPlaces = value; }
        }

        /// <summary>A number written to this attribute's decimal places.</summary>
        public string ToFormattedString(double number)
        {
            // "F" plus the count gives fixed-point text, so 1234.5 with two places reads 1234.50,
            // with the current culture's decimal separator.
            return number.ToString("F" + decimalPlaces, CultureInfo.CurrentCulture);
        }

        protected override object DefaultValue()
        {
            // The literal is 0.0 so the box holds a double; a boxed int would make the (double)
            // unboxing in the other members throw.
            return 0.0;
        }

        protected override object Normalise(object newValue)
        {
            // The invariant culture means a string "2.5" becomes 2.5 whatever the user's culture;
            // null stays null.
            return newValue == null ? null : (object)Convert.ToDouble(newValue, CultureInfo.InvariantCulture);
        }

        protected override object Parse(string text)
        {
            // NumberStyles.Any accepts signs, thousands separators, currency symbols, exponents
            // and parentheses in the current culture; text that is not a number throws a
            // FormatException.
            return double.Parse(text, NumberStyles.Any, CultureInfo.CurrentCulture);
        }

        protected override string FormatForDatabase(object current)
        {
            // "R" keeps enough digits for the number to read back unchanged, and the invariant
            // culture always writes a dot.
            return ((double)current).ToString("R", CultureInfo.InvariantCulture);
        }

        protected override string CheckValue(object current)
        {
            double number = (double)current;
            if (number < minValue || number > maxValue)
            {
                // The message keeps {0} for the caller to fill; a range of 0 to 100 with two
                // places reads "between 0.00 and 100.00".
                return "{0} must be between " + ToFormattedString(minValue) + " and " + ToFormattedString(maxValue) + ".";
            }
            // With two places 3.456 rounds to 3.46, differs and fails, while 3.45 passes;
            // Math.Round throws when decimalPlaces is outside 0 to 15.
            if (Math.Round(number, decimalPlaces) != number)
            {
                return "{0} must have no more than " + decimalPlaces + " decimal places.";
            }
            return null;
        }
    }
}
