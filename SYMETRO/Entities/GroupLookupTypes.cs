using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A collection of GroupLookupType items.
    /// </summary>
    public class GroupLookupTypes : CollectionBase
    {
        /// <summary>
        /// Items must be GroupLookupType; the typed members below are the only way in, and a null
        /// item is refused by CollectionBase's default validation.
        /// </summary>
        public GroupLookupTypes( )
        {
        }

        /// <summary>
        /// Adds a GroupLookupType to the collection
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int Add( GroupLookupType item )
        {
            return List.Add( item );
        }

        /// <summary>
        /// Inserts a GroupLookupType into the collection at a position.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        public void Insert( int index, GroupLookupType item )
        {
            List.Insert( index, item );
        }

        /// <summary>
        /// Removes a GroupLookupType from the collection.
        /// </summary>
        /// <param name="item"></param>
        public void Remove( GroupLookupType item )
        {
            List.Remove( item );
        }

        /// <summary>
        /// Removes a GroupLookupType from the collection.
        /// </summary>
        /// <param name="index"></param>
        public void Remove( int index )
        {
            // This throws ArgumentOutOfRangeException for a bad index. Removal is then by value,
            // so with equal duplicates the first match goes, which may not be the item at this
            // index.
            GroupLookupType item = this[ index ];
            if ( item != null ) Remove( item );
        }

        /// <summary>
        /// Gets the index of the item
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int IndexOf( GroupLookupType item )
        {
            return List.IndexOf( item );
        }

        /// <summary>
        /// Determines if the specified item exists in the collection.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains( GroupLookupType item )
        {
            return List.Contains( item );
        }

        /// <summary>
        /// Copies the items of the collection to an array.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        public void CopyTo( GroupLookupType[] array, int index )
        {
            List.CopyTo( array, index );
        }

        /// <summary>
        /// Item accessor.  Returns the GroupLookupType at the specified index.
        /// </summary>
        public GroupLookupType this[ int index ]
        {
            get { return (GroupLookupType)List[ index ]; }
        }

        /// <summary>
        /// Loads all records from an already filled table.
        /// </summary>
        /// <param name="table"></param>
        public virtual void Load( DataTable table )
        {
            // Clearing first makes a reload replace the contents rather than append to them. An
            // empty table leaves the collection empty.
            Clear( );
            foreach ( DataRow row in table.Rows )
            {
                // One item per row, kept in the table's row order.
                Add( new GroupLookupType( row ) );
            }
        }
    }
}
