using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// The national identity lookup values, one per row.
	/// </summary>
	public class NationalIdentitys : AbstractCollection
	{
		public NationalIdentitys(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new NationalIdentity(row));
			}
		}
	}

	/// <summary>
	/// A national identity lookup value.
	/// </summary>
	public class NationalIdentity : AbstractDataLookup
	{
		public NationalIdentity(DataRow row)
		{
			SqlBinding.BindAttribute(row, "lookup_value_id", this.IDAttribute);
			SqlBinding.BindAttribute(row, "code", this.CodeAttribute);
			SqlBinding.BindAttribute(row, "description", this.DescriptionAttribute);
			SqlBinding.BindAttribute(row, "active", this.ActiveAttribute);
		}
	}
}
