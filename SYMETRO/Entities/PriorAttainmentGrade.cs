/*
 * Builds a prior attainment grade from a data row. Its ID comes from grade_id, the rest from code,
 * description and active.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for PriorAttainmentGrade.
	/// </summary>
	public class PriorAttainmentGrade : AbstractDataLookup
	{
		public PriorAttainmentGrade(DataRow row)
		{
			SqlBinding.BindAttribute(row, "grade_id", id);
			SqlBinding.BindAttribute(row, "code", code);
			SqlBinding.BindAttribute(row, "description", description);
			SqlBinding.BindAttribute(row, "active", active);
		}
	}
}
