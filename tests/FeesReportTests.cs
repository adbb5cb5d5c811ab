/*
 * Report tests for the fees reports. Each fact builds the rows a report prints, either as a
 * DataSet or by registering a canned answer under a procedure name with DatabaseServer.Answer and
 * calling the process that reads it. It then constructs the report, runs it and asserts on the
 * sections in report.Document. Every fact calls SignIn first, so the fees and billing caches the
 * reports read are loaded. Printed collects the printed sections of one name in print order,
 * indexing a section by control name gives what that control printed, and Shown reads a control's
 * visibility. Several facts plant a DBNull or empty value to check that Run lets the cast or
 * format error escape.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using SYMETRO.Entities;
using SYMETRO.Processes;
using SYMETRO.StandIn;
using SYMETRO.UserInterfaces.Reports;
using Xunit;
using static SYMETRO.Tests.FeesEntityTests;

namespace SYMETRO.Tests
{
    /// <summary>
    /// The fees reports of part 017, run on the report-engine stand-in: each report is fed the
    /// data its process returns (from the database stand-in) or its constructor takes, and the
    /// test reads what it printed.
    /// </summary>
    public class FeesReportTests
    {
        /// <summary>
        /// Puts the tables into one DataSet in argument order, so the first table becomes
        /// Tables[0]. AddRange throws for a table already in another set, which never applies to
        /// the fresh tables from Table.
        /// </summary>
        static DataSet Set(params DataTable[] tables)
        {
            DataSet set = new DataSet();
            set.Tables.AddRange(tables);
            return set;
        }

        /// <summary>
        /// Signs in and loads the caches the fees processes read (FeesBillingTests.LoadCaches), the
        /// fees cache with plain-paper bills (the billing row names its stationery by code),
        /// separate sub-totals and the VAT setting and bill lines a page given.
        /// </summary>
        static void SignIn(bool vat = false, int billLines = 10, bool giro = false)
        {
            Server.SignIn("FeesDetailsView");
            // Each tuple gives a cache table position, its column spec and its rows. Positions 17
            // to 21 hold the fees setting, bill stationery, additional bill, sub-total kind and
            // billing setting. The billing row refers to its stationery by code, GIRO or PLAIN to
            // match the stationery row, and turns incremental giro numbering on only for giro. It
            // also supplies the sub-total wordings the bill reports print, and billLines becomes
            // bill_lines_number.
            FeesBillingTests.LoadCaches(
                (17, "fees_setting_id:Int32,vat_applied", new[] { new object[] { 1, vat ? "T" : "F" } }),
                (18, "bill_stationery_id:Int32,code,description,active", new[] { giro ? new object[] { 1, "GIRO", "Giro", "T" } : new object[] { 1, "PLAIN", "Plain paper", "T" } }),
                (19, "additional_bill_id:Int32,code,description,active", new[] { new object[] { 1, "NOTHING", "Nothing", "T" } }),
                (20, "bill_sub_total_id:Int32,code,description,active", new[] { new object[] { 1, "SEP", "Separate", "T" } }),
                (21, "billing_setting_id:Int32,bill_stationery_id,additional_bill_id:Int32,bill_sub_total_id:Int32,print_charge_date,incremental_giro_no,text_fees_total,text_extras_total,text_credit_total,bill_lines_number:Int32",
                    new[] { new object[] { 1, giro ? "GIRO" : "PLAIN", 1, 1, "F", giro ? "T" : "F", "Fees total", "Extras total", "Credits total", billLines } }));
        }

        /// <summary>
        /// Gathers every printed section with the given name across all pages, in print order; an
        /// empty list means that section never printed.
        /// </summary>
        static List<PrintedSection> Printed(ActiveReport report, string section)
        {
            return report.Document.Sections.Where(printed => printed.Name == section).ToList();
        }

        /// <summary>
        /// Single throws unless exactly one control of that name is in the section, so a renamed
        /// control fails the fact instead of passing it.
        /// </summary>
        static bool Shown(PrintedSection section, string control)
        {
            return section.Controls.Single(printed => printed.Name == control).Visible;
        }

        /// <summary>
        /// Columns shared by the bill facts: bill_date is a DateTime and amount a Double, and every
        /// other column is a string, payer_student_link_id included.
        /// </summary>
        const string BillColumns = "payer_student_link_id,student_name,payer_name,payer_address,term,bill_number,bill_date:DateTime,pupil_ref,payer_ref,"
            + "direct_debit_instructions,payment_type,bill_notes,charge_code_type,charge_description,amount:Double";

        [Fact]
        public void PrintsEachBillOnItsOwnPageWithItsLinesSubTotalsAndTotalDue()
        {
            SignIn();
            DateTime billed = new DateTime(2024, 9, 1);
            // Two bills: link 11 has a fee and an extra line, and link 12 a single fee line.
            DataSet bills = Set(Table(BillColumns,
                new object[] { "11", "Ann Smith", "Mr Smith", "1 High St", "Autumn", "B1", billed, "P1", "PAY1", "", "Cash", "Thank you", "FEE", "Tuition", 1000.0 },
                new object[] { "11", "Ann Smith", "Mr Smith", "1 High St", "Autumn", "B1", billed, "P1", "PAY1", "", "Cash", "Thank you", "EXTRA", "Lunches", 50.0 },
                new object[] { "12", "Bob Jones", "Mrs Jones", "2 Low Rd", "Autumn", "B2", billed, "P2", "PAY2", "", "Cash", "Thank you", "FEE", "Tuition", 800.0 }));

            var report = new ActiveReportPrintBills(bills);
            report.Run();

            // Each bill is expected on its own page, with the pupil's name in that page's header.
            Assert.Equal(2, report.Document.Pages.Count);
            Assert.Equal(new[] { "Ann Smith", "Bob Jones" }, report.Document.Pages.Select(page => page.Sections.First(s => s.Name == "PageHeader")["textBoxName"]));
            // The charge description prints through textBoxPupilRef, one Detail per row.
            Assert.Equal(new[] { "Tuition", "Lunches", "Tuition" }, Printed(report, "Detail").Select(line => line["textBoxPupilRef"]));
            // GroupFooter2 closes each charge code type within a bill and prints the billing row's
            // wording for that type.
            Assert.Equal(new[] { "Fees total", "Extras total", "Fees total" }, Printed(report, "GroupFooter2").Select(sub => sub["txtTotalWord"]));
            // Total due per bill: 1000 + 50 = 1050.00 and 800.00, with two decimals.
            Assert.Equal(new[] { "1050.00", "800.00" }, Printed(report, "GroupFooter1").Select(bill => bill["textBoxTotalDue"]));
            // The first bill's footer is expected to show 50, the amount of its extras line, in
            // chargedate6.
            Assert.Equal("50", Printed(report, "GroupFooter1")[0]["chargedate6"]);
        }

        [Fact]
        public void PrintsAndReprintsEachBillWithItsOwnNotes()
        {
            SignIn();
            DateTime billed = new DateTime(2024, 9, 1);
            // unique_id is added for the previous-bills report, and both reports are given the
            // same set.
            DataSet bills = Set(Table(BillColumns + ",unique_id",
                new object[] { "11", "Ann Smith", "Mr Smith", "1 High St", "Autumn", "B1", billed, "P1", "PAY1", "", "Cash", "Thank you", "FEE", "Tuition", 1000.0, "7" },
                new object[] { "12", "Bob Jones", "Mrs Jones", "2 Low Rd", "Autumn", "B2", billed, "P2", "PAY2", "", "Cash", "Please pay by 1 October", "FEE", "Tuition", 800.0, "8" }));

            // The same DataSet feeds each report class in turn, and each must print every bill's
            // own notes in its bill footer, through the control named vatamount1.
            foreach (ActiveReport report in new ActiveReport[] { new ActiveReportPrintBills(bills), new ActiveReportPreviousBills(bills) })
            {
                report.Run();
                Assert.Equal(new[] { "Thank you", "Please pay by 1 October" }, Printed(report, "GroupFooter1").Select(bill => bill["vatamount1"]));
            }
        }

        [Fact]
        public void RaisesTheErrorOfABillRowItCannotReadInsteadOfDroppingTheBillsAfterIt()
        {
            SignIn();
            // The second bill's date is DBNull. Run is expected to fail on it with
            // InvalidCastException rather than print only the first bill.
            DataSet bills = Set(Table(BillColumns,
                new object[] { "11", "Ann Smith", "Mr Smith", "1 High St", "Autumn", "B1", new DateTime(2024, 9, 1), "P1", "PAY1", "", "Cash", "", "FEE", "Tuition", 1000.0 },
                new object[] { "12", "Bob Jones", "Mrs Jones", "2 Low Rd", "Autumn", "B2", DBNull.Value, "P2", "PAY2", "", "Cash", "", "FEE", "Tuition", 800.0 }));

            var report = new ActiveReportPrintBills(bills);

            Assert.Throws<InvalidCastException>(() => report.Run());
        }

        [Fact]
        public void ReprintsACopyBillOverAsManyPagesAsItsLinesNeed()
        {
            // bill_lines_number is 2 for this fact.
            SignIn(billLines: 2);
            DateTime billed = new DateTime(2024, 9, 1);
            // One copy bill (unique_id 7) with two lines, addressed in its group header to
            // copy_payer_name.
            DataSet copies = Set(Table("unique_id,student_name,payer_name,copy_payer_name,payer_address,term,bill_number,bill_date:DateTime,pupil_ref,payer_ref,charge_code_type,charge_description,bill_notes,amount:Double",
                new object[] { "7", "Ann Smith", "Mr Smith", "Mrs Smith", "3 Side St", "Autumn", "B1", billed, "P1", "PAY1", "FEE", "Tuition", "", 1000.0 },
                new object[] { "7", "Ann Smith", "Mr Smith", "Mrs Smith", "3 Side St", "Autumn", "B1", billed, "P1", "PAY1", "FEE", "Music", "", 120.5 }));

            var report = new ActiveReportCopyBills(copies);
            report.Run();

            Assert.Equal("Mrs Smith", Printed(report, "GroupHeader1").Single()["copypayer1"]);
            // Expected layout: one Detail on the first page, then the second Detail and the bill
            // footer on the next.
            Assert.Equal(new[] { "Detail", "Detail GroupFooter1" }, report.Document.Pages.Select(page => string.Join(" ", page.Sections.Select(s => s.Name).Where(n => n == "Detail" || n == "GroupFooter1"))));
            // The total due on the last page covers the lines of both pages: 1000 + 120.5 =
            // 1120.50.
            Assert.Equal("1120.50", report.Document.Pages.Last().Sections.Single(s => s.Name == "GroupFooter1")["textBoxTotalDue"]);
        }

        [Fact]
        public void RaisesTheErrorOfAPreviousBillRowItCannotReadInsteadOfDroppingTheBillsAfterIt()
        {
            SignIn();
            // Three bills with the null date in the middle one. The exception is expected even
            // though a readable bill follows it.
            DataSet bills = Set(Table("payer_student_link_id,unique_id,student_name,payer_name,payer_address,term,bill_number,bill_date:DateTime,pupil_ref,payer_ref,charge_code_type,charge_description,bill_notes,amount:Double",
                new object[] { "11", "7", "Ann Smith", "Mr Smith", "1 High St", "Autumn", "B1", new DateTime(2024, 9, 1), "P1", "PAY1", "FEE", "Tuition", "", 1000.0 },
                new object[] { "12", "8", "Bob Jones", "Mrs Jones", "2 Low Rd", "Autumn", "B2", DBNull.Value, "P2", "PAY2", "FEE", "Tuition", "", 800.0 },
                new object[] { "13", "9", "Cat Brown", "Ms Brown", "3 Mid Rd", "Autumn", "B3", new DateTime(2024, 9, 1), "P3", "PAY3", "FEE", "Tuition", "", 900.0 }));

            var report = new ActiveReportPreviousBills(bills);

            Assert.Throws<InvalidCastException>(() => report.Run());
        }

        [Fact]
        public void ReprintsEachPreviousBillWithItsOwnGiroNumber()
        {
            // giro: true selects GIRO stationery and incremental giro numbering in the billing
            // row.
            SignIn(giro: true);
            DateTime billed = new DateTime(2024, 9, 1);
            // giro_number is the same for both lines of B1, so one header per bill is expected.
            DataSet bills = Set(Table("payer_student_link_id,unique_id,student_name,payer_name,payer_address,term,bill_number,bill_date:DateTime,pupil_ref,payer_ref,charge_code_type,charge_description,bill_notes,amount:Double,giro_number",
                new object[] { "11", "7", "Ann Smith", "Mr Smith", "1 High St", "Autumn", "B1", billed, "P1", "PAY1", "FEE", "Tuition", "", 1000.0, "G101" },
                new object[] { "11", "7", "Ann Smith", "Mr Smith", "1 High St", "Autumn", "B1", billed, "P1", "PAY1", "EXTRA", "Lunches", "", 50.0, "G101" },
                new object[] { "12", "8", "Bob Jones", "Mrs Jones", "2 Low Rd", "Autumn", "B2", billed, "P2", "PAY2", "FEE", "Tuition", "", 800.0, "G102" }));

            var report = new ActiveReportPreviousBills(bills);
            report.Run();

            // Each bill header pairs the bill number with that bill's own giro number.
            Assert.Equal(new[] { "B1 G101", "B2 G102" }, Printed(report, "GroupHeader1").Select(bill => bill["billno2"] + " " + bill["girono1"]));
        }

        [Fact]
        public void PrintsAStatementPerPupilAndPayerEndingOnItsBalance()
        {
            SignIn();
            // balance is a string column, and the last row of each statement carries its closing
            // balance.
            DataSet statements = Set(Table("pupil_ref,pupil_name,house,term,form,boarder,payer_name,payer_ref,payer_address,transaction_type,transaction_type_abb,transaction_date:DateTime,transaction_reference,bill_notes,balance",
                new object[] { "P1", "Ann Smith ", "Red", "Autumn", "7A", "No", "Mr Smith", "PAY1", "1 High St", "Bill", "BL", new DateTime(2024, 9, 1), "B1", "Note", "1000" },
                new object[] { "P1", "Ann Smith ", "Red", "Autumn", "7A", "No", "Mr Smith", "PAY1", "1 High St", "Cash", "CA", new DateTime(2024, 9, 9), "R1", "Note", "400" },
                new object[] { "P2", "Bob Jones", "Blue", "Autumn", "8B", "No", "Mrs Jones", "PAY2", "2 Low Rd", "Bill", "BL", new DateTime(2024, 9, 1), "B2", "Note", "800" }));

            var report = new ActiveReportStatementDetails(statements, new FeesStatementDetails());
            report.Run();

            // One statement per pupil and payer, the header joining pupil_ref and payer_ref with a
            // slash.
            Assert.Equal(new[] { "P1/PAY1", "P2/PAY2" }, Printed(report, "GroupHeader2").Select(statement => statement["textBoxPupiRef"]));
            // The second Detail is the cash line; its date prints as day-month-year with hyphens,
            // beside the type abbreviation and reference.
            Assert.Equal(new[] { "09-09-2024", "CA", "R1" }, new[] { "textBoxTransDate", "textBoxTTAbbreviation", "textBoxReference" }.Select(c => Printed(report, "Detail")[1][c]));
            // GroupFooter2 prints the balance of the statement's last row, and each statement is
            // expected on its own page.
            Assert.Equal(new[] { "400", "800" }, Printed(report, "GroupFooter2").Select(statement => statement["balance3"]));
            Assert.Equal(2, report.Document.Pages.Count);
        }

        [Fact]
        public void ReportsTheChargeBatchesThePreviewFoundWithoutVatColumnsWhenVatIsOff()
        {
            SignIn(vat: false);
            // Answer registers the rows the named procedure returns, so Preview below reads these
            // two charge lines; interim is 0 on the first and 1 on the second.
            DatabaseServer.Answer("symetro.Fees_pix_FeesChargeBatchReportDetail_Preview").Table(
                "sequence_number,batch_no,pupil_ref,description,studentname,payer_ref,payername,charge_code,charge_description,amount,interim,statusdescription,charge_date:DateTime,gl_code,gl_desc,vat_amount,vat_rate",
                new object[] { "1", "CB1", "P1", "Trips", "Ann Smith", "PAY1", "Mr Smith", "TRIP", "Museum trip", "15.00", "0", "Posted", new DateTime(2024, 9, 2), "4100", "Trips", "0", "0" },
                new object[] { "2", "CB1", "P2", "Trips", "Bob Jones", "PAY2", "Mrs Jones", "TRIP", "Museum trip", "15.00", "1", "Posted", new DateTime(2024, 9, 2), "4100", "Trips", "0", "0" });
            var process = new FeesChargeBatchReportDetail();

            // The report is built from whatever Preview returns.
            var report = new ActiveReportChargeBatchReport(process.Preview());
            report.Run();

            PrintedSection batch = Printed(report, "GroupHeader1").Single();
            Assert.Equal(new[] { "CB1", "Posted" }, new[] { "TextBoxBatchNumber", "TextBoxStatus" }.Select(c => batch[c]));
            // interim values 0 and 1 print as No and Yes.
            Assert.Equal(new[] { "No", "Yes" }, Printed(report, "Detail").Select(line => line["TextBoxInterim"]));
            // With vat_applied F the VAT amount control is expected hidden; the first Detail is
            // checked.
            Assert.False(Shown(Printed(report, "Detail")[0], "textBoxVATAmount"));
        }

        [Fact]
        public void RaisesTheErrorOfAChargeBatchRowItCannotReadInsteadOfEndingTheReportThere()
        {
            SignIn(vat: false);
            // This time charge_date is DBNull in the first row, so the error is expected before
            // the second line can print.
            DatabaseServer.Answer("symetro.Fees_pix_FeesChargeBatchReportDetail_Preview").Table(
                "sequence_number,batch_no,pupil_ref,description,studentname,payer_ref,payername,charge_code,charge_description,amount,interim,statusdescription,charge_date:DateTime,gl_code,gl_desc,vat_amount,vat_rate",
                new object[] { "1", "CB1", "P1", "Trips", "Ann Smith", "PAY1", "Mr Smith", "TRIP", "Museum trip", "15.00", "0", "Posted", DBNull.Value, "4100", "Trips", "0", "0" },
                new object[] { "2", "CB1", "P2", "Trips", "Bob Jones", "PAY2", "Mrs Jones", "TRIP", "Museum trip", "15.00", "1", "Posted", new DateTime(2024, 9, 2), "4100", "Trips", "0", "0" });

            var report = new ActiveReportChargeBatchReport(new FeesChargeBatchReportDetail().Preview());

            Assert.Throws<InvalidCastException>(() => report.Run());
        }

        [Fact]
        public void LogsEachChargeBatchWithItsDescription()
        {
            SignIn();
            DataSet batches = Set(Table("batch_number,batch_description", new object[] { "CB1", "Trips" }, new object[] { "CB2", "Lunches" }));

            // The second argument becomes the page header text, and each batch prints its number
            // and description on one Detail.
            var report = new ActiveReportChargeBatchLog(batches, "Charge batches");
            report.Run();

            Assert.Equal("Charge batches", Printed(report, "PageHeader")[0]["textBoxHeader"]);
            Assert.Equal(new[] { "CB1 Trips", "CB2 Lunches" }, Printed(report, "Detail").Select(batch => batch["TextBox1"] + " " + batch["TextBox2"]));
        }

        [Fact]
        public void ListsTheCancelledBillsThePreviewFound()
        {
            SignIn();
            // One cancelled bill: bill_amount 1050.5 is expected as 1050.50, and the cancelled
            // date in day-month-year form.
            DatabaseServer.Answer("symetro.fees_pix_CancelledBills_Preview").Table(
                "billing_term,bill_number,pupil_ref,pupil_name,payer_ref,payer_name,bill_amount:Double,cancelled_date:DateTime,interim,cancel_reason",
                new object[] { "Autumn", "B9", "P1", "Ann Smith", "PAY1", "Mr Smith", 1050.5, new DateTime(2024, 10, 3), "No", "Duplicate" });
            var process = new FeesCancelBillsReportDetail();

            var report = new ActiveReportCancelBills(process.Preview());
            report.Run();

            PrintedSection bill = Printed(report, "Detail").Single();
            Assert.Equal(new[] { "B9", "1050.50", "03-10-2024", "Duplicate" }, new[] { "TextBoxBillNo", "TextBoxBillAmount", "TextBoxCancelDate", "TextBoxCancelReason" }.Select(c => bill[c]));
        }

        [Fact]
        public void AuditsBilledChargesByCodeWithFeeAndExtraTotals()
        {
            SignIn();
            // Amounts are strings the report must parse. TUIT (1000 and 800) and LUNCH (50) form
            // the charge code groups.
            DataSet charges = Set(Table("charge_code,charge_description,gl_code,gl_description,amount,charge_code_type,charge_bill_line_id,pupil_ref,pupil_name,payer_ref,payer_name,total_wording,charge_reference,vat_amount",
                new object[] { "TUIT", "Tuition", "4000", "Fees income", "1000", "FEE", "1", "P1", "Ann Smith", "PAY1", "Mr Smith", "Fees total", "R1", "0" },
                new object[] { "TUIT", "Tuition", "4000", "Fees income", "800", "FEE", "2", "P2", "Bob Jones", "PAY2", "Mrs Jones", "Fees total", "R2", "0" },
                new object[] { "LUNCH", "Lunches", "4100", "Catering", "50", "EXTRA", "3", "P1", "Ann Smith", "PAY1", "Mr Smith", "Extras total", "R3", "0" }));

            var report = new ActiveReportBillAuditChargeDetail(charges, new FeesBillAuditDetail());
            report.Run();

            // GroupFooter1 sums each charge code: 1000 + 800 = 1800 for TUIT, and 50 for LUNCH.
            Assert.Equal(new[] { "1800", "50" }, Printed(report, "GroupFooter1").Select(code => code["TextBox12"]));
            PrintedSection totals = Printed(report, "ReportFooter").Single();
            // The report footer splits by charge_code_type: fees 1,800.00, extras 50.00 and the
            // grand total 1,850.00, with thousands separators and two decimals.
            Assert.Equal(new[] { "1,800.00", "50.00", "1,850.00" }, new[] { "textfeesCreditTotal", "textextraTotal", "textgrandTotalamount" }.Select(c => totals[c]));
            // For a FeesBillAuditDetail with nothing set, the page header's term text is expected
            // to start with Main Bills.
            Assert.StartsWith("Main Bills", Printed(report, "PageHeader")[0]["textBoxFeesTerm"]);
        }

        [Fact]
        public void RaisesTheErrorOfAnAuditedChargeWhoseAmountItCannotReadInsteadOfEndingTheReportThere()
        {
            SignIn();
            // The first amount is an empty string that cannot be parsed. Run is expected to raise
            // FormatException rather than stop quietly before the second charge.
            DataSet charges = Set(Table("charge_code,charge_description,gl_code,gl_description,amount,charge_code_type,charge_bill_line_id,pupil_ref,pupil_name,payer_ref,payer_name,total_wording,charge_reference,vat_amount",
                new object[] { "TUIT", "Tuition", "4000", "Fees income", "", "FEE", "1", "P1", "Ann Smith", "PAY1", "Mr Smith", "Fees total", "R1", "0" },
                new object[] { "TUIT", "Tuition", "4000", "Fees income", "800", "FEE", "2", "P2", "Bob Jones", "PAY2", "Mrs Jones", "Fees total", "R2", "0" }));

            var report = new ActiveReportBillAuditChargeDetail(charges, new FeesBillAuditDetail());

            Assert.Throws<FormatException>(() => report.Run());
        }

        [Fact]
        public void CrossReferencesChargesByYearGroupFromTheTablesColumns()
        {
            SignIn();
            // Every column after Charge Code is a year group: its name becomes a heading and its
            // values the counts.
            DataTable crossReference = Table("Charge Code,Year 7,Year 8",
                new object[] { "TUIT", "20", "25" }, new object[] { "LUNCH", "12", "9" });

            var report = new ActiveReportCrossReference(new SYMETRO.Processes.FeesCrossReferenceDetail(), crossReference);
            report.Run();

            // The headings come from the table's own column names, in order.
            Assert.Equal(new[] { "Year 7", "Year 8" }, new[] { "Label1", "Label2" }.Select(c => Printed(report, "PageHeader")[0][c]));
            Assert.Equal(new[] { "TUIT 20 25", "LUNCH 12 9" }, Printed(report, "Detail").Select(row => row["textBoxcharge_code"] + " " + row["year_group1"] + " " + row["year_group2"]));
            // val21 in the last page footer is expected to total the second year group: 25 + 9 =
            // 34.
            Assert.Equal("34", Printed(report, "PageFooter").Last()["val21"]);
        }

        [Fact]
        public void ListsEachPayersTransactionsWithTheRunningTotalThePreviewWorkedOut()
        {
            SignIn();
            // One pupil and payer with a bill of 25 and a payment of -40, both on a
            // brought-forward balance of 100.
            DatabaseServer.Answer("symetro.Fees_pix_FeesTransactionList_Preview").Table(
                "pupil_id,pupil_ref,pupil_name,payer_id,payer_ref,payer_name,payment_type,transaction_type,batch_number,transaction_date:DateTime,transaction_reference,sequence_no,payerbalance,vat_amount,amount,OutstandingAmount,allocamount,bfBalance,bfBalanceAllocAmount,bfBalanceUnAllocAmount",
                new object[] { "1", "P1", "Ann Smith", "5", "PAY1", "Mr Smith", "Cash", "Bill", "TB1", new DateTime(2024, 9, 1), "B1", "1", "85", "0", "25", "25", "0", "100", "0", "100" },
                new object[] { "1", "P1", "Ann Smith", "5", "PAY1", "Mr Smith", "Cash", "Cash", "TB2", new DateTime(2024, 9, 9), "R1", "1", "85", "0", "-40", "0", "-40", "100", "0", "100" });
            var process = new FeesTransactionListDetail();
            // Preview runs before the report is built, and the report is given the process itself
            // rather than a DataSet.
            process.Preview();

            var report = new ActiveReportTransactionList(process);
            report.Run();

            Assert.Equal("PAY1", Printed(report, "GroupHeader2").Single()["pupilref1"]);
            // The brought-forward amount heads the pupil's lines in GroupHeader3.
            Assert.Equal("100", Printed(report, "GroupHeader3").Single()["TextBoxBFAmount"]);
            // Running total: 100 + 25 = 125, then 125 - 40 = 85.
            Assert.Equal(new[] { "125", "85" }, Printed(report, "Detail").Select(line => line["TextBoxRunningTotal"]));
        }

        [Fact]
        public void AgesEachPayersDebtWithTheOptionsThePreviewWasRunWith()
        {
            SignIn();
            // Two payers: one owes 150 across the first two periods, the other 80 in the third.
            DatabaseServer.Answer("symetro.Fees_pix_FeesAgedDebtors_Preview").Table(
                "payment_type,payer_id,payer_ref,payer_name,outstandingAmount,period1_amount,period2_amount,period3_amount,period4_amount,unallocated_amount,next_bill",
                new object[] { "Cash", "5", "PAY1", "Mr Smith", "150", "100", "50", "0", "0", "0", "0" },
                new object[] { "Cash", "6", "PAY2", "Mrs Jones", "80", "0", "0", "80", "0", "0", "0" });
            var process = new FeesAgedDebtorsDetail();
            // The as-of date and three from-dates mark the ageing periods. The payment types and
            // pupil status are set too, all before Preview.
            process.ReportAsOfDateAttribute.Value = new DateTime(2024, 12, 31);
            process.FromDate1Attribute.Value = new DateTime(2024, 12, 1);
            process.FromDate2Attribute.Value = new DateTime(2024, 9, 1);
            process.FromDate3Attribute.Value = new DateTime(2024, 4, 1);
            process.PaymentTypesParamter = new FeesPaymentTypes();
            process.PupilStatusAttribute.Value = new FeesPupilStatuss().ItemByCode("ANY");
            process.Preview();

            // The report gets the process, which is how the options set above can reach its
            // headings.
            var report = new ActiveReportAgedDebtors(process);
            report.Run();

            // Each payer footer shows its reference and outstanding amount, and the report footer
            // adds them: 150 + 80 = 230.
            Assert.Equal(new[] { "PAY1 150", "PAY2 80" }, Printed(report, "GroupFooter2").Select(payer => payer["payer_ref_f"] + " " + payer["OS_balance1"]));
            Assert.Equal("230", Printed(report, "ReportFooter").Single()["OS_balance3"]);
            // The period heading joins the first from-date and the as-of date, both
            // day-month-year, with a hyphen.
            Assert.Equal("01-12-2024-31-12-2024", Printed(report, "PageHeader")[0]["labelvar1"]);
            // No GroupFooter3 is expected for these rows.
            Assert.Empty(Printed(report, "GroupFooter3"));
        }

        [Fact]
        public void ListsTheGlInterfaceWithItsCreditAndDebitTotals()
        {
            SignIn();
            // 1000 of tuition against -1000 of debtors balances, plus 50 more for lunches.
            DataSet journal = Set(Table("FiscalYear,FiscalPeriod,SourceId,GLCode,TransactionDate,Reference,Description,TransactionAmount:Double",
                new object[] { "2024", "1", "FEES", "4000", "2024-09-01", "B1", "Tuition", 1000.0 },
                new object[] { "2024", "1", "FEES", "1100", "2024-09-01", "B1", "Debtors", -1000.0 },
                new object[] { "2024", "1", "FEES", "4100", "2024-09-01", "B1", "Lunches", 50.0 }));

            var report = new ActiveReportGLInterface(journal, FeesEntityReportEnum.GLInterface);
            report.Run();

            Assert.Equal(new[] { "4000", "1100", "4100" }, Printed(report, "Detail").Select(line => line["TextBox5"]));
            PrintedSection totals = Printed(report, "ReportFooter").Single();
            // Expected totals: the positive amounts, 1000 + 50 = 1050, in TextBox10; the negative
            // amounts, -1000, in TextBox9; and the net, 1000 - 1000 + 50 = 50, in TextBox11.
            Assert.Equal(new[] { "1050", "-1000", "50" }, new[] { "TextBox10", "TextBox9", "TextBox11" }.Select(c => totals[c]));
        }

        [Fact]
        public void ListsTheInstalmentsOfTheScheduleWithTheHandlingChargeOncePerPayer()
        {
            SignIn();
            // Link 11 has two instalments of 100 and link 12 one of 80, each row with a handling
            // charge of 2 and a DBNull processing_date.
            DatabaseServer.Answer("symetro.Fees_pix_FeesInstalmentScheduleDetail_ListInstallments").Table(
                "pupil_ref,pupil_name,bill_payer_ref,payer_name,payment_type,fees_DD_Amount,handling_charge,collection_date:DateTime,trans_ref,schedule_name,payer_payfor_link_id:Int32,processing_date,dd_bacs_file_id,school_name",
                new object[] { "P1", "Ann Smith", "PAY1", "Mr Smith", "DD", "100", "2", new DateTime(2024, 10, 1), "T1", "Termly", 11, DBNull.Value, "", "Hill School" },
                new object[] { "P1", "Ann Smith", "PAY1", "Mr Smith", "DD", "100", "2", new DateTime(2024, 11, 1), "T2", "Termly", 11, DBNull.Value, "", "Hill School" },
                new object[] { "P2", "Bob Jones", "PAY2", "Mrs Jones", "DD", "80", "2", new DateTime(2024, 10, 1), "T3", "Termly", 12, DBNull.Value, "", "Hill School" });
            var process = new FeesInstalmentScheduleDetail();

            // The report prints what ListInstallments returns for the process's own arrangements
            // with report type value 0.
            var report = new ActiveReportListOfInstalments(process.ListInstallments(process.InstalmentArrangements, (ListInstalmentsReportType)0), "Instalments");
            report.Run();

            // Two payer links, so the report footer counts two payers.
            Assert.Equal("2", Printed(report, "ReportFooter").Single()["TextBoxPayers"]);
            // The handling charge prints on a payer's first instalment only: 2.00, blank, then
            // 2.00 for the second payer.
            Assert.Equal(new[] { "2.00", "", "2.00" }, Printed(report, "Detail").Select(line => line["TextBox10"]));
            // Each payer footer sums its instalments: 100 + 100 = 200, and 80.
            Assert.Equal(new[] { "200", "80" }, Printed(report, "GroupFooter1").Select(payer => payer["TextBox11"]));
        }

        [Fact]
        public void ReportsRejectedImportRowsUnderTheHeadingAndColumnOfTheirKind()
        {
            SignIn();
            // One rejected row is reported three ways: the string names the column to print, and
            // the enum picks the heading.
            DataSet rejected = Set(Table("bill_payer_ref,pupil_ref,payment_type,amount:Double", new object[] { "PAY9", "P9", "Standing order", 25.5 }));

            var payers = new ActiveReportImport(rejected, "Payment Type", FeesEntityReportEnum.InvalidPayersPaymentType);
            payers.Run();
            var transactions = new ActiveReportImport(rejected, "Amount", FeesEntityReportEnum.InvalidPayersAmount);
            transactions.Run();
            var charges = new ActiveReportImport(rejected, "Amount", FeesEntityReportEnum.None);
            charges.Run();

            Assert.Equal("Invalid Payers", Printed(payers, "PageHeader")[0]["textBoxHeader"]);
            // Under the payment-type kind the column shows the payment type text, while the amount
            // kinds print amount with two decimals, so 25.5 becomes 25.50.
            Assert.Equal("Standing order", Printed(payers, "Detail").Single()["TextBoxAmount"]);
            Assert.Equal("Invalid Payer Transactions", Printed(transactions, "PageHeader")[0]["textBoxHeader"]);
            Assert.Equal("25.50", Printed(transactions, "Detail").Single()["TextBoxAmount"]);
            // FeesEntityReportEnum.None is expected to give the pupil charges heading.
            Assert.Equal("Invalid Pupil Charges", Printed(charges, "PageHeader")[0]["textBoxHeader"]);
            Assert.Equal("25.50", Printed(charges, "Detail").Single()["TextBoxAmount"]);
        }

        [Fact]
        public void ListsTheChargeCodesTheBrowseFoundWithoutVatColumnsWhenVatIsOff()
        {
            SignIn(vat: false);
            // Two procedures are answered: the browse's populate call and the charge code report
            // that the ChargeCodeReport search reads. Their rows differ, so the printed codes show
            // which one the report used.
            DatabaseServer.Answer("symetro.Fees_pix_FeesChargeCodeBrowse_Populate").Table("charge_code_id:Int32,code,description", new object[] { 501, "TUIT", "Tuition" });
            DatabaseServer.Answer("symetro.fees_pix_ChargeCodes_report").Table("code,description,Type,Calculation,GL_Code,GL_Description,standard_amount",
                new object[] { "TUIT", "Tuition", "Fee", "Fixed amount", "4000", "Fees income", "1000.00" },
                new object[] { "LUNCH", "Lunches", "Extra", "Fixed amount", "4100", "Catering", "2.50" });
            var browse = new FeesChargeCodeBrowse();
            // Search with ChargeCodeReport is expected to fill DSChargeCode with the report
            // procedure's two rows.
            browse.Search(0, 0, FeesChargeCodeBrowserEnum.ChargeCodeReport);

            var report = new ActiveReportChargeCodes(browse.DSChargeCode);
            report.Run();

            Assert.Equal(new[] { "TUIT 1000.00", "LUNCH 2.50" }, Printed(report, "Detail").Select(code => code["textBoxCode"] + " " + code["amount"]));
            // VAT is off, so the VAT code control is expected hidden, and the page header is
            // expected to name the operator TST.
            Assert.False(Shown(Printed(report, "Detail")[0], "TextBoxVatCode"));
            Assert.Equal("TST", Printed(report, "PageHeader")[0]["textBoxOperator"]);
        }

        [Fact]
        public void ListsTheProtectionSchemeFromWhateverColumnsItIsGiven()
        {
            SignIn();
            // No amount or payer columns are given; the report is expected to print the year,
            // house, boarder and registration group it does get.
            DataSet scheme = Set(Table("pupil_ref,year,house,boarder,reggroup", new object[] { "P1", "Year 7", "Red", "No", "7A" }));

            var report = new ActiveReportSchoolFeesProtectionScheme(scheme);
            report.Run();

            PrintedSection pupil = Printed(report, "Detail").Single();
            Assert.Equal(new[] { "Year 7", "Red", "No", "7A" }, new[] { "textBoxYear", "house1", "boarder1", "reggroup1" }.Select(c => pupil[c]));
        }

        [Fact]
        public void PrintsEachPayersScheduleLetterOnItsOwnPage()
        {
            SignIn();
            // Link 12 has two instalments and the other links one each.
            DataSet instalments = Set(Table("payer_payfor_link_id,schedule_name,pupil_name,payer_name,billing_name,address_block,trans_ref,amount:Double,collection_date:DateTime,salutation",
                new object[] { "11", "Termly", "Ann Smith", "Mr Smith", "Mr Smith", "1 High St", "T1", 100.0, new DateTime(2024, 10, 1), "Dear Mr Smith" },
                new object[] { "12", "Termly", "Bob Jones", "Mrs Jones", "Mrs Jones", "2 Low Rd", "T2", 80.0, new DateTime(2024, 10, 1), "Dear Mrs Jones" },
                new object[] { "12", "Termly", "Bob Jones", "Mrs Jones", "Mrs Jones", "2 Low Rd", "T3", 80.0, new DateTime(2024, 11, 1), "Dear Mrs Jones" },
                new object[] { "13", "Termly", "Cat Brown", "Ms Brown", "Ms Brown", "3 Side St", "T4", 60.0, new DateTime(2024, 10, 1), "Dear Ms Brown" }));

            var report = new ActiveReportScheduleLetter(instalments);
            report.Run();

            // One page per link in row order, each listing its own collection dates, so the second
            // page shows both of its dates.
            Assert.Equal(new[] { "Ann Smith: 01-10-2024", "Bob Jones: 01-10-2024 01-11-2024", "Cat Brown: 01-10-2024" },
                report.Document.Pages.Select(page => page.Sections.Single(s => s.Name == "PageHeader")["TextBoxPupil"] + ": " + string.Join(" ", page.Sections.Where(s => s.Name == "Detail").Select(s => s["TextBox1"]))));
        }

        [Fact]
        public void PrintsEachPayersStandingOrderAuthorityOnItsOwnPage()
        {
            SignIn();
            // As with the schedule letters, link 12 has two payments and the other links one.
            DataSet orders = Set(Table("payer_payfor_link_id,payment_date:DateTime,amount:Double,accno,schoolname,schooladd,schooladd1,schooladd2,payer_ref,pupil_ref,schoolBankAdd,schoolBankName,schoolAccName,soRef",
                new object[] { "11", new DateTime(2024, 10, 1), 100.0, "1234", "Hill School", "Hill Rd", "", "", "PAY1", "P1", "1 Bank St", "Town Bank", "Hill School", "SO1" },
                new object[] { "12", new DateTime(2024, 10, 1), 80.0, "5678", "Hill School", "Hill Rd", "", "", "PAY2", "P2", "1 Bank St", "Town Bank", "Hill School", "SO2" },
                new object[] { "12", new DateTime(2024, 11, 1), 80.0, "5678", "Hill School", "Hill Rd", "", "", "PAY2", "P2", "1 Bank St", "Town Bank", "Hill School", "SO2" },
                new object[] { "13", new DateTime(2024, 10, 1), 60.0, "9012", "Hill School", "Hill Rd", "", "", "PAY3", "P3", "1 Bank St", "Town Bank", "Hill School", "SO3" }));

            var report = new ActiveReportStandingOrdersAuthorityForm(orders);
            report.Run();

            // Each page header prints payer_ref, and the page lists only that payer's payment
            // dates.
            Assert.Equal(new[] { "PAY1: 01-10-2024", "PAY2: 01-10-2024 01-11-2024", "PAY3: 01-10-2024" },
                report.Document.Pages.Select(page => page.Sections.Single(s => s.Name == "PageHeader")["TextBox9"] + ": " + string.Join(" ", page.Sections.Where(s => s.Name == "Detail").Select(s => s["TextBox5"]))));
        }

        [Fact]
        public void ListsADirectDebtorThatHasNoCollectionYetAlongWithTheOthers()
        {
            SignIn();
            // The first payer has empty amounts and DBNull dates, like a direct debtor with no
            // collection yet.
            DataSet debtors = Set(Table("pupil_ref,pupil_name,bill_payer_ref,payer_name,payment_type,accno,accname,sort_code,lf_dd_amount,le_dd_amount,lf_date:DateTime,le_date:DateTime",
                new object[] { "P1", "Ann Smith", "PAY1", "Mr Smith", "DD", "1234", "A Smith", "10-20-30", "", "", DBNull.Value, DBNull.Value },
                new object[] { "P2", "Bob Jones", "PAY2", "Mrs Jones", "DD", "5678", "B Jones", "40-50-60", "80", "80", new DateTime(2024, 9, 1), new DateTime(2024, 10, 1) }));

            var report = new ActiveReportListOfDirectDebtors(debtors);
            report.Run();

            // The missing dates print as empty strings, so the first line is the reference
            // followed by two spaces. The second payer's first and last dates print
            // day-month-year.
            Assert.Equal(new[] { "PAY1  ", "PAY2 01-09-2024 01-10-2024" }, Printed(report, "Detail").Select(payer => payer["TextBox1"] + " " + payer["TextBox11"] + " " + payer["TextBox13"]));
        }

        [Fact]
        public void ShowsNoAllocationDateForAnAllocationThatHasNone()
        {
            SignIn();
            // The second table gives the batch range. The second allocation has no batch or
            // sequence and a DBNull date.
            DataSet audit = Set(
                Table("gl_desc,pupil_ref,pupil_name,payer_ref,payer_name,payment_type,receipt_no,sequence_number,transaction_type,transaction_description,transaction_date:DateTime,gl_code,transaction_reference,AmountChanged,amount,"
                    + "batch_number,batch_description,batch_amount,batch_status,amount_outstanding,vat_amount,uniqueNumber,allocation_batch_number,allocation_sequence_number,allocation_transaction_date:DateTime,allocation_transaction_reference,allocation_transaction_type,allocation_amount",
                    new object[] { "Debtors", "P1", "Ann Smith", "PAY1", "Mr Smith", "Cash", "R1", "1", "Cash", "Payment", new DateTime(2024, 9, 9), "1100", "C1", "", "100", "TB1", "Receipts", "150", "Posted", "40", "0", "1", "B1", "1", new DateTime(2024, 9, 5), "BILL1", "Bill", "60" },
                    new object[] { "Debtors", "P2", "Bob Jones", "PAY2", "Mrs Jones", "Cash", "R2", "2", "Cash", "Payment", new DateTime(2024, 9, 9), "1100", "C2", "", "50", "TB1", "Receipts", "150", "Posted", "0", "0", "2", "", "", DBNull.Value, "BF", "Balance", "50" }),
                Table("min_batch,max_batch", new object[] { "TB1", "TB1" }));

            var report = new ActiveReportTransactionAudit(audit, true);
            report.Run();

            // The dated allocation prints its date day-month-year; the undated one prints an empty
            // date after its reference.
            Assert.Equal(new[] { "BILL1 05-09-2024", "BF " }, Printed(report, "Detail").Select(allocation => allocation["TextBoxReference"] + " " + allocation["TextBoxDate"]));
        }

        [Fact]
        public void RestartsTheRunningTotalForAPayersSecondPupilFromThatPupilsBroughtForwardBalance()
        {
            SignIn();
            // Two pupils under one payer, brought forward 100 and 50, with bills of 25 and 10.
            DatabaseServer.Answer("symetro.Fees_pix_FeesTransactionList_Preview").Table(
                "pupil_id,pupil_ref,pupil_name,payer_id,payer_ref,payer_name,payment_type,transaction_type,batch_number,transaction_date:DateTime,transaction_reference,sequence_no,payerbalance,vat_amount,amount,OutstandingAmount,allocamount,bfBalance,bfBalanceAllocAmount,bfBalanceUnAllocAmount",
                new object[] { "1", "P1", "Ann Smith", "5", "PAY1", "Mr Smith", "Cash", "Bill", "TB1", new DateTime(2024, 9, 1), "B1", "1", "145", "0", "25", "25", "0", "100", "0", "100" },
                new object[] { "2", "P2", "Ben Smith", "5", "PAY1", "Mr Smith", "Cash", "Bill", "TB1", new DateTime(2024, 9, 1), "B2", "2", "145", "0", "10", "10", "0", "50", "0", "50" });
            var process = new FeesTransactionListDetail();

            // The set Preview returns is checked directly. Its running_total column is expected to
            // restart for each pupil from that pupil's brought-forward balance: 100 + 25 = 125,
            // then 50 + 10 = 60.
            DataSet data = process.Preview();

            Assert.Equal(new[] { "125", "60" }, data.Tables[0].Rows.Cast<DataRow>().Select(row => row["running_total"].ToString()));
        }
    }
}
