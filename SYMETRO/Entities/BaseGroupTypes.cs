/*
 * Holds the loaded group types. Load replaces the contents with one BaseGroupType per row, and
 * LoadPermissions must come after it: it routes each permission row to its type by id, then
 * recomputes the browse state of every type.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Base class for the singleton list BaseGroupTypes
	/// </summary>
	public class BaseGroupTypes : AbstractCollection
	{
		public BaseGroupTypes()
		{
		}

		public BaseGroupTypes (DataTable table)
		{
			Load(table);
		}

		private void setBrowseable()
		{
			foreach (BaseGroupType type in this)
			{
				type.SetBrowsable();
			}
		}

		public void Load( DataTable table )
		{
			// i.e. it should not be allready loaded.
			this.Clear();

			foreach(DataRow row in table.Rows)
			{
				this.Add(new BaseGroupType(row));
			}
		}

		public void LoadPermissions( DataTable table )
		{
			foreach(DataRow row in table.Rows)
			{
				// A row whose id matches no loaded type is skipped; the id must parse as an
				// integer, or this throws.
				Int32 typeID = Int32.Parse(row["base_group_type_id"].ToString()) ;

				BaseGroupType type = this.ItemByID(typeID) as BaseGroupType;
                if (type != null)
				{
					type.LoadPermission(row);
				}
			}
			setBrowseable();
		}

		public void Add(BaseGroupType item)
		{
			base.Add(item);
		}
		
		public void Remove(BaseGroupType item)
		{
			base.Remove(item);
		}
		
		public bool Contains(BaseGroupType item)
		{
			return base.Exists(item);
		}
	}
}
