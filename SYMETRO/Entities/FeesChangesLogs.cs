/*
 * Holds a list of FeesChangesLog entries: Populate clears the list, then adds one entry per
 * DataTable row in row order. There is no table constructor, so callers must call Populate.
 */
using SYMETRO.Entities;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesChangesLogs.
	/// </summary>
	public class FeesChangesLogs : ListAttribute
	{
		#region Constructor
		public FeesChangesLogs() : base(InformationDomainEnum.DatabaseAndUser) {}
		#endregion

		#region Methods
		public void Populate(DataTable dataTable)
		{
			Value.Clear();
			foreach(DataRow row in dataTable.Rows)
			{
				Value.Add(new FeesChangesLog(row));
			}
		}

		override protected IList createEmptyList()
		{
			return new ArrayList();
		}
		#endregion
	}
}
