using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesBatchStatus.
	/// </summary>
	public class FeesBatchStatuss : AbstractCollection
	{
		public FeesBatchStatuss()
		{
        }

        // construct a FeesBatchStatus object with the contents of  the passed in datatable
        public FeesBatchStatuss( DataTable dataTable)
        {
            // One status per row, in table order.
            foreach (DataRow dr in dataTable.Rows)
            {
                Add( new FeesBatchStatus(dr));
            }
        }

        public void Add(FeesBatchStatus item)
        {
            base.Add(item);
        }

        public FeesBatchStatus Item(int index)
        {
            // Returns null when the item is not a FeesBatchStatus.
            return base.Item(index) as FeesBatchStatus;
        }

	}
}
