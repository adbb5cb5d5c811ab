using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// <para>Enables access to meta data for the current dinner money database.</para>
	/// </summary>
	public static class Cache
	{
		#region Public Class Fields
		/// <summary><para>Text for an <i>Any</i> record.</para></summary>
		public static readonly string AnyText = "<" + Entities.Cache.UserInterfaceLabel("Any") + ">";
		/// <summary><para>Text for a <i>None</i> record.</para></summary>
		public static readonly string NoneText = "<" + Entities.Cache.UserInterfaceLabel("None") + ">";
		/// <summary><para>Text for a 'True' value in a two-state business code or lookup.</para></summary>
		public static readonly string TrueText = "<" + Entities.Cache.UserInterfaceLabel("Yes") + ">";
		/// <summary><para>Text for a 'False' value in a two-state business code or lookup.</para></summary>
		public static readonly string FalseText = "<" + Entities.Cache.UserInterfaceLabel("No") + ">";
		/// <summary><para>Text for an <i>Unknown</i> value in a three-state business code or lookup.</para></summary>
		public static readonly string UnknownText = "<" + Entities.Cache.UserInterfaceLabel("Unknown") + ">";
		/// <summary><para>Text for a <i>Multiple</i> value in a three-state business code or lookup.</para></summary>
		public static readonly string MultipleText = "<" + Entities.Cache.UserInterfaceLabel("Multiple") + ">";
		#endregion Public Class Fields

		#region Private Class Fields
		private static BoolAttribute licensed = new BoolAttribute(InformationDomainEnum.Amending, true);
		private static IntegerAttribute startDoW = new IntegerAttribute(1, InformationDomainEnum.Amending);
		private static StringAttribute weekPattern = new StringAttribute(true, InformationDomainEnum.Amending);
		private static IntegerAttribute freemealDaysAlert = new IntegerAttribute(0, InformationDomainEnum.Amending);
		private static bool initialised = false;
		private static MealChargesMappings mealChargesMappings;
		private static CateringFrequencys cateringFrequencys;
		private static CateringYearRepeatOnDates cateringYearRepeatOnDates;
		private static CateringYearRepeatOnDays cateringYearRepeatOnDays;
		private static BankingCodeSummarys bankingCodes;
		private static VATCodeSummarys vatCodes;
		private static Setup setup;
		private static StudentMealTypes studentMealTypes;
		private static StudentDietaryPreferences studentDietaryPreferences;
		private static EmployeeMealTypes employeeMealTypes;
		private static EmployeeDietaryNeeds employeeDietaryNeeds;
		private static AdhocMealTypes adhocMealTypes;
		private static OtherSalesTypes otherSalesTypes;
		private static MealOptions mealOptions;
		private static Tiers tiers;
		private static YearGroups yearGroups;
		private static RegistrationGroups registrationGroups;
		private static Houses houses;
		private static Classes classes;
		private static MyGroups myGroups;
		private static UserDefinedGroups userDefinedGroups;
		
		private static LinearDates linearDates;
		/// <summary><para>The date ranges defining terms (applying to students) within the <b>current</b> 
		/// academic year, with their half-terms removed.</para></summary>
		private static DateRanges termParts;
		/// <summary>
		/// <para>Date ranges defining holidays.</para>
		/// <para>Before calling this programmatically, ensure that Terms are <b>either</b> injected
		/// or loaded from the database.</para>
		/// </summary>
		private static DateRanges holidays;
		
		private static AcademicYears academicYears;
		
		private static Terms terms;
		
		private static Active activeAny;
		private static Active activeTrue;
		private static Active activeFalse;
		private static StudentStatus statusCurrentStudents;
		private static StudentStatus statusAcceptedApplicants;
		private static StudentStatus statusLeavers;
		private static StudentStatus statusCurrent;
		private static StudentStatus statusApplicants;
		private static StudentStatus statusAny;
		private static Tier tierAny;
		private static Tier tierNone;
		private static YearGroup yearGroupAny;
		private static YearGroup yearGroupNone;
		private static RegistrationGroup registrationGroupAny;
		private static RegistrationGroup registrationGroupNone;
		private static House houseAny;
		private static House houseNone;
		private static Class classNone;
		private static BaseGroupType baseGroupTypeAll;
		private static BaseGroupType baseGroupTypeTiers;
		private static BaseGroupType baseGroupTypeYearGroups;
		private static BaseGroupType baseGroupTypeRegistrationGroups;
		private static BaseGroupType baseGroupTypeClass;
		private static BaseGroupType baseGroupTypeHouse;
		private static BaseGroupType baseGroupTypeMyGroups;
		private static BaseGroupType baseGroupTypeUserDefinedGroups;
		private static BaseGroupType baseGroupTypeIndividuals;
		private static BaseGroupType baseGroupTypeNotApplicable;
		private static EmployeeStatus employeeStatusCurrent;
		private static EmployeeStatus employeeStatusFuture;
		private static EmployeeStatus employeeStatusLeavers;
		private static string defaultMealDefinitionsExportDirectory;
		private static string defaultMealDefinitionsImportDirectory;
		private static string defaultBankingCodesExportDirectory;
		private static string defaultBankingCodesImportDirectory;
		private static TransactionTypes transactionTypes;
		private static AdditionalTransactionTypes additionalTransactionTypes;
		private static PaymentTypes paymentTypes;
		private static PaymentType[] paymentTypesOther;
		private static TransactionType transactionTypePayment;
		private static TransactionType transactionTypeAdditionalTransaction;
		private static TransactionType transactionTypeAny;
		private static PaymentType paymentTypeCash;
		private static PaymentType paymentTypeCheque;
		private static PaymentType paymentTypeExternal;
		private static PaymentType paymentTypeBankable;
		private static PaymentType paymentTypeAny;
		private static ReportSection reportSectionStudents;
		private static ReportSection reportSectionEmployees;
		private static ReportSection reportSectionAdhoc;
		private static ReportSection reportSectionOtherSales;
		private static ReportSection reportSectionAll;
		private static BalanceType balanceTypeAny;
		private static BalanceType balanceTypeInDebt;
		private static BalanceType balanceTypeInCredit;
		private static AdditionalTransactionType additionalTransactionTypeCashRefund;
		private static AdditionalTransactionType additionalTransactionTypeExternalRefund;
		private static AdditionalTransactionType additionalTransactionTypeReturnedPayment;
		private static AdditionalTransactionType additionalTransactionTypeBalanceTransfer;
		private static AdditionalTransactionType additionalTransactionTypePaymentReversal;
		private static AdditionalTransactionType additionalTransactionTypeTransactionReversal;
		private static AdditionalTransactionType additionalTransactionTypeWriteOff;
		private static AdditionalTransactionType additionalTransactionTypeExternalAdjustment;
		private static Encoding latin1Encoding;
		private static AuditCategorys auditCategorys;
		private static AuditUsers auditUsers;
		private static MealSetups mealSetups;

		/// <summary>1-dim array containing flags indicating whether meals are provided on DoW based on
		/// the week pattern.</summary>
		/// <seealso cref="NUnitTestTuple_Cache_WeekPatternAttribute"/>
		private static bool[] unlicensedDaysMealsAvailable;
		private static string[] abbrevDayNames;
		private static string[] fullDayNames;

		private const int TABLE_MISCELLANEOUS = 0;
		private const int TABLE_MEAL_CHARGES_MAPPINGS = 1;
		private const int TABLE_CATERING_FREQUENCIES = 2;
		private const int TABLE_BANKING_CODES = 3;
		private const int TABLE_VAT_CODES = 4;
		private const int TABLE_SETUP = 5;
		private const int TABLE_CATERING_YEARS = 6;
		private const int TABLE_FREE_SCHOOL_MEAL_LETTER_TEMPLATES = 7;
		private const int TABLE_DEBTOR_LETTER_TEMPLATES = 8;
		private const int TABLE_CREDITOR_LETTER_TEMPLATES = 9;
		private const int TABLE_SUMMARY_STATEMENT_LETTER_TEMPLATES = 10;
		private const int TABLE_CHARGE_FORECAST_LETTER_TEMPLATES = 11;
		private const int TABLE_TERMS = 12;
		private const int TABLE_HALF_TERMS = 13;
		private const int TABLE_NAMED_DATE_RANGES = 14;
		private const int TABLE_ACADEMIC_YEARS = 15;
		private const int TABLE_STUDENT_MEAL_TYPES = 16;
		private const int TABLE_STUDENT_DIETARY_PREFERENCES = 17;
		private const int TABLE_EMPLOYEE_MEAL_TYPES = 18;
		private const int TABLE_EMPLOYEE_DIETARY_NEEDS = 19;
		private const int TABLE_ADHOC_MEAL_TYPES = 20;
		private const int TABLE_OTHER_SALES_TYPES = 21;
		private const int TABLE_TIERS = 22;
		private const int TABLE_YEAR_GROUPS = 23;
		private const int TABLE_REGISTRATION_GROUPS = 24;
		private const int TABLE_HOUSES = 25;
		private const int TABLE_TRANSACTION_TYPES = 26;
		private const int TABLE_ADDITIONAL_TRANSACTION_TYPES = 27;
		private const int TABLE_PAYMENT_TYPES = 28;
		private const int TABLE_AUDIT_CATEGORIES = 29;
		private const int TABLE_AUDIT_TYPES = 30;
		private const int TABLE_AUDIT_USERS = 31;
		private const int TABLE_CLASSES = 32;
		private const int TABLE_MY_GROUPS = 33;
		private const int TABLE_USER_DEFINED_GROUPS = 34;
		private const int TABLE_CATERING_YEAR_REPEAT_ON_DATES = 35;
		private const int TABLE_CATERING_YEAR_REPEAT_ON_DAYS = 36;
		private const int TABLE_MEAL_SETUPS = 37;
		
		/// <summary><para>The number of tables in the data set expected to
		/// populate this class.</para></summary>
		private const int TABLE_COUNT = 38;
		
		private const int WEEK_LENGTH = 7; // 7 days

		private const string MSG_EXCEPT_INVALID_TABLE_COUNT = "Table count should be {0} (not {1}) for set";
		private const string MSG_EXCEPT_INVALID_ROW_COUNT_TABLE = "Row count should be {0} (not {1}) within table #{2} for set";
		private const string MSG_CACHE_NOT_INITIALIZED = "Dinner Money cache is NOT initialized";
		private const string LINEAR_START_OF = "Start of {0}";
		private const string LINEAR_START_OF_PART = "Start of {0} part {1}";
		private const string LINEAR_END_OF = "End of {0}";
		private const string LINEAR_END_OF_PART = "End of {0} part {1}";

		#region Process Instance Count Related Entities
		/// <summary>
		/// <para>List of the names of processes currently in use.</para>
		/// </summary>
		private static ArrayList processesInUse = new ArrayList();
		#endregion
		#endregion Private Class Fields
		#region Public Class Properties

		/// <summary>
		/// <para>Describes whether the LEA is licensed for the DM domain.</para>
		/// </summary>
		/// <seealso cref="NUnitTestTuple_Cache_LicensedAttribute"/>
		public static bool Licensed
		{
			get
			{
				return licensed.Value;
			}
		}

		/// <summary>
		/// <para>The day of week for the start of the LEA's week (usually Monday).</para>
		/// </summary>
		/// <listheader>The start day in the week.</listheader>
		/// <list type="table">
		///		<item><term>1</term><description>Sunday</description></item>
		///		<item><term>2</term><description>Monday</description></item>
		///		<item><term>3</term><description>Tuesday</description></item>
		///		<item><term>4</term><description>Wednesday</description></item>
		///		<item><term>5</term><description>Thursday</description></item>
		///		<item><term>6</term><description>Friday</description></item>
		///		<item><term>7</term><description>Saturday</description></item>
		///	</list>
		/// <seealso cref="NUnitTestTuple_Cache_StartDoWAttribute"/>
		public static DayOfWeekEnum StartDoW
		{
			get
			{
				return (DayOfWeekEnum)startDoW.Value;
			}
		}

		/// <summary>
		/// <para>The number of days used for the free school-meals alert.</para>
		/// </summary>
		public static int FreemealDaysAlert
		{
			get
			{
				return freemealDaysAlert.Value;
			}
		}	

		/// <summary>
		/// <para>A description of the meal charges within a schedule of charges.</para>
		/// </summary>
		public static MealChargesMappings MealChargesMappings
		{
			get
			{
				return mealChargesMappings;
			}
		}

		/// <summary>
		/// <para>The domain of 3 numeric values representing the interval in weeks at which
		/// dinner money accounts should be statemented.</para>
		/// </summary>
		/// <listheader>The interval between the payment schedules being made.</listheader>
		/// <list type="table">
		///		<item><term>1</term><description>Weekly</description></item>
		///		<item><term>2</term><description>Two weeks</description></item>
		///		<item><term>4</term><description>Four weeks</description></item>
		///	</list>
		public static CateringFrequencys CateringFrequencys
		{
			get
			{
				return cateringFrequencys;
			}
		}

		/// <summary>
		/// <para>The arguments for the yearly repeat supplied to a <seealso cref="CateringYear"/>, it contains all the possible
		/// combinations for using the day and date together.</para>
		/// </summary>
		public static CateringYearRepeatOnDates CateringYearRepeatOnDates
		{
			get
			{
				return cateringYearRepeatOnDates;
			}
		}

		/// <summary>
		/// <para>The arguments for the yearly repeat supplied to a <seealso cref="CateringYear"/>, it contains all the possible
		/// combinations for using the by week.</para>
		/// </summary>
		/// <remarks>
		/// <para>This collection must be ordered by the case of its items's <see cref="CateringYearRepeatOnDay.Week"/>
		/// (as guaranteed by the underlying data-set), lest it be enumerated in the display.</para>
		/// </remarks>
		public static CateringYearRepeatOnDays CateringYearRepeatOnDays
		{
			get
			{
				return cateringYearRepeatOnDays;
			}
		}

		/// <summary>
		/// <para>The set of banking codes.</para>
		/// </summary>
		/// <seealso cref="BankingCodeSummarys"/>
		public static BankingCodeSummarys BankingCodes
		{
			get
			{
				return bankingCodes;
			}
		}

		/// <summary>
		/// <para>The set of VAT Codes.</para>
		/// </summary>
		/// <seealso cref="VATCodeSummarys"/>
		public static VATCodeSummarys VATCodes
		{
			get
			{
				return vatCodes;
			}
		}

		/// <summary>
		/// <para>Describes the base settings for the Dinner Money domain.</para>
		/// </summary>
		public static Setup Setup
		{
			get
			{
				return setup;
			}
		}

		/// <summary>
		/// <para>The set of meal types available for students in the <see cref="LEA"/>.</para>
		/// </summary>
		public static StudentMealTypes StudentMealTypes
		{
			get
			{
				return studentMealTypes;
			}
		}

		/// <summary>
		/// <para>The set of dietary preferences available for students in the <see cref="LEA"/>.</para>
		/// </summary>
		/// <seealso cref="NUnitTestTuple_Cache_StudentDietaryPreferencesAttribute"/>
		public static StudentDietaryPreferences StudentDietaryPreferences
		{
			get
			{
				return studentDietaryPreferences;
			}
		}

		/// <summary>
		/// <para>The set of meal types available for employees in the <see cref="LEA"/>.</para>
		/// </summary>
		public static EmployeeMealTypes EmployeeMealTypes
		{
			get
			{
				return employeeMealTypes;
			}
		}

		/// <summary>
		/// <para>The set of dietary preferences available for employees in the <see cref="LEA"/>.</para>
		/// </summary>
		/// <seealso cref="NUnitTestTuple_Cache_EmployeeDietaryNeedsAttribute"/>
		public static EmployeeDietaryNeeds EmployeeDietaryNeeds
		{
			get
			{
				return employeeDietaryNeeds;
			}
		}

		/// <summary>
		/// <para>The set of meal types available for the adhoc service in the <see cref="LEA"/>.</para>
		/// </summary>
		/// <seealso cref="NUnitTestTuple_Cache_AdhocMealTypesAttribute"/>
		public static AdhocMealTypes AdhocMealTypes
		{
			get
			{
				return adhocMealTypes;
			}
		}

		/// <summary>
		/// <para>The set of sale types available for the other sales service in the <see cref="LEA"/>.</para>
		/// </summary>
		/// <seealso cref="NUnitTestTuple_Cache_OtherSalesTypesAttribute"/>
		public static OtherSalesTypes OtherSalesTypes
		{
			get
			{
				return otherSalesTypes;
			}
		}
		
		/// <summary>
		/// <para>The set of <i>meal choice</i> descriptions, which may include modifiers.
		/// Note: related to <see cref="MealChoices"/>, to which is added any combination of a
		/// description and modifiers.</para>
		/// </summary>
		/// <seealso cref="NUnitTestTuple_Cache_MealDescriptionsAttribute"/>
		public static MealOptions MealOptions
		{
			get
			{
				return mealOptions;
			}
		}

		/// <summary>
		/// <para>The domain of groups of <see cref="Student">students</see>
		/// that can be identified by all students whose active house group is
		/// equal to a specified house group.</para>
		/// </summary>
		public static Houses Houses
		{
			get
			{
				return houses;
			}
		}

		/// <summary>
		/// <para>The domain of groups of <see cref="Student">students</see>
		/// that can be identified by all students whose active class group is equal 
		/// to the specified class group.</para>
		/// </summary>
		public static Classes Classes
		{
			get
			{
				return classes;
			}
		}

		/// <summary>
		/// <para>The domain of groups of <see cref="Student">students</see>
		/// that can be identified by all students whose active tier is equal 
		/// to the specified tier.</para>
		/// </summary>
		public static Tiers Tiers
		{
			get
			{
				return tiers;
			}
		}

		/// <summary>
		/// <para>The domain of groups of <see cref="Student">students</see>
		/// that can be identified by all students whose active year group is equal 
		/// to the specified year group.</para>
		/// </summary>
		public static YearGroups YearGroups
		{
			get
			{
				return yearGroups;
			}
		}

		/// <summary>
		/// <para>The domain of groups of <see cref="Student">students</see>
		/// that can be identified by all students whose active registration group 
		/// is equal to the specified registration group.</para>
		/// </summary>
		public static RegistrationGroups RegistrationGroups
		{
			get
			{
				return registrationGroups;
			}
		}

		/// <summary>
		/// <para>A collection of representations for pre-defined adhoc groups of
		/// people classified by system users.</para>
		/// </summary>
		public static MyGroups MyGroups
		{
			get
			{
				return myGroups;
			}
		}

		/// <summary>
		/// <para>A collection of representations for pre-defined adhoc groups of
		/// people classified by system users.</para>
		/// </summary>
		public static UserDefinedGroups UserDefinedGroups
		{
			get
			{
				return userDefinedGroups;
			}
		}

		/// <summary>
		/// <para>The domain of representations for academic years in an LEA.</para>
		/// </summary>
		public static AcademicYears AcademicYears
		{
			get
			{
				return academicYears;
			}
		}

		/// <summary>
		/// <para>The domain of representations for terms in an LEA's current academic year
		/// which are student-specific.</para>
		/// </summary>
		public static Terms Terms
		{
			get
			{
				return terms;
			}
		}

		/// <summary>
		/// <para>The domain of representations for parts of terms when their half-terms are
		/// removed.</para>
		/// </summary>
		public static DateRanges TermParts
		{
			get
			{
				return termParts;
			}
		}

		/// <summary>
		/// <para>The domain of representations for the dates falling outside the term parts,
		/// i.e. holidays and half-terms, as a discrete list of date ranges.</para>
		/// </summary>
		public static DateRanges Holidays
		{
			get
			{
				return holidays;
			}
		}

		/// <summary>
		/// <para>The domain of representations for dates in an LEA's current academic year
		/// which mark the starts and ends of categories of period.</para>
		/// </summary>
		public static LinearDates LinearDates
		{
			get
			{
				return linearDates;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="ActiveAttribute"/>
		/// attribute of a pseudo-entity meaning <i>any</i>, i.e. when filtering, neither <i>true</i> nor 
		/// <i>false</i> override the default criterion.</para>
		/// </summary>
		public static Active ActiveAny
		{
			get
			{
				if (activeAny == null)
				{
					activeAny = new Active();
					// The pseudo-entity IDs count down from int.MaxValue within each kind, so that
					// each ID stays distinct and clear of ordinary database IDs.
					activeAny.ActiveIDAttribute.Value = int.MaxValue;
					activeAny.Code = Entities.Cache.WildcardAny;
					activeAny.Description = AnyText;
				}

				return activeAny;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="ActiveAttribute"/>
		/// attribute of a <see cref="Group">group</see> which is enabled, i.e.
		/// active.</para>
		/// </summary>
		public static Active ActiveTrue
		{
			get
			{
				if (activeTrue == null)
				{
					activeTrue = new Active();
					activeTrue.ActiveIDAttribute.Value = int.MaxValue - 1;
					activeTrue.Code = "T";
					activeTrue.Description = TrueText;
				}

				return activeTrue;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="ActiveAttribute"/>
		/// attribute of a <see cref="Group">group</see> which is disabled, i.e.
		/// not active. Disabled groups are still of use as historical references.</para>
		/// </summary>
		public static Active ActiveFalse
		{
			get
			{
				if (activeFalse == null)
				{
					activeFalse = new Active();
					activeFalse.ActiveIDAttribute.Value = int.MaxValue - 2;
					activeFalse.Code = "F";
					activeFalse.Description = FalseText;
				}

				return activeFalse;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="StudentStatusAttribute"/>
		/// attribute of a pseudo-entity masquerading as an object of database query key or anything
		/// with a DFKCode of 'C' meaning 'current students'. This acts as a representation
		/// for 'current students' used for default criteria for example.</para>
		/// </summary>
		public static StudentStatus StatusCurrentStudents
		{
			get
			{
				if (statusCurrentStudents == null)
				{
					statusCurrentStudents = new StudentStatus();
					statusCurrentStudents.StudentStatusIDAttribute.Value = int.MaxValue;
					statusCurrentStudents.Code = "C";
					statusCurrentStudents.Description = Text.ReplaceTexts("Current Students");
				}

				return statusCurrentStudents;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="StudentStatusAttribute"/>
		/// attribute of a pseudo-entity masquerading as an object of database query key or anything
		/// with a DFKCode of 'A' meaning 'accepted applicants'.</para>
		/// </summary>
		public static StudentStatus StatusAcceptedApplicants
		{
			get
			{
				if (statusAcceptedApplicants == null)
				{
					statusAcceptedApplicants = new StudentStatus();
					statusAcceptedApplicants.StudentStatusIDAttribute.Value = int.MaxValue - 1;
					statusAcceptedApplicants.Code = "A";
					statusAcceptedApplicants.Description = Text.ReplaceTexts("Accepted Applicants");
				}

				return statusAcceptedApplicants;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="StudentStatusAttribute"/>
		/// attribute of a pseudo-entity masquerading as an object of database query key or anything
		/// with a DFKCode of 'L' meaning 'leavers'.</para>
		/// </summary>
		public static StudentStatus StatusLeavers
		{
			get
			{
				if (statusLeavers == null)
				{
					statusLeavers = new StudentStatus();
					statusLeavers.StudentStatusIDAttribute.Value = int.MaxValue - 2;
					statusLeavers.Code = "L";
					statusLeavers.Description = Text.ReplaceTexts("Leavers");
				}

				return statusLeavers;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="StudentStatusAttribute"/>
		/// attribute of a pseudo-entity masquerading as an object of database query key or anything
		/// with a DFKCode of 'C' meaning 'current status'.</para>
		/// </summary>
		public static StudentStatus StatusCurrent
		{
			get
			{
				if (statusCurrent == null)
				{
					statusCurrent = new StudentStatus();
					statusCurrent.StudentStatusIDAttribute.Value = int.MaxValue - 3;
					statusCurrent.Code = "C";
					statusCurrent.Description = Text.ReplaceTexts("Current");
				}

				return statusCurrent;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="StudentStatusAttribute"/>
		/// attribute of a pseudo-entity masquerading as an object of database query key or anything
		/// with a DFKCode of 'APP' meaning 'applicants'.</para>
		/// </summary>
		public static StudentStatus StatusApplicants
		{
			get
			{
				if (statusApplicants == null)
				{
					statusApplicants = new StudentStatus();
					statusApplicants.StudentStatusIDAttribute.Value = int.MaxValue - 4;
					statusApplicants.Code = "APP";
					statusApplicants.Description = Text.ReplaceTexts("Applicants");
				}

				return statusApplicants;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="StudentStatusAttribute"/>
		/// attribute of a pseudo-entity masquerading as an object of database query key or anything
		/// with a DFKCode of 'ANY' meaning any. This acts as a representation
		/// for indifference used for default criteria for example.</para>
		/// </summary>
		public static StudentStatus StatusAny
		{
			get
			{
				if (statusAny == null)
				{
					statusAny = new StudentStatus();
					statusAny.StudentStatusIDAttribute.Value = int.MaxValue - 5;
					statusAny.Code = "ANY";
					statusAny.Description = AnyText;
				}

				return statusAny;
			}
		}		

		/// <summary>
		/// <para>A representation of valid values for a <see cref="TierAttribute"/>
		/// attribute of a pseudo-entity meaning 'any tier'.</para>
		/// </summary>
		public static Tier TierAny
		{
			get
			{
				if (tierAny == null)
				{
					tierAny = new Tier();
					tierAny.TierIDAttribute.Value = int.MaxValue;
					tierAny.Code = Entities.Cache.WildcardAny;
					tierAny.ShortName = AnyText;
					tierAny.Description = AnyText;
					tierAny.Active = true;
				}
			
				return tierAny;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="TierAttribute"/>
		/// attribute of a pseudo-entity meaning 'no tier selection'.</para>
		/// </summary>
		public static Tier TierNone
		{
			get
			{
				if (tierNone == null)
				{
					tierNone = new Tier();
					tierNone.TierIDAttribute.Value = int.MaxValue - 1;
					tierNone.Code = Entities.Cache.WildcardNone;
					tierNone.ShortName = NoneText;
					tierNone.Description = NoneText;
					tierNone.Active = true;
				}

				return tierNone;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="YearGroupAttribute"/>
		/// attribute of a pseudo-entity meaning 'any year group'.</para>
		/// </summary>
		public static YearGroup YearGroupAny
		{
			get
			{
				if (yearGroupAny == null)
				{
					yearGroupAny = new YearGroup();
					yearGroupAny.YearGroupIDAttribute.Value = int.MaxValue;
					yearGroupAny.Code = Entities.Cache.WildcardAny;
					yearGroupAny.ShortName = AnyText;
					yearGroupAny.Description = AnyText;
					yearGroupAny.Active = true;
				}
			
				return yearGroupAny;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="YearGroupAttribute"/>
		/// attribute of a pseudo-entity meaning 'no year group selection'.</para>
		/// </summary>
		public static YearGroup YearGroupNone
		{
			get
			{
				if (yearGroupNone == null)
				{
					yearGroupNone = new YearGroup();
					yearGroupNone.YearGroupIDAttribute.Value = int.MaxValue - 1;
					yearGroupNone.Code = Entities.Cache.WildcardNone;
					yearGroupNone.ShortName = NoneText;
					yearGroupNone.Description = NoneText;
					yearGroupNone.Active = true;
				}

				return yearGroupNone;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="RegistrationGroupAttribute"/>
		/// attribute of a pseudo-entity meaning 'any registration group'.</para>
		/// </summary>
		public static RegistrationGroup RegistrationGroupAny
		{
			get
			{
				if (registrationGroupAny == null)
				{
					registrationGroupAny = new RegistrationGroup();
					registrationGroupAny.RegistrationGroupIDAttribute.Value = int.MaxValue;
					registrationGroupAny.Code = Entities.Cache.WildcardAny;
					registrationGroupAny.ShortName = AnyText;
					registrationGroupAny.Description = AnyText;
					registrationGroupAny.Active = true;
				}
			
				return registrationGroupAny;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="RegistrationGroupAttribute"/>
		/// attribute of a pseudo-entity meaning 'no registration group selection'.</para>
		/// </summary>
		public static RegistrationGroup RegistrationGroupNone
		{
			get
			{
				if (registrationGroupNone == null)
				{
					registrationGroupNone = new RegistrationGroup();
					registrationGroupNone.RegistrationGroupIDAttribute.Value = int.MaxValue - 1;
					registrationGroupNone.Code = Entities.Cache.WildcardNone;
					registrationGroupNone.ShortName = NoneText;
					registrationGroupNone.Description = NoneText;
					registrationGroupNone.Active = true;
				}

				return registrationGroupNone;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="HouseAttribute"/>
		/// attribute of a pseudo-entity meaning 'any house'.</para>
		/// </summary>
		public static House HouseAny
		{
			get
			{
				if (houseAny == null)
				{
					houseAny = new House();
					houseAny.HouseIDAttribute.Value = int.MaxValue;
					houseAny.Code = Entities.Cache.WildcardAny;
					houseAny.ShortName = AnyText;
					houseAny.Description = AnyText;
					houseAny.Active = true;
				}
			
				return houseAny;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="HouseAttribute"/>
		/// attribute of a pseudo-entity meaning 'no house selection'.</para>
		/// </summary>
		public static House HouseNone
		{
			get
			{
				if (houseNone == null)
				{
					houseNone = new House();
					houseNone.HouseIDAttribute.Value = int.MaxValue - 1;
					houseNone.Code = Entities.Cache.WildcardNone;
					houseNone.ShortName = NoneText;
					houseNone.Description = NoneText;
					houseNone.Active = true;
				}

				return houseNone;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="ClassAttribute"/>
		/// attribute of a pseudo-entity meaning 'no class selection'.</para>
		/// </summary>
		public static Class ClassNone
		{
			get
			{
				if (classNone == null)
				{
					classNone = new Class();
					classNone.ClassIDAttribute.Value = int.MaxValue - 1;
					classNone.Code = Entities.Cache.WildcardNone;
					classNone.ShortName = NoneText;
					classNone.Description = NoneText;
					classNone.Active = true;
				}

				return classNone;
			}
		}		

		/// <summary>
		/// <para>A representation of valid values for a <see cref="BaseGroupTypeAttribute"/>
		/// attribute, used as default condition all.</para>
		/// </summary>
		public static BaseGroupType BaseGroupTypeAll
		{
			get
			{
				if (baseGroupTypeAll == null)
				{
					baseGroupTypeAll = new BaseGroupType();
					baseGroupTypeAll.BaseGroupTypeIDAttribute.Value = int.MaxValue;
					// The "all" group type uses the None wildcard as its code, not Any.
					baseGroupTypeAll.Code = Entities.Cache.WildcardNone;
					baseGroupTypeAll.Description = Entities.Cache.UserInterfaceLabel("All");
				}

				return baseGroupTypeAll;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="BaseGroupTypeAttribute"/>
		/// attribute, used for tier groups whose DFKCode is 'Tier'.</para>
		/// </summary>
		public static BaseGroupType BaseGroupTypeTiers
		{
			get
			{
				if (baseGroupTypeTiers == null)
				{
					baseGroupTypeTiers = new BaseGroupType();
					baseGroupTypeTiers.BaseGroupTypeIDAttribute.Value = int.MaxValue - 1;
					baseGroupTypeTiers.Code = "Tier";
					baseGroupTypeTiers.Description = Text.ReplaceTexts("Tiers");
				}

				return baseGroupTypeTiers;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="BaseGroupTypeAttribute"/>
		/// attribute, used for year groups whose DFKCode is 'YearGp'.</para>
		/// </summary>
		public static BaseGroupType BaseGroupTypeYearGroups
		{
			get
			{
				if (baseGroupTypeYearGroups == null)
				{
					baseGroupTypeYearGroups = new BaseGroupType();
					baseGroupTypeYearGroups.BaseGroupTypeIDAttribute.Value = int.MaxValue - 2;
					baseGroupTypeYearGroups.Code = "YearGp";
					baseGroupTypeYearGroups.Description = Text.ReplaceTexts("Year Groups");
				}

				return baseGroupTypeYearGroups;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="BaseGroupTypeAttribute"/>
		/// attribute, used for registration groups whose DFKCode is 'RegGrp'.</para>
		/// </summary>
		public static BaseGroupType BaseGroupTypeRegistrationGroups
		{
			get
			{
				if (baseGroupTypeRegistrationGroups == null)
				{
					baseGroupTypeRegistrationGroups = new BaseGroupType();
                    baseGroupTypeRegistrationGroups.BaseGroupTypeIDAttribute.Value = int.MaxValue - 3;
					baseGroupTypeRegistrationGroups.Code = "RegGrp";
					baseGroupTypeRegistrationGroups.Description = Text.ReplaceTexts("Registration Groups");
				}

				return baseGroupTypeRegistrationGroups;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="BaseGroupTypeAttribute"/>
		/// attribute, used for class groups whose DFKCode is 'Class'.</para>
		/// </summary>
		public static BaseGroupType BaseGroupTypeClass
		{
			get
			{
				if (baseGroupTypeClass == null)
				{
					baseGroupTypeClass = new BaseGroupType();
					baseGroupTypeClass.BaseGroupTypeIDAttribute.Value = int.MaxValue - 4;
					baseGroupTypeClass.Code = "Class";
					baseGroupTypeClass.Description = Text.ReplaceTexts("Classes");
				}

				return baseGroupTypeClass;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="BaseGroupTypeAttribute"/>
		/// attribute, used for house groups whose DFKCode is 'House'.</para>
		/// </summary>
		public static BaseGroupType BaseGroupTypeHouse
		{
			get
			{
				if (baseGroupTypeHouse == null)
				{
					baseGroupTypeHouse = new BaseGroupType();
					baseGroupTypeHouse.BaseGroupTypeIDAttribute.Value = int.MaxValue - 5;
					baseGroupTypeHouse.Code = "House";
					baseGroupTypeHouse.Description = Text.ReplaceTexts("Houses");
				}

				return baseGroupTypeHouse;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="BaseGroupTypeAttribute"/>
		/// attribute, used for my groups whose DFKCode is 'MyGroups'.</para>
		/// </summary>
		public static BaseGroupType BaseGroupTypeMyGroups
		{
			get
			{
				if (baseGroupTypeMyGroups == null)
				{
					baseGroupTypeMyGroups = new BaseGroupType();
					baseGroupTypeMyGroups.BaseGroupTypeIDAttribute.Value = int.MaxValue - 6;
					baseGroupTypeMyGroups.Code = "MyGroups";
					baseGroupTypeMyGroups.Description = Entities.Cache.UserInterfaceLabel("My Groups");
				}

				return baseGroupTypeMyGroups;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="BaseGroupTypeAttribute"/>
		/// attribute, used for user defined groups whose DFKCode is 'User'.</para>
		/// </summary>
		public static BaseGroupType BaseGroupTypeUserDefinedGroups
		{
			get
			{
				if (baseGroupTypeUserDefinedGroups == null)
				{
					baseGroupTypeUserDefinedGroups = new BaseGroupType();
					baseGroupTypeUserDefinedGroups.BaseGroupTypeIDAttribute.Value = int.MaxValue - 7;
					baseGroupTypeUserDefinedGroups.Code = "User";
					baseGroupTypeUserDefinedGroups.Description = Entities.Cache.UserInterfaceLabel("User Defined Groups");
				}

				return baseGroupTypeUserDefinedGroups;
			}
		}
				
		/// <summary>
		/// <para>A representation of valid values for a <see cref="BaseGroupTypeAttribute"/>
		/// attribute, used for individuals.</para>
		/// </summary>
		public static BaseGroupType BaseGroupTypeIndividuals
		{
			get
			{
				if (baseGroupTypeIndividuals == null)
				{
					baseGroupTypeIndividuals = new BaseGroupType();
					baseGroupTypeIndividuals.BaseGroupTypeIDAttribute.Value = int.MaxValue - 8;
					baseGroupTypeIndividuals.Code = Entities.Cache.WildcardSingle;
					baseGroupTypeIndividuals.Description = Entities.Cache.UserInterfaceLabel("Individuals");
				}

				return baseGroupTypeIndividuals;
			}
		}
				
		/// <summary>
		/// <para>A representation of valid values for a <see cref="BaseGroupTypeAttribute"/>
		/// attribute, used where a group type is not applicable.</para>
		/// </summary>
		public static BaseGroupType BaseGroupTypeNotApplicable
		{
			get
			{
				if (baseGroupTypeNotApplicable == null)
				{
					baseGroupTypeNotApplicable = new BaseGroupType();
					baseGroupTypeNotApplicable.BaseGroupTypeIDAttribute.Value = int.MaxValue - 9;
					baseGroupTypeNotApplicable.Code = "N/A";
					baseGroupTypeNotApplicable.Description = Entities.Cache.UserInterfaceLabel("N/A");
				}

				return baseGroupTypeNotApplicable;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="EmployeeStatusAttribute"/>
		/// attribute of a pseudo-entity masquerading as an object of database query key or anything
		/// with a DFKCode of 'C' meaning 'current employees'.</para>
		/// </summary>
		public static EmployeeStatus EmployeeStatusCurrent
		{
			get
			{
				if (employeeStatusCurrent == null)
				{
					employeeStatusCurrent = new EmployeeStatus();
					employeeStatusCurrent.EmployeeStatusIDAttribute.Value = int.MaxValue;
					employeeStatusCurrent.Code = "C";
					employeeStatusCurrent.Description = Text.ReplaceTexts("Current");
				}

				return employeeStatusCurrent;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="EmployeeStatusAttribute"/>
		/// attribute of a pseudo-entity masquerading as an object of database query key or anything
		/// with a DFKCode of 'F' meaning 'Future employees'.</para>
		/// </summary>
		public static EmployeeStatus EmployeeStatusFuture
		{
			get
			{
				if (employeeStatusFuture == null)
				{
					employeeStatusFuture = new EmployeeStatus();
					employeeStatusFuture.EmployeeStatusIDAttribute.Value = int.MaxValue - 1;
					employeeStatusFuture.Code = "F";
					employeeStatusFuture.Description = Text.ReplaceTexts("Future");
				}

				return employeeStatusFuture;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a <see cref="EmployeeStatusAttribute"/>
		/// attribute of a pseudo-entity masquerading as an object of database query key or anything
		/// with a DFKCode of 'L' meaning 'Past employees'.</para>
		/// </summary>
		public static EmployeeStatus EmployeeStatusLeavers
		{
			get
			{
				if (employeeStatusLeavers == null)
				{
					employeeStatusLeavers = new EmployeeStatus();
					employeeStatusLeavers.EmployeeStatusIDAttribute.Value = int.MaxValue - 2;
					employeeStatusLeavers.Code = "L";
					employeeStatusLeavers.Description = Text.ReplaceTexts("Leavers");
				}

				return employeeStatusLeavers;
			}
		}

		/// <summary>
		/// <para>The directory used as a default for export output of Meal Definitions. It is 
		/// not stored in the database.</para>
		/// </summary>
		public static string DefaultMealDefinitionsExportDirectory
		{
			get
			{
				return defaultMealDefinitionsExportDirectory;
			}
			set
			{
				defaultMealDefinitionsExportDirectory = value;
			}
		}

		/// <summary>
		/// <para>The directory used as a default for import File Selection of Meal Definitions. It is 
		/// not stored in the database.</para>
		/// </summary>
		public static string DefaultMealDefinitionsImportDirectory
		{
			get
			{
				return defaultMealDefinitionsImportDirectory;
			}
			set
			{
				defaultMealDefinitionsImportDirectory = value;
			}
		}

		/// <summary>
		/// <para>The directory used as a default for export output of Banking Codes. It is 
		/// not stored in the database.</para>
		/// </summary>
		public static string DefaultBankingCodesExportDirectory
		{
			get
			{
				return defaultBankingCodesExportDirectory;
			}
			set
			{
				defaultBankingCodesExportDirectory = value;
			}
		}

		/// <summary>
		/// <para>The directory used as a default for import File Selection of Banking Codes. It is 
		/// not stored in the database.</para>
		/// </summary>
		public static string DefaultBankingCodesImportDirectory
		{
			get
			{
				return defaultBankingCodesImportDirectory;
			}
			set
			{
				defaultBankingCodesImportDirectory = value;
			}
		}

		/// <summary>
		/// <para>The domain of representations of transaction types. Populated upon 
		/// population of the class from the Transaction Types table in the data set.</para>
		/// </summary>
		/// <seealso cref="NUnitTestTuple_Cache_TransactionTypesAttribute"/>
		public static TransactionTypes TransactionTypes
		{
			get
			{
				return transactionTypes;
			}
		}

		/// <summary>
		/// <para>The domain of representations of additional transaction types. Populated upon 
		/// population of the class from the Additional Transaction Types table in the data set.</para>
		/// </summary>
		public static AdditionalTransactionTypes AdditionalTransactionTypes
		{
			get
			{
				return additionalTransactionTypes;
			}
		}

		/// <summary>
		/// <para>The domain of representations of payment types. Populated upon 
		/// population of the class from the Payment Types table in the data set.</para>
		/// </summary>
		public static PaymentTypes PaymentTypes
		{
			get
			{
				return paymentTypes;
			}
		}

		/// <summary>
		/// <para>The payment types which are not <i>Cash</i>, <i>Cheque</i> or <i>External</i>. Populated upon 
		/// first request from the payment types.</para>
		/// </summary>
		public static PaymentType[] PaymentTypesOther
		{
			get
			{
				if (paymentTypesOther == null) {
					List<PaymentType> list = new List<PaymentType>();
					foreach (PaymentType paymentType in paymentTypes) {
						// Comparison is by reference against the cached lookups. If the Cash,
						// Cheque or External code is missing, its lookup is null and no type is
						// left out for it.
						if (paymentType != PaymentTypeCash &&
							paymentType != PaymentTypeCheque &&
							paymentType != PaymentTypeExternal) {
							list.Add(paymentType);
						}
					}

					// This is built once and not cleared by Populate, so later reloads of the
					// payment types do not change it.
					paymentTypesOther = list.ToArray();
				}

				return paymentTypesOther;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="TransactionTypeAttribute.TransactionTypeIDAttribute"/> attribute of a pseudo-entity 
		/// masquerading as an object of database query key or anything with a DFKCode of 'P' meaning 
		///	'payment'.</para>
		/// <para>No checking whether or not the specific dfkcode is ever set at RDBMS level, therefore may be 
		/// null; use with caution.</para>
		/// </summary>
		/// <seealso cref="NUnitTestTuple_Cache_TransactionTypePaymentAttribute"/>
		public static TransactionType TransactionTypePayment
		{
			get
			{
				if (transactionTypePayment == null) {
					transactionTypePayment = (TransactionType)transactionTypes.ItemByCode("P");
				}

				return transactionTypePayment;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="TransactionTypeAttribute.TransactionTypeIDAttribute"/> attribute of a pseudo-entity 
		/// masquerading as an object of database query key or anything with a DFKCode of 'AT' meaning 
		///	'additional transaction'.</para>
		/// <para>No checking whether or not the specific dfkcode is ever set at RDBMS level, therefore may be 
		/// null; use with caution.</para>
		/// </summary>
		/// <seealso cref="NUnitTestTuple_Cache_TransactionTypeAdditionalTransactionAttribute"/>
		public static TransactionType TransactionTypeAdditionalTransaction
		{
			get
			{
				if (transactionTypeAdditionalTransaction == null) {
					transactionTypeAdditionalTransaction = (TransactionType)transactionTypes.ItemByCode("AT");
				}

				return transactionTypeAdditionalTransaction;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="TransactionTypeAttribute.TransactionTypeIDAttribute"/> attribute of a pseudo-entity 
		/// meaning <i>any</i>.</para>
		/// </summary>
		/// <seealso cref="NUnitTestTuple_Cache_TransactionTypeAnyAttribute"/>
		public static TransactionType TransactionTypeAny
		{
			get
			{
				if (transactionTypeAny == null)
				{
					transactionTypeAny = new TransactionType();
					transactionTypeAny.TransactionTypeIDAttribute.Value = int.MaxValue;
					transactionTypeAny.Code = Entities.Cache.WildcardAny;
					transactionTypeAny.Description = AnyText;
				}
			
				return transactionTypeAny;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="PaymentTypeAttribute.PaymentTypeIDAttribute"/> attribute of a pseudo-entity 
		/// masquerading as an object of database query key or anything with a DFKCode of 'C' meaning 
		///	'cash'.</para>
		/// <para>No checking whether or not the specific dfkcode is ever set at RDBMS level, therefore may be 
		/// null; use with caution.</para>
		/// </summary>
		public static PaymentType PaymentTypeCash
		{
			get
			{
				if (paymentTypeCash == null) {
					paymentTypeCash = (PaymentType)paymentTypes.ItemByCode("C");
				}

				return paymentTypeCash;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="PaymentTypeAttribute.PaymentTypeIDAttribute"/> attribute of a pseudo-entity 
		/// masquerading as an object of database query key or anything with a DFKCode of 'CH' meaning 
		///	'cheque'.</para>
		/// <para>No checking whether or not the specific dfkcode is ever set at RDBMS level, therefore may be 
		/// null; use with caution.</para>
		/// </summary>
		public static PaymentType PaymentTypeCheque
		{
			get
			{
				if (paymentTypeCheque == null) {
					paymentTypeCheque = (PaymentType)paymentTypes.ItemByCode("CH");
				}

				return paymentTypeCheque;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="PaymentTypeAttribute.PaymentTypeIDAttribute"/> attribute of a pseudo-entity 
		/// masquerading as an object of database query key or anything with a DFKCode of 'X' meaning 
		///	'external'.</para>
		/// <para>No checking whether or not the specific dfkcode is ever set at RDBMS level, therefore may be 
		///	null; use with caution.</para>
		/// </summary>
		public static PaymentType PaymentTypeExternal
		{
			get
			{
				if (paymentTypeExternal == null) {
					paymentTypeExternal = (PaymentType)paymentTypes.ItemByCode("X");
				}

				return paymentTypeExternal;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="PaymentTypeAttribute.PaymentTypeIDAttribute"/> attribute of a pseudo-entity 
		/// masquerading as an object of database query key or anything with a DFKCode of 'B' meaning 
		///	'bankable'.</para>
		/// </summary>
		public static PaymentType PaymentTypeBankable
		{
			get
			{
				if (paymentTypeBankable == null)
				{
					paymentTypeBankable = new PaymentType();
					paymentTypeBankable.PaymentTypeIDAttribute.Value =  int.MaxValue - 1;
					paymentTypeBankable.Code = "B";
					// This uses the Cash and Cheque descriptions. It fails with a null reference
					// if either code is missing from the payment types.
					paymentTypeBankable.Description = PaymentTypeCash.Description + "/" + PaymentTypeCheque.Description;
				}

				return paymentTypeBankable;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="PaymentTypeAttribute.PaymentTypeIDAttribute"/> attribute of a pseudo-entity 
		/// meaning 'any'.</para>
		/// </summary>
		public static PaymentType PaymentTypeAny
		{
			get
			{
				if (paymentTypeAny == null)
				{
					paymentTypeAny = new PaymentType();
					paymentTypeAny.PaymentTypeIDAttribute.Value = int.MaxValue;
					paymentTypeAny.Code = Entities.Cache.WildcardAny;
					paymentTypeAny.Description = AnyText;
				}
			
				return paymentTypeAny;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="ReportSectionAttribute.ReportSectionIDAttribute"/> attribute of a pseudo-entity 
		/// masquerading as an object of database query key or anything with a DFKCode of 'S' meaning 
		/// 'student'.</para>
		/// </summary>
		public static ReportSection ReportSectionStudents
		{
			get
			{
				if (reportSectionStudents == null)
				{
					reportSectionStudents = new ReportSection();
					reportSectionStudents.ReportSectionIDAttribute.Value = int.MaxValue - 1;
					reportSectionStudents.Code = "S";
					reportSectionStudents.Description = Text.ReplaceTexts("Students");
				}

				return reportSectionStudents;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="ReportSectionAttribute.ReportSectionIDAttribute"/> attribute of a pseudo-entity 
		/// masquerading as an object of database query key or anything with a DFKCode of 'E' meaning 
		/// 'employee'.</para>
		/// </summary>
		public static ReportSection ReportSectionEmployees
		{
			get
			{
				if (reportSectionEmployees == null)
				{
					reportSectionEmployees = new ReportSection();
					reportSectionEmployees.ReportSectionIDAttribute.Value = int.MaxValue - 2;
					reportSectionEmployees.Code = "E";
					reportSectionEmployees.Description = Text.ReplaceTexts("Staff");
				}

				return reportSectionEmployees;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="ReportSectionAttribute.ReportSectionIDAttribute"/> attribute of a pseudo-entity 
		/// masquerading as an object of database query key or anything with a DFKCode of 'A' meaning 
		/// 'adhoc'.</para>
		/// </summary>
		public static ReportSection ReportSectionAdhoc
		{
			get
			{
				if (reportSectionAdhoc == null)
				{
					reportSectionAdhoc = new ReportSection();
					reportSectionAdhoc.ReportSectionIDAttribute.Value = int.MaxValue - 3;
					reportSectionAdhoc.Code = "A";
					reportSectionAdhoc.Description = Entities.Cache.UserInterfaceLabel("Adhoc");
				}

				return reportSectionAdhoc;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="ReportSectionAttribute.ReportSectionIDAttribute"/> attribute of a pseudo-entity 
		/// masquerading as an object of database query key or anything with a DFKCode of 'O' meaning 
		/// 'other sales'.</para>
		/// </summary>
		public static ReportSection ReportSectionOtherSales
		{
			get
			{
				if (reportSectionOtherSales == null)
				{
					reportSectionOtherSales = new ReportSection();
					reportSectionOtherSales.ReportSectionIDAttribute.Value = int.MaxValue - 4;
					reportSectionOtherSales.Code = "O";
					reportSectionOtherSales.Description = Entities.Cache.UserInterfaceLabel("Other Sales");
				}

				return reportSectionOtherSales;
			}
		}
	
		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="ReportSectionAttribute.ReportSectionIDAttribute"/> attribute of a pseudo-entity 
		/// meaning 'any section'.</para>
		/// </summary>
		public static ReportSection ReportSectionAll
		{
			get
			{
				if (reportSectionAll == null)
				{
					reportSectionAll = new ReportSection();
					reportSectionAll.ReportSectionIDAttribute.Value = int.MaxValue;
					reportSectionAll.Code = Entities.Cache.WildcardAny;
					reportSectionAll.Description = Entities.Cache.UserInterfaceLabel("All");
				}

				return reportSectionAll;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="BalanceTypeAttribute.BalanceTypeIDAttribute"/> attribute of a pseudo-entity 
		/// meaning 'any balance'.</para>
		/// </summary>
		public static BalanceType BalanceTypeAny
		{
			get
			{
				if (balanceTypeAny == null)
				{
					balanceTypeAny = new BalanceType();
					balanceTypeAny.BalanceTypeIDAttribute.Value = int.MaxValue;
					balanceTypeAny.Code = Entities.Cache.WildcardAny;
					balanceTypeAny.Description = AnyText;
				}

				return balanceTypeAny;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="BalanceTypeAttribute.BalanceTypeIDAttribute"/> attribute of a pseudo-entity 
		/// masquerading as an object of database query key or anything with a DFKCode of 'ID' meaning 
		/// 'in debt'.</para>
		/// </summary>
		public static BalanceType BalanceTypeInDebt
		{
			get
			{
				if (balanceTypeInDebt == null)
				{
					balanceTypeInDebt = new BalanceType();
					balanceTypeInDebt.BalanceTypeIDAttribute.Value = int.MaxValue - 2;
					balanceTypeInDebt.Code = "ID";
					balanceTypeInDebt.Description = Entities.Cache.UserInterfaceLabel("In Debt");
				}

				return balanceTypeInDebt;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="BalanceTypeAttribute.BalanceTypeIDAttribute"/> attribute of a pseudo-entity 
		/// masquerading as an object of database query key or anything with a DFKCode of 'IC' meaning 
		/// 'in credit'.</para>
		/// </summary>
		public static BalanceType BalanceTypeInCredit
		{
			get
			{
				if (balanceTypeInCredit == null)
				{
					balanceTypeInCredit = new BalanceType();
					balanceTypeInCredit.BalanceTypeIDAttribute.Value = int.MaxValue - 1;
					balanceTypeInCredit.Code = "IC";
					balanceTypeInCredit.Description = Entities.Cache.UserInterfaceLabel("In Credit");
				}

				return balanceTypeInCredit;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="AdditionalTransactionTypeAttribute.AdditionalTransactionTypeIDAttribute"/> attribute of a 
		/// pseudo-entity masquerading as an object of database query key or anything with a DFKCode of 'CR' 
		/// meaning 'cash refund'.</para>
		/// <para>No checking whether or not the specific dfkcode is ever set at RDBMS level, therefore may be 
		/// null; use with caution.</para>
		/// </summary>
		public static AdditionalTransactionType AdditionalTransactionTypeCashRefund
		{
			get
			{
				if (additionalTransactionTypeCashRefund == null) {
					additionalTransactionTypeCashRefund = (AdditionalTransactionType)additionalTransactionTypes.ItemByCode("CR");
				}

				return additionalTransactionTypeCashRefund;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="AdditionalTransactionTypeAttribute.AdditionalTransactionTypeIDAttribute"/> attribute of a 
		/// pseudo-entity masquerading as an object of database query key or anything with a DFKCode of 'ER' 
		/// meaning 'external refund'.</para>
		/// <para>No checking whether or not the specific dfkcode is ever set at RDBMS level, therefore may be 
		/// null; use with caution.</para>
		/// </summary>
		public static AdditionalTransactionType AdditionalTransactionTypeExternalRefund
		{
			get
			{
				if (additionalTransactionTypeExternalRefund == null) {
					additionalTransactionTypeExternalRefund = (AdditionalTransactionType)additionalTransactionTypes.ItemByCode("ER");
				}

				return additionalTransactionTypeExternalRefund;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="AdditionalTransactionTypeAttribute.AdditionalTransactionTypeIDAttribute"/> attribute of a 
		/// pseudo-entity masquerading as an object of database query key or anything with a DFKCode of 'RP' 
		/// meaning 'returned payment'.</para>
		/// <para>No checking whether or not the specific dfkcode is ever set at RDBMS level, therefore may be 
		/// null; use with caution.</para>
		/// </summary>
		public static AdditionalTransactionType AdditionalTransactionTypeReturnedPayment
		{
			get
			{
				if (additionalTransactionTypeReturnedPayment == null) {
					additionalTransactionTypeReturnedPayment = (AdditionalTransactionType)additionalTransactionTypes.ItemByCode("RP");
				}

				return additionalTransactionTypeReturnedPayment;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="AdditionalTransactionTypeAttribute.AdditionalTransactionTypeIDAttribute"/> attribute of a 
		/// pseudo-entity masquerading as an object of database query key or anything with a DFKCode of 'BT' 
		/// meaning 'balance transfer'.</para>
		/// <para>No checking whether or not the specific dfkcode is ever set at RDBMS level, therefore may be 
		/// null; use with caution.</para>
		/// </summary>
		public static AdditionalTransactionType AdditionalTransactionTypeBalanceTransfer
		{
			get
			{
				if (additionalTransactionTypeBalanceTransfer == null) {
					additionalTransactionTypeBalanceTransfer = (AdditionalTransactionType)additionalTransactionTypes.ItemByCode("BT");
				}

				return additionalTransactionTypeBalanceTransfer;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="AdditionalTransactionTypeAttribute.AdditionalTransactionTypeIDAttribute"/> attribute of a 
		/// pseudo-entity masquerading as an object of database query key or anything with a DFKCode of 'PR' 
		/// meaning 'payment reversal'.</para>
		/// <para>No checking whether or not the specific dfkcode is ever set at RDBMS level, therefore may be 
		/// null; use with caution.</para>
		/// </summary>
		public static AdditionalTransactionType AdditionalTransactionTypePaymentReversal
		{
			get
			{
				if (additionalTransactionTypePaymentReversal == null) {
					additionalTransactionTypePaymentReversal = (AdditionalTransactionType)additionalTransactionTypes.ItemByCode("PR");
				}

				return additionalTransactionTypePaymentReversal;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="AdditionalTransactionTypeAttribute.AdditionalTransactionTypeIDAttribute"/> attribute of a 
		/// pseudo-entity masquerading as an object of database query key or anything with a DFKCode of 'TR' 
		/// meaning 'transaction reversal'.</para>
		/// <para>No checking whether or not the specific dfkcode is ever set at RDBMS level, therefore may be 
		/// null; use with caution.</para>
		/// </summary>
		public static AdditionalTransactionType AdditionalTransactionTypeTransactionReversal
		{
			get
			{
				if (additionalTransactionTypeTransactionReversal == null) {
					additionalTransactionTypeTransactionReversal = (AdditionalTransactionType)additionalTransactionTypes.ItemByCode("TR");
				}

				return additionalTransactionTypeTransactionReversal;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="AdditionalTransactionTypeAttribute.AdditionalTransactionTypeIDAttribute"/> attribute of a 
		/// pseudo-entity masquerading as an object of database query key or anything with a DFKCode of 'WO' 
		/// meaning 'write-off'.</para>
		/// <para>No checking whether or not the specific dfkcode is ever set at RDBMS level, therefore may be 
		/// null; use with caution.</para>
		/// </summary>
		public static AdditionalTransactionType AdditionalTransactionTypeWriteOff
		{
			get
			{
				if (additionalTransactionTypeWriteOff == null) {
					additionalTransactionTypeWriteOff = (AdditionalTransactionType)additionalTransactionTypes.ItemByCode("WO");
				}

				return additionalTransactionTypeWriteOff;
			}
		}

		/// <summary>
		/// <para>A representation of valid values for a 
		/// <see cref="AdditionalTransactionTypeAttribute.AdditionalTransactionTypeIDAttribute"/> attribute of a 
		/// pseudo-entity masquerading as an object of database query key or anything with a DFKCode of 'XA' 
		/// meaning 'external adjustment'.</para>
		/// <para>No checking whether or not the specific dfkcode is ever set at RDBMS level, therefore may be 
		/// null; use with caution.</para>
		/// </summary>
		public static AdditionalTransactionType AdditionalTransactionTypeExternalAdjustment
		{
			get
			{
				if (additionalTransactionTypeExternalAdjustment == null) {
					additionalTransactionTypeExternalAdjustment = (AdditionalTransactionType)additionalTransactionTypes.ItemByCode("XA");
				}

				return additionalTransactionTypeExternalAdjustment;
			}
		}

		/// <summary>
		/// <para>The singleton encoding object for Latin 1, i.e. ISO 8859-1, obtained using its
		/// standard code.</para>
		/// </summary>
		public static Encoding Latin1Encoding
		{
			get
			{
				if (latin1Encoding == null) {
					latin1Encoding = Encoding.GetEncoding("iso-8859-1");
				}

				return latin1Encoding;
			}
		}

		/// <summary>
		/// <para>The domain of audit categories.</para>
		/// </summary>
		public static AuditCategorys AuditCategorys
		{
			get
			{
				return auditCategorys;
			}
		}

		/// <summary>
		/// <para>The domain of audit users.</para>
		/// </summary>
		/// <seealso cref="NUnitTestTuple_Cache_AuditUsersAttribute"/>
		public static AuditUsers AuditUsers
		{
			get
			{
				return auditUsers;
			}
		}

		/// <summary>
		/// <para>The set of meal setups, each applying from a date; populated by
		/// <see cref="Cache.Populate(DataSet)"/>.</para>
		/// </summary>
		public static MealSetups MealSetups
		{
			get
			{
				return mealSetups;
			}
		}
		#endregion Public Class Properties
		#region Public Class Methods

		#region Populators

		/// <summary>
		/// <para>Answers the Meal Charges Mappings domain.</para>
		/// </summary>
		public static AbstractCollection GetMealChargesMappings()
		{
			return mealChargesMappings;
		}

		/// <summary>
		/// <para>Answers the Catering Frequencies domain.</para>
		/// </summary>
		public static AbstractCollection GetCateringFrequencys()
		{
			return cateringFrequencys;
		}

		/// <summary>
		/// <para>Answers the Catering Year Repeat On Dates domain.</para>
		/// </summary>
		public static AbstractCollection GetCateringYearRepeatOnDates()
		{
			return cateringYearRepeatOnDates;
		}

		/// <summary>
		/// <para>Answers the Catering Year Repeat On Days domain.</para>
		/// </summary>
		public static AbstractCollection GetCateringYearRepeatOnDays()
		{
			return cateringYearRepeatOnDays;
		}

		/// <summary>
		/// <para>Answers the Banking Code Selections domain.</para>
		/// </summary>
		public static AbstractCollection GetBankingCodes()
		{
			return bankingCodes;
		}

		/// <summary>
		/// <para>Answers the VAT Code Selections domain.</para>
		/// </summary>
		public static AbstractCollection GetVATCodes()
		{
			return vatCodes;
		}

		/// <summary>
		/// <para>Answers the Student Meal Types domain.</para>
		/// </summary>
		public static AbstractCollection GetStudentMealTypes()
		{
			return studentMealTypes;
		}

		/// <summary>
		/// <para>Answers the Student Dietary Preferences domain.</para>
		/// </summary>
		public static AbstractCollection GetStudentDietaryPreferences()
		{
			return studentDietaryPreferences;
		}

		/// <summary>
		/// <para>Answers the Employee Meal Types domain.</para>
		/// </summary>
		public static AbstractCollection GetEmployeeMealTypes()
		{
			return employeeMealTypes;
		}

		/// <summary>
		/// <para>Answers the Employee Dietary Needs domain.</para>
		/// </summary>
		public static AbstractCollection GetEmployeeDietaryNeeds()
		{
			return employeeDietaryNeeds;
		}

		/// <summary>
		/// <para>Answers the Adhoc Meal Types domain.</para>
		/// </summary>
		public static AbstractCollection GetAdhocMealTypes()
		{
			return adhocMealTypes;
		}

		/// <summary>
		/// <para>Answers the Other Sales Types domain.</para>
		/// </summary>
		public static AbstractCollection GetOtherSalesTypes()
		{
			return otherSalesTypes;
		}

		/// <summary>
		/// <para>Answers the Meal Descriptions domain.</para>
		/// </summary>
		public static AbstractCollection GetMealOptions()
		{
			return mealOptions;
		}

		/// <summary>
		/// <para>Answers the Tiers domain.</para>
		/// </summary>
		public static AbstractCollection GetTiers()
		{
			return tiers;
		}

		/// <summary>
		/// <para>Answers the Year Groups domain.</para>
		/// </summary>
		public static AbstractCollection GetYearGroups()
		{
			return yearGroups;
		}

		/// <summary>
		/// <para>Answers the Registration Groups domain.</para>
		/// </summary>
		public static AbstractCollection GetRegistrationGroups()
		{
			return registrationGroups;
		}

		/// <summary>
		/// <para>Answers the Houses domain.</para>
		/// </summary>
		public static AbstractCollection GetHouses()
		{
			return houses;
		}

		/// <summary>
		/// <para>Answers the Transaction Types domain.</para>
		/// </summary>
		public static AbstractCollection GetTransactionTypes()
		{
			return transactionTypes;
		}

		/// <summary>
		/// <para>Answers the Additional Transaction Types domain.</para>
		/// </summary>
		public static AbstractCollection GetAdditionalTransactionTypes()
		{
			return additionalTransactionTypes;
		}

		/// <summary>
		/// <para>Answers the Refund Transaction Types domain: a new collection holding the cash refund
		/// and external refund <see cref="AdditionalTransactionType"/>s.</para>
		/// </summary>
		public static AbstractCollection GetRefundTransactionTypes()
		{
			AbstractCollection refundTransactionTypes = new AdditionalTransactionTypes();

			((IIDCodeDescriptionEntityCollection)refundTransactionTypes).Add(additionalTransactionTypes.ItemByCode("CR"));	// Cash refund
			((IIDCodeDescriptionEntityCollection)refundTransactionTypes).Add(additionalTransactionTypes.ItemByCode("ER"));	// External refund

			return refundTransactionTypes;
		}

		/// <summary>
		/// <para>Answers the Payment Types domain.</para>
		/// </summary>
		public static AbstractCollection GetPaymentTypes()
		{
			return paymentTypes;
		}
		#endregion Populators

		/// <summary>
		/// <para>Answers whether or not cache has been previously initialised.</para>
		/// </summary>
		public static bool Initialised
		{
			get
			{
				return initialised;
			}
		}

		/// <summary>
		/// <para>Answers whether or not the daily meal dietary preferences feature is active
		/// in the context of license and setup applicability considerations.</para>
		/// </summary>
		public static bool DietaryPreferencesAvailable
		{
			get
			{
				return (Licensed && Setup.UseDietaryPreferences);
			}
		}

		/// <summary>
		/// <para>Answers whether or not the free school milk feature is active
		/// in the context of edition and locale considerations, i.e. the Wales locale
		/// with the UKPRIM or UKSPEC edition.</para>
		/// </summary>
		public static bool FreeSchoolMilkAvailable
		{
			get
			{
				// The locale and edition codes are compared without regard to case.
				return (string.Compare(
					SystemConfigurationCache.LocaleCode, "WALES", true) == 0 && (
						string.Compare(
							SystemConfigurationCache.EditionCode, "UKPRIM", true) == 0 ||
						string.Compare(
							SystemConfigurationCache.EditionCode, "UKSPEC", true) == 0));
			}
		}

		/// <summary>
		/// <para>Answers the beginning date of the week into which the latter <see cref="DateTime"/> falls.</para>
		/// </summary>
		/// <param name="dateTime">The date from which to derive the start system defined start of the week</param>
		/// <returns>The starting system defined date of demarcation for the week including the specified date</returns>
		public static DateTime StartDateOfWeek(DateTime dateTime)
		{
			// The time of day is dropped so that the result is midnight on the start day whatever
			// time was passed in.
			DateTime targetDate = dateTime.Date;

			// StartDoW counts from 1 (Sunday) whereas DayOfWeek counts from 0 (Sunday)
			int targetDayOfWeek = (int)targetDate.DayOfWeek;
			int startDayOfWeek = (int)StartDoW - 1;
			// This gives the number of days back to the most recent start of week, always 0 to 6.
			// The 7 is added when today's number falls below the start day, which would otherwise
			// go negative. With a Monday start (startDayOfWeek 1) and a Sunday date (0), 0 - 1 + 7
			// = 6, so the week began six days earlier. With a Wednesday date (3), 3 - 1 = 2.
			int difference = targetDayOfWeek < startDayOfWeek ? targetDayOfWeek - startDayOfWeek + 7 : targetDayOfWeek - startDayOfWeek;

			// The difference is never negative, so the result is always on or before the given
			// date.
			return targetDate.AddDays(-difference);
		}

		/// <summary>
		/// <para>Answers the beginning date of the week into which today's fall.</para>
		/// </summary>
		public static DateTime StartDateOfCurrentWeek
		{
			get
			{
				return StartDateOfWeek(DateTime.Now);
			}
		}

		/// <summary>
		/// <para>Answers the start date of either the current or the next week, depending on
		/// whether more meal days of the current week have passed than remain before the next week.</para>
		/// </summary>
		public static DateTime NearestStartDateOfWeek
		{
			get
			{
				int pastScore = 0;
				int futureScore = 0;
				DateTime today = DateTime.Today;
				DateTime startOfCurrentWeek = StartDateOfCurrentWeek;
				DateTime startOfNextWeek = startOfCurrentWeek.AddDays(WEEK_LENGTH);

				// Count the meal days already passed this week and the meal days
				// still to come before the start of next week...

				// Start at the beginning of current week...
				for (DateTime date = startOfCurrentWeek; date < today; date = date.AddDays(1.0))
				{
					if (DoWMealAvailable(date.DayOfWeek)) // Is a school-day ...?
					{
						pastScore++;
					}
				}

				// Start at the beginning of next week and go back...
				for (DateTime date = startOfNextWeek; date > today; date = date.AddDays(-1.0))
				{
					if (DoWMealAvailable(date.DayOfWeek)) // Is a school-day ...?
					{
						futureScore++;
					}
				}

				// More meal days passed than to come: use next week
				if (futureScore < pastScore)
				{
					return startOfNextWeek;
				}
				else
				{
					return startOfCurrentWeek;
				}
			}
		}

		/// <summary>
		/// <para>Answers whether or not meals are available on the day of the week <paramref name="dayOfWeek"/>.
		/// When licensed, this comes from the <see cref="Setup"/>; otherwise from the week pattern, a day
		/// being available when both its sessions are set, or Monday to Friday when there is no full
		/// week pattern.</para>
		/// </summary>
		/// <seealso cref="NUnitTestTuple_Cache_DoWMealAvailableAttribute"/>
		/// <param name="dayOfWeek"></param>
		/// <returns></returns>
		public static bool DoWMealAvailable(DayOfWeekEnum dayOfWeek)
		{
			// This guard keeps the array index below within 0..6. An undefined enum value would
			// otherwise index outside the seven-element arrays.
			if (!Enum.IsDefined(typeof(DayOfWeekEnum), dayOfWeek))
			{
				throw new ArgumentOutOfRangeException("dayOfWeek");
			}
			bool[] availableDays;

			if (Licensed)
			{
				// A new array is built from Setup on every call, so changes to Setup take effect
				// at once. The unlicensed branch, by contrast, computes its array once and keeps
				// it.
				availableDays = new bool[] {
					Setup.SundayMealAvailable,
					Setup.MondayMealAvailable,
					Setup.TuesdayMealAvailable,
					Setup.WednesdayMealAvailable,
					Setup.ThursdayMealAvailable,
					Setup.FridayMealAvailable,
					Setup.SaturdayMealAvailable };
			}
			else
			{
				// The unlicensed array is worked out only once. It is not reset when Populate
				// binds a new week pattern, so a pattern loaded after the first call is not picked
				// up.
				if (unlicensedDaysMealsAvailable == null)
				{
					// A full week pattern holds an AM and a PM session flag for each of the 7 days
					if (weekPattern.Value.Length == 14)
					{
						// A day counts only when both its AM and its PM sessions are marked.
						unlicensedDaysMealsAvailable = new bool[] {twoSessionsOnDay(DayOfWeekEnum.Sunday),
							twoSessionsOnDay(DayOfWeekEnum.Monday),
							twoSessionsOnDay(DayOfWeekEnum.Tuesday),
							twoSessionsOnDay(DayOfWeekEnum.Wednesday),
							twoSessionsOnDay(DayOfWeekEnum.Thursday),
							twoSessionsOnDay(DayOfWeekEnum.Friday),
							twoSessionsOnDay(DayOfWeekEnum.Saturday)
							};
					}
					else
					{
						// Used when the week pattern is not exactly 14 characters long. Meals are
						// then served Monday to Friday, with Sunday and Saturday off.
						unlicensedDaysMealsAvailable = new bool[] {
							false,
							true,
							true,
							true,
							true,
							true,
							false};
					}
				}
				availableDays = unlicensedDaysMealsAvailable;
			}

			// DayOfWeekEnum counts from 1 (Sunday), so one is subtracted to give an array index in
			// 0..6.
			return availableDays[(int)dayOfWeek - 1];
		}

		/// <summary>
		/// <para>Answers whether or not meals are available on the day of the week <paramref name="dayOfWeek"/>.</para>
		/// <para>Note: delegates to <see cref="DoWMealAvailable(DayOfWeekEnum)"/>.</para>
		/// </summary>
		public static bool DoWMealAvailable(DayOfWeek dayOfWeek)
		{
			// DayOfWeek counts from 0 (Sunday), so one is added to match DayOfWeekEnum. For
			// example, DayOfWeek.Monday (1) becomes 2.
			return DoWMealAvailable((DayOfWeekEnum)(int)dayOfWeek + 1);
		}

		/// <seealso cref="NUnitTestTuple_Cache_UnlicensedDayAmSessionOnAttribute"/>
		private static bool twoSessionsOnDay(DayOfWeekEnum dayOfWeek)
		{
			return
				hasSessionOnDay(dayOfWeek, sessionEnum.AM) &&
				hasSessionOnDay(dayOfWeek, sessionEnum.PM);
		}

		private enum sessionEnum
		{
			AM, PM
		}

		/// <summary>
		/// The week pattern holds seven AM flags followed by seven PM flags, both in Sunday-first
		/// order. For example, Monday PM is at offset 2 - 1 + 7 = 8.
		/// </summary>
		private static bool hasSessionOnDay(DayOfWeekEnum dayOfWeek, sessionEnum session)
		{
			int offset = (int)dayOfWeek - 1;
			if (session == sessionEnum.PM)
			{
				offset += 7;
			}

			// Only the character 'S' counts as a session. Any other character is read as no
			// session.
			return weekPattern.Value[offset] == 'S';
		}

		/// <summary>
		/// <para>Answers the abbreviated name denoting the day of the week Sunday.</para>
		/// <para>Note: delegates to <see cref="DoWAbbrevDayName(DayOfWeekEnum)"/>.</para>
		/// </summary>
		public static string SundayAbbrevDayName
		{
			get
			{
				return Cache.DoWAbbrevDayName(DayOfWeekEnum.Sunday);
			}
		}

		/// <summary>
		/// <para>Answers the abbreviated name denoting the day of the week Monday.</para>
		/// <para>Note: delegates to <see cref="DoWAbbrevDayName(DayOfWeekEnum)"/>.</para>
		/// </summary>
		public static string MondayAbbrevDayName
		{
			get
			{
				return Cache.DoWAbbrevDayName(DayOfWeekEnum.Monday);
			}
		}
		
		/// <summary>
		/// <para>Answers the abbreviated name denoting the day of the week Tuesday.</para>
		/// <para>Note: delegates to <see cref="DoWAbbrevDayName(DayOfWeekEnum)"/>.</para>
		/// </summary>
		public static string TuesdayAbbrevDayName
		{
			get
			{
				return Cache.DoWAbbrevDayName(DayOfWeekEnum.Tuesday);
			}
		}

		/// <summary>
		/// <para>Answers the abbreviated name denoting the day of the week Wednesday.</para>
		/// <para>Note: delegates to <see cref="DoWAbbrevDayName(DayOfWeekEnum)"/>.</para>
		/// </summary>
		public static string WednesdayAbbrevDayName
		{
			get
			{
				return Cache.DoWAbbrevDayName(DayOfWeekEnum.Wednesday);
			}
		}
		
		/// <summary>
		/// <para>Answers the abbreviated name denoting the day of the week Thursday.</para>
		/// <para>Note: delegates to <see cref="DoWAbbrevDayName(DayOfWeekEnum)"/>.</para>
		/// </summary>
		public static string ThursdayAbbrevDayName
		{
			get
			{
				return Cache.DoWAbbrevDayName(DayOfWeekEnum.Thursday);
			}
		}
		
		/// <summary>
		/// <para>Answers the abbreviated name denoting the day of the week Friday.</para>
		/// <para>Note: delegates to <see cref="DoWAbbrevDayName(DayOfWeekEnum)"/>.</para>
		/// </summary>
		public static string FridayAbbrevDayName
		{
			get
			{
				return Cache.DoWAbbrevDayName(DayOfWeekEnum.Friday);
			}
		}
		
		/// <summary>
		/// <para>Answers the abbreviated name denoting the day of the week Saturday.</para>
		/// <para>Note: delegates to <see cref="DoWAbbrevDayName(DayOfWeekEnum)"/>.</para>
		/// </summary>
		public static string SaturdayAbbrevDayName
		{
			get
			{
				return Cache.DoWAbbrevDayName(DayOfWeekEnum.Saturday);
			}
		}

		/// <summary>
		/// <para>Answers the abbreviated name, in the current culture, for the day of the week specified.</para>
		/// </summary>
		public static string DoWAbbrevDayName(DayOfWeekEnum dayOfWeek)
		{
			if (!Enum.IsDefined(typeof(DayOfWeekEnum), dayOfWeek))
			{
				throw new ArgumentOutOfRangeException("dayOfWeek");
			}

			// The names are taken from the culture current at the first call and are then kept. A
			// later change of culture does not change them.
			if (abbrevDayNames == null)
			{
				DateTimeFormatInfo format = DateTimeFormatInfo.CurrentInfo;

                abbrevDayNames = new string[] {
					format.GetAbbreviatedDayName( System.DayOfWeek.Sunday ),
					format.GetAbbreviatedDayName( System.DayOfWeek.Monday),
					format.GetAbbreviatedDayName( System.DayOfWeek.Tuesday),
					format.GetAbbreviatedDayName( System.DayOfWeek.Wednesday),
					format.GetAbbreviatedDayName( System.DayOfWeek.Thursday),
					format.GetAbbreviatedDayName( System.DayOfWeek.Friday),
					format.GetAbbreviatedDayName( System.DayOfWeek.Saturday) };
			}

			return abbrevDayNames[(int)dayOfWeek - 1];
		}

		/// <summary>
		/// <para>Answers the full name for the day of the week Sunday in the current culture.</para>
		/// <para>Note: delegates to <see cref="DoWFullDayName(DayOfWeekEnum)"/>.</para>
		/// </summary>
		public static string SundayFullDayName
		{
			get
			{
                return Cache.DoWFullDayName(DayOfWeekEnum.Sunday);
            }
        }

		/// <summary>
		/// <para>Answers the full name for the day of the week Monday in the current culture.</para>
		/// <para>Note: delegates to <see cref="DoWFullDayName(DayOfWeekEnum)"/>.</para>
		/// </summary>
		public static string MondayFullDayName
		{
			get
			{
                return Cache.DoWFullDayName(DayOfWeekEnum.Monday);
            }
        }

		/// <summary>
		/// <para>Answers the full name for the day of the week Tuesday in the current culture.</para>
		/// <para>Note: delegates to <see cref="DoWFullDayName(DayOfWeekEnum)"/>.</para>
		/// </summary>
		public static string TuesdayFullDayName
		{
			get
			{
                return Cache.DoWFullDayName(DayOfWeekEnum.Tuesday);
            }
        }

		/// <summary>
		/// <para>Answers the full name for the day of the week Wednesday in the current culture.</para>
		/// <para>Note: delegates to <see cref="DoWFullDayName(DayOfWeekEnum)"/>.</para>
		/// </summary>
		public static string WednesdayFullDayName
		{
			get
			{
                return Cache.DoWFullDayName(DayOfWeekEnum.Wednesday);
            }
        }

		/// <summary>
		/// <para>Answers the full name for the day of the week Thursday in the current culture.</para>
		/// <para>Note: delegates to <see cref="DoWFullDayName(DayOfWeekEnum)"/>.</para>
		/// </summary>
		public static string ThursdayFullDayName
		{
			get
			{
                return Cache.DoWFullDayName(DayOfWeekEnum.Thursday);
            }
        }

		/// <summary>
		/// <para>Answers the full name for the day of the week Friday in the current culture.</para>
		/// <para>Note: delegates to <see cref="DoWFullDayName(DayOfWeekEnum)"/>.</para>
		/// </summary>
		public static string FridayFullDayName
		{
			get
			{
                return Cache.DoWFullDayName(DayOfWeekEnum.Friday);
            }
        }

		/// <summary>
		/// <para>Answers the full name for the day of the week Saturday in the current culture.</para>
		/// <para>Note: delegates to <see cref="DoWFullDayName(DayOfWeekEnum)"/>.</para>
		/// </summary>
		public static string SaturdayFullDayName
		{
			get
			{
                return Cache.DoWFullDayName(DayOfWeekEnum.Saturday);
            }
        }

		/// <summary>
		/// <para>Answers the full name for the day of the week <paramref name="dayOfWeek"/>
		/// (which takes a value of an enumeration) in the current culture.</para>
		/// </summary>
		/// <remarks>
		/// <para>It is recommended that the properties: <see cref="SundayFullDayName"/>,
		/// <see cref="MondayFullDayName"/>, <see cref="TuesdayFullDayName"/>,
		/// <see cref="WednesdayFullDayName"/>, <see cref="ThursdayFullDayName"/>,
		/// <see cref="FridayFullDayName"/>, <see cref="SaturdayFullDayName"/> are preferred.</para>
		/// </remarks>
		public static string DoWFullDayName(DayOfWeekEnum dayOfWeek)
		{
			if (!Enum.IsDefined(typeof(DayOfWeekEnum), dayOfWeek))
			{
				throw new ArgumentOutOfRangeException("dayOfWeek");
			}

			// As with the abbreviated names, the culture current at the first call is kept for all
			// later calls.
			if (fullDayNames == null)
			{
				DateTimeFormatInfo format = DateTimeFormatInfo.CurrentInfo;

				fullDayNames = new string[] {
					format.GetDayName( System.DayOfWeek.Sunday ),
					format.GetDayName( System.DayOfWeek.Monday),
					format.GetDayName( System.DayOfWeek.Tuesday),
					format.GetDayName( System.DayOfWeek.Wednesday),
					format.GetDayName( System.DayOfWeek.Thursday),
					format.GetDayName( System.DayOfWeek.Friday),
					format.GetDayName( System.DayOfWeek.Saturday) };
			}

			return fullDayNames[(int)dayOfWeek - 1];
		}

		/// <summary>
		/// Returns 0, 1 or 2 according to which courses have options on the given date.
		/// </summary>
		public static int GetMealCoursesCountForDate(DateTime mealDate)
		{
			IList<MealOption> options = MealOptions.GetForDate(mealDate);
			
			IEnumerable<MealOption> course1Options = options.Where(x => x.Course == 1);
			IEnumerable<MealOption> course2Options = options.Where(x => x.Course == 2);
			
			return GetMealCoursesCountForOptions(course1Options, course2Options);
		}

		/// <summary>
		/// A second course is counted only when a first course exists. So options for course 2
		/// alone give 0, not 1.
		/// </summary>
		public static int GetMealCoursesCountForOptions(IEnumerable<MealOption> course1Options, IEnumerable<MealOption> course2Options)
		{
			int courseCount = 0;

			if(course1Options.Any())
			{
				courseCount++;
				if (course2Options.Any())
				{
					courseCount++;
				}
			}

			return courseCount;
		}

		/// <summary>
		/// True when some meal setup covers the present moment. This reads mealSetups, so it
		/// depends on Populate having been called first.
		/// </summary>
		public static bool MenuChargingApplies
		{
			get
			{
				MealSetup mealSetup = mealSetups.GetForDate(DateTime.Now);
				return !(mealSetup == null);
			}
		}
		
		/// <summary>
		/// False for a null meal type, or when no meal setup covers the date. Otherwise it compares
		/// the IDs with the setup's school-meal type.
		/// </summary>
		public static bool IsSchoolMealType(StudentMealType mealType, DateTime mealDate)
		{
			if(mealType == null) {
				return false;
			}
			
			MealSetup mealSetup = mealSetups.GetForDate(mealDate);
			
			if(mealSetup == null) {
				return false;
			}
			
			return mealType.StudentMealTypeID == mealSetup.SchoolMealStudentMealType.StudentMealTypeID;
		}

		/// <summary>
		/// <para> This method initialises the cache.
		/// </para>
		/// </summary>
		/// <param name="dataSet">The <see cref="DataSet"/> containing the domain table(s).</param>
		/// <seealso cref="NUnitTestTuple_Cache_InitialisedAttribute"/>
		public static void Populate(DataSet dataSet)
		{
			// The data set must hold exactly TABLE_COUNT tables, in the order given by the TABLE_
			// constants. Its miscellaneous and setup tables must each hold exactly one row.
			if (dataSet == null)
			{
				throw new ArgumentNullException("dataSet");
			}
			else if (dataSet.Tables.Count != TABLE_COUNT)
			{
				throw new ArgumentException(string.Format(
					MSG_EXCEPT_INVALID_TABLE_COUNT, TABLE_COUNT, dataSet.Tables.Count), "dataSet");
			}
			else if (dataSet.Tables[TABLE_MISCELLANEOUS].Rows.Count != 1)
			{
				throw new ArgumentException(string.Format(
					MSG_EXCEPT_INVALID_ROW_COUNT_TABLE, 1, dataSet.Tables[TABLE_MISCELLANEOUS].Rows.Count, TABLE_MISCELLANEOUS), "dataSet");
			}
			else if (dataSet.Tables[TABLE_SETUP].Rows.Count != 1)
			{
				throw new ArgumentException(string.Format(
					MSG_EXCEPT_INVALID_ROW_COUNT_TABLE, 1, dataSet.Tables[TABLE_SETUP].Rows.Count, TABLE_SETUP), "dataSet");
			}

			// This is set before any binding happens. If a later step throws, Initialised still
			// reports true while the cache is only partly filled.
			initialised = true;

			// These four values replace the field defaults: licensed true, start day 1, free-meal
			// alert 0.
			DataRow row = dataSet.Tables[TABLE_MISCELLANEOUS].Rows[0];

			SqlBinding.BindAttribute(row, "licensed", licensed);
			SqlBinding.BindAttribute(row, "start_dow", startDoW);
			SqlBinding.BindAttribute(row, "week_pattern", weekPattern);
			SqlBinding.BindAttribute(row, "freemeal_days_alert", freemealDaysAlert);

			mealChargesMappings = new MealChargesMappings(dataSet.Tables[TABLE_MEAL_CHARGES_MAPPINGS]);
			cateringFrequencys = new CateringFrequencys(dataSet.Tables[TABLE_CATERING_FREQUENCIES]);

			cateringYearRepeatOnDates = new CateringYearRepeatOnDates(dataSet.Tables[TABLE_CATERING_YEAR_REPEAT_ON_DATES]);
			cateringYearRepeatOnDays = new CateringYearRepeatOnDays(dataSet.Tables[TABLE_CATERING_YEAR_REPEAT_ON_DAYS]);

			PopulateBankingCodes(dataSet.Tables[TABLE_BANKING_CODES]);
			
			PopulateVATCodes(dataSet.Tables[TABLE_VAT_CODES]);

			terms = new Terms(dataSet.Tables[TABLE_TERMS]);
			NamedDateRanges halfTerms = new NamedDateRanges(dataSet.Tables[TABLE_HALF_TERMS]);
			NamedDateRanges namedDateRanges = new NamedDateRanges(dataSet.Tables[TABLE_NAMED_DATE_RANGES]);
			academicYears = new AcademicYears(dataSet.Tables[TABLE_ACADEMIC_YEARS]);
			// Terms must be loaded before the term parts are built. The term parts must be built
			// before the holidays and linear dates, because createHolidays reads the termParts
			// field.
			termParts = createTermParts(halfTerms);
			holidays = createHolidays();
			linearDates = createLinearDates(halfTerms, namedDateRanges);

			PopulateStudentMealTypes(dataSet.Tables[TABLE_STUDENT_MEAL_TYPES]);
			studentDietaryPreferences = new StudentDietaryPreferences(dataSet.Tables[TABLE_STUDENT_DIETARY_PREFERENCES]);
			
			PopulateEmployeeMealTypes(dataSet.Tables[TABLE_EMPLOYEE_MEAL_TYPES]);
			employeeDietaryNeeds = new EmployeeDietaryNeeds(dataSet.Tables[TABLE_EMPLOYEE_DIETARY_NEEDS]);
			
			PopulateAdhocMealTypes(dataSet.Tables[TABLE_ADHOC_MEAL_TYPES]);
			PopulateOtherSalesTypes(dataSet.Tables[TABLE_OTHER_SALES_TYPES]);

			mealOptions = new MealOptions();

			tiers = new Tiers(dataSet.Tables[TABLE_TIERS]);
			yearGroups = new YearGroups(dataSet.Tables[TABLE_YEAR_GROUPS]);
			registrationGroups = new RegistrationGroups(dataSet.Tables[TABLE_REGISTRATION_GROUPS]);
			houses = new Houses(dataSet.Tables[TABLE_HOUSES]);
			classes = new Classes(dataSet.Tables[TABLE_CLASSES]);
			myGroups = new MyGroups(dataSet.Tables[TABLE_MY_GROUPS]);
			userDefinedGroups = new UserDefinedGroups(dataSet.Tables[TABLE_USER_DEFINED_GROUPS]);

			transactionTypes = new TransactionTypes(dataSet.Tables[TABLE_TRANSACTION_TYPES]);
			// Clears the code lookups cached from an earlier population, so they are looked up
			// again in the new collections.
			transactionTypePayment = null;
			transactionTypeAdditionalTransaction = null;

			additionalTransactionTypes = new AdditionalTransactionTypes(dataSet.Tables[TABLE_ADDITIONAL_TRANSACTION_TYPES]);
			additionalTransactionTypeCashRefund = null;
			additionalTransactionTypeExternalRefund = null;
			additionalTransactionTypeReturnedPayment = null;
			additionalTransactionTypeBalanceTransfer = null;
			additionalTransactionTypePaymentReversal = null;
			additionalTransactionTypeTransactionReversal = null;
			additionalTransactionTypeWriteOff = null;
			additionalTransactionTypeExternalAdjustment = null;

			paymentTypes = new PaymentTypes(dataSet.Tables[TABLE_PAYMENT_TYPES]);
			// Only Cash, Cheque and External are cleared here. PaymentTypesOther and
			// PaymentTypeBankable keep the values built from the earlier payment types.
			paymentTypeCash = null;
			paymentTypeCheque = null;
			paymentTypeExternal = null;

			setup = new Setup(dataSet, TABLE_SETUP, InformationDomainEnum.Amending, InformationDomainEnum.Amending);

			//Create the data relation between the audit categories and types
			DataRelation dataRelation = new DataRelation(
				"AuditCategoryTypes",
				dataSet.Tables[TABLE_AUDIT_CATEGORIES].Columns["audit_category_id"],
				dataSet.Tables[TABLE_AUDIT_TYPES].Columns["audit_category_id"]);

			dataSet.Relations.Add(dataRelation);

			auditCategorys = new AuditCategorys(dataSet.Tables[TABLE_AUDIT_CATEGORIES], dataRelation);

			PopulateAuditUsers(dataSet.Tables[TABLE_AUDIT_USERS]);

			mealSetups = new MealSetups(dataSet.Tables[TABLE_MEAL_SETUPS]);
		}
		
		public static void PopulateStudentMealTypes(DataTable dataTable)
		{
			studentMealTypes = new StudentMealTypes(dataTable);
		}

		public static void PopulateEmployeeMealTypes(DataTable dataTable)
		{
			employeeMealTypes = new EmployeeMealTypes(dataTable);
		}

		public static void PopulateAdhocMealTypes(DataTable dataTable)
		{
			adhocMealTypes = new AdhocMealTypes(dataTable);
		}

		public static void PopulateOtherSalesTypes(DataTable dataTable)
		{
			otherSalesTypes = new OtherSalesTypes(dataTable);
		}

		/// <summary>
		/// <para>Populates the banking codes collection with table data.</para>
		/// </summary>
		public static void PopulateBankingCodes(DataTable dataTable)
		{
			bankingCodes = new BankingCodeSummarys(dataTable);
		}

		/// <summary>
		/// <para>Populates the VAT codes collection with table data.</para>
		/// </summary>
		public static void PopulateVATCodes(DataTable dataTable)
		{
			vatCodes = new VATCodeSummarys(dataTable);
		}

		/// <summary>
		/// <para>Populates the Audit Users collection with table data.</para>
		/// </summary>
		public static void PopulateAuditUsers(DataTable dataTable)
		{
			auditUsers = new AuditUsers(dataTable);
		}
		#endregion Public Class Methods

		#region Private methods
		/// <summary>
		/// Builds the term date ranges with every half-term cut out. A term with a half-term in the
		/// middle becomes two parts. All parts are then sorted together.
		/// </summary>
		private static DateRanges createTermParts(NamedDateRanges halfTerms)
		{
			DateRanges termParts = new DateRanges();
			DateRanges termPartsTemp = new DateRanges();
			
			// Removes the half terms from the list of terms...
			foreach(NamedDateRange halfTerm in halfTerms) {
				// Merges the half-terms into one set of ranges, joining any that overlap, before
				// they are cut out of each term.
				termPartsTemp.UpdateAndMunge(halfTerm);
			}
			DateRanges dateRanges;
			foreach(NamedDateRange term in terms) {
				dateRanges = new DateRanges();
				dateRanges.AddClone(term);
				dateRanges.RemoveAndHeal(termPartsTemp);
				termParts.AddClone(dateRanges);
			}
			termParts.Sort();
			return termParts;
		}

		/// <summary>
		/// Starts from the whole database date range and removes the term parts. What is left is
		/// every date outside them, including half-terms and holidays. This relies on termParts
		/// having been built first.
		/// </summary>
		private static DateRanges createHolidays()
		{
			DateRanges holidays = new DateRanges();
			holidays.Add(new DateRange(Entities.Cache.DBMinDate, Entities.Cache.DBMaxDate, InformationDomainEnum.Amending));
			holidays.RemoveAndHeal(termParts);
			return holidays;
		}

		/// <summary>
		/// Builds the start and end marker dates for each term part, each named date range and each
		/// academic year.
		/// </summary>
		private static LinearDates createLinearDates(NamedDateRanges halfTerms, NamedDateRanges namedDateRanges)
		{
			LinearDates linearDates = new LinearDates();
			DateRanges termPartsTemp = new DateRanges();

			foreach(NamedDateRange halfTerm in halfTerms) {
				termPartsTemp.UpdateAndMunge(halfTerm);
			}
			DateRanges dateRanges;
			foreach(NamedDateRange term in terms) {
				dateRanges = new DateRanges();
				dateRanges.AddClone(term);
				dateRanges.RemoveAndHeal(termPartsTemp);
				for(int range = 0; range < dateRanges.Count; range++) {
					DateRange dateRange = dateRanges[range];
					string description;
					// The first part of a term is labelled "Start of X" and the later parts "Start
					// of X part n". For example, the second part gives "Start of Autumn part 2".
					if(range == 0) {
						description = string.Format(LINEAR_START_OF, term.Description);
					}
					else {
						description = string.Format(LINEAR_START_OF_PART, term.Description, range + 1);
					}
					linearDates.Add(new LinearDate(dateRange.StartDate, description));
					// The last part gets "End of X" and each earlier part gets "End of X part n",
					// with n counted from 1.
					if(range == dateRanges.Count - 1) {
						description = string.Format(LINEAR_END_OF, term.Description);
					}
					else {
						description = string.Format(LINEAR_END_OF_PART, term.Description, range + 1);
					}
					linearDates.Add(new LinearDate(dateRange.EndDate, description));
				}
			}
			foreach(NamedDateRange namedDateRange in namedDateRanges) {
				string description = string.Format(LINEAR_START_OF, namedDateRange.Description);
				// Only one marker is kept per date. When a named range starts or ends on a date
				// that already has a marker, its text is placed after the existing text and the
				// old marker is replaced.
				LinearDate linearDate = linearDates.ContainsDate(namedDateRange.StartDate);
				if(linearDate != null) {
					description = linearDate.Description + ", " + description;
					linearDates.Remove(linearDate);
				}
				linearDates.Add(new LinearDate(namedDateRange.StartDate.Date, description));
				description = string.Format(LINEAR_END_OF, namedDateRange.Description);
				linearDate = linearDates.ContainsDate(namedDateRange.EndDate);
				if(linearDate != null) {
					description = linearDate.Description + ", " + description;
					linearDates.Remove(linearDate);
				}
				linearDates.Add(new LinearDate(namedDateRange.EndDate.Date, description));
			}
			foreach(NamedDateRange academicYear in academicYears) {
				string description = string.Format(LINEAR_START_OF, academicYear.Description);
				LinearDate linearDate = linearDates.ContainsDate(academicYear.StartDate);
				if(linearDate != null) {
					// For academic years the year's own text goes first, ahead of any text already
					// on the same date.
					description = description + ", " + linearDate.Description;
					linearDates.Remove(linearDate);
				}
				linearDates.Add(new LinearDate(academicYear.StartDate.Date, description));
				description = string.Format(LINEAR_END_OF, academicYear.Description);
				linearDate = linearDates.ContainsDate(academicYear.EndDate);
				if(linearDate != null) {
					description = description + ", " + linearDate.Description;
					linearDates.Remove(linearDate);
				}
				linearDates.Add(new LinearDate(academicYear.EndDate.Date, description));
			}
			linearDates.Sort();
			return linearDates;
		}
		#endregion Private methods

		#region Process Instance Count Public Methods

		/// <summary>
		/// <para>Add a new service to the list of in use services.</para>
		/// </summary>
		///	<param name="processName">Name of the currently running process</param>
		public static void AddProcessesInUse(string processName)
		{
			// Each process name is held at most once, so adding a name twice and removing it once
			// leaves it absent.
			if (!processesInUse.Contains(processName))
			{
				processesInUse.Add(processName);
			}
		}

		/// <summary>
		/// <para>Remove a service from the list of in use services.</para>
		/// </summary>
		///	<param name="processName">Name of a currently running process</param>
		public static void RemoveProcessesInUse(string processName)
		{
			if (processesInUse.Contains(processName))
			{
				processesInUse.Remove(processName);
			}
		}

		/// <summary>
		/// <para>Test whether a service is currently in use.  If so, return true, else false.</para>
		/// </summary>
		///	<param name="processName">Name of the processes to query using processName</param>
		public static bool ProcessesInUse(string processName)
		{
			if (processesInUse.Contains(processName))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		#endregion Process Instance Count Public Methods
	}
}
