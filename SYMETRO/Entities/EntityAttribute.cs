using System;
using System.Globalization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A reference to another entity, usually one of a lookup collection that the attribute's
    /// valid-values delegate supplies. The database holds the entity's ID.
    /// </summary>
    public class EntityAttribute : AbstractAttribute
    {
        /// <summary>How a value read from the database is matched to an entity of the valid values.</summary>
        public enum enumEntityAttributeBinding
        {
            ById,
            Code,
            Description,
            ByIdAndDescriptionAndCode,
            EntireCollection,
            bindOften,
            ID = ById,
            ItemByCode = Code
        }

        private AbstractCollectionReference validValuesDelegate;
        private enumEntityAttributeBinding typeOfBindingUsedWhenReading = enumEntityAttributeBinding.ById;

        public EntityAttribute()
        {
        }

        public EntityAttribute(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }

        public EntityAttribute(AbstractCollectionReference validValuesDelegate) : this(noDomain, validValuesDelegate)
        {
        }

        public EntityAttribute(InformationDomainEnum informationDomain, AbstractCollectionReference validValuesDelegate) : base(informationDomain)
        {
            this.validValuesDelegate = validValuesDelegate;
        }

        public EntityAttribute(InformationDomainEnum informationDomain, AbstractCollectionReference validValuesDelegate, bool required)
            : this(informationDomain, validValuesDelegate)
        {
            Required = required;
        }

        public EntityAttribute(bool required, InformationDomainEnum informationDomain, AbstractCollectionReference validValuesDelegate)
            : this(informationDomain, validValuesDelegate, required)
        {
        }

        public IIDCodeDescriptionEntity Value
        {
            get { return (IIDCodeDescriptionEntity)RawValue; }
            set { SetValue(value); }
        }

        public IIDCodeDescriptionEntity PreviousValue
        {
            get { return (IIDCodeDescriptionEntity)RawPreviousValue; }
        }

        /// <summary>Supplies the entities this attribute may refer to.</summary>
        public AbstractCollectionReference ValidValuesDelegate
        {
            get { return validValuesDelegate; }
            set { validValuesDelegate = value; }
        }

        public enumEntityAttributeBinding TypeOfBindingUsedWhenReading
        {
            get { return typeOfBindingUsedWhenReading; }
            set { typeOfBindingUsedWhenReading = value; }
        }

        /// <summary>The entity a screen shows in place of no value.</summary>
        public IIDCodeDescriptionEntity FakeNull { get; set; }

        /// <summary>The valid values, or null when the attribute has none.</summary>
        public AbstractCollection ValidValues()
        {
            return validValuesDelegate == null ? null : validValuesDelegate();
        }

        /// <summary>
        /// Sets the value from what a database column holds: the entity of the valid values whose
        /// ID (or code, or description, as the binding says) it is.
        /// </summary>
        public void BindDatabaseValue(object databaseValue)
        {
            if (databaseValue == null || databaseValue is DBNull)
            {
                SetValue(null);
                return;
            }
            if (databaseValue is IIDCodeDescriptionEntity)
            {
                // An entity given for a null column (the nullValue of SqlBinding.BindAttribute) is the value itself.
                SetValue(databaseValue);
                return;
            }
            AbstractCollection validValues = ValidValues();
            if (validValues == null)
            {
                SetValue(null);
                return;
            }
            string text = Convert.ToString(databaseValue, CultureInfo.InvariantCulture);
            switch (typeOfBindingUsedWhenReading)
            {
                case enumEntityAttributeBinding.Code:
                    SetValue(validValues.ItemByCode(text));
                    break;
                case enumEntityAttributeBinding.Description:
                    SetValue(validValues.ItemByDescription(text));
                    break;
                default:
                    int id;
                    if (databaseValue is string && !int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                    {
                        // A column holding a code (or description) rather than an ID finds the entity by it.
                        SetValue(validValues.ItemByCode(text) ?? validValues.ItemByDescription(text));
                        break;
                    }
                    SetValue(validValues.ItemByID(Convert.ToInt32(databaseValue, CultureInfo.InvariantCulture)));
                    break;
            }
        }

        protected override object DefaultValue()
        {
            return FakeNull;
        }

        protected override object Parse(string text)
        {
            AbstractCollection validValues = ValidValues();
            return validValues == null ? null : validValues.ItemByCode(text);
        }

        protected override string FormatForDatabase(object current)
        {
            return ((IIDCodeDescriptionEntity)current).ID.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The entity's ID, or DBNull when there is none.</summary>
        public override object ToSQLCommandParameter(IProtectedValueDecoder decoder)
        {
            return RawValue == null ? DBNull.Value : (object)Value.ID;
        }
    }
}
