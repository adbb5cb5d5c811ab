/*
 * An extended lookup that runs the base row constructor and then binds lookup_value_id, code,
 * description and active onto the inherited attributes.
 */
namespace SYMETRO.Entities
{
	using System.Data;

	/// <summary>
	/// Summary description for P16EmploymentType.
	/// </summary>
	public class P16EmploymentType : SYMETRO.Entities.ExtendedDataLookup 
	{
		public P16EmploymentType(DataRow row) : base(row)
		{
			SqlBinding.BindAttribute(row, "lookup_value_id", id);
			SqlBinding.BindAttribute(row, "code", code);
			SqlBinding.BindAttribute(row, "description", description);
			SqlBinding.BindAttribute(row, "active", active);
		}

		public P16EmploymentType()
		{}
	}
}
