/*
 * Holds a student's sub-records: school histories, nationalities, medical conditions and events,
 * CTF attendance, nurture units and agency links. Each record is loaded from a DataRow, tracks
 * edits through its attributes, and is written back as one row of a save XML. A record's row
 * constructor binds columns to attributes and then clears the change flags, so only later edits
 * count. Each record keeps a Status enum whose number ends its save row. StudentSubRecords and
 * StudentSchoolHistorys hold the records as lists: they report a change when any entry is edited
 * or not Clean, and they reset entries to Clean. GetSaveXMLContent walks a list and collects the
 * rows of the records that need saving.
 */
using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>How fully an entity has been loaded: its own row only, or with its documents too.</summary>
	public enum EntityLoadLevelEnum
	{
		/// <summary>
		/// StudentDocumentedRecord starts at FullyPopulated. PopulateFurther sets
		/// PartiallyPopulated whether or not its data set held a table.
		/// </summary>
		PartiallyPopulated,
		FullyPopulated,
		Complete
	}

	/// <summary>Where a school-history entry stands against the database.</summary>
	public enum SchoolHistoryStatus { Clean, New, Modified, Destroyed }

	/// <summary>Where a nationality stands against the database.</summary>
	public enum NationalityStatus { Clean, New, Modified, Destroyed }

	/// <summary>Where a medical condition stands against the database.</summary>
	public enum MedicalConditionStatus { Clean, New, Modified, Destroyed }

	/// <summary>Where a medical event stands against the database.</summary>
	public enum MedicalEventStatus { Clean, New, Modified, Destroyed }

	/// <summary>Where a CTF attendance history stands against the database.</summary>
	public enum CTFAttendanceHistoryStatus { Clean, New, Modified, Destroyed }

	/// <summary>Where a link to an agency (e.g. a doctor's surgery) stands against the database; Pending waits for the agency to be saved.</summary>
	public enum AgencyStatus { Clean, New, Modified, Destroyed, Pending }

	/// <summary>
	/// A student's record held in one of the lists of the student (school history, medical
	/// condition...): its attributes know their changes, and its status tells the save whether it is
	/// new, changed or to be deleted. The status goes to the save XML as its number.
	/// </summary>
	public abstract class StudentSubRecord
	{
		/// <summary>
		/// Shared by every subclass. It is filled from the person_id column or from a constructor
		/// argument, and it goes into each save row.
		/// </summary>
		protected IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		/// <summary>
		/// Reused for every validation; Valid empties it first, so it holds only the errors of the
		/// latest run.
		/// </summary>
		protected ValidationErrors validationErrors = new ValidationErrors();

		/// <summary>
		/// Exposes the attribute itself rather than its value, so callers can bind to it or check
		/// its change state.
		/// </summary>
		public IntegerAttribute PersonIDAttribute
		{
			get { return personID; }
		}

		public ValidationErrors ValidationErrors
		{
			get { return validationErrors; }
		}

		/// <summary>True while the record's status is Clean: nothing to save.</summary>
		public abstract bool IsClean { get; }

		/// <summary>Sets the status back to Clean, as after a save.</summary>
		public abstract void MarkClean();

		/// <summary>Marks a Clean record whose values were edited as Modified, so the save updates it.</summary>
		protected abstract void markModified();

		/// <summary>The status as its number, as the save XML takes it.</summary>
		protected abstract int statusNumber { get; }

		/// <summary>The values of the record's row in the save XML, before the status.</summary>
		protected abstract object[] saveXMLValues();

		/// <summary>
		/// Adds the record's row (its values, then its status) when there is something to save: a
		/// Clean record whose values were edited goes as Modified.
		/// </summary>
		public void AppendSaveXML(DatabaseXMLParameter parameter)
		{
			// A record loaded from a row is Clean even after its values are edited. Without this
			// step, an edited record would add no row and the edit would be lost. For example, if
			// a loaded history's DOL is changed, the record becomes Modified and its row ends with
			// 2, because the Status enums number Clean 0, New 1, Modified 2 and Destroyed 3. A New
			// record stays New even when edited.
			if (IsClean && Changed())
			{
				markModified();
			}
			// New and Destroyed records are sent with their own numbers, and an agency link in
			// Pending is sent as 4. A Clean record with no edits adds nothing.
			if (!IsClean)
			{
				ArrayList values = new ArrayList(saveXMLValues());
				// The status goes last, to match the trailing "status" entry in every
				// SaveXMLColumns. For example, a nationality sends 5 values plus the status,
				// against its 6 column names.
				values.Add(statusNumber);
				parameter.AppendData(values.ToArray());
			}
		}

		/// <summary>
		/// Asks AbstractAttribute about this record's attributes. StudentDocumentedRecord extends
		/// the check to include its documents.
		/// </summary>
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

		public virtual bool Valid()
		{
			// Cleared first, so a record that passes no longer carries the messages from an
			// earlier failure.
			validationErrors.Clear();
			return AbstractAttribute.Valid(this, validationErrors);
		}

		/// <summary>Copies the value and null state of every attribute from a record of the same type.</summary>
		protected void assignAttributes(StudentSubRecord source)
		{
			// Attributes are paired by position in the lists AttributesOf returns. The source must
			// therefore be the same record type, or values would land in the wrong attributes.
			System.Collections.Generic.List<AbstractAttribute> targets = AbstractAttribute.AttributesOf(this);
			System.Collections.Generic.List<AbstractAttribute> sources = AbstractAttribute.AttributesOf(source);
			// The loop stops at the shorter list, so surplus attributes on either side are left
			// untouched.
			for (int index = 0; index < targets.Count && index < sources.Count; index++)
			{
				targets[index].Assign(sources[index]);
			}
		}
	}

	/// <summary>
	/// A school a history entry or attendance record is for.
	/// </summary>
	public class SchoolDetail
	{
		/// <summary>
		/// The school's id is an attribute so it can be bound from a row and sent in a save row.
		/// Name and status are plain strings and are not change-tracked.
		/// </summary>
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		private string name = string.Empty;
		private string status = string.Empty;

		public IntegerAttribute IDAttribute
		{
			get { return id; }
		}

		public int ID
		{
			get { return id.Value; }
			set { id.Value = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>The school's status code; "S" marks a special school, whose entries keep no leaving reason.</summary>
		public string Status
		{
			get { return status; }
			set { status = value; }
		}

		/// <summary>Takes the signed-in school.</summary>
		public void Assign(SignedInSchool school)
		{
			// A null school leaves the detail as it was. Status is never changed by this overload.
			if (school != null)
			{
				id.Value = school.SchoolId;
				name = school.SchoolName;
			}
		}

		public void Assign(SchoolDetail school)
		{
			// Copies the id through its attribute, so its null state comes across along with the
			// value.
			id.Assign(school.id);
			name = school.name;
			status = school.status;
		}

		public void Populate(DataRow row)
		{
			// school_id is always bound. Name and status are read only when the row carries those
			// columns; otherwise they keep their earlier values, which start as empty strings.
			SqlBinding.BindAttribute(row, "school_id", id);
			if (row.Table.Columns.Contains("school_name"))
			{
				// Convert.ToString turns a DBNull into an empty string, so a null name does not
				// throw.
				name = Convert.ToString(row["school_name"]);
			}
			if (row.Table.Columns.Contains("school_status"))
			{
				status = Convert.ToString(row["school_status"]);
			}
		}
	}

	/// <summary>
	/// The institution a leaver goes on to (university, college...).
	/// </summary>
	public class DestinationInstitution
	{
		/// <summary>
		/// Holds only an id, which is bound from destination_institution_id and sent in the
		/// history's save row.
		/// </summary>
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.StudentRecord);

		public IntegerAttribute IDAttribute
		{
			get { return id; }
		}
	}

	/// <summary>
	/// A student's time at one school: admission and leaving, the enrolment status, and for a
	/// leaver where they went.
	/// </summary>
	public class StudentSchoolHistory : StudentSubRecord
	{
		private IntegerAttribute historyID = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		private DateAttribute doa = new DateAttribute(InformationDomainEnum.StudentRecord);
		private DateAttribute dol = new DateAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute admissionNumber = new StringAttribute(0, 20, InformationDomainEnum.StudentAdmissionNumber);
		/// <summary>
		/// The lookup reference supplies the list of values this attribute may hold; the other
		/// EntityAttributes here follow the same pattern with their own lookups.
		/// </summary>
		private EntityAttribute destination = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(LookupCache.GetStudentDestinations));
		private StringAttribute destinationText = new StringAttribute(0, 255, InformationDomainEnum.StudentRecord);
		private EntityAttribute leavingReason = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(LookupCache.GetLeavingReasons));
		private EntityAttribute rollMode = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(LookupCache.GetDRAVITECEnrolmentStatuses));
		private BoolAttribute studentTakingGapYear = new BoolAttribute(InformationDomainEnum.StudentRecord);
		private DateAttribute destExpctStartDate = new DateAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute cmlFileSent = new StringAttribute(0, 1, InformationDomainEnum.StudentRecord);
		private StringAttribute cmjFileSent = new StringAttribute(0, 1, InformationDomainEnum.StudentRecord);
		private EntityAttribute groundForRemoval = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(LookupCache.GetStudentGroundsForRemovals));
		private EntityAttribute apAdmissionReason = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(LookupCache.GetReasonForAPadmission));
		/// <summary>
		/// Read from the row but not among the save values, so edits to it are not written back by
		/// AppendSaveXML.
		/// </summary>
		private StringAttribute current = new StringAttribute(0, 1, InformationDomainEnum.StudentRecord);
		/// <summary>
		/// The school's id is sent as the second column of the save row, and its name and status
		/// come from the same row when the row has those columns.
		/// </summary>
		private SchoolDetail school = new SchoolDetail();
		private DestinationInstitution destinationInstitution = new DestinationInstitution();

		/// <summary>
		/// A public field. Callers set New or Destroyed directly; AppendSaveXML and MarkClean
		/// change it as well.
		/// </summary>
		public SchoolHistoryStatus Status = SchoolHistoryStatus.Clean;

		public override bool IsClean
		{
			get { return Status == SchoolHistoryStatus.Clean; }
		}

		public override void MarkClean()
		{
			Status = SchoolHistoryStatus.Clean;
		}

		protected override void markModified()
		{
			Status = SchoolHistoryStatus.Modified;
		}

		protected override int statusNumber
		{
			get { return (int)Status; }
		}

		/// <summary>The columns of the history's row in the save XML.</summary>
		public static readonly string[] SaveXMLColumns = { "school_history_id", "school_id", "person_id", "doa", "dol", "admission_number", "destination_id", "destination_text", "leaving_reason_id", "roll_mode_id", "taking_gap_year", "destination_institution_id", "dest_expected_start_date", "cml_file_sent", "cmj_file_sent", "grounds_for_removal_id", "ap_admission_reason_id", "status" };

		/// <summary>
		/// The order must match SaveXMLColumns without its final "status": 17 values here against
		/// 18 names.
		/// </summary>
		protected override object[] saveXMLValues()
		{
			return new object[] { historyID, school.IDAttribute, personID, doa, dol, admissionNumber, destination, destinationText, leavingReason, rollMode,
				studentTakingGapYear, destinationInstitution.IDAttribute, destExpctStartDate, cmlFileSent, cmjFileSent, groundForRemoval, apAdmissionReason };
		}

		public StudentSchoolHistory()
		{
		}

		/// <summary>
		/// Used for a new entry, whose other attributes start at their defaults.
		/// </summary>
		public StudentSchoolHistory(int personId)
		{
			personID.Value = personId;
		}

		public StudentSchoolHistory(DataRow row)
		{
			// Each BindAttribute copies one column into the attribute of the same meaning; the
			// school detail reads its own columns afterwards.
			SqlBinding.BindAttribute(row, "school_history_id", historyID);
			SqlBinding.BindAttribute(row, "person_id", personID);
			SqlBinding.BindAttribute(row, "doa", doa);
			SqlBinding.BindAttribute(row, "dol", dol);
			SqlBinding.BindAttribute(row, "admission_number", admissionNumber);
			SqlBinding.BindAttribute(row, "destination_id", destination);
			SqlBinding.BindAttribute(row, "destination_text", destinationText);
			SqlBinding.BindAttribute(row, "leaving_reason_id", leavingReason);
			SqlBinding.BindAttribute(row, "roll_mode_id", rollMode);
			SqlBinding.BindAttribute(row, "taking_gap_year", studentTakingGapYear);
			SqlBinding.BindAttribute(row, "destination_institution_id", destinationInstitution.IDAttribute);
			SqlBinding.BindAttribute(row, "dest_expected_start_date", destExpctStartDate);
			SqlBinding.BindAttribute(row, "cml_file_sent", cmlFileSent);
			SqlBinding.BindAttribute(row, "cmj_file_sent", cmjFileSent);
			SqlBinding.BindAttribute(row, "grounds_for_removal_id", groundForRemoval);
			SqlBinding.BindAttribute(row, "ap_admission_reason_id", apAdmissionReason);
			SqlBinding.BindAttribute(row, "current", current);
			school.Populate(row);
			// Runs last, so the values just loaded are not counted as edits. Without it, every
			// loaded history would be sent back as Modified.
			ClearChangeFlags();
		}

		public IntegerAttribute HistoryIDAttribute { get { return historyID; } }
		public DateAttribute DOAAttribute { get { return doa; } }
		public DateAttribute DOLAttribute { get { return dol; } }
		public StringAttribute AdmissionNumberAttribute { get { return admissionNumber; } }
		public EntityAttribute DestinationAttribute { get { return destination; } }
		public StringAttribute DestinationTextAttribute { get { return destinationText; } }
		public EntityAttribute LeavingReasonAttribute { get { return leavingReason; } }
		public EntityAttribute RollModeAttribute { get { return rollMode; } }
		public BoolAttribute StudentTakingGapYearAttribute { get { return studentTakingGapYear; } }
		public DateAttribute DestExpctStartDateAttribute { get { return destExpctStartDate; } }
		public StringAttribute CML_file_sent { get { return cmlFileSent; } }
		public StringAttribute CMJ_file_sent { get { return cmjFileSent; } }
		public EntityAttribute GroundForRemovalAttribute { get { return groundForRemoval; } }
		public EntityAttribute APAdmissionReasonAttribute { get { return apAdmissionReason; } }

		public SchoolDetail School
		{
			get { return school; }
		}

		public DestinationInstitution DestinationInstitution
		{
			get { return destinationInstitution; }
		}

		public DateTime DOA
		{
			get { return doa.Value; }
			set { doa.Value = value; }
		}

		public DateTime DOL
		{
			get { return dol.Value; }
			set { dol.Value = value; }
		}

		public string AdmissionNumber
		{
			get { return admissionNumber.Value; }
			set { admissionNumber.Value = value; }
		}

		public StudentDestination Destination
		{
			get { return destination.Value as StudentDestination; }
			set { destination.Value = value; }
		}

		public string DestinationText
		{
			get { return destinationText.Value; }
			set { destinationText.Value = value; }
		}

		public DRAVITECEnrolmentStatus RollMode
		{
			get { return rollMode.Value as DRAVITECEnrolmentStatus; }
			set { rollMode.Value = value; }
		}

		public bool StudentTakingGapYear
		{
			get { return studentTakingGapYear.Value; }
			set { studentTakingGapYear.Value = value; }
		}

		public DateTime DestExptStartDate
		{
			get { return destExpctStartDate.Value; }
			set { destExpctStartDate.Value = value; }
		}

		public StudentGroundsForRemoval StudentGroundsForRemoval
		{
			get { return groundForRemoval.Value as StudentGroundsForRemoval; }
			set { groundForRemoval.Value = value; }
		}

		public APProviderReason APProviderReason
		{
			get { return apAdmissionReason.Value as APProviderReason; }
			set { apAdmissionReason.Value = value; }
		}

		/// <summary>"T" for the entry of the student's current time at a school, else "F".</summary>
		public string Current
		{
			get { return current.Value; }
			set { current.Value = value; }
		}

		/// <summary>True for the current entry at the signed-in school.</summary>
		public static bool IsCurrentForThisSchool(StudentSchoolHistory history)
		{
			// The match on "T" is case-sensitive. With no signed-in school, the result is false
			// rather than an error.
			return history.Current == "T" && Cache.CurrentSchool != null && history.School.ID == Cache.CurrentSchool.SchoolId;
		}

		public void Assign(StudentSchoolHistory source)
		{
			// The school and the destination institution are copied explicitly after the
			// attributes, from the source's own objects.
			assignAttributes(source);
			school.Assign(source.school);
			destinationInstitution.IDAttribute.Assign(source.destinationInstitution.IDAttribute);
		}
	}

	/// <summary>
	/// The school histories of a student, oldest first.
	/// </summary>
	public class StudentSchoolHistorys : ListAttribute
	{
		public StudentSchoolHistorys() : base(InformationDomainEnum.StudentRecord)
		{
		}

		/// <summary>
		/// Adds one history for each table row, keeping the table's order.
		/// </summary>
		public StudentSchoolHistorys(DataTable table) : this()
		{
			foreach (DataRow row in table.Rows)
			{
				Value.Add(new StudentSchoolHistory(row));
			}
			// Called after the adds, so a freshly loaded list reports no change; it also resets
			// every entry to Clean.
			ClearChangeFlag();
		}

		public void Add(StudentSchoolHistory history)
		{
			Value.Add(history);
		}

		public void Remove(StudentSchoolHistory history)
		{
			Value.Remove(history);
		}

		/// <summary>The current entry at the signed-in school, or null.</summary>
		public StudentSchoolHistory CurrentForThisSchool
		{
			get
			{
				// Returns the first matching entry in list order. If several entries qualify, the
				// later ones are never returned.
				foreach (StudentSchoolHistory history in Value)
				{
					if (StudentSchoolHistory.IsCurrentForThisSchool(history))
					{
						return history;
					}
				}
				return null;
			}
		}

		protected override bool isChanged()
		{
			// The base check covers the list itself; the entry scan adds edits made inside the
			// entries.
			return base.isChanged() || anyEntryChanged();
		}

		private bool anyEntryChanged()
		{
			foreach (StudentSchoolHistory history in Value)
			{
				// The Status test catches a New or Destroyed entry whose attributes were never
				// edited.
				if (history.Status != SchoolHistoryStatus.Clean || history.Changed())
				{
					return true;
				}
			}
			return false;
		}

		public override void ClearChangeFlag()
		{
			// Sets Status directly to Clean, which does the same as MarkClean, after clearing each
			// entry's own change flags.
			base.ClearChangeFlag();
			foreach (StudentSchoolHistory history in Value)
			{
				history.ClearChangeFlags();
				history.Status = SchoolHistoryStatus.Clean;
			}
		}
	}

	/// <summary>The nationality edited on the nationality dialog.</summary>
	public interface INationality
	{
		/// <summary>
		/// Gives the nationality dialog the nation attribute to edit without tying it to
		/// StudentNationality.
		/// </summary>
		EntityAttribute NationAttribute { get; }
	}

	/// <summary>
	/// One of a student's nationalities, with its passport.
	/// </summary>
	public class StudentNationality : StudentSubRecord, INationality
	{
		private IntegerAttribute nationalityID = new IntegerAttribute(InformationDomainEnum.StudentPersonal);
		/// <summary>
		/// Nationality attributes belong to the StudentPersonal domain, unlike the StudentRecord
		/// domain used by the other records here.
		/// </summary>
		private EntityAttribute nation = new EntityAttribute(InformationDomainEnum.StudentPersonal, new AbstractCollectionReference(LookupCache.GetNations), true);
		private StringAttribute passportNumber = new StringAttribute(0, 30, InformationDomainEnum.StudentPersonal);
		private DateAttribute passportExpiry = new DateAttribute(InformationDomainEnum.StudentPersonal);

		public NationalityStatus Status = NationalityStatus.Clean;

		public override bool IsClean
		{
			get { return Status == NationalityStatus.Clean; }
		}

		public override void MarkClean()
		{
			Status = NationalityStatus.Clean;
		}

		protected override void markModified()
		{
			Status = NationalityStatus.Modified;
		}

		protected override int statusNumber
		{
			get { return (int)Status; }
		}

		/// <summary>The columns of the record's row in the save XML.</summary>
		public static readonly string[] SaveXMLColumns = { "nationality_id", "person_id", "nation_id", "passport_number", "passport_expiry", "status" };

		protected override object[] saveXMLValues()
		{
			// Five values, matching the first five of its six SaveXMLColumns.
			return new object[] { nationalityID, personID, nation, passportNumber, passportExpiry };
		}

		public StudentNationality()
		{
		}

		public StudentNationality(DataRow row)
		{
			SqlBinding.BindAttribute(row, "nationality_id", nationalityID);
			SqlBinding.BindAttribute(row, "person_id", personID);
			SqlBinding.BindAttribute(row, "nation_id", nation);
			SqlBinding.BindAttribute(row, "passport_number", passportNumber);
			SqlBinding.BindAttribute(row, "passport_expiry", passportExpiry);
			// Clears the flags so the loaded nation and passport are not counted as edits.
			ClearChangeFlags();
		}

		public IntegerAttribute NationalityIDAttribute { get { return nationalityID; } }
		public EntityAttribute NationAttribute { get { return nation; } }
		public StringAttribute PassportNumberAttribute { get { return passportNumber; } }
		public DateAttribute PassportExpiryAttribute { get { return passportExpiry; } }

		public void Assign(StudentNationality source)
		{
			// Relies on the positional pairing in assignAttributes, so the source must also be a
			// StudentNationality.
			assignAttributes(source);
		}
	}

	/// <summary>
	/// A student's record with documents, which are loaded when the record is first opened.
	/// </summary>
	public abstract class StudentDocumentedRecord : StudentSubRecord
	{
		/// <summary>
		/// Owned by the record. Its changes count as changes to the record, but its contents are
		/// not among the values of the record's save row.
		/// </summary>
		private Documents documents = new Documents();
		/// <summary>
		/// Starts at FullyPopulated until PopulateFurther runs.
		/// </summary>
		private EntityLoadLevelEnum loadLevel = EntityLoadLevelEnum.FullyPopulated;

		public Documents Documents
		{
			get { return documents; }
		}

		/// <summary>PartiallyPopulated once the documents have been loaded as well.</summary>
		public EntityLoadLevelEnum LoadLevel
		{
			get { return loadLevel; }
		}

		/// <summary>Takes the record's documents from the first table.</summary>
		public void PopulateFurther(DataSet data)
		{
			// With an empty data set the documents stay as they were, yet the load level still
			// moves on.
			if (data.Tables.Count > 0)
			{
				documents.Populate(data.Tables[0]);
			}
			loadLevel = EntityLoadLevelEnum.PartiallyPopulated;
		}

		public override bool Changed()
		{
			// An edit to the documents alone makes the record Changed. AppendSaveXML then marks a
			// Clean record Modified and sends its unchanged attribute values.
			return base.Changed() || documents.Changed();
		}

		public override void ClearChangeFlags()
		{
			base.ClearChangeFlags();
			// Also called from the row constructors of the subclasses, so documents present at
			// load time are not counted as edits.
			documents.ClearChangeFlags();
		}

		protected void assignRecord(StudentDocumentedRecord source)
		{
			assignAttributes(source);
			// Copies the attributes and then the documents, so an edit dialog's copy carries both.
			documents.Assign(source.documents);
		}
	}

	/// <summary>
	/// A medical condition of a student, with its documents (loaded when first opened).
	/// </summary>
	public class StudentMedicalCondition : StudentDocumentedRecord
	{
		private IntegerAttribute perMedicalConditionID = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		private EntityAttribute condition = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(LookupCache.GetMedicalConditions), true);
		private DateAttribute startDate = new DateAttribute(InformationDomainEnum.StudentRecord);
		private DateAttribute endDate = new DateAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute notes = new StringAttribute(0, 2000, InformationDomainEnum.StudentRecord);

		public MedicalConditionStatus Status = MedicalConditionStatus.Clean;

		public override bool IsClean
		{
			get { return Status == MedicalConditionStatus.Clean; }
		}

		public override void MarkClean()
		{
			Status = MedicalConditionStatus.Clean;
		}

		protected override void markModified()
		{
			Status = MedicalConditionStatus.Modified;
		}

		protected override int statusNumber
		{
			get { return (int)Status; }
		}

		/// <summary>The columns of the record's row in the save XML.</summary>
		public static readonly string[] SaveXMLColumns = { "per_medical_condition_id", "person_id", "medical_condition_id", "start_date", "end_date", "notes", "status" };

		protected override object[] saveXMLValues()
		{
			// Six values against seven column names; the status fills the last.
			return new object[] { perMedicalConditionID, personID, condition, startDate, endDate, notes };
		}

		public StudentMedicalCondition()
		{
		}

		/// <summary>A condition as the student's load lists it: its documents are loaded when it is opened.</summary>
		public StudentMedicalCondition(DataRow row)
		{
			SqlBinding.BindAttribute(row, "per_medical_condition_id", perMedicalConditionID);
			SqlBinding.BindAttribute(row, "person_id", personID);
			SqlBinding.BindAttribute(row, "medical_condition_id", condition);
			SqlBinding.BindAttribute(row, "start_date", startDate);
			SqlBinding.BindAttribute(row, "end_date", endDate);
			SqlBinding.BindAttribute(row, "notes", notes);
			// Runs after the binds, and through the override it also clears the document flags.
			ClearChangeFlags();
		}

		public IntegerAttribute PerMedicalConditionIdAttribute { get { return perMedicalConditionID; } }
		public EntityAttribute ConditionAttribute { get { return condition; } }
		public DateAttribute StartDateAttribute { get { return startDate; } }
		public DateAttribute EndDateAttribute { get { return endDate; } }
		public StringAttribute NotesAttribute { get { return notes; } }

		/// <summary>
		/// Read-only; the id is set only by binding from a row or by Assign.
		/// </summary>
		public int PerMedicalConditionId
		{
			get { return perMedicalConditionID.Value; }
		}

		public int PersonId
		{
			get { return personID.Value; }
		}

		public void Assign(StudentMedicalCondition source)
		{
			assignRecord(source);
		}
	}

	/// <summary>
	/// A medical event of a student (an accident, a visit to hospital...), with its documents.
	/// </summary>
	public class StudentMedicalEvent : StudentDocumentedRecord
	{
		private IntegerAttribute perMedicalEventID = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		/// <summary>
		/// Each event is picked from the medical events lookup.
		/// </summary>
		private EntityAttribute medicalEvent = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(LookupCache.GetMedicalEvents), true);
		private DateAttribute eventDate = new DateAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute notes = new StringAttribute(0, 2000, InformationDomainEnum.StudentRecord);

		public MedicalEventStatus Status = MedicalEventStatus.Clean;

		public override bool IsClean
		{
			get { return Status == MedicalEventStatus.Clean; }
		}

		public override void MarkClean()
		{
			Status = MedicalEventStatus.Clean;
		}

		protected override void markModified()
		{
			Status = MedicalEventStatus.Modified;
		}

		protected override int statusNumber
		{
			get { return (int)Status; }
		}

		/// <summary>The columns of the record's row in the save XML.</summary>
		public static readonly string[] SaveXMLColumns = { "per_medical_event_id", "person_id", "medical_event_id", "event_date", "notes", "status" };

		protected override object[] saveXMLValues()
		{
			// Five values, matching the first five of its six columns.
			return new object[] { perMedicalEventID, personID, medicalEvent, eventDate, notes };
		}

		public StudentMedicalEvent()
		{
		}

		public StudentMedicalEvent(DataRow row)
		{
			SqlBinding.BindAttribute(row, "per_medical_event_id", perMedicalEventID);
			SqlBinding.BindAttribute(row, "person_id", personID);
			SqlBinding.BindAttribute(row, "medical_event_id", medicalEvent);
			SqlBinding.BindAttribute(row, "event_date", eventDate);
			SqlBinding.BindAttribute(row, "notes", notes);
			// Leaves the loaded event Clean and unflagged until the user edits it.
			ClearChangeFlags();
		}

		public IntegerAttribute PerMedicalEventIdAttribute { get { return perMedicalEventID; } }
		public EntityAttribute MedicalEventAttribute { get { return medicalEvent; } }
		public DateAttribute EventDateAttribute { get { return eventDate; } }
		public StringAttribute NotesAttribute { get { return notes; } }

		public int PerMedicalEventId
		{
			get { return perMedicalEventID.Value; }
		}

		public int PersonId
		{
			get { return personID.Value; }
		}

		public void Assign(StudentMedicalEvent source)
		{
			assignRecord(source);
		}
	}

	/// <summary>
	/// A student's attendance at a previous school as a common transfer file brought it in.
	/// </summary>
	public class CTFAttendanceHistory : StudentSubRecord
	{
		private IntegerAttribute historyID = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute academicYear = new StringAttribute(0, 9, InformationDomainEnum.StudentRecord);
		/// <summary>
		/// The four session counts are integers with a leading 0 argument. Their values go to the
		/// save row in the order possible, attended, authorised, unauthorised.
		/// </summary>
		private IntegerAttribute sessionsPossible = new IntegerAttribute(0, InformationDomainEnum.StudentRecord);
		private IntegerAttribute sessionsAttended = new IntegerAttribute(0, InformationDomainEnum.StudentRecord);
		private IntegerAttribute sessionsAuthorised = new IntegerAttribute(0, InformationDomainEnum.StudentRecord);
		private IntegerAttribute sessionsUnauthorised = new IntegerAttribute(0, InformationDomainEnum.StudentRecord);
		private SchoolDetail school = new SchoolDetail();

		public CTFAttendanceHistoryStatus Status = CTFAttendanceHistoryStatus.Clean;

		public override bool IsClean
		{
			get { return Status == CTFAttendanceHistoryStatus.Clean; }
		}

		public override void MarkClean()
		{
			Status = CTFAttendanceHistoryStatus.Clean;
		}

		protected override void markModified()
		{
			Status = CTFAttendanceHistoryStatus.Modified;
		}

		protected override int statusNumber
		{
			get { return (int)Status; }
		}

		/// <summary>The columns of the record's row in the save XML.</summary>
		public static readonly string[] SaveXMLColumns = { "ctf_attendance_id", "person_id", "school_id", "academic_year", "sessions_possible", "sessions_attended", "sessions_authorised", "sessions_unauthorised", "status" };

		protected override object[] saveXMLValues()
		{
			// The school id is the third value, after the person id, matching "school_id" in
			// SaveXMLColumns; the school's name is not sent.
			return new object[] { historyID, personID, school.IDAttribute, academicYear, sessionsPossible, sessionsAttended, sessionsAuthorised, sessionsUnauthorised };
		}

		public CTFAttendanceHistory(int personId)
		{
			// The only way to make a new entry; it ties the record to its person before any other
			// value is set.
			personID.Value = personId;
		}

		public CTFAttendanceHistory(DataRow row)
		{
			SqlBinding.BindAttribute(row, "ctf_attendance_id", historyID);
			SqlBinding.BindAttribute(row, "person_id", personID);
			SqlBinding.BindAttribute(row, "academic_year", academicYear);
			SqlBinding.BindAttribute(row, "sessions_possible", sessionsPossible);
			SqlBinding.BindAttribute(row, "sessions_attended", sessionsAttended);
			SqlBinding.BindAttribute(row, "sessions_authorised", sessionsAuthorised);
			SqlBinding.BindAttribute(row, "sessions_unauthorised", sessionsUnauthorised);
			// The school is read after the attendance columns, from the same row.
			school.Populate(row);
			ClearChangeFlags();
		}

		public IntegerAttribute HistoryIDAttribute { get { return historyID; } }
		public StringAttribute AcademicYearAttribute { get { return academicYear; } }

		public SchoolDetail School
		{
			get { return school; }
		}

		public int SessionsPossible
		{
			get { return sessionsPossible.Value; }
			set { sessionsPossible.Value = value; }
		}

		public int SessionsAttended
		{
			get { return sessionsAttended.Value; }
			set { sessionsAttended.Value = value; }
		}

		public int SessionsAuthorised
		{
			get { return sessionsAuthorised.Value; }
			set { sessionsAuthorised.Value = value; }
		}

		public int SessionsUnauthorised
		{
			get { return sessionsUnauthorised.Value; }
			set { sessionsUnauthorised.Value = value; }
		}

		public void Assign(CTFAttendanceHistory source)
		{
			assignAttributes(source);
			// The school is copied separately because it is a plain object rather than an
			// attribute.
			school.Assign(source.school);
		}
	}

	/// <summary>
	/// A student's time in a nurture unit.
	/// </summary>
	public class StudentNurtureUnit : StudentSubRecord
	{
		/// <summary>Where a nurture unit record stands against the database.</summary>
		public enum EnumNurUnitStatus { Clean, New, Modified, Destroyed }

		/// <summary>
		/// Nurture units carry their own status enum, nested in the class, with the same four
		/// values as the others.
		/// </summary>
		private IntegerAttribute nurtureUnitID = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		private DateAttribute startDate = new DateAttribute(InformationDomainEnum.StudentRecord);
		private DateAttribute endDate = new DateAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute notes = new StringAttribute(0, 255, InformationDomainEnum.StudentRecord);

		public EnumNurUnitStatus Status = EnumNurUnitStatus.Clean;

		public override bool IsClean
		{
			get { return Status == EnumNurUnitStatus.Clean; }
		}

		public override void MarkClean()
		{
			Status = EnumNurUnitStatus.Clean;
		}

		protected override void markModified()
		{
			Status = EnumNurUnitStatus.Modified;
		}

		protected override int statusNumber
		{
			get { return (int)Status; }
		}

		/// <summary>The columns of the record's row in the save XML.</summary>
		public static readonly string[] SaveXMLColumns = { "nurture_unit_id", "person_id", "start_date", "end_date", "notes", "status" };

		protected override object[] saveXMLValues()
		{
			// Five values against six columns.
			return new object[] { nurtureUnitID, personID, startDate, endDate, notes };
		}

		/// <summary>
		/// A new unit gets its person at construction; its id stays at its default until the record
		/// is saved and reloaded.
		/// </summary>
		public StudentNurtureUnit(int personId)
		{
			personID.Value = personId;
		}

		public StudentNurtureUnit(DataRow row)
		{
			SqlBinding.BindAttribute(row, "nurture_unit_id", nurtureUnitID);
			SqlBinding.BindAttribute(row, "person_id", personID);
			SqlBinding.BindAttribute(row, "start_date", startDate);
			SqlBinding.BindAttribute(row, "end_date", endDate);
			SqlBinding.BindAttribute(row, "notes", notes);
			ClearChangeFlags();
		}

		public IntegerAttribute NurtureUnitIDAttribute { get { return nurtureUnitID; } }
		public DateAttribute StartDateAttribute { get { return startDate; } }
		public DateAttribute EndDateAttribute { get { return endDate; } }
		public StringAttribute NotesAttribute { get { return notes; } }

		public void Assign(StudentNurtureUnit source)
		{
			assignAttributes(source);
		}
	}

	/// <summary>
	/// A student's link to an agency, such as the doctor's surgery the student is registered with.
	/// </summary>
	public class AgencyLinkedStudent : StudentSubRecord
	{
		private IntegerAttribute linkID = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		private IntegerAttribute agencyID = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		/// <summary>
		/// The agency and doctor names are bound from the row but not sent in the save row; only
		/// the ids are written.
		/// </summary>
		private StringAttribute agencyName = new StringAttribute(0, 100, InformationDomainEnum.StudentRecord);
		private IntegerAttribute doctorID = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute doctorName = new StringAttribute(0, 100, InformationDomainEnum.StudentRecord);

		public AgencyStatus Status = AgencyStatus.Clean;

		public override bool IsClean
		{
			get { return Status == AgencyStatus.Clean; }
		}

		public override void MarkClean()
		{
			Status = AgencyStatus.Clean;
		}

		protected override void markModified()
		{
			Status = AgencyStatus.Modified;
		}

		protected override int statusNumber
		{
			get { return (int)Status; }
		}

		/// <summary>The columns of the record's row in the save XML.</summary>
		public static readonly string[] SaveXMLColumns = { "agency_link_id", "person_id", "agency_id", "doctor_id", "status" };

		protected override object[] saveXMLValues()
		{
			// Four values, matching the first four of the five column names.
			return new object[] { linkID, personID, agencyID, doctorID };
		}

		public AgencyLinkedStudent()
		{
		}

		/// <summary>
		/// agency_name and doctor_name are bound here so the link can show names without looking
		/// the agencies up.
		/// </summary>
		public AgencyLinkedStudent(DataRow row)
		{
			SqlBinding.BindAttribute(row, "agency_link_id", linkID);
			SqlBinding.BindAttribute(row, "person_id", personID);
			SqlBinding.BindAttribute(row, "agency_id", agencyID);
			SqlBinding.BindAttribute(row, "agency_name", agencyName);
			SqlBinding.BindAttribute(row, "doctor_id", doctorID);
			SqlBinding.BindAttribute(row, "doctor_name", doctorName);
			ClearChangeFlags();
		}

		public IntegerAttribute LinkIDAttribute { get { return linkID; } }
		public IntegerAttribute AgencyIDAttribute { get { return agencyID; } }
		public StringAttribute AgencyNameAttribute { get { return agencyName; } }
		public IntegerAttribute DoctorIDAttribute { get { return doctorID; } }
		public StringAttribute DoctorNameAttribute { get { return doctorName; } }

		public void Assign(AgencyLinkedStudent source)
		{
			assignAttributes(source);
		}
	}

	/// <summary>
	/// One list of a student's records (medical conditions, attendance histories...): it is changed
	/// when an entry is added or removed, or an entry itself has changed or is not Clean.
	/// </summary>
	public class StudentSubRecords : ListAttribute
	{
		public StudentSubRecords() : base(InformationDomainEnum.StudentRecord)
		{
		}

		/// <summary>
		/// Accepts any sub-record type, but GetSaveXMLContent matches rows to a single column list,
		/// so one list should hold one record type.
		/// </summary>
		public void Add(StudentSubRecord record)
		{
			Value.Add(record);
		}

		public void Remove(StudentSubRecord record)
		{
			Value.Remove(record);
		}

		protected override bool isChanged()
		{
			// An added or removed entry is reported by the base check before any entry is scanned.
			if (base.isChanged())
			{
				return true;
			}
			foreach (StudentSubRecord record in Value)
			{
				// Checks both edits and Status, so a New entry with default values still counts as
				// a change.
				if (record.Changed() || !record.IsClean)
				{
					return true;
				}
			}
			return false;
		}

		public override void ClearChangeFlag()
		{
			// After a save this resets every entry to Clean, so the next AppendSaveXML sends only
			// later edits.
			base.ClearChangeFlag();
			foreach (StudentSubRecord record in Value)
			{
				record.ClearChangeFlags();
				record.MarkClean();
			}
		}

		public override void UndoChanges()
		{
			base.UndoChanges();
			foreach (StudentSubRecord record in Value)
			{
				// Each record undoes its own attribute edits; statuses are left as they are.
				record.UndoChanges();
			}
		}

		public override bool Valid()
		{
			bool valid = base.Valid();
			foreach (StudentSubRecord record in Value)
			{
				// Uses &= rather than &&, so every record is validated and fills its errors even
				// after an earlier one fails.
				valid &= record.Valid();
			}
			return valid;
		}

		/// <summary>The records added, changed or to be deleted, as rows of the columns given (the records' SaveXMLColumns).</summary>
		public string GetSaveXMLContent(string[] columnNames)
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (StudentSubRecord record in Value)
			{
				// This may switch edited Clean records to Modified, so the list's statuses change
				// as a side effect of building the XML.
				record.AppendSaveXML(parameter);
			}
			// Rows are matched to names by position, so the names passed must be the
			// SaveXMLColumns of the records in this list.
			return parameter.XMLContent(columnNames);
		}
	}
}
