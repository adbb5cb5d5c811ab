using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	/// <summary>
	/// The times of day at which the scheduled run starts, one for each row.
	/// </summary>
	public class BAVTimeIntervals : AbstractCollection
	{
		public BAVTimeIntervals(DataRowCollection rows)
		{
			foreach (DataRow row in rows)
			{
				Add(new BAVTimeInterval(row));
			}
		}
	}
}
