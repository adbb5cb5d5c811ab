/*
 * Student entity classes for browse lists, leaving-details edits and enrolment-status screens,
 * each filled from a DataRow by binding named columns to typed attribute objects. Subclasses chain
 * doPopulate through base.doPopulate, so each level binds its own columns after its parent's. The
 * list classes turn their items into XML parameters for save procedures through
 * DatabaseXMLParameter, sending only items that were added, removed or changed. Log entries clear
 * their change flags once loaded, and Leavers clears its leavers' flags on request, so only later
 * edits count as changes. The Valid methods run every item's check rather than stopping at the
 * first failure.
 */
using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>A student known by the ID of the person.</summary>
	public interface IStudentSummary
	{
		int ID { get; }
	}

	/// <summary>A student known by the person ID attribute.</summary>
	public interface IStudBasic
	{
		IntegerAttribute PersonIDAttribute { get; }
	}

	/// <summary>
	/// A student as browse lists show them: name, admission number, date of birth and the groups
	/// they are in on the day the list was made for.
	/// </summary>
	public class StudentSummary : PersonSummary, IStudentSummary, IStudBasic
	{
		/// <summary>
		/// Protected rather than private so subclasses can read them; StudentEnrolmentSummary reads
		/// enrolmentStatus directly.
		/// </summary>
		protected StringAttribute admissionNumber = new StringAttribute(0, 20, InformationDomainEnum.StudentAdmissionNumber);
		protected DateAttribute dateOfBirth = new DateAttribute(InformationDomainEnum.StudentPersonal);
		protected StringAttribute regGroup = new StringAttribute(0, 60, InformationDomainEnum.StudentRegistration);
		protected StringAttribute yearGroup = new StringAttribute(0, 60, InformationDomainEnum.StudentRegistration);
		protected StringAttribute house = new StringAttribute(0, 60, InformationDomainEnum.StudentRegistration);
		protected StringAttribute tier = new StringAttribute(0, 60, InformationDomainEnum.StudentRegistration);
		protected StringAttribute enrolmentStatus = new StringAttribute(0, 60, InformationDomainEnum.StudentRegistration);

		public StudentSummary()
		{
		}

		/// <summary>
		/// The constructor body is empty, so this class's own columns are bound only through the
		/// doPopulate override below.
		/// </summary>
		public StudentSummary(DataRow row) : base(row)
		{
		}

		/// <summary>
		/// Binds the PersonSummary columns first, then the student columns. A subclass that
		/// overrides this must call base.doPopulate, or none of these columns get bound.
		/// </summary>
		protected override void doPopulate(DataRow row)
		{
			base.doPopulate(row);
			SqlBinding.BindAttribute(row, "admission_number", admissionNumber);
			SqlBinding.BindAttribute(row, "dob", dateOfBirth);
			SqlBinding.BindAttribute(row, "reg_group", regGroup);
			SqlBinding.BindAttribute(row, "year_group", yearGroup);
			SqlBinding.BindAttribute(row, "house", house);
			SqlBinding.BindAttribute(row, "tier", tier);
			SqlBinding.BindAttribute(row, "enrolment_status", enrolmentStatus);
		}

		public StringAttribute AdmissionNumberAttribute { get { return admissionNumber; } }
		public DateAttribute DateOfBirthAttribute { get { return dateOfBirth; } }
		public StringAttribute RegGroupAttribute { get { return regGroup; } }
		public StringAttribute YearGroupAttribute { get { return yearGroup; } }
		public StringAttribute HouseAttribute { get { return house; } }
		public StringAttribute TierAttribute { get { return tier; } }
		public StringAttribute EnrolmentStatusAttribute { get { return enrolmentStatus; } }

		/// <summary>
		/// Has no setter, unlike DateOfBirth; edits to the admission number go through
		/// AdmissionNumberAttribute.
		/// </summary>
		public string AdmissionNumber
		{
			get { return admissionNumber.Value; }
		}

		public DateTime DateOfBirth
		{
			get { return dateOfBirth.Value; }
			set { dateOfBirth.Value = value; }
		}

		public string RegGroup
		{
			get { return regGroup.Value; }
		}

		public string YearGroup
		{
			get { return yearGroup.Value; }
		}
	}

	/// <summary>
	/// A list of students; for a homework it is the students set it, and what was added or taken
	/// off since the last save is what is saved.
	/// </summary>
	public class StudentSummarys : ListAttribute
	{
		/// <summary>
		/// With no domain given, the list uses the Student information domain.
		/// </summary>
		public StudentSummarys() : base(InformationDomainEnum.Student)
		{
		}

		public StudentSummarys(InformationDomainEnum domain) : base(domain)
		{
		}

		/// <summary>
		/// Returns the index from Value.Add. Nothing here blocks adding the same student twice.
		/// </summary>
		public int Add(StudentSummary summary)
		{
			return Value.Add(summary);
		}

		public void Remove(StudentSummary summary)
		{
			Value.Remove(summary);
		}

		public int Count
		{
			get { return Value.Count; }
		}

		/// <summary>
		/// The cast throws InvalidCastException if Value holds anything other than a
		/// StudentSummary.
		/// </summary>
		public StudentSummary this[int index]
		{
			get { return (StudentSummary)Value[index]; }
		}

		/// <summary>
		/// A public GetEnumerator is enough for foreach over this list, even though the class does
		/// not declare IEnumerable.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return Value.GetEnumerator();
		}

		/// <summary>
		/// The students added ("I") and taken off ("D") since the list was last saved, by person ID.
		/// </summary>
		public string GetSaveHomeworkStudentXMLContent()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			// Indexes the last-saved list by person ID. The Hashtable indexer overwrites, so a
			// repeated ID keeps only its last summary.
			Hashtable before = new Hashtable();
			foreach (StudentSummary summary in PreviousValue)
			{
				before[summary.PersonID] = summary;
			}
			Hashtable now = new Hashtable();
			// Each current student whose ID is missing from the saved list is sent as an insert.
			// For example, saved {5, 7} and now {7, 9} sends 9 as "I".
			foreach (StudentSummary summary in Value)
			{
				now[summary.PersonID] = summary;
				if (!before.ContainsKey(summary.PersonID))
				{
					parameter.AppendData(summary.PersonID, "I");
				}
			}
			// A second pass over the saved list, run after now is complete, finds removals. In the
			// example, 5 is sent as "D", and 7, being in both lists, is not sent.
			foreach (StudentSummary summary in PreviousValue)
			{
				if (!now.ContainsKey(summary.PersonID))
				{
					parameter.AppendData(summary.PersonID, "D");
				}
			}
			// student_id and action name the two values of each appended pair, in the order they
			// were given to AppendData.
			return parameter.XMLContent("student_id", "action");
		}
	}

	/// <summary>
	/// A student with their salutation and addressee (as letters home are addressed).
	/// </summary>
	public class StudentExtendedSummary : StudentSummary, IExtendedSummary
	{
		private StringAttribute salutation = new StringAttribute(0, 100, InformationDomainEnum.StudentPersonal);
		private StringAttribute addressee = new StringAttribute(0, 100, InformationDomainEnum.StudentPersonal);

		public StudentExtendedSummary(DataRow row) : base(row)
		{
		}

		/// <summary>
		/// Binds the student columns through the base first, then salutation and addressee.
		/// </summary>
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
	/// Students whose salutation and addressee are edited or generated together.
	/// </summary>
	public class StudentExtendedSummarys : ExtendedSummarys
	{
		/// <summary>
		/// The typed overload lets only extended student summaries be added through this method.
		/// </summary>
		public int Add(StudentExtendedSummary summary)
		{
			return base.Add(summary);
		}
	}

	/// <summary>The sets of students a student browse can show.</summary>
	public enum StudentFilter
	{
		/// <summary>
		/// PascalCase and lower-case members are distinct values, and BrowseFilter.ID exposes those
		/// values. Any is 0 while any is 12. Inserting a member shifts the value of every member
		/// after it.
		/// </summary>
		Any,
		All,
		Current,
		EverOnRoll,
		Guest,
		Leaver,
		Leavers,
		OnRoll,
		Future,
		Recent,
		Preferred,
		Tours,
		any,
		current,
		ever_on_roll,
		guest,
		leavers,
		on_roll,
		future
	}

	/// <summary>
	/// One choice of which students a browse shows: its label, the procedure that lists them and
	/// the value it passes.
	/// </summary>
	public class BrowseFilter : IIDCodeDescriptionEntity
	{
		private readonly StudentFilter filter;
		private string description;
		private readonly string storedProcedure;
		private readonly string filterValue;

		/// <summary>
		/// filter, storedProcedure and filterValue are fixed at construction; only the description
		/// can change afterwards.
		/// </summary>
		public BrowseFilter(StudentFilter filter, string description, string storedProcedure, string filterValue)
		{
			this.filter = filter;
			this.description = description;
			this.storedProcedure = storedProcedure;
			this.filterValue = filterValue;
		}

		public StudentFilter Filter
		{
			get { return filter; }
		}

		public string StoredProcedure
		{
			get { return storedProcedure; }
		}

		/// <summary>The value the browse passes for this choice.</summary>
		public string FilterValue
		{
			get { return filterValue; }
		}

		public int ID
		{
			// The ID is the enum's numeric value, so it depends on the member order in
			// StudentFilter.
			get { return (int)filter; }
		}

		public string Code
		{
			// Code and FilterValue return the same string.
			get { return filterValue; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		public override string ToString()
		{
			// Returning the description makes list controls that call ToString show the label.
			return description;
		}
	}

	/// <summary>The choices of which students a browse shows.</summary>
	public class BrowseFilters : AbstractCollection
	{
	}

	/// <summary>
	/// A student who is leaving or has left, with where they are going and, for a school that
	/// takes them into its own sixth form or next stage, the intake they apply to.
	/// </summary>
	public class StudentLeaver : StudentSummary
	{
		private DateAttribute dateOfAdmission = new DateAttribute(InformationDomainEnum.StudentRecord);
		private DateAttribute dateOfLeaving = new DateAttribute(InformationDomainEnum.StudentRecord);
		/// <summary>
		/// The destination and the leaving reason take their choices from lists that LookupCache
		/// supplies through the referenced methods.
		/// </summary>
		private EntityAttribute destination = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(LookupCache.GetStudentDestinations));
		private StringAttribute destinationText = new StringAttribute(0, 255, InformationDomainEnum.StudentRecord);
		private EntityAttribute leavingReason = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(LookupCache.GetLeavingReasons));
		private BoolAttribute takingGapYear = new BoolAttribute(InformationDomainEnum.StudentRecord);
		private IntegerAttribute intakeGroupID = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		private IntegerAttribute applicationStatusID = new IntegerAttribute(InformationDomainEnum.StudentRecord);

		public StudentLeaver(DataRow row) : base(row)
		{
		}

		/// <summary>
		/// Binds the student columns through the base first. Admission date is loaded here but is
		/// not among the columns GetSaveXMLContent sends.
		/// </summary>
		protected override void doPopulate(DataRow row)
		{
			base.doPopulate(row);
			SqlBinding.BindAttribute(row, "doa", dateOfAdmission);
			SqlBinding.BindAttribute(row, "dol", dateOfLeaving);
			SqlBinding.BindAttribute(row, "destination_id", destination);
			SqlBinding.BindAttribute(row, "destination_text", destinationText);
			SqlBinding.BindAttribute(row, "leaving_reason_id", leavingReason);
			SqlBinding.BindAttribute(row, "taking_gap_year", takingGapYear);
			SqlBinding.BindAttribute(row, "intake_group_id", intakeGroupID);
			SqlBinding.BindAttribute(row, "application_status_id", applicationStatusID);
		}

		public DateAttribute DateOfAdmissionAttribute { get { return dateOfAdmission; } }
		public DateAttribute DateOfLeavingAttribute { get { return dateOfLeaving; } }
		public EntityAttribute DestinationAttribute { get { return destination; } }
		public StringAttribute DestinationTextAttribute { get { return destinationText; } }
		public EntityAttribute LeavingReasonAttribute { get { return leavingReason; } }
		public BoolAttribute TakingGapYearAttribute { get { return takingGapYear; } }
		public IntegerAttribute IntakeGroupIDAttribute { get { return intakeGroupID; } }
		public IntegerAttribute ApplicationStatusIDAttribute { get { return applicationStatusID; } }

		public DateTime DateOfAdmission
		{
			get { return dateOfAdmission.Value; }
			set { dateOfAdmission.Value = value; }
		}

		/// <summary>The intake group a leaver staying on applies to; 0 for none.</summary>
		public int IntakeGroupID
		{
			get { return intakeGroupID.Value; }
			set { intakeGroupID.Value = value; }
		}

		/// <summary>A leaver needs a leaving date once a destination is given.</summary>
		public override bool Valid()
		{
			bool valid = base.Valid();
			if (!destination.IsNull && dateOfLeaving.IsNull)
			{
				dateOfLeaving.ValidationFailureDescription = "{0} must be given with a destination.";
				valid = false;
			}
			return valid;
		}
	}

	/// <summary>
	/// Leavers edited together.
	/// </summary>
	public class StudentLeavers : ArrayList
	{
		/// <summary>What GetSaveXMLContent gives when no leaver changed.</summary>
		public const string NO_DATA = "<data></data>";

		/// <summary>
		/// The typed overload lets only StudentLeaver items be added through this method.
		/// </summary>
		public int Add(StudentLeaver leaver)
		{
			return base.Add(leaver);
		}

		/// <summary>Adds the leavers not already held.</summary>
		public void AppendLeavers(StudentLeavers leavers)
		{
			// Matches on PersonID by scanning this list once per incoming leaver. Because held is
			// built with |=, one match is enough. Leavers added earlier in the same call are
			// scanned too, so a person repeated in the incoming list is added only once.
			foreach (StudentLeaver leaver in leavers)
			{
				bool held = false;
				foreach (StudentLeaver existing in this)
				{
					held |= existing.PersonID == leaver.PersonID;
				}
				if (!held)
				{
					Add(leaver);
				}
			}
		}

		/// <summary>
		/// The non-short-circuit &amp;= calls Valid on every leaver, so each one records its
		/// failure messages, not just the first that fails.
		/// </summary>
		public bool Valid()
		{
			bool valid = true;
			foreach (StudentLeaver leaver in this)
			{
				valid &= leaver.Valid();
			}
			return valid;
		}

		/// <summary>The leavers whose details changed, or NO_DATA when none did.</summary>
		public string GetSaveXMLContent()
		{
			// count tells an empty result apart, so callers can compare the result with NO_DATA
			// instead of getting an empty XML parameter.
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			int count = 0;
			foreach (StudentLeaver leaver in this)
			{
				if (leaver.Changed())
				{
					// The values must stay in the same order as the column names passed to
					// XMLContent below. person_id is first, followed by the seven leaving details.
					parameter.AppendData(leaver.PersonID, leaver.DateOfLeavingAttribute, leaver.DestinationAttribute, leaver.DestinationTextAttribute,
						leaver.LeavingReasonAttribute, leaver.TakingGapYearAttribute, leaver.IntakeGroupIDAttribute, leaver.ApplicationStatusIDAttribute);
					count++;
				}
			}
			return count == 0 ? NO_DATA : parameter.XMLContent("person_id", "dol", "destination_id", "destination_text", "leaving_reason_id", "taking_gap_year", "intake_group_id", "application_status_id");
		}

		/// <summary>The leavers given an intake group, for the applications to be made for them.</summary>
		public string GetXMLContentToCreateApp()
		{
			// Only leavers with an intake group above 0 are sent. There is no NO_DATA check here,
			// so with no such leaver the result is whatever XMLContent gives for no rows.
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (StudentLeaver leaver in this)
			{
				if (leaver.IntakeGroupID > 0)
				{
					parameter.AppendData(leaver.PersonID, leaver.IntakeGroupIDAttribute, leaver.ApplicationStatusIDAttribute);
				}
			}
			return parameter.XMLContent("person_id", "intake_group_id", "application_status_id");
		}
	}

	/// <summary>
	/// The leavers a leaving-details edit works on.
	/// </summary>
	public class Leavers
	{
		private StudentLeavers studLeavers = new StudentLeavers();

		public StudentLeavers StudLeavers
		{
			get { return studLeavers; }
		}

		/// <summary>
		/// Clears every leaver's flags, typically after a save, so GetSaveXMLContent sends only
		/// leavers edited after this call.
		/// </summary>
		public void ClearChangeFlag()
		{
			foreach (StudentLeaver leaver in studLeavers)
			{
				leaver.ClearChangeFlags();
			}
		}
	}

	/// <summary>
	/// A student's enrolment status (on roll, guest, dual registered...) and the record of its
	/// change.
	/// </summary>
	public class StudentEnrolmentStatus : Person
	{
		private EntityAttribute enrolStatus = new EntityAttribute(InformationDomainEnum.StudentRegistration, new AbstractCollectionReference(LookupCache.GetDRAVITECEnrolmentStatuses), true);
		private StringAttribute reasonForDualEnrolment = new StringAttribute(0, 255, InformationDomainEnum.StudentRegistration);
		private DateAttribute dateOfChange = new DateAttribute(InformationDomainEnum.StudentRegistration);
		private StringAttribute note = new StringAttribute(0, 2000, InformationDomainEnum.StudentRegistration);
		private BoolAttribute birthCertSeen = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		private ObjectAttribute photo = new ObjectAttribute(InformationDomainEnum.Students_General_Details_Photo);
		private IntegerAttribute photoID = new IntegerAttribute(InformationDomainEnum.Students_General_Details_Photo);
		private BoolAttribute protectFromBulkDeletion = new BoolAttribute(InformationDomainEnum.StudentRecord);

		public StudentEnrolmentStatus()
		{
		}

		/// <summary>
		/// Besides the enrolment fields, binds the name, gender and birth columns into fields
		/// inherited from Person. The column names midname and chosen_forename differ from the
		/// field names middleName and chosenName.
		/// </summary>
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
			SqlBinding.BindAttribute(row, "dob", dateOfBirth);
			SqlBinding.BindAttribute(row, "enrol_status_id", enrolStatus);
			SqlBinding.BindAttribute(row, "reason_for_dual_registration", reasonForDualEnrolment);
			SqlBinding.BindAttribute(row, "date_of_change", dateOfChange);
			SqlBinding.BindAttribute(row, "note", note);
			SqlBinding.BindAttribute(row, "birth_cert_seen", birthCertSeen);
			SqlBinding.BindAttribute(row, "photo", photo);
			SqlBinding.BindAttribute(row, "photo_id", photoID);
			SqlBinding.BindAttribute(row, "protect_from_bulk_deletion", protectFromBulkDeletion);
		}

		public EntityAttribute EnrolStatusAttribute { get { return enrolStatus; } }
		public StringAttribute ReasonForDualEnrolmentAttribute { get { return reasonForDualEnrolment; } }
		public DateAttribute DateOfChangeAttribute { get { return dateOfChange; } }
		public StringAttribute NoteAttribute { get { return note; } }
		public BoolAttribute BirthCertSeenAttribute { get { return birthCertSeen; } }
		public ObjectAttribute PhotoAttribute { get { return photo; } }
		public IntegerAttribute PhotoIDAttribute { get { return photoID; } }
		public BoolAttribute ProtectFromBulkDeletionAttribute { get { return protectFromBulkDeletion; } }

		public DRAVITECEnrolmentStatus EnrolStatus
		{
			// The as-cast returns null when the attribute is empty or holds a different type.
			get { return enrolStatus.Value as DRAVITECEnrolmentStatus; }
			set { enrolStatus.Value = value; }
		}
	}

	/// <summary>
	/// A student as the enrolment-status browse lists them.
	/// </summary>
	public class StudentEnrolmentSummary : StudentSummary
	{
		public StudentEnrolmentSummary(DataRow row) : base(row)
		{
		}

		public string EnrolmentStatus
		{
			// Reads the field that StudentSummary.doPopulate binds from the enrolment_status
			// column.
			get { return enrolmentStatus.Value; }
		}
	}

	/// <summary>Students found by the enrolment-status browse.</summary>
	public class StudentEnrolmentSummarys : ArrayList
	{
		public int Add(StudentEnrolmentSummary summary)
		{
			return base.Add(summary);
		}
	}

	/// <summary>
	/// What the enrolment-status browse searches by.
	/// </summary>
	public class EnrolmentStatusBrowse
	{
		private StringAttribute surname = new StringAttribute(InformationDomainEnum.AnyString);
		private StringAttribute forename = new StringAttribute(InformationDomainEnum.AnyString);
		private EntityAttribute gender = new EntityAttribute(InformationDomainEnum.AnyString, new AbstractCollectionReference(LookupCache.GetGenders));
		private EntityAttribute enrolStatus = new EntityAttribute(InformationDomainEnum.AnyString, new AbstractCollectionReference(LookupCache.GetDRAVITECEnrolmentStatuses));

		public EnrolmentStatusBrowse()
		{
			// Surname and forename start as Cache.WildcardAny rather than empty. Gender and
			// enrolment status start unset.
			surname.Value = Cache.WildcardAny;
			forename.Value = Cache.WildcardAny;
		}

		public StringAttribute SurnameAttribute { get { return surname; } }
		public StringAttribute ForenameAttribute { get { return forename; } }
		public EntityAttribute GenderAttribute { get { return gender; } }
		public EntityAttribute EnrolStatusAttribute { get { return enrolStatus; } }
	}

	/// <summary>
	/// One change of a student's enrolment status as the log records it.
	/// </summary>
	public class EnrolmentStatusLogEntry
	{
		private IntegerAttribute logID = new IntegerAttribute(InformationDomainEnum.StudentRegistration);
		private StringAttribute changedFrom = new StringAttribute(0, 60, InformationDomainEnum.StudentRegistration);
		private StringAttribute changedTo = new StringAttribute(0, 60, InformationDomainEnum.StudentRegistration);
		private DateAttribute dateOfChange = new DateAttribute(InformationDomainEnum.StudentRegistration);
		private StringAttribute notes = new StringAttribute(0, 2000, InformationDomainEnum.StudentRegistration);
		private StringAttribute changedBy = new StringAttribute(0, 60, InformationDomainEnum.StudentRegistration);

		/// <summary>
		/// Binds the row first, then makes the date required and the from, to and changed-by values
		/// read-only. Change flags are cleared last, so neither the loading nor these settings
		/// count as changes.
		/// </summary>
		public EnrolmentStatusLogEntry(DataRow row)
		{
			SqlBinding.BindAttribute(row, "log_id", logID);
			SqlBinding.BindAttribute(row, "changed_from_status", changedFrom);
			SqlBinding.BindAttribute(row, "changed_to_status", changedTo);
			SqlBinding.BindAttribute(row, "date_of_change", dateOfChange);
			SqlBinding.BindAttribute(row, "notes", notes);
			SqlBinding.BindAttribute(row, "changed_by", changedBy);
			dateOfChange.Required = true;
			changedFrom.ReadOnly = true;
			changedTo.ReadOnly = true;
			changedBy.ReadOnly = true;
			AbstractAttribute.ClearChangeFlags(this);
		}

		public IntegerAttribute LogIDAttribute { get { return logID; } }
		public StringAttribute ChangedFromAttribute { get { return changedFrom; } }
		public StringAttribute ChangedToAttribute { get { return changedTo; } }
		public DateAttribute DateOfChangeAttribute { get { return dateOfChange; } }
		public StringAttribute NotesAttribute { get { return notes; } }
		public StringAttribute ChangedByAttribute { get { return changedBy; } }
	}

	/// <summary>
	/// The log of a student's enrolment status changes; the date and notes of an entry can be
	/// corrected.
	/// </summary>
	public class EnrolmentStatusLogEntries : ArrayList
	{
		/// <summary>
		/// Builds one entry per table row, in row order.
		/// </summary>
		public EnrolmentStatusLogEntries(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new EnrolmentStatusLogEntry(row));
			}
		}

		/// <summary>
		/// Switches only the date and notes. The from, to and changed-by values stay read-only
		/// whatever is passed.
		/// </summary>
		public void SetReadOnly(bool readOnly)
		{
			foreach (EnrolmentStatusLogEntry entry in this)
			{
				entry.DateOfChangeAttribute.ReadOnly = readOnly;
				entry.NotesAttribute.ReadOnly = readOnly;
			}
		}

		/// <summary>
		/// &amp;= checks every entry, so each one records its failures.
		/// </summary>
		public bool Valid()
		{
			bool valid = true;
			foreach (EnrolmentStatusLogEntry entry in this)
			{
				valid &= AbstractAttribute.Valid(entry);
			}
			return valid;
		}

		/// <summary>The corrected entries (log_id, date_of_change, notes).</summary>
		public string GetSaveXML()
		{
			// Only entries with a changed attribute are sent. With none, the result is whatever
			// XMLContent gives for no rows.
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (EnrolmentStatusLogEntry entry in this)
			{
				if (AbstractAttribute.Changed(entry))
				{
					parameter.AppendData(entry.LogIDAttribute, entry.DateOfChangeAttribute, entry.NotesAttribute);
				}
			}
			return parameter.XMLContent("log_id", "date_of_change", "notes");
		}

		/// <summary>
		/// Clearing the flags, typically after a save, stops the same corrections being sent by the
		/// next GetSaveXML.
		/// </summary>
		public void ClearChangeFlags()
		{
			foreach (EnrolmentStatusLogEntry entry in this)
			{
				AbstractAttribute.ClearChangeFlags(entry);
			}
		}
	}
}
