/*
 * Builds staff performance objects from DataSet results: lesson observations, objectives, CPD
 * records and reviews, the lists that show them, and the choices they pick from. Each full record
 * binds the single row of its first table into attributes through SqlBinding, then calls the
 * shared bind() to mark itself saved, loads its child tables (other people, standards with
 * aspects, linked CPD, documents), and clears change flags last so that only later edits count.
 * Choice fields get their choices either from the static SPCache lists, which SPCache.Populate
 * fills, or from collections the caller passes in. Standard and aspect grades are captured from
 * SPCache when a record is loaded, so SPCache should be populated before any observation or review
 * is built. The summary, contract and pay-scale classes only copy row values and track no changes.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A choice offered by the staff performance screens (an appraisal period, a grade, a member
    /// of staff, a contract, ...): an ID, a code and a description.
    /// </summary>
    public class SPCodeDescription : IIDCodeDescriptionInactiveEntity
    {
        /// <summary>
        /// Leaves ID 0, Code and Description null and Active false, for callers that set the
        /// properties themselves; SPCodeDescriptionContract's parameterless constructor chains
        /// here.
        /// </summary>
        public SPCodeDescription()
        {
        }

        /// <summary>A choice from its row: the ID column named, code, description and active (when present).</summary>
        public SPCodeDescription(DataRow row, string idColumn)
        {
            // The ID column must exist and hold a number. Convert.ToInt32 throws on DBNull, and
            // the row indexer throws for a column the table lacks, so the ID has no fallback,
            // unlike the three fields after it. PerformanceGrade passes grade_id, contracts pass
            // contract_id, classes pass base_group_id, and SPCache passes id.
            ID = Convert.ToInt32(row[idColumn]);
            Code = text(row, "code");
            Description = text(row, "description");
            // A choice is active unless the row has an active column holding a non-null value that
            // reads false. Example: no active column, or DBNull, gives true; "F", "N", "0" or an
            // empty string give false; "T" or "1" give true. Text that is neither one of
            // SqlBinding.ToBool's words nor a number makes ToBool throw a FormatException.
            Active = !row.Table.Columns.Contains("active") || row["active"] is DBNull || SqlBinding.ToBool(row["active"]);
        }

        /// <summary>
        /// Reading helpers shared with subclasses: a missing column and a DBNull value both fall
        /// back to an empty value instead of throwing. Unlike SqlBinding, these Convert calls pass
        /// no culture, so converting text follows the current culture.
        /// </summary>
        protected static string text(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && !(row[column] is DBNull) ? Convert.ToString(row[column]) : string.Empty;
        }

        /// <summary>
        /// DateTime.MinValue stands for no date, so callers test for it rather than for null;
        /// SPCodeDescriptionContract uses it for an open-ended contract end date.
        /// </summary>
        protected static DateTime date(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && !(row[column] is DBNull) ? Convert.ToDateTime(row[column]) : DateTime.MinValue;
        }

        /// <summary>
        /// A missing or null column gives 0, so a caller cannot tell an absent figure from a real
        /// zero.
        /// </summary>
        protected static decimal number(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && !(row[column] is DBNull) ? Convert.ToDecimal(row[column]) : 0m;
        }

        public int ID { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }

        /// <summary>
        /// Drop-downs and lists that show the object as text display its description, not its code;
        /// a null description gives null.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
    }

    /// <summary>A grade a standard, aspect or observation may be given.</summary>
    public class PerformanceGrade : SPCodeDescription
    {
        /// <summary>
        /// Grade rows carry their ID in grade_id, while every other SPCache table uses id.
        /// </summary>
        public PerformanceGrade(DataRow row) : base(row, "grade_id")
        {
        }
    }

    /// <summary>The grades a report or form offers.</summary>
    public class PerformanceGrades : AbstractCollection
    {
        /// <summary>
        /// An empty grade list, to be filled with Add.
        /// </summary>
        public PerformanceGrades()
        {
        }

        /// <summary>
        /// Each row becomes a PerformanceGrade, in row order, so the list keeps the order the
        /// result returned.
        /// </summary>
        public PerformanceGrades(DataRowCollection rows, DataColumnCollection columns)
        {
            foreach (DataRow row in rows)
            {
                Add(new PerformanceGrade(row));
            }
        }
    }

    /// <summary>
    /// The staff performance lists (appraisal periods, grades, types and statuses, objectives,
    /// standards, ...), loaded once from per_pix_SPCache_Populate.
    /// </summary>
    public static class SPCache
    {
        // The tables per_pix_SPCache_Populate returns, each (id, code, description, active)
        // except the grades (grade_id, code, description).
        private const int TABLE_APPRAISAL_PERIODS = 0;
        private const int TABLE_PERFORMANCE_GRADES = 1;
        private const int TABLE_OBSERVATION_TYPES = 2;
        private const int TABLE_CPD_TYPES = 3;
        private const int TABLE_CPD_RESULTS = 4;
        private const int TABLE_REVIEW_TYPES = 5;
        private const int TABLE_APPRAISAL_STATUSES = 6;
        private const int TABLE_ACHIEVEMENT_STATUSES = 7;
        private const int TABLE_SCHOOL_OBJECTIVES = 8;
        private const int TABLE_PROFESSIONAL_STANDARDS = 9;
        private const int TABLE_SUBJECTS = 10;
        private const int TABLE_ABILITY_GROUPS = 11;
        /// <summary>
        /// Bounds both the arrays emptyLists builds and the loop in Populate; a further table needs
        /// an index below it and this count raised by one.
        /// </summary>
        private const int TABLE_COUNT = 12;

        /// <summary>
        /// Set only at the end of a Populate that finished without an exception; nothing in SPCache
        /// resets it.
        /// </summary>
        private static bool initialised;
        /// <summary>
        /// Starts as TABLE_COUNT empty collections, so each getter returns an empty list, never
        /// null, before Populate runs.
        /// </summary>
        private static AbstractCollection[] lists = emptyLists();

        /// <summary>
        /// Builds a fresh array with a new empty collection in each slot; Populate starts from it,
        /// so a reload never adds to the lists already in use.
        /// </summary>
        private static AbstractCollection[] emptyLists()
        {
            AbstractCollection[] empty = new AbstractCollection[TABLE_COUNT];
            for (int index = 0; index < TABLE_COUNT; index++)
            {
                empty[index] = new AbstractCollection();
            }
            return empty;
        }

        public static bool Initialised
        {
            get { return initialised; }
        }

        /// <summary>
        /// Loads tables by position, so the result's table order must match the constants above.
        /// Extra tables are ignored and missing ones leave their lists empty: a result of three
        /// tables fills the appraisal periods, grades and observation types and leaves the other
        /// nine empty. The grades table becomes PerformanceGrade objects read from grade_id; each
        /// other row becomes an SPCodeDescription read from id.
        /// </summary>
        public static void Populate(DataSet dataSet)
        {
            AbstractCollection[] loaded = emptyLists();
            for (int index = 0; index < TABLE_COUNT && index < dataSet.Tables.Count; index++)
            {
                foreach (DataRow row in dataSet.Tables[index].Rows)
                {
                    loaded[index].Add(index == TABLE_PERFORMANCE_GRADES ? new PerformanceGrade(row) : new SPCodeDescription(row, "id"));
                }
            }
            // The new lists replace the old in one assignment, only after every row was read, so
            // an exception while reading leaves the previous lists and Initialised as they were. A
            // collection taken from a getter before this call still holds the old rows.
            lists = loaded;
            initialised = true;
        }

        /// <summary>
        /// Each getter returns SPCache's live collection, not a copy. The record classes below hand
        /// these getters themselves to AbstractCollectionReference, so those fields are given the
        /// method, not the list that existed when the record was built.
        /// </summary>
        public static AbstractCollection GetAppraisalPeriods() { return lists[TABLE_APPRAISAL_PERIODS]; }
        public static AbstractCollection GetPerformanceGrades() { return lists[TABLE_PERFORMANCE_GRADES]; }
        public static AbstractCollection GetObservationTypes() { return lists[TABLE_OBSERVATION_TYPES]; }
        public static AbstractCollection GetCPDTypes() { return lists[TABLE_CPD_TYPES]; }
        public static AbstractCollection GetCPDResults() { return lists[TABLE_CPD_RESULTS]; }
        public static AbstractCollection GetReviewTypes() { return lists[TABLE_REVIEW_TYPES]; }
        public static AbstractCollection GetAppraisalStatuses() { return lists[TABLE_APPRAISAL_STATUSES]; }
        public static AbstractCollection GetAchievementStatuses() { return lists[TABLE_ACHIEVEMENT_STATUSES]; }
        public static AbstractCollection GetSchoolObjectives() { return lists[TABLE_SCHOOL_OBJECTIVES]; }
        public static AbstractCollection GetProfessionalStandards() { return lists[TABLE_PROFESSIONAL_STANDARDS]; }
        public static AbstractCollection GetSubjects() { return lists[TABLE_SUBJECTS]; }
        public static AbstractCollection GetAbilityGroups() { return lists[TABLE_ABILITY_GROUPS]; }
    }

    /// <summary>
    /// The grade given for an aspect of a professional standard (and, in a review, the grade the
    /// member of staff gave themself).
    /// </summary>
    public class AspectObservation : EmployeeRecord
    {
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.Personnel;

        /// <summary>
        /// Identifies the saved result for this aspect; whether the row's entity_id is null decides
        /// if the aspect is New or Unchanged.
        /// </summary>
        private IntegerAttribute entityID = new IntegerAttribute(DOMAIN);
        private IntegerAttribute standardId = new IntegerAttribute(DOMAIN);
        private IntegerAttribute id = new IntegerAttribute(DOMAIN);
        private StringAttribute name = new StringAttribute(DOMAIN);
        /// <summary>
        /// The two grade fields choose from the grades handed to the constructor, so they are
        /// created there rather than here.
        /// </summary>
        private EntityAttribute performanceGrade;
        private EntityAttribute performanceSelfGrade;

        public AspectObservation(DataRow row, AbstractCollection grades)
        {
            // The anonymous methods capture the grades argument, so both fields keep choosing from
            // that collection even after SPCache.Populate replaces its grade list.
            performanceGrade = new EntityAttribute(DOMAIN, delegate { return grades; });
            performanceSelfGrade = new EntityAttribute(DOMAIN, delegate { return grades; });
            // SqlBinding skips any column the row lacks, leaving that attribute unset; the two
            // grade columns go through SqlBinding's EntityAttribute path rather than a value
            // conversion.
            SqlBinding.BindAttribute(row, "entity_id", entityID);
            SqlBinding.BindAttribute(row, "standard_id", standardId);
            SqlBinding.BindAttribute(row, "aspect_id", id);
            SqlBinding.BindAttribute(row, "description", name);
            SqlBinding.BindAttribute(row, "grade_id", performanceGrade);
            SqlBinding.BindAttribute(row, "self_grade_id", performanceSelfGrade);
            // An aspect counts as graded when the row has a non-null entity_id. Example: an aspect
            // row with entity_id 42 is Unchanged; one whose entity_id is DBNull, or a result with
            // no entity_id column, is New.
            bool graded = row.Table.Columns.Contains("entity_id") && !(row["entity_id"] is DBNull);
            // Clears change flags after every binding so the loaded values are not taken as edits;
            // setting State is the last step.
            ClearChangeFlag();
            State = graded ? EmployeeState.Unchanged : EmployeeState.New;
        }

        public IntegerAttribute EntityIDAttribute { get { return entityID; } }
        public IntegerAttribute StandardIdAttribute { get { return standardId; } }
        public IntegerAttribute IDAttribute { get { return id; } }
        public string Name { get { return name.Value; } }
        public EntityAttribute PerformanceGradeAttribute { get { return performanceGrade; } }
        /// <summary>
        /// The bound grade as a PerformanceGrade, or null when no grade is set or the value is of
        /// another type.
        /// </summary>
        public PerformanceGrade PerformanceGrade { get { return performanceGrade.Value as PerformanceGrade; } }
        public EntityAttribute PerformanceSelfGradeAttribute { get { return performanceSelfGrade; } }
    }

    /// <summary>
    /// The grade given for a professional standard, with its aspects' grades. A standard (or
    /// aspect) that has no results yet is New.
    /// </summary>
    public class StandardObservation : EmployeeRecord
    {
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.Personnel;

        private IntegerAttribute entityID = new IntegerAttribute(DOMAIN);
        private IntegerAttribute id = new IntegerAttribute(DOMAIN);
        private StringAttribute name = new StringAttribute(DOMAIN);
        private EntityAttribute performanceGrade;
        private EntityAttribute performanceSelfGrade;
        private EmployeeRecords<AspectObservation> aspectObservations = new EmployeeRecords<AspectObservation>(DOMAIN);

        /// <summary>
        /// Receives the aspect rows of every standard and keeps only those naming this one, so each
        /// standard of a result scans the whole aspect array.
        /// </summary>
        public StandardObservation(DataRow row, DataRow[] aspectRows, AbstractCollection grades)
        {
            performanceGrade = new EntityAttribute(DOMAIN, delegate { return grades; });
            performanceSelfGrade = new EntityAttribute(DOMAIN, delegate { return grades; });
            SqlBinding.BindAttribute(row, "entity_id", entityID);
            // The standard's ID comes from standard_id; the aspect filter below compares against
            // it.
            SqlBinding.BindAttribute(row, "standard_id", id);
            SqlBinding.BindAttribute(row, "description", name);
            SqlBinding.BindAttribute(row, "grade_id", performanceGrade);
            SqlBinding.BindAttribute(row, "self_grade_id", performanceSelfGrade);
            foreach (DataRow aspectRow in aspectRows)
            {
                // Each aspect row needs a non-null standard_id, since Convert.ToInt32 throws on
                // DBNull. Example: standards 3 and 5 with aspect rows naming 3, 3, 5 and 7 give
                // standard 3 two aspects and standard 5 one, and the row naming 7 joins no
                // standard.
                if (Convert.ToInt32(aspectRow["standard_id"]) == id.Value)
                {
                    // Aspects choose from the same grades collection as their standard.
                    aspectObservations.Add(new AspectObservation(aspectRow, grades));
                }
            }
            // As for aspects: without a non-null entity_id the standard has no saved result and is
            // New.
            bool graded = row.Table.Columns.Contains("entity_id") && !(row["entity_id"] is DBNull);
            ClearChangeFlag();
            State = graded ? EmployeeState.Unchanged : EmployeeState.New;
        }

        public IntegerAttribute EntityIDAttribute { get { return entityID; } }
        public IntegerAttribute IDAttribute { get { return id; } }
        public string Name { get { return name.Value; } }
        public EntityAttribute PerformanceGradeAttribute { get { return performanceGrade; } }
        public PerformanceGrade PerformanceGrade { get { return performanceGrade.Value as PerformanceGrade; } }
        public EntityAttribute PerformanceSelfGradeAttribute { get { return performanceSelfGrade; } }
        public EmployeeRecords<AspectObservation> AspectObservations { get { return aspectObservations; } }
    }

    /// <summary>The standards (with their aspects) an observation or review grades.</summary>
    public class StandardObservations : EmployeeRecords<StandardObservation>
    {
        public StandardObservations() : base(InformationDomainEnum.Personnel)
        {
        }

        /// <summary>The standards of the rows given, each with the aspect rows that name it, graded from the grades given.</summary>
        public void Populate(DataRow[] standardRows, DataRow[] aspectRows, AbstractCollection grades)
        {
            // Empties the list first, so a second call replaces the standards instead of appending
            // to them.
            Value.Clear();
            foreach (DataRow row in standardRows)
            {
                // Standards keep the order of standardRows, each with its matching aspects.
                Add(new StandardObservation(row, aspectRows, grades));
            }
        }
    }

    /// <summary>Another person on an observation (another member of staff observed, or another observer).</summary>
    public class OtherPerson : EmployeeRecord
    {
        private IntegerAttribute transactionId = new IntegerAttribute(InformationDomainEnum.Personnel);
        private StringAttribute transactionGuid = new StringAttribute(0, 50, InformationDomainEnum.Personnel);
        private PersonSummary person;

        /// <summary>A person added to the observation.</summary>
        public OtherPerson(PersonSummary person)
        {
            // Leaves both observation links unset and does not clear change flags, unlike the row
            // constructor; ID and ChosenFullName read through the person given here.
            this.person = person;
        }

        /// <summary>A person on a saved observation (observation_id, person columns).</summary>
        public OtherPerson(DataRow row)
        {
            // The person is built from the same row, so each row carries the person's columns
            // alongside observation_id and observation_external_id.
            person = new PersonSummary(row);
            SqlBinding.BindAttribute(row, "observation_id", transactionId);
            SqlBinding.BindAttribute(row, "observation_external_id", transactionGuid);
            // Clears change flags so the loaded links are not taken as edits.
            ClearChangeFlag();
        }

        public int ID { get { return person.ID; } }
        public string ChosenFullName { get { return person.ChosenFullName; } }
        /// <summary>The observation the person is on.</summary>
        public IntegerAttribute TransactionIdAttribute { get { return transactionId; } }
        /// <summary>The observation's external ID, which links the person to an observation not saved yet.</summary>
        public StringAttribute TransactionGuidAttribute { get { return transactionGuid; } }
    }

    /// <summary>
    /// What the staff performance records (observations, objectives, CPD, reviews) share: their
    /// ID and member of staff, state, documents and checks.
    /// </summary>
    public abstract class StaffPerformanceRecord
    {
        /// <summary>
        /// Starts New; only bind() moves it to Unchanged, and Modified is derived by the State
        /// getter rather than stored.
        /// </summary>
        private EmployeeState state = EmployeeState.New;
        /// <summary>
        /// Replaced, not cleared, by each Valid() call.
        /// </summary>
        private ValidationErrors validationErrors = new ValidationErrors();
        protected IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.Personnel);
        protected IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.Personnel);
        /// <summary>
        /// Holds the GUID set by the constructor until bind() replaces it; a GUID's usual
        /// 36-character text fits the 50-character limit.
        /// </summary>
        protected StringAttribute externalId = new StringAttribute(0, 50, InformationDomainEnum.Personnel);
        protected IntegerAttribute standardTypeId = new IntegerAttribute(InformationDomainEnum.Personnel);
        protected StringAttribute createdBy = new StringAttribute(InformationDomainEnum.Personnel);
        protected StringAttribute createdOn = new StringAttribute(InformationDomainEnum.Personnel);
        protected StringAttribute lastUpdatedBy = new StringAttribute(InformationDomainEnum.Personnel);
        protected StringAttribute lastUpdatedOn = new StringAttribute(InformationDomainEnum.Personnel);
        protected Documents documents = new Documents();

        protected StaffPerformanceRecord()
        {
            // Every record gets a fresh GUID first. A loaded record keeps it only when its row has
            // no external_id column; a null external_id makes the attribute null.
            externalId.Value = Guid.NewGuid().ToString();
        }

        /// <summary>Binds the shared columns of a saved record; it is then an existing record.</summary>
        protected void bind(DataRow row, string idColumn)
        {
            // The ID column's name differs per record type, so subclasses pass it; the other
            // shared columns have fixed names, and any missing from the row leave their attribute
            // as it was.
            SqlBinding.BindAttribute(row, idColumn, id);
            SqlBinding.BindAttribute(row, "person_id", personID);
            SqlBinding.BindAttribute(row, "external_id", externalId);
            SqlBinding.BindAttribute(row, "standard_type_id", standardTypeId);
            SqlBinding.BindAttribute(row, "created_by", createdBy);
            SqlBinding.BindAttribute(row, "created_on", createdOn);
            SqlBinding.BindAttribute(row, "last_updated_by", lastUpdatedBy);
            SqlBinding.BindAttribute(row, "last_updated_on", lastUpdatedOn);
            // Marks the record saved. Subclasses call this after binding their own columns and
            // before ClearChangeFlags, since State can report Modified only while this field is
            // Unchanged.
            state = EmployeeState.Unchanged;
        }

        /// <summary>The documents of the table at this index, when the result has it.</summary>
        protected void loadDocuments(DataSet dataSet, int table)
        {
            // The documents table comes last in each result and may be absent; without it the
            // documents stay as constructed.
            if (dataSet.Tables.Count > table)
            {
                documents.Populate(dataSet.Tables[table]);
            }
        }

        /// <summary>New until saved; a saved record is Current (unchanged) or Modified.</summary>
        public EmployeeState State
        {
            // An Unchanged record reports Modified while any attribute shows a change. A New
            // record stays New whatever is edited, and a state stored through the setter is
            // returned as is. Only attributes are checked here, so a change to the documents alone
            // leaves State Unchanged while Changed() returns true.
            get
            {
                if (state == EmployeeState.Unchanged && AbstractAttribute.Changed(this))
                {
                    return EmployeeState.Modified;
                }
                return state;
            }
            // Stores the value as given; a stored Unchanged is still turned into Modified by the
            // getter while attributes show changes.
            set { state = value; }
        }

        public bool Changed()
        {
            // Unlike the State getter, this also counts changes to the documents.
            return AbstractAttribute.Changed(this) || documents.Changed();
        }

        public void ClearChangeFlags()
        {
            // Clears both parts that Changed() checks: the attributes and the documents.
            AbstractAttribute.ClearChangeFlags(this);
            documents.ClearChangeFlags();
        }

        /// <summary>Checks the record; the errors found are listed in ValidationErrors.</summary>
        public bool Valid()
        {
            // A fresh list on each call, so errors from an earlier check do not remain once the
            // record passes.
            validationErrors = new ValidationErrors();
            return AbstractAttribute.Valid(this, validationErrors);
        }

        public ValidationErrors ValidationErrors { get { return validationErrors; } }
        /// <summary>
        /// Read-only here; within this code only bind() sets the id, so a new record's ID is
        /// whatever the unbound attribute holds.
        /// </summary>
        public int ID { get { return id.Value; } }
        /// <summary>
        /// Settable so a new record can be given its member of staff; StaffObjective also fills it
        /// from the employee when the row has no person.
        /// </summary>
        public int PersonID { get { return personID.Value; } set { personID.Value = value; } }
        public StringAttribute ExternalIdAttribute { get { return externalId; } }
        public IntegerAttribute StandardTypeIdAttribute { get { return standardTypeId; } }
        public StringAttribute CreatedByAttribute { get { return createdBy; } }
        public StringAttribute CreatedOnAttribute { get { return createdOn; } }
        public StringAttribute LastUpdatedByAttribute { get { return lastUpdatedBy; } }
        public StringAttribute LastUpdatedOnAttribute { get { return lastUpdatedOn; } }
        public Documents Documents { get { return documents; } }
    }

    /// <summary>
    /// An observation of a member of staff's lesson: what, when and by whom, the class, the
    /// grades given for the standards, and evidence documents.
    /// </summary>
    public class LessonObservation : StaffPerformanceRecord
    {
        // The tables per_pix_LessonObservation_Get returns.
        private const int TABLE_OBSERVATION = 0;
        private const int TABLE_OTHER_STAFF = 1;
        private const int TABLE_OTHER_OBSERVERS = 2;
        private const int TABLE_STANDARDS = 3;
        private const int TABLE_ASPECTS = 4;
        /// <summary>
        /// Tables 0 to 4 are read with no count check, so a result lacking any of them throws; only
        /// the documents table may be missing.
        /// </summary>
        private const int TABLE_DOCUMENTS = 5;

        private const InformationDomainEnum DOMAIN = InformationDomainEnum.Personnel;

        /// <summary>
        /// These choice fields are given SPCache's getter methods, not the lists themselves, so
        /// they are not tied to the collection that existed when the observation was built.
        /// </summary>
        private EntityAttribute observationType = new EntityAttribute(DOMAIN, new AbstractCollectionReference(SPCache.GetObservationTypes));
        private EntityAttribute appraisalPeriod = new EntityAttribute(DOMAIN, new AbstractCollectionReference(SPCache.GetAppraisalPeriods));
        private DateAttribute observationDate = new DateAttribute(DOMAIN);
        private StringAttribute observationDuration = new StringAttribute(0, 50, DOMAIN);
        private IntegerAttribute baseGroupId = new IntegerAttribute(DOMAIN);
        private IntegerAttribute eventInstanceId = new IntegerAttribute(DOMAIN);
        private EntityAttribute subjects = new EntityAttribute(DOMAIN, new AbstractCollectionReference(SPCache.GetSubjects));
        private IntegerAttribute countPresent = new IntegerAttribute(0, DOMAIN);
        private IntegerAttribute countNOR = new IntegerAttribute(0, DOMAIN);
        private IntegerAttribute countMale = new IntegerAttribute(0, DOMAIN);
        private IntegerAttribute countFemale = new IntegerAttribute(0, DOMAIN);
        private IntegerAttribute countSEN = new IntegerAttribute(0, DOMAIN);
        private IntegerAttribute countFSM = new IntegerAttribute(0, DOMAIN);
        private IntegerAttribute countPPI = new IntegerAttribute(0, DOMAIN);
        private EntityAttribute abilityGroup = new EntityAttribute(DOMAIN, new AbstractCollectionReference(SPCache.GetAbilityGroups));
        private IntegerAttribute mainObserverId = new IntegerAttribute(DOMAIN);
        private StringAttribute mainObserverName = new StringAttribute(DOMAIN);
        private StringAttribute externalObserverName = new StringAttribute(0, 100, DOMAIN);
        private EntityAttribute appraisalStatus = new EntityAttribute(DOMAIN, new AbstractCollectionReference(SPCache.GetAppraisalStatuses));
        private EntityAttribute overallGrade = new EntityAttribute(DOMAIN, new AbstractCollectionReference(SPCache.GetPerformanceGrades));
        private StringAttribute observationSummary = new StringAttribute(0, 4000, DOMAIN);
        /// <summary>
        /// Other staff observed and other observers come from separate tables into separate lists,
        /// both of OtherPerson.
        /// </summary>
        private EmployeeRecords<OtherPerson> otherStaffs = new EmployeeRecords<OtherPerson>(DOMAIN);
        private EmployeeRecords<OtherPerson> otherObservers = new EmployeeRecords<OtherPerson>(DOMAIN);
        private StandardObservations standardObservations = new StandardObservations();

        /// <summary>A new observation.</summary>
        public LessonObservation()
        {
            // The DataSet constructor chains here too, so new and loaded observations both require
            // a type and an appraisal period.
            observationType.Required = true;
            appraisalPeriod.Required = true;
        }

        /// <summary>A saved observation, as per_pix_LessonObservation_Get returns it.</summary>
        public LessonObservation(DataSet dataSet) : this()
        {
            // Reads only the first row of the observation table; an empty table throws and any
            // further rows are ignored.
            DataRow row = dataSet.Tables[TABLE_OBSERVATION].Rows[0];
            SqlBinding.BindAttribute(row, "observation_type_id", observationType);
            SqlBinding.BindAttribute(row, "appraisal_period_id", appraisalPeriod);
            SqlBinding.BindAttribute(row, "observation_date", observationDate);
            SqlBinding.BindAttribute(row, "observation_duration", observationDuration);
            SqlBinding.BindAttribute(row, "base_group_id", baseGroupId);
            SqlBinding.BindAttribute(row, "event_instance_id", eventInstanceId);
            SqlBinding.BindAttribute(row, "subject_id", subjects);
            SqlBinding.BindAttribute(row, "present_count", countPresent);
            SqlBinding.BindAttribute(row, "NOR_count", countNOR);
            SqlBinding.BindAttribute(row, "male_count", countMale);
            SqlBinding.BindAttribute(row, "female_count", countFemale);
            SqlBinding.BindAttribute(row, "SEN_count", countSEN);
            SqlBinding.BindAttribute(row, "FSM_count", countFSM);
            SqlBinding.BindAttribute(row, "PPI_count", countPPI);
            SqlBinding.BindAttribute(row, "ability_group_id", abilityGroup);
            SqlBinding.BindAttribute(row, "main_observer_id", mainObserverId);
            SqlBinding.BindAttribute(row, "main_observer_name", mainObserverName);
            SqlBinding.BindAttribute(row, "external_observer", externalObserverName);
            // The status chooses from the appraisal statuses list, which StaffReview's review
            // status also uses.
            SqlBinding.BindAttribute(row, "status_id", appraisalStatus);
            SqlBinding.BindAttribute(row, "grade_id", overallGrade);
            SqlBinding.BindAttribute(row, "observation_summary", observationSummary);
            // Runs after the observation's own columns and marks it Unchanged; the child lists and
            // documents follow, with ClearChangeFlags last.
            bind(row, "observation_id");
            foreach (DataRow personRow in dataSet.Tables[TABLE_OTHER_STAFF].Rows)
            {
                otherStaffs.Add(new OtherPerson(personRow));
            }
            foreach (DataRow personRow in dataSet.Tables[TABLE_OTHER_OBSERVERS].Rows)
            {
                otherObservers.Add(new OtherPerson(personRow));
            }
            // Select() with no filter returns all rows of a table as an array. The grade list is
            // read from SPCache once here and captured by every standard and aspect, so if SPCache
            // has not been populated these grade fields choose from an empty list.
            standardObservations.Populate(dataSet.Tables[TABLE_STANDARDS].Select(), dataSet.Tables[TABLE_ASPECTS].Select(), SPCache.GetPerformanceGrades());
            loadDocuments(dataSet, TABLE_DOCUMENTS);
            // Runs after every binding and child load so that nothing loaded above is left flagged
            // as changed, which would otherwise make State read Modified at once.
            ClearChangeFlags();
        }

        public EntityAttribute ObservationTypeAttribute { get { return observationType; } }
        public EntityAttribute AppraisalPeriodAttribute { get { return appraisalPeriod; } }
        public DateAttribute ObservationDateAttribute { get { return observationDate; } }
        public DateTime ObservationDate { get { return observationDate.Value; } set { observationDate.Value = value; } }
        public StringAttribute ObservationDurationAttribute { get { return observationDuration; } }
        public string ObservationDuration { get { return observationDuration.Value; } set { observationDuration.Value = value; } }
        public IntegerAttribute BaseGroupIdAttribute { get { return baseGroupId; } }
        public IntegerAttribute EventInstanceIdAttribute { get { return eventInstanceId; } }
        public EntityAttribute SubjectsAttribute { get { return subjects; } }
        public IntegerAttribute CountPresentAttribute { get { return countPresent; } }
        public int CountPresent { get { return countPresent.Value; } set { countPresent.Value = value; } }
        public IntegerAttribute CountNORAttribute { get { return countNOR; } }
        public int CountNOR { get { return countNOR.Value; } set { countNOR.Value = value; } }
        public IntegerAttribute CountMaleAttribute { get { return countMale; } }
        public int CountMale { get { return countMale.Value; } set { countMale.Value = value; } }
        public IntegerAttribute CountFemaleAttribute { get { return countFemale; } }
        public int CountFemale { get { return countFemale.Value; } set { countFemale.Value = value; } }
        public IntegerAttribute CountSENAttribute { get { return countSEN; } }
        public int CountSEN { get { return countSEN.Value; } set { countSEN.Value = value; } }
        public IntegerAttribute CountFSMAttribute { get { return countFSM; } }
        public int CountFSM { get { return countFSM.Value; } set { countFSM.Value = value; } }
        public IntegerAttribute CountPPIAttribute { get { return countPPI; } }
        public int CountPPI { get { return countPPI.Value; } set { countPPI.Value = value; } }
        public EntityAttribute AbilityGroupAttribute { get { return abilityGroup; } }
        public IntegerAttribute MainObserverIdAttribute { get { return mainObserverId; } }
        /// <summary>
        /// Returns null instead of the attribute's value when no observer name was bound.
        /// </summary>
        public string MainObserverName { get { return mainObserverName.IsNull ? null : mainObserverName.Value; } }
        public StringAttribute ExternalObserverNameAttribute { get { return externalObserverName; } }
        public EntityAttribute AppraisalStatusAttribute { get { return appraisalStatus; } }
        public EntityAttribute OverallGradeAttribute { get { return overallGrade; } }
        public StringAttribute ObservationSummaryAttribute { get { return observationSummary; } }
        public EmployeeRecords<OtherPerson> OtherStaffs { get { return otherStaffs; } }
        public EmployeeRecords<OtherPerson> OtherObservers { get { return otherObservers; } }
        public StandardObservations StandardObservations { get { return standardObservations; } }
    }

    /// <summary>
    /// A record of continuing professional development (a course, reading, ...), possibly linked
    /// to one of the member of staff's objectives.
    /// </summary>
    public class CPD : StaffPerformanceRecord
    {
        // The tables per_pix_CPDDetails_Get returns.
        private const int TABLE_CPD = 0;
        /// <summary>
        /// Only the CPD table is required; the documents table may be absent.
        /// </summary>
        private const int TABLE_DOCUMENTS = 1;

        private const InformationDomainEnum DOMAIN = InformationDomainEnum.Personnel;

        private EntityAttribute cpdType = new EntityAttribute(DOMAIN, new AbstractCollectionReference(SPCache.GetCPDTypes));
        private EntityAttribute appraisalPeriod = new EntityAttribute(DOMAIN, new AbstractCollectionReference(SPCache.GetAppraisalPeriods));
        /// <summary>
        /// The author and the linked objective choose from collections passed to the constructor,
        /// so both are created there.
        /// </summary>
        private EntityAttribute author;
        private StringAttribute cpdSummaryText = new StringAttribute(1, 200, DOMAIN);
        private StringAttribute cpdDetail = new StringAttribute(0, 4000, DOMAIN);
        private EntityAttribute cpdResult = new EntityAttribute(DOMAIN, new AbstractCollectionReference(SPCache.GetCPDResults));
        private DateAttribute cpdResultDate = new DateAttribute(DOMAIN);
        private StringAttribute timeSpent = new StringAttribute(0, 50, DOMAIN);
        private EntityAttribute linkedObjective;

        /// <summary>A new record, with no authors to choose from.</summary>
        public CPD() : this(new AbstractCollection())
        {
        }

        /// <summary>A new record, written by one of the authors given.</summary>
        public CPD(AbstractCollection authors) : this(authors, new AbstractCollection())
        {
        }

        /// <summary>
        /// Every public constructor ends here, which creates the two caller-dependent choice fields
        /// and marks three fields required. The new-record constructors pass an empty objective
        /// list, so a new record's linked objective has nothing to choose from.
        /// </summary>
        private CPD(AbstractCollection authors, AbstractCollection objectives)
        {
            // The anonymous methods capture the collections passed in, so these choices stay tied
            // to those collections for the record's life.
            author = new EntityAttribute(DOMAIN, delegate { return authors; });
            linkedObjective = new EntityAttribute(DOMAIN, delegate { return objectives; });
            cpdType.Required = true;
            appraisalPeriod.Required = true;
            author.Required = true;
        }

        /// <summary>A saved record, as per_pix_CPDDetails_Get returns it; it may be linked to one of the objectives given.</summary>
        public CPD(DataSet dataSet, AbstractCollection authors, AbstractCollection objectives) : this(authors, objectives)
        {
            // The CPD table must have a row; an empty table throws and only the first row is read.
            DataRow row = dataSet.Tables[TABLE_CPD].Rows[0];
            SqlBinding.BindAttribute(row, "cpd_type_id", cpdType);
            SqlBinding.BindAttribute(row, "appraisal_period_id", appraisalPeriod);
            SqlBinding.BindAttribute(row, "cpd_author_id", author);
            SqlBinding.BindAttribute(row, "cpd_summary", cpdSummaryText);
            SqlBinding.BindAttribute(row, "cpd_detail", cpdDetail);
            SqlBinding.BindAttribute(row, "cpd_result_id", cpdResult);
            SqlBinding.BindAttribute(row, "cpd_result_date", cpdResultDate);
            SqlBinding.BindAttribute(row, "time_spent", timeSpent);
            // Bound into an attribute whose choices are the objectives given to this constructor,
            // not an SPCache list.
            SqlBinding.BindAttribute(row, "linked_objective_id", linkedObjective);
            // Same order as the other records: own columns, then bind(), then documents, then
            // ClearChangeFlags last.
            bind(row, "cpd_id");
            loadDocuments(dataSet, TABLE_DOCUMENTS);
            ClearChangeFlags();
        }

        public EntityAttribute CPDTypeAttribute { get { return cpdType; } }
        public EntityAttribute AppraisalPeriodAttribute { get { return appraisalPeriod; } }
        public EntityAttribute AuthorAttribute { get { return author; } }
        public StringAttribute CPDSummaryTextAttribute { get { return cpdSummaryText; } }
        public StringAttribute CPDDetailAttribute { get { return cpdDetail; } }
        public EntityAttribute CPDResultAttribute { get { return cpdResult; } }
        public DateAttribute CPDResultDateAttribute { get { return cpdResultDate; } }
        public StringAttribute TimeSpentAttribute { get { return timeSpent; } }
        public EntityAttribute LinkedObjectiveAttribute { get { return linkedObjective; } }
    }

    /// <summary>
    /// An objective set for a member of staff: what, its success criteria, the standard and whole
    /// school objective it serves, and its review; with the CPD linked to it.
    /// </summary>
    public class StaffObjective : StaffPerformanceRecord
    {
        // The tables per_pix_StaffObjective_Get returns.
        private const int TABLE_OBJECTIVE = 0;
        /// <summary>
        /// Only the objective table is required; the linked CPD and documents tables are each
        /// checked for before use.
        /// </summary>
        private const int TABLE_LINKED_CPD = 1;
        private const int TABLE_DOCUMENTS = 2;

        private const InformationDomainEnum DOMAIN = InformationDomainEnum.Personnel;

        private EntityAttribute appraisalPeriod = new EntityAttribute(DOMAIN, new AbstractCollectionReference(SPCache.GetAppraisalPeriods));
        private EntityAttribute setByStaff;
        private DateAttribute setOnDate = new DateAttribute(DOMAIN);
        private StringAttribute objectiveSummary = new StringAttribute(1, 200, DOMAIN);
        private StringAttribute objectiveDetail = new StringAttribute(0, 4000, DOMAIN);
        private StringAttribute successCriteria = new StringAttribute(0, 4000, DOMAIN);
        private EntityAttribute schoolObjective = new EntityAttribute(DOMAIN, new AbstractCollectionReference(SPCache.GetSchoolObjectives));
        private EntityAttribute professionalStandard = new EntityAttribute(DOMAIN, new AbstractCollectionReference(SPCache.GetProfessionalStandards));
        private DateAttribute plannedReviewDate = new DateAttribute(DOMAIN);
        private DateAttribute actualReviewDate = new DateAttribute(DOMAIN);
        private EntityAttribute achievementStatus = new EntityAttribute(DOMAIN, new AbstractCollectionReference(SPCache.GetAchievementStatuses));
        private StringAttribute objectiveReviewComment = new StringAttribute(0, 4000, DOMAIN);
        /// <summary>
        /// Starts empty and is replaced only when the result has a linked CPD table.
        /// </summary>
        private CPDSummarys cpdSummarys = new CPDSummarys();

        /// <summary>A new objective.</summary>
        public StaffObjective() : this(new AbstractCollection())
        {
        }

        /// <summary>
        /// setByStaff depends on the setters argument, so it is created here; the public
        /// parameterless constructor passes an empty list, leaving a new objective no setter to
        /// choose from.
        /// </summary>
        private StaffObjective(AbstractCollection setters)
        {
            setByStaff = new EntityAttribute(DOMAIN, delegate { return setters; });
            appraisalPeriod.Required = true;
            setByStaff.Required = true;
        }

        /// <summary>A saved objective of the member of staff, as per_pix_StaffObjective_Get returns it, set by one of the staff given.</summary>
        public StaffObjective(DataSet dataSet, AbstractCollection setters, Employee employee) : this(setters)
        {
            DataRow row = dataSet.Tables[TABLE_OBJECTIVE].Rows[0];
            SqlBinding.BindAttribute(row, "appraisal_period_id", appraisalPeriod);
            SqlBinding.BindAttribute(row, "set_by_id", setByStaff);
            SqlBinding.BindAttribute(row, "set_on_date", setOnDate);
            SqlBinding.BindAttribute(row, "objective_summary", objectiveSummary);
            SqlBinding.BindAttribute(row, "objective_detail", objectiveDetail);
            SqlBinding.BindAttribute(row, "success_criteria", successCriteria);
            SqlBinding.BindAttribute(row, "school_objective_id", schoolObjective);
            // The professional standard is bound from the standard_id column.
            SqlBinding.BindAttribute(row, "standard_id", professionalStandard);
            SqlBinding.BindAttribute(row, "planned_review_date", plannedReviewDate);
            SqlBinding.BindAttribute(row, "actual_review_date", actualReviewDate);
            SqlBinding.BindAttribute(row, "achievement_status_id", achievementStatus);
            SqlBinding.BindAttribute(row, "objective_review_comment", objectiveReviewComment);
            bind(row, "objective_id");
            // Runs after bind(), so a person_id from the row is kept; only a row without
            // person_id, or with it null, takes the employee's. A null employee leaves it unset.
            // Because this comes before ClearChangeFlags, the filled value is not flagged as an
            // edit.
            if (employee != null && personID.IsNull)
            {
                personID.Value = employee.PersonID;
            }
            if (dataSet.Tables.Count > TABLE_LINKED_CPD)
            {
                // A new CPDSummarys replaces the empty one rather than being filled in place.
                cpdSummarys = new CPDSummarys(dataSet.Tables[TABLE_LINKED_CPD]);
            }
            loadDocuments(dataSet, TABLE_DOCUMENTS);
            ClearChangeFlags();
        }

        public EntityAttribute AppraisalPeriodAttribute { get { return appraisalPeriod; } }
        public EntityAttribute SetByStaffAttribute { get { return setByStaff; } }
        public DateAttribute SetOnDateAttribute { get { return setOnDate; } }
        public StringAttribute ObjectiveSummaryAttribute { get { return objectiveSummary; } }
        public StringAttribute ObjectiveDetailAttribute { get { return objectiveDetail; } }
        public StringAttribute SuccessCriteriaAttribute { get { return successCriteria; } }
        public EntityAttribute SchoolObjectiveAttribute { get { return schoolObjective; } }
        public EntityAttribute ProfessionalStandardAttribute { get { return professionalStandard; } }
        public DateAttribute PlannedReviewDateAttribute { get { return plannedReviewDate; } }
        public DateAttribute ActualReviewDateAttribute { get { return actualReviewDate; } }
        public EntityAttribute AchievementStatusAttribute { get { return achievementStatus; } }
        public StringAttribute ObjectiveReviewCommentAttribute { get { return objectiveReviewComment; } }
        /// <summary>The CPD records linked to the objective.</summary>
        public CPDSummarys CPDSummarys { get { return cpdSummarys; } }
    }

    /// <summary>
    /// A review (appraisal) of a member of staff: who reviewed them, their contract and pay
    /// point, the pay progression recommended, the grades for the standards, comments and
    /// documents.
    /// </summary>
    public class StaffReview : StaffPerformanceRecord
    {
        // The tables per_pix_StaffReview_Get returns.
        private const int TABLE_REVIEW = 0;
        /// <summary>
        /// The review, standards and aspects tables are read with no count check and must be
        /// present; only the documents table may be missing.
        /// </summary>
        private const int TABLE_STANDARDS = 1;
        private const int TABLE_ASPECTS = 2;
        private const int TABLE_DOCUMENTS = 3;

        /// <summary>
        /// The review's own fields use the review detail domain, while the shared fields inherited
        /// from StaffPerformanceRecord keep the Personnel domain.
        /// </summary>
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.EmployeeReviewDetail;

        private EntityAttribute appraisalPeriod = new EntityAttribute(DOMAIN, new AbstractCollectionReference(SPCache.GetAppraisalPeriods));
        private EntityAttribute reviewType = new EntityAttribute(DOMAIN, new AbstractCollectionReference(SPCache.GetReviewTypes));
        private EntityAttribute reviewer;
        /// <summary>
        /// A plain ID, not a choice field, so it has no list to choose from.
        /// </summary>
        private IntegerAttribute lineManagerId = new IntegerAttribute(DOMAIN);
        private EntityAttribute appraiser;
        private DateAttribute reviewDate = new DateAttribute(DOMAIN);
        private StringAttribute staffRole = new StringAttribute(0, 100, DOMAIN);
        private IntegerAttribute payScalePoint = new IntegerAttribute(DOMAIN);
        private EntityAttribute contract;
        private BoolAttribute payProgressionRecommended = new BoolAttribute(DOMAIN);
        private StringAttribute payProgression = new StringAttribute(0, 100, DOMAIN);
        private StringAttribute reviewSummary = new StringAttribute(0, 4000, DOMAIN);
        private EntityAttribute reviewStatus = new EntityAttribute(DOMAIN, new AbstractCollectionReference(SPCache.GetAppraisalStatuses));
        private EntityAttribute overallGrade = new EntityAttribute(DOMAIN, new AbstractCollectionReference(SPCache.GetPerformanceGrades));
        private StringAttribute reviewComments = new StringAttribute(0, 4000, DOMAIN);
        private StandardObservations standardObservations = new StandardObservations();

        /// <summary>A new review.</summary>
        public StaffReview() : this(new AbstractCollection(), new AbstractCollection(), new AbstractCollection())
        {
        }

        /// <summary>
        /// Every constructor ends here; the period, type, reviewer and status are required, while
        /// the appraiser and contract are not.
        /// </summary>
        private StaffReview(AbstractCollection reviewers, AbstractCollection appraisers, AbstractCollection contracts)
        {
            reviewer = new EntityAttribute(DOMAIN, delegate { return reviewers; });
            appraiser = new EntityAttribute(DOMAIN, delegate { return appraisers; });
            // The loading constructor passes SPCodeDescriptionContracts here, which is an
            // AbstractCollection, so the contract choices are its SPCodeDescriptionContract
            // objects.
            contract = new EntityAttribute(DOMAIN, delegate { return contracts; });
            appraisalPeriod.Required = true;
            reviewType.Required = true;
            reviewer.Required = true;
            reviewStatus.Required = true;
        }

        /// <summary>
        /// A saved review, as per_pix_StaffReview_Get returns it, with the reviewers, appraisers
        /// and contracts (with their pay on the review date) it chooses from.
        /// </summary>
        public StaffReview(DataSet dataSet, AbstractCollection reviewers, AbstractCollection appraisers, SPCodeDescriptionContracts contracts)
            : this(reviewers, appraisers, contracts)
        {
            // Only the first review row is read; an empty table throws.
            DataRow row = dataSet.Tables[TABLE_REVIEW].Rows[0];
            SqlBinding.BindAttribute(row, "appraisal_period_id", appraisalPeriod);
            SqlBinding.BindAttribute(row, "review_type_id", reviewType);
            SqlBinding.BindAttribute(row, "reviewer_id", reviewer);
            SqlBinding.BindAttribute(row, "line_manager_id", lineManagerId);
            SqlBinding.BindAttribute(row, "appraiser_id", appraiser);
            SqlBinding.BindAttribute(row, "review_date", reviewDate);
            SqlBinding.BindAttribute(row, "staff_role", staffRole);
            SqlBinding.BindAttribute(row, "pay_scale_point", payScalePoint);
            SqlBinding.BindAttribute(row, "contract_id", contract);
            // Bound through SqlBinding.ToBool: "T", "Y", "true", "yes" or a nonzero number give
            // true; "F", "N", "false", "no", an empty string or 0 give false; DBNull leaves the
            // attribute null.
            SqlBinding.BindAttribute(row, "pay_progression_recommended", payProgressionRecommended);
            SqlBinding.BindAttribute(row, "pay_progression", payProgression);
            SqlBinding.BindAttribute(row, "review_summary", reviewSummary);
            SqlBinding.BindAttribute(row, "review_status_id", reviewStatus);
            SqlBinding.BindAttribute(row, "overall_grade_id", overallGrade);
            SqlBinding.BindAttribute(row, "staff_review_comments", reviewComments);
            bind(row, "review_id");
            // As in LessonObservation, the grade list is taken from SPCache now and captured by
            // each standard and aspect.
            standardObservations.Populate(dataSet.Tables[TABLE_STANDARDS].Select(), dataSet.Tables[TABLE_ASPECTS].Select(), SPCache.GetPerformanceGrades());
            loadDocuments(dataSet, TABLE_DOCUMENTS);
            ClearChangeFlags();
        }

        public EntityAttribute AppraisalPeriodAttribute { get { return appraisalPeriod; } }
        public EntityAttribute ReviewTypeAttribute { get { return reviewType; } }
        public EntityAttribute ReviewerAttribute { get { return reviewer; } }
        public IntegerAttribute LineManagerIdAttribute { get { return lineManagerId; } }
        public EntityAttribute AppraiserAttribute { get { return appraiser; } }
        public DateAttribute ReviewDateAttribute { get { return reviewDate; } }
        public StringAttribute StaffRoleAttribute { get { return staffRole; } }
        public IntegerAttribute PayScalePointAttribute { get { return payScalePoint; } }
        public EntityAttribute ContractAttribute { get { return contract; } }
        public BoolAttribute PayProgressionRecommendedAttribute { get { return payProgressionRecommended; } }
        public StringAttribute PayProgressionAttribute { get { return payProgression; } }
        public StringAttribute reviewSummaryAttribute { get { return reviewSummary; } }
        public EntityAttribute ReviewStatusAttribute { get { return reviewStatus; } }
        public EntityAttribute OverallGradeAttribute { get { return overallGrade; } }
        public StringAttribute ReviewCommentsAttribute { get { return reviewComments; } }
        public StandardObservations StandardObservations { get { return standardObservations; } }
    }

    /// <summary>A CPD record as a member of staff's list (or an objective's) shows it.</summary>
    public class CPDSummary
    {
        /// <summary>
        /// These use their own information domain, separate from the Personnel domain of the full
        /// CPD record.
        /// </summary>
        private IntegerAttribute cpdId = new IntegerAttribute(InformationDomainEnum.EmployeeCPDRecordSummary);
        private StringAttribute cpdTypeName = new StringAttribute(InformationDomainEnum.EmployeeCPDRecordSummary);
        private StringAttribute cpdSummaryText = new StringAttribute(InformationDomainEnum.EmployeeCPDRecordSummary);
        private DateAttribute cpdResultDate = new DateAttribute(InformationDomainEnum.EmployeeCPDRecordSummary);
        private StringAttribute authorName = new StringAttribute(InformationDomainEnum.EmployeeCPDRecordSummary);

        /// <summary>
        /// Binds only the listed columns; any the row lacks leave their attribute unset, and change
        /// flags are never cleared here.
        /// </summary>
        public CPDSummary(DataRow row)
        {
            SqlBinding.BindAttribute(row, "cpd_id", cpdId);
            SqlBinding.BindAttribute(row, "cpd_type", cpdTypeName);
            SqlBinding.BindAttribute(row, "cpd_summary", cpdSummaryText);
            SqlBinding.BindAttribute(row, "cpd_result_date", cpdResultDate);
            SqlBinding.BindAttribute(row, "author_name", authorName);
        }

        public int CPDId { get { return cpdId.Value; } }
        public StringAttribute CPDTypeNameAttribute { get { return cpdTypeName; } }
        public StringAttribute CPDSummaryTextAttribute { get { return cpdSummaryText; } }
        public DateAttribute CPDResultDateAttribute { get { return cpdResultDate; } }
        public DateTime CPDResultDate { get { return cpdResultDate.Value; } }
        public StringAttribute AuthorNameAttribute { get { return authorName; } }
    }

    /// <summary>CPD records as a list shows them.</summary>
    public class CPDSummarys : List<CPDSummary>
    {
        public CPDSummarys()
        {
        }

        /// <summary>
        /// One summary per row, in row order.
        /// </summary>
        public CPDSummarys(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                Add(new CPDSummary(row));
            }
        }
    }

    /// <summary>
    /// A staff performance record (observation, objective, review) as a member of staff's list
    /// shows it: its ID, date, summary and status.
    /// </summary>
    public abstract class StaffPerformanceSummary
    {
        private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.Personnel);
        private DateAttribute date = new DateAttribute(InformationDomainEnum.Personnel);
        private StringAttribute summary = new StringAttribute(InformationDomainEnum.Personnel);
        private StringAttribute status = new StringAttribute(InformationDomainEnum.Personnel);

        /// <summary>
        /// Subclasses choose which columns fill the ID, date and summary; the status always comes
        /// from a column named status. Example: a lesson observation's summary is its
        /// observation_type text, while an objective's is objective_summary.
        /// </summary>
        protected StaffPerformanceSummary(DataRow row, string idColumn, string dateColumn, string summaryColumn)
        {
            SqlBinding.BindAttribute(row, idColumn, id);
            SqlBinding.BindAttribute(row, dateColumn, date);
            SqlBinding.BindAttribute(row, summaryColumn, summary);
            SqlBinding.BindAttribute(row, "status", status);
        }

        public int ID { get { return id.Value; } }
        public DateAttribute DateAttribute { get { return date; } }
        public StringAttribute SummaryAttribute { get { return summary; } }
        public StringAttribute StatusAttribute { get { return status; } }
    }

    /// <summary>A lesson observation as a list shows it.</summary>
    public class LessonObservationSummary : StaffPerformanceSummary
    {
        /// <summary>
        /// The observation type text fills the summary, and observation_date the date.
        /// </summary>
        public LessonObservationSummary(DataRow row) : base(row, "observation_id", "observation_date", "observation_type")
        {
        }
    }

    /// <summary>A member of staff's lesson observations.</summary>
    public class LessonObservationSummarys : List<LessonObservationSummary>
    {
        public LessonObservationSummarys()
        {
        }

        public LessonObservationSummarys(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                Add(new LessonObservationSummary(row));
            }
        }
    }

    /// <summary>An objective as a list shows it.</summary>
    public class StaffObjectiveSummary : StaffPerformanceSummary
    {
        public StaffObjectiveSummary(DataRow row) : base(row, "objective_id", "set_on_date", "objective_summary")
        {
        }
    }

    /// <summary>A member of staff's objectives.</summary>
    public class StaffObjectiveSummarys : List<StaffObjectiveSummary>
    {
        public StaffObjectiveSummarys()
        {
        }

        public StaffObjectiveSummarys(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                Add(new StaffObjectiveSummary(row));
            }
        }
    }

    /// <summary>A review as a list shows it.</summary>
    public class StaffReviewSummary : StaffPerformanceSummary
    {
        /// <summary>
        /// The review type text fills the summary, and review_date the date.
        /// </summary>
        public StaffReviewSummary(DataRow row) : base(row, "review_id", "review_date", "review_type")
        {
        }
    }

    /// <summary>A member of staff's reviews.</summary>
    public class StaffReviewSummarys : List<StaffReviewSummary>
    {
        public StaffReviewSummarys()
        {
        }

        public StaffReviewSummarys(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                Add(new StaffReviewSummary(row));
            }
        }
    }

    /// <summary>
    /// A contract a review may name, with what it pays: its dates and working pattern (against
    /// the service term's full-time hours and weeks) and, on the review date, its pay point and
    /// annual and awarded salary.
    /// </summary>
    public class SPCodeDescriptionContract : SPCodeDescription
    {
        /// <summary>
        /// Leaves every field at its default, for callers that set them directly.
        /// </summary>
        public SPCodeDescriptionContract()
        {
        }

        /// <summary>
        /// ID, code, description and active come from the base constructor; a missing or null date
        /// reads as DateTime.MinValue and a missing or null figure as 0.
        /// </summary>
        public SPCodeDescriptionContract(DataRow row) : base(row, "contract_id")
        {
            ContractStartDate = date(row, "contract_start_date");
            ContractEndDate = date(row, "contract_end_date");
            // HoursWeeks reads the hours_week column and WeeksWorkedYear below reads
            // maximum_weeks_worked_year; property names do not match their columns one for one.
            HoursWeeks = number(row, "hours_week");
            HoursWorkedPerWeek = number(row, "hours_worked_per_week");
            WeeksYear = number(row, "weeks_year");
            WeeksWorkedYear = number(row, "maximum_weeks_worked_year");
            StaffRole = text(row, "staff_role");
        }

        public DateTime ContractStartDate { get; set; }
        /// <summary>DateTime.MinValue for an open-ended contract.</summary>
        public DateTime ContractEndDate { get; set; }
        public decimal HoursWeeks { get; set; }
        public decimal HoursWorkedPerWeek { get; set; }
        public decimal WeeksYear { get; set; }
        public decimal WeeksWorkedYear { get; set; }
        public string StaffRole { get; set; }
        /// <summary>
        /// RangeType, PayScalePoint, AnnualSalary and AwardedSalary are not read from the row; they
        /// stay false or 0 until a caller assigns them.
        /// </summary>
        public bool RangeType { get; set; }
        public int PayScalePoint { get; set; }
        public decimal AnnualSalary { get; set; }
        public decimal AwardedSalary { get; set; }
    }

    /// <summary>The contracts a review may name.</summary>
    public class SPCodeDescriptionContracts : AbstractCollection
    {
        public SPCodeDescriptionContracts()
        {
        }

        /// <summary>
        /// Each row becomes a contract read by contract_id, in row order.
        /// </summary>
        public SPCodeDescriptionContracts(DataRowCollection rows)
        {
            foreach (DataRow row in rows)
            {
                Add(new SPCodeDescriptionContract(row));
            }
        }
    }

    /// <summary>A pay scale point a contract is paid on over a period, with its annual salary.</summary>
    public class SPPayScale
    {
        public SPPayScale(DataRow row)
        {
            // contract_id and start_date are read with no column check, so both must be in the
            // table, and contract_id must be non-null; every other column is optional.
            ContractId = Convert.ToInt32(row["contract_id"]);
            // A null start date reads as DateTime.MinValue, the same marker used for an open end
            // date.
            ScaleStartDate = row["start_date"] is DBNull ? DateTime.MinValue : Convert.ToDateTime(row["start_date"]);
            ScaleEndDate = !row.Table.Columns.Contains("end_date") || row["end_date"] is DBNull ? DateTime.MinValue : Convert.ToDateTime(row["end_date"]);
            PayScalePoint = !row.Table.Columns.Contains("point") || row["point"] is DBNull ? 0 : Convert.ToInt32(row["point"]);
            // True only when range_type is present, non-null and reads true through
            // SqlBinding.ToBool, for example "Y" or 1.
            RangeType = row.Table.Columns.Contains("range_type") && !(row["range_type"] is DBNull) && SqlBinding.ToBool(row["range_type"]);
            // 0 when the column is missing or null.
            AnnualSalary = !row.Table.Columns.Contains("annual_salary") || row["annual_salary"] is DBNull ? 0m : Convert.ToDecimal(row["annual_salary"]);
        }

        public int ContractId { get; private set; }
        public DateTime ScaleStartDate { get; private set; }
        /// <summary>DateTime.MinValue for an open-ended scale.</summary>
        public DateTime ScaleEndDate { get; private set; }
        public int PayScalePoint { get; private set; }
        public bool RangeType { get; private set; }
        public decimal AnnualSalary { get; private set; }
    }

    /// <summary>The pay scale points a member of staff's contracts are paid on.</summary>
    public class SPPayScales : List<SPPayScale>
    {
        public SPPayScales()
        {
        }

        public SPPayScales(DataRowCollection rows)
        {
            foreach (DataRow row in rows)
            {
                Add(new SPPayScale(row));
            }
        }
    }

    /// <summary>The classes (teaching groups) a member of staff teaches, as choices.</summary>
    public class EmployeeClasses : AbstractCollection
    {
        /// <summary>A choice for each row (base_group_id, code, description).</summary>
        public void Populate(DataRowCollection rows, DataColumnCollection columns)
        {
            // Clears first, so each call replaces the classes instead of adding to those loaded
            // before.
            Clear();
            foreach (DataRow row in rows)
            {
                // A class's ID comes from base_group_id; it is active unless the row has an active
                // column that reads false.
                Add(new SPCodeDescription(row, "base_group_id"));
            }
        }
    }
}
