/*
 * Represents one ad hoc meal entry as a set of typed attribute objects. The entry is loaded from a
 * database row, read through a column lookup, validated and then written into a save XML payload.
 * Loading binds each column to its attribute and locks the received amount once a banking return
 * date is present. GetAttribute maps the names Attribute0 to Attribute5 onto attributes and
 * recomputes the payable amount and the over/under flag on each call. Difference compares the
 * amount received with quantity times charge, and feeds both the tooltip text and the flag. Change
 * tracking combines the explicit Status field with the attributes' own change flags, and saving
 * uses both.
 */
using System.Diagnostics;
using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney {
	[DebuggerDisplay("MealType={adhocMealType}, MealDate={mealDate}, Banked={Banked}, Charge={charge}, Quantity={quantity}, AmountReceived={amountReceived}, Reason={reason}")]
	public class AdhocMealTaken: IValidateable, IAttributeItemEntity {

		/// <summary>
		/// {0} receives the formatted size of the difference, always positive, as built by
		/// DifferenceDescription.
		/// </summary>
		private const string MSG_FORMAT_NEGATIVE_DIFFERENCE_TOOLTIP = "{0} under";
		private const string MSG_FORMAT_POSITIVE_DIFFERENCE_TOOLTIP = "{0} over";

		/// <summary>
		/// Static, so every instance's meal type attribute shares one reference built on the
		/// Cache.GetAdhocMealTypes method.
		/// </summary>
		private static AbstractCollectionReference adhocMealTypeAbstractCollectionReference = new AbstractCollectionReference(Cache.GetAdhocMealTypes);

		public static readonly string ENTITY_NAME = Text.ReplaceTexts("Adhoc Meal");
		
		/// <summary>
		/// Shown in place of the charge text or the amount payable when the inputs are null or
		/// invalid.
		/// </summary>
		public static readonly string MSG_MISSING_VALUE = "N/A";

		protected readonly IntegerAttribute adhocMealTakenID = new IntegerAttribute(InformationDomainEnum.DinnerMoneyAdhocMeals);
		protected readonly EntityAttribute adhocMealType = new EntityAttribute(InformationDomainEnum.DinnerMoneyAdhocMeals, adhocMealTypeAbstractCollectionReference);
		protected readonly DateAttribute mealDate = new DateAttribute(Entities.Cache.DBMinDate, Entities.Cache.DBMaxDate, InformationDomainEnum.DinnerMoneyAdhocMeals);
		/// <summary>
		/// Quantity must lie between 0 and 1000. Charge and received amount must lie between 0 and
		/// 999999.99. Difference takes its rounding from amountReceived's decimal places.
		/// </summary>
		protected readonly IntegerAttribute quantity = new IntegerAttribute(0, 1000, InformationDomainEnum.DinnerMoneyAdhocMeals);
		protected readonly DoubleAttribute charge = new DoubleAttribute(0.0, 999999.99, 2, InformationDomainEnum.DinnerMoneyAdhocMeals);
		protected readonly DoubleAttribute amountReceived = new DoubleAttribute(0.0, 999999.99, 2, InformationDomainEnum.DinnerMoneyAdhocMeals);
		protected readonly StringAttribute reason = new StringAttribute(0, 1000, InformationDomainEnum.DinnerMoneyAdhocMeals);
		protected readonly IntegerAttribute bankNumber = new IntegerAttribute(InformationDomainEnum.DinnerMoneyAdhocMeals);
		protected readonly DateAttribute bankingReturnDate = new DateAttribute(InformationDomainEnum.DinnerMoneyAdhocMeals);
		protected readonly BoolAttribute saved = new BoolAttribute(InformationDomainEnum.DinnerMoneyAdhocMeals, true);
		protected readonly IntegerAttribute displayOrder = new IntegerAttribute(InformationDomainEnum.DinnerMoneyAdhocMeals);
        /// <summary>
        /// Explicit row state, kept apart from the attribute change flags. It defaults to
        /// Unchanged, so a loaded row counts as changed only when an attribute changes.
        /// </summary>
        protected StatusEnum status = StatusEnum.Unchanged;

		public StatusEnum Status {
			get {
				return status;
			}
			set {
				status = value;
			}
		}

		/// <summary>
		/// These three display attributes are filled from other fields. chargeString is set at load
		/// and by Assign; amountPayable and flag are set on each GetAttribute call.
		/// </summary>
		private readonly StringAttribute amountPayable = new StringAttribute(true, InformationDomainEnum.DinnerMoneyAdhocMeals);
		private readonly StringAttribute flag = new StringAttribute(true, InformationDomainEnum.DinnerMoneyAdhocMeals);
		private readonly StringAttribute chargeString = new StringAttribute(true, InformationDomainEnum.DinnerMoneyAdhocMeals);

		public ValidationErrors ValidationErrors = new ValidationErrors();
		/// <summary>
		/// Records the received amount's ReadOnly state as the constructor leaves it. CleanValues
		/// restores it after a banked row has locked the field.
		/// </summary>
		private bool amountReceivedReadOnly;

		public AdhocMealTaken() {
			mealDate.ReadOnly = true;
			charge.ReadOnly = true;
			amountPayable.ReadOnly = true;
			bankNumber.ReadOnly = true;
			bankingReturnDate.ReadOnly = true;
			displayOrder.ReadOnly = true;
			quantity.Required = true;
			amountReceived.Required = true;
			amountReceivedReadOnly = amountReceived.ReadOnly;
		}

		/// <summary>
		/// Calls this() first, so the read-only and required flags are in place before binding. The
		/// charge text is frozen at load time, or N/A when the charge column is null.
		/// </summary>
		public AdhocMealTaken(DataRow dataRow): this() {
			SqlBinding.BindAttribute(dataRow, "adhoc_meal_taken_id", adhocMealTakenID);
			SqlBinding.BindAttribute(dataRow, "adhoc_meal_type_id", adhocMealType);
			SqlBinding.BindAttribute(dataRow, "meal_date", mealDate);
			SqlBinding.BindAttribute(dataRow, "quantity", quantity);
			SqlBinding.BindAttribute(dataRow, "charge", charge);
			SqlBinding.BindAttribute(dataRow, "amount_received", amountReceived);
			SqlBinding.BindAttribute(dataRow, "reason", reason);
			SqlBinding.BindAttribute(dataRow, "bank_number", bankNumber);
			SqlBinding.BindAttribute(dataRow, "banking_return_date", bankingReturnDate);
			SqlBinding.BindAttribute(dataRow, "saved", saved);
			SqlBinding.BindAttribute(dataRow, "display_order", displayOrder);
			if (Banked) {
				amountReceived.ReadOnly = true;
			}
			chargeString.Value = charge.IsNull? MSG_MISSING_VALUE : charge.ToString();
		}

		/// <summary>
		/// Copies every field through Assign, so the copy is independent of the source's attribute
		/// instances.
		/// </summary>
		public AdhocMealTaken(AdhocMealTaken that): this() {
			Assign(that);
		}

		public IntegerAttribute AdhocMealTakenIDAttribute {
			get {
				return adhocMealTakenID;
			}
		}

		public EntityAttribute AdhocMealTypeAttribute {
			get {
				return adhocMealType;
			}
		}

		public DateAttribute MealDateAttribute {
			get {
				return mealDate;
			}
		}

		public IntegerAttribute QuantityAttribute {
			get {
				return quantity;
			}
		}

		public DoubleAttribute ChargeAttribute {
			get {
				return charge;
			}
		}

		public DoubleAttribute AmountReceivedAttribute {
			get {
				return amountReceived;
			}
		}

		public StringAttribute ReasonAttribute {
			get {
				return reason;
			}
		}

		public IntegerAttribute BankNumberAttribute {
			get {
				return bankNumber;
			}
		}

		public DateAttribute BankingReturnDateAttribute {
			get {
				return bankingReturnDate;
			}
		}

		public BoolAttribute SavedAttribute {
			get {
				return saved;
			}
		}

		public IntegerAttribute DisplayOrderAttribute {
			get {
				return displayOrder;
			}
		}
	
		public int AdhocMealTakenID {
			get {
				return adhocMealTakenID.Value;
			}
		}

		public AdhocMealType AdhocMealType {
			get {
				return adhocMealType.Value as AdhocMealType;
			}
			set {
				adhocMealType.Value = value;
			}
		}

		public DateTime MealDate {
			get {
				return mealDate.Value;
			}
		}

		public int Quantity {
			get {
				return quantity.Value;
			}
			set {
				quantity.Value = value;
			}
		}

		public double Charge {
			get {
				return charge.Value;
			}
		}

		public double AmountReceived {
			get {
				return amountReceived.Value;
			}
			set {
				amountReceived.Value = value;
			}
		}

		public string Reason {
			get {
				return reason.Value;
			}
			set {
				reason.Value = value;
			}
		}

		public int BankNumber {
			get {
				return bankNumber.Value;
			}
		}

		public DateTime BankingReturnDate {
			get {
				return bankingReturnDate.Value;
			}
		}

		public bool Saved {
			get {
				return saved.Value;
			}
		}

		public int DisplayOrder {
			get {
				return displayOrder.Value;
			}
		}

		/// <summary>
		/// Any banking return date makes the row banked; the bank number is not consulted.
		/// </summary>
		public bool Banked {
			get {
				return !bankingReturnDate.IsNull;
			}
		}

		/// <summary>
		/// A positive result means overpaid and a negative one underpaid. It returns 0 when any
		/// input is invalid or null, so a half-filled row shows no difference. Example: quantity 3,
		/// charge 2.10, received 5.00 gives 5.00 - 6.30 = -1.30.
		/// </summary>
		public double Difference {
			get {
				if (!quantity.Valid() || !charge.Valid() || !amountReceived.Valid() || quantity.IsNull || charge.IsNull || amountReceived.IsNull) {
					return 0.0;
				}
				return Math.Round(AmountReceived - Quantity * Charge, amountReceived.DecimalPlaces);
			}
		}

		/// <summary>
		/// The sign picks the wording and the received-amount attribute formats the magnitude. For
		/// example, -1.30 gives the formatted 1.30 followed by " under". Zero gives an empty
		/// string.
		/// </summary>
		public string DifferenceDescription {
			get {
				double d = Difference;
				if (d < 0.0) {
					return string.Format(MSG_FORMAT_NEGATIVE_DIFFERENCE_TOOLTIP, amountReceived.ToFormattedString(-d));
				} else if (d > 0.0) {
					return string.Format(MSG_FORMAT_POSITIVE_DIFFERENCE_TOOLTIP, amountReceived.ToFormattedString(d));
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Single-letter form of the same sign test, shown through GetAttribute as Attribute4.
		/// </summary>
		private String differenceIndicator {
            get {
				double d = Difference;
				if (d < 0.0) {
					return "U";
				} else if (d > 0.0) {
					return "O";
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Copies value and null flag separately for each attribute, so a null source stays null.
		/// Also copies status and the received amount's ReadOnly flag. amountReceivedReadOnly,
		/// ValidationErrors, amountPayable and flag stay as they were; the last two are rebuilt by
		/// GetAttribute.
		/// </summary>
		public void Assign(AdhocMealTaken that) {
			if (that == null) {
				throw new ArgumentNullException("that");
			}
			status = that.status;
			adhocMealTakenID.Value = that.adhocMealTakenID.Value;
			adhocMealTakenID.IsNull = that.adhocMealTakenID.IsNull;
			adhocMealType.Value = that.adhocMealType.Value;
			adhocMealType.IsNull = that.adhocMealType.IsNull;
			mealDate.Value = that.mealDate.Value;
			mealDate.IsNull = that.mealDate.IsNull;
			quantity.Value = that.quantity.Value;
			quantity.IsNull = that.quantity.IsNull;
			charge.Value = that.charge.Value;
			charge.IsNull = that.charge.IsNull;
			amountReceived.Value = that.amountReceived.Value;
			amountReceived.IsNull = that.amountReceived.IsNull;
			amountReceived.ReadOnly = that.amountReceived.ReadOnly;
			reason.Value = that.reason.Value;
			reason.IsNull = that.reason.IsNull;
			bankNumber.Value = that.bankNumber.Value;
			bankNumber.IsNull = that.bankNumber.IsNull;
			bankingReturnDate.Value = that.bankingReturnDate.Value;
			bankingReturnDate.IsNull = that.bankingReturnDate.IsNull;
			saved.Value = that.saved.Value;
			saved.IsNull = that.saved.IsNull;
			chargeString.Value = that.chargeString.Value;
			chargeString.IsNull = that.chargeString.IsNull;
			displayOrder.Value = that.displayOrder.Value;
			displayOrder.IsNull = that.displayOrder.IsNull;
		}

		/// <summary>
		/// Resets the row for reuse as a new entry. Status becomes New, quantity and received
		/// amount become 0, and reason and banking data are reset. Meal type, date, charge, ID and
		/// display order are left as they are.
		/// </summary>
		public void CleanValues() {
			amountReceived.ReadOnly = amountReceivedReadOnly;
			status = StatusEnum.New;
			quantity.Value = 0;
			amountReceived.Value = 0.0;
			reason.FromString(null);
			bankingReturnDate.FromString(null);
			bankNumber.FromString(null);
			saved.Value = false;
		}

		/// <summary>
		/// Clears earlier errors first, so the list reflects only this run.
		/// </summary>
		public bool Valid() {
			ValidationErrors.Clear();
			AbstractAttribute.Valid(this, ValidationErrors);
			return ValidationErrors.Count == 0;
		}

		/// <summary>
		/// True for any status other than Unchanged, including New and Deleted, even when no
		/// attribute has changed.
		/// </summary>
		public bool Changed() {
			return status != StatusEnum.Unchanged || AbstractAttribute.Changed(this);
		}

		/// <summary>
		/// Leaves status alone, so a New or Deleted row still reports Changed afterwards.
		/// </summary>
		public void ClearChangeFlags() {
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// The collection removes New rows instead of calling this.
		/// </summary>
		public void UndoChanges() {
			AbstractAttribute.UndoChanges(this);
			status = StatusEnum.Unchanged;
		}

		/// <summary>
		/// Unknown names return null. Attribute2 and Attribute4 recompute their values on every
		/// call, so they follow edits to quantity or received amount. Example: quantity 3 and
		/// charge 2.10 put the formatted 6.30 in amountPayable.
		/// </summary>
		public AbstractAttribute GetAttribute(string fieldName) {
			AbstractAttribute attribute = null;
			switch (fieldName) {
				case "Attribute0":
					attribute = quantity;
					break;
				case "Attribute1":
					attribute = chargeString;
					break;
				case "Attribute2":
					amountPayable.Value = charge.Valid() && quantity.Valid() && !charge.IsNull && !quantity.IsNull? charge.ToFormattedString(Quantity * Charge) : MSG_MISSING_VALUE;
					attribute = amountPayable;
					break;
				case "Attribute3":
					attribute = amountReceived;
					break;					
				case "Attribute4":
					flag.Value = differenceIndicator;
					attribute = flag;
					break;
				case "Attribute5":
					attribute = reason;
					break;
			}
			return attribute;
		}

		/// <summary>
		/// An Unchanged row is skipped unless its attributes changed; if they did, it is sent as
		/// Updated. A Deleted row sends only its ID and status, with the data columns null. The
		/// array order must match GetSaveXMLColumnNames.
		/// </summary>
		public void BuildXMLForSaving(DatabaseXMLParameter xmlParameter) {
			StatusEnum localStatus = status;
			if (status == StatusEnum.Unchanged) {
				if (!Changed()) {
					return;
				}
				localStatus = StatusEnum.Updated;
			}
			xmlParameter.AppendData(new object[] {adhocMealTakenID, 
				status != StatusEnum.Deleted? adhocMealType : null, 
				status != StatusEnum.Deleted? mealDate : null, 
				status != StatusEnum.Deleted? quantity : null, 
				status != StatusEnum.Deleted? amountReceived : null, 
				status != StatusEnum.Deleted? reason : null,  
				(byte)localStatus});
		}

		/// <summary>
		/// Same order as the array in BuildXMLForSaving. Charge, banking fields and display order
		/// are not saved.
		/// </summary>
		public static string[] GetSaveXMLColumnNames() {
			return new string[] {"adhoc_meal_taken_id" , "adhoc_meal_type_id", "meal_date", "quantity", "amount_received", "reason", "status"};
		}
	}
}
