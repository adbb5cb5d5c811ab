using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Collection of FeesTransactionTypeSummary. Implements IAttribute
	/// </summary>
	public class FeesTransactionTypeSummarys : ListAttribute
	{
        /// <summary>
        /// FeesTransactionTypeSummarys constructor
        /// </summary>
		public FeesTransactionTypeSummarys() :  base (InformationDomainEnum.Database)
		{
		}

        /// <summary>
        /// FeesTransactionTypeSummarys constructor
        /// Creates from a data table
        /// </summary>
        /// <param name="dataTable"></param>
		public FeesTransactionTypeSummarys(DataTable dataTable) :  base (InformationDomainEnum.Database)
        {
			Populate(dataTable);
        }


        /// <summary>
        /// Populates from a data table
        /// </summary>
        /// <param name="dataTable">Populated data table</param>
        public void Populate(DataTable dataTable)
        {
            // Replaces the contents with one summary per row, in row order.
            Value.Clear();
            foreach (DataRow tmpRow in dataTable.Rows)
            {
                // Summaries built from rows get no space checks or required flags, since this
                // constructor skips them.
                Value.Add(new FeesTransactionTypeSummary(tmpRow));
            }
            // Clears the list's own change flag; each item's flags were already cleared during
            // Populate.
            ClearChangeFlag();
        }


        /// <summary>
        /// Returns a transaction type summary with a specified code
        /// </summary>
        /// <param name="code">Code of summary to return</param>
        /// <returns>Requested summary - null if no such entry</returns>
        public FeesTransactionTypeSummary ItemByCode(string code)
        {
            foreach (FeesTransactionTypeSummary tmpTransType in Value)
            {
                // Exact, case-sensitive match; the first match wins when codes repeat.
                if (tmpTransType.Code == code)
                {
                    return tmpTransType;
                }
            }
            return null;
        }

        /// <summary>
        /// Method to create a valid empty list for fee transaction type summarys
        /// </summary>
		/// <returns>IList containing object type FeesTransactionTypeSummary</returns>
		protected override IList createEmptyList()
		{
			return new ArrayList();
		}
    }
}
