/*
 * Holds flags that report which parts of the fees module setup are in place, filled from one
 * DataRow. NeedSetup combines seven of the twelve flags, and any one of them being false means
 * setup is still required. The default constructor starts the flags at false, while the DataRow
 * constructor loads all twelve through Populate.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// This entity hold information about the basic setup of the fees
	/// module.
	/// </summary>
	public class FeesSetup
	{
		/// <summary>
		/// Each flag is a BoolAttribute with no domain argument, and each is exposed only through a
		/// read-only property.
		/// </summary>
		private BoolAttribute dataTransferred = new BoolAttribute();
		private BoolAttribute dataMigrated = new BoolAttribute();
		private BoolAttribute glCodesExist = new BoolAttribute();
		private BoolAttribute chargeCodesExist = new BoolAttribute();
		private BoolAttribute paymentTypesExist = new BoolAttribute();
		private BoolAttribute transactionTypesExist = new BoolAttribute();
		private BoolAttribute vatCodesExist = new BoolAttribute();
		private BoolAttribute interestRatesExist = new BoolAttribute();
		private BoolAttribute fiscalYearsExist = new BoolAttribute();
		private BoolAttribute contactStatusesExist = new BoolAttribute();
		private BoolAttribute defaultSettingsEntered = new BoolAttribute();
		private BoolAttribute billingTermsSetup = new BoolAttribute();

		public bool DataTransferred
		{
			get{ return dataTransferred.Value; }
		}

		public bool DataMigrated
		{
			get{ return dataMigrated.Value; }
		}

		public bool GLCodesExist
		{
			get{ return glCodesExist.Value; }
		}

		public bool ChargeCodesExist
		{
			get{ return chargeCodesExist.Value; }
		}

		public bool PaymentTypesExist
		{
			get{ return paymentTypesExist.Value; }
		}

		public bool TransactionTypesExist
		{
			get{ return transactionTypesExist.Value; }
		}

		public bool VatCodesExist
		{
			get{ return vatCodesExist.Value; }
		}

		public bool InterestRatesExist
		{
			get{ return interestRatesExist.Value; }
		}

		public bool ContactStatusesExist
		{
			get{ return contactStatusesExist.Value; }
		}

		public bool DefaultSettingsEntered
		{
			get{ return defaultSettingsEntered.Value; }
		}
		
		public bool FiscalYearsExist
		{
			get{ return fiscalYearsExist.Value; }
		}

		public bool BillingTermsSetup
		{
			get{ return billingTermsSetup.Value; }
		}

		public bool NeedSetup
		{
			get
			{
				// Only these seven flags decide the result; data migration, VAT codes, interest
				// rates, fiscal years and contact statuses do not. For example, with every flag
				// true except BillingTermsSetup, the result is true.
				return (!DataTransferred) || (!GLCodesExist) || (!PaymentTypesExist) || (!TransactionTypesExist)
					|| (!ChargeCodesExist) || (!BillingTermsSetup) || (!DefaultSettingsEntered);
			}

		}

		/// <summary>
		/// Sets every flag to false except billingTermsSetup, which this constructor leaves
		/// unassigned.
		/// </summary>
		public FeesSetup()
		{
			dataTransferred.Value = false;
			dataMigrated.Value = false;
			glCodesExist.Value = false;
			chargeCodesExist.Value = false;
			paymentTypesExist.Value = false;
			transactionTypesExist.Value = false;
			vatCodesExist.Value = false;
			interestRatesExist.Value = false;
			fiscalYearsExist.Value = false;
			contactStatusesExist.Value = false;
			defaultSettingsEntered.Value = false;
		}

		/// <summary>
		/// Does not chain to the default constructor, so each flag's value comes only from binding.
		/// </summary>
		public FeesSetup(DataRow row)
		{
			Populate(row);
		}

		public void Populate(DataRow row)
		{
			// Flags are bound by column name, so their order here does not matter;
			// contactStatusesExist reads contact_status_exist, and defaultSettingsEntered reads
			// fees_default_settings_exist.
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
		}
	}
}
