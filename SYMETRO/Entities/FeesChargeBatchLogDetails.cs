/*
 * Holds a list of FeesChargeBatchLogDetail lines. The table constructor and Populate both clear
 * the list and add one line per DataTable row, in row order; an empty table leaves an empty list.
 */
using SYMETRO.Entities;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesChargeBatchLogDetails.
	/// </summary>
	public class FeesChargeBatchLogDetails : ListAttribute
	{
		#region Constructor
		public FeesChargeBatchLogDetails() : base(InformationDomainEnum.DatabaseAndUser) {}
		public FeesChargeBatchLogDetails(DataTable dataTable) : base(InformationDomainEnum.DatabaseAndUser) 
		{
			this.Populate(dataTable);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Clears first, so calling it again replaces the lines rather than appending to them.
		/// </summary>
		public void Populate(DataTable dataTable)
		{
			Value.Clear();
			foreach(DataRow row in dataTable.Rows)
			{
				Value.Add(new FeesChargeBatchLogDetail(row));
			}
		}

		override protected IList createEmptyList()
		{
			return new ArrayList();
		}
		#endregion
	}
}
