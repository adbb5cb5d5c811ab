using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Collection class for statement customer report entities
    /// </summary>
    public class FeesStatementCustomReports : AbstractCollection
    {
        /// <summary>
        /// Empty Constructor
        /// </summary>
        public FeesStatementCustomReports()
        {
        }

        /// <summary>
        /// Constructs a collection of FeesStatementCustomReport objects around a
        /// DataTable.
        /// </summary>
        /// <param name="dataTable"></param>
        public FeesStatementCustomReports(DataTable dataTable)
        {
            // Each row becomes one report in table order; a null table throws here.
            foreach (DataRow customReportRow in dataTable.Rows)
            {
                base.Add(new FeesStatementCustomReport(customReportRow));
            }
        }
    }
}
