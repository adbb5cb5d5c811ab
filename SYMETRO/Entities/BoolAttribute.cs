using System;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A yes/no value. The database holds it as "T" or "F".
    /// </summary>
    public class BoolAttribute : AbstractAttribute
    {
        public BoolAttribute()
        {
        }

        public BoolAttribute(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }

        public BoolAttribute(InformationDomainEnum informationDomain, bool value) : base(informationDomain)
        {
            Value = value;
            ClearChangeFlag();
        }

        /// <summary>False while the attribute is null.</summary>
        public bool Value
        {
            get { return RawValue != null && (bool)RawValue; }
            set { SetValue(value); }
        }

        public static explicit operator bool(BoolAttribute attribute)
        {
            return attribute.Value;
        }

        protected override object DefaultValue()
        {
            return false;
        }

        protected override object Parse(string text)
        {
            return SqlBinding.ToBool(text);
        }

        protected override string FormatForDatabase(object current)
        {
            return SqlBinding.BoolToTF((bool)current);
        }

        /// <summary>"T" or "F", as the database holds it, or DBNull when null.</summary>
        public override object ToSQLCommandParameter(IProtectedValueDecoder decoder)
        {
            return IsNull ? DBNull.Value : (object)SqlBinding.BoolToTF(Value);
        }
    }
}
