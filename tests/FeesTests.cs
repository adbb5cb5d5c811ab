using System.Data;
using System.Text;
using System.IO;
using System.Linq;
using SYMETRO.Entities;
using SYMETRO.Processes;
using SYMETRO.StandIn;
using Xunit;

namespace SYMETRO.Tests
{
    /// <summary>The fees processes (014), each job from its entry class on the database stand-in.</summary>
    public class FeesTests
    {
        /// <summary>
        /// Procedure names used both to script answers and to look up recorded calls, so the two
        /// must match exactly.
        /// </summary>
        const string ValidTransactions = "symetro.fees_pix_FeesImportProcess_GetValidTransactionData";
        const string SaveBatch = "symetro.fees_pix_FeesTransactionBatchDetail_Save";

        /// <summary>
        /// The caches a fees process fills when it starts, as FeesBillingTests.LoadCaches answers them,
        /// with the transaction entry types, a cash transaction type and the fees e-mail settings.
        /// </summary>
        internal static void LoadCaches()
        {
            // Each tuple is a cache number, a column list where a ":Int32" or similar suffix types
            // a column, and its rows. The e-mail row carries SmtpServer.Port, so mail from the
            // e-mail test reaches the fixture. The entry type codes "1" and "6" are what the cache
            // test expects back in order.
            FeesBillingTests.LoadCaches(
                (23, "batch_entry_type_id:Int32,code,description", new[] { new object[] { 1, "1", "Full entry" }, new object[] { 6, "6", "Import" } }),
                (29, "transaction_type_id:Int32,code,description,transactionCode,transaction_base_type_id:Int32,active", new[] { new object[] { 31, "CASH", "Cash", "CASH", 2, "T" } }),
                (51, "email_from,email_server,email_subject,email_receipts_subject,email_receipts_body_signature,email_port_number:Int32",
                    new[] { new object[] { "fees@school.test", "127.0.0.1", "Your bill", "Your receipt", "Thank you", SmtpServer.Port } }));
        }

        /// <summary>
        /// Every file goes into one shared temp subfolder, which the format test relies on when it
        /// strips that folder from messages. CreateDirectory does nothing if the folder exists, and
        /// WriteAllLines replaces an older file of the same name, so reruns start clean.
        /// </summary>
        static string WriteFile(string name, params string[] lines)
        {
            string folder = Path.Combine(Path.GetTempPath(), "fees-tests");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, name);
            File.WriteAllLines(file, lines);
            return file;
        }

        [Fact]
        public void ImportsATabSeparatedFileAndHasTheServerCheckItsLines()
        {
            Server.SignIn("FeesImportProcess");
            DatabaseServer.Answer(ValidTransactions)
                .Table("payer_id:Int32,student_id:Int32,amount:Double,external_id", new object[] { 41, 51, 120.5, "" }, new object[] { 42, 52, 80.0, "" });
            var import = new FeesImportProcess();
            import.ImportTextFileName = WriteFile("balances.txt", "PayerReference\tPupilReference\tAmount", "P001\tS001\t120.50", "P002\t\t80");

            // Passing true to ReadTextFile reads a tab-separated file whose first line is a
            // header.
            Assert.True(import.ReadTextFile(true));
            DataSet valid = import.GetValidTransactionData();

            Assert.Equal(2, valid.Tables[0].Rows.Count);
            var sent = new System.Xml.XmlDocument();
            // The parsed lines arrive as XML in @file_xml. Each data line becomes a data/row
            // element whose fieldId counts from 0 and leaves out the header.
            sent.LoadXml(DatabaseServer.CallsTo(ValidTransactions).Single()["@file_xml"]);
            // "120.50" arrives as "120.5". The empty pupil reference gives an empty attribute,
            // which is why the second string has two spaces.
            Assert.Equal(new[] { "0 P001 S001 120.5", "1 P002  80" }, sent.SelectNodes("data/row").Cast<System.Xml.XmlElement>()
                .Select(r => r.GetAttribute("fieldId") + " " + r.GetAttribute("payerRef") + " " + r.GetAttribute("pupilRef") + " " + r.GetAttribute("amount")));
            Assert.Equal("none: 2 Line(s) to be imported from File", Server.Messages.Last());
        }

        [Fact]
        public void SavesAnImportedFileAsATransactionBatchWithALineForEachValidLine()
        {
            Server.SignIn("FeesImportProcess", "FeesTransactionBatchDetail");
            LoadCaches();
            DatabaseServer.Answer(ValidTransactions)
                .Table("payer_id:Int32,payer_ref,student_id:Int32,pupil_ref,amount:Double,external_id", new object[] { 41, "P001", 51, "S001", 120.5, "" }, new object[] { 42, "P002", 52, "S002", 80.0, "" });
            // The save procedure answers three result sets: the new batch id 900 first, then two
            // empty id tables.
            DatabaseServer.Answer(SaveBatch).Table("payer_transaction_batch_id:Int32", new object[] { 900 }).Table("id:Int32").Table("id:Int32");
            var import = new FeesImportProcess();
            import.ImportTextFileName = WriteFile("batch.txt", "PayerReference\tPupilReference\tAmount", "P001\tS001\t120.50", "P002\tS002\t80");
            Assert.True(import.ReadTextFile(true));

            var batch = new FeesTransactionBatchDetail();
            batch.AddNew();
            batch.TransactionBatch.DescriptionAttribute.Value = "Unique Batch Name";
            // A current batch line with the CASH transaction type is set before lines are
            // generated from the imported rows.
            batch.TransactionBatch.SetBatchLine(batch.GetNewBatchLine());
            batch.TransactionBatch.BatchLine.TransactionTypeAttribute.Value = SYMETRO.Entities.FeesCache.GetTransactionTypeSummarys().ItemByCode("CASH");
            batch.GenerateBatchLinesforImportedData(import.GetValidTransactionData());

            Assert.True(batch.Save());
            Call save = DatabaseServer.CallsTo(SaveBatch).Single();
            Assert.Contains("Unique Batch Name", save["@transactionBatch_xml"]);
            var lines = new System.Xml.XmlDocument();
            lines.LoadXml(save["@transactionBatchLines_xml"]);
            Assert.Equal(2, lines.SelectNodes("data/row").Count);
            // SkipWhile drops everything recorded before the transaction opens. The save must then
            // be the only call between BEGIN and COMMIT, with nothing after it.
            Assert.Equal(new[] { "BEGIN TRANSACTION", SaveBatch, "COMMIT TRANSACTION" },
                DatabaseServer.Calls.SkipWhile(c => c.Procedure != "BEGIN TRANSACTION").Select(c => c.Procedure));
        }

        [Fact]
        public void ImportedCashForAnotherPayerOfTheSamePupilGetsItsOwnPaymentNumber()
        {
            Server.SignIn("FeesImportProcess", "FeesTransactionBatchDetail");
            LoadCaches();
            DatabaseServer.Answer(ValidTransactions)
                .Table("payer_id:Int32,payer_ref,student_id:Int32,pupil_ref,amount:Double,external_id", new object[] { 41, "P001", 51, "S001", 120.5, "" }, new object[] { 42, "P002", 51, "S001", 80.0, "" });
            var import = new FeesImportProcess();
            import.ImportTextFileName = WriteFile("shared.txt", "PayerReference\tPupilReference\tAmount", "P001\tS001\t120.50", "P002\tS001\t80");
            Assert.True(import.ReadTextFile(true));

            var batch = new FeesTransactionBatchDetail();
            batch.AddNew();
            batch.TransactionBatch.SetBatchLine(batch.GetNewBatchLine());
            batch.TransactionBatch.BatchLine.TransactionTypeAttribute.Value = SYMETRO.Entities.FeesCache.GetTransactionTypeSummarys().ItemByCode("CASH");
            batch.GenerateBatchLinesforImportedData(import.GetValidTransactionData());

            // Each generated line gets its own PaymentId in order, 1 then 2, even though they
            // share a pupil.
            Assert.Equal(new[] { 1, 2 }, batch.TransactionBatch.BatchLines.Value.Cast<FeesTransactionBatchLine>().Select(l => l.PaymentId));
        }

        [Fact]
        public void AFileNotInTheImportFormatIsRefusedWithAMessage()
        {
            Server.SignIn("FeesImportProcess");
            var import = new FeesImportProcess();

            import.ImportTextFileName = WriteFile("balances.csv", "PayerReference\tAmount", "P001\t5");
            // Refused because of the .csv extension, before the contents matter.
            Assert.False(import.ReadTextFile(true));
            import.ImportTextFileName = WriteFile("badheader.txt", "PayerReference\tAmount\tColour", "P001\t5\tred");
            // Refused because the header holds an unknown column.
            Assert.False(import.ReadTextFile(true));
            import.ImportTextFileName = WriteFile("nobalance.txt", "PayerReference\tPupilReference\tAdmissionNumber", "P001\tS001\t0001");
            // Refused because the header has no amount column.
            Assert.False(import.ReadTextFile(true));

            // Only failure messages are compared, in order. The temp folder and separator are
            // removed so the extension message compares by bare file name.
            Assert.Equal(new[] { "failure: balances.csv file's extension is incorrect.", "failure: File not in correct format", "failure: File not in correct format" },
                Server.Messages.Where(m => m.StartsWith("failure")).Select(m => m.Replace(Path.GetDirectoryName(import.ImportTextFileName) + Path.DirectorySeparatorChar, "")));
        }

        [Fact]
        public void FillsTheFeesCacheFromTheServerOnceUntilItIsRepopulated()
        {
            Server.SignIn("FeesParameterDetail");
            LoadCaches();
            // Processes.FeesCache fills the cache. The asserts read it back through
            // Entities.FeesCache.
            SYMETRO.Processes.FeesCache.Populate();

            // Populating calls the cache procedure exactly once.
            Assert.Single(DatabaseServer.CallsTo("symetro.fees_pix_Fees_MaintainCache"));
            Assert.Equal("Created", SYMETRO.Entities.FeesCache.BatchStatuss.ItemByCode("CREATED").Description);
            // "Created" and 10 are not in the tables this file adds, so they come from the shared
            // FeesBillingTests answers.
            Assert.Equal(10, SYMETRO.Entities.FeesCache.ParameterBilling.PrintBatchSize);
            Assert.Equal(new[] { "1", "6" }, SYMETRO.Entities.FeesCache.GetTransactionBatchEnterBys().Cast<FeesBatchEnterBy>().Select(e => e.Code));
        }

        [Fact]
        public void ClearsOldFeesDataWithTheChosenOptionsAndKeepsWhatWasCleared()
        {
            const string Clear = "symetro.Fees_pix_FeesClearanceRoutine_Clear";
            Server.SignIn("FeesClearanceRoutines");
            // The clear procedure answers one summary row, which the routine keeps in ClearData.
            DatabaseServer.Answer(Clear).Table("area,rows_cleared:Int32", new object[] { "Changes log", 12 });
            var clearance = new FeesClearanceRoutines();
            // Only the changes-log option is switched on.
            clearance.Parameters.DatabaseChangesLogAttribute.Value = true;

            clearance.Clear();

            Assert.Equal(12, clearance.ClearData.Tables[0].Rows[0]["rows_cleared"]);
            Call call = DatabaseServer.CallsTo(Clear).Last();
            // Quotes are normalised so the check holds whichever quote character the XML uses. A
            // true option is sent as '1'.
            Assert.Contains("changesLog='1'", call["@ClearanceData"].Replace('"', '\''));
            Assert.Equal("7", call["@user_id"]);
            Assert.Contains("COMMIT TRANSACTION", DatabaseServer.Calls.Select(c => c.Procedure));
            // Single also proves the clear procedure ran once. A nonzero Transaction shows it ran
            // inside one.
            Assert.NotEqual(0, DatabaseServer.CallsTo(Clear).Single().Transaction);
        }

        [Fact]
        public void DeletesAPaymentTypeAndReloadsTheFeesCacheButKeepsOneInUse()
        {
            const string Delete = "symetro.fees_pix_FeesPaymentTypeBrowse_Delete";
            Server.SignIn("FeesPaymentTypeBrowse");
            LoadCaches();
            DatabaseServer.Answer(Delete).When("@payment_type_id", "3").Error(547, "The DELETE statement conflicted with the REFERENCE constraint");
            DatabaseServer.Answer(Delete).When("@payment_type_id", "4");
            var browse = new FeesPaymentTypeBrowse();

            Assert.False(browse.Delete(3));
            // For payment types the process swaps the SQL text for its own in-use message.
            Assert.Equal("ERROR: Payment Type can not be deleted, it is in use.", Server.Messages.Last());
            Assert.True(browse.Delete(4));
            // Every cache reload recorded during the test is counted, so adding or dropping a
            // reload on either delete path changes this number.
            Assert.Equal(2, DatabaseServer.CallsTo("symetro.fees_pix_Fees_MaintainCache").Length);
        }

        [Fact]
        public void DeletesAContactStatusButKeepsOneInUse()
        {
            const string Delete = "symetro.fees_pix_FeesContactStatusBrowse_Delete";
            Server.SignIn("FeesContactStatusBrowse");
            LoadCaches();
            DatabaseServer.Answer(Delete).When("@contact_status_id", "3").Error(547, "The DELETE statement conflicted with the REFERENCE constraint");
            DatabaseServer.Answer(Delete).When("@contact_status_id", "4");
            var browse = new FeesContactStatusBrowse();

            Assert.False(browse.Delete(3));
            // Contact statuses report the raw SQL error after an "Error:" prefix, unlike the
            // payment type browse.
            Assert.StartsWith("Error: The DELETE statement conflicted with the REFERENCE constraint", Server.Messages.Last());
            Assert.True(browse.Delete(4));
            Assert.Equal("4", DatabaseServer.CallsTo(Delete).Last()["@contact_status_id"]);
            Assert.Contains("COMMIT TRANSACTION", DatabaseServer.Calls.Select(c => c.Procedure));
        }

        [Fact]
        public void DeletesTheLastInterestRateButKeepsOneInUseWithAMessage()
        {
            const string Delete = "symetro.Fees_pix_FeesInterestRatesBrowser_Delete";
            Server.SignIn("FeesInterestRateBrowse");
            LoadCaches();
            // Populate loads one rate, id 4.
            DatabaseServer.Answer("symetro.Fees_pix_FeesInterestRatesBrowser_Populate").Table("interest_rate_id:Int32,interest_rate:Double,start_date:DateTime", new object[] { 4, 2.5, new System.DateTime(2024, 9, 1) });
            DatabaseServer.Answer(Delete).When("@rateid", "3").Error(547, "The DELETE statement conflicted with the REFERENCE constraint");
            // Deleting id 4 answers an empty rate table. The browse's list ends empty after it.
            DatabaseServer.Answer(Delete).When("@rateid", "4").Table("interest_rate_id:Int32,interest_rate:Double,start_date:DateTime");
            var browse = new FeesInterestRateBrowse();
            browse.Populate();

            Assert.False(browse.DeleteEntity(3));
            // The interest rate browse reports the raw SQL error with a "failure:" prefix.
            Assert.StartsWith("failure: The DELETE statement conflicted with the REFERENCE constraint", Server.Messages.Last());
            Assert.True(browse.DeleteEntity(4));
            Assert.Equal(0, browse.InterestRates.Value.Count);
            Assert.Equal(2, DatabaseServer.CallsTo("symetro.fees_pix_Fees_MaintainCache").Length);
        }
    }

    /// <summary>Fee e-mails, through a real SMTP server on loopback.</summary>
    public class FeesEmailTests : IClassFixture<SmtpServer>
    {
        /// <summary>
        /// xUnit creates one SmtpServer per test class and hands the same instance to each test in
        /// it.
        /// </summary>
        readonly SmtpServer smtp;
        public FeesEmailTests(SmtpServer smtp) { this.smtp = smtp; }

        [Fact]
        public void EmailsAPayerTheirReceiptWithTheReceiptSubjectOfTheFeesSettings()
        {
            Server.SignIn("FeesTransactionBatchDetail");
            FeesTests.LoadCaches();
            string receipt = Path.Combine(Path.GetTempPath(), "FeesReceipt77.pdf");
            // A small text file with a .pdf name serves as the attachment. Only its name is
            // checked in the message.
            File.WriteAllText(receipt, "%PDF-1.4 receipt 77");
            DataTable emails = new DataTable();
            emails.Columns.Add("person_id", typeof(int));
            emails.Columns.Add("email_address");
            emails.Rows.Add(41, "payer41@school.test");
            var mail = new StringBuilder();

            // Person 41 has an address row, so the mail XML is appended to the builder and true
            // comes back. Person 42 has no row, so the call returns false.
            Assert.True(new FeesCustomReportDetailNew().GetXMLStringForSendingMail(mail, emails, 41, receipt, "Fees_23"));
            Assert.False(new FeesCustomReportDetailNew().GetXMLStringForSendingMail(new StringBuilder(), emails, 42, receipt, "Fees_23"));
            ValidationErrors errors = null;
            // A null result means the XML was read and the mail sent without errors.
            Assert.Null(new FeesEmailProcess().ReadFromXMLStringAndSendMail(mail.ToString(), ref errors));

            // The fixture returns every raw message it received. The one sent to payer 41 is
            // picked out.
            string received = smtp.Received().Single(m => m.Contains("payer41@school.test"));
            // The subject comes from email_receipts_subject, not email_subject, and the signature
            // from the same settings row.
            Assert.Contains("Subject: Your receipt", received);
            Assert.Contains("Thank you", received);
            Assert.Contains("FeesReceipt77.pdf", received);
        }
    }
}
