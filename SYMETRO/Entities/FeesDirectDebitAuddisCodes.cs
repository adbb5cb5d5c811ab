using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Contains information abot the auddis codes
    /// </summary>
    public class FeesDirectDebitAuddisCodes : AbstractCollection
    {
        /// <summary>
        /// EmptyConstructor
        /// </summary>
        public FeesDirectDebitAuddisCodes()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataTable">Database Information</param>
        public FeesDirectDebitAuddisCodes(DataTable dataTable)
        {
            // Each row becomes one lookup item, kept in table order.
            this.Clear();

            foreach (System.Data.DataRow dataRow in dataTable.Rows)
            {
                this.Add(new FeesDirectDebitAuddisCode(dataRow));
            }
        }
    }
}
