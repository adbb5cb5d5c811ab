using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Contains information for calculation types for Direct Debit
    /// </summary>
    public class FeesDirectDebitCalculationType : AbstractDataLookup
    {
        /// <summary>
        /// EmptyConstructor
        /// </summary>
        public FeesDirectDebitCalculationType() : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataRow">Database information</param>
        public FeesDirectDebitCalculationType(DataRow dataRow)
        {
            // calculation_type_id is also the column a payment schedule binds to link its
            // calculation type.
            SqlBinding.BindAttribute(dataRow, "calculation_type_id", id);
            SqlBinding.BindAttribute(dataRow, "Code", code);
            SqlBinding.BindAttribute(dataRow, "Description", description);
            SqlBinding.BindAttribute(dataRow, "active", active);
            // Forced active regardless of the stored value.
            active.Value = true;
        }
    }
}
