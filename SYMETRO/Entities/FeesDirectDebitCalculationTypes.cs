using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Contains a collection of calculation types for direct debit
    /// </summary>
    public class FeesDirectDebitCalculationTypes : AbstractCollection
    {
        /// <summary>
        /// EmptyConstructor
        /// </summary>
        public FeesDirectDebitCalculationTypes() : base() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataTable">Database Information</param>
        public FeesDirectDebitCalculationTypes(DataTable dataTable)
        {
            // Each row becomes one calculation type.
            this.Clear();

            foreach (System.Data.DataRow dataRow in dataTable.Rows)
            {
                this.Add(new FeesDirectDebitCalculationType(dataRow));
            }
        }
    }
}
