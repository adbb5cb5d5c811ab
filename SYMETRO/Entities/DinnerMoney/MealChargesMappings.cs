using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Collection of meal charge mappings, one per row of the table.
    /// </summary>
    public class MealChargesMappings : AbstractCollection
    {
        public MealChargesMappings() : base() { }

        /// <summary>
        /// Initializes a new instance of the MealChargesMappings class based upon the given
        /// DataTable
        /// </summary>			
        public MealChargesMappings(DataTable dataTable) : this()
        {
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");

            foreach (DataRow dataRow in dataTable.Rows)
            {
                Add(new MealChargesMapping(dataRow));
            }

        }
    }
}
