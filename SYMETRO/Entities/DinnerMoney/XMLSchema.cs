/*
 * Holds the element names, attribute names, namespaces and date format for the dinner money XML
 * configuration. The meal type collections load their definitions by finding a plural container
 * element under the root and then every singular element inside it.
 */
namespace SYMETRO.Entities.DinnerMoney
{
    public static class XMLSchema
    {
        /// <summary>
        /// Names of the document root elements, one for each configuration kind.
        /// </summary>
        public const string TAG_DINNER_MONEY_MEAL_DEFINITIONS_ROOT = "DinnerMoneyMealDefinitionsRoot";
        public const string TAG_DINNER_MONEY_BANKING_CODES_ROOT = "DinnerMoneyBankingCodesRoot";
        public const string TAG_DINNER_MONEY_REPORT_LAYOUTS_ROOT = "DinnerMoneyReportLayoutsRoot";

        // Labels for the set of data
        //
        public const string TAG_STUDENT_MEAL_TYPES = "StudentMealTypes";
        /// <summary>
        /// Tags come in container and item pairs. StudentMealTypes and EmployeeMealTypes look up
        /// the container as a child of the root and then search it by the item tag, so renaming
        /// either one breaks loading of existing files.
        /// </summary>
        public const string TAG_STUDENT_MEAL_TYPE = "StudentMealType";
        public const string TAG_EMPLOYEE_MEAL_TYPES = "EmployeeMealTypes";
        public const string TAG_EMPLOYEE_MEAL_TYPE = "EmployeeMealType";
        public const string TAG_ADHOC_MEAL_TYPES = "AdhocMealTypes";
        public const string TAG_ADHOC_MEAL_TYPE = "AdhocMealType";
        public const string TAG_OTHERSALE_TYPES = "OtherSalesTypes";
        public const string TAG_OTHERSALE_TYPE = "OtherSalesType";
        public const string TAG_BANKING_CODES = "BankingCodes";
        public const string TAG_BANKING_CODE = "BankingCode";
        public const string TAG_STUDENT_MEAL_DEFINITIONS = "StudentMealDefinitions";
        public const string TAG_STUDENT_MEAL_DEFINITION = "StudentMealDefinition";
        public const string TAG_EMPLOYEE_MEAL_DEFINITIONS = "EmployeeMealDefinitions";
        public const string TAG_EMPLOYEE_MEAL_DEFINITION = "EmployeeMealDefinition";
        public const string TAG_ADHOC_MEAL_DEFINITIONS = "AdhocMealDefinitions";
        public const string TAG_ADHOC_MEAL_DEFINITION = "AdhocMealDefinition";
        public const string TAG_OTHER_SALES_DEFINITIONS = "OtherSalesDefinitions";
        public const string TAG_OTHER_SALES_DEFINITION = "OtherSalesDefinition";
        public const string TAG_CHARGES = "Charges";
        public const string TAG_CHARGE = "Charge";
        public const string TAG_REPORT_LAYOUTS = "ReportLayouts";
        public const string TAG_REPORT_LAYOUT = "ReportLayout";

        // Attributes
        //
        public const string ATTR_CODE = "code";
        /// <summary>
        /// The meal type XML constructors read the literal names "code" and "description" rather
        /// than these constants, so changing ATTR_CODE or ATTR_DESCRIPTION alone does not change
        /// what they read.
        /// </summary>
        public const string ATTR_BANK_CODE = "bankCode";
        public const string ATTR_DESCRIPTION = "description";
        public const string ATTR_MEAL_TYPE = "mealType";
        public const string ATTR_START_DATE = "startDate";
        public const string ATTR_END_DATE = "endDate";
        public const string ATTR_CHARGE = "charge";
        public const string ATTR_COST_CODE = "costCode";
        public const string ATTR_DETAIL = "detail";
        public const string ATTR_REPORT = "report";
        public const string ATTR_DISPLAY_NAME = "displayName";
        public const string ATTR_FILE_NAME = "fileName";

        // Namespaces
        //

        public const string NAMESPACE_DNY_MD = "http://www.schoolvendor.example/DYNMD";
        /// <summary>
        /// Namespace names are compared as exact strings, so any change must still match the files
        /// being read.
        /// </summary>
        public const string NAMESPACE_DNY_BC = "http://www.schoolvendor.example/DYNBC";
        public const string NAMESPACE_DNY_RL = "http://www.schoolvendor.example/DYNRL";
 
        // DATE FORMATS.
        //

        public const string  FORMAT_DATE_ONLY  = "yyyy-MM-dd";
    }
}
