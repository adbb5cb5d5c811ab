using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// SchoolChildCareProvider represents a flyweight entity
	/// for a childcare provider custodial value (lookup).
	/// </summary>
	public class SchoolChildCareProvider : ExtendedDataLookup
	{
		/// <summary>SchoolChildCareProvider default constructor.</summary>
		public SchoolChildCareProvider(DataRow thisRow) : base(thisRow) 
		{
			// Bind ID to specific SQL column name.
			SqlBinding.BindAttribute(thisRow, "lookup_value_id", IDAttribute);
		}

		/// <summary>SchoolChildCareProvider default constructor.</summary>
		public SchoolChildCareProvider() {}
	}

	/// <summary>
	/// SchoolChildCareProviders represents a collection of SchoolChildCareProvider
	/// flyweight entities (each representing a childcare provider custodial
	/// value (lookup&gt;).
	/// </summary>
	public class SchoolChildCareProviders : ExtendedDataLookups
	{
		/// <summary>SchoolChildCareProviders default constructor.</summary>
		public SchoolChildCareProviders() {}

		/// <summary>Create collection given a row collection.</summary>
		public SchoolChildCareProviders(DataRowCollection rows)
		{
			// Builds one SchoolChildCareProvider per row, in row order. An empty row collection
			// leaves the collection empty.
			foreach (DataRow row in rows)
			{
				this.Add(new SchoolChildCareProvider(row));
			}
		}

		/// <summary>Create collection given a DataTable.</summary>
		public SchoolChildCareProviders(DataTable table) 
		{
			// Same construction as above, reading the rows of the table.
			foreach (DataRow row in table.Rows) 
			{
				this.Add(new SchoolChildCareProvider (row));
			}
		}

		/// <summary>Adds child care provider to collection.</summary>
		public void Add(SchoolChildCareProvider item) 
		{
			// This typed overload limits items added through this path to SchoolChildCareProvider.
			base.Add(item);
		}
	}
}
