/*
 * Keeps a list of integer IDs inside a database-visible list attribute and exposes it as an
 * ICollection<int>. Each collection member forwards to the inherited Value list, so adding,
 * counting, removing and enumerating all act on the one list the attribute holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SYMETRO.Entities
{
    public class AssignedGroupIDs : ListAttribute, ICollection<int>
    {
        public AssignedGroupIDs()
            : base(InformationDomainEnum.DatabaseVisible)
        {
        }
        public AssignedGroupIDs(AssignedGroupIDs that)
            :this()
        {
            // Empties the list before copying, so the new instance holds exactly the IDs of that,
            // added one by one in its enumeration order.
            this.Clear();
            foreach (int id in that)
            {
                this.Add(id);
            }
        }

        public void Add(int item)
        {
            this.Value.Add(item);
        }

        public void Clear()
        {
            this.Value.Clear();
        }

        public bool Contains(int item)
        {
            return this.Value.Contains(item);
        }

        public void CopyTo(int[] array, int arrayIndex)
        {
            this.Value.CopyTo(array, arrayIndex);
        }

        public bool Remove(int item)
        {
            // Checks Contains first so the return value tells whether the ID was present before
            // removal.
            if (this.Contains(item))
            {
                this.Value.Remove(item);
                return true;
            }
            return false;
        }

        public int Count
        {
            get { return Value.Count; }
        }

        /// <summary>
        /// No code in this class assigns it, so it keeps its default of false and the collection
        /// reports itself as writable.
        /// </summary>
        public bool IsReadOnly
        {
            get;
            private set;
        }

        protected override IList createEmptyList()
        {
            return new List<int>();
        }

        #region IEnumerable<int> Members

        public IEnumerator<int> GetEnumerator()
        {
            foreach (int i in Value)
            {
                yield return i;
            }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
