/*
 * Builds the catering frequency lookup collection, empty or from a data table with one entry per
 * row.
 */
using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Summary description for CateringFrequencys.
	/// </summary>
	public class CateringFrequencys 
        : AbstractCollection
	{
        /// <summary>
        /// 
        /// </summary>
		public CateringFrequencys()
		{
		}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataTable"></param>
        public CateringFrequencys(DataTable dataTable)
            : this()
        {
            // A null table throws ArgumentNullException.
            if (dataTable == null)
            {
                throw new System.ArgumentNullException("dataTable");
            }
            
            // Rows are added through the IIDCodeDescriptionEntityCollection Add method, not a
            // method on the class itself.
            foreach (DataRow dataRow in dataTable.Rows)
            {
                (this as IIDCodeDescriptionEntityCollection).Add(new CateringFrequency(dataRow));
            }
        }
	}
}
