/*
 * Typed collection of handling charge types: one entry per DataTable row in order, with Add and
 * Item narrowed to this type and Item yielding null for other objects.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesParametersHandlingChargeSettings: AbstractCollection
	{
		public FeesParametersHandlingChargeSettings()
		{
		}

		public FeesParametersHandlingChargeSettings(DataTable dataTable)
		{
			foreach(DataRow dataRow in dataTable.Rows)
			{
				this.Add(new FeesParametersHandlingChargeSetting(dataRow));
			}
		}

		public void Add(FeesParametersHandlingChargeSetting item)
		{
			base.Add(item);
		}
		
		new public FeesParametersHandlingChargeSetting Item(int index)
		{
			return base.Item(index) as FeesParametersHandlingChargeSetting;
		}
	}
}
