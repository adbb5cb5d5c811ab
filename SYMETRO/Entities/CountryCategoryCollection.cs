/*
 * Keeps CountryCategory items in a typed CollectionBase list; Load rebuilds it from a DataTable,
 * one item per row, then sorts it, and lookups scan it by ID.
 */
using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{

	public class CountryCategoryCollection : CollectionBase
	{

		public CountryCategoryCollection()
		{
		}

		public int Add(CountryCategory item)
		{
			return List.Add(item);
		}

		public void Insert(int index,CountryCategory item)
		{
			List.Insert(index, item);
		}

		public void Remove(CountryCategory item)
		{
			List.Remove(item);
		}

		public int IndexOf(CountryCategory item)
		{
			return List.IndexOf(item);
		}

		/// <summary>
		/// A linear scan from the start, so with duplicate IDs the first match wins; returns -1
		/// when nothing matches or the list is empty.
		/// </summary>
		public int IndexOf(int countryCategoryID)
		{
			for(int index = 0; index < this.Count; index++)
			{
				if(countryCategoryID == this[index].ID)
				{
					return index;
				}
			}

			return -1;
		}

		public bool Contains(CountryCategory item)
		{
			return List.Contains(item);
		}

		public void CopyTo(CountryCategory[] array,int index)
		{
			List.CopyTo(array, index);
		}

		public CountryCategory this[int index]
		{
			get
			{
				return (CountryCategory)List[index];
			}
		}

		public virtual void Sort()
		{
			// Sorts with the default ArrayList comparer, so items must compare themselves or this
			// throws.
			InnerList.Sort();
		}

		public virtual void Load(DataTable table)
		{
			this.Clear();
			foreach(DataRow row in table.Rows)
			{
				this.Add(new CountryCategory(row));
			}
			this.Sort();
		}
	}
}
