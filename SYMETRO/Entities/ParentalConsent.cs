/*
 * Builds a parental consent entry from a data row, binding lookup_value_id, code, description and
 * active into the attributes exposed by its base class.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for ParentalConsent.
	/// </summary>
	public class ParentalConsent : AbstractDataLookup
	{
		public ParentalConsent(DataRow thisRow)
		{
			SqlBinding.BindAttribute(thisRow, "lookup_value_id", this.IDAttribute);
			SqlBinding.BindAttribute(thisRow, "code", this.CodeAttribute);
			SqlBinding.BindAttribute(thisRow, "description", this.DescriptionAttribute);
			SqlBinding.BindAttribute(thisRow, "active", this.ActiveAttribute);
		}
	}
}
