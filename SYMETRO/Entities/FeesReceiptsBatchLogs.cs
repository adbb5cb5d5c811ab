using System.Data;
using System.Collections;


namespace SYMETRO.Entities
{
    /// <summary>
    /// This class defines the attributes and captures the detals of the BatchLog
    /// </summary>
    public class FeesReceiptsBatchLogs : ListAttribute
    {
        /// <summary>
        ///constructor
        /// </summary>
        public FeesReceiptsBatchLogs()
            : base(InformationDomainEnum.Staff)
        {
        }

        /// <summary>
        /// populates the feesbatchlog file
        /// </summary>
        /// <param name="dataTable"></param>
        public void Populate(DataTable dataTable)
        {
            // Existing entries are dropped before loading, so repeated calls replace rather than
            // append. An empty table gives an empty list.
            Value.Clear();
            

            foreach(DataRow row in dataTable.Rows)
            {
                Value.Add(new FeesReceiptsBatchLog(row));
            }
            
        }

        /// <summary>
        /// createEmptyList
        /// </summary>
        /// <returns></returns>
        protected override IList createEmptyList()
        {
            // Items are stored untyped in an ArrayList and must be cast to FeesReceiptsBatchLog by
            // readers.
            return new ArrayList();
        }
    }
}
