/*
 * Holds one admissions settings row as typed attribute objects, loads it from a DataRow, and
 * exposes each setting through attribute properties, value properties or both. Three entity-valued
 * settings take their choices from lookup collections this class owns. The constructor wires those
 * collections up, and the Populate methods that take a DataTable fill them. The follow-up
 * communication type instead takes its choices from a reference the caller passes in just before
 * the row is bound. The constructor and Populate both end by clearing change flags, so only edits
 * made after loading count as changes. Writing to XML is inherited from AdmissionsEntity, which
 * finds public properties by reflection.
 */
using System;
using System.Data;

namespace SYMETRO.Entities.Admissions
{
	/// <summary>
	/// The admissions defaults of the school: numbering, follow-ups, single or multiple admission
	/// groups, and how enquiry and application import files are matched to people already known.
	/// </summary>
	/// <remarks>
	/// The setup row has the columns admission_no_prefix, next_admission_no,
	/// multiple_admission_groups, record_withdrawal_info, next_enquiry_reference,
	/// enter_default_on_admit, tier4_applications, next_receipt_no, default_followup,
	/// default_followup_days_later, default_followup_type_id, nursery_uses_oaa, default_deposit,
	/// default_registration_fee, subject_choices, default_relation_id, max_enquiries,
	/// default_path_for_import, match_import_name_exactly, match_enquirer_* and match_pupil_*,
	/// max_applications, default_application_path_for_import,
	/// match_application_import_name_exactly, default_application_status_id,
	/// default_agent_relationship_type_id and match_contact_* (house_number, house_name, street,
	/// district, town, county, postcode, country).
	/// </remarks>
	public class AdmissionSetup : AdmissionsEntity
	{
		/// <summary>
		/// The string settings are built with bounds 0 and 10 for the prefix, and 0 and 255 for the
		/// two import paths.
		/// </summary>
		private StringAttribute admissionNumberPrefix = new StringAttribute(0, 10, InformationDomainEnum.INVALID);
		/// <summary>
		/// Every integer setting except the follow-up delay is built with bounds 0 and
		/// int.MaxValue.
		/// </summary>
		private IntegerAttribute nextAdmissionNumber = new IntegerAttribute(0, int.MaxValue, InformationDomainEnum.INVALID);
		/// <summary>
		/// Every BoolAttribute in this class is built with false as its second argument, and
		/// Populate passes false again when binding each one.
		/// </summary>
		private BoolAttribute multipleAdmissionGroups = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute recordWithdrawalInformation = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private IntegerAttribute nextEnquiryReference = new IntegerAttribute(0, int.MaxValue, InformationDomainEnum.INVALID);
		private BoolAttribute enterDefaultOnAdmit = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute tier4Applications = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private IntegerAttribute nextRecieptNumber = new IntegerAttribute(0, int.MaxValue, InformationDomainEnum.INVALID);
		private BoolAttribute followupsByDefault = new BoolAttribute(InformationDomainEnum.INVALID, false);
		/// <summary>
		/// Built with bounds 0 and 3650, this is the only integer setting whose upper bound is
		/// below int.MaxValue. The constructor gives it one of the three Descriptions set there.
		/// </summary>
		private IntegerAttribute defaultDaysUntilFollowup = new IntegerAttribute(0, 3650, InformationDomainEnum.INVALID);
		/// <summary>
		/// Unlike the other three entity settings, this gets no valid-values delegate in the
		/// constructor. PopulateSetupWithCommunicationTypes supplies it, so the communication types
		/// themselves are never held in a field of this class.
		/// </summary>
		private EntityAttribute defaultCommunicationType = new EntityAttribute(InformationDomainEnum.INVALID);
		private BoolAttribute nurseryUsesOaa = new BoolAttribute(InformationDomainEnum.INVALID, false);
		/// <summary>
		/// The deposit and registration fee are DoubleAttributes built without bounds, unlike the
		/// integer and string settings.
		/// </summary>
		private DoubleAttribute defaultDeposit = new DoubleAttribute(InformationDomainEnum.INVALID);
		private DoubleAttribute defaultRegistrationFee = new DoubleAttribute(InformationDomainEnum.INVALID);
		private BoolAttribute subjectChoices = new BoolAttribute(InformationDomainEnum.INVALID, false);
		/// <summary>
		/// Its choices come from relationTypes through the delegate set in the constructor, and
		/// Populate binds it from default_relation_id.
		/// </summary>
		private EntityAttribute defaultRelationTypes = new EntityAttribute(InformationDomainEnum.INVALID);
		private IntegerAttribute maxEnquiries = new IntegerAttribute(0, int.MaxValue, InformationDomainEnum.INVALID);
		private StringAttribute defaultPathForImport = new StringAttribute(0, 255, InformationDomainEnum.INVALID);
		/// <summary>
		/// This flag and every match flag below it have value properties only, with no attribute
		/// accessor. subjectChoices is the same.
		/// </summary>
		private BoolAttribute matchImportNameExactly = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchEnquirerHouseNumber = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchEnquirerHouseName = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchEnquirerStreet = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchEnquirerDistrict = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchEnquirerTown = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchEnquirerCounty = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchEnquirerPostcode = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchEnquirerCountry = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchPupilYearOfEntry = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchPupilSeasonOfEntry = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchPupilYearGroup = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchPupilTitle = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private IntegerAttribute maxApplications = new IntegerAttribute(0, int.MaxValue, InformationDomainEnum.INVALID);
		private StringAttribute defaultApplicationPathForImport = new StringAttribute(0, 255, InformationDomainEnum.INVALID);
		private BoolAttribute matchApplicationImportNameExactly = new BoolAttribute(InformationDomainEnum.INVALID, false);
		/// <summary>
		/// Its choices come from applicationStatuses. The typed DefaultApplicationStatus property
		/// reads it back as an ApplicationStatus.
		/// </summary>
		private EntityAttribute defaultApplicationStatus = new EntityAttribute(InformationDomainEnum.INVALID);
		private EntityAttribute defaultAgentRelationshipType = new EntityAttribute(InformationDomainEnum.INVALID);
		private BoolAttribute matchContactHouseNumber = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchContactHouseName = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchContactStreet = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchContactDistrict = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchContactTown = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchContactCounty = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchContactPostcode = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute matchContactCountry = new BoolAttribute(InformationDomainEnum.INVALID, false);

		/// <summary>
		/// These three collections are created once and never reassigned here. The delegates set in
		/// the constructor therefore keep pointing at them and return whatever their Populate
		/// methods have loaded by the time a delegate is called.
		/// </summary>
		private AdmissionsDataLookups relationTypes = new AdmissionsDataLookups();
		private AdmissionsDataLookups agentRelationshipTypes = new AdmissionsDataLookups();
		private ApplicationStatusCollection applicationStatuses = new ApplicationStatusCollection();

		/// <summary>
		/// The steps run in this order: wire the delegates, set the descriptions, then clear change
		/// flags. As a result, a new instance starts with no pending changes, whatever the setup
		/// steps above touched.
		/// </summary>
		public AdmissionSetup()
		{
			// Each delegate wraps a private getter instead of capturing a snapshot, so calling it
			// later returns the collection's contents as they are then.
			defaultRelationTypes.ValidValuesDelegate = new AbstractCollectionReference(getRelationTypes);
			defaultAgentRelationshipType.ValidValuesDelegate = new AbstractCollectionReference(getAgentRelationshipTypes);
			defaultApplicationStatus.ValidValuesDelegate = new AbstractCollectionReference(getApplicationStatuses);
			defaultDaysUntilFollowup.Description = "Days until follow-up";
			maxEnquiries.Description = "Maximum enquiries";
			maxApplications.Description = "Maximum applications";
			// Clearing last turns the defaults from the field initialisers and the wiring above
			// into the unchanged baseline.
			ClearChangeFlags();
		}

		/// <summary>
		/// Returns the field itself, so anything PopulateRelationTypes loads afterwards is visible
		/// to the delegate.
		/// </summary>
		private AbstractCollection getRelationTypes()
		{
			return relationTypes;
		}

		private AbstractCollection getAgentRelationshipTypes()
		{
			return agentRelationshipTypes;
		}

		private AbstractCollection getApplicationStatuses()
		{
			return applicationStatuses;
		}

		/// <summary>
		/// Fills the collection behind both the RelationTypes property and the valid values of
		/// DefaultRelationTypesAttribute, because the two share one instance.
		/// </summary>
		public void PopulateRelationTypes(DataTable table)
		{
			relationTypes.Populate(table);
		}

		/// <summary>
		/// Fills the collection behind AgentRelationshipTypes and the valid values of
		/// DefaultAgentRelationshipTypeAttribute.
		/// </summary>
		public void PopulateAgentRelationshipTypes(DataTable table)
		{
			agentRelationshipTypes.Populate(table);
		}

		/// <summary>
		/// Fills the collection behind ApplicationStatuses and the valid values of
		/// DefaultApplicationStatusAttribute.
		/// </summary>
		public void PopulateApplicationStatuses(DataTable table)
		{
			applicationStatuses.Populate(table);
		}

		/// <summary>Loads the setup row, its default follow-up type being one of the communication types given.</summary>
		public void PopulateSetupWithCommunicationTypes(DataRow row, AbstractCollectionReference communicationTypes)
		{
			// The delegate is assigned before Populate runs, so it is already in place when
			// default_followup_type_id is bound. Calling Populate directly leaves
			// defaultCommunicationType without any delegate from this class.
			defaultCommunicationType.ValidValuesDelegate = communicationTypes;
			Populate(row);
		}

		/// <summary>
		/// Binds every column listed in the class remarks to its attribute in one pass, then clears
		/// change flags. The BoolAttribute bindings pass false as an extra argument. The integer,
		/// double, string and entity bindings pass no extra argument.
		/// </summary>
		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "admission_no_prefix", admissionNumberPrefix);
			SqlBinding.BindAttribute(dataRow, "next_admission_no", nextAdmissionNumber);
			SqlBinding.BindAttribute(dataRow, "multiple_admission_groups", multipleAdmissionGroups, false);
			SqlBinding.BindAttribute(dataRow, "record_withdrawal_info", recordWithdrawalInformation, false);
			SqlBinding.BindAttribute(dataRow, "next_enquiry_reference", nextEnquiryReference);
			SqlBinding.BindAttribute(dataRow, "enter_default_on_admit", enterDefaultOnAdmit, false);
			SqlBinding.BindAttribute(dataRow, "tier4_applications", tier4Applications, false);
			SqlBinding.BindAttribute(dataRow, "next_receipt_no", nextRecieptNumber);
			SqlBinding.BindAttribute(dataRow, "default_followup", followupsByDefault, false);
			SqlBinding.BindAttribute(dataRow, "default_followup_days_later", defaultDaysUntilFollowup);
			// The four ID columns bound to EntityAttributes are default_followup_type_id,
			// default_relation_id, default_application_status_id and
			// default_agent_relationship_type_id. Each attribute's choices come from its
			// valid-values delegate.
			SqlBinding.BindAttribute(dataRow, "default_followup_type_id", defaultCommunicationType);
			SqlBinding.BindAttribute(dataRow, "nursery_uses_oaa", nurseryUsesOaa, false);
			SqlBinding.BindAttribute(dataRow, "default_deposit", defaultDeposit);
			SqlBinding.BindAttribute(dataRow, "default_registration_fee", defaultRegistrationFee);
			SqlBinding.BindAttribute(dataRow, "subject_choices", subjectChoices, false);
			SqlBinding.BindAttribute(dataRow, "default_relation_id", defaultRelationTypes);
			SqlBinding.BindAttribute(dataRow, "max_enquiries", maxEnquiries);
			SqlBinding.BindAttribute(dataRow, "default_path_for_import", defaultPathForImport);
			SqlBinding.BindAttribute(dataRow, "match_import_name_exactly", matchImportNameExactly, false);
			SqlBinding.BindAttribute(dataRow, "match_enquirer_house_number", matchEnquirerHouseNumber, false);
			SqlBinding.BindAttribute(dataRow, "match_enquirer_house_name", matchEnquirerHouseName, false);
			SqlBinding.BindAttribute(dataRow, "match_enquirer_street", matchEnquirerStreet, false);
			SqlBinding.BindAttribute(dataRow, "match_enquirer_district", matchEnquirerDistrict, false);
			SqlBinding.BindAttribute(dataRow, "match_enquirer_town", matchEnquirerTown, false);
			SqlBinding.BindAttribute(dataRow, "match_enquirer_county", matchEnquirerCounty, false);
			SqlBinding.BindAttribute(dataRow, "match_enquirer_postcode", matchEnquirerPostcode, false);
			SqlBinding.BindAttribute(dataRow, "match_enquirer_country", matchEnquirerCountry, false);
			SqlBinding.BindAttribute(dataRow, "match_pupil_year_of_entry", matchPupilYearOfEntry, false);
			SqlBinding.BindAttribute(dataRow, "match_pupil_season_of_entry", matchPupilSeasonOfEntry, false);
			SqlBinding.BindAttribute(dataRow, "match_pupil_year_group", matchPupilYearGroup, false);
			SqlBinding.BindAttribute(dataRow, "match_pupil_title", matchPupilTitle, false);
			SqlBinding.BindAttribute(dataRow, "max_applications", maxApplications);
			SqlBinding.BindAttribute(dataRow, "default_application_path_for_import", defaultApplicationPathForImport);
			SqlBinding.BindAttribute(dataRow, "match_application_import_name_exactly", matchApplicationImportNameExactly, false);
			SqlBinding.BindAttribute(dataRow, "default_application_status_id", defaultApplicationStatus);
			SqlBinding.BindAttribute(dataRow, "default_agent_relationship_type_id", defaultAgentRelationshipType);
			SqlBinding.BindAttribute(dataRow, "match_contact_house_number", matchContactHouseNumber, false);
			SqlBinding.BindAttribute(dataRow, "match_contact_house_name", matchContactHouseName, false);
			SqlBinding.BindAttribute(dataRow, "match_contact_street", matchContactStreet, false);
			SqlBinding.BindAttribute(dataRow, "match_contact_district", matchContactDistrict, false);
			SqlBinding.BindAttribute(dataRow, "match_contact_town", matchContactTown, false);
			SqlBinding.BindAttribute(dataRow, "match_contact_county", matchContactCounty, false);
			SqlBinding.BindAttribute(dataRow, "match_contact_postcode", matchContactPostcode, false);
			SqlBinding.BindAttribute(dataRow, "match_contact_country", matchContactCountry, false);
			// Clearing after the binds makes the loaded row the baseline, so the entity's
			// Changed() reports only edits made after this call.
			ClearChangeFlags();
		}

		/// <summary>
		/// These return the same instances the valid-value delegates return. ApplicationStatuses
		/// keeps its concrete type, while the other two are exposed only as AbstractCollection.
		/// </summary>
		public ApplicationStatusCollection ApplicationStatuses { get { return applicationStatuses; } }
		public AbstractCollection RelationTypes { get { return relationTypes; } }
		public AbstractCollection AgentRelationshipTypes { get { return agentRelationshipTypes; } }

		/// <summary>
		/// These return the attribute objects themselves, so callers can reach descriptions and
		/// valid values as well as the value. When the inherited GenerateXml writes a property
		/// whose type is an AbstractAttribute, it uses the property name as the XML attribute name,
		/// so renaming one changes that output.
		/// </summary>
		public StringAttribute AdmisssionNumberPrefixAttribute { get { return admissionNumberPrefix; } }
		public IntegerAttribute NextAdmisssionNumberAttribute { get { return nextAdmissionNumber; } }
		public BoolAttribute MultipleAdmissionGroupsAttribute { get { return multipleAdmissionGroups; } }
		public BoolAttribute RecordWithdrawalInformationAttribute { get { return recordWithdrawalInformation; } }
		public IntegerAttribute NextEnquiryReferenceAttribute { get { return nextEnquiryReference; } }
		public BoolAttribute EnterDefaultOnAdmitAttribute { get { return enterDefaultOnAdmit; } }
		public BoolAttribute Tier4ApplicationsAttribute { get { return tier4Applications; } }
		public IntegerAttribute NextRecieptNumberAttribute { get { return nextRecieptNumber; } }
		public BoolAttribute FollowupsByDefaultAttribute { get { return followupsByDefault; } }
		public IntegerAttribute DefaultDaysUntilFollowupAttribute { get { return defaultDaysUntilFollowup; } }
		public EntityAttribute DefaultCommunicationTypeAttribute { get { return defaultCommunicationType; } }
		public BoolAttribute NurseryUsesOaaAttribute { get { return nurseryUsesOaa; } }
		public DoubleAttribute DefaultDepositAttribute { get { return defaultDeposit; } }
		public DoubleAttribute DefaultRegistrationFeeAttribute { get { return defaultRegistrationFee; } }
		public EntityAttribute DefaultRelationTypesAttribute { get { return defaultRelationTypes; } }
		public IntegerAttribute MaxEenquiriesAttribute { get { return maxEnquiries; } }
		public StringAttribute DefaultPathForImportAttribute { get { return defaultPathForImport; } }
		public IntegerAttribute MaxApplicationsAttribute { get { return maxApplications; } }
		public StringAttribute DefaultApplicationPathForImportAttribute { get { return defaultApplicationPathForImport; } }
		public EntityAttribute DefaultApplicationStatusAttribute { get { return defaultApplicationStatus; } }
		public EntityAttribute DefaultAgentRelationshipTypeAttribute { get { return defaultAgentRelationshipType; } }

		/// <summary>
		/// The inherited GenerateXml writes only properties typed as an AbstractAttribute, so it
		/// skips these string, int, double and bool properties. Settings reachable only through
		/// them, such as SubjectChoices, MatchImportNameExactly and every match flag, never appear
		/// in that XML.
		/// </summary>
		public string AdmisssionNumberPrefix { get { return admissionNumberPrefix.Value; } set { admissionNumberPrefix.Value = value; } }
		public int NextAdmisssionNumber { get { return nextAdmissionNumber.Value; } set { nextAdmissionNumber.Value = value; } }
		public int NextEnquiryReference { get { return nextEnquiryReference.Value; } set { nextEnquiryReference.Value = value; } }
		public double DefaultDeposit { get { return defaultDeposit.Value; } set { defaultDeposit.Value = value; } }
		public double DefaultRegistrationFee { get { return defaultRegistrationFee.Value; } set { defaultRegistrationFee.Value = value; } }
		public bool SubjectChoices { get { return subjectChoices.Value; } set { subjectChoices.Value = value; } }
		public int MaxEenquiries { get { return maxEnquiries.Value; } set { maxEnquiries.Value = value; } }
		public string DefaultPathForImport { get { return defaultPathForImport.Value; } set { defaultPathForImport.Value = value; } }
		public bool MatchImportNameExactly { get { return matchImportNameExactly.Value; } set { matchImportNameExactly.Value = value; } }
		public bool MatchEnquirerHouseNumber { get { return matchEnquirerHouseNumber.Value; } set { matchEnquirerHouseNumber.Value = value; } }
		public bool MatchEnquirerHouseName { get { return matchEnquirerHouseName.Value; } set { matchEnquirerHouseName.Value = value; } }
		public bool MatchEnquirerStreet { get { return matchEnquirerStreet.Value; } set { matchEnquirerStreet.Value = value; } }
		public bool MatchEnquirerDistrict { get { return matchEnquirerDistrict.Value; } set { matchEnquirerDistrict.Value = value; } }
		public bool MatchEnquirerTown { get { return matchEnquirerTown.Value; } set { matchEnquirerTown.Value = value; } }
		public bool MatchEnquirerCounty { get { return matchEnquirerCounty.Value; } set { matchEnquirerCounty.Value = value; } }
		public bool MatchEnquirerPostcode { get { return matchEnquirerPostcode.Value; } set { matchEnquirerPostcode.Value = value; } }
		public bool MatchEnquirerCountry { get { return matchEnquirerCountry.Value; } set { matchEnquirerCountry.Value = value; } }
		public bool MatchPupilYearOfEntry { get { return matchPupilYearOfEntry.Value; } set { matchPupilYearOfEntry.Value = value; } }
		public bool MatchPupilSeasonOfEntry { get { return matchPupilSeasonOfEntry.Value; } set { matchPupilSeasonOfEntry.Value = value; } }
		public bool MatchPupilYearGroup { get { return matchPupilYearGroup.Value; } set { matchPupilYearGroup.Value = value; } }
		public bool MatchPupilTitle { get { return matchPupilTitle.Value; } set { matchPupilTitle.Value = value; } }
		public int MaxApplications { get { return maxApplications.Value; } set { maxApplications.Value = value; } }
		public string DefaultApplicationPathForImport { get { return defaultApplicationPathForImport.Value; } set { defaultApplicationPathForImport.Value = value; } }
		public bool MatchApplicationImportNameExactly { get { return matchApplicationImportNameExactly.Value; } set { matchApplicationImportNameExactly.Value = value; } }
		public bool MatchContactHouseNumber { get { return matchContactHouseNumber.Value; } set { matchContactHouseNumber.Value = value; } }
		public bool MatchContactHouseName { get { return matchContactHouseName.Value; } set { matchContactHouseName.Value = value; } }
		public bool MatchContactStreet { get { return matchContactStreet.Value; } set { matchContactStreet.Value = value; } }
		public bool MatchContactDistrict { get { return matchContactDistrict.Value; } set { matchContactDistrict.Value = value; } }
		public bool MatchContactTown { get { return matchContactTown.Value; } set { matchContactTown.Value = value; } }
		public bool MatchContactCounty { get { return matchContactCounty.Value; } set { matchContactCounty.Value = value; } }
		public bool MatchContactPostcode { get { return matchContactPostcode.Value; } set { matchContactPostcode.Value = value; } }
		public bool MatchContactCountry { get { return matchContactCountry.Value; } set { matchContactCountry.Value = value; } }

		/// <summary>The status an imported application is given, or null when none is set.</summary>
		public ApplicationStatus DefaultApplicationStatus
		{
			// The as cast returns null both when no status is set and when the stored value is not
			// an ApplicationStatus, so callers must check for null before using the result.
			get { return defaultApplicationStatus.Value as ApplicationStatus; }
			set { defaultApplicationStatus.Value = value; }
		}
	}
}
