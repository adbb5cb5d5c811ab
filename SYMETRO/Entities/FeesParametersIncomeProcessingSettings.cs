/*
 * Typed collection of receipt processing options: one entry per DataTable row in order, with Item
 * returning null when the stored object is another type.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesParametersIncomeProcessingSettings: AbstractCollection
	{
		public FeesParametersIncomeProcessingSettings()
		{
		}
		
		public FeesParametersIncomeProcessingSettings(DataTable dataTable)
		{
			foreach (DataRow dataRow in dataTable.Rows)
			{
				this.Add(new FeesParametersIncomeProcessingSetting(dataRow));
			}
		}

		public void Add(FeesParametersIncomeProcessingSetting item)
		{
			base.Add(item);
		}
		
		new public FeesParametersIncomeProcessingSetting Item(int index)
		{
			return base.Item(index) as FeesParametersIncomeProcessingSetting;
		}
	}
}
