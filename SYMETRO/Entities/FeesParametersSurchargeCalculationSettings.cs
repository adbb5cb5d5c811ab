/*
 * Typed collection of surcharge calculation types, one entry per DataTable row in order. Item
 * casts with as, so a stored object of another type comes back null.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesParametersSurchargeCalculationSettings: AbstractCollection
	{
         public FeesParametersSurchargeCalculationSettings()
		{
		}
		
		public FeesParametersSurchargeCalculationSettings(DataTable dataTable)
		{
			foreach(DataRow dataRow in dataTable.Rows)
			{
				this.Add(new FeesParametersSurchargeCalculationSetting(dataRow));
			}
		}

		public void Add(FeesParametersSurchargeCalculationSetting item)
		{
			base.Add(item);
		}
		
		new public FeesParametersSurchargeCalculationSetting Item(int index)
		{
			return base.Item(index) as FeesParametersSurchargeCalculationSetting;
		}
	}
}
