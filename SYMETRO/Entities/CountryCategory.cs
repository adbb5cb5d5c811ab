/*
 * Country category lookup value, created empty or bound from a row by the base.
 */
using System.Data;

namespace SYMETRO.Entities
{
    public class CountryCategory : DataLookup
    {
        public CountryCategory()
            : base()
        {
        }

        public CountryCategory( DataRow row )
            : base( row )
        {
        }
    }
}
