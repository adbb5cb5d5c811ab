using System;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
    public class ActiveStates : AbstractCollection
    {
        public ActiveStates()
            : base()
        {
            // three fixed states with IDs 1 to 3. Every entry, including Inactive and Obsolete, is
            // itself marked active.
            Add( new ActiveState( 1, "A", "Active",   true ) );
            Add( new ActiveState( 2, "I", "Inactive", true ) );
            Add( new ActiveState( 3, "O", "Obsolete", true ) );
        }

        public void Add(ActiveState state)
        {
            base.Add(state);
        }

     /// <summary>
     /// Gets the status at the (zero-based) index within this collection.
     /// </summary>
     /// <param name="index">0..n used by foreach and other general loop processors.</param>
     /// <returns>null or a status.</returns>
        public ActiveState Item( int index )
        {
         return base.Item( index ) as ActiveState;
        }

        /// <summary>
        /// Gets the status matching the (case insensitive) code.
        /// </summary>
        /// <param name="code">"A", "I" or "O"</param>
        /// <returns>null or a status with a code that matches.</returns>
        public ActiveState Item( String code )
        {
         // a null code is looked up as an empty string, so ItemByCode never receives null.
         if ( code == null )
             return base.ItemByCode( "" ) as ActiveState;
         else
             return base.ItemByCode( code ) as ActiveState;
        }
    }
}
