/*
 * Wraps a list of AuditUser objects, one per table row in row order, offering a count and
 * enumeration but no way to add or remove items.
 */
using System.Diagnostics;
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

namespace SYMETRO.Entities.DinnerMoney {

	[DebuggerDisplay("Count = {data.Count}")]
	public class AuditUsers: IEnumerable<AuditUser> {

		private readonly List<AuditUser> data;

		public AuditUsers(DataTable dataTable) {
			if (dataTable == null) {
				throw new ArgumentNullException("dataTable");
			}
			// No permission filter is applied, unlike AuditTypes, so Count equals the table's row
			// count.
			data = new List<AuditUser>(dataTable.Rows.Count);
			foreach (DataRow dataRow in dataTable.Rows) {
				data.Add(new AuditUser(dataRow));
			}
		}

		public int Count {
			get {
				return data.Count;
			}
		}

		#region IEnumerable members

		public IEnumerator<AuditUser> GetEnumerator() {
			return this.data.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return this.data.GetEnumerator();
		}
		#endregion
	}
}
