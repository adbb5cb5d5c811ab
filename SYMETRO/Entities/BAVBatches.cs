/*
 * Holds BAVBatch objects, optionally filled at construction by Populate, which appends one batch
 * per table row without clearing earlier items.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// This is a collection of BAVBatch objects.
	/// </summary>
	public class BAVBatches : System.Collections.CollectionBase
	{
		public BAVBatches()
		{
		}
		public BAVBatches(DataTable dataTable) : this()
		{
			this.Populate(dataTable);
		}

		public void Populate(DataTable dataTable)
		{
			foreach (DataRow dataRow in dataTable.Rows)
			{
				this.Add(new BAVBatch(dataRow));
			}
		}
		/// <summary>
		/// Goes through List, so the CollectionBase hooks run.
		/// </summary>
		public int Add(BAVBatch bAVBatch)
		{
			return base.List.Add(bAVBatch);
		}

		public void Remove(BAVBatch bAVBatch)
		{
			base.List.Remove(bAVBatch);
		}
	}
}
