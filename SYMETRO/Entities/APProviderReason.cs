using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// extended data lookup for an AP provider reason.
    /// </summary>
    public class APProviderReason : ExtendedDataLookup
    {
        /// <summary>
        /// constructs an instance from a row.
        /// </summary>
        public APProviderReason( DataRow row )
            : base( row )
        {
        }
    }

    /// <summary>
    /// a collection of APProviderReasons
    /// </summary>
    public class APProviderReasons : AbstractCollection
    {
        /// <summary>
        /// default constructor.
        /// </summary>
        public APProviderReasons()
        {
        }

        /// <summary>
        /// a constructor that takes a table.
        /// </summary>
        /// <param name="table">a table of APProviderReasons.</param>
        public APProviderReasons( DataTable table )
        {
            // one reason per row, in table order, added through the base collection.
            foreach ( DataRow row in table.Rows )
                base.Add( new APProviderReason( row ) );
        }
    }
}
