/*
 * Employee summary that also carries a BAVAddress, loaded from the same data row as the employee
 * fields; a row is required to build one.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class BAVEmployeeSummary : EmployeeSummary
	{
		private BAVAddress bavAddress = new BAVAddress();
		
		public BAVAddress BAVAddress
		{
			get{ return bavAddress; }
			set{ bavAddress = value; }
		}
		
		public BAVEmployeeSummary(DataRow row) : base(row)
		{
			//Laod the info related to bav address.
			bavAddress.Load(row);
		}
	}
}
