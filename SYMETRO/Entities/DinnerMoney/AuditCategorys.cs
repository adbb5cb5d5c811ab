using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Collection of AuditCategory's.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("Count = {data.Count}")]
	public class AuditCategorys : IEnumerable<AuditCategory>
	{
		/// <summary>
		/// AuditCategorys constructor.
		/// </summary>
		/// <param name = "dataTable">The dataTable.</param>
		/// <param name = "dataRelation">The dataRelation.</param>
		public AuditCategorys(DataTable dataTable, DataRelation dataRelation)
		{
			// Both the table and the relation are required. Each category uses the relation to
			// collect its own audit types.
			if (dataTable == null)
				throw new ArgumentNullException("dataTable");
			if (dataRelation == null)
				throw new ArgumentNullException("dataRelation");

			// Populate the data.
			data = new System.Collections.Generic.List<AuditCategory>(dataTable.Rows.Count);
			foreach (DataRow dataRow in dataTable.Rows)
				data.Add(new AuditCategory(dataRow, dataRelation));
		}

		// Internal type.
		private readonly System.Collections.Generic.List<AuditCategory> data;

		#region Public Properties

		/// <summary>
		/// Get the Count.
		/// </summary>
		public int Count
		{
			get { return data.Count; }
		}

		/// <summary>
		/// Indicate whether any Audit Category holds the given Audit Type.
		/// </summary>
		/// <param name = "auditType">The Audit Type to look for.</param>
		/// <returns>True if an Audit Category holds the Audit Type.</returns>
		public bool Contains(AuditType auditType)
		{
			// This is a linear scan over every category. It returns true on the first category
			// that holds the type and false when there are no categories.
			foreach (AuditCategory auditCategory in data)
				if (auditCategory.AuditTypes.Contains(auditType))
					return true;
			return false;
		}

		#endregion

		#region IEnumerable<AuditCategory> Members

		/// <summary>
		/// Return an enumerator over the Audit Categories.
		/// </summary>
		/// <returns>The enumerator.</returns>
		public IEnumerator<AuditCategory> GetEnumerator()
		{
			return ((System.Collections.Generic.IEnumerable<AuditCategory>)data).GetEnumerator();
		}
		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Return an enumerator over the Audit Categories.
		/// </summary>
		/// <returns>The enumerator.</returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((System.Collections.IEnumerable)data).GetEnumerator();
		}

		#endregion
	}
}
