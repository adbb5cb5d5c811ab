using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// A collection of Employee Meal Pattern.
    /// </summary>
    public class EmployeeMealPatterns : AbstractMealPatterns
    {
        /// <summary>
        /// Constructor for the given information domain.
        /// </summary>
        public EmployeeMealPatterns(InformationDomainEnum domain)
            : base(domain)
        {
        }
       
        /// <summary>
        /// Populate the collection of Employee Meal Patterns from a table.  On construction, the collection is empty.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Thrown if the DataTable is null.</exception>
        public void Populate(DataTable dataTable)
        {
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");

            // Rows are appended in table order; a second call adds them again, since nothing
            // clears the collection first.
            foreach (DataRow dataRow in dataTable.Rows)
                Add(new EmployeeMealPattern(dataRow));
        }
    }
}
