using System;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace SYMETRO.Tests
{
    /// <summary>
    /// The Fees program (012) as it is started: Fees.exe runs in a domain of its own, from a folder
    /// holding its run files (Fees/run), with the import file where Program.cs's
    /// c:\temp\FeesImport.txt lands under Mono, and the stand-in's record is read back.
    /// </summary>
    public class FeesProgramTests
    {
        const string SaveBatch = "symetro.fees_pix_FeesTransactionBatchDetail_Save";

        /// <summary>Runs Fees.exe on the run files (the stand-in's data changed as given) and returns the calls it made.</summary>
        static XmlElement[] Run(Func<string, string> data)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string folder = Path.Combine(Path.GetTempPath(), "fees-program-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(Path.Combine(bin, "run")))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            File.WriteAllText(Path.Combine(folder, "FeesStandIn.xml"), data(File.ReadAllText(Path.Combine(bin, "run", "FeesStandIn.xml"))));
            string config = Path.Combine(folder, "Fees.exe.config");
            File.Copy(Path.Combine(bin, "Fees.exe.config"), config);

            string started = Environment.CurrentDirectory;
            Environment.CurrentDirectory = folder;
            // The import file goes in a folder named c:\temp in the current folder (made by relative
            // paths, which Mono takes as written); under MONO_IOMAP=all Mono opens it only when the
            // folder c:/temp exists too.
            Directory.CreateDirectory(@"c:\temp");
            Directory.CreateDirectory("c:/temp");
            File.Copy("FeesImport.txt", "import.txt");
            File.Move("import.txt", Path.Combine(@"c:\temp", "FeesImport.txt"));
            AppDomain program = AppDomain.CreateDomain("Fees", null, new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = config });
            try { program.ExecuteAssembly(Path.Combine(bin, "Fees.exe")); }
            finally { AppDomain.Unload(program); Environment.CurrentDirectory = started; }

            XmlDocument record = new XmlDocument();
            record.Load(Path.Combine(folder, "FeesStandIn.calls.xml"));
            return record.SelectNodes("calls/call").Cast<XmlElement>().ToArray();
        }

        static string Parameter(XmlElement call, string name)
        {
            return ((XmlElement)call.SelectSingleNode("parameter[@name='" + name + "']")).GetAttribute("value");
        }

        [Fact]
        public void SignsInImportsTheFileAsABatchAndFetchesBalancesAndTheLast31DaysTransactions()
        {
            XmlElement[] calls = Run(data => data);

            Assert.Equal(new[] { "LOGIN Fees", "symetro.sys_pix_SignIn_Load" }, calls.Take(2).Select(c => c.GetAttribute("procedure")));
            XmlElement save = calls.Single(c => c.GetAttribute("procedure") == SaveBatch);
            Assert.Contains("Unique Batch Name", Parameter(save, "@transactionBatch_xml"));
            XmlDocument batch = new XmlDocument();
            batch.LoadXml(Parameter(save, "@transactionBatch_xml"));
            XmlElement totals = (XmlElement)batch.SelectSingleNode("data/row");
            Assert.Equal("4 -895.75", totals.GetAttribute("total_entries") + " " + totals.GetAttribute("total_amount"));
            XmlDocument lines = new XmlDocument();
            lines.LoadXml(Parameter(save, "@transactionBatchLines_xml"));
            Assert.Equal(new[] { "411 250 31", "412 150 31", "421 420.5 31", "431 75.25 31" }, lines.SelectNodes("data/row").Cast<XmlElement>()
                .Select(r => r.GetAttribute("payer_student_link_id") + " " + r.GetAttribute("amount") + " " + r.GetAttribute("transaction_type_id")));
            XmlElement transactions = calls.Single(c => c.GetAttribute("procedure") == "symetro.Fees_pix_FeesTransactionList_Preview");
            TimeSpan period = DateTime.Parse(Parameter(transactions, "@transaction_to")) - DateTime.Parse(Parameter(transactions, "@transaction_from"));
            Assert.Equal(31, Math.Round(period.TotalDays));
            Assert.Single(calls, c => c.GetAttribute("procedure") == "symetro.Fees_pix_FeesAgedDebtors_Preview");
        }

        [Fact]
        public void AWrongPasswordSignsNothingInAndImportsNothing()
        {
            XmlElement[] calls = Run(data => data.Replace("password=\"&lt;password&gt;\"", "password=\"another\""));

            Assert.Equal(new[] { "LOGIN Fees" }, calls.Select(c => c.GetAttribute("procedure")));
        }
    }
}
