using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// This collection stores BAVAddress objects.
	/// </summary>
	public class BAVAddresses : System.Collections.CollectionBase
	{
		public BAVAddresses()
		{
		}
	
		/// <summary>
		/// add an item 
		/// </summary>
		public int Add(BAVAddress item )
		{
			// Added through InnerList, so CollectionBase's OnInsert and OnValidate hooks never run
			// for members of this collection.
			return this.InnerList.Add( item );
		}
	
		/// <summary>
		/// insert an item
		/// </summary>
		public void Insert(int index, BAVAddress item )
		{
			this.InnerList.Insert(index, item );
		}
	
		/// <summary>
		/// remove an item
		/// </summary>
		public void Remove(BAVAddress item )
		{
			this.InnerList.Remove(item );
		}
	
		/// <summary>
		/// get the index of an item
		/// </summary>
		public int IndexOf(BAVAddress item )
		{
			return this.InnerList.IndexOf(item );
		}
	
		/// <summary>
		/// test whther the collection contains the item
		/// </summary>
		public bool Contains(BAVAddress item )
		{
			return this.InnerList.Contains(item );
		}
		
		/// <summary>
		/// copyto array
		/// </summary>
		public void CopyTo(BAVAddress[] array, int index)
		{
			this.InnerList.CopyTo(array, index);
		}
		
		/// <summary>
		/// get the item with the specified index
		/// </summary>
		public BAVAddress this[int index] 
		{
			get 
			{
				return (BAVAddress)this.InnerList[index]; 
			}
		}

		/// <summary>
		/// Load the colection of used addresses from the passed in data table.
		/// </summary>
		/// <param name="table">The table of addresses to be used in the collection</param>
		public void Load(DataTable table)
		{
			// Clearing first makes Load replace the contents rather than append. An empty table
			// leaves the collection empty.
			this.Clear();
			foreach(DataRow row in table.Rows)
			{
				this.Add(new BAVAddress(row));
			}	
		}
		/// <summary>
		/// This returns the xml required by the stored procedures to save the addresses within
		/// this collection.
		/// </summary>
		/// <returns>A string containing the required xml</returns>
		public string GetBAVAddressSaveXML()
		{
			DatabaseXMLParameter xml = new DatabaseXMLParameter();
			foreach (BAVAddress address in this)
			{
				// Each address appends its own entry to the one shared parameter, so the XML
				// follows collection order.
				address.BuildBAVAddressXML(xml);
			}
			// Column names come from BAVAddress and are applied once to the entries built above.
			return xml.XMLContent(BAVAddress.GetSaveXMLColumnNames());
		}

	}
}
