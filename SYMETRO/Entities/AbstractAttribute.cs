using System;
using System.Collections.Generic;
using System.Reflection;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A check an attribute or entity runs on itself; false means invalid.
    /// </summary>
    public delegate bool Valid();

    /// <summary>
    /// Raised by an attribute after its value has changed.
    /// </summary>
    public delegate void AttributeValueChangedHandler(object sender, AttributeValueChangedEventArgs args);

    public class AttributeValueChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// One value of an entity: it holds the value or null, remembers the value it had when change
    /// flags were last cleared (so it knows whether it changed and can undo), validates itself,
    /// and carries the information domain it was made with. Read-only, required and visible are
    /// hints for the screens and checks; read-only never stops the code setting a value.
    /// </summary>
    public abstract class AbstractAttribute
    {
        /// <summary>The domain of attributes that belong to no particular information domain.</summary>
        public static readonly InformationDomainEnum noDomain = InformationDomainEnum.None;

        private InformationDomainEnum informationDomain;
        private string description = string.Empty;
        protected string lastValidationError = string.Empty;
        protected bool isReadOnly;
        private bool required;
        private bool visible = true;
        private int minLength;
        private object value;
        private object previousValue;
        private bool previousIsNull = true;

        protected AbstractAttribute() : this(noDomain)
        {
        }

        protected AbstractAttribute(InformationDomainEnum informationDomain)
        {
            this.informationDomain = informationDomain;
        }

        public InformationDomainEnum InformationDomain
        {
            get { return informationDomain; }
            set { informationDomain = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Why the last check failed: a format string in which {0} is the attribute's name.
        /// </summary>
        public string ValidationFailureDescription
        {
            get { return lastValidationError; }
            set { lastValidationError = value; }
        }

        public bool ReadOnly
        {
            get { return isReadOnly; }
            set { isReadOnly = value; }
        }

        public bool Required
        {
            get { return required; }
            set { required = value; }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        /// <summary>
        /// The fewest characters the value's text may have (digits for whole numbers); kinds of
        /// value without a text length do not check it.
        /// </summary>
        public int MinLength
        {
            get { return minLength; }
            set { minLength = value; }
        }

        /// <summary>Further checks, each run after the built-in ones; all must pass.</summary>
        public Valid ValidationDelegate { get; set; }

        public event AttributeValueChangedHandler AttributeValueChanged;

        public bool IsNull
        {
            get { return value == null; }
            set
            {
                if (value)
                {
                    SetValue(null);
                }
                else if (this.value == null)
                {
                    SetValue(DefaultValue());
                }
            }
        }

        public bool PreviousIsNull
        {
            get { return previousIsNull; }
        }

        /// <summary>The value as the attribute holds it, null when it holds none.</summary>
        protected object RawValue
        {
            get { return value; }
        }

        protected object RawPreviousValue
        {
            get { return previousValue; }
        }

        /// <summary>The value an attribute takes when it stops being null without being given one.</summary>
        protected abstract object DefaultValue();

        /// <summary>Turns a value handed in into the form the attribute holds, or null.</summary>
        protected virtual object Normalise(object newValue)
        {
            return newValue;
        }

        protected void SetValue(object newValue)
        {
            newValue = Normalise(newValue);
            if (Equals(value, newValue))
            {
                return;
            }
            value = newValue;
            AttributeValueChangedHandler handler = AttributeValueChanged;
            if (handler != null)
            {
                handler(this, new AttributeValueChangedEventArgs());
            }
        }

        /// <summary>True when the value differs from the one held when change flags were last cleared.</summary>
        public bool Changed()
        {
            return isChanged();
        }

        protected virtual bool isChanged()
        {
            return !Equals(value, previousValue);
        }

        /// <summary>Takes the current value as the unchanged one.</summary>
        public virtual void ClearChangeFlag()
        {
            previousValue = value;
            previousIsNull = value == null;
        }

        /// <summary>Goes back to the value held when change flags were last cleared.</summary>
        public virtual void UndoChanges()
        {
            SetValue(previousValue);
        }

        /// <summary>
        /// Required attributes must hold a value, a value must pass the type's own checks, and then
        /// every validation delegate must pass.
        /// </summary>
        public virtual bool Valid()
        {
            if (value == null)
            {
                if (required)
                {
                    lastValidationError = "{0} must be entered.";
                    return false;
                }
            }
            else
            {
                string failure = CheckValue(value);
                if (failure != null)
                {
                    lastValidationError = failure;
                    return false;
                }
            }
            if (ValidationDelegate != null)
            {
                foreach (Valid check in ValidationDelegate.GetInvocationList())
                {
                    if (!check())
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>The type's own checks on a value that is not null: null when it passes, else why not.</summary>
        protected virtual string CheckValue(object current)
        {
            return null;
        }

        /// <summary>Sets the value from its text form; null or empty text makes it null.</summary>
        public void FromString(string text)
        {
            SetValue(string.IsNullOrEmpty(text) ? null : Parse(text));
        }

        protected abstract object Parse(string text);

        /// <summary>The value as the save procedures take it in their XML, or null when null.</summary>
        public string ToDatabaseXMLParameter(IProtectedValueDecoder decoder)
        {
            return value == null ? null : FormatForDatabase(value);
        }

        public string ToDatabaseXMLParameter()
        {
            return ToDatabaseXMLParameter(null);
        }

        protected virtual string FormatForDatabase(object current)
        {
            return Convert.ToString(current, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The value as a command parameter: DBNull when null.</summary>
        public object ToSQLCommandParameter()
        {
            return ToSQLCommandParameter(null);
        }

        public virtual object ToSQLCommandParameter(IProtectedValueDecoder decoder)
        {
            return value ?? DBNull.Value;
        }

        /// <summary>Takes value and null state from another attribute of the same kind.</summary>
        public void Assign(AbstractAttribute other)
        {
            SetValue(other.value);
        }

        /// <summary>A copy holding the same value and change state, without this one's event handlers.</summary>
        public virtual AbstractAttribute CloneAttribute()
        {
            AbstractAttribute copy = (AbstractAttribute)MemberwiseClone();
            copy.AttributeValueChanged = null;
            return copy;
        }

        public override string ToString()
        {
            return value == null ? string.Empty : FormatForDatabase(value);
        }

        #region The attributes of an entity

        /// <summary>
        /// The attributes an entity holds: every instance field, in it or in a base class, whose
        /// value is an attribute.
        /// </summary>
        public static List<AbstractAttribute> AttributesOf(object entity)
        {
            List<AbstractAttribute> attributes = new List<AbstractAttribute>();
            for (Type type = entity.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(AbstractAttribute).IsAssignableFrom(field.FieldType))
                    {
                        AbstractAttribute attribute = field.GetValue(entity) as AbstractAttribute;
                        if (attribute != null && !attributes.Contains(attribute))
                        {
                            attributes.Add(attribute);
                        }
                    }
                }
            }
            return attributes;
        }

        public static bool Valid(object entity)
        {
            bool valid = true;
            foreach (AbstractAttribute attribute in AttributesOf(entity))
            {
                valid &= attribute.Valid();
            }
            return valid;
        }

        /// <summary>Checks each attribute of the entity and adds an error for each that fails.</summary>
        public static bool Valid(object entity, ValidationErrors errors)
        {
            bool valid = true;
            foreach (AbstractAttribute attribute in AttributesOf(entity))
            {
                if (!attribute.Valid())
                {
                    valid = false;
                    errors.Add(new ValidationError(string.Format(attribute.ValidationFailureDescription, attribute.Description), string.Empty, entity));
                }
            }
            return valid;
        }

        public static bool Changed(object entity)
        {
            foreach (AbstractAttribute attribute in AttributesOf(entity))
            {
                if (attribute.Changed())
                {
                    return true;
                }
            }
            return false;
        }

        public static void ClearChangeFlags(object entity)
        {
            foreach (AbstractAttribute attribute in AttributesOf(entity))
            {
                attribute.ClearChangeFlag();
            }
        }

        public static void UndoChanges(object entity)
        {
            foreach (AbstractAttribute attribute in AttributesOf(entity))
            {
                attribute.UndoChanges();
            }
        }

        #endregion
    }
}
