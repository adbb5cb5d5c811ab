using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// SchoolChildCareSignposted represents a flyweight entity
	/// for a childcare signposted custodial value (lookup).
	/// </summary>
	public class SchoolChildCareSignposted : ExtendedDataLookup
	{
		/// <summary>SchoolChildCareSignposted default constructor.</summary>
		public SchoolChildCareSignposted(DataRow thisRow) : base(thisRow) 
		{
			// Bind ID to specific SQL column name.
			SqlBinding.BindAttribute(thisRow, "lookup_value_id", IDAttribute);
		}

		/// <summary>SchoolChildCareSignposted default constructor.</summary>
		public SchoolChildCareSignposted() {}
	}

	/// <summary>
	/// SchoolChildCareSignposteds represents a collection of SchoolChildCareSignposted
	/// flyweight entities (each representing a childcare signposted custodial
	/// value (lookup&gt;).
	/// </summary>
	public class SchoolChildCareSignposteds : ExtendedDataLookups
	{
		/// <summary>SchoolChildCareSignposteds default constructor.</summary>
		public SchoolChildCareSignposteds() {}

		/// <summary>Create collection given a row collection.</summary>
		public SchoolChildCareSignposteds(DataRowCollection rows)
		{
			// Builds one SchoolChildCareSignposted per row, in row order. An empty row collection
			// leaves the collection empty.
			foreach (DataRow row in rows)
			{
				this.Add(new SchoolChildCareSignposted(row));
			}
		}

		/// <summary>Create collection given a DataTable.</summary>
		public SchoolChildCareSignposteds(DataTable table) 
		{
			// Same construction as above, reading the rows of the table.
			foreach (DataRow row in table.Rows) 
			{
				this.Add(new SchoolChildCareSignposted (row));
			}
		}

		/// <summary>Adds child care signposted value to collection.</summary>
		public void Add(SchoolChildCareSignposted item) 
		{
			// This typed overload limits items added through this path to
			// SchoolChildCareSignposted.
			base.Add(item);
		}
	}
}
