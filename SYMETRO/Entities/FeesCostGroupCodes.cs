/*
 * Typed collection of FeesCostGroupCode that turns each row of a DataTable into one entry, in
 * table order. Add and Item narrow the base collection to that type.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesCostGroupCodes.
	/// </summary>
	public class FeesCostGroupCodes : AbstractCollection
	{
		public FeesCostGroupCodes() : base() { /* Default Constructor */ }

		public FeesCostGroupCodes(DataTable dataTable)
		{
			foreach(DataRow dataRow in dataTable.Rows)
			{
				Add(new FeesCostGroupCode(dataRow));
			}
		}

		public void Add(FeesCostGroupCode item)
		{
			base.Add(item);
		}

		public FeesCostGroupCode Item(int index)
		{
			return base.Item(index) as FeesCostGroupCode;
		}
	}
}
