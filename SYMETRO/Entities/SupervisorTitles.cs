using System;
using System.Data;
using System.Collections;

namespace SYMETRO.Entities
{
    /// <summary>
    /// SupervisorTitles is a collection of SupervisorTitle object.
    /// </summary>
    public class SupervisorTitles : CollectionBase
    {
        /// <summary>
        /// Initialize new instance of SupervisingTitles collection.
        /// </summary>
        public SupervisorTitles()
        {
        }

        /// <summary>
        /// Initialize new instance of SupervisingTitles collection
        /// and fill it with the data from the DataTable.
        /// </summary>
        public SupervisorTitles(DataTable table)
        {
            Load(table);
        }

        /// <summary>
        /// Load collection with the data from the DataTable.
        /// </summary>
        public void Load(DataTable table)
        {
            // Clearing first makes Load replace the contents rather than append to them.
            Clear();
            foreach(DataRow row in table.Rows)
            {
                // Unlike Roles, every row is added with no filtering.
                Add(new SupervisorTitle(row));
            }
        }

        /// <summary>
        /// Add new SupervisingTitle at the end of the collection.
        /// </summary>
        /// <returns>Index of new inserted SupervisingTitle within collection</returns>
        public int Add(SupervisorTitle title)
        {
            return List.Add(title);
        }

        /// <summary>
        /// Inserts a new SupervisingTitle to the specified position within the collection.
        /// </summary>
        public void Insert(int index, SupervisorTitle item)
        {
            // The index must be between 0 and Count inclusive, or an ArgumentOutOfRangeException
            // is thrown.
            List.Insert(index, item);
        }

        /// <summary>
        /// Returns index of the specified SupervisingTitle within collection.
        /// </summary>
        public int IndexOf(SupervisorTitle title)
        {
            return List.IndexOf(title);
        }

        /// <summary>
        /// Returns index of the SupervisingTitle with the specified Id within collection.
        /// </summary>
        public int IndexOf(int id)
        {
            for(int i = 0; i < Count; i++)
            {
                // The first title with a matching Id wins, and -1 means none was found.
                if(this[i].Id == id)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Returns index of the SupervisingTitle with the specified description within collection.
        /// </summary>
        public int IndexOf(string description)
        {
            for(int i = 0; i < Count; i++)
            {
                // Descriptions are compared case-insensitively, and the first match wins. There is
                // no string indexer, so callers must check for -1 themselves.
                if(String.Compare(this[i].Description, description, true) == 0)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Removes the given SupervisingTitle item from the collection.
        /// </summary>
        public void Remove(SupervisorTitle title)
        {
            // CollectionBase throws an ArgumentException when the title is not in the collection.
            List.Remove(title);
        }

        /// <summary>
        /// Returns true if a SupervisingTitle is found within the collection;
        /// otherwise false.
        /// </summary>
        public bool Contains(SupervisorTitle item)
        {
            return List.Contains(item);
        }

        /// <summary>
        /// Copy collection to array.
        /// </summary>
        public void CopyTo(SupervisorTitle[] array, int index)
        {
            List.CopyTo(array, index);
        }

        /// <summary>
        /// Provides access to item within collection at the specified index.
        /// </summary>
        public SupervisorTitle this[int index]
        {
            get { return (SupervisorTitle)List[index]; }
        }
    }
}
