using System;
using System.Data;
using System.Collections.Generic;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Summary description for StudentMealDefinitionSummarys.
    /// </summary>
    public class StudentMealDefinitionSummarys
		:
        List<StudentMealDefinitionSummary>
	{
        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataSet"></param>
		public StudentMealDefinitionSummarys ( DataSet dataSet )
		{
            if (dataSet == null)
            {
                throw new System.ArgumentNullException("dataSet");
            }
            
            // The definitions are the set's first table; an empty table yields an empty list.
            foreach (DataRow dataRow in dataSet.Tables[0].Rows)
			{
                this.Add (new StudentMealDefinitionSummary(dataRow));
			}
		}
	}
}
