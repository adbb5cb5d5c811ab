namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesTxnTypes.
	/// </summary>
	public class FeesTxnTypes : AbstractCollection
	{
        /// <summary>Constructor</summary>
		public FeesTxnTypes()
		{
			((IIDCodeDescriptionEntityCollection)this).Add(new FeesTxnType(1, "OS", "Outstanding Transactions", true));
			((IIDCodeDescriptionEntityCollection)this).Add(new FeesTxnType(2, "CT", "Current Transactions", true));
			((IIDCodeDescriptionEntityCollection)this).Add(new FeesTxnType(3, "HT", "Historical Transactions", true));
			((IIDCodeDescriptionEntityCollection)this).Add(new FeesTxnType(4, "CH", "Current and Historical Transactions", true));
		}
    }
}
