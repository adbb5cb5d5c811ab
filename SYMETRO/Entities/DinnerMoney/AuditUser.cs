/*
 * Read-only record of one user's audit activity: login name plus first and last entry times, bound
 * from a data row. Each value is exposed both as an attribute object and as a plain value, and no
 * setters are provided.
 */
using System;
using System.Diagnostics;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney {

	[DebuggerDisplay("LoginName={loginName}, FirstEntry={firstEntry}, LastEntry={lastEntry}")]
	public class AuditUser {

		protected readonly StringAttribute loginName = new StringAttribute(true, InformationDomainEnum.None);
		protected readonly DateTimeAttribute firstEntry = new DateTimeAttribute(InformationDomainEnum.None);
		protected readonly DateTimeAttribute lastEntry = new DateTimeAttribute(InformationDomainEnum.None);

		public AuditUser(DataRow dataRow) {
			if (dataRow == null) {
				throw new ArgumentNullException("dataRow");
			}
			// Only the two entry times are marked read-only; the login name attribute is left
			// editable through its attribute object.
			firstEntry.ReadOnly = true;
			lastEntry.ReadOnly = true;
			SqlBinding.BindAttribute(dataRow, "login_name", loginName);
			SqlBinding.BindAttribute(dataRow, "first_entry", firstEntry);
			SqlBinding.BindAttribute(dataRow, "last_entry", lastEntry);
		}

		public StringAttribute LoginNameAttribute {
			get {
				return loginName;
			}
		}

		public DateTimeAttribute FirstEntryAttribute {
			get {
				return firstEntry;
			}
		}

		public DateTimeAttribute LastEntryAttribute {
			get {
				return lastEntry;
			}
		}

		public string LoginName {
			get {
				return loginName.Value;
			}
		}

		public DateTime FirstEntry {
			get {
				return firstEntry.Value;
			}
		}

		public DateTime LastEntry {
			get {
				return lastEntry.Value;
			}
		}
	}
}
