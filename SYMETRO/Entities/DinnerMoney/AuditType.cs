/*
 * Lookup entry for an audit type that adds an access area ID to the base lookup fields and exposes
 * that ID as an information domain.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney {

	public class AuditType:AbstractSystemLookup {

		private readonly IntegerAttribute accessAreaID = new IntegerAttribute(InformationDomainEnum.None);

		public AuditType(DataRow dataRow) : base(dataRow) {
			description.Value = Text.ReplaceTexts(description.Value);
		}

		public IntegerAttribute AuditTypeIDAttribute {
			get {
				return lookupValueID;
			}
		}

		public IntegerAttribute AccessAreaIDAttribute {
			get {
				return accessAreaID;
			}
		}

		public int AuditTypeID {
			get {
				return lookupValueID.Value;
			}
		}

		public int AccessAreaID {
			get {
				return accessAreaID.Value;
			}
		}

		/// <summary>
		/// Overrides the base hook so that access_area_id is bound along with the standard lookup
		/// columns.
		/// </summary>
		protected override void populate(DataRow dataRow) {
			base.populate(dataRow);
			SqlBinding.BindAttribute(dataRow, "access_area_id", accessAreaID);
		}

		internal override string LookupValueIDColumnName {
			get {
				return "audit_type_id";
			}
		}

		/// <summary>
		/// Casts the numeric access area ID straight to the enum; AuditTypes uses it to check view
		/// permission.
		/// </summary>
		public InformationDomainEnum InformationDomain {
			get {
				return (InformationDomainEnum)AccessAreaID;
			}
		}
	}
}
