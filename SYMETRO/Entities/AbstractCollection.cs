using System;
using System.Collections;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Supplies the collection an entity attribute takes its valid values from.
    /// </summary>
    public delegate AbstractCollection AbstractCollectionReference();

    /// <summary>
    /// A collection of ID, code and description entities, as the typed collections fill it.
    /// </summary>
    public interface IIDCodeDescriptionEntityCollection
    {
        int Add(IIDCodeDescriptionEntity entity);

        IIDCodeDescriptionEntity ItemByIndex(int index);
    }

    /// <summary>
    /// A collection of entities, indexed by ID, by code and by description (codes and
    /// descriptions without trailing spaces) so that they can be found by any of them. Where two
    /// entities share a code or description, the first one added is the one found.
    /// </summary>
    public class AbstractCollection : CollectionBase, IIDCodeDescriptionEntityCollection, ICloneable
    {
        private Hashtable idHashTable = new Hashtable();
        private Hashtable codeHashTable = new Hashtable();
        private Hashtable descriptionHashTable = new Hashtable();

        public int Add(IIDCodeDescriptionEntity entity)
        {
            return List.Add(entity);
        }

        public void Remove(IIDCodeDescriptionEntity entity)
        {
            List.Remove(entity);
        }

        /// <summary>Removes the entity with this code, if there is one.</summary>
        public void Remove(string code)
        {
            IIDCodeDescriptionEntity entity = ItemByCode(code);
            if (entity != null)
            {
                List.Remove(entity);
            }
        }

        public bool Exists(IIDCodeDescriptionEntity entity)
        {
            return List.Contains(entity);
        }

        /// <summary>The entity's position in the collection, or -1.</summary>
        public int Index(IIDCodeDescriptionEntity entity)
        {
            return List.IndexOf(entity);
        }

        public bool ExistsID(int id)
        {
            return idHashTable.ContainsKey(id);
        }

        public bool ExistsCode(string code)
        {
            return code != null && codeHashTable.ContainsKey(code.TrimEnd());
        }

        public bool ExistsDescription(string description)
        {
            return description != null && descriptionHashTable.ContainsKey(description.TrimEnd());
        }

        public virtual IIDCodeDescriptionEntity Item(int index)
        {
            return (IIDCodeDescriptionEntity)List[index];
        }

        public IIDCodeDescriptionEntity ItemByIndex(int index)
        {
            return Item(index);
        }

        /// <summary>The entity with this ID, or null.</summary>
        public IIDCodeDescriptionEntity ItemByID(int id)
        {
            return (IIDCodeDescriptionEntity)idHashTable[id];
        }

        /// <summary>The entity with this code, trailing spaces aside, or null.</summary>
        public IIDCodeDescriptionEntity ItemByCode(string code)
        {
            return code == null ? null : (IIDCodeDescriptionEntity)codeHashTable[code.TrimEnd()];
        }

        /// <summary>The entity with this description, trailing spaces aside, or null.</summary>
        public IIDCodeDescriptionEntity ItemByDescription(string description)
        {
            return description == null ? null : (IIDCodeDescriptionEntity)descriptionHashTable[description.TrimEnd()];
        }

        /// <summary>A collection of the same type holding the same entities.</summary>
        public virtual object Clone()
        {
            AbstractCollection copy = (AbstractCollection)MemberwiseClone();
            copy.idHashTable = (Hashtable)idHashTable.Clone();
            copy.codeHashTable = (Hashtable)codeHashTable.Clone();
            copy.descriptionHashTable = (Hashtable)descriptionHashTable.Clone();
            return copy;
        }

        private void index(object entity)
        {
            IIDCodeDescriptionEntity codeEntity = entity as IIDCodeDescriptionEntity;
            if (codeEntity != null)
            {
                if (!idHashTable.ContainsKey(codeEntity.ID))
                {
                    idHashTable.Add(codeEntity.ID, entity);
                }
                if (codeEntity.Code != null && !codeHashTable.ContainsKey(codeEntity.Code.TrimEnd()))
                {
                    codeHashTable.Add(codeEntity.Code.TrimEnd(), entity);
                }
                if (codeEntity.Description != null && !descriptionHashTable.ContainsKey(codeEntity.Description.TrimEnd()))
                {
                    descriptionHashTable.Add(codeEntity.Description.TrimEnd(), entity);
                }
            }
        }

        private void reindex()
        {
            idHashTable.Clear();
            codeHashTable.Clear();
            descriptionHashTable.Clear();
            foreach (object entity in InnerList)
            {
                index(entity);
            }
        }

        protected override void OnInsertComplete(int index, object value)
        {
            this.index(value);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            reindex();
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            reindex();
        }

        protected override void OnClearComplete()
        {
            reindex();
        }
    }
}
