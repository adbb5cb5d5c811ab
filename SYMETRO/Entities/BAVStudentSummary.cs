using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A student summary, plus the address being validated for it.
	/// </summary>
	public class BAVStudentSummary : StudentSummary
	{
		private BAVAddress bavAddress = new BAVAddress();
		
		public BAVAddress BAVAddress
		{
			get{ return bavAddress; }
			set{ bavAddress = value; }
		}
		
		public BAVStudentSummary(DataRow row) : base(row)
		{
			//Load the info related to bav address.
			bavAddress.Load(row);
		}
	}
}
