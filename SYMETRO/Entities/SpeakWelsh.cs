using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// The Welsh-speaking lookup values, one per row.
	/// </summary>
	public class SpeakWelshs : AbstractCollection
	{
		public SpeakWelshs(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new SpeakWelsh(row));
			}
		}
	}

	/// <summary>
	/// A Welsh-speaking lookup value.
	/// </summary>
	public class SpeakWelsh : AbstractDataLookup
	{
		public SpeakWelsh(DataRow row)
		{
			SqlBinding.BindAttribute(row, "lookup_value_id", this.IDAttribute);
			SqlBinding.BindAttribute(row, "code", this.CodeAttribute);
			SqlBinding.BindAttribute(row, "description", this.DescriptionAttribute);
			SqlBinding.BindAttribute(row, "active", this.ActiveAttribute);
		}
	}
}
