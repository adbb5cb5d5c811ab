/*
 * Typed collection of user reference options: one entry per DataTable row in order, with Item
 * returning null for a stored object of another type.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesParametersUserReferenceSettings: AbstractCollection
	{     
		public FeesParametersUserReferenceSettings()
		{
		}
		
		public FeesParametersUserReferenceSettings(DataTable dataTable)
		{
			foreach(DataRow dataRow in dataTable.Rows)
			{
				this.Add(new FeesParametersUserReferenceSetting(dataRow));
			}
		}

		public void Add(FeesParametersUserReferenceSetting item)
		{
			base.Add(item);
		}
		
		new public FeesParametersUserReferenceSetting Item(int index)
		{
		 	return base.Item(index) as FeesParametersUserReferenceSetting;
		}
	}
}
