/*
 * Holds the LookupType entries of one module and turns them into XML parameters through
 * DatabaseXMLParameter. It can write the types themselves, all their values, or the display order
 * of their values, each for every row or only for changed ones. LoadValues hands one data table to
 * every type. The export methods also store, in the Type and ValueTableName fields, what the last
 * item they wrote carried. Lookup by code or ID, active filtering, unique user codes and sorting
 * work as they do on a single value list.
 */
using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for ModuleLookups.
	/// </summary>
	public class ModuleLookups : AbstractCollection, IComparer
	{
		/// <summary>
		/// Set by the last export call. ToXmlParameter takes type from the last written LookupType
		/// and empties valueTableName. ValuesToXmlParameter takes both from the last written
		/// LookupValue. Neither changes when no row is written.
		/// </summary>
		private string valueTableName, type;
		private int moduleId;
		private bool
			canExtend;

		#region Properties
		public string ValueTableName
		{
			get{return valueTableName;}
		}
		public string Type
		{
			get{return type;}
		}
		public int ModuleId
		{
			get{return moduleId;}
			set{moduleId = value;}
		}

		public bool CanExtend
		{
			get{return canExtend;}
			set{canExtend = value;}
		}

		#endregion

		public ModuleLookups()
		{
		}

        public ModuleLookups(System.Data.DataTable table)
		{
			foreach(System.Data.DataRow row in table.Rows)
			{
				// Creates one LookupType per row, in table order. Values are loaded later by
				// LoadValues, not here.
				this.Add(new SYMETRO.Entities.LookupType(row));
			}
		}

		public LookupType GetItemByCode(string code)
		{
			return base.ItemByCode(code) as LookupType;
		}

		public LookupType GetItemByID(int Id)
		{
			return base.ItemByID(Id) as LookupType;
		}

		public void Add(LookupType lookupType)
		{
			base.Add(lookupType);
		}

		public LookupType  Item(string code)
		{
			if (code == null)
			{
				// A null code is looked up as the empty string.
				return base.ItemByCode("") as LookupType;
			}
			else
			{
				return base.ItemByCode(code) as LookupType;
			}
		}

		public void LoadValues(DataTable table)
		{
			
			foreach(LookupType lookupType in this.List)
			{
				// The whole table goes to each type, and LookupType.LoadValues decides what each
				// type takes from it.
				lookupType.LoadValues(table);
			}
		}
		public ModuleLookups ActiveOnly()
		{
			ModuleLookups
				activeOnlyValues = new ModuleLookups();
			
			foreach (LookupType item in this.List)
			{
				if (item.Active)
				{
					activeOnlyValues.Add(item);
				}
			}
			return activeOnlyValues;
		}

		private int getMin(int a, int b)
		{
			if (a > b)
			{
				return b;
			}
			else
			{
				return a;
			}
		}

		/// <summary>
		/// Uses the same scheme as for lookup values, checked against the codes of the types here.
		/// The first candidate is "U" plus ExternalCode cut to 9 characters, then "U1", "U2" and so
		/// on. It returns an empty string if a candidate repeats the previous one.
		/// </summary>
		public string GetUniqueUserCode(LookupType
			lookupType)
		{
			// Assumes that all codes (including user codes) are 10 chars or less.
			int
				index = 0;

			string
				userCode = lookupType.ExternalCode;

			string
				newUserCode = "U" + userCode;

			string
				lastCode = "";

			// ensure padded user codes and user codes = 10 chars.
			newUserCode = newUserCode.Substring(0,
				this.getMin(9, newUserCode.Length));

			while (this.ItemByCode(newUserCode)
				!= null)
			{
				lastCode = newUserCode;
				index++;

				newUserCode = "U" + index.ToString()
					+ userCode;

				// ensure padded user codes and user codes = 10 chars.
				newUserCode = newUserCode.Substring(0,
					this.getMin(9, newUserCode.Length
					));

				if (newUserCode == lastCode)
				{
					return "";
				}
			}

			return newUserCode;
		}

		public string ToXmlParameter(bool changedOnly)
		{
            DatabaseXMLParameter xmlparams = new DatabaseXMLParameter();

			foreach(LookupType lookupType in this.List)
			{
				// With changedOnly false every type is written. With true, only types whose
				// Changed() reports true are written.
				if ((changedOnly && lookupType.Changed()) || (!changedOnly))
				{
					
                    
					xmlparams.AppendData(lookupType.FieldValues());
					type = lookupType.RowType;
					valueTableName = "";
				}
			}
			// Column names come from LookupType.GetFieldNames and must match the order of
			// LookupType.FieldValues.
			return xmlparams.XMLContent(LookupType.GetFieldNames());
		}

		public string ValuesToXmlParameter(bool changedOnly)
		{
            DatabaseXMLParameter xmlparams = new DatabaseXMLParameter();

			foreach(LookupType lookupType in this.List)
			{
				// Values of every type go into one parameter, and each row carries its own
				// lookup_type_id.
				foreach(LookupValue lookupValue in lookupType.LookupValues)
				{ 
					if ((changedOnly && lookupValue.Changed()) 
						|| (!changedOnly))
					{
											
						xmlparams.AppendData(lookupValue.FieldValues());
						type = lookupValue.RowType;
						valueTableName = lookupValue.TableName;
					}
				}
			}
			return xmlparams.XMLContent(LookupValue.GetFieldNames());
		}

		public string DisplayOrderToXmlParameter(bool changedOnly)
		{
            DatabaseXMLParameter xmlparams = new DatabaseXMLParameter();
			int i;
			LookupValue lookupValue;
			
			foreach(LookupType lookupType in this.List)
			{
				// A type whose value order changed is written in full, not only the moved values.
				if((changedOnly && lookupType.LookupValues.ListOrderChanged())
					|| (!changedOnly))
				{
					for (i = 0; i < lookupType.LookupValues.Count; i++)
					{
						lookupValue = (LookupValue)lookupType.LookupValues.ItemByIndex(i);
						// The order sent is the list position plus one, not the stored
						// DisplayOrder, so the export follows the current list order.
						xmlparams.AppendData(new object[2]{lookupValue.ID.ToString(),
																 (i + 1).ToString()});
					}
				}
			}
			return xmlparams.XMLContent(new string[]{"LookupValueId","DisplayOrder"});
		}

		public void Sort()
		{
			this.InnerList.Sort(this);
		}

		#region IComparer Members

		public int Compare(object x, object y)
		{
			LookupType comparedObject = (LookupType) x;
			// The ordering is whatever LookupType.CompareTo defines.
			return comparedObject.CompareTo(y);

		}

		#endregion
	}
}
