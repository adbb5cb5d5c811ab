namespace SYMETRO.Entities
{
    /// <summary>
    /// Any value the other attribute kinds do not cover, such as a picture's bytes.
    /// </summary>
    public class ObjectAttribute : AbstractAttribute
    {
        public ObjectAttribute()
        {
        }

        public ObjectAttribute(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }

        public ObjectAttribute(InformationDomainEnum informationDomain, bool required) : base(informationDomain)
        {
            Required = required;
        }

        public object Value
        {
            get { return RawValue; }
            set { SetValue(value); }
        }

        protected override object DefaultValue()
        {
            return new object();
        }

        protected override object Parse(string text)
        {
            return text;
        }
    }
}
