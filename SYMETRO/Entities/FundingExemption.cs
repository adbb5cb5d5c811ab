/*
 * A lookup entity built only from a data row. Its funding_exemption_id, code, description and
 * active columns are bound to the inherited id, code, description and active attributes.
 */
namespace SYMETRO.Entities
{
	using System.Data;
	
	/// <summary>
	/// FundingExemption
	/// </summary>
	public class FundingExemption : AbstractDataLookup
	{	
		#region CONSTRUCTORS

		public FundingExemption(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "funding_exemption_id", id);
			SqlBinding.BindAttribute(dataRow, "code", code);
			SqlBinding.BindAttribute(dataRow, "description", description);
			SqlBinding.BindAttribute(dataRow, "active", active);
		}
		#endregion	
	}
}
