/*
 * Holds one ReferralReasonEotas per row of the given table, and each entry's base class binds the
 * row.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for ReferralReasonsEotas.
	/// </summary>
	public class ReferralReasonsEotas : AbstractCollection
	{
		public ReferralReasonsEotas()
		{}
		public ReferralReasonsEotas(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				this.Add(new ReferralReasonEotas(row));
			}
		}
	}
}
