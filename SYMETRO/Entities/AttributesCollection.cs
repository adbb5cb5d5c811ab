using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace SYMETRO.Entities
{
    /// <summary>
    /// The attributes of one entity (its attribute fields), with their names, so that they can be
    /// checked, cleared, locked or copied together.
    /// </summary>
    public class AttributesCollection : IEnumerable
    {
        private readonly List<AbstractAttribute> attributes = new List<AbstractAttribute>();
        private readonly Dictionary<AbstractAttribute, string> names = new Dictionary<AbstractAttribute, string>();

        public AttributesCollection()
        {
        }

        public AttributesCollection(object owner)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    AbstractAttribute attribute = typeof(AbstractAttribute).IsAssignableFrom(field.FieldType) ? field.GetValue(owner) as AbstractAttribute : null;
                    if (attribute != null && !names.ContainsKey(attribute))
                    {
                        Add(attribute);
                        names[attribute] = field.Name;
                    }
                }
            }
        }

        public int Count
        {
            get { return attributes.Count; }
        }

        public void Add(AbstractAttribute attribute)
        {
            attributes.Add(attribute);
        }

        /// <summary>The attribute's description, or else the name of the field that holds it.</summary>
        public string GetName(AbstractAttribute attribute)
        {
            string name;
            if (!string.IsNullOrEmpty(attribute.Description) || !names.TryGetValue(attribute, out name))
            {
                return attribute.Description;
            }
            return name;
        }

        public IEnumerator GetEnumerator()
        {
            return attributes.GetEnumerator();
        }

        public bool Changed()
        {
            return attributes.Exists(attribute => attribute.Changed());
        }

        public void ClearChangeFlags()
        {
            attributes.ForEach(attribute => attribute.ClearChangeFlag());
        }

        public void SetAllReadOnly(bool readOnly)
        {
            attributes.ForEach(attribute => attribute.ReadOnly = readOnly);
        }

        /// <summary>Checks every attribute and adds an error, naming the attribute, for each that fails.</summary>
        public bool Valid(ValidationErrors errors)
        {
            bool valid = true;
            foreach (AbstractAttribute attribute in attributes)
            {
                if (!attribute.Valid())
                {
                    valid = false;
                    errors.Add(new ValidationError(string.Format(attribute.ValidationFailureDescription, GetName(attribute)), string.Empty, attribute));
                }
            }
            return valid;
        }

        /// <summary>Copies each value from the attribute in the same place of another collection.</summary>
        public void CloneValues(AttributesCollection source)
        {
            CloneValues(source, true);
        }

        /// <summary>
        /// Copies each value from the attribute in the same place of another collection; unless
        /// told to copy the change state too, the copies count as changed values.
        /// </summary>
        public void CloneValues(AttributesCollection source, bool cloneChangeState)
        {
            for (int index = 0; index < attributes.Count && index < source.attributes.Count; index++)
            {
                if (!(attributes[index] is ListAttribute))
                {
                    attributes[index].Assign(source.attributes[index]);
                    if (cloneChangeState && !source.attributes[index].Changed())
                    {
                        attributes[index].ClearChangeFlag();
                    }
                }
            }
        }
    }
}
