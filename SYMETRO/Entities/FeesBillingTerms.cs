using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A collection of fees billing terms.
	/// </summary>
	public class FeesBillingTerms : AbstractCollection
	{
		/// <summary>
		/// Initializes an empty <c>Collection</c> of billing terms.
		/// </summary>
		public FeesBillingTerms()
		{
			
		}

		/// <summary>
		/// Initializes a collection from the input parameter.
		/// </summary>
		/// <param name="dataTable">The datatable to initialize
		/// from.</param>
		public FeesBillingTerms(DataTable dataTable)
		{
			// No null check is made, so a null table throws here.
			foreach (DataRow row in dataTable.Rows)
				Add(new FeesBillingTerm(row));
		}
	}
}
