/*
 * Holds the entity classes for a service term's records: scales and salary range types with their
 * awards, allowances with their awards, posts, financial subgroups, and the scales open contracts
 * are paid on. Each record class derives from ServiceTermRecord and keeps its values in attribute
 * objects tagged with an InformationDomainEnum value. It offers an empty constructor for a new
 * record and a DataRow constructor that binds columns by name and then calls ClearChangeFlags.
 * Scale and Allowance each own a collection of their awards, and SalaryRangeType adds salary range
 * awards to what it inherits from Scale. ContractScaleDetail reads its row directly with Convert
 * and uses no attributes.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A pay scale of a service term: the range of spine points it covers, and the amounts
    /// awarded for its points from given dates.
    /// </summary>
    public class Scale : ServiceTermRecord, IIDCodeDescriptionEntity
    {
        /// <summary>
        /// Every attribute of a Scale, its awards collection included, carries
        /// SERVICE_TERM_SAVE_SCALE_AWARD. A SalaryRangeType keeps these inherited attributes and
        /// tags only its own range award collection with a different domain.
        /// </summary>
        private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);
        /// <summary>
        /// The code attribute is given 1 and 10, while description and mappedRangeCode are given 0
        /// and a maximum.
        /// </summary>
        private StringAttribute code = new StringAttribute(1, 10, InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);
        private StringAttribute description = new StringAttribute(0, 50, InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);
        private IntegerAttribute minPoint = new IntegerAttribute(0, InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);
        private IntegerAttribute maxPoint = new IntegerAttribute(0, InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);
        private BoolAttribute hidden = new BoolAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);
        /// <summary>
        /// The national pay scale and regional pay spine are held as attributes, and they are
        /// exposed as the attribute objects themselves rather than as ints.
        /// </summary>
        private IntegerAttribute payScale = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);
        private IntegerAttribute regionalPaySpine = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);
        private StringAttribute mappedRangeCode = new StringAttribute(0, 10, InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);
        /// <summary>
        /// The field starts as an empty collection, and neither constructor fills it, so a scale
        /// loaded from a row has no awards until they are added to Awards.
        /// </summary>
        private ServiceTermRecords<Award> awards = new ServiceTermRecords<Award>(InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);

        /// <summary>
        /// For a new scale; every attribute keeps the value its field initializer gave it.
        /// </summary>
        public Scale()
        {
        }

        /// <summary>
        /// The row must carry all nine columns named below. The scale's key comes from scale_id,
        /// the same column an Award binds to link back to its scale.
        /// </summary>
        public Scale(DataRow row)
        {
            SqlBinding.BindAttribute(row, "scale_id", id);
            SqlBinding.BindAttribute(row, "code", code);
            SqlBinding.BindAttribute(row, "description", description);
            SqlBinding.BindAttribute(row, "minimum_point", minPoint);
            SqlBinding.BindAttribute(row, "maximum_point", maxPoint);
            SqlBinding.BindAttribute(row, "hidden", hidden);
            SqlBinding.BindAttribute(row, "pay_scale_scale_id", payScale);
            SqlBinding.BindAttribute(row, "regional_pay_spine_id", regionalPaySpine);
            SqlBinding.BindAttribute(row, "mapped_pay_scale_code", mappedRangeCode);
            // ClearChangeFlags runs after the last bind, so any change state left by binding is
            // cleared before the scale is handed out.
            ClearChangeFlags();
        }

        public int ID
        {
            get { return id.Value; }
            set { id.Value = value; }
        }

        public string Code
        {
            get { return code.Value; }
            set { code.Value = value; }
        }

        public string Description
        {
            get { return description.Value; }
            set { description.Value = value; }
        }

        public int MinPoint
        {
            get { return minPoint.Value; }
            set { minPoint.Value = value; }
        }

        public int MaxPoint
        {
            get { return maxPoint.Value; }
            set { maxPoint.Value = value; }
        }

        public bool Hidden
        {
            get { return hidden.Value; }
            set { hidden.Value = value; }
        }

        /// <summary>The national pay scale the scale follows, if any.</summary>
        public IntegerAttribute PayScaleAttribute { get { return payScale; } }

        public IntegerAttribute RegionalPaySpineAttribute { get { return regionalPaySpine; } }

        /// <summary>The code of the salary range type the scale's amounts must fall within.</summary>
        public string MappedRangeCode
        {
            get { return mappedRangeCode.Value; }
            set { mappedRangeCode.Value = value; }
        }

        /// <summary>
        /// Each call returns the same collection object, so awards added through it belong to this
        /// scale.
        /// </summary>
        public ServiceTermRecords<Award> Awards { get { return awards; } }
    }

    /// <summary>
    /// A salary range type: held and saved as a scale (range_type 1), with salary range awards
    /// giving the lowest and highest amount from given dates.
    /// </summary>
    public class SalaryRangeType : Scale
    {
        /// <summary>
        /// Tagged SERVICE_TERM_SAVE_SALARY_RANGE_AWARD, unlike the inherited awards collection. It
        /// starts empty and no constructor fills it.
        /// </summary>
        private ServiceTermRecords<SalaryRangeAward> salaryRangeAwards = new ServiceTermRecords<SalaryRangeAward>(InformationDomainEnum.SERVICE_TERM_SAVE_SALARY_RANGE_AWARD);

        public SalaryRangeType()
        {
        }

        /// <summary>
        /// base(row) binds the nine scale columns and clears change flags. Range awards are not
        /// read from the row, and the inherited Awards collection also stays empty.
        /// </summary>
        public SalaryRangeType(DataRow row) : base(row)
        {
        }

        public ServiceTermRecords<SalaryRangeAward> SalaryRangeAwards { get { return salaryRangeAwards; } }
    }

    /// <summary>
    /// The scales of a service term.
    /// </summary>
    public class Scales : ServiceTermRecords<Scale>
    {
        /// <summary>
        /// Adds nothing to ServiceTermRecords&lt;Scale&gt; but this constructor, which passes the
        /// information domain through unchanged.
        /// </summary>
        public Scales(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }
    }

    /// <summary>
    /// The amount awarded for a spine point of a scale (or of the single pay spine) from a date.
    /// </summary>
    public class Award : ServiceTermRecord
    {
        private IntegerAttribute awardId = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);
        /// <summary>
        /// Binds the scale_id column as the Scale constructor does for its key. Together with
        /// scaleCode, it ties the award to its scale.
        /// </summary>
        private IntegerAttribute scaleId = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);
        private StringAttribute scaleCode = new StringAttribute(0, 10, InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);
        private DateAttribute awardDate = new DateAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);
        private IntegerAttribute scalePoint = new IntegerAttribute(0, InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);
        /// <summary>
        /// The amount attribute is given 0, double.MaxValue and 2, the same three numbers used for
        /// every amount in this file.
        /// </summary>
        private DoubleAttribute scaleAmount = new DoubleAttribute(0, double.MaxValue, 2, InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);

        public Award()
        {
        }

        /// <summary>
        /// Binds the award's six columns by name and then clears change flags. The award must carry
        /// scale_id and scale_code, since its parent scale is not passed in.
        /// </summary>
        public Award(DataRow row) : this()
        {
            SqlBinding.BindAttribute(row, "award_id", awardId);
            SqlBinding.BindAttribute(row, "scale_id", scaleId);
            SqlBinding.BindAttribute(row, "scale_code", scaleCode);
            SqlBinding.BindAttribute(row, "award_date", awardDate);
            SqlBinding.BindAttribute(row, "scale_point", scalePoint);
            SqlBinding.BindAttribute(row, "scale_amount", scaleAmount);
            ClearChangeFlags();
        }

        public int AwardId
        {
            get { return awardId.Value; }
            set { awardId.Value = value; }
        }

        public int ScaleId
        {
            get { return scaleId.Value; }
            set { scaleId.Value = value; }
        }

        public string ScaleCode
        {
            get { return scaleCode.Value; }
            set { scaleCode.Value = value; }
        }

        public DateTime AwardDate
        {
            get { return awardDate.Value; }
            set { awardDate.Value = value; }
        }

        /// <summary>
        /// Which point a scale accepts is not checked here against the parent scale's MinPoint and
        /// MaxPoint.
        /// </summary>
        public int ScalePoint
        {
            get { return scalePoint.Value; }
            set { scalePoint.Value = value; }
        }

        public double ScaleAmount
        {
            get { return scaleAmount.Value; }
            set { scaleAmount.Value = value; }
        }
    }

    /// <summary>
    /// The lowest and highest amount of a salary range type from a date.
    /// </summary>
    public class SalaryRangeAward : ServiceTermRecord
    {
        /// <summary>
        /// Uses the same id, scale and date columns as Award, but carries two amounts in place of a
        /// point and an amount. All six attributes carry the salary range award domain.
        /// </summary>
        private IntegerAttribute awardId = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_SALARY_RANGE_AWARD);
        private IntegerAttribute scaleId = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_SALARY_RANGE_AWARD);
        private StringAttribute scaleCode = new StringAttribute(0, 10, InformationDomainEnum.SERVICE_TERM_SAVE_SALARY_RANGE_AWARD);
        private DateAttribute awardDate = new DateAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_SALARY_RANGE_AWARD);
        private DoubleAttribute minimumAmount = new DoubleAttribute(0, double.MaxValue, 2, InformationDomainEnum.SERVICE_TERM_SAVE_SALARY_RANGE_AWARD);
        private DoubleAttribute maximumAmount = new DoubleAttribute(0, double.MaxValue, 2, InformationDomainEnum.SERVICE_TERM_SAVE_SALARY_RANGE_AWARD);

        public SalaryRangeAward()
        {
        }

        /// <summary>
        /// Binds the six columns and then clears change flags. The minimum and maximum are bound
        /// separately, and nothing in this class compares them.
        /// </summary>
        public SalaryRangeAward(DataRow row) : this()
        {
            SqlBinding.BindAttribute(row, "award_id", awardId);
            SqlBinding.BindAttribute(row, "scale_id", scaleId);
            SqlBinding.BindAttribute(row, "scale_code", scaleCode);
            SqlBinding.BindAttribute(row, "award_date", awardDate);
            SqlBinding.BindAttribute(row, "minimum_amount", minimumAmount);
            SqlBinding.BindAttribute(row, "maximum_amount", maximumAmount);
            ClearChangeFlags();
        }

        public int AwardId
        {
            get { return awardId.Value; }
            set { awardId.Value = value; }
        }

        public int ScaleId
        {
            get { return scaleId.Value; }
            set { scaleId.Value = value; }
        }

        public string ScaleCode
        {
            get { return scaleCode.Value; }
            set { scaleCode.Value = value; }
        }

        public DateTime AwardDate
        {
            get { return awardDate.Value; }
            set { awardDate.Value = value; }
        }

        public double MinimumAmount
        {
            get { return minimumAmount.Value; }
            set { minimumAmount.Value = value; }
        }

        public double MaximumAmount
        {
            get { return maximumAmount.Value; }
            set { maximumAmount.Value = value; }
        }
    }

    /// <summary>
    /// An allowance a contract under the service term may carry, with the amounts awarded for it
    /// from given dates.
    /// </summary>
    public class Allowance : ServiceTermRecord, IIDCodeDescriptionEntity
    {
        private IntegerAttribute allowanceId = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_ALLOWANCE_AWARD);
        private StringAttribute code = new StringAttribute(1, 10, InformationDomainEnum.SERVICE_TERM_SAVE_ALLOWANCE_AWARD);
        private StringAttribute description = new StringAttribute(0, 50, InformationDomainEnum.SERVICE_TERM_SAVE_ALLOWANCE_AWARD);
        private BoolAttribute hidden = new BoolAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_ALLOWANCE_AWARD);
        /// <summary>
        /// The category of additional payment and the payroll allowance are held as attributes and
        /// exposed as the attribute objects themselves.
        /// </summary>
        private IntegerAttribute categoryOfAdditionalPayment = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_ALLOWANCE_AWARD);
        private IntegerAttribute payrollAllowance = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_ALLOWANCE_AWARD);
        private ServiceTermRecords<AllowanceAward> allowanceAwards = new ServiceTermRecords<AllowanceAward>(InformationDomainEnum.SERVICE_TERM_SAVE_ALLOWANCE_AWARD);

        public Allowance()
        {
        }

        /// <summary>
        /// Binds the allowance's own columns only. The allowanceAwards collection stays empty, as
        /// it is for a Scale loaded from a row.
        /// </summary>
        public Allowance(DataRow row)
        {
            SqlBinding.BindAttribute(row, "allowance_id", allowanceId);
            SqlBinding.BindAttribute(row, "code", code);
            SqlBinding.BindAttribute(row, "description", description);
            SqlBinding.BindAttribute(row, "hidden", hidden);
            SqlBinding.BindAttribute(row, "category_of_additional_payment_id", categoryOfAdditionalPayment);
            SqlBinding.BindAttribute(row, "payroll_allowance_id", payrollAllowance);
            ClearChangeFlags();
        }

        public int AllowanceId
        {
            get { return allowanceId.Value; }
            set { allowanceId.Value = value; }
        }

        /// <summary>
        /// Implemented explicitly, so ID is reachable only through an IIDCodeDescriptionEntity
        /// reference, where it returns AllowanceId. Allowance itself has no public ID.
        /// </summary>
        int IIDCodeDescriptionEntity.ID
        {
            get { return AllowanceId; }
        }

        public string Code
        {
            get { return code.Value; }
            set { code.Value = value; }
        }

        public string Description
        {
            get { return description.Value; }
            set { description.Value = value; }
        }

        public bool Hidden
        {
            get { return hidden.Value; }
            set { hidden.Value = value; }
        }

        public IntegerAttribute CategoryOfAdditionalPaymentAttribute { get { return categoryOfAdditionalPayment; } }

        public IntegerAttribute PayrollAllowanceAttribute { get { return payrollAllowance; } }

        public ServiceTermRecords<AllowanceAward> AllowanceAwards { get { return allowanceAwards; } }
    }

    /// <summary>
    /// The amount of an allowance from a date.
    /// </summary>
    public class AllowanceAward : ServiceTermRecord
    {
        private IntegerAttribute allowanceAwardId = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_ALLOWANCE_AWARD);
        private IntegerAttribute allowanceId = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_ALLOWANCE_AWARD);
        /// <summary>
        /// The award carries the allowance's code as well as its id, both bound from the award's
        /// own row.
        /// </summary>
        private StringAttribute allowanceCode = new StringAttribute(0, 10, InformationDomainEnum.SERVICE_TERM_SAVE_ALLOWANCE_AWARD);
        private DateAttribute awardDate = new DateAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_ALLOWANCE_AWARD);
        private DoubleAttribute amount = new DoubleAttribute(0, double.MaxValue, 2, InformationDomainEnum.SERVICE_TERM_SAVE_ALLOWANCE_AWARD);

        public AllowanceAward()
        {
        }

        /// <summary>
        /// Binds five columns and then clears change flags. The amount comes from the amount
        /// column, and the date from award_date, as for scale awards.
        /// </summary>
        public AllowanceAward(DataRow row) : this()
        {
            SqlBinding.BindAttribute(row, "allowance_award_id", allowanceAwardId);
            SqlBinding.BindAttribute(row, "allowance_id", allowanceId);
            SqlBinding.BindAttribute(row, "allowance_code", allowanceCode);
            SqlBinding.BindAttribute(row, "award_date", awardDate);
            SqlBinding.BindAttribute(row, "amount", amount);
            ClearChangeFlags();
        }

        public int AllowanceAwardId
        {
            get { return allowanceAwardId.Value; }
            set { allowanceAwardId.Value = value; }
        }

        public int AllowanceId
        {
            get { return allowanceId.Value; }
            set { allowanceId.Value = value; }
        }

        public string AllowanceCode
        {
            get { return allowanceCode.Value; }
            set { allowanceCode.Value = value; }
        }

        public DateTime AwardDate
        {
            get { return awardDate.Value; }
            set { awardDate.Value = value; }
        }

        public double Amount
        {
            get { return amount.Value; }
            set { amount.Value = value; }
        }
    }

    /// <summary>
    /// A post a contract under the service term may be for.
    /// </summary>
    public class Post : ServiceTermRecord, IIDCodeDescriptionEntity
    {
        /// <summary>
        /// Post and FinancialSubgroup attributes carry SERVICE_TERM_SAVE_HISTORY, the same domain
        /// as ServiceTermSummary.
        /// </summary>
        private IntegerAttribute postId = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        /// <summary>
        /// The reference is given 1 and 20, where the code attributes elsewhere in this file are
        /// given 1 and 10.
        /// </summary>
        private StringAttribute postReference = new StringAttribute(1, 20, InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private StringAttribute description = new StringAttribute(0, 50, InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private IntegerAttribute categoryId = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private IntegerAttribute swrPost = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private IntegerAttribute payrollPost = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        /// <summary>
        /// A plain int, not an attribute. The row constructor does not bind it, so it stays 0 after
        /// loading until set.
        /// </summary>
        private int categoryIDXML;

        public Post()
        {
        }

        /// <summary>
        /// Binds six columns by name and then clears change flags. CategoryIDXML is not among them.
        /// </summary>
        public Post(DataRow row)
        {
            SqlBinding.BindAttribute(row, "post_id", postId);
            SqlBinding.BindAttribute(row, "reference", postReference);
            SqlBinding.BindAttribute(row, "description", description);
            SqlBinding.BindAttribute(row, "post_category_id", categoryId);
            SqlBinding.BindAttribute(row, "swr_post_id", swrPost);
            SqlBinding.BindAttribute(row, "payroll_post_id", payrollPost);
            ClearChangeFlags();
        }

        public int PostId
        {
            get { return postId.Value; }
            set { postId.Value = value; }
        }

        int IIDCodeDescriptionEntity.ID
        {
            get { return PostId; }
        }

        /// <summary>
        /// Both interface members are explicit. Through IIDCodeDescriptionEntity, ID returns PostId
        /// and Code returns PostReference, so lists of choices show a post by its reference.
        /// </summary>
        string IIDCodeDescriptionEntity.Code
        {
            get { return PostReference; }
        }

        public string PostReference
        {
            get { return postReference.Value; }
            set { postReference.Value = value; }
        }

        public string Description
        {
            get { return description.Value; }
            set { description.Value = value; }
        }

        /// <summary>
        /// CategoryIdAttribute and CategoryId work on the same attribute object, so a value set
        /// through either one is seen by the other.
        /// </summary>
        public IntegerAttribute CategoryIdAttribute { get { return categoryId; } }

        public int CategoryId
        {
            get { return categoryId.Value; }
            set { categoryId.Value = value; }
        }

        /// <summary>The post category's ID as an import gave it, sent while CategoryId is not set.</summary>
        public int CategoryIDXML
        {
            get { return categoryIDXML; }
            set { categoryIDXML = value; }
        }

        public IntegerAttribute SWRPostAttribute { get { return swrPost; } }

        public IntegerAttribute PayrollPostAttribute { get { return payrollPost; } }
    }

    /// <summary>
    /// A financial subgroup contracts under the service term are costed to.
    /// </summary>
    public class FinancialSubgroup : ServiceTermRecord, IIDCodeDescriptionEntity
    {
        private IntegerAttribute financialSubgroupId = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private StringAttribute code = new StringAttribute(1, 10, InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private StringAttribute description = new StringAttribute(0, 50, InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);

        public FinancialSubgroup()
        {
        }

        public FinancialSubgroup(DataRow row)
        {
            SqlBinding.BindAttribute(row, "financial_subgroup_id", financialSubgroupId);
            SqlBinding.BindAttribute(row, "code", code);
            SqlBinding.BindAttribute(row, "description", description);
            ClearChangeFlags();
        }

        public int FinancialSubgroupId
        {
            get { return financialSubgroupId.Value; }
            set { financialSubgroupId.Value = value; }
        }

        /// <summary>
        /// A read-only copy of FinancialSubgroupId for IIDCodeDescriptionEntity. Setting the id
        /// goes through FinancialSubgroupId.
        /// </summary>
        public int ID
        {
            get { return FinancialSubgroupId; }
        }

        public string Code
        {
            get { return code.Value; }
            set { code.Value = value; }
        }

        public string Description
        {
            get { return description.Value; }
            set { description.Value = value; }
        }
    }

    /// <summary>
    /// The scale an open contract is paid on, with the lowest and highest amount it pays.
    /// </summary>
    public class ContractScaleDetail
    {
        /// <summary>
        /// All three values are fixed once the constructor has read the row.
        /// </summary>
        private readonly int scaleId;
        private readonly double minScaleAmount;
        private readonly double maxScaleAmount;

        public ContractScaleDetail(DataRow row)
        {
            // Convert.ToInt32 throws InvalidCastException when scale_id is DBNull, so every row
            // must carry a scale id.
            scaleId = Convert.ToInt32(row["scale_id"]);
            // A null amount becomes 0, which cannot be told apart from a stored zero. For example,
            // a row with scale_id 7, a null minimum and a maximum of 25000.5 gives 7, 0 and
            // 25000.5.
            minScaleAmount = row["min_scale_amount"] is DBNull ? 0 : Convert.ToDouble(row["min_scale_amount"]);
            maxScaleAmount = row["max_scale_amount"] is DBNull ? 0 : Convert.ToDouble(row["max_scale_amount"]);
        }

        public int ScaleId { get { return scaleId; } }
        public double MinScaleAmount { get { return minScaleAmount; } }
        public double MaxScaleAmount { get { return maxScaleAmount; } }
    }

    /// <summary>
    /// The scales open contracts under a service term are paid on.
    /// </summary>
    public class ContractScaleDetails : List<ContractScaleDetail>
    {
        public ContractScaleDetails()
        {
        }

        /// <summary>
        /// Adds one detail per row, in row order. An empty collection gives an empty list, and a
        /// row with a null scale_id stops the loop with the exception from ContractScaleDetail.
        /// </summary>
        public ContractScaleDetails(DataRowCollection rows)
        {
            foreach (DataRow row in rows)
            {
                Add(new ContractScaleDetail(row));
            }
        }
    }
}
