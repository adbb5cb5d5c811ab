using System.Data;

namespace SYMETRO.Entities
{
	#region SiblingType
	public class SiblingType : AbstractDataLookup
	{
		/// <summary>
		/// Creation from a DataRow.
		/// </summary>
		/// <param name="datarow">A DataRow containing all required info to populate the entity.</param>
		public SiblingType(DataRow datarow)
		{
			// bind the attributes to the object attributes
            SqlBinding.BindAttribute(datarow, "lookup_value_id", id);
            // Binds the columns of a lookup row: id, code, description and the active flag.
            SqlBinding.BindAttribute(datarow, "code", code );
            SqlBinding.BindAttribute(datarow, "description", description );
            SqlBinding.BindAttribute(datarow, "active", active);
		}
	}
	#endregion SiblingType

	#region SiblingTypes Collection
	public class SiblingTypes : AbstractCollection
	{
		public SiblingTypes(){}

		public SiblingTypes(DataRowCollection rows)
		{
			foreach(DataRow row in rows)
			{
				Add(new SiblingType(row));
			}
		}

		public SiblingTypes(DataTable table)
		{
			foreach(DataRow row in table.Rows)
			{
				Add(new SiblingType(row));
			}
		}

		/// <summary>
		/// Add an item to the collection.
		/// </summary>
		public void Add(SiblingType item)
		{
			// The cast picks the base Add overload that takes the lookup interface.
			base.Add((IIDCodeDescriptionEntity)item);
		}
	}
	#endregion SiblingTypes Collection
}
