using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// SchoolChildCareType represents a flyweight entity
	/// for a childcare type custodial value (lookup).
	/// </summary>
	public class SchoolChildCareType : ExtendedDataLookup
	{
		/// <summary>SchoolChildCareType default constructor.</summary>
		public SchoolChildCareType(DataRow thisRow) : base(thisRow) 
		{
			// Bind ID to specific SQL column name.
			SqlBinding.BindAttribute(thisRow, "lookup_value_id", IDAttribute);
		}

		/// <summary>SchoolChildCareType default constructor.</summary>
		public SchoolChildCareType() {}
	}

	/// <summary>
	/// SchoolChildCareTypes represents a collection of SchoolChildCareType
	/// flyweight entities (each representing a childcare type custodial
	/// value (lookup&gt;).
	/// </summary>
	public class SchoolChildCareTypes : ExtendedDataLookups
	{
		/// <summary>SchoolChildCareTypes default constructor.</summary>
		public SchoolChildCareTypes() {}

		/// <summary>Create collection given a row collection.</summary>
		public SchoolChildCareTypes(DataRowCollection rows)
		{
			// Builds one SchoolChildCareType per row, in row order. An empty row collection leaves
			// the collection empty.
			foreach (DataRow row in rows)
			{
				this.Add(new SchoolChildCareType(row));
			}
		}

		/// <summary>Create collection given a DataTable.</summary>
		public SchoolChildCareTypes(DataTable table) 
		{
			// Same construction as above, reading the rows of the table.
			foreach (DataRow row in table.Rows) 
			{
				this.Add(new SchoolChildCareType (row));
			}
		}

		/// <summary>Adds child care type to collection.</summary>
		public void Add(SchoolChildCareType item) 
		{
			// This typed overload limits items added through this path to SchoolChildCareType.
			base.Add(item);
		}
	}
}
