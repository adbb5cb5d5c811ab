/*
 * A lookup entity that starts empty or is filled from a data row. The row's lookup_value_id, code,
 * description and active columns are bound to the inherited attributes.
 */
namespace SYMETRO.Entities
{
	using System.Data;

	/// <summary>
	/// Summary description for EmployeeDisability.
	/// </summary>
	public class EmployeeDisability : AbstractDataLookup
	{
        #region CONSTRUCTORS
		public EmployeeDisability()
		{
		}

		public EmployeeDisability(DataRow row) 
		{
			SqlBinding.BindAttribute(row, "lookup_value_id", IDAttribute);
			SqlBinding.BindAttribute(row, "code", CodeAttribute);
			SqlBinding.BindAttribute(row, "description", DescriptionAttribute);
			SqlBinding.BindAttribute(row, "active", ActiveAttribute);
		}
	#endregion
	}
}
