/*
 * Keeps DataLookup items in a typed CollectionBase list, which Load fills and sorts from a
 * DataTable, and finds them by ID, by Code or by ExternalCode. The IndexOf overloads give a
 * position or -1, while the ItemBy methods give the item or null.
 */
using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{

	public class DataLookupCollection : CollectionBase
	{

		public DataLookupCollection()
		{
		}

		public int Add(DataLookup item)
		{
			return List.Add(item);
		}

		public void Insert(int index,DataLookup item)
		{
			List.Insert(index, item);
		}

		public void Remove(DataLookup item)
		{
			List.Remove(item);
		}

		public int IndexOf(DataLookup item)
		{
			return List.IndexOf(item);
		}

		public int IndexOf(int id)
		{
			for(int index = 0; index < this.Count; index++)
			{
				if(this[index].ID== id)
				{
					return index;
				}
			}

			return -1;
		}

		/// <summary>
		/// Matches Code case-insensitively and the first hit wins; ItemByCode builds on this.
		/// </summary>
		public int IndexOf(string code)
		{
			for(int index = 0; index < this.Count; index++)
			{
				if(String.Compare(this[index].Code, code, true) == 0)
				{
					return index;
				}
			}

			return -1;
		}

		public bool Contains(DataLookup item)
		{
			return List.Contains(item);
		}

		public void CopyTo(DataLookup[] array,int index)
		{
			List.CopyTo(array, index);
		}

		public DataLookup this[int index]
		{
			get
			{
				return (DataLookup)List[index];
			}
		}


		public virtual void Sort()
		{
			InnerList.Sort();
		}

		public DataLookup ItemByID(int id)
		{
			foreach(DataLookup item in List)
			{
				if(item.ID == id)
				{
					return item;
				}
			}

			return null;
		}

		/// <summary>
		/// Unlike ItemByCode, this match is exact and case-sensitive; a null or empty code returns
		/// null without scanning.
		/// </summary>
		public DataLookup ItemByExternalCode(string externalCode)
		{
			if(!String.IsNullOrEmpty(externalCode))
			{
				foreach(DataLookup item in List)
				{
					if(item.ExternalCode == externalCode)
					{
						return item;
					}
				}
			}

			return null;
		}

		public DataLookup ItemByCode(string code)
		{
			// The guard keeps a null or empty code from ever matching, since String.Compare treats
			// two nulls as equal.
			if(!String.IsNullOrEmpty(code))
			{
				int index = this.IndexOf(code);
				if(index >= 0)
				{
					return (DataLookup)List[index];
				}
			}

			return null;
		}

		public virtual void Load(DataTable table)
		{
			this.Clear();
			foreach(DataRow row in table.Rows)
			{
				this.Add(new DataLookup(row));
			}
			this.Sort();
		}

	}
}
