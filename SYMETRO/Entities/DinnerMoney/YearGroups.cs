using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// The year groups of the school, one per table row.
	/// </summary>
	public class YearGroups 
		: 
        AbstractBaseGroups
	{
		public YearGroups()
        {
		}

		public YearGroups( DataTable dataTable )
			: this()
		{
            if (dataTable == null)
            {
                throw new System.ArgumentNullException("dataTable");
            }

            foreach (DataRow dataRow in dataTable.Rows)
            {
				(this as IIDCodeDescriptionEntityCollection).Add ( new YearGroup ( dataRow ) ) ;
			}
		}
	}
}
