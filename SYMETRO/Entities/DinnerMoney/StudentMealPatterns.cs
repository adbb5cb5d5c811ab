using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Collection of student meal patterns, each row becoming one StudentMealPattern in the domain
    /// passed to the base.
    /// </summary>
    public class StudentMealPatterns : AbstractMealPatterns
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="domain"></param>
        public StudentMealPatterns(InformationDomainEnum domain)
            : base(domain) { }

        /// <summary>
        /// Populates the StudentMealPatterns collection from the given
        /// DataTable
        /// </summary>	
        public void Populate(DataTable dataTable)
        {
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");

            // One entry per row in row order; an empty table leaves the collection unchanged.
            foreach (DataRow dataRow in dataTable.Rows)
                Add(new StudentMealPattern(dataRow));
        }
    }
}
