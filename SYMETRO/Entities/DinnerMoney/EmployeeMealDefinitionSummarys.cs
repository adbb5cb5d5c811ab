/*
 * Wraps each row of a DataTable in an EmployeeMealDefinitionSummary, in row order, giving a plain
 * list without the charges that a full definition loads.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Summary description for EmployeeMealDefinitionSummarys.
    /// </summary>
    public class EmployeeMealDefinitionSummarys
		:
        List<EmployeeMealDefinitionSummary>
	{
        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataTable"></param>
		public EmployeeMealDefinitionSummarys ( DataTable dataTable )
		{
            // A null table throws ArgumentNullException, while an empty one gives an empty list.
            if (dataTable == null)
            {
                throw new System.ArgumentNullException("dataTable");
            }
            
            foreach (DataRow dataRow in dataTable.Rows)
			{
                this.Add (new EmployeeMealDefinitionSummary(dataRow));
			}
		}
	}
}
