/*
 * Lookup entry for an audit category. It builds its own list of audit types from the child rows
 * reached through the given data relation. It also passes its description through
 * Text.ReplaceTexts.
 */
using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney {

	public class AuditCategory:AbstractSystemLookup {

		private readonly AuditTypes auditTypes;

		public AuditCategory(DataRow dataRow, DataRelation dataRelation) : base(dataRow) {
			if (dataRow == null) {
				throw new ArgumentNullException("dataRow");
			}
			// AuditTypes filters the rows by view permission, so it can hold fewer items than
			// there are child rows.
			auditTypes = new AuditTypes(dataRow.GetChildRows(dataRelation));
			description.Value = Text.ReplaceTexts(description.Value);
		}

		public IntegerAttribute AuditCategoryIDAttribute {
			get {
				return lookupValueID;
			}
		}

		public int AuditCategoryID {
			get {
				return lookupValueID.Value;
			}
		}
			
		public AuditTypes AuditTypes {
			get {
				return auditTypes;
			}
		}

		internal override string LookupValueIDColumnName {
			get {
				return "audit_category_id";
			}
		}
	}
}
