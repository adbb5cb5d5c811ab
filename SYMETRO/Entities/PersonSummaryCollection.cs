using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Person summary details for a collection of persons
    /// </summary>
    public class PersonSummaryCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// Created an empty collection
        /// </summary>
        public PersonSummaryCollection()
        {

        }

        /// <summary>
        /// Created a collection from a data table containing the fields
        /// in the PersonSummary traits
        /// </summary>
        /// <param name="table"></param>
        public PersonSummaryCollection(DataTable table)
        {
            // An empty table gives an empty collection.
            Load(table);
        }

        /// <summary>
        /// Add a record to the collection
        /// </summary>
        /// <param name="item">A record to add</param>
        /// <returns>Stats of the add</returns>
        public int Add(PersonSummary item)
        {
            return List.Add(item);
        }

        /// <summary>
        /// Method to insert an item to the collection
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        public void Insert(int index, PersonSummary item)
        {
            // index may equal Count to append. A larger or negative index throws
            // ArgumentOutOfRangeException.
            List.Insert(index, item);
        }

        /// <summary>
        /// Method to remove an item. Assumes that !.Equals() is defined
        /// for the collection item
        /// </summary>
        /// <param name="item"></param>
        public void Remove(PersonSummary item)
        {
            // Remove, IndexOf and Contains match by Equals, so a separately loaded PersonSummary
            // for the same person matches only if Equals is overridden. Exists matches by ID
            // instead.
            List.Remove(item);
        }

        /// <summary>
        /// Method to return the index of an entry in the list
        /// </summary>
        /// <param name="item">Person to look for</param>
        /// <returns>Index of entry, or -1 if not found</returns>
        public int IndexOf(PersonSummary item)
        {
            return List.IndexOf(item);
        }

        /// <summary>
        /// Checks for the existence of the specified item
        /// </summary>
        /// <param name="item">Person to seek for</param>
        /// <returns>True if found</returns>
        public bool Contains(PersonSummary item)
        {
            return List.Contains(item);
        }

        /// <summary>
        /// Copy the list to the given array
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        public void CopyTo(PersonSummary[] array, int index)
        {
            // Throws ArgumentException when the array has fewer than Count slots from index
            // onward.
            List.CopyTo(array, index);
        }

        /// <summary>
        /// Gets the person details for the given index
        /// </summary>
        public PersonSummary this[int index]
        {
            get { return (PersonSummary)List[index]; }
        }

        /// <summary>
        /// Checks to see if a personID exists
        /// </summary>
        /// <param name="personID"></param>
        /// <returns></returns>
        public bool Exists(int personID)
        {
            bool result = false;
            // Linear scan that stops at the first matching ID. An empty collection gives false.
            foreach (PersonSummary item in List)
            {
                if (item.ID == personID)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Imports the persons from a datatable
        /// </summary>
        /// <param name="table"></param>
        public void Load(DataTable table)
        {
            // Clearing first makes a reload replace the contents instead of appending. Rows are
            // added in table order without checking for duplicate IDs.
            Clear();
            foreach (DataRow row in table.Rows)
                Add(new PersonSummary(row));
        }


    }
}
