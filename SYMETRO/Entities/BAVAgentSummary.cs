/*
 * Agent summary that also carries a BAVAddress, loaded from the same data row as the agent fields.
 */
using System.Data;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Entities
{
	public class BAVAgentSummary : AgentSummary
	{
		private BAVAddress bavAddress = new BAVAddress();
		
		public BAVAddress BAVAddress
		{
			get{ return bavAddress; }
			set{ bavAddress = value; }
		}
		
		/// <summary>
		/// Leaves the address empty, with its change flags cleared.
		/// </summary>
		public BAVAgentSummary()
		{}
		
		public BAVAgentSummary(DataRow row) : base(row)
		{
			//Laod the info related to bav address.
			bavAddress.Load(row);
		}
	}
}
