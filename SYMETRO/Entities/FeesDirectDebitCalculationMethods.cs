using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Contains information about the direct debit calculation methods for processing DirecDebit amounts
    /// </summary>
    public class FeesDirectDebitCalculationMethods : AbstractCollection
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataTable">Database Information</param>
        public FeesDirectDebitCalculationMethods(DataTable dataTable)
        {
            // This class has only this constructor, so it can only be built from a table.
            this.Clear();

            foreach (System.Data.DataRow dataRow in dataTable.Rows)
            {
                this.Add(new FeesDirectDebitCalculationMethod(dataRow));
            }
        }
    }
}
