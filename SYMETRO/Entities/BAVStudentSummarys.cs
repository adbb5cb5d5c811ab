namespace SYMETRO.Entities {
	/// <summary>
	/// A collection of BAVStudentSummarys
	/// </summary>
	public class BAVStudentSummarys : System.Collections.CollectionBase 
	{
		public BAVStudentSummarys()
		{}
	
		/// <summary>
		/// add a item into the collection.
		/// </summary>
		public int Add(BAVStudentSummary item )
		{
			return this.InnerList.Add(item );
		}
		
		/// <summary>
		/// get the item at the specified index
		/// </summary>
		public BAVStudentSummary this[int index] 
		{
			get {
				return (BAVStudentSummary)this.InnerList[index]; 
			}
		}
	}
}
