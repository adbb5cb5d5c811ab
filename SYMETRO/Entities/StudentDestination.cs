using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// StudentDestination represents a flyweight entity
	/// for a destination custodial value (lookup).
	/// </summary>
	public class StudentDestination : ExtendedDataLookup
	{
		/// <summary>StudentDestination default constructor.</summary>
		public StudentDestination(DataRow thisRow) : base(thisRow) 
		{
			// Bind ID to specific SQL column name.
			SqlBinding.BindAttribute(thisRow, "destination_id", IDAttribute);
			// Code, description and active are bound here explicitly. This lookup keys on
			// destination_id rather than lookup_value_id.
			SqlBinding.BindAttribute(thisRow, "code", CodeAttribute);
			SqlBinding.BindAttribute(thisRow, "description", DescriptionAttribute);
			SqlBinding.BindAttribute(thisRow, "active", ActiveAttribute);
		}

		/// <summary>StudentDestination default constructor.</summary>
		public StudentDestination() {}
	}

	/// <summary>
	/// StudentDestinations represents a collection of StudentDestination
	/// flyweight entities (each representing a student destination custodial
	/// value (lookup&gt;).
	/// </summary>
	public class StudentDestinations : ExtendedDataLookups
	{
		/// <summary>StudentDestinations default constructor.</summary>
		public StudentDestinations() {}

		/// <summary>Create collection given a row collection.</summary>
		public StudentDestinations(DataRowCollection rows)
		{
			// Builds one StudentDestination per row, in row order. An empty row collection gives
			// an empty collection.
			foreach (DataRow row in rows)
			{
				this.Add(new StudentDestination(row));
			}
		}

		/// <summary>Create collection given a DataTable.</summary>
		public StudentDestinations(DataTable table) 
		{
			foreach (DataRow row in table.Rows) 
			{
				this.Add(new StudentDestination (row));
			}
		}

		/// <summary>Adds destination to collection.</summary>
		public void Add(StudentDestination item) 
		{
			// This typed overload limits items added through this path to StudentDestination.
			base.Add(item);
		}
	}
}
