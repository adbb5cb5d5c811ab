/*
 * Reads application rows into entities whose columns are kept as attributes, so that later edits
 * can be told apart from the values loaded. An Application comes from a row through Populate,
 * which binds each column, marks it persisted and clears the change flags; it can also be built
 * for a Person, which copies the person's names and date of birth and marks it new.
 * ApplicationCollection builds one Application per row of a search result, attaching four lookup
 * references before binding, and writes only the changed ones as XML. ApplicationStatusChange and
 * its collection follow the same pattern for the accept and admit routines: the collection holds
 * four lookup references and hands them to each change it builds.
 */
using System;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities.Admissions
{
	/// <summary>
	/// An application for a place, as the browsers and routines list it: the applicant, the
	/// intake and admission group applied for, and the application's status.
	/// </summary>
	/// <remarks>
	/// Bound from the columns application_id, application_reference, person_id, surname,
	/// forename, legal_surname, dob, intake_group_id, admission_group_id, year_group_id and
	/// application_status_id.
	/// </remarks>
	public class Application : AdmissionsEntity, IIDCodeDescriptionEntity
	{
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.Application);
		private StringAttribute applicationReference = new StringAttribute(InformationDomainEnum.Application);
		private IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.Application);
		private StringAttribute surname = new StringAttribute(InformationDomainEnum.Application);
		private StringAttribute forename = new StringAttribute(InformationDomainEnum.Application);
		private StringAttribute legalSurname = new StringAttribute(InformationDomainEnum.Application);
		private DateAttribute dateOfBirth = new DateAttribute(InformationDomainEnum.Application);
		/// <summary>
		/// The group and status attributes hold entities; the typed properties below read them with
		/// an as cast.
		/// </summary>
		private EntityAttribute appliedIntakeGroup = new EntityAttribute(InformationDomainEnum.Application);
		private EntityAttribute appliedAdmissionGroup = new EntityAttribute(InformationDomainEnum.Application);
		private EntityAttribute yearGroup = new EntityAttribute(InformationDomainEnum.Application);
		private EntityAttribute status = new EntityAttribute(InformationDomainEnum.Application);
		/// <summary>
		/// Set only by the Person constructor, and it stays null for an application read from a
		/// row.
		/// </summary>
		private Person applicant;

		public Application()
		{
		}

		/// <summary>An application for a person, not yet saved.</summary>
		public Application(Person person)
		{
			// The person is stored even when null; the copied fields are then left unset, but the
			// application is still marked new.
			applicant = person;
			if (person != null)
			{
				personID.Value = person.PersonID;
				surname.Value = person.Surname;
				forename.Value = person.Forename;
				legalSurname.Value = person.LegalSurname;
				// The date is copied only when the person's attribute holds one, so dateOfBirth is
				// left unset when the person has no date of birth.
				if (!person.DateOfBirthAttribute.IsNull)
				{
					dateOfBirth.Value = person.DateOfBirth;
				}
			}
			// Only this constructor marks the application new; the parameterless one leaves the
			// state as the base class sets it.
			SetNew();
		}

		public Application(DataRow row)
		{
			// Populate is virtual, so a subclass override runs here, before that subclass's own
			// constructor body.
			Populate(row);
		}

		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "application_id", id);
			SqlBinding.BindAttribute(dataRow, "application_reference", applicationReference);
			SqlBinding.BindAttribute(dataRow, "person_id", personID);
			SqlBinding.BindAttribute(dataRow, "surname", surname);
			SqlBinding.BindAttribute(dataRow, "forename", forename);
			SqlBinding.BindAttribute(dataRow, "legal_surname", legalSurname);
			SqlBinding.BindAttribute(dataRow, "dob", dateOfBirth);
			SqlBinding.BindAttribute(dataRow, "intake_group_id", appliedIntakeGroup);
			SqlBinding.BindAttribute(dataRow, "admission_group_id", appliedAdmissionGroup);
			SqlBinding.BindAttribute(dataRow, "year_group_id", yearGroup);
			SqlBinding.BindAttribute(dataRow, "application_status_id", status);
			// Marking the entity persisted and clearing the flags after binding keeps the values
			// just read from counting as edits, so Changed() reports only later changes, which is
			// what ApplicationCollection.GenerateXml filters on.
			SetPersisted();
			ClearChangeFlags();
		}

		public IntegerAttribute IDAttribute { get { return id; } }
		public StringAttribute ApplicationReferenceAttribute { get { return applicationReference; } }
		public IntegerAttribute PersonIDAttribute { get { return personID; } }
		public StringAttribute SurnameAttribute { get { return surname; } }
		public StringAttribute ForenameAttribute { get { return forename; } }
		public StringAttribute LegalSurnameAttribute { get { return legalSurname; } }
		public DateAttribute DateOfBirthAttribute { get { return dateOfBirth; } }
		public EntityAttribute AppliedIntakeGroupAttribute { get { return appliedIntakeGroup; } }
		public EntityAttribute AppliedAdmissionGroupAttribute { get { return appliedAdmissionGroup; } }
		public EntityAttribute YearGroupAttribute { get { return yearGroup; } }
		public EntityAttribute StatusAttribute { get { return status; } }

		public int ID
		{
			get { return id.Value; }
			set { id.Value = value; }
		}

		public string Code
		{
			get { return applicationReference.Value; }
		}

		/// <summary>"Surname, Forename".</summary>
		public string Description
		{
			// Null names read as empty: a surname A with no forename gives "A, ", and both missing
			// give ", ".
			get { return (surname.Value ?? string.Empty) + ", " + (forename.Value ?? string.Empty); }
			// Assigning Description has no effect; the text is always rebuilt from the surname and
			// forename.
			set { }
		}

		public int PersonID
		{
			get { return personID.Value; }
		}

		public string Surname
		{
			get { return surname.Value; }
		}

		public string Forename
		{
			get { return forename.Value; }
		}

		/// <summary>The applicant when the application was made for a person; null for a listed application.</summary>
		public Person Applicant
		{
			get { return applicant; }
		}

		public IntakeGroup AppliedIntakeGroup
		{
			// The as cast gives null both when nothing is held and when the value is an entity of
			// another type.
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

		public override string ToString()
		{
			return Description;
		}
	}

	/// <summary>Applications found by a search, with their lookups supplied by delegates.</summary>
	public class ApplicationCollection : AdmissionsLookupCollection
	{
		public ApplicationCollection(AbstractCollectionReference admissionYears, AbstractCollectionReference admissionSeasons, AbstractCollectionReference yearGroups, AbstractCollectionReference admissionPolicies, AbstractCollectionReference intakeGroups, AbstractCollectionReference admissionGroups, AbstractCollectionReference applicationStatuses, DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Application application = new Application();
				// The delegates are attached before Populate, so they are already in place when
				// the row's IDs are bound to these entity attributes.
				application.YearGroupAttribute.ValidValuesDelegate = yearGroups;
				application.AppliedIntakeGroupAttribute.ValidValuesDelegate = intakeGroups;
				application.AppliedAdmissionGroupAttribute.ValidValuesDelegate = admissionGroups;
				application.StatusAttribute.ValidValuesDelegate = applicationStatuses;
				application.Populate(row);
				Add(application);
			}
		}

		public Application this[int index]
		{
			get { return (Application)Item(index); }
		}

		/// <summary>The changed applications, each as &lt;Application IDAttribute AppliedAdmissionGroupAttribute .../&gt; inside &lt;Applications&gt;.</summary>
		public override void GenerateXml(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("Applications");
			foreach (Application application in InnerList)
			{
				// Only applications whose Changed() is true are written, so with no changes the
				// result is an empty Applications element.
				if (application.Changed())
				{
					// Each application writes itself under the element name Application, through
					// the entity's own GenerateXml.
					application.GenerateXml(xmlWriter, "Application");
				}
			}
			xmlWriter.WriteEndElement();
		}
	}

	/// <summary>
	/// An application of an intake as the accept and admit routines change its status: the
	/// new status and, for a withdrawal, the reason and the school the applicant goes to.
	/// </summary>
	/// <remarks>
	/// Bound from application_id, person_id, surname, forename, dob, application_status_id,
	/// withdrawal_reason_id, enrolment_status_id, destination_school_id and date_of_admission.
	/// </remarks>
	public class ApplicationStatusChange : AdmissionsEntity
	{
		private IntegerAttribute applicationID = new IntegerAttribute(InformationDomainEnum.Application);
		private IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.Application);
		private StringAttribute surname = new StringAttribute(InformationDomainEnum.Application);
		private StringAttribute forename = new StringAttribute(InformationDomainEnum.Application);
		private DateAttribute dateOfBirth = new DateAttribute(InformationDomainEnum.Application);
		private EntityAttribute applicationStatus = new EntityAttribute(InformationDomainEnum.Application);
		private EntityAttribute withdrawalReason = new EntityAttribute(InformationDomainEnum.Application);
		private EntityAttribute enrolmentStatus = new EntityAttribute(InformationDomainEnum.Application);
		private EntityAttribute destinationSchool = new EntityAttribute(InformationDomainEnum.Application);
		private DateAttribute dateOfAdmission = new DateAttribute(InformationDomainEnum.Application);

		public ApplicationStatusChange(AbstractCollectionReference applicationStatuses, AbstractCollectionReference withdrawalReasons, AbstractCollectionReference enrolmentStatuses, AbstractCollectionReference destinationSchools)
		{
			// The lookups are attached here rather than in Populate, so every change has them
			// before any row is bound.
			applicationStatus.ValidValuesDelegate = applicationStatuses;
			withdrawalReason.ValidValuesDelegate = withdrawalReasons;
			enrolmentStatus.ValidValuesDelegate = enrolmentStatuses;
			destinationSchool.ValidValuesDelegate = destinationSchools;
			// Only the application status is required; the withdrawal reason, enrolment status,
			// destination school and date of admission may stay empty.
			applicationStatus.Required = true;
			applicationStatus.Description = "Application status";
		}

		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "application_id", applicationID);
			SqlBinding.BindAttribute(dataRow, "person_id", personID);
			SqlBinding.BindAttribute(dataRow, "surname", surname);
			SqlBinding.BindAttribute(dataRow, "forename", forename);
			SqlBinding.BindAttribute(dataRow, "dob", dateOfBirth);
			SqlBinding.BindAttribute(dataRow, "application_status_id", applicationStatus);
			SqlBinding.BindAttribute(dataRow, "withdrawal_reason_id", withdrawalReason);
			SqlBinding.BindAttribute(dataRow, "enrolment_status_id", enrolmentStatus);
			SqlBinding.BindAttribute(dataRow, "destination_school_id", destinationSchool);
			SqlBinding.BindAttribute(dataRow, "date_of_admission", dateOfAdmission);
			// As in Application, these two calls come after the binding, so the loaded values are
			// the baseline and only later edits count as changes.
			SetPersisted();
			ClearChangeFlags();
		}

		public IntegerAttribute ApplicationIDAttribute { get { return applicationID; } }
		public IntegerAttribute PersonIDAttribute { get { return personID; } }
		public StringAttribute SurnameAttribute { get { return surname; } }
		public StringAttribute ForenameAttribute { get { return forename; } }
		public DateAttribute DateOfBirthAttribute { get { return dateOfBirth; } }
		public EntityAttribute ApplicationStatusAttribute { get { return applicationStatus; } }
		public EntityAttribute WithdrawalReasonAttribute { get { return withdrawalReason; } }
		public EntityAttribute EnrolmentStatusAttribute { get { return enrolmentStatus; } }
		public EntityAttribute DestinationSchoolAttribute { get { return destinationSchool; } }
		public DateAttribute DateOfAdmissionAttribute { get { return dateOfAdmission; } }

		public int ApplicationID
		{
			get { return applicationID.Value; }
		}

		public ApplicationStatus ApplicationStatus
		{
			get { return applicationStatus.Value as ApplicationStatus; }
			set { applicationStatus.Value = value; }
		}
	}

	public class ApplicationStatusChangeCollection : AdmissionsEntityCollection
	{
		/// <summary>
		/// Kept so that Populate can hand the same four lookups to every change it builds.
		/// </summary>
		private AbstractCollectionReference applicationStatuses;
		private AbstractCollectionReference withdrawalReasons;
		private AbstractCollectionReference enrolmentStatuses;
		private AbstractCollectionReference destinationSchools;

		public ApplicationStatusChangeCollection(AbstractCollectionReference applicationStatuses, AbstractCollectionReference withdrawalReasons, AbstractCollectionReference enrolmentStatuses, AbstractCollectionReference destinationSchools)
		{
			this.applicationStatuses = applicationStatuses;
			this.withdrawalReasons = withdrawalReasons;
			this.enrolmentStatuses = enrolmentStatuses;
			this.destinationSchools = destinationSchools;
		}

		/// <summary>Adds a status change for each application row.</summary>
		public void Populate(DataTable table)
		{
			// Rows are appended to the list without clearing it first, so calling Populate twice
			// with the same table holds each application twice.
			foreach (DataRow row in table.Rows)
			{
				// A fresh change object is built per row, and each one shares the collection's
				// lookup references.
				ApplicationStatusChange change = new ApplicationStatusChange(applicationStatuses, withdrawalReasons, enrolmentStatuses, destinationSchools);
				change.Populate(row);
				List.Add(change);
			}
		}

		public ApplicationStatusChange this[int index]
		{
			// The cast throws an InvalidCastException if an item of another type was added to the
			// list through the base collection.
			get { return (ApplicationStatusChange)List[index]; }
		}
	}
}
