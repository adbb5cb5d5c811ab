/*
 * Builds one occupation lookup entry from a data row. It binds lookup_value_id, code, description
 * and active into attributes inherited from AbstractDataLookup, and LookupTypeCode names its
 * lookup type.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for Occupation.
	/// </summary>
	public class Occupation : AbstractDataLookup
	{
		public Occupation(DataRow row)
		{
			SqlBinding.BindAttribute( row, "lookup_value_id", id );
			
			SqlBinding.BindAttribute( row, "code", code );
			SqlBinding.BindAttribute( row, "description", description );
			SqlBinding.BindAttribute( row, "active", active );
		}

		public static string LookupTypeCode = "OCCUPATION";
	}
}
