using System;
using System.Data;

namespace SYMETRO.Entities
{
	public class Cohabitee:PersonSummary
	{
		#region GetNextID
		/// <summary>
		/// Counter shared by every Cohabitee. It only ever goes down, so generated ids are
		/// negative: the first call returns -1, the next -2, and so on.
		/// </summary>
		private static int nextId;
		public static int GetNextID()
		{
			nextId--;
			return nextId;
		}
		#endregion

		#region Attributes
		private AttributesCollection attributes;
		private ResidencyStatus status;
		private IntegerAttribute resider = new IntegerAttribute(InformationDomainEnum.ClientDomain);
		private IntegerAttribute residenceId = new IntegerAttribute(InformationDomainEnum.ClientDomain);
		private IntegerAttribute addressId = new IntegerAttribute(InformationDomainEnum.ClientDomain);
		private IntegerAttribute addressType = new IntegerAttribute(InformationDomainEnum.ClientDomain);
		private DateTimeAttribute startDate = new DateTimeAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.ClientDomain);
		private DateTimeAttribute endDate = new DateTimeAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.ClientDomain);
		private BoolAttribute updateApplicant = new BoolAttribute(InformationDomainEnum.ClientDomain);
		private StringAttribute relationship = new StringAttribute(InformationDomainEnum.ApplicationDomain);
		#endregion

		#region Constructors
		public Cohabitee() : base()
		{
			// Created before any attribute value is set, so the later loops in ClearChangeFlag,
			// Status and Assign can iterate it.
			attributes = new AttributesCollection(this);
			// Every new entry gets a negative placeholder residence id. The DataRow constructor
			// still draws one and then binds residence_id over it.
			residenceId.Value = GetNextID();
			updateApplicant.Value = false;
			this.status = ResidencyStatus.New;
		}
		
		/// <summary>
		/// Runs this() first, so the placeholder id and New status are set before the row values
		/// are bound. ClearChangeFlag then makes the loaded values the baseline and sets the status
		/// to Existing. update_applicant isn't bound, so UpdateApplicant stays false.
		/// </summary>
		public Cohabitee(DataRow row) : this()
		{
			doPopulate(row);
			SqlBinding.BindAttribute(row, "resider", resider);
            SqlBinding.BindAttribute(row, "residence_id", residenceId);
            SqlBinding.BindAttribute(row, "address_id", addressId);
            SqlBinding.BindAttribute(row, "residence_type_id", addressType);
            SqlBinding.BindAttribute(row, "start_date", startDate);
            SqlBinding.BindAttribute(row, "end_date", endDate);
			SqlBinding.BindAttribute(row, "relationship", relationship);
			this.ClearChangeFlag();
		}

		/// <summary>
		/// Copies the attribute values first and the status second. Because the Status setter
		/// ignores Updated while the entry is New, a New target stays New.
		/// </summary>
		public void Assign(Cohabitee cohab)
		{
			this.Attributes.CloneValues(cohab.Attributes, true);
			this.Status = cohab.Status;
		}

		/// <summary>
		/// Sets Existing whatever the status was before, including Deleted.
		/// </summary>
		public void ClearChangeFlag()
		{
			foreach(AbstractAttribute abstractAttribute in this.Attributes)
			{
				abstractAttribute.ClearChangeFlag();
			}
			this.status = ResidencyStatus.Existing;
		}
		#endregion

		#region Attribute read-only access
		public IntegerAttribute Residener{ get { return this.resider; }}
		public IntegerAttribute ResidenceIdAttribute { get { return this.residenceId; }}
		public IntegerAttribute AddressIdAttribute{ get { return this.addressId; }}
		public IntegerAttribute AddressTypeAttribute{ get { return this.addressType; }}
		public DateTimeAttribute StartDateAttribute{ get { return this.startDate; }}
		public DateTimeAttribute EndDateAttribute{ get { return this.endDate; }}
		public BoolAttribute UpdateApplicantAttribute{ get { return updateApplicant; }}
		#endregion

		#region Properties
		public int Resider{ get { return this.resider.Value; }}
		public int ResidenceId{ get { return this.residenceId.Value; } set { this.residenceId.Value = value; }}
		public int AddressId{ get { return this.addressId.Value; } set { this.addressId.Value = value; }}
		public int AddressType{ get { return this.addressType.Value; } set { this.addressType.Value = value; }}
		public DateTime StartDate{ get { return this.startDate.Value; } set { this.startDate.Value = value; }}
		public DateTime EndDate{ get { return this.endDate.Value; } set { this.endDate.Value = value; }}
		public bool UpdateApplicant {get { return updateApplicant.Value;} set { updateApplicant.Value = value; }}
		public string MatchedPeopleRelationship { get { return relationship.Value; } set { relationship.Value = value; }}

		public AttributesCollection Attributes{ get { return attributes; }}

		/// <summary>
		/// Hides the inherited Status. The stored value only changes through the setter or
		/// ClearChangeFlag, while Updated is worked out from the attribute change flags.
		/// </summary>
		public new ResidencyStatus Status
		{
			get
			{
				if (this.status == ResidencyStatus.Existing)
				{
					// Only an existing entry with changed attributes
					// is reported as STATUS.UPDATED
					foreach (AbstractAttribute attribute in this.Attributes)
					{
						if (attribute.Changed())
							return ResidencyStatus.Updated;
					}
				}

				return this.status;
			}
			set 
			{
				// Keeps an unsaved entry as an insert: setting Updated on a New entry is dropped.
				if ( value == ResidencyStatus.Updated && this.Status == ResidencyStatus.New )
					return;

				this.status = value;
			}
		}
		#endregion

		#region Save XML

		public void BuildCohabiteeSaveXML(DatabaseXMLParameter xmlParameter)
		{
			// Existing entries with no changed attribute produce no row.
			if(this.Status != ResidencyStatus.Existing)
			{
				// Non-applicant entries are written for any non-Existing status. An entry whose
				// RoleText is "Applicant" is written only when New, so its updates and deletions
				// add no row.
				if (this.RoleText != "Applicant" || (this.RoleText == "Applicant" && this.Status == ResidencyStatus.New))
				{
					// A null end date is written as an empty string, otherwise as date and time.
					// The start date carries no time part.
					string endDate = this.EndDateAttribute.IsNull? "" : this.EndDate.ToString("yyyy-MM-dd HH:mm");
					xmlParameter.AppendData(this.PersonID,
						this.ResidenceId,
						this.AddressId, 
						this.AddressType,
						this.StartDate.ToString("yyyy-MM-dd"),
						endDate,
						this.Role,
						this.UpdateApplicant,
						this.StateToString());
				}
			}
		}

		/// <summary>
		/// Order has to match the AppendData arguments in BuildCohabiteeSaveXML, one column per
		/// value.
		/// </summary>
		public static string [] GetSaveXMLColumnNames()
		{
			return new string [] {"person_id","residence_id","address_id","type","start_date","end_date","aggregate_role","update_applicant","status"};
		}

		/// <summary>
		/// Returns the XML for this entry alone. When the status is Existing, no data row is
		/// appended.
		/// </summary>
		public string getSaveXMLContent()
		{
			// Build Save XML content
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			this.BuildCohabiteeSaveXML(xmlParameter);
			return xmlParameter.XMLContent(PersonAddress.GetSaveXMLColumnNames());
		}
		private string StateToString()
		{
			switch ( this.Status )
			{
				case ResidencyStatus.Deleted:
					return "D";
				case ResidencyStatus.New:
					return "I";
				case ResidencyStatus.Updated:
					return "U";
				default:
					return "";
			}
   		}
		#endregion
	}
}
