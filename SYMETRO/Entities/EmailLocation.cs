/*
 * Builds email location lookups from data rows by binding the ID, code, description and active
 * columns. It gathers them in a collection filled from either a row collection or a whole table.
 */
namespace SYMETRO.Entities
{
	using System.Data;

	public class EmailLocation : AbstractDataLookup
	{
		public EmailLocation(System.Data.DataRow datarow)
		{
			SqlBinding.BindAttribute(datarow, "lookup_value_id", this.id);
			SqlBinding.BindAttribute(datarow, "code", this.code);
			SqlBinding.BindAttribute(datarow, "description", this.description);
			SqlBinding.BindAttribute(datarow, "active",this.active);
		}
	}

	public class EmailLocations : AbstractCollection
	{
		public EmailLocations() {}

		public EmailLocations(DataRowCollection rows)
		{
			foreach(DataRow row in rows)
			{
				Add(new EmailLocation(row));
			}
		}

		public EmailLocations(DataTable table)
		{
			foreach(DataRow row in table.Rows)
			{
				Add(new EmailLocation(row));
			}
		}

		/// <summary>
		/// Typed overload, so only EmailLocation items are added through this path.
		/// </summary>
		public void Add(EmailLocation item)
		{
			base.Add(item);
		}
	}
}
