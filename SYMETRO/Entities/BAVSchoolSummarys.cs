using System.Data;

namespace SYMETRO.Entities {
	/// <summary>
	/// A collection of BAVSchoolSummarys
	/// </summary>
	public class BAVSchoolSummarys : System.Collections.CollectionBase 
	{
		public BAVSchoolSummarys()
		{}
	
		/// <summary>
		/// get the item at the specified index
		/// </summary>
		public BAVSchoolSummary this[int index] 
		{
			get {
				return (BAVSchoolSummary)this.InnerList[index]; 
			}
		}

		/// <summary>
		/// Load the collection of school summaries from the table passed in, replacing what it held.
		/// </summary>
		public void Load(DataTable table)
		{
			this.Clear();
			foreach(DataRow row in table.Rows)
			{
				this.InnerList.Add(new BAVSchoolSummary(row));
			}
		}
	}
}
