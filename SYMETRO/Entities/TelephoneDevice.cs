using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// The TelephoneDevice object represents a device for use with a Telephone. This might mean 
	/// a fixed line telephone or a mobile etc. 
	/// </summary>
	public class TelephoneDevice : AbstractDataLookup
	{
		/// <summary>
		/// Creation from a DataRow.
		/// </summary>
		/// <param name="datarow">A DataRow containing all required info to populate the entity.</param>
		public TelephoneDevice(DataRow datarow)
		{
			// bind the attributes to the object attributes
            SqlBinding.BindAttribute(datarow, "lookup_value_id", id);
            // Binds the columns of a lookup row: id, code, description and the active flag.
            SqlBinding.BindAttribute(datarow, "code", code );
            SqlBinding.BindAttribute(datarow, "description", description );
            SqlBinding.BindAttribute(datarow, "active", active);
		}
	}

	/// <summary>
	/// TelephoneDevices will be the collection of Telephone devices. It derives from 
	/// AbstractCollection which allows this entity to be accessed easily as if it were a 
	/// static entity. 
	/// </summary>
	public class TelephoneDevices : AbstractCollection
	{
		public TelephoneDevices(){}

		public TelephoneDevices(DataRowCollection rows)
		{
			foreach(DataRow row in rows)
				Add(new TelephoneDevice(row));
		}

		public TelephoneDevices(DataTable table)
		{
			foreach(DataRow row in table.Rows)
				Add(new TelephoneDevice(row));
		}

		/// <summary>
		/// Add an item to the collection.
		/// </summary>
		public void Add(TelephoneDevice item)
		{
			// The cast picks the base Add overload that takes the lookup interface.
			base.Add((IIDCodeDescriptionEntity)item);
		}
	}
}
