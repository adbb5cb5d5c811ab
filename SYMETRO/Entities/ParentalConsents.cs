/*
 * Holds ParentalConsent entries, one per row of the given data table, and offers a typed Add.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for ParentalConsents.
	/// </summary>
	public class ParentalConsents : AbstractCollection
	{
		public ParentalConsents()
		{
		}
		public ParentalConsents(DataTable dataTable)
		{
			foreach (DataRow Row in dataTable.Rows)
			{
				this.Add(new ParentalConsent(Row));
			}
		}
		public void Add(ParentalConsent parentalConsent)
		{
			base.Add(parentalConsent);
		}
	}
}
