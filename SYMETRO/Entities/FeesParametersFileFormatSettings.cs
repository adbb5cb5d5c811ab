/*
 * Typed collection of file format lookups. The DataTable constructor adds one entry per row in row
 * order, leaving the collection empty for an empty table. Item uses as, so it returns null when
 * the stored object is another type.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesParametersFileFormatSettings: AbstractCollection
	{
		public FeesParametersFileFormatSettings()
		{
		}

        public FeesParametersFileFormatSettings(DataTable dataTable)
        {
            foreach (DataRow dataRow in dataTable.Rows)
            {
                this.Add(new FeesParametersFileFormatSetting(dataRow));
            }
        }

        public void Add(FeesParametersFileFormatSetting item)
        {
            base.Add(item);
        }

        new public FeesParametersFileFormatSetting Item(int index)
        {
            return base.Item(index) as FeesParametersFileFormatSetting;
        }		
	}
}
