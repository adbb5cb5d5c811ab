using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Entity: TeachesWelsh
	/// </summary>
	public class TeachesWelshCollection : AbstractCollection
	{
		/// <summary>Class constructor: Create empty TeachesWelshCollection collection.</summary>
		public TeachesWelshCollection()
		{
		}

		/// <summary>Class constructor: Create TeachesWelshCollection from DataTable.</summary>
		/// <param name="table">DataTable containing data.</param>
		public TeachesWelshCollection(DataTable table)
		{
			foreach (DataRow row in table.Rows) 
			{
				// Builds one TeachesWelsh per row, in row order. An empty table gives an empty
				// collection.
				this.Add(new TeachesWelsh(row));
			}
		}

		/// <summary>Adds TeachesWelsh to collection.</summary>
		public void Add (TeachesWelsh teachesWelsh) 
		{
			base.Add(teachesWelsh);
		}

		/// <summary>Removes TeachesWelsh from collection.</summary>
		public void Remove(TeachesWelsh teachesWelsh)
		{
			base.Remove(teachesWelsh);
		}
	}

	/// <summary>
	/// Entity: TeachesWelsh
	/// </summary>
	public class TeachesWelsh : AbstractDataLookup
	{
		#region Constructors

		/// <summary>Class constructor: Create empty TeachesWelsh object.</summary>
		public TeachesWelsh () : base() {}

		/// <summary>Class constructor: Create TeachesWelsh from DataRow</summary>
		/// <param name="row">DataRow containing data.</param>
		public TeachesWelsh (DataRow row) : base()
		{
			// base() reads nothing from the row, so these bindings supply all four values. The row
			// must have the lookup_value_id, code, description and active columns.
			SqlBinding.BindAttribute(row, "lookup_value_id", this.IDAttribute);
			SqlBinding.BindAttribute(row, "code", this.CodeAttribute);
			SqlBinding.BindAttribute(row, "description", this.DescriptionAttribute);
			SqlBinding.BindAttribute(row, "active", this.ActiveAttribute);
		}

		#endregion
	}
}
