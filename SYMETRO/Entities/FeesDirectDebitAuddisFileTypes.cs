using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Collection of Auddis File Types
    /// </summary>
    public class FeesDirectDebitAuddisFileTypes : AbstractCollection
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FeesDirectDebitAuddisFileTypes()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataTable">Database Information</param>
        public FeesDirectDebitAuddisFileTypes(DataTable dataTable)
        {
            // Items keep the row order of the table.
            this.Clear();

            foreach (System.Data.DataRow dataRow in dataTable.Rows)
            {
                this.Add(new FeesDirectDebitAuddisFileType(dataRow));
            }
        }
    }
}
