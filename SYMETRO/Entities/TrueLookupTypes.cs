/*
 * A typed list of TrueLookupType items built on CollectionBase, whose inner List does the storage
 * while these members add the casts to and from TrueLookupType. Load fills it from a DataTable,
 * one item per row.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYMETRO.Entities
{
    public class TrueLookupTypes : System.Collections.CollectionBase 
    {
        public TrueLookupTypes()    
        {
        }

        public int Add(TrueLookupType item) 					
        {
                return List.Add(item);
        }

        public void Insert( int index, TrueLookupType item) 
        {
                List.Insert(index, item);
        }

        public void Remove(TrueLookupType item)		
        {
                List.Remove(item);
        }

        /// <summary>
        /// Looks the item up by index and then removes it by value, so an index outside the list
        /// throws from the indexer.
        /// </summary>
        public void Remove(int index) 			
        {
            TrueLookupType obj = this[index];
            if (obj != null)
            {
                Remove(obj);
            }
        }

        public int IndexOf(TrueLookupType item)		
        {
                return(List.IndexOf(item));
        }

        public bool Contains(TrueLookupType item)		
        {
                return(List.Contains(item));
        }

        public void CopyTo(TrueLookupType[] array, int index)		
        {
                List.CopyTo(array, index);
        }

        /// <summary>
        /// Read-only; the cast relies on the typed Add and Insert being how items get in.
        /// </summary>
        public TrueLookupType this[int index] 
        {
                get { return (TrueLookupType)List[index];}
        }

        /// <summary>
        /// Clears first, so calling it again replaces the contents rather than appending; items
        /// keep the table's row order.
        /// </summary>
        public virtual void Load (System.Data.DataTable table)
        {
            Clear();
            foreach ( System.Data.DataRow dataRow in table.Rows )
            {
                Add (new TrueLookupType (dataRow));
            }
        }
    }
}
