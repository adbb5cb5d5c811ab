/*
 * Runs the fees processes of billing from end to end against scripted database answers. Each test
 * signs in, scripts the result tables that the procedures will return, drives a process object,
 * and then checks the parameters recorded for its calls and the state the process keeps.
 * LoadCaches scripts and repopulates the group, lookup, person and fees caches, and each test
 * calls it after signing in. ChargeCodeTables and AnswerDocumentCache supply extra cache content,
 * and Rows turns a recorded XML parameter into row elements for the checks. The plug-in test
 * builds an assembly at run time and runs its body in a separate application domain through
 * InHost.
 */
using System;
using System.CodeDom.Compiler;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.CSharp;
using SYMETRO.Entities;
using SYMETRO.Processes;
using SYMETRO.StandIn;
using Xunit;

namespace SYMETRO.Tests
{
    /// <summary>The fees processes (014) of billing, each job from its entry class on the database stand-in.</summary>
    public class FeesBillingTests
    {
        /// <summary>
        /// The caches a fees process fills when it starts, as their procedures return them: groups and
        /// lookups empty, persons with a home address type; the fees cache (69 tables at fixed positions)
        /// with the batch statuses and a print batch size, and the tables given (position, columns, rows).
        /// </summary>
        internal static void LoadCaches(params (int Position, string Columns, object[][] Rows)[] tables)
        {
            // Each cache procedure gets a fixed number of result tables: 27 empty ones for groups
            // here, 38 for lookups, six for persons and 69 for fees.
            Answer groups = DatabaseServer.Answer("symetro.sta_pix_Groups_MaintainCache_730");
            for (int table = 0; table < 27; table++) groups.Table("ID:Int32");
            Answer lookups = DatabaseServer.Answer("symetro.sta_pix_Lookups_MaintainCache_705");
            for (int table = 0; table < 38; table++) lookups.Table("id:Int32");
            Answer persons = DatabaseServer.Answer("symetro.sta_pix_lookups_maintain_PersonCache");
            // The first person table holds the one address type row, code H, and the loop adds
            // five empty tables, so the person answer has six tables in all.
            persons.Table("lookup_value_id:Int32,code,description,active", Row(1, "H", "Home", "T"));
            for (int table = 1; table < 6; table++) persons.Table("id:Int32");
            Answer fees = DatabaseServer.Answer("symetro.fees_pix_Fees_MaintainCache");
            // At each of the 69 positions a given table wins; failing that, positions 11 and 21
            // get fixed defaults, and every other position gets an empty table. Example: passing
            // (21, "print_batch_size:Int32,bill_lines_number:Int32", ...) replaces the default
            // print batch size of 10 with a table that also carries a bill lines number.
            for (int table = 0; table < 69; table++)
            {
                // Only the first given entry for a position is used, so a repeated position is
                // ignored. A position of 69 or more is never reached.
                var given = tables.Where(t => t.Position == table).ToArray();
                if (given.Length > 0) fees.Table(given[0].Columns, given[0].Rows);
                else if (table == 11) fees.Table("batch_status_id:Int32,code,description", new object[] { 1, "CREATED", "Created" }, new object[] { 2, "POSTED", "Posted" });
                else if (table == 21) fees.Table("print_batch_size:Int32", new object[] { 10 });
                else fees.Table("id:Int32");
            }
            // Repopulating reads the scripted answers, so it comes after all four of them. In the
            // billing term test, the fees cache procedure counts one call from here and a second
            // one from the refresh after a save.
            SYMETRO.Processes.GroupCache.Repopulate();
            SYMETRO.Processes.LookupCache.Repopulate();
            SYMETRO.Processes.PersonCache.Repopulate();
            SYMETRO.Processes.FeesCache.Repopulate();
        }

        /// <summary>
        /// Gathers its arguments into one row for a scripted table. The values follow the order of
        /// the table's column list.
        /// </summary>
        internal static object[] Row(params object[] values) { return values; }

        /// <summary>
        /// Parses an XML parameter recorded for a procedure call and returns its row elements. The
        /// path is relative to the document, so the document element must be named data. Any other
        /// root, or a data element without row children, yields an empty array, and malformed XML
        /// makes LoadXml throw.
        /// </summary>
        internal static XmlElement[] Rows(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return document.SelectNodes("data/row").Cast<XmlElement>().ToArray();
        }

        /// <summary>The document-management cache, empty, as a fees process that files documents loads it.</summary>
        internal static void AnswerDocumentCache()
        {
            // Scripts six tables in a fixed order, all empty except the fourth, which holds one
            // row with id 23 and code CONFIDENTIAL.
            DatabaseServer.Answer("symetro.dm_pix_cache_populate_710")
                .Table("lookup_value_id:Int32,code,description,active")
                .Table("lookup_value_id:Int32,code,description,active")
                .Table("server_id:Int32,description,in_use,priority:Int32,protocol,port:Int32,server_name,path")
                .Table("lookup_value_id:Int32,code,description,active", Row(23, "CONFIDENTIAL", "Confidential", "T"))
                .Table("user_id:Int32,base_group_id:Int32,code,description,user_name")
                .Table("lookup_value_id:Int32,information_domain:Int32,is_default");
        }

        /// <summary>
        /// Runs a test in a domain whose entry assembly is the tests program (the host program of
        /// tests/Program.cs), for code that reads the entry assembly's folder; its failures reach the caller.
        /// </summary>
        internal static void InHost(CrossAppDomainDelegate test)
        {
            // The new domain takes the test folder as its base and the tests program's own
            // configuration file, so assemblies resolve from the same folder as in the current
            // domain.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            AppDomain host = AppDomain.CreateDomain("fees-host", null, new AppDomainSetup
            {
                ApplicationBase = folder,
                ConfigurationFile = Path.Combine(folder, "SYMETRO.Tests.exe.config")
            });
            // The domain is unloaded in the finally block whether the program, the callback or an
            // assertion fails, and any exception still propagates to the calling test.
            try
            {
                // Executing the tests program with the host argument first makes it the entry
                // assembly of the new domain; only then does the callback run there. The callback
                // runs with that domain's own static state, so it must sign in and script every
                // answer itself, as ImportsLedgersAndCalendarInHost does.
                host.ExecuteAssembly(Path.Combine(folder, "SYMETRO.Tests.exe"), new[] { "host" });
                host.DoCallBack(test);
            }
            finally { AppDomain.Unload(host); }
        }

        // ---- 3. Billing terms and term end ----

        [Fact]
        public void StartsANewBillingTermAndSavesItInPlaceOfTheCurrentOne()
        {
            // The current term is Autumn (id 4) from the populate answer. The save answers Spring
            // (id 5), and the process takes that as its current term once saved.
            const string Save = "symetro.Fees_pix_FeesTermEndDetail_Save";
            Server.SignIn("FeesBillingTermDetail");
            LoadCaches();
            DatabaseServer.Answer("symetro.Fees_pix_FeesTermEndDetail_Populate").Table("billing_term_Id:Int32,term_name", Row(4, "Autumn"));
            DatabaseServer.Answer(Save).Table("billing_term_Id:Int32,term_name", Row(5, "Spring"));
            // Load reads the current term through the populate procedure.
            var terms = new FeesBillingTermDetail();
            terms.Load();
            // Right after loading nothing is pending, so Changed is false.
            Assert.False(terms.Changed());

            // SetNewTerm creates the pending new term whose name is set next. Save sends it and
            // must return true.
            terms.SetNewTerm();
            terms.NewFeesBilligTerm.TermNameAttribute.Value = "Spring";
            Assert.True(terms.Save());

            // CallsTo returns the recorded calls of one procedure, and Single also asserts that
            // the save ran exactly once.
            Call save = DatabaseServer.CallsTo(Save).Single();
            // A term not yet saved is sent with id -1, and the user id parameter is expected as 7
            // for this sign-in.
            Assert.Equal(new[] { "-1", "Spring", "7" }, new[] { save["@termId"], save["@termName"], save["@userId"] });
            // After a save, the saved term replaces the current one and the pending term is
            // cleared. The fees cache is also loaded again: one call from LoadCaches plus one
            // after the save makes two.
            Assert.Equal("Spring", terms.CurrentFeesBilligTerm.TermNameAttribute.Value);
            Assert.Null(terms.NewFeesBilligTerm);
            Assert.Equal(2, DatabaseServer.CallsTo("symetro.fees_pix_Fees_MaintainCache").Length);
        }

        /// <summary>
        /// The current term ends in 2024, period 3. A new year older than that is refused. In the
        /// same year, the new period must be strictly greater than 3.
        /// </summary>
        [Fact]
        public void EndsTheTermOnlyIntoALaterPeriodOfTheCurrentYear()
        {
            const string Save = "symetro.Fees_pix_FeesTermEndDetail_Save";
            Server.SignIn("FeesTermEndDetail");
            // Cache positions 30 and 31 carry the fiscal years and periods. Year id 1 is 2024 and
            // id 2 is 2023; period id 13 is period 3 and id 14 is period 4, both of calendar 1.
            // ItemByID below looks them up by these ids.
            LoadCaches((30, "fiscal_calendar_id:Int32,year:Int32,description", new[] { Row(1, 2024, "2024/25"), Row(2, 2023, "2023/24") }),
                (31, "fiscal_calendar_period_id:Int32,fiscal_calendar_id:Int32,period:Int32", new[] { Row(13, 1, 3), Row(14, 1, 4) }));
            DatabaseServer.Answer("symetro.Fees_pix_FeesTermEndDetail_Populate").Table("term_name,Gl_year:Int32,Gl_period:Int32", Row("Autumn", 2024, 3));
            DatabaseServer.Answer(Save).Table("term_name,Gl_year:Int32,Gl_period:Int32", Row("Spring", 2024, 4));
            var termEnd = new FeesTermEndDetail();
            termEnd.Populate();
            // Populating selects the Term End option by default.
            Assert.Equal("Term End", termEnd.TermEnd.EndOption.Code);

            // The name is given with spaces around it; the save parameter shows it trimmed to
            // Spring.
            termEnd.TermEnd.NewTermName = " Spring ";
            termEnd.TermEnd.NewGLYearAttribute.Value = SYMETRO.Entities.FeesCache.GetFiscalYears().ItemByID(2);
            termEnd.TermEnd.NewGLPeriodAttribute.Value = SYMETRO.Entities.FeesCache.GetFiscalPeriods().ItemByID(14);
            // Year id 2 is 2023, older than the current 2024, so Save refuses and leaves that
            // error as the last message.
            Assert.False(termEnd.Save());
            Assert.Equal("Error: New G/L Year cannot be older than Current G/L Year", Server.Messages.Last());
            termEnd.TermEnd.NewGLYearAttribute.Value = SYMETRO.Entities.FeesCache.GetFiscalYears().ItemByID(1);
            termEnd.TermEnd.NewGLPeriodAttribute.Value = SYMETRO.Entities.FeesCache.GetFiscalPeriods().ItemByID(13);
            // Year 2024 with period id 13 gives period 3, equal to the current period, which
            // fails.
            Assert.False(termEnd.Save());
            Assert.Equal("Error: New G/L Period has to be greater than Current G/L Period", Server.Messages.Last());
            termEnd.TermEnd.NewGLPeriodAttribute.Value = SYMETRO.Entities.FeesCache.GetFiscalPeriods().ItemByID(14);
            // 2024 with period 4 passes.
            Assert.True(termEnd.Save());

            Call save = DatabaseServer.CallsTo(Save).Single();
            // The year and period are sent as the ids of the chosen calendar and period (1 and
            // 14), not as 2024 and 4, and the end option goes as 3.
            Assert.Equal(new[] { "Spring", "1", "14", "3" }, new[] { save["@termName"], save["@glYear"], save["@glPeriod"], save["@termEndOption"] });
            // The current period afterwards comes from the save answer, period 4.
            Assert.Equal(4, termEnd.TermEnd.CurrentGLPeriod);
        }

        // ---- 4. GL accounts and fiscal calendar through the plug-ins ----

        /// <summary>Builds a chart-of-accounts and a fiscal-calendar plug-in into the Plugins\Fees folder of the program.</summary>
        static void BuildFeesPlugins(string ledgers, string calendar)
        {
            // The plug-in assembly goes into Plugins\Fees under the test folder. The folder is
            // created if it is missing, and the calling test deletes the whole Plugins folder.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins", "Fees");
            Directory.CreateDirectory(folder);
            var options = new CompilerParameters { OutputAssembly = Path.Combine(folder, "FeesSamplePlugins.dll") };
            options.ReferencedAssemblies.Add("System.Xml.dll");
            // The plug-in classes derive from BasePlugin and implement the plug-in interfaces, so
            // the assembly holding IFiscalCalendar is referenced; System.Xml is referenced for
            // XmlDocument.
            options.ReferencedAssemblies.Add(typeof(SYMETRO.Plugins.IFiscalCalendar).Assembly.Location);
            // Builds a method body that returns the given XML as a loaded document. The XML goes
            // into a verbatim string literal, where a double quote must be doubled. The sample XML
            // uses single quotes, so there nothing is replaced.
            Func<string, string> document = xml => "var d = new XmlDocument(); d.LoadXml(@\"" + xml.Replace("\"", "\"\"") + "\"); return d;";
            // Each class takes an IPersister, passes it to BasePlugin, reports no settings dialog
            // and returns the XML given for ledgers or for the calendar.
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "using System.Xml; using SYMETRO.Plugins; namespace Sample {" +
                " public class Ledgers : BasePlugin, IChartOfAccounts { public Ledgers(IPersister p) : base(p) {}" +
                "  public bool HasSettingsDialog { get { return false; } } public bool ShowSettingsDialog() { return false; }" +
                "  public XmlDocument GetGeneralLedgers() { " + document(ledgers) + " } }" +
                " public class Calendar : BasePlugin, IFiscalCalendar { public Calendar(IPersister p) : base(p) {}" +
                "  public bool HasSettingsDialog { get { return false; } } public bool ShowSettingsDialog() { return false; }" +
                "  public XmlDocument GetFiscalCalendar() { " + document(calendar) + " } } }");
            // A compile error fails the test and shows every error text, one per line.
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>().Select(e => e.ErrorText)));
        }

        static void AnswerPlugin(string type, string pluginInterface)
        {
            // The answer applies only when @interface equals the given name. This lets both
            // plug-ins be scripted on one procedure, with each lookup getting its own class.
            DatabaseServer.Answer("symetro.symetro_pix_Plugin_Details_Load").When("@interface", pluginInterface)
                .Table("class_full_name,assembly_full_name,interface", Row(type, "FeesSamplePlugins, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", pluginInterface));
        }

        /// <summary>
        /// Runs inside the host domain, so it signs in, loads the caches and scripts every answer
        /// there.
        /// </summary>
        static void ImportsLedgersAndCalendarInHost()
        {
            Server.SignIn("FeesImportChartOfAccountsDetail", "FeesFiscalCalendarDetail");
            LoadCaches();
            AnswerPlugin("Sample.Ledgers", "SYMETRO.Plugins.IChartOfAccounts");
            AnswerPlugin("Sample.Calendar", "SYMETRO.Plugins.IFiscalCalendar");
            DatabaseServer.Answer("symetro.Fees_pix_FeesImportChartOfAccountsDetail_Save");
            // The calendar save returns four tables: the saved year (id 8, this year), its period
            // and two empty tables. The calendar id checked below comes from the first.
            DatabaseServer.Answer("symetro.Fees_pix_FeesFiscalCalendarDetail_Save").Table("fiscal_calendar_id:Int32,year:Int32", Row(8, DateTime.Today.Year))
                .Table("fiscal_calendar_period_id:Int32,fiscal_calendar_id:Int32,period:Int32", Row(81, 8, 1)).Table("id:Int32").Table("id:Int32");

            var accounts = new FeesImportChartOfAccountsDetail();
            // Import reads the ledgers plug-in and turns each GLAccount into a ledger. An
            // account's VAT code is the vatcodes entry whose index equals its defaultvatcode.
            Assert.True(accounts.Import());
            // The first account joins cost centre, ledger and fund codes with dashes into
            // 100-4000-F1, and its descriptions into Office-Tuition. It takes VAT code 100-2200
            // from index 1, whose fund is empty. The second account has an empty cost centre and
            // fund, so its code is just 4100 and its description just Lunches. Its empty VAT code
            // leaves a trailing space.
            Assert.Equal(new[] { "100-4000-F1 Office-Tuition VAT 100-2200", "4100 Lunches VAT " },
                accounts.ImportglAccounts.Value.Cast<FeesGeneralLedger>().Select(g => g.GlCode + " " + g.GlDescription + " VAT " + g.DefaultVatCode));
            // Only ledgers in GlAccountsToSave are saved, so every imported one is added.
            foreach (FeesGeneralLedger ledger in accounts.ImportglAccounts.Value) accounts.GlAccountsToSave.Value.Add(ledger);
            Assert.True(accounts.Save());
            // The save sends the chosen codes as row elements of @glCode_XML, in import order.
            Assert.Equal(new[] { "100-4000-F1", "4100" }, Rows(DatabaseServer.CallsTo("symetro.Fees_pix_FeesImportChartOfAccountsDetail_Save").Single()["@glCode_XML"])
                .Select(r => r.GetAttribute("glCode")));

            var calendar = new FeesFiscalCalendarDetail();
            // The calendar import reads the fiscal calendar plug-in and saves the year in the same
            // step.
            Assert.True(calendar.Import());
            Call save = DatabaseServer.CallsTo("symetro.Fees_pix_FeesFiscalCalendarDetail_Save").Single();
            // The year is the year of the start date, today minus 100 days, and the description
            // comes from the plug-in. isCurrent is T because today lies between the start and end
            // dates; import is T.
            Assert.Equal(new[] { DateTime.Today.AddDays(-100).Year.ToString(), "This year", "T", "T" }, new[] { save["@year"], save["@description"], save["@isCurrent"], save["@import"] });
            Assert.Equal(8, calendar.FiscalCalendar.ID);
            // Period 1 has status C and is sent as active 1; period 2 has status O and is sent as
            // active 0.
            Assert.Equal(new[] { "1 1", "2 0" }, Rows(save["@xmlFiscalYearSchedule"]).Select(r => r.GetAttribute("period") + " " + r.GetAttribute("active")));

            // A year the database refuses with the fiscal periods check stops the import with its message.
            Server.SignIn("FeesFiscalCalendarDetail");
            // The plug-in answer is scripted again after this sign-in, and the save now answers
            // with a database error carrying the number given.
            AnswerPlugin("Sample.Calendar", "SYMETRO.Plugins.IFiscalCalendar");
            DatabaseServer.Answer("symetro.Fees_pix_FeesFiscalCalendarDetail_Save").Error(1428735697, "The periods are in use");
            Assert.False(new FeesFiscalCalendarDetail().Import());
            Assert.Equal("Error: The periods are in use", Server.Messages.Last());
        }

        [Fact]
        public void ImportsTheChartOfAccountsAndTheFiscalCalendarFromThePlugins()
        {
            // The year runs from 100 days ago to 200 days ahead. Period 1 ends 50 days ahead and
            // period 2 starts the day after, so today always falls within the year. Dates are
            // written as yyyy-MM-dd.
            DateTime start = DateTime.Today.AddDays(-100), middle = DateTime.Today.AddDays(50), end = DateTime.Today.AddDays(200);
            Func<DateTime, string> day = d => d.ToString("yyyy-MM-dd");
            // The ledgers plug-in gets two GL accounts and one VAT code; the calendar plug-in gets
            // one year with two periods.
            BuildFeesPlugins(
                "<GeneralLedger xmlns='http://britevik.co.uk/symetro/fees/GlAccDef' schemaversion='1.0'><GLAccounts>" +
                "<GLAccount LedgerType='I' CostCentreCode='100' LedgerCode='4000' FundCode='F1' CostCentreDescription='Office' LedgerDescription='Tuition' defaultvatcode='1'/>" +
                "<GLAccount LedgerType='I' CostCentreCode='' LedgerCode='4100' FundCode='' CostCentreDescription='' LedgerDescription='Lunches' defaultvatcode=''/>" +
                "</GLAccounts><vatcodes><vatcode LedgerType='V' CostCentreCode='100' LedgerCode='2200' FundCode='' CostCentreDescription='Office' LedgerDescription='VAT' index='1'/></vatcodes></GeneralLedger>",
                "<fiscalcalendar xmlns='http://britevik.co.uk/symetro/fees/fiscalyeardef'><years>" +
                "<year year='" + start.Year + "' startdate='" + day(start) + "' enddate='" + day(end) + "' description='This year'><periods>" +
                "<period number='1' startdate='" + day(start) + "' enddate='" + day(middle) + "' status='C'/>" +
                "<period number='2' startdate='" + day(middle.AddDays(1)) + "' enddate='" + day(end) + "' status='O'/>" +
                "</periods></year></years></fiscalcalendar>");
            // The import runs in the host domain, and the Plugins folder is removed recursively
            // whether the test passes or fails.
            try { InHost(ImportsLedgersAndCalendarInHost); }
            finally { Directory.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins"), true); }
        }

        /// <summary>
        /// As the messages show, closing a period here means setting it active. Year 2020 has two
        /// periods, both open (F).
        /// </summary>
        [Fact]
        public void ClosesTheFinalFiscalPeriodOnlyWithTheNextYearDefinedAndThePeriodBeforeItClosed()
        {
            Server.SignIn("FeesFiscalCalendarDetail");
            DatabaseServer.Answer("symetro.Fees_pix_FeesFiscalCalendarDetail_Populate")
                .Table("fiscal_calendar_id:Int32,year:Int32,description,period:Int32,start_date:DateTime,end_date:DateTime", Row(1, 2020, "2020", 2, new DateTime(2020, 1, 1), new DateTime(2020, 12, 31)))
                .Table("fiscal_calendar_period_id:Int32,fiscal_calendar_id:Int32,period:Int32,start_date:DateTime,End_Date:DateTime,active",
                    Row(11, 1, 1, new DateTime(2020, 1, 1), new DateTime(2020, 6, 30), "F"), Row(12, 1, 2, new DateTime(2020, 7, 1), new DateTime(2020, 12, 31), "F"));
            var calendar = new FeesFiscalCalendarDetail();
            calendar.Populate(1);

            // Closing both periods of the only year fails, since no year starts after 2020.
            foreach (FeesFiscalCalendarPeriod period in calendar.FiscalCalendar.Periods.Value) period.Active = true;

            Assert.False(calendar.Valid());
            Assert.Equal("Error: Next Fiscal year\\period must be defined before final fiscal period can be closed", Server.Messages.Last());

            // With the next year defined, the final period still waits for the period before it.
            var nextYear = new FeesFiscalCalendar { StartDate = new DateTime(2021, 1, 1) };
            // A next year starting 2021-01-01 now exists with one period, so the first check
            // passes.
            nextYear.Periods.Value.Add(new FeesFiscalCalendarPeriod { StartDate = new DateTime(2021, 1, 1) });
            calendar.FiscalCalendars.Value.Add(nextYear);
            ((FeesFiscalCalendarPeriod)calendar.FiscalCalendar.Periods.Value[0]).Active = false;
            // Period 1 is reopened while period 2 stays closed, so Valid fails with the sequence
            // message.
            Assert.False(calendar.Valid());
            Assert.Equal("Error: The periods are not closed in sequence", Server.Messages.Last());
        }

        // ---- 5. Finding payers, pupils, people and bills ----

        [Fact]
        public void FindsPayersAndPupilsWithTheFiltersGiven()
        {
            // The two searches treat wildcards differently. The payer filter goes inside an XML
            // row unchanged, while the pupil search turns * into % and ? into _ in its parameters.
            Server.SignIn("FeesBillPayerBrowse", "FeesStudentBrowse");
            LoadCaches();
            DatabaseServer.Answer("symetro.Fees_pix_FeesBillPayerBrowse_Search")
                .Table("person_id:Int32,surname,forename,payer_ref,os_balance:Double", Row(41, "Smith", "Ann", "P001", 120.5), Row(42, "Smythe", "Bob", "P002", 0.0));
            DatabaseServer.Answer("symetro.fees_pix_FeesStudentBrowse_GetStudents")
                .Table("ID:Int32,Surname,Forename,Pupil_ref,payer_ref", Row(51, "Smith", "Cat", "S001", "P001"));

            var payers = new SYMETRO.Processes.FeesBillPayerBrowse();
            payers.BillPayerBrowse.SurnameAttribute.Value = "Sm*";
            // Search(true) is sent as show_only_payers_with_pupils 1.
            payers.Search(true);
            // Payers keep the order of the answer rows.
            Assert.Equal(new[] { "P001 Smith", "P002 Smythe" }, payers.BillPayerBrowse.BillPayers.Value.Cast<FeesBillPayerSummary>().Select(p => p.PayerRef + " " + p.Surname));
            // The payer filter arrives as a single row element of @payer_xml.
            XmlElement filter = Rows(DatabaseServer.CallsTo("symetro.Fees_pix_FeesBillPayerBrowse_Search").Single()["@payer_xml"]).Single();
            Assert.Equal(new[] { "Sm*", "1" }, new[] { filter.GetAttribute("surname"), filter.GetAttribute("show_only_payers_with_pupils") });

            // Surname Sm* and forename C?t go to the procedure as Sm% and C_t. Payer reference
            // P001 is sent unchanged, and the empty type stays empty.
            var pupils = new FeesStudentBrowse(false, false, false).GetStudents("", "Sm*", "C?t", -1, -1, -1, -1, -1, -1, "", "", "P001", false, null, "");
            Assert.Equal("S001", pupils.Value.Cast<FeesStudentSummary>().Single().PupilRef);
            Call search = DatabaseServer.CallsTo("symetro.fees_pix_FeesStudentBrowse_GetStudents").Single();
            Assert.Equal(new[] { "Sm%", "C_t", "P001", "" }, new[] { search["@surname"], search["@forename"], search["@payer_Ref"], search["@type"] });
        }

        // ---- 6. Bill payers and pupils' fee details ----

        [Fact]
        public void AddsABillPayerWithAReferenceMadeFromTheirSurnameAndTheNextSequence()
        {
            // Setting 17 picks option 2 among the reference generators at position 63, surname and
            // suffix.
            const string Save = "symetro.fees_pix_FeesBillPayerDetail_Save";
            Server.SignIn("FeesEditBillPayer");
            LoadCaches((17, "generate_payer_ref_id:Int32", new[] { Row(2) }),
                (63, "generate_payer_ref_id:Int32,code,description,active", new[] { Row(1, "NONE", "None", "T"), Row(2, "SURN_SUFF", "Surname and suffix", "T") }));
            AnswerDocumentCache();
            // This answer applies only when @name_part is ODel: O'Dell without its apostrophe, cut
            // to four characters. The reference is that part in upper case with the sequence
            // appended: ODEL + 07 = ODEL07.
            DatabaseServer.Answer("symetro.fees_pix_GetNext_PayerRef_Sequence").When("@name_part", "ODel").Table("sequence", Row("07"));
            DatabaseServer.Answer(Save);

            var payer = new FeesEditBillPayer();
            // Populating with an empty summary starts a new payer.
            payer.Populate(new FeesBillPayerSummary());
            payer.BillPayer.BillPayer.Surname = "O'Dell";
            payer.BillPayer.BillPayer.Forename = "Jo";
            payer.BillPayer.BillPayer.PayerRef = FeesEditBillPayer.GenerateDefaultPayerRef("Jo", "O'Dell");
            // Save(true) goes out as @validatePercentages 1.
            Assert.True(payer.Save(true));

            Call save = DatabaseServer.CallsTo(Save).Single();
            Assert.Equal(new[] { "ODEL07", "1" }, new[] { save["@bill_payer_ref"], save["@validatePercentages"] });
            // The stored surname keeps its apostrophe; only the reference drops it. @removePhoto
            // is expected as 1.
            Assert.Equal("O'Dell", Rows(save["@payer_summary_xml"]).Single().GetAttribute("surname"));
            Assert.Equal("1", save["@removePhoto"]);
        }

        // ---- 7. Charge batches and charge-file import ----

        /// <summary>The charge codes of a fees cache: a fixed-amount fee "TUIT" of 500.00 (id 5), a variable-amount extra "TRIP" (id 6).</summary>
        internal static (int, string, object[][])[] ChargeCodeTables(params (int, string, object[][])[] more)
        {
            // The cache positions are: 1 entry types, where code 6 is Import; 3 a GL account; 4
            // charge code types; 5 calculation methods; 7 a zero VAT code; 8 the charge codes.
            // Tables passed in more follow these. LoadCaches takes the first table for a position,
            // so a table in more that repeats one of these positions is ignored.
            return new (int, string, object[][])[]
            {
                (1, "batch_entry_type_id:Int32,code,description", new[] { Row(1, "1", "Full entry"), Row(6, "6", "Import") }),
                (3, "gl_account_id:Int32,Code,Description,active", new[] { Row(9, "4000", "Fees income [4000]", "T") }),
                (4, "charge_code_type_id:Int32,Code,Description,active", new[] { Row(1, "FEE", "Fee", "T"), Row(2, "EXTRA", "Extra", "T") }),
                (5, "charge_code_calc_method_id:Int32,Code,Description,active", new[] { Row(1, "FA", "Fixed amount", "T"), Row(2, "VA", "Variable amount", "T") }),
                (7, "vat_code_id:Int32,code,description,rate:Double,active", new[] { Row(1, "Z", "Zero", 0.0, "T") }),
                (8, "charge_code_id:Int32,code,description,charge_code_type_id:Int32,charge_code_calc_method_id:Int32,standard_amount:Double,vat_code_id:Int32,gl_account_id:Int32,interim,no_of_periods:Int32,active",
                    new[] { Row(5, "TUIT", "Tuition", 1, 1, 500.0, 1, 9, "F", 1, "T"), Row(6, "TRIP", "School trip", 2, 2, 0.0, 1, 9, "F", 1, "T") }),
            }.Concat(more).ToArray();
        }

        /// <summary>
        /// Pupil S001 has two payers with fee splits of 60 and 40, so the 500.00 TUIT fee goes 300
        /// to P001 and 200 to P002.
        /// </summary>
        [Fact]
        public void ChargesAPupilsPayersTheirShareOfAFeeAndSavesTheBatch()
        {
            const string Save = "symetro.fees_pix_FeesApplyChargeDetail_SaveNew";
            Server.SignIn("FeesApplyChargeDetailNew");
            LoadCaches(ChargeCodeTables());
            // The pupil answer has four tables: pupils, their payer links with split percentages,
            // and two empty tables.
            DatabaseServer.Answer("symetro.fees_pix_FeesApplyChargeDetail_GetStudents")
                .Table("person_id:Int32,surname,forename,Pupil_ref", Row(51, "Smith", "Cat", "S001"))
                .Table("payer_payfor_link_id:Int32,bill_payer_id:Int32,payer_name,payer_reference,billable_person_id:Int32,pupil_ref,split_percentage_fees:Double,split_percentage_extra:Double,active",
                    Row(61, 41, "Ann Smith", "P001", 51, "S001", 60.0, 60.0, "T"), Row(62, 42, "Bob Smith", "P002", 51, "S001", 40.0, 40.0, "T"))
                .Table("charge_id:Int32")
                .Table("student_id:Int32");
            // The save answers with the new batch id 300 and number 12.
            DatabaseServer.Answer(Save).Table("batch_id:Int32,batch_no:Int32,description", Row(300, 12, "Autumn fees"));

            var batch = new FeesApplyChargeDetailNew();
            batch.AddNew();
            batch.ApplyCharge.DescriptionAttribute.Value = "Autumn fees";
            // Assigning the charge code gives the entry header TUIT and its standard amount of
            // 500.
            batch.CurrentEntryHeader.Assign(SYMETRO.Entities.FeesCache.ChargeCodes.Cast<ChargeCode>().Single(c => c.Code == "TUIT"));
            // Pupil reference S00* is sent as S00%; the other filters are left null or empty, and
            // the charge date is today.
            batch.GetStudents("S00*", "", "", null, null, null, null, DateTime.Today, 0, null, null, null, null, null);
            var selected = new FeesChargeableStudents();
            selected.Add((FeesChargeableStudent)batch.ChargeableStudents.Value[0]);
            // Applying the charge to the selected pupil removes them from the chargeable list,
            // which ends empty.
            Assert.True(batch.ApplyCharges(selected, false));
            Assert.Empty(batch.ChargeableStudents.Value);
            Assert.True(batch.Save(null, ""));

            Call save = DatabaseServer.CallsTo(Save).Single();
            Assert.Equal("S00%", DatabaseServer.CallsTo("symetro.fees_pix_FeesApplyChargeDetail_GetStudents").Single()["@pupilRef"]);
            // Each payer gets one entry line for its share: 500 × 60% = 300 and 500 × 40% = 200,
            // with amounts written without decimals.
            Assert.Equal(new[] { "P001 S001 TUIT 300 60", "P002 S001 TUIT 200 40" }, Rows(save["@chargeBatchEntrys_xml"]).Select(r =>
                r.GetAttribute("payer_ref") + " " + r.GetAttribute("pupil_ref") + " " + (r.GetAttribute("charge_code_id") == "5" ? "TUIT" : "?") + " " + r.GetAttribute("amount") + " " + r.GetAttribute("percentage")));
            Assert.Equal("Autumn fees", Rows(save["@chargeBatch_xml"]).Single().GetAttribute("description"));
        }

        /// <summary>
        /// The file holds two lines. The first names pupil S001 and payer P002, and it is charged
        /// wholly to that payer at 100 even though P002's split is 40. The second names pupil S999,
        /// which the answer does not return, so that line is reported and left out.
        /// </summary>
        [Fact]
        public void ImportsAChargeFileIntoTheBatchAndReportsTheLinesItCannotCharge()
        {
            const string Save = "symetro.fees_pix_FeesApplyChargeDetail_SaveNew";
            Server.SignIn("FeesApplyChargeDetailNew");
            LoadCaches(ChargeCodeTables());
            // File imports look pupils up with the FromXML procedure, whose pupil table also
            // carries Latest_AdNo.
            DatabaseServer.Answer("symetro.fees_pix_FeesApplyChargeDetail_GetStudents_FromXML")
                .Table("person_id:Int32,surname,forename,Pupil_ref,Latest_AdNo", Row(51, "Smith", "Cat", "S001", "0001"))
                .Table("payer_payfor_link_id:Int32,bill_payer_id:Int32,payer_name,payer_reference,billable_person_id:Int32,pupil_ref,split_percentage_fees:Double,split_percentage_extra:Double,active",
                    Row(61, 41, "Ann Smith", "P001", 51, "S001", 60.0, 60.0, "T"), Row(62, 42, "Bob Smith", "P002", 51, "S001", 40.0, 40.0, "T"))
                .Table("charge_id:Int32")
                .Table("student_id:Int32");
            DatabaseServer.Answer(Save).Table("batch_id:Int32,batch_no:Int32,description", Row(301, 13, "Trips"));
            var file = new DataTable();
            // Every file column is a string, amounts included.
            foreach (string column in "PupilReference,PayerReference,ChargeCode,Amount,Description".Split(',')) file.Columns.Add(column);
            file.Rows.Add("S001", "P002", "TRIP", "30.00", "Museum trip");
            file.Rows.Add("S999", "", "TRIP", "30.00", "");

            var batch = new FeesApplyChargeDetailNew();
            batch.AddNew();
            // Enter-by code 6 is the Import entry type from cache position 1.
            batch.CurrentEnterByAttribute.Value = SYMETRO.Entities.FeesCache.BatchEnterBysNew.ItemByCode("6");
            batch.ApplyCharge.DescriptionAttribute.Value = "Trips";
            FeesChargeImportLines lines, allLines;
            // The errors come as a pair: the failing line as its CSV parameters, then the reason.
            // Here only allLines[1], the S999 line, fails.
            var errors = batch.GenerateChargeBatchentryLines(file, out lines, out allLines).Cast<string>().ToArray();
            Assert.Equal(new[] { "Import Line --> " + ((FeesChargeImportLine)allLines.Value[1]).GetCsvParameters(), "No chargeable student reference found for this import line." }, errors);
            // Moving the valid lines into the batch entries gives no further errors.
            Assert.Empty(batch.ImportCSVToChargeBatchEntry());
            // The file name given to Save goes out as @import_filename.
            Assert.True(batch.Save(null, "trips.csv"));

            Call save = DatabaseServer.CallsTo(Save).Single();
            Assert.Equal("trips.csv", save["@import_filename"]);
            // The charge description comes from the file line, and the amount 30.00 is written as
            // 30.
            Assert.Equal(new[] { "P002 S001 Museum trip 30 100" }, Rows(save["@chargeBatchEntrys_xml"]).Select(r =>
                r.GetAttribute("payer_ref") + " " + r.GetAttribute("pupil_ref") + " " + r.GetAttribute("charge_description") + " " + r.GetAttribute("amount") + " " + r.GetAttribute("percentage")));
        }

        // ---- 8. Surcharges, percentage / sibling recalculation, global charge update ----

        [Fact]
        public void RecalculatesSplitPercentagesAndGathersTheChangedPupilsForTheReport()
        {
            // The calculate answer has four tables. The first two hold counts; the third and
            // fourth hold changed pupils and payers, and both end up in the report's first table.
            const string Calculate = "symetro.fees_pix_FeesCalculatePercentages_Calculate";
            Server.SignIn("FeesCalculatePercentage");
            LoadCaches();
            DatabaseServer.Answer(Calculate)
                .Table("noOfStudents:Int32,noOfPayers:Int32,noOfCharges:Int32", Row(2, 3, 4))
                .Table("noOfStudents:Int32,noOfPayers:Int32,noOfCharges:Int32", Row(1, 2, 2))
                .Table("pupil_ref,payer_ref,amount:Double", Row("S001", "P001", 300.0))
                .Table("pupil_ref,payer_ref,amount:Double", Row("S002", "P003", 150.0));
            var report = new DataSet();

            // Calculate(true, ...) is sent as @siblingDiscount T, and @showResult goes as 1.
            Assert.True(new FeesCalculatePercentage().Calculate(true, report));

            // Single also asserts that the calculation ran exactly once.
            Call call = DatabaseServer.CallsTo(Calculate).Single();
            Assert.Equal(new[] { "T", "1", "7" }, new[] { call["@siblingDiscount"], call["@showResult"], call["@login_id"] });
            Assert.Equal(new[] { "S001 P001", "S002 P003" }, report.Tables[0].Rows.Cast<DataRow>().Select(r => r["pupil_ref"] + " " + r["payer_ref"]));
            // The calculation runs inside a transaction whose commit appears among the recorded
            // calls.
            Assert.Contains("COMMIT TRANSACTION", DatabaseServer.Calls.Select(c => c.Procedure));
        }

        // ---- 9. Audit and posting of batches ----

        [Fact]
        public void PostsTheAuditedChargeBatchesThatHaveEntries()
        {
            // Batch 12 has 3 entries and batch 13 has none. Preview sends both batches, while
            // Update posts only batch 12.
            const string Posted = "symetro.Fees_pix_FeesChargeBatchReportDetail_Updated";
            Server.SignIn("FeesChargeBatchBrowse", "FeesChargeBatchReportDetail");
            LoadCaches();
            DatabaseServer.Answer("symetro.fees_pix_FeesChargeBatchBrowse_SearchNonPostedBatches")
                .Table("batch_id:Int32,batch_no:Int32,description,batch_status_id:Int32,total_entries:Int32,total_amount:Double",
                    Row(300, 12, "Autumn fees", 1, 3, 1500.0), Row(301, 13, "Empty batch", 1, 0, 0.0));
            DatabaseServer.Answer("symetro.Fees_pix_FeesChargeBatchReportDetail_Preview").Table("batch_no:Int32,pupil_ref,amount:Double", Row(12, "S001", 500.0));
            DatabaseServer.Answer(Posted);
            var browse = new FeesChargeBatchBrowse();
            browse.SearchNonPostedBatches();
            var audit = new FeesChargeBatchReportDetail();
            // The audit takes the batch summaries found by the browse, in the same order.
            foreach (FeesBatchSummary batch in browse.BatchSummarys.Value) audit.BatchSummarys.Add(batch);

            // The preview dataset is built from the preview answer.
            Assert.Equal("S001", audit.Preview().Tables[0].Rows[0]["pupil_ref"]);
            audit.Update();

            Assert.Equal(new[] { "12" }, Rows(DatabaseServer.CallsTo(Posted).Single()["@batch_xml"]).Select(r => r.GetAttribute("batch_no")));
            Assert.Equal(2, Rows(DatabaseServer.CallsTo("symetro.Fees_pix_FeesChargeBatchReportDetail_Preview").Single()["@batch_xml"]).Length);
        }

        // ---- 10. Amending, assigning, annotating and disputing bills ----

        [Fact]
        public void AddsNotesToThePupilsBillsAndPutsADisputedBillOnHold()
        {
            // Notes for two pupils are saved in one call, and the procedure's @billsUpdates output
            // of 2 becomes NoOfBillsUpdated.
            const string Notes = "symetro.Fees_pix_FeesAddNotesToBillDetail_Save";
            const string Disputes = "symetro.fees_pix_FeesDisputedBillsDetail_Save";
            Server.SignIn("FeesAddNotesToBillDetail", "FeesDisputedBillsDetail");
            LoadCaches();
            DatabaseServer.Answer(Notes).Output("@billsUpdates", 2);
            // The populate answer gives the balance 350 and two bill transactions, neither on
            // hold.
            DatabaseServer.Answer("symetro.fees_pix_FeesDisputedBillsDetail_Populate").Table("current_balance:Double", Row(350.0))
                .Table("Payer Transaction Id:Int32,Amount:Double,On Hold,Notes", Row(801, 250.0, "F", ""), Row(802, 100.0, "F", ""));
            DatabaseServer.Answer(Disputes).Table("current_balance:Double", Row(100.0));

            var notes = new FeesAddNotesToBillDetail();
            notes.AddNotes.Notes = "Please pay by Friday";
            foreach (int pupil in new[] { 51, 52 })
            {
                var student = new FeesStudentSummary();
                student.PersonIDAttribute.Value = pupil;
                notes.AddNotes.Students.Add(student);
            }
            // The interim flag goes as @isInterimBill T, while @deleteMainBillNotes stays F.
            notes.InterimBill = true;
            Assert.True(notes.Save());
            Assert.Equal(2, notes.NoOfBillsUpdated);
            // The pupils are sent as rows of @student_xml with their person ids.
            Call note = DatabaseServer.CallsTo(Notes).Single();
            Assert.Equal(new[] { "Please pay by Friday", "T", "F" }, new[] { note["@notes"], note["@isInterimBill"], note["@deleteMainBillNotes"] });
            Assert.Equal(new[] { "51", "52" }, Rows(note["@student_xml"]).Select(r => r.GetAttribute("ID")));

            var disputes = new FeesDisputedBillsDetail();
            disputes.Payer.PersonIDAttribute.Value = 41;
            disputes.Populate(41);
            Assert.Equal(350.0, disputes.CurrentOutstandingBalance);
            var bill = (FeesTransaction)disputes.BillTransaction.Value[0];
            // Only the changed transaction, 801, is sent, with on_hold 1 and its note; 802 is left
            // out. The balance afterwards is the one the save answers, 100.
            bill.OnHoldAttribute.Value = true;
            bill.NotesAttribute.Value = "Wrong term";
            Assert.True(disputes.Save());
            Call dispute = DatabaseServer.CallsTo(Disputes).Single();
            Assert.Equal("41", dispute["@payer_id"]);
            Assert.Equal(new[] { "801 1 Wrong term" }, Rows(dispute["@transaction_XML"]).Select(r => r.GetAttribute("payer_transaction_id") + " " + r.GetAttribute("on_hold") + " " + r.GetAttribute("onhold_notes")));
            Assert.Equal(100.0, disputes.CurrentOutstandingBalance);
        }

        // ---- 11. Cancelling bills ----

        [Fact]
        public void FindsAPupilsBillsAndCancelsTheChosenOneWithTheReasonGiven()
        {
            // Each group filter is set to its first valid value before searching, and the pupil
            // reference is sent as given.
            const string Cancel = "symetro.fees_pix_Bills_Cancel";
            Server.SignIn("FeesCancelBillsBrowser", "FeesCancelBillsDetail");
            LoadCaches();
            DatabaseServer.Answer("symetro.fees_pix_FeesStudentBrowseCancelBills_GetStudents")
                .Table("payer_name,bill_id:Int32,bill_no:Int32,bill_amount:Double", Row("Ann Smith", 901, 4501, 500.0), Row("Bob Smith", 902, 4502, 200.0));
            DatabaseServer.Answer(Cancel);
            var browse = new SYMETRO.Processes.FeesCancelBillsBrowser();
            foreach (EntityAttribute filter in new[] { browse.CancelBillsBrowser.YearGroupAttribute, browse.CancelBillsBrowser.RegGroupAttribute, browse.CancelBillsBrowser.HouseAttribute,
                browse.CancelBillsBrowser.TierAttribute, browse.CancelBillsBrowser.UserDefinedGroupsAttribute, browse.CancelBillsBrowser.PupilStatusAttribute })
                filter.Value = filter.ValidValues().Item(0);
            browse.CancelBillsBrowser.PupilRef = "S001";
            browse.GetStudents();
            // The browse answer has one row per bill, kept in order.
            Assert.Equal(new[] { 4501, 4502 }, browse.CancelBillsBrowser.StudentSummarys.Select(b => b.BillNumber));

            var cancel = new FeesCancelBillsDetail();
            // Only the first bill, 901, is cancelled.
            cancel.StudentSummarys = browse.CancelBillsBrowser.StudentSummarys.Take(1).ToList();
            cancel.CancelReason = "Issued in error";
            Assert.True(cancel.CancelBills(true));

            // CancelBills(true) goes as @cancel 1, together with the reason and user id 7.
            Call call = DatabaseServer.CallsTo(Cancel).Single();
            Assert.Equal(new[] { "1", "Issued in error", "7" }, new[] { call["@cancel"], call["@cancel_reason"], call["@user_id"] });
            Assert.Equal(new[] { "901" }, Rows(call["@bills_xml"]).Select(r => r.GetAttribute("bill_id")));
            Assert.Equal("S001", DatabaseServer.CallsTo("symetro.fees_pix_FeesStudentBrowseCancelBills_GetStudents").Single()["@pupil_Ref"]);
        }

        // ---- 13. Reprinting and re-emailing previous bills ----

        [Fact]
        public void FindsPreviousBillsToEmailAndLeavesOutPayersWithoutAnEmailAddress()
        {
            // Three bills come back: 4501 and 4503 for payer 41, and 4502 for payer 42. The second
            // table gives payer 41 an address and payer 42 an empty one.
            const string Preview = "symetro.Fees_pix_FeesPreviousBillsDetail_Preview";
            Server.SignIn("FeesPreviousBillsDetail");
            LoadCaches();
            AnswerDocumentCache();
            DatabaseServer.Answer(Preview)
                .Table("bill_id:Int32,bill_number:Int32,payer_id:Int32,bill_file_name", Row(901, 4501, 41, ""), Row(902, 4502, 42, ""), Row(903, 4503, 41, ""))
                .Table("person_id:Int32,email_address", Row(41, "payer41@school.test"), Row(42, ""));
            var bills = new FeesPreviousBillsDetail();
            var pupil = new FeesStudentSummary();
            pupil.PersonIDAttribute.Value = 51;
            bills.Students.Add(pupil);
            bills.BillDateFromAttribute.Value = new DateTime(2025, 1, 1);
            bills.BillDateToAttribute.Value = new DateTime(2025, 3, 31);

            // Preview(true) selects bills for e-mailing. It drops bill 4502 and payer 42, whose
            // address is empty, and records one validation error for them.
            bills.Preview(true);

            Assert.Equal(new[] { 4501, 4503 }, bills.DataSetBills.Tables[0].Rows.Cast<DataRow>().Select(r => (int)r["bill_number"]));
            Assert.Equal(new[] { 41 }, bills.DataSetBills.Tables[1].Rows.Cast<DataRow>().Select(r => (int)r["person_id"]));
            Assert.Equal("Valid email address not found", bills.InvalidEmailAddress.Cast<ValidationError>().Single().Message);
            Call call = DatabaseServer.CallsTo(Preview).Single();
            // The start date is sent at midnight and the end date at 23:59 of the same day, so
            // bills dated on the last day are included. @email is T for the e-mail preview.
            Assert.Equal(new[] { "2025-01-01T00:00:00", "2025-03-31T23:59:00", "T" }, new[] { call["@startdate"], call["@endDate"], call["@email"] });
            // The pupil is sent as the only attribute of the one row.
            Assert.Equal("51", Rows(call["@student_xml"]).Single().Attributes[0].Value);
        }

        // ---- 14. Issuing statements (preview, print, e-mail PDFs) ----

        [Fact]
        public void RendersAStatementForEachPayerWithTheTemplateIntoOnePdf()
        {
            // The preview answer has seven tables: payers 41 and 42 first; four empty tables; Cy
            // Brown (P003) in the sixth, who is reported for an invalid address; and an empty
            // e-mail table.
            const string Preview = "symetro.Fees_pix_FeesStatementDetail_PreviewNew";
            Server.SignIn("FeesStatementDetails");
            LoadCaches();
            DatabaseServer.Answer(Preview)
                .Table("payer_id:Int32,payer_ref,payer_name", Row(41, "P001", "Ann Smith"), Row(42, "P002", "Bob Jones"))
                .Table("payer_id:Int32").Table("payer_id:Int32").Table("payer_id:Int32").Table("payer_id:Int32")
                .Table("payer_name,payer_ref", Row("Cy Brown", "P003"))
                .Table("person_id:Int32,email_address");
            var statements = new FeesStatementDetails();
            foreach (int payer in new[] { 41, 42, 43 })
            {
                var summary = new FeesBillPayerSummary();
                summary.PersonIDAttribute.Value = payer;
                // Three payers are chosen and all three go in @payer_xml, although only two come
                // back with statements.
                statements.PayerSummarys.Append(summary);
            }
            statements.StatementDetail.SingleStatementPerPayerAttribute.Value = true;
            // The pupil status filter takes its first valid value.
            statements.StatementDetail.PupilStatusAttribute.Value = statements.StatementDetail.PupilStatusAttribute.ValidValues().Item(0);
            statements.StatementDetail.PaymentTypesParamter = new FeesPaymentTypes();

            // The report definition is put into downloadedDocuments under key 1 after the preview
            // has run. ProcessStatementsForPreview then renders from it.
            statements.PreviewTemplatesV2(true, false);
            // The definition has one dataset, PayerData, mapping payer_name and payer_ref. Its
            // title textbox joins "Statement for ", the name and the reference from the first row.
            statements.ProcessStatements.downloadedDocuments["1"] = System.Text.Encoding.UTF8.GetBytes(
                "<Report xmlns='http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition'><DataSets><DataSet Name='PayerData'><Fields>" +
                "<Field Name='Name'><DataField>payer_name</DataField></Field><Field Name='Ref'><DataField>payer_ref</DataField></Field></Fields></DataSet></DataSets>" +
                "<Body><ReportItems><Textbox Name='Title'><DataSetName>PayerData</DataSetName><Value>=\"Statement for \" &amp; First(Fields!Name.Value, \"PayerData\") &amp; \" \" &amp; First(Fields!Ref.Value, \"PayerData\")</Value></Textbox>" +
                "</ReportItems></Body></Report>");
            // One statement is rendered per payer row, and all of them go into FeesStatement.pdf
            // in the temp folder.
            Assert.True(statements.ProcessStatementsForPreview());

            // Code page 28591 maps each byte to one character, so the PDF bytes can be searched as
            // text.
            string pdf = System.Text.Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(Path.Combine(Path.GetTempPath(), "FeesStatement.pdf")));
            Assert.StartsWith("%PDF-", pdf);
            // Statements keep the order of the payer rows: Ann Smith comes before Bob Jones.
            Assert.True(pdf.IndexOf("Statement for Ann Smith P001") < pdf.IndexOf("Statement for Bob Jones P002"));
            Assert.Contains("Cy Brown - P003", statements.InvalidAddress.Cast<ValidationError>().Single().Message);
            Assert.Equal(3, Rows(DatabaseServer.CallsTo(Preview).Single()["@payer_xml"]).Length);
        }

        // ---- 12. Bill and statement templates; printing and e-mailing bills from Word XML templates ----

        [Fact]
        public void FillsTheBillTemplateWithAPageForEachBillAndALineForEachCharge()
        {
            // Position 21 also gives 30 lines per bill here.
            Server.SignIn("FeesCustomReportDetail");
            LoadCaches((21, "print_batch_size:Int32,bill_lines_number:Int32", new[] { Row(10, 30) }));
            AnswerDocumentCache();
            // A table cell with one text run. The template row holds three such cells: <<DT>>, the
            // charge description and the amount.
            const string Cell = "<w:tc><w:p><w:r><w:t>{0}</w:t></w:r></w:p></w:tc>";
            // A heading with the payer name and reference, a table row to repeat for each charge,
            // and a total line. The tags are escaped, so they sit in the document as text.
            string template = "<?xml version='1.0' encoding='utf-8'?><w:wordDocument xmlns:w='http://schemas.microsoft.com/office/word/2003/wordml'>"
                + "<w:docPr><w:attachedTemplate w:val='bill.dot'/></w:docPr><w:body>"
                + "<w:p><w:r><w:t>Bill for &lt;&lt;PayerName&gt;&gt; (&lt;&lt;PayerReference&gt;&gt;)</w:t></w:r></w:p>"
                + "<w:tbl><w:tr>" + string.Format(Cell, "&lt;&lt;DT&gt;&gt;") + string.Format(Cell, "&lt;&lt;DetailChargeDescription&gt;&gt;") + string.Format(Cell, "&lt;&lt;DetailAmount&gt;&gt;") + "</w:tr></w:tbl>"
                + "<w:p><w:r><w:t>Total &lt;&lt;TotalBillAmount&gt;&gt;</w:t></w:r></w:p></w:body></w:wordDocument>";
            var bills = new DataSet();
            DataTable lines = bills.Tables.Add();
            // The int columns come first, then the string columns, then the two decimal amounts.
            // The values in each Rows.Add follow that column order.
            foreach (string column in "bill_id,payer_id,student_id,payer_student_link_id,sequenceId".Split(',')) lines.Columns.Add(column, typeof(int));
            foreach (string column in "all_pupil,all_bill,charge_code_type,charge_code,charge_description,payer_name,payer_ref,student_name,bill_number".Split(',')) lines.Columns.Add(column);
            lines.Columns.Add("amount", typeof(decimal));
            lines.Columns.Add("vat_amount", typeof(decimal));
            // Bill 901 (payer 41) has two lines, 500 and 50; bill 902 (payer 42) has one line of
            // 200.
            lines.Rows.Add(901, 41, 51, 61, 1, "Cat Smith", "4501", "FEE", "TUIT", "Tuition", "Ann Smith", "P001", "Cat Smith", "4501", 500m, 0m);
            lines.Rows.Add(901, 41, 51, 61, 2, "Cat Smith", "4501", "EXTRA", "LUNCH", "Lunches", "Ann Smith", "P001", "Cat Smith", "4501", 50m, 0m);
            lines.Rows.Add(902, 42, 52, 62, 1, "Dan Jones", "4502", "FEE", "TUIT", "Tuition", "Bob Jones", "P002", "Dan Jones", "4502", 200m, 0m);
            // The two further tables, keyed by payer_student_link_id, are left empty.
            bills.Tables.Add().Columns.Add("payer_student_link_id", typeof(int));
            bills.Tables.Add().Columns.Add("payer_student_link_id", typeof(int));
            var tags = new System.Collections.Hashtable();
            // The tag definitions for the report come from CustomTagsForReports.
            new CustomTagsForReports().FillTags(0, tags);
            var report = new System.Text.StringBuilder();

            new FeesCustomReportDetail().GenerateReport(new System.Text.StringBuilder(template), report, bills, tags, false, 0, false, true);

            var document = new XmlDocument();
            document.LoadXml(report.ToString());
            var words = new XmlNamespaceManager(document.NameTable);
            words.AddNamespace("w", "http://schemas.microsoft.com/office/word/2003/wordml");
            // The check reads paragraphs outside table cells and whole table rows, dropping blank
            // texts, so each row reads as description and amount. Bill 901 totals 500.00 + 50.00 =
            // 550.00 and bill 902 totals 200.00, shown with two decimals. The <<DT>> cell yields
            // no text.
            Assert.Equal(new[] { "Bill for Ann Smith (P001)", "Tuition 500.00", "Lunches 50.00", "Total 550.00", "Bill for Bob Jones (P002)", "Tuition 200.00", "Total 200.00" },
                document.SelectNodes("//w:p[not(ancestor::w:tc)] | //w:tr", words).Cast<XmlNode>().Select(n => string.Join(" ", n.SelectNodes(".//w:t", words).Cast<XmlNode>()
                    .Select(t => t.InnerText).Where(t => t.Trim().Length > 0))).Where(t => t.Length > 0));
            // A single page break parts the bills, placed before the second bill only.
            Assert.Single(document.SelectNodes("//w:pageBreakBefore", words).Cast<XmlNode>());
        }

        [Fact]
        public void WritesTheInstalmentFormOncePerInstalmentWithAPageBreakBetweenPayers()
        {
            // Sign-in here names no process, and position 21 gives the same print settings as the
            // bill test.
            Server.SignIn();
            LoadCaches((21, "print_batch_size:Int32,bill_lines_number:Int32", new[] { Row(10, 30) }));
            string template = "<?xml version='1.0' encoding='utf-8'?><w:wordDocument xmlns:w='http://schemas.microsoft.com/office/word/2003/wordml'><w:body>"
                + "<w:p><w:r><w:t>Instalment request</w:t></w:r></w:p></w:body></w:wordDocument>";
            var instalments = new FeesFinancialRelationships();
            // There are three instalments: two for link 61 and one for link 62.
            foreach (int link in new[] { 61, 61, 62 }) instalments.Value.Add(new FeesFinancialRelationship { PayerPayForLinkId = link });

            // A template without a footer marker is written as it is.
            string form = new PrintInstalmentRequest().GenerateInstalmentReport(new System.Text.StringBuilder(template), new System.Text.StringBuilder(), instalments, new System.Collections.Hashtable(), 1, true);

            var document = new XmlDocument();
            document.LoadXml(form);
            var words = new XmlNamespaceManager(document.NameTable);
            words.AddNamespace("w", "http://schemas.microsoft.com/office/word/2003/wordml");
            // The form is written once for each of the three instalments. The one page break falls
            // where the link changes from 61 to 62.
            Assert.Equal(3, document.SelectNodes("//w:t[.='Instalment request']", words).Count);
            Assert.Single(document.SelectNodes("//w:pageBreakBefore", words).Cast<XmlNode>());
        }

        /// <summary>
        /// LUNCH is a fixed-percentage code (method 3), and its group link at position 54 sets 10
        /// percent with TUIT as the child. The file line for LUNCH gives 15.00, not 10, so it is
        /// refused and no batch lines are made.
        /// </summary>
        [Fact]
        public void LeavesOutOfAChargeImportALineWhosePercentageIsNotThatOfItsFixedPercentageCode()
        {
            Server.SignIn("FeesApplyChargeDetailNew");
            // The tables are given here rather than through ChargeCodeTables because the fixed
            // percentage method is needed at position 5. LoadCaches would ignore a second table
            // for that position.
            LoadCaches(
                (1, "batch_entry_type_id:Int32,code,description", new[] { Row(1, "1", "Full entry"), Row(6, "6", "Import") }),
                (3, "gl_account_id:Int32,Code,Description,active", new[] { Row(9, "4000", "Fees income [4000]", "T") }),
                (4, "charge_code_type_id:Int32,Code,Description,active", new[] { Row(1, "FEE", "Fee", "T"), Row(2, "EXTRA", "Extra", "T") }),
                (5, "charge_code_calc_method_id:Int32,Code,Description,active", new[] { Row(1, "FA", "Fixed amount", "T"), Row(3, "FP", "Fixed percentage", "T") }),
                (7, "vat_code_id:Int32,code,description,rate:Double,active", new[] { Row(1, "Z", "Zero", 0.0, "T") }),
                (8, "charge_code_id:Int32,code,description,charge_code_type_id:Int32,charge_code_calc_method_id:Int32,standard_amount:Double,vat_code_id:Int32,gl_account_id:Int32,interim,no_of_periods:Int32,active",
                    new[] { Row(5, "TUIT", "Tuition", 1, 1, 500.0, 1, 9, "F", 1, "T"), Row(7, "LUNCH", "Lunches", 2, 3, 0.0, 1, 9, "F", 1, "T") }),
                (54, "charge_code_group_link_id:Int32,parent_charge_code_id:Int32,child_charge_code_id:Int32,percentage:Double", new[] { Row(1, 7, 5, 10.0) }));
            DatabaseServer.Answer("symetro.fees_pix_FeesApplyChargeDetail_GetStudents_FromXML")
                .Table("person_id:Int32,surname,forename,Pupil_ref,Latest_AdNo", Row(51, "Smith", "Cat", "S001", "0001"))
                .Table("payer_payfor_link_id:Int32,bill_payer_id:Int32,payer_name,payer_reference,billable_person_id:Int32,pupil_ref,split_percentage_fees:Double,split_percentage_extra:Double,active",
                    Row(61, 41, "Ann Smith", "P001", 51, "S001", 100.0, 100.0, "T"))
                .Table("charge_id:Int32")
                .Table("student_id:Int32");
            var file = new DataTable();
            foreach (string column in "PupilReference,PayerReference,ChargeCode,Amount,Description".Split(',')) file.Columns.Add(column);
            file.Rows.Add("S001", "P001", "LUNCH", "15.00", "Lunches");

            var batch = new FeesApplyChargeDetailNew();
            batch.AddNew();
            batch.CurrentEnterByAttribute.Value = SYMETRO.Entities.FeesCache.BatchEnterBysNew.ItemByCode("6");
            FeesChargeImportLines lines, allLines;
            var errors = batch.GenerateChargeBatchentryLines(file, out lines, out allLines).Cast<string>().ToArray();

            // The reason is among the errors, and the line itself is kept out of lines.
            Assert.Contains("This charge code is 'Fixed Percentage', but the amount in the import line is not the same as this charge percentage", errors);
            Assert.Empty(lines.Value);
        }

        /// <summary>
        /// Two pupils are imported, each with one payer at 100 percent. Both must stay among the
        /// selected chargeable students after the import, and their lines go out at 30 and 20.
        /// </summary>
        [Fact]
        public void KeepsEveryImportedPupilForTheSaveOfTheirChangedCharges()
        {
            const string Save = "symetro.fees_pix_FeesApplyChargeDetail_SaveNew";
            Server.SignIn("FeesApplyChargeDetailNew");
            LoadCaches(ChargeCodeTables());
            DatabaseServer.Answer("symetro.fees_pix_FeesApplyChargeDetail_GetStudents_FromXML")
                .Table("person_id:Int32,surname,forename,Pupil_ref,Latest_AdNo", Row(51, "Smith", "Cat", "S001", "0001"), Row(52, "Jones", "Dan", "S002", "0002"))
                .Table("payer_payfor_link_id:Int32,bill_payer_id:Int32,payer_name,payer_reference,billable_person_id:Int32,pupil_ref,split_percentage_fees:Double,split_percentage_extra:Double,active",
                    Row(61, 41, "Ann Smith", "P001", 51, "S001", 100.0, 100.0, "T"), Row(62, 42, "Bob Jones", "P002", 52, "S002", 100.0, 100.0, "T"))
                .Table("charge_id:Int32")
                .Table("student_id:Int32");
            DatabaseServer.Answer(Save).Table("batch_id:Int32,batch_no:Int32,description", Row(302, 14, "Trips"));
            var file = new DataTable();
            foreach (string column in "PupilReference,PayerReference,ChargeCode,Amount,Description".Split(',')) file.Columns.Add(column);
            file.Rows.Add("S001", "P001", "TRIP", "30.00", "Museum trip");
            file.Rows.Add("S002", "P002", "TRIP", "20.00", "Zoo trip");

            var batch = new FeesApplyChargeDetailNew();
            batch.AddNew();
            batch.CurrentEnterByAttribute.Value = SYMETRO.Entities.FeesCache.BatchEnterBysNew.ItemByCode("6");
            batch.ApplyCharge.DescriptionAttribute.Value = "Trips";
            FeesChargeImportLines lines, allLines;
            // Both lines pass, so both methods return no errors.
            Assert.Empty(batch.GenerateChargeBatchentryLines(file, out lines, out allLines));
            Assert.Empty(batch.ImportCSVToChargeBatchEntry());

            // Save sends the changed charge lines of these pupils, so both must still be gathered.
            Assert.Equal(new[] { "S001", "S002" }, batch.selectedchargeableStudents.Value.Cast<FeesChargeableStudent>().Select(p => p.PupilRef));
            Assert.True(batch.Save(null, "trips.csv"));
            Assert.Equal(new[] { "P001 S001 30", "P002 S002 20" }, Rows(DatabaseServer.CallsTo(Save).Single()["@chargeBatchEntrys_xml"]).Select(r =>
                r.GetAttribute("payer_ref") + " " + r.GetAttribute("pupil_ref") + " " + r.GetAttribute("amount")));
        }

        /// <summary>
        /// Tuition of 500 less the 100 bursary credit gives 400, as BillValue shows after the save.
        /// </summary>
        [Fact]
        public void TotalsAnAmendedBillWithItsCreditLinesTakenOff()
        {
            const string Save = "symetro.Fees_pix_FeesAmendBillDetail_SaveNew";
            const string Lines = "charge_bill_line_id:Int32,student_id:Int32,charge_code_id:Int32,charge_description,amount:Double,vat_amount:Double";
            Server.SignIn("FeesAmendBillDetail");
            // Type 3 is CREDIT, and BURS is a variable-amount code of that type.
            LoadCaches((3, "gl_account_id:Int32,Code,Description,active", new[] { Row(9, "4000", "Fees income [4000]", "T") }),
                (4, "charge_code_type_id:Int32,Code,Description,active", new[] { Row(1, "FEE", "Fee", "T"), Row(3, "CREDIT", "Credit", "T") }),
                (5, "charge_code_calc_method_id:Int32,Code,Description,active", new[] { Row(1, "FA", "Fixed amount", "T"), Row(2, "VA", "Variable amount", "T") }),
                (7, "vat_code_id:Int32,code,description,rate:Double,active", new[] { Row(1, "Z", "Zero", 0.0, "T") }),
                (8, "charge_code_id:Int32,code,description,charge_code_type_id:Int32,charge_code_calc_method_id:Int32,standard_amount:Double,vat_code_id:Int32,gl_account_id:Int32,interim,no_of_periods:Int32,active",
                    new[] { Row(5, "TUIT", "Tuition", 1, 1, 500.0, 1, 9, "F", 1, "T"), Row(7, "BURS", "Bursary", 3, 2, 0.0, 1, 9, "F", 1, "T") }));
            // Saved lines hold their amounts without sign, a credit of 100 as 100.
            object[][] billLines = { Row(801, 51, 5, "Tuition", 500.0, 0.0), Row(802, 51, 7, "Bursary", 100.0, 0.0) };
            // Populate answers with the lines, the totals 400 with 2 entries, and an empty sibling
            // position table. The save answers with the same lines and totals.
            DatabaseServer.Answer("symetro.Fees_pix_FeesAmendBillDetail_Populate").Table(Lines, billLines)
                .Table("total_amount:Double,total_entries:Int32", Row(400.0, 2)).Table("sibling_position:Int32");
            DatabaseServer.Answer(Save).Table(Lines, billLines).Table("total_amount:Double,total_entries:Int32", Row(400.0, 2));

            var bill = new FeesAmendBillDetail();
            // The bill for pupil 51 is loaded and then saved unchanged.
            bill.Load(51, null);
            Assert.True(bill.Save(null));

            Assert.Equal(400.0, bill.BillValue);
        }
    }
}
