using System;
using System.Xml.Serialization;

namespace SYMETRO.Entities {
	/// <summary>
	/// A collection of BAVEmployeeSummarys
	/// </summary>
	public class BAVEmployeeSummarys : System.Collections.CollectionBase 
	{
		/// <summary>
		/// Typed list of employee summaries. It has no Load, so callers fill it through Add or
		/// Insert.
		/// </summary>
		public BAVEmployeeSummarys()
		{}
	
		/// <summary>
		/// add a item into the collection.
		/// </summary>
		public int Add(BAVEmployeeSummary item )
		{
			// Added through InnerList, which skips CollectionBase's OnInsert and OnValidate hooks.
			return this.InnerList.Add(item );
		}

		/// <summary>
		/// insert a item into the collection at the specified index
		/// </summary>
		public void Insert(int index, BAVEmployeeSummary item )
		{
			this.InnerList.Insert(index, item );
		}
	
		/// <summary>
		/// remove an item from the collection
		/// </summary>
		public void Remove(BAVEmployeeSummary item )
		{
			this.InnerList.Remove(item );
		}
	
		/// <summary>
		/// get the index of an item
		/// </summary>
		public int IndexOf(BAVEmployeeSummary item )
		{
			return this.InnerList.IndexOf(item );
		}
	
		/// <summary>
		/// returns whether or not the collection contains an item 
		/// </summary>
		public bool Contains(BAVEmployeeSummary item )
		{
			return this.InnerList.Contains(item );
		}
		
		/// <summary>
		/// copy collection into array
		/// </summary>
		public void CopyTo(BAVEmployeeSummary[] array, int index)
		{
			this.InnerList.CopyTo(array, index);
		}
		
		/// <summary>
		/// get the item at the specified index
		/// </summary>
		public BAVEmployeeSummary this[int index] 
		{
			get {
				// An item of another type added through the untyped IList interface makes this
				// cast throw InvalidCastException.
				return (BAVEmployeeSummary)this.InnerList[index]; 
			}
		}
	}
}
