using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for RelationType.
	/// </summary>
	public class RelationType : AbstractDataLookup
	{
		public RelationType(DataRow thisRow)
		{
			SqlBinding.BindAttribute(thisRow, "relation_type_id", this.IDAttribute);
			SqlBinding.BindAttribute(thisRow, "code", this.CodeAttribute);
			SqlBinding.BindAttribute(thisRow, "description", this.DescriptionAttribute);
			SqlBinding.BindAttribute(thisRow, "active", this.ActiveAttribute);
		}

		public RelationType()
		{

		}
	}
}
