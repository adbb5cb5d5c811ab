/*
 * Unit tests for the fees entities. Each fact either loads a hand-built fees cache or builds an
 * entity from a one-row DataTable, then changes the entity and asserts what it reports. Table
 * turns a compact column spec into a typed DataTable. Put copies such a table into a fixed
 * position of a DataSet, and FeesCacheTables uses both to fill the cache's positions. FeesCache is
 * read statically, so sign-in and FeesCache.Populate run before any entity that looks up charge
 * codes, types or settings. Table is internal, so FeesReportTests reuses it through a static
 * import.
 */
using System;
using System.Data;
using System.Linq;
using SYMETRO.Entities;
using Xunit;

namespace SYMETRO.Tests
{
    /// <summary>The fees entities of part 013: the fees cache and the rules the fees processes rest on.</summary>
    public class FeesEntityTests
    {
        /// <summary>
        /// Builds a DataTable from a comma-separated spec of name or name:Type entries, where Type
        /// is a System type name without its namespace and a bare name gives a string column. For
        /// example, "amount:Double" adds an amount column of System.Double. Each object array
        /// becomes one row, its values taken in column order, and DBNull.Value leaves a cell null.
        /// </summary>
        internal static DataTable Table(string columns, params object[][] rows)
        {
            DataTable table = new DataTable();
            foreach (string column in columns.Split(','))
            {
                string[] parts = column.Split(':');
                table.Columns.Add(parts[0], parts.Length > 1 ? Type.GetType("System." + parts[1]) : typeof(string));
            }
            foreach (object[] row in rows)
            {
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// The fees cache as fees_pix_Fees_MaintainCache returns it: 69 tables at fixed positions.
        /// Three charge codes on one GL account: tuition (a fixed-amount fee), lunches (10% of
        /// tuition) and a sibling discount (a credit on tuition); the other tables are empty.
        /// </summary>
        static DataSet FeesCacheTables()
        {
            DataSet tables = new DataSet();
            // Every position from 0 to 68 gets an empty table named t plus its index, so positions
            // not filled below still exist with no columns or rows.
            for (int index = 0; index < 69; index++)
            {
                tables.Tables.Add(new DataTable("t" + index));
            }
            // Position 1 holds the batch entry types by id and code; codes 2 and -1 are the ones
            // the first fact expects new batches to leave out.
            Put(tables, 1, Table("batch_entry_type_id:Int32,code,description",
                new object[] { 1, "1", "Full entry" }, new object[] { 2, "2", "Quick entry" }, new object[] { 6, "6", "Import" }, new object[] { 7, "-1", "Surcharge" }));
            Put(tables, 3, Table("gl_account_id:Int32,Code,Description,active,gl_type", new object[] { 40, "4000", "Fees income [4000]", "T", "IN" }));
            Put(tables, 4, Table("charge_code_type_id:Int32,Code,Description,active",
                new object[] { 1, "FEE", "Fee", "T" }, new object[] { 2, "CREDIT", "Credit", "T" }));
            Put(tables, 5, Table("charge_code_calc_method_id:Int32,Code,Description,active",
                new object[] { 1, "FA", "Fixed amount", "T" }, new object[] { 2, "FP", "Fixed percentage", "T" }, new object[] { 3, "SD", "Sibling discount", "T" }));
            // Charge codes refer to the type, calculation method and GL account rows above by id.
            // Tuition (501) is a fee of 1000 with method 1. Lunches (502) is a fee with method 2.
            // The sibling discount (503) is a credit with method 3 and a second_sibling_discount
            // of 10.
            Put(tables, 8, Table("charge_code_id:Int32,code,description,charge_code_type_id:Int32,charge_code_calc_method_id:Int32,gl_account_id:Int32,standard_amount:Double,second_sibling_discount:Double",
                new object[] { 501, "TUIT", "Tuition", 1, 1, 40, 1000.0, 0.0 },
                new object[] { 502, "LUNCH", "Lunches", 1, 2, 40, 0.0, 0.0 },
                new object[] { 503, "SIBD", "Sibling discount", 2, 3, 40, 0.0, 10.0 }));
            // Two settings rows; the first fact expects the parameter setting to carry id 1, the
            // first row.
            Put(tables, 17, Table("fees_setting_id:Int32,vat_applied", new object[] { 1, "T" }, new object[] { 2, "F" }));
            // Each link names a parent and a child charge code by id: lunches (502) take 10
            // percent of tuition (501), and the sibling discount (503) is linked to tuition at 100
            // percent.
            Put(tables, 54, Table("charge_code_group_link_id:Int32,parent_charge_code_id:Int32,child_charge_code_id:Int32,percentage:Double",
                new object[] { 1, 502, 501, 10.0 }, new object[] { 2, 503, 501, 100.0 }));
            return tables;
        }

        /// <summary>
        /// Copies the columns and rows of table into the table already at index instead of
        /// replacing it, because DataTableCollection has no setter by index and the cache is read
        /// by position. Columns.Add throws DuplicateNameException if the target already has a
        /// column of that name, so each position can be filled only once.
        /// </summary>
        static void Put(DataSet tables, int index, DataTable table)
        {
            foreach (DataColumn column in table.Columns)
            {
                tables.Tables[index].Columns.Add(column.ColumnName, column.DataType);
            }
            foreach (DataRow row in table.Rows)
            {
                tables.Tables[index].Rows.Add(row.ItemArray);
            }
        }

        /// <summary>
        /// Signs in before loading the cache, the order the facts that read charge codes follow.
        /// </summary>
        static void SignInWithFeesCache()
        {
            Server.SignIn();
            FeesCache.Populate(FeesCacheTables());
        }

        [Fact]
        public void TheFeesCacheLinksChargeCodesToTheirChildCodesAndOffersNewBatchesOnlyFullEntryAndImport()
        {
            SignInWithFeesCache();

            Assert.True(FeesCache.Initialised);
            // LUNCH is the parent in exactly one link row, so Single finds one association,
            // pointing at TUIT with that row's 10 percent.
            ChargeCode lunches = (ChargeCode)FeesCache.GetChargeCodes().ItemByCode("LUNCH");
            ChargeCodeAssociation lunchesOfTuition = lunches.Associations.Cast<ChargeCodeAssociation>().Single();
            Assert.Equal("TUIT", lunchesOfTuition.ChildChargeCode.Code);
            Assert.Equal(10.0, lunchesOfTuition.Percentage);
            // Loading the links is expected to leave the association collection unchanged. TUIT
            // appears only as a child, so its own association list is empty.
            Assert.False(FeesCache.chargeCodeAssociations.Changed());
            Assert.Empty(((ChargeCode)FeesCache.GetChargeCodes().ItemByCode("TUIT")).Associations.Cast<ChargeCodeAssociation>());
            // All four entry types come back in table order. New batches keep only codes 1 and 6,
            // leaving out quick entry (2) and the surcharge type (-1).
            Assert.Equal(new[] { "1", "2", "6", "-1" }, FeesCache.GetBatchEnterBys().Cast<FeesBatchEnterBy>().Select(e => e.Code));
            Assert.Equal(new[] { "1", "6" }, FeesCache.GetBatchEnterBysNew().Cast<FeesBatchEnterBy>().Select(e => e.Code));
            Assert.Equal(1, FeesCache.ParameterSetting.FeesSettingIdAttribute.Value);
        }

        [Fact]
        public void ABreakdownAddedWithoutACalculationMethodGoesIntoTheChargeCodesSaveXmlUntilItIsDeleted()
        {
            SignInWithFeesCache();
            SYMETRO.Processes.FeesChargeCodeDetail detail = new SYMETRO.Processes.FeesChargeCodeDetail();
            detail.chargeCode = (ChargeCode)FeesCache.GetChargeCodes().ItemByCode("LUNCH");
            // The breakdown gets only a percentage and no calculation method, the case the fact's
            // name covers.
            ChargeCodeAssociation breakdown = new ChargeCodeAssociation();
            breakdown.Percentage = 5.0;

            detail.AddBreakdown(breakdown);

            // The new breakdown is expected in the save XML with percentage 5 and status 0; after
            // DeleteBreakdown no percentage of 5 remains.
            Assert.Contains("percentage=\"5\" status=\"0\" />", detail.chargeCode.Associations.GetSaveXMLContent());

            detail.DeleteBreakdown(breakdown);

            Assert.DoesNotContain("percentage=\"5\"", detail.chargeCode.Associations.GetSaveXMLContent());
        }

        [Fact]
        public void ChargesLoadedFromATableKeepTheirRowsValues()
        {
            SignInWithFeesCache();
            FeesCharges charges = new FeesCharges();

            // The columns use the database names, and the fact checks that charge_description and
            // amount reach ChargeDescription and Amount.
            charges.Populate(Table("charge_description,amount:Double", new object[] { "Tuition", 1000.0 }));

            Assert.Equal("Tuition", charges[0].ChargeDescription);
            Assert.Equal(1000.0, charges[0].Amount);

            FeesCharges copies = new FeesCharges();
            // Assign is expected to copy the values into new items rather than share the loaded
            // ones, which NotSame checks.
            copies.Assign(charges);

            Assert.Equal("Tuition", copies[0].ChargeDescription);
            Assert.Equal(1000.0, copies[0].Amount);
            Assert.NotSame(charges[0], copies[0]);
        }

        [Fact]
        public void UndoingTheChargingAndBillingParametersPutsBackTheirLoadedValues()
        {
            SignInWithFeesCache();
            // Each parameter object is built from the only row of its table, so 10 is the loaded
            // value UndoChanges is expected to restore after the edit to 20.
            FeesParameterCharging charging = new FeesParameterCharging(Table("next_batch_number:Int32,Is_Batch_Present:Boolean", new object[] { 10, false }).Rows[0]);
            FeesParameterBilling billing = new FeesParameterBilling(Table("print_batch_size:Int32", new object[] { 10 }).Rows[0]);
            charging.NextBatchNumberAttribute.Value = 20;
            billing.PrintBatchSizeAttribute.Value = 20;

            charging.UndoChanges();
            billing.UndoChanges();

            Assert.Equal(10, charging.NextBatchNumberAttribute.Value);
            // The billing value is read back through the PrintBatchSize property, not the
            // attribute set above.
            Assert.Equal(10, billing.PrintBatchSize);
        }

        [Fact]
        public void UndoingAFiscalCalendarsPeriodsPutsBackAnEditedPeriodsStartDate()
        {
            // No sign-in here: the periods collection is built straight from its table.
            FeesFiscalCalendarPeriods periods = new FeesFiscalCalendarPeriods(Table("fiscal_calendar_period_id:Int32,fiscal_calendar_id:Int32,period:Int32,start_date:DateTime",
                new object[] { 1, 1, 1, new DateTime(2025, 9, 1) }));
            FeesFiscalCalendarPeriod september = (FeesFiscalCalendarPeriod)periods.Value[0];
            september.StartDate = new DateTime(2025, 10, 1);

            // Undo on the collection is expected to reach the edited period and also clear the
            // collection's changed state.
            periods.UndoChanges();

            Assert.Equal(new DateTime(2025, 9, 1), september.StartDate);
            Assert.False(periods.Changed());
        }

        [Fact]
        public void ABatchLineLoadedFromARowFailsValidationWhenItsReferenceIsClearedAndKeepsItsKeysReadOnly()
        {
            Server.SignIn();
            DataSet tables = FeesCacheTables();
            // Position 29 gets a CASH transaction type with id 1 before the cache loads, matching
            // the line's transaction_type_id.
            Put(tables, 29, Table("transaction_type_id:Int32,code,description,active", new object[] { 1, "CASH", "Cash", "T" }));
            FeesCache.Populate(tables);
            FeesTransactionBatchLine line = new FeesTransactionBatchLine(Table("payer_transaction_id:Int32,transaction_type_id:Int32,transaction_reference,transaction_date:DateTime,amount:Double",
                new object[] { 7, 1, "R1", new DateTime(2025, 9, 1), 10.0 }).Rows[0]);
            // A fully populated line is valid. Clearing only the reference makes it invalid, and
            // the payer transaction key loaded from the row stays read-only.
            Assert.True(line.Valid());

            line.TransactionReferenceAttribute.IsNull = true;

            Assert.False(line.Valid());
            Assert.True(line.PayerTransactionIDAttribute.ReadOnly);
        }

        /// <summary>
        /// Wraps one charge line (bill line id, charge code id, amount) in a ChargeSummary built
        /// from a one-row table.
        /// </summary>
        static ChargeSummary Charge(int lineId, int chargeCodeId, double amount)
        {
            return new ChargeSummary(Table("charge_bill_line_id:Int32,charge_code_id:Int32,amount:Double", new object[] { lineId, chargeCodeId, amount }).Rows[0]);
        }

        [Fact]
        public void APercentageChargeFollowsItsChildFeeAndTheSiblingDiscountTakesTheSecondSiblingsRate()
        {
            SignInWithFeesCache();
            FinancialRelationshipSummary payer = new FinancialRelationshipSummary();
            // The ids 501, 502 and 503 match the charge codes and links loaded into the cache.
            ChargeSummary tuition = Charge(1, 501, 1000.0), lunches = Charge(2, 502, 100.0), discount = Charge(3, 503, 0.0);
            payer.ChargeSummarys.Add(tuition);
            payer.ChargeSummarys.Add(lunches);
            payer.ChargeSummarys.Add(discount);

            // Worked case: tuition rises to 2000, so Recalculate(501) is expected to set lunches
            // to 10 percent of it, 200. RecalculateDiscount(0, 2) is expected to apply the
            // discount code's second_sibling_discount of 10 percent to the 2000, giving a credit
            // of -200. Both changed lines are expected to be marked Updated.
            tuition.Amount = 2000.0;
            payer.Recalculate(501);
            payer.RecalculateDiscount(0, 2);

            Assert.Equal(200.0, lunches.Amount);
            Assert.Equal(-200.0, discount.Amount);
            Assert.Equal((int)FeesEntityStatusEnum.Updated, lunches.Status);
            Assert.Equal((int)FeesEntityStatusEnum.Updated, discount.Status);
        }

        /// <summary>A student's fee details as they are read back, with one sibling in the sibling table.</summary>
        static DataSet StudentFeeDetails(int tableCount, int siblingTable)
        {
            DataSet tables = new DataSet();
            for (int index = 0; index < tableCount; index++)
            {
                tables.Tables.Add(new DataTable("t" + index));
            }
            // The sibling row links person 80, the pupil set up in the fact below, to person 81,
            // whose forename that fact checks.
            Put(tables, siblingTable, Table("ID:Int32,sibling_id:Int32,person_id_1:Int32,person_id:Int32,surname,forename", new object[] { 81, 9, 80, 81, "Smith", "Sam" }));
            return tables;
        }

        [Fact]
        public void FeeDetailsReadTheirSiblingsFromTheTableTheirModePlacesThem()
        {
            SignInWithFeesCache();
            FeesStudentSummary pupil = new FeesStudentSummary();
            pupil.PersonIDAttribute.Value = 80;

            FeesStudentDetail feesOnly = new FeesStudentDetail();
            // FEES_ONLY reads siblings from position 10 of an 11-table set, and FEES_AND_RA from
            // position 15 of a 16-table set. Each set holds the sibling row only at its own mode's
            // position, so reading any other position leaves Single below with no element.
            feesOnly.Populate(pupil, StudentFeeDetails(11, 10), FeesStudentDetail.StudentDetailProcessMode.FEES_ONLY);
            FeesStudentDetail feesAndRegistration = new FeesStudentDetail();
            feesAndRegistration.Populate(pupil, StudentFeeDetails(16, 15), FeesStudentDetail.StudentDetailProcessMode.FEES_AND_RA);

            Assert.Equal("Sam", ((FeesSibling)feesOnly.Siblings.Value.Cast<object>().Single()).SiblingPerson.Forename);
            Assert.Equal("Sam", ((FeesSibling)feesAndRegistration.Siblings.Value.Cast<object>().Single()).SiblingPerson.Forename);
        }

        [Fact]
        public void TheBalancingPennyOfACreditSharedByTwoPayersGoesOntoALargerShare()
        {
            SignInWithFeesCache();
            // The discount starts with a share of 300 and gains a second share of 200.01, 500.01
            // in all. That is one penny more than the balance of -500 passed to CalculateBalance.
            StudentChargeSummary discount = new StudentChargeSummary(Charge(1, 503, 300.0));
            ChargeSummary secondShare = Charge(2, 503, 200.01);
            discount.Charges.Add(secondShare);

            discount.CalculateBalance(-500.0, 0.0);

            // Expected: the second share becomes -200.00 and the whole discount -500.00 to two
            // decimals, so the odd penny does not stay on the smaller second share.
            Assert.Equal(-200.0, secondShare.Amount, 2);
            Assert.Equal(-500.0, discount.Amount, 2);
        }

        [Fact]
        public void AScheduleChangeKeepsTheExtraAmountOnTheFirstInstalment()
        {
            SignInWithFeesCache();
            FeesFinancialRelationship relationship = new FeesFinancialRelationship();
            FeesScheduleCollectionDates dates = new FeesScheduleCollectionDates();
            // Four instalments of 400, 300, 300 and 300 add up to the 1300 total set below, each
            // with a collection date one month after the last.
            foreach (double amount in new[] { 400.0, 300.0, 300.0, 300.0 })
            {
                FeesInstalment instalment = new FeesInstalment();
                instalment.Amount = amount;
                relationship.Instalments.Value.Add(instalment);
                FeesScheduleCollectionDate date = new FeesScheduleCollectionDate();
                date.StartDate = new DateTime(2025, 9 + dates.Value.Count, 1);
                dates.Value.Add(date);
            }
            relationship.TotalAmountAttribute.Value = 1300.0;

            // Recalculating without changing the total is expected to keep the extra 100 above the
            // even 300 on the first instalment, and the total unchanged.
            relationship.RecalculateInstalmentValue(dates, false);

            Assert.Equal(new[] { 400.0, 300.0, 300.0, 300.0 }, relationship.Instalments.Value.Cast<FeesInstalment>().Select(i => i.Amount));
            Assert.Equal(1300.0, relationship.TotalAmountAttribute.Value);
        }

        [Fact]
        public void BillPayersOfAPupilLoadWhenTheirRoleIsNotRecorded()
        {
            SignInWithFeesCache();
            FeesBillPayerStudents payers = new FeesBillPayerStudents();

            // aggregate_role is DBNull, the unrecorded role the fact's name refers to; the link is
            // still expected to load with its payer reference.
            payers.Populate(Table("payer_payfor_link_id:Int32,billable_person_id:Int32,pupil_ref,bill_payer_id:Int32,payer_ref,billing_name,aggregate_role:Int32",
                new object[] { 61, 51, "S001", 41, "P001", "Ann Smith", DBNull.Value }), FeesBillPayerStudentEnum.BillPayer);

            Assert.Equal("P001", ((FeesBillPayerStudent)payers.Value.Cast<object>().Single()).PayerRefAttribute.Value);
        }

        [Fact]
        public void APupilsOutstandingBalanceWithAPayerTakesOffThePostedPayments()
        {
            Server.SignIn();
            // Only the transaction base type table is loaded, at position 10, with id 1 coded
            // CREDIT.
            FeesBillingTests.LoadCaches((10, "transaction_base_type_id:Int32,Code,Description,active", new[] { FeesBillingTests.Row(1, "CREDIT", "Credit", "T") }));
            FeesBillPayerStudent link = new FeesBillPayerStudent();
            FeesApplyChargeBillLine tuition = new FeesApplyChargeBillLine();
            tuition.Amount = 1000.0;
            tuition.PostDateAttribute.Value = new DateTime(2025, 9, 1);
            link.FinancialRelationBillLines.Value.Add(tuition);
            // The posted payment of 400 is fully allocated and has base type 1. The expected
            // outstanding balance is the 1000 bill line less this 400, which is 600.
            link.FinancialRelationTransactions.Value.Add(new FeesTransaction(Table("Base Type Id:Int32,student_id:Int32,Amount:Double,Amount Allocated:Double,posted",
                new object[] { 1, 51, 400.0, 400.0, "T" }).Rows[0]));

            Assert.Equal(600.0, link.OSBalance.Value);
        }
    }
}
