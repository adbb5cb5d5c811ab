using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// The school the database belongs to, as the admissions defaults return it after a save,
	/// with whether its nursery takes part in the admissions allocation (OAA).
	/// </summary>
	public class HomeSchoolBasic : SignedInSchool
	{
		public HomeSchoolBasic(DataRow row) : base(row)
		{
			NurseryUsesOaa = row.Table.Columns.Contains("nursery_uses_oaa") && SqlBinding.ToBool(row["nursery_uses_oaa"]);
		}

		public bool NurseryUsesOaa { get; private set; }
	}
}
