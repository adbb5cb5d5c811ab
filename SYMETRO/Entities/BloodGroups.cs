using System;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
    public class BloodGroups : AbstractCollection
    {
        public BloodGroups()
            : base()
        {
            // eight fixed groups with IDs 1 to 8. For each group the code and the description are
            // the same text.
            Add( new BloodGroup( 1, "A+",  "A+",   true ) );
            Add( new BloodGroup( 2, "A-",  "A-",   true ) );
            Add( new BloodGroup( 3, "AB+", "AB+",  true ) );
            Add( new BloodGroup( 4, "AB-", "AB-",  true ) );
            Add( new BloodGroup( 5, "B+",  "B+",   true ) );
            Add( new BloodGroup( 6, "B-",  "B-",   true ) );
            Add( new BloodGroup( 7, "O+",  "O+",   true ) );
            Add( new BloodGroup( 8, "O-",  "O-",   true ) );
        }

        public void Add(BloodGroup g)
        {
            base.Add(g);
        }

     /// <summary>
     /// Gets the blood group at the (zero-based) index within this collection.
     /// </summary>
     /// <param name="index">0..n used by foreach and other general loop processors.</param>
     /// <returns>null or a blood group.</returns>
        public BloodGroup Item( int index )
        {
         return base.Item( index ) as BloodGroup;
        }

        /// <summary>
        /// Gets the blood group matching the (case insensitive) code.
        /// </summary>
        /// <param name="code">A+, A-, AB+, AB-, B+, B-, O+ or O-</param>
        /// <returns>null or a blood group with a code that matches.</returns>
        public BloodGroup Item( String code )
        {
         // a null code is looked up as an empty string, so ItemByCode never receives null.
         if ( code == null )
             return base.ItemByCode( "" ) as BloodGroup;
         else
             return base.ItemByCode( code ) as BloodGroup;
        }
    }
}
