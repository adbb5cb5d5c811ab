/*
 * Holds a list of FeesChargeBatchLog batch headers. The table constructor and Populate both clear
 * the list and add one header per DataTable row, in row order; an empty table leaves an empty
 * list.
 */
using SYMETRO.Entities;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesChargeBatchLogs.
	/// </summary>
	public class FeesChargeBatchLogs : ListAttribute
	{
		#region Constructor
		public FeesChargeBatchLogs() : base(InformationDomainEnum.DatabaseAndUser) {}
		public FeesChargeBatchLogs(DataTable dataTable) : base(InformationDomainEnum.DatabaseAndUser) 
		{
			this.Populate(dataTable);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Clears first, so calling it again replaces the headers rather than appending to them.
		/// </summary>
		public void Populate(DataTable dataTable)
		{
			Value.Clear();
			foreach(DataRow row in dataTable.Rows)
			{
				Value.Add(new FeesChargeBatchLog(row));
			}
		}

		override protected IList createEmptyList()
		{
			return new ArrayList();
		}
		#endregion
	}
}
