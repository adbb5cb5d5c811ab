/*
 * A collection of FundingExemption entities. The table constructor wraps each row in turn and adds
 * it through the IIDCodeDescriptionEntityCollection interface.
 */
namespace SYMETRO.Entities
{
    using System.Data;

	/// <summary>
	/// FundingExemptions
	/// </summary>
	public class FundingExemptions : AbstractCollection
	{
        #region CONSTRUCTORS
		public FundingExemptions()
		{
		}

		public FundingExemptions(DataTable dataTable)
		{
			foreach (DataRow row in dataTable.Rows)
				((IIDCodeDescriptionEntityCollection)this).Add(new FundingExemption(row));
		}
		#endregion
	}
}
