/*
 * Models staff-record entities: absences with their certificates and notes, impairments, checks,
 * passports, previous names, qualifications, languages, employment history and SWAC roles. Each
 * entity keeps its values in typed attribute objects, all tagged with one information domain per
 * class. It exposes them either as plain properties or as the attribute objects themselves. It can
 * be filled from a DataRow by binding column after column, with ClearChangeFlag called at the end.
 * Absences.Load reads a table of absences and hands every Absence the whole table collection, so
 * each one picks its own certificates and notes from the two tables that follow. EmploymentHistory
 * alone writes itself out, appending one row per changed entry to a DatabaseXMLParameter in the
 * column order its static helper lists.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// An absence of a member of staff (sickness, leave, training, ...), with its certificates
    /// and notes.
    /// </summary>
    public class Absence : EmployeeRecord
    {
        /// <summary>
        /// Every attribute here and both child collections are tagged with this one domain, so an
        /// absence, its certificates and its notes all sit under the same information domain.
        /// </summary>
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.EmployeeAbsencesDomain;

        private IntegerAttribute absenceId = new IntegerAttribute(DOMAIN);
        private IntegerAttribute personId = new IntegerAttribute(DOMAIN);
        private DateAttribute startDate = new DateAttribute(DOMAIN);
        private TimeAttribute startTime = new TimeAttribute(DOMAIN);
        private DateAttribute endDate = new DateAttribute(DOMAIN);
        private TimeAttribute endTime = new TimeAttribute(DOMAIN);
        /// <summary>
        /// The day and hour counts are separate attributes; nothing in this class derives one from
        /// the other, so each holds only what the row or a caller put there.
        /// </summary>
        private DoubleAttribute numberOfDays = new DoubleAttribute(0, 10000, 2, DOMAIN);
        private DoubleAttribute numberOfHours = new DoubleAttribute(0, 100000, 2, DOMAIN);
        /// <summary>
        /// The read property for each lookup casts its Value with "as", so it yields null instead
        /// of throwing when the attribute holds nothing or holds something other than a DataLookup.
        /// </summary>
        private EntityAttribute absenceType = EmployeeUtilities.LookupAttribute("AbsenceType", DOMAIN);
        private EntityAttribute illnessCategory = EmployeeUtilities.LookupAttribute("IllnessCategory", DOMAIN);
        private BoolAttribute annualLeave = new BoolAttribute(DOMAIN);
        private BoolAttribute industrialInjury = new BoolAttribute(DOMAIN);
        private EntityAttribute authoraisedPayRate = EmployeeUtilities.LookupAttribute("AbsencePayRate", DOMAIN);
        private IntegerAttribute emsId = new IntegerAttribute(DOMAIN);
        private StringAttribute externalId = new StringAttribute(0, 50, DOMAIN);
        private BoolAttribute sspExclusion = new BoolAttribute(DOMAIN);
        private EntityAttribute absencePayrollReason = EmployeeUtilities.LookupAttribute("AbsencePayrollReason", DOMAIN);
        private BoolAttribute trainingEventAttached = new BoolAttribute(DOMAIN);
        /// <summary>
        /// Filled only by the row constructor; an Absence made with the parameterless constructor
        /// starts with an empty certificate collection.
        /// </summary>
        private EmployeeRecords<AbsenceCertificate> absenceCertificates = new EmployeeRecords<AbsenceCertificate>(DOMAIN);
        /// <summary>
        /// The row constructor replaces this instance with the collection Notepad.Load returns, so
        /// this empty collection survives only on the parameterless path.
        /// </summary>
        private EmployeeRecords<Notepad> notepads = new EmployeeRecords<Notepad>(DOMAIN);

        public Absence()
        {
            // Set here so the row constructor, which chains to this one with this(), also marks
            // the absence type as required.
            absenceType.Required = true;
        }

        /// <summary>An absence from its row; its certificates and notes are in the two tables after it.</summary>
        public Absence(DataRow row, DataTableCollection tables, int absencesTable) : this()
        {
            // absence_id is bound before the child rows are matched further down, because
            // AbsenceId is the key used to select both certificates and notes.
            SqlBinding.BindAttribute(row, "absence_id", absenceId);
            SqlBinding.BindAttribute(row, "person_id", personId);
            SqlBinding.BindAttribute(row, "start_date", startDate);
            SqlBinding.BindAttribute(row, "start_time", startTime);
            SqlBinding.BindAttribute(row, "end_date", endDate);
            SqlBinding.BindAttribute(row, "end_time", endTime);
            SqlBinding.BindAttribute(row, "number_of_days", numberOfDays);
            SqlBinding.BindAttribute(row, "number_of_hours", numberOfHours);
            SqlBinding.BindAttribute(row, "absence_type_id", absenceType);
            SqlBinding.BindAttribute(row, "illness_category_id", illnessCategory);
            SqlBinding.BindAttribute(row, "annual_leave", annualLeave);
            SqlBinding.BindAttribute(row, "industrial_injury", industrialInjury);
            SqlBinding.BindAttribute(row, "authorised_pay_rate_id", authoraisedPayRate);
            SqlBinding.BindAttribute(row, "ems_id", emsId);
            SqlBinding.BindAttribute(row, "external_id", externalId);
            SqlBinding.BindAttribute(row, "ssp_exclusion", sspExclusion);
            SqlBinding.BindAttribute(row, "payroll_absence_id", absencePayrollReason);
            SqlBinding.BindAttribute(row, "training_event_attached", trainingEventAttached);
            // Dates and times are held apart: a date-time column gives both.
            if (startTime.IsNull && !startDate.IsNull)
            {
                // The time is copied out of startDate before startDate is cut to midnight; in the
                // other order TimeOfDay would always be zero. Example: start_date holding 09:30
                // with start_time null gives StartTime 09:30 and StartDate at midnight of the same
                // day.
                startTime.Value = startDate.Value.TimeOfDay;
            }
            if (endTime.IsNull && !endDate.IsNull)
            {
                // The copy happens only when end_time was null, so an explicit end_time wins even
                // if end_date also carries a time of day.
                endTime.Value = endDate.Value.TimeOfDay;
            }
            // Every non-null date is reduced to its Date part whether or not a time was copied, so
            // after loading both dates carry a zero time of day.
            if (!startDate.IsNull) startDate.Value = startDate.Value.Date;
            if (!endDate.IsNull) endDate.Value = endDate.Value.Date;
            // Certificates come from the table directly after the absences table, and only rows
            // whose absence_id equals this absence's ID are taken; each Absence gets its own
            // subset of one shared table.
            foreach (DataRow child in ChildRows.Of(Employee.Table(tables, absencesTable + 1), "absence_id", AbsenceId))
            {
                absenceCertificates.Add(new AbsenceCertificate(child));
            }
            // Notes come from the second table after the absences table and are loaded with this
            // absence's ID and DOMAIN.
            notepads = Notepad.Load(Employee.Table(tables, absencesTable + 2), AbsenceId, DOMAIN);
            // Called only after all bindings, the date/time split and both child loads are done,
            // so it acts on the fully built object.
            ClearChangeFlag();
        }

        /// <summary>
        /// There is no setter; the ID is set only by binding absence_id from a row.
        /// </summary>
        public int AbsenceId { get { return absenceId.Value; } }
        public IntegerAttribute AbsenceIdAttribute { get { return absenceId; } }
        public IntegerAttribute PersonIdAttribute { get { return personId; } }
        /// <summary>
        /// These setters write straight into the attributes and do not split out a time as the row
        /// constructor does, so a StartDate set here keeps whatever time of day it carries.
        /// </summary>
        public DateTime StartDate { get { return startDate.Value; } set { startDate.Value = value; } }
        public TimeSpan StartTime { get { return startTime.Value; } set { startTime.Value = value; } }
        public DateAttribute EndDateAttribute { get { return endDate; } }
        public DateTime EndDate { get { return endDate.Value; } set { endDate.Value = value; } }
        public TimeSpan EndTime { get { return endTime.Value; } set { endTime.Value = value; } }
        public double NumberOfDays { get { return numberOfDays.Value; } set { numberOfDays.Value = value; } }
        public double NumberOfHours { get { return numberOfHours.Value; } set { numberOfHours.Value = value; } }
        public DataLookup AbsenceType { get { return absenceType.Value as DataLookup; } }
        public EntityAttribute IllnessCategoryAttribute { get { return illnessCategory; } }
        public DataLookup IllnessCategory { get { return illnessCategory.Value as DataLookup; } }
        public bool AnnualLeave { get { return annualLeave.Value; } set { annualLeave.Value = value; } }
        public bool IndustrialInjury { get { return industrialInjury.Value; } set { industrialInjury.Value = value; } }
        public EntityAttribute AuthoraisedPayRateAttribute { get { return authoraisedPayRate; } }
        public IntegerAttribute EmsIdAttribute { get { return emsId; } }
        public StringAttribute ExternalIdAttribute { get { return externalId; } }
        public bool SSPExclusion { get { return sspExclusion.Value; } set { sspExclusion.Value = value; } }
        public DataLookup AbsencePayrollReason { get { return absencePayrollReason.Value as DataLookup; } }
        /// <summary>Whether the absence was made by attending a training course.</summary>
        public bool TrainingEventAttached { get { return trainingEventAttached.Value; } }
        /// <summary>
        /// Both properties return the held collection objects themselves, so callers that add or
        /// remove items change this absence's children directly.
        /// </summary>
        public EmployeeRecords<AbsenceCertificate> AbsenceCertificates { get { return absenceCertificates; } }
        public EmployeeRecords<Notepad> Notepads { get { return notepads; } }
    }

    /// <summary>
    /// A member of staff's absences.
    /// </summary>
    public class Absences : EmployeeRecords<Absence>
    {
        /// <summary>
        /// The domain goes to the base collection; Load does not change it.
        /// </summary>
        public Absences(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }

        /// <summary>The absences of the table at this index (their certificates and notes follow it).</summary>
        public void Load(DataTableCollection tables, int absencesTable)
        {
            // Clearing first means a second call to Load replaces the absences instead of
            // appending duplicates.
            Value.Clear();
            DataTable table = Employee.Table(tables, absencesTable);
            // When Employee.Table returns null for this index, the collection is left empty and no
            // absences are read.
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    // Every absence gets the same table collection and index, and filters the
                    // shared child tables by its own ID.
                    Add(new Absence(row, tables, absencesTable));
                }
            }
        }
    }

    /// <summary>A certificate (self or doctor's) received for an absence.</summary>
    public class AbsenceCertificate : EmployeeRecord
    {
        /// <summary>
        /// Certificates use the absence domain, the same one as the collection they are loaded
        /// into.
        /// </summary>
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.EmployeeAbsencesDomain;

        private IntegerAttribute absenceCertificateId = new IntegerAttribute(DOMAIN);
        /// <summary>
        /// Links the certificate to its parent absence; unlike the certificate's own ID, this one
        /// has a setter.
        /// </summary>
        private IntegerAttribute absenceId = new IntegerAttribute(DOMAIN);
        private DateAttribute dateReceived = new DateAttribute(DOMAIN);
        private DateAttribute dateSigned = new DateAttribute(DOMAIN);
        private StringAttribute signedBy = new StringAttribute(0, 100, DOMAIN);
        private EntityAttribute selfCertification = EmployeeUtilities.LookupAttribute("SelfCertification", DOMAIN);
        private EntityAttribute returnToWork = EmployeeUtilities.LookupAttribute("ReturnToWork", DOMAIN);

        public AbsenceCertificate()
        {
            // Both lookups are required on every certificate, including those loaded from rows,
            // since the row constructor chains here.
            selfCertification.Required = true;
            returnToWork.Required = true;
        }

        public AbsenceCertificate(DataRow row) : this()
        {
            SqlBinding.BindAttribute(row, "absence_certificate_id", absenceCertificateId);
            SqlBinding.BindAttribute(row, "absence_id", absenceId);
            SqlBinding.BindAttribute(row, "date_received", dateReceived);
            SqlBinding.BindAttribute(row, "date_signed", dateSigned);
            SqlBinding.BindAttribute(row, "signed_by", signedBy);
            SqlBinding.BindAttribute(row, "self_certification", selfCertification);
            SqlBinding.BindAttribute(row, "return_to_work", returnToWork);
            // Called after all seven columns are bound.
            ClearChangeFlag();
        }

        public int AbsenceCertificateId { get { return absenceCertificateId.Value; } }
        public int AbsenceId { get { return absenceId.Value; } set { absenceId.Value = value; } }
        public DateTime DateReceived { get { return dateReceived.Value; } set { dateReceived.Value = value; } }
        public DateTime DateSigned { get { return dateSigned.Value; } set { dateSigned.Value = value; } }
        public string SignedBy { get { return signedBy.Value; } set { signedBy.Value = value; } }
        public EntityAttribute SelfCertificationAttribute { get { return selfCertification; } }
        public EntityAttribute ReturnToWorkAttribute { get { return returnToWork; } }
    }

    /// <summary>An impairment (disability) of a member of staff, with its notes.</summary>
    public class Impairment : EmployeeRecord
    {
        /// <summary>
        /// Impairments, and the notes loaded for them, use the sensitive personnel domain.
        /// </summary>
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.PersonnelSensitive;

        private IntegerAttribute id = new IntegerAttribute(DOMAIN);
        private IntegerAttribute personId = new IntegerAttribute(DOMAIN);
        private EntityAttribute category = EmployeeUtilities.LookupAttribute("ImpairmentCategory", DOMAIN);
        private StringAttribute description = new StringAttribute(0, 200, DOMAIN);
        private DateAttribute dateAdvised = new DateAttribute(DOMAIN);
        private StringAttribute assistanceRequired = new StringAttribute(0, 500, DOMAIN);
        private BoolAttribute affectsWorkingAbility = new BoolAttribute(DOMAIN);
        private BoolAttribute longTerm = new BoolAttribute(DOMAIN);
        private EmployeeRecords<Notepad> notepads = new EmployeeRecords<Notepad>(DOMAIN);

        public Impairment()
        {
            // Set here so impairments loaded from rows, which chain to this constructor, also
            // require a category.
            category.Required = true;
        }

        /// <summary>An impairment from its row; its notes are the rows of the notes table that name it.</summary>
        public Impairment(DataRow row, DataTable notepadTable) : this()
        {
            // impairment_id is bound first because ID is the value passed to Notepad.Load further
            // down.
            SqlBinding.BindAttribute(row, "impairment_id", id);
            SqlBinding.BindAttribute(row, "person_id", personId);
            SqlBinding.BindAttribute(row, "category_id", category);
            SqlBinding.BindAttribute(row, "description", description);
            SqlBinding.BindAttribute(row, "date_advised", dateAdvised);
            SqlBinding.BindAttribute(row, "assistance_required", assistanceRequired);
            SqlBinding.BindAttribute(row, "affects_working_ability", affectsWorkingAbility);
            SqlBinding.BindAttribute(row, "long_term", longTerm);
            // Replaces the initial empty collection with the notes loaded for this impairment's
            // ID.
            notepads = Notepad.Load(notepadTable, ID, DOMAIN);
            ClearChangeFlag();
        }

        public int ID { get { return id.Value; } }
        public int PersonId { get { return personId.Value; } set { personId.Value = value; } }
        public DataLookup Category { get { return category.Value as DataLookup; } }
        public string Description { get { return description.Value; } set { description.Value = value; } }
        public DateTime DateAdvised { get { return dateAdvised.Value; } set { dateAdvised.Value = value; } }
        public string AssistanceRequired { get { return assistanceRequired.Value; } set { assistanceRequired.Value = value; } }
        public bool AffectsWorkingAbility { get { return affectsWorkingAbility.Value; } set { affectsWorkingAbility.Value = value; } }
        public bool LongTerm { get { return longTerm.Value; } set { longTerm.Value = value; } }
        /// <summary>
        /// Returns the notes collection itself: the one loaded by the row constructor, or an empty
        /// one for an impairment made with the parameterless constructor.
        /// </summary>
        public EmployeeRecords<Notepad> NotepadAttribute { get { return notepads; } }
    }

    /// <summary>A check made on a member of staff (DBS, references, right to work, ...).</summary>
    public class Check : EmployeeRecord
    {
        /// <summary>
        /// Checks use the sensitive personnel domain like impairments and passports.
        /// </summary>
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.PersonnelSensitive;

        private IntegerAttribute id = new IntegerAttribute(DOMAIN);
        private EntityAttribute checkType = EmployeeUtilities.LookupAttribute("CheckType", DOMAIN);
        private DateAttribute requestedDate = new DateAttribute(DOMAIN);
        private DateAttribute returnedDate = new DateAttribute(DOMAIN);
        private EntityAttribute clearanceLevel = EmployeeUtilities.LookupAttribute("ClearanceLevel", DOMAIN);
        private DateAttribute expiresOn = new DateAttribute(DOMAIN);
        private StringAttribute referenceNo = new StringAttribute(0, 50, DOMAIN);
        private StringAttribute documentNo = new StringAttribute(0, 50, DOMAIN);
        private StringAttribute authenticatedBy = new StringAttribute(0, 100, DOMAIN);
        private StringAttribute notes = new StringAttribute(0, 4000, DOMAIN);

        public Check()
        {
            // Chained to by the row constructor, so every loaded check also requires a type.
            checkType.Required = true;
        }

        public Check(DataRow row) : this()
        {
            SqlBinding.BindAttribute(row, "check_id", id);
            SqlBinding.BindAttribute(row, "check_type_id", checkType);
            SqlBinding.BindAttribute(row, "requested_date", requestedDate);
            SqlBinding.BindAttribute(row, "returned_date", returnedDate);
            SqlBinding.BindAttribute(row, "clearance_level_id", clearanceLevel);
            SqlBinding.BindAttribute(row, "expires_on", expiresOn);
            SqlBinding.BindAttribute(row, "reference_number", referenceNo);
            SqlBinding.BindAttribute(row, "document_number", documentNo);
            SqlBinding.BindAttribute(row, "authenticated_by", authenticatedBy);
            SqlBinding.BindAttribute(row, "notes", notes);
            ClearChangeFlag();
        }

        /// <summary>
        /// Read-only; set only by binding check_id.
        /// </summary>
        public int ID { get { return id.Value; } }
        public DataLookup CheckType { get { return checkType.Value as DataLookup; } }
        /// <summary>
        /// The requested and returned dates are exposed twice. The attribute form lets callers test
        /// IsNull, which the DateTime form does not show.
        /// </summary>
        public DateAttribute RequestedDateAttribute { get { return requestedDate; } }
        public DateTime RequestedDate { get { return requestedDate.Value; } set { requestedDate.Value = value; } }
        public DateAttribute ReturnedDateAttribute { get { return returnedDate; } }
        public DateTime ReturnedDate { get { return returnedDate.Value; } set { returnedDate.Value = value; } }
        public EntityAttribute ClearanceLevelAttribute { get { return clearanceLevel; } }
        public DateAttribute ExpiresOnAttribute { get { return expiresOn; } }
        public StringAttribute ReferenceNoAttribue { get { return referenceNo; } }
        public StringAttribute DocumentNoAttribute { get { return documentNo; } }
        public StringAttribute AuthenticatedByAttribute { get { return authenticatedBy; } }
        /// <summary>
        /// Notes here are a single string attribute, not a notes collection as on Absence and
        /// Impairment.
        /// </summary>
        public string Notes { get { return notes.Value; } set { notes.Value = value; } }
    }

    /// <summary>A passport (and visa) held by a member of staff.</summary>
    public class Passport : EmployeeRecord
    {
        /// <summary>
        /// Passports use the sensitive personnel domain.
        /// </summary>
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.PersonnelSensitive;

        /// <summary>
        /// Two separate nation values: this one is bound from nationality_id, while the Nationality
        /// object below takes its nation ID from issuing_nation_id.
        /// </summary>
        private IntegerAttribute nationalityId = new IntegerAttribute(DOMAIN);
        private Nationality nationality = new Nationality(DOMAIN);
        private StringAttribute passportNumber = new StringAttribute(0, 30, DOMAIN);
        private DateAttribute issueDate = new DateAttribute(DOMAIN);
        private DateAttribute expiryDate = new DateAttribute(DOMAIN);
        private StringAttribute nameOnPassport = new StringAttribute(0, 100, DOMAIN);
        private DateAttribute visaExpiryDate = new DateAttribute(DOMAIN);

        public Passport()
        {
        }

        /// <summary>
        /// Does not chain to Passport(). That constructor is empty, so both start alike, but any
        /// setup later put into it would not reach passports loaded from rows.
        /// </summary>
        public Passport(DataRow row)
        {
            SqlBinding.BindAttribute(row, "nationality_id", nationalityId);
            // The issuing nation is bound into the Nationality object's own NationIDAttribute, so
            // the object returned by the Nationality property reflects the row.
            SqlBinding.BindAttribute(row, "issuing_nation_id", nationality.NationIDAttribute);
            SqlBinding.BindAttribute(row, "passport_number", passportNumber);
            SqlBinding.BindAttribute(row, "issue_date", issueDate);
            SqlBinding.BindAttribute(row, "expiry_date", expiryDate);
            SqlBinding.BindAttribute(row, "name_on_passport", nameOnPassport);
            SqlBinding.BindAttribute(row, "visa_expiry_date", visaExpiryDate);
            // Called after all seven columns are bound.
            ClearChangeFlag();
        }

        /// <summary>
        /// Of the three dates only the issue date has a DateTime property; the expiry and visa
        /// expiry dates are reachable only through their attribute objects.
        /// </summary>
        public int NationalityId { get { return nationalityId.Value; } set { nationalityId.Value = value; } }
        /// <summary>The nation that issued the passport.</summary>
        public Nationality Nationality { get { return nationality; } }
        public StringAttribute PassportNumberAttribute { get { return passportNumber; } }
        public DateAttribute IssueDateAttribute { get { return issueDate; } }
        public DateTime IssueDate { get { return issueDate.Value; } set { issueDate.Value = value; } }
        public DateAttribute ExpiryDateAttribute { get { return expiryDate; } }
        public StringAttribute NameOnPassportAttribute { get { return nameOnPassport; } }
        public DateAttribute VisaExpiryDateAttribute { get { return visaExpiryDate; } }
    }

    /// <summary>A name a member of staff was known by until a date.</summary>
    public class EmployeePreviousName : EmployeeRecord
    {
        /// <summary>
        /// Previous names fall under the personal domain, not the personnel ones used by the other
        /// staff records.
        /// </summary>
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.Personal;

        private IntegerAttribute id = new IntegerAttribute(DOMAIN);
        private IntegerAttribute personID = new IntegerAttribute(DOMAIN);
        private StringAttribute forename = new StringAttribute(0, 60, DOMAIN);
        private StringAttribute midname = new StringAttribute(0, 60, DOMAIN);
        private StringAttribute surname = new StringAttribute(1, 60, DOMAIN);
        private StringAttribute chosenForename = new StringAttribute(0, 60, DOMAIN);
        private StringAttribute legalSurname = new StringAttribute(0, 60, DOMAIN);
        private DateAttribute endDate = new DateAttribute(DOMAIN);
        private EntityAttribute reasonChange = EmployeeUtilities.LookupAttribute("NameChangeReason", DOMAIN);

        public EmployeePreviousName()
        {
        }

        /// <summary>
        /// Chains to the empty parameterless constructor, then binds all nine columns.
        /// </summary>
        public EmployeePreviousName(DataRow row) : this()
        {
            SqlBinding.BindAttribute(row, "previous_name_id", id);
            SqlBinding.BindAttribute(row, "person_id", personID);
            SqlBinding.BindAttribute(row, "forename", forename);
            SqlBinding.BindAttribute(row, "midname", midname);
            SqlBinding.BindAttribute(row, "surname", surname);
            SqlBinding.BindAttribute(row, "chosen_forename", chosenForename);
            SqlBinding.BindAttribute(row, "legal_surname", legalSurname);
            SqlBinding.BindAttribute(row, "end_date", endDate);
            SqlBinding.BindAttribute(row, "change_reason_id", reasonChange);
            // Called after all nine columns are bound.
            ClearChangeFlag();
        }

        public int ID { get { return id.Value; } }
        public int PersonID { get { return personID.Value; } set { personID.Value = value; } }
        public StringAttribute ForenameAttribute { get { return forename; } }
        public string Forename { get { return forename.Value; } set { forename.Value = value; } }
        public StringAttribute MidnameAttribute { get { return midname; } }
        public string Midname { get { return midname.Value; } set { midname.Value = value; } }
        public string Surname { get { return surname.Value; } set { surname.Value = value; } }
        public StringAttribute ChosenForenameAttribute { get { return chosenForename; } }
        public string ChosenForename { get { return chosenForename.Value; } set { chosenForename.Value = value; } }
        public StringAttribute LegalSurnameAttribute { get { return legalSurname; } }
        public string LegalSurname { get { return legalSurname.Value; } set { legalSurname.Value = value; } }
        public DateTime EndDate { get { return endDate.Value; } set { endDate.Value = value; } }
        public EntityAttribute ReasonChangeAttribute { get { return reasonChange; } }
        /// <summary>
        /// Returns null when the reason attribute holds no DataLookup.
        /// </summary>
        public DataLookup ReasonChange { get { return reasonChange.Value as DataLookup; } }
    }

    /// <summary>A qualification a member of staff holds.</summary>
    public class Qualification : EmployeeRecord
    {
        /// <summary>
        /// Qualifications, languages and SWAC roles share the staff record domain.
        /// </summary>
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.StaffRecord;

        private IntegerAttribute id = new IntegerAttribute(DOMAIN);
        private IntegerAttribute personId = new IntegerAttribute(DOMAIN);
        private EntityAttribute qualificationLevel = EmployeeUtilities.LookupAttribute("QualificationLevel", DOMAIN);
        /// <summary>
        /// Both subjects use the QualificationSubject lookup but are separate attribute objects, so
        /// setting one never changes the other.
        /// </summary>
        private EntityAttribute firstSubject = EmployeeUtilities.LookupAttribute("QualificationSubject", DOMAIN);
        private EntityAttribute secondSubject = EmployeeUtilities.LookupAttribute("QualificationSubject", DOMAIN);
        private IntegerAttribute emsId = new IntegerAttribute(DOMAIN);
        private StringAttribute externalId = new StringAttribute(0, 50, DOMAIN);
        private StringAttribute description = new StringAttribute(0, 200, DOMAIN);
        private DateAttribute dateAwarded = new DateAttribute(DOMAIN);
        private StringAttribute title = new StringAttribute(0, 100, DOMAIN);
        private StringAttribute comments = new StringAttribute(0, 4000, DOMAIN);
        private EntityAttribute classOfDegree = EmployeeUtilities.LookupAttribute("DegreeClass", DOMAIN);
        /// <summary>
        /// A Nationality object bound through its NationIDAttribute from country_of_origin_id.
        /// </summary>
        private Nationality countryOrigin = new Nationality(DOMAIN);
        private BoolAttribute verified = new BoolAttribute(DOMAIN);
        private EntityAttribute laClassification = EmployeeUtilities.LookupAttribute("QualificationLAClassification", DOMAIN);

        public Qualification()
        {
        }

        /// <summary>
        /// Like Passport, this constructor does not chain; Qualification() sets nothing, so the
        /// result is the same either way.
        /// </summary>
        public Qualification(DataRow row)
        {
            SqlBinding.BindAttribute(row, "qualification_id", id);
            SqlBinding.BindAttribute(row, "person_id", personId);
            SqlBinding.BindAttribute(row, "qualification_level_id", qualificationLevel);
            SqlBinding.BindAttribute(row, "first_subject_id", firstSubject);
            SqlBinding.BindAttribute(row, "second_subject_id", secondSubject);
            SqlBinding.BindAttribute(row, "ems_id", emsId);
            SqlBinding.BindAttribute(row, "external_id", externalId);
            SqlBinding.BindAttribute(row, "description", description);
            SqlBinding.BindAttribute(row, "date_awarded", dateAwarded);
            SqlBinding.BindAttribute(row, "title", title);
            SqlBinding.BindAttribute(row, "comments", comments);
            SqlBinding.BindAttribute(row, "class_of_degree_id", classOfDegree);
            SqlBinding.BindAttribute(row, "country_of_origin_id", countryOrigin.NationIDAttribute);
            SqlBinding.BindAttribute(row, "verified", verified);
            SqlBinding.BindAttribute(row, "qualification_la_classification_id", laClassification);
            // Called after all fifteen columns, including the nation ID inside countryOrigin, are
            // bound.
            ClearChangeFlag();
        }

        public int ID { get { return id.Value; } }
        public int PersonId { get { return personId.Value; } set { personId.Value = value; } }
        public EntityAttribute QualificationLevelAttribute { get { return qualificationLevel; } }
        public DataLookup QualificationLevel { get { return qualificationLevel.Value as DataLookup; } }
        public EntityAttribute FirstSubjectAttribute { get { return firstSubject; } }
        public DataLookup FirstSubject { get { return firstSubject.Value as DataLookup; } }
        public EntityAttribute SecondSubjectAttribute { get { return secondSubject; } }
        public DataLookup SecondSubject { get { return secondSubject.Value as DataLookup; } }
        public IntegerAttribute EmsIdAttribute { get { return emsId; } }
        public StringAttribute ExternalIdAttribute { get { return externalId; } }
        public string Description { get { return description.Value; } set { description.Value = value; } }
        public DateAttribute DateAwardedAttribute { get { return dateAwarded; } }
        public DateTime DateAwarded { get { return dateAwarded.Value; } set { dateAwarded.Value = value; } }
        public string Title { get { return title.Value; } set { title.Value = value; } }
        public string Comments { get { return comments.Value; } set { comments.Value = value; } }
        public EntityAttribute ClassOfDegreeAttribute { get { return classOfDegree; } }
        /// <summary>
        /// Reads the classOfDegree attribute and returns null when it holds no DataLookup.
        /// </summary>
        public DataLookup QualificationDegreeClass { get { return classOfDegree.Value as DataLookup; } }
        /// <summary>The country the qualification was gained in.</summary>
        public Nationality CountryOrigin { get { return countryOrigin; } }
        public bool Verified { get { return verified.Value; } set { verified.Value = value; } }
        public EntityAttribute LAClassificationAttribute { get { return laClassification; } }
        public DataLookup LAClassification { get { return laClassification.Value as DataLookup; } }
    }

    /// <summary>A language a member of staff speaks, and how well.</summary>
    public class EmployeeLanguage : EmployeeRecord
    {
        /// <summary>
        /// Languages use the staff record domain.
        /// </summary>
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.StaffRecord;

        private IntegerAttribute id = new IntegerAttribute(DOMAIN);
        private IntegerAttribute personId = new IntegerAttribute(DOMAIN);
        private EntityAttribute personnelLanguage = EmployeeUtilities.LookupAttribute("Language", DOMAIN);
        private BoolAttribute firstLanguage = new BoolAttribute(DOMAIN);
        private EntityAttribute fluency = EmployeeUtilities.LookupAttribute("Fluency", DOMAIN);

        public EmployeeLanguage()
        {
            // Both the language and its fluency are required, for new and loaded entries alike,
            // since the row constructor chains here.
            personnelLanguage.Required = true;
            fluency.Required = true;
        }

        public EmployeeLanguage(DataRow row) : this()
        {
            SqlBinding.BindAttribute(row, "staff_language_id", id);
            SqlBinding.BindAttribute(row, "person_id", personId);
            SqlBinding.BindAttribute(row, "language_id", personnelLanguage);
            SqlBinding.BindAttribute(row, "first_language", firstLanguage);
            SqlBinding.BindAttribute(row, "fluency_id", fluency);
            ClearChangeFlag();
        }

        public int ID { get { return id.Value; } }
        public int PersonId { get { return personId.Value; } set { personId.Value = value; } }
        /// <summary>
        /// Returns null when no language lookup is held.
        /// </summary>
        public DataLookup PersonnelLanguage { get { return personnelLanguage.Value as DataLookup; } }
        public bool FirstLanguage { get { return firstLanguage.Value; } set { firstLanguage.Value = value; } }
        public DataLookup Fluency { get { return fluency.Value as DataLookup; } }
    }

    /// <summary>A job a member of staff held before (or besides) this one.</summary>
    public class EmploymentHistory : EmployeeRecord
    {
        /// <summary>
        /// Employment history uses the personnel domain.
        /// </summary>
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.Personnel;

        private IntegerAttribute id = new IntegerAttribute(DOMAIN);
        private IntegerAttribute personId = new IntegerAttribute(DOMAIN);
        private StringAttribute employer = new StringAttribute(1, 100, DOMAIN);
        private StringAttribute position = new StringAttribute(0, 100, DOMAIN);
        private DateAttribute startDate = new DateAttribute(DOMAIN);
        private DateAttribute endDate = new DateAttribute(DOMAIN);
        private StringAttribute leavingReason = new StringAttribute(0, 200, DOMAIN);

        public EmploymentHistory()
        {
        }

        /// <summary>
        /// Chains to the empty parameterless constructor, then binds all seven columns.
        /// </summary>
        public EmploymentHistory(DataRow row) : this()
        {
            SqlBinding.BindAttribute(row, "employment_history_id", id);
            SqlBinding.BindAttribute(row, "person_id", personId);
            SqlBinding.BindAttribute(row, "employer", employer);
            SqlBinding.BindAttribute(row, "position", position);
            SqlBinding.BindAttribute(row, "start_date", startDate);
            SqlBinding.BindAttribute(row, "end_date", endDate);
            SqlBinding.BindAttribute(row, "leaving_reason", leavingReason);
            ClearChangeFlag();
        }

        /// <summary>The columns of the rows BuildEmploymentHistorySaveXml appends, in order.</summary>
        public static string[] GetEmnploymentHistoryXmlColumnNames()
        {
            // The eight names match, position by position, the eight values
            // BuildEmploymentHistorySaveXml passes to AppendData; a new field has to be added to
            // both, in the same place.
            return new string[] { "employment_history_id", "person_id", "employer", "position", "start_date", "end_date", "leaving_reason", "status" };
        }

        /// <summary>
        /// Appends the entry when it has something to save; a deleted entry sends its ID and
        /// status only.
        /// </summary>
        public void BuildEmploymentHistorySaveXml(DatabaseXMLParameter xmlParameter)
        {
            // State is read once, so the checks below and the status string written come from the
            // same value.
            EmployeeState current = State;
            // Unchanged entries append nothing, so only new, edited or deleted entries reach the
            // parameter.
            if (current == EmployeeState.Unchanged)
            {
                return;
            }
            // A deleted entry sends its ID and status, with the six data columns as null, keeping
            // the row at eight values. Example: deleting entry 12 appends 12, six nulls, then the
            // converted Deleted state.
            if (current == EmployeeState.Deleted)
            {
                xmlParameter.AppendData(id.Value, null, null, null, null, null, null, EmployeeUtilities.ConvertStateToString(current));
                return;
            }
            // Null dates are sent as null rather than as a default DateTime; the cast to object
            // gives the conditional a type that both null and a DateTime fit. The string values go
            // as they are held.
            xmlParameter.AppendData(id.Value, personId.Value, employer.Value, position.Value,
                startDate.IsNull ? null : (object)startDate.Value, endDate.IsNull ? null : (object)endDate.Value,
                leavingReason.Value, EmployeeUtilities.ConvertStateToString(current));
        }
    }

    /// <summary>A role a member of staff holds for the Welsh school workforce census (SWAC).</summary>
    public class SWACRole : EmployeeRecord
    {
        /// <summary>
        /// SWAC roles use the staff record domain.
        /// </summary>
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.StaffRecord;

        private IntegerAttribute id = new IntegerAttribute(DOMAIN);
        private IntegerAttribute personId = new IntegerAttribute(DOMAIN);
        private EntityAttribute swacRole = EmployeeUtilities.LookupAttribute("SwacRole", DOMAIN);
        private DoubleAttribute hoursPerWeek = new DoubleAttribute(0, 168, 2, DOMAIN);
        private BoolAttribute mainRole = new BoolAttribute(DOMAIN);
        private DoubleAttribute fte = new DoubleAttribute(0, 10, 4, DOMAIN);

        public SWACRole()
        {
            // Every role, new or loaded, requires a SWAC role lookup, since the row constructor
            // chains here.
            swacRole.Required = true;
        }

        public SWACRole(DataRow row) : this()
        {
            SqlBinding.BindAttribute(row, "person_swac_roles_id", id);
            SqlBinding.BindAttribute(row, "person_id", personId);
            SqlBinding.BindAttribute(row, "swac_roles_lookup_id", swacRole);
            SqlBinding.BindAttribute(row, "hours_work_per_week", hoursPerWeek);
            SqlBinding.BindAttribute(row, "main_role", mainRole);
            // The FTE column fills the fte attribute.
            SqlBinding.BindAttribute(row, "FTE", fte);
            ClearChangeFlag();
        }

        public int ID { get { return id.Value; } }
        public int PersonId { get { return personId.Value; } set { personId.Value = value; } }
        public DataLookup SwacRole { get { return swacRole.Value as DataLookup; } }
        public double HoursPerWeek { get { return hoursPerWeek.Value; } set { hoursPerWeek.Value = value; } }
        /// <summary>"Yes" for the member of staff's main role, else "No".</summary>
        public string SWACMainRole
        {
            // True reads as "Yes", false as "No".
            get { return mainRole.Value ? "Yes" : "No"; }
            // Only the exact string "Yes" sets true. "yes", "Y", null or anything else sets false,
            // so writing "yes" and reading back gives "No".
            set { mainRole.Value = value == "Yes"; }
        }
        public double FTE { get { return fte.Value; } set { fte.Value = value; } }
    }
}
