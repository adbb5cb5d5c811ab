using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesBatchEnterBys.
	/// </summary>
	public class FeesBatchEnterBys : AbstractCollection
	{
		public FeesBatchEnterBys()
		{
        }

        // construct a FeesBatchEnterBys object with the contents of  the passed in datatable
        public FeesBatchEnterBys( DataTable dataTable)
        {
            // One entry per row, in table order.
            foreach (DataRow dr in dataTable.Rows)
            {
                Add( new FeesBatchEnterBy(dr));
            }
        }
        public void Add(FeesBatchEnterBy item)
        {
            base.Add(item);
        }

        /// <summary>
        /// Returns null when the item is not a FeesBatchEnterBy.
        /// </summary>
        public FeesBatchEnterBy Item(int index)
        {
            return base.Item(index) as FeesBatchEnterBy;
        }
	}
}
