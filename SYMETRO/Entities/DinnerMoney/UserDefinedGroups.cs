using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Represents a collection of user defined groups.
    /// </summary>
    public class UserDefinedGroups : AbstractBaseGroups
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public UserDefinedGroups() : base() {}

        /// <summary>
        /// Public constructor from database.
        /// </summary>
        /// <param name="dataTable">DataTable from which the user group collection is populated.</param>
        /// <exception cref="ArgumentNullException">dataTable is null.</exception>
        public UserDefinedGroups(DataTable dataTable) : this() 
        {
            // Only null is rejected; rows are added in table order.
            if (dataTable == null) throw new ArgumentNullException("dataTable");

            foreach (DataRow dataRow in dataTable.Rows) {
                UserDefinedGroup userDefinedGroup = new UserDefinedGroup(dataRow);
                this.Add(userDefinedGroup);
            }
        }
    }
}
