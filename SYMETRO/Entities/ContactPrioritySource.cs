/*
 * Contact priority source lookup, created empty or bound from a database row.
 */
using System.Data;

namespace SYMETRO.Entities
{
    public class ContactPrioritySource : ExtendedDataLookup
    {
        public ContactPrioritySource( DataRow row)
            :base(row)
        {
            // The base constructor bound id from an "id" column; this rebinds it from
            // "lookup_value_id" and repeats code, description and active.
            SqlBinding.BindAttribute(row, "lookup_value_id", id);
            SqlBinding.BindAttribute(row, "code", code);
            SqlBinding.BindAttribute(row, "description", description);
            SqlBinding.BindAttribute(row, "active", active);
        }

        public ContactPrioritySource()
            : base()
        {
            
        }
    }
}
