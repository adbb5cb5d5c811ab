/*
 * Keeps one process-wide set of flags that say which fees configuration data is present. The flags
 * are loaded from a single database row by Populate and read through static get-only properties.
 * Only Populate writes them, so every caller sees the values from the last row bound. NeedSetup
 * combines seven of the flags into one answer.
 */
namespace SYMETRO.Entities
{
	/// <summary>
  /// This class is used to cache a set of fees configuration details so they can be quickly
  /// accessed from many different locations inside the users application such as available 
  /// menu options.
	/// </summary>
	public class FeesConfigurationCache
	{
		/// <summary>
		/// These fields are static, so all callers share one copy; the public properties only offer
		/// getters.
		/// </summary>
		static BoolAttribute dataTransferred = new BoolAttribute(InformationDomainEnum.ReadWrite);
		static BoolAttribute dataMigrated = new BoolAttribute(InformationDomainEnum.ReadWrite);
		static BoolAttribute glCodesExist = new BoolAttribute(InformationDomainEnum.ReadWrite);
		static BoolAttribute chargeCodesExist = new BoolAttribute(InformationDomainEnum.ReadWrite);
		static BoolAttribute paymentTypesExist = new BoolAttribute(InformationDomainEnum.ReadWrite);
		static BoolAttribute transactionTypesExist = new BoolAttribute(InformationDomainEnum.ReadWrite);
		static BoolAttribute vatCodesExist = new BoolAttribute(InformationDomainEnum.ReadWrite);
		static BoolAttribute interestRatesExist = new BoolAttribute(InformationDomainEnum.ReadWrite);
		static BoolAttribute fiscalYearsExist = new BoolAttribute(InformationDomainEnum.ReadWrite);
		static BoolAttribute contactStatusesExist = new BoolAttribute(InformationDomainEnum.ReadWrite);
		static BoolAttribute defaultSettingsEntered = new BoolAttribute(InformationDomainEnum.ReadWrite);
		static BoolAttribute billingTermsSetup = new BoolAttribute(InformationDomainEnum.ReadWrite);
		static BoolAttribute directDebitSetting = new BoolAttribute(InformationDomainEnum.ReadWrite);
		static BoolAttribute standingOrderSetting = new BoolAttribute(InformationDomainEnum.ReadWrite);

		#region Public Properties
		public static bool DataTransferred
		{
			get { return dataTransferred.Value; }
		}

		public static bool DataMigrated
		{
			get { return dataMigrated.Value; }
		}

		public static bool GLCodesExist
		{
			get { return glCodesExist.Value; }
		}

		public static bool ChargeCodesExist
		{
			get { return chargeCodesExist.Value; }
		}

		public static bool PaymentTypesExist
		{
			get { return paymentTypesExist.Value; }
		}

		public static bool TransactionTypesExist
		{
			get { return transactionTypesExist.Value; }
		}

		public static bool VatCodesExist
		{
			get { return vatCodesExist.Value; }
		}

		public static bool InterestRatesExist
		{
			get { return interestRatesExist.Value; }
		}
    
    public static bool ContactStatusesExist
    {
      get { return contactStatusesExist.Value; }
    }

		public static bool DefaultSettingsEntered
		{
			get { return defaultSettingsEntered.Value; }
		}

		public static bool FiscalYearsExist
		{
			get { return fiscalYearsExist.Value; }
		}

		public static bool BillingTermsSetup
		{
			get { return billingTermsSetup.Value; }
		}

    /// <summary>
    /// True when any of seven flags is false: data transferred, GL codes, payment types,
    /// transaction types, charge codes, billing terms or default settings. DataMigrated, VAT codes,
    /// interest rates, fiscal years, contact statuses and the direct debit and standing order
    /// settings play no part. For example, with every flag true except BillingTermsSetup, NeedSetup
    /// is true.
    /// </summary>
    public static bool NeedSetup
    {
      get { return 
          !DataTransferred ||
          !GLCodesExist ||
		  !PaymentTypesExist ||
		  !TransactionTypesExist ||
		  !ChargeCodesExist ||
		  !BillingTermsSetup ||
          !DefaultSettingsEntered; }
    }

		public static bool DirectDebitSetting
		{
			get { return directDebitSetting.Value; }
		}

		public static bool StandingOrderSetting
		{
			get { return standingOrderSetting.Value; }
		}
  
		#endregion

		#region Population
    
    /// <summary>
    /// Binds all fourteen flags from their columns in the row. Some column names differ from the
    /// property names, such as contact_status_exist for ContactStatusesExist and
    /// fees_default_settings_exist for DefaultSettingsEntered.
    /// </summary>
    public static void Populate(System.Data.DataRow row)
    {
      SqlBinding.BindAttribute(row, "data_transferred", dataTransferred);
	  SqlBinding.BindAttribute(row, "data_migrated", dataMigrated);
      SqlBinding.BindAttribute(row, "charge_codes_exist", chargeCodesExist);
      SqlBinding.BindAttribute(row, "payment_types_exist", paymentTypesExist);
      SqlBinding.BindAttribute(row, "transaction_types_exist", transactionTypesExist);
	  SqlBinding.BindAttribute(row, "gl_codes_exist", glCodesExist);
      SqlBinding.BindAttribute(row, "contact_status_exist", contactStatusesExist);
      SqlBinding.BindAttribute(row, "vat_codes_exist", vatCodesExist);
      SqlBinding.BindAttribute(row, "interest_rates_exist", interestRatesExist);
      SqlBinding.BindAttribute(row, "fiscal_years_exist", fiscalYearsExist);
      SqlBinding.BindAttribute(row, "fees_default_settings_exist", defaultSettingsEntered);
	  SqlBinding.BindAttribute(row, "billing_terms_exist", billingTermsSetup);
      // The direct debit and standing order flags come from fees-specific columns and do not feed
      // NeedSetup.
      SqlBinding.BindAttribute(row, "fees_dd_settings_exist", directDebitSetting);
      SqlBinding.BindAttribute(row, "fees_so_settings_exist", standingOrderSetting);
    }

		#endregion
	}
}
