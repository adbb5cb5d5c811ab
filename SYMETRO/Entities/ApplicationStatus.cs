using System;
using System.Data;

namespace SYMETRO.Entities
{
    public class ApplicationStatus : DataLookup
    {
        public ApplicationStatus()
            : base()
        {
        }

        /// <summary>
        /// binds the lookup_value columns through DataLookup and clears the change flags.
        /// </summary>
        public ApplicationStatus( DataRow thisRow )
            : base( thisRow )
        {
            // the admissions lists also carry the category each status belongs to.
            SqlBinding.BindAttribute( thisRow, "category_id",   categoryID );
            SqlBinding.BindAttribute( thisRow, "category_code", categoryCode );
            categoryID.ClearChangeFlag();
            categoryCode.ClearChangeFlag();
        }

        private IntegerAttribute categoryID   = new IntegerAttribute( InformationDomainEnum.INVALID );
        private StringAttribute  categoryCode = new StringAttribute ( 0, 10, InformationDomainEnum.INVALID );

        public Int32  CategoryID   { get { return categoryID.Value; } }
        public String CategoryCode { get { return categoryCode.Value; } }
    }
    /// <summary>
    /// ApplicationStatuses ...is a collection of ordered ApplicationStatus instances.
    /// </summary>
    public class ApplicationStatuses : AbstractCollection
    {
        /// <summary>
        /// initializes a new ordered collection.
        /// </summary>
        public ApplicationStatuses()
            : base()
        {
        }
        /// <summary>
        /// this will construct a new collection of application information domain rows.
        /// based on the rows in the passeed collection.
        /// </summary>
        /// <param name="rows">an application domain table rows collection.</param>
        public ApplicationStatuses(DataRowCollection rows)
            : this()
        {
            // one status per row, in row order. An empty collection gives an empty list.
            foreach ( DataRow row in rows )
                Add( new ApplicationStatus( row ) );
        }
        /// <summary>
        /// this will construct a new collection of application information domain rows.
        /// based on the rows in the passeed table.
        /// </summary>
        /// <param name="table">an application domain table with rows.</param>
        public ApplicationStatuses(DataTable table)
            : this()
        {
            // one status per row, in table order. A table with no rows gives an empty list.
            foreach ( DataRow row in table.Rows )
                Add( new ApplicationStatus( row ) );
        }

        /// <summary>
        /// add a new item.
        /// </summary>
        /// <param name="item">a new application information domain instance.</param>
        public void Add( ApplicationStatus item )
        {
            base.Add( item );
        }

        /// <summary>
        /// find an application domain record that matches the provided code.
        /// </summary>
        /// <param name="code">a case insensitive trimmed string from a lookup_value row.</param>
        /// <returns>an application information domain record or null.</returns>
        public ApplicationStatus Item( String code )
        {
            // a direct cast. A null result passes through as null, but an item of another type
            // throws InvalidCastException instead of returning null.
            return (ApplicationStatus) base.ItemByCode( code );
        }
    }
}
