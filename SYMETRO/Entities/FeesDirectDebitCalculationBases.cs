using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Contains information regarding the Calculation Bases for processing Direct Debit Amounts
    /// </summary>
    public class FeesDirectDebitCalculationBases : AbstractCollection
    {
        /// <summary>
        /// EmptyConstructor
        /// </summary>
        public FeesDirectDebitCalculationBases()
            : base()
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataTable">Database Information</param>
        public FeesDirectDebitCalculationBases(DataTable dataTable)
        {
            // Builds one calculation base per row, in table order.
            this.Clear();

            foreach (System.Data.DataRow dataRow in dataTable.Rows)
            {
                this.Add(new FeesDirectDebitCalculationBase(dataRow));
            }
        }
    }
}
