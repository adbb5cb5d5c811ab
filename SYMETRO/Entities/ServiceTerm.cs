using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Where a service term, or one of its records, stands against the database. The service
    /// term editor names the states in capitals; the superannuation editor uses the other names
    /// for the same states, plus Deleted for a record added and removed again before any save
    /// (it is never sent), where Removed is a saved record to delete.
    /// </summary>
    public enum ServiceTermStateEnum
    {
        UNCHANGED,
        NEW,
        MODIFIED,
        DELETED,
        Deleted,
        Unchanged = UNCHANGED,
        Created = NEW,
        Modified = MODIFIED,
        Removed = DELETED
    }

    /// <summary>
    /// Helpers for the service term records.
    /// </summary>
    public static class ServiceTermUtilities
    {
        /// <summary>
        /// The status the save procedures read: I (insert), U (update), D (delete), or empty for a
        /// record with nothing to save.
        /// </summary>
        public static string ConvertStateToString(ServiceTermStateEnum state)
        {
            switch (state)
            {
                case ServiceTermStateEnum.NEW:
                    return "I";
                case ServiceTermStateEnum.MODIFIED:
                    return "U";
                case ServiceTermStateEnum.DELETED:
                    return "D";
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// A record held by a service term (post, scale, award, allowance, ...). A record is NEW
    /// until it is loaded or saved; a loaded record turns MODIFIED when one of its own values
    /// changes. DELETED is set by the editor.
    /// </summary>
    public abstract class ServiceTermRecord
    {
        private ServiceTermStateEnum state = ServiceTermStateEnum.NEW;

        /// <summary>
        /// The record's own state: changes to the records it holds (a scale's awards) are saved
        /// with those records and leave it UNCHANGED.
        /// </summary>
        public virtual ServiceTermStateEnum State
        {
            get
            {
                if (state == ServiceTermStateEnum.UNCHANGED)
                {
                    foreach (AbstractAttribute attribute in AbstractAttribute.AttributesOf(this))
                    {
                        if (!(attribute is ListAttribute) && attribute.Changed())
                        {
                            return ServiceTermStateEnum.MODIFIED;
                        }
                    }
                }
                return state;
            }
            set { state = value; }
        }

        /// <summary>True when the record, or a record it holds, has something to save.</summary>
        public bool Changed()
        {
            return State != ServiceTermStateEnum.UNCHANGED || AbstractAttribute.Changed(this);
        }

        /// <summary>The values held become the unchanged ones, here and in the records held.</summary>
        public virtual void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
            state = ServiceTermStateEnum.UNCHANGED;
        }

        public virtual bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }
    }

    /// <summary>
    /// The records of one kind a service term holds. It has changed when a record was added or
    /// taken out, or when any record is not unchanged.
    /// </summary>
    public class ServiceTermRecords<T> : ListAttribute, IEnumerable<T> where T : ServiceTermRecord
    {
        public ServiceTermRecords(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }

        public int Add(T record)
        {
            return Value.Add(record);
        }

        public int Count
        {
            get { return Value.Count; }
        }

        protected override bool isChanged()
        {
            if (base.isChanged())
            {
                return true;
            }
            foreach (T record in Value)
            {
                if (record.Changed())
                {
                    return true;
                }
            }
            return false;
        }

        public override void ClearChangeFlag()
        {
            foreach (T record in Value)
            {
                record.ClearChangeFlags();
            }
            base.ClearChangeFlag();
        }

        /// <summary>Records being deleted are not checked.</summary>
        public override bool Valid()
        {
            bool valid = base.Valid();
            foreach (T record in Value)
            {
                if (record.State != ServiceTermStateEnum.DELETED && record.State != ServiceTermStateEnum.Deleted)
                {
                    valid &= record.Valid();
                }
            }
            return valid;
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (T record in Value)
            {
                yield return record;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Value.GetEnumerator();
        }
    }

    /// <summary>
    /// The terms of service a contract is made under: the pay spine (points and interval), the
    /// working pattern, and the posts, scales (with their awards), salary ranges, allowances,
    /// superannuation schemes and financial subgroups offered under it.
    /// </summary>
    public class ServiceTerm
    {
        // The tables per_pix_EditServiceTerm_LoadServiceTerm (and the update) return.
        private const int TABLE_SERVICE_TERM = 0;
        private const int TABLE_POSTS = 1;
        private const int TABLE_SCALES = 2;
        private const int TABLE_SCALE_AWARDS = 3;
        private const int TABLE_SINGLE_SPINE_AWARDS = 4;
        private const int TABLE_ALLOWANCES = 5;
        private const int TABLE_ALLOWANCE_AWARDS = 6;
        private const int TABLE_SUPERANNUATION_SCHEMAS = 7;
        private const int TABLE_FINANCIAL_SUBGROUPS = 8;
        private const int TABLE_SALARY_RANGE_AWARDS = 9;

        private ServiceTermStateEnum state;
        private ValidationErrors validationErrors = new ValidationErrors();
        private int incrementMonthIDXML = -1;

        private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private StringAttribute code = new StringAttribute(1, 10, InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private StringAttribute description = new StringAttribute(1, 50, InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private BoolAttribute spinalProgression = new BoolAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private EntityAttribute incrementMonth = new EntityAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY, new AbstractCollectionReference(ServiceTermCache.GetMonths));
        private BoolAttribute singlePaySpine = new BoolAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private IntegerAttribute minPoint = new IntegerAttribute(0, InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private IntegerAttribute maxPoint = new IntegerAttribute(0, InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private IntegerAttribute interval = new IntegerAttribute(0, InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private BoolAttribute salaried = new BoolAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private DoubleAttribute hoursWorkedPerWeek = new DoubleAttribute(0, 168, 2, InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private BoolAttribute termTimeOnlyPossible = new BoolAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private DoubleAttribute maxWeeksWorkedPerYear = new DoubleAttribute(0, 53, 2, InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private BoolAttribute isTeacher = new BoolAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private BoolAttribute isHidden = new BoolAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private BoolAttribute monthlyReconcilation = new BoolAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private IntegerAttribute january = newMonthPattern();
        private IntegerAttribute february = newMonthPattern();
        private IntegerAttribute march = newMonthPattern();
        private IntegerAttribute april = newMonthPattern();
        private IntegerAttribute may = newMonthPattern();
        private IntegerAttribute june = newMonthPattern();
        private IntegerAttribute july = newMonthPattern();
        private IntegerAttribute august = newMonthPattern();
        private IntegerAttribute september = newMonthPattern();
        private IntegerAttribute october = newMonthPattern();
        private IntegerAttribute november = newMonthPattern();
        private IntegerAttribute december = newMonthPattern();
        private BoolAttribute imported = new BoolAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private BoolAttribute awardBySalaryRange = new BoolAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private DateAttribute salaryRangeEffectiveDate = new DateAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private ObjectAttribute timestamp = new ObjectAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);

        private ServiceTermRecords<Post> posts = new ServiceTermRecords<Post>(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private Scales scales = new Scales(InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);
        private ServiceTermRecords<Award> singleSpineAwards = new ServiceTermRecords<Award>(InformationDomainEnum.SERVICE_TERM_SAVE_SINGLE_SPINE_AWARD);
        private ServiceTermRecords<Allowance> allowances = new ServiceTermRecords<Allowance>(InformationDomainEnum.SERVICE_TERM_SAVE_ALLOWANCE_AWARD);
        private SuperannuationSchemas superannuationSchemas = new SuperannuationSchemas(InformationDomainEnum.Perserviceterm);
        private ServiceTermRecords<FinancialSubgroup> financialSubgroups = new ServiceTermRecords<FinancialSubgroup>(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private ServiceTermRecords<SalaryRangeType> salaryRangeTypes = new ServiceTermRecords<SalaryRangeType>(InformationDomainEnum.SERVICE_TERM_SAVE_SALARY_RANGE_TYPE);

        private static IntegerAttribute newMonthPattern()
        {
            return new IntegerAttribute(0, InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        }

        /// <summary>
        /// An empty term; in insert mode it is a new term the next save inserts.
        /// </summary>
        public ServiceTerm(bool insertMode)
        {
            state = insertMode ? ServiceTermStateEnum.NEW : ServiceTermStateEnum.UNCHANGED;
        }

        /// <summary>
        /// A term as the load (or update) procedure returns it: the term in the first table and its
        /// records in the tables after it.
        /// </summary>
        public ServiceTerm(DataTableCollection tables) : this(false)
        {
            DataRow row = tables[TABLE_SERVICE_TERM].Rows[0];
            SqlBinding.BindAttribute(row, "service_term_id", id);
            SqlBinding.BindAttribute(row, "code", code);
            SqlBinding.BindAttribute(row, "description", description);
            SqlBinding.BindAttribute(row, "spinal_progression", spinalProgression);
            SqlBinding.BindAttribute(row, "increment_month", incrementMonth);
            SqlBinding.BindAttribute(row, "single_pay_spine", singlePaySpine);
            SqlBinding.BindAttribute(row, "minimum_point", minPoint);
            SqlBinding.BindAttribute(row, "maximum_point", maxPoint);
            SqlBinding.BindAttribute(row, "interval", interval);
            SqlBinding.BindAttribute(row, "salaried", salaried);
            SqlBinding.BindAttribute(row, "hours_worked_per_week", hoursWorkedPerWeek);
            SqlBinding.BindAttribute(row, "term_time_only", termTimeOnlyPossible);
            SqlBinding.BindAttribute(row, "maximum_weeks_worked_year", maxWeeksWorkedPerYear);
            SqlBinding.BindAttribute(row, "teacher", isTeacher);
            SqlBinding.BindAttribute(row, "hidden", isHidden);
            SqlBinding.BindAttribute(row, "monthly_reconciliation", monthlyReconcilation);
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
            SqlBinding.BindAttribute(row, "imported", imported);
            SqlBinding.BindAttribute(row, "by_salary_range", awardBySalaryRange);
            SqlBinding.BindAttribute(row, "salary_range_effective_date", salaryRangeEffectiveDate);
            SqlBinding.BindAttribute(row, "rowversion", timestamp);

            foreach (DataRow postRow in rows(tables, TABLE_POSTS))
            {
                posts.Add(new Post(postRow));
            }
            // Scales and salary range types come in one table; range_type tells them apart.
            foreach (DataRow scaleRow in rows(tables, TABLE_SCALES))
            {
                if (scaleRow.Table.Columns.Contains("range_type") && SqlBinding.ToBool(scaleRow["range_type"]))
                {
                    SalaryRangeType rangeType = new SalaryRangeType(scaleRow);
                    foreach (DataRow awardRow in rows(tables, TABLE_SALARY_RANGE_AWARDS))
                    {
                        if (Convert.ToInt32(awardRow["scale_id"], CultureInfo.InvariantCulture) == rangeType.ID)
                        {
                            rangeType.SalaryRangeAwards.Add(new SalaryRangeAward(awardRow));
                        }
                    }
                    salaryRangeTypes.Add(rangeType);
                }
                else
                {
                    Scale scale = new Scale(scaleRow);
                    foreach (DataRow awardRow in rows(tables, TABLE_SCALE_AWARDS))
                    {
                        if (Convert.ToInt32(awardRow["scale_id"], CultureInfo.InvariantCulture) == scale.ID)
                        {
                            scale.Awards.Add(new Award(awardRow));
                        }
                    }
                    scales.Add(scale);
                }
            }
            foreach (DataRow awardRow in rows(tables, TABLE_SINGLE_SPINE_AWARDS))
            {
                singleSpineAwards.Add(new Award(awardRow));
            }
            foreach (DataRow allowanceRow in rows(tables, TABLE_ALLOWANCES))
            {
                Allowance allowance = new Allowance(allowanceRow);
                foreach (DataRow awardRow in rows(tables, TABLE_ALLOWANCE_AWARDS))
                {
                    if (Convert.ToInt32(awardRow["allowance_id"], CultureInfo.InvariantCulture) == allowance.AllowanceId)
                    {
                        allowance.AllowanceAwards.Add(new AllowanceAward(awardRow));
                    }
                }
                allowances.Add(allowance);
            }
            foreach (DataRow schemaRow in rows(tables, TABLE_SUPERANNUATION_SCHEMAS))
            {
                superannuationSchemas.Add(new SuperannuationSchema(schemaRow, null));
            }
            foreach (DataRow groupRow in rows(tables, TABLE_FINANCIAL_SUBGROUPS))
            {
                financialSubgroups.Add(new FinancialSubgroup(groupRow));
            }
        }

        private static IEnumerable<DataRow> rows(DataTableCollection tables, int table)
        {
            if (tables.Count > table)
            {
                foreach (DataRow row in tables[table].Rows)
                {
                    yield return row;
                }
            }
        }

        #region Attributes

        public IntegerAttribute IdAttribute { get { return id; } }
        public StringAttribute CodeAttribute { get { return code; } }
        public StringAttribute DescriptionAttribute { get { return description; } }
        public BoolAttribute SpinalProgressionAttribute { get { return spinalProgression; } }
        public EntityAttribute IncrementMonthAttribute { get { return incrementMonth; } }
        public BoolAttribute SinglePaySpineAttribute { get { return singlePaySpine; } }
        public IntegerAttribute MinPointAttribute { get { return minPoint; } }
        public IntegerAttribute MaxPointAttribute { get { return maxPoint; } }
        public IntegerAttribute IntervalAttribute { get { return interval; } }
        public BoolAttribute SalariedAttribute { get { return salaried; } }
        public DoubleAttribute HoursWorkedPerWeekAttribute { get { return hoursWorkedPerWeek; } }
        public BoolAttribute TermTimeOnlyPossibleAttribute { get { return termTimeOnlyPossible; } }
        public DoubleAttribute MaxWeeksWorkedPerYearAttribute { get { return maxWeeksWorkedPerYear; } }
        public BoolAttribute IsTeacherAttribute { get { return isTeacher; } }
        public BoolAttribute IsHiddenAttribute { get { return isHidden; } }
        public BoolAttribute MonthlyReconcilationAttribute { get { return monthlyReconcilation; } }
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
        public BoolAttribute ImportedAttribute { get { return imported; } }
        public BoolAttribute AwardBySalaryRangeAttribute { get { return awardBySalaryRange; } }
        public DateAttribute SalaryRangeEffectiveDateAttribute { get { return salaryRangeEffectiveDate; } }
        /// <summary>The row version the update procedure checks against the stored term.</summary>
        public ObjectAttribute TimestampAttribute { get { return timestamp; } }

        #endregion

        #region Values and records

        public bool AwardBySalaryRange
        {
            get { return awardBySalaryRange.Value; }
            set { awardBySalaryRange.Value = value; }
        }

        public DateTime SalaryRangeEffectiveDate
        {
            get { return salaryRangeEffectiveDate.Value; }
            set { salaryRangeEffectiveDate.Value = value; }
        }

        /// <summary>
        /// The increment month's ID as an import gave it, or -1: an import may name a month whose
        /// code is ambiguous, so the ID it gives is sent in place of the attribute's.
        /// </summary>
        public int IncrementMonthIDXML
        {
            get { return incrementMonthIDXML; }
            set { incrementMonthIDXML = value; }
        }

        public ServiceTermRecords<Post> Posts { get { return posts; } }
        public Scales Scales { get { return scales; } }
        public ServiceTermRecords<Award> SingleSpineAwards { get { return singleSpineAwards; } }
        public ServiceTermRecords<Allowance> Allowances { get { return allowances; } }
        public SuperannuationSchemas SuperannuationSchemas { get { return superannuationSchemas; } }
        public ServiceTermRecords<FinancialSubgroup> FinancialSubgroups { get { return financialSubgroups; } }
        public ServiceTermRecords<SalaryRangeType> SalaryRangeTypes { get { return salaryRangeTypes; } }

        public ValidationErrors ValidationErrors { get { return validationErrors; } }

        #endregion

        #region State

        /// <summary>
        /// NEW for a term not yet saved; a saved term is MODIFIED once it or any of its records
        /// changed, else UNCHANGED.
        /// </summary>
        public ServiceTermStateEnum State
        {
            get
            {
                if (state == ServiceTermStateEnum.UNCHANGED && Changed())
                {
                    return ServiceTermStateEnum.MODIFIED;
                }
                return state;
            }
        }

        public string StateToString()
        {
            return ServiceTermUtilities.ConvertStateToString(State);
        }

        /// <summary>True when an attribute of the term or any of its records changed.</summary>
        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        /// <summary>The loaded values become the unchanged ones, in the term and all its records.</summary>
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
            if (state != ServiceTermStateEnum.NEW)
            {
                state = ServiceTermStateEnum.UNCHANGED;
            }
        }

        /// <summary>
        /// Checks the term and its records; the errors found are listed in ValidationErrors.
        /// </summary>
        public bool Valid()
        {
            validationErrors = new ValidationErrors();
            return AbstractAttribute.Valid(this, validationErrors);
        }

        #endregion
    }
}
