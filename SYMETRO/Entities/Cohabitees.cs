/*
 * A typed list of Cohabitee objects built on CollectionBase. Populate refills it from a DataTable
 * with one Cohabitee per row, and the list offers index-checked removal and a typed indexer.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
    public class Cohabitees : System.Collections.CollectionBase
    {
        public Cohabitees() 
        {
        }
        public void Populate(System.Data.DataTable table)
        {
            // Clearing first makes repeated calls replace the contents instead of adding to them.
            this.Clear();

            foreach (System.Data.DataRow newRow in table.Rows)
            {
                this.Add(new Cohabitee(newRow));
            }
        }

        public int Add(Cohabitee item)
        {
            return this.List.Add(item);
        }

        public int IndexOf(Cohabitee item)
        {
            return this.List.IndexOf(item);
        }

        public void Remove(int index)
        {
            // An index outside 0 to Count-1 does nothing here instead of throwing.
            if (index >= 0 && index < this.Count)
            {
                this.List.RemoveAt(index);
            }
        }

        public void RemoveAt(int index)
        {
            if (index >= 0 && index < this.Count)
            {
                this.List.RemoveAt(index);
            }
        }

        public void Remove(Cohabitee item)
        {
            this.List.Remove(item);
        }
     
        public Cohabitee this[int index]
        {
            get
            {
                // The "as" cast gives null rather than throwing for an entry that is not a
                // Cohabitee.
                return this.List[index] as Cohabitee;
            }
       }
    }
}
