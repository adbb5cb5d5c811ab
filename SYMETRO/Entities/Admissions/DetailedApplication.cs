/*
 * Holds a school admission application in memory. AcademicPerson carries what an applicant shares
 * with a pupil: pupil number, admission number, photograph and user-defined values.
 * DetailedApplication adds the applicant, the admission choices and the records kept against the
 * application. A DataSet flows in through Populate: the application row goes through the DataRow
 * overload, each collection is filled from its table by fixed position, and the whole object is
 * then marked persisted and unchanged. Screens edit through the attribute properties, Changed and
 * Valid gather state from the object and its main child collections, and GenerateXml writes the
 * application, contacts and addresses as one XML element.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Xml;

namespace SYMETRO.Entities.Admissions
{
	/// <summary>
	/// What an applicant and a pupil share: the unique pupil number (and how a new one is to
	/// be issued), the admission number, the photograph and the academic user-defined values.
	/// </summary>
	public abstract class AcademicPerson : AdmissionsEntity
	{
		/// <summary>How the unique pupil number is to be issued when the record is saved.</summary>
		public enum UPNEnum
		{
			/// <summary>
			/// None asks for no issue; Populate(DataRow) resets IssueUPN to this after each load,
			/// so a ForceNew or ForceTemporary request made before a reload is dropped.
			/// </summary>
			None,
			ForceNew,
			ForceTemporary
		}

		protected StringAttribute uniquePupilNo = new StringAttribute(0, 13, InformationDomainEnum.StudentRecord);
		protected StringAttribute admissionNumber = new StringAttribute(0, 20, InformationDomainEnum.StudentAdmissionNumber);
		protected StringAttribute photograph = new StringAttribute(InformationDomainEnum.Students_General_Details_Photo);
		protected UDFValues academicPersonUDFValues = new UDFValues();

		public StringAttribute UniquePupilNoAttribute { get { return uniquePupilNo; } }
		public StringAttribute AdmissionNumberAttribute { get { return admissionNumber; } }

		/// <summary>The photograph (the path of its file when it has been changed).</summary>
		public StringAttribute PhotographAttribute { get { return photograph; } }

		/// <summary>
		/// Another name for PhotographAttribute: both return the same attribute object, so a change
		/// made through either is seen through the other.
		/// </summary>
		public StringAttribute PhotoAttribute { get { return photograph; } }

		/// <summary>
		/// Set back to None by Populate(DataRow) each time a row is loaded.
		/// </summary>
		public UPNEnum IssueUPN { get; set; }

		public string UniquePupilNo
		{
			// A null pupil number reads as an empty string, so callers can test Length without a
			// null check; the setter stores the value as given, null included.
			get { return uniquePupilNo.Value ?? string.Empty; }
			set { uniquePupilNo.Value = value; }
		}

		public UDFValues AcademicPersonUDFValues
		{
			get { return academicPersonUDFValues; }
		}
	}

	/// <summary>
	/// An application in full, as the application screen maintains it: the applicant and their
	/// contacts, addresses and telephones; the intake, admission group and status applied for;
	/// the registration details the applicant will have as a pupil; and the records held
	/// against the application (free meals, medical, care, subjects, agencies, school history).
	/// </summary>
	/// <remarks>
	/// Populate reads the tables in this order: the application row; the contacts; the
	/// addresses; the telephones; the linked communications; the linked visits; the subject
	/// choices; the school history; the linked agencies; the linked agents. Further tables,
	/// when present, hold the free school meals, milk and transport, the medical conditions
	/// and events, the care records, the previous names, the medical practices, the
	/// disabilities, the newcomer and the English proficiency details.
	/// </remarks>
	public class DetailedApplication : AcademicPerson, IIDEntity
	{
		/// <summary>
		/// Positions of the tables in the DataSet that Populate(DataSet) reads; a table is read
		/// only when the set has more tables than its index, so a shorter set leaves the later
		/// parts unread.
		/// </summary>
		private const int TABLE_APPLICATION = 0;
		private const int TABLE_CONTACTS = 1;
		private const int TABLE_ADDRESSES = 2;
		private const int TABLE_TELEPHONES = 3;
		private const int TABLE_COMMUNICATIONS = 4;
		private const int TABLE_VISITS = 5;
		private const int TABLE_SUBJECTS = 6;
		private const int TABLE_SCHOOL_HISTORY = 7;
		private const int TABLE_AGENCIES = 8;
		/// <summary>
		/// The last fixed table; the further record tables start right after it, at index 10.
		/// </summary>
		private const int TABLE_AGENTS = 9;

		/// <summary>
		/// Given a fresh value from IDFactory in the constructor and overwritten by application_id
		/// when a row is loaded.
		/// </summary>
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.Application);
		private StringAttribute applicationReferenceNumber = new StringAttribute(0, 20, InformationDomainEnum.Application);
		private IntegerAttribute prospectivePupilID = new IntegerAttribute(InformationDomainEnum.Application);
		private IntegerAttribute enquiryID = new IntegerAttribute(InformationDomainEnum.Application);
		private EntityAttribute appliedIntakeGroup = new EntityAttribute(InformationDomainEnum.Application);
		private EntityAttribute appliedAdmissionGroup = new EntityAttribute(InformationDomainEnum.Application);
		private EntityAttribute status = new EntityAttribute(InformationDomainEnum.Application);
		private DateAttribute admissionDate = new DateAttribute(InformationDomainEnum.Application);
		private EntityAttribute yearGroup = new EntityAttribute(InformationDomainEnum.Application);
		private EntityAttribute yearTaughtIn = new EntityAttribute(InformationDomainEnum.Application);
		private EntityAttribute registrationGroup = new EntityAttribute(InformationDomainEnum.Application);
		private EntityAttribute house = new EntityAttribute(InformationDomainEnum.Application);
		private EntityAttribute boarderStatus = new EntityAttribute(InformationDomainEnum.Application);
		private EntityAttribute enrollmentMode = new EntityAttribute(InformationDomainEnum.Application);
		private EntityAttribute ncProvision = new EntityAttribute(InformationDomainEnum.Application);
		private EntityAttribute withdrawnReason = new EntityAttribute(InformationDomainEnum.Application);
		/// <summary>
		/// The only attribute here given a collection reference, built over
		/// GroupCache.GetReligions.
		/// </summary>
		private EntityAttribute religion = new EntityAttribute(InformationDomainEnum.Application, new AbstractCollectionReference(GroupCache.GetReligions));
		private BoolAttribute isTier4 = new BoolAttribute(InformationDomainEnum.Application, false);
		private BoolAttribute isBirthCertificateSeen = new BoolAttribute(InformationDomainEnum.Application, false);
		private ObjectAttribute parentalConsents = new ObjectAttribute(InformationDomainEnum.Application);
		private StringAttribute parentalConsentComments = new StringAttribute(0, 1000, InformationDomainEnum.Application);
		private StringAttribute countryOfBirthName = new StringAttribute(InformationDomainEnum.Application);
		private Nationality countryOfBirth = new Nationality();
		/// <summary>
		/// Held as the text name of an AgencyStudentLinkEnum member; ApplicantRequestType converts
		/// in both directions.
		/// </summary>
		private StringAttribute applicantRequestType = new StringAttribute(InformationDomainEnum.Application);
		private BoolAttribute subjectChoicesUsed = new BoolAttribute(InformationDomainEnum.Application, false);
		/// <summary>
		/// A separate collection from AcademicPersonUDFValues inherited from AcademicPerson; the
		/// two are distinct objects.
		/// </summary>
		private UDFValues udfValues = new UDFValues();
		private ApplicationSubjects applicationSubjects = new ApplicationSubjects(InformationDomainEnum.AdmissionFeedback);
		private Person applicant = new Person();

		private ApplicationRelations relations = new ApplicationRelations();
		private ApplicationResidencies residencies = new ApplicationResidencies();
		private TelephoneCollection telephones = new TelephoneCollection(InformationDomainEnum.Home);
		private CommunicationSummaries linkedCommunications = new CommunicationSummaries();
		/// <summary>
		/// Unlike the other collections this starts as null; Populate fills visits only after a
		/// VisitSummarys has been assigned through LinkedVisits, and LinkedVisits returns null
		/// until then.
		/// </summary>
		private VisitSummarys linkedVisits;
		private SchoolHistorys schoolHistory = new SchoolHistorys();
		private AgencyLinkedApplications linkedAgencies = new AgencyLinkedApplications();
		private AgentLinkedApplicants linkedAgents = new AgentLinkedApplicants();
		private FreeSchoolMeals freeSchoolMealRecords = new FreeSchoolMeals();
		private FreeSchoolMilks freeSchoolMilkRecords = new FreeSchoolMilks();
		private FreeSchoolTransports freeSchoolTransportRecords = new FreeSchoolTransports();
		private ApplicationMedicalConditions medicalConditions = new ApplicationMedicalConditions();
		private ApplicationMedicalEvents medicalEvents = new ApplicationMedicalEvents();
		private MedicalNotes medicalNotes = new MedicalNotes();
		private CareRecords careRecords = new CareRecords();
		private ApplicationRecords previousNames = new ApplicationRecords();
		private ApplicationRecords medicalPractices = new ApplicationRecords();
		private ApplicationRecords applicantDisabilities = new ApplicationRecords();
		private ApplicationRecords newcomerDetails = new ApplicationRecords();
		private ApplicationRecords proficiencyInEnglishDetails = new ApplicationRecords();
		private Documents enquiryDocuments = new Documents();

		public DetailedApplication()
		{
			// Intake group and status are the only attributes flagged required here; the rest
			// start optional.
			appliedIntakeGroup.Required = true;
			appliedIntakeGroup.Description = "Intake group";
			status.Required = true;
			status.Description = "Application status";
			admissionDate.Description = "Date of admission";
			// Every new application takes an ID from IDFactory and is marked new; loading a row
			// later replaces the ID with the stored application_id, and Populate(DataSet) marks it
			// persisted.
			id.Value = IDFactory.GetID();
			SetNew();
		}

		/// <summary>A new application for a person.</summary>
		public DetailedApplication(Person person) : this()
		{
			// Runs after the parameterless constructor, so the application still gets its ID and
			// new state; the given person replaces the empty Person created by the field
			// initialiser.
			applicant = person;
		}

		/// <summary>Loads the application and its records (see the class remarks for the tables).</summary>
		public void Populate(DataSet dataSet)
		{
			// The application row is bound only when the first table exists and has a row;
			// otherwise the constructor's values and the existing applicant stay.
			if (dataSet.Tables.Count > TABLE_APPLICATION && dataSet.Tables[TABLE_APPLICATION].Rows.Count > 0)
			{
				Populate(dataSet.Tables[TABLE_APPLICATION].Rows[0]);
			}
			// Relations, residencies, communications, school history and agents are replaced by
			// new collections before reading, so a second Populate does not keep the rows of the
			// first, even when their table is absent.
			relations = new ApplicationRelations();
			if (dataSet.Tables.Count > TABLE_CONTACTS)
			{
				foreach (DataRow row in dataSet.Tables[TABLE_CONTACTS].Rows)
				{
					// Each contact row becomes a relation whose type is resolved against
					// LookupCache.RelationTypes.
					relations.Add(new ApplicationRelation(row, LookupCache.RelationTypes));
				}
			}
			residencies = new ApplicationResidencies();
			if (dataSet.Tables.Count > TABLE_ADDRESSES)
			{
				residencies.Populate(dataSet.Tables[TABLE_ADDRESSES]);
			}
			// Telephones are replaced only when their table is present; with fewer than four
			// tables the earlier collection stays in place.
			if (dataSet.Tables.Count > TABLE_TELEPHONES)
			{
				telephones = new TelephoneCollection(dataSet.Tables[TABLE_TELEPHONES], InformationDomainEnum.Home);
			}
			linkedCommunications = new CommunicationSummaries();
			if (dataSet.Tables.Count > TABLE_COMMUNICATIONS)
			{
				linkedCommunications.Populate(dataSet.Tables[TABLE_COMMUNICATIONS]);
			}
			// Visits are filled into the assigned collection only; while linkedVisits is null the
			// table is skipped rather than causing a null reference.
			if (dataSet.Tables.Count > TABLE_VISITS && linkedVisits != null)
			{
				linkedVisits.Populate(dataSet.Tables[TABLE_VISITS]);
			}
			// Subjects here and agencies below are filled into the existing collection instead of
			// a new one, so what they hold afterwards depends on their own Populate.
			if (dataSet.Tables.Count > TABLE_SUBJECTS)
			{
				applicationSubjects.Populate(dataSet.Tables[TABLE_SUBJECTS]);
			}
			schoolHistory = new SchoolHistorys();
			if (dataSet.Tables.Count > TABLE_SCHOOL_HISTORY)
			{
				schoolHistory.Populate(dataSet.Tables[TABLE_SCHOOL_HISTORY]);
			}
			if (dataSet.Tables.Count > TABLE_AGENCIES)
			{
				linkedAgencies.Populate(dataSet.Tables[TABLE_AGENCIES]);
			}
			linkedAgents = new AgentLinkedApplicants();
			if (dataSet.Tables.Count > TABLE_AGENTS)
			{
				linkedAgents.Populate(dataSet.Tables[TABLE_AGENTS]);
			}
			// Each further collection is recreated so a table missing from this load leaves it
			// empty rather than holding old rows.
			freeSchoolMealRecords = new FreeSchoolMeals();
			freeSchoolMilkRecords = new FreeSchoolMilks();
			freeSchoolTransportRecords = new FreeSchoolTransports();
			medicalConditions = new ApplicationMedicalConditions();
			medicalEvents = new ApplicationMedicalEvents();
			careRecords = new CareRecords();
			previousNames = new ApplicationRecords();
			medicalPractices = new ApplicationRecords();
			applicantDisabilities = new ApplicationRecords();
			newcomerDetails = new ApplicationRecords();
			proficiencyInEnglishDetails = new ApplicationRecords();
			// The array order fixes which table feeds which collection: table 10 goes to free
			// meals, 11 to milk, 12 to transport, and so on up to table 20 for English
			// proficiency. Medical notes and enquiry documents are not in the array.
			ApplicationRecords[] further = { freeSchoolMealRecords, freeSchoolMilkRecords, freeSchoolTransportRecords, medicalConditions, medicalEvents, careRecords, previousNames, medicalPractices, applicantDisabilities, newcomerDetails, proficiencyInEnglishDetails };
			// Stops at the shorter of the array and the tables present. With 13 tables, 10 + index
			// < 13 lets index run 0 to 2, filling meals, milk and transport, and the eight other
			// collections stay empty.
			for (int index = 0; index < further.Length && TABLE_AGENTS + 1 + index < dataSet.Tables.Count; index++)
			{
				further[index].Populate(dataSet.Tables[TABLE_AGENTS + 1 + index]);
			}
			// Persisted is set first and the change flags are cleared afterwards, so the loaded
			// values become the baseline rather than counting as edits.
			SetPersisted();
			ClearChangeFlags();
		}

		/// <summary>
		/// Binds the application row: application_id, application_reference, prospective_pupil_id,
		/// enquiry_id, the applicant's person columns (person_id, surname, forename, middle_name,
		/// legal_surname, chosen_name, title_id, gender_id, dob), intake_group_id,
		/// admission_group_id, application_status_id, admission_date, year_group_id,
		/// year_taught_in_id, registration_group_id, house_id, boarder_status_id,
		/// enrolment_mode_id, nc_provision_id, withdrawn_reason_id, religion_id, upn,
		/// admission_number, photo, is_tier4, birth_certificate_seen, country_of_birth_name and
		/// parental_consent_comments.
		/// </summary>
		public override void Populate(DataRow dataRow)
		{
			// The applicant is built anew from this same row, reading the person columns listed
			// above; any Person set earlier is discarded.
			applicant = new Person(dataRow);
			SqlBinding.BindAttribute(dataRow, "application_id", id);
			SqlBinding.BindAttribute(dataRow, "application_reference", applicationReferenceNumber);
			SqlBinding.BindAttribute(dataRow, "prospective_pupil_id", prospectivePupilID);
			SqlBinding.BindAttribute(dataRow, "enquiry_id", enquiryID);
			SqlBinding.BindAttribute(dataRow, "intake_group_id", appliedIntakeGroup);
			SqlBinding.BindAttribute(dataRow, "admission_group_id", appliedAdmissionGroup);
			SqlBinding.BindAttribute(dataRow, "application_status_id", status);
			SqlBinding.BindAttribute(dataRow, "admission_date", admissionDate);
			SqlBinding.BindAttribute(dataRow, "year_group_id", yearGroup);
			SqlBinding.BindAttribute(dataRow, "year_taught_in_id", yearTaughtIn);
			SqlBinding.BindAttribute(dataRow, "registration_group_id", registrationGroup);
			SqlBinding.BindAttribute(dataRow, "house_id", house);
			SqlBinding.BindAttribute(dataRow, "boarder_status_id", boarderStatus);
			SqlBinding.BindAttribute(dataRow, "enrolment_mode_id", enrollmentMode);
			SqlBinding.BindAttribute(dataRow, "nc_provision_id", ncProvision);
			SqlBinding.BindAttribute(dataRow, "withdrawn_reason_id", withdrawnReason);
			SqlBinding.BindAttribute(dataRow, "religion_id", religion);
			SqlBinding.BindAttribute(dataRow, "upn", uniquePupilNo);
			SqlBinding.BindAttribute(dataRow, "admission_number", admissionNumber);
			SqlBinding.BindAttribute(dataRow, "photo", photograph);
			SqlBinding.BindAttribute(dataRow, "is_tier4", isTier4, false);
			SqlBinding.BindAttribute(dataRow, "birth_certificate_seen", isBirthCertificateSeen, false);
			SqlBinding.BindAttribute(dataRow, "country_of_birth_name", countryOfBirthName);
			SqlBinding.BindAttribute(dataRow, "parental_consent_comments", parentalConsentComments);
			// Clears any pending UPN request so a reload never carries over a ForceNew or
			// ForceTemporary asked for earlier.
			IssueUPN = UPNEnum.None;
		}

		/// <summary>Takes whether subject choices are recorded (column subject_choices).</summary>
		public void PopulateSubjectChoiceFlag(DataRow row)
		{
			SqlBinding.BindAttribute(row, "subject_choices", subjectChoicesUsed, false);
			// Clearing this flag keeps the loading of the setting from counting as a change to the
			// attribute.
			subjectChoicesUsed.ClearChangeFlag();
		}

		/// <summary>Links the agency and agent of the enquiry (tables of agency_id and agent_id rows).</summary>
		public void PopulateAgencyAgentForEnquire(DataSet dataSet)
		{
			// Table 0 holds agency_id rows and table 1 agent_id rows, and either may be absent.
			// New links are added to the collections already held rather than replacing them.
			if (dataSet.Tables.Count > 0)
			{
				foreach (DataRow row in dataSet.Tables[0].Rows)
				{
					AgencyLinkedApplication link = new AgencyLinkedApplication();
					// Convert.ToInt32 throws on a DBNull value, so each row must carry an
					// agency_id.
					link.AgencyID = Convert.ToInt32(row["agency_id"]);
					link.Status = AgencyStatus.Pending;
					linkedAgencies.Add(link);
				}
			}
			if (dataSet.Tables.Count > 1)
			{
				foreach (DataRow row in dataSet.Tables[1].Rows)
				{
					AgentLinkedApplicant link = new AgentLinkedApplicant();
					link.AgentiD = Convert.ToInt32(row["agent_id"]);
					// The applicant's names are copied at this moment, so Applicant must be set
					// before the call; later name changes do not reach the link.
					link.ApplicantForeName.Value = Applicant.Forename;
					link.ApplicantSurName.Value = Applicant.Surname;
					link.Status = AgencyStatus.Pending;
					// Each agent link starts today and, like the agency links, as pending.
					link.StartDate = DateTime.Today;
					linkedAgents.Add(link);
				}
			}
		}

		#region The applicant

		public Person Applicant
		{
			get { return applicant; }
			set { applicant = value; }
		}

		/// <summary>
		/// These pass straight through to the current applicant, so after Applicant is replaced or
		/// a row is loaded they return the new person's attributes; a reference kept from before
		/// still points at the old person.
		/// </summary>
		public IntegerAttribute PersonIDAttribute { get { return applicant.PersonIDAttribute; } }
		public StringAttribute SurnameAttribute { get { return applicant.SurnameAttribute; } }
		public StringAttribute ForenameAttribute { get { return applicant.ForenameAttribute; } }
		public StringAttribute MiddleNameAttribute { get { return applicant.MiddleNameAttribute; } }
		public StringAttribute LegalSurnameAttribute { get { return applicant.LegalSurnameAttribute; } }
		public StringAttribute ChosenNameAttribute { get { return applicant.ChosenNameAttribute; } }
		public EntityAttribute TitleAttribute { get { return applicant.TitleAttribute; } }
		public EntityAttribute GenderAttribute { get { return applicant.GenderAttribute; } }
		public DateAttribute DateOfBirthAttribute { get { return applicant.DateOfBirthAttribute; } }

		/// <summary>
		/// Applies the applicant's changed details to the application's own details; the
		/// applicant's legal surname and chosen name default to the surname and forename.
		/// </summary>
		public void ApplyApplicantAttributeChanges()
		{
			// IsNull is tested first so Length is read only when a value exists; an empty legal
			// surname takes the surname, while one already set is kept.
			if (applicant.LegalSurnameAttribute.IsNull || applicant.LegalSurname.Length == 0)
			{
				applicant.LegalSurname = applicant.Surname;
			}
			// Likewise an absent or empty chosen name takes the forename; a chosen name already
			// set is left alone.
			if (applicant.ChosenNameAttribute.IsNull || applicant.ChosenName.Length == 0)
			{
				applicant.ChosenName = applicant.Forename;
			}
		}

		#endregion

		public IntegerAttribute IDAttribute { get { return id; } }
		public StringAttribute ApplicationReferenceNumberAttribute { get { return applicationReferenceNumber; } }
		public EntityAttribute AppliedIntakeGroupAttribute { get { return appliedIntakeGroup; } }
		public EntityAttribute AppliedAdmissionGroupAttribute { get { return appliedAdmissionGroup; } }
		public EntityAttribute StatusAttribute { get { return status; } }
		public DateAttribute AdmissionDateAttribute { get { return admissionDate; } }
		public EntityAttribute YearGroupAttribute { get { return yearGroup; } }
		public EntityAttribute YearTaughtInAttribute { get { return yearTaughtIn; } }
		public EntityAttribute RegistrationGroupAttribute { get { return registrationGroup; } }
		public EntityAttribute HouseAttribute { get { return house; } }
		public EntityAttribute BoarderStatusAttribute { get { return boarderStatus; } }
		public EntityAttribute EnrollmentModeAttribute { get { return enrollmentMode; } }
		public EntityAttribute NCProvisionAttribute { get { return ncProvision; } }
		public EntityAttribute WithdrawnReasonAttribute { get { return withdrawnReason; } }
		public EntityAttribute ReligionAttribute { get { return religion; } }
		public BoolAttribute IsBirthCertificateSeenAttribute { get { return isBirthCertificateSeen; } }
		public ObjectAttribute ParentalConsentsAttribute { get { return parentalConsents; } }
		public StringAttribute ParentalConsentCommentsAttribute { get { return parentalConsentComments; } }
		public StringAttribute CountryOfBirthNameAttribute { get { return countryOfBirthName; } }

		/// <summary>
		/// Unlike the other attribute properties this one can be replaced; the setter swaps the
		/// whole attribute object, so code holding the old one no longer affects the application.
		/// </summary>
		public BoolAttribute IsTier4Attribute
		{
			get { return isTier4; }
			set { isTier4 = value; }
		}

		public int ID
		{
			get { return id.Value; }
			set { id.Value = value; }
		}

		/// <summary>
		/// Uses the applicant's legal full name, the same text ToString returns.
		/// </summary>
		public string Description
		{
			get { return applicant.LegalFullName; }
		}

		public string ApplicationReferenceNumber
		{
			get { return applicationReferenceNumber.Value; }
			set { applicationReferenceNumber.Value = value; }
		}

		public int ProspectivePupilID
		{
			get { return prospectivePupilID.Value; }
			set { prospectivePupilID.Value = value; }
		}

		public int EnquiryId
		{
			get { return enquiryID.Value; }
			set { enquiryID.Value = value; }
		}

		public IntakeGroup AppliedIntakeGroup
		{
			// The as cast yields null both when nothing is set and when the stored value is not an
			// IntakeGroup; the other typed properties below behave the same.
			get { return appliedIntakeGroup.Value as IntakeGroup; }
			set { appliedIntakeGroup.Value = value; }
		}

		public AdmissionGroup AppliedAdmissionGroup
		{
			get { return appliedAdmissionGroup.Value as AdmissionGroup; }
			set { appliedAdmissionGroup.Value = value; }
		}

		public ApplicationStatus Status
		{
			get { return status.Value as ApplicationStatus; }
			set { status.Value = value; }
		}

		public YearGroup YearGroup
		{
			get { return yearGroup.Value as YearGroup; }
			set { yearGroup.Value = value; }
		}

		public Boarder BoarderStatus
		{
			get { return boarderStatus.Value as Boarder; }
			set { boarderStatus.Value = value; }
		}

		public Religion Religion
		{
			get { return religion.Value as Religion; }
			set { religion.Value = value; }
		}

		/// <summary>
		/// Returns the Nationality object created with the application; there is no setter and
		/// Populate does not rebind it.
		/// </summary>
		public Nationality CountryOfBirth
		{
			get { return countryOfBirth; }
		}

		/// <summary>How the applicant came (a prospectus request from an agency, ...).</summary>
		public AgencyStudentLinkEnum ApplicantRequestType
		{
			get
			{
				AgencyStudentLinkEnum value;
				// Enum.TryParse fails on null, empty or unknown text, and then the enum's default
				// value is returned instead of an exception; the setter stores the member name,
				// which parses back.
				return Enum.TryParse(applicantRequestType.Value, out value) ? value : default(AgencyStudentLinkEnum);
			}
			set { applicantRequestType.Value = value.ToString(); }
		}

		public UDFValues UDFValues
		{
			get { return udfValues; }
		}

		/// <summary>The subjects an applicant can choose from.</summary>
		public List<LookupType> AllSubjects { get; set; }

		public ApplicationSubjects ApplicationSubjectCollection
		{
			get { return applicationSubjects; }
		}

		/// <summary>Whether the school records subject choices.</summary>
		public bool SubjectChoicesUsed
		{
			// There is no setter; the value comes only from PopulateSubjectChoiceFlag.
			get { return subjectChoicesUsed.Value; }
		}

		/// <summary>The criteria applications are measured against, for the criteria tab.</summary>
		public AbstractCollection CriteriaCollection { get; set; }

		/// <summary>The statuses the application may be given.</summary>
		public AbstractCollection ApplicationStatusCollection { get; set; }

		public AbstractCollection LogStatusCollection { get; set; }

		public ApplicationRelations Relations
		{
			get { return relations; }
		}

		public ApplicationResidencies Residencies
		{
			get { return residencies; }
		}

		public TelephoneCollection Telephones
		{
			get { return telephones; }
		}

		public CommunicationSummaries LinkedCommunications
		{
			get { return linkedCommunications; }
		}

		public VisitSummarys LinkedVisits
		{
			get { return linkedVisits; }
			set { linkedVisits = value; }
		}

		public SchoolHistorys SchoolHistory
		{
			get { return schoolHistory; }
		}

		public AgencyLinkedApplications LinkedAgencies
		{
			get { return linkedAgencies; }
		}

		public AgentLinkedApplicants LinkedAgents
		{
			get { return linkedAgents; }
		}

		/// <summary>
		/// Each property returns the collection current at the time of the call; Populate(DataSet)
		/// swaps in new instances, so references taken before a load go stale.
		/// </summary>
		public FreeSchoolMeals FreeSchoolMealRecords { get { return freeSchoolMealRecords; } }
		public FreeSchoolMilks FreeSchoolMilkRecords { get { return freeSchoolMilkRecords; } }
		public FreeSchoolTransports FreeSchoolTransportRecords { get { return freeSchoolTransportRecords; } }
		public ApplicationMedicalConditions MedicalConditions { get { return medicalConditions; } }
		public ApplicationMedicalEvents MedicalEvents { get { return medicalEvents; } }
		public MedicalNotes MedicalNotes { get { return medicalNotes; } }
		public CareRecords CareRecords { get { return careRecords; } }
		public ApplicationRecords PreviousNames { get { return previousNames; } }
		public ApplicationRecords MedicalPractices { get { return medicalPractices; } }
		public ApplicationRecords ApplicantDisabilities { get { return applicantDisabilities; } }
		public ApplicationRecords NewcomerDetailsCollection { get { return newcomerDetails; } }
		public ApplicationRecords ProficiencyInEnglishDetailsCollection { get { return proficiencyInEnglishDetails; } }

		/// <summary>The documents of the enquiry the application was made from, to copy to it.</summary>
		public Documents EnquiryDocuments
		{
			get { return enquiryDocuments; }
		}

		/// <summary>The free school meal periods as the save procedure takes them.</summary>
		public string GetFreeMealDetailsXML()
		{
			return freeSchoolMealRecords.GetSaveXML();
		}

		/// <summary>Whether the applicant's meal pattern is valid; applications record no meal pattern, so it always is.</summary>
		public bool IsMealPatternValid()
		{
			return true;
		}

		public CommunicationLinkedEntity ToCommunicationLinkedEntity()
		{
			CommunicationLinkedEntity entity = new CommunicationLinkedEntity();
			// APPLN tags the link as an application. A new entity is built and marked new on each
			// call, so repeated calls give distinct links.
			entity.EntityCode = "APPLN";
			entity.EntityDescription = "Application";
			entity.Summary = "Application for " + applicant.LegalFullName;
			entity.LinkedEntityID = ID;
			entity.SetNew();
			return entity;
		}

		public override bool Changed()
		{
			// Combines the base flags with the applicant and seven collections; telephones,
			// subjects, visits, medical, care and the other further records are not consulted
			// here.
			return base.Changed() || applicant.Changed() || relations.Changed() || residencies.Changed() || linkedCommunications.Changed()
				|| schoolHistory.Changed() || linkedAgencies.Changed() || linkedAgents.Changed() || freeSchoolMealRecords.Changed();
		}

		public override void ClearChangeFlags()
		{
			// Clears the same set that Changed reads, so the two lists must be kept in step when a
			// collection is added to either.
			base.ClearChangeFlags();
			applicant.ClearChangeFlags();
			relations.ClearChangeFlags();
			residencies.ClearChangeFlags();
			linkedCommunications.ClearChangeFlags();
			schoolHistory.ClearChangeFlags();
			linkedAgencies.ClearChangeFlags();
			linkedAgents.ClearChangeFlags();
			freeSchoolMealRecords.ClearChangeFlags();
		}

		public override void UndoChanges()
		{
			// Undo reaches only the base attributes, the applicant, relations and residencies; the
			// other collections keep their edits.
			base.UndoChanges();
			applicant.UndoChanges();
			relations.UndoChanges();
			residencies.UndoChanges();
		}

		public override bool Valid()
		{
			// Combines the base checks with the applicant's own; the child collections are not
			// validated here.
			return base.Valid() && applicant.Valid();
		}

		/// <summary>
		/// Writes &lt;Application ...&gt; with the application's details and the applicant's,
		/// holding the &lt;Contacts&gt; and the &lt;Addresses&gt;.
		/// </summary>
		public override void GenerateXml(XmlTextWriter xmlWriter)
		{
			// Every attribute of Application, State included, is written before the first child
			// element, because an XML writer accepts attributes only while the element's content
			// has not started.
			xmlWriter.WriteStartElement("Application");
			writeAttribute(xmlWriter, "application_id", id);
			writeAttribute(xmlWriter, "application_reference", applicationReferenceNumber);
			writeAttribute(xmlWriter, "prospective_pupil_id", prospectivePupilID);
			writeAttribute(xmlWriter, "enquiry_id", enquiryID);
			writeAttribute(xmlWriter, "person_id", applicant.PersonIDAttribute);
			writeAttribute(xmlWriter, "surname", applicant.SurnameAttribute);
			writeAttribute(xmlWriter, "forename", applicant.ForenameAttribute);
			writeAttribute(xmlWriter, "middle_name", applicant.MiddleNameAttribute);
			writeAttribute(xmlWriter, "legal_surname", applicant.LegalSurnameAttribute);
			writeAttribute(xmlWriter, "chosen_name", applicant.ChosenNameAttribute);
			writeAttribute(xmlWriter, "title_id", applicant.TitleAttribute);
			writeAttribute(xmlWriter, "gender_id", applicant.GenderAttribute);
			writeAttribute(xmlWriter, "dob", applicant.DateOfBirthAttribute);
			writeAttribute(xmlWriter, "intake_group_id", appliedIntakeGroup);
			writeAttribute(xmlWriter, "admission_group_id", appliedAdmissionGroup);
			writeAttribute(xmlWriter, "application_status_id", status);
			writeAttribute(xmlWriter, "admission_date", admissionDate);
			writeAttribute(xmlWriter, "year_group_id", yearGroup);
			writeAttribute(xmlWriter, "year_taught_in_id", yearTaughtIn);
			writeAttribute(xmlWriter, "registration_group_id", registrationGroup);
			writeAttribute(xmlWriter, "house_id", house);
			writeAttribute(xmlWriter, "boarder_status_id", boarderStatus);
			writeAttribute(xmlWriter, "enrolment_mode_id", enrollmentMode);
			writeAttribute(xmlWriter, "nc_provision_id", ncProvision);
			writeAttribute(xmlWriter, "withdrawn_reason_id", withdrawnReason);
			writeAttribute(xmlWriter, "religion_id", religion);
			writeAttribute(xmlWriter, "upn", uniquePupilNo);
			writeAttribute(xmlWriter, "admission_number", admissionNumber);
			writeAttribute(xmlWriter, "is_tier4", isTier4);
			writeAttribute(xmlWriter, "birth_certificate_seen", isBirthCertificateSeen);
			writeAttribute(xmlWriter, "parental_consent_comments", parentalConsentComments);
			// State is written as its integer value with the invariant culture so the number has
			// the same form under any locale.
			xmlWriter.WriteAttributeString("State", ((int)State).ToString(CultureInfo.InvariantCulture));
			xmlWriter.WriteStartElement("Contacts");
			// Contacts and Addresses are written even when empty, and each entry carries its own
			// State.
			foreach (ApplicationRelation relation in relations)
			{
				xmlWriter.WriteStartElement("Contact");
				xmlWriter.WriteAttributeString("person_id", relation.ContactPerson.PersonID.ToString(CultureInfo.InvariantCulture));
				// relation_type_id is omitted when there is no relation type rather than written
				// empty; address_type_id below works the same way.
				if (relation.RelationType != null)
				{
					xmlWriter.WriteAttributeString("relation_type_id", relation.RelationType.ID.ToString(CultureInfo.InvariantCulture));
				}
				xmlWriter.WriteAttributeString("parental_responsibility", SqlBinding.BoolToTF(relation.ParentalResponsibility));
				xmlWriter.WriteAttributeString("State", ((int)relation.State).ToString(CultureInfo.InvariantCulture));
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
			xmlWriter.WriteStartElement("Addresses");
			foreach (ApplicationResidency residency in residencies)
			{
				xmlWriter.WriteStartElement("Address");
				xmlWriter.WriteAttributeString("address_id", residency.Address.ID.ToString(CultureInfo.InvariantCulture));
				writeAttribute(xmlWriter, "start_date", residency.StartDateAttribute);
				if (residency.AddressType != null)
				{
					xmlWriter.WriteAttributeString("address_type_id", residency.AddressType.ID.ToString(CultureInfo.InvariantCulture));
				}
				xmlWriter.WriteAttributeString("State", ((int)residency.State).ToString(CultureInfo.InvariantCulture));
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
			// Closes Application; the closing calls here and after Contacts and Addresses must
			// pair with their start calls.
			xmlWriter.WriteEndElement();
		}

		public override string ToString()
		{
			// Same text as Description, the applicant's legal full name.
			return Description;
		}
	}
}
