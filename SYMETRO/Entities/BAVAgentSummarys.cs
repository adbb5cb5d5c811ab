using System;
using System.Data;
using System.Xml.Serialization;

namespace SYMETRO.Entities {
	/// <summary>
	/// A collection of BAVAgentSummarys
	/// </summary>
	public class BAVAgentSummarys : System.Collections.CollectionBase 
	{
		public BAVAgentSummarys()
		{}
	
		/// <summary>
		/// add a item into the collection.
		/// </summary>
		public int Add(BAVAgentSummary item )
		{
			// Added through InnerList, which skips CollectionBase's OnInsert and OnValidate hooks.
			return this.InnerList.Add(item );
		}

		/// <summary>
		/// insert a item into the collection at the specified index
		/// </summary>
		public void Insert(int index, BAVAgentSummary item )
		{
			this.InnerList.Insert(index, item );
		}
	
		/// <summary>
		/// remove an item from the collection
		/// </summary>
		public void Remove(BAVAgentSummary item )
		{
			this.InnerList.Remove(item );
		}
	
		/// <summary>
		/// get the index of an item
		/// </summary>
		public int IndexOf(BAVAgentSummary item )
		{
			return this.InnerList.IndexOf(item );
		}
	
		/// <summary>
		/// returns whether or not the collection contains an item 
		/// </summary>
		public bool Contains(BAVAgentSummary item )
		{
			return this.InnerList.Contains(item );
		}
		
		/// <summary>
		/// copy collection into array
		/// </summary>
		public void CopyTo(BAVAgentSummary[] array, int index)
		{
			this.InnerList.CopyTo(array, index);
		}
		
		/// <summary>
		/// get the item at the specified index
		/// </summary>
		public BAVAgentSummary this[int index] 
		{
			get {
				// An item of another type added through the untyped IList interface makes this
				// cast throw InvalidCastException.
				return (BAVAgentSummary)this.InnerList[index]; 
			}
		}

		/// <summary>
		/// Load the collection of agent summaries from the table passed in.
		/// </summary>
		/// <param name="table">The table containing the agent summary records</param>
		public void Load(DataTable table)
		{
			// Clearing first makes repeated loads replace the contents. Each row becomes one
			// summary, in table order, and an empty table leaves the collection empty.
			this.Clear();
			foreach(DataRow row in table.Rows)
			{
				this.Add(new BAVAgentSummary(row));
			}
		}
	}
}
