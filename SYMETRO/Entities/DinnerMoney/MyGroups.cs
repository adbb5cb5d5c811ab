using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Represents a collection of the user's own groups.
    /// </summary>
    public class MyGroups : AbstractBaseGroups
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public MyGroups() : base()
		{

		}

        /// <summary>
        /// Public constructor from database.
        /// </summary>
        /// <param name="dataTable">DataTable from which the group collection is populated.</param>
        /// <exception cref="ArgumentNullException">dataTable is null.</exception>
        public MyGroups(DataTable dataTable) : this() 
		{
            // Only null is rejected; each row gives one MyGroup, in table order.
            if (dataTable == null) throw new ArgumentNullException("dataTable");
			
            foreach(DataRow dataRow in dataTable.Rows)
			{
				MyGroup myGroup = new MyGroup(dataRow);
				this.Add(myGroup);
			}
		}
	}
}
