using System;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A text value with a minimum and maximum length.
    /// </summary>
    public class StringAttribute : AbstractAttribute
    {
        private int maxLength = int.MaxValue;

        public StringAttribute()
        {
        }

        public StringAttribute(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }

        public StringAttribute(bool nullable) : this(nullable, noDomain)
        {
        }

        /// <summary>
        /// The flag does not make the text required: the parts pass true for text they fill in
        /// themselves and may leave empty (an age, the flag of a meal paid exactly), and set
        /// Required themselves where text must be entered.
        /// </summary>
        public StringAttribute(bool nullable, InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }

        public StringAttribute(int minLength, int maxLength) : this(minLength, maxLength, noDomain)
        {
        }

        public StringAttribute(int minLength, int maxLength, InformationDomainEnum informationDomain) : base(informationDomain)
        {
            MinLength = minLength;
            this.maxLength = maxLength;
        }

        /// <summary>Empty text while the attribute is null; setting null makes it null.</summary>
        public string Value
        {
            get { return (string)RawValue ?? string.Empty; }
            set { SetValue(value); }
        }

        public string PreviousValue
        {
            get { return (string)RawPreviousValue ?? string.Empty; }
        }

        public int MaxLength
        {
            get { return maxLength; }
            set { maxLength = value; }
        }

        protected override object DefaultValue()
        {
            return string.Empty;
        }

        protected override object Parse(string text)
        {
            return text;
        }

        protected override string CheckValue(object current)
        {
            int length = ((string)current).Length;
            if (length == 0 && Required)
            {
                return "{0} must be entered.";
            }
            if (length < MinLength)
            {
                return "{0} must be at least " + MinLength + " characters long.";
            }
            if (length > maxLength)
            {
                return "{0} must be no more than " + maxLength + " characters long.";
            }
            return null;
        }
    }
}
