using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesAwardTypes.
	/// </summary>
	public class FeesAwardTypes : AbstractCollection
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public FeesAwardTypes()
		{
		}

        /// <summary>
        /// One award type per row, in table order.
        /// </summary>
        public FeesAwardTypes(DataTable dataTable)
        {
            foreach (DataRow dr in dataTable.Rows)
            {
                Add(new FeesAwardType(dr));
            }
        }
    }
}
