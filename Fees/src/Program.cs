/*
 * Logs into a SYMETRO database, runs a fee transaction import from a text file, then fetches
 * balances and the last 31 days of transactions through a report definition. Main only registers
 * assembly resolution and leaves all SYMETROInterface use to DoTheRest.
 */
using System;
using SYMETROInterface;

namespace Fees
{
    public class Program
    {
        static string Server = ".";
        static string Database = "Sample2021";
        static string User = "Fees";
        static string Password =  "<password>";


        static void Main(string[] args)
        {
            var reportDef = System.IO.Path.Combine(System.Environment.CurrentDirectory, @"CMS - Fees Data Export v1.RptDef");


            // Must run before the first call into SYMETROInterface types, which happens in DoTheRest,
            // so the runtime can locate the SYMETRO assemblies when that method is compiled.
            SYMETRODllResolution.AddSYMETRODllResolution();

            DoTheRest();
        }

        static void DoTheRest()
        {
            // The import and both exports run only when login returns true; otherwise the method
            // does nothing.
            if (LoginHelper.SIMSlogin(Server, Database, User, Password))
            {
                var importer = new SYMETROInterface.TPAFessProcessTransactionDetails(@"Unique Batch Name", global::System.IO.Path.Combine(@"c:\temp", "FeesImport.txt"));
                importer.Go();

                var reportDef = System.IO.Path.Combine(System.Environment.CurrentDirectory, @"Fees Data Export v1.RptDef");
                var balanceSS = SYMETROInterface.Fees.GetBalances(reportDef, Server, "SAMPLE2021", User, Password);
                    // The window runs from 31 days before now up to now; each end reads the clock
                    // separately.
                    var transactionSS = SYMETROInterface.Fees.GetTransations(DateTime.Now.AddDays(-31), DateTime.Now, reportDef, Server, "SAMPLE2021", User, Password);
            }
        }
    }
}
