/*
 * Holds one contact priority source per table row; rows lacking a display order get their 1-based
 * position.
 */
using System.Data;

namespace SYMETRO.Entities
{
    public class ContactPrioritySources : ExtendedDataLookups 
    {
        public ContactPrioritySources(DataTable table)
            : base()
        {
            foreach (DataRow row in table.Rows)
                this.Add( new ContactPrioritySource( row ) );
        }
    }
}
