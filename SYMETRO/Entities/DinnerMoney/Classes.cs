using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Represents a collection of classes.
    /// </summary>
    public class Classes : AbstractBaseGroups
	{
        /// <summary>
        /// Default constructor.
        /// </summary>
        public Classes() : base()
		{

		}

        /// <summary>
        /// Public constructor from database.
        /// </summary>
        /// <param name="dataTable">DataTable from which the class collection is populated.</param>
        /// <exception cref="ArgumentNullException">dataTable is null.</exception>
        public Classes(DataTable dataTable) : this() 
		{
            // Each row becomes a Class; an empty table gives an empty collection.
            if (dataTable == null) throw new ArgumentNullException("dataTable");
			
            foreach(DataRow dataRow in dataTable.Rows)
			{
				this.Add(new Class(dataRow));
			}
		}
	}
}
