/*
 * Holds fees reference data in static fields that Populate fills from a DataSet, picking each
 * table by a fixed index plus an offset, and hands it out through properties and Get methods.
 * Populate must run before any reader; until then the loaded fields are null, and readers that
 * loop over a collection throw. Some Get methods return the shared cached object itself. Others
 * build a fresh AbstractCollection filtered by codes, on-hold or active flags, or by whether a
 * process is available in Cache. A few lists are built in code rather than from tables, and a
 * small list of process names in use is kept alongside.
 */
using System ;
using System.Data ;
using SYMETRO.Entities ;
using System.Collections ;

namespace SYMETRO.Entities
{
	/// <summary>
	/// All state is static and shared by every caller in the process. Populate reassigns the
	/// table-backed fields with new objects, so references a caller took before a reload keep
	/// pointing at the old objects.
	/// </summary>
	public class FeesCache
	{				 
		/// <summary>
		/// Set to true at the very start of Populate, before any table is read, and never set back
		/// to false in this class.
		/// </summary>
		static bool initialised= false;
		
		/// <summary>
		/// Reports only that Populate has started. No reader in this class checks it before
		/// touching the cached fields.
		/// </summary>
		public static bool Initialised
		{
			get{ return initialised; }
		}
		
		/// <summary>
		/// Each constant is a table position in the DataSet passed to Populate, and the index
		/// actually read is the constant plus tableOffset. For example, with an offset of 10 the
		/// VAT code table (7) is read from Tables[17]. The highest index used is 68.
		/// </summary>
		private const int FEES_FINANCIAL_RELATION_TYPE_CATEGORY= 0;
		private const int FEES_CHARGE_ENTRY_TYPE= 1;
		private const int FEES_PAYMENT_TYPE= 2;
		private const int FEES_GL_ACCOUNT= 3;
		private const int FEES_CHARGE_CODE_TYPE= 4;
		private const int FEES_CHARGE_CODE_CALC_METHOD= 5;
		private const int FEES_CHARGE_CODE_SUMMARISE= 6;
		private const int FEES_VAT_CODE= 7;
		private const int FEES_CHARGE_CODE= 8;
		private const int FEES_BASIC_TRANSACTION_TYPE= 9;
		private const int FEES_TRANSACTION_BASE_TYPE= 10;
		private const int FEES_BATCH_STATUS= 11;
		private const int EXTENDED_CHARGE_CODE_SUMMARYS= 12;
		private const int FEES_FINANCIAL_RELATION_TYPE= 13;
		private const int FEES_CHARGE_REFERENCE= 14;
		private const int FEES_CHARGE_PROCESSING= 15;
		private const int FEES_CHARGING_SETTING= 16;
		private const int FEES_SETTING= 17;
		private const int FEES_BILL_STATIONERY= 18;
		private const int FEES_ADDITIONAL_BILL= 19;
		private const int FEES_BILL_SUB_TOTAL= 20;
		private const int FEES_BILLING_SETTING= 21;
		private const int SYMETRO_FEE_CONCESSION_TYPE= 22;
		private const int FEES_TRANSACTION_ENTRY_TYPE= 23;
		private const int FEES_DIRECT_DEBIT_CALCULATION_TYPE= 24;
		private const int FEES_PAYER_BANK_ACCOUNT= 25;
		private const int FEES_CASH_ALLOCATION= 26;	
		private const int FEES_RECEIPT_PROCESSING= 27;
		private const int FEES_TRANSACTION_SETTING= 28;
		private const int FEES_TRANSACTION_TYPE= 29;
		private const int FEES_FISCAL_CALENDAR_SUMMARY= 30;
		private const int FEES_FISCAL_CALENDAR_PERIOD= 31;
		private const int FEES_STANDING_ORDER_FREQUENCY= 32;
		private const int FEES_STANDING_ORDER_INSTALLMENT_TYPE= 33;
		private const int FEES_PUPIL_NAME_ON_BILL= 34;
		private const int FEES_BILLING_TERM= 35;
		private const int FEES_FISCAL_CALENDAR= 36;
		private const int FEES_GENERAL_LEDGER= 37;
		private const int FEES_HANDLING_CHARGE_TYPE= 38;
		private const int FEES_USER_REFERENCE= 39;
		private const int FEES_STANDING_ORDER_SETTING = 40;
		private const int FEES_DIRECT_DEBIT_CALCULATION_MODE = 41;
		private const int FEES_DIRECT_DEBIT_CALCULATION_BASE = 42;
		private const int FEES_FILE_FORMAT = 43;
		private const int FEES_DIRECT_DEBIT_SETTING = 44;
		private const int FEES_SURCHARGE_CALCULATION_TYPE= 45;
		private const int SYMETRO_FEE_CONCESSION= 46;
		private const int FEES_AUDDIS_CODE= 47;
		private const int FEES_AUDDIS_FILE_TYPE= 48;
		private const int FEES_GL_ACCOUNT_SETTING = 49;		
		private const int FEES_USERDEFINEDGROUPS = 50;
		private const int FEES_EMAIL_SETTING = 51;
		private const int FEES_CUSTOM_REPORT_TYPE = 52;  
		private const int FEES_CONCESSION_TYPE = 53;
		private const int FEES_CHARGE_CODE_GROUP_LINK = 54;
		private const int FEES_BILL_BALANCE_TYPE = 55;
		private const int FEES_BILL_ELEMENT = 56;
		private const int FEES_SOA_DOCS = 57;
		private const int FEES_DD_DOCS = 58;
		private const int FEES_PAYMENT_TYPE_CATEGORY = 59;
		private const int FEES_PAYMENT_INDICATOR = 60;
		private const int FEES_SCHOOL_BANK_ACCOUNT = 61;
		private const int FEES_COST_GROUP_CODES = 62;
		private const int FEES_GENERATE_PAYERREF = 63;
		private const int FEES_RDL_TEMPLATES = 64;
		private const int FEES_GL_INTERFACE_PLUGININFO = 65;
		private const int FEES_PAYMENT_TYPES_IN_USE = 66;
		private const int FEES_REG_TYPES = 67;
	    private const int ALL_FEES_FISCAL_CALENDAR_PERIOD = 68;
		
		private const string MSG_CACHE_NOT_INITIALISED= "FEES Cache is not initialised";
		
		/// <summary>
		/// Single-row settings objects. Populate builds each one from row 0 of its table, or with
		/// the parameterless constructor when the table has no rows, so after Populate they are
		/// non-null even for empty tables.
		/// </summary>
		private static FeesParameterCharging parameterCharging;
		private static FeesParameterSetting parameterSetting;
		private static FeesParameterGLAccountSetting parameterGLAccountSetting;
		private static FeesParameterBilling parameterBilling;
		private static FeesParameterIncome parameterIncome;
		private static FeesParameterStandingOrder parameterStandingOrder;
		private static FeesParameterDirectDebit parameterDirectDebit;
		private static FeesParameterEmailSetting parameterEmailSetting;

		/// <summary>
		/// Public static fields like these can be read or replaced by any code directly, bypassing
		/// the matching properties, and they are null until Populate assigns them.
		/// </summary>
		public static FeesFinancialRelationTypes		financialRelationTypes;
		public static FeesBatchStatuss					batchStatuss;
		/// <summary>
		/// Built from the same batch status table as batchStatuss but as a separate object created
		/// by its own constructor call.
		/// </summary>
		public static FeesBatchStatuss					chargebatchStatus;
		public static FeesFinancialRelationTypeCategorys	FeesFinancialRelationTypeCategorys;
		public static FeesBatchEnterBys					batchEnterBys;
		/// <summary>
		/// Starts from the same charge entry table as batchEnterBys, then Populate removes every
		/// entry whose code is neither "1" nor "6".
		/// </summary>
		public static FeesBatchEnterBys					batchEnterBysNew;
		public static FeesApplyChargeDatabaseFields		enterChargeDatabaseFields;
		public static FeesAwardTypes					awardTypes;		
		private static FeesGeneralLedgers				generalLedgers;		
		/// <summary>
		/// Overwritten with a new object on every read of FeesGeneralLedgerFakeNull; nothing else
		/// in this class reads it.
		/// </summary>
		private static FeesGeneralLedger				feesGeneralLedgerFakeNull;
		public static FeesChargeCodeTypes				chargeCodeTypes;
		public static FeesChargeCalculationMethods		chargeCalculationMethods;
		public static FeesChargeCodeSummarises			chargeCodeSummarises;
		public static FeesVATCodes						vatCodes;		
		private static FeesVATCode						feesVATCodeFakeNull;
		public static FeesPaymentTypes					paymentTypes;
		/// <summary>
		/// Association data that Populate hands to each charge code through
		/// repopulateChargeCodeAssociation, right after both are loaded.
		/// </summary>
		public static ChargeCodeAssociations			chargeCodeAssociations;
		private static ChargeCodes						chargeCodes;		
		/// <summary>
		/// Registration deposit types loaded from FEES_REG_TYPES; GetDepositAdvPaymentTypes filters
		/// them by code.
		/// </summary>
		private static RegistrationFeesDepositTypes		regTypes;		
		public static FeesAwards						awards;
		public static FeesTransactionTypeBasics			basicTransactionTypes;
		public static FeesTransactionTypeNormallys		defaultTransactionTypes;
		public static FeesTransactionTypeReferences		referenceToAppendTypes;
		public static FeesEndOptions					endOptions;
		public static FeesFiscalCalendarSummarys		fisclCalendarSummarys;
		public static FeesFiscalCalendarPeriods			fisclCalendarPeriods;
		
		/// <summary>
		/// Sort option lists built in code by Populate rather than from tables. The four enum-based
		/// variants differ only by the FeesSortOrderEnum value passed to the constructor.
		/// </summary>
		private static FeesSortOrderTypes				sortOrderTypes;
		private static FeesSortOrderTypes				sortAgedDebtors;
		private static FeesSortOrderTypes				miscSortOrderTypes;
		private static FeesSortOrderTypes				sortBillAudit;
		private static FeesSortOrderTypes				sortAssignBill;  
		private static FeesChargeBatchSortWithinBatchs	chargebatchsortwithinbatches;
		private static FeesPrintOptions					printOptions;
		private static FeesParameterBillingStationarySettings	parameterBillingStationarySettings;
		private static FeesCustomReportTypes				customreporttypes;
		private static FeesGlobalUpdateTypes				globalUpdateTypes;
		private static FeesGolbalUpdateActionTypes			globalUpdateActionTypes;
		private static FeesParametersChargeProcessingSettings	chargeProcessings;
		private static FeesParametersChargeReferenceSettings	chargeReferences;
		private static FeesParametersGeneratePayerRefSettings	generatePayerRefs;
		
		private static FeesImportFileTypes importFileTypes;
		private static FeesParametersAdditionalBillDetailSettings	additionalBillSettings;
		private static FeesParametersBillSubTotalSettings	billSubTotalSettings;
		/// <summary>
		/// Loaded from the transaction entry table, kept apart from the two lists built from the
		/// charge entry table.
		/// </summary>
		public static FeesBatchEnterBys					transactionBatchEnterBys;
		private static FeesDirectDebitCalculationTypes	directDebitCalculationTypes;
		private static FeesPayerBankAccounts			feesPayerBankAccounts;
		private static FeesParametersCashAllocationSettings	cashAllocationSettings;
		private static FeesParametersIncomeProcessingSettings incomeProcessingSettings;
		private static FeesTransactionTypeSummarys		transactionTypeSummarys;
		private static  FeesStandingOrderFrequencys		standingOrderFrequencys;
		private static FeesStandingOrderInstallmentTypes standingOrderInstallmentTypes;
		private static FeesGeneralLedgerApplications generalLedgerApplications;

		private static FeesParametersPupilNameSettings	parametersPupilNameSettings;
		private static FeesBillingTerms			parametersBillingTerms;
		private static FeesParametersFiscalCalendars	parametersFiscalCalendars;
		private static FeesParametersHandlingChargeSettings	handlingChargeSettings;
		private static FeesParametersUserReferenceSettings	userReferenceSettings;

		private static FeesDirectDebitCalculationMethods	directDebitCalculationMethods;
		private static FeesDirectDebitCalculationBases		directDebitCalculationBases;
		private static FeesParametersFileFormatSettings		parametersFileFormatSettings;
		private static FeesDirectDebitBACSFileTypes			directDebitBACSFileTypes;
		private static FeesParametersSurchargeCalculationSettings	parametersSurchargeCalculationSettings;
		private static FeesDirectDebitAuddisCodes			directDebitAuddisCodes;
		private static FeesDirectDebitAuddisFileTypes		directDebitAuddisFileTypes;
		private static FeesBillTypes billTypes;
		private static FeesTxnTypes txnTypes;
		private static FeesAssociatedPersonStatuses associatedPersonStatuses;
		private static FeesStudentTypes studentTypes;
		private static UserDefinedGroups userDefinedGroups;		
		private static FeesBillDetailTypes billDetailTypes;
		private static FeesBys fixBys;
		private static FeesBillElements billElements;
		private static FeesBillBalanceTypes billBalanceTypes;
		private static FeesDocumentTemplates soaDocs;
		private static FeesDocumentTemplates ddDocs;
		private static FeesParameterBank parameterBank;
		public static FeesPaymentTypeCategorys paymentTypeCategorys;
		public static FeesPaymentIndicators paymentIndicators;
		public static FeesCostGroupCodes costGroupCodes;
		public static FeesRdlTemplates rdlTemplates;
		/// <summary>
		/// A second FeesParameterGLAccountSetting, built from its own table with the two-argument
		/// constructor. It is separate from parameterGLAccountSetting.
		/// </summary>
		private static FeesParameterGLAccountSetting	gLInterfacePluginInfo;
		public static FeesPaymentTypes					paymentTypesInUse;
		/// <summary>
		/// Periods from the ALL_FEES_FISCAL_CALENDAR_PERIOD table, held apart from
		/// fisclCalendarPeriods, which comes from FEES_FISCAL_CALENDAR_PERIOD.
		/// </summary>
		private static FeesFiscalCalendarPeriods		allFiscalCalendarPeriods;
		/// <summary>
		/// Non-null after Populate even when the settings table is empty, because Populate then
		/// falls back to a default-constructed object.
		/// </summary>
		public static FeesParameterSetting ParameterSetting
		{
			get
			{
				return parameterSetting;
			}
		}

		public static FeesParameterGLAccountSetting ParameterGLAccountSetting
		{
			get
			{
				return parameterGLAccountSetting;
			}
		}
		/// <summary>
		/// Exposes the object read from the plugin info table, not the one from
		/// FEES_GL_ACCOUNT_SETTING that ParameterGLAccountSetting returns.
		/// </summary>
		public static FeesParameterGLAccountSetting GLInterfacePluginInfo
		{
			get
			{
				return gLInterfacePluginInfo;
			}
		}

		public static FeesParameterCharging ParameterCharging
		{
			get
			{
				return parameterCharging;
			}
		}

		public static FeesParameterBilling ParameterBilling
		{
			get
			{
				return parameterBilling;
			}
		}


		public static  FeesParameterIncome ParameterIncome
		{
			get
			{
				return parameterIncome;
			}
		}

		public static FeesParameterStandingOrder ParameterStandingOrder
		{
			get
			{
				return parameterStandingOrder;
			}
		}
		public static FeesParameterDirectDebit ParameterDirectDebit
		{
			get
			{
				return parameterDirectDebit;
			}
		}
		public static FeesParameterEmailSetting ParameterEmailSetting
		{
			get
			{
				return parameterEmailSetting;
			}
		}
		public static FeesParameterBank ParameterBank
		{
			get
			{
				return parameterBank;
			}
		}
		/// <summary>
		/// Each read builds a fresh ledger with ID 0, an empty description and Cache.WildcardNone
		/// as its code. It stores that object in the static field and returns it, so changes a
		/// caller makes to one result do not carry over to the next read.
		/// </summary>
		public static FeesGeneralLedger FeesGeneralLedgerFakeNull
		{
			get
			{
				feesGeneralLedgerFakeNull= new FeesGeneralLedger();
				feesGeneralLedgerFakeNull.ID= 0;
				feesGeneralLedgerFakeNull.Description= "";
				feesGeneralLedgerFakeNull.Code= SYMETRO.Entities.Cache.WildcardNone;
				return feesGeneralLedgerFakeNull;
			}
		}
		/// <summary>
		/// Same pattern as FeesGeneralLedgerFakeNull: a new VAT code with ID 0, an empty
		/// description and the none wildcard code is built and returned on every read.
		/// </summary>
		public static FeesVATCode FeesVATCodeFakeNull
		{
			get
			{
				feesVATCodeFakeNull= new FeesVATCode();
				feesVATCodeFakeNull.ID= 0;
				feesVATCodeFakeNull.Description= "";
				feesVATCodeFakeNull.Code= SYMETRO.Entities.Cache.WildcardNone;
				return feesVATCodeFakeNull;
			}
		}

		public static FeesParametersUserReferenceSettings  UserReferenceSettings
		{
			get
			{
				return userReferenceSettings;
			}
		}

		public static FeesParametersHandlingChargeSettings HandlingChargeSettings
		{
			get
			{
				return handlingChargeSettings;
			}
		}

		public static FeesStandingOrderInstallmentTypes StandingOrderInstallmentTypes
		{
			get
			{
				return standingOrderInstallmentTypes;
			}
		}
		public static FeesStandingOrderFrequencys StandingOrderFrequencys
		{
			get
			{
				return standingOrderFrequencys;
			}
		}

		public static FeesParametersChargeReferenceSettings ChargeReferences
		{
			get
			{
				return chargeReferences;
			}
		}
		public static FeesParametersChargeProcessingSettings ChargeProcessings
		{
			get
			{
				return chargeProcessings;
			}
		}
		public static FeesParametersGeneratePayerRefSettings GeneratePayerRefs
		{
			get
			{
				return generatePayerRefs;
			}
		}
		public static FeesFinancialRelationTypes FinancialRelationTypes
		{
			get
			{
				return financialRelationTypes;
			}
		}

		/// <summary>
		/// Returns the full cached set, held codes included; the charge code Get methods further
		/// down filter it.
		/// </summary>
		public static ChargeCodes ChargeCodes
		{
			get
			{
				return chargeCodes;
			}
		}
		public static RegistrationFeesDepositTypes RegTypes
		{
			get
			{
				return regTypes;
			}
		}

		public static FeesBatchStatuss BatchStatuss
		{
			get
			{
				return batchStatuss;
			}
		}

		/// <summary>
		/// Returns the public field that shares its type's name,
		/// FeesFinancialRelationTypeCategorys, so inside this class that identifier means the
		/// field, not the type.
		/// </summary>
		public static FeesFinancialRelationTypeCategorys FinancialRelationTypeCategorys
		{
			get
			{
				return FeesFinancialRelationTypeCategorys;
			}
		}

		public static FeesBatchEnterBys BatchEnterBys
		{
			get
			{
				return batchEnterBys;
			}
		}
		public static FeesBatchEnterBys BatchEnterBysNew
		{
			get
			{
				return batchEnterBysNew;
			}
		}

		public static FeesApplyChargeDatabaseFields EnterChargeDatabaseFields
		{
			get
			{
				return enterChargeDatabaseFields;
			}
		}

		public static FeesAwards Awards
		{
			get
			{
				return awards;
			}
		}

		

		public static FeesAwardTypes AwardTypes
		{
			get
			{
				return awardTypes;
			}
		}

		/// <summary>
		/// Returns the shared ledger set itself; GetGeneralLedgers gives a copy instead.
		/// </summary>
		public static FeesGeneralLedgers GeneralLedgers
		{
			get
			{
				return generalLedgers;
			}
		}
				
		public static FeesChargeCodeTypes ChargeCodeTypes
		{
			get
			{
				return chargeCodeTypes;
			}
		}

		public static FeesChargeCalculationMethods ChargeCalculationMethods
		{
			get
			{
				return chargeCalculationMethods;
			}
		}

		public static FeesChargeCodeSummarises ChargeCodeSummarises
		{
			get
			{
				return chargeCodeSummarises;
			}
		}

		/// <summary>
		/// Shared VAT code set; GetVatCodes returns a copy of it.
		/// </summary>
		public static FeesVATCodes   VatCodes
		{
			get
			{
				return vatCodes;
			}
		}

		/// <summary>
		/// Full payment type list with no direct debit filtering; GetPaymentTypes applies the
		/// process availability check.
		/// </summary>
		public static FeesPaymentTypes PaymentTypes
		{
			get
			{
				return paymentTypes;
			}
		}
		
		public static FeesTransactionTypeBasics BasicTransactionTypes
		{
			get
			{
				return basicTransactionTypes;
			}
		}

		public static FeesTransactionTypeNormallys DefaultTransactionTypes
		{
			get
			{
				return defaultTransactionTypes;
			}
		}

		public static FeesTransactionTypeReferences ReferenceToAppendTypes
		{
			get
			{
				return referenceToAppendTypes;
			}
		}

		public static FeesEndOptions EndOptions
		{
			get
			{
				return endOptions;
			}
		}

		public static FeesFiscalCalendarSummarys FiscalCalendarSummarys
		{
			get
			{
				return fisclCalendarSummarys;
			}
		}

		/// <summary>
		/// Periods from FEES_FISCAL_CALENDAR_PERIOD; AllFiscalCalendarPeriods comes from a
		/// different table.
		/// </summary>
		public static FeesFiscalCalendarPeriods FiscalCalendarPeriods
		{
			get
			{
				return fisclCalendarPeriods;
			}
			
		}

		public static FeesBillBalanceTypes BillBalanceTypes
		{
			get
			{
				return billBalanceTypes;
			}
		}

		public static FeesBillElements BillElements
		{
			get
			{
				return billElements;
			}
		}

		public static FeesSortOrderTypes SortOrderTypes
		{
			get
			{
				return sortOrderTypes;
			}
		}

		public static FeesSortOrderTypes SortAgedDebtors
		{
			get
			{
				return sortAgedDebtors;
			}
		}

		public static FeesSortOrderTypes MiscSortOrderTypes
		{
			get
			{
				return miscSortOrderTypes;
			}
		}

		public static FeesSortOrderTypes SortBillAudit
		{
			get
			{
				return sortBillAudit;
			}
		}

		public static FeesSortOrderTypes SortAssignBill
		{
			get
			{
				return sortAssignBill;
			}
		}

	
		public static FeesPrintOptions PrintOptions
		{
			get
			{
				return printOptions;
			}
		}

		public static FeesParameterBillingStationarySettings ParameterBillingStationarySettings
		{
			get
			{
				return parameterBillingStationarySettings;
			}
		}

		public static FeesCustomReportTypes CustomReportTypes
		{
			get
			{
				return customreporttypes;
			}
		}

		public static FeesGlobalUpdateTypes GlobalUpdateTypes
		{
			get
			{
				return globalUpdateTypes;
			}
		}
		public static FeesImportFileTypes ImportFileTypes
		{
			get
			{
				return importFileTypes;
			}
		}
		public static FeesGolbalUpdateActionTypes GlobalUpdateActionTypes
		{
			get
			{
				return globalUpdateActionTypes;
			}
		}

		public static FeesStudentTypes StudentTypes
		{
			get
			{
				return studentTypes;
			}
		}
		public static FeesParametersBillSubTotalSettings BillSubTotalSettings
		{
			get
			{
				return billSubTotalSettings;
			}
		}
		public static FeesParametersAdditionalBillDetailSettings AdditionalBillSettings
		{
			get
			{
				return additionalBillSettings;
			}
		}
		public static FeesBatchEnterBys TransactionBatchEnterBys
		{
			get
			{
				return transactionBatchEnterBys;
			}
		}
		public static FeesDirectDebitCalculationTypes DirectDebitCalculationTypes
		{
			get
			{
				return directDebitCalculationTypes;
			}
		}
		/// <summary>
		/// The property has the same name as its type, so within this class FeesPayerBankAccounts
		/// refers to this property, as GetFeesPayerBankAccounts relies on.
		/// </summary>
		public static FeesPayerBankAccounts FeesPayerBankAccounts
		{
			get
			{
				return feesPayerBankAccounts;
			}
		}
		public static FeesParametersCashAllocationSettings CashAllocationSettings
		{
			get
			{
				return cashAllocationSettings;
			}
		}
		public static FeesParametersIncomeProcessingSettings IncomeProcessingSettings
		{
			get
			{
				return incomeProcessingSettings;
			}
		}
		public static FeesTransactionTypeSummarys TransactionTypeSummarys
		{
			get
			{
				return transactionTypeSummarys;
			}
		}
		/// <summary>
		/// Builds a new list on every read, keeping payment types whose category code is "DD", "SO"
		/// or "EQDD". Unlike GetPaymentTypes, it does not check whether the direct debit process is
		/// available.
		/// </summary>
		public static FeesPaymentTypes DirectDebitPaymentTypes
		{
			get
			{
				FeesPaymentTypes dirDebPaymentTypes=new FeesPaymentTypes();
				foreach(FeesPaymentType paymentTypeItem in paymentTypes.Value)
				{
					if (paymentTypeItem.PaymentTypeCategory.CodeAttribute.Value=="DD" || paymentTypeItem.PaymentTypeCategory.CodeAttribute.Value =="SO" ||paymentTypeItem.PaymentTypeCategory.CodeAttribute.Value =="EQDD")
						dirDebPaymentTypes.Value.Add(paymentTypeItem);
				}				
				return dirDebPaymentTypes;
				
			}
		}
		/// <summary>
		/// Builds a new list of the payment types whose Code renders as "6" through ToString. The
		/// comparison is on that string form, so a Code with any other text representation is left
		/// out.
		/// </summary>
		public static FeesPaymentTypes StandingOrderPaymentTypes
		{
			get
			{
				FeesPaymentTypes standOrderPaymentTypes=new FeesPaymentTypes();
				foreach(FeesPaymentType paymentTypeItem in paymentTypes.Value)
				{
					if (paymentTypeItem.Code.ToString() == "6")
						standOrderPaymentTypes.Value.Add(paymentTypeItem);
				}				
				return standOrderPaymentTypes;
				
			}
		}

		public static FeesGeneralLedgerApplications GeneralLedgerApplications
		{
			get
			{
				return generalLedgerApplications;
			}
		}
		
		public static FeesParametersPupilNameSettings ParametersPupilNameSettings
		{
			get
			{
				return parametersPupilNameSettings;
			}
		}
		public static FeesBillingTerms ParametersBillingTerms
		{
			get
			{
				return parametersBillingTerms;
			}
		}
		public static FeesParametersFiscalCalendars ParametersFiscalCalendars
		{
			get
			{
				return parametersFiscalCalendars;
			}
		}

		public static FeesDirectDebitCalculationMethods DirectDebitCalculationMethods
		{
			get
			{
				return directDebitCalculationMethods;
			}
		}
		public static FeesDirectDebitCalculationBases DirectDebitCalculationBases
		{
			get
			{
				return directDebitCalculationBases;
			}
		}
		public static FeesParametersFileFormatSettings ParametersFileFormatSettings
		{
			get
			{
				return parametersFileFormatSettings;
			}
		}
		public static FeesDirectDebitBACSFileTypes DirectDebitBACSFileTypes
		{
			get
			{
				return directDebitBACSFileTypes;
			}
		}
		public static FeesParametersSurchargeCalculationSettings ParametersSurchargeCalculationSettings
		{
			get
			{
				return parametersSurchargeCalculationSettings;
			}
		}
		public static FeesDirectDebitAuddisCodes DirectDebitAuddisCodes
		{
			get
			{
				return directDebitAuddisCodes;
			}
		}
		public static FeesDirectDebitAuddisFileTypes DirectDebitAuddisFileTypes
		{
			get
			{
				return directDebitAuddisFileTypes;
			}
		}
		public static FeesAssociatedPersonStatuses AssociatedPersonStatuses
		{
			get
			{
				return associatedPersonStatuses;

			}
		}
		public static FeesBillTypes BillTypes
		{
			get
			{
				return billTypes;
			}
		}
		public static FeesBys FixBreakupTypes
		{
			get
			{
				return fixBys;
			}
		}
		public static UserDefinedGroups UserDefinedGroups
		{
			get
			{
				return userDefinedGroups;
			}
		}
		public static FeesPaymentTypeCategorys PaymentTypeCategorys
		{
			get{return paymentTypeCategorys;}
		}
		public static FeesPaymentIndicators PaymentIndicators
		{
			get{return paymentIndicators;}
		}
		public static FeesCostGroupCodes CostGroupCodes
		{
			get{return costGroupCodes;}
		}
		public static FeesRdlTemplates RdlTemplates
		{
			get{return rdlTemplates;}
		}
		/// <summary>
		/// Unfiltered in-use payment types; GetPaymentTypesInUse applies the direct debit
		/// availability check on top.
		/// </summary>
		public static FeesPaymentTypes PaymentTypesInUse
		{
			get{return paymentTypesInUse;}
		}
		public static FeesFiscalCalendarPeriods AllFiscalCalendarPeriods
		{
			get{return allFiscalCalendarPeriods;}
		}
			
		/// <summary>
		/// Getters of this shape return the cached object itself, typed as AbstractCollection. A
		/// caller that adds or removes items therefore changes the shared cache seen by every later
		/// caller.
		/// </summary>
		public static AbstractCollection GetUserReferenceSettings()
		{
			return userReferenceSettings;
		}
		public static AbstractCollection GetHandlingChargeSettings()
		{
			return handlingChargeSettings;
		}
		public static AbstractCollection GetStandingOrderInstallmentTypes()
		{
			return standingOrderInstallmentTypes;
		}

		public static AbstractCollection GetStandingOrderFrequencys()
		{
			return standingOrderFrequencys;
		}
		public static AbstractCollection GetChargeReferences()
		{
			return chargeReferences;
		}
		public static AbstractCollection GetChargeProcessings()
		{
			return chargeProcessings;
		}
		public static AbstractCollection GetGeneratePayerRefs()
		{
			return generatePayerRefs;
		}
		/// <summary>
		/// Copies the entries into a new AbstractCollection, unlike the neighbouring getters, so
		/// callers can alter the result without touching the cache. The local variable shadows the
		/// static field, which is why the loop reads FeesCache.financialRelationTypes.
		/// </summary>
		public static AbstractCollection GetFinancialRelationTypes()
		{
			AbstractCollection financialRelationTypes=new AbstractCollection();
			foreach(FeesFinancialRelationType financialRelationType in FeesCache.financialRelationTypes.Value)
				financialRelationTypes.Add(financialRelationType);
			return financialRelationTypes;
		}

		public static AbstractCollection GetBatchStatuss()
		{
			return batchStatuss;
		}

		public static AbstractCollection GetFinancialRelationTypeCategories()
		{
			return FeesFinancialRelationTypeCategorys;
		}

		public static AbstractCollection GetBatchEnterBys()
		{
			return batchEnterBys;
		}
		public static AbstractCollection GetBatchEnterBysNew()
		{
			return batchEnterBysNew;
		}

		public static AbstractCollection GetEnterChargeDatabaseFields()
		{
			return enterChargeDatabaseFields;
		}

		public static AbstractCollection GetAwardTypes()
		{
			return awardTypes;
		}


		

		/// <summary>
		/// Copy of all general ledgers in cache order. The local name shadows the field, hence the
		/// qualified FeesCache.generalLedgers in the loop.
		/// </summary>
		public static AbstractCollection GetGeneralLedgers()
		{
			AbstractCollection generalLedgers= new AbstractCollection();
			foreach( FeesGeneralLedger generalLedgerItem in FeesCache.generalLedgers.Value )
				generalLedgers.Add( generalLedgerItem );

			return generalLedgers;
		}
				
		public static AbstractCollection GetChargeCodeTypes()
		{
			return chargeCodeTypes;
		}

		public static AbstractCollection GetBillBalanceTypes()
		{
			return billBalanceTypes;
		}
		public static AbstractCollection GetBillElements()
		{
			return billElements;
		}

		public static AbstractCollection GetChargeCalculationMethods()
		{
			return chargeCalculationMethods;
		}

		public static AbstractCollection GetChargeCodeSummarises()
		{
			return chargeCodeSummarises;
		}


		/// <summary>
		/// Copy of every VAT code in cache order, with no filtering.
		/// </summary>
		public static AbstractCollection GetVatCodes()
		{
			AbstractCollection vatCodeList= new AbstractCollection();
			foreach( FeesVATCode vatCode in vatCodes.Value )
				vatCodeList.Add( vatCode );

			return vatCodeList;
		}


		
		/// <summary>
		/// Payment types whose category code is "DD", "SO" or "EQDD" are kept only when
		/// Cache.ProcessAvailable("FeesDirectDebits") is true; all others are always kept. Example:
		/// types with category codes DD, X and SO give all three when the process is available, and
		/// only the X type when it is not.
		/// </summary>
		public static AbstractCollection GetPaymentTypes()
		{
			AbstractCollection paymentTypes= new AbstractCollection();
			foreach( FeesPaymentType paymentType in FeesCache.paymentTypes.Value )
			{
				if (paymentType.PaymentTypeCategory.CodeAttribute.Value=="DD" || paymentType.PaymentTypeCategory.CodeAttribute.Value =="SO" ||paymentType.PaymentTypeCategory.CodeAttribute.Value =="EQDD")
				{
					// Asked once for each matching item, so the answer comes from Cache at the
					// moment of each pass rather than being read once per call.
					if(Cache.ProcessAvailable("FeesDirectDebits"))
						paymentTypes.Add(paymentType);
				}
				else
				{
					paymentTypes.Add( paymentType );
				}
			}
			return paymentTypes;
		}
		/// <summary>
		/// Copy of every fiscal calendar summary, each a FeesFiscalCalendarSummary entry, in cache
		/// order.
		/// </summary>
		public static AbstractCollection GetFiscalYears()
		{
			AbstractCollection fiscalyears= new AbstractCollection();
			foreach( FeesFiscalCalendarSummary fisclcalsummary in FeesCache.fisclCalendarSummarys.Value )
				fiscalyears.Add( fisclcalsummary );
			return fiscalyears;
		}
		/// <summary>
		/// Copy of every period in fisclCalendarPeriods; GetAllFiscalPeriods reads the other period
		/// table.
		/// </summary>
		public static AbstractCollection GetFiscalPeriods()
		{
			AbstractCollection fiscalperiods= new AbstractCollection();
			foreach( FeesFiscalCalendarPeriod fisclcalperiod in FeesCache.fisclCalendarPeriods.Value )
				fiscalperiods.Add( fisclcalperiod );
			return fiscalperiods;
		}
		
		/// <summary>
		/// Same filter as the DirectDebitPaymentTypes property, but returned as an
		/// AbstractCollection and without any process availability check.
		/// </summary>
		public static AbstractCollection GetDirectDebitPaymentTypes()
		{
			AbstractCollection dirDebPaymentTypes= new AbstractCollection();
			foreach( FeesPaymentType pkpaymentType in paymentTypes.Value )
			{
				if (pkpaymentType.PaymentTypeCategory.CodeAttribute.Value=="DD" || pkpaymentType.PaymentTypeCategory.CodeAttribute.Value =="SO"||pkpaymentType.PaymentTypeCategory.CodeAttribute.Value =="EQDD")
					dirDebPaymentTypes.Add( pkpaymentType );
			}				
			return dirDebPaymentTypes;
		}
		

	
		/// <summary>
		/// Copy of the charge codes whose OnHold flag is false. Held codes are also left out of
		/// every filtered charge code list below; only GetAllChargeCodeSummarys includes them.
		/// </summary>
		public static AbstractCollection GetChargeCodes()
		{
			AbstractCollection chargeCodes= new AbstractCollection();
			foreach( ChargeCode chargeCodeItem in FeesCache.chargeCodes )
			{
				if( ! chargeCodeItem.OnHoldAttribute.Value )
				{
					chargeCodes.Add( chargeCodeItem );
				}
			}

			return chargeCodes;
		}

		/// <summary>
		/// Non-held charge codes whose calculation method code is "IN", returned as a typed
		/// ChargeCodes collection rather than an AbstractCollection.
		/// </summary>
		public static ChargeCodes GetChargeCodesSurcharge()
		{
			ChargeCodes chargeCodeSurcharges= new ChargeCodes();
			foreach( ChargeCode chargeCodeItem in FeesCache.chargeCodes )
			{
				if( ! chargeCodeItem.OnHoldAttribute.Value && chargeCodeItem.CalculationMethodAttribute.Value.Code=="IN")
				{
					chargeCodeSurcharges.Add( chargeCodeItem );
				}
			}

			return chargeCodeSurcharges;
		}

		/// <summary>
		/// Same "IN" filter as GetChargeCodesSurcharge, narrowed further by the interim flag.
		/// </summary>
		public static ChargeCodes GetChargeCodesSurcharge_byInterim(bool interim)
		{
			ChargeCodes chargeCodeSurcharges= new ChargeCodes();
			foreach( ChargeCode chargeCodeItem in FeesCache.chargeCodes )
			{
				if( ! chargeCodeItem.OnHoldAttribute.Value && chargeCodeItem.CalculationMethodAttribute.Value.Code=="IN")
				{
					// The test interim || Interim == interim lets true pass every non-held "IN"
					// code, while false passes only codes whose Interim is false. Example: code A
					// with Interim true and code B with Interim false give A and B for true, and
					// only B for false.
					if(interim || chargeCodeItem.Interim == interim)
					{
						chargeCodeSurcharges.Add( chargeCodeItem );
					}
				}
			}

			return chargeCodeSurcharges;
		}

		/// <summary>
		/// Among non-held codes, this is the complement of GetChargeCodesSurcharge: every code
		/// whose calculation method code is not "IN".
		/// </summary>
		public static AbstractCollection GetNonSurchargeChargeCodes()
		{
			AbstractCollection chargeCodes= new AbstractCollection();
			foreach( ChargeCode chargeCodeItem in FeesCache.chargeCodes )
			{
				if( ! chargeCodeItem.OnHoldAttribute.Value && chargeCodeItem.CalculationMethodAttribute.Value.Code != "IN" )
				{
					chargeCodes.Add( chargeCodeItem );
				}
			}

			return chargeCodes;
		}

		/// <summary>
		/// Same interim rule as GetChargeCodesSurcharge_byInterim, but applied to non-"IN" codes:
		/// true keeps all of them, false keeps only those with Interim false.
		/// </summary>
		public static AbstractCollection GetNonSurchargeChargeCodes_byInterim(bool interim)
		{
			AbstractCollection chargeCodes= new AbstractCollection();

			foreach( ChargeCode chargeCodeItem in FeesCache.chargeCodes )
			{
				if( ! chargeCodeItem.OnHoldAttribute.Value && chargeCodeItem.CalculationMethodAttribute.Value.Code != "IN" )
				{
					if(interim || chargeCodeItem.Interim == interim)
					{
						chargeCodes.Add( chargeCodeItem );
					}
				}
			}

			return chargeCodes;
		}

		/// <summary>
		/// Drops held codes and those whose calculation method code is "IN" or "VP"; every other
		/// method code is kept.
		/// </summary>
		public static AbstractCollection GetChargeCodesForGridEnrty()
		{
			AbstractCollection chargeCodes= new AbstractCollection();
			foreach( ChargeCode chargeCodeItem in FeesCache.chargeCodes )
			{
				if( ! chargeCodeItem.OnHoldAttribute.Value && chargeCodeItem.CalculationMethodAttribute.Value.Code != "IN" && chargeCodeItem.CalculationMethodAttribute.Value.Code != "VP")
				{
					chargeCodes.Add( chargeCodeItem );
				}
			}
			return chargeCodes;
		}
		/// <summary>
		/// Keeps non-held codes whose calculation method code is "VA" and whose Type code equals
		/// the CREDIT constant. All three tests must hold for a code to be added.
		/// </summary>
		public static AbstractCollection GetChargeCodesForApplyRefund()
		{
			AbstractCollection chargeCodes= new AbstractCollection();
			foreach( ChargeCode chargeCodeItem in FeesCache.chargeCodes )
			{
				if( ! chargeCodeItem.OnHoldAttribute.Value && chargeCodeItem.CalculationMethodAttribute.Value.Code == "VA" &&chargeCodeItem.Type.Code==CREDIT)
				{
					chargeCodes.Add( chargeCodeItem );
				}
			}
			return chargeCodes;
		}

		/// <summary>
		/// Builds a new list on every call. It starts with two synthetic entries, any first and
		/// then none, followed by every cached award in order.
		/// </summary>
		public static AbstractCollection GetAwards()
		{
			AbstractCollection awards= new AbstractCollection();

			FeesAward feesAwardAny= new FeesAward();
			// The any entry gets ID int.MaxValue - 1 and the none entry int.MaxValue, with the
			// wildcard codes from Cache. Active is set to the string form of true, "True".
			feesAwardAny.ID= int.MaxValue - 1;
			feesAwardAny.Description= ANY_STRING;
			feesAwardAny.Code= SYMETRO.Entities.Cache.WildcardAny;
			feesAwardAny.Active = true.ToString();
			awards.Add( feesAwardAny );

			FeesAward feesAwardNone= new FeesAward();
			feesAwardNone.ID= int.MaxValue;
			feesAwardNone.Description= NONE_STRING;
			feesAwardNone.Code= SYMETRO.Entities.Cache.WildcardNone;
			feesAwardNone.Active = true.ToString();
			awards.Add( feesAwardNone );

			foreach( FeesAward award in FeesCache.awards.Value )
				awards.Add( award );

			return awards;
		}

		public static AbstractCollection GetBasicTransactionTypes()
		{
			return basicTransactionTypes;
		}

		public static AbstractCollection GetDefaultTransactionTypes()
		{
			return defaultTransactionTypes;
		}

		public static AbstractCollection GetReferenceToAppendTypes()
		{
			return referenceToAppendTypes;
		}

		public static AbstractCollection GetEndOptions()
		{
			return endOptions;
		}

		

		public static AbstractCollection GetSortOrderTypes()
		{
			return sortOrderTypes;
		}

		public static AbstractCollection GetSortOrderBillAudit()
		{
			return sortBillAudit;
		}

		

		public static AbstractCollection GetMiscSortOrderTypes()
		{
			return miscSortOrderTypes;
		}

		public static AbstractCollection GetSortOrderAgedDebtors()
		{
			return sortAgedDebtors;
		}

		public static AbstractCollection GetSortOrderAssignBills()
		{
			return sortAssignBill;
		}
		/// <summary>
		/// Built in code by Populate, with no table behind it.
		/// </summary>
		public static AbstractCollection GetChargeBatchSortWithinBatches()
		{
			return chargebatchsortwithinbatches;
		}

		public static AbstractCollection GetPrintOptionTypes()
		{
			return printOptions;
		}

		public static AbstractCollection GetParameterBillingStationarySettings()
		{
			return parameterBillingStationarySettings;
		}

		public static AbstractCollection GetCustomReportTypes()
		{
			return customreporttypes;
		}

		public static AbstractCollection GetGlobalUpdateTypes()
		{
			return globalUpdateTypes;
		}
		public static AbstractCollection GetImportFileTypes()
		{
			return importFileTypes;
		}
		public static AbstractCollection GetGlobalUpdateActionTypes()
		{
			return globalUpdateActionTypes;
		}
		public static AbstractCollection GetParametersAdditionalBillDetailSettings()
		{
			return additionalBillSettings;
		}
		public static AbstractCollection GetParameterBillingSubTotalSettings()
		{
			return billSubTotalSettings;

		}
		public static AbstractCollection GetTransactionBatchEnterBys()
		{
			return transactionBatchEnterBys;
		}
		public static AbstractCollection GetDirectDebitCalculationTypes()
		{
			return directDebitCalculationTypes;
		}
		/// <summary>
		/// Copy of all payer bank accounts, read through the FeesPayerBankAccounts property.
		/// </summary>
		public static AbstractCollection GetFeesPayerBankAccounts()
		{
			AbstractCollection payerBankAccounts= new AbstractCollection();
			foreach( FeesPayerBankAccount payerBankAccount in FeesPayerBankAccounts.Value )
			{
				payerBankAccounts.Add(payerBankAccount );
			}
			
			return payerBankAccounts;
		}
		public static AbstractCollection GetCashAllocationSettings()
		{
			return cashAllocationSettings;
		}
		public static AbstractCollection GetIncomeProcessingSettings()
		{
			return incomeProcessingSettings;
		}
		/// <summary>
		/// Only summaries whose Active flag is true; GetAllTransactionTypes below returns the same
		/// source unfiltered.
		/// </summary>
		public static AbstractCollection GetTransactionTypeSummarys()
		{
			AbstractCollection transactionTypeSum= new AbstractCollection();
			foreach( FeesTransactionTypeSummary transactionTypeSumItem in FeesCache.transactionTypeSummarys.Value)
			{
				if(transactionTypeSumItem.Active)
				{
					transactionTypeSum.Add( transactionTypeSumItem );
				}


			}
			return transactionTypeSum;
		}
		public static AbstractCollection GetAllTransactionTypes()
		{
			AbstractCollection transactionTypeSum= new AbstractCollection();
			foreach( FeesTransactionTypeSummary transactionTypeSumItem in FeesCache.transactionTypeSummarys.Value)
			{
				transactionTypeSum.Add( transactionTypeSumItem );
			}
			return transactionTypeSum;
		}
		/// <summary>
		/// Goes through the property, so it returns the same shared object as the direct-field
		/// getters do.
		/// </summary>
		public static AbstractCollection GetGeneralLedgerApplications()
		{
			return GeneralLedgerApplications;
		}

		public static AbstractCollection GetParametersPupilNameSettings()
		{
			return ParametersPupilNameSettings;
		}
		public static AbstractCollection GetParametersBillingTerms()
		{
			return parametersBillingTerms;
		}
		public static AbstractCollection GetParametersFiscalCalendars()
		{
			return parametersFiscalCalendars;
		}

		public static AbstractCollection GetDirectDebitCalculationMethods()
		{
			return directDebitCalculationMethods;
		}
		public static AbstractCollection GetDirectDebitCalculationBases()
		{
			return directDebitCalculationBases;
		}
		public static AbstractCollection GetFileFormatSettings()
		{
			return parametersFileFormatSettings;
		}
		public static AbstractCollection GetDirectDebitBACSFileTypes()
		{
			return directDebitBACSFileTypes;
		}
		public static AbstractCollection GetSurchargeCalculationSettings()
		{
			return parametersSurchargeCalculationSettings;
		}
		/// <summary>
		/// Copies every charge code, held ones included, with no filter at all.
		/// </summary>
		public static AbstractCollection GetAllChargeCodeSummarys()
		{
			AbstractCollection chargeCodes= new AbstractCollection();
			foreach( ChargeCode chargeCodeItem in FeesCache.chargeCodes )
				chargeCodes.Add( chargeCodeItem );

			return chargeCodes;
		}
		public static AbstractCollection GetDirectDebitAuddisCodes()
		{
			return directDebitAuddisCodes;
		}
		public static AbstractCollection GetDirectDebitAuddisFileTypes()
		{
			return directDebitAuddisFileTypes;
		}
		public static AbstractCollection GetPersonStatuses()
		{
			return associatedPersonStatuses;
		}
		public static AbstractCollection GetBillTypes()
		{
			return billTypes;
		}
		public static AbstractCollection GetFixBys()
		{
			return fixBys;
		}
		public static AbstractCollection GetTxnTypes()
		{
			return txnTypes;
		}
		public static AbstractCollection GetStudentTypes()
		{
			return studentTypes;
		}

		/// <summary>
		/// Returns the shared object through the UserDefinedGroups property.
		/// </summary>
		public static AbstractCollection GetUserDefinedGroups()
		{
			return UserDefinedGroups;
		}
		public static AbstractCollection GetBillDetailTypes()
		{
			return billDetailTypes;
		}
		/// <summary>
		/// Both template getters return FeesDocumentTemplates objects, but each comes from its own
		/// table (FEES_SOA_DOCS and FEES_DD_DOCS).
		/// </summary>
		public static AbstractCollection GetSOATemplates()
		{
			return soaDocs;
		}
		public static AbstractCollection GetDDTemplates()
		{
			return ddDocs;
		}
		public static AbstractCollection GetPaymentTypeCategorys()
		{
			return paymentTypeCategorys;
		}
		public static AbstractCollection GetPaymentIndicators()
		{
			return paymentIndicators;
		}
		/// <summary>
		/// Keeps only entries whose ActiveAttribute is true. It iterates costGroupCodes itself
		/// rather than a Value list, unlike most copies here.
		/// </summary>
		public static AbstractCollection GetCostGroupCodes()
		{
			AbstractCollection activeCostGroupCodes= new AbstractCollection();
			foreach (FeesCostGroupCode costGroupItem in costGroupCodes)
			{
				if( costGroupItem.ActiveAttribute.Value)
				{
					activeCostGroupCodes.Add(costGroupItem);
				}
			}
			return activeCostGroupCodes;
		}

		public static AbstractCollection GetRdlTemplateNames()
		{
			return rdlTemplates;
		}
		/// <summary>
		/// Same direct debit availability rule as GetPaymentTypes, applied to the in-use payment
		/// type table instead of the full payment type list.
		/// </summary>
		public static AbstractCollection GetPaymentTypesInUse()
		{
			AbstractCollection paymentTypesInUse= new AbstractCollection();
			foreach( FeesPaymentType paymentType in FeesCache.paymentTypesInUse.Value )
			{
				if (paymentType.PaymentTypeCategory.CodeAttribute.Value=="DD" || paymentType.PaymentTypeCategory.CodeAttribute.Value =="SO" || paymentType.PaymentTypeCategory.CodeAttribute.Value =="EQDD")
				{
					if(Cache.ProcessAvailable("FeesDirectDebits"))
						paymentTypesInUse.Add(paymentType);
				}
				else
				{
					paymentTypesInUse.Add( paymentType );
				}
			}
			return paymentTypesInUse;
		}
		/// <summary>
		/// Keeps registration deposit types whose Code is exactly "DEP" or "ADVPAY". This is
		/// case-sensitive string equality, so "dep" would not match.
		/// </summary>
		public static AbstractCollection GetDepositAdvPaymentTypes()
		{
			AbstractCollection deppaymentTypes = new AbstractCollection();
			
			foreach(RegistrationFeesDepositType reptypeitem in regTypes)
			{
				if (reptypeitem.Code == "DEP" || reptypeitem.Code == "ADVPAY")
				{
					deppaymentTypes.Add( reptypeitem );
				}
			}
			return deppaymentTypes;

		}

        /// <summary>
        /// Copy of every period from the all-periods table; GetFiscalPeriods reads
        /// fisclCalendarPeriods instead.
        /// </summary>
        public static AbstractCollection GetAllFiscalPeriods()
        {
            AbstractCollection fiscalperiods = new AbstractCollection();
            foreach (FeesFiscalCalendarPeriod fisclcalperiod in FeesCache.allFiscalCalendarPeriods.Value)
                fiscalperiods.Add(fisclcalperiod);
            return fiscalperiods;
        }

		/// <summary>
		/// Loads with an offset of 0, so table indexes equal the constants.
		/// </summary>
		public static void Populate( DataSet selections )
		{
			Populate (selections, 0);
		}

		/// <summary>
		/// Rebuilds the cache from the DataSet, picking each table as its constant plus
		/// tableOffset. The DataSet therefore needs at least tableOffset + 69 tables. A missing
		/// index makes the Tables indexer throw before the remaining fields are reassigned, leaving
		/// some fields new and some from the previous load.
		/// </summary>
		public static void Populate( DataSet selections,
									int tableOffset )
		{
			// Set first, so Initialised reports true from this point on, even if a later table
			// read throws.
			initialised= true;
            
			FeesFinancialRelationTypeCategorys= new FeesFinancialRelationTypeCategorys( selections.Tables[FEES_FINANCIAL_RELATION_TYPE_CATEGORY + tableOffset] );
			batchEnterBys= new FeesBatchEnterBys( selections.Tables[ FEES_CHARGE_ENTRY_TYPE + tableOffset] );
			// A separate instance from the same table, so it can be trimmed without changing
			// batchEnterBys.
			batchEnterBysNew= new FeesBatchEnterBys( selections.Tables[ FEES_CHARGE_ENTRY_TYPE + tableOffset] );
			// A third copy is walked while batchEnterBysNew is trimmed, so the loop never
			// enumerates the collection it removes from.
			FeesBatchEnterBys tempBatchEnterBy=new FeesBatchEnterBys(selections.Tables[ FEES_CHARGE_ENTRY_TYPE + tableOffset]);
			foreach(FeesBatchEnterBy batchEnterByy in tempBatchEnterBy)
			{
				// Example: codes 1, 2, 6 and 9 leave batchEnterBysNew holding only 1 and 6. Remove
				// is given the code string, not the item.
				if (batchEnterByy.CodeAttribute.Value != "1" && batchEnterByy.CodeAttribute.Value != "6")
				{
					batchEnterBysNew.Remove(batchEnterByy.CodeAttribute.Value);
				}
			}
			paymentTypeCategorys= new FeesPaymentTypeCategorys( selections.Tables[FEES_PAYMENT_TYPE_CATEGORY + tableOffset] );
			paymentTypes= new FeesPaymentTypes( selections.Tables[ FEES_PAYMENT_TYPE + tableOffset ] );
			generalLedgers= new FeesGeneralLedgers( selections.Tables[ FEES_GL_ACCOUNT + tableOffset ] );
			chargeCodeTypes= new FeesChargeCodeTypes( selections.Tables[ FEES_CHARGE_CODE_TYPE + tableOffset ] );
			chargeCalculationMethods= new FeesChargeCalculationMethods( selections.Tables[ FEES_CHARGE_CODE_CALC_METHOD + tableOffset ] );
			chargeCodeSummarises= new FeesChargeCodeSummarises( selections.Tables[FEES_CHARGE_CODE_SUMMARISE + tableOffset] );
			vatCodes= new FeesVATCodes( selections.Tables[ FEES_VAT_CODE + tableOffset ] );
			basicTransactionTypes= new FeesTransactionTypeBasics( selections.Tables[ FEES_BASIC_TRANSACTION_TYPE + tableOffset ] );
			defaultTransactionTypes= new FeesTransactionTypeNormallys( selections.Tables[ FEES_TRANSACTION_BASE_TYPE + tableOffset ] );
			// Built with no table; its contents come from the type's own constructor.
			referenceToAppendTypes= new FeesTransactionTypeReferences( );
			batchStatuss= new FeesBatchStatuss( selections.Tables[ FEES_BATCH_STATUS + tableOffset ] );
			chargeCodes= new ChargeCodes( selections.Tables[ FEES_CHARGE_CODE + tableOffset ] );
            chargeCodeAssociations = new ChargeCodeAssociations(selections.Tables[FEES_CHARGE_CODE_GROUP_LINK+ tableOffset]);
            // chargeCodes and chargeCodeAssociations must both be assigned before this call, since
            // it walks chargeCodes and hands each one chargeCodeAssociations. Moving it above
            // either assignment would use a null or stale field.
            repopulateChargeCodeAssociation();

			financialRelationTypes= new FeesFinancialRelationTypes( selections.Tables[ FEES_FINANCIAL_RELATION_TYPE + tableOffset ] );
			// A second batch status object from the same table, held separately from batchStatuss.
			chargebatchStatus= new FeesBatchStatuss( selections.Tables[ FEES_BATCH_STATUS + tableOffset ] );
			
			chargeReferences= new FeesParametersChargeReferenceSettings( selections.Tables[ FEES_CHARGE_REFERENCE + tableOffset ] );
			chargeProcessings= new FeesParametersChargeProcessingSettings( selections.Tables[ FEES_CHARGE_PROCESSING + tableOffset ] );
			// Tables are read by index, so the load order here does not have to follow the table
			// order in the DataSet; this one sits at index 63.
			generatePayerRefs= new FeesParametersGeneratePayerRefSettings( selections.Tables[ FEES_GENERATE_PAYERREF + tableOffset ] );

			// These lists take no table and are rebuilt in code on each Populate.
			sortOrderTypes= new FeesSortOrderTypes();
			sortAgedDebtors= new FeesSortOrderTypes(FeesSortOrderEnum.AgedDebtors);
			miscSortOrderTypes= new FeesSortOrderTypes(FeesSortOrderEnum.MiscChargeSheet);
			sortBillAudit= new FeesSortOrderTypes(FeesSortOrderEnum.BillAudit);
			sortAssignBill= new FeesSortOrderTypes(FeesSortOrderEnum.AssignBillNumbers);
			chargebatchsortwithinbatches= new FeesChargeBatchSortWithinBatchs();
			printOptions = new FeesPrintOptions();
			parameterBillingStationarySettings= new FeesParameterBillingStationarySettings( selections.Tables[ FEES_BILL_STATIONERY+ tableOffset ] );
			// This constructor takes the table's Rows and Columns separately rather than the
			// DataTable itself.
			customreporttypes = new FeesCustomReportTypes(selections.Tables[FEES_CUSTOM_REPORT_TYPE + tableOffset].Rows,selections.Tables[FEES_CUSTOM_REPORT_TYPE + tableOffset].Columns);
			globalUpdateTypes=new FeesGlobalUpdateTypes();
			importFileTypes=new FeesImportFileTypes();
			globalUpdateActionTypes=new FeesGolbalUpdateActionTypes();
			additionalBillSettings= new FeesParametersAdditionalBillDetailSettings( selections.Tables[ FEES_ADDITIONAL_BILL+ tableOffset ] );
			billSubTotalSettings= new FeesParametersBillSubTotalSettings( selections.Tables[ FEES_BILL_SUB_TOTAL+ tableOffset ] );
			// Concession types loaded here; GetBursary and its sibling methods look up codes in
			// this set.
			awardTypes = new FeesAwardTypes( selections.Tables[ SYMETRO_FEE_CONCESSION_TYPE + tableOffset ] );
			transactionBatchEnterBys= new FeesBatchEnterBys( selections.Tables[ FEES_TRANSACTION_ENTRY_TYPE+ tableOffset] );
			directDebitCalculationTypes= new FeesDirectDebitCalculationTypes( selections.Tables[ FEES_DIRECT_DEBIT_CALCULATION_TYPE + tableOffset] );
			feesPayerBankAccounts= new FeesPayerBankAccounts(selections.Tables[ FEES_PAYER_BANK_ACCOUNT + tableOffset ]);
			cashAllocationSettings= new FeesParametersCashAllocationSettings(selections.Tables[ FEES_CASH_ALLOCATION+ tableOffset ] );
			incomeProcessingSettings = new FeesParametersIncomeProcessingSettings(selections.Tables[FEES_RECEIPT_PROCESSING+ tableOffset] );
			transactionTypeSummarys = new FeesTransactionTypeSummarys(selections.Tables[FEES_TRANSACTION_TYPE + tableOffset]);
			fisclCalendarSummarys= new FeesFiscalCalendarSummarys( selections.Tables[ FEES_FISCAL_CALENDAR_SUMMARY + tableOffset] );
			fisclCalendarPeriods= new FeesFiscalCalendarPeriods( selections.Tables[ FEES_FISCAL_CALENDAR_PERIOD + tableOffset] );
			standingOrderFrequencys= new FeesStandingOrderFrequencys(selections.Tables[ FEES_STANDING_ORDER_FREQUENCY + tableOffset] );
			standingOrderInstallmentTypes= new FeesStandingOrderInstallmentTypes(selections.Tables[ FEES_STANDING_ORDER_INSTALLMENT_TYPE + tableOffset] );

			parametersPupilNameSettings= new FeesParametersPupilNameSettings(selections.Tables[ FEES_PUPIL_NAME_ON_BILL + tableOffset] );
			parametersBillingTerms= new FeesBillingTerms(selections.Tables[ FEES_BILLING_TERM + tableOffset] );
			parametersFiscalCalendars= new FeesParametersFiscalCalendars(selections.Tables[ FEES_FISCAL_CALENDAR + tableOffset] );
			generalLedgerApplications= new FeesGeneralLedgerApplications(selections.Tables[FEES_GENERAL_LEDGER + tableOffset]);
			handlingChargeSettings= new FeesParametersHandlingChargeSettings(selections.Tables[ FEES_HANDLING_CHARGE_TYPE + tableOffset] );
			userReferenceSettings= new FeesParametersUserReferenceSettings(selections.Tables[FEES_USER_REFERENCE + tableOffset]);
			directDebitCalculationMethods= new FeesDirectDebitCalculationMethods(selections.Tables[FEES_DIRECT_DEBIT_CALCULATION_MODE + tableOffset]);
			directDebitCalculationBases= new FeesDirectDebitCalculationBases(selections.Tables[ FEES_DIRECT_DEBIT_CALCULATION_BASE + tableOffset] );
			parametersFileFormatSettings= new FeesParametersFileFormatSettings(selections.Tables[ FEES_FILE_FORMAT + tableOffset] );
			directDebitBACSFileTypes =new FeesDirectDebitBACSFileTypes();
			parametersSurchargeCalculationSettings= new FeesParametersSurchargeCalculationSettings(selections.Tables[ FEES_SURCHARGE_CALCULATION_TYPE+ tableOffset] );
			// The FeeConcessionTypeId of each award is matched against awardTypes IDs by
			// GetBursary and its sibling methods.
			awards= new FeesAwards( selections.Tables[ SYMETRO_FEE_CONCESSION + tableOffset] );
			billBalanceTypes= new FeesBillBalanceTypes(selections.Tables[FEES_BILL_BALANCE_TYPE + tableOffset] );
			billElements= new FeesBillElements(selections.Tables[FEES_BILL_ELEMENT + tableOffset] );

			// Single-row settings pattern: use row 0 when the table has rows, else a default
			// object. Any rows after the first are ignored.
			if ( selections.Tables[FEES_SETTING + tableOffset].Rows.Count > 0)
				parameterSetting = new FeesParameterSetting(selections.Tables[FEES_SETTING + tableOffset].Rows[0]);
			else
				parameterSetting = new FeesParameterSetting();

			if ( selections.Tables[FEES_GL_ACCOUNT_SETTING + tableOffset].Rows.Count > 0)
				parameterGLAccountSetting = new FeesParameterGLAccountSetting(selections.Tables[FEES_GL_ACCOUNT_SETTING + tableOffset].Rows[0]);
			else
				parameterGLAccountSetting = new FeesParameterGLAccountSetting();

			if ( selections.Tables[FEES_BILLING_SETTING + tableOffset].Rows.Count > 0)
				parameterBilling = new FeesParameterBilling(selections.Tables[FEES_BILLING_SETTING + tableOffset].Rows[0]);
			else
				parameterBilling = new FeesParameterBilling();

			if ( selections.Tables[FEES_CHARGING_SETTING + tableOffset].Rows.Count > 0)
				parameterCharging = new FeesParameterCharging(selections.Tables[FEES_CHARGING_SETTING + tableOffset].Rows[0]);
			else
				parameterCharging = new FeesParameterCharging();

			if ( selections.Tables[FEES_TRANSACTION_SETTING + tableOffset].Rows.Count > 0)
				parameterIncome = new FeesParameterIncome(selections.Tables[FEES_TRANSACTION_SETTING + tableOffset].Rows[0]);
			else
				parameterIncome = new FeesParameterIncome();

			endOptions= new FeesEndOptions();
			directDebitAuddisCodes= new FeesDirectDebitAuddisCodes(selections.Tables[ FEES_AUDDIS_CODE + tableOffset] );
			directDebitAuddisFileTypes = new FeesDirectDebitAuddisFileTypes(selections.Tables[FEES_AUDDIS_FILE_TYPE + tableOffset]);

			if ( selections.Tables[FEES_DIRECT_DEBIT_SETTING+ tableOffset].Rows.Count > 0)
				parameterDirectDebit = new FeesParameterDirectDebit(selections.Tables[FEES_DIRECT_DEBIT_SETTING + tableOffset].Rows[0]);
			else
				parameterDirectDebit = new FeesParameterDirectDebit();

			if ( selections.Tables[FEES_STANDING_ORDER_SETTING+ tableOffset].Rows.Count > 0)
				parameterStandingOrder = new FeesParameterStandingOrder(selections.Tables[FEES_STANDING_ORDER_SETTING + tableOffset].Rows[0]);
			else
				parameterStandingOrder = new FeesParameterStandingOrder();
			
			// Built in code with no table input, like the other type lists in this group.
			associatedPersonStatuses = new FeesAssociatedPersonStatuses();
			
			billTypes = new FeesBillTypes();
			fixBys= new FeesBys();
			txnTypes = new FeesTxnTypes();
			studentTypes =new FeesStudentTypes();
			userDefinedGroups = new UserDefinedGroups(selections.Tables[FEES_USERDEFINEDGROUPS  + tableOffset]);
			billDetailTypes = new FeesBillDetailTypes();
			
			// Unlike the other settings, the email setting is always default-constructed and then
			// filled through its own Populate(row) when a row exists.
			if ( selections.Tables[FEES_EMAIL_SETTING+ tableOffset].Rows.Count > 0)
			{
				parameterEmailSetting = new FeesParameterEmailSetting();
				parameterEmailSetting.Populate(selections.Tables[FEES_EMAIL_SETTING + tableOffset].Rows[0]);
			}
			else
				parameterEmailSetting = new FeesParameterEmailSetting();

			soaDocs = new FeesDocumentTemplates(selections.Tables[ FEES_SOA_DOCS +tableOffset]);
			ddDocs = new FeesDocumentTemplates(selections.Tables[ FEES_DD_DOCS +tableOffset]);
			if ( selections.Tables[FEES_SCHOOL_BANK_ACCOUNT+ tableOffset].Rows.Count > 0)
				parameterBank = new FeesParameterBank(selections.Tables[FEES_SCHOOL_BANK_ACCOUNT + tableOffset].Rows[0]);
			else
				parameterBank = new FeesParameterBank();
			paymentIndicators= new FeesPaymentIndicators(selections.Tables[ FEES_PAYMENT_INDICATOR + tableOffset] );
			costGroupCodes = new FeesCostGroupCodes(selections.Tables[ FEES_COST_GROUP_CODES + tableOffset] );
			rdlTemplates  = new FeesRdlTemplates(selections.Tables[ FEES_RDL_TEMPLATES + tableOffset] );
			// Reads the plugin row using the extra true argument, producing an object distinct
			// from the GL account setting built from FEES_GL_ACCOUNT_SETTING.
			if ( selections.Tables[FEES_GL_INTERFACE_PLUGININFO + tableOffset].Rows.Count > 0)
				gLInterfacePluginInfo = new FeesParameterGLAccountSetting(selections.Tables[FEES_GL_INTERFACE_PLUGININFO + tableOffset].Rows[0], true);
			else
				gLInterfacePluginInfo = new FeesParameterGLAccountSetting();
			// Comes from a separate table from FEES_PAYMENT_TYPE, read into its own
			// FeesPaymentTypes object.
			paymentTypesInUse = new FeesPaymentTypes(selections.Tables[ FEES_PAYMENT_TYPES_IN_USE + tableOffset ] );
            regTypes = new RegistrationFeesDepositTypes(selections.Tables[FEES_REG_TYPES + tableOffset]);
            allFiscalCalendarPeriods = new FeesFiscalCalendarPeriods(selections.Tables[ALL_FEES_FISCAL_CALENDAR_PERIOD + tableOffset]);
        }
		

		/// <summary>
		/// Calls Associate on each charge code with the shared association set. It relies on both
		/// fields being assigned, which Populate does just before calling it.
		/// </summary>
		private static void repopulateChargeCodeAssociation()
		{
			foreach(ChargeCode chargeCodeItem in chargeCodes)
			{
				chargeCodeItem.Associate(chargeCodeAssociations);
			}
		}

		/// <summary>
		/// Maps false to "No" and true to "Yes".
		/// </summary>
		public static string YesOrNo( bool data )
		{
			if( ! data )
				return "No";

			return "Yes";
		}
		/// <summary>
		/// Display strings for the two synthetic entries that GetAwards puts at the front of its
		/// list.
		/// </summary>
		public const string ANY_STRING= "<Any>";
		public const string NONE_STRING = "<None>";
		public const string EXTRA = "EXTRA";
		public const string FEE = "FEE";
		/// <summary>
		/// CREDIT is compared with a charge code's Type.Code in GetChargeCodesForApplyRefund.
		/// </summary>
		public const string CREDIT = "CREDIT";
		public const string CREDITEXTRA = "CEXTRA";
		/// <summary>
		/// Names registered through AddProcessesInUse. Each name is held at most once because Add
		/// checks Contains first. Populate does not touch this list, so it survives a reload.
		/// </summary>
		private static ArrayList processesInUse= new ArrayList();
		/// <summary>
		/// Asks Cache on every read, so the result follows Cache at that moment rather than
		/// anything stored in this class.
		/// </summary>
		public static bool USE_DIRECT_DEBITS
		{
			get
			{
				return Cache.ProcessAvailable("FeesDirectDebits");
			}
		}
		public static bool USE_STANDING_ORDERS
		{
			get
			{
				return Cache.ProcessAvailable("FeesStandingOrders");
			}
		}
		/// <summary>
		/// Reads parameterSetting directly, so Populate must have run. After Populate that field is
		/// never null, since an empty table yields a default object.
		/// </summary>
		public static bool USE_ADNO_AS_REFERENCE
		{
			get
			{
				return parameterSetting.UseAdmissionNumber;

			}
		}
		/// <summary>
		/// Looks up the award type with code "BUR" in awardTypes, then returns a new list of awards
		/// whose FeeConcessionTypeId equals that type's ID. The result is empty if the code is
		/// absent, the item is not a FeesAwardType, or its ID is null.
		/// </summary>
		public static AbstractCollection GetBursary()
		{
			FeesAwardType awardType = GetAwardTypes().ItemByCode("BUR") as FeesAwardType;
			AbstractCollection awards = new AbstractCollection();
			if(awardType!=null && !awardType.IDAttribute.IsNull)
			{
				foreach( FeesAward awardItem in FeesCache.awards.Value )
				{
					if(awardItem.FeeConcessionTypeId == awardType.IDAttribute.Value)
					{
						awards.Add(awardItem);
					}
				}
			}
			return awards;
		}
		/// <summary>
		/// Same lookup and filter as GetBursary, using award type code "SCH".
		/// </summary>
		public static AbstractCollection GetScholarship()
		{
			FeesAwardType awardType = GetAwardTypes().ItemByCode("SCH") as FeesAwardType;
			AbstractCollection awards = new AbstractCollection();
			if(awardType!=null && !awardType.IDAttribute.IsNull)
			{
				foreach( FeesAward awardItem in FeesCache.awards.Value )
				{
					if(awardItem.FeeConcessionTypeId == awardType.IDAttribute.Value)
					{
						awards.Add(awardItem);
					}
				}
			}
			return awards;
		}
		/// <summary>
		/// Same lookup and filter as GetBursary, using award type code "STF".
		/// </summary>
		public static AbstractCollection GetStaffDiscount()
		{
			FeesAwardType awardType = GetAwardTypes().ItemByCode("STF") as FeesAwardType;
			AbstractCollection awards = new AbstractCollection();
			if(awardType!=null && !awardType.IDAttribute.IsNull)
			{
				foreach( FeesAward awardItem in FeesCache.awards.Value )
				{
					if(awardItem.FeeConcessionTypeId == awardType.IDAttribute.Value)
					{
						awards.Add(awardItem);
					}
				}
			}
			return awards;
		}
		/// <summary>
		/// Same lookup and filter as GetBursary, using award type code "AP".
		/// </summary>
		public static AbstractCollection GetAssistedPlace()
		{
			FeesAwardType awardType = GetAwardTypes().ItemByCode("AP") as FeesAwardType;
			AbstractCollection awards = new AbstractCollection();
			if(awardType!=null && !awardType.IDAttribute.IsNull)
			{
				foreach( FeesAward awardItem in FeesCache.awards.Value )
				{
					if(awardItem.FeeConcessionTypeId == awardType.IDAttribute.Value)
					{
						awards.Add(awardItem);
					}
				}
			}
			return awards;
		}
		/// <summary>
		/// Same lookup and filter as GetBursary, using award type code "OTH".
		/// </summary>
		public static AbstractCollection GetOtherDiscount()
		{
			FeesAwardType awardType = GetAwardTypes().ItemByCode("OTH") as FeesAwardType;
			AbstractCollection awards = new AbstractCollection();
			if(awardType!=null && !awardType.IDAttribute.IsNull)
			{
				foreach( FeesAward awardItem in FeesCache.awards.Value )
				{
					if(awardItem.FeeConcessionTypeId == awardType.IDAttribute.Value)
					{
						awards.Add(awardItem);
					}
				}
			}
			return awards;
		}

		/// <summary>
		/// Built lazily on the first call and then kept for the life of the process; Populate does
		/// not reset it.
		/// </summary>
		private static FeesChargeCalculationMethods surchargeCalculationMethods = null;
		/// <summary>
		/// Returns three fixed active entries with IDs 1 to 3 and codes "SI", "CI" and "FR". It
		/// always returns the same cached object, so changes a caller makes persist for later
		/// calls.
		/// </summary>
		public static AbstractCollection GetSurchargeCalculationMethods()
		{
			if (surchargeCalculationMethods== null)
			{
				surchargeCalculationMethods = new FeesChargeCalculationMethods();
				FeesChargeCalculationMethod feesChargeCalculationMethodSI= new FeesChargeCalculationMethod();
				feesChargeCalculationMethodSI.ID= 1;
				feesChargeCalculationMethodSI.CodeAttribute.Value= "SI";
				feesChargeCalculationMethodSI.Description= "Simple";
				feesChargeCalculationMethodSI.ActiveAttribute.Value= true;
				surchargeCalculationMethods.Add( feesChargeCalculationMethodSI );
						
				FeesChargeCalculationMethod feesChargeCalculationMethodCI= new FeesChargeCalculationMethod();
				feesChargeCalculationMethodCI.ID= 2;
				feesChargeCalculationMethodCI.CodeAttribute.Value= "CI";
				feesChargeCalculationMethodCI.Description= "Compound";
				feesChargeCalculationMethodCI.ActiveAttribute.Value= true;
				surchargeCalculationMethods.Add( feesChargeCalculationMethodCI );

				FeesChargeCalculationMethod feesChargeCalculationMethodFR= new FeesChargeCalculationMethod();
				feesChargeCalculationMethodFR.ID = 3;
				feesChargeCalculationMethodFR.CodeAttribute.Value = "FR"; 
				feesChargeCalculationMethodFR.Description = "Flat Rate";
				feesChargeCalculationMethodFR.ActiveAttribute.Value = true;
				surchargeCalculationMethods.Add(feesChargeCalculationMethodFR);
			}
			return surchargeCalculationMethods;
		}
		/// <summary>
		/// Adds the name only if it is not already present, so repeated adds keep a single entry
		/// and one remove clears it.
		/// </summary>
		public static void AddProcessesInUse(string processName)
		{
			if(!processesInUse.Contains(processName))
				processesInUse.Add(processName);
		}
		/// <summary>
		/// Removes the name when present; a name that was never added is ignored.
		/// </summary>
		public static void RemoveProcessesInUse(string processName)
		{
			if(processesInUse.Contains(processName))
				processesInUse.Remove(processName);
		}
		/// <summary>
		/// True only when the name was added and not since removed. ArrayList.Contains uses string
		/// equality, which is ordinal and case-sensitive.
		/// </summary>
		public static bool ProcessesInUse(string processName)
		{
			if(processesInUse.Contains(processName))
				return true;
			return false;
		}
		
		
	
	}
}
