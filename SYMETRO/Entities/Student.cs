/*
 * Builds a student's record from a set of result tables, indexed by the TABLE_ constants, and
 * keeps its dated group memberships in step with the single-valued group attributes that forms
 * show. The table load binds the main row first, so PersonID is known. It then rebuilds the
 * registration and cultural membership details stamped with that ID and the effective date, and
 * fills each later part only when its table is present. Last, refreshGroups sets each group
 * attribute from the membership in force on the effective date. The Set* methods go the other way,
 * writing an attribute's chosen group back into its membership collection over a date range, while
 * Valid, Changed, ClearChangeFlags and UndoChanges walk the parts one by one.
 */
using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>The outcome of loading, saving or undoing a student record.</summary>
	public enum StudentEditResult
	{
		Success,
		Failure,
		Unknown
	}

	/// <summary>
	/// A student's contacts and siblings.
	/// </summary>
	public class StudentFamilyDetails
	{
		/// <summary>
		/// Both lists start empty, so a student whose load has no contact or sibling tables still
		/// has lists to read; the table load swaps in lists built from its tables through the
		/// setters below.
		/// </summary>
		private StudentContacts studentContacts = new StudentContacts();
		private Siblings siblings = new Siblings();

		/// <summary>
		/// Student.doPopulate replaces this list with one built from the contacts table, so a
		/// reference taken before a load keeps the old list.
		/// </summary>
		public StudentContacts StudentContacts
		{
			get { return studentContacts; }
			set { studentContacts = value; }
		}

		public Siblings Siblings
		{
			get { return siblings; }
			set { siblings = value; }
		}
	}

	/// <summary>
	/// A student's medical notes and the documents kept with them.
	/// </summary>
	public class StudentMedicalNotes
	{
		/// <summary>
		/// Minimum length 0 and no Required flag, so empty notes pass CheckValue; Student binds the
		/// medical_notes column into it, and its Changed, ClearChangeFlags and UndoChanges reach it
		/// through AbstractAttribute on this object.
		/// </summary>
		private StringAttribute notes = new StringAttribute(0, 4000, InformationDomainEnum.StudentRecord);
		private Documents documents = new Documents();

		public StringAttribute NotesAttribute
		{
			get { return notes; }
		}

		public Documents Documents
		{
			get { return documents; }
		}
	}

	/// <summary>
	/// The other documents kept on a student's record.
	/// </summary>
	public class StudentAdditionalInformation
	{
		/// <summary>
		/// Filled from the documents table during the student's load; the same collection object is
		/// kept and repopulated rather than replaced.
		/// </summary>
		private Documents documents = new Documents();

		public Documents GetDocuments()
		{
			return documents;
		}
	}

	/// <summary>
	/// A student's record: personal details, admission and leaving, the groups they are in (as at
	/// the effective date, with their history), their cultural details, contacts and siblings,
	/// telephones and e-mails, school history, medical details, nationalities, attendance at earlier
	/// schools, nurture units, meal patterns, user-defined fields and documents.
	/// </summary>
	public class Student : Person
	{
		#region Result tables

		/// <summary>The result tables of a student's load, in order; a load may stop early.</summary>
		public const int TABLE_STUDENT = 0;
		/// <summary>
		/// The memberships table feeds both the registration and the cultural details; each picks
		/// out its own kinds from it.
		/// </summary>
		public const int TABLE_MEMBERSHIPS = 1;
		/// <summary>
		/// Telephones are read only in the same step as e-mails, and that step needs the e-mail
		/// table (index 3), so a load that stops after the telephones leaves the old communication
		/// in place.
		/// </summary>
		public const int TABLE_TELEPHONES = 2;
		public const int TABLE_EMAILS = 3;
		public const int TABLE_CONTACTS = 4;
		public const int TABLE_SIBLINGS = 5;
		public const int TABLE_SCHOOL_HISTORY = 6;
		public const int TABLE_MEDICAL_CONDITIONS = 7;
		public const int TABLE_MEDICAL_EVENTS = 8;
		public const int TABLE_MEDICAL_PRACTICES = 9;
		public const int TABLE_NATIONALITIES = 10;
		public const int TABLE_ATTENDANCE_HISTORY = 11;
		public const int TABLE_NURTURE_UNITS = 12;
		public const int TABLE_MEAL_PATTERNS = 13;
		public const int TABLE_UDF_VALUES = 14;
		public const int TABLE_DOCUMENTS = 15;

		#endregion

		#region Attribute storage

		protected StringAttribute admissionNumber = new StringAttribute(0, 20, InformationDomainEnum.StudentAdmissionNumber);
		protected StringAttribute pupilReference = new StringAttribute(0, 20, InformationDomainEnum.StudentAdmissionNumber);
		protected DateAttribute dateOfAdmission = new DateAttribute(InformationDomainEnum.StudentRegistration);
		protected DateAttribute dateOfLeaving = new DateAttribute(InformationDomainEnum.StudentRegistration);
		/// <summary>
		/// When this is set, doPopulate and SetValuesForLeaver copy its Description into
		/// providerStatus.
		/// </summary>
		protected EntityAttribute enrolmentStatus = new EntityAttribute(InformationDomainEnum.StudentRegistration, new AbstractCollectionReference(LookupCache.GetDRAVITECEnrolmentStatuses));
		/// <summary>
		/// Not bound from any column: it only ever takes the enrolment status description, and
		/// keeps its old text when the status is null.
		/// </summary>
		protected StringAttribute providerStatus = new StringAttribute(0, 60, InformationDomainEnum.StudentRegistration);
		protected EntityAttribute destination = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(LookupCache.GetStudentDestinations));
		protected StringAttribute destinationText = new StringAttribute(0, 255, InformationDomainEnum.StudentRecord);
		protected BoolAttribute studentTakingGapYear = new BoolAttribute(InformationDomainEnum.StudentRecord);
		protected DateAttribute destinationExpectedStartDate = new DateAttribute(InformationDomainEnum.StudentRecord);
		protected EntityAttribute groundsForRemoval = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(LookupCache.GetStudentGroundsForRemovals));
		protected EntityAttribute reasonForAPProvider = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(LookupCache.GetReasonForAPadmission));
		protected BoolAttribute pubFund = new BoolAttribute(InformationDomainEnum.StudentRecord);
		protected BoolAttribute birthCertSeen = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		protected BoolAttribute mailingPoint = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		protected BoolAttribute emergencyConsent = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		protected ObjectAttribute photo = new ObjectAttribute(InformationDomainEnum.Students_General_Details_Photo);

		/// <summary>
		/// The group attributes below are never bound from the student row; refreshGroups sets them
		/// from the dated memberships, and their choices come from the GroupCache getters named in
		/// each reference.
		/// </summary>
		protected EntityAttribute regGroup = new EntityAttribute(InformationDomainEnum.StudentRegistration, new AbstractCollectionReference(GroupCache.GetRegistrationGroups));
		protected EntityAttribute yearGroup = new EntityAttribute(InformationDomainEnum.StudentRegistration, new AbstractCollectionReference(GroupCache.GetYearGroups));
		protected EntityAttribute house = new EntityAttribute(InformationDomainEnum.StudentRegistration, new AbstractCollectionReference(GroupCache.GetHouses));
		protected EntityAttribute nationalCurriculumYear = new EntityAttribute(InformationDomainEnum.StudentRegistration, new AbstractCollectionReference(GroupCache.GetNationalCurriculumYears));
		protected EntityAttribute attendanceMode = new EntityAttribute(InformationDomainEnum.StudentRegistration, new AbstractCollectionReference(GroupCache.GetAttendanceModes));
		protected EntityAttribute boarder = new EntityAttribute(InformationDomainEnum.StudentRegistration, new AbstractCollectionReference(GroupCache.GetBoarders));
		protected EntityAttribute educatedInAnotherSite = new EntityAttribute(InformationDomainEnum.StudentRegistration, new AbstractCollectionReference(GroupCache.GetEducatedInAnotherSites));
		protected EntityAttribute ethnicity = new EntityAttribute(InformationDomainEnum.ReligionEthnicity, new AbstractCollectionReference(GroupCache.GetEthnicities));
		protected EntityAttribute ethnicDataSource = new EntityAttribute(InformationDomainEnum.ReligionEthnicity, new AbstractCollectionReference(GroupCache.GetEthnicDataSources));
		protected EntityAttribute languageSource = new EntityAttribute(InformationDomainEnum.ReligionEthnicity, new AbstractCollectionReference(GroupCache.GetLanguageSources));
		protected EntityAttribute religion = new EntityAttribute(InformationDomainEnum.ReligionEthnicity, new AbstractCollectionReference(GroupCache.GetReligions));
		protected EntityAttribute homeLanguage = new EntityAttribute(InformationDomainEnum.ReligionEthnicity, new AbstractCollectionReference(GroupCache.GetLanguages));
		protected EntityAttribute eal = new EntityAttribute(InformationDomainEnum.ReligionEthnicity, new AbstractCollectionReference(GroupCache.GetDRAVITECEals));
		protected EntityAttribute motherTongue = new EntityAttribute(InformationDomainEnum.ReligionEthnicity, new AbstractCollectionReference(GroupCache.GetDRAVITECMotherTongues));

		/// <summary>
		/// Both are replaced with new objects on every table load, so a caller holding the object
		/// from RegDetails or CulturalDetails before a load keeps the old memberships.
		/// </summary>
		protected StudentRegistrationDetails regDetails = new StudentRegistrationDetails();
		protected StudentCulturalDetails culturalDetails = new StudentCulturalDetails();
		protected StudentFamilyDetails familyDetails = new StudentFamilyDetails();
		protected Communication communication = new Communication(InformationDomainEnum.StudentPersonal);
		protected StudentSchoolHistorys schoolHistories = new StudentSchoolHistorys();
		protected StudentMedicalNotes medicalNotes = new StudentMedicalNotes();
		/// <summary>
		/// The six sub-record lists are cleared and refilled in place by loadRecords, not replaced,
		/// and subRecords() hands the same six to Valid.
		/// </summary>
		protected StudentSubRecords medicalConditions = new StudentSubRecords();
		protected StudentSubRecords medicalEvents = new StudentSubRecords();
		protected StudentSubRecords medicalPractises = new StudentSubRecords();
		protected StudentSubRecords nationalities = new StudentSubRecords();
		protected StudentSubRecords attendanceHistorys = new StudentSubRecords();
		protected StudentSubRecords nurtureUnits = new StudentSubRecords();
		/// <summary>
		/// Replaced with a fresh collection whenever a load includes the meal patterns table.
		/// </summary>
		protected DinnerMoney.StudentMealPatterns mealPatterns = new DinnerMoney.StudentMealPatterns(InformationDomainEnum.StudentMealPattern);
		protected UDFValues udfValues = new UDFValues();
		protected StudentAdditionalInformation additionalInformation = new StudentAdditionalInformation();
		/// <summary>
		/// Refilled by each call of Valid; it holds nothing until Valid runs.
		/// </summary>
		protected ValidationErrors validationErrors = new ValidationErrors();

		/// <summary>
		/// Defaults to the day the object is made; refreshGroups, IsLeaver, IsFuture and
		/// UpdateHistoricalDoa all measure against it.
		/// </summary>
		private DateTime effectiveDate = DateTime.Today;
		/// <summary>
		/// While true, UpdateHistoricalDoa leaves the effective date where it is.
		/// </summary>
		private bool viewingEducationHistory;
		/// <summary>
		/// Set only when the student row has an is_partnership_guest column; otherwise it keeps its
		/// earlier value, false on a new object.
		/// </summary>
		private bool isPartnershipGuest;
		public bool isReAdmitted;

		#endregion

		#region Construction

		/// <summary>A new student: the person ID is -1 until the save gives one.</summary>
		public Student()
		{
			personID.Value = -1;
		}

		#endregion

		#region Loading

		/// <summary>
		/// The student from the tables of its load (see the TABLE_ constants): the group attributes
		/// take the memberships in force on the effective date. Tables missing from the end leave
		/// their part empty.
		/// </summary>
		protected override void doPopulate(DataTableCollection tables)
		{
			// A missing or empty student table returns before anything is touched, so every part,
			// including the sub-record lists, keeps what it held before the call.
			if (tables.Count <= TABLE_STUDENT || tables[TABLE_STUDENT].Rows.Count == 0)
			{
				return;
			}
			// Binding the main row first gives PersonID, which the details, the UDF values and
			// refreshGroups all need below.
			doPopulate(tables[TABLE_STUDENT].Rows[0]);
			// Fresh details on every load stop memberships from an earlier load mixing with this
			// one's.
			regDetails = new StudentRegistrationDetails();
			culturalDetails = new StudentCulturalDetails();
			regDetails.PersonID = PersonID;
			culturalDetails.PersonID = PersonID;
			regDetails.EffectiveDate = effectiveDate;
			culturalDetails.EffectiveDate = effectiveDate;
			// The part-time details read the student row, not the memberships table, but are
			// filled only inside this branch.
			if (tables.Count > TABLE_MEMBERSHIPS)
			{
				regDetails.Populate(tables[TABLE_MEMBERSHIPS], null);
				culturalDetails.Populate(tables[TABLE_MEMBERSHIPS], null);
				regDetails.PartTimeDetails.Populate(tables[TABLE_STUDENT].Rows[0]);
			}
			// The Communication constructor takes the e-mail table before the telephone table, the
			// reverse of their indexes.
			if (tables.Count > TABLE_EMAILS)
			{
				communication = new Communication(InformationDomainEnum.StudentPersonal, tables[TABLE_EMAILS], tables[TABLE_TELEPHONES]);
			}
			// Without this table the contacts list from before the call stays, and it is empty on
			// a new student.
			if (tables.Count > TABLE_CONTACTS)
			{
				familyDetails.StudentContacts = new StudentContacts(tables[TABLE_CONTACTS]);
			}
			if (tables.Count > TABLE_SIBLINGS)
			{
				familyDetails.Siblings = new Siblings(tables[TABLE_SIBLINGS]);
			}
			if (tables.Count > TABLE_SCHOOL_HISTORY)
			{
				schoolHistories = new StudentSchoolHistorys(tables[TABLE_SCHOOL_HISTORY]);
			}
			// Unlike the parts above, loadRecords clears its list even when the table is absent,
			// so a shorter load leaves these lists empty rather than stale; each delegate picks
			// the record type made from a row.
			loadRecords(tables, TABLE_MEDICAL_CONDITIONS, medicalConditions, delegate(DataRow row) { return new StudentMedicalCondition(row); });
			loadRecords(tables, TABLE_MEDICAL_EVENTS, medicalEvents, delegate(DataRow row) { return new StudentMedicalEvent(row); });
			loadRecords(tables, TABLE_MEDICAL_PRACTICES, medicalPractises, delegate(DataRow row) { return new AgencyLinkedStudent(row); });
			loadRecords(tables, TABLE_NATIONALITIES, nationalities, delegate(DataRow row) { return new StudentNationality(row); });
			loadRecords(tables, TABLE_ATTENDANCE_HISTORY, attendanceHistorys, delegate(DataRow row) { return new CTFAttendanceHistory(row); });
			loadRecords(tables, TABLE_NURTURE_UNITS, nurtureUnits, delegate(DataRow row) { return new StudentNurtureUnit(row); });
			if (tables.Count > TABLE_MEAL_PATTERNS)
			{
				mealPatterns = new DinnerMoney.StudentMealPatterns(InformationDomainEnum.StudentMealPattern);
				mealPatterns.Populate(tables[TABLE_MEAL_PATTERNS]);
			}
			if (tables.Count > TABLE_UDF_VALUES)
			{
				// Needs PersonID from the main row, bound above, to tie the values to this
				// student.
				udfValues.Populate(UDFSubEntityType.PERSON_STUDENT_CODE, PersonID, tables[TABLE_UDF_VALUES]);
			}
			if (tables.Count > TABLE_DOCUMENTS)
			{
				additionalInformation.GetDocuments().Populate(tables[TABLE_DOCUMENTS]);
			}
			// Runs last, once the membership details are rebuilt; the groups are those on
			// effectiveDate, which is today unless EffectiveDate was set before the load.
			refreshGroups(effectiveDate);
		}

		/// <summary>
		/// Lets one loop in loadRecords build six different record types.
		/// </summary>
		private delegate StudentSubRecord RecordFromRow(DataRow row);

		/// <summary>
		/// Worked case: a load returning 12 tables has indexes 0 to 11, so for TABLE_NURTURE_UNITS
		/// (12) the test 12 &gt; 12 fails and nurtureUnits ends empty after the clear.
		/// </summary>
		private static void loadRecords(DataTableCollection tables, int index, StudentSubRecords records, RecordFromRow create)
		{
			records.Value.Clear();
			if (tables.Count > index)
			{
				foreach (DataRow row in tables[index].Rows)
				{
					records.Add(create(row));
				}
			}
		}

		/// <summary>
		/// Person's own binding runs first; the columns below then set the person and student
		/// attributes from the same row, so a column read by both ends with this class's binding.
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
			SqlBinding.BindAttribute(row, "aggregate_role", role);
			SqlBinding.BindAttribute(row, "dob", dateOfBirth);
			SqlBinding.BindAttribute(row, "admission_number", admissionNumber);
			SqlBinding.BindAttribute(row, "pupil_reference", pupilReference);
			SqlBinding.BindAttribute(row, "doa", dateOfAdmission);
			SqlBinding.BindAttribute(row, "dol", dateOfLeaving);
			SqlBinding.BindAttribute(row, "enrolment_status_id", enrolmentStatus);
			SqlBinding.BindAttribute(row, "destination_id", destination);
			SqlBinding.BindAttribute(row, "destination_text", destinationText);
			SqlBinding.BindAttribute(row, "taking_gap_year", studentTakingGapYear);
			SqlBinding.BindAttribute(row, "dest_expected_start_date", destinationExpectedStartDate);
			SqlBinding.BindAttribute(row, "grounds_for_removal_id", groundsForRemoval);
			SqlBinding.BindAttribute(row, "ap_provider_reason_id", reasonForAPProvider);
			SqlBinding.BindAttribute(row, "pub_fund", pubFund);
			SqlBinding.BindAttribute(row, "birth_cert_seen", birthCertSeen);
			SqlBinding.BindAttribute(row, "mailing_point", mailingPoint);
			SqlBinding.BindAttribute(row, "emergency_consent", emergencyConsent);
			SqlBinding.BindAttribute(row, "photo", photo);
			SqlBinding.BindAttribute(row, "medical_notes", medicalNotes.NotesAttribute);
			// The column is optional in the row; without it the flag is not changed.
			if (row.Table.Columns.Contains("is_partnership_guest"))
			{
				isPartnershipGuest = SqlBinding.ToBool(row["is_partnership_guest"]);
			}
			// When the status is null, providerStatus keeps its previous text.
			if (!enrolmentStatus.IsNull)
			{
				providerStatus.Value = enrolmentStatus.Value.Description;
			}
			// Set last, once every column of the row is bound.
			age.Value = CalcAge();
		}

		#endregion

		#region Groups

		/// <summary>The group of the membership in force on the date, from the cached groups.</summary>
		private static IIDCodeDescriptionEntity groupOn(StudentMembershipCollection memberships, AbstractCollection groups, DateTime date)
		{
			// Gives null when no membership is in force on the date or the cached group list is
			// not loaded; otherwise the cached group whose ID matches the membership's
			// BaseGroupID.
			StudentMembership membership = memberships.GetEffectiveMembership(date);
			return membership == null || groups == null ? null : groups.ItemByID(membership.BaseGroupID);
		}

		/// <summary>Sets each group attribute from the membership in force on the date.</summary>
		private void refreshGroups(DateTime date)
		{
			// Each line pairs a membership collection with the cached list of the same kind of
			// group; mixing the pairs would look IDs up in the wrong list.
			regGroup.Value = groupOn(regDetails.RegGroups, GroupCache.RegistrationGroups, date);
			yearGroup.Value = groupOn(regDetails.YearGroups, GroupCache.YearGroups, date);
			house.Value = groupOn(regDetails.Houses, GroupCache.Houses, date);
			nationalCurriculumYear.Value = groupOn(regDetails.NCYears, GroupCache.NationalCurriculumYears, date);
			attendanceMode.Value = groupOn(regDetails.AttendanceModes, GroupCache.AttendanceModes, date);
			boarder.Value = groupOn(regDetails.BoarderStatusCollection, GroupCache.Boarders, date);
			educatedInAnotherSite.Value = groupOn(regDetails.EducatedInAnotherSites, GroupCache.EducatedInAnotherSites, date);
			ethnicity.Value = groupOn(culturalDetails.Ethnicities, GroupCache.Ethnicities, date);
			ethnicDataSource.Value = groupOn(culturalDetails.EthnicSources, GroupCache.EthnicDataSources, date);
			languageSource.Value = groupOn(culturalDetails.LanguageSources, GroupCache.LanguageSources, date);
			religion.Value = groupOn(culturalDetails.Religions, GroupCache.Religions, date);
			homeLanguage.Value = groupOn(culturalDetails.Languages, GroupCache.Languages, date);
			eal.Value = groupOn(culturalDetails.EngAsAddLanguages, GroupCache.DRAVITECEals, date);
			motherTongue.Value = groupOn(culturalDetails.MotherTongues, GroupCache.DRAVITECMotherTongues, date);
		}

		/// <summary>
		/// Makes the attribute's group the student's from start to end, in place of any membership
		/// of the kind over that time; with no group, the membership in force at the start ends just
		/// before it.
		/// </summary>
		private void setMembership(StudentMembershipCollection memberships, EntityAttribute attribute, DateTimeAttribute start, DateTimeAttribute end)
		{
			// A value that is not an AbstractGroup, null included, is handled as no group.
			AbstractGroup group = attribute.Value as AbstractGroup;
			if (group != null)
			{
				memberships.AddNonConcurrent(new StudentMembership(PersonID, group, start, end));
			}
			else
			{
				// Only the membership in force at the start is trimmed or removed; later
				// memberships are left alone.
				StudentMembership current = memberships.GetEffectiveMembership(start.Value);
				if (current != null)
				{
					// Worked case: with start 1 Sep 00:00, a membership starting 1 Sep is removed
					// outright, while one starting 1 Jan ends at 31 Aug 23:59, one minute before
					// the start.
					if (current.StartDate >= start.Value)
					{
						memberships.Remove(current);
					}
					else
					{
						current.EndDate = start.Value.AddMinutes(-1);
					}
				}
			}
		}

		/// <summary>
		/// Each reads the attribute's current value, so the attribute must be given its new group
		/// before the matching Set call.
		/// </summary>
		public void SetRegGroup(DateTimeAttribute start, DateTimeAttribute end) { setMembership(regDetails.RegGroups, regGroup, start, end); }
		public void SetYearGroup(DateTimeAttribute start, DateTimeAttribute end) { setMembership(regDetails.YearGroups, yearGroup, start, end); }
		public void SetNCYearGroup(DateTimeAttribute start, DateTimeAttribute end) { setMembership(regDetails.NCYears, nationalCurriculumYear, start, end); }
		public void SetHouseGroup(DateTimeAttribute start, DateTimeAttribute end) { setMembership(regDetails.Houses, house, start, end); }
		public void SetAttModeGroup(DateTimeAttribute start, DateTimeAttribute end) { setMembership(regDetails.AttendanceModes, attendanceMode, start, end); }
		public void SetBoarderGroup(DateTimeAttribute start, DateTimeAttribute end) { setMembership(regDetails.BoarderStatusCollection, boarder, start, end); }
		public void SetEducatedInAnotherSite(DateTimeAttribute start, DateTimeAttribute end) { setMembership(regDetails.EducatedInAnotherSites, educatedInAnotherSite, start, end); }
		public void SetEthnicity(DateTimeAttribute start, DateTimeAttribute end) { setMembership(culturalDetails.Ethnicities, ethnicity, start, end); }
		public void SetEthnicSource(DateTimeAttribute start, DateTimeAttribute end) { setMembership(culturalDetails.EthnicSources, ethnicDataSource, start, end); }
		public void SetLanguageSource(DateTimeAttribute start, DateTimeAttribute end) { setMembership(culturalDetails.LanguageSources, languageSource, start, end); }
		public void SetLanguage(DateTimeAttribute start, DateTimeAttribute end) { setMembership(culturalDetails.Languages, homeLanguage, start, end); }
		public void SetReligion(DateTimeAttribute start, DateTimeAttribute end) { setMembership(culturalDetails.Religions, religion, start, end); }
		public void SetMotherTongue(DateTimeAttribute start, DateTimeAttribute end) { setMembership(culturalDetails.MotherTongues, motherTongue, start, end); }
		public void SetEngAsAditionalLanguage(DateTimeAttribute start, DateTimeAttribute end) { setMembership(culturalDetails.EngAsAddLanguages, eal, start, end); }

		#endregion

		#region Admission, leaving and re-admission

		/// <summary>On roll no more: the leaving date is before the effective date.</summary>
		public bool IsLeaver
		{
			// Compares dates only: with an effective date of 20 July, a student leaving on 20 July
			// is not yet a leaver, and one leaving on 19 July is.
			get { return !dateOfLeaving.IsNull && dateOfLeaving.Value.Date < effectiveDate.Date; }
		}

		/// <summary>Not on roll yet: the admission date is after the effective date.</summary>
		public bool IsFuture
		{
			// Likewise, a student admitted on the effective date itself is not a future student.
			get { return !dateOfAdmission.IsNull && dateOfAdmission.Value.Date > effectiveDate.Date; }
		}

		/// <summary>A guest from a partner school, whose record is theirs.</summary>
		public bool IsPartnershipGuest
		{
			get { return isPartnershipGuest; }
		}

		/// <summary>
		/// For a leaver, or a future student who was on roll before, the group attributes show the
		/// groups they were in on their last day on roll (or the date, if earlier).
		/// </summary>
		public void SetValuesForLeaver(DateTime date)
		{
			DateTime asAt = date;
			// Worked case: leaving 20 July and date 1 Sep gives asAt 20 July 23:59; with date 10
			// July, 10 July stays. The effective date itself is not changed.
			if (!dateOfLeaving.IsNull && dateOfLeaving.Value.Date.AddHours(23).AddMinutes(59) < asAt)
			{
				asAt = dateOfLeaving.Value.Date.AddHours(23).AddMinutes(59);
			}
			refreshGroups(asAt);
			if (!enrolmentStatus.IsNull)
			{
				providerStatus.Value = enrolmentStatus.Value.Description;
			}
		}

		/// <summary>On re-admission the registration groups start empty, to be chosen afresh.</summary>
		public void SetNullValuesForReadmit()
		{
			// Only these seven attributes are nulled; the membership collections behind them and
			// the cultural attributes keep their values.
			regGroup.IsNull = true;
			yearGroup.IsNull = true;
			house.IsNull = true;
			nationalCurriculumYear.IsNull = true;
			attendanceMode.IsNull = true;
			boarder.IsNull = true;
			educatedInAnotherSite.IsNull = true;
		}

		/// <summary>The admission number of the latest time at this school (by admission date), else the student's own.</summary>
		public string GetLastAdNo
		{
			get
			{
				StudentSchoolHistory latest = null;
				foreach (StudentSchoolHistory history in schoolHistories.Value)
				{
					// Only entries at the current school with an admission number count, and none
					// when there is no current school; on equal admission dates the first entry
					// met is kept.
					if (Cache.CurrentSchool != null && history.School.ID == Cache.CurrentSchool.SchoolId && !history.AdmissionNumberAttribute.IsNull
						&& (latest == null || history.DOA > latest.DOA))
					{
						latest = history;
					}
				}
				return latest == null ? admissionNumber.Value : latest.AdmissionNumber;
			}
		}

		/// <summary>Copies the admission and leaving details onto the current entry at this school.</summary>
		public void UpdateCurrentSchoolHistory()
		{
			// With no current entry at this school, nothing is copied.
			StudentSchoolHistory current = schoolHistories.CurrentForThisSchool;
			if (current != null)
			{
				// Each attribute of the entry takes the student's matching value.
				current.AdmissionNumberAttribute.Assign(admissionNumber);
				current.DOAAttribute.Assign(dateOfAdmission);
				current.DOLAttribute.Assign(dateOfLeaving);
				current.DestinationAttribute.Assign(destination);
				current.DestinationTextAttribute.Assign(destinationText);
				current.StudentTakingGapYearAttribute.Assign(studentTakingGapYear);
				current.RollModeAttribute.Assign(enrolmentStatus);
				// Only an entry still Clean becomes Modified, and only when the copied values
				// changed it; any other status is left as is.
				if (current.Status == SchoolHistoryStatus.Clean && current.Changed())
				{
					current.Status = SchoolHistoryStatus.Modified;
				}
			}
		}

		/// <summary>
		/// After the admission date changed: the current entry at this school takes it, and when
		/// the student is now admitted after the effective date the effective date moves to it.
		/// </summary>
		public void UpdateHistoricalDoa()
		{
			UpdateCurrentSchoolHistory();
			// The effective date only moves forward to the admission date, never back, and not
			// while an earlier date is being viewed.
			if (!dateOfAdmission.IsNull && dateOfAdmission.Value.Date > effectiveDate.Date && !viewingEducationHistory)
			{
				// Through the setter, so the registration and cultural details get the new date as
				// well.
				EffectiveDate = dateOfAdmission.Value.Date;
			}
		}

		/// <summary>
		/// After the leaving date changed: the current entry at this school takes it, and the
		/// open-ended memberships end at the end of the leaving day.
		/// </summary>
		public void UpdateHistoricalDol()
		{
			UpdateCurrentSchoolHistory();
			if (!dateOfLeaving.IsNull)
			{
				// The end of the leaving day, as 23:59; only the seven registration kinds below
				// are trimmed, and the cultural memberships are not.
				DateTime end = dateOfLeaving.Value.Date.AddHours(23).AddMinutes(59);
				foreach (StudentMembershipCollection memberships in new StudentMembershipCollection[] {
					regDetails.RegGroups, regDetails.YearGroups, regDetails.Houses, regDetails.NCYears, regDetails.AttendanceModes,
					regDetails.BoarderStatusCollection, regDetails.EducatedInAnotherSites })
				{
					foreach (StudentMembership membership in memberships)
					{
						// Worked case: leaving 20 July, an open-ended membership or one ending 31
						// Aug becomes 20 July 23:59; one ending 1 July is unchanged.
						if (membership.EndDateAttribute.IsNull || membership.EndDate > end)
						{
							membership.EndDate = end;
						}
					}
				}
			}
		}

		#endregion

		#region Attribute accessors

		public StringAttribute AdmissionNumberAttribute { get { return admissionNumber; } }
		public StringAttribute PupilReferenceAttribute { get { return pupilReference; } }
		public DateAttribute DateOfAdmissionAttribute { get { return dateOfAdmission; } }
		public DateAttribute DateOfLeavingAttribute { get { return dateOfLeaving; } }
		public EntityAttribute DRAVITECEnrolmentStatusAttribute { get { return enrolmentStatus; } }
		public StringAttribute ProviderStatusAttribute { get { return providerStatus; } }
		public EntityAttribute DestinationAttribute { get { return destination; } }
		public StringAttribute DestinationTextAttribute { get { return destinationText; } }
		public BoolAttribute StudentTakingGapYearAttribute { get { return studentTakingGapYear; } }
		public DateAttribute DestinationExpectedStartDateAttribute { get { return destinationExpectedStartDate; } }
		public EntityAttribute GroundsForRemovalAttribute { get { return groundsForRemoval; } }
		public EntityAttribute ReasonForAPProviderAttribute { get { return reasonForAPProvider; } }
		public BoolAttribute PubFundAttribute { get { return pubFund; } }
		public BoolAttribute BirthCertSeenAttribute { get { return birthCertSeen; } }
		public BoolAttribute EmergencyConsentAttribute { get { return emergencyConsent; } }
		public ObjectAttribute PhotoAttribute { get { return photo; } }
		public EntityAttribute RegGroupAttribute { get { return regGroup; } }
		public EntityAttribute YearGroupAttribute { get { return yearGroup; } }
		public EntityAttribute HouseAttribute { get { return house; } }
		public EntityAttribute NationalCurriculumYearAttribute { get { return nationalCurriculumYear; } }
		public EntityAttribute AttendanceModeAttribute { get { return attendanceMode; } }
		public EntityAttribute BoarderAttribute { get { return boarder; } }
		public EntityAttribute EducatedInAnotherSiteFlagAttribute { get { return educatedInAnotherSite; } }
		public EntityAttribute EthnicityAttribute { get { return ethnicity; } }
		public EntityAttribute EthnicDatasourceAttribute { get { return ethnicDataSource; } }
		public EntityAttribute LanguageSourceAttribute { get { return languageSource; } }
		public EntityAttribute ReligionAttribute { get { return religion; } }
		public EntityAttribute HomeLanguageAttribute { get { return homeLanguage; } }
		public EntityAttribute DRAVITECEalAttribute { get { return eal; } }
		public EntityAttribute DRAVITECMotherTongueAttribute { get { return motherTongue; } }

		#endregion

		#region Typesafe accessors

		public string AdmissionNumber
		{
			get { return admissionNumber.Value; }
			set { admissionNumber.Value = value; }
		}

		public DateTime DateOfAdmission
		{
			get { return dateOfAdmission.Value; }
			set { dateOfAdmission.Value = value; }
		}

		public DateTime DateOfLeaving
		{
			get { return dateOfLeaving.Value; }
			set { dateOfLeaving.Value = value; }
		}

		public DRAVITECEnrolmentStatus DRAVITECEnrolmentStatus
		{
			// The as-cast gives null when the attribute holds no value of that type.
			get { return enrolmentStatus.Value as DRAVITECEnrolmentStatus; }
			set { enrolmentStatus.Value = value; }
		}

		public bool BirthCertSeen
		{
			get { return birthCertSeen.Value; }
			set { birthCertSeen.Value = value; }
		}

		public bool MailingPoint
		{
			get { return mailingPoint.Value; }
			set { mailingPoint.Value = value; }
		}

		public YearGroup YearGroup
		{
			// The same as-cast rule: null unless the attribute holds a YearGroup.
			get { return yearGroup.Value as YearGroup; }
			set { yearGroup.Value = value; }
		}

		public NationalCurriculumYear NationalCurriculumYear
		{
			get { return nationalCurriculumYear.Value as NationalCurriculumYear; }
			set { nationalCurriculumYear.Value = value; }
		}

		public AttendanceMode AttendanceMode
		{
			get { return attendanceMode.Value as AttendanceMode; }
			set { attendanceMode.Value = value; }
		}

		/// <summary>The date the groups are shown for; setting it shows the groups in force then.</summary>
		public DateTime EffectiveDate
		{
			get { return effectiveDate; }
			// Stores the date and hands it to the registration and cultural details; the group
			// attributes of this class change only when the table load or SetValuesForLeaver calls
			// refreshGroups.
			set
			{
				effectiveDate = value;
				regDetails.EffectiveDate = value;
				culturalDetails.EffectiveDate = value;
			}
		}

		/// <summary>Set while the record is viewed as it was at an earlier date.</summary>
		public bool ViewingEducationHistory
		{
			// Set by the caller; this class only reads it in UpdateHistoricalDoa.
			get { return viewingEducationHistory; }
			set { viewingEducationHistory = value; }
		}

		public StudentRegistrationDetails RegDetails { get { return regDetails; } }
		public StudentCulturalDetails CulturalDetails { get { return culturalDetails; } }
		public StudentFamilyDetails FamilyDetails { get { return familyDetails; } }
		public StudentContacts StudentContacts { get { return familyDetails.StudentContacts; } }
		public Siblings Siblings { get { return familyDetails.Siblings; } }
		public Communication Communication { get { return communication; } }
		public StudentSchoolHistorys SchoolHistories { get { return schoolHistories; } }
		public StudentMedicalNotes MedicalNotes { get { return medicalNotes; } }
		public StudentSubRecords MedicalConditions { get { return medicalConditions; } }
		public StudentSubRecords MedicalEvents { get { return medicalEvents; } }
		public StudentSubRecords MedicalPractises { get { return medicalPractises; } }
		public StudentSubRecords Nationalities { get { return nationalities; } }
		public StudentSubRecords AttendanceHistorys { get { return attendanceHistorys; } }
		public StudentSubRecords NurtureUnits { get { return nurtureUnits; } }
		public DinnerMoney.StudentMealPatterns MealPatterns { get { return mealPatterns; } }
		public UDFValues UDFValues { get { return udfValues; } }
		public StudentAdditionalInformation AdditionalInformation { get { return additionalInformation; } }

		/// <summary>What was wrong with the student when last checked or saved.</summary>
		public ValidationErrors ValidationErrors
		{
			get { return validationErrors; }
		}

		#endregion

		#region Checks and changes

		/// <summary>
		/// Checks the student's own values and every list; what is wrong goes to ValidationErrors.
		/// A leaving date must not be before the admission date.
		/// </summary>
		public override bool Valid()
		{
			// Cleared first so errors from an earlier check do not carry over.
			validationErrors.Clear();
			// Checks this object's own attributes, adding their messages to the same list.
			bool valid = AbstractAttribute.Valid(this, validationErrors);
			// Dates only: leaving on the day of admission is allowed, the day before is not.
			if (!dateOfAdmission.IsNull && !dateOfLeaving.IsNull && dateOfLeaving.Value.Date < dateOfAdmission.Value.Date)
			{
				validationErrors.Add(new ValidationError(Cache.UserInterfaceLabel("The date of leaving must not be before the date of admission."), string.Empty, this));
				valid = false;
			}
			// Every record is checked even after one fails, so all their errors are gathered in a
			// single run.
			foreach (StudentSubRecords records in subRecords())
			{
				foreach (StudentSubRecord record in records.Value)
				{
					if (!record.Valid())
					{
						validationErrors.Add(record.ValidationErrors);
						valid = false;
					}
				}
			}
			// Phone and e-mail messages are gathered apart and added only when there is at least
			// one, which also makes the check fail.
			ValidationErrors contactErrors = new ValidationErrors();
			contactErrors.Add(communication.Phones.Validate());
			contactErrors.Add(communication.Emails.Validate());
			if (contactErrors.Count > 0)
			{
				validationErrors.Add(contactErrors);
				valid = false;
			}
			return valid;
		}

		private StudentSubRecords[] subRecords()
		{
			// A list must be named here to be checked by Valid.
			return new StudentSubRecords[] { medicalConditions, medicalEvents, medicalPractises, nationalities, attendanceHistorys, nurtureUnits };
		}

		public override bool Changed()
		{
			// Stops at the first part that reports a change.
			return base.Changed()
				|| regDetails.Changed()
				|| culturalDetails.Changed()
				|| communication.Changed()
				|| familyDetails.StudentContacts.Changed()
				|| familyDetails.Siblings.Changed()
				|| additionalInformation.GetDocuments().Changed()
				|| medicalNotes.Documents.Changed()
				|| AbstractAttribute.Changed(medicalNotes);
		}

		public override void ClearChangeFlags()
		{
			// Clears the same parts Changed checks, in the same order, so Changed is false
			// straight after.
			base.ClearChangeFlags();
			regDetails.ClearChangedFlags();
			culturalDetails.ClearChangedFlags();
			communication.ClearChangeFlags();
			familyDetails.StudentContacts.ClearChangeFlag();
			familyDetails.Siblings.ClearChangeFlag();
			additionalInformation.GetDocuments().ClearChangeFlags();
			medicalNotes.Documents.ClearChangeFlags();
			AbstractAttribute.ClearChangeFlags(medicalNotes);
		}

		public override void UndoChanges()
		{
			base.UndoChanges();
			// Phones and e-mails are undone one by one on the communication object.
			communication.Phones.UndoChanges();
			communication.Emails.UndoChanges();
			familyDetails.StudentContacts.UndoChanges();
			familyDetails.Siblings.UndoChanges();
			AbstractAttribute.UndoChanges(medicalNotes);
		}

		#endregion
	}

	/// <summary>
	/// A learner as the learning platform holds them; loaded twice, the copy shows what changed.
	/// </summary>
	public class PXStudent : Student
	{
		/// <summary>
		/// 36 characters is the length of a GUID in its usual hyphenated text form.
		/// </summary>
		private StringAttribute refId = new StringAttribute(0, 36, InformationDomainEnum.StudentPersonal);

		/// <summary>The learner's reference (a GUID) on the learning platform.</summary>
		public StringAttribute RefIdAttribute
		{
			get { return refId; }
		}

		protected override void doPopulate(DataRow row)
		{
			// Student's table load calls doPopulate(row), so for a PXStudent this override runs
			// there too and the extra column is bound after every student column.
			base.doPopulate(row);
			SqlBinding.BindAttribute(row, "sif_ref_id", refId);
		}
	}
}
