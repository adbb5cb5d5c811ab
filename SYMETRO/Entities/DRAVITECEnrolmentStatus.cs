/*
 * Enrolment status lookups bound from rows keyed by an on_roll_mode_id column, and a collection
 * that builds one status per row from a row set or a table.
 */
using System.Data;

namespace SYMETRO.Entities
{
    public class DRAVITECEnrolmentStatus : AbstractDataLookup
    {
        public DRAVITECEnrolmentStatus(DataRow thisRow)
            : base()
        {
            // Only these four attributes are bound, and the ID comes from on_roll_mode_id rather
            // than lookup_value_id.
            SqlBinding.BindAttribute(thisRow, "on_roll_mode_id", IDAttribute);
            SqlBinding.BindAttribute(thisRow, "code", CodeAttribute);
            SqlBinding.BindAttribute(thisRow, "description", DescriptionAttribute);
            SqlBinding.BindAttribute(thisRow, "active", active);

        }    
    }

    public class DRAVITECEnrolmentStatuses : AbstractCollection
    {
        public DRAVITECEnrolmentStatuses()
            : base()
        {
        }

        /// <summary>
        /// Both loading constructors chain to the empty one first, then add statuses in row order.
        /// </summary>
        public DRAVITECEnrolmentStatuses(DataRowCollection rows) : this()
        {
            foreach (DataRow row in rows)
                Add(new DRAVITECEnrolmentStatus(row));
        }

        public DRAVITECEnrolmentStatuses(DataTable table)
            : this()
        {
            foreach (DataRow row in table.Rows)
                Add(new DRAVITECEnrolmentStatus(row));
        }

        public void Add(DRAVITECEnrolmentStatus item)
        {
            base.Add(item);
        }
    }
}
