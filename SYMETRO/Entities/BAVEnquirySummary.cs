/*
 * Enquiry summary that also carries a BAVAddress, loaded from the same data row as the enquiry
 * fields; a row is required to build one.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class BAVEnquirySummary : SYMETRO.Entities.Admissions.EnquirySummary
	{
		private BAVAddress bavAddress = new BAVAddress();
		
		public BAVAddress BAVAddress
		{
			get{ return bavAddress; }
			set{ bavAddress = value; }
		}
		
		public BAVEnquirySummary(DataRow dataRow) : base(dataRow)
		{
			//Laod the info related to bav address.
			bavAddress.Load(dataRow);
		}

	}
}
