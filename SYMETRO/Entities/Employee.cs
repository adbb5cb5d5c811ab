/*
 * Holds a member of staff's record and loads it from the numbered tables of one multi-table
 * result: doPopulate takes the first employee row, binds its columns to the attributes, fills each
 * held collection from its own table index and finally marks the record Unchanged. Change tracking
 * combines the base attributes, addresses, next of kin, documents and a snapshot of tier IDs taken
 * at load. buildTierRows compares the current tiers with that snapshot to give the insert and
 * delete rows BuildTierSaveXML writes, so those rows must be built before ClearChangeFlag resets
 * the snapshot. Staff performance edit rights come from the signed-in user's process permissions.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A member of staff's record: the person, their employment, pay and personnel details, and
    /// the records they hold (contracts, service agreements, absences, checks, qualifications,
    /// training, ...), as sta_pix_get_employee_data returns them and the add and update
    /// procedures take them back.
    /// </summary>
    public class Employee : Person
    {
        #region Tables

        // The tables sta_pix_get_employee_data (and the add and update procedures) return. The
        // staff performance summaries follow at 47 to 50 and the B2B records from 52 (see
        // EditEmployee).
        private const int TABLE_EMPLOYEE = 0;
        /// <summary>
        /// Each constant is a position in the result's DataTableCollection. Positions with no
        /// constant (7 to 9, 12 to 16, 18, 19, 21 and 22) are not read directly here; the
        /// next-of-kin, contract, absence and service agreement loaders receive the whole
        /// collection with their start index.
        /// </summary>
        private const int TABLE_TELEPHONES = 1;
        private const int TABLE_EMAILS = 2;
        private const int TABLE_CARS = 3;
        private const int TABLE_ADDRESSES = 4;
        private const int TABLE_COHABITEES = 5;
        private const int TABLE_NEXT_OF_KIN = 6;
        private const int TABLE_STAFF_CONTACTS = 10;
        private const int TABLE_CONTRACTS = 11;
        private const int TABLE_SERVICE_AGREEMENTS = 17;
        private const int TABLE_ABSENCES = 20;
        private const int TABLE_IMPAIRMENTS = 23;
        private const int TABLE_IMPAIRMENT_NOTEPADS = 24;
        private const int TABLE_CHECKS = 25;
        private const int TABLE_PASSPORTS = 26;
        private const int TABLE_PREVIOUS_NAMES = 27;
        private const int TABLE_QUALIFICATIONS = 28;
        private const int TABLE_LANGUAGES = 29;
        private const int TABLE_EMPLOYMENT_HISTORY = 30;
        private const int TABLE_TRAININGS = 31;
        private const int TABLE_TRAINING_ABSENCES = 32;
        private const int TABLE_SWAC_ROLES = 33;
        private const int TABLE_TIERS = 34;
        private const int TABLE_MEAL_PATTERNS = 35;
        private const int TABLE_DIETARY_NEEDS = 36;
        private const int TABLE_UDF_VALUES = 37;
        private const int TABLE_DOCUMENTS = 38;
        private const int TABLE_MEDICAL_NOTE_DOCUMENTS = 39;

        /// <summary>The kind of record staff user-defined fields are defined for.</summary>
        public const string UDF_SUB_ENTITY_CODE = "STAFF";

        /// <summary>A table of the result, or null when the result stops before it.</summary>
        internal static DataTable Table(DataTableCollection tables, int index)
        {
            // A shorter result leaves the later records unloaded: with 30 tables, index 35 gives
            // null, and the callers in doPopulate skip or pass on that null.
            return tables.Count > index ? tables[index] : null;
        }

        #endregion

        #region Attribute storage

        /// <summary>
        /// Short names for the information domains the attribute and collection fields below are
        /// created with.
        /// </summary>
        private const InformationDomainEnum STAFF = InformationDomainEnum.StaffRecord;
        private const InformationDomainEnum PERSONNEL = InformationDomainEnum.Personnel;
        private const InformationDomainEnum SENSITIVE = InformationDomainEnum.PersonnelSensitive;

        /// <summary>
        /// Starts as New; doPopulate sets Unchanged once a record is loaded, and State works out
        /// Modified from Changed instead of storing it.
        /// </summary>
        private EmployeeState state = EmployeeState.New;
        private ValidationErrors validationErrors = new ValidationErrors();
        /// <summary>
        /// Set only by bindEmployee from a timestamp column; stays null when the column is absent
        /// or holds DBNull.
        /// </summary>
        private object rowVersion;

        /// <summary>
        /// Bound from the database as bytes, then replaced by a Bitmap in bindEmployee.
        /// </summary>
        private ObjectAttribute photo = new ObjectAttribute(InformationDomainEnum.Personal);
        /// <summary>
        /// Most lookup attributes come from EmployeeUtilities by lookup name, while ethnicity,
        /// teacher category and teaching in Welsh wrap a LookupCache getter in an
        /// AbstractCollectionReference instead.
        /// </summary>
        private EntityAttribute nameOrder = EmployeeUtilities.LookupAttribute("NameOrder", InformationDomainEnum.Personal);
        private StringAttribute bankName = new StringAttribute(0, 60, SENSITIVE);
        private StringAttribute bankAccountName = new StringAttribute(0, 60, SENSITIVE);
        private StringAttribute bankAccount = new StringAttribute(0, 20, SENSITIVE);
        private StringAttribute bankSortCode = new StringAttribute(0, 10, SENSITIVE);
        private StringAttribute buildingSocietyRollNumber = new StringAttribute(0, 20, SENSITIVE);
        private EntityAttribute religion = EmployeeUtilities.LookupAttribute("Religion", InformationDomainEnum.ReligionEthnicity);
        private EntityAttribute ethnicity = new EntityAttribute(InformationDomainEnum.ReligionEthnicity, new AbstractCollectionReference(LookupCache.GetStaffEthnicities));
        private EntityAttribute teacherStatus = EmployeeUtilities.LookupAttribute("TeacherStatus", STAFF);
        private EntityAttribute teacherCategory = new EntityAttribute(STAFF, new AbstractCollectionReference(LookupCache.GetTeacherCategories));
        private StringAttribute employeePayrollNo = new StringAttribute(0, 20, PERSONNEL);
        private DateAttribute localAuthorityStartDate = new DateAttribute(PERSONNEL);
        private DateAttribute startDate = new DateAttribute(STAFF);
        /// <summary>
        /// Read by IsLeaver; a null end date means the member of staff has not left.
        /// </summary>
        private DateAttribute endDate = new DateAttribute(STAFF);
        private StringAttribute employeeCode = new StringAttribute(1, 10, STAFF);
        private StringAttribute niNumber = new StringAttribute(0, 13, SENSITIVE);
        private EntityAttribute nationalIdentity = EmployeeUtilities.LookupAttribute("NationalIdentity", InformationDomainEnum.Personal);
        private EntityAttribute impairmentEffect = EmployeeUtilities.LookupAttribute("ImpairmentEffect", SENSITIVE);
        private DateAttribute probationStart = new DateAttribute(PERSONNEL);
        private StringAttribute nextEmployer = new StringAttribute(0, 100, PERSONNEL);
        private StringAttribute previousEmployer = new StringAttribute(0, 100, PERSONNEL);
        private StringAttribute teacherNumber = new StringAttribute(0, 10, STAFF);
        private DateAttribute serviceStart = new DateAttribute(PERSONNEL);
        private StringAttribute disabilityNumber = new StringAttribute(0, 20, SENSITIVE);
        private StringAttribute externalId = new StringAttribute(0, 50, STAFF);
        private StringAttribute letters = new StringAttribute(0, 50, STAFF);
        private BoolAttribute hltaStatus = new BoolAttribute(STAFF);
        private BoolAttribute taStatus = new BoolAttribute(STAFF);
        private DateAttribute hltaDate = new DateAttribute(STAFF);
        private EntityAttribute qtsRoutes = EmployeeUtilities.LookupAttribute("QTSRoute", STAFF);
        private BoolAttribute eligibleForSWR = new BoolAttribute(STAFF);
        private EntityAttribute maritalStatus = EmployeeUtilities.LookupAttribute("MaritalStatus", InformationDomainEnum.Personal);
        private EntityAttribute standardType = EmployeeUtilities.LookupAttribute("StandardType", STAFF);
        private BoolAttribute qtStatus = new BoolAttribute(STAFF);
        private BoolAttribute qtlsStatus = new BoolAttribute(STAFF);
        private BoolAttribute eytStatus = new BoolAttribute(STAFF);
        private BoolAttribute nqtStatus = new BoolAttribute(STAFF);
        private BoolAttribute npqhStatus = new BoolAttribute(STAFF);
        private DateAttribute npqhDate = new DateAttribute(STAFF);
        private EntityAttribute walesAbilityForSWAC = EmployeeUtilities.LookupAttribute("WelshAbility", STAFF);
        private EntityAttribute teachWalesForSWAC = new EntityAttribute(STAFF, new AbstractCollectionReference(LookupCache.GetTeachesWelsh));
        private DateAttribute qtsDate = new DateAttribute(STAFF);
        private EntityAttribute swacStatus = EmployeeUtilities.LookupAttribute("SwacStatus", STAFF);
        private BoolAttribute thirdPartyStaff = new BoolAttribute(STAFF);

        /// <summary>
        /// Each held collection is created empty with its information domain, so a record that is
        /// never loaded still has non-null collections.
        /// </summary>
        private TelephoneCollection telephones = new TelephoneCollection(InformationDomainEnum.Personal);
        private EMailCollection eMails = new EMailCollection(InformationDomainEnum.Personal);
        private CarCollection cars = new CarCollection(InformationDomainEnum.PersonVehicles);
        private PersonAddressCollection addresses = new PersonAddressCollection(InformationDomainEnum.PersonAddress);
        private NextOfKin nextOfKin = new NextOfKin();
        private StaffContacts staffContacts = new StaffContacts(InformationDomainEnum.Personal);
        private Contracts contracts = new Contracts(PERSONNEL);
        private EmployeeRecords<ServiceAgreement> serviceAgreements = new EmployeeRecords<ServiceAgreement>(PERSONNEL);
        private Absences absences = new Absences(InformationDomainEnum.EmployeeAbsencesDomain);
        private EmployeeRecords<Impairment> impairments = new EmployeeRecords<Impairment>(SENSITIVE);
        private EmployeeRecords<Check> checks = new EmployeeRecords<Check>(SENSITIVE);
        private EmployeeRecords<Passport> passports = new EmployeeRecords<Passport>(SENSITIVE);
        private EmployeeRecords<EmployeePreviousName> previousNamesNew = new EmployeeRecords<EmployeePreviousName>(InformationDomainEnum.Personal);
        private EmployeeRecords<Qualification> qualifications = new EmployeeRecords<Qualification>(STAFF);
        private EmployeeRecords<EmployeeLanguage> employeeLanguages = new EmployeeRecords<EmployeeLanguage>(STAFF);
        private EmployeeRecords<EmploymentHistory> employmentHistorys = new EmployeeRecords<EmploymentHistory>(PERSONNEL);
        private EmployeeTrainings trainings = new EmployeeTrainings(InformationDomainEnum.EmployeeTraining);
        private EmployeeRecords<SWACRole> swacRoles = new EmployeeRecords<SWACRole>(STAFF);
        /// <summary>
        /// An empty Tiers built from an empty DataTable, so tierIDs works before any load;
        /// doPopulate replaces it only when the tiers table is present.
        /// </summary>
        private Tiers tiers = new Tiers(new DataTable());
        /// <summary>
        /// Snapshot of the tier IDs at load or at the last ClearChangeFlag; Changed and
        /// buildTierRows compare the current tiers with it.
        /// </summary>
        private int[] loadedTierIDs = new int[0];
        private EmployeeMealPatterns mealPatterns = new EmployeeMealPatterns(InformationDomainEnum.EmployeeDinnerMoney);
        private EmployeeDietaryNeeds dietaryNeeds = new EmployeeDietaryNeeds();
        private UDFValues udfValues = new UDFValues();
        private EmployeeMedicalNotes medicalNotes = new EmployeeMedicalNotes();

        #endregion

        #region Construction and loading

        /// <summary>A new member of staff, whom the next save adds.</summary>
        public Employee()
        {
        }

        /// <summary>
        /// Loads the record from the tables of sta_pix_get_employee_data; afterwards the record
        /// is an existing one (the next save updates it) and nothing counts as changed.
        /// </summary>
        protected override void doPopulate(DataTableCollection tables)
        {
            // With no employee row the method returns at once, leaving state New and every
            // collection as it was.
            DataTable employeeTable = Table(tables, TABLE_EMPLOYEE);
            if (employeeTable == null || employeeTable.Rows.Count == 0)
            {
                return;
            }
            // Only the first row is read; any further rows are ignored.
            DataRow row = employeeTable.Rows[0];
            // The base DataRow overload runs first, then bindEmployee binds this class's own
            // columns.
            doPopulate(row);
            bindEmployee(row);

            DataTable table;
            // These guarded loaders run only when their table exists, so a missing table keeps
            // whatever the collection held before.
            if ((table = Table(tables, TABLE_TELEPHONES)) != null) telephones.Load(table, InformationDomainEnum.Personal);
            if ((table = Table(tables, TABLE_EMAILS)) != null) eMails.Load(table);
            if ((table = Table(tables, TABLE_CARS)) != null) cars.Load(table);
            if ((table = Table(tables, TABLE_ADDRESSES)) != null)
            {
                // A missing cohabitees table is replaced by an empty one, so the addresses still
                // load without it.
                addresses.Load(table, Table(tables, TABLE_COHABITEES) ?? new DataTable(), PersonType.Staff);
            }
            // A fresh object on each load, so a NextOfKin set through the property beforehand does
            // not survive doPopulate.
            nextOfKin = new NextOfKin();
            nextOfKin.Populate(tables, TABLE_NEXT_OF_KIN);
            // Staff contacts are handed the table even when it is null.
            staffContacts.Load(Table(tables, TABLE_STAFF_CONTACTS));
            // Contracts and absences take the whole collection with their index rather than a
            // single table.
            contracts.Load(tables, TABLE_CONTRACTS);
            // The generic load clears each collection first, so unlike the guarded loaders a
            // missing table leaves it empty; each service agreement also receives the whole
            // collection and its own index.
            load(serviceAgreements, tables, TABLE_SERVICE_AGREEMENTS, delegate(DataRow r) { return new ServiceAgreement(r, tables, TABLE_SERVICE_AGREEMENTS); });
            absences.Load(tables, TABLE_ABSENCES);
            // The notepads table is looked up for each impairment row and is null when the result
            // stops before it.
            load(impairments, tables, TABLE_IMPAIRMENTS, delegate(DataRow r) { return new Impairment(r, Table(tables, TABLE_IMPAIRMENT_NOTEPADS)); });
            load(checks, tables, TABLE_CHECKS, delegate(DataRow r) { return new Check(r); });
            load(passports, tables, TABLE_PASSPORTS, delegate(DataRow r) { return new Passport(r); });
            load(previousNamesNew, tables, TABLE_PREVIOUS_NAMES, delegate(DataRow r) { return new EmployeePreviousName(r); });
            load(qualifications, tables, TABLE_QUALIFICATIONS, delegate(DataRow r) { return new Qualification(r); });
            load(employeeLanguages, tables, TABLE_LANGUAGES, delegate(DataRow r) { return new EmployeeLanguage(r); });
            load(employmentHistorys, tables, TABLE_EMPLOYMENT_HISTORY, delegate(DataRow r) { return new EmploymentHistory(r); });
            // Each training likewise receives the training absences table, or null.
            load(trainings, tables, TABLE_TRAININGS, delegate(DataRow r) { return new EmployeeTraining(r, Table(tables, TABLE_TRAINING_ABSENCES)); });
            load(swacRoles, tables, TABLE_SWAC_ROLES, delegate(DataRow r) { return new SWACRole(r); });
            // When the tiers table is missing, tiers keeps its previous contents.
            if ((table = Table(tables, TABLE_TIERS)) != null)
            {
                tiers = new Tiers(table);
            }
            // Taken after tiers is set, so right after loading tierIDs equals loadedTierIDs and no
            // tier rows are built.
            loadedTierIDs = tierIDs();
            if ((table = Table(tables, TABLE_MEAL_PATTERNS)) != null) mealPatterns.Populate(table);
            if ((table = Table(tables, TABLE_DIETARY_NEEDS)) != null) dietaryNeeds.PopulateByID(table);
            // Needs PersonID, which bindEmployee has already bound from person_id.
            udfValues.Populate(UDF_SUB_ENTITY_CODE, PersonID, Table(tables, TABLE_UDF_VALUES));
            if ((table = Table(tables, TABLE_DOCUMENTS)) != null) documents.Populate(table);
            if ((table = Table(tables, TABLE_MEDICAL_NOTE_DOCUMENTS)) != null) medicalNotes.Documents.Populate(table);
            // Set last: if any loader above throws, the record keeps its New state.
            state = EmployeeState.Unchanged;
        }

        /// <summary>
        /// Builds one record from one row; the anonymous methods in doPopulate capture tables so a
        /// record can read further tables.
        /// </summary>
        private delegate T RecordFromRow<T>(DataRow row);

        /// <summary>
        /// Clears through records.Value, then calls create once per row in table order and adds the
        /// result; a null table leaves the collection empty.
        /// </summary>
        private static void load<T>(EmployeeRecords<T> records, DataTableCollection tables, int index, RecordFromRow<T> create) where T : EmployeeRecord
        {
            records.Value.Clear();
            DataTable table = Table(tables, index);
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    records.Add(create(row));
                }
            }
        }

        private void bindEmployee(DataRow row)
        {
            // person_id is bound here because udfValues.Populate later reads PersonID.
            SqlBinding.BindAttribute(row, "person_id", personID);
            SqlBinding.BindAttribute(row, "photo", photo);
            // The MemoryStream is left open; a Bitmap made from a stream needs that stream for as
            // long as the image lives. A null or non-byte photo stays as bound.
            if (photo.Value is byte[])
            {
                photo.Value = new Bitmap(new MemoryStream((byte[])photo.Value));
            }
            SqlBinding.BindAttribute(row, "name_order", nameOrder);
            SqlBinding.BindAttribute(row, "bank_name", bankName);
            SqlBinding.BindAttribute(row, "bank_account_name", bankAccountName);
            SqlBinding.BindAttribute(row, "bank_account", bankAccount);
            SqlBinding.BindAttribute(row, "bank_sortcode", bankSortCode);
            SqlBinding.BindAttribute(row, "building_society_roll_number", buildingSocietyRollNumber);
            SqlBinding.BindAttribute(row, "religion_id", religion);
            SqlBinding.BindAttribute(row, "ethnicity_id", ethnicity);
            SqlBinding.BindAttribute(row, "teacher_status_id", teacherStatus);
            SqlBinding.BindAttribute(row, "teacher_category_id", teacherCategory);
            SqlBinding.BindAttribute(row, "employee_payroll_no", employeePayrollNo);
            SqlBinding.BindAttribute(row, "local_authority_start_date", localAuthorityStartDate);
            SqlBinding.BindAttribute(row, "employment_start", startDate);
            SqlBinding.BindAttribute(row, "employment_end", endDate);
            SqlBinding.BindAttribute(row, "employee_code", employeeCode);
            SqlBinding.BindAttribute(row, "ni_number", niNumber);
            SqlBinding.BindAttribute(row, "national_identity_id", nationalIdentity);
            SqlBinding.BindAttribute(row, "impairment_effect_id", impairmentEffect);
            SqlBinding.BindAttribute(row, "probation_start", probationStart);
            SqlBinding.BindAttribute(row, "next_employer", nextEmployer);
            SqlBinding.BindAttribute(row, "previous_employer", previousEmployer);
            SqlBinding.BindAttribute(row, "teacher_number", teacherNumber);
            SqlBinding.BindAttribute(row, "service_start", serviceStart);
            SqlBinding.BindAttribute(row, "disability_number", disabilityNumber);
            SqlBinding.BindAttribute(row, "external_id", externalId);
            SqlBinding.BindAttribute(row, "qualification_letter", letters);
            SqlBinding.BindAttribute(row, "hlta_status", hltaStatus);
            SqlBinding.BindAttribute(row, "ta_status", taStatus);
            SqlBinding.BindAttribute(row, "hlta_date", hltaDate);
            SqlBinding.BindAttribute(row, "qts_route", qtsRoutes);
            SqlBinding.BindAttribute(row, "eligibility_for_swr", eligibleForSWR);
            SqlBinding.BindAttribute(row, "marital_status_id", maritalStatus);
            SqlBinding.BindAttribute(row, "standard_type_id", standardType);
            SqlBinding.BindAttribute(row, "qt_status", qtStatus);
            SqlBinding.BindAttribute(row, "qtls_status", qtlsStatus);
            SqlBinding.BindAttribute(row, "eyt_status", eytStatus);
            SqlBinding.BindAttribute(row, "nqt_status", nqtStatus);
            SqlBinding.BindAttribute(row, "npqh_status", npqhStatus);
            SqlBinding.BindAttribute(row, "npqh_date", npqhDate);
            SqlBinding.BindAttribute(row, "welsh_ability_id_swac", walesAbilityForSWAC);
            SqlBinding.BindAttribute(row, "teach_welsh_id_swac", teachWalesForSWAC);
            SqlBinding.BindAttribute(row, "qt_status_date", qtsDate);
            SqlBinding.BindAttribute(row, "swac_status_id", swacStatus);
            SqlBinding.BindAttribute(row, "third_party_staff", thirdPartyStaff);
            // Checked first because indexing a DataRow by an absent column name throws.
            if (row.Table.Columns.Contains("timestamp"))
            {
                // DBNull becomes null, so RowVersion is null for a row without a version.
                rowVersion = row["timestamp"] is DBNull ? null : row["timestamp"];
            }
        }

        #endregion

        #region State

        /// <summary>Adding for a member of staff not yet saved; otherwise Unchanged or Modified.</summary>
        public EmployeeState State
        {
            // Modified is worked out on each read from Changed and never stored; a New record
            // reads New however much it changes.
            get
            {
                if (state == EmployeeState.Unchanged && Changed())
                {
                    return EmployeeState.Modified;
                }
                return state;
            }
        }

        /// <summary>The row version the update checks against the stored record.</summary>
        public object RowVersion
        {
            get { return rowVersion; }
        }

        public ValidationErrors ValidationErrors
        {
            get { return validationErrors; }
        }

        /// <summary>
        /// True when anything of the record changed: its values, the records it holds, its
        /// addresses, next of kin, tiers or documents.
        /// </summary>
        public override bool Changed()
        {
            // The operands stop at the first true. Both tier tests matter: a different count
            // catches a join or leave at once, and buildTierRows catches a swap of equal count,
            // such as loaded 3 and 5 becoming 3 and 7.
            return base.Changed()
                || addresses.State != AddressState.Unchanged
                || nextOfKin.State != NextOfKinState.None
                || nextOfKin.Changed()
                || tierIDs().Length != loadedTierIDs.Length
                || buildTierRows().Length > 0
                || documents.Changed()
                || medicalNotes.Documents.Changed();
        }

        /// <summary>The values held become the unchanged ones, in the record and all it holds.</summary>
        public void ClearChangeFlag()
        {
            // Also resets the tier snapshot, so BuildTierSaveXML writes nothing afterwards; state
            // is left as it was, so a New record still reads New.
            ClearChangeFlags();
            foreach (PersonAddress address in addresses)
            {
                address.ClearChangeFlags();
            }
            nextOfKin.ClearChangeFlag();
            loadedTierIDs = tierIDs();
            documents.ClearChangeFlags();
            medicalNotes.Documents.ClearChangeFlags();
        }

        /// <summary>
        /// Checks the record and the records it holds; the errors found are listed in
        /// ValidationErrors.
        /// </summary>
        public override bool Valid()
        {
            // A new list on each call, so errors from an earlier check do not linger.
            validationErrors = new ValidationErrors();
            return AbstractAttribute.Valid(this, validationErrors);
        }

        #endregion

        #region Roles and rights

        /// <summary>Whether the record is the signed-in user's own.</summary>
        public bool OwnDetails
        {
            // False when no user is signed in.
            get { return Cache.CurrentUser != null && PersonID == Cache.CurrentUser.PersonID; }
        }

        /// <summary>Whether the member of staff has left (their employment ended before today).</summary>
        public bool IsLeaver
        {
            // An end date of today does not count: an end date of yesterday makes a leaver, and no
            // end date never does.
            get { return !endDate.IsNull && endDate.Value < DateTime.Today; }
        }

        /// <summary>Whether the signed-in user administers staff performance, which opens every record's performance data.</summary>
        public bool IsSPAdmin
        {
            // Checked against the cached permissions on each read; canEdit lets this permission
            // through for any record.
            get { return Cache.ProcessPermissions.Contains("SPAdministration"); }
        }

        /// <summary>
        /// Whether the signed-in user may edit this member of staff's records of the kind named:
        /// a current member of staff's with the Edit right (EditOwn for their own), or anyone's
        /// as staff performance administrator.
        /// </summary>
        private bool canEdit(string kind)
        {
            // && binds tighter than ||, so an administrator passes even for a leaver, while anyone
            // else needs a current record and the right for the kind: for StaffReview on their own
            // record the permission sought is SPEditOwnStaffReview, otherwise SPEditStaffReview.
            return (!IsLeaver && Cache.ProcessPermissions.Contains((OwnDetails ? "SPEditOwn" : "SPEdit") + kind)) || IsSPAdmin;
        }

        /// <summary>
        /// Each of these passes its kind to canEdit, which builds the permission name from it.
        /// </summary>
        public bool CanEditStaffObjective
        {
            get { return canEdit("StaffObjective"); }
        }

        public bool CanEditStaffObjectiveEvidence
        {
            get { return canEdit("StaffObjectiveEvidence"); }
        }

        public bool CanEditReview
        {
            get { return canEdit("StaffReview"); }
        }

        public bool CanEditReviewComments
        {
            get { return canEdit("StaffReviewComments"); }
        }

        /// <summary>Only the member of staff evaluates themself.</summary>
        public bool CanEditReviewSelfEvaluation
        {
            // OwnDetails is tested outside canEdit, so even an administrator cannot edit another
            // member of staff's self-evaluation.
            get { return OwnDetails && canEdit("StaffReviewSelfEvaluation"); }
        }

        #endregion

        #region Tiers

        /// <summary>The tiers (base groups) the member of staff belongs to.</summary>
        public Tiers Tiers
        {
            get { return tiers; }
        }

        private int[] tierIDs()
        {
            // IDs in the collection's order; duplicates are kept.
            int[] ids = new int[tiers.Count];
            for (int index = 0; index < tiers.Count; index++)
            {
                ids[index] = tiers.Item(index).BaseGroupID;
            }
            return ids;
        }

        /// <summary>Rows (base group, status I or D) for the tiers joined or left since loading.</summary>
        private object[][] buildTierRows()
        {
            int[] now = tierIDs();
            System.Collections.Generic.List<object[]> rows = new System.Collections.Generic.List<object[]>();
            foreach (int id in now)
            {
                if (Array.IndexOf(loadedTierIDs, id) < 0)
                {
                    rows.Add(new object[] { id, "I" });
                }
            }
            foreach (int id in loadedTierIDs)
            {
                if (Array.IndexOf(now, id) < 0)
                {
                    rows.Add(new object[] { id, "D" });
                }
            }
            return rows.ToArray();
        }

        /// <summary>Appends a row (base_group_id, person_id, status) for each tier joined or left.</summary>
        public void BuildTierSaveXML(DatabaseXMLParameter xmlParameter)
        {
            // Writes nothing when no tier changed; the rows depend on loadedTierIDs, so this must
            // run before ClearChangeFlag resets it.
            foreach (object[] row in buildTierRows())
            {
                xmlParameter.AppendData(row[0], PersonID, row[1]);
            }
        }

        #endregion

        #region Attribute accessors

        /// <summary>
        /// The attribute objects themselves, not their values; the typed properties below read and
        /// write through Value.
        /// </summary>
        public ObjectAttribute PhotoAttribute { get { return photo; } }
        public EntityAttribute NameOrderAttribute { get { return nameOrder; } }
        public StringAttribute BankNameAttribute { get { return bankName; } }
        public StringAttribute BankAccountNameAttribute { get { return bankAccountName; } }
        public StringAttribute BankAccountAttribute { get { return bankAccount; } }
        public StringAttribute BankSortCodeAttribute { get { return bankSortCode; } }
        public StringAttribute BuildingSocietyRollNumberAttribute { get { return buildingSocietyRollNumber; } }
        public EntityAttribute ReligionAttribute { get { return religion; } }
        public EntityAttribute EthnicityAttribute { get { return ethnicity; } }
        public EntityAttribute TeacherStatusAttribute { get { return teacherStatus; } }
        public EntityAttribute TeacherCategoryAttribute { get { return teacherCategory; } }
        public StringAttribute EmployeePayrollNoAttribute { get { return employeePayrollNo; } }
        public DateAttribute LocalAuthorityStartDateAttribute { get { return localAuthorityStartDate; } }
        public DateAttribute StartDateAttribute { get { return startDate; } }
        public DateAttribute EndDateAttribute { get { return endDate; } }
        public StringAttribute EmployeeCodeAttribute { get { return employeeCode; } }
        public StringAttribute NINumberAttribute { get { return niNumber; } }
        public EntityAttribute NationalIdentityAttribute { get { return nationalIdentity; } }
        public EntityAttribute ImpairmentEffectAttribute { get { return impairmentEffect; } }
        public DateAttribute ProbationStartAttribute { get { return probationStart; } }
        public StringAttribute NextEmployerAttribute { get { return nextEmployer; } }
        public StringAttribute PreviousEmployerAttribute { get { return previousEmployer; } }
        public StringAttribute TeacherNumberAttribute { get { return teacherNumber; } }
        public DateAttribute ServiceStartAttribute { get { return serviceStart; } }
        public StringAttribute DisabilityNumberAttribute { get { return disabilityNumber; } }
        public StringAttribute ExternalIdAttribute { get { return externalId; } }
        public StringAttribute LettersAttribute { get { return letters; } }
        public BoolAttribute HLTAStatusAttribute { get { return hltaStatus; } }
        public BoolAttribute TAStatusAttribute { get { return taStatus; } }
        public DateAttribute HLTADateAttribute { get { return hltaDate; } }
        public EntityAttribute QTSRoutesAttribute { get { return qtsRoutes; } }
        public BoolAttribute EligibleForSWRAttribute { get { return eligibleForSWR; } }
        public EntityAttribute MaritalStatusAttribute { get { return maritalStatus; } }
        public EntityAttribute StandardTypeAttribute { get { return standardType; } }
        public BoolAttribute QTStatusAttribute { get { return qtStatus; } }
        public BoolAttribute QTLSStatusAttribute { get { return qtlsStatus; } }
        public BoolAttribute EYTStatusAttribute { get { return eytStatus; } }
        public BoolAttribute NQTStatusAttribute { get { return nqtStatus; } }
        public BoolAttribute NPQHStatusAttribute { get { return npqhStatus; } }
        public DateAttribute NPQHDateAttribute { get { return npqhDate; } }
        public EntityAttribute WalesAbilityForSWACAttribute { get { return walesAbilityForSWAC; } }
        public EntityAttribute TeachWalesForSWACAttribute { get { return teachWalesForSWAC; } }
        public DateAttribute QTSDateAttribute { get { return qtsDate; } }
        public EntityAttribute SwacStatusAttribute { get { return swacStatus; } }
        public BoolAttribute ThirdPartyStaffAttribute { get { return thirdPartyStaff; } }

        #endregion

        #region Typed values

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

        public string NINumber
        {
            get { return niNumber.Value; }
            set { niNumber.Value = value; }
        }

        public string BankSortCode
        {
            get { return bankSortCode.Value; }
            set { bankSortCode.Value = value; }
        }

        public string TeacherNumber
        {
            get { return teacherNumber.Value; }
            set { teacherNumber.Value = value; }
        }

        /// <summary>
        /// The cast gives null when the attribute holds no DataLookup, including when it is empty.
        /// </summary>
        public DataLookup NationalIdentity
        {
            get { return nationalIdentity.Value as DataLookup; }
        }

        public DataLookup ImpairmentEffect
        {
            get { return impairmentEffect.Value as DataLookup; }
        }

        #endregion

        #region Records held

        public TelephoneCollection Telephones { get { return telephones; } }
        public EMailCollection EMails { get { return eMails; } }
        public CarCollection Cars { get { return cars; } }
        public PersonAddressCollection Addresses { get { return addresses; } }

        /// <summary>The addresses whose details were changed since loading.</summary>
        public PersonAddressCollection ChangedAddresses
        {
            get
            {
                // A new collection on each read, holding the address entries whose State is
                // Updated; any other state is left out.
                PersonAddressCollection changed = new PersonAddressCollection(InformationDomainEnum.PersonAddress);
                foreach (PersonAddress address in addresses)
                {
                    if (address.State == AddressState.Updated)
                    {
                        changed.Add(address);
                    }
                }
                return changed;
            }
        }

        public NextOfKin NextOfKin
        {
            get { return nextOfKin; }
            // Replaces the whole object; the next doPopulate replaces it again.
            set { nextOfKin = value; }
        }

        public StaffContacts StaffContacts { get { return staffContacts; } }
        public Contracts Contracts { get { return contracts; } }
        public EmployeeRecords<ServiceAgreement> ServiceAgreements { get { return serviceAgreements; } }
        public Absences Absences { get { return absences; } }
        public EmployeeRecords<Impairment> Impairments { get { return impairments; } }
        public EmployeeRecords<Check> Checks { get { return checks; } }
        public EmployeeRecords<Passport> Passports { get { return passports; } }
        public EmployeeRecords<EmployeePreviousName> PreviousNamesNew { get { return previousNamesNew; } }
        public EmployeeRecords<Qualification> Qualifications { get { return qualifications; } }
        public EmployeeRecords<EmployeeLanguage> EmployeeLanguages { get { return employeeLanguages; } }
        public EmployeeRecords<EmploymentHistory> EmploymentHistorys { get { return employmentHistorys; } }
        public EmployeeTrainings Trainings { get { return trainings; } }
        public EmployeeRecords<SWACRole> SwacRoles { get { return swacRoles; } }
        public EmployeeMealPatterns MealPatterns { get { return mealPatterns; } }
        public EmployeeDietaryNeeds DietaryNeeds { get { return dietaryNeeds; } }
        public UDFValues UDFValues { get { return udfValues; } }
        public EmployeeMedicalNotes MedicalNotes { get { return medicalNotes; } }

        #endregion
    }

    /// <summary>
    /// The medical notes kept on a member of staff, as documents.
    /// </summary>
    public class EmployeeMedicalNotes
    {
        /// <summary>
        /// Filled from the medical note documents table in doPopulate, and included in Employee's
        /// Changed and ClearChangeFlag.
        /// </summary>
        private readonly Documents documents = new Documents();

        public Documents Documents
        {
            get { return documents; }
        }
    }
}
