/*
 * Builds a list of definition summaries, one per row of the given table, in row order. A null
 * table throws ArgumentNullException, and an empty table gives an empty list.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Summary description for OtherSalesDefinitionSummarys.
    /// </summary>
    public class OtherSalesDefinitionSummarys
		:
        List<OtherSalesDefinitionSummary>
	{
        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataTable"></param>
		public OtherSalesDefinitionSummarys ( DataTable dataTable )
		{
            if (dataTable == null)
            {
                throw new System.ArgumentNullException("dataTable");
            }
            
            foreach (DataRow dataRow in dataTable.Rows)
			{
                this.Add (new OtherSalesDefinitionSummary(dataRow));
			}
		}
	}
}
