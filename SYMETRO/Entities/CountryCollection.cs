/*
 * Keeps Country items in a typed CollectionBase list, which Load rebuilds and sorts from a
 * DataTable, and finds them by ID or by code.
 */
using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{

	public class CountryCollection : CollectionBase
	{

		public CountryCollection()
		{
		}

		public int Add(Country item)
		{
			return List.Add(item);
		}

		public void Insert(int index,Country item)
		{
			List.Insert(index, item);
		}

		public void Remove(Country item)
		{
			List.Remove(item);
		}

		public int IndexOf(Country item)
		{
			return List.IndexOf(item);
		}

		public int IndexOf(int countryID)
		{
			for(int index = 0; index < this.Count; index++)
			{
				if(countryID == this[index].ID)
				{
					return index;
				}
			}

			return -1;
		}

		/// <summary>
		/// Compares case-insensitively, so "ab" finds an item whose Code is "AB"; the first match
		/// wins and -1 means none.
		/// </summary>
		public int IndexOf(string countryCode)
		{
			for(int index = 0; index < this.Count; index++)
			{
				if(String.Compare(countryCode, this[index].Code, true) == 0)
				{
					return index;
				}
			}

			return -1;
		}

		public bool Contains(Country item)
		{
			return List.Contains(item);
		}

		public void CopyTo(Country[] array,int index)
		{
			List.CopyTo(array, index);
		}

		public Country this[int index]
		{
			get
			{
				return (Country)List[index];
			}
		}

		public virtual void Sort()
		{
			InnerList.Sort();
		}

		/// <summary>
		/// Clears first so a reload replaces rather than appends; sorting afterwards means the
		/// final order comes from the items' own comparison, not the table's row order.
		/// </summary>
		public virtual void Load(DataTable table)
		{
			this.Clear();
			foreach(DataRow row in table.Rows)
			{
				this.Add(new Country(row));
			}
			this.Sort();
		}
	}
}
