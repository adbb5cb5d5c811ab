using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Title represents a flyweight entity
	/// for a Title custodial value (lookup).
	/// </summary>
	public class Title : ExtendedDataLookup
	{
		#region Constructors
		/// <summary>Title class constructor.</summary>
		public Title(int id, String description)
		{
			this.IDAttribute.Value = id;
			// The code is set from the description too, so a Title built this way has the same
			// code and description text.
			this.CodeAttribute.Value = description;
			this.DescriptionAttribute.Value = description;
			// Titles built by hand are always active.
			this.ActiveAttribute.Value = true;
		}

		/// <summary>Title default constructor.</summary>
		public Title(DataRow thisRow) : base(thisRow) 
		{
			// Bind ID and code to specific SQL column name.
			SqlBinding.BindAttribute(thisRow, "TitleID", IDAttribute);
			// The code also comes from TitleID, so for loaded titles the code holds the ID value.
			SqlBinding.BindAttribute(thisRow, "TitleID", CodeAttribute);
		}
		#endregion
	}

	/// <summary>
	/// Titles represents a collection of Title
	/// flyweight entities (each representing a custodial value (lookup&gt;).
	/// </summary>
	public class Titles : ExtendedDataLookups
	{
		/// <summary>Titles default constructor.</summary>
		public Titles() {}

		/// <summary>Create collection given a row collection.</summary>
		public Titles(DataRowCollection rows)
		{
			foreach (DataRow row in rows)
			{
				this.Add(new Title(row));
			}
		}

		/// <summary>Create collection given a DataTable.</summary>
		public Titles(DataTable table) 
		{
			foreach (DataRow row in table.Rows) 
			{
				this.Add(new Title (row));
			}
		}

		/// <summary>Adds Title to collection.</summary>
		public void Add(Title item) 
		{
			base.Add(item);
		}
	}
}
