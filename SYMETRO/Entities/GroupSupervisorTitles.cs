using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A collection of GroupSupervisorTitle items.
    /// </summary>
    public class GroupSupervisorTitles : CollectionBase
    {
        #region Constructors...
        /// <summary>
        /// Constructor.
        /// </summary>
        public GroupSupervisorTitles( )
        {
        }

        /// <summary>
        /// Constructor with prefilled table.
        /// </summary>
        public GroupSupervisorTitles( DataTable table )
        {
            // Load clears and refills, so the collection holds exactly the table's rows.
            Load( table );
        }
        #endregion


        /// <summary>
        /// Loads all required information.  Uses an already filled table.
        /// </summary>
        /// <param name="table">The table to load the information from.</param>
        public void Load( DataTable table )
        {
            // Reloading replaces the contents. An empty table gives an empty collection.
            Clear( );
            foreach ( DataRow row in table.Rows )
            {
                Add( new GroupSupervisorTitle( row ) );
            }
        }

        #region Collection functions....
        /// <summary>
        /// Adds an item to the end of the collection.
        /// </summary>
        /// <param name="title">The item to add.</param>
        /// <returns>The index of the item.</returns>
        public int Add( GroupSupervisorTitle title )
        {
            // Returns the new item's index. A null title is refused by CollectionBase's default
            // validation.
            return List.Add( title );
        }

        /// <summary>
        /// Inserts at the specified index.
        /// </summary>
        /// <param name="index">The index to insert at.</param>
        /// <param name="item">The item to insert.</param>
        public void Insert( int index, GroupSupervisorTitle item )
        {
            List.Insert( index, item );
        }

        /// <summary>
        /// Gets the index of the specified item.
        /// </summary>
        /// <param name="title">The item to search for.</param>
        /// <returns>The index of the item, or -1 if not found.</returns>
        public int IndexOf( GroupSupervisorTitle title )
        {
            return List.IndexOf( title );
        }
        /// <summary>
        /// Gets the index of the specified item by Supervisor Title ID and Base Group Type ID.
        /// </summary>
        /// <param name="supervisorTitleID">The supervisor title ID.</param>
        /// <param name="baseGroupTypeID">The base group type ID.</param>
        /// <returns></returns>
        public int IndexOf( int supervisorTitleID, int baseGroupTypeID )
        {
            // Both IDs must match. A title with the same Id under another base group type is
            // skipped. The first match in list order wins.
            for ( int x = 0; x < Count; x++ )
            {
                if ( this[ x ].Id == supervisorTitleID && this[ x ].BaseGroupTypeID == baseGroupTypeID )
                    return x;
            }
            // -1 mirrors IList.IndexOf for "not found".
            return -1;
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        /// <param name="title"></param>
        public void Remove( GroupSupervisorTitle title )
        {
            List.Remove( title );
        }

        /// <summary>
        /// Determines if the item is contained in the list.
        /// </summary>
        /// <param name="item">The item to search for.</param>
        /// <returns>True if it's in the list, false if not.</returns>
        public bool Contains( GroupSupervisorTitle item )
        {
            return List.Contains( item );
        }

        /// <summary>
        /// Copies the items of the collection to an array.
        /// </summary>
        /// <param name="array">The array to copy to.</param>
        /// <param name="index">The index to copy to.</param>
        public void CopyTo( GroupSupervisorTitle[] array, int index )
        {
            List.CopyTo( array, index );
        }

        /// <summary>
        /// Item accessor.  Returns the 
        /// specified GroupSupervisorTitle.
        /// </summary>
        public GroupSupervisorTitle this[ int index ]
        {
            // Just cast and return the List item at the specified index.
            get { return ( GroupSupervisorTitle )List[ index ]; }
        }
        #endregion

        /// <summary>
        /// Gets the Main supervisor.
        /// </summary>
        public GroupSupervisorTitle MainSupervisor
        {
            // Scanned on every read, not cached, so it reflects the current contents.
            get
            {
                // Only the first title flagged Main is returned, even if several are flagged.
                foreach ( GroupSupervisorTitle title in this )
                    if ( title.Main )
                        return title;

                // No Main title, or an empty collection, gives null. Callers must check before
                // use.
                return null;
            }
        }

        /// <summary>
        /// Gets the titles for the specified Base Group Type ID.
        /// </summary>
        /// <param name="baseGroupTypeID">The base group type ID.</param>
        /// <returns>A GroupSupervisorTitles collection</returns>
        public GroupSupervisorTitles GetTitles( int baseGroupTypeID )
        {
            // The result is a separate collection. Adding to or removing from it never changes
            // this one.
            GroupSupervisorTitles titles = new GroupSupervisorTitles( );
            foreach ( GroupSupervisorTitle title in this )
            {
                // Each match is added as a new object built from the original, not the same
                // instance.
                if ( title.BaseGroupTypeID == baseGroupTypeID )
                    titles.Add( new GroupSupervisorTitle( title ) );
            }

            // Never null: no match gives an empty collection.
            return titles;
        }
    }
}
