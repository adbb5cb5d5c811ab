using System;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// NamedDateRanges represents an arbitrary collection of NamedDateRanges.
    /// </summary>
    public class NamedDateRanges : List<NamedDateRange>
    {
        /// <summary>
        /// Initializes a new instance of the NamedDateRanges class based upon the given
        /// DataTable
        /// </summary>	
        public NamedDateRanges(DataTable dataTable)
        {
            // One NamedDateRange for each row, in row order.
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");

            foreach (DataRow dataRow in dataTable.Rows)
                Add(new NamedDateRange(dataRow));
        }
    }
}
