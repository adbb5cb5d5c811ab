/*
 * Country lookup value, created empty or bound from a row by the base.
 */
using System.Data;

namespace SYMETRO.Entities
{
    public class Country : DataLookup
    {
        public Country()
            : base()
        {
        }

        public Country( DataRow row )
            : base( row )
        {
        }
    }
}
