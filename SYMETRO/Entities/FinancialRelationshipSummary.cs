/*
 * Summarises one payer-to-chargeable-person link: payer and pupil details, split percentages for
 * fees and extras, reporting groups, and the charges that belong to the link. Populate fills the
 * scalar attributes from a DataRow but leaves the charges alone. AssignCharges later picks this
 * link's charges out of a larger collection by matching their relationship id to this summary's
 * ID. ExistsCharge, NewSumOfChargeCode and the two recalculation methods then work over those
 * charges. Assign copies another summary's values into this one and gives it a fresh charge
 * collection.
 */
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities;

/// <summary>
/// Summary description for FinancialRelationshipSummary.
/// </summary>
public class FinancialRelationshipSummary : ExtendedAbstractEntity, IIDEntity
{
    #region Private Attributes

    private IntegerAttribute payerPayforLinkID = new IntegerAttribute();
    private IntegerAttribute billpayerId = new IntegerAttribute();
    private StringAttribute payerName = new StringAttribute(1, 300);
    private StringAttribute payerRef = new StringAttribute(1, 20);
    private IntegerAttribute chargeablePersonId = new IntegerAttribute();

    private StringAttribute chargeablePersonName = new StringAttribute(
        1, 150);

    private StringAttribute pupilRef = new StringAttribute(1, 20);
    private BoolAttribute active = new BoolAttribute();

    private DoubleAttribute percentageFees = new DoubleAttribute(
        0,
        100,
        2);

    private DoubleAttribute percentageExtra = new DoubleAttribute(
        0,
        100,
        2);

    private IntegerAttribute financialRelationId = new IntegerAttribute();
    /// <summary>
    /// Starts empty; AssignCharges and Assign replace it rather than add to it.
    /// </summary>
    private ChargeSummarys chargeSummarys = new ChargeSummarys();

    #endregion Private Attributes

    #region Public Properties

    public ChargeSummarys ChargeSummarys
    {
        get { return this.chargeSummarys; }
    }

    public int BillPayerId
    {
        get { return this.billpayerId.Value; }
    }

    public string PayerName
    {
        get { return this.payerName.Value; }
    }

    public string PayerRef
    {
        get { return this.payerRef.Value; }
    }

    public int ChargeablePersonId
    {
        get { return this.chargeablePersonId.Value; }
        set { this.chargeablePersonId.Value = value; }
    }

    public string ChargeablePersonName
    {
        get { return this.chargeablePersonName.Value; }
        set { this.chargeablePersonName.Value = value; }
    }

    public string PupilRef
    {
        get { return this.pupilRef.Value; }
        set { this.pupilRef.Value = value; }
    }

    public int FinancialRelationId
    {
        get { return this.financialRelationId.Value; }
        set { this.financialRelationId.Value = value; }
    }

    public bool Active
    {
        get { return this.active.Value; }
    }

    public double PercentageFees
    {
        get { return this.percentageFees.Value; }
        set { this.percentageFees.Value = value; }
    }

    public double PercentageExtra
    {
        get { return this.percentageExtra.Value; }
        set { this.percentageExtra.Value = value; }
    }

    protected StringAttribute regGroup = new StringAttribute(0, 10);
    protected StringAttribute yearGroup = new StringAttribute(0, 10);
    protected StringAttribute house = new StringAttribute(0, 10);

    public string RegGroup
    {
        get { return this.regGroup.Value; }
        set { this.regGroup.Value = value; }
    }

    public string YearGroup
    {
        get { return this.yearGroup.Value; }
        set { this.yearGroup.Value = value; }
    }

    public string House
    {
        get { return this.house.Value; }
        set { this.house.Value = value; }
    }

    #endregion Public Properties

    #region Attribute Properties

    public IntegerAttribute PayerPayForLinkIDAttribute
    {
        get { return payerPayforLinkID; }
    }

    public StringAttribute PayerNameAttribute
    {
        get { return payerName; }
    }

    public StringAttribute PayerRefAttribute
    {
        get { return payerRef; }
    }

    public StringAttribute ChargeablePersonNameAttribute
    {
        get { return chargeablePersonName; }
    }

    public StringAttribute PupilRefAttribute
    {
        get { return pupilRef; }
    }

    public BoolAttribute ActiveAttribute
    {
        get { return active; }
    }

    public DoubleAttribute PercentageFeesAttribute
    {
        get { return percentageFees; }
    }

    public DoubleAttribute PercentageExtraAttribute
    {
        get { return percentageExtra; }
    }

    public StringAttribute RegGroupAttribute
    {
        get { return regGroup; }
    }

    public StringAttribute YearGroupAttribute
    {
        get { return yearGroup; }
    }

    public StringAttribute HouseAttribute
    {
        get { return house; }
    }

    #endregion Attribute Properties

    public FinancialRelationshipSummary()
    {
        initialiseAttributes();
    }

    #region Implementation of IInitialisable

    public void initialiseAttributes()
    {
    }
    #endregion Implementation of IInitialisable

    public void Assign(FinancialRelationshipSummary sum)
    {
        // Active, bill payer id and chargeable person id are copied only when the source has a
        // value, so a null on the source leaves this summary's own value in place. The other
        // fields are copied unconditionally.
        if (!sum.ActiveAttribute.IsNull)
        {
            this.ActiveAttribute.Value = sum.ActiveAttribute.Value;
        }

        if (!sum.billpayerId.IsNull)
        {
            // This copies the value only, so each summary keeps its own attribute and an edit to one
            // does not show in the other; the same applies to the name, payer name and relation id
            // below.
            this.billpayerId.Value = sum.billpayerId.Value;
        }

        if (!sum.chargeablePersonId.IsNull)
        {
            this.chargeablePersonId.Value = sum.chargeablePersonId.Value;
        }

        this.chargeablePersonName.Value = sum.chargeablePersonName.Value;
        // A new collection is made before copying, so this summary never shares its charge
        // collection object with the source.
        this.chargeSummarys = new ChargeSummarys();
        this.chargeSummarys.Assign(sum.chargeSummarys);
        this.financialRelationId.Value = sum.financialRelationId.Value;
        this.ID = sum.ID;
        this.payerName.Value = sum.payerName.Value;
        this.PayerPayForLinkIDAttribute.Value = sum.PayerPayForLinkIDAttribute.Value;
        this.PayerRefAttribute.Value = sum.PayerRefAttribute.Value;
        this.PercentageExtraAttribute.Value = sum.PercentageExtraAttribute.Value;
        this.PercentageFeesAttribute.Value = sum.PercentageFeesAttribute.Value;
        this.PupilRefAttribute.Value = sum.PupilRefAttribute.Value;
        this.RegGroupAttribute.Value = sum.RegGroupAttribute.Value;
        this.HouseAttribute.Value = sum.HouseAttribute.Value;
        this.YearGroupAttribute.Value = sum.YearGroupAttribute.Value;
    }

    #region Implementation of IPopulateable

    public FinancialRelationshipSummary(DataRow dataRow)
    {
        this.Populate(dataRow);
    }

    #endregion Implementation of IPopulateable

    #region IIDEntity Members

    public override void Populate(DataRow dataRow)
    {
        // Column names differ from the property names in places: billable_person_id fills the
        // chargeable person id, financial_relation_type_id fills FinancialRelationId and year
        // fills YearGroup. Charges are not read here; AssignCharges supplies them.
        SqlBinding.BindAttribute(dataRow, "payer_payfor_link_id", this.payerPayforLinkID);
        SqlBinding.BindAttribute(dataRow, "bill_payer_id", this.billpayerId);
        SqlBinding.BindAttribute(dataRow, "payer_name", this.payerName);
        SqlBinding.BindAttribute(dataRow, "payer_reference", this.payerRef);
        SqlBinding.BindAttribute(
            dataRow,
            "billable_person_id",
            this.chargeablePersonId);

        SqlBinding.BindAttribute(
            dataRow,
            "chargeable_person_name",
            this.chargeablePersonName);

        SqlBinding.BindAttribute(dataRow, "pupil_ref", this.pupilRef);
        SqlBinding.BindAttribute(dataRow, "split_percentage_fees", this.percentageFees);
        SqlBinding.BindAttribute(
            dataRow,
            "split_percentage_extra",
            this.percentageExtra);

        SqlBinding.BindAttribute(dataRow, "active", this.active);

        SqlBinding.BindAttribute(
            dataRow,
            "financial_relation_type_id",
            this.financialRelationId);

        SqlBinding.BindAttribute(dataRow, "reggroup", this.regGroup);
        SqlBinding.BindAttribute(dataRow, "year", this.yearGroup);
        SqlBinding.BindAttribute(dataRow, "house", this.house);
    }

    public void AssignCharges(ChargeSummarys historicalCharges)
    {
        // Any charges held before are dropped; only the matching ones from historicalCharges are
        // kept.
        chargeSummarys = new ChargeSummarys();

        foreach (ChargeSummary chargeSummary in historicalCharges)
        {
            // A charge belongs here when its FinancialRelationshipId equals this summary's ID. For
            // example, with ID 42, only charges whose relationship id is 42 are added.
            if (chargeSummary.FinancialRelationshipId == payerPayforLinkID.Value)
            {
                chargeSummarys.Add(chargeSummary);
            }
        }
    }

    #endregion

    public bool ExistsCharge(int chargeCodeId, bool interim)
    {
        foreach (ChargeSummary charge in this.chargeSummarys)
        {
            // Both the charge code and the interim flag must match, and a Deleted charge never
            // counts. So an interim charge does not satisfy a query for non-interim charges.
            if (charge.ChargeCode.ChargeCodeID == chargeCodeId && charge.Interim == interim &&
                charge.Status != (int)FeesEntityStatusEnum.Deleted)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// One calculator per summary, used by both Recalculate and RecalculateDiscount.
    /// </summary>
    private PercentageCalculation percCalc = new PercentageCalculation();

    public void Recalculate(int chargeCodeId)
    {
        // The charges are gathered in collection order into a List<FeesCharge>, the type
        // PercentageCalculation.Recalculate takes.
        List<FeesCharge> charges = new List<FeesCharge>();
        foreach (ChargeSummary chargeSummary in this.chargeSummarys)
        {
            charges.Add(chargeSummary);
        }

        percCalc.Recalculate(chargeCodeId, charges);
    }

    public void RecalculateDiscount(int chargeCodeId, int siblingDiscountPosition)
    {
        // Gathers the charges the same way as Recalculate, then passes the sibling discount
        // position through to the calculator.
        List<FeesCharge> charges = new List<FeesCharge>();
        foreach (ChargeSummary chargeSummary in this.chargeSummarys)
        {
            charges.Add(chargeSummary);
        }

        percCalc.RecalculateDiscount(chargeCodeId, siblingDiscountPosition, charges);
    }

    public double NewSumOfChargeCode(int chargeCodeId, bool authorised)
    {
        double amt = 0;
        foreach (ChargeSummary charge in this.chargeSummarys)
        {
            if (charge.ChargeCode.ChargeCodeID == chargeCodeId)
            {
                // With authorised true, only authorised, non-deleted charges of the code are
                // summed. With false, every non-deleted charge of the code counts, authorised or
                // not. For example, take charges of code 7 of 100 (authorised), 50 (unauthorised)
                // and 30 (authorised but Deleted): true gives 100 and false gives 150.
                if (authorised)
                {
                    if (charge.Authorised == authorised && charge.Status != (int)FeesEntityStatusEnum.Deleted)
                    {
                        amt += charge.Amount;
                    }
                }
                else
                {
                    if (charge.Status != (int)FeesEntityStatusEnum.Deleted)
                    {
                        amt += charge.Amount;
                    }
                }
            }
        }
        return amt;
    }

    #region IIDEntity Members

    public int ID
    {
        // ID is the payer/pay-for link id, the value AssignCharges matches charges against.
        get { return this.payerPayforLinkID.Value; }
        set { this.payerPayforLinkID.Value = value; }
    }

    public string Description
    {
        // Joins the two references with a '|' character, so payer "P1" and pupil "S9" give
        // "P1|S9". A null reference contributes an empty string.
        get { return PayerRef + '|' + PupilRef; }
    }

    #endregion IIDEntity Members
}
