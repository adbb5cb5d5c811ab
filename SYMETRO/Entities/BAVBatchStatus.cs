/*
 * Lookup entry for a batch status; both constructors defer to ExtendedDataLookup.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class BAVBatchStatus : ExtendedDataLookup
	{	
		public BAVBatchStatus() : base()
		{
		}
		
		public BAVBatchStatus(DataRow dataRow) : base(dataRow)
		{
		}
	}
}
