using System;
using System.Data;
using System.IO;
using System.Linq;
using SYMETRO.Entities;
using SYMETRO.Processes;
using SYMETRO.StandIn;
using Xunit;
using static SYMETRO.Tests.FeesBillingTests;

namespace SYMETRO.Tests
{
    /// <summary>The fees processes (014) of direct debits and standing orders, each job from its entry class on the database stand-in.</summary>
    public class FeesDirectDebitTests
    {
        /// <summary>
        /// Builds a payer summary list from a table of person_id, surname and payer_ref, so each
        /// row array must give its values in that column order.
        /// </summary>
        static FeesBillPayerSummarys Payers(params object[][] rows)
        {
            var table = new DataTable();
            table.Columns.Add("person_id", typeof(int));
            table.Columns.Add("surname");
            table.Columns.Add("payer_ref");
            foreach (object[] row in rows) table.Rows.Add(row);
            return new FeesBillPayerSummarys(table);
        }

        /// <summary>
        /// Single throws unless the procedure was called exactly once, so every check made through
        /// this helper also proves there was one call.
        /// </summary>
        static Call Call(string procedure) { return DatabaseServer.CallsTo(procedure).Single(); }

        /// <summary>
        /// Each call gets its own folder under the temp path, named with a fresh GUID, so tests
        /// never share files. Tests that only need an existing folder take the directory of the
        /// returned file.
        /// </summary>
        static string TempFile(string name)
        {
            string folder = Path.Combine(Path.GetTempPath(), "fees-dd-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, name);
            File.WriteAllText(file, "");
            return file;
        }

        // ---- 18. Direct-debit schedules, instalments and the AUDDIS file ----

        [Fact]
        public void WritesTheAuddisFileWithAnInstructionForEachPayerWithGoodBankDetails()
        {
            const string Details = "symetro.Fees_pix_FeesDirectDebitAuddisGenerationDetail_GetDetails";
            Server.SignIn("FeesDirectDebitAuddisGenerationDetail");
            // Loads two AUDDIS codes, NEW with id 1 and CANCEL with id 2; the id of NEW is checked
            // later in the call parameters.
            LoadCaches((47, "auddis_code_id:Int32,Code,Description,active", new[] { Row(1, "NEW", "New instruction", "T"), Row(2, "CANCEL", "Cancel", "T") }));
            // Three answer tables: payer bank details, the file number and BACS number, and the
            // school account. The second payer has a short sort code and account number, so only
            // the first payer gets an instruction line.
            DatabaseServer.Answer(Details)
                .Table("sort_code,account_number,account_name,payer_ref", Row("200000", "12345678", "A Smith", "P001"), Row("20-00", "1234", "B Jones", "P002"))
                .Table("file_number:Int32,bacs_no", Row(7, "123456"))
                .Table("sort_code,account_no,account_name", Row("400000", "87654321", "Hill School"));
            var auddis = new FeesDirectDebitAuddisGenerationDetail();
            auddis.Payers.Append((FeesBillPayerSummary)Payers(Row(41, "Smith", "P001")).Value[0]);
            auddis.CreationDateAttribute.Value = new DateTime(2025, 2, 5);
            auddis.FileNameAttribute.Value = TempFile("auddis.txt");
            // No AUDDIS code has been chosen yet, so generation fails and records one error.
            Assert.False(auddis.GenerateAUDDISFile());
            Assert.Equal(1, auddis.Errors.Count);
            auddis.AuddisCodeAttribute.Value = auddis.AuddisCodeAttribute.ValidValues().ItemByCode("NEW");

            Assert.True(auddis.GenerateAUDDISFile());

            string[] lines = File.ReadAllLines(auddis.FileName);
            // The volume line carries the file number 7 padded to six digits and the BACS number
            // between runs of spaces.
            Assert.Equal("VOL1000007" + new string(' ', 31) + "123456" + new string(' ', 32) + "1", lines[0]);
            Assert.StartsWith("HDR1A123456S  1123456000007", lines[1]);
            // 5 February 2025 is day 36 of the year, giving 25036; the second date is 30 days on,
            // giving 25066.
            Assert.Contains(" 25036 25066", lines[1]);
            // The user header line carries the day after creation, 25037.
            Assert.StartsWith("UHL1 25037999999", lines[3]);
            // Instruction line: payer sort code and account, "0", transaction code "0N", school
            // sort code and account, four spaces, and an eleven-digit zero amount. Then the school
            // name, payer ref and payer name, each upper-cased and padded to 18 characters.
            Assert.Equal("200000123456780" + "0N" + "400000" + "87654321" + "    " + "00000000000" + "HILL SCHOOL       " + "P001              " + "A SMITH           ", lines[4]);
            Assert.StartsWith("EOF1", lines[5]);
            // The trailer holds forty zeros, since no money moves, then eight spaces and a count
            // of one instruction.
            Assert.Equal("UTL1" + new string('0', 40) + new string(' ', 8) + "00000001", lines.Last());
            Assert.Equal(8, lines.Length);
            Call call = DatabaseServer.CallsTo(Details).Single();
            // The chosen code is sent as id 1, and the payer is sent as XML by person_id.
            Assert.Equal(new[] { "1", "41" }, new[] { call["@auddisCodeId"], Rows(call["@payer_XML"]).Single().GetAttribute("person_id") });
            // A successful run empties the payer list, which is why the payer is appended again
            // below.
            Assert.Empty(auddis.Payers.Value);

            auddis.Payers.Append((FeesBillPayerSummary)Payers(Row(41, "Smith", "P001")).Value[0]);
            // On 31 December, day 365, the date 30 days on crosses into 2026 day 30, and the
            // header date rolls to 2026 day 1.
            auddis.CreationDateAttribute.Value = new DateTime(2025, 12, 31);
            Assert.True(auddis.GenerateAUDDISFile());
            lines = File.ReadAllLines(auddis.FileName);
            Assert.Contains(" 25365 26030", lines[1]);
            Assert.StartsWith("UHL1 26001", lines[3]);
        }

        [Fact]
        public void UndoingADirectDebitCalculationBacsRunOrScheduleEditPutsBackTheEditedValues()
        {
            Server.SignIn("FeesDirectDebitCalculationDetail", "FeesDirectDebitBACSDetail", "FeesDirectDebitPaymentScheduleDetail");
            LoadCaches();
            var calculation = new FeesDirectDebitCalculationDetail();
            calculation.Amount = 50;
            calculation.ProcessingDate = new DateTime(2025, 2, 10);
            // ClearChangeFlags sets the baseline; UndoChanges goes back to the values held at that
            // point, not to defaults.
            calculation.ClearChangeFlags();
            calculation.Amount = 75;
            calculation.ProcessingDate = new DateTime(2025, 3, 10);

            calculation.UndoChanges();

            Assert.Equal(50, calculation.Amount);
            Assert.Equal(new DateTime(2025, 2, 10), calculation.ProcessingDate);
            Assert.False(calculation.Changed());

            var bacs = new FeesDirectDebitBACSDetail();
            bacs.BatchDescription = "February collection";
            bacs.ClearChangeFlags();
            bacs.BatchDescription = "March collection";
            bacs.UndoChanges();
            Assert.Equal("February collection", bacs.BatchDescription);

            // Both answer tables are empty, so Populate leaves the instalment count at 0, and that
            // becomes the value an undo restores.
            DatabaseServer.Answer("symetro.Fees_pix_FeesDirectDebitPaymentScheduleDetail_Populate").Table("payment_schedule_id:Int32").Table("payment_type_id:Int32");
            var schedules = new FeesDirectDebitPaymentScheduleDetail();
            schedules.Populate(false);
            schedules.NoOfInstallmentAttribute.Value = 10;
            schedules.UndoChanges();
            Assert.Equal(0, schedules.NoOfInstallmentAttribute.Value);
        }

        // ---- 19. The BACS direct-debit collection file ----

        [Fact]
        public void WritesTheBacsCollectionFileForTheSchedulesAndKeepsBadBankDetailsAsExceptions()
        {
            Server.SignIn("FeesDirectDebitBACSDetail");
            // Loads one direct-debit setting and one AUDDIS file type.
            LoadCaches((44, "direct_debit_setting_id:Int32,bacs_file_type_id:Int32", new[] { Row(1, 1) }),
                (48, "auddis_file_type_id:Int32,Code,Description,active", new[] { Row(1, "STANDARD", "Standard", "T") }));
            // The folder comes back as bacs_directory in the answer, and the file is written
            // there, named from file number 7.
            string folder = Path.GetDirectoryName(TempFile("unused"));
            DatabaseServer.Answer("symetro.Fees_pix_FeesDirectDebitBACSDetail_Populate")
                .Table("payment_type_id:Int32,code,description,processing_date:DateTime", Row(4, "DD", "Direct debit", new DateTime(2025, 2, 10)));
            // The third collection row has a four-digit account number, so it is kept out of the
            // file and saved later as an exception.
            DatabaseServer.Answer("symetro.Fees_pix_FeesDirectDebitBACSDetail_GenerateBACSFile")
                .Table("id:Int32")
                .Table("sort_code,account_number,account_name,payer_ref,payment_indicator,amount:Double",
                    Row("200000", "12345678", "A Smith", "P001", "FIRST", 12.5), Row("300000", "23456789", "C Brown", "P003", "", 100.0), Row("300000", "2345", "D Short", "P004", "", 5.0))
                .Table("file_number:Int32,bacs_directory,bacs_no", Row(7, folder, "123456"))
                .Table("sort_code,account_no,account_name", Row("400000", "87654321", "Hill School"));
            var bacs = new FeesDirectDebitBACSDetail();
            var schedule = new FeesDirectDebitPaymentSchedule();
            schedule.PaymentScheduleIDAttribute.Value = 5;
            bacs.PaymentSchedules.Value.Add(schedule);
            bacs.Populate();
            bacs.CreationDateAttribute.Value = new DateTime(2025, 2, 5);
            // The file type is taken from the attribute's own valid values by code.
            bacs.BACSFileTypeAttribute.Value = bacs.BACSFileTypeAttribute.ValidValues().ItemByCode("NEW");
            bacs.ReferenceNumber = "FEB25";
            bacs.BatchDescription = "February collection";

            Assert.True(bacs.GenerateBACsFile());

            string[] lines = File.ReadAllLines(Path.Combine(folder, "bacs.007"));
            Assert.Equal("VOL1000007", lines[0].Substring(0, 10));
            // Creation on day 36 and the processing date of 10 February, day 41, give 25036 and
            // 25041.
            Assert.Contains(" 25036 25041", lines[1]);
            // A FIRST indicator gives transaction code 01 and a blank one gives 18. Amounts are
            // written in pence over eleven digits: 12.5 becomes 1250 and 100 becomes 10000. The
            // contra line, code 99, credits the school account with 11250, the sum of the two
            // written debits, and names the run "BACSRUN 007".
            Assert.Equal(new[]
            {
                "200000123456780" + "01" + "40000087654321" + "    " + "00000001250" + "HILL SCHOOL       " + "P001              " + "A SMITH           ",
                "300000234567890" + "18" + "40000087654321" + "    " + "00000010000" + "HILL SCHOOL       " + "P003              " + "C BROWN           ",
                "400000876543210" + "99" + "40000087654321" + "    " + "00000011250" + "BACSRUN 007       CONTRA" + new string(' ', 12) + "HILL SCHOOL       ",
            }, lines.Skip(4).Take(3));
            // Both trailer totals are 11250 pence, so the 5.0 exception is left out of the money
            // totals.
            Assert.Equal("UTL1" + "0000000011250" + "0000000011250" + "0000003" + "0000001" + new string(' ', 36), lines[9]);
            // The chosen schedule is sent by its id, 5.
            Assert.Equal("5", Rows(Call("symetro.Fees_pix_FeesDirectDebitBACSDetail_GenerateBACSFile")["@paymentSchedule_XML"]).Single().GetAttribute("paymentScheduleId"));
            DatabaseServer.Answer("symetro.Fees_pix_FeesDirectDebitBACSDetail_Save");
            Assert.True(bacs.save());
            // Saving sends the rejected row as the only exception, with amount 5.
            Assert.Equal(new[] { "5" }, Rows(Call("symetro.Fees_pix_FeesDirectDebitBACSDetail_Save")["@exceptionSchedule_XML"]).Select(r => r.GetAttribute("amount")));
        }

        // ---- 20. Direct-debit mandates, standing-order authority forms, instalment request letters ----

        [Fact]
        public void GathersTheMandatesAndAuthorityFormsOfTheChosenPayers()
        {
            Server.SignIn("FeesDirectDebitMandateDetail", "FeesPrintAuthorityFormsDetail");
            LoadCaches();
            DatabaseServer.Answer("symetro.Fees_pix_FeesDirectDebitMandateDetail_Preview").Table("payer_ref,account_name", Row("P001", "A Smith"));
            DatabaseServer.Answer("symetro.Fees_pix_FeesPrintAuthorityFormDetail_Preview").Table("payer_ref,amount:Double", Row("P002", 80.0));

            var mandates = new FeesDirectDebitMandateDetail();
            mandates.PayerSummarys = Payers(Row(41, "Smith", "P001"));
            // The mandate preview keeps its result in Data, while the authority-form preview
            // returns its data set.
            mandates.Preview();
            var forms = new FeesPrintAuthorityFormsDetail();
            forms.PayerSummarys = Payers(Row(42, "Jones", "P002"), Row(43, "Brown", "P003"));

            Assert.Equal("P002", forms.Preview().Tables[0].Rows[0]["payer_ref"]);
            Assert.Equal("P001", mandates.Data.Tables[0].Rows[0]["payer_ref"]);
            // After its preview, the mandate detail has emptied its payer list.
            Assert.Empty(mandates.PayerSummarys.Value);
            Assert.Equal(new[] { "41" }, Rows(Call("symetro.Fees_pix_FeesDirectDebitMandateDetail_Preview")["@payer_xml"]).Select(r => r.GetAttribute("person_id")));
            // Both chosen payers go into the authority-form call, in the order they were chosen.
            Assert.Equal(new[] { "P002", "P003" }, Rows(Call("symetro.Fees_pix_FeesPrintAuthorityFormDetail_Preview")["@payer_xml"]).Select(r => r.GetAttribute("payer_ref")));
        }

        // ---- 21. Standing orders ----

        [Fact]
        public void SavesAStandingOrderBatchOfTheChosenPayersWithTheStandingOrderTransactionType()
        {
            const string Save = "symetro.fees_pix_FeesStandingOrderBatchDetail_Save";
            Server.SignIn("FeesStandingOrderBatchDetail", "FeesParameterSOEdit");
            // The standing-order transaction type (id 33) carries default reference SO and default
            // GL account 9; the batch header is expected to take these.
            LoadCaches((3, "gl_account_id:Int32,Code,Description,active", new[] { Row(9, "1200", "Bank", "T") }),
                (23, "batch_entry_type_id:Int32,code,description", new[] { Row(1, "1", "Full entry") }),
                (29, "transaction_type_id:Int32,code,description,default_reference,default_gl_account_id:Int32,transaction_base_type_id:Int32,active", new[] { Row(33, "FEESOTT", "Standing order", "SO", 9, 2, "T") }));
            // The first answer table returns batch id 400, which is read back into the batch after
            // saving.
            DatabaseServer.Answer(Save).Table("batch_id:Int32,batch_no:Int32,gl_account_id:Int32", Row(400, 21, 9)).Table("person_id:Int32").Table("error");

            var batch = new FeesStandingOrderBatchDetail();
            batch.AddNew();
            batch.StandingOrderBatch.DescriptionAttribute.Value = "March standing orders";
            FeesBillPayerSummarys chosen = Payers(Row(41, "Smith", "P001"), Row(42, "Jones", "P002"));
            batch.AddPayers(chosen);
            // Removing the first payer leaves one entry, so total_entries is 1 and only person 42
            // is sent.
            batch.RemovePayer((FeesBillPayerSummary)chosen.Value[0]);
            Assert.True(batch.Save());

            Call save = Call(Save);
            var header = Rows(save["@standing_order_batch_xml"]).Single();
            Assert.Equal(new[] { "March standing orders", "33", "SO", "9", "1", "1" }, new[] { header.GetAttribute("description"), header.GetAttribute("transaction_type_id"),
                header.GetAttribute("reference"), header.GetAttribute("gl_account_id"), header.GetAttribute("total_entries"), header.GetAttribute("batch_status_id") });
            Assert.Equal(new[] { "42" }, Rows(save["@payers_xml"]).Select(r => r.GetAttribute("person_id")));
            Assert.Equal(400, batch.StandingOrderBatch.BatchId);
        }

        [Fact]
        public void LoadsTheSchoolBankAccountIntoTheFeesCacheWhenItsStoredSortCodeIsShort()
        {
            Server.SignIn("FeesDirectDebitBACSDetail");

            // The stored sort code has only five characters, "40000".
            LoadCaches((61, "school_bank_account_id:Int32,bank_name,sort_code,account_No,account_name", new[] { Row(1, "Hill Bank", "40000", "87654321", "Hill School") }));

            // The sort code is split into pairs, so the short code gives "40", "00" and a last
            // part "0 " padded with a space.
            Assert.Equal(new[] { "40", "00", "0 " }, new[] { SYMETRO.Entities.FeesCache.ParameterBank.SortCode1, SYMETRO.Entities.FeesCache.ParameterBank.SortCode2, SYMETRO.Entities.FeesCache.ParameterBank.SortCode3 });
            Assert.Equal("87654321", SYMETRO.Entities.FeesCache.ParameterBank.AccountNo);
        }

        [Fact]
        public void DirectDebitSettingsWithABacsFolderThatDoesNotExistAreNotValid()
        {
            Server.SignIn("FeesParameterDetail");
            LoadCaches();
            var settings = new FeesParameterDirectDebit();
            // The folder of a fresh temp file exists, so the settings are valid.
            settings.BacsDirectory = Path.GetDirectoryName(TempFile("unused"));
            Assert.True(settings.Valid(new ValidationErrors()));

            // A subfolder that was never created makes the settings invalid, with exactly one
            // error.
            settings.BacsDirectory = Path.Combine(settings.BacsDirectory, "missing");
            var errors = new ValidationErrors();

            Assert.False(settings.Valid(errors));
            Assert.Equal(1, errors.Count);
        }
    }
}
