/*
 * Builds a collection of FeesBillBalanceType lookups, one per row of the given DataTable, adding
 * each through the IIDCodeDescriptionEntityCollection interface.
 */
#region

using System.Data;

#endregion

namespace SYMETRO.Entities
{
    /// <summary>
    /// Summary description for FeesBillBalanceTypes.
    /// </summary>
    public class FeesBillBalanceTypes : AbstractCollection
    {
        public FeesBillBalanceTypes()
        {
        }

        public FeesBillBalanceTypes(DataTable dataTable)
        {
            this.Clear();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                ((IIDCodeDescriptionEntityCollection)this).Add(new FeesBillBalanceType(dataRow));
            }
        }
    }
}
