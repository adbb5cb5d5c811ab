/*
 * Builds the staff contract and service-agreement entities from rows of ADO.NET DataTables,
 * binding each column into a typed attribute object and calling ClearChangeFlag once a record and
 * its children are loaded. Contracts.Load reads the table at a given index. Each Contract row then
 * collects its scales, allowances, roles, suspensions and notes from the five tables at the next
 * five indexes, matching rows on contract_id through ChildRows.Of. ServiceAgreement does the same
 * with the two tables after its own, matching on service_agreement_id. So callers must supply the
 * tables in exactly that order. A contract or agreement made without a row gets a fresh GUID
 * string as its external ID, and records held by it carry that value in their contract or
 * agreement external-ID column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A value of one of the staff lookup lists; a value may belong to a category (a contract
    /// destination belongs to a destination category).
    /// </summary>
    public class EmployeeLookupValue : DataLookup
    {
        /// <summary>
        /// Bound only by the row constructor, from category_id. A value built with the
        /// parameterless constructor keeps whatever this attribute starts with, so its CategoryID
        /// can match no category from a row.
        /// </summary>
        private IntegerAttribute categoryID = new IntegerAttribute(InformationDomainEnum.INVALID);

        public EmployeeLookupValue()
        {
        }

        /// <summary>
        /// The base constructor receives the row first. This body then binds only category_id,
        /// which is the value Contracts.IsDestinationAvailable compares.
        /// </summary>
        public EmployeeLookupValue(DataRow row) : base(row)
        {
            SqlBinding.BindAttribute(row, "category_id", categoryID);
        }

        public int CategoryID
        {
            // Reads the attribute's Value directly, so it returns whatever the attribute holds
            // when category_id was never bound.
            get { return categoryID.Value; }
        }
    }

    /// <summary>
    /// The rows of a table that belong to one record (whose column holds the record's ID).
    /// </summary>
    internal static class ChildRows
    {
        /// <summary>
        /// Yields the rows of table whose column equals id, lazily: nothing runs until the result
        /// is enumerated. A null table, or a table without the column, yields no rows instead of
        /// throwing. Rows whose cell is DBNull are skipped. For example, with id 7 and contract_id
        /// cells 7, DBNull and 8, only the first row is returned. A cell that cannot be converted
        /// to an int throws during enumeration, not when Of is called.
        /// </summary>
        public static IEnumerable<DataRow> Of(DataTable table, string column, int id)
        {
            // Makes the loaders below tolerate an absent child table or column: the record simply
            // ends up with an empty child collection.
            if (table != null && table.Columns.Contains(column))
            {
                foreach (DataRow row in table.Rows)
                {
                    // The DBNull test must come first, because Convert.ToInt32 throws
                    // InvalidCastException on DBNull. InvariantCulture makes a string cell such as
                    // "12" parse the same whatever the thread culture.
                    if (!(row[column] is DBNull) && Convert.ToInt32(row[column], CultureInfo.InvariantCulture) == id)
                    {
                        yield return row;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A note kept on a contract, service agreement, absence or impairment.
    /// </summary>
    public class Notepad : EmployeeRecord
    {
        /// <summary>
        /// Every field here is an attribute object rather than a plain value. The properties below
        /// read and write its Value.
        /// </summary>
        private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.Personnel);
        private IntegerAttribute type = new IntegerAttribute(InformationDomainEnum.Personnel);
        /// <summary>
        /// Holds the ID of the record the note belongs to, whichever kind of record that is. Load
        /// matches this column against the owner's ID.
        /// </summary>
        private IntegerAttribute entityID = new IntegerAttribute(InformationDomainEnum.Personnel);
        private StringAttribute content = new StringAttribute(0, 4000, InformationDomainEnum.Personnel);

        public Notepad()
        {
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so only these four columns are bound.
        /// ClearChangeFlag runs after them.
        /// </summary>
        public Notepad(DataRow row)
        {
            SqlBinding.BindAttribute(row, "document_id", id);
            SqlBinding.BindAttribute(row, "document_type_id", type);
            SqlBinding.BindAttribute(row, "entity_id", entityID);
            SqlBinding.BindAttribute(row, "summary", content);
            // Runs after all the bindings, so the change state left by binding is cleared before
            // the note is returned.
            ClearChangeFlag();
        }

        /// <summary>The notes of a table that belong to the record with this ID.</summary>
        public static EmployeeRecords<Notepad> Load(DataTable table, int entityID, InformationDomainEnum informationDomain)
        {
            // Builds a new collection in the caller's domain from every row whose entity_id equals
            // entityID. It does not filter on document_type_id, so notes of any type in the table
            // with that ID are included. A null table or missing column gives an empty collection.
            EmployeeRecords<Notepad> notepads = new EmployeeRecords<Notepad>(informationDomain);
            foreach (DataRow row in ChildRows.Of(table, "entity_id", entityID))
            {
                notepads.Add(new Notepad(row));
            }
            // Called once, after every Add, so the additions made while loading are not left
            // flagged on the collection.
            notepads.ClearChangeFlag();
            return notepads;
        }

        public int ID { get { return id.Value; } set { id.Value = value; } }
        public int Type { get { return type.Value; } set { type.Value = value; } }
        public int EntityID { get { return entityID.Value; } set { entityID.Value = value; } }
        public string Content { get { return content.Value; } set { content.Value = value; } }
    }

    /// <summary>
    /// A contract of employment: the service term and post it is under, its dates and working
    /// pattern, and the scales, allowances, roles, suspensions and notes it holds.
    /// </summary>
    public class Contract : EmployeeRecord
    {
        /// <summary>
        /// Used for every attribute and child collection of the contract, so they all share the
        /// Personnel domain.
        /// </summary>
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.Personnel;

        private IntegerAttribute id = new IntegerAttribute(DOMAIN);
        private EntityAttribute schoolId = EmployeeUtilities.LookupAttribute("School", DOMAIN);
        private IntegerAttribute personId = new IntegerAttribute(DOMAIN);
        /// <summary>
        /// The cache method is passed as a method group, so the reference holds a delegate to
        /// ServiceTermCache.GetServiceTerms rather than a list taken at construction.
        /// </summary>
        private EntityAttribute serviceTermId = new EntityAttribute(DOMAIN, new AbstractCollectionReference(ServiceTermCache.GetServiceTerms));
        private EntityAttribute postId = new EntityAttribute(DOMAIN, new AbstractCollectionReference(ServiceTermCache.GetPosts));
        private EntityAttribute postReason = EmployeeUtilities.LookupAttribute("PostReason", DOMAIN);
        private StringAttribute payrollNumber = new StringAttribute(0, 20, DOMAIN);
        private DateAttribute postOfferedDate = new DateAttribute(DOMAIN);
        private DateAttribute postAcceptedDate = new DateAttribute(DOMAIN);
        private DateAttribute contractIssuedDate = new DateAttribute(DOMAIN);
        private DateAttribute contractStartDate = new DateAttribute(DOMAIN);
        private DateAttribute contractEndDate = new DateAttribute(DOMAIN);
        private EntityAttribute terminationReasonId = EmployeeUtilities.LookupAttribute("TerminationReason", DOMAIN);
        /// <summary>
        /// The upper bounds passed here are 168, the hours in a week; weeksYear uses 53, the most
        /// weeks a year can touch; leaveEntitlement uses 366, the days in a leap year.
        /// </summary>
        private DoubleAttribute hoursWeeks = new DoubleAttribute(0, 168, 2, DOMAIN);
        private DoubleAttribute weeksYear = new DoubleAttribute(0, 53, 2, DOMAIN);
        private EntityAttribute employmentTypeId = EmployeeUtilities.LookupAttribute("EmploymentType", DOMAIN);
        private EntityAttribute financialSubgroupId = new EntityAttribute(DOMAIN, new AbstractCollectionReference(ServiceTermCache.GetFinancialSubgroups));
        private BoolAttribute coverIfAbsent = new BoolAttribute(DOMAIN);
        private DoubleAttribute leaveEntitlement = new DoubleAttribute(0, 366, 2, DOMAIN);
        private EntityAttribute superannuationId = new EntityAttribute(DOMAIN, new AbstractCollectionReference(ServiceTermCache.GetSuperannuations));
        /// <summary>
        /// Not bound to any column. The row constructor fills it from incrementDay and
        /// incrementMonth as "dd/mm", which is five characters and so fits its length limit of 5.
        /// </summary>
        private StringAttribute incrementDate = new StringAttribute(0, 5, DOMAIN);
        /// <summary>
        /// Day and month are stored as separate columns. IncrementDay and IncrementMonth expose
        /// them for writing, but writing them does not rebuild incrementDate.
        /// </summary>
        private IntegerAttribute incrementDay = new IntegerAttribute(DOMAIN);
        private IntegerAttribute incrementMonth = new IntegerAttribute(DOMAIN);
        private BoolAttribute niContracted = new BoolAttribute(DOMAIN);
        private IntegerAttribute january = new IntegerAttribute(0, DOMAIN);
        private IntegerAttribute february = new IntegerAttribute(0, DOMAIN);
        private IntegerAttribute march = new IntegerAttribute(0, DOMAIN);
        private IntegerAttribute april = new IntegerAttribute(0, DOMAIN);
        private IntegerAttribute may = new IntegerAttribute(0, DOMAIN);
        private IntegerAttribute june = new IntegerAttribute(0, DOMAIN);
        private IntegerAttribute july = new IntegerAttribute(0, DOMAIN);
        private IntegerAttribute august = new IntegerAttribute(0, DOMAIN);
        private IntegerAttribute september = new IntegerAttribute(0, DOMAIN);
        private IntegerAttribute october = new IntegerAttribute(0, DOMAIN);
        private IntegerAttribute november = new IntegerAttribute(0, DOMAIN);
        private IntegerAttribute december = new IntegerAttribute(0, DOMAIN);
        private StringAttribute externalId = new StringAttribute(0, 50, DOMAIN);
        private BoolAttribute monthlyReconciliation = new BoolAttribute(DOMAIN);
        private EntityAttribute destination = EmployeeUtilities.LookupAttribute("ContractDestination", DOMAIN);
        private EntityAttribute origin = EmployeeUtilities.LookupAttribute("ContractOrigin", DOMAIN);
        private BoolAttribute safeguardedSalary = new BoolAttribute(DOMAIN);
        private EntityAttribute cfrBudgetCode = EmployeeUtilities.LookupAttribute("CFRBudgetCode", DOMAIN);
        private DateAttribute latestPayReviewDate = new DateAttribute(DOMAIN);
        private BoolAttribute isApprentice = new BoolAttribute(DOMAIN);
        private EntityAttribute reasonForLeaving = EmployeeUtilities.LookupAttribute("ReasonForLeaving", DOMAIN);

        /// <summary>
        /// The five child collections, loaded in this order from the five tables that follow the
        /// contracts table.
        /// </summary>
        private EmployeeRecords<ContractScale> scales = new EmployeeRecords<ContractScale>(DOMAIN);
        private EmployeeRecords<ContractAllowance> allowances = new EmployeeRecords<ContractAllowance>(DOMAIN);
        private EmployeeRecords<ContractRole> roles = new EmployeeRecords<ContractRole>(DOMAIN);
        private EmployeeRecords<Suspension> suspensions = new EmployeeRecords<Suspension>(DOMAIN);
        /// <summary>
        /// The row constructor replaces this instance with the collection that Notepad.Load builds,
        /// so any reference taken from Notepads before then is discarded.
        /// </summary>
        private EmployeeRecords<Notepad> notepads = new EmployeeRecords<Notepad>(DOMAIN);

        /// <summary>A new contract, with a new external ID its records are linked by until it is saved.</summary>
        public Contract()
        {
            // Only these three attributes are marked Required on a contract. The row constructor
            // inherits the flags because it chains to this constructor.
            schoolId.Required = true;
            serviceTermId.Required = true;
            employmentTypeId.Required = true;
            // Guid.ToString() gives a 36-character hyphenated string, within externalId's limit of
            // 50. Child records made before the contract is saved can link to it by this value.
            externalId.Value = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// A contract from its row; its scales, allowances, roles, suspensions and notes are the
        /// rows naming it in the five tables after the contracts table.
        /// </summary>
        public Contract(DataRow row, DataTableCollection tables, int contractsTable) : this()
        {
            // Chaining to this() means the Required flags are set and a GUID is generated first.
            // If the row has an external_id column, the stored value then takes its place.
            SqlBinding.BindAttribute(row, "contract_id", id);
            SqlBinding.BindAttribute(row, "school_id", schoolId);
            SqlBinding.BindAttribute(row, "person_id", personId);
            SqlBinding.BindAttribute(row, "service_term_id", serviceTermId);
            SqlBinding.BindAttribute(row, "post_id", postId);
            SqlBinding.BindAttribute(row, "post_reason_id", postReason);
            SqlBinding.BindAttribute(row, "payroll_number", payrollNumber);
            SqlBinding.BindAttribute(row, "post_offered_date", postOfferedDate);
            SqlBinding.BindAttribute(row, "post_accepted_date", postAcceptedDate);
            SqlBinding.BindAttribute(row, "contract_issued_date", contractIssuedDate);
            SqlBinding.BindAttribute(row, "contract_start_date", contractStartDate);
            SqlBinding.BindAttribute(row, "contract_end_date", contractEndDate);
            SqlBinding.BindAttribute(row, "termination_reason_id", terminationReasonId);
            SqlBinding.BindAttribute(row, "hours_week", hoursWeeks);
            SqlBinding.BindAttribute(row, "weeks_year", weeksYear);
            SqlBinding.BindAttribute(row, "employment_type_id", employmentTypeId);
            SqlBinding.BindAttribute(row, "financial_subgroup_id", financialSubgroupId);
            SqlBinding.BindAttribute(row, "cover_if_absent", coverIfAbsent);
            SqlBinding.BindAttribute(row, "leave_entitlement", leaveEntitlement);
            SqlBinding.BindAttribute(row, "superannuation_id", superannuationId);
            SqlBinding.BindAttribute(row, "increment_day", incrementDay);
            SqlBinding.BindAttribute(row, "increment_month", incrementMonth);
            // Builds the string only when both parts are set. Otherwise incrementDate stays empty.
            if (!incrementDay.IsNull && !incrementMonth.IsNull)
            {
                // The "00" format pads to two digits, so day 1 and month 9 give "01/09", and day
                // 15 and month 12 give "15/12". The order is day first, then month.
                incrementDate.Value = incrementDay.Value.ToString("00") + "/" + incrementMonth.Value.ToString("00");
            }
            SqlBinding.BindAttribute(row, "ni_contracted_out", niContracted);
            SqlBinding.BindAttribute(row, "jan_pattern", january);
            SqlBinding.BindAttribute(row, "feb_pattern", february);
            SqlBinding.BindAttribute(row, "mar_pattern", march);
            SqlBinding.BindAttribute(row, "apr_pattern", april);
            SqlBinding.BindAttribute(row, "may_pattern", may);
            SqlBinding.BindAttribute(row, "jun_pattern", june);
            SqlBinding.BindAttribute(row, "jul_pattern", july);
            SqlBinding.BindAttribute(row, "aug_pattern", august);
            SqlBinding.BindAttribute(row, "sep_pattern", september);
            SqlBinding.BindAttribute(row, "oct_pattern", october);
            SqlBinding.BindAttribute(row, "nov_pattern", november);
            SqlBinding.BindAttribute(row, "dec_pattern", december);
            SqlBinding.BindAttribute(row, "external_id", externalId);
            SqlBinding.BindAttribute(row, "monthly_reconciliation", monthlyReconciliation);
            SqlBinding.BindAttribute(row, "destination_id", destination);
            SqlBinding.BindAttribute(row, "origin_id", origin);
            SqlBinding.BindAttribute(row, "safeguarded_salary", safeguardedSalary);
            SqlBinding.BindAttribute(row, "cfr_budget_id", cfrBudgetCode);
            SqlBinding.BindAttribute(row, "Latest_PayReview_Date", latestPayReviewDate);
            SqlBinding.BindAttribute(row, "is_apprentice", isApprentice);
            SqlBinding.BindAttribute(row, "reason_for_leaving_id", reasonForLeaving);

            // Children are matched on the contract's database ID just bound, not on its external
            // ID. Each of the four loops scans its whole table once per contract. The table at +1
            // holds scales, +2 allowances, +3 roles and +4 suspensions.
            foreach (DataRow child in ChildRows.Of(Employee.Table(tables, contractsTable + 1), "contract_id", ID))
            {
                scales.Add(new ContractScale(child));
            }
            foreach (DataRow child in ChildRows.Of(Employee.Table(tables, contractsTable + 2), "contract_id", ID))
            {
                allowances.Add(new ContractAllowance(child));
            }
            foreach (DataRow child in ChildRows.Of(Employee.Table(tables, contractsTable + 3), "contract_id", ID))
            {
                roles.Add(new ContractRole(child));
            }
            foreach (DataRow child in ChildRows.Of(Employee.Table(tables, contractsTable + 4), "contract_id", ID))
            {
                suspensions.Add(new Suspension(child));
            }
            // Notes are at +5. Notepad.Load returns a new collection, already cleared of change
            // flags, which replaces the field's initial one.
            notepads = Notepad.Load(Employee.Table(tables, contractsTable + 5), ID, DOMAIN);
            // Runs last, after every attribute and child collection is filled, so loading leaves
            // the contract in its cleared state.
            ClearChangeFlag();
        }

        /// <summary>
        /// Read-only. The ID can be changed only through IdAttribute, which hands out the attribute
        /// object itself.
        /// </summary>
        public int ID { get { return id.Value; } }

        /// <summary>
        /// The *Attribute properties return the attribute objects themselves, not copies of their
        /// values. A caller can change a value or a Required flag in place, and the typed
        /// properties further down see the change.
        /// </summary>
        public IntegerAttribute IdAttribute { get { return id; } }
        public EntityAttribute SchoolIdAttribute { get { return schoolId; } }
        public IntegerAttribute PersonIdAttribute { get { return personId; } }
        public EntityAttribute ServiceTermIdAttribute { get { return serviceTermId; } }
        public EntityAttribute PostIdAttribute { get { return postId; } }
        public EntityAttribute PostReasonAttribute { get { return postReason; } }
        public StringAttribute PayrollNumberAttribute { get { return payrollNumber; } }
        public DateAttribute PostOfferedDateAttribute { get { return postOfferedDate; } }
        public DateAttribute PostAcceptedDateAttribute { get { return postAcceptedDate; } }
        public DateAttribute ContractIssuedDateAttribute { get { return contractIssuedDate; } }
        public DateAttribute ContractStartDateAttribute { get { return contractStartDate; } }
        public DateAttribute ContractEndDateAttribute { get { return contractEndDate; } }
        public EntityAttribute TerminationReasonIdAttribute { get { return terminationReasonId; } }
        public DoubleAttribute HoursWeeksAttribute { get { return hoursWeeks; } }
        public DoubleAttribute WeeksYearAttribute { get { return weeksYear; } }
        public EntityAttribute EmploymentTypeIdAttribute { get { return employmentTypeId; } }
        public EntityAttribute FinancialSubgroupIdAttribute { get { return financialSubgroupId; } }
        public BoolAttribute CoverIfAbsentAttribute { get { return coverIfAbsent; } }
        public DoubleAttribute LeaveEntitlementAttribute { get { return leaveEntitlement; } }
        public EntityAttribute SuperannuationIdAttribute { get { return superannuationId; } }
        /// <summary>The pay increment date as day/month, e.g. "01/09".</summary>
        public StringAttribute IncrementDateAttribute { get { return incrementDate; } }
        public BoolAttribute NiContractedAttribute { get { return niContracted; } }
        public IntegerAttribute JanuaryAttribute { get { return january; } }
        public IntegerAttribute FebruaryAttribute { get { return february; } }
        public IntegerAttribute MarchAttribute { get { return march; } }
        public IntegerAttribute AprilAttribute { get { return april; } }
        public IntegerAttribute MayAttribute { get { return may; } }
        public IntegerAttribute JuneAttribute { get { return june; } }
        public IntegerAttribute JulyAttribute { get { return july; } }
        public IntegerAttribute AugustAttribute { get { return august; } }
        public IntegerAttribute SeptemberAttribute { get { return september; } }
        public IntegerAttribute OctoberAttribute { get { return october; } }
        public IntegerAttribute NovemberAttribute { get { return november; } }
        public IntegerAttribute DecemberAttribute { get { return december; } }
        /// <summary>The contract's external ID (a GUID for a new contract), which links its records to it.</summary>
        public StringAttribute ExternalIdAttribute { get { return externalId; } }
        public EntityAttribute DestinationAttribute { get { return destination; } }
        public EntityAttribute OriginAttribute { get { return origin; } }
        public DateAttribute ContractLatestPayReviewDateAttribute { get { return latestPayReviewDate; } }
        public EntityAttribute ReasonForLeavingAttribute { get { return reasonForLeaving; } }

        /// <summary>
        /// Typed shortcuts over the same attribute objects as the *Attribute properties. Setting
        /// one writes the attribute's Value.
        /// </summary>
        public DateTime ContractEndDate { get { return contractEndDate.Value; } set { contractEndDate.Value = value; } }
        /// <summary>
        /// Setting the day or month here leaves incrementDate unchanged. That string is built only
        /// in the row constructor.
        /// </summary>
        public int IncrementDay { get { return incrementDay.Value; } set { incrementDay.Value = value; } }
        public int IncrementMonth { get { return incrementMonth.Value; } set { incrementMonth.Value = value; } }
        public bool MonthlyReconciliation { get { return monthlyReconciliation.Value; } set { monthlyReconciliation.Value = value; } }
        public bool SafeguardedSalary { get { return safeguardedSalary.Value; } set { safeguardedSalary.Value = value; } }
        public bool IsApprentice { get { return isApprentice.Value; } set { isApprentice.Value = value; } }
        public DateTime LatestPayReviewDate { get { return latestPayReviewDate.Value; } set { latestPayReviewDate.Value = value; } }

        /// <summary>The service term the contract is under.</summary>
        public ServiceTermSummary ServiceTermId
        {
            // The cast uses "as", so an unset value, or a value of another type, gives null
            // instead of throwing. Callers must check for null.
            get { return serviceTermId.Value as ServiceTermSummary; }
        }

        public DataLookup CFRBudgetCode
        {
            // Same "as" pattern: null when no budget code is set or the value is not a DataLookup.
            get { return cfrBudgetCode.Value as DataLookup; }
        }

        /// <summary>
        /// The collections have no setters. Callers add or remove records in the returned
        /// collection itself.
        /// </summary>
        public EmployeeRecords<ContractScale> Scales { get { return scales; } }
        public EmployeeRecords<ContractAllowance> Allowances { get { return allowances; } }
        public EmployeeRecords<ContractRole> Roles { get { return roles; } }
        public EmployeeRecords<Suspension> Suspensions { get { return suspensions; } }
        public EmployeeRecords<Notepad> Notepads { get { return notepads; } }
    }

    /// <summary>
    /// A member of staff's contracts.
    /// </summary>
    public class Contracts : EmployeeRecords<Contract>
    {
        /// <summary>
        /// The domain is handed to the base collection. Each contract still uses its own Personnel
        /// domain.
        /// </summary>
        public Contracts(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }

        /// <summary>The contracts of the table at this index (their records follow it).</summary>
        public void Load(DataTableCollection tables, int contractsTable)
        {
            // Clearing first makes a second call to Load replace the contracts instead of
            // appending duplicates.
            Value.Clear();
            // The index points at the contracts table. The five tables after it must hold that
            // table's child records, as the Contract row constructor reads them.
            DataTable table = Employee.Table(tables, contractsTable);
            // A null table leaves the collection empty after the Clear above.
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    // Each contract receives the whole table collection and the index, so it can
                    // find its own child rows at index+1 through index+5.
                    Add(new Contract(row, tables, contractsTable));
                }
            }
        }

        /// <summary>Whether a contract (not being deleted) has a destination of the category given.</summary>
        public bool IsDestinationAvailable(int destinationCategoryID)
        {
            // Returns true at the first match and false for an empty collection. Contracts in the
            // Deleted state are ignored. So are contracts whose destination is unset or not an
            // EmployeeLookupValue, since the "as" cast gives null. For example, with destinations
            // in categories 2 and 5, where the category-5 contract is Deleted, asking for 5
            // returns false and asking for 2 returns true.
            foreach (Contract contract in this)
            {
                EmployeeLookupValue destination = contract.DestinationAttribute.Value as EmployeeLookupValue;
                if (contract.State != EmployeeState.Deleted && destination != null && destination.CategoryID == destinationCategoryID)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// A record held by a contract; it names the contract by ID and, for a contract not saved
    /// yet, by the contract's external ID.
    /// </summary>
    public abstract class ContractRecord : EmployeeRecord
    {
        /// <summary>
        /// These fields are protected so subclasses can expose them under their own names:
        /// ContractScale as IdAttribute, the others as IDAttribute, and Suspension also shows
        /// startDate and endDate as SuspensionStart and SuspensionEnd.
        /// </summary>
        protected IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.Personnel);
        /// <summary>
        /// Holds the owning contract's database ID, from contract_id. This is the column Contract's
        /// row constructor matches on.
        /// </summary>
        protected IntegerAttribute contractId = new IntegerAttribute(InformationDomainEnum.Personnel);
        /// <summary>
        /// Holds the owning contract's external ID, from contract_external_id. externalID below is
        /// the record's own external ID.
        /// </summary>
        protected StringAttribute contractGuid = new StringAttribute(0, 50, InformationDomainEnum.Personnel);
        protected StringAttribute externalID = new StringAttribute(0, 50, InformationDomainEnum.Personnel);
        protected DateAttribute startDate = new DateAttribute(InformationDomainEnum.Personnel);
        protected DateAttribute endDate = new DateAttribute(InformationDomainEnum.Personnel);

        /// <summary>
        /// Binds nothing and creates no GUID, unlike Contract. Subclasses set their own Required
        /// flags.
        /// </summary>
        protected ContractRecord()
        {
        }

        /// <summary>
        /// idColumn names the record's own key column, which differs per subclass. ClearChangeFlag
        /// is not called here: each subclass calls it once its own columns are bound too.
        /// </summary>
        protected ContractRecord(DataRow row, string idColumn)
        {
            SqlBinding.BindAttribute(row, idColumn, id);
            SqlBinding.BindAttribute(row, "contract_id", contractId);
            SqlBinding.BindAttribute(row, "contract_external_id", contractGuid);
            SqlBinding.BindAttribute(row, "external_id", externalID);
            SqlBinding.BindAttribute(row, "start_date", startDate);
            SqlBinding.BindAttribute(row, "end_date", endDate);
        }

        public IntegerAttribute ContractIdAttribute { get { return contractId; } }
        public StringAttribute ContractGuidAttribute { get { return contractGuid; } }
        public string ExternalID { get { return externalID.Value; } set { externalID.Value = value; } }
        public DateAttribute StartDateAttribute { get { return startDate; } }
        public DateAttribute EndDateAttribute { get { return endDate; } }
    }

    /// <summary>The pay scale (and point) a contract pays on from a date.</summary>
    public class ContractScale : ContractRecord
    {
        private EntityAttribute scaleId = EmployeeUtilities.LookupAttribute("PayScale", InformationDomainEnum.Personnel);
        private IntegerAttribute point = new IntegerAttribute(0, InformationDomainEnum.Personnel);
        private BoolAttribute superannuation = new BoolAttribute(InformationDomainEnum.Personnel);
        private BoolAttribute niStatus = new BoolAttribute(InformationDomainEnum.Personnel);
        private BoolAttribute rangeType = new BoolAttribute(InformationDomainEnum.Personnel);
        /// <summary>
        /// The upper bound is double.MaxValue, so only the lower bound of 0 restricts the amount.
        /// </summary>
        private DoubleAttribute salaryAmount = new DoubleAttribute(0, double.MaxValue, 2, InformationDomainEnum.Personnel);
        private StringAttribute notes = new StringAttribute(0, 4000, InformationDomainEnum.Personnel);

        public ContractScale()
        {
            scaleId.Required = true;
        }

        /// <summary>
        /// The base constructor runs before this body, so the shared columns (ID, contract links,
        /// dates, external ID) are bound before the scale's own.
        /// </summary>
        public ContractScale(DataRow row) : base(row, "contract_pay_scale_id")
        {
            // Repeated here because this constructor does not chain to the parameterless one.
            scaleId.Required = true;
            SqlBinding.BindAttribute(row, "pay_scale_id", scaleId);
            SqlBinding.BindAttribute(row, "point", point);
            SqlBinding.BindAttribute(row, "superannuation", superannuation);
            SqlBinding.BindAttribute(row, "ni_status", niStatus);
            SqlBinding.BindAttribute(row, "range_type", rangeType);
            SqlBinding.BindAttribute(row, "salary_amount", salaryAmount);
            SqlBinding.BindAttribute(row, "notes", notes);
            // Called after both the base and the subclass bindings, so the whole record starts
            // cleared.
            ClearChangeFlag();
        }

        public IntegerAttribute IdAttribute { get { return id; } }
        public EntityAttribute ScaleIdAttribute { get { return scaleId; } }
        public IntegerAttribute PointAttribute { get { return point; } }
        public BoolAttribute SuperannuationAttribute { get { return superannuation; } }
        public BoolAttribute NiStatusAttribute { get { return niStatus; } }
        public DoubleAttribute SalaryAmountAttribute { get { return salaryAmount; } }
        /// <summary>Whether the scale is a salary range (paid an amount within it rather than by point).</summary>
        public bool RangeType { get { return rangeType.Value; } set { rangeType.Value = value; } }
        public double SalaryAmount { get { return salaryAmount.Value; } set { salaryAmount.Value = value; } }
        public string Notes { get { return notes.Value; } set { notes.Value = value; } }
    }

    /// <summary>An allowance a contract pays over a period.</summary>
    public class ContractAllowance : ContractRecord
    {
        /// <summary>
        /// allowanceId and permanent are the two Required attributes. Both constructors set them,
        /// since the row constructor does not chain to the parameterless one.
        /// </summary>
        private EntityAttribute allowanceId = EmployeeUtilities.LookupAttribute("Allowance", InformationDomainEnum.Personnel);
        private DoubleAttribute payFactor = new DoubleAttribute(0, double.MaxValue, 4, InformationDomainEnum.Personnel);
        /// <summary>
        /// The field is named permanent but holds the allowance type looked up from the
        /// AllowanceType list. It is bound from allowance_type_id.
        /// </summary>
        private EntityAttribute permanent = EmployeeUtilities.LookupAttribute("AllowanceType", InformationDomainEnum.Personnel);
        private DoubleAttribute amount = new DoubleAttribute(0, double.MaxValue, 2, InformationDomainEnum.Personnel);
        private StringAttribute reason = new StringAttribute(0, 200, InformationDomainEnum.Personnel);
        private BoolAttribute superannuation = new BoolAttribute(InformationDomainEnum.Personnel);
        private BoolAttribute niStatus = new BoolAttribute(InformationDomainEnum.Personnel);
        private BoolAttribute benefitInKind = new BoolAttribute(InformationDomainEnum.Personnel);

        public ContractAllowance()
        {
            allowanceId.Required = true;
            permanent.Required = true;
        }

        /// <summary>
        /// The base constructor binds contract_allowance_id as the ID along with the shared
        /// columns. The Required flags are set before this class's own columns are bound.
        /// </summary>
        public ContractAllowance(DataRow row) : base(row, "contract_allowance_id")
        {
            allowanceId.Required = true;
            permanent.Required = true;
            SqlBinding.BindAttribute(row, "allowance_id", allowanceId);
            SqlBinding.BindAttribute(row, "pay_factor", payFactor);
            SqlBinding.BindAttribute(row, "allowance_type_id", permanent);
            SqlBinding.BindAttribute(row, "amount", amount);
            SqlBinding.BindAttribute(row, "reason", reason);
            SqlBinding.BindAttribute(row, "superannuation", superannuation);
            SqlBinding.BindAttribute(row, "ni_status", niStatus);
            SqlBinding.BindAttribute(row, "benefit_in_kind", benefitInKind);
            ClearChangeFlag();
        }

        public IntegerAttribute IDAttribute { get { return id; } }
        public EntityAttribute AllowanceIdAttribute { get { return allowanceId; } }
        public DoubleAttribute PayFactorAttribute { get { return payFactor; } }
        /// <summary>The allowance type (permanent or temporary).</summary>
        public EntityAttribute PermanentAttribute { get { return permanent; } }
        public DoubleAttribute AmountAttribute { get { return amount; } }
        public StringAttribute ReasonAttribute { get { return reason; } }
        public BoolAttribute SuperannuationAttribute { get { return superannuation; } }
        public BoolAttribute NiStatusAttribute { get { return niStatus; } }
        public BoolAttribute BenefitInKindAttribute { get { return benefitInKind; } }
    }

    /// <summary>A role a contract holds over a period.</summary>
    public class ContractRole : ContractRecord
    {
        /// <summary>
        /// The role is the only Required attribute. Both constructors set it.
        /// </summary>
        private EntityAttribute roleId = EmployeeUtilities.LookupAttribute("StaffRole", InformationDomainEnum.Personnel);

        public ContractRole()
        {
            roleId.Required = true;
        }

        /// <summary>
        /// The role's key comes from contract_role_id. Its dates and contract links come from the
        /// base constructor.
        /// </summary>
        public ContractRole(DataRow row) : base(row, "contract_role_id")
        {
            roleId.Required = true;
            SqlBinding.BindAttribute(row, "role_id", roleId);
            ClearChangeFlag();
        }

        public IntegerAttribute IDAttribute { get { return id; } }
        public EntityAttribute RoleIdAttribute { get { return roleId; } }
    }

    /// <summary>A period a contract is suspended for.</summary>
    public class Suspension : ContractRecord
    {
        /// <summary>
        /// A suspension marks nothing Required. Its period is the base start_date and end_date.
        /// </summary>
        private StringAttribute reason = new StringAttribute(0, 200, InformationDomainEnum.Personnel);

        public Suspension()
        {
        }

        /// <summary>
        /// Binds contract_suspension_id as the ID through the base constructor, then the reason.
        /// </summary>
        public Suspension(DataRow row) : base(row, "contract_suspension_id")
        {
            SqlBinding.BindAttribute(row, "reason", reason);
            ClearChangeFlag();
        }

        public IntegerAttribute IDAttribute { get { return id; } }
        /// <summary>
        /// These return the same objects as StartDateAttribute and EndDateAttribute, so writing
        /// through either pair changes the same dates.
        /// </summary>
        public DateAttribute SuspensionStartAttribute { get { return startDate; } }
        public DateAttribute SuspensionEndAttribute { get { return endDate; } }
        public StringAttribute ReasonAttribute { get { return reason; } }
    }

    /// <summary>
    /// An agreement for services of someone not employed on a contract (supply, agency, ...).
    /// </summary>
    public class ServiceAgreement : EmployeeRecord
    {
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.Personnel;

        /// <summary>
        /// An agreement's own key. Its child roles and notes are matched against this value on
        /// loading.
        /// </summary>
        private IntegerAttribute id = new IntegerAttribute(DOMAIN);
        private IntegerAttribute personId = new IntegerAttribute(DOMAIN);
        private DateAttribute serviceStartDate = new DateAttribute(DOMAIN);
        private DateAttribute serviceEndDate = new DateAttribute(DOMAIN);
        private DateAttribute offeredDate = new DateAttribute(DOMAIN);
        private DateAttribute acceptedDate = new DateAttribute(DOMAIN);
        private EntityAttribute qtsStatusId = EmployeeUtilities.LookupAttribute("QTSStatus", DOMAIN);
        private EntityAttribute swrPostId = EmployeeUtilities.LookupAttribute("SWRPost", DOMAIN);
        private EntityAttribute reasonId = EmployeeUtilities.LookupAttribute("ServiceAgreementReason", DOMAIN);
        private StringAttribute sourceName = new StringAttribute(0, 100, DOMAIN);
        private EntityAttribute sourcedById = EmployeeUtilities.LookupAttribute("SourcedBy", DOMAIN);
        private EntityAttribute serviceTypeId = EmployeeUtilities.LookupAttribute("ServiceType", DOMAIN);
        private BoolAttribute dailyRate = new BoolAttribute(DOMAIN);
        private DoubleAttribute agreementHoursWeek = new DoubleAttribute(0, 168, 2, DOMAIN);
        private DoubleAttribute fteHoursWeek = new DoubleAttribute(0, 168, 2, DOMAIN);
        private DoubleAttribute weeksYear = new DoubleAttribute(0, 53, 2, DOMAIN);
        private StringAttribute externalId = new StringAttribute(0, 50, DOMAIN);
        private DoubleAttribute totalPay = new DoubleAttribute(0, double.MaxValue, 2, DOMAIN);
        private DoubleAttribute swcBasePay = new DoubleAttribute(0, double.MaxValue, 2, DOMAIN);
        private DoubleAttribute swcAdditionalPayment = new DoubleAttribute(0, double.MaxValue, 2, DOMAIN);
        private DateAttribute latestPayReviewDate = new DateAttribute(DOMAIN);
        private EmployeeRecords<ServiceAgreementRole> roles = new EmployeeRecords<ServiceAgreementRole>(DOMAIN);
        private EmployeeRecords<Notepad> notepads = new EmployeeRecords<Notepad>(DOMAIN);

        /// <summary>
        /// No attribute is marked Required. The new GUID is 36 characters, within externalId's
        /// limit of 50, and serves as the agreement's external ID until a row supplies one.
        /// </summary>
        public ServiceAgreement()
        {
            externalId.Value = Guid.NewGuid().ToString();
        }

        /// <summary>An agreement from its row; its roles and notes are in the two tables after it.</summary>
        public ServiceAgreement(DataRow row, DataTableCollection tables, int agreementsTable) : this()
        {
            // The constructor chains to this(), so a GUID is generated first. If the row has an
            // external_id column, the stored value replaces it.
            SqlBinding.BindAttribute(row, "service_agreement_id", id);
            SqlBinding.BindAttribute(row, "person_id", personId);
            SqlBinding.BindAttribute(row, "service_start_date", serviceStartDate);
            SqlBinding.BindAttribute(row, "service_end_date", serviceEndDate);
            SqlBinding.BindAttribute(row, "service_offered_date", offeredDate);
            SqlBinding.BindAttribute(row, "service_accepted_date", acceptedDate);
            SqlBinding.BindAttribute(row, "qts_status_id", qtsStatusId);
            SqlBinding.BindAttribute(row, "swr_post_id", swrPostId);
            SqlBinding.BindAttribute(row, "reason_id", reasonId);
            SqlBinding.BindAttribute(row, "source_name", sourceName);
            SqlBinding.BindAttribute(row, "sourced_by_id", sourcedById);
            SqlBinding.BindAttribute(row, "service_type_id", serviceTypeId);
            SqlBinding.BindAttribute(row, "daily_rate", dailyRate);
            SqlBinding.BindAttribute(row, "agreement_hours_week", agreementHoursWeek);
            SqlBinding.BindAttribute(row, "fte_hours_week", fteHoursWeek);
            SqlBinding.BindAttribute(row, "weeks_year", weeksYear);
            SqlBinding.BindAttribute(row, "external_id", externalId);
            SqlBinding.BindAttribute(row, "total_pay", totalPay);
            SqlBinding.BindAttribute(row, "swc_base_pay", swcBasePay);
            SqlBinding.BindAttribute(row, "swc_additional_payment", swcAdditionalPayment);
            SqlBinding.BindAttribute(row, "Latest_PayReview_Date", latestPayReviewDate);
            // Roles are in the table right after the agreements table and are matched on
            // service_agreement_id against the ID just bound. A missing table or column gives no
            // roles.
            foreach (DataRow child in ChildRows.Of(Employee.Table(tables, agreementsTable + 1), "service_agreement_id", id.Value))
            {
                roles.Add(new ServiceAgreementRole(child));
            }
            // Notes are two tables after the agreements table. The new collection from
            // Notepad.Load replaces the field's initial one.
            notepads = Notepad.Load(Employee.Table(tables, agreementsTable + 2), id.Value, DOMAIN);
            // Runs after the roles and notes are attached, so the agreement starts in its cleared
            // state.
            ClearChangeFlag();
        }

        public IntegerAttribute IdAttribute { get { return id; } }
        public IntegerAttribute PersonIdAttribute { get { return personId; } }
        public DateAttribute ServiceStartDateAttribute { get { return serviceStartDate; } }
        public DateAttribute ServiceEndDateAttribute { get { return serviceEndDate; } }
        public DateAttribute OfferedDateAttribute { get { return offeredDate; } }
        public DateAttribute AcceptedDateAttribute { get { return acceptedDate; } }
        public EntityAttribute QTSStatusIdAttribute { get { return qtsStatusId; } }
        public EntityAttribute SWRPostIdAttribute { get { return swrPostId; } }
        public EntityAttribute ReasonIdAttribute { get { return reasonId; } }
        public StringAttribute SourceNameAttribute { get { return sourceName; } }
        public EntityAttribute SourcedByIdAttribute { get { return sourcedById; } }
        public EntityAttribute ServiceTypeIdAttribute { get { return serviceTypeId; } }
        public BoolAttribute DailyRateAttribute { get { return dailyRate; } }
        public DoubleAttribute AgreementHoursWeekAttribute { get { return agreementHoursWeek; } }
        public DoubleAttribute FTEHoursWeekAttribute { get { return fteHoursWeek; } }
        public DoubleAttribute WeeksYearAttribute { get { return weeksYear; } }
        public StringAttribute ExternalIdAttribute { get { return externalId; } }
        public DoubleAttribute TotalPayAttribute { get { return totalPay; } }
        public DoubleAttribute SWCBasePayAttribute { get { return swcBasePay; } }
        public DoubleAttribute SWCAdditionalPaymentAttribute { get { return swcAdditionalPayment; } }
        public DateAttribute LatestPayReviewDateAttribute { get { return latestPayReviewDate; } }
        public EmployeeRecords<ServiceAgreementRole> Roles { get { return roles; } }
        public EmployeeRecords<Notepad> Notepads { get { return notepads; } }
    }

    /// <summary>A role held under a service agreement over a period.</summary>
    public class ServiceAgreementRole : EmployeeRecord
    {
        /// <summary>
        /// Not a ContractRecord. It holds its own set of the same kinds of fields, named for the
        /// agreement instead of the contract.
        /// </summary>
        private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.Personnel);
        private IntegerAttribute serviceAgreementId = new IntegerAttribute(InformationDomainEnum.Personnel);
        /// <summary>
        /// Holds the owning agreement's external ID, from service_agreement_external_id. externalID
        /// below is the role's own.
        /// </summary>
        private StringAttribute serviceAgreementGuid = new StringAttribute(0, 50, InformationDomainEnum.Personnel);
        private EntityAttribute roleId = EmployeeUtilities.LookupAttribute("StaffRole", InformationDomainEnum.Personnel);
        private DateAttribute startDate = new DateAttribute(InformationDomainEnum.Personnel);
        private DateAttribute endDate = new DateAttribute(InformationDomainEnum.Personnel);
        private StringAttribute externalID = new StringAttribute(0, 50, InformationDomainEnum.Personnel);

        /// <summary>
        /// Marks the role Required. The row constructor chains here, so it inherits the flag.
        /// </summary>
        public ServiceAgreementRole()
        {
            roleId.Required = true;
        }

        /// <summary>
        /// Unlike the ContractRecord subclasses, this chains to this(), so the Required flag is set
        /// once, before the columns are bound.
        /// </summary>
        public ServiceAgreementRole(DataRow row) : this()
        {
            SqlBinding.BindAttribute(row, "service_agreement_role_id", id);
            SqlBinding.BindAttribute(row, "service_agreement_id", serviceAgreementId);
            SqlBinding.BindAttribute(row, "service_agreement_external_id", serviceAgreementGuid);
            SqlBinding.BindAttribute(row, "role_id", roleId);
            SqlBinding.BindAttribute(row, "start_date", startDate);
            SqlBinding.BindAttribute(row, "end_date", endDate);
            SqlBinding.BindAttribute(row, "external_id", externalID);
            // Runs after every column is bound, so a loaded role starts cleared.
            ClearChangeFlag();
        }

        public IntegerAttribute IDAttribute { get { return id; } }
        public IntegerAttribute ServiceAgreementIdAttribute { get { return serviceAgreementId; } }
        public StringAttribute ServiceAgreementGuidAttribute { get { return serviceAgreementGuid; } }
        public EntityAttribute RoleIdAttribute { get { return roleId; } }
        public DateAttribute StartDateAttribute { get { return startDate; } }
        public DateAttribute EndDateAttribute { get { return endDate; } }
        public string ExternalID { get { return externalID.Value; } set { externalID.Value = value; } }
    }
}
