using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Contains information abot the auddis code information
    /// </summary>
    public class FeesDirectDebitAuddisCode : AbstractDataLookup
    {
        /// <summary>
        /// EmptyConstructor
        /// </summary>
        public FeesDirectDebitAuddisCode()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataRow">Database Information</param>
        public FeesDirectDebitAuddisCode(DataRow dataRow)
        {
            // The id column differs per lookup table; the other three columns are shared by every
            // lookup.
            SqlBinding.BindAttribute(dataRow, "auddis_code_id", id);
            SqlBinding.BindAttribute(dataRow, "Code", code);
            SqlBinding.BindAttribute(dataRow, "Description", description);
            SqlBinding.BindAttribute(dataRow, "active", active);
            // Every loaded code is forced to active, whatever the row holds.
            active.Value = true;
        }
    }
}
