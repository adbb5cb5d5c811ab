/*
 * Builds a prior attainment code from a data row. Its ID comes from codes_id, the rest from code,
 * description and active.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for PriorAttainmentCode.
	/// </summary>
	public class PriorAttainmentCode  : AbstractDataLookup
	{
		public PriorAttainmentCode(DataRow row)
		{
			SqlBinding.BindAttribute(row, "codes_id", id);
			SqlBinding.BindAttribute(row, "code", code);
			SqlBinding.BindAttribute(row, "description", description);
			SqlBinding.BindAttribute(row, "active", active);
		}
	}
}
