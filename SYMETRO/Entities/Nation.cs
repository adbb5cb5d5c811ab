/*
 * Builds a nation from a data row. The base constructor takes the row first, then nation_code and
 * nation_name fill code and description.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for Nation.
	/// </summary>
	public class Nation : ExtendedDataLookup
	{
		public Nation(DataRow thisRow) : base(thisRow)
		{
			SqlBinding.BindAttribute(thisRow, "lookup_value_id", this.IDAttribute);
			SqlBinding.BindAttribute(thisRow, "nation_code", this.CodeAttribute);
			SqlBinding.BindAttribute(thisRow, "nation_name", this.DescriptionAttribute);
			SqlBinding.BindAttribute(thisRow, "active", this.ActiveAttribute);
		}

		public Nation()
		{
		}
	}
}
