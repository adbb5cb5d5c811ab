using System;
using System.Data;
using System.Diagnostics;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// A single record of other sales taken.
    /// </summary>
    [DebuggerDisplay("SalesType={otherSalesType}, Charge={charge}, Quantity={quantity}, AmountReceived={amountReceived}")]
    public class OtherSalesTaken : IValidateable, IAttributeItemEntity
    {
        /// <summary>
        /// Name for entity
        /// </summary>
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("Other Sales");

        /// <summary>
        /// Message indicating a missing value.
        /// </summary>
        public static readonly string MSG_MISSING_VALUE = "N/A";

        /// <summary>
        /// tooltip for difference in negative number
        /// e.g. "0.40 under"
        /// </summary>
        private const string MSG_FORMAT_NEGATIVE_DIFFERENCE_TOOLTIP = "{0} under";

        /// <summary>
        /// tooltip for difference in positive number
        /// e.g. "0.40 over"
        /// </summary>
        private const string MSG_FORMAT_POSITIVE_DIFFERENCE_TOOLTIP = "{0} over";
        /// <summary>
        /// Structuring data in Entities
        /// </summary>
        protected readonly EntityAttribute otherSalesType = new EntityAttribute(InformationDomainEnum.None, otherSalesTypeAbstractCollectionReference);
        /// <summary>
        /// Quantity is limited to the range 0 to 1000; values outside it fail Valid().
        /// </summary>
        protected readonly IntegerAttribute quantity = new IntegerAttribute(0, 1000, InformationDomainEnum.AttendanceAdministrationAndControl);
        /// <summary>
        /// Charge and amount received are limited to the range 0 to 999999.99 with 2 decimal
        /// places.
        /// </summary>
        protected readonly DoubleAttribute charge = new DoubleAttribute(0d, 999999.99, 2, InformationDomainEnum.AttendanceAdministrationAndControl);
        protected readonly DoubleAttribute amountReceived = new DoubleAttribute(0d, 999999.99, 2, InformationDomainEnum.AttendanceAdministrationAndControl);
        private readonly StringAttribute amountPayable = new StringAttribute(true, InformationDomainEnum.AttendanceAdministrationAndControl);
        private readonly StringAttribute flag = new StringAttribute(true, InformationDomainEnum.AttendanceAdministrationAndControl);
        private readonly StringAttribute chargeString = new StringAttribute(true, InformationDomainEnum.AttendanceAdministrationAndControl);
        /// <summary>
        /// The sales type is looked up against the cached list of other sales types.
        /// </summary>
        private static AbstractCollectionReference otherSalesTypeAbstractCollectionReference = new AbstractCollectionReference(Cache.GetOtherSalesTypes);

        /// <summary>
        /// Other Sales taken validation
        /// </summary>
        public ValidationErrors ValidationErrors = new ValidationErrors();

        /// <summary>
        /// Default constructor for <see cref="OtherSalesTaken"/>.
        /// </summary>
        public OtherSalesTaken()
        {
            // Charge is read-only here and is only set from the data row; only quantity and amount
            // received are edited and saved.
            charge.ReadOnly = true;
            amountPayable.ReadOnly = true;
            amountReceived.Required = true;
        }

        /// <summary>
        /// Constructor for <see cref="OtherSalesTaken"/> called from a data row.
        /// </summary>
        /// <param name="dataRow"></param>
        public OtherSalesTaken(DataRow dataRow) : this()
        {
            // These column names must match the columns the data rows are loaded with.
            SqlBinding.BindAttribute(dataRow, "other_sales_type_id", otherSalesType);
            SqlBinding.BindAttribute(dataRow, "quantity", quantity);
            SqlBinding.BindAttribute(dataRow, "charge", charge);
            SqlBinding.BindAttribute(dataRow, "amount_received", amountReceived);

            // The display text for charge is fixed once at load time; it shows "N/A" when the row
            // has no charge.
            chargeString.Value = charge.IsNull ? MSG_MISSING_VALUE : charge.ToString();
        }

        public EntityAttribute OtherSalesTypeAttribute
        {
            get { return otherSalesType; }
        }

        public IntegerAttribute QuantityAttribute
        {
            get { return quantity; }
        }

        public DoubleAttribute ChargeAttribute
        {
            get { return charge; }
        }

        public DoubleAttribute AmountReceivedAttribute
        {
            get { return amountReceived; }
        }

        /// <summary>
        /// Shortcut to sensible value used in lots of places.
        /// </summary>
        public OtherSalesType OtherSalesType
        {
            get
            {
                return otherSalesType.Value as OtherSalesType;
            }
        }

        /// <summary>
        /// Quantit of OtherSales taken
        /// </summary>
        public int Quantity
        {
            get { return quantity.Value; }
            set { quantity.Value = value; }
        }

        /// <summary>
        /// The charge per item sold 
        /// </summary>
        public double Charge
        {
            get { return charge.Value; }
        }

        /// <summary>
        /// the amount received in the dinner money line when other sales is taken
        /// </summary>
        public double AmountReceived
        {
            get { return amountReceived.Value; }
            set { amountReceived.Value = value; }
        }

        /// <summary>
        /// The difference between the amount of change received and the calculated value.
        /// </summary>
        public double Difference
        {
            get
            {
                // A null or out-of-range value gives a difference of 0, so an invalid line counts
                // as neither under nor over.
                if (quantity.Valid() && charge.Valid() && amountReceived.Valid() && !quantity.IsNull && !charge.IsNull && !amountReceived.IsNull)
                {
                    // The result is rounded to the amount's decimal places so floating-point noise
                    // does not show as a difference. Example: received 5.00, 3 × 1.70 = 5.10,
                    // difference -0.10 (under).
                    return Math.Round(AmountReceived - (Quantity * Charge), amountReceived.DecimalPlaces);
                }
                else
                    return 0.0;
            }
        }


        /// <summary>
        /// The difference between the amount of change received and the calculated value and whether it's under/over by describing difference.
        /// amountReceived - quantity*charge
        /// </summary>
        public string DifferenceDescription
        {
            get
            {
                double difference = Difference;

                // The sign picks the wording, and the text always shows the absolute amount, e.g.
                // -0.40 gives "0.40 under".
                if (difference < 0.0)
                    return string.Format(MSG_FORMAT_NEGATIVE_DIFFERENCE_TOOLTIP, amountReceived.ToFormattedString(-difference));
                else if (difference > 0.0)
                    return string.Format(MSG_FORMAT_POSITIVE_DIFFERENCE_TOOLTIP, amountReceived.ToFormattedString(difference));
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Indicator of whether the amount received is under ("U") or over ("O") the calculated value.
        /// amountReceived - quantity*charge
        /// </summary>
        private string differenceIndicator
        {
            get
            {
                double difference = Difference;

                // "U" means under and "O" means over; an empty string means the amounts match or
                // the difference cannot be worked out.
                if (difference < 0.0)
                    return "U";
                else if (difference > 0.0)
                    return "O";
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// tests for valid constraints
        /// </summary>
        public bool Valid()
        {
            // Errors are cleared first so each call reports only the current state.
            ValidationErrors.Clear();
            AbstractAttribute.Valid(this, ValidationErrors);

            return ValidationErrors.Count == 0;
        }

        /// <summary>
        /// tests if values has changed
        /// </summary>
        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        /// <summary>
        /// clears change flags of values
        /// </summary>
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// undo changes of values
        /// </summary>
        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }

        /// <summary>
        /// Builds an attribute depending on specified field name
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public AbstractAttribute GetAttribute(string fieldName)
        {
            AbstractAttribute result = null;

            // Grid columns are matched by these field names; any other name returns null.
            switch (fieldName)
            {
                case "Attribute0":
                    result = quantity;
                    break;
                case "Attribute1":
                    result = chargeString;
                    break;
                case "Attribute2":

                    StringAttribute r = amountPayable;

                    // Amount payable is worked out again on every read so that it follows edits to
                    // quantity; "N/A" is shown when it cannot be worked out.
                    if (charge.Valid() && quantity.Valid() && !charge.IsNull && !quantity.IsNull)
                        r.Value = charge.ToFormattedString(Quantity * Charge);
                    else
                        r.Value = MSG_MISSING_VALUE;

                    result = amountPayable;
                    break;
                case "Attribute3":
                    result = amountReceived;
                    break;
                case "Attribute4":
                    // The flag is refreshed from the current difference on every read.
                    flag.Value = differenceIndicator;
                    result = flag;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Builds XML for database saves.
        /// </summary>
        /// <param name="xmlParameter"></param>
        public void BuildXMLForSaving(DatabaseXMLParameter xmlParameter)
        {
            // Lines that have not changed are left out of the save XML.
            if (!Changed())
                return;

            // The values must be in the same order as GetSaveXMLColumnNames.
            xmlParameter.AppendData(new object[] { otherSalesType, quantity, amountReceived });
        }

        /// <summary>
        /// Gets column names as string arrays for saving.
        /// </summary>
        /// <returns></returns>
        public static string[] GetSaveXMLColumnNames()
        {
            // These column names line up by position with the values appended in
            // BuildXMLForSaving.
            return new string[] { "other_sales_type_id", "quantity", "amount_received" };
        }
    }
}
