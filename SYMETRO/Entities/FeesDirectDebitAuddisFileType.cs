using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Contains information abot the types of auddis files
    /// </summary>
    public class FeesDirectDebitAuddisFileType : AbstractDataLookup
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FeesDirectDebitAuddisFileType()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataRow">Database Information</param>
        public FeesDirectDebitAuddisFileType(DataRow dataRow)
        {
            // The id comes from auddis_file_type_id, unlike the other lookups.
            SqlBinding.BindAttribute(dataRow, "auddis_file_type_id", id);
            SqlBinding.BindAttribute(dataRow, "Code", code);
            SqlBinding.BindAttribute(dataRow, "Description", description);
            SqlBinding.BindAttribute(dataRow, "active", active);
            // Always marks the loaded file type active, overriding the bound column.
            active.Value = true;

        }
    }
}
