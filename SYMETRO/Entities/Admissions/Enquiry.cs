/*
 * Models an admissions enquiry and the records around it: the enquiry, the enquirer or agency
 * behind it, each prospective pupil, and the lighter summaries used for listing and searching. A
 * loaded enquiry is built from data rows in one pass. The enquirer or agency is built first. A
 * shared populate step then binds the enquiry row and attaches user-defined values, documents,
 * pupils with their reasons and user-defined values, communications and visits. A new enquiry
 * instead draws a fresh ID from IDFactory. Change tracking, undo and validation fan out from the
 * enquiry to its parts, and the XML writers emit the enquiry, its pupils and their states for
 * saving or reporting.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Xml;

namespace SYMETRO.Entities.Admissions
{
	/// <summary>
	/// An enquiry about places: made by an enquirer (a parent) or by an agency (and its agent),
	/// for one or more prospective pupils, with why the school was chosen, the communications
	/// and visits linked to it, user-defined values and documents.
	/// </summary>
	/// <remarks>
	/// The enquiry row has the columns enquiry_id, reference, enquiry_date, why_this_school_id,
	/// is_for_enquirer, parental_consent_comments and notes.
	/// </remarks>
	public class Enquiry : AdmissionsEntity
	{
		/// <summary>
		/// Holds the enquiry's key: a new enquiry takes it from IDFactory, and a loaded one takes
		/// it from the enquiry_id column.
		/// </summary>
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.INVALID);
		private IntegerAttribute reference = new IntegerAttribute(InformationDomainEnum.INVALID);
		private DateAttribute enquiryDate = new DateAttribute(InformationDomainEnum.INVALID);
		private EntityAttribute whyThisSchool = new EntityAttribute(InformationDomainEnum.INVALID);
		/// <summary>
		/// Starts true, is then set by whichever public constructor runs, and is overwritten from
		/// is_for_enquirer when a row is loaded.
		/// </summary>
		private BoolAttribute isForEnquirer = new BoolAttribute(InformationDomainEnum.INVALID, true);
		private ObjectAttribute parentalConsents = new ObjectAttribute(InformationDomainEnum.INVALID);
		private StringAttribute parentalConsentComments = new StringAttribute(0, 1000, InformationDomainEnum.INVALID);
		private StringAttribute notes = new StringAttribute(0, 4000, InformationDomainEnum.INVALID);
		/// <summary>
		/// Set only through PopulateDefaultRelationType and read through
		/// DefaultRelationTypeAttribute; it is not written to the enquiry XML.
		/// </summary>
		private IntegerAttribute defaultRelationType = new IntegerAttribute(InformationDomainEnum.INVALID);
		private UDFValues udfValues = new UDFValues();
		/// <summary>
		/// Set for enquirer enquiries and null for agency ones, which is why Changed,
		/// ClearChangeFlags, UndoChanges, Valid and the XML writer each test it for null first.
		/// </summary>
		private Enquirer enquirer;
		/// <summary>
		/// Agency and agent are filled when an agency enquiry is loaded or through their setters;
		/// agent stays null when no agent row is given.
		/// </summary>
		private AgencySummary agency;
		private AgentSummary agent;
		private ProspectivePupils prospectivePupils = new ProspectivePupils();
		private CommunicationSummaries linkedCommunications = new CommunicationSummaries();
		/// <summary>
		/// Created in the private constructor rather than here because it needs the visit locations
		/// passed to the constructor.
		/// </summary>
		private VisitSummarys linkedVisits;
		private Documents documents = new Documents();
		/// <summary>
		/// Replaced on load by the given table object itself, not a copy of it.
		/// </summary>
		private DataTable marketingReasons = new DataTable();

		/// <summary>
		/// Setup shared by every constructor: it wires the why-this-school lookup, creates the
		/// visit list over the given locations, records who the enquiry is for, and makes the
		/// enquiry date required with today as its default. Loading a row later overwrites these
		/// values.
		/// </summary>
		private Enquiry(AbstractCollectionReference whyThisSchoolLookup, VisitLocations locations, bool forEnquirer)
		{
			whyThisSchool.ValidValuesDelegate = whyThisSchoolLookup;
			linkedVisits = new VisitSummarys(locations);
			isForEnquirer.Value = forEnquirer;
			enquiryDate.Value = DateTime.Today;
			enquiryDate.Required = true;
			enquiryDate.Description = "Enquiry date";
		}

		/// <summary>A new enquiry of an enquirer.</summary>
		public Enquiry(AbstractCollectionReference whyThisSchoolLookup, Enquirer enquirer, VisitLocations locations)
			: this(whyThisSchoolLookup, locations, true)
		{
			// The enquirer comes from the caller and is held by reference; this constructor does
			// not build one.
			this.enquirer = enquirer;
			// The key is assigned before SetNew, so ID is usable at once, for example by
			// ToCommunicationLinkedEntity.
			id.Value = IDFactory.GetID();
			SetNew();
		}

		/// <summary>A new enquiry of an agency.</summary>
		public Enquiry(AbstractCollectionReference whyThisSchoolLookup, VisitLocations locations)
			: this(whyThisSchoolLookup, locations, false)
		{
			// No agency or agent is set here; callers attach them through the Agency and Agent
			// setters.
			id.Value = IDFactory.GetID();
			SetNew();
		}

		/// <summary>An enquiry of an enquirer, as loaded.</summary>
		public Enquiry(DataRow enquiryRow, DataTable marketingReasonTable, DataTable udfTable, DataTable documentTable, DataTable pupilTable,
			DataTable pupilReasonTable, DataTable linkedCommunicationTable, DataRow enquirerRow, DataTable enquirerAddressTable,
			DataTable cohabiteeTable, DataTable telephoneTable, DataTable emailTable, DataTable linkedVisitTable, DataTable pupilUdfTable,
			AbstractCollectionReference whyThisSchoolLookup, AbstractCollectionReference occupations, AbstractCollectionReference titles,
			AbstractCollectionReference genders, AbstractCollectionReference relationships, AbstractCollectionReference years,
			AbstractCollectionReference seasons, AbstractCollectionReference yearGroups, AbstractCollectionReference schools,
			AbstractCollectionReference withdrawalReasons, AbstractCollectionReference reasonsForEnquiry, VisitLocations locations,
			DataTable familyLinkTable)
			: this(whyThisSchoolLookup, locations, true)
		{
			// Built from the enquirer row with its addresses, cohabitees, telephones and e-mails;
			// the occupations and titles lookups supply its valid values.
			enquirer = new Enquirer(enquirerRow, enquirerAddressTable, cohabiteeTable, telephoneTable, emailTable, occupations, titles);
			populate(enquiryRow, marketingReasonTable, udfTable, documentTable, pupilTable, pupilReasonTable, linkedCommunicationTable, linkedVisitTable, pupilUdfTable,
				titles, genders, relationships, years, seasons, yearGroups, schools, withdrawalReasons, reasonsForEnquiry);
		}

		/// <summary>An enquiry of an agency (and its agent, when the agent row is not null), as loaded.</summary>
		public Enquiry(DataRow enquiryRow, DataTable marketingReasonTable, DataTable pupilTable, DataTable pupilReasonTable,
			DataTable linkedCommunicationTable, DataRow agencyRow, DataRow agentRow, DataTable agencyAddressTable,
			DataTable agencyTelephoneTable, DataTable agencyEmailTable, DataTable udfTable, DataTable documentTable,
			DataTable linkedVisitTable, DataTable pupilUdfTable,
			AbstractCollectionReference whyThisSchoolLookup, AbstractCollectionReference occupations, AbstractCollectionReference titles,
			AbstractCollectionReference genders, AbstractCollectionReference relationships, AbstractCollectionReference years,
			AbstractCollectionReference seasons, AbstractCollectionReference yearGroups, AbstractCollectionReference schools,
			AbstractCollectionReference withdrawalReasons, AbstractCollectionReference reasonsForEnquiry, VisitLocations locations)
			: this(whyThisSchoolLookup, locations, false)
		{
			// The agency row must hold agency_id. The address, telephone and e-mail tables are
			// then attached, and only the first address row is used.
			agency = new AgencySummary(agencyRow);
			agency.PopulateEnquirerForAgency(agencyAddressTable, agencyTelephoneTable, agencyEmailTable);
			// A null agent row leaves agent null, so the XML then carries no agent_id.
			if (agentRow != null)
			{
				agent = new AgentSummary(agentRow);
			}
			populate(enquiryRow, marketingReasonTable, udfTable, documentTable, pupilTable, pupilReasonTable, linkedCommunicationTable, linkedVisitTable, pupilUdfTable,
				titles, genders, relationships, years, seasons, yearGroups, schools, withdrawalReasons, reasonsForEnquiry);
		}

		/// <summary>
		/// Load step shared by both loading constructors. The enquiry row is bound first because
		/// the user-defined values are keyed by the ID it sets. Each pupil row then becomes a
		/// ProspectivePupil, which is bound, given its user-defined values by person ID and its
		/// reasons, and added to the list. Communications and visits are loaded last from their own
		/// tables.
		/// </summary>
		private void populate(DataRow enquiryRow, DataTable marketingReasonTable, DataTable udfTable, DataTable documentTable, DataTable pupilTable,
			DataTable pupilReasonTable, DataTable linkedCommunicationTable, DataTable linkedVisitTable, DataTable pupilUdfTable,
			AbstractCollectionReference titles, AbstractCollectionReference genders, AbstractCollectionReference relationships,
			AbstractCollectionReference years, AbstractCollectionReference seasons, AbstractCollectionReference yearGroups,
			AbstractCollectionReference schools, AbstractCollectionReference withdrawalReasons, AbstractCollectionReference reasonsForEnquiry)
		{
			Populate(enquiryRow);
			marketingReasons = marketingReasonTable;
			udfValues.Populate(UDFSubEntityType.ADMISSIONS_ENQUIRY_CODE, ID, udfTable);
			documents = new Documents(documentTable);
			foreach (DataRow row in pupilTable.Rows)
			{
				// Each pupil gets its own instance wired to the shared lookups; its constructor
				// draws a fresh ID that Populate then replaces with prospective_pupil_id.
				ProspectivePupil pupil = new ProspectivePupil(titles, genders, relationships, years, seasons, yearGroups, schools, withdrawalReasons, reasonsForEnquiry);
				// Binding must come before the next two calls, because they filter their tables by
				// the PersonID and ID set here; in the other order a pupil's values and reasons
				// would be matched against the wrong keys.
				pupil.Populate(row);
				pupil.UDFValues.Populate(UDFSubEntityType.PERSON_PROSPECTIVE_PUPIL_CODE, pupil.PersonID, pupilUdfTable);
				pupil.PopulateReasons(pupilReasonTable);
				prospectivePupils.Add(pupil);
			}
			linkedCommunications.Populate(linkedCommunicationTable);
			linkedVisits.Populate(linkedVisitTable);
		}

		/// <summary>
		/// Binds the enquiry columns onto their attributes, including is_for_enquirer, which
		/// replaces the constructor's flag, and calls SetPersisted only after all the binding is
		/// done.
		/// </summary>
		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "enquiry_id", id);
			SqlBinding.BindAttribute(dataRow, "reference", reference);
			SqlBinding.BindAttribute(dataRow, "enquiry_date", enquiryDate);
			SqlBinding.BindAttribute(dataRow, "why_this_school_id", whyThisSchool);
			SqlBinding.BindAttribute(dataRow, "is_for_enquirer", isForEnquirer);
			SqlBinding.BindAttribute(dataRow, "parental_consent_comments", parentalConsentComments);
			SqlBinding.BindAttribute(dataRow, "notes", notes);
			SetPersisted();
		}

		/// <summary>Takes the relation type a new enquirer is given (column relation_type_id).</summary>
		public void PopulateDefaultRelationType(DataRow row)
		{
			// Reads only relation_type_id from the row.
			SqlBinding.BindAttribute(row, "relation_type_id", defaultRelationType);
		}

		public IntegerAttribute IDAttribute { get { return id; } }
		public IntegerAttribute ReferenceAttribute { get { return reference; } }
		public DateAttribute EnquiryDateAttribute { get { return enquiryDate; } }
		public EntityAttribute WhyThisSchoolAttribute { get { return whyThisSchool; } }
		public BoolAttribute IsForEnquirerAttribute { get { return isForEnquirer; } }
		public ObjectAttribute ParentalConsentsAttribute { get { return parentalConsents; } }
		public StringAttribute ParentalConsentCommentsAttribute { get { return parentalConsentComments; } }
		public StringAttribute NotesAttribute { get { return notes; } }
		public IntegerAttribute DefaultRelationTypeAttribute { get { return defaultRelationType; } }

		public int ID
		{
			get { return id.Value; }
		}

		public int Reference
		{
			get { return reference.Value; }
		}

		/// <summary>Whether the enquiry was made by an enquirer (else by an agency).</summary>
		public bool IsForEnquirer
		{
			get { return isForEnquirer.Value; }
		}

		public Enquirer Enquirer
		{
			get { return enquirer; }
		}

		public AgencySummary Agency
		{
			get { return agency; }
			set { agency = value; }
		}

		public AgentSummary Agent
		{
			get { return agent; }
			set { agent = value; }
		}

		public ProspectivePupils ProspectivePupils
		{
			get { return prospectivePupils; }
		}

		public CommunicationSummaries LinkedCommunications
		{
			get { return linkedCommunications; }
		}

		public VisitSummarys LinkedVisits
		{
			get { return linkedVisits; }
		}

		public Documents Documents
		{
			get { return documents; }
		}

		public UDFValues UDFValues
		{
			get { return udfValues; }
		}

		/// <summary>Takes a pupil off the enquiry: one added since it was loaded goes, a saved one is marked deleted.</summary>
		public void DeleteProspectivePupil(ProspectivePupil pupil)
		{
			// A new pupil has never been saved, so it is taken out of the list. A saved pupil
			// stays in the list marked deleted, so the save XML can carry its deleted state.
			// Because new pupils are removed here, this method never reaches the NEW_AND_DELETED
			// branch of ProspectivePupil.SetDeleted.
			if (pupil.State == enumEntityState.NEW)
			{
				prospectivePupils.Remove(pupil);
			}
			else
			{
				pupil.SetDeleted();
			}
		}

		/// <summary>
		/// Builds the link a communication uses to point at this enquiry. It is keyed by ID and
		/// summarised with the reference: for reference 1234 the summary reads "Enquiry 1234", with
		/// the digits formatted in the invariant culture. The link is returned in the new state.
		/// </summary>
		public CommunicationLinkedEntity ToCommunicationLinkedEntity()
		{
			CommunicationLinkedEntity entity = new CommunicationLinkedEntity();
			entity.EntityCode = "ENQUIRY";
			entity.EntityDescription = "Enquiry";
			entity.Summary = "Enquiry " + Reference.ToString(CultureInfo.InvariantCulture);
			entity.LinkedEntityID = ID;
			entity.SetNew();
			return entity;
		}

		/// <summary>
		/// True when the enquiry's own attributes, any pupil, linked communication or document has
		/// changed, or when an enquirer is present and has changed; agency enquiries have no
		/// enquirer and skip that last check.
		/// </summary>
		public override bool Changed()
		{
			return base.Changed() || prospectivePupils.Changed() || linkedCommunications.Changed() || documents.Changed() || (enquirer != null && enquirer.Changed());
		}

		/// <summary>
		/// Clears the flags of the enquiry, its pupils, linked communications, documents and, when
		/// present, its enquirer, in the same order that Changed checks them.
		/// </summary>
		public override void ClearChangeFlags()
		{
			base.ClearChangeFlags();
			prospectivePupils.ClearChangeFlags();
			linkedCommunications.ClearChangeFlags();
			documents.ClearChangeFlags();
			if (enquirer != null)
			{
				enquirer.ClearChangeFlags();
			}
		}

		/// <summary>
		/// Undoes edits across the same parts, starting with the enquiry's own attributes; the
		/// enquirer is skipped when it is null.
		/// </summary>
		public override void UndoChanges()
		{
			base.UndoChanges();
			prospectivePupils.UndoChanges();
			linkedCommunications.UndoChanges();
			documents.UndoChanges();
			if (enquirer != null)
			{
				enquirer.UndoChanges();
			}
		}

		/// <summary>
		/// Passes only when the enquiry's attributes and the pupil list pass, and the enquirer does
		/// too when there is one; the pupil list does not check pupils marked deleted.
		/// </summary>
		public override bool Valid()
		{
			return base.Valid() && prospectivePupils.Valid() && (enquirer == null || enquirer.Valid());
		}

		public override void ValidationErrors(ValidationErrors validationErrors)
		{
			// Gathers messages from the enquiry's own attributes first, then from its pupils, into
			// the collection the caller passes in.
			base.ValidationErrors(validationErrors);
			prospectivePupils.ValidationErrors(validationErrors);
		}

		/// <summary>
		/// Writes &lt;Enquiry ...&gt; (with the enquirer's person_id, or the agency's and agent's
		/// IDs) holding a &lt;ProspectivePupil .../&gt; for each pupil.
		/// </summary>
		public override void GenerateXml(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("Enquiry");
			writeEnquiryAttributes(xmlWriter);
			// Every pupil in the list is written, including pupils marked deleted, because each
			// pupil element carries its own State.
			foreach (ProspectivePupil pupil in prospectivePupils)
			{
				pupil.GenerateXml(xmlWriter, "ProspectivePupil");
			}
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Shared by GenerateXml and GenerateFullXml so both emit the same enquiry attributes.
		/// enquiry_id, enquiry_date, is_for_enquirer and State are always written. reference,
		/// why_this_school_id, parental_consent_comments and notes are written only when set. The
		/// enquirer_* attributes appear only when an enquirer is present, and agency_id and
		/// agent_id only when their objects are.
		/// </summary>
		private void writeEnquiryAttributes(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteAttributeString("enquiry_id", id.ToDatabaseXMLParameter());
			if (!reference.IsNull)
			{
				xmlWriter.WriteAttributeString("reference", reference.ToDatabaseXMLParameter());
			}
			// A null date parameter becomes an empty attribute rather than being left out.
			xmlWriter.WriteAttributeString("enquiry_date", enquiryDate.ToDatabaseXMLParameter() ?? string.Empty);
			if (!whyThisSchool.IsNull)
			{
				xmlWriter.WriteAttributeString("why_this_school_id", whyThisSchool.ToDatabaseXMLParameter());
			}
			// The flag is converted through SqlBinding.BoolToTF rather than written as a .NET
			// boolean string.
			xmlWriter.WriteAttributeString("is_for_enquirer", SqlBinding.BoolToTF(IsForEnquirer));
			if (enquirer != null)
			{
				xmlWriter.WriteAttributeString("enquirer_id", enquirer.ID.ToString(CultureInfo.InvariantCulture));
				xmlWriter.WriteAttributeString("enquirer_surname", enquirer.Surname ?? string.Empty);
				xmlWriter.WriteAttributeString("enquirer_forename", enquirer.Forename ?? string.Empty);
			}
			if (agency != null)
			{
				xmlWriter.WriteAttributeString("agency_id", agency.Id.ToString(CultureInfo.InvariantCulture));
			}
			if (agent != null)
			{
				xmlWriter.WriteAttributeString("agent_id", agent.ID.ToString(CultureInfo.InvariantCulture));
			}
			if (!parentalConsentComments.IsNull)
			{
				xmlWriter.WriteAttributeString("parental_consent_comments", parentalConsentComments.Value);
			}
			if (!notes.IsNull)
			{
				xmlWriter.WriteAttributeString("notes", notes.Value);
			}
			// State is written as the enum's integer value, formatted in the invariant culture.
			xmlWriter.WriteAttributeString("State", ((int)State).ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>The enquiry for the reports: as GenerateXml, with each pupil's withdrawal shown when it is recorded.</summary>
		public void GenerateFullXml(XmlTextWriter xmlWriter, bool recordWithdrawalInfo)
		{
			xmlWriter.WriteStartElement("Enquiry");
			writeEnquiryAttributes(xmlWriter);
			foreach (ProspectivePupil pupil in prospectivePupils)
			{
				// Unlike GenerateXml, pupils here are written for display. The year group and
				// admission year appear as their descriptions rather than IDs, and each is an
				// empty string when unset.
				xmlWriter.WriteStartElement("ProspectivePupil");
				xmlWriter.WriteAttributeString("Surname", pupil.Surname ?? string.Empty);
				xmlWriter.WriteAttributeString("Forename", pupil.Forename ?? string.Empty);
				xmlWriter.WriteAttributeString("DateOfBirth", pupil.DateOfBirthAttribute.ToDatabaseXMLParameter() ?? string.Empty);
				xmlWriter.WriteAttributeString("YearGroup", pupil.YearGroupAttribute.IsNull ? string.Empty : pupil.YearGroupAttribute.Value.Description);
				xmlWriter.WriteAttributeString("AdmissionYear", pupil.YearAttribute.IsNull ? string.Empty : pupil.YearAttribute.Value.Description);
				// Withdrawn is written as Yes or No only when the caller asks for it; when the
				// flag is false the attribute is left out.
				if (recordWithdrawalInfo)
				{
					xmlWriter.WriteAttributeString("Withdrawn", pupil.Withdrawn ? "Yes" : "No");
				}
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}
	}

	/// <summary>The parent (or other person) who made an enquiry, with their address, telephones and e-mails.</summary>
	public class Enquirer : Person
	{
		/// <summary>
		/// Created empty; the loading constructor fills it through Load.
		/// </summary>
		private readonly PersonAddressCollection addresses = new PersonAddressCollection(InformationDomainEnum.PersonAddress);
		/// <summary>
		/// A new enquirer keeps this empty communication. The loading constructor replaces it with
		/// one built from the telephone and e-mail tables, which a readonly field allows inside a
		/// constructor.
		/// </summary>
		private readonly SYMETRO.Entities.Communication communication = new SYMETRO.Entities.Communication(InformationDomainEnum.Home);
		private EntityAttribute occupation = new EntityAttribute(InformationDomainEnum.Person);

		/// <summary>
		/// Wires the occupation and title lookups; the loading constructor chains to this one so
		/// the lookups exist before any binding.
		/// </summary>
		public Enquirer(AbstractCollectionReference occupations, AbstractCollectionReference titles)
		{
			occupation.ValidValuesDelegate = occupations;
			TitleAttribute.ValidValuesDelegate = titles;
		}

		public Enquirer(DataRow basic, DataTable addressTable, DataTable cohabiteeTable, DataTable telephoneTable, DataTable emailTable,
			AbstractCollectionReference occupations, AbstractCollectionReference titles)
			: this(occupations, titles)
		{
			// Person fields are bound first, then occupation_id, then the addresses with their
			// cohabitees as a contact, and then the communications.
			Populate(basic);
			SqlBinding.BindAttribute(basic, "occupation_id", occupation);
			addresses.Load(addressTable, cohabiteeTable, PersonType.Contact);
			communication = new SYMETRO.Entities.Communication(InformationDomainEnum.Home, emailTable, telephoneTable);
			// Runs last so that the binding above does not count as edits to the person,
			// occupation or communication flags.
			ClearChangeFlags();
		}

		public EntityAttribute OccupationAttribute { get { return occupation; } }

		public PersonAddressCollection Addresses
		{
			get { return addresses; }
		}

		public TelephoneCollection Phones
		{
			get { return communication.Phones; }
		}

		public EMailCollection Emails
		{
			get { return communication.Emails; }
		}

		/// <summary>The address the enquirer lives at today, or null.</summary>
		public Address GetCurrentAddress()
		{
			// Asks the address collection for the addresses current on today's date and takes the
			// first; when none is current the result is null.
			PersonAddressCollection current = addresses.GetCurrentAddresses(DateTime.Today);
			return current.Count > 0 ? current[0] : null;
		}

		public string GenerateAddressXml()
		{
			return addresses.GetResidencysAddressSaveXML();
		}

		public string GenerateResidencyXml()
		{
			return addresses.GetResidencysSaveXML();
		}

		public string GenerateCohabiteeXml()
		{
			return addresses.GetCohabiteesSaveXML();
		}

		/// <summary>
		/// The XmlDocument only serves as the node factory for ToXml; the node's OuterXml string is
		/// returned. GenerateEmailXml works the same way.
		/// </summary>
		public string GenerateTelephoneXml()
		{
			XmlDocument document = new XmlDocument();
			return Phones.ToXml(document).OuterXml;
		}

		public string GenerateEmailXml()
		{
			XmlDocument document = new XmlDocument();
			return Emails.ToXml(document).OuterXml;
		}

		/// <summary>The enquirer as the person a communication is with.</summary>
		public CommunicationPerson ToCommunicatee()
		{
			// The communication person wraps this enquirer and is returned in the new state.
			CommunicationPerson person = new CommunicationPerson(this);
			person.SetNew();
			return person;
		}

		/// <summary>The enquirer as a contact of an application made from the enquiry.</summary>
		public ApplicationRelation ToContactRelation()
		{
			// The contact copies the enquirer's details through Assign. When there is at least one
			// telephone, the first becomes the main telephone; otherwise MainTelephone is left as
			// Contact sets it.
			ApplicationRelation relation = new ApplicationRelation();
			Contact contact = new Contact();
			contact.Assign(this);
			if (Phones.Value.Count > 0)
			{
				contact.MainTelephone = (Telephone)Phones.Value[0];
			}
			relation.ContactPerson = contact;
			relation.SetNew();
			return relation;
		}

		public override bool Changed()
		{
			// Besides the person fields, counts edits to occupation and communications, and any
			// address collection state other than Unchanged.
			return base.Changed() || occupation.Changed() || communication.Changed() || addresses.State != AddressState.Unchanged;
		}

		public override void ClearChangeFlags()
		{
			base.ClearChangeFlags();
			occupation.ClearChangeFlag();
			communication.ClearChangeFlags();
		}
	}

	/// <summary>A child an enquiry is about.</summary>
	/// <remarks>
	/// Bound from prospective_pupil_id, person_id, surname, forename, dob, gender_id, title_id,
	/// relationship_id, admission_year_id, admission_season_id, year_group_id,
	/// current_school_id, religion_id, boarder_status_id, tier4, parental_responsibility,
	/// withdrawn, withdrawal_reason_id and application_exists.
	/// </remarks>
	public class ProspectivePupil : AdmissionsEntity, IIDCodeDescriptionEntity
	{
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.INVALID);
		private IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.INVALID);
		private StringAttribute surname = new StringAttribute(1, 100, InformationDomainEnum.Person);
		private StringAttribute forename = new StringAttribute(1, 100, InformationDomainEnum.Person);
		private DateAttribute dateOfBirth = new DateAttribute(InformationDomainEnum.Person);
		private EntityAttribute gender = new EntityAttribute(InformationDomainEnum.Person);
		private EntityAttribute title = new EntityAttribute(InformationDomainEnum.Person);
		private EntityAttribute relationship = new EntityAttribute(InformationDomainEnum.Person);
		private EntityAttribute year = new EntityAttribute(InformationDomainEnum.INVALID);
		private EntityAttribute season = new EntityAttribute(InformationDomainEnum.INVALID);
		private EntityAttribute yearGroup = new EntityAttribute(InformationDomainEnum.INVALID);
		private EntityAttribute currentSchool = new EntityAttribute(InformationDomainEnum.INVALID);
		/// <summary>
		/// Religion and boarder status take their valid values from GroupCache directly, not from
		/// the lookups passed to the constructor.
		/// </summary>
		private EntityAttribute religion = new EntityAttribute(InformationDomainEnum.INVALID, new AbstractCollectionReference(GroupCache.GetReligions));
		private EntityAttribute boarderStatus = new EntityAttribute(InformationDomainEnum.INVALID, new AbstractCollectionReference(GroupCache.GetBoarders));
		private BoolAttribute tier4 = new BoolAttribute(InformationDomainEnum.INVALID);
		/// <summary>
		/// Parental responsibility, withdrawn and application exists all start false.
		/// </summary>
		private BoolAttribute parentalResponsibility = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private BoolAttribute withdrawn = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private EntityAttribute withdrawalReason = new EntityAttribute(InformationDomainEnum.INVALID);
		private BoolAttribute applicationExists = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private UDFValues udfValues = new UDFValues();
		/// <summary>
		/// Kept as the lookup delegate rather than a resolved collection; PopulateReasons calls it
		/// each time reasons are loaded.
		/// </summary>
		private readonly AbstractCollectionReference reasonsForEnquiry;
		/// <summary>
		/// Holds the reason entities resolved from the lookup, not their IDs; GenerateXml reads
		/// their IDs back.
		/// </summary>
		private ArrayList reasons = new ArrayList();

		/// <summary>
		/// Wires each lookup, makes surname and forename required, and starts the pupil in the new
		/// state with a fresh ID from IDFactory. For a loaded pupil, Populate replaces both the ID
		/// and the state.
		/// </summary>
		public ProspectivePupil(AbstractCollectionReference titles, AbstractCollectionReference genders, AbstractCollectionReference relationships,
			AbstractCollectionReference years, AbstractCollectionReference seasons, AbstractCollectionReference yearGroups,
			AbstractCollectionReference schools, AbstractCollectionReference withdrawalReasons, AbstractCollectionReference reasonsForEnquiry)
		{
			title.ValidValuesDelegate = titles;
			gender.ValidValuesDelegate = genders;
			relationship.ValidValuesDelegate = relationships;
			year.ValidValuesDelegate = years;
			season.ValidValuesDelegate = seasons;
			yearGroup.ValidValuesDelegate = yearGroups;
			currentSchool.ValidValuesDelegate = schools;
			withdrawalReason.ValidValuesDelegate = withdrawalReasons;
			this.reasonsForEnquiry = reasonsForEnquiry;
			surname.Required = true;
			surname.Description = "Surname";
			forename.Required = true;
			forename.Description = "Forename";
			id.Value = IDFactory.GetID();
			m_state = enumEntityState.NEW;
		}

		/// <summary>
		/// Binds every column, then marks the pupil persisted and clears its change flags. A loaded
		/// pupil therefore starts unchanged, and ProspectivePupils.Changed counts it only once it
		/// is edited or deleted.
		/// </summary>
		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "prospective_pupil_id", id);
			SqlBinding.BindAttribute(dataRow, "person_id", personID);
			SqlBinding.BindAttribute(dataRow, "surname", surname);
			SqlBinding.BindAttribute(dataRow, "forename", forename);
			SqlBinding.BindAttribute(dataRow, "dob", dateOfBirth);
			SqlBinding.BindAttribute(dataRow, "gender_id", gender);
			SqlBinding.BindAttribute(dataRow, "title_id", title);
			SqlBinding.BindAttribute(dataRow, "relationship_id", relationship);
			SqlBinding.BindAttribute(dataRow, "admission_year_id", year);
			SqlBinding.BindAttribute(dataRow, "admission_season_id", season);
			SqlBinding.BindAttribute(dataRow, "year_group_id", yearGroup);
			SqlBinding.BindAttribute(dataRow, "current_school_id", currentSchool);
			SqlBinding.BindAttribute(dataRow, "religion_id", religion);
			SqlBinding.BindAttribute(dataRow, "boarder_status_id", boarderStatus);
			SqlBinding.BindAttribute(dataRow, "tier4", tier4);
			SqlBinding.BindAttribute(dataRow, "parental_responsibility", parentalResponsibility, false);
			SqlBinding.BindAttribute(dataRow, "withdrawn", withdrawn, false);
			SqlBinding.BindAttribute(dataRow, "withdrawal_reason_id", withdrawalReason);
			SqlBinding.BindAttribute(dataRow, "application_exists", applicationExists, false);
			m_state = enumEntityState.Persisted;
			ClearChangeFlags();
		}

		/// <summary>Takes the pupil's reasons for the enquiry from the rows (prospective_pupil_id, reason_id) that are this pupil's.</summary>
		public void PopulateReasons(DataTable reasonTable)
		{
			// Cleared first so that calling this again replaces the reasons instead of adding to
			// them.
			reasons.Clear();
			// With no delegate, or a delegate that returns null, the pupil ends up with no
			// reasons.
			AbstractCollection allReasons = reasonsForEnquiry == null ? null : reasonsForEnquiry();
			if (allReasons == null)
			{
				return;
			}
			// Only rows whose prospective_pupil_id equals this pupil's ID count, so Populate must
			// already have set the ID. A DBNull in either column makes Convert.ToInt32 throw.
			// Example: the rows (7, 3), (8, 5) and (7, 9) give pupil 7 the reasons 3 and 9.
			foreach (DataRow row in reasonTable.Rows)
			{
				if (Convert.ToInt32(row["prospective_pupil_id"]) == ID)
				{
					IIDCodeDescriptionEntity reason = allReasons.ItemByID(Convert.ToInt32(row["reason_id"]));
					// A reason ID that the lookup does not hold is skipped silently.
					if (reason != null)
					{
						reasons.Add(reason);
					}
				}
			}
		}

		/// <summary>Marks the pupil for deletion; a pupil added since loading is simply dropped.</summary>
		public override void SetDeleted()
		{
			// NEW becomes NEW_AND_DELETED and any other state becomes Deleted. The pupil stays in
			// its list either way, and ProspectivePupils.Valid skips both deleted states.
			m_state = m_state == enumEntityState.NEW ? enumEntityState.NEW_AND_DELETED : enumEntityState.Deleted;
		}

		public IntegerAttribute IDAttribute { get { return id; } }
		public IntegerAttribute PersonIDAttribute { get { return personID; } }
		public StringAttribute SurnameAttribute { get { return surname; } }
		public StringAttribute ForenameAttribute { get { return forename; } }
		public DateAttribute DateOfBirthAttribute { get { return dateOfBirth; } }
		public EntityAttribute GenderAttribute { get { return gender; } }
		public EntityAttribute TitleAttribute { get { return title; } }
		public EntityAttribute RelationshipAttribute { get { return relationship; } }
		public EntityAttribute YearAttribute { get { return year; } }
		public EntityAttribute SeasonAttribute { get { return season; } }
		public EntityAttribute YearGroupAttribute { get { return yearGroup; } }
		public EntityAttribute CurrentSchoolAttribute { get { return currentSchool; } }
		public EntityAttribute ReligionAttribute { get { return religion; } }
		public EntityAttribute BoarderStatusAttribute { get { return boarderStatus; } }
		public BoolAttribute Tier4Attribute { get { return tier4; } }
		public BoolAttribute ParentalResponsibilityAttribute { get { return parentalResponsibility; } }
		public BoolAttribute WithdrawnAttribute { get { return withdrawn; } }
		public EntityAttribute WithdrawalReasonAttribute { get { return withdrawalReason; } }

		public int ID
		{
			get { return id.Value; }
		}

		public string Code
		{
			// The code is the ID rendered as its database XML parameter string.
			get { return id.ToDatabaseXMLParameter(); }
		}

		public string Description
		{
			// Joins forename and surname and trims the result, so a missing part leaves no stray
			// space. Ann with no surname gives "Ann", Lee with no forename gives "Lee", and both
			// missing give an empty string.
			get { return ((forename.Value ?? string.Empty) + " " + (surname.Value ?? string.Empty)).Trim(); }
			set { }
		}

		public int PersonID
		{
			get { return personID.Value; }
			set { personID.Value = value; }
		}

		public string Surname
		{
			get { return surname.Value; }
			set { surname.Value = value; }
		}

		public string Forename
		{
			get { return forename.Value; }
			set { forename.Value = value; }
		}

		public DateTime DateOfBirth
		{
			get { return dateOfBirth.Value; }
			set { dateOfBirth.Value = value; }
		}

		public bool ParentalResponsibility
		{
			get { return parentalResponsibility.Value; }
			set { parentalResponsibility.Value = value; }
		}

		public bool Withdrawn
		{
			get { return withdrawn.Value; }
			set { withdrawn.Value = value; }
		}

		/// <summary>Whether an application has been made for the pupil.</summary>
		public bool ApplicationExists
		{
			get { return applicationExists.Value; }
		}

		/// <summary>The pupil's role, as communications show it.</summary>
		public string Roletext
		{
			get { return "Prospective Pupil"; }
		}

		/// <summary>The reasons for the enquiry chosen for this pupil.</summary>
		public IList Reasons
		{
			get { return reasons; }
		}

		public UDFValues UDFValues
		{
			get { return udfValues; }
		}

		/// <summary>The pupil as a person (for an application), with names, date of birth, gender and title.</summary>
		public Person ToPerson()
		{
			// Builds a Person keyed by PersonID. The date of birth is copied only when it is set,
			// so an unset date is not pushed through the DateOfBirth setter. Gender and title
			// values are copied as they stand.
			Person person = new Person(PersonID);
			person.Surname = Surname;
			person.Forename = Forename;
			if (!dateOfBirth.IsNull)
			{
				person.DateOfBirth = DateOfBirth;
			}
			person.GenderAttribute.Value = gender.Value;
			person.TitleAttribute.Value = title.Value;
			return person;
		}

		public override void GenerateXml(XmlTextWriter xmlWriter, string elementTag)
		{
			xmlWriter.WriteStartElement(elementTag);
			xmlWriter.WriteAttributeString("prospective_pupil_id", id.ToDatabaseXMLParameter());
			// person_id becomes an empty attribute when its parameter is null, rather than being
			// left out.
			xmlWriter.WriteAttributeString("person_id", personID.ToDatabaseXMLParameter() ?? string.Empty);
			writeAttribute(xmlWriter, "surname", surname);
			writeAttribute(xmlWriter, "forename", forename);
			writeAttribute(xmlWriter, "dob", dateOfBirth);
			writeAttribute(xmlWriter, "gender_id", gender);
			writeAttribute(xmlWriter, "title_id", title);
			writeAttribute(xmlWriter, "relationship_id", relationship);
			writeAttribute(xmlWriter, "admission_year_id", year);
			writeAttribute(xmlWriter, "admission_season_id", season);
			writeAttribute(xmlWriter, "year_group_id", yearGroup);
			writeAttribute(xmlWriter, "current_school_id", currentSchool);
			writeAttribute(xmlWriter, "religion_id", religion);
			writeAttribute(xmlWriter, "boarder_status_id", boarderStatus);
			writeAttribute(xmlWriter, "tier4", tier4);
			writeAttribute(xmlWriter, "parental_responsibility", parentalResponsibility);
			writeAttribute(xmlWriter, "withdrawn", withdrawn);
			writeAttribute(xmlWriter, "withdrawal_reason_id", withdrawalReason);
			// State, like every other attribute, must be written before the Reason child elements
			// start, because XmlWriter attaches attributes to the element that is still open.
			xmlWriter.WriteAttributeString("State", ((int)State).ToString(CultureInfo.InvariantCulture));
			// Each chosen reason becomes a Reason child that carries only its ID.
			foreach (IIDCodeDescriptionEntity reason in reasons)
			{
				xmlWriter.WriteStartElement("Reason");
				xmlWriter.WriteAttributeString("reason_id", reason.ID.ToString(CultureInfo.InvariantCulture));
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}

		public override string ToString()
		{
			return Description;
		}
	}

	/// <summary>
	/// A list of prospective pupils that keeps deleted pupils in place until they are saved;
	/// Changed and Valid each read the pupils' states.
	/// </summary>
	public class ProspectivePupils : AdmissionsEntityCollection
	{
		public int Add(ProspectivePupil pupil)
		{
			return List.Add(pupil);
		}

		public void Remove(ProspectivePupil pupil)
		{
			List.Remove(pupil);
		}

		public ProspectivePupil this[int index]
		{
			get { return (ProspectivePupil)List[index]; }
		}

		/// <summary>Changed when a pupil is added, deleted or edited.</summary>
		public override bool Changed()
		{
			foreach (ProspectivePupil pupil in InnerList)
			{
				// Any pupil whose state is not Persisted counts as a change, so a new pupil, or
				// one marked deleted, makes the list changed even when no attribute was edited.
				if (pupil.Changed() || pupil.State != enumEntityState.Persisted)
				{
					return true;
				}
			}
			return false;
		}

		public override bool Valid()
		{
			foreach (ProspectivePupil pupil in InnerList)
			{
				// Pupils marked Deleted or NEW_AND_DELETED are not validated, so an invalid pupil
				// can be deleted without blocking the enquiry.
				if (pupil.State != enumEntityState.Deleted && pupil.State != enumEntityState.NEW_AND_DELETED && !pupil.Valid())
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>A school a prospective pupil may be at now.</summary>
	/// <remarks>Bound from id, code (the school's number) and description (its name).</remarks>
	public class School : AdmissionsDataLookup
	{
		/// <summary>
		/// All binding is left to the AdmissionsDataLookup base constructor.
		/// </summary>
		public School(DataRow row) : base(row)
		{
		}

		/// <summary>The school as a school history records it.</summary>
		public IIDCodeDescriptionEntity ToSymetroSchool()
		{
			// Returns a new CodeDescriptionEntity that carries the same ID, code and description;
			// the School object itself is not handed out.
			return new CodeDescriptionEntity(ID, Code, Description);
		}
	}

	/// <summary>An enquiry as the enquiry browser lists it.</summary>
	/// <remarks>Bound from enquiry_id, reference, enquiry_date, enquirer_forename, enquirer_surname, agency_name, postcode, pupils and state.</remarks>
	public class EnquirySummary : ExtendedAbstractEntity
	{
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.INVALID);
		private IntegerAttribute reference = new IntegerAttribute(InformationDomainEnum.INVALID);
		private DateAttribute enquiryDate = new DateAttribute(InformationDomainEnum.INVALID);
		private StringAttribute enquirerForename = new StringAttribute(InformationDomainEnum.INVALID);
		private StringAttribute enquirerSurname = new StringAttribute(InformationDomainEnum.INVALID);
		private StringAttribute agencyName = new StringAttribute(InformationDomainEnum.INVALID);
		private StringAttribute postcode = new StringAttribute(InformationDomainEnum.INVALID);
		private StringAttribute pupils = new StringAttribute(InformationDomainEnum.INVALID);
		private StringAttribute state = new StringAttribute(InformationDomainEnum.INVALID);

		public EnquirySummary(DataRow dataRow)
		{
			Populate(dataRow);
		}

		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "enquiry_id", id);
			SqlBinding.BindAttribute(dataRow, "reference", reference);
			SqlBinding.BindAttribute(dataRow, "enquiry_date", enquiryDate);
			SqlBinding.BindAttribute(dataRow, "enquirer_forename", enquirerForename);
			SqlBinding.BindAttribute(dataRow, "enquirer_surname", enquirerSurname);
			SqlBinding.BindAttribute(dataRow, "agency_name", agencyName);
			SqlBinding.BindAttribute(dataRow, "postcode", postcode);
			SqlBinding.BindAttribute(dataRow, "pupils", pupils);
			SqlBinding.BindAttribute(dataRow, "state", state);
			// After binding, the summary is marked persisted and its change flags are cleared,
			// because its values came from stored data.
			SetPersisted();
			ClearChangeFlags();
		}

		public IntegerAttribute IDAttribute { get { return id; } }
		public IntegerAttribute ReferenceAttribute { get { return reference; } }
		public DateAttribute EnquiryDateAttribute { get { return enquiryDate; } }
		public StringAttribute EnquirerForenameAttribute { get { return enquirerForename; } }
		public StringAttribute EnquirerSurnameAttribute { get { return enquirerSurname; } }
		public StringAttribute AgencyNameAttribute { get { return agencyName; } }
		public StringAttribute PostcodeAttribute { get { return postcode; } }
		public StringAttribute PupilsAttribute { get { return pupils; } }
		public StringAttribute StateAttribute { get { return state; } }

		public int ID
		{
			get { return id.Value; }
		}

		public int Reference
		{
			get { return reference.Value; }
		}
	}

	public class EnquirySummaries : AbstractCollectionBase
	{
		public EnquirySummaries()
		{
		}

		/// <summary>Adds a summary for each row.</summary>
		public override void Populate(DataTable dataTable)
		{
			// Rows are appended to whatever the collection already holds; nothing is cleared
			// first, so populating twice lists each enquiry twice.
			foreach (DataRow row in dataTable.Rows)
			{
				Add(new EnquirySummary(row));
			}
		}

		public int Add(EnquirySummary summary)
		{
			return List.Add(summary);
		}

		public EnquirySummary this[int index]
		{
			get { return (EnquirySummary)List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Tells the base collection that its members are EnquirySummary objects.
		/// </summary>
		protected override Type MemberEntityType
		{
			get { return typeof(EnquirySummary); }
		}

		public override InformationDomainEnum InformationDomain
		{
			get { return InformationDomainEnum.None; }
		}
	}

	/// <summary>An agency (that sends enquiries and applicants), as a search lists it.</summary>
	/// <remarks>Bound from agency_id, name, agency_type_id and agency_type.</remarks>
	public class AgencySummary
	{
		/// <summary>
		/// Built with the parameterless constructor, the fields keep their defaults: zero IDs,
		/// empty strings, a null address and empty collections.
		/// </summary>
		private int id;
		private string name = string.Empty;
		private int agencyTypeID;
		private string agencyType = string.Empty;
		private Address address;
		private TelephoneCollection phones = new TelephoneCollection(InformationDomainEnum.Home);
		private EMailCollection emails = new EMailCollection(InformationDomainEnum.Home);

		public AgencySummary()
		{
		}

		public AgencySummary(DataRow row)
		{
			// agency_id is required: a missing column makes the DataRow indexer throw, and a
			// DBNull makes Convert.ToInt32 throw. The other columns are optional.
			id = Convert.ToInt32(row["agency_id"]);
			name = text(row, "name");
			// A missing or DBNull agency_type_id gives 0.
			agencyTypeID = row.Table.Columns.Contains("agency_type_id") && !(row["agency_type_id"] is DBNull) ? Convert.ToInt32(row["agency_type_id"]) : 0;
			agencyType = text(row, "agency_type");
		}

		/// <summary>
		/// Returns the column as a string, or an empty string when the column is absent or DBNull,
		/// so name and agency type are never null.
		/// </summary>
		private static string text(DataRow row, string column)
		{
			return row.Table.Columns.Contains(column) && !(row[column] is DBNull) ? Convert.ToString(row[column]) : string.Empty;
		}

		public int Id
		{
			get { return id; }
		}

		public string Name
		{
			get { return name; }
		}

		public int AgencyTypeID
		{
			get { return agencyTypeID; }
		}

		public string AgencyType
		{
			get { return agencyType; }
		}

		public Address Address
		{
			get { return address; }
		}

		public TelephoneCollection Phones
		{
			get { return phones; }
		}

		public EMailCollection Emails
		{
			get { return emails; }
		}

		/// <summary>Takes the agency's (or agent's) address, telephones and e-mails, where an enquiry shows them.</summary>
		public void PopulateEnquirerForAgency(DataTable addressTable, DataTable telephoneTable, DataTable emailTable)
		{
			// Only the first address row is used, and an empty table leaves the address null.
			// Telephones and e-mails are replaced wholesale by collections built from their
			// tables.
			address = addressTable.Rows.Count > 0 ? new Address(addressTable.Rows[0]) : null;
			phones = new TelephoneCollection(telephoneTable, InformationDomainEnum.Home);
			emails = new EMailCollection(InformationDomainEnum.Home, emailTable);
		}

		public override string ToString()
		{
			return name;
		}
	}

	public class AgencySummaries : CollectionBase
	{
		/// <summary>Adds an agency for each row.</summary>
		public void Populate(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				// Appends one agency per row without clearing, so every row must hold agency_id.
				List.Add(new AgencySummary(row));
			}
		}

		public AgencySummary this[int index]
		{
			get { return (AgencySummary)List[index]; }
		}
	}

	/// <summary>A person of an agency who deals with enquiries and applications.</summary>
	/// <remarks>Bound from agent_id (or person_id), surname, forename and agency_id.</remarks>
	public class AgentSummary : PersonSummary
	{
		/// <summary>
		/// Zero when the row has no agency_id column or its value is DBNull, and also after the
		/// parameterless constructor.
		/// </summary>
		private readonly int agencyID;

		public AgentSummary()
		{
		}

		public AgentSummary(DataRow row) : base(row)
		{
			// When agent_id is present and not DBNull, it replaces whatever ID the base
			// constructor set from the row; otherwise that ID stands.
			if (row.Table.Columns.Contains("agent_id") && !(row["agent_id"] is DBNull))
			{
				ID = Convert.ToInt32(row["agent_id"]);
			}
			agencyID = row.Table.Columns.Contains("agency_id") && !(row["agency_id"] is DBNull) ? Convert.ToInt32(row["agency_id"]) : 0;
		}

		public int AgencyID
		{
			get { return agencyID; }
		}
	}

	/// <summary>The link of an application to an agency (the agency that put the applicant forward).</summary>
	public class AgencyLinkedApplication
	{
		public int AgencyID { get; set; }
		public AgencyStatus Status { get; set; }
	}

	/// <summary>The link of an applicant to an agent of an agency.</summary>
	public class AgentLinkedApplicant
	{
		/// <summary>
		/// The name attributes are fixed objects, and their values are edited through the
		/// attributes themselves.
		/// </summary>
		private readonly StringAttribute applicantForeName = new StringAttribute(InformationDomainEnum.Person);
		private readonly StringAttribute applicantSurName = new StringAttribute(InformationDomainEnum.Person);

		public int AgentiD { get; set; }
		public StringAttribute ApplicantForeName { get { return applicantForeName; } }
		public StringAttribute ApplicantSurName { get { return applicantSurName; } }
		public AgencyStatus Status { get; set; }
		public DateTime StartDate { get; set; }
	}
}
