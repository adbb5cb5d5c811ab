namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesChargeBatchSortWithinBatch.
	/// </summary>
	public class FeesChargeBatchSortWithinBatch:AbstractLookup
	{
		/// <summary>
		/// A fixed lookup entry with id, code, description and active flag.
		/// </summary>
		public FeesChargeBatchSortWithinBatch(int id, string code, string description, bool active):base(id, code, description,active){}
	}
}
