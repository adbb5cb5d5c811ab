using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Contains information about the calclation baseused for processing Direct Debit Amounts
    /// </summary>
    public class FeesDirectDebitCalculationBase : AbstractDataLookup
    {
        /// <summary>
        /// EmptyConstructor
        /// </summary>
        public FeesDirectDebitCalculationBase()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataRow">Database Information</param>
        public FeesDirectDebitCalculationBase(DataRow dataRow)
        {
            // The id column is direct_debit_calculation_base_id. The code, description and active
            // columns follow the shared lookup layout.
            SqlBinding.BindAttribute(dataRow, "direct_debit_calculation_base_id", id);
            SqlBinding.BindAttribute(dataRow, "Code", code);
            SqlBinding.BindAttribute(dataRow, "Description", description);
            SqlBinding.BindAttribute(dataRow, "active", active);
            // Active is set to true after binding, so an inactive row still loads as active.
            active.Value = true;
        }
    }
}
