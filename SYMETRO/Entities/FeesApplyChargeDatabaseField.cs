namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for feesApplyChargeDatabaseField.
	/// </summary>
	public class FeesApplyChargeDatabaseField: AbstractLookup
	{	
		/// <summary>
		/// Lookup item with id, code, description and active flag passed to the base.
		/// </summary>
		public FeesApplyChargeDatabaseField(int id, string code, string description, bool active) 
			: base(id, code, description, active) {}
	}
}
