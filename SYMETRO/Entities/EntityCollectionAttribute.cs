namespace SYMETRO.Entities
{
    /// <summary>
    /// A choice of several entities, out of the collection its valid-values delegate supplies.
    /// </summary>
    public class EntityCollectionAttribute : AbstractAttribute
    {
        private AbstractCollectionReference validValuesDelegate;

        public EntityCollectionAttribute(AbstractCollectionReference validValuesDelegate) : this(noDomain, validValuesDelegate)
        {
        }

        public EntityCollectionAttribute(InformationDomainEnum informationDomain, AbstractCollectionReference validValuesDelegate) : base(informationDomain)
        {
            this.validValuesDelegate = validValuesDelegate;
        }

        /// <summary>The entities chosen.</summary>
        public AbstractCollection Value
        {
            get { return (AbstractCollection)RawValue; }
            set { SetValue(value); }
        }

        protected override object DefaultValue()
        {
            return new AbstractCollection();
        }

        /// <summary>Text of the codes of the chosen entities, separated by commas.</summary>
        protected override object Parse(string text)
        {
            AbstractCollection chosen = new AbstractCollection();
            AbstractCollection validValues = validValuesDelegate();
            foreach (string code in text.Split(','))
            {
                IIDCodeDescriptionEntity entity = validValues.ItemByCode(code.Trim());
                if (entity != null)
                {
                    chosen.Add(entity);
                }
            }
            return chosen;
        }

        /// <summary>The IDs of the chosen entities, separated by commas.</summary>
        protected override string FormatForDatabase(object current)
        {
            string ids = string.Empty;
            foreach (IIDCodeDescriptionEntity entity in (AbstractCollection)current)
            {
                ids += (ids.Length == 0 ? string.Empty : ",") + entity.ID;
            }
            return ids;
        }
    }
}
