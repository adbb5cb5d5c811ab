using System;
using System.Data;
using System.Reflection;
using System.Xml;
using SYMETRO.XMLServices;

namespace SYMETRO.Entities
{
    /// <summary>Where an entity stands against the database.</summary>
    public enum enumEntityState
    {
        Persisted,
        Changed,
        Created,
        Deleted,
        DeleteRequired,
        InsertRequired,
        NEW,
        New,
        NEW_AND_DELETED,
        PersistedForDeleting,
    }

    /// <summary>
    /// An entity made of attributes: it is loaded from a result row, knows whether its
    /// attributes changed, can undo them, check them and copy itself, and keeps its state
    /// against the database.
    /// </summary>
    public abstract class AbstractEntity : ICloneable
    {
        protected enumEntityState m_state = enumEntityState.Persisted;

        public abstract void Populate(DataRow dataRow);

        public virtual bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        public virtual void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        public virtual void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }

        public virtual bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }

        /// <summary>Adds an error, naming the attribute, for each attribute that fails its checks.</summary>
        public virtual void ValidationErrors(ValidationErrors validationErrors)
        {
            AbstractAttribute.Valid(this, validationErrors);
        }

        /// <summary>Writes the entity as an element whose XML attributes are its attribute properties.</summary>
        public virtual void GenerateXml(XmlTextWriter xmlWriter, string elementTag)
        {
            XmlSupport.AttributeEntityWriter(xmlWriter, elementTag, this);
        }

        /// <summary>Marks the entity as one the database does not hold yet.</summary>
        public void SetNew()
        {
            m_state = enumEntityState.New;
        }

        public void SetPersisted()
        {
            m_state = enumEntityState.Persisted;
        }

        /// <summary>A copy of the entity whose attributes are its own, holding the same values.</summary>
        public virtual object Clone()
        {
            AbstractEntity copy = (AbstractEntity)MemberwiseClone();
            for (Type type = GetType(); type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    AbstractAttribute attribute = field.GetValue(this) as AbstractAttribute;
                    if (attribute != null)
                    {
                        field.SetValue(copy, attribute.CloneAttribute());
                    }
                }
            }
            return copy;
        }
    }
}
