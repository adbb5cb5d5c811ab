/*
 * Collection of pupil name options, one per DataTable row in order, using the base Add.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesParametersPupilNameSettings: AbstractCollection
	{
		public FeesParametersPupilNameSettings()
		{}
		
		public FeesParametersPupilNameSettings(DataTable dataTable)
		{
			foreach(DataRow dataRow in dataTable.Rows)
			{
				this.Add(new FeesParametersPupilNameSetting(dataRow));
			}
		}
	}
}
