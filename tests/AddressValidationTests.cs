/*
 * Exercises the address-validation, scheduling and administration processes against a scripted
 * DatabaseServer. Each test works the same way. Server.SignIn grants the named processes.
 * DatabaseServer.Answer scripts a stored procedure's reply as result sets (Table) or an error
 * (Error), optionally only for one parameter value (When). The process then runs, and CallsTo or
 * Calls give the recorded calls, whose parameters, often XML, are asserted. Lookup caches are
 * filled through their own scripted procedures before the process that reads them is built. The
 * outcome of a transaction shows as the last recorded call, COMMIT TRANSACTION or ROLLBACK
 * TRANSACTION.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.CodeDom.Compiler;
using System.Xml;
using Microsoft.CSharp;
using SYMETRO.Entities;
using SYMETRO.Plugins;
using SYMETRO.Processes;
using SYMETRO.StandIn;
using SYMETRO.XMLServices;
using Xunit;
using BAVCacheLoader = SYMETRO.Processes.BAVCache;

namespace SYMETRO.Tests
{
    /// <summary>
    /// Bulk address validation, its scheduling and the administration tools of part 029 (with
    /// their entities, part 028) on the database stand-in.
    /// </summary>
    public class AddressValidationTests
    {
        /// <summary>
        /// Procedure whose scripted reply LoadBAVCache gives the BAV cache; its result sets are
        /// added below in the order the summary lists them.
        /// </summary>
        const string CachePopulate = "symetro.bav_pix_BAVCache_Populate";

        /// <summary>The BAV lookup cache (filled once a run): batch statuses, categories, address types, start times.</summary>
        static void LoadBAVCache()
        {
            // The answer must be scripted before Populate runs, since Populate calls this
            // procedure. Interval codes pair with their text: 90000 with "09:00" and 180000 with
            // "18:00", the values the schedule test sends back for 9:00 and 18:00.
            DatabaseServer.Answer(CachePopulate)
                .Table("id:Int32,code,description,active", new object[] { 1, "NEW", "New", "T" })
                .Table("id:Int32,code,description,active", new object[] { 3, "STU", "Students", "T" })
                .Table("id:Int32,code,description,active", new object[] { 1, "EX", "Existing", "T" }, new object[] { 2, "VAL", "Validated", "T" })
                .Table("bav_time_interval_id:Int32,interval_code:Int32,description", new object[] { 1, 90000, "09:00" }, new object[] { 2, 180000, "18:00" });
            // Reads the scripted reply into the BAV cache used by the browser, detail and schedule
            // processes.
            BAVCacheLoader.Populate();
        }

        /// <summary>
        /// Builds a DataTable whose columns are all typed object, so any mix of ints and nulls fits
        /// one column list.
        /// </summary>
        static DataTable Rows(string columns, params object[][] rows)
        {
            var table = new DataTable();
            foreach (string column in columns.Split(','))
            {
                table.Columns.Add(column, typeof(object));
            }
            foreach (object[] row in rows)
            {
                // A null becomes DBNull.Value, so a missing id reads as absent. For example, { 6,
                // null, 9, null } leaves person_id empty, and the saved XML for that row carries
                // only agency_id.
                table.Rows.Add(row.Select(value => value ?? DBNull.Value).ToArray());
            }
            return table;
        }

        [Fact]
        public void QueuesTheChosenAddressesAsANamedBatch()
        {
            // The signed-in user's id is 7, which is what @user_id is expected to carry below.
            Server.SignIn("BAVScheduleAddresses");
            // Two answers for one procedure, told apart by @batch_name: "Spring" succeeds, while
            // "Again" raises the no-addresses error, so the second Save fails.
            DatabaseServer.Answer("symetro.sta_pix_BAV_Schedule_Save").When("@batch_name", "Spring");
            DatabaseServer.Answer("symetro.sta_pix_BAV_Schedule_Save").When("@batch_name", "Again").Error(DatabaseExceptionNoAddressesToValidate.ExceptionID, "");
            var schedule = new BAVScheduleAddresses();
            // Each row becomes a BAVAddress; null columns stay unset and are left out of the
            // schedule XML.
            foreach (DataRow row in Rows("address_id,person_id,agency_id,school_id", new object[] { 5, 70, null, null }, new object[] { 6, null, 9, null }).Rows)
            {
                schedule.BavAddresses.Add(new BAVAddress(row));
            }

            Assert.True(schedule.Save("Spring", "STU"));
            Call call = DatabaseServer.CallsTo("symetro.sta_pix_BAV_Schedule_Save").Single();
            // Only the ids that are set appear on each row, in the order the addresses were added.
            Assert.Equal("<data><row address_id=\"5\" person_id=\"70\" /><row address_id=\"6\" agency_id=\"9\" /></data>", call["@ScheduleXML"]);
            Assert.Equal("STU", call["@batch_category_code"]);
            Assert.Equal("7", call["@user_id"]);

            // A refused save returns false, records the error in Errors and also posts a warning
            // to Server.Messages.
            Assert.False(schedule.Save("Again", "STU"));
            Assert.StartsWith("All selected addresses are validated", schedule.Errors[0].Message);
            Assert.StartsWith("Warning: All selected addresses", Server.Messages.Single());
        }

        [Fact]
        public void ReviewsABatchTicksTheValidatedAddressesSavesAndReportsThem()
        {
            // Signing in with BAVAddressDetail alone is enough to build the browser as well; the
            // next test shows the browser refused without it.
            Server.SignIn("BAVAddressDetail");
            LoadBAVCache();
            // The search is answered only for category 3, which is the "STU" category id loaded by
            // LoadBAVCache, hence SearchReturn(3).
            DatabaseServer.Answer("symetro.bav_pix_Browser_SearchBatches").When("@category_id", "3")
                .Table("batch_id:Int32,batch_description,status_id:Int32", new object[] { 12, "Spring", 1 });
            const string columns = "bav_address_id:Int32,address_id:Int32,name,address,postcode,address_type_id:Int32,validated";
            // Three result sets for batch 12. The first holds two rows for address 5, one per
            // address type (1 "EX", 2 "VAL" in the cache). Later sets hold other addresses.
            DatabaseServer.Answer("symetro.bav_pix_Detail_PopulateAddresses").When("@batch_id", "12")
                .Table(columns, new object[] { 1, 5, "Ann Ash", "1 High St", "AB1 2CD", 1, "T" }, new object[] { 2, 5, "Ann Ash", "1 High Street", "AB1 2CD", 2, "F" })
                .Table(columns, new object[] { 3, 6, "Bob Birch", "Mill Lane", "EF3 4GH", 1, "F" })
                .Table(columns, new object[] { 4, 7, "Cy Cole", "Nowhere", "", 1, "F" });
            DatabaseServer.Answer("symetro.bav_pix_Detail_SaveAddresses");
            DatabaseServer.Answer("symetro.bav_pix_Detail_Delete");

            var browser = new BAVAddressBrowser();
            browser.SearchReturn(3);
            BAVBatch batch = (BAVBatch)((System.Collections.IList)browser.BavBatches)[0];
            var detail = new BAVAddressDetail();
            detail.LoadBAVData(batch.BatchID);

            Assert.Equal("Spring", batch.Description);
            // A freshly loaded detail has nothing changed and nothing selected until
            // SelectAllValidated runs.
            Assert.False(detail.Changed());
            Assert.False(detail.AnyValidatedSelected());
            detail.SelectAllValidated();
            Assert.True(detail.Changed());
            Assert.True(detail.AnyValidatedSelected());
            Assert.True(detail.SaveData(12));
            // After SelectAllValidated, only the first set's rows are sent: row 2 (address type 2,
            // "Validated") is marked T and row 1 is marked F.
            Assert.Equal("<data><row bav_address_id=\"1\" validated=\"F\" /><row bav_address_id=\"2\" validated=\"T\" /></data>",
                DatabaseServer.CallsTo("symetro.bav_pix_Detail_SaveAddresses").Single()["@single_addresses_xml"]);

            detail.reportType = "Single";
            // Whitespace between tags is collapsed so a row's cells can be matched as one string
            // whatever indentation the report uses.
            string html = System.Text.RegularExpressions.Regex.Replace(Encoding.UTF8.GetString(new XmlReporter().GenerateHtmlReport(detail, detail.PredefinedReport(0))), @">\s+<", "><");
            // The report row shows the chosen address with its address type description from the
            // cache and "Yes" for its selection.
            Assert.Contains("<td>1 High Street</td><td>AB1 2CD</td><td>Validated</td><td>Yes</td>", html);
            // Addresses from the other result sets are left out of the "Single" report.
            Assert.DoesNotContain("Bob Birch", html);

            // Undo returns the detail to its loaded state, so Changed is false again.
            detail.Undo();
            Assert.False(detail.Changed());
            detail.Delete(12);
            // Delete passes the batch id through as @batch_id.
            Assert.Equal("12", DatabaseServer.CallsTo("symetro.bav_pix_Detail_Delete").Single()["@batch_id"]);
        }

        [Fact]
        public void OnlyAUserWithTheDetailProcessBrowsesBatches()
        {
            Server.SignIn("BAVAddressBrowser");
            // The browser's constructor checks for the detail process, not for its own name.
            Assert.Throws<ProcessUnavailableException>(() => new BAVAddressBrowser());
        }

        [Fact]
        public void LoadsAndSavesTheUnattendedRunsSchedule()
        {
            Server.SignIn("ScheduleWindowsTask", "ScheduleWindowsTaskBrowser");
            LoadBAVCache();
            DatabaseServer.Answer("symetro.bav_pix_Task_Populate").Table("bav_scheduled_task_id:Int32,bav_scheduled_task_name,scheduled_at", new object[] { 4, "Bulk Address Validation", "Daily" });
            // The stored command line is Base64 of its UTF-8 text; its leading word is the
            // password part, which Save replaces.
            string commandLine = Convert.ToBase64String(Encoding.UTF8.GetBytes("old /Nschool /Mpw /Ouser /Shttp://proxy"));
            // Four result sets follow for task 4: the schedule, its time intervals, the encoded
            // command line and the defaults. freq_interval_code 34 is 2 + 32, which loads as
            // Monday and Friday.
            DatabaseServer.Answer("symetro.bav_pix_scheduledTask_populate").When("@bav_scheduled_task_id", "4")
                .Table("bav_scheduled_task_id:Int32,freq_type_code:Int32,freq_interval_code:Int32,sql_job_id,job_active,freq_subday_interval:Int32,freq_subday_type,active_start_time:DateTime,active_end_time:DateTime",
                    new object[] { 4, 8, 34, "JOB-1", "T", 2, "Hour(s)", new DateTime(1900, 1, 1, 9, 0, 0), new DateTime(1900, 1, 1, 18, 0, 0) })
                .Table("bav_time_interval_id:Int32,interval_code:Int32,description", new object[] { 1, 90000, "09:00" })
                .Table("enc_connection_string", new object[] { "/P TJFB" + commandLine + "TJFE" })
                .Table("proxy_uri,default_user,default_domain", new object[] { "http://default", "admin", "dom" });
            DatabaseServer.Answer("symetro.bav_pix_scheduledTask_save");

            var browser = new ScheduleWindowsTaskBrowser();
            browser.Search();
            var schedule = new ScheduleWindowsTask();
            schedule.Populate((IIDEntity)((System.Collections.IList)browser.TasksEntity)[0]);
            ScheduledTask task = schedule.ScheduledTaskEntity;

            Assert.Equal(new[] { "Monday", "Friday" }, task.FreqIntervals.Cast<BAVFrequencyInterval>().Select(i => i.Description));
            // The command line's switches fill the task: /N gives the domain, /M the password, /O
            // the user name and /S the proxy URL.
            Assert.Equal(new[] { "school", "pw", "user", "http://proxy" }, new[] { task.Scheduledtask_domain, task.Scheduledtask_password, task.Scheduledtask_username, task.Scheduledtask_proxyURL });
            // An empty string means valid. The loaded every-2-hours value passes, and 30 fails the
            // 1 to 24 hour range.
            Assert.Equal("", schedule.ValidateOccursEvery());
            task.ScheduledOccursEvery = 30;
            Assert.Equal("Occurs Every is not holding a valid value from 1 to 24 hours.", schedule.ValidateOccursEvery());
            task.ScheduledOccursEvery = 3;
            Assert.Equal("", schedule.ValidateTimes());

            // convertTimeToInt turns the 9:00 start time into 90000, the code sent as the start
            // time and as the single time interval.
            Assert.True(schedule.Save(schedule.convertTimeToInt(task.StartTime)));
            Call call = DatabaseServer.CallsTo("symetro.bav_pix_scheduledTask_save").Single();
            // Each chosen day is sent with its day value and its BAV interval id: Monday as 2/2
            // and Friday as 32/6.
            Assert.Equal("<data><row interval_id=\"2\" bav_interval_id=\"2\" /><row interval_id=\"32\" bav_interval_id=\"6\" /></data>", call["@freqInterval"]);
            Assert.Equal("<data><row interval_id=\"90000\" /></data>", call["@timeInterval"]);
            // The changed every-3-hours value is sent as "3", and the 9:00 and 18:00 window as
            // 90000 and 180000.
            Assert.Equal(new[] { "8", "3", "90000", "180000", "T" }, new[] { call["@freq_subday_type"], call["@freq_subday_interval"], call["@active_start_time"], call["@active_end_time"], call["@job_active"] });
            // Four characters are dropped at each end of @enc_password to reach the Base64.
            // Decoded, the stored word is now the signed-in user's Server.Password, followed by
            // the same switches.
            Assert.Equal(Server.Password + " /Nschool /Mpw /Ouser /Shttp://proxy",
                Encoding.UTF8.GetString(Convert.FromBase64String(call["@enc_password"].Substring(4, call["@enc_password"].Length - 8))));
        }

        [Fact]
        public void LoadsAndSavesTheDataChangeTrackingSettings()
        {
            Server.SignIn("DataChangeManagement");
            // Two result sets: the CORE settings row, then the service broker flag.
            DatabaseServer.Answer("symetro.db_pix_datachangesettings_load").When("@module_area", "CORE")
                .Table("enabled,log_daily,log_hours:Int32,limit_type:Int32,limit_days:Int32,protected_time", new object[] { "T", "F", 200, 1, 60, "T" })
                .Table("servicebroker_enabled", new object[] { "T" });
            DatabaseServer.Answer("symetro.db_pix_datachangesettings_Save");
            var management = new DataChangeManagement();

            DataChangeSettings settings = management.Load(DataChangeManagement.ModuleAreaEnum.CORE);
            Assert.True(settings.ServiceBrokerEnabledAttribute.Value);
            // log_hours is not carried through as stored: 200 in the row loads as 6, while
            // limit_days 60 loads unchanged.
            Assert.Equal(6, settings.LogHoursAttribute.Value);
            Assert.Equal(60, settings.LimitDaysAttribute.Value);
            // A fresh load starts unchanged, so only the edit below marks the settings as changed.
            Assert.False(settings.Changed());
            settings.LogHoursAttribute.Value = 12;
            string error;
            Assert.True(management.Save(DataChangeManagement.ModuleAreaEnum.CORE, settings, out error));
            // The XML is parsed so each attribute can be checked on its own, independent of
            // attribute order.
            XmlElement row = (XmlElement)LoadXml(DatabaseServer.CallsTo("symetro.db_pix_datachangesettings_Save").Single()["@SettingsXml"]).SelectSingleNode("data/row");
            Assert.Equal(new[] { "12", "60", "T" }, new[] { row.GetAttribute("log_hours"), row.GetAttribute("limit_days"), row.GetAttribute("enabled") });
            // A successful Save clears the changed state.
            Assert.False(settings.Changed());
        }

        static XmlDocument LoadXml(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return document;
        }

        [Fact]
        public void RunsTheBulkDataFixesOnlyForAUserWithTheRight()
        {
            // The user holds both processes, so both saves are allowed to reach the database.
            Server.SignIn("ResetParentalBallotFlags", "UpdateMailingPoint");
            DatabaseServer.Answer("symetro.sta_pix_ResetParentalBallotFlags");
            DatabaseServer.Answer("symetro.sta_pix_Update_Mailing_Point").Error(50000, "Mailing point missing");
            var reset = new SYMETRO.Processes.ResetParentalBallotFlags();
            // The time of day is dropped: 14:30 on 1 September goes out as midnight.
            reset.entity.EffectiveDate = new DateTime(2024, 9, 1, 14, 30, 0);
            reset.entity.IncludPreAdmissionStudents = true;
            var errors = new ValidationErrors();

            // IncludPreAdmissionStudents true is sent as @include_accepted "T".
            Assert.True(reset.Save(errors));
            Call call = DatabaseServer.CallsTo("symetro.sta_pix_ResetParentalBallotFlags").Single();
            Assert.Equal(new[] { "2024-09-01T00:00:00", "T" }, new[] { call["@effective_date"], call["@include_accepted"] });
            Assert.False(reset.Changed());

            var mailing = new SYMETRO.Processes.UpdateMailingPoint();
            mailing.entity.EffectiveDate = new DateTime(2024, 9, 1);
            // The scripted error 50000 is not turned into a false result: Save throws the
            // SqlException, and the transaction is rolled back.
            Assert.Equal(50000, Assert.Throws<System.Data.SqlClient.SqlException>(() => mailing.Save(errors, "H")).Number);
            Assert.Equal("ROLLBACK TRANSACTION", DatabaseServer.Calls.Last().Procedure);

            // Signing in with no processes leaves the user without the right, so Save returns
            // false before any call is made.
            Server.SignIn();
            var readOnly = new SYMETRO.Processes.ResetParentalBallotFlags();
            readOnly.entity.EffectiveDate = new DateTime(2024, 9, 1);
            Assert.False(readOnly.Save(errors));
            Assert.Empty(DatabaseServer.CallsTo("symetro.sta_pix_ResetParentalBallotFlags"));
        }

        [Fact]
        public void ReCasesTheNamesOfTheRolesChosen()
        {
            Server.SignIn("MaintainNameFormat");
            // Roles go in result set 5 of the lookup cache: 1 Student, 2 Applicant, 4 Employee.
            LoadLookupCache(5, new object[] { 1, "Student" }, new object[] { 2, "Applicant" }, new object[] { 4, "Employee" });
            DatabaseServer.Answer("symetro.sta_pix_FormatNames");
            var format = new MaintainNameFormat();
            format.entity.ProcessStaff = true;

            // The flags chosen here and ProcessStaff on the entity together give five XML rows.
            Assert.True(format.Save(true, false, false, false));
            XmlNodeList rows = LoadXml(DatabaseServer.CallsTo("symetro.sta_pix_FormatNames").Single()["@RoleCaseChange_xml"]).SelectNodes("data/row");
            Assert.Equal(5, rows.Count);
            // The first row is for Employee: change case "TC", name part 1, role bit 4 (the role
            // id) and priority 3.
            Assert.Equal(new[] { "Employee", "TC", "1", "4", "3" }, new[] { "RoleType", "ChangeCase", "NamePart", "Role_Bit", "Priority" }.Select(c => ((XmlElement)rows[0]).GetAttribute(c)));
            Assert.Equal("U", ((XmlElement)rows[2]).GetAttribute("ChangeCase"));
        }

        static void LoadLookupCache(int rolesTable, params object[][] roles)
        {
            // The lookup cache reads 38 result sets from this procedure, so all 38 must be
            // present.
            Answer lookups = DatabaseServer.Answer("symetro.sta_pix_Lookups_MaintainCache_705");
            for (int table = 0; table < 38; table++)
            {
                // Only the rolesTable set has role columns and the given rows; every other set is
                // a single empty id column. LoadLookupCache(5) with no roles gives 38 empty sets.
                lookups.Table(table == rolesTable ? "role:Int32,description" : "id:Int32", table == rolesTable ? roles : new object[0][]);
            }
            SYMETRO.Processes.LookupCache.Repopulate();
        }

        [Fact]
        public void ChangesTheStatusOfLeaversPrivateDocuments()
        {
            // The user signs in under the Client information domain, which the documents and the
            // domain default below also carry.
            Server.SignIn(new[] { "ManageLeaversPrivateDocuments" }, InformationDomainEnum.Client);
            LoadLookupCache(5);
            // Six result sets for the document-management cache. The third (servers) is empty.
            // Statuses PUBLIC 21, PRIVATE 22 and CONFIDENTIAL 23 come fourth. The fifth ties user
            // 7 to Server.Login.
            DatabaseServer.Answer("symetro.dm_pix_cache_populate_710")
                .Table("lookup_value_id:Int32,code,description,active", new object[] { 1, "LETTER", "Letter", "T" })
                .Table("lookup_value_id:Int32,code,description,active", new object[] { 11, "PERSON", "Person", "T" })
                .Table("server_id:Int32,description,in_use,priority:Int32,protocol,port:Int32,server_name,path")
                .Table("lookup_value_id:Int32,code,description,active", new object[] { 21, "PUBLIC", "Public", "T" }, new object[] { 22, "PRIVATE", "Private", "T" }, new object[] { 23, "CONFIDENTIAL", "Confidential", "T" })
                .Table("user_id:Int32,base_group_id:Int32,code,description,user_name", new object[] { 7, 3, "SchAdmin", "School administrators", Server.Login })
                .Table("lookup_value_id:Int32,information_domain:Int32,is_default", new object[] { 1, (int)InformationDomainEnum.Client, "True" });
            SYMETRO.Processes.DocManagementCache.Refresh();
            // One Client document, 31, in status 22 (PRIVATE) and created by user 7.
            DatabaseServer.Answer("symetro.dm_pix_ManageLeaversPrivateDocuments_GetDocuments")
                .Table("document_id:Int32,information_domain:Int32,summary,attachment_name,document_type_id:Int32,document_status_id:Int32,created_by_id:Int32,note",
                    new object[] { 31, (int)InformationDomainEnum.Client, "Report", "report.doc", 1, 22, 7, "" });
            DatabaseServer.Answer("symetro.dm_pix_save_documents_710");
            var leavers = new ManageLeaversPrivateDocuments();

            leavers.GetDocuments(new DateTime(2024, 7, 1), new DateTime(2024, 8, 31));
            Call load = DatabaseServer.CallsTo("symetro.dm_pix_ManageLeaversPrivateDocuments_GetDocuments").Single();
            // The date range is sent as midnight ISO timestamps.
            Assert.Equal(new[] { "2024-07-01T00:00:00", "2024-08-31T00:00:00" }, new[] { load["@start_date"], load["@end_date"] });
            leavers.Documents[0].DocumentStatus = (DocumentStatus)SYMETRO.Entities.DocManagementCache.DocumentStatuss.ItemByCode("PUBLIC");
            // UpdateState follows the status change, and the save then sends the document with its
            // new status.
            leavers.Documents[0].UpdateState();

            Assert.True(leavers.Save());
            XmlElement row = (XmlElement)LoadXml(DatabaseServer.CallsTo("symetro.dm_pix_save_documents_710").Single()["@documents_xml"]).SelectSingleNode("data/row");
            // Document 31 is saved with status 21, the PUBLIC id from the cache, and the
            // transaction is committed.
            Assert.Equal(new[] { "31", "21" }, new[] { row.GetAttribute("doc_id"), row.GetAttribute("doc_status") });
            Assert.Equal("COMMIT TRANSACTION", DatabaseServer.Calls.Last().Procedure);
        }

        [Fact]
        public void ThePluginManagerKeepsAPluginsSettingsInTheDatabase()
        {
            Server.SignIn();
            // A fresh folder per run keeps earlier plugin assemblies out of the scan.
            string folder = Path.Combine(Path.GetTempPath(), "bav-plugins-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The plugin is compiled into that folder so the plugin search and the manager below
            // load it from there.
            var options = new CompilerParameters { OutputAssembly = Path.Combine(folder, "SettingsPlugin.dll") };
            options.ReferencedAssemblies.Add("System.Xml.dll");
            // References the assembly that declares IFiscalCalendar, BasePlugin and IPersister, so
            // the source compiles against them.
            options.ReferencedAssemblies.Add(typeof(IFiscalCalendar).Assembly.Location);
            // The compiled plugin reads its settings through the persister, adds read="yes" and
            // saves them back, so one call exercises both load and save.
            Assert.False(new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "using System.Xml; using SYMETRO.Plugins; namespace Sample { public class Calendar : BasePlugin, IFiscalCalendar {" +
                " public Calendar(IPersister p) : base(p) {} public bool HasSettingsDialog { get { return false; } } public bool ShowSettingsDialog() { return false; }" +
                " public XmlDocument GetFiscalCalendar() { XmlDocument d = persister.Load(); d.DocumentElement.SetAttribute(\"read\", \"yes\"); persister.Save(d); return d; } } }").Errors.HasErrors);
            // Exactly one plugin must be found; its line holds the assembly name and the type
            // name, separated by '|'.
            string[] found = Program.Run("plugins", folder, typeof(IFiscalCalendar).AssemblyQualifiedName).Single().Split('|');
            // Settings are looked up by the interface's full name.
            DatabaseServer.Answer("symetro.symetro_pix_Plugin_Details_Load").When("@interface", typeof(IFiscalCalendar).FullName).Table("settings", new object[] { "<Calendar periods='12'/>" });
            DatabaseServer.Answer("symetro.symetro_pix_Plugin_Details_Save");

            var manager = new SymetroPluginManager(folder);
            var plugin = (IFiscalCalendar)manager.createInstanceOf(new PluginInfo { ContainingAssembly = found[0], PluginType = found[1], PluginiType = typeof(IFiscalCalendar).FullName });

            // The periods value comes from the stored settings.
            Assert.Equal("12", plugin.GetFiscalCalendar().DocumentElement.GetAttribute("periods"));
            Call save = DatabaseServer.CallsTo("symetro.symetro_pix_Plugin_Details_Save").Single();
            // The settings are saved re-serialised with double quotes and the added attribute,
            // keyed by class, assembly and interface.
            Assert.Equal(new[] { "Sample.Calendar", found[0], "<Calendar periods=\"12\" read=\"yes\" />", typeof(IFiscalCalendar).FullName },
                new[] { save["@class_full_name"], save["@assembly_full_name"], save["@settings"], save["@interface"] });
            Assert.Equal("COMMIT TRANSACTION", DatabaseServer.Calls.Last().Procedure);
        }

        /// <summary>The group and lookup caches the pickers fill when they start (empty).</summary>
        static void LoadPickerCaches()
        {
            Answer groups = DatabaseServer.Answer("symetro.sta_pix_Groups_MaintainCache_730");
            // The group cache reads 27 result sets; each is given as one empty ID column.
            for (int table = 0; table < 27; table++) groups.Table("ID:Int32");
            SYMETRO.Processes.GroupCache.Repopulate();
            LoadLookupCache(5);
        }

        [Fact]
        public void PicksTheStudentsWhoseAddressesToValidateByNameAndGroup()
        {
            Server.SignIn("BAVBrowseStudents");
            LoadPickerCaches();
            DatabaseServer.Answer("symetro.sta_pix_BAV_BrowseStudents")
                .Table("person_id:Int32,surname,forename,year_group,address_id:Int32,street_description,postcode", new object[] { 70, "Smith", "Ann", "Year 7", 5, "High St", "AB1 2CD" });
            var picker = new BAVBrowseStudents();

            // The wildcards * and ? become SQL % and _, so "Sm*" goes as "Sm%" and "Y?" as "Y_".
            // An unset filter goes as an empty string, and the date goes as a midnight ISO
            // timestamp.
            BAVStudentSummarys students = picker.GetStudents("Sm*", "", null, "Y?", null, null, new DateTime(2024, 9, 1), 2);

            Assert.Equal(new[] { "Smith", "Year 7", "AB1 2CD" }, new[] { students[0].Surname, students[0].YearGroupAttribute.Value, students[0].BAVAddress.Postcode });
            // The address takes its id from address_id and its person from person_id.
            Assert.Equal(new[] { 5, 70 }, new[] { students[0].BAVAddress.ID, students[0].BAVAddress.PersonID });
            Call call = DatabaseServer.CallsTo("symetro.sta_pix_BAV_BrowseStudents").Single();
            Assert.Equal(new[] { "Sm%", "", "Y_", "", "2024-09-01T00:00:00", "2" },
                new[] { call["@surname"], call["@forename"], call["@year"], call["@reg"], call["@effective_date"], call["@address_type_id"] });
        }

        [Fact]
        public void TheStaffPickerCallsTheProcedureOfItsFilterAndNoneForOtherFilters()
        {
            Server.SignIn("BAVBrowseStaff");
            LoadLookupCache(5);
            DatabaseServer.Answer("symetro.sta_pix_BAV_BrowseTeachers")
                .Table("person_id:Int32,surname,forename,address_id:Int32,postcode", new object[] { 80, "Jones", "Bob", 6, "EF3 4GH" });
            var picker = new BAVBrowseStaff();

            // The CurrentTeachers filter calls the teachers procedure and appends % to the
            // surname, so "Jo" goes as "Jo%".
            picker.Load(EmployeeFilter.CurrentTeachers, "Jo", "", new DateTime(2024, 9, 1));
            Assert.Equal(new[] { "Jones", "EF3 4GH" }, new[] { picker.Employees[0].Surname, picker.Employees[0].BAVAddress.Postcode });
            Assert.Equal("Jo%", DatabaseServer.CallsTo("symetro.sta_pix_BAV_BrowseTeachers").Single()["@surname"]);

            // ExTeachers calls no procedure here and leaves the list empty.
            picker.Load(EmployeeFilter.ExTeachers, "Jo", "", new DateTime(2024, 9, 1));
            Assert.Equal(0, picker.Employees.Count);
            // Only one browse procedure call was recorded across both loads.
            Assert.Single(DatabaseServer.Calls.Where(c => c.Procedure.StartsWith("symetro.sta_pix_BAV_Browse")));
        }

        [Fact]
        public void TheAgencyPickerLimitsTheSearchToTheChosenAgentsAgencies()
        {
            Server.SignIn("BAVBrowseAgency");
            DatabaseServer.Answer("symetro.sta_pix_get_udf_definitions").Table("udf_id:Int32,sub_entity_code,description,active");
            // The agency type lookup the picker reads; the empty UDF set above comes first.
            DatabaseServer.Answer("symetro.sta_pix_get_agency_lookups").Table("id:Int32,code,description,active", new object[] { 2, "DOC", "Doctor", "T" });
            DatabaseServer.Answer("symetro.sta_pix_BAV_browseAgency_browse")
                .Table("agency_id:Int32,name,address_id:Int32,postcode", new object[] { 3, "Hill Surgery", 8, "JK5 6LM" });
            var agent = new Agent();
            // The agent's two agencies, 3 and 4, become the search's agency id list.
            agent.AgenciesAttribute.Value.Add(new Agency { AgencyID = 3 });
            agent.AgenciesAttribute.Value.Add(new Agency { AgencyID = 4 });
            var picker = new BAVBrowseAgency();

            picker.Browse("Hi?l", "", "", agent, new DateTime(2024, 9, 1), "");

            Assert.Equal("Hill Surgery", picker.Agencies[0].Name);
            Assert.Equal(new[] { 8, 3 }, new[] { picker.Agencies[0].BAVAddress.ID, picker.Agencies[0].BAVAddress.AgencyID });
            Call call = DatabaseServer.CallsTo("symetro.sta_pix_BAV_browseAgency_browse").Single();
            // "Hi?l" goes as "Hi_l%%", and an empty agency type widens to "%".
            Assert.Equal(new[] { "Hi_l%%", "%" }, new[] { call["@agencyname"], call["@agencytype"] });
            Assert.Equal(new[] { "3", "4" }, LoadXml(call["@agencyIDS"]).SelectNodes("data/row/@AgencyID").Cast<XmlNode>().Select(n => n.Value));
        }

        [Fact]
        public void VerifiesAnAgentsDetailsAgainstTheDatabase()
        {
            Server.SignIn("BAVBrowseAgent");
            LoadLookupCache(5);
            DatabaseServer.Answer("symetro.SM_pix_Validate_Agent").Table("person_id:Int32,error", new object[] { 80, "Unknown agent" });

            // VerifyAgentData passes the XML string unchanged as @agent_Xml and returns the
            // procedure's result table.
            DataTable result = new BAVBrowseAgent().VerifyAgentData("<agents><agent person_id='80'/></agents>");

            Assert.Equal("Unknown agent", result.Rows[0]["error"]);
            Assert.Equal("<agents><agent person_id='80'/></agents>", DatabaseServer.CallsTo("symetro.SM_pix_Validate_Agent").Single()["@agent_Xml"]);
        }

        [Fact]
        public void DeletesApplicationsAndEnquiriesFromThePickersButNotAnApplicationWithFees()
        {
            const string delete = "symetro.adm_pix_ApplicantBrowser_Delete";
            Server.SignIn("ADMViewApplications", "ADMDeleteApplications");
            LoadLookupCache(5);
            // A document-management cache with only the CONFIDENTIAL status; every other set is
            // empty.
            DatabaseServer.Answer("symetro.dm_pix_cache_populate_710")
                .Table("lookup_value_id:Int32,code,description,active")
                .Table("lookup_value_id:Int32,code,description,active")
                .Table("server_id:Int32,description,in_use,priority:Int32,protocol,port:Int32,server_name,path")
                .Table("lookup_value_id:Int32,code,description,active", new object[] { 23, "CONFIDENTIAL", "Confidential", "T" })
                .Table("user_id:Int32,base_group_id:Int32,code,description,user_name")
                .Table("lookup_value_id:Int32,information_domain:Int32,is_default");
            DatabaseServer.Answer("symetro.adm_pix_ApplicantBrowser_Populate");
            DatabaseServer.Answer("symetro.adm_pix_BAV_ApplicantBrowser_Search")
                .Table("application_id:Int32,surname,forename,address_id:Int32,postcode", new object[] { 31, "Ash", "Ann", 5, "AB1 2CD" }, new object[] { 32, "Birch", "Bob", 6, "EF3 4GH" });
            // Two answers for the delete procedure with no When: the first delete takes the plain
            // answer, and the second takes the fees error.
            DatabaseServer.Answer(delete);
            DatabaseServer.Answer(delete).Error(SYMETRO.Entities.Admissions.DatabaseExceptionApplicationHasFees.ExceptionID, "");
            DatabaseServer.Answer("symetro.adm_pix_delete_enquiry");
            var applicants = new BAVBrowseApplicants();
            applicants.Search("", "", 0, 0, 0, 2);

            Assert.Equal("AB1 2CD", applicants.Applications[0].Postcode);
            // A successful delete returns null, sends the application id in the delete XML and
            // commits.
            Assert.Null(applicants.DeleteApplications(applicants.Applications[0]));
            Assert.EndsWith("<DeleteApplications><Application IDAttribute=\"31\" /></DeleteApplications>", DatabaseServer.CallsTo(delete).Single()["@xml"]);
            Assert.Equal("COMMIT TRANSACTION", DatabaseServer.Calls.Last().Procedure);

            // The list overload reports a refusal as a ValidationError with the fees message and
            // rolls the transaction back.
            ValidationError refused = applicants.DeleteApplications(new System.Collections.ArrayList { applicants.Applications[1] });
            Assert.Equal("The application cannot be deleted as it has fees recorded against it.", refused.Message);
            Assert.Equal("ROLLBACK TRANSACTION", DatabaseServer.Calls.Last().Procedure);

            // DeleteEnquiry returns true and sends the enquiry id as @enquiry_id.
            Assert.True(new BAVBrowseEnquirers().DeleteEnquiry(5));
            Assert.Equal("5", DatabaseServer.CallsTo("symetro.adm_pix_delete_enquiry").Single()["@enquiry_id"]);
        }

        /// <summary>
        /// A fileset manifest naming a fileset, its release range and one install file, Fees.xsd,
        /// which the test writes beside it.
        /// </summary>
        const string FilesetManifest = @"<FileDeploymentManifest>
  <FilesetId>12</FilesetId><ReleaseDate>2024-03-01</ReleaseDate>
  <MinimumReleaseDB>7.180</MinimumReleaseDB><MaximumReleaseDB>7.190</MaximumReleaseDB>
  <Title>Spring release</Title><Description>Fees fixes</Description>
  <InstallFiles><Filename>Fees.xsd</Filename></InstallFiles><DeleteFiles /><FilesetInstallControl />
</FileDeploymentManifest>";

        [Fact]
        public void AFilesetIsValidOnlyWhenItsManifestLoadsAndItsSignatureCanBeChecked()
        {
            Server.SignIn("FilesetImportProcess");
            string folder = Path.Combine(Path.GetTempPath(), "bav-fileset-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string manifest = Path.Combine(folder, "manifest.xml");
            File.WriteAllText(manifest, FilesetManifest);
            File.WriteAllText(Path.Combine(folder, "Fees.xsd"), "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'/>");
            var import = new FilesetImportProcess();

            // With no signature file next to the manifest, the fileset is invalid and the deployer
            // reports SignatureInvalid.
            Assert.False(import.ValidateFileset(manifest));
            Assert.Equal(SYMETRO.Utilities.FileDeployer.InstallStatus.SignatureInvalid, import.Deployer.ValidateFileset(manifest, false));
            // A signature is there, but the key to check it is not: still not valid.
            File.WriteAllBytes(manifest + ".signature", new byte[128]);
            Assert.False(import.ValidateFileset(manifest));

            // A non-numeric FilesetId makes the manifest fail to load. This is reported as
            // ManifestInvalid even though that manifest has no signature either.
            string badManifest = Path.Combine(folder, "bad.xml");
            File.WriteAllText(badManifest, FilesetManifest.Replace("<FilesetId>12</FilesetId>", "<FilesetId>twelve</FilesetId>"));
            Assert.Equal(SYMETRO.Utilities.FileDeployer.InstallStatus.ManifestInvalid, import.Deployer.ValidateFileset(badManifest, false));
            // Removes the temporary folder with the manifest, signature and schema.
            Directory.Delete(folder, true);
        }
    }
}
