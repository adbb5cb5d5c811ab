/*
 * Turns rows of the payment-indicator table into lookup entities and gathers them into a
 * collection. Each entity binds the payment_indicator_id, Code, Description and active columns
 * onto attributes of the base lookup.
 */
using System.Data;

namespace SYMETRO.Entities
{
    public class FeesPaymentIndicator : AbstractDataLookup 
    {
        public FeesPaymentIndicator()
        {
            initialiseAttributes();
        }
        public void initialiseAttributes()
        {
        }
        public FeesPaymentIndicator(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "payment_indicator_id", id);
            SqlBinding.BindAttribute(dataRow, "Code", code);
            SqlBinding.BindAttribute(dataRow, "Description", description);
            SqlBinding.BindAttribute(dataRow, "active", active);

            // Set after binding, so every loaded indicator is active whatever its active column
            // held.
            active.Value = true;
        }
    }
    public class FeesPaymentIndicators : AbstractCollection
    {
        public FeesPaymentIndicators()
        { }
        public FeesPaymentIndicators(System.Data.DataTable dataTable)
        {
            this.Clear();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                Add(new FeesPaymentIndicator(dataRow));
            }
        }
    }
}
