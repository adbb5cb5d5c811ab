/*
 * Lookup entry for a batch category; both constructors defer to ExtendedDataLookup.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class BAVBatchCategory : ExtendedDataLookup
	{	
		public BAVBatchCategory() : base()
		{
		}
		
		public BAVBatchCategory(DataRow dataRow) : base(dataRow)
		{
		}

	}
}
