/*
 * Turns lookup rows into AddressType entries and gathers them into an AddressTypes collection.
 * Each row-based collection constructor walks its rows, and each AddressType binds the
 * lookup_value_id, code, description and active columns into the fields it inherits.
 */
using System.Data;


namespace SYMETRO.Entities
{
	public class AddressType : AbstractDataLookup, IIDCodeDescriptionInactiveEntity
	{
		public AddressType(DataRow datarow)
		{
			SqlBinding.BindAttribute(datarow, "lookup_value_id", id);
			SqlBinding.BindAttribute(datarow, "code", code);
			SqlBinding.BindAttribute(datarow, "description", description);
			SqlBinding.BindAttribute(datarow, "active", active);
		}
	}

	public class AddressTypes : AbstractCollection
	{
		public AddressTypes()
		{
		}

		public AddressTypes(DataRowCollection rows)
		{
			foreach (DataRow row in rows)
			{
				this.Add(new AddressType(row));
			}
		}

		public AddressTypes(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				this.Add(new AddressType(row));
			}
		}

		public void Add(AddressType item)
		{
			base.Add(item);
		}
	}

}
