/*
 * Builds the house group collection, empty or from a data table with one House per row.
 */
using System;
using System.Data;

#region SYMETRO Using Directives

using SYMETRO.Entities;

#endregion

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Summary description for Houses.
	/// </summary>
	public class Houses 
		: 
        AbstractBaseGroups
	{
		/// <summary>
		/// 
		/// </summary>
		public Houses()
        {
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="dataTable"></param>
		public Houses( DataTable dataTable )
			: this()
		{
            // A null table throws rather than giving an empty collection.
            if (dataTable == null)
            {
                throw new System.ArgumentNullException("dataTable");
            }

            // Each row is added through the IIDCodeDescriptionEntityCollection interface's Add
            // method.
            foreach (DataRow dataRow in dataTable.Rows)
            {
				(this as IIDCodeDescriptionEntityCollection).Add ( new House ( dataRow ) ) ;
			}
		}
	}
}
