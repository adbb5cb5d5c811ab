using System.Data;
using System.Collections;


namespace SYMETRO.Entities
{
    /// <summary>
    /// This class defines the attributes and captures the detals of the payers transaction.
    /// </summary>
    public class FeesReceiptsBatchLogDetails : ListAttribute
    {
        /// <summary>
        ///constructor
        /// </summary>
        public FeesReceiptsBatchLogDetails()
            : base(InformationDomainEnum.Staff)
        {
        }

        /// <summary>
        /// populates the feesbatchlog file
        /// </summary>
        /// <param name="dataTable"></param>
        public void Populate(DataTable dataTable)
        {
            // Clearing first makes Populate replace the list contents instead of appending, so
            // calling it again does not duplicate rows. An empty table leaves an empty list.
            Value.Clear();
            
            foreach(DataRow row in dataTable.Rows)
            {
                Value.Add(new FeesReceiptsBatchLogDetail(row));
            }
        }

        /// <summary>
        /// createEmptyList
        /// </summary>
        /// <returns></returns>
        protected override IList createEmptyList()
        {
            // Backing store for Value is a non-generic ArrayList, so items come back as object and
            // must be cast to FeesReceiptsBatchLogDetail.
            return new ArrayList();
        }
    }
}
