using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for ReferralReasonEotas.
	/// </summary>
	public class ReferralReasonEotas : ExtendedDataLookup
	{
		/// <summary>
		/// All binding is done by the base constructor from the row.
		/// </summary>
		public ReferralReasonEotas(DataRow row) : base(row)
		{}
			 
	}
}
