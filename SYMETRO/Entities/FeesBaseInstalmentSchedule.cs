/*
 * Holds one instalment schedule row: its id, description, date range, instalment counts and
 * payment type, each kept in an attribute object. Populate binds the row's columns into those
 * attributes and then clears change flags. Valid, Changed and UndoChanges hand the whole entity to
 * AbstractAttribute. The choices for the payment type come from the static GetPaymentTypes, and
 * its filter reads the static IsStandingOrder flag. That flag is shared by every schedule and
 * holds whatever value the last Populate overload that takes it set.
 */
using System;
using System.Data;

namespace SYMETRO.Entities;

public class FeesBaseInstalmentSchedule : IIDEntity
{
    private IntegerAttribute instalmentScheduleId = new IntegerAttribute();

    public int InstalmentScheduleId
    {
        get { return instalmentScheduleId.Value; }

        set { instalmentScheduleId.Value = value; }
    }

    public IntegerAttribute InstalmentScheduleIdAttribute
    {
        get { return instalmentScheduleId; }
    }

    protected StringAttribute description = new StringAttribute(
        1, 100);

    public string Description
    {
        get { return description.Value; }
        set { description.Value = value; }
    }

    public StringAttribute DescriptionAttribute
    {
        get { return description; }
    }

    /// <summary>
    /// The attribute offers payment types through GetPaymentTypes, so the choices it gives follow
    /// the current value of the shared IsStandingOrder flag.
    /// </summary>
    protected EntityAttribute paymentType = new EntityAttribute(
        InformationDomainEnum.InformationFees,
        new AbstractCollectionReference(
            new AbstractCollectionReference(
                GetPaymentTypes
                )
            )
        );

    /// <summary>
    /// Returns an AbstractCollection for this schedule
    /// </summary>
    /// <returns>A AbstractCollection for this schedule</returns>
    public static AbstractCollection GetPaymentTypes()
    {
        // Filters the cached direct-debit payment types by category code. With IsStandingOrder
        // true only "SO" types are kept; otherwise "DD" and "EQDD" types are kept. For example,
        // after Populate(row, true) on any schedule, every caller gets only "SO" types until the
        // flag changes again.
        AbstractCollection paymentTypes = new AbstractCollection();

        if (IsStandingOrder)
        {
            foreach (FeesPaymentType paymentType in FeesCache.DirectDebitPaymentTypes.Value)
            {
                if (paymentType.PaymentTypeCategory.CodeAttribute.Value == "SO")
                {
                    ((IIDCodeDescriptionEntityCollection)paymentTypes).Add(paymentType);
                }
            }
        }
        else
        {
            foreach (FeesPaymentType paymentType in FeesCache.DirectDebitPaymentTypes.Value)
            {
                if (paymentType.PaymentTypeCategory.CodeAttribute.Value == "DD" ||
                    paymentType.PaymentTypeCategory.CodeAttribute.Value == "EQDD")
                {
                    ((IIDCodeDescriptionEntityCollection)paymentTypes).Add(paymentType);
                }
            }
        }

        return paymentTypes;
    }

    protected DateAttribute startDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate);
    protected DateAttribute endDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate);
    protected IntegerAttribute numInstalments = new IntegerAttribute(1,999999);
    /// <summary>
    /// Populate never binds this count; it changes only through OriginalNumInstalments or its
    /// attribute.
    /// </summary>
    protected IntegerAttribute originalNumInstalments = new IntegerAttribute(1,999999);

    public FeesPaymentType PaymentType
    {
        get { return paymentType.Value as FeesPaymentType; }
    }

    /// <summary>
    /// The start and end dates have no setters here; they change only by binding or through
    /// StartDateAttribute and EndDateAttribute.
    /// </summary>
    public DateTime StartDate
    {
        get { return startDate.Value; }
    }

    public DateTime EndDate
    {
        get { return endDate.Value; }
    }

    public int NumInstalments
    {
        get { return numInstalments.Value; }
        set { numInstalments.Value = value; }
    }

    public int OriginalNumInstalments
    {
        get { return originalNumInstalments.Value; }
        set { originalNumInstalments.Value = value; }
    }

    /// <summary>
    /// Static, so one value serves every schedule. It starts false, which selects the "DD"/"EQDD"
    /// filter in GetPaymentTypes.
    /// </summary>
    public static bool IsStandingOrder = false;

    #region Attribute Properties

    public EntityAttribute PaymentTypeAttribute
    {
        get { return paymentType; }
    }

    public DateAttribute StartDateAttribute
    {
        get { return startDate; }
    }

    public DateAttribute EndDateAttribute
    {
        get { return endDate; }
    }

    public IntegerAttribute NumInstalmentsAttribute
    {
        get { return numInstalments; }
    }

    public IntegerAttribute OriginalNumInstalmentsAttribute
    {
        get { return originalNumInstalments; }
    }

    #endregion Attribute Properties

    #region Constructors

    public FeesBaseInstalmentSchedule()
    {
    }

    public FeesBaseInstalmentSchedule(DataRow dataRow, bool isStandingOrder)
    {
        Populate(dataRow, isStandingOrder);
    }

    public FeesBaseInstalmentSchedule(DataRow dataRow)
    {
        Populate(dataRow);
    }

    #endregion Constructors

    #region IPopulatable Members

    public void Populate(DataRow dataRow, bool isStandingOrder)
    {
        // The shared flag is set before the bindings, so from here on every GetPaymentTypes call,
        // from any schedule, filters for this row's kind.
        IsStandingOrder = isStandingOrder;
        SqlBinding.BindAttribute(dataRow, "instalment_schedule_id", this.InstalmentScheduleIdAttribute);
        SqlBinding.BindAttribute(dataRow, "description", this.DescriptionAttribute);
        SqlBinding.BindAttribute(dataRow, "from_date", this.StartDateAttribute);
        SqlBinding.BindAttribute(dataRow, "to_date", this.EndDateAttribute);
        SqlBinding.BindAttribute(dataRow, "no_of_instalments", this.NumInstalmentsAttribute);
        SqlBinding.BindAttribute(dataRow, "payment_type", this.PaymentTypeAttribute);

        // make sure that the strip away any change flags
        this.ClearChangeFlags();
    }

    /// <summary>
    /// Binds the same columns as the flagged overload and leaves IsStandingOrder as an earlier
    /// caller set it.
    /// </summary>
    public void Populate(DataRow dataRow)
    {
        SqlBinding.BindAttribute(dataRow, "instalment_schedule_id", this.InstalmentScheduleIdAttribute);
        SqlBinding.BindAttribute(dataRow, "description", this.DescriptionAttribute);
        SqlBinding.BindAttribute(dataRow, "from_date", this.StartDateAttribute);
        SqlBinding.BindAttribute(dataRow, "to_date", this.EndDateAttribute);
        SqlBinding.BindAttribute(dataRow, "no_of_instalments", this.NumInstalmentsAttribute);
        SqlBinding.BindAttribute(dataRow, "payment_type", this.PaymentTypeAttribute);

        // make sure that the strip away any change flags
        this.ClearChangeFlags();
    }

    #endregion IPopulatable Members

    #region IChangeableAttribute Members

    public virtual void ClearChangeFlags()
    {
        AbstractAttribute.ClearChangeFlags(this);
    }

    public virtual bool Valid()
    {
        // The description is trimmed in place before the checks run, so surrounding spaces are
        // removed from the stored value, not just ignored while checking.
        this.description.Value = this.description.Value.Trim();
        return AbstractAttribute.Valid(this);
    }

    public virtual bool Changed()
    {
        bool isChanged = false;

        isChanged = AbstractAttribute.Changed(this);

        return isChanged;
    }

    public virtual void UndoChanges()
    {
        AbstractAttribute.UndoChanges(this);
    }

    #endregion IChangeableAttribute Members

    #region IIDEntity Members

    /// <summary>
    /// ID reads and writes the same attribute as InstalmentScheduleId.
    /// </summary>
    public int ID
    {
        get { return instalmentScheduleId.Value; }
        set { instalmentScheduleId.Value = value; }
    }

    #endregion IIDEntity Members
}
