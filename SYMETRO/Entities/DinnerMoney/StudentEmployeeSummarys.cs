using System;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Used for the student finance summary report.
    /// </summary>
    public class StudentEmployeeSummarys : List<StudentEmployeeSummary>
    {
        #region Constructors
        /// <summary>
        /// Public constructor from database.
        /// </summary>
        /// <param name="dataTable">DataTable from which the summaries are populated.</param>
        /// <exception cref="ArgumentNullException">dataTable is null.</exception>
        public StudentEmployeeSummarys(DataTable dataTable)
        {
            // Only null is rejected; summaries keep table order.
            if (dataTable == null) throw new ArgumentNullException("dataTable");

            foreach (DataRow dataRow in dataTable.Rows)
            {
                this.Add(new StudentEmployeeSummary(dataRow));
            }
        }
        #endregion
    }
}
