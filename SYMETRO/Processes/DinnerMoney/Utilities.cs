/*
 * Shared dinner money helpers. They map database table names and meal-charge codes to entity
 * display names, and reformat braced date text found in database error parameters. They also
 * prepare report XML by stamping the executable's version, naming the empty base group, and
 * passing configured texts through Text.ReplaceTexts. Lookup collections are turned into XML
 * parameter strings through DatabaseXMLParameter. The nested XML class validates documents against
 * three schemas, which are loaded lazily into a static schema set from the DinnerMoney folder
 * beside the executable. A static flag records failure during each validation run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney {
    internal static class Utilities {
        public const char WILDCARD_ANY_CHAR = '*';
        public const string MEAL_DEFINTION_FILE_NAME_PREFIX = "MealDefinitions_";
        public const string BANKING_CODES_FILE_NAME_PREFIX = "BankingCodes_";

        /// <summary>
        /// Matching is exact and case-sensitive, and any name not listed gives UnknownText. For
        /// example, "symetro.dyn_vat_codes" maps to VATCodeSummarys, while "symetro.dyn_vat_code"
        /// maps to VATCode.
        /// </summary>
        public static String EntityNameFromTableName(String tableName) {
            String retVal = Entities.Cache.UnknownText;

            switch (tableName) {
                case "symetro.dyn_banking_code":
                    retVal = BankingCode.ENTITY_NAME;
                    break;
                case "symetro.dyn_employee_meal_pattern":
                    retVal = EmployeeMealPattern.ENTITY_NAME;
                    break;
                case "symetro.dyn_student_meal_pattern":
                    retVal = StudentMealPattern.ENTITY_NAME;
                    break;
                case "symetro.dyn_vat_code":
                    retVal = VATCode.ENTITY_NAME;
                    break;
                case "symetro.dyn_vat_codes":
                    retVal = VATCodeSummarys.ENTITY_NAME;
                    break;
                case "symetro.dyn_vat_rate":
                    retVal = VATRate.ENTITY_NAME;
                    break;
                case "symetro.dyn_student_meal_definition":
                    retVal = StudentMealDefinition.ENTITY_NAME;
                    break;
                case "symetro.dyn_student_meal_charge":
                    retVal = StudentMealCharge.ENTITY_NAME;
                    break;
                case "symetro.dyn_student_meal_type":
                    retVal = StudentMealType.ENTITY_NAME;
                    break;
                case "symetro.dyn_employee_meal_definition":
                    retVal = EmployeeMealDefinition.ENTITY_NAME;
                    break;
                case "symetro.dyn_employee_meal_charge":
                    retVal = EmployeeMealCharge.ENTITY_NAME;
                    break;
                case "symetro.dyn_employee_meal_type":
                    retVal = EmployeeMealType.ENTITY_NAME;
                    break;
                case "symetro.dyn_adhoc_meal_definition":
                    retVal = AdhocMealDefinition.ENTITY_NAME;
                    break;
                case "symetro.dyn_adhoc_meal_charge":
                    retVal = AdhocMealCharge.ENTITY_NAME;
                    break;
                case "symetro.dyn_adhoc_meal_type":
                    retVal = AdhocMealType.ENTITY_NAME;
                    break;
                case "symetro.dyn_other_sales_definition":
                    retVal = OtherSalesDefinition.ENTITY_NAME;
                    break;
                case "symetro.dyn_other_sales_charge":
                    retVal = OtherSalesCharge.ENTITY_NAME;
                    break;
                case "symetro.dyn_other_sales_type":
                    retVal = OtherSalesType.ENTITY_NAME;
                    break;
                case "symetro.dyn_payment":
                    retVal = Payment.ENTITY_NAME;
                    break;
                case "symetro.dyn_transaction_lines":
                    retVal = TransactionLines.ENTITY_NAME;
                    break;
                case "symetro.dyn_additional_transaction":
                    retVal = AdditionalTransaction.ENTITY_NAME;
                    break;
                case "symetro.dyn_catering_year":
                    retVal = CateringYear.ENTITY_NAME;
                    break;
                case "symetro.dyn_catering_return":
                    retVal = CateringReturn.ENTITY_NAME;
                    break;
                // This key carries a column part after the table name, so only that exact
                // qualified text maps to the current-balance entity name.
                case "symetro.dyn_balance.current_balance":
                    retVal = AbstractBalance.ENTITY_NAME_CURRENT_BALANCE;
                    break;
                case "symetro.dyn_banking_return":
                    retVal = BankingReturn.ENTITY_NAME;
                    break;
                case "symetro.dyn_adhoc_meal_taken":
                    retVal = AdhocMealTaken.ENTITY_NAME;
                    break;
                case "symetro.dyn_other_sales_taken":
                    retVal = OtherSalesTaken.ENTITY_NAME;
                    break;
                case "symetro.dyn_setup":
                    retVal = Setup.ENTITY_NAME;
                    break;
                
            }

            return retVal;
        }

        /// <summary>
        /// Only "T", "YG" and "RG" are recognised. Any other code, including null or lower case,
        /// gives UnknownText.
        /// </summary>
        public static String EntityNameFromMealChargesMapping(String mealChargesMapping) {
            String retVal = Entities.Cache.UnknownText;

            switch (mealChargesMapping) {
                case "T":
                    retVal = Entities.DinnerMoney.Tier.ENTITY_NAME;
                    break;
                case "YG":
                    retVal = Entities.DinnerMoney.YearGroup.ENTITY_NAME;
                    break;
                case "RG":
                    retVal = Entities.DinnerMoney.RegistrationGroup.ENTITY_NAME;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Keeps the text before the first "&gt;\r\n", dropping the '&gt;' as well. For example,
        /// "abc&gt;\r\nrest" becomes "abc", and text without that sequence is returned unchanged. A
        /// null argument throws.
        /// </summary>
        public static String ErrorParameterCleanup(String errorParameter) {
            int index = errorParameter.IndexOf(">\r\n");

            if (index != -1) {
                return errorParameter.Substring(0, index);
            }

            return errorParameter;
        }
        /// <summary>
        /// This replaces dates that are in the format {yyyy-mm-dd}
        /// </summary>
        public static String ChangeDateFormat(String text) {
            // The regex only checks that the braced date appears somewhere in the text, but
            // TryParseExact needs the whole text to be exactly "{yyyy-MM-dd}". Text with anything
            // around the braces is therefore returned unchanged.
            if (Regex.IsMatch(text, @"\{[0-9]{4,4}\-[0-9]{2,2}\-[0-9]{2,2}\}")) {
                DateTime time;

                if (DateTime.TryParseExact(text, @"'{'yyyy'-'MM'-'dd'}'", null, System.Globalization.DateTimeStyles.AdjustToUniversal, out time)) {
                    // Formatted with the current culture's short date pattern.
                    return time.ToShortDateString();
                }
            }

            return text;
        }
        /// <summary>
        /// This replaces dates that are in the format {yyyy-mm-dd 00:00:00}
        /// </summary>
        public static String ChangeDateFormatToShowDate(String text) {
            // The same whole-text rule applies: the pattern may match inside longer text, but only
            // a string that is exactly the braced date-time parses. Anything else comes back as
            // given.
            if (Regex.IsMatch(text, @"\{[0-9]{4,4}\-[0-9]{2,2}\-[0-9]{2,2}\ [0-9]{2,2}\:[0-9]{2,2}\:[0-9]{2,2}}")) {
                DateTime time;

                if (DateTime.TryParseExact(text, @"'{'yyyy'-'MM'-'dd HH':'mm':'ss'}'", null, System.Globalization.DateTimeStyles.AdjustToUniversal, out time)) {
                    return time.ToShortDateString();
                }
            }
            return text;
        }
        /// <summary>
        /// This replaces dates that are in the format {yyyy-mm-dd 00:00:00} with just the time{00:00:00}
        /// </summary>
        public static String ChangeDateFormatToShowTime(String text) {
            if (Regex.IsMatch(text, @"\{[0-9]{4,4}\-[0-9]{2,2}\-[0-9]{2,2}\ [0-9]{2,2}\:[0-9]{2,2}\:[0-9]{2,2}}")) {
                DateTime time;
                if (DateTime.TryParseExact(text, @"'{'yyyy'-'MM'-'dd HH':'mm':'ss'}'", null, System.Globalization.DateTimeStyles.AdjustToUniversal, out time)) {
                    // TimeOfDay is a TimeSpan, so the result is in "hh:mm:ss" form. For example,
                    // "{yyyy-MM-dd 09:05:00}" gives "09:05:00", with no culture formatting.
                    return time.TimeOfDay.ToString();
                }
            }
            return text;
        }
        /// <summary>
        /// This replaces in the section of the loaded XML document where all the texts are
        /// that might need to be replaced.  The 'issue' being if they match configured text
        /// from certain areas of the Admin module, in which case they should be localised.
        /// </summary>
        public static void ReplaceAllTexts(XmlDocument document) {
            // Without a document, root element or Configuration child, the method does nothing.
            if (document != null
                && document.DocumentElement != null) {
                XmlElement configurationElement = document.DocumentElement["Configuration"];

                if (configurationElement != null) {
                    XmlElement reportElement = configurationElement["Report"];

                    if (reportElement != null) {
                        XmlAttribute applicationVersionAttribute = reportElement.Attributes["applicationVersion"];

                        // A missing applicationVersion attribute is created and appended, so the
                        // check that follows always passes. The version is written whether or not
                        // the attribute existed before.
                        if (applicationVersionAttribute == null) {
                            applicationVersionAttribute = document.CreateAttribute("applicationVersion");
                            reportElement.Attributes.Append(applicationVersionAttribute);
                        }

                        if (applicationVersionAttribute != null) {
                            // Major and minor parts of the running executable's file version. For
                            // example, 7 and 3 give "7.3", and any earlier value is overwritten.
                            FileVersionInfo fileVersionInfo = Process.GetCurrentProcess().MainModule.FileVersionInfo;
                            string        buildVersion    = $"{fileVersionInfo.FileMajorPart}.{fileVersionInfo.FileMinorPart}";

                            applicationVersionAttribute.InnerText = buildVersion;
                        }
                    }

                    // As no base group is added when meal charges filter is switched to none, 
                    // so set the base group code and description as "(None)" in XML.
                    XmlNode noneBaseGroupNode = configurationElement.SelectSingleNode("BaseGroups/BaseGroup[@code = '']");

                    // Each attribute is only overwritten if it is already present on the base
                    // group with the empty code.
                    if (noneBaseGroupNode != null) {
                        XmlAttribute shortName = noneBaseGroupNode.Attributes["shortName"];

                        if (shortName != null) {
                            shortName.InnerText = Entities.DinnerMoney.Cache.NoneText;
                        }

                        XmlAttribute  description = noneBaseGroupNode.Attributes["description"];

                        if (description != null) {
                            description.InnerText = Entities.DinnerMoney.Cache.NoneText;
                        }
                    }

                    // The XPath union selects description attributes on any BaseGroupType below
                    // Configuration, every attribute of the Texts child, and description
                    // attributes anywhere under SelectedCategories. Every node it returns is an
                    // attribute, so the cast in the loop holds. Each value is replaced in place
                    // with its localised text.
                    foreach (XmlAttribute attribute in configurationElement.SelectNodes(".//BaseGroupType/@description | Texts/@* | SelectedCategories//@description")) {
                        attribute.InnerText = Text.ReplaceTexts(attribute.InnerText);
                    }
                }
            }
        }

        /// <summary>
        /// Appends each group's CodeAttribute in enumeration order and wraps the data with
        /// XMLContent under the name "code".
        /// </summary>
        public static string SerializeBaseGroups(IEnumerable<AbstractGroupLookup> baseGroups) {
            var xmlContent = new DatabaseXMLParameter();

            foreach (AbstractGroupLookup item in baseGroups) {
                xmlContent.AppendData(item.CodeAttribute);
            }

            return xmlContent.XMLContent("code");
        }

        /// <summary>
        /// Same pattern as SerializeBaseGroups, but each person's PersonIDAttribute is wrapped
        /// under "person_id".
        /// </summary>
        public static string SerializePersons(IEnumerable<StudentEmployeeSummary> studentEmployeeSummarys) {
            var xmlContent = new DatabaseXMLParameter();

            foreach (StudentEmployeeSummary item in studentEmployeeSummarys) {
                xmlContent.AppendData(item.PersonIDAttribute);
            }

            return xmlContent.XMLContent("person_id");
        }

        /// <summary>
        /// Audit types not found in Cache.AuditCategorys are dropped without notice, so the result
        /// can hold fewer codes than were passed in.
        /// </summary>
        public static String SerializeAuditTypes(IEnumerable<AuditType> auditTypes) {
            var xmlContent = new DatabaseXMLParameter();

            foreach (var auditType in auditTypes) {
                if (Entities.DinnerMoney.Cache.AuditCategorys.Contains(auditType)) {
                    xmlContent.AppendData(auditType.CodeAttribute);
                }
            }

            return xmlContent.XMLContent("code");
        }

        /// <summary>
        /// Uses the plain LoginName value rather than an attribute object, wrapped under
        /// "login_name".
        /// </summary>
        public static String SerializeAuditUsers(IEnumerable<AuditUser> auditUsers) {
            var xmlContent = new DatabaseXMLParameter();

            foreach (var auditUser in auditUsers) {
                xmlContent.AppendData(auditUser.LoginName);
            }

            return xmlContent.XMLContent("login_name");
        }

        internal static class XML {
            public const string MSG_EXCEPT_FILE_TYPE_FAILURE = "File type failure.";
            public const string MSG_EXCEPT_SCHEMA_VALIDATION_FAILURE = "Schema validation failure.";

            private const string SCHEMA_MEALDEFINITIONS = "MealDefinitions.xsd";
            private const string SCHEMA_BANKINGCODES = "BankingCodes.xsd";
            private const string SCHEMA_REPORTLAYOUTS = "ReportLayouts.xsd";

            /// <summary>
            /// Set once in the static constructor to the folder holding the running executable; the
            /// schema files are found relative to it.
            /// </summary>
            internal static string mainModuleDirectoryName;
            /// <summary>
            /// Shared by every validation call, so each schema is loaded once and then reused.
            /// </summary>
            private static XmlSchemaSet schemaSet;

            static XML() {
                schemaSet = new XmlSchemaSet();
                mainModuleDirectoryName = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            }

            public const string EXTENSION = "xml";

            /// <summary>
            /// Gives the DinnerMoney subfolder of the executable's folder, where the three schema
            /// files are expected.
            /// </summary>
            internal static String getDinnerMoneyDirectoryName () {
                return Path.Combine(mainModuleDirectoryName, "DinnerMoney");
            }

            private static bool validatingFailed;

            /// <summary>
            /// The static flag is reset first so a failure from an earlier call does not carry over
            /// into this result.
            /// </summary>
            public static bool ValidateXMLDocument(XmlDocument document) {
                validatingFailed = false;
                var templateDirectoryName  = getDinnerMoneyDirectoryName();

                // Contains checks by target namespace, and Add with a null namespace takes it from
                // the schema file. A file is therefore only read again if its target namespace
                // differs from the constant checked here.
                if (!schemaSet.Contains(XMLSchema.NAMESPACE_DNY_MD)) {
                    schemaSet.Add(null, Path.Combine(templateDirectoryName, SCHEMA_MEALDEFINITIONS));
                }

                if (!schemaSet.Contains(XMLSchema.NAMESPACE_DNY_BC)) {
                    schemaSet.Add(null, Path.Combine(templateDirectoryName, SCHEMA_BANKINGCODES));
                }

                if (!schemaSet.Contains(XMLSchema.NAMESPACE_DNY_RL)) {
                    schemaSet.Add(null, Path.Combine(templateDirectoryName, SCHEMA_REPORTLAYOUTS));
                }

                // The document is written to memory so it can be re-read through a validating
                // reader. The position is reset to 0 because the reader would otherwise start at
                // the end of the stream and see nothing.
                var stream = new MemoryStream();

                document.Save(stream);

                stream.Position = 0;

                var settings = new XmlReaderSettings();

                settings.ValidationType = ValidationType.Schema;
                settings.Schemas = schemaSet;
                // With a handler attached, the reader raises validation problems as events instead
                // of throwing XmlSchemaValidationException. This lets the read loop stop cleanly.
                settings.ValidationEventHandler += readerSettings_ValidationEventHandler;

                Encoding documentEncoding = null;

                // The encoding is taken from the declaration only when the declaration is the
                // first child and names an encoding. Otherwise Encoding.Default is used. An
                // unrecognised encoding name throws from Encoding.GetEncoding.
                var xmlDeclaration = document.FirstChild as XmlDeclaration;
                if (xmlDeclaration != null) {
                    var encodingString = xmlDeclaration.Encoding;

                    if (encodingString != string.Empty)
                    {
                        documentEncoding = Encoding.GetEncoding(encodingString);
                    }
                }

                if (documentEncoding == null) {
                    documentEncoding = Encoding.Default;
                }
                // As document encoding might not be the same one as encoding set in XmlReaderSettings
                // need to create new XmlParserContext for schema validation.
                var context = new XmlParserContext(null, null, null, XmlSpace.None, documentEncoding);

                var xmlReader = XmlReader.Create(stream, settings, context);

                // The empty loop body is deliberate: each Read call performs the validation.
                // Reading stops at the end of the document or at the first validation event, and
                // the method returns true only if no event was raised.
                do {
                } while (xmlReader.Read() && !validatingFailed);

                return !validatingFailed;
            }

            /// <summary>
            /// Any validation event marks the run as failed, which ends the read loop in
            /// ValidateXMLDocument.
            /// </summary>
            private static void readerSettings_ValidationEventHandler(object sender, ValidationEventArgs args) {
                validatingFailed = true;
            }
        }
    }
}
