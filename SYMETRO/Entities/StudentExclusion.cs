using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A kind of exclusion: fixed period ("FIXD"), permanent ("PERM") or lunchtime ("LNCH").
	/// </summary>
	public class ExclusionType : CodeDescriptionEntity
	{
		public const string FIXED_CODE = "FIXD";
		public const string PERMANENT_CODE = "PERM";

		public ExclusionType(int id, string code, string description) : base(id, code, description)
		{
		}
	}

	/// <summary>
	/// A session of the school day an exclusion starts or ends in (morning, afternoon...).
	/// </summary>
	public class ExclusionSession : CodeDescriptionEntity
	{
		public ExclusionSession(int id, string code, string description) : base(id, code, description)
		{
		}
	}

	/// <summary>
	/// The exclusion lookups: the kinds of exclusion, the sessions, and the results of committee
	/// hearings and appeals. A committee result of "REIN" reinstates the student.
	/// </summary>
	public static class ExclusionLookups
	{
		public const string REINSTATED_CODE = "REIN";

		private static AbstractCollection exclusionTypes = new AbstractCollection();
		private static AbstractCollection exclusionSessions = new AbstractCollection();
		private static CodeDescriptionCollection committeeResults = new CodeDescriptionCollection();
		private static CodeDescriptionCollection appealResults = new CodeDescriptionCollection();

		/// <summary>Takes the four lookups from the rows of their tables (id, code, description).</summary>
		public static void Populate(DataTable types, DataTable sessions, DataTable committee, DataTable appeals)
		{
			exclusionTypes = new AbstractCollection();
			foreach (DataRow row in types.Rows)
			{
				exclusionTypes.Add(new ExclusionType(Convert.ToInt32(row["exclusion_type_id"]), Convert.ToString(row["code"]), Convert.ToString(row["description"])));
			}
			exclusionSessions = new AbstractCollection();
			foreach (DataRow row in sessions.Rows)
			{
				exclusionSessions.Add(new ExclusionSession(Convert.ToInt32(row["session_id"]), Convert.ToString(row["code"]), Convert.ToString(row["description"])));
			}
			committeeResults = new CodeDescriptionCollection(committee, "result_id");
			appealResults = new CodeDescriptionCollection(appeals, "result_id");
		}

		public static AbstractCollection GetExclusionTypes() { return exclusionTypes; }
		public static AbstractCollection GetExclusionSessions() { return exclusionSessions; }
		public static AbstractCollection GetCommitteeResults() { return committeeResults; }
		public static AbstractCollection GetAppealResults() { return appealResults; }
	}

	/// <summary>
	/// A student's exclusion from school: its kind and dates (from a session of the start day to a
	/// session of the end day; a permanent exclusion has no end unless the student is reinstated),
	/// its length in days, the committee hearing and appeal, and its documents.
	/// </summary>
	public class StudentExclusion
	{
		private IntegerAttribute exclusionID = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		private IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		private EntityAttribute exclusionType = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(ExclusionLookups.GetExclusionTypes), true);
		private DateAttribute startDate = new DateAttribute(InformationDomainEnum.StudentRecord);
		private DateAttribute endDate = new DateAttribute(InformationDomainEnum.StudentRecord);
		private EntityAttribute startSession = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(ExclusionLookups.GetExclusionSessions));
		private EntityAttribute endSession = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(ExclusionLookups.GetExclusionSessions));
		private DoubleAttribute exclusionLength = new DoubleAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute reason = new StringAttribute(0, 255, InformationDomainEnum.StudentRecord);
		private EntityAttribute committeeResult = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(ExclusionLookups.GetCommitteeResults));
		private BoolAttribute exclusionAppeal = new BoolAttribute(InformationDomainEnum.StudentRecord);
		private EntityAttribute exclusionAppealResult = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(ExclusionLookups.GetAppealResults));
		private DoubleAttribute daysInCurrentYear = new DoubleAttribute(InformationDomainEnum.StudentRecord);
		private Documents documents = new Documents();
		private EntityLoadLevelEnum loadLevel = EntityLoadLevelEnum.FullyPopulated;
		private DateTime doa = Cache.DBMinDate;
		private DateTime dol = Cache.DBMaxDate;

		/// <summary>A new exclusion; it has no ID until saved.</summary>
		public StudentExclusion()
		{
			exclusionID.Value = -1;
			startDate.Required = true;
			startDate.Description = "Start Date";
			exclusionType.Description = "Exclusion Type";
		}

		/// <summary>An exclusion as a student's list holds it; its documents are loaded when it is opened.</summary>
		public StudentExclusion(DataRow row) : this()
		{
			SqlBinding.BindAttribute(row, "exclusion_id", exclusionID);
			SqlBinding.BindAttribute(row, "person_id", personID);
			SqlBinding.BindAttribute(row, "exclusion_type_id", exclusionType);
			SqlBinding.BindAttribute(row, "start_date", startDate);
			SqlBinding.BindAttribute(row, "end_date", endDate);
			SqlBinding.BindAttribute(row, "start_session_id", startSession);
			SqlBinding.BindAttribute(row, "end_session_id", endSession);
			SqlBinding.BindAttribute(row, "length", exclusionLength);
			SqlBinding.BindAttribute(row, "reason", reason);
			SqlBinding.BindAttribute(row, "committee_result_id", committeeResult);
			SqlBinding.BindAttribute(row, "appeal", exclusionAppeal);
			SqlBinding.BindAttribute(row, "appeal_result_id", exclusionAppealResult);
			SqlBinding.BindAttribute(row, "days_in_current_year", daysInCurrentYear);
			loadLevel = EntityLoadLevelEnum.PartiallyPopulated;
			ClearChangeFlags();
		}

		public IntegerAttribute ExclusionIdAttribute { get { return exclusionID; } }
		public EntityAttribute ExclusionTypeAttribute { get { return exclusionType; } }
		public DateAttribute StartDateAttribute { get { return startDate; } }
		public DateAttribute EndDateAttribute { get { return endDate; } }
		public EntityAttribute ExclusionSessionAttribute { get { return startSession; } }
		public EntityAttribute ExclusionEndTimeSessionAttribute { get { return endSession; } }
		public DoubleAttribute ExclusionLengthAttribute { get { return exclusionLength; } }
		public StringAttribute ReasonAttribute { get { return reason; } }
		public EntityAttribute CommitteeResultAttribute { get { return committeeResult; } }
		public BoolAttribute ExclusionAppealAttribute { get { return exclusionAppeal; } }
		public EntityAttribute ExclusionAppealResultAttribute { get { return exclusionAppealResult; } }

		public int ExclusionId
		{
			get { return exclusionID.Value; }
		}

		public int PersonID
		{
			get { return personID.Value; }
			set { personID.Value = value; }
		}

		public ExclusionType ExclusionType
		{
			get { return exclusionType.Value as ExclusionType; }
			set { exclusionType.Value = value; }
		}

		public DateTime StartDate
		{
			get { return startDate.Value; }
			set { startDate.Value = value; }
		}

		public DateTime EndDate
		{
			get { return endDate.Value; }
			set { endDate.Value = value; }
		}

		public ExclusionSession ExclusionSession
		{
			get { return startSession.Value as ExclusionSession; }
			set { startSession.Value = value; }
		}

		public ExclusionSession ExclusionEndTimeSession
		{
			get { return endSession.Value as ExclusionSession; }
			set { endSession.Value = value; }
		}

		/// <summary>The length in school days.</summary>
		public double ExclusionLength
		{
			get { return exclusionLength.Value; }
			set { exclusionLength.Value = value; }
		}

		/// <summary>The school days of the exclusion that fall in the current academic year.</summary>
		public double ExclusionDaysInCurrentYear
		{
			get { return daysInCurrentYear.Value; }
		}

		/// <summary>The committee hearing's result, or null when none is recorded.</summary>
		public IIDCodeDescriptionEntity CommitteeResult
		{
			get { return committeeResult.Value; }
			set { committeeResult.Value = value; }
		}

		public bool ExclusionAppeal
		{
			get { return exclusionAppeal.Value; }
			set { exclusionAppeal.Value = value; }
		}

		/// <summary>The appeal's result, or null when none is recorded.</summary>
		public IIDCodeDescriptionEntity ExclusionAppealResult
		{
			get { return exclusionAppealResult.Value; }
			set { exclusionAppealResult.Value = value; }
		}

		public bool IsPermanent
		{
			get { return ExclusionType != null && ExclusionType.Code == ExclusionType.PERMANENT_CODE; }
		}

		public bool IsFixed
		{
			get { return ExclusionType != null && ExclusionType.Code == ExclusionType.FIXED_CODE; }
		}

		/// <summary>A permanent exclusion the committee overturned: the student is reinstated.</summary>
		public bool IsReinstatedPermanent
		{
			get { return IsPermanent && CommitteeResult != null && CommitteeResult.Code == ExclusionLookups.REINSTATED_CODE; }
		}

		/// <summary>The student's admission date, which the exclusion must not start before.</summary>
		public DateTime DOA
		{
			get { return doa; }
			set { doa = value; }
		}

		/// <summary>The student's leaving date, which the exclusion must not end after.</summary>
		public DateTime DOL
		{
			get { return dol; }
			set { dol = value; }
		}

		public Documents Documents
		{
			get { return documents; }
		}

		/// <summary>FullyPopulated once its documents are loaded.</summary>
		public EntityLoadLevelEnum LoadLevel
		{
			get { return loadLevel; }
		}

		/// <summary>Takes the exclusion's documents from the first table.</summary>
		public void PopulateFurther(DataSet data)
		{
			if (data.Tables.Count > 0)
			{
				documents.Populate(data.Tables[0]);
			}
			loadLevel = EntityLoadLevelEnum.FullyPopulated;
		}

		public bool Changed()
		{
			return AbstractAttribute.Changed(this) || documents.Changed();
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
			documents.ClearChangeFlags();
		}

		public void Assign(StudentExclusion source)
		{
			exclusionID.Assign(source.exclusionID);
			personID.Assign(source.personID);
			exclusionType.Assign(source.exclusionType);
			startDate.Assign(source.startDate);
			endDate.Assign(source.endDate);
			startSession.Assign(source.startSession);
			endSession.Assign(source.endSession);
			exclusionLength.Assign(source.exclusionLength);
			reason.Assign(source.reason);
			committeeResult.Assign(source.committeeResult);
			exclusionAppeal.Assign(source.exclusionAppeal);
			exclusionAppealResult.Assign(source.exclusionAppealResult);
			daysInCurrentYear.Assign(source.daysInCurrentYear);
			documents.Assign(source.documents);
			doa = source.doa;
			dol = source.dol;
		}

		/// <summary>
		/// What is wrong with the exclusion: its own values, and dates outside the student's time
		/// on roll or an end before the start.
		/// </summary>
		public ValidationErrors Validate()
		{
			ValidationErrors errors = new ValidationErrors();
			AbstractAttribute.Valid(this, errors);
			if (!startDate.IsNull && startDate.Value.Date < doa.Date)
			{
				errors.Add(new ValidationError(Cache.UserInterfaceLabel("The exclusion must not start before the date of admission."), string.Empty, this));
			}
			if (!endDate.IsNull && endDate.Value.Date > dol.Date)
			{
				errors.Add(new ValidationError(Cache.UserInterfaceLabel("The exclusion must not end after the date of leaving."), string.Empty, this));
			}
			if (!startDate.IsNull && !endDate.IsNull && endDate.Value.Date < startDate.Value.Date)
			{
				errors.Add(new ValidationError(Cache.UserInterfaceLabel("The exclusion must not end before it starts."), string.Empty, this));
			}
			return errors;
		}

		/// <summary>The columns of the exclusions' save XML.</summary>
		public static string[] GetExclusionXMLColumnsNames()
		{
			return new string[] { "exclusion_id", "person_id", "exclusion_type_id", "start_date", "end_date", "start_session_id", "end_session_id", "length", "reason", "committee_result_id", "appeal", "appeal_result_id" };
		}

		public void AppendSaveXML(DatabaseXMLParameter parameter)
		{
			parameter.AppendData(exclusionID, personID, exclusionType, startDate, endDate, startSession, endSession, exclusionLength, reason, committeeResult, exclusionAppeal, exclusionAppealResult);
		}
	}

	/// <summary>
	/// A student's exclusions.
	/// </summary>
	public class StudentExclusions : ListAttribute
	{
		public StudentExclusions() : base(InformationDomainEnum.StudentRecord)
		{
		}

		public StudentExclusions(DataTable table) : this()
		{
			foreach (DataRow row in table.Rows)
			{
				Value.Add(new StudentExclusion(row));
			}
			ClearChangeFlag();
		}

		public void Add(StudentExclusion exclusion)
		{
			Value.Add(exclusion);
		}

		public void Remove(StudentExclusion exclusion)
		{
			Value.Remove(exclusion);
		}

		/// <summary>The exclusion at the position, or null for a position outside the list (such as -1).</summary>
		public StudentExclusion this[int index]
		{
			get { return index >= 0 && index < Value.Count ? (StudentExclusion)Value[index] : null; }
		}

		/// <summary>The position of the exclusion with the ID, or -1.</summary>
		public int IndexOf(int exclusionId)
		{
			for (int index = 0; index < Value.Count; index++)
			{
				if (((StudentExclusion)Value[index]).ExclusionId == exclusionId)
				{
					return index;
				}
			}
			return -1;
		}

		public IEnumerator GetEnumerator()
		{
			return Value.GetEnumerator();
		}

		public ValidationErrors Validate()
		{
			ValidationErrors errors = new ValidationErrors();
			foreach (StudentExclusion exclusion in Value)
			{
				errors.Add(exclusion.Validate());
			}
			return errors;
		}

		/// <summary>
		/// Adds the exclusions' rows: every exclusion (the save keeps exactly those sent, so one taken
		/// off the list is deleted), or with allExclusions false only those added or changed.
		/// </summary>
		public void GetSaveXMLContent(bool allExclusions, DatabaseXMLParameter parameter)
		{
			foreach (StudentExclusion exclusion in Value)
			{
				if (allExclusions || exclusion.ExclusionId <= 0 || exclusion.Changed())
				{
					exclusion.AppendSaveXML(parameter);
				}
			}
		}

		protected override bool isChanged()
		{
			if (base.isChanged())
			{
				return true;
			}
			foreach (StudentExclusion exclusion in Value)
			{
				if (exclusion.Changed())
				{
					return true;
				}
			}
			return false;
		}

		public override void ClearChangeFlag()
		{
			base.ClearChangeFlag();
			foreach (StudentExclusion exclusion in Value)
			{
				exclusion.ClearChangeFlags();
			}
		}
	}

	/// <summary>
	/// The base of entities that record where they stand against the database.
	/// </summary>
	public abstract class GeneralEntity
	{
		/// <summary>Where an entity stands against the database.</summary>
		public enum Status
		{
			Unchanged,
			New,
			Modified,
			Deleted
		}
	}

	/// <summary>
	/// A name a student had before (up to the date of change, when it was replaced).
	/// </summary>
	public class PreviousName
	{
		private IntegerAttribute previousNameID = new IntegerAttribute(InformationDomainEnum.Int210100);
		private StringAttribute surname = new StringAttribute(0, 60, InformationDomainEnum.Int210100);
		private StringAttribute forename = new StringAttribute(0, 60, InformationDomainEnum.Int210100);
		private StringAttribute middleName = new StringAttribute(0, 60, InformationDomainEnum.Int210100);
		private DateAttribute endDate = new DateAttribute(InformationDomainEnum.Int210100);
		private GeneralEntity.Status status = GeneralEntity.Status.New;

		public PreviousName()
		{
			endDate.Required = true;
			endDate.Description = "Date of Change";
		}

		public PreviousName(DataRow row) : this()
		{
			SqlBinding.BindAttribute(row, "previous_name_id", previousNameID);
			SqlBinding.BindAttribute(row, "surname", surname);
			SqlBinding.BindAttribute(row, "forename", forename);
			SqlBinding.BindAttribute(row, "midname", middleName);
			SqlBinding.BindAttribute(row, "date_of_change", endDate);
			status = GeneralEntity.Status.Unchanged;
			AbstractAttribute.ClearChangeFlags(this);
		}

		public IntegerAttribute PreviousNameIDAttribute { get { return previousNameID; } }
		public StringAttribute SurnameAttribute { get { return surname; } }
		public StringAttribute ForenameAttribute { get { return forename; } }
		public StringAttribute MiddleNameAttribute { get { return middleName; } }
		public DateAttribute EndDateAttribute { get { return endDate; } }

		/// <summary>The date of change: the last day the name was used.</summary>
		public DateTime EndDate
		{
			get { return endDate.Value; }
			set { endDate.Value = value; }
		}

		public GeneralEntity.Status Status
		{
			get { return status; }
			set { status = value; }
		}
	}

	/// <summary>
	/// A student's previous names; each date of change must be on or after the student's date of
	/// birth.
	/// </summary>
	public class PreviousNames : ListAttribute
	{
		private readonly DateAttribute dateOfBirth;

		public PreviousNames(InformationDomainEnum domain, DateAttribute dateOfBirth) : base(domain)
		{
			this.dateOfBirth = dateOfBirth;
		}

		/// <summary>Stops each name being changed.</summary>
		public void SetReadOnly()
		{
			ReadOnly = true;
			foreach (PreviousName name in Value)
			{
				name.SurnameAttribute.ReadOnly = true;
				name.ForenameAttribute.ReadOnly = true;
				name.MiddleNameAttribute.ReadOnly = true;
				name.EndDateAttribute.ReadOnly = true;
			}
		}

		/// <summary>Each name kept has valid values and a date of change not before the date of birth.</summary>
		public override bool Valid()
		{
			bool valid = base.Valid();
			foreach (PreviousName name in Value)
			{
				if (name.Status == GeneralEntity.Status.Deleted)
				{
					continue;
				}
				valid &= AbstractAttribute.Valid(name);
				if (dateOfBirth != null && !dateOfBirth.IsNull && !name.EndDateAttribute.IsNull && name.EndDate.Date < dateOfBirth.Value.Date)
				{
					valid = false;
				}
			}
			return valid;
		}
	}
}
