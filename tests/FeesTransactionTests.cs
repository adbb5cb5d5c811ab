/*
 * Drives fees allocation and reporting classes against DatabaseServer. DatabaseServer is primed
 * per procedure with Answer(...).Table(...) result sets and records each Call with its parameters.
 * Each test signs in for one process and loads caches through helpers imported statically from
 * FeesBillingTests (Row, Rows, LoadCaches). It then runs the entity's steps in order (Populate,
 * Valid, Save or Preview) and checks the object state, the parameters sent and, for reports, the
 * CSV text written by ExportToCSV.
 */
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
    /// <summary>The fees processes (014) of payments and their reports, each job from its entry class on the database stand-in.</summary>
    public class FeesTransactionTests
    {
        // ---- 16. Allocating credits; refunds ----

        [Fact]
        public void AllocatesAPaymentToABillOfTheSamePupilAndSavesTheLink()
        {
            const string Save = "symetro.fees_pix_FeesTransactionAllocationDetail_Save";
            // Shared by the Populate and Save answers so both return the same transaction columns,
            // with Amount O/S as the outstanding figure.
            const string Transactions = "Payer Transaction Id:Int32,Base Type Id:Int32,Payer Student Link Id:Int32,Amount:Double,Amount Allocated:Double,Amount O/S:Double";
            Server.SignIn("FeesTransactionAllocationDetail");
            // Base type 1 is DEBIT and 2 is CREDIT; the transactions below use these ids.
            LoadCaches((10, "transaction_base_type_id:Int32,Code,Description,active", new[] { Row(1, "DEBIT", "Debit", "T"), Row(2, "CREDIT", "Credit", "T") }));
            // Populate returns a balance table and three transactions for payer 41, followed by an
            // empty links table. The transactions are debit 801 for pupil link 61, debit 802 for
            // pupil link 62 and credit 811 for pupil link 61.
            DatabaseServer.Answer("symetro.fees_pix_FeesTransactionAllocationDetail_Populate").Table("current_balance:Double", Row(450.0))
                .Table(Transactions, Row(801, 1, 61, 500.0, 0.0, 500.0), Row(802, 1, 62, 150.0, 0.0, 150.0), Row(811, 2, 61, 200.0, 0.0, 200.0))
                .Table("debit_allocation_id:Int32,debit_id:Int32,credit_id:Int32,amount:Double");
            // The Save answer mirrors the allocation: debit 801 has 200 allocated and 300
            // outstanding, credit 811 is fully used, and link 71 joins them.
            DatabaseServer.Answer(Save).Table("current_balance:Double", Row(450.0))
                .Table(Transactions, Row(801, 1, 61, 500.0, 200.0, 300.0), Row(802, 1, 62, 150.0, 0.0, 150.0), Row(811, 2, 61, 200.0, 200.0, 0.0))
                .Table("debit_allocation_id:Int32,debit_id:Int32,credit_id:Int32,amount:Double", Row(71, 801, 811, 200.0));

            var allocation = new FeesTransactionAllocationDetail();
            allocation.Payer.PersonIDAttribute.Value = 41;
            allocation.Populate(41);
            var credit = allocation.CreditTransactions.Value.Cast<FeesTransaction>().Single();
            // Loading debits for credit 811 leaves only 801, because 802 belongs to pupil link 62
            // rather than the credit's 61.
            allocation.LoadDebitTransactions(credit);
            var debit = allocation.DebitTransactions.Value.Cast<FeesTransaction>().Single();
            Assert.Equal(801, debit.PayerTransactionId);
            debit.AmountAllocated = 200.0;
            allocation.SetAllocation(credit, debit);

            // Worked numbers: the credit has 200 − 200 = 0 outstanding and the debit has 500 − 200
            // = 300.
            Assert.Equal(new[] { 0.0, 300.0 }, new[] { credit.AmountOutstanding, debit.AmountOutstanding });
            string message = "";
            Assert.True(allocation.Valid(ref message));
            Assert.True(allocation.Save());
            Call save = DatabaseServer.CallsTo(Save).Single();
            Assert.Equal("41", save["@payer_id"]);
            // The unsaved link goes out with debit_allocation_id −1. After Save, the link list
            // holds id 71 from the Save answer, so the entity reloads its links from that result.
            Assert.Equal(new[] { "-1 801 811 200" }, Rows(save["@allocation_xml"]).Select(r => r.GetAttribute("debit_allocation_id") + " "
                + r.GetAttribute("payer_debit_transaction_id") + " " + r.GetAttribute("payer_credit_transaction_id") + " " + r.GetAttribute("amount")));
            Assert.Equal(71, allocation.TransactionLinks.Cast<FeesDebitCreditTransactionLink>().Single().DebitAllocationId);
        }

        // ---- 22. Debtor, GL-reconciliation, transaction-list and misc charge reports (+CSV) ----

        [Fact]
        public void ReportsAgedDebtsOverTheUsersPeriodsAndExportsThemAsCsv()
        {
            const string Preview = "symetro.Fees_pix_FeesAgedDebtors_Preview";
            Server.SignIn("FeesAgedDebtorsDetail");
            LoadCaches();
            // The three user from-dates set the period boundaries: the first heading runs from the
            // first date to the report date, and the last reads as the period before the third
            // date.
            DatabaseServer.Answer("symetro.fees_pix_FeesAgedDebtors_UserFromDates_Load")
                .Table("from_date_1:DateTime,from_date_2:DateTime,from_date_3:DateTime", Row(new DateTime(2025, 4, 1), new DateTime(2025, 1, 1), new DateTime(2024, 9, 1)))
                .Table("payment_type_id:Int32,code,description", Row(3, "CASH", "Cash"));
            DatabaseServer.Answer(Preview).Table("payer_id:Int32,payer_ref,payer_name,period1_amount:Double,period4_amount:Double,telephoneNo,address,house_number,house_name,apartment,"
                + "street_description,district,town,county,country,postcode,spl_arrangements", Row(41, "P001", "Ann Smith", 120.5, 30.0, "0123", "", "", "", "", "", "", "", "", "", "", ""));

            var report = new FeesAgedDebtorsDetail();
            report.ReportAsOfDateAttribute.Value = new DateTime(2025, 6, 30);
            report.Populate();
            // Sort order and pupil status take the first valid value, which is enough for Valid()
            // to pass.
            report.SortOrderAttribute.Value = report.SortOrderAttribute.ValidValues().Item(0);
            report.PupilStatusAttribute.Value = report.PupilStatusAttribute.ValidValues().Item(0);
            report.PaymentTypesParamter = report.PaymentTypes;
            Assert.True(report.Valid());
            // Preview's table goes through TableToXSVStream before export. The CSV has one heading
            // per output column with a trailing comma, quotes around text, and amounts without
            // trailing zeros, so 30.0 is written as 30.
            DataSet data = report.TableToXSVStream(report.Preview());
            var csv = new MemoryStream();
            using (var writer = new StreamWriter(csv))
            {
                report.ExportToCSV(writer, data);
            }

            Assert.Equal("Payer Ref. ,Payer Name ,01-04-2025 - 30-06-2025 ,Period before 01-09-2024 ,\r\n\"P001\",\"Ann Smith\",120.5,30\r\n",
                System.Text.Encoding.UTF8.GetString(csv.ToArray()).TrimStart('\uFEFF'));
            Call call = DatabaseServer.CallsTo(Preview).Single();
            // Only the first and third from-dates are checked here. @includeTelephone is sent as 0
            // because no telephone option was set.
            Assert.Equal(new[] { "2025-04-01T00:00:00", "2024-09-01T00:00:00", "0" }, new[] { call["@fromDate1"], call["@fromDate3"], call["@includeTelephone"] });
            // The chosen payment types travel as XML rows, one per type; here there is only CASH.
            Assert.Equal("CASH", Rows(call["@paymentTypes_xml"]).Single().GetAttribute("code"));
        }

        [Fact]
        public void RefusesAMiscChargeSheetWhoseHeadingIsOnlySpaces()
        {
            Server.SignIn("FeesMiscChargeSheetDetail");
            LoadCaches();
            var sheet = new FeesMiscChargeSheetDetail();
            sheet.TermAttribute.Value = new FeesBillingTerm();
            sheet.SortOrderAttribute.Value = sheet.SortOrderAttribute.ValidValues().Item(0);
            // A heading of only spaces fails with one error message, while a padded " Trip "
            // passes, so the check ignores surrounding spaces.
            sheet.HeaderAttribute.Value = "   ";

            Assert.False(sheet.Valid());
            Assert.Equal("ERROR: Heading is Required", Server.Messages.Single());
            sheet.HeaderAttribute.Value = " Trip ";
            Assert.True(sheet.Valid());
        }

        // ---- 23. Audit and exception reports (+CSV) ----

        [Fact]
        public void ListsTheChangesOfAScreenUpToTheEndOfTheLastDayAndExportsThemAsCsv()
        {
            const string Populate = "symetro.Fees_pix_FeesChangesLogDetail_Populate";
            Server.SignIn("FeesChangesLogDetail");
            DatabaseServer.Answer(Populate)
                .Table("description,field_name,field_old_value,field_new_value,user_name,log_date:DateTime",
                    Row("Parameters", "email_from", "", "fees@school.test", "TST", new DateTime(2025, 3, 5, 14, 30, 0)))
                .Table("id:Int32");
            var log = new FeesChangesLogDetail();
            // The padded screen name is sent trimmed. The to-date is sent at 23:59 of its day, so
            // changes logged later that day still fall inside the range.
            log.NameAttribute.Value = " Parameters ";
            log.ToDateAttribute.Value = new DateTime(2025, 3, 5);

            log.Populate();
            var csv = new MemoryStream();
            using (var writer = new StreamWriter(csv))
            {
                log.ExportToCSV(writer, log.Data);
            }

            Call call = DatabaseServer.CallsTo(Populate).Single();
            Assert.Equal(new[] { "Parameters", "2025-03-05T23:59:00" }, new[] { call["@screenname"], call["@todate"] });
            // No from-date was set, and no @fromdate parameter is sent at all, rather than being
            // sent as empty.
            Assert.False(call.Parameters.ContainsKey("@fromdate"));
            // The empty old value is written as a quoted single space, and the change date uses
            // the day, full month name, year and time format.
            Assert.Equal("Screen Name ,Field Name ,Old Value ,New Value ,Changed By ,Changed Date ,\r\n"
                + "\"Parameters\",\"email_from\",\" \",\"fees@school.test\",\"TST\",\"05 March 2025 14:30:00\"\r\n",
                System.Text.Encoding.UTF8.GetString(csv.ToArray()).TrimStart('\uFEFF'));
        }
    }
}
