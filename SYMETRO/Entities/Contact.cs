using System;
using System.Collections;
using System.Data;
using System.Text;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A contact (a parent or carer, or another person to contact about students): their personal
	/// and work details, addresses, telephones and e-mails, the students they are related to, their
	/// documents and user-defined fields, and the relation to the student they are edited for.
	/// </summary>
	public class Contact : Person
	{
		/// <summary>The result tables of a contact's load, in order.</summary>
		public const int TABLE_CONTACT = 0;
		public const int TABLE_ADDRESSES = 1;
		public const int TABLE_COHABITEES = 2;
		public const int TABLE_TELEPHONES = 3;
		public const int TABLE_EMAILS = 4;
		public const int TABLE_RELATIONSHIPS = 5;
		public const int TABLE_DOCUMENTS = 6;
		public const int TABLE_UDF_VALUES = 7;

		protected StringAttribute honours = new StringAttribute(0, 20, InformationDomainEnum.Personal);
		protected BoolAttribute translator = new BoolAttribute(InformationDomainEnum.Personal);
		protected StringAttribute notes = new StringAttribute(0, 2000, InformationDomainEnum.Personal);
		protected BoolAttribute parentalBallot = new BoolAttribute(InformationDomainEnum.Personal);
		protected StringAttribute workPlace = new StringAttribute(0, 100, InformationDomainEnum.Personal);
		protected StringAttribute salutation = new StringAttribute(0, 100, InformationDomainEnum.Personal);
		protected StringAttribute addressee = new StringAttribute(0, 100, InformationDomainEnum.Personal);
		protected EntityAttribute occupation = new EntityAttribute(InformationDomainEnum.Personal, new AbstractCollectionReference(ContactCache.GetOccupations));
		protected StringAttribute jobTitle = new StringAttribute(0, 100, InformationDomainEnum.Personal);
		protected StringAttribute jobNote = new StringAttribute(0, 255, InformationDomainEnum.Personal);
		protected StringAttribute niNumber = new StringAttribute(0, 13, InformationDomainEnum.National_Insurance_Number);
		protected EntityAttribute firstLanguage = new EntityAttribute(InformationDomainEnum.Personal, new AbstractCollectionReference(ContactCache.GetFirstLanguages));
		protected BoolAttribute addressDisclosure = new BoolAttribute(InformationDomainEnum.Personal);
		protected BoolAttribute addressTransfer = new BoolAttribute(InformationDomainEnum.Personal);
		protected ObjectAttribute photo = new ObjectAttribute(InformationDomainEnum.Personal);
		protected IntegerAttribute photoID = new IntegerAttribute(InformationDomainEnum.Personal);

		protected Communication communication = new Communication(InformationDomainEnum.Personal);
		protected PersonAddressCollection contResidencys = new PersonAddressCollection(InformationDomainEnum.PersonAddress);
		protected StudentRelationships relationships = new StudentRelationships();
		protected UDFValues udfValues = new UDFValues();
		protected IContactRelation contactRelation;
		protected StudentContact studentContact;
		protected ValidationErrors errors = new ValidationErrors();
		protected Telephone mainTelephone;

		public Contact()
		{
			// A new contact has no ID until it is saved.
			personID.Value = -1;
		}

		/// <summary>A copy of another contact, as the base of a new one.</summary>
		public Contact(Contact contact) : this()
		{
			Assign(contact);
			honours.Assign(contact.honours);
			translator.Assign(contact.translator);
			notes.Assign(contact.notes);
			parentalBallot.Assign(contact.parentalBallot);
			workPlace.Assign(contact.workPlace);
			salutation.Assign(contact.salutation);
			addressee.Assign(contact.addressee);
			occupation.Assign(contact.occupation);
			jobTitle.Assign(contact.jobTitle);
			jobNote.Assign(contact.jobNote);
			niNumber.Assign(contact.niNumber);
			firstLanguage.Assign(contact.firstLanguage);
			addressDisclosure.Assign(contact.addressDisclosure);
			addressTransfer.Assign(contact.addressTransfer);
			contactRelation = contact.contactRelation;
			studentContact = contact.studentContact;
		}

		#region Loading

		/// <summary>The contact from the tables of its load (see the TABLE_ constants); missing tables leave their part empty.</summary>
		protected override void doPopulate(DataTableCollection tables)
		{
			if (tables.Count <= TABLE_CONTACT || tables[TABLE_CONTACT].Rows.Count == 0)
			{
				return;
			}
			doPopulate(tables[TABLE_CONTACT].Rows[0]);
			if (tables.Count > TABLE_ADDRESSES)
			{
				contResidencys.Load(tables[TABLE_ADDRESSES], tables.Count > TABLE_COHABITEES ? tables[TABLE_COHABITEES] : new DataTable(), PersonType.Contact);
			}
			if (tables.Count > TABLE_EMAILS)
			{
				communication = new Communication(InformationDomainEnum.Personal, tables[TABLE_EMAILS], tables[TABLE_TELEPHONES]);
			}
			else if (tables.Count > TABLE_TELEPHONES)
			{
				communication.Phones.Load(tables[TABLE_TELEPHONES], InformationDomainEnum.Personal);
			}
			if (tables.Count > TABLE_RELATIONSHIPS)
			{
				relationships = new StudentRelationships(tables[TABLE_RELATIONSHIPS]);
			}
			if (tables.Count > TABLE_DOCUMENTS)
			{
				documents.Populate(tables[TABLE_DOCUMENTS]);
			}
			if (tables.Count > TABLE_UDF_VALUES)
			{
				udfValues.Populate(UDFSubEntityType.PERSON_CONTACT_CODE, PersonID, tables[TABLE_UDF_VALUES]);
			}
		}

		protected override void doPopulate(DataRow row)
		{
			base.doPopulate(row);
			SqlBinding.BindAttribute(row, "person_id", personID);
			SqlBinding.BindAttribute(row, "surname", surname);
			SqlBinding.BindAttribute(row, "forename", forename);
			SqlBinding.BindAttribute(row, "midname", middleName);
			SqlBinding.BindAttribute(row, "chosen_forename", chosenName);
			SqlBinding.BindAttribute(row, "legal_surname", legalSurname);
			SqlBinding.BindAttribute(row, "title_id", title);
			SqlBinding.BindAttribute(row, "gender", gender);
			SqlBinding.BindAttribute(row, "aggregate_role", role);
			SqlBinding.BindAttribute(row, "dob", dateOfBirth);
			SqlBinding.BindAttribute(row, "honours", honours);
			SqlBinding.BindAttribute(row, "translator", translator);
			SqlBinding.BindAttribute(row, "notes", notes);
			SqlBinding.BindAttribute(row, "parental_ballot", parentalBallot);
			SqlBinding.BindAttribute(row, "workplace", workPlace);
			SqlBinding.BindAttribute(row, "salutation", salutation);
			SqlBinding.BindAttribute(row, "addressee", addressee);
			SqlBinding.BindAttribute(row, "occupation_lookup_id", occupation);
			SqlBinding.BindAttribute(row, "job_title", jobTitle);
			SqlBinding.BindAttribute(row, "job_note", jobNote);
			SqlBinding.BindAttribute(row, "ni_number", niNumber);
			SqlBinding.BindAttribute(row, "language_id", firstLanguage);
			SqlBinding.BindAttribute(row, "address_disclosure", addressDisclosure);
			SqlBinding.BindAttribute(row, "address_transfer", addressTransfer);
			SqlBinding.BindAttribute(row, "photo", photo);
			SqlBinding.BindAttribute(row, "photo_id", photoID);
			// A contact listed with a student carries the number of their main telephone.
			if (row.Table.Columns.Contains("telephone_number") && !(row["telephone_number"] is DBNull))
			{
				mainTelephone = new Telephone();
				SqlBinding.BindAttribute(row, "telephone_id", mainTelephone.IDAttribute);
				mainTelephone.PersonIDAttribute.Value = personID.Value;
				mainTelephone.NumberAttribute.Value = Convert.ToString(row["telephone_number"]);
				mainTelephone.ClearChangeFlags();
			}
			age.Value = CalcAge();
		}

		#endregion

		#region Attributes

		public StringAttribute HonoursAttribute { get { return honours; } }
		public StringAttribute NotesAttribute { get { return notes; } }
		public StringAttribute WorkPlaceAttribute { get { return workPlace; } }
		public StringAttribute SalutationAttribute { get { return salutation; } }
		public StringAttribute AddresseeAttribute { get { return addressee; } }
		public EntityAttribute OccupationAttribute { get { return occupation; } }
		public StringAttribute JobTitleAttribute { get { return jobTitle; } }
		public StringAttribute JobNoteAttribute { get { return jobNote; } }
		public StringAttribute NINumberAttribute { get { return niNumber; } }
		public EntityAttribute FirstLanguageAttribute { get { return firstLanguage; } }
		public BoolAttribute TranslatorAttribute { get { return translator; } }
		public BoolAttribute ParentalBallotAttribute { get { return parentalBallot; } }
		public BoolAttribute AddressDisclosureAttribute { get { return addressDisclosure; } }
		public BoolAttribute AddressTransferAttribute { get { return addressTransfer; } }
		public ObjectAttribute PhotoAttribute { get { return photo; } }
		public IntegerAttribute PhotoIDAttribute { get { return photoID; } }

		#endregion

		#region Values

		public string Honours
		{
			get { return honours.Value; }
			set { honours.Value = value; }
		}

		public bool Translator
		{
			get { return translator.Value; }
			set { translator.Value = value; }
		}

		public string Notes
		{
			get { return notes.Value; }
			set { notes.Value = value; }
		}

		public bool ParentalBallot
		{
			get { return parentalBallot.Value; }
			set { parentalBallot.Value = value; }
		}

		public string WorkPlace
		{
			get { return workPlace.Value; }
			set { workPlace.Value = value; }
		}

		public string Salutation
		{
			get { return salutation.Value; }
			set { salutation.Value = value; }
		}

		public string Addressee
		{
			get { return addressee.Value; }
			set { addressee.Value = value; }
		}

		public Occupation Occupation
		{
			get { return occupation.Value as Occupation; }
			set { occupation.Value = value; }
		}

		public string JobTitle
		{
			get { return jobTitle.Value; }
			set { jobTitle.Value = value; }
		}

		public string JobNote
		{
			get { return jobNote.Value; }
			set { jobNote.Value = value; }
		}

		public string NINumber
		{
			get { return niNumber.Value; }
			set { niNumber.Value = value; }
		}

		public IIDCodeDescriptionEntity FirstLanguage
		{
			get { return firstLanguage.Value; }
			set { firstLanguage.Value = value; }
		}

		public bool AddressDisclosure
		{
			get { return addressDisclosure.Value; }
			set { addressDisclosure.Value = value; }
		}

		public bool AddressTransfer
		{
			get { return addressTransfer.Value; }
			set { addressTransfer.Value = value; }
		}

		/// <summary>The photo's bytes, or null.</summary>
		public object Photo
		{
			get { return photo.Value; }
			set { photo.Value = value; }
		}

		/// <summary>The contact's own ID is settable once the save has given it one.</summary>
		public new int ID
		{
			get { return PersonID; }
			set { personID.Value = value; }
		}

		public TelephoneCollection Phones
		{
			get { return communication.Phones; }
		}

		/// <summary>The contact's main telephone: the one given, else the main one of their telephones; null when none.</summary>
		public Telephone MainTelephone
		{
			get { return mainTelephone ?? Phones.GetMainPhone(); }
			set { mainTelephone = value; }
		}

		public EMailCollection Emails
		{
			get { return communication.Emails; }
		}

		public Communication Communication
		{
			get { return communication; }
		}

		public PersonAddressCollection ContResidencys
		{
			get { return contResidencys; }
		}

		/// <summary>The students the contact is related to.</summary>
		public StudentRelationships Relationships
		{
			get { return relationships; }
		}

		public StudentRelationships RelationshipsAttribute
		{
			get { return relationships; }
		}

		public UDFValues UDFValues
		{
			get { return udfValues; }
		}

		/// <summary>The relation to the student (or application) the contact is edited for.</summary>
		public IContactRelation ContactRelation
		{
			get { return contactRelation; }
			set { contactRelation = value; }
		}

		/// <summary>The contact's relation to a student as the student's record holds it; it becomes the contact relation.</summary>
		public StudentContact StudentContact
		{
			get { return studentContact; }
			set
			{
				studentContact = value;
				contactRelation = value;
			}
		}

		/// <summary>What was wrong with the contact when last checked or saved.</summary>
		public ValidationErrors Errors
		{
			get { return errors; }
			set { errors = value; }
		}

		#endregion

		#region Checks and changes

		/// <summary>
		/// What is wrong with the contact: its own values, telephones, e-mails, addresses and
		/// relationships.
		/// </summary>
		public ValidationErrors Validate()
		{
			ValidationErrors found = new ValidationErrors();
			AbstractAttribute.Valid(this, found);
			found.Add(Phones.Validate());
			found.Add(Emails.Validate());
			found.Add(contResidencys.Validate());
			foreach (StudentRelationship relationship in relationships.Value)
			{
				StudentRelationshipExt extended = relationship as StudentRelationshipExt;
				if (extended != null && extended.Status != StudentRelationshipStatus.Deleted && !extended.Valid())
				{
					found.Add(extended.ValidationErrors);
				}
			}
			return found;
		}

		public override bool Valid()
		{
			errors = Validate();
			return errors.Count == 0;
		}

		public override bool Changed()
		{
			return base.Changed()
				|| communication.Changed()
				|| relationships.Changed()
				|| documents.Changed()
				|| udfValues.Changed()
				|| contResidencys.State != AddressState.Unchanged;
		}

		public override void ClearChangeFlags()
		{
			base.ClearChangeFlags();
			communication.ClearChangeFlags();
			relationships.ClearChangeFlag();
			documents.ClearChangeFlags();
			udfValues.ClearChangeFlag();
		}

		public override void UndoChanges()
		{
			base.UndoChanges();
			Phones.UndoChanges();
			Emails.UndoChanges();
			relationships.UndoChanges();
			documents.UndoChanges();
			udfValues.UndoChanges();
		}

		#endregion
	}

	/// <summary>
	/// A student's contact as the learning platform holds them, known there by its reference.
	/// </summary>
	public class PXStudentContactPersonal : Contact
	{
		private StringAttribute refId = new StringAttribute(0, 36, InformationDomainEnum.Personal);

		/// <summary>The contact's reference (a GUID) on the learning platform.</summary>
		public string RefId
		{
			get { return refId.Value; }
			set { refId.Value = value; }
		}

		public StringAttribute RefIdAttribute
		{
			get { return refId; }
		}

		protected override void doPopulate(DataRow row)
		{
			base.doPopulate(row);
			SqlBinding.BindAttribute(row, "sif_ref_id", refId);
		}
	}

	/// <summary>
	/// A contact as lists show them: name and the address, town and postcode of the home address.
	/// </summary>
	public class ContactSummary : PersonSummary
	{
		protected StringAttribute town = new StringAttribute(0, 60, InformationDomainEnum.Personal);
		protected StringAttribute postcode = new StringAttribute(0, 10, InformationDomainEnum.Personal);
		protected StringAttribute address = new StringAttribute(0, 255, InformationDomainEnum.Personal);

		public ContactSummary()
		{
		}

		public ContactSummary(DataRow row) : base(row)
		{
		}

		protected override void doPopulate(DataRow row)
		{
			base.doPopulate(row);
			SqlBinding.BindAttribute(row, "contact_id", personID);
			SqlBinding.BindAttribute(row, "town", town);
			SqlBinding.BindAttribute(row, "postcode", postcode);
			SqlBinding.BindAttribute(row, "address", address);
		}

		public StringAttribute TownAttribute { get { return town; } }
		public StringAttribute PostcodeAttribute { get { return postcode; } }
		public StringAttribute AddressAttribute { get { return address; } }

		public string Town
		{
			get { return town.Value; }
		}

		public string Postcode
		{
			get { return postcode.Value; }
		}
	}

	/// <summary>
	/// Contacts found by a browse.
	/// </summary>
	public class ContactSummarys : ArrayList
	{
		public ContactSummarys()
		{
		}

		public ContactSummarys(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new ContactSummary(row));
			}
		}

		public new ContactSummary this[int index]
		{
			get { return (ContactSummary)base[index]; }
		}
	}

	/// <summary>
	/// A person (student or contact) with how letters to them are addressed: the salutation
	/// ("Dear Mr Smith") and the addressee ("Mr J Smith"), which can be generated in bulk.
	/// </summary>
	public interface IExtendedSummary
	{
		int ID { get; }
		StringAttribute SalutationAttribute { get; }
		StringAttribute AddresseeAttribute { get; }
		bool Changed();
		void ClearChangeFlags();
	}

	/// <summary>
	/// A contact with their salutation and addressee.
	/// </summary>
	public class ContactExtendedSummary : ContactSummary, IExtendedSummary
	{
		private StringAttribute salutation = new StringAttribute(0, 100, InformationDomainEnum.Personal);
		private StringAttribute addressee = new StringAttribute(0, 100, InformationDomainEnum.Personal);

		public ContactExtendedSummary(DataRow row) : base(row)
		{
		}

		protected override void doPopulate(DataRow row)
		{
			base.doPopulate(row);
			SqlBinding.BindAttribute(row, "salutation", salutation);
			SqlBinding.BindAttribute(row, "addressee", addressee);
		}

		public StringAttribute SalutationAttribute { get { return salutation; } }
		public StringAttribute AddresseeAttribute { get { return addressee; } }

		public string Salutation
		{
			get { return salutation.Value; }
			set { salutation.Value = value; }
		}

		public string Addressee
		{
			get { return addressee.Value; }
			set { addressee.Value = value; }
		}
	}

	/// <summary>
	/// People whose salutation and addressee are edited or generated together. The generate XML
	/// names every person; the save XML holds those whose salutation or addressee changed.
	/// </summary>
	public abstract class ExtendedSummarys : ArrayList
	{
		/// <summary>Adds the people not already held.</summary>
		public void AppendSummarys(ExtendedSummarys summarys)
		{
			foreach (IExtendedSummary summary in summarys)
			{
				if (find(summary.ID) == null)
				{
					Add(summary);
				}
			}
		}

		private IExtendedSummary find(int id)
		{
			foreach (IExtendedSummary summary in this)
			{
				if (summary.ID == id)
				{
					return summary;
				}
			}
			return null;
		}

		/// <summary>Every person, for the generate procedure.</summary>
		public string GetGenerateXMLContent()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (IExtendedSummary summary in this)
			{
				parameter.AppendData(summary.ID);
			}
			return parameter.XMLContent("person_id");
		}

		/// <summary>The people whose salutation or addressee changed, with both values.</summary>
		public string GetSaveXMLContent()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (IExtendedSummary summary in this)
			{
				if (summary.SalutationAttribute.Changed() || summary.AddresseeAttribute.Changed())
				{
					parameter.AppendData(summary.ID, summary.SalutationAttribute, summary.AddresseeAttribute);
				}
			}
			return parameter.XMLContent("person_id", "salutation", "addressee");
		}

		/// <summary>
		/// Takes the generated salutation and addressee of each person from the rows
		/// (person_id, salutation, addressee); they count as changes until saved.
		/// </summary>
		public void UpdateSummarysWithGeneratedInformation(DataTable generated)
		{
			foreach (DataRow row in generated.Rows)
			{
				IExtendedSummary summary = find(Convert.ToInt32(row["person_id"]));
				if (summary != null)
				{
					SqlBinding.BindAttribute(row, "salutation", summary.SalutationAttribute);
					SqlBinding.BindAttribute(row, "addressee", summary.AddresseeAttribute);
				}
			}
		}

		public void ClearChangeFlags()
		{
			foreach (IExtendedSummary summary in this)
			{
				summary.ClearChangeFlags();
			}
		}
	}

	/// <summary>
	/// Contacts whose salutation and addressee are edited or generated together.
	/// </summary>
	public class ContactExtendedSummarys : ExtendedSummarys
	{
		public int Add(ContactExtendedSummary summary)
		{
			return base.Add(summary);
		}
	}

	/// <summary>
	/// The lookups of contacts (occupations and first languages), loaded once.
	/// </summary>
	public static class ContactCache
	{
		private static bool initialised;
		private static Occupations occupations;
		private static ContactHomeLanguages firstLanguages;

		/// <summary>Tables of the contact lookups: occupations, then first languages.</summary>
		public const int TABLE_OCCUPATIONS = 0;
		public const int TABLE_FIRST_LANGUAGES = 1;

		public static bool Initialised
		{
			get { return initialised; }
		}

		public static Occupations Occupations
		{
			get { return occupations; }
		}

		public static ContactHomeLanguages FirstLanguages
		{
			get { return firstLanguages; }
		}

		public static AbstractCollection GetOccupations()
		{
			return occupations;
		}

		public static AbstractCollection GetFirstLanguages()
		{
			return firstLanguages;
		}

		public static void Populate(DataSet data)
		{
			occupations = new Occupations(data.Tables.Count > TABLE_OCCUPATIONS ? data.Tables[TABLE_OCCUPATIONS] : new DataTable());
			firstLanguages = new ContactHomeLanguages(data.Tables.Count > TABLE_FIRST_LANGUAGES ? data.Tables[TABLE_FIRST_LANGUAGES] : new DataTable());
			initialised = true;
		}
	}
}
