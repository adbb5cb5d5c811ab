/*
 * Runs the dinner money processes against a scripted DatabaseServer and checks what they send and
 * what they make of the answers. Each test signs in with the rights it needs and queues the tables
 * each stored procedure will return, by procedure name. It then drives a process as its screen
 * would and reads back the parameters the process passed, through DatabaseServer.CallsTo. SignIn
 * clears the entity cache's private flag and repopulates it from AnswerLookups, so every test
 * starts from the same lookups whatever order the tests run in. Dates come from the academic year
 * holding today, so term, year and charge ranges stay consistent on any run date.
 */
using System;
using System.Linq;
using SYMETRO.Entities;
using SYMETRO.Processes.DinnerMoney;
using SYMETRO.StandIn;
using Xunit;
using DM = SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Tests
{
    /// <summary>
    /// Dinner money (parts 006 and 007): each job run from its process on the database stand-in.
    /// The dinner money lookups load once per run, so every test signs in loading them afresh from the same answers.
    /// </summary>
    public class DinnerMoneyTests
    {
        /// <summary>
        /// The one procedure the lookup cache loads from. The first test checks it is called just
        /// once even when Populate is asked for twice.
        /// </summary>
        const string Populate = "symetro.dyn_pix_Cache_Populate";

        /// <summary>The academic year holding today: 1 September to 31 August.</summary>
        static readonly DateTime YearStart = new DateTime(DateTime.Today.Month >= 9 ? DateTime.Today.Year : DateTime.Today.Year - 1, 9, 1);
        /// <summary>
        /// One year on, less a day, is always 31 August. The Summer term and the Current academic
        /// year both end here, so any date from YearStart to YearEnd falls in one term and in the
        /// current year.
        /// </summary>
        static readonly DateTime YearEnd = YearStart.AddYears(1).AddDays(-1);

        /// <summary>
        /// Signs in with update rights to the dinner money processes and domains named, and loads the lookups
        /// afresh from this class's answers, as the program does at its start (other tests load them with theirs).
        /// </summary>
        static void SignIn(string[] processes, params InformationDomainEnum[] domains)
        {
            // Every process name gets the "DinnerMoney." prefix, so callers pass bare names such
            // as "EditSetup". Finance and TransactionOnly are always appended to the domains, so a
            // call with no domains still signs in with those two.
            Server.SignIn(processes.Select(p => "DinnerMoney." + p).ToArray(), domains.Concat(new[] { InformationDomainEnum.Finance, InformationDomainEnum.TransactionOnly }).ToArray());
            // The lookup answers must be queued before Populate below runs, because Populate
            // consumes them.
            AnswerLookups();
            // The entity cache keeps a private static initialised flag. Without setting it to
            // false, Populate would see the lookups of an earlier test as already loaded and not
            // call the database again. GetField returns null if the field is not found, and
            // SetValue would then throw NullReferenceException.
            typeof(DM.Cache).GetField("initialised", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            // Loads the cache from the answers queued just above. After this, DM.Cache.Initialised
            // is true, as the first test asserts.
            SYMETRO.Processes.DinnerMoney.Cache.Populate();
        }

        /// <summary>
        /// Single-process shorthand that wraps the name in a one-element array for the overload
        /// above.
        /// </summary>
        static void SignIn(string process, params InformationDomainEnum[] domains)
        {
            SignIn(new[] { process }, domains);
        }

        /// <summary>
        /// params gathers the values into an array that is returned as is. A row can therefore be
        /// written inline in a Table call or kept in a variable and queued for more than one
        /// procedure, as the meal definition and banking return tests do.
        /// </summary>
        static object[] Row(params object[] values)
        {
            return values;
        }

        /// <summary>The 38 tables of the dinner money lookups, in their order.</summary>
        static void AnswerLookups()
        {
            // Queues 38 tables for the lookup maintenance procedure. Each has a single Int32 id
            // column and no rows.
            Answer lookupCache = DatabaseServer.Answer("symetro.sta_pix_Lookups_MaintainCache_705");
            for (int table = 0; table < 38; table++)
            {
                lookupCache.Table("id:Int32");
            }
            // The shared code, description and active columns of the simple lookups. Each lookup
            // puts its own Int32 id column in front. Columns without a ":Type" suffix hold string
            // values such as the "T" and "F" flags.
            string lookup = "code,description,active";
            // The tables are queued in the order the cache reads them. Removing or reordering one
            // would shift every later table onto the wrong reader. The first five cover the
            // licence and week settings, charge mappings, catering frequencies, banking code 31
            // and VAT code 41, which the VAT test loads through VATCodes.Item(0).
            Answer lookups = DatabaseServer.Answer(Populate);
            lookups
                .Table("licensed,start_dow:Int32,week_pattern,freemeal_days_alert:Int32", Row("T", 2, "1111100", 5))
                .Table("meal_charges_mapping_id:Int32,code,description", Row(1, "T", "Tier(s)"), Row(2, "YG", "Year Group(s)"))
                .Table("catering_frequency_id:Int32,code,description", Row(1, "M", "Monthly"), Row(2, "W", "Weekly"))
                .Table("banking_code_id:Int32,bank_code,description,cost_code,detail,active", Row(31, "BC1", "Meals", "C100", "Dinners", "T"))
                .Table("vat_code_id:Int32,code,description,active", Row(41, "Z", "Zero rated", "T"));
            // The seven setup tables go between the VAT codes and the terms. SetupTables returns
            // the same Answer, so the chain below continues on it.
            SetupTables(lookups);
            // Terms run Autumn from YearStart for four months, Spring for the next three, and
            // Summer to YearEnd. For a 1 September start that is 1 September to 31 December, 1
            // January to 31 March, and 1 April to 31 August. Of the two academic years, Previous
            // ends the day before YearStart and Current spans YearStart to YearEnd. Several tests
            // rely on these ids: meal type 2 is "PL", additional transaction type 1 is the cash
            // refund, payment type 1 is cash "C", base group 101 is the tier, 111 is year group
            // "Y7", audit type "PAYS" and user "tester". The last four base group tables and the
            // meal setup table are empty.
            lookups
                .Table("term_id:Int32,description,start_date:DateTime,end_date:DateTime", Row(71, "Autumn", YearStart, YearStart.AddMonths(4).AddDays(-1)), Row(72, "Spring", YearStart.AddMonths(4), YearStart.AddMonths(7).AddDays(-1)), Row(73, "Summer", YearStart.AddMonths(7), YearEnd))
                .Table("event_instance_id:Int32,description,start_date:DateTime,end_date:DateTime")
                .Table("event_instance_id:Int32,description,start_date:DateTime,end_date:DateTime")
                .Table("academic_year_id:Int32,description,start_date:DateTime,end_date:DateTime", Row(81, "Previous", YearStart.AddYears(-1), YearStart.AddDays(-1)), Row(82, "Current", YearStart, YearEnd))
                .Table("student_meal_type_id:Int32," + lookup, Row(1, "SM", "School meal", "T"), Row(2, "PL", "Packed lunch", "T"), Row(3, "AB", "Absent", "T"))
                .Table("student_dietary_preference_id:Int32," + lookup)
                .Table("employee_meal_type_id:Int32," + lookup, Row(11, "STM", "Staff meal", "T"))
                .Table("employee_dietary_need_id:Int32," + lookup)
                .Table("adhoc_meal_type_id:Int32," + lookup, Row(21, "VIS", "Visitor", "T"))
                .Table("other_sales_type_id:Int32," + lookup, Row(25, "MLK", "Milk", "T"))
                .Table("base_group_id:Int32,code,short_name,description,active", Row(101, "T1", "T1", "Tier one", "T"))
                .Table("base_group_id:Int32,code,short_name,description,active", Row(111, "Y7", "Y7", "Year 7", "T"))
                .Table("base_group_id:Int32,code,short_name,description,active", Row(121, "7A", "7A", "Form 7A", "T"))
                .Table("base_group_id:Int32,code,short_name,description,active", Row(131, "RED", "Red", "Red house", "T"))
                .Table("transaction_type_id:Int32," + lookup, Row(1, "P", "Payment", "T"), Row(2, "AT", "Additional transaction", "T"))
                .Table("additional_transaction_type_id:Int32," + lookup, Row(1, "CR", "Cash refund", "T"), Row(2, "ER", "External refund", "T"), Row(3, "RP", "Returned payment", "T"),
                    Row(4, "BT", "Balance transfer", "T"), Row(5, "PR", "Payment reversal", "T"), Row(6, "TR", "Transaction reversal", "T"), Row(7, "WO", "Write off", "T"), Row(8, "XA", "External adjustment", "T"))
                .Table("payment_type_id:Int32," + lookup, Row(1, "C", "Cash", "T"), Row(2, "CH", "Cheque", "T"), Row(3, "X", "External", "T"))
                .Table("audit_category_id:Int32,code,description", Row(1, "PAY", "Payments"))
                .Table("audit_type_id:Int32,audit_category_id:Int32,code,description,access_area_id:Int32", Row(1, 1, "PAYS", "Payment saved", 0))
                .Table("login_name,first_entry:DateTime,last_entry:DateTime", Row("tester", YearStart, YearStart))
                .Table("base_group_id:Int32,code,short_name,description,active")
                .Table("base_group_id:Int32,code,short_name,description,active")
                .Table("base_group_id:Int32,code,short_name,description,active")
                .Table("catering_year_repeat_on_date_id:Int32,code,description", Row(1, "1", "1st"))
                .Table("catering_year_repeat_on_day_id:Int32,code,description", Row(1, "MON", "Monday"))
                .Table("meal_setup_id:Int32,start_date:DateTime,end_date:DateTime,school_meal_student_meal_type_id:Int32,packed_lunch_student_meal_type_id:Int32,home_student_meal_type_id:Int32,absent_student_meal_type_id:Int32");
        }

        /// <summary>The setup row, its catering year and its letter templates (7 tables).</summary>
        static Answer SetupTables(Answer answer)
        {
            // The setup row has meals on weekdays only, debt and credit levels of 5.0, and
            // not-present meal type 3. Its opening balance date is YearStart. Catering year 51
            // starts at YearStart with frequency 1 and no repeat day. Only the free meal and
            // debtor letter templates have rows, so the debtor letter test finds a single
            // predefined letter. The lookups and the EditSetup load and save answers all use these
            // same seven tables.
            return answer
                .Table("meal_charges_mapping_id:Int32,sunday_meal_available,monday_meal_available,tuesday_meal_available,wednesday_meal_available,thursday_meal_available,friday_meal_available,saturday_meal_available,level_of_debt:Double,level_of_credit:Double,student_not_present_meal_type_id:Int32,student_new_meal_pattern_meal_type_id:Int32,edit_opening_balances,student_meal_required,use_dietary_preferences,attendance_link,opening_balance_date:DateTime",
                    Row(1, "F", "T", "T", "T", "T", "T", "F", 5.0, 5.0, 3, 1, "T", "F", "F", "F", YearStart))
                .Table("catering_year_id:Int32,name,catering_date:DateTime,catering_frequency_id:Int32,repeat_on_date_id:Int32,repeat_on_day_id:Int32", Row(51, "This year", YearStart, 1, 1, null))
                .Table("free_school_meal_letter_template_id:Int32,name,template,display_order:Int32,active,system", Row(61, "FSM", FsmTemplate, 1, "T", "F"))
                .Table("debtor_letter_template_id:Int32,name,template,display_order:Int32,active,system", Row(62, "Debtor", DebtorTemplate, 1, "T", "F"))
                .Table("creditor_letter_template_id:Int32,name,template,display_order:Int32,active,system")
                .Table("summary_statement_letter_template_id:Int32,name,template,display_order:Int32,active,system")
                .Table("charge_forecast_letter_template_id:Int32,name,template,display_order:Int32,active,system");
        }

        /// <summary>Runs the action and puts the user's settings file (import and export folders) back as it was.</summary>
        static void KeepingSettings(Action action)
        {
            // The same path the first test reads back with INIFile. It lies under the user's
            // roaming application data folder, so the helper protects the user's real settings.
            string settings = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SYMETRODotNet.ini");
            // null records that the file did not exist before the action.
            string kept = System.IO.File.Exists(settings) ? System.IO.File.ReadAllText(settings) : null;
            // The finally block runs even when an assertion inside the action throws, so a failing
            // test still leaves the settings file as it found it.
            try
            {
                action();
            }
            finally
            {
                // If the file was absent, whatever the action created is removed. Otherwise the
                // earlier text is written back over any change.
                if (kept == null) System.IO.File.Delete(settings); else System.IO.File.WriteAllText(settings, kept);
            }
        }

        /// <summary>The schemas, stylesheets and CSS ship in a DinnerMoney folder beside the program.</summary>
        static void UseProgramFolder()
        {
            // Points the process cache at the test output folder, which is expected to hold the
            // DinnerMoney folder. Export, import and report tests call this before they need
            // schemas, stylesheets or CSS.
            SYMETRO.Processes.DinnerMoney.Cache.SetMainModuleDirectoryName(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>The screens' grids read each row's columns, which fills the display-only ones.</summary>
        static void ShowInGrid(DM.IAttributeItemEntity row)
        {
            // Reads the columns Attribute0 to Attribute5 and discards the values. Reading them is
            // what fills the display-only columns before Save, as a grid showing the row would.
            for (int column = 0; column < 6; column++)
            {
                row.GetAttribute("Attribute" + column);
            }
        }

        /// <summary>The report as the program shows it: its XML through its default layout, as HTML.</summary>
        static string Html(SYMETRO.Processes.DinnerMoney.BaseHtmlReport report)
        {
            // The report is used through IXmlReport, which provides both its XML and its list of
            // layouts.
            var xml = (SYMETRO.XMLServices.IXmlReport)report;
            // Index Length - 1 picks the last predefined layout, taken here as the default.
            byte[] html = new SYMETRO.XMLServices.XmlReporter().GenerateHtmlReport(xml, xml.PredefinedReport(xml.PredefinedReports().Length - 1));
            // The generated HTML bytes are decoded as UTF-8, so tests can look for plain
            // substrings such as "<td>Smith Ann</td>".
            return System.Text.Encoding.UTF8.GetString(html);
        }

        /// <summary>
        /// The smallest RTF template, with a single doubled-angle placeholder. It only needs to
        /// exist as a second template row.
        /// </summary>
        const string FsmTemplate = @"{\rtf1 Dear <<Forename>>}";
        /// <summary>
        /// The font table header is kept in every merged letter. The test shows which section is
        /// used. Pupil 70, at -7.50 (between the 5 and 100 debt levels), gets the letter section.
        /// Pupil 71, at -150 (beyond 100), gets the note section. Balances are merged as an en
        /// dash, a pound sign and two decimals, so -150 becomes –£150.00.
        /// </summary>
        const string DebtorTemplate = @"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0 Arial;}}"
            + @"\pard <SectionLetterStart>Dear parent of <Forename> <Surname>, the balance at <SchoolName> is <CurrentBalance>.\par <SectionLetterEnd>"
            + @"\pard <SectionNoteInLieuStart>Note for <Forename>: <CurrentBalance>\par <SectionNoteInLieuEnd>}";

        /// <summary>
        /// Shows that a second Populate after SignIn does not reach the database, and that the
        /// banking export folder is stored in the user's settings file.
        /// </summary>
        [Fact]
        public void LoadsTheLookupsOnceAndRemembersTheImportAndExportFolders()
        {
            SignIn("BrowseBankingCode");
            // The export folder is written to the real settings file, so the test runs inside
            // KeepingSettings to restore it.
            KeepingSettings(() =>
            {
                // The flag is already set by SignIn, so this call must return without calling the
                // database.
                SYMETRO.Processes.DinnerMoney.Cache.Populate();
                SYMETRO.Processes.DinnerMoney.Cache.SetDefaultBankingCodesExportDirectory("/exports/banking");

                Assert.True(DM.Cache.Initialised);
                // Single fails if Populate reached the database twice, which would mean the flag
                // was ignored.
                Assert.Single(DatabaseServer.CallsTo(Populate));
                Assert.Equal("School meal", DM.Cache.StudentMealTypes.FindStudentMealTypeByCode("SM").Description);
                // The Current academic year of AnswerLookups spans YearStart to YearEnd, so it is
                // the one holding today.
                Assert.Equal(YearStart, DM.Cache.AcademicYears.CurrentAcademicYear.StartDate);
                Assert.Equal("/exports/banking", DM.Cache.DefaultBankingCodesExportDirectory);
                string settings = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SYMETRODotNet.ini");
                // The value is stored under the section DinnerMoneyProcesses and the key
                // DefaultBankingCodesExportDirectory.
                Assert.Equal("/exports/banking", new SYMETRO.Utilities.INIFile(settings).Read("DinnerMoneyProcesses", "DefaultBankingCodesExportDirectory"));
            });
        }

        /// <summary>
        /// Edits the setup row and adds a catering year, then checks that Save sends the changed
        /// level of debt and the new year.
        /// </summary>
        [Fact]
        public void EditsTheSetupAndSavesANewCateringYearWithIt()
        {
            SignIn("EditSetup", InformationDomainEnum.DinnerMoneyBasicSetups);
            // Load and Save both answer with the seven setup tables, so the edit reloads the same
            // shape after saving.
            SetupTables(DatabaseServer.Answer("symetro.dyn_pix_EditSetup_Load"));
            SetupTables(DatabaseServer.Answer("symetro.dyn_pix_EditSetup_Save"));
            var edit = new EditSetup();

            Assert.True(edit.Load());
            // CreateNewCateringYear only builds the year. It becomes part of the setup once
            // AddCateringYear is called below.
            DM.CateringYear year = edit.CreateNewCateringYear();
            year.Name = "Next year";
            year.CateringDate = YearStart.AddMonths(6);
            edit.AddCateringYear(year);
            // The level of debt goes from 5.0 in the setup row to 7.5. The save must then carry
            // "7.5".
            edit.Setup.LevelOfDebtAttribute.Value = 7.5;

            Assert.True(edit.Save());
            // Single also proves Save called the procedure exactly once.
            Call save = DatabaseServer.CallsTo("symetro.dyn_pix_EditSetup_Save").Single();
            Assert.Equal("7.5", save["@level_of_debt"]);
            Assert.Contains("Next year", save["@catering_years_xml"]);
            // The existing, unchanged "This year" is not in the catering years XML. Only the added
            // year is sent.
            Assert.DoesNotContain("This year", save["@catering_years_xml"]);
        }

        /// <summary>
        /// Covers a browse with a wildcard and a VAT rate change made through a copy of the rate.
        /// </summary>
        [Fact]
        public void BrowsesBankingCodesAndSavesAChangedVATRate()
        {
            // Two processes are granted at once, plus the contract control domain.
            SignIn(new[] { "BrowseBankingCode", "EditVATCode" }, InformationDomainEnum.DNC_ContractControl);
            DatabaseServer.Answer("symetro.dyn_pix_BrowseBankingCode_Browse")
                .Table("banking_code_id:Int32,bank_code,description,cost_code,detail,active", Row(31, "BC1", "Meals", "C100", "Dinners", "T"));
            // VAT code 41 loads with one open-ended rate 401 at 0. The save answer returns the
            // same rate at 5.
            DatabaseServer.Answer("symetro.dyn_pix_EditVATCode_Load")
                .Table("vat_code_id:Int32,code,description,active", Row(41, "Z", "Zero rated", "T"))
                .Table("vat_rate_id:Int32,start_date:DateTime,end_date:DateTime,rate:Double", Row(401, YearStart, null, 0.0));
            DatabaseServer.Answer("symetro.dyn_pix_EditVATCode_Save")
                .Table("vat_code_id:Int32,code,description,active", Row(41, "Z", "Zero rated", "T"))
                .Table("vat_rate_id:Int32,start_date:DateTime,end_date:DateTime,rate:Double", Row(401, YearStart, null, 5.0));

            // The "*" wildcard is sent as the SQL "%", as asserted below ("B*" becomes "B%").
            DM.BankingCodeSummarys codes = new BrowseBankingCode().Browse("B*", null, null);
            var edit = new EditVATCode();
            // The code is taken from the cache, so it is the row 41 queued by AnswerLookups.
            Assert.True(edit.Load(DM.Cache.VATCodes.Item(0) as IIDEntity));
            var rate = (DM.VATRate)edit.VATCode.VATRates.Value[0];
            // The change is made on a copy built from the loaded rate. UpdateVATRate is then given
            // the old and new values.
            var changed = new DM.VATRate(rate);
            changed.Rate = 5.0;
            edit.UpdateVATRate(rate, changed);

            Assert.Equal("Meals", codes.Cast<DM.BankingCodeSummary>().Single().Description);
            Assert.Equal("B%", DatabaseServer.CallsTo("symetro.dyn_pix_BrowseBankingCode_Browse").Single()["@code"]);
            Assert.True(edit.Save());
            // The rate of 5.0 is written into the XML as "5", without decimals.
            Assert.Contains("rate=\"5\"", DatabaseServer.CallsTo("symetro.dyn_pix_EditVATCode_Save").Single()["@vat_rates_XML"]);
        }

        /// <summary>
        /// Loads a meal definition with its tier and one charge, adds a later charge, and checks
        /// the base group and charge XML sent on save.
        /// </summary>
        [Fact]
        public void SavesAStudentMealDefinitionWithItsGroupsAndCharges()
        {
            SignIn("EditStudentMealDefinition", InformationDomainEnum.DinnerMoney);
            // The definition row is kept in a variable so the Load and Save answers can share it.
            var definition = new object[][] { Row(201, "Lunch", 1, 2.5) };
            // The third table links definition 201 to base group 101, which the cache knows as the
            // tier "Tier one".
            DatabaseServer.Answer("symetro.dyn_pix_EditStudentMealDefinition_Load")
                .Table("student_meal_definition_id:Int32,description,student_meal_type_id:Int32,current_charge:Double", definition)
                .Table("student_meal_charge_id:Int32,student_meal_definition_id:Int32,start_date:DateTime,end_date:DateTime,charge:Double", Row(301, 201, YearStart, null, 2.5))
                .Table("student_meal_definition_id:Int32,base_group_id:Int32", Row(201, 101));
            var edit = new EditStudentMealDefinition();
            // Only the id is needed to load the definition.
            var summary = new DM.StudentMealDefinitionSummary(201);

            Assert.True(edit.Load(summary));
            Assert.Equal("Tier one", ((DM.Tier)edit.MealDefinition.BaseGroups.Item(0)).Description);
            DM.StudentMealCharge charge = edit.CreateNewMealCharge();
            // The new charge starts tomorrow, after the existing charge 301, which starts at
            // YearStart.
            charge.StartDate = DateTime.Today.AddDays(1);
            charge.Charge = 2.75;
            edit.AddMealCharge(charge);
            // The save answer is queued just before Save. Answers only need to be in place before
            // their own procedure is called.
            DatabaseServer.Answer("symetro.dyn_pix_EditStudentMealDefinition_Save")
                .Table("student_meal_definition_id:Int32,description,student_meal_type_id:Int32,current_charge:Double", definition)
                .Table("student_meal_charge_id:Int32,student_meal_definition_id:Int32,start_date:DateTime,end_date:DateTime,charge:Double")
                .Table("student_meal_definition_id:Int32,base_group_id:Int32");

            Assert.True(edit.Save());
            Call save = DatabaseServer.CallsTo("symetro.dyn_pix_EditStudentMealDefinition_Save").Single();
            // An exact match: one row for the single linked group, written as "<data><row ...
            // /></data>".
            Assert.Equal("<data><row base_group_id=\"101\" /></data>", save["@base_groups_XML"]);
            // 2.75 is written as "2.75".
            Assert.Contains("charge=\"2.75\"", save["@student_meal_charges_XML"]);
        }

        /// <summary>
        /// Browses pupils by surname and year group and checks how each filter is sent.
        /// </summary>
        [Fact]
        public void FindsStudentsByTheirGroups()
        {
            SignIn("BrowseStudent");
            DatabaseServer.Answer("symetro.dyn_pix_BrowseStudent_Browse")
                .Table("person_id:Int32,surname,forename,discriminator:Int32,year_group", Row(70, "Smith", "Ann", 1, "Y7"));
            var browse = new BrowseStudent();

            // The year group is the cache's first year group, base group 111 with code "Y7".
            DM.StudentEmployeeSummarys found = browse.Browse("Sm*", null, false, null, null, DM.Cache.YearGroups.Item(0) as DM.YearGroup, null, null);

            Assert.Equal("Smith", found.Single().Surname);
            Call call = DatabaseServer.CallsTo("symetro.dyn_pix_BrowseStudent_Browse").Single();
            // "Sm*" goes as "Sm%". The filters left unset go out as status "C" and tier "%", and
            // the false flag goes as "0".
            Assert.Equal(new[] { "Sm%", "C", "%", "Y7", "0" }, new[] { "@surname", "@status", "@tier", "@year_group", "@use_dm" }.Select(p => call[p]));
        }

        /// <summary>
        /// Unprocesses a week of meals, then recalculates balances when the server reports a
        /// problem row.
        /// </summary>
        [Fact]
        public void UnprocessesMealsAndRecalculatesBalances()
        {
            SignIn(new[] { "UnprocessMeals", "UpdateCurrentBalances" });
            // The unprocess answer has no tables. The procedure only has to be called.
            DatabaseServer.Answer("symetro.dyn_pix_UnprocessMeals_Execute");
            // One message row in the balances answer is enough to make Execute report failure.
            DatabaseServer.Answer("symetro.dyn_pix_UpdateCurrentBalances_Execute").Table("person_id:Int32,message", Row(70, "Over the limit"));

            // The range covers seven days from YearStart.
            new UnprocessMeals().Execute(YearStart, YearStart.AddDays(6));
            var update = new UpdateCurrentBalances();

            // Execute returns false when the answer holds message rows, and Errors exposes those
            // rows by column name.
            Assert.False(update.Execute());
            Assert.Equal("Over the limit", update.Errors.Single()["message"]);
            // Dates are sent in the sortable "yyyy-MM-ddTHH:mm:ss" form, so YearStart goes with a
            // midnight time.
            Assert.Equal(YearStart.ToString("yyyy-MM-ddTHH:mm:ss"), DatabaseServer.CallsTo("symetro.dyn_pix_UnprocessMeals_Execute").Single()["@from_meal_date"]);
        }

        /// <summary>
        /// Without a starting date, the date picker opens on the academic year that holds today.
        /// </summary>
        [Fact]
        public void PicksMealDatesInsideTheChosenAcademicYear()
        {
            SignIn("SelectLinearDate");
            var select = new SelectLinearDate(null);

            // "Current" is the AnswerLookups year from YearStart to YearEnd.
            Assert.Equal("Current", select.SelectedAcademicYear.Description);
            Assert.True(select.LinearDates.Count > 0);
        }
        /// <summary>
        /// Round-trips meal definitions through a file. An incoming charge then closes the matching
        /// existing charge the day before it starts.
        /// </summary>
        [Fact]
        public void ExportsMealDefinitionsThatAnotherSiteImportsOverItsOwn()
        {
            SignIn(new[] { "ExportMealDefinitionsWizard", "ImportMealDefinitionsWizard" });
            UseProgramFolder();
            // A GUID in "N" format makes the file name unique per run.
            // ExportAndImportMealDefinitions deletes the file afterwards.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "MealDefinitions_" + Guid.NewGuid().ToString("N") + ".xml");
            // The incoming charge starts one month after YearStart, for example 1 October when
            // YearStart is 1 September.
            string from = YearStart.AddMonths(1).ToString("yyyy-MM-dd");
            // The export reads this XML, in the namespace its schema expects, with one Lunch
            // definition charging 2.6.
            DatabaseServer.Answer("symetro.dyn_pix_ExportMealDefinitionsWizard_Load").Table("xml", Row(
                "<DinnerMoneyMealDefinitionsRoot xmlns='" + DM.XMLSchema.NAMESPACE_DNY_MD + "'><StudentMealTypes><StudentMealType code='SM' description='School meal' /></StudentMealTypes>"
                + "<EmployeeMealTypes /><AdhocMealTypes /><OtherSalesTypes /><StudentMealDefinitions><StudentMealDefinition description='Lunch' mealType='SM'><Charges><Charge startDate='" + from + "' charge='2.6' /></Charges></StudentMealDefinition></StudentMealDefinitions>"
                + "<EmployeeMealDefinitions /><AdhocMealDefinitions /><OtherSalesDefinitions /></DinnerMoneyMealDefinitionsRoot>"));
            DatabaseServer.Answer("symetro.dyn_pix_ExportMealDefinitionsWizard_Export");
            // The importing site already has Lunch as definition 201, with charge 301 of 2.5 from
            // YearStart, last used ten days in. Each later definition kind has two empty tables.
            DatabaseServer.Answer("symetro.dyn_pix_ImportMealDefinitionsWizard_Load")
                .Table("student_meal_type_id:Int32,code,description,active", Row(1, "SM", "School meal", "T"), Row(2, "PL", "Packed lunch", "T"), Row(3, "AB", "Absent", "T"))
                .Table("employee_meal_type_id:Int32,code,description,active", Row(11, "STM", "Staff meal", "T"))
                .Table("adhoc_meal_type_id:Int32,code,description,active", Row(21, "VIS", "Visitor", "T"))
                .Table("other_sales_type_id:Int32,code,description,active", Row(25, "MLK", "Milk", "T"))
                .Table("student_meal_definition_id:Int32,description,student_meal_type_id:Int32", Row(201, "Lunch", 1))
                .Table("student_meal_charge_id:Int32,student_meal_definition_id:Int32,start_date:DateTime,charge:Double,last_used_date:DateTime", Row(301, 201, YearStart, 2.5, YearStart.AddDays(10)))
                .Table("employee_meal_definition_id:Int32").Table("employee_meal_definition_id:Int32")
                .Table("adhoc_meal_definition_id:Int32").Table("adhoc_meal_definition_id:Int32")
                .Table("other_sales_definition_id:Int32").Table("other_sales_definition_id:Int32");
            DatabaseServer.Answer("symetro.dyn_pix_ImportMealDefinitionsWizard_Save");
            // Runs the whole export and import, then saves.
            var import = ExportAndImportMealDefinitions(file);

            // Lunch matches the existing definition 201 by description, so it is updated rather
            // than added.
            Assert.Equal(201, import.UpdateStudentMealDefinitions.Single().MealDefinitionID);
            var charges = System.Xml.Linq.XElement.Parse(DatabaseServer.CallsTo("symetro.dyn_pix_ImportMealDefinitionsWizard_Save").Single()["@student_meal_charges_XML"]).Elements("row").ToList();
            // Charge 301 is ended one day before the incoming charge starts. A 1 October start
            // gives an end date of 30 September.
            Assert.Equal(YearStart.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd"), charges.Single(c => (string)c.Attribute("student_meal_charge_id") == "301").Attribute("end_date").Value);
            // The other row is the new charge, with the incoming value 2.6.
            Assert.Equal("2.6", charges.Single(c => (string)c.Attribute("student_meal_charge_id") != "301").Attribute("charge").Value);
        }
        /// <summary>
        /// Changes one pupil's Friday meal, checks the new and previous pattern sent on save, then
        /// autofills meals for pupils only.
        /// </summary>
        [Fact]
        public void SavesTheDefaultMealPatternsChangedAndAutofillsMealsFromThem()
        {
            SignIn(new[] { "EditStudentDefaultMealPatterns", "AutofillDefaultMeals" });
            // One pattern row per pupil: a start date and a meal type id for each weekday.
            string pattern = "person_id:Int32,student_meal_pattern_id:Int32,start_date:DateTime,monday_meal_type_id:Int32,tuesday_meal_type_id:Int32,wednesday_meal_type_id:Int32,thursday_meal_type_id:Int32,friday_meal_type_id:Int32";
            // Pupil 70 has type 1 (school meal) every day. Pupil 71 has type 2 (packed lunch).
            DatabaseServer.Answer("symetro.dyn_pix_EditStudentDefaultMealPatterns_Load").Table(pattern, Row(70, 501, YearStart, 1, 1, 1, 1, 1), Row(71, 502, YearStart, 2, 2, 2, 2, 2));
            DatabaseServer.Answer("symetro.dyn_pix_EditStudentDefaultMealPatterns_Save").Table(pattern);
            DatabaseServer.Answer("symetro.dyn_pix_AutofillDefaultMeals_Execute");
            var edit = new EditStudentDefaultMealPatterns();

            // Only the date argument is given, and today is the date the patterns are loaded for.
            Assert.True(edit.Load(new DM.SelectStudentsEventArgs(null, null, false, null, null, null, null, null, DateTime.Today)));
            // "PL" is meal type 2 in the lookups, so Friday goes from 1 to 2.
            edit.DefaultMealPatterns[0].FridayMealType = DM.Cache.StudentMealTypes.FindStudentMealTypeByCode("PL");
            Assert.True(edit.Save());
            new AutofillDefaultMeals().Execute(DateTime.Today, AutofillDefaultMeals.Role.Students);

            Call save = DatabaseServer.CallsTo("symetro.dyn_pix_EditStudentDefaultMealPatterns_Save").Single();
            // Element("row") reads the first row sent, which belongs to pupil 70, as the next
            // checks confirm.
            Assert.Equal("2", System.Xml.Linq.XElement.Parse(save["@default_meal_pattern_XML"]).Element("row").Attribute("friday_meal_type_id").Value);
            // The last pattern XML carries the value before the change, 1.
            Assert.Equal("1", System.Xml.Linq.XElement.Parse(save["@last_meal_pattern_XML"]).Element("row").Attribute("friday_meal_type_id").Value);
            Assert.Equal("70", System.Xml.Linq.XElement.Parse(save["@default_meal_pattern_XML"]).Element("row").Attribute("person_id").Value);
            Call autofill = DatabaseServer.CallsTo("symetro.dyn_pix_AutofillDefaultMeals_Execute").Single();
            // Role.Students turns the students flag on ("1") and leaves the employees flag off
            // ("0").
            Assert.Equal(new[] { "1", "0" }, new[] { autofill["@students"], autofill["@employees"] });
        }

        /// <summary>
        /// Records a staff meal for today and checks the meals-taken XML.
        /// </summary>
        [Fact]
        public void RecordsTheMealsStaffTookInAWeek()
        {
            SignIn("EditEmployeeMealTakens", InformationDomainEnum.DinnerMoneyMealsTaken);
            string mealTaken = "meal_taken_id:Int32,person_id:Int32,meal_date:DateTime,meal_type_id:Int32,available";
            // The load answers one member of staff (90), one date (today) and a meal row with no
            // meal type yet.
            DatabaseServer.Answer("symetro.dyn_pix_EditEmployeeMealTakens_Load")
                .Table("person_id:Int32,surname,forename,staff_code", Row(90, "Jones", "Kim", "KJ"))
                .Table("date:DateTime", Row(DateTime.Today))
                .Table(mealTaken, Row(1, 90, DateTime.Today, null, "T"));
            // The save answer returns the same row, now with meal type 11.
            DatabaseServer.Answer("symetro.dyn_pix_EditEmployeeMealTakens_Save")
                .Table("person_id:Int32,surname,forename,staff_code", Row(90, "Jones", "Kim", "KJ"))
                .Table("date:DateTime", Row(DateTime.Today))
                .Table(mealTaken, Row(1, 90, DateTime.Today, 11, "T"));
            var edit = new EditEmployeeMealTakens();

            // "J*" is the surname filter, as in the other browse calls.
            Assert.True(edit.Load(new DM.SelectEmployeesEventArgs("J*", null, false, null, null)));
            // "STM" is employee meal type 11 in the lookups.
            edit.MealTakens.ForPersonDate(90, DateTime.Today).MealType = DM.Cache.EmployeeMealTypes.FindEmployeeMealTypeByCode("STM");
            Assert.True(edit.Save());

            var row = System.Xml.Linq.XElement.Parse(DatabaseServer.CallsTo("symetro.dyn_pix_EditEmployeeMealTakens_Save").Single()["@meals_taken_XML"]).Element("row");
            // This XML uses the attribute names PersonID and MealTypeID, not the snake_case column
            // names used elsewhere.
            Assert.Equal(new[] { "90", "11" }, new[] { row.Attribute("PersonID").Value, row.Attribute("MealTypeID").Value });
            Assert.Equal(11, edit.MealTakens.ForPersonDate(90, DateTime.Today).MealType.EmployeeMealTypeID);
        }

        /// <summary>
        /// Records two visitor meals and ten milk sales for today and checks the quantities and
        /// amounts sent.
        /// </summary>
        [Fact]
        public void RecordsAdhocMealsAndOtherSales()
        {
            SignIn(new[] { "EditAdhocMeals", "EditOtherSales" });
            string adhoc = "adhoc_meal_taken_id:Int32,adhoc_meal_type_id:Int32,meal_date:DateTime,quantity:Int32,charge:Double,amount_received:Double,reason,display_order:Int32";
            // Visitor meal 601 (type 21) charges 3.0, with nothing taken or received yet.
            DatabaseServer.Answer("symetro.dyn_pix_EditAdhocMeals_Load").Table(adhoc, Row(601, 21, DateTime.Today, 0, 3.0, 0.0, null, 1));
            DatabaseServer.Answer("symetro.dyn_pix_EditAdhocMeals_Save").Table(adhoc);
            string sales = "other_sales_type_id:Int32,quantity:Int32,charge:Double,amount_received:Double";
            // Milk (type 25) costs 0.3. The second table holds the highest bank number, 4.
            DatabaseServer.Answer("symetro.dyn_pix_EditOtherSales_Load").Table(sales, Row(25, 0, 0.3, 0.0)).Table("max_bank_number:Int32", Row(4));
            DatabaseServer.Answer("symetro.dyn_pix_EditOtherSales_Save").Table(sales).Table("max_bank_number:Int32", Row(4));
            var meals = new EditAdhocMeals();
            var other = new EditOtherSales();

            Assert.True(meals.Load(DateTime.Today));
            DM.AdhocMealTaken visitor = meals.AdhocMealTakens.Cast<DM.AdhocMealTaken>().Single();
            // The visitor meal type is offered as still unused.
            Assert.True(meals.UnusedAvailable(visitor.AdhocMealType));
            visitor.Quantity = 2;
            // 6.0 matches 2 meals at 3.0 each.
            visitor.AmountReceived = 6.0;
            // Reading the grid columns before Save fills the display-only values, as the screen
            // would.
            ShowInGrid(visitor);
            Assert.True(meals.Save());
            Assert.True(other.Load());
            DM.OtherSalesTaken milk = other.OtherSalesTakens.Single();
            milk.Quantity = 10;
            // 3.0 matches 10 sales at 0.3 each.
            milk.AmountReceived = 3.0;
            ShowInGrid(milk);
            Assert.True(other.Save());

            var meal = System.Xml.Linq.XElement.Parse(DatabaseServer.CallsTo("symetro.dyn_pix_EditAdhocMeals_Save").Single()["@adhoc_meals_XML"]).Element("row");
            // Quantity 2 and the received 6.0 go out as "2" and "6", with status "0".
            Assert.Equal(new[] { "601", "2", "6", "0" }, new[] { "adhoc_meal_taken_id", "quantity", "amount_received", "status" }.Select(a => meal.Attribute(a).Value));
            Assert.Contains("quantity=\"10\"", DatabaseServer.CallsTo("symetro.dyn_pix_EditOtherSales_Save").Single()["@other_sales_XML"]);
        }
        /// <summary>
        /// Takes a cash payment of 5 from one pupil, saves it confirmed, and checks the payment,
        /// its line and the confirm flags.
        /// </summary>
        [Fact]
        public void TakesACashPaymentAndConfirmsIt()
        {
            SignIn("EditStudentPayments", InformationDomainEnum.DinnerMoneyModifyPayments);
            string payment = "financial_transaction_id:Int32,person_id:Int32,surname,forename,discriminator,transaction_date:DateTime,current_balance:Double";
            string lines = "financial_transaction_id:Int32,person_id:Int32,line_amount:Double,display_order:Int32";
            // Pupil 70 owes 3.00, shown as a current balance of -3.0. The row carries transaction
            // id -1. The line and person tables start empty.
            DatabaseServer.Answer("symetro.dyn_pix_EditStudentPayments_Load").Table(payment, Row(-1, 70, "Smith", "Ann", "S", DateTime.Today, -3.0)).Table(lines).Table("person_id:Int32");
            DatabaseServer.Answer("symetro.dyn_pix_EditStudentPayments_Save").Table(payment).Table(lines).Table("person_id:Int32");
            // The edit is fixed to today and to the cash payment type from the cache (id 1, code
            // "C").
            var edit = new EditStudentPayments(DateTime.Today, DM.Cache.PaymentTypeCash);

            Assert.True(edit.Load(new DM.SelectStudentsEventArgs("Smith", null, false, null, null, null, null, null, null)));
            // Entering the cash amount is enough. The save builds the payment line from it.
            edit.Payments[0].CashTransactionAmount = 5.0;
            // SaveAndConfirm saves and confirms in one call, sent as @confirm_payments "1".
            Assert.True(edit.Save(DM.SaveModeEnum.SaveAndConfirm));

            Call save = DatabaseServer.CallsTo("symetro.dyn_pix_EditStudentPayments_Save").Single();
            var paid = System.Xml.Linq.XElement.Parse(save["@payments_XML"]).Element("row");
            Assert.Equal(new[] { "5", "1" }, new[] { paid.Attribute("transaction_amount").Value, paid.Attribute("payment_type_id").Value });
            var line = System.Xml.Linq.XElement.Parse(save["@transaction_lines_XML"]).Element("row");
            // The line names the pupil with discriminator "S" and carries the same 5.
            Assert.Equal(new[] { "70", "S", "5" }, new[] { line.Attribute("person_id").Value, line.Attribute("discriminator").Value, line.Attribute("line_amount").Value });
            Assert.Equal(new[] { "1", "C" }, new[] { save["@confirm_payments"], save["@payment_type"] });
        }
        /// <summary>
        /// Refunds a pupil's whole credit of 4 and checks the amounts are sent negative and the
        /// balance reads 0 afterwards.
        /// </summary>
        [Fact]
        public void RefundsAStudentInCredit()
        {
            SignIn("EditStudentAdditionalTransactions", InformationDomainEnum.DinnerMoneyRefundWriteOffRecord);
            // The four single-column tables are empty transaction lists. The pupil starts with a
            // current balance of 4.0.
            DatabaseServer.Answer("symetro.dyn_pix_EditStudentAdditionalTransactions_Load")
                .Table("person_id:Int32,surname,forename,discriminator:Int32,opening_balance:Double,current_balance:Double", Row(70, "Smith", "Ann", 1, 0.0, 4.0))
                .Table("financial_transaction_id:Int32").Table("financial_transaction_id:Int32")
                .Table("financial_transaction_id:Int32").Table("financial_transaction_id:Int32");
            // The save answer returns the same pupil at 0.0, and this is where the balance read
            // after saving comes from.
            DatabaseServer.Answer("symetro.dyn_pix_EditStudentAdditionalTransactions_Save")
                .Table("person_id:Int32,surname,forename,discriminator:Int32,opening_balance:Double,current_balance:Double", Row(70, "Smith", "Ann", 1, 0.0, 0.0))
                .Table("financial_transaction_id:Int32").Table("financial_transaction_id:Int32")
                .Table("financial_transaction_id:Int32").Table("financial_transaction_id:Int32");
            var edit = new EditStudentAdditionalTransactions();
            // Only the discriminator and the person id are needed to load a pupil.
            var student = new DM.StudentEmployeeSummary(DM.DiscriminatorEnum.Student);
            student.PersonIDAttribute.Value = 70;

            Assert.True(edit.Load(student));
            // A balance of 4.0 in credit allows a refund.
            Assert.True(edit.CanRefund());
            DM.AdditionalTransaction refund = edit.CreateNewTransaction(DM.Cache.AdditionalTransactionTypeCashRefund, DateTime.Today);
            // Both the transaction and its first line are entered as positive 4.0.
            refund.TransactionAmount = 4.0;
            ((DM.TransactionLine)refund.TransactionLines[0]).LineAmount = 4.0;
            refund.Reason = "Leaving";
            // The last flag set to true is used for every added refund in this file.
            edit.AddTransaction(refund, null, null, false, false, true);
            Assert.True(edit.Save());

            Assert.Equal(0.0, edit.StudentFinancial.CurrentBalance);
            Call save = DatabaseServer.CallsTo("symetro.dyn_pix_EditStudentAdditionalTransactions_Save").Single();
            var sent = System.Xml.Linq.XElement.Parse(save["@additional_transactions_XML"]).Element("row");
            // The positive 4.0 entered is sent as "-4". Type 1 is the cash refund of the lookups.
            Assert.Equal(new[] { "-4", "1", "Leaving" }, new[] { "transaction_amount", "additional_transaction_type_id", "reason" }.Select(a => sent.Attribute(a).Value));
            Assert.Contains("line_amount=\"-4\"", save["@additional_transactions_lines_XML"]);
        }
        /// <summary>
        /// Reverses a confirmed staff cash payment and checks its lines still name staff.
        /// </summary>
        [Fact]
        public void ReversesAStaffPaymentWithItsLinesStillStaff()
        {
            SignIn("EditEmployeeAdditionalTransactions", InformationDomainEnum.DinnerMoneyRefundWriteOffRecord);
            // Load and Save answer the same tables: staff member 80 with payment 901 of 5.0 and
            // one line with discriminator "E".
            foreach (string job in new[] { "Load", "Save" })
                DatabaseServer.Answer("symetro.dyn_pix_EditEmployeeAdditionalTransactions_" + job)
                    .Table("person_id:Int32,surname,forename,opening_balance:Double,current_balance:Double", Row(80, "Jones", "Bob", 0.0, 5.0))
                    .Table("financial_transaction_id:Int32,transaction_date:DateTime,transaction_amount:Double,payment_type_id:Int32,confirmed", Row(901, DateTime.Today, 5.0, 1, "T"))
                    .Table("financial_transaction_id:Int32,person_id:Int32,discriminator,line_amount:Double,display_order:Int32", Row(901, 80, "E", 5.0, 1))
                    .Table("financial_transaction_id:Int32").Table("financial_transaction_id:Int32");
            var edit = new EditEmployeeAdditionalTransactions();
            var staff = new DM.StudentEmployeeSummary(DM.DiscriminatorEnum.Employee);
            staff.PersonIDAttribute.Value = 80;

            Assert.True(edit.Load(staff));
            // The payment is found by id in the loaded payments.
            DM.Payment paid = edit.EmployeeFinancial.Payments.PaymentByID(901);
            // The reversal is built from the payment itself rather than from a date and amount.
            DM.AdditionalTransaction reversal = edit.CreateNewTransaction(DM.Cache.AdditionalTransactionTypePaymentReversal, paid);
            reversal.Reason = "Paid twice";
            edit.AddTransaction(reversal, paid, null, true, false, true);
            Assert.True(edit.Save());

            // The reversal lines keep the "E" of the payment's line rather than a pupil
            // discriminator.
            Assert.Contains("discriminator=\"E\"", DatabaseServer.CallsTo("symetro.dyn_pix_EditEmployeeAdditionalTransactions_Save").Single()["@additional_transactions_lines_XML"]);
        }
        /// <summary>
        /// Changes one opening balance and checks that only that row is sent, rounded to two
        /// places.
        /// </summary>
        [Fact]
        public void AdjustsOnlyTheOpeningBalancesChanged()
        {
            SignIn("EditStudentBalances", InformationDomainEnum.DinnerMoneyModifyBalances);
            string balances = "person_id:Int32,surname,forename,opening_balance:Double,year_group";
            // Pupils 70 (0.0) and 71 (2.0). The save answer has 70 at -1.25.
            DatabaseServer.Answer("symetro.dyn_pix_EditStudentBalances_Load").Table(balances, Row(70, "Smith", "Ann", 0.0, "Y7"), Row(71, "Brown", "Ben", 2.0, "Y7"));
            DatabaseServer.Answer("symetro.dyn_pix_EditStudentBalances_Save").Table(balances, Row(70, "Smith", "Ann", -1.25, "Y7"), Row(71, "Brown", "Ben", 2.0, "Y7"));
            var edit = new EditStudentBalances();

            Assert.True(edit.Load(new DM.SelectStudentsEventArgs(null, null, false, null, null, null, null, null, null)));
            // -1.254 is rounded to -1.25 when sent.
            edit.StudentBalances[0].OpeningBalance = -1.254;
            Assert.True(edit.Save());

            // An exact match, so pupil 71, whose balance did not change, is left out of the XML.
            Assert.Equal("<data><row person_id=\"70\" opening_balance=\"-1.25\" /></data>", DatabaseServer.CallsTo("symetro.dyn_pix_EditStudentBalances_Save").Single()["@balances_xml"]);
            // After saving, the edit no longer reports changes.
            Assert.False(edit.Changed());
        }

        /// <summary>
        /// Gives one of three pupils transitional free meal protection for the year and checks
        /// every pupil's state after saving.
        /// </summary>
        [Fact]
        public void GivesFreeMealTransitionalProtectionOverARange()
        {
            SignIn("EditStudentFSMTPs", InformationDomainEnum.PersonStudentMeals);
            // The procedure name is singular, unlike the process name. Pupil 72 already has
            // protection from YearStart.
            DatabaseServer.Answer("symetro.dyn_pix_EditStudentFSMTP_Load")
                .Table("person_id:Int32,surname,forename,fsm_transitional_protection,fsm_tp_effective_date:DateTime", Row(70, "Smith", "Ann", "F", null), Row(71, "Brown", "Ben", "F", null), Row(72, "Green", "Cy", "T", YearStart));
            // Save goes through this procedure. Its answer marks pupil 70 as protected.
            DatabaseServer.Answer("symetro.dyn_pix_UnprocessFSM_Execute").Table("person_id:Int32,fsm_transitional_protection", Row(70, "T"));
            var edit = new EditStudentFSMTPs();

            // CanExecute is static and holds for the rights signed in with.
            Assert.True(EditStudentFSMTPs.CanExecute);
            Assert.True(edit.Load(new DM.SelectStudentsEventArgs(null, null, false, null, null, null, null, null, null)));
            // Only the first loaded pupil, 70, is chosen.
            var chosen = new DM.StudentFSMTPs { edit.StudentFSMTPs[0] };
            // The range is the whole academic year, from YearStart to YearEnd.
            Assert.True(edit.Save(YearStart, YearEnd, chosen, false));

            Call save = DatabaseServer.CallsTo("symetro.dyn_pix_UnprocessFSM_Execute").Single();
            // Only the chosen pupil is sent.
            Assert.Equal("<data><row person_id=\"70\" /></data>", save["@student_xml"]);
            Assert.True(edit.StudentFSMTPs[0].FSMTransitionalProtection);
            Assert.False(edit.StudentFSMTPs[1].FSMTransitionalProtection);
            // Pupil 72 keeps its earlier effective date. Assert.Equal<object> compares it as an
            // object.
            Assert.Equal<object>(YearStart, edit.StudentFSMTPs[2].FSMTPEffectiveDate);
        }
        /// <summary>
        /// Opens the banking return for the server's date, totals its sections and checks the
        /// amounts and ids saved.
        /// </summary>
        [Fact]
        public void BanksTheTakingsOfADayIntoABankingReturn()
        {
            SignIn(new[] { "SelectNewBankingReturnDate", "EditBankingReturn" }, InformationDomainEnum.PAProcess);
            // The server date is today and no banking return exists yet.
            DatabaseServer.Answer("symetro.dyn_pix_SelectNewBankingReturnDate_ServerDate").Table("server_date:DateTime,latest_banking_return_date:DateTime", Row(DateTime.Today, null));
            string header = "banking_return_date:DateTime,authorised_by,payment_ids,additional_transaction_ids,adhoc_meal_takens,other_sales_takens,banking_codes_vat_codes";
            // The header lists payment 5 and empty lists of every other kind. It is kept in a
            // variable for both answers.
            object[] headerRow = Row(DateTime.Today, "TST", "<data><row id='5'/></data>", "<data/>", "<data/>", "<data/>", "<data/>");
            string section = "description,count:Int32,amount:Double";
            // Eight section tables follow the header. The first (5.0) is saved as cash and the
            // third (7.5) as cheques, as the final check shows.
            DatabaseServer.Answer("symetro.dyn_pix_EditBankingReturn_Load_ByBankingDate").Table(header, headerRow)
                .Table(section, Row("Smith Ann", 1, 5.0)).Table(section).Table(section, Row("Brown Ben", 1, 7.5)).Table(section).Table(section).Table(section).Table(section).Table(section);
            DatabaseServer.Answer("symetro.dyn_pix_EditBankingReturn_Save").Table(header, headerRow)
                .Table(section).Table(section).Table(section).Table(section).Table(section).Table(section).Table(section).Table(section);
            var newReturn = new SelectNewBankingReturnDate();
            var edit = new EditBankingReturn();
            var summary = new DM.BankingReturnSummary();
            // The new return is opened for the date the server reported.
            summary.BankingReturnDate = newReturn.ServerDate;

            Assert.True(edit.Load(summary));
            // 5.0 + 7.5 = 12.5, summed over the sections.
            Assert.Equal(12.5, edit.BankingReturn.TotalBanked);
            Assert.True(edit.Save());

            Call save = DatabaseServer.CallsTo("symetro.dyn_pix_EditBankingReturn_Save").Single();
            // The cheque count is 1 from the third section's row, and the payment id XML is passed
            // on unchanged.
            Assert.Equal(new[] { "5", "7.5", "1", "<data><row id='5'/></data>" }, new[] { "@cash_amount_received", "@cheques_amount_received", "@cheques_count", "@payment_ids_xml" }.Select(p => save[p]));
        }
        /// <summary>
        /// Loads the pupil balances report for one year group and renders it with its default
        /// layout.
        /// </summary>
        [Fact]
        public void ShowsTheStudentBalancesReportAsHtml()
        {
            SignIn("ViewStudentBalancesReport");
            UseProgramFolder();
            // The report XML comes straight from the load procedure. The empty base group entry is
            // part of the configuration.
            DatabaseServer.Answer("symetro.dyn_pix_ViewStudentBalancesReport_Load").Table("xml", Row(
                "<StudentBalancesReport><Configuration><Report applicationVersion='' /><Texts balanceType='In debt' /><BaseGroups><BaseGroup code='' shortName='' description='' /></BaseGroups></Configuration>"
                + "<Students><Student name='Smith Ann' yearGroup='Y7' balance='-3.50' /><Student name='Brown Ben' yearGroup='Y7' balance='-1.00' /></Students></StudentBalancesReport>"));
            var report = new ViewStudentBalancesReport();
            // The year group from the cache, "Y7", sent as a single-row base group XML.
            var groups = new System.Collections.ObjectModel.ReadOnlyCollection<DM.AbstractGroupLookup>(new[] { (DM.AbstractGroupLookup)DM.Cache.YearGroups.Item(0) });
            var persons = new System.Collections.ObjectModel.ReadOnlyCollection<DM.StudentEmployeeSummary>(new DM.StudentEmployeeSummary[0]);

            // The in-debt balance type goes as "ID". Both amount limits are 0.
            Assert.True(report.Load(YearStart, DateTime.Today, DM.Cache.BaseGroupTypeYearGroups, groups, persons, DM.Cache.BalanceTypeInDebt, 0.0, 0.0));
            string html = Html(report);

            Assert.Contains("<h1>Student Balances</h1>", html);
            Assert.Contains("<td>Smith Ann</td>", html);
            Assert.Contains("<td>-1.00</td>", html);
            // "border-collapse" comes from the CSS the layout includes, which is why the program
            // folder is set above.
            Assert.Contains("border-collapse", html);
            // The configuration's empty base group shows as an escaped "<None>" in a definition
            // entry.
            Assert.Contains("<dd>&lt;None&gt;</dd>", html);
            Call call = DatabaseServer.CallsTo("symetro.dyn_pix_ViewStudentBalancesReport_Load").Single();
            Assert.Equal(new[] { "<data><row code=\"Y7\" /></data>", "ID" }, new[] { call["@base_groups_XML"], call["@balance_type"] });
        }
        /// <summary>
        /// Lists transactions by number for the pupils section.
        /// </summary>
        [Fact]
        public void ListsTransactionsByNumberAsHtml()
        {
            SignIn("ViewTransactionListByNumberReport");
            UseProgramFolder();
            DatabaseServer.Answer("symetro.dyn_pix_ViewTransactionListByNumberReport_Load").Table("xml", Row(
                "<TransactionListByNumberReport><Configuration><Texts section='Students' /></Configuration><Transactions><Transaction number='1041' type='Payment' amount='5.00' /></Transactions></TransactionListByNumberReport>"));
            var report = new ViewTransactionListByNumberReport();
            var none = new System.Collections.ObjectModel.ReadOnlyCollection<DM.AbstractGroupLookup>(new DM.AbstractGroupLookup[0]);
            var persons = new System.Collections.ObjectModel.ReadOnlyCollection<DM.StudentEmployeeSummary>(new DM.StudentEmployeeSummary[0]);

            // The students section is sent as "S". The other filters are empty.
            Assert.True(report.Load(YearStart, DateTime.Today, DM.Cache.ReportSectionStudents, null, none, persons));
            string html = Html(report);

            Assert.Contains("<h1>Transaction List by Number</h1>", html);
            Assert.Contains("<td>1041</td>", html);
            Assert.Equal("S", DatabaseServer.CallsTo("symetro.dyn_pix_ViewTransactionListByNumberReport_Load").Single()["@section"]);
        }

        /// <summary>
        /// Prints a manual entry register for a week and a key of the meal codes it uses.
        /// </summary>
        [Fact]
        public void PrintsAManualEntryRegisterAndTheMealCodesItUses()
        {
            SignIn(new[] { "ViewManualEntryRegister", "MealTakenCodes" });
            UseProgramFolder();
            DatabaseServer.Answer("symetro.dyn_pix_ViewManualEntryRegister_Load").Table("xml", Row(
                "<ManualEntryRegister><Students><Student name='Smith Ann' monday='SM' tuesday='PL' /></Students></ManualEntryRegister>"));
            var register = new ViewManualEntryRegister();
            var groups = new System.Collections.ObjectModel.ReadOnlyCollection<DM.AbstractGroupLookup>(new[] { (DM.AbstractGroupLookup)DM.Cache.RegistrationGroups.Item(0) });
            var persons = new System.Collections.ObjectModel.ReadOnlyCollection<DM.StudentEmployeeSummary>(new DM.StudentEmployeeSummary[0]);
            var codes = new MealTakenCodes();
            // The codes list gets packed lunch with no extra options, so its rendered key shows
            // "Packed lunch".
            codes.StudentMealTypesWithOptions.Add(new DM.StudentMealTypeWithOptions(DM.Cache.StudentMealTypes.FindStudentMealTypeByCode("PL"), null, null));

            // The register is loaded from today to six days on, for the first registration group.
            Assert.True(register.Load(DateTime.Today, DateTime.Today.AddDays(6), DM.Cache.BaseGroupTypeRegistrationGroups, groups, persons, true, true, true, false));
            // The codes' XML is built here, before Html renders it.
            codes.LoadStudentMealsXml();

            string html = Html(register);
            Assert.Contains("<h1>Manual Entry Register</h1>", html);
            Assert.Contains("<td>PL</td>", html);
            Assert.Contains("border-collapse", html);
            Assert.Contains("<td>Packed lunch</td>", Html(codes));
            // The start date sent is the start of the week holding today, not today itself.
            Assert.Equal(DM.Cache.StartDateOfWeek(DateTime.Today).ToString("yyyy-MM-ddTHH:mm:ss"), DatabaseServer.CallsTo("symetro.dyn_pix_ViewManualEntryRegister_Load").Single()["@start_date"]);
        }

        /// <summary>
        /// Shows the audit log for every audit type and every user in the cache.
        /// </summary>
        [Fact]
        public void ShowsTheAuditLogOfTheTypesAndUsersChosen()
        {
            SignIn("ViewAuditLogReport");
            UseProgramFolder();
            DatabaseServer.Answer("symetro.dyn_pix_ViewAuditLogReport_LoadUsers").Table("login_name,first_entry:DateTime,last_entry:DateTime", Row("tester", YearStart, DateTime.Today));
            DatabaseServer.Answer("symetro.dyn_pix_ViewAuditLogReport_Load").Table("xml", Row(
                "<AuditLogReport><Entries><Entry user='tester' type='Payment saved' detail='Smith Ann 5.00' /></Entries></AuditLogReport>"));
            var report = new ViewAuditLogReport();
            // Every type of every category is included. In the lookups that is the single type
            // "PAYS".
            var types = new System.Collections.ObjectModel.ReadOnlyCollection<DM.AuditType>(DM.Cache.AuditCategorys.Cast<DM.AuditCategory>().SelectMany(c => c.AuditTypes).ToList());
            var users = new System.Collections.ObjectModel.ReadOnlyCollection<DM.AuditUser>(DM.Cache.AuditUsers.Cast<DM.AuditUser>().ToList());

            // "date" is passed as the last argument.
            Assert.True(report.Load(YearStart, DateTime.Today, types, users, "date"));

            Assert.Contains("<td>Smith Ann 5.00</td>", Html(report));
            Call call = DatabaseServer.CallsTo("symetro.dyn_pix_ViewAuditLogReport_Load").Single();
            // Types are sent by code and users by login name, one row each.
            Assert.Equal(new[] { "<data><row code=\"PAYS\" /></data>", "<data><row login_name=\"tester\" /></data>" }, new[] { call["@audit_types_XML"], call["@audit_users_XML"] });
        }
        /// <summary>
        /// Merges the debtor template for two debtors, one inside the debt range and one beyond it,
        /// and checks each letter and the combined output.
        /// </summary>
        [Fact]
        public void MergesADebtorLetterForEachDebtor()
        {
            SignIn("ViewDebtorLetter");
            // The school name and the 5 to 100 debt range are in the configuration. Pupil 70 owes
            // 7.50 and pupil 71 owes 150.
            DatabaseServer.Answer("symetro.dyn_pix_ViewDebtorLetter_Load").Table("xml", Row(
                "<Letter><Configuration><School schoolName='Hill School' leaNumber='123' schoolNumber='4567' /><Report levelOfDebtFrom='5' levelOfDebtTo='100' /></Configuration>"
                + "<Debtors><Debtor personID='70' studentForename='Ann' studentSurname='Smith' currentBalance='-7.50' /><Debtor personID='71' studentForename='Ben' studentSurname='Brown' currentBalance='-150' /></Debtors></Letter>"));
            var letter = new ViewDebtorLetter();
            var none = new System.Collections.ObjectModel.ReadOnlyCollection<DM.AbstractGroupLookup>(new DM.AbstractGroupLookup[0]);
            var persons = new System.Collections.ObjectModel.ReadOnlyCollection<DM.StudentEmployeeSummary>(new DM.StudentEmployeeSummary[0]);

            Assert.True(letter.Load(null, none, persons, 5.0, 100.0));
            // Only the debtor template (62) from the setup tables is offered as a debtor letter.
            Assert.Equal("Debtor", letter.PredefinedLetters().Single().Name);
            // Index 0 is the first and only predefined letter.
            DM.RtfLetter rtf = letter.GenerateRtfLetter(0);

            // Pupil 70's letter is the full document: the header, the letter section with its
            // fields filled, and the closing brace, with nothing of the note section.
            Assert.Equal(@"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0 Arial;}}\pard Dear parent of Ann Smith, the balance at Hill School is –£7.50.\par }", rtf.OutputString(70));
            Assert.Contains(@"\pard Note for Ben: –£150.00\par", rtf.OutputString(71));
            // Without a person id, OutputString joins the letters, with "\page" before the next
            // one.
            Assert.Contains(@"\par \page \pard Note for Ben", rtf.OutputString());
            // The letters are keyed by person id, 70 then 71.
            Assert.Equal(new[] { "70", "71" }, rtf.OutputBytesPerLetter().Keys.Select(k => k.ToString()));
        }
        /// <summary>
        /// Writes a registry setting naming a folder that holds Dinner32.MDB and checks that the
        /// import wizard offers that file by default.
        /// </summary>
        [Fact]
        public void FindsTheOldDinnerMoneyDatabaseInTheFolderTheRegistryNames()
        {
            SignIn("ImportOpeningBalancesWizard");
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dm140-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            // An empty file is created with that name in a fresh temp folder.
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "Dinner32.MDB"), "");
            const string key = @"Software\VB and VBA Program Settings\Britevik\Dinner Money";
            // If the top-level key does not exist yet, the whole top-level key is removed
            // afterwards. Otherwise only the deepest key is removed.
            string added = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\VB and VBA Program Settings") == null ? @"Software\VB and VBA Program Settings" : key;
            using (var settings = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(key))
            {
                // AppDir holds the folder the wizard builds its default path from.
                settings.SetValue("AppDir", folder);
            }
            try
            {
                var wizard = new ImportOpeningBalancesWizard();

                // The default is the AppDir folder joined with "Dinner32.MDB".
                Assert.Equal(System.IO.Path.Combine(folder, "Dinner32.MDB"), wizard.DefaultFileName());
            }
            finally
            {
                // The finally block removes the registry keys and the temp folder even when the
                // assertion fails.
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(added);
                System.IO.Directory.Delete(folder, true);
            }
        }
        /// <summary>
        /// Creates the next catering return, saves it with a count of staff meals, and shows its
        /// report for the caterer.
        /// </summary>
        [Fact]
        public void MakesTheNextCateringReturnAndShowsItForTheCaterer()
        {
            SignIn(new[] { "SelectNewCateringReturn", "EditCateringReturn", "ViewCateringReturnReport" }, InformationDomainEnum.CALRANEX_Catering_Return);
            UseProgramFolder();
            string period = "catering_return_id:Int32,catering_year_id:Int32,name,catering_date:DateTime,catering_frequency_id:Int32,start_date:DateTime,end_date:DateTime,period_number:Int32";
            // One creatable return: id -1, catering year 51, period 1, spanning the first month of
            // the year.
            DatabaseServer.Answer("symetro.dyn_pix_SelectNewCateringReturn_CreatableReturns").Table(period, Row(-1, 51, "This year", YearStart, 1, YearStart, YearStart.AddMonths(1).AddDays(-1), 1));
            // The save answer returns the return with id 701. The report load must then use this
            // id.
            DatabaseServer.Answer("symetro.dyn_pix_EditCateringReturn_Save").Table(period + ",catering_staff_meals:Int32,extended_service", Row(701, 51, "This year", YearStart, 1, YearStart, YearStart.AddMonths(1).AddDays(-1), 1, 12, "F"));
            DatabaseServer.Answer("symetro.dyn_pix_ViewCateringReturnReport_Load").Table("xml", Row("<CateringReturnReport><Meals><Meal group='Year 7' meals='310' /></Meals></CateringReturnReport>"));
            var edit = new EditCateringReturn();

            // Single requires exactly one creatable return.
            Assert.True(edit.Load(new SelectNewCateringReturn().AvailableCateringReturns.Single()));
            edit.CateringReturn.CateringStaffMeals = 12;
            Assert.True(edit.Save());
            var report = new ViewCateringReturnReport();
            Assert.True(report.Load(edit.CateringReturn, null, new System.Collections.ObjectModel.ReadOnlyCollection<DM.AbstractGroupLookup>(new DM.AbstractGroupLookup[0])));

            Call save = DatabaseServer.CallsTo("symetro.dyn_pix_EditCateringReturn_Save").Single();
            // The unsaved id goes as "-1". The "F" extended service flag goes as "0".
            Assert.Equal(new[] { "-1", "51", "1", "12", "0" }, new[] { "@catering_return_id", "@catering_year_id", "@period_number", "@catering_staff_meals", "@extended_service" }.Select(p => save[p]));
            // After the save, the return carries the server's id 701, which is the one the report
            // loads.
            Assert.Equal("701", DatabaseServer.CallsTo("symetro.dyn_pix_ViewCateringReturnReport_Load").Single()["@catering_return_id"]);
            Assert.Contains("<td>310</td>", Html(report));
        }
        /// <summary>
        /// Two saves are refused in turn. Each server error becomes a validation message naming the
        /// return or the catering year.
        /// </summary>
        [Fact]
        public void NamesTheCateringReturnAndYearTheServerRefusesASaveFor()
        {
            SignIn(new[] { "SelectNewCateringReturn", "EditCateringReturn" }, InformationDomainEnum.CALRANEX_Catering_Return);
            DatabaseServer.Answer("symetro.dyn_pix_SelectNewCateringReturn_CreatableReturns").Table("catering_return_id:Int32,catering_year_id:Int32,name,catering_date:DateTime,catering_frequency_id:Int32,start_date:DateTime,end_date:DateTime,period_number:Int32",
                Row(-1, 51, "This year", YearStart, 1, YearStart, YearStart.AddMonths(1).AddDays(-1), 1));
            // Two error answers are queued for the same procedure. The first Save gets the first
            // and the second Save gets the second.
            DatabaseServer.Answer("symetro.dyn_pix_EditCateringReturn_Save").Error(DatabaseExceptionDuplicateCateringReturn.ExceptionID, "1|symetro.dyn_catering_return>\r\n");
            DatabaseServer.Answer("symetro.dyn_pix_EditCateringReturn_Save").Error(DatabaseExceptionInvalidCateringYear.ExceptionID, "symetro.dyn_catering_year>\r\n");
            var edit = new EditCateringReturn();

            Assert.True(edit.Load(new SelectNewCateringReturn().AvailableCateringReturns.Single()));
            Assert.False(edit.Save());
            // The period number in the message, 1, comes from the first field of the error data.
            Assert.Equal("The Catering Return for period Number 1 has already been saved.", edit.CateringReturn.ValidationErrors[0].Message);
            Assert.False(edit.Save());
            Assert.Equal("The Catering Year does not exist or is invalid. Please set these from Dinner Money Setup.", edit.CateringReturn.ValidationErrors[0].Message);
        }
        /// <summary>Signs in, loads pupil 70 (Ann Smith, balance 4.00) through the procedures named by the jobs, and adds a cash refund of 4.00 for leaving to a new edit.</summary>
        static EditStudentAdditionalTransactions AddARefundOf4(out DM.AdditionalTransaction refund, params string[] jobs)
        {
            // The balance tables are queued for each job named. Leaving "Save" out lets a test
            // queue its own save answers, such as errors.
            SignIn("EditStudentAdditionalTransactions", InformationDomainEnum.DinnerMoneyRefundWriteOffRecord);
            foreach (string job in jobs)
                DatabaseServer.Answer("symetro.dyn_pix_EditStudentAdditionalTransactions_" + job)
                    .Table("person_id:Int32,surname,forename,discriminator:Int32,opening_balance:Double,current_balance:Double", Row(70, "Smith", "Ann", 1, 0.0, 4.0))
                    .Table("financial_transaction_id:Int32").Table("financial_transaction_id:Int32")
                    .Table("financial_transaction_id:Int32").Table("financial_transaction_id:Int32");
            var edit = new EditStudentAdditionalTransactions();
            var student = new DM.StudentEmployeeSummary(DM.DiscriminatorEnum.Student);
            student.PersonIDAttribute.Value = 70;

            Assert.True(edit.Load(student));
            // The cash refund type from the cache is dated today.
            refund = edit.CreateNewTransaction(DM.Cache.AdditionalTransactionTypeCashRefund, DateTime.Today);
            refund.TransactionAmount = 4.0;
            ((DM.TransactionLine)refund.TransactionLines[0]).LineAmount = 4.0;
            refund.Reason = "Leaving";
            edit.AddTransaction(refund, null, null, false, false, true);
            // The edit is returned unsaved, with the refund also handed back through the out
            // parameter.
            return edit;
        }
        /// <summary>
        /// A refund that has only just been added is unbanked and goes out as not reversed.
        /// </summary>
        [Fact]
        public void ANewRefundIsSavedNotReversed()
        {
            DM.AdditionalTransaction refund;
            var edit = AddARefundOf4(out refund, "Load", "Save");
            // The status is read before Save.
            Assert.Equal("Unbanked", refund.TransactionStatus);
            Assert.True(edit.Save());

            var sent = System.Xml.Linq.XElement.Parse(DatabaseServer.CallsTo("symetro.dyn_pix_EditStudentAdditionalTransactions_Save").Single()["@additional_transactions_XML"]).Element("row");
            // The flag goes as "0".
            Assert.Equal("0", sent.Attribute("reversed").Value);
        }
        /// <summary>
        /// Turns each refusal from the server into the validation message a user sees.
        /// </summary>
        [Fact]
        public void NamesWhatTheServerRefusesARefundFor()
        {
            DM.AdditionalTransaction refund;
            // Only Load is answered by the helper, so the two error answers below are the only
            // ones Save gets.
            var edit = AddARefundOf4(out refund, "Load");
            // The fields are separated by "|". They give the transaction type and amount, then the
            // refused column. The second error gives transaction 42.
            DatabaseServer.Answer("symetro.dyn_pix_EditStudentAdditionalTransactions_Save").Error(DatabaseExceptionRefundWriteOffNotPermitted.ExceptionID, "Cash refund|4.00|symetro.dyn_balance.current_balance>\r\n");
            DatabaseServer.Answer("symetro.dyn_pix_EditStudentAdditionalTransactions_Save").Error(DatabaseExceptionStatusNoLongerValid.ExceptionID, "42|4.00|symetro.dyn_additional_transaction>\r\n");
            Assert.False(edit.Save());
            // The message is built from the type, the amount and the column of the first error.
            Assert.Equal("The Current Balance - 'Cash refund' of 4.00 has failed due to insufficient balance.", edit.StudentFinancial.ValidationErrors[0].Message);
            Assert.False(edit.Save());
            // The second Save reports the second queued error, with number 42 and the amount.
            Assert.Equal("Additional Transaction number 42 for amount 4.00 has failed since the 'Status' was changed by another user.", edit.StudentFinancial.ValidationErrors[0].Message);
        }
        /// <summary>
        /// Imports a new definition with no charges together with one whose charge closes an
        /// existing one.
        /// </summary>
        [Fact]
        public void ImportsANewDefinitionWithoutChargesAndTheChargesOfAnother()
        {
            SignIn(new[] { "ExportMealDefinitionsWizard", "ImportMealDefinitionsWizard" });
            UseProgramFolder();
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "MealDefinitions_" + Guid.NewGuid().ToString("N") + ".xml");
            string from = YearStart.AddMonths(1).ToString("yyyy-MM-dd");
            // Breakfast is new to the importing site and has no charges. Lunch brings a charge of
            // 2.6 from one month after YearStart.
            DatabaseServer.Answer("symetro.dyn_pix_ExportMealDefinitionsWizard_Load").Table("xml", Row(
                "<DinnerMoneyMealDefinitionsRoot xmlns='" + DM.XMLSchema.NAMESPACE_DNY_MD + "'><StudentMealTypes><StudentMealType code='SM' description='School meal' /></StudentMealTypes>"
                + "<EmployeeMealTypes /><AdhocMealTypes /><OtherSalesTypes /><StudentMealDefinitions><StudentMealDefinition description='Breakfast' mealType='SM'><Charges /></StudentMealDefinition>"
                + "<StudentMealDefinition description='Lunch' mealType='SM'><Charges><Charge startDate='" + from + "' charge='2.6' /></Charges></StudentMealDefinition></StudentMealDefinitions>"
                + "<EmployeeMealDefinitions /><AdhocMealDefinitions /><OtherSalesDefinitions /></DinnerMoneyMealDefinitionsRoot>"));
            DatabaseServer.Answer("symetro.dyn_pix_ExportMealDefinitionsWizard_Export");
            // The importing site has only Lunch, as definition 201, with charge 301.
            DatabaseServer.Answer("symetro.dyn_pix_ImportMealDefinitionsWizard_Load")
                .Table("student_meal_type_id:Int32,code,description,active", Row(1, "SM", "School meal", "T"))
                .Table("employee_meal_type_id:Int32,code,description,active")
                .Table("adhoc_meal_type_id:Int32,code,description,active")
                .Table("other_sales_type_id:Int32,code,description,active")
                .Table("student_meal_definition_id:Int32,description,student_meal_type_id:Int32", Row(201, "Lunch", 1))
                .Table("student_meal_charge_id:Int32,student_meal_definition_id:Int32,start_date:DateTime,charge:Double,last_used_date:DateTime", Row(301, 201, YearStart, 2.5, YearStart.AddDays(10)))
                .Table("employee_meal_definition_id:Int32").Table("employee_meal_definition_id:Int32")
                .Table("adhoc_meal_definition_id:Int32").Table("adhoc_meal_definition_id:Int32")
                .Table("other_sales_definition_id:Int32").Table("other_sales_definition_id:Int32");
            DatabaseServer.Answer("symetro.dyn_pix_ImportMealDefinitionsWizard_Save");
            var import = ExportAndImportMealDefinitions(file);

            var charges = System.Xml.Linq.XElement.Parse(DatabaseServer.CallsTo("symetro.dyn_pix_ImportMealDefinitionsWizard_Save").Single()["@student_meal_charges_XML"]).Elements("row").ToList();
            // As in the first import test, charge 301 ends the day before the incoming charge.
            Assert.Equal(YearStart.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd"), charges.Single(c => (string)c.Attribute("student_meal_charge_id") == "301").Attribute("end_date").Value);
            // Single shows only one new charge row is sent, and it belongs to Lunch (201).
            // Breakfast adds none.
            Assert.Equal("201", charges.Single(c => (string)c.Attribute("student_meal_charge_id") != "301").Attribute("student_meal_definition_id").Value);
        }

        /// <summary>Exports the current meal definitions to the file, then imports and saves that file.</summary>
        static ImportMealDefinitionsWizard ExportAndImportMealDefinitions(string file)
        {
            // Both wizards are created up front. The import is returned so tests can read what it
            // decided.
            var export = new ExportMealDefinitionsWizard();
            var import = new ImportMealDefinitionsWizard();

            // Runs inside KeepingSettings so that any folder the wizards store in the settings
            // file is put back.
            KeepingSettings(() =>
            {
                // Charges from today onwards are included, as CurrentAndFuture.
                export.Load(true, false, false, false, DM.MealChargesIncludedEnum.CurrentAndFuture);
                Assert.True(export.Export(file));
                // The import steps run in this order: read the file, check its format, process it,
                // load what the site already has, match each meal type kind, then match the
                // definitions.
                Assert.True(import.LoadImportFile(file));
                Assert.True(import.CheckImportFileFormat());
                import.ProcessImportFile();
                import.Load();
                import.CheckExistingStudentMealTypes();
                import.CheckExistingEmployeeMealTypes();
                import.CheckExistingAdhocMealTypes();
                import.CheckExistingOtherSalesTypes();
                import.CheckExistingMealDefinitions();
                // Save is given the file and must succeed for the save procedure call that the
                // tests inspect.
                Assert.True(import.Save(file));
            });
            // The export file is removed after a successful round trip.
            System.IO.File.Delete(file);
            return import;
        }
    }
}
