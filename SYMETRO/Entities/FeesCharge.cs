/*
 * Holds one charge line for a pupil's bill, keeping each value in a typed attribute object.
 * Populate fills only the charge-code, date, amount and VAT columns from a DataRow, and the other
 * attributes keep their defaults until they are set. ToXml writes one Row element that mixes this
 * charge's values with details read from the FeesPupil passed in. GetValueOfAmount gives a
 * sign-adjusted amount based on the linked charge code's type. ID is taken from ChargeBillLineId
 * and Description from ChargeDescription, as IIDEntity needs.
 */
namespace SYMETRO.Entities
{
  using SYMETRO.Entities;
  using System;
  using System.Data;
  using System.Xml;

  // ============================================================================////
  //  Class: FeesCharge
  /// <summary>
  /// This class encapsulates all data and business rules for a
  /// FeesCharge.
  /// </summary>
  // ----------------------------------------------------------------------------
  public class FeesCharge : ExtendedAbstractEntity, IIDEntity
  {
    #region Public Instance Properties and Attributes
    // -----------------------------------------------

    public String ChargeDescription
    {
       get {return chargeDescription.Value;}
       set {chargeDescription.Value = value;}
    }

    public String Code
    {
      get { return code.Value; }
      set { code.Value = value; }
    }
    public String ChargeCodeType
    {
      get { return chargeCodeType.Value; }
      set { chargeCodeType.Value = value; }
    }

    public String VatCode
    {
      get { return vatCode.Value; }
      set { vatCode.Value = value; }
    }

    public DateTime LastUpdate
    {
      get { return lastUpdate.Value; }
      set { lastUpdate.Value = value; }
    }
    /// <summary>
    /// The getter casts with as, so it returns null when the attribute holds anything other than a
    /// ChargeCode.
    /// </summary>
    public ChargeCode ChargeCode
    {
      get { return chargeCode.Value as ChargeCode; }
      set { chargeCode.Value = value; }
    }
    public DateTime ChargeDate
    {
      get { return chargeDate.Value; }
      set { chargeDate.Value = value; }
    }
		
    public double Amount
    {
      get { return amount.Value; }
      set { amount.Value = value; }
    }
		
    public double VatAmount
    {
      get { return vatAmount.Value; }
      set { vatAmount.Value = value; }
    }
		
    public DateTime CreatedDate
    {
      get { return createdDate.Value; }
      set { createdDate.Value = value; }
    }
    public double VatRate
    {
      get { return vatRate.Value; }
      set { vatRate.Value = value; }
    }

    public String ChargeCodeTypeAbb
    {
      get {return chargeCodeTypeAbb.Value;}
      set {chargeCodeTypeAbb.Value = value;}
    }
 
		/// <summary>
		/// Recalculated and TempRecalculated are never set by Populate or written by ToXml, so only
		/// callers change them.
		/// </summary>
		public bool Recalculated
		{
			get {return recalculated.Value;}
			set {recalculated.Value = value;}
		}

		public bool TempRecalculated
		{
			get {return tempRecalculated.Value;}
			set {tempRecalculated.Value = value;}
		}

		public int Status
		{
			get { return status.Value; }
			set { status.Value = value; }
		}
		public bool Authorised
		{
			get { return authorised.Value; }
			set { authorised.Value = value; }
		}
		public double ChargePercentage
		{
			get { return chargePercentage.Value; }
			set { chargePercentage.Value = value; }
		}
		public double DebitAmount
		{
			get { return debitAmount.Value; }
			set { debitAmount.Value = value; }
		}
		public double CreditAmount
		{
			get { return creditAmount.Value; }
			set { creditAmount.Value = value; }
		}
		/// <summary>
		/// ChargeBillLineId also backs the ID property below.
		/// </summary>
		public int ChargeBillLineId
		{
			get { return chargeBillLineId.Value; }
			set { chargeBillLineId.Value = value; }
		}
    public StringAttribute ChargeDescriptionAttribute
    {
      get {return chargeDescription;}
    }
    public StringAttribute CodeAttribute
    {
      get {return code;}
    }
    public StringAttribute ChargeCodeTypeAttribute
    {
      get {return chargeCodeType;}
    }
    public StringAttribute VatCodeAttribute
    {
      get {return vatCode;}
    }

    public DateAttribute LastUpdateAttribute
    {
      get {return lastUpdate;}
    }
    public DateAttribute ChargeDateAttribute
    {
      get {return chargeDate;}
    }
    public DoubleAttribute AmountAttribute
    {
      get { return amount; }
    }
    public DoubleAttribute VatAmountAttribute
    {
      get { return vatAmount; }
    }
    public DateAttribute CreatedDateAttribute
    {
      get { return createdDate; }
    }
    public DoubleAttribute VatRateAttribute
    {
      get { return vatRate; }
    }

    public BoolAttribute AuthorisedAttribute
    {
      get { return authorised; }
    }

    public EntityAttribute ChargeCodeAttribute 
    {
      get { return chargeCode; }
    }

    public StringAttribute ChargeCodeTypeAbbAttribute
    {
      get {return chargeCodeTypeAbb;}
    }

    public IntegerAttribute StatusAttribute
    {		
      get {return status;}
    }

    public DoubleAttribute ChargePercentageAttribute
    {		
      get {return chargePercentage;}
    }

    public DoubleAttribute CreditAmountAttribute
    {		
      get {return creditAmount;}
    }

    public DoubleAttribute DebitAmountAttribute
    {		
      get {return debitAmount;}
    }

    public IntegerAttribute ChargeBillLineIdAttribute
    {		
      get {return chargeBillLineId;}
    }
    #endregion

    /// <summary>
    /// Code, description and type strings are built with 0 and 30 as bounds, and vatCode with 0 and
    /// 8.
    /// </summary>
    private StringAttribute chargeDescription = new StringAttribute(0, 30, InformationDomainEnum.Server);
    private StringAttribute code = new StringAttribute(0, 30, InformationDomainEnum.Server);
    private StringAttribute chargeCodeType = new StringAttribute(0,30,InformationDomainEnum.Server);
    private StringAttribute vatCode = new StringAttribute(0, 8, InformationDomainEnum.Server);
    /// <summary>
    /// Each date attribute is bounded by Cache.DBMinDate and Cache.DBMaxDate.
    /// </summary>
    private DateAttribute lastUpdate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Server);
    /// <summary>
    /// The linked charge code is resolved against the collection that
    /// FeesCache.GetAllChargeCodeSummarys returns.
    /// </summary>
    private EntityAttribute chargeCode = new EntityAttribute(InformationDomainEnum.Server,
      new AbstractCollectionReference(FeesCache.GetAllChargeCodeSummarys));
    private DateAttribute chargeDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Server);

    private DoubleAttribute percentage = new DoubleAttribute(0, 100, 2, InformationDomainEnum.Server);
    /// <summary>
    /// amount and vatAmount are built with symmetric bounds of -9999999.99 and 9999999.99, so both
    /// can hold negative values.
    /// </summary>
    private DoubleAttribute amount = new DoubleAttribute(-9999999.99,9999999.99,2, InformationDomainEnum.Server);
    private DoubleAttribute vatAmount = new DoubleAttribute(-9999999.99,9999999.99,2, InformationDomainEnum.Server);
    private DateAttribute createdDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Server);
    private BoolAttribute authorised = new BoolAttribute(InformationDomainEnum.Server);
    private DoubleAttribute vatRate = new DoubleAttribute(0, 100, 2, InformationDomainEnum.Server);
    private StringAttribute chargeCodeTypeAbb = new StringAttribute(0, 30, InformationDomainEnum.Server);
    private BoolAttribute recalculated = new BoolAttribute(InformationDomainEnum.Server);
    private BoolAttribute tempRecalculated = new BoolAttribute(InformationDomainEnum.Server);
    private IntegerAttribute status = new IntegerAttribute(0,999999,InformationDomainEnum.Server);
    private DoubleAttribute chargePercentage = new DoubleAttribute(0, 100, 2, InformationDomainEnum.Server);
    /// <summary>
    /// debitAmount and creditAmount are built with 0 as their lower bound, unlike amount.
    /// </summary>
    private DoubleAttribute debitAmount= new DoubleAttribute(0,9999999.99,2, InformationDomainEnum.Server);
    private DoubleAttribute creditAmount= new DoubleAttribute(0,9999999.99,2, InformationDomainEnum.Server);
    private IntegerAttribute chargeBillLineId = new IntegerAttribute(InformationDomainEnum.Server);

    public FeesCharge()
    {
     
    }

    public double GetValueOfAmount() {
      // When the charge code's type is CREDIT or CEXTRA, a positive Amount comes back negated.
      // Example: a CREDIT line with Amount 25.00 returns -25.00, while one with Amount -10.00
      // returns -10.00 unchanged. Any other type returns Amount as stored. This path reads
      // ChargeCode.TypeAttribute.Value, so a charge code must be set first.
      if((this.ChargeCode.TypeAttribute.Value.Code=="CREDIT") || (this.ChargeCode.TypeAttribute.Value.Code=="CEXTRA"))
        if (Amount>0)
          return -Amount;
     return Amount;
    }

    /// <summary>
    /// Only eight columns are bound. The charge code entity, status, authorisation, debit, credit,
    /// bill line ID and created date are not read here.
    /// </summary>
    public override void Populate(DataRow row)
    {
      SqlBinding.BindAttribute(row, "charge_date", chargeDate);
      SqlBinding.BindAttribute(row, "charge_description", chargeDescription);
      SqlBinding.BindAttribute(row, "charge_code",code);
      SqlBinding.BindAttribute(row, "vat_rate", vatRate);
      SqlBinding.BindAttribute(row, "vat_amount", vatAmount);
      SqlBinding.BindAttribute(row, "amount", amount);
      SqlBinding.BindAttribute(row, "charge_code_type", chargeCodeType);
      SqlBinding.BindAttribute(row, "charge_code_type_abb", chargeCodeTypeAbb);
    }

	/// <summary>
	/// Builds a single Row element whose child elements appear in creation order: charge date, the
	/// charge fields, then pupil fields taken from the pupil argument. It returns the element
	/// without appending it to the document, so the caller must add it where needed.
	/// </summary>
	public virtual XmlElement ToXml(XmlDocument document,FeesPupil pupil)
    {
      XmlElement rowElement = document.CreateElement("Row");

      XmlElement columnElement = null;

      columnElement = document.CreateElement("charge_date");

      // A default DateTime (1 January of year 1) means no date was set, and the charge_date
      // element is then appended with empty text.
      if (chargeDate.Value != new DateTime(1, 1, 1))
	columnElement.InnerText = ChargeDate.ToShortDateString();
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("charge_description");
      columnElement.InnerText = ChargeDescription;
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("charge_code");
      columnElement.InnerText = Code;
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("vat_rate");
      columnElement.InnerText = VatRate.ToString();
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("vat_amount");
      columnElement.InnerText = vatAmount.ToString();
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("amount");
      columnElement.InnerText = amount.ToString();
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("charge_code_type");
      columnElement.InnerText = ChargeCodeType;
      rowElement.AppendChild(columnElement);

      // From here on, values come from the FeesPupil passed in rather than from this charge, so
      // every row for the same pupil repeats them.
      columnElement = document.CreateElement("pupil_name");
      columnElement.InnerText = pupil.PupilName;
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("charge_code_type_abb");
      columnElement.InnerText = ChargeCodeTypeAbb;
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("bill_number");
      columnElement.InnerText = pupil.BillNumber.ToString();
      rowElement.AppendChild(columnElement);

      // The boarder element is filled from pupil.RegGroup.
      columnElement = document.CreateElement("boarder");
      columnElement.InnerText = pupil.RegGroup;
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("form");
      columnElement.InnerText = pupil.Form;
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("house");
      columnElement.InnerText = pupil.House;
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("school_tier");
      columnElement.InnerText = pupil.Tier;
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("payment_type");
      columnElement.InnerText = pupil.PaymentType;
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("pupil_forename");
      columnElement.InnerText = pupil.PupilForename;
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("pupil_legal_surname");
      columnElement.InnerText = pupil.PupilLegalSurnameAttribute.Value;
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("pupil_middle_name");
      columnElement.InnerText = pupil.PupilMiddlename;
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("pupil_preferred_name");
      columnElement.InnerText = pupil.PupilPreferredName;
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("pupil_ref");
      columnElement.InnerText = pupil.PupilRef;
      rowElement.AppendChild(columnElement);

      columnElement = document.CreateElement("pupil_surname");
      columnElement.InnerText = pupil.PupilSurname;
      rowElement.AppendChild(columnElement);

      return rowElement;
    }

    /// <summary>
    /// Description reads and writes ChargeDescription, so both names share one attribute.
    /// </summary>
    public string Description
    {
      get {return ChargeDescription;}
      set {ChargeDescription = value;}
    }

    /// <summary>
    /// The ID is the bill line ID, not a value from IDFactory, so it stays at its default until
    /// ChargeBillLineId is set.
    /// </summary>
    public int ID
    {
      get {return ChargeBillLineId;}
      set {ChargeBillLineId = value;}
    }
  }
}
