using System;
using System.Xml.Serialization;

namespace SYMETRO.Entities {
	/// <summary>
	/// A collection of BAVAgencySummarys
	/// </summary>
	public class BAVAgencySummarys : System.Collections.CollectionBase 
	{
		public BAVAgencySummarys()
		{}
	
		/// <summary>
		/// add a item into the collection.
		/// </summary>
		public int Add(BAVAgencySummary item )
		{
			// Added through InnerList, which skips CollectionBase's OnInsert and OnValidate. The
			// typed parameter is the only type check on the way in.
			return this.InnerList.Add(item );
		}

		/// <summary>
		/// insert a item into the collection at the specified index
		/// </summary>
		public void Insert(int index, BAVAgencySummary item )
		{
			this.InnerList.Insert(index, item );
		}
	
		/// <summary>
		/// remove an item from the collection
		/// </summary>
		public void Remove(BAVAgencySummary item )
		{
			this.InnerList.Remove(item );
		}
	
		/// <summary>
		/// get the index of an item
		/// </summary>
		public int IndexOf(BAVAgencySummary item )
		{
			return this.InnerList.IndexOf(item );
		}
	
		/// <summary>
		/// returns whether or not the collection contains an item 
		/// </summary>
		public bool Contains(BAVAgencySummary item )
		{
			return this.InnerList.Contains(item );
		}
		
		/// <summary>
		/// copy collection into array
		/// </summary>
		public void CopyTo(BAVAgencySummary[] array, int index)
		{
			this.InnerList.CopyTo(array, index);
		}
		
		/// <summary>
		/// get the item at the specified index
		/// </summary>
		public BAVAgencySummary this[int index] 
		{
			get {
				// There is no setter. An item of another type added through the untyped IList
				// interface makes this cast throw InvalidCastException.
				return (BAVAgencySummary)this.InnerList[index]; 
			}
		}
	}
}
