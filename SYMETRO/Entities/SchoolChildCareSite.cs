using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// SchoolChildCareSite represents a flyweight entity
	/// for a childcare site custodial value (lookup).
	/// </summary>
	public class SchoolChildCareSite : ExtendedDataLookup
	{
		/// <summary>SchoolChildCareSite default constructor.</summary>
		public SchoolChildCareSite(DataRow thisRow) : base(thisRow) 
		{
			// Bind ID to specific SQL column name.
			SqlBinding.BindAttribute(thisRow, "lookup_value_id", IDAttribute);
		}

		/// <summary>SchoolChildCareSite default constructor.</summary>
		public SchoolChildCareSite() {}
	}

	/// <summary>
	/// SchoolChildCareSites represents a collection of SchoolChildCareSite
	/// flyweight entities (each representing a childcare site custodial
	/// value (lookup&gt;).
	/// </summary>
	public class SchoolChildCareSites : ExtendedDataLookups
	{
		/// <summary>SchoolChildCareSites default constructor.</summary>
		public SchoolChildCareSites() {}

		/// <summary>Create collection given a row collection.</summary>
		public SchoolChildCareSites(DataRowCollection rows)
		{
			// Builds one SchoolChildCareSite per row, in row order. An empty row collection leaves
			// the collection empty.
			foreach (DataRow row in rows)
			{
				this.Add(new SchoolChildCareSite(row));
			}
		}

		/// <summary>Create collection given a DataTable.</summary>
		public SchoolChildCareSites(DataTable table) 
		{
			// Same construction as above, reading the rows of the table.
			foreach (DataRow row in table.Rows) 
			{
				this.Add(new SchoolChildCareSite (row));
			}
		}

		/// <summary>Adds child care site to collection.</summary>
		public void Add(SchoolChildCareSite item) 
		{
			// This typed overload limits items added through this path to SchoolChildCareSite.
			base.Add(item);
		}
	}
}
