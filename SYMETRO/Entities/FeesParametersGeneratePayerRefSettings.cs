/*
 * Typed collection of payer reference generation options, filled with one entry per DataTable row
 * in order. Item casts with as, so a stored object of another type comes back null.
 */
using System.Data;

namespace SYMETRO.Entities
{
    public class FeesParametersGeneratePayerRefSettings: AbstractCollection
    {
        public FeesParametersGeneratePayerRefSettings()
		{
		}
		
		public FeesParametersGeneratePayerRefSettings(DataTable dataTable)
		{
			foreach(DataRow dataRow in dataTable.Rows)
			{
				this.Add(new FeesParametersGeneratePayerRefSetting(dataRow));
			}
		}

		public void Add(FeesParametersGeneratePayerRefSetting item)
		{
			base.Add(item);
		}
		
		new public FeesParametersGeneratePayerRefSetting Item(int index)
		{
			return base.Item(index) as FeesParametersGeneratePayerRefSetting;
		}
    }
}
