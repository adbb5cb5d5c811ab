/*
 * Read-only collection of audit types built from data rows. It keeps only the types whose
 * information domain the cached information domains allow viewing. Membership is matched by Code
 * rather than by reference.
 */
using System.Diagnostics;
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

namespace SYMETRO.Entities.DinnerMoney {

	[DebuggerDisplay("Count = {data.Count}")]
	public class AuditTypes: IEnumerable<AuditType> {

		private readonly List<AuditType> data;

		public AuditTypes(DataRow[] dataRows) {
			if (dataRows == null) {
				throw new ArgumentNullException("dataRows");
			}
			// Capacity is sized for every row, even though rows without permission are dropped.
			data = new List<AuditType>(dataRows.Length);
			AuditType auditType;
			foreach (DataRow dataRow in dataRows) {
				auditType = new AuditType(dataRow);
				if (Entities.Cache.InformationDomains.ViewPermitted(auditType.InformationDomain)) {
					data.Add(auditType);
				}
			}
		}

		public int Count {
			get {
				return data.Count;
			}
		}

		/// <summary>
		/// A different instance with an equal Code counts as contained. A null argument throws.
		/// </summary>
		public bool Contains(AuditType auditType) {
			if (auditType == null) {
				throw new ArgumentNullException("auditType");
			}
			string code = auditType.Code;
			foreach (AuditType item in data) {
				if (item.Code == code) {
					return true;
				}
			}
			return false;
		}

		#region IEnumerable members

		public IEnumerator<AuditType> GetEnumerator() {
			return this.data.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return this.data.GetEnumerator();
		}
		#endregion
	}
}
