/*
 * Builds a fixed list of two sort choices for lines within a batch: pupil reference with code P
 * and id 1, then sequence number with code S and id 2, both active.
 */
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesChargeBatchSortWithinBatchs.
	/// </summary>
	public class FeesChargeBatchSortWithinBatchs:AbstractCollection
	{
		#region Constructor
		public FeesChargeBatchSortWithinBatchs()
		{
			((IIDCodeDescriptionEntityCollection)this).Add(new FeesChargeBatchSortWithinBatch(1,"P",Cache.UserInterfaceLabel("Pupil")+ " Reference",true));
			((IIDCodeDescriptionEntityCollection)this).Add(new FeesChargeBatchSortWithinBatch(2,"S" ,"Sequence Number ",true));
		}
		#endregion
	}
}
