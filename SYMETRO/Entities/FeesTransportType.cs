using System.Data;

namespace SYMETRO.Entities
{
    public class FeesTransportType : AbstractDataLookup
    {
        public FeesTransportType( DataRow dataRow )
        {
            // the attribute properties return the same protected fields, so this binds id, code,
            // description and active directly. The ID comes from lookup_value_id.
            SqlBinding.BindAttribute( dataRow, "lookup_value_id", IDAttribute         );
            SqlBinding.BindAttribute( dataRow, "code"           , CodeAttribute       );
            SqlBinding.BindAttribute( dataRow, "description"    , DescriptionAttribute);
            SqlBinding.BindAttribute( dataRow, "active"         , ActiveAttribute     );
        }


        public FeesTransportType() : base()
        {
        }
    }

    public class FeesTransportTypes : AbstractCollection
    {
        public FeesTransportTypes()
            : base()
        {
        }

        public FeesTransportTypes( DataTable dataTable )
            : base()
        {
            // one item per row, in table order. A table with no rows gives an empty collection.
            foreach ( DataRow dataRow in dataTable.Rows )
                base.Add( new FeesTransportType( dataRow ) );
        }

        #region Public Methods
        /// <summary>
        /// Adds a new item into the collection.
        /// </summary>
        /// <param name="group"></param>
        public void Add( FeesTransportType group )
        {
            base.Add( group );
        }


        /// <summary>
        /// Gets the item at the (zero-based) index within this collection.
        /// </summary>
        /// <param name="index">0..n used by foreach and other general loop processors.</param>
        /// <returns>null or a reference type.</returns>
        public FeesTransportType Item( int index )
        {
            // a direct cast, so an item of another type throws InvalidCastException instead of
            // returning null.
            return (FeesTransportType) base.Item( index );
        }
        #endregion
    }
}
