/*
 * Turns rows of a lookup table into payment type category entities, reading the id from
 * lookup_value_id along with Code, Description and active, and gathers them into a collection in
 * row order.
 */
using System.Data;

namespace SYMETRO.Entities
{
    public class FeesPaymentTypeCategory : AbstractDataLookup
    {
        public FeesPaymentTypeCategory()
        {
            initialiseAttributes();
        }
        public void initialiseAttributes()
        {
        }
        public FeesPaymentTypeCategory(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "lookup_value_id", id);
            SqlBinding.BindAttribute(dataRow, "Code", code);
            SqlBinding.BindAttribute(dataRow, "Description", description);
            SqlBinding.BindAttribute(dataRow, "active", active);

            // Assigned after binding, so every category loaded here reports active.
            active.Value = true;
        }
    }
    public class FeesPaymentTypeCategorys : AbstractCollection
    {
        public FeesPaymentTypeCategorys()
        { }
        public FeesPaymentTypeCategorys(System.Data.DataTable dataTable)
        {
            // Adds one entity per row, in row order.
            this.Clear();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                Add(new FeesPaymentTypeCategory(dataRow));
            }
        }
    }
}
