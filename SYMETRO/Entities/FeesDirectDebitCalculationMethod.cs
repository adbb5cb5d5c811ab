using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Contains information about the direct debit calculation method for processing Direct Debit Amounts
    /// </summary>
    public class FeesDirectDebitCalculationMethod : AbstractDataLookup
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataRow">Database Information</param>
        public FeesDirectDebitCalculationMethod(DataRow dataRow)
        {
            // The id is read from calculation_mode_id, not a column named after the method.
            SqlBinding.BindAttribute(dataRow, "calculation_mode_id", id);
            SqlBinding.BindAttribute(dataRow, "Code", code);
            SqlBinding.BindAttribute(dataRow, "Description", description);
            SqlBinding.BindAttribute(dataRow, "active", active);
            // Overrides the active column so that every method is active.
            active.Value = true;
        }
    }
}
