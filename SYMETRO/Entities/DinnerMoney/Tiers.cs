using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// The tiers of the school, one per table row.
	/// </summary>
	public class Tiers 
		: 
        AbstractBaseGroups
	{
		public Tiers()
        {
		}

		public Tiers( DataTable dataTable )
			: this()
		{
            if (dataTable == null)
            {
                throw new System.ArgumentNullException("dataTable");
            }

            foreach (DataRow dataRow in dataTable.Rows)
            {
				(this as IIDCodeDescriptionEntityCollection).Add ( new Tier ( dataRow ) ) ;
			}
		}
	}
}
