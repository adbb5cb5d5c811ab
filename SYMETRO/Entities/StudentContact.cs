/*
 * Models a student's contacts and, the other way round, a contact's relationships to students.
 * Each list constructor builds one item per DataRow and then clears change flags, so freshly
 * loaded data counts as the baseline. Edits go through attribute-backed properties, and callers
 * mark additions and deletions through each item's public Status field. GetSaveXMLContent promotes
 * edited but unmarked items, then writes one row per pending item; each row's values must stay in
 * the same order as the matching GetSaveXMLColumnNames. After a save, ClearChangeFlag on the list
 * resets every item's flags and status.
 */
using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A contact's relation to the student (or application) it is edited for: who the contact is,
	/// how they are related, and what they receive.
	/// </summary>
	public interface IContactRelation
	{
		Contact ContactPerson { get; }

		/// <summary>The student the contact is related to.</summary>
		int StudentId { get; }

		/// <summary>What the relation is held against: the student, or the application.</summary>
		IntegerAttribute ContextIdAttribute { get; }
		int ContextId { get; }

		EntityAttribute RelationTypeAttribute { get; }
		RelationType RelationType { get; }
		IntegerAttribute PriorityAttribute { get; }
		int Priority { get; }
		BoolAttribute ParentalResponsibilityAttribute { get; }
		bool ParentalResponsibility { get; }
		BoolAttribute CorrespondenceAttribute { get; }
		bool Correspondence { get; }
		BoolAttribute PupilReportAttribute { get; }
		bool PupilReport { get; }
		BoolAttribute LegalOrderAttribute { get; }
		bool LegalOrder { get; }
		BoolAttribute CopyBillsAttribute { get; }
		bool CopyBills { get; }
		BoolAttribute EmailBillsAttribute { get; }
		bool EmailBills { get; }
		BoolAttribute BillPayerAttribute { get; }
		/// <summary>
		/// BillPayer is the only value this interface lets a caller set; every other member is
		/// read-only through it.
		/// </summary>
		bool BillPayer { get; set; }
		BoolAttribute ElectronicCommunicationAttribute { get; }
		EntityAttribute ContactPrioritySourceAttribute { get; }

		void UndoChanges();
	}

	/// <summary>Where a student's contact stands against the database.</summary>
	public enum StudentContactStatus { Clean, New, Modified, Destroyed }

	/// <summary>
	/// A contact of a student as the student's record holds it: the contact person and how they are
	/// related to the student.
	/// </summary>
	public class StudentContact : IContactRelation
	{
		private IntegerAttribute studentID = new IntegerAttribute(InformationDomainEnum.StudentPersonal);
		private Contact contactPerson = new Contact();
		private EntityAttribute relationType = new EntityAttribute(InformationDomainEnum.StudentPersonal, new AbstractCollectionReference(LookupCache.GetRelationTypes));
		private IntegerAttribute priority = new IntegerAttribute(InformationDomainEnum.StudentPersonal);
		private BoolAttribute parentalResponsibility = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		private BoolAttribute correspondence = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		private BoolAttribute pupilReport = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		private BoolAttribute legalOrder = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		private BoolAttribute copyBills = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		private BoolAttribute emailBills = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		private BoolAttribute billPayer = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		private BoolAttribute electronicCommunication = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		private EntityAttribute contactPrioritySource = new EntityAttribute(InformationDomainEnum.StudentPersonal, new AbstractCollectionReference(LookupCache.GetContactPrioritySources));

		/// <summary>
		/// The list code below moves this only from Clean to Modified when saving, and back to
		/// Clean in ClearChangeFlag; any other value is left for the caller to set.
		/// </summary>
		public StudentContactStatus Status = StudentContactStatus.Clean;

		public StudentContact()
		{
		}

		/// <summary>
		/// Unlike the row constructor, this does not call ClearChangeFlags after setting the
		/// student id.
		/// </summary>
		public StudentContact(int studentId)
		{
			studentID.Value = studentId;
		}

		/// <summary>A contact of the student from a row: the student's and the contact's details.</summary>
		public StudentContact(DataRow row)
		{
			// The same row carries both the relation columns and the contact's own columns, which
			// Contact.Populate reads.
			SqlBinding.BindAttribute(row, "student_id", studentID);
			contactPerson = new Contact();
			contactPerson.Populate(row);
			SqlBinding.BindAttribute(row, "relation_type_id", relationType);
			SqlBinding.BindAttribute(row, "priority", priority);
			SqlBinding.BindAttribute(row, "parental_responsibility", parentalResponsibility);
			SqlBinding.BindAttribute(row, "correspondence", correspondence);
			SqlBinding.BindAttribute(row, "pupil_report", pupilReport);
			SqlBinding.BindAttribute(row, "legal_order", legalOrder);
			SqlBinding.BindAttribute(row, "copy_bills", copyBills);
			SqlBinding.BindAttribute(row, "email_bills", emailBills);
			SqlBinding.BindAttribute(row, "bill_payer", billPayer);
			SqlBinding.BindAttribute(row, "electronic_communication", electronicCommunication);
			SqlBinding.BindAttribute(row, "contact_priority_source_id", contactPrioritySource);
			// Cleared last, after every binding, so the loaded values form the baseline and a
			// freshly read contact counts as unchanged for StudentContacts.isChanged and
			// GetSaveXMLContent.
			ClearChangeFlags();
		}

		public Contact ContactPerson
		{
			get { return contactPerson; }
			set { contactPerson = value; }
		}

		public IntegerAttribute StudentIDAttribute { get { return studentID; } }
		/// <summary>
		/// Returns the same attribute instance as StudentIDAttribute, because for this class the
		/// relation is always held against the student.
		/// </summary>
		public IntegerAttribute ContextIdAttribute { get { return studentID; } }
		public EntityAttribute RelationTypeAttribute { get { return relationType; } }
		public IntegerAttribute PriorityAttribute { get { return priority; } }
		public BoolAttribute ParentalResponsibilityAttribute { get { return parentalResponsibility; } }
		public BoolAttribute CorrespondenceAttribute { get { return correspondence; } }
		public BoolAttribute PupilReportAttribute { get { return pupilReport; } }
		public BoolAttribute LegalOrderAttribute { get { return legalOrder; } }
		public BoolAttribute CopyBillsAttribute { get { return copyBills; } }
		public BoolAttribute EmailBillsAttribute { get { return emailBills; } }
		public BoolAttribute BillPayerAttribute { get { return billPayer; } }
		public BoolAttribute ElectronicCommunicationAttribute { get { return electronicCommunication; } }
		public EntityAttribute ContactPrioritySourceAttribute { get { return contactPrioritySource; } }

		public int StudentId
		{
			get { return studentID.Value; }
			set { studentID.Value = value; }
		}

		public int ContextId
		{
			get { return studentID.Value; }
		}

		public RelationType RelationType
		{
			// The `as` cast gives null when the attribute holds nothing or holds something other
			// than a RelationType.
			get { return relationType.Value as RelationType; }
			set { relationType.Value = value; }
		}

		public int Priority
		{
			get { return priority.Value; }
			set { priority.Value = value; }
		}

		public bool ParentalResponsibility
		{
			get { return parentalResponsibility.Value; }
			set { parentalResponsibility.Value = value; }
		}

		public bool Correspondence
		{
			get { return correspondence.Value; }
			set { correspondence.Value = value; }
		}

		public bool PupilReport
		{
			get { return pupilReport.Value; }
			set { pupilReport.Value = value; }
		}

		public bool LegalOrder
		{
			get { return legalOrder.Value; }
			set { legalOrder.Value = value; }
		}

		public bool CopyBills
		{
			get { return copyBills.Value; }
			set { copyBills.Value = value; }
		}

		public bool EmailBills
		{
			get { return emailBills.Value; }
			set { emailBills.Value = value; }
		}

		public bool BillPayer
		{
			get { return billPayer.Value; }
			set { billPayer.Value = value; }
		}

		/// <summary>
		/// Covers the attributes only; Status is separate, which is why StudentContacts checks
		/// both.
		/// </summary>
		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// Restores attribute values only; Status keeps whatever it was set to.
		/// </summary>
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}

		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}

		/// <summary>Takes the contact person and every value of the relation from another contact.</summary>
		public void Assign(StudentContact source)
		{
			// Attributes are copied with their own Assign, but Status is not copied at all.
			studentID.Assign(source.studentID);
			// The contact person is copied as the field itself, not through Assign like the
			// attributes.
			contactPerson = source.contactPerson;
			relationType.Assign(source.relationType);
			priority.Assign(source.priority);
			parentalResponsibility.Assign(source.parentalResponsibility);
			correspondence.Assign(source.correspondence);
			pupilReport.Assign(source.pupilReport);
			legalOrder.Assign(source.legalOrder);
			copyBills.Assign(source.copyBills);
			emailBills.Assign(source.emailBills);
			billPayer.Assign(source.billPayer);
			electronicCommunication.Assign(source.electronicCommunication);
			contactPrioritySource.Assign(source.contactPrioritySource);
		}

		/// <summary>The columns of GenerateStudentContactXML's rows.</summary>
		public static string[] GetSaveXMLColumnNames()
		{
			// Must stay in step with the argument order in GenerateStudentContactXML: 13 columns
			// matching 13 values, with status last.
			return new string[] { "student_id", "contact_id", "relation_type_id", "priority", "parental_responsibility", "correspondence", "pupil_report", "legal_order", "copy_bills", "email_bills", "electronic_communication", "contact_priority_source_id", "status" };
		}

		/// <summary>Adds the contact's row to the save XML; the status goes as its number.</summary>
		public void GenerateStudentContactXML(DatabaseXMLParameter parameter)
		{
			// contact_id comes from the contact person's PersonIDAttribute. The status is its enum
			// position: Clean 0, New 1, Modified 2, Destroyed 3. So a contact marked Destroyed is
			// written with 3, and reordering the enum changes the stored numbers.
			parameter.AppendData(studentID, contactPerson.PersonIDAttribute, relationType, priority, parentalResponsibility, correspondence,
				pupilReport, legalOrder, copyBills, emailBills, electronicCommunication, contactPrioritySource, (int)Status);
		}
	}

	/// <summary>
	/// The contacts of a student, in priority order.
	/// </summary>
	public class StudentContacts : ListAttribute
	{
		public StudentContacts() : base(InformationDomainEnum.StudentPersonal)
		{
		}

		/// <summary>
		/// Each StudentContact already clears its own flags. Clearing the list flag afterwards
		/// keeps the Add calls made during loading from counting as a change.
		/// </summary>
		public StudentContacts(DataTable table) : this()
		{
			foreach (DataRow row in table.Rows)
			{
				Value.Add(new StudentContact(row));
			}
			ClearChangeFlag();
		}

		public void Add(StudentContact contact)
		{
			Value.Add(contact);
		}

		/// <summary>
		/// A contact removed here leaves Value, so GetSaveXMLContent writes no row for it; to have
		/// a deletion written, the contact has to stay in the list with its Status set.
		/// </summary>
		public void Remove(StudentContact contact)
		{
			Value.Remove(contact);
		}

		/// <summary>
		/// The list counts as changed if its own flag is set, or if any contact has a non-Clean
		/// status or an edited attribute. It stops at the first one found.
		/// </summary>
		protected override bool isChanged()
		{
			if (base.isChanged())
			{
				return true;
			}
			foreach (StudentContact contact in Value)
			{
				if (contact.Status != StudentContactStatus.Clean || contact.Changed())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The list flag is cleared first, then each contact's attribute flags, and then its status
		/// goes back to Clean. A Destroyed contact still in the list therefore becomes Clean as
		/// well.
		/// </summary>
		public override void ClearChangeFlag()
		{
			base.ClearChangeFlag();
			foreach (StudentContact contact in Value)
			{
				contact.ClearChangeFlags();
				contact.Status = StudentContactStatus.Clean;
			}
		}

		/// <summary>The contacts that were added, changed or deleted, as rows of GetSaveXMLColumnNames.</summary>
		public string GetSaveXMLContent()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (StudentContact contact in Value)
			{
				// Clean contacts with no edits are skipped. New and Destroyed contacts are written
				// even when none of their values changed.
				if (contact.Status != StudentContactStatus.Clean || contact.Changed())
				{
					// This promotion is a side effect of building the XML. The contact stays
					// Modified until ClearChangeFlag resets it. For example, with one untouched
					// Clean contact, one edited Clean contact and one Destroyed contact, two rows
					// are written, with statuses 2 and 3.
					if (contact.Status == StudentContactStatus.Clean)
					{
						contact.Status = StudentContactStatus.Modified;
					}
					contact.GenerateStudentContactXML(parameter);
				}
			}
			// Contacts are written in list order. With nothing pending, no row is appended before
			// XMLContent is called.
			return parameter.XMLContent(StudentContact.GetSaveXMLColumnNames());
		}
	}

	/// <summary>Where a contact's relationship to a student stands against the database.</summary>
	public enum StudentRelationshipStatus { Unchanged, New, Amended, Deleted }

	/// <summary>
	/// A contact's relationship to a student, seen from the contact: who the student is.
	/// </summary>
	public class StudentRelationship
	{
		/// <summary>
		/// The contact's own person id, as PersonID exposes it; studentID is the student at the
		/// other end.
		/// </summary>
		protected IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.StudentPersonal);
		protected IntegerAttribute studentID = new IntegerAttribute(InformationDomainEnum.StudentPersonal);
		protected StringAttribute forename = new StringAttribute(0, 60, InformationDomainEnum.StudentPersonal);
		protected StringAttribute surname = new StringAttribute(0, 60, InformationDomainEnum.StudentPersonal);
		protected StringAttribute gender = new StringAttribute(0, 1, InformationDomainEnum.StudentPersonal);
		protected StringAttribute isApplicant = new StringAttribute(0, 1, InformationDomainEnum.StudentPersonal);

		public StudentRelationship()
		{
		}

		/// <summary>
		/// Populate is virtual, so for a StudentRelationshipExt this call runs the override.
		/// </summary>
		public StudentRelationship(DataRow row)
		{
			Populate(row);
		}

		/// <summary>Takes the relationship from a row and clears the change flags.</summary>
		public virtual void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "person_id", personID);
			SqlBinding.BindAttribute(row, "student_id", studentID);
			SqlBinding.BindAttribute(row, "forename", forename);
			SqlBinding.BindAttribute(row, "surname", surname);
			SqlBinding.BindAttribute(row, "gender", gender);
			SqlBinding.BindAttribute(row, "is_applicant", isApplicant);
			// Runs after every binding of this object, so the loaded values are the baseline for
			// Changed and UndoChanges.
			ClearChangeFlags();
		}

		public IntegerAttribute PersonIDAttribute { get { return personID; } }
		public IntegerAttribute StudentIDAttribute { get { return studentID; } }
		public StringAttribute ForenameAttribute { get { return forename; } }
		public StringAttribute SurnameAttribute { get { return surname; } }
		public StringAttribute GenderAttribute { get { return gender; } }
		public StringAttribute IsApplicantAttribute { get { return isApplicant; } }

		/// <summary>The contact.</summary>
		public int PersonID
		{
			get { return personID.Value; }
		}

		public string Forename
		{
			get { return forename.Value; }
			set { forename.Value = value; }
		}

		public string Surname
		{
			get { return surname.Value; }
			set { surname.Value = value; }
		}

		/// <summary>The student's gender as its first letter.</summary>
		public string Gender
		{
			get { return gender.Value; }
			set { gender.Value = value; }
		}

		/// <summary>"T" when the student is an applicant rather than on the school's records.</summary>
		public string IsApplicant
		{
			get { return isApplicant.Value; }
			set { isApplicant.Value = value; }
		}

		public virtual bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public virtual void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		public virtual void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}
	}

	/// <summary>
	/// A contact's relationship to a student with how they are related and what they receive.
	/// </summary>
	public class StudentRelationshipExt : StudentRelationship
	{
		/// <summary>
		/// Stays null unless the row has a non-null student_id, or it is set through the Student
		/// property or Assign.
		/// </summary>
		private StudentSummary student;
		private EntityAttribute relationType = new EntityAttribute(InformationDomainEnum.StudentPersonal, new AbstractCollectionReference(LookupCache.GetRelationTypes), true);
		private IntegerAttribute priority = new IntegerAttribute(1, InformationDomainEnum.StudentPersonal);
		private BoolAttribute parentalResponsibility = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		private BoolAttribute correspondence = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		private BoolAttribute pupilReport = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		private BoolAttribute legalOrder = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		private BoolAttribute copyBills = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		private BoolAttribute emailBills = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		private BoolAttribute billPayer = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		/// <summary>
		/// Refilled by each Valid call; it holds only the errors from the most recent check.
		/// </summary>
		protected ValidationErrors validationErrors = new ValidationErrors();

		/// <summary>
		/// Like StudentContact.Status. The list promotes Unchanged to Amended when saving and
		/// resets to Unchanged in ClearChangeFlag.
		/// </summary>
		public StudentRelationshipStatus Status = StudentRelationshipStatus.Unchanged;

		/// <summary>A new relationship of the contact.</summary>
		public StudentRelationshipExt(int personId)
		{
			// Only the contact is known here; studentID and Student are left for the caller to
			// fill before Valid can pass.
			personID.Value = personId;
		}

		/// <summary>
		/// In C#, field initializers of this class run before the base constructor, so the
		/// attributes already exist when the base constructor calls the overridden Populate.
		/// </summary>
		public StudentRelationshipExt(DataRow row) : base(row)
		{
		}

		/// <summary>A copy of another relationship, for editing without touching it.</summary>
		public StudentRelationshipExt(StudentRelationshipExt relationship)
		{
			// Assign does not copy Status, so it is taken separately; validationErrors starts
			// empty for the copy.
			Assign(relationship);
			Status = relationship.Status;
		}

		public override void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "relation_type_id", relationType);
			SqlBinding.BindAttribute(row, "priority", priority);
			SqlBinding.BindAttribute(row, "parental_responsibility", parentalResponsibility);
			SqlBinding.BindAttribute(row, "correspondence", correspondence);
			SqlBinding.BindAttribute(row, "pupil_report", pupilReport);
			SqlBinding.BindAttribute(row, "legal_order", legalOrder);
			SqlBinding.BindAttribute(row, "copy_bills", copyBills);
			SqlBinding.BindAttribute(row, "email_bills", emailBills);
			SqlBinding.BindAttribute(row, "bill_payer", billPayer);
			// Reading a missing column throws, and Convert.ToInt32 throws on DBNull, so both cases
			// are checked first and leave student null.
			if (row.Table.Columns.Contains("student_id") && !(row["student_id"] is DBNull))
			{
				student = new StudentSummary();
				student.PersonIDAttribute.Value = Convert.ToInt32(row["student_id"]);
			}
			// Called last so the base binding, which also reads student_id into studentID, and its
			// ClearChangeFlags come after this class's bindings.
			base.Populate(row);
		}

		/// <summary>The student.</summary>
		public StudentSummary Student
		{
			get { return student; }
			set { student = value; }
		}

		public EntityAttribute RelationTypeAttribute { get { return relationType; } }
		public IntegerAttribute PriorityAttribute { get { return priority; } }
		public BoolAttribute ParentalResponsibilityAttribute { get { return parentalResponsibility; } }
		public BoolAttribute CorrespondenceAttribute { get { return correspondence; } }
		public BoolAttribute PupilReportAttribute { get { return pupilReport; } }
		public BoolAttribute LegalOrderAttribute { get { return legalOrder; } }
		public BoolAttribute CopyBillsAttribute { get { return copyBills; } }
		public BoolAttribute EmailBillsAttribute { get { return emailBills; } }
		public BoolAttribute BillPayerAttribute { get { return billPayer; } }

		public ValidationErrors ValidationErrors
		{
			get { return validationErrors; }
		}

		public RelationType RelationType
		{
			get { return relationType.Value as RelationType; }
			set { relationType.Value = value; }
		}

		public int Priority
		{
			get { return priority.Value; }
			set { priority.Value = value; }
		}

		public bool ParentalResponsibility
		{
			get { return parentalResponsibility.Value; }
			set { parentalResponsibility.Value = value; }
		}

		public bool Correspondence
		{
			get { return correspondence.Value; }
			set { correspondence.Value = value; }
		}

		public bool PupilReport
		{
			get { return pupilReport.Value; }
			set { pupilReport.Value = value; }
		}

		public bool LegalOrder
		{
			get { return legalOrder.Value; }
			set { legalOrder.Value = value; }
		}

		public bool CopyBills
		{
			get { return copyBills.Value; }
			set { copyBills.Value = value; }
		}

		public bool EmailBills
		{
			get { return emailBills.Value; }
			set { emailBills.Value = value; }
		}

		public bool BillPayer
		{
			get { return billPayer.Value; }
			set { billPayer.Value = value; }
		}

		/// <summary>Takes the student and every value of another relationship.</summary>
		public virtual void Assign(StudentRelationshipExt relationship)
		{
			// Copies the base attributes as well, since they are protected here. The student is
			// taken as the field itself; Status and validationErrors are not copied.
			personID.Assign(relationship.personID);
			studentID.Assign(relationship.studentID);
			forename.Assign(relationship.forename);
			surname.Assign(relationship.surname);
			gender.Assign(relationship.gender);
			isApplicant.Assign(relationship.isApplicant);
			student = relationship.student;
			relationType.Assign(relationship.relationType);
			priority.Assign(relationship.priority);
			parentalResponsibility.Assign(relationship.parentalResponsibility);
			correspondence.Assign(relationship.correspondence);
			pupilReport.Assign(relationship.pupilReport);
			legalOrder.Assign(relationship.legalOrder);
			copyBills.Assign(relationship.copyBills);
			emailBills.Assign(relationship.emailBills);
			billPayer.Assign(relationship.billPayer);
		}

		/// <summary>A relationship needs a student and a relation type; the errors found are in ValidationErrors.</summary>
		public virtual bool Valid()
		{
			// Cleared first so errors from an earlier call don't pile up.
			validationErrors.Clear();
			bool valid = AbstractAttribute.Valid(this, validationErrors);
			// A null id and any id of 0 or less both count as no student chosen. For example, a
			// relationship created with the person-id constructor and never given a student fails
			// here. The attribute checks above still add their own errors, so several can be
			// reported at once.
			if (studentID.IsNull || studentID.Value <= 0)
			{
				validationErrors.Add(new ValidationError(Cache.UserInterfaceLabel("A student must be chosen."), string.Empty, this));
				valid = false;
			}
			return valid;
		}

		/// <summary>The columns of AppendSaveXML's rows.</summary>
		public static string[] GetSaveXMLColumnNames()
		{
			// Must match the value order in AppendSaveXML: 12 columns, with status last.
			return new string[] { "person_id", "student_id", "is_applicant", "relation_type_id", "priority", "parental_responsibility", "correspondence", "pupil_report", "legal_order", "copy_bills", "email_bills", "status" };
		}

		/// <summary>Adds the relationship's row; the status goes as its number.</summary>
		public void AppendSaveXML(DatabaseXMLParameter parameter)
		{
			// The status is its enum position: Unchanged 0, New 1, Amended 2, Deleted 3. An
			// amended relationship goes as 2.
			parameter.AppendData(personID, studentID, isApplicant, relationType, priority, parentalResponsibility, correspondence,
				pupilReport, legalOrder, copyBills, emailBills, (int)Status);
		}
	}

	/// <summary>
	/// The students a contact is related to.
	/// </summary>
	public class StudentRelationships : ListAttribute
	{
		public StudentRelationships() : base(InformationDomainEnum.StudentPersonal)
		{
		}

		public StudentRelationships(DataTable table) : this()
		{
			foreach (DataRow row in table.Rows)
			{
				Value.Add(new StudentRelationshipExt(row));
			}
			ClearChangeFlag();
		}

		/// <summary>
		/// The list accepts plain StudentRelationship items, which have no status. The members
		/// below count them, check their flags, skip them when validating and never write them.
		/// </summary>
		public void Add(StudentRelationship relationship)
		{
			Value.Add(relationship);
		}

		public void Remove(StudentRelationship relationship)
		{
			Value.Remove(relationship);
		}

		/// <summary>How many relationships are not marked for deletion.</summary>
		public int UndeletedCount
		{
			// Plain StudentRelationship items always count. For example, three items, one of them
			// a Deleted StudentRelationshipExt, give 2.
			get
			{
				int count = 0;
				foreach (StudentRelationship relationship in Value)
				{
					StudentRelationshipExt extended = relationship as StudentRelationshipExt;
					if (extended == null || extended.Status != StudentRelationshipStatus.Deleted)
					{
						count++;
					}
				}
				return count;
			}
		}

		/// <summary>
		/// The list counts as changed if its own flag is set, or if any item has edited attributes,
		/// or if any extended item has a status other than Unchanged.
		/// </summary>
		protected override bool isChanged()
		{
			if (base.isChanged())
			{
				return true;
			}
			foreach (StudentRelationship relationship in Value)
			{
				StudentRelationshipExt extended = relationship as StudentRelationshipExt;
				if (relationship.Changed() || (extended != null && extended.Status != StudentRelationshipStatus.Unchanged))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// After clearing the list's own flag, each item's attribute flags are cleared and each
		/// extended item goes back to Unchanged, including Deleted ones still in the list.
		/// </summary>
		public override void ClearChangeFlag()
		{
			base.ClearChangeFlag();
			foreach (StudentRelationship relationship in Value)
			{
				relationship.ClearChangeFlags();
				StudentRelationshipExt extended = relationship as StudentRelationshipExt;
				if (extended != null)
				{
					extended.Status = StudentRelationshipStatus.Unchanged;
				}
			}
		}

		/// <summary>
		/// Each item restores its attribute values after the list has undone its own changes.
		/// </summary>
		public override void UndoChanges()
		{
			base.UndoChanges();
			foreach (StudentRelationship relationship in Value)
			{
				relationship.UndoChanges();
			}
		}

		/// <summary>
		/// `&amp;=` keeps going after a failure, so every undeleted relationship fills its own
		/// ValidationErrors. Deleted ones are skipped so their values cannot block a save.
		/// </summary>
		public override bool Valid()
		{
			bool valid = base.Valid();
			foreach (StudentRelationship relationship in Value)
			{
				StudentRelationshipExt extended = relationship as StudentRelationshipExt;
				if (extended != null && extended.Status != StudentRelationshipStatus.Deleted)
				{
					valid &= extended.Valid();
				}
			}
			return valid;
		}

		/// <summary>
		/// The relationships that were added, amended or deleted, as rows of
		/// StudentRelationshipExt.GetSaveXMLColumnNames; an unchanged relationship whose values were
		/// edited goes as amended.
		/// </summary>
		public string GetSaveXMLContent()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (StudentRelationship relationship in Value)
			{
				StudentRelationshipExt extended = relationship as StudentRelationshipExt;
				if (extended == null)
				{
					continue;
				}
				// Promotion happens before the filter, so an edited Unchanged relationship is
				// written as Amended. A New relationship with edits stays New, because only
				// Unchanged is promoted.
				if (extended.Status == StudentRelationshipStatus.Unchanged && extended.Changed())
				{
					extended.Status = StudentRelationshipStatus.Amended;
				}
				// New, Amended and Deleted relationships are written in list order. The promoted
				// status stays until ClearChangeFlag resets it.
				if (extended.Status != StudentRelationshipStatus.Unchanged)
				{
					extended.AppendSaveXML(parameter);
				}
			}
			return parameter.XMLContent(StudentRelationshipExt.GetSaveXMLColumnNames());
		}
	}
}
