using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// The registration groups of the school, one per table row.
	/// </summary>
	public class RegistrationGroups 
		: 
        AbstractBaseGroups
	{
		public RegistrationGroups()
        {
		}

		public RegistrationGroups( DataTable dataTable )
			: this()
		{
            if (dataTable == null)
            {
                throw new System.ArgumentNullException("dataTable");
            }

            foreach (DataRow dataRow in dataTable.Rows)
            {
				(this as IIDCodeDescriptionEntityCollection).Add ( new RegistrationGroup ( dataRow ) ) ;
			}
		}
	}
}
