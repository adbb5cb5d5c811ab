/*
 * Fills a Hashtable supplied by the caller with the tag strings a report template may contain,
 * each paired with a value string, and picks the set by an integer report type. The method writes
 * into the table it is given and returns nothing, so the caller owns the table and reads it after
 * the call. Report types 0 to 5 each clear the table and then add their own pairs. Any other
 * number leaves the table as it was. The class has no fields, so one instance can serve any number
 * of calls and gives the same result each time, apart from the current date.
 */
using System;
using System.Collections;
namespace SYMETRO.Processes
{
    /// <summary>
    /// Create hashtables for n.no of tags for all the reports created using sqlreportgenerator threepages.
    /// </summary>
    public class CustomTagsForReports
    {
        /// <summary>
        /// The instance holds no state and FillTags reads nothing from it, so creating one per call
        /// or sharing one across calls makes no difference.
        /// </summary>
        public CustomTagsForReports()
        {
        }

        /// <summary>
        /// filling the tags into hashtable depending upon the reporttype.
        /// </summary>
        public void FillTags(int reportType, Hashtable tagsToBeReplaced)
        {
            // Each known case starts with Clear because Hashtable.Add throws an ArgumentException
            // when the key is already present. Without the Clear, refilling a table that an
            // earlier call had populated would fail on the first repeated tag. The default branch
            // does not clear, so an unknown type such as 6 or -1 returns the table unchanged,
            // possibly still holding an earlier type's tags. A null table throws on Clear in the
            // six known cases but passes through the default branch without error.
            switch (reportType)
            {
                // Report type 1 builds 59 pairs: the 48 pairs of type 0 plus eleven more for the
                // copy payer, student id, net, VAT and due totals, payment, and detail total tags.
                // Keys are compared with the Hashtable default string equality, which is
                // case-sensitive, so a template must spell each tag exactly as written here, for
                // example StmtVATamount with a lower-case a.
                case 1:
                    // Clearing also discards any entries the caller put in the table before the
                    // call, so extra tags of the caller's own must be added after FillTags
                    // returns, not before.
                    tagsToBeReplaced.Clear();
                    // Keys are the tag text with its angle brackets written as the HTML entities
                    // &lt; and &gt;. A template must hold the tag in that encoded form for a
                    // lookup to match. A template holding a literal <<PupilName>> will not match
                    // this key.
                    tagsToBeReplaced.Add("&lt;&lt;PupilName&gt;&gt;", "all_pupil");
                    // In types 0 and 1, PupilName and BillNumber map to all_pupil and all_bill.
                    // Types 3 and 4 map the same two tags to student_name and bill_number, so a
                    // template shared between types gets different values for the same tag.
                    tagsToBeReplaced.Add("&lt;&lt;BillNumber&gt;&gt;", "all_bill");
                    // An empty string is stored here, not left out. A lookup of this tag therefore
                    // finds the key and returns an empty string, and ContainsKey reports true.
                    tagsToBeReplaced.Add("&lt;&lt;DetailPupilName_BillNumber&gt;&gt;", "");
                    tagsToBeReplaced.Add("&lt;&lt;PayerReference&gt;&gt;", "payer_ref");
                    tagsToBeReplaced.Add("&lt;&lt;PayerName&gt;&gt;", "payer_name");
                    tagsToBeReplaced.Add("&lt;&lt;PupilReference&gt;&gt;", "pupil_ref");
                    tagsToBeReplaced.Add("&lt;&lt;BillId&gt;&gt;", "bill_id");
                    tagsToBeReplaced.Add("&lt;&lt;BillDate&gt;&gt;", "bill_date");
                    tagsToBeReplaced.Add("&lt;&lt;House&gt;&gt;", "house");
                    tagsToBeReplaced.Add("&lt;&lt;Form&gt;&gt;", "form");
                    tagsToBeReplaced.Add("&lt;&lt;Boarder&gt;&gt;", "boarder");
                    tagsToBeReplaced.Add("&lt;&lt;Term&gt;&gt;", "term");
                    tagsToBeReplaced.Add("&lt;&lt;PaymentType&gt;&gt;", "payment_type");
                    tagsToBeReplaced.Add("&lt;&lt;GiroNumber&gt;&gt;", "giro_number");
                    // This is the only value computed at call time. It is the local date from
                    // DateTime.Now, formatted as a two-digit day, a two-digit month and a
                    // four-digit year joined by literal hyphens. The string is fixed when FillTags
                    // runs, so a table kept past midnight still carries the earlier day. Types 0,
                    // 3 and 4 repeat the same expression.
                    tagsToBeReplaced.Add("&lt;&lt;SystemDate&gt;&gt;", DateTime.Now.ToString("dd-MM-yyyy"));
                    tagsToBeReplaced.Add("&lt;&lt;DetailChargeDate&gt;&gt;", "charge_date");
                    tagsToBeReplaced.Add("&lt;&lt;DetailChargeDescription&gt;&gt;", "charge_description");
                    tagsToBeReplaced.Add("&lt;&lt;DetailChargeCode&gt;&gt;", "charge_code");
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATRate&gt;&gt;", "vat_rate");
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATAmount&gt;&gt;", "vat_amount");
                    tagsToBeReplaced.Add("&lt;&lt;DetailAmount&gt;&gt;", "amount");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSummarise_ExtrasAs&gt;&gt;", "summarise_extra_as");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSummariseTo&gt;&gt;", "summarise_to");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSummariseOn&gt;&gt;", "summarise_on");
                    tagsToBeReplaced.Add("&lt;&lt;DetailGrossTotal&gt;&gt;", "grosstotal");
                    // Some values, like this one, repeat the tag name itself instead of using a
                    // lower-case underscore name. Both styles are mixed within every set, and the
                    // table stores each value only as a plain string.
                    tagsToBeReplaced.Add("&lt;&lt;DetailChargeDateHeading&gt;&gt;", "DetailChargeDateHeading");
                    tagsToBeReplaced.Add("&lt;&lt;BillNotes&gt;&gt;", "bill_notes");
                    tagsToBeReplaced.Add("&lt;&lt;DirectDebitInstructions&gt;&gt;", "direct_debit_instructions");
                    tagsToBeReplaced.Add("&lt;&lt;TotalBillAmount&gt;&gt;", "totalbillamount");
                    // The slash in B/F is part of the key, so a template must contain it in the
                    // same place for the lookup to match.
                    tagsToBeReplaced.Add("&lt;&lt;TotalBalanceB/FHeading&gt;&gt;", "TotalBalanceB/FHeading");
                    // This tag and OutstandingBalance below both map to bf_balance. A Hashtable
                    // accepts duplicate values and requires only the keys to differ, so two
                    // distinct tags here yield the same string.
                    tagsToBeReplaced.Add("&lt;&lt;TotalBalanceB/FValue&gt;&gt;", "bf_balance");
                    // This pair is stored with an empty value, like DetailPupilName_BillNumber
                    // above.
                    tagsToBeReplaced.Add("&lt;&lt;TotalChargeAmount&gt;&gt;", "");
                    tagsToBeReplaced.Add("&lt;&lt;TotalVATAmount&gt;&gt;", "TotalVATAmount");
                    tagsToBeReplaced.Add("&lt;&lt;OutstandingBalance&gt;&gt;", "bf_balance");
                    tagsToBeReplaced.Add("&lt;&lt;AdditionalPaymentDate&gt;&gt;", "Payment_Date");
                    tagsToBeReplaced.Add("&lt;&lt;AdditionalDDAmount&gt;&gt;", "dd_amount");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransDate&gt;&gt;", "transaction_date");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransactionType&gt;&gt;", "transaction_type");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransactionTypeabb&gt;&gt;", "transaction_type_abb");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransDesc&gt;&gt;", "transaction_reference");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransAmount&gt;&gt;", "transaction_amount");
                    // This value is the same vat_amount string used by DetailVATAmount above.
                    tagsToBeReplaced.Add("&lt;&lt;StmtVATamount&gt;&gt;", "vat_amount");
                    tagsToBeReplaced.Add("&lt;&lt;PayerAddress&gt;&gt;", "payer_address");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSubTotalDescription&gt;&gt;", "charge_code_type");
                    // The subtotal description tag and the subtotal value tag both map to
                    // charge_code_type.
                    tagsToBeReplaced.Add("&lt;&lt;DetailSubTotalValue&gt;&gt;", "charge_code_type");
                    tagsToBeReplaced.Add("&lt;&lt;TotalBalance&gt;&gt;", "finalbillamount");
                    // The copy payer tags from here on, together with the tags after them, are
                    // what type 1 adds beyond type 0. CopyPayerAddress maps to payer_address here
                    // and in type 4, but to copypayer_address in type 3.
                    tagsToBeReplaced.Add("&lt;&lt;CopyPayerReference&gt;&gt;", "copy_payer_ref");
                    tagsToBeReplaced.Add("&lt;&lt;CopyPayerName&gt;&gt;", "copy_payer_name");
                    tagsToBeReplaced.Add("&lt;&lt;CopyPayerAddress&gt;&gt;", "payer_address");
                    tagsToBeReplaced.Add("&lt;&lt;StudentId&gt;&gt;", "student_id");
                    tagsToBeReplaced.Add("&lt;&lt;NetTotal&gt;&gt;", "NetTotal");
                    tagsToBeReplaced.Add("&lt;&lt;VATTotal&gt;&gt;", "VATTotal");
                    tagsToBeReplaced.Add("&lt;&lt;TotalDue&gt;&gt;", "TotalDue");
                    tagsToBeReplaced.Add("&lt;&lt;PaymentBy&gt;&gt;", "PaymentBy");
                    tagsToBeReplaced.Add("&lt;&lt;PaymentAmount&gt;&gt;", "PaymentAmount");
                    tagsToBeReplaced.Add("&lt;&lt;DetailTotalDescription&gt;&gt;", "DetailTotalDescription");
                    tagsToBeReplaced.Add("&lt;&lt;DetailTotalValue&gt;&gt;", "DetailTotalValue");
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATRateHeading&gt;&gt;", "DetailVATRateHeading");
                    // This is the last of the 59 pairs. The two heading tags come last here but
                    // earlier in types 0 and 3. The order makes no difference, because a Hashtable
                    // keeps no insertion order when it is enumerated.
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATAmountHeading&gt;&gt;", "DetailVATAmountHeading");

                    // Each case is written out in full and shares nothing with the others. A
                    // change to a tag used by several report types must therefore be repeated in
                    // every case that adds it.
                    break;

                // Report type 0 builds 48 pairs. They are the same keys and values as type 1,
                // without the copy payer, student id, totals, payment and detail total tags.
                case 0:
                    tagsToBeReplaced.Clear();
                    tagsToBeReplaced.Add("&lt;&lt;PupilName&gt;&gt;", "all_pupil");
                    tagsToBeReplaced.Add("&lt;&lt;BillNumber&gt;&gt;", "all_bill");
                    // This empty-valued tag appears in types 0, 1 and 4 but not in type 3.
                    tagsToBeReplaced.Add("&lt;&lt;DetailPupilName_BillNumber&gt;&gt;", "");
                    tagsToBeReplaced.Add("&lt;&lt;PayerReference&gt;&gt;", "payer_ref");
                    tagsToBeReplaced.Add("&lt;&lt;PayerName&gt;&gt;", "payer_name");
                    tagsToBeReplaced.Add("&lt;&lt;PupilReference&gt;&gt;", "pupil_ref");
                    tagsToBeReplaced.Add("&lt;&lt;BillId&gt;&gt;", "bill_id");
                    tagsToBeReplaced.Add("&lt;&lt;BillDate&gt;&gt;", "bill_date");
                    tagsToBeReplaced.Add("&lt;&lt;House&gt;&gt;", "house");
                    tagsToBeReplaced.Add("&lt;&lt;Form&gt;&gt;", "form");
                    tagsToBeReplaced.Add("&lt;&lt;Boarder&gt;&gt;", "boarder");
                    tagsToBeReplaced.Add("&lt;&lt;Term&gt;&gt;", "term");
                    tagsToBeReplaced.Add("&lt;&lt;PaymentType&gt;&gt;", "payment_type");
                    tagsToBeReplaced.Add("&lt;&lt;GiroNumber&gt;&gt;", "giro_number");
                    tagsToBeReplaced.Add("&lt;&lt;SystemDate&gt;&gt;", DateTime.Now.ToString("dd-MM-yyyy"));
                    tagsToBeReplaced.Add("&lt;&lt;DetailChargeDate&gt;&gt;", "charge_date");
                    tagsToBeReplaced.Add("&lt;&lt;DetailChargeDescription&gt;&gt;", "charge_description");
                    tagsToBeReplaced.Add("&lt;&lt;DetailChargeCode&gt;&gt;", "charge_code");
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATRate&gt;&gt;", "vat_rate");
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATAmount&gt;&gt;", "vat_amount");
                    tagsToBeReplaced.Add("&lt;&lt;DetailAmount&gt;&gt;", "amount");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSummarise_ExtrasAs&gt;&gt;", "summarise_extra_as");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSummariseTo&gt;&gt;", "summarise_to");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSummariseOn&gt;&gt;", "summarise_on");
                    tagsToBeReplaced.Add("&lt;&lt;DetailGrossTotal&gt;&gt;", "grosstotal");
                    tagsToBeReplaced.Add("&lt;&lt;DetailChargeDateHeading&gt;&gt;", "DetailChargeDateHeading");
                    tagsToBeReplaced.Add("&lt;&lt;BillNotes&gt;&gt;", "bill_notes");
                    tagsToBeReplaced.Add("&lt;&lt;DirectDebitInstructions&gt;&gt;", "direct_debit_instructions");
                    tagsToBeReplaced.Add("&lt;&lt;TotalBillAmount&gt;&gt;", "totalbillamount");
                    tagsToBeReplaced.Add("&lt;&lt;TotalBalanceB/FHeading&gt;&gt;", "TotalBalanceB/FHeading");
                    tagsToBeReplaced.Add("&lt;&lt;TotalBalanceB/FValue&gt;&gt;", "bf_balance");
                    tagsToBeReplaced.Add("&lt;&lt;TotalChargeAmount&gt;&gt;", "");
                    tagsToBeReplaced.Add("&lt;&lt;TotalVATAmount&gt;&gt;", "TotalVATAmount");
                    tagsToBeReplaced.Add("&lt;&lt;OutstandingBalance&gt;&gt;", "bf_balance");
                    tagsToBeReplaced.Add("&lt;&lt;AdditionalPaymentDate&gt;&gt;", "Payment_Date");
                    tagsToBeReplaced.Add("&lt;&lt;AdditionalDDAmount&gt;&gt;", "dd_amount");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransDate&gt;&gt;", "transaction_date");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransactionType&gt;&gt;", "transaction_type");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransactionTypeabb&gt;&gt;", "transaction_type_abb");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransDesc&gt;&gt;", "transaction_reference");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransAmount&gt;&gt;", "transaction_amount");
                    tagsToBeReplaced.Add("&lt;&lt;StmtVATamount&gt;&gt;", "vat_amount");
                    tagsToBeReplaced.Add("&lt;&lt;PayerAddress&gt;&gt;", "payer_address");
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATRateHeading&gt;&gt;", "DetailVATRateHeading");
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATAmountHeading&gt;&gt;", "DetailVATAmountHeading");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSubTotalDescription&gt;&gt;", "charge_code_type");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSubTotalValue&gt;&gt;", "charge_code_type");
                    // A template made for type 1 that uses NetTotal or CopyPayerName finds no key
                    // when the table is filled as type 0. Reading such a missing key through the
                    // Hashtable indexer returns null rather than throwing.
                    tagsToBeReplaced.Add("&lt;&lt;TotalBalance&gt;&gt;", "finalbillamount");

                    break;

                // Report type 3 builds 49 pairs. It takes the type 0 set, drops
                // DetailPupilName_BillNumber, and adds CopyPayerName and CopyPayerAddress but not
                // CopyPayerReference. It also maps PupilName and BillNumber to student_name and
                // bill_number instead of all_pupil and all_bill.
                case 3:
                    tagsToBeReplaced.Clear();
                    tagsToBeReplaced.Add("&lt;&lt;PayerReference&gt;&gt;", "payer_ref");
                    tagsToBeReplaced.Add("&lt;&lt;CopyPayerName&gt;&gt;", "copy_payer_name");
                    tagsToBeReplaced.Add("&lt;&lt;PayerName&gt;&gt;", "payer_name");
                    tagsToBeReplaced.Add("&lt;&lt;PupilReference&gt;&gt;", "pupil_ref");
                    tagsToBeReplaced.Add("&lt;&lt;PupilName&gt;&gt;", "student_name");
                    tagsToBeReplaced.Add("&lt;&lt;BillNumber&gt;&gt;", "bill_number");
                    tagsToBeReplaced.Add("&lt;&lt;BillId&gt;&gt;", "bill_id");
                    tagsToBeReplaced.Add("&lt;&lt;BillDate&gt;&gt;", "bill_date");
                    tagsToBeReplaced.Add("&lt;&lt;House&gt;&gt;", "house");
                    tagsToBeReplaced.Add("&lt;&lt;Form&gt;&gt;", "form");
                    tagsToBeReplaced.Add("&lt;&lt;Boarder&gt;&gt;", "boarder");
                    tagsToBeReplaced.Add("&lt;&lt;Term&gt;&gt;", "term");
                    tagsToBeReplaced.Add("&lt;&lt;PaymentType&gt;&gt;", "payment_type");
                    tagsToBeReplaced.Add("&lt;&lt;GiroNumber&gt;&gt;", "giro_number");
                    tagsToBeReplaced.Add("&lt;&lt;SystemDate&gt;&gt;", DateTime.Now.ToString("dd-MM-yyyy"));
                    tagsToBeReplaced.Add("&lt;&lt;DetailChargeDate&gt;&gt;", "charge_date");
                    tagsToBeReplaced.Add("&lt;&lt;DetailChargeDescription&gt;&gt;", "charge_description");
                    tagsToBeReplaced.Add("&lt;&lt;DetailChargeCode&gt;&gt;", "charge_code");
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATRate&gt;&gt;", "vat_rate");
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATAmount&gt;&gt;", "vat_amount");
                    tagsToBeReplaced.Add("&lt;&lt;DetailAmount&gt;&gt;", "amount");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSummarise_ExtrasAs&gt;&gt;", "summarise_extra_as");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSummariseTo&gt;&gt;", "summarise_to");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSummariseOn&gt;&gt;", "summarise_on");
                    tagsToBeReplaced.Add("&lt;&lt;DetailGrossTotal&gt;&gt;", "grosstotal");
                    tagsToBeReplaced.Add("&lt;&lt;DetailChargeDateHeading&gt;&gt;", "DetailChargeDateHeading");
                    tagsToBeReplaced.Add("&lt;&lt;BillNotes&gt;&gt;", "bill_notes");
                    tagsToBeReplaced.Add("&lt;&lt;DirectDebitInstructions&gt;&gt;", "direct_debit_instructions");
                    tagsToBeReplaced.Add("&lt;&lt;TotalBillAmount&gt;&gt;", "totalbillamount");
                    tagsToBeReplaced.Add("&lt;&lt;TotalBalanceB/FHeading&gt;&gt;", "TotalBalanceB/FHeading");
                    tagsToBeReplaced.Add("&lt;&lt;TotalBalanceB/FValue&gt;&gt;", "bf_balance");
                    tagsToBeReplaced.Add("&lt;&lt;TotalChargeAmount&gt;&gt;", "");
                    tagsToBeReplaced.Add("&lt;&lt;TotalVATAmount&gt;&gt;", "TotalVATAmount");
                    tagsToBeReplaced.Add("&lt;&lt;OutstandingBalance&gt;&gt;", "bf_balance");
                    tagsToBeReplaced.Add("&lt;&lt;AdditionalPaymentDate&gt;&gt;", "Payment_Date");
                    tagsToBeReplaced.Add("&lt;&lt;AdditionalDDAmount&gt;&gt;", "dd_amount");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransDate&gt;&gt;", "transaction_date");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransactionType&gt;&gt;", "transaction_type");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransactionTypeabb&gt;&gt;", "transaction_type_abb");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransDesc&gt;&gt;", "transaction_reference");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransAmount&gt;&gt;", "transaction_amount");
                    tagsToBeReplaced.Add("&lt;&lt;StmtVATamount&gt;&gt;", "vat_amount");
                    // In types 1 and 4, CopyPayerAddress gives payer_address, but here it gives
                    // copypayer_address, so the same tag resolves to different values depending on
                    // the type.
                    tagsToBeReplaced.Add("&lt;&lt;CopyPayerAddress&gt;&gt;", "copypayer_address");
                    tagsToBeReplaced.Add("&lt;&lt;PayerAddress&gt;&gt;", "payer_address");
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATRateHeading&gt;&gt;", "DetailVATRateHeading");
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATAmountHeading&gt;&gt;", "DetailVATAmountHeading");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSubTotalDescription&gt;&gt;", "charge_code_type");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSubTotalValue&gt;&gt;", "charge_code_type");
                    tagsToBeReplaced.Add("&lt;&lt;TotalBalance&gt;&gt;", "finalbillamount");
                    break;

                // Report type 4 builds 61 pairs: the type 1 set with PupilName and BillNumber
                // switched to student_name and bill_number, plus AllPupil and AllBill. Those two
                // keep the all_pupil and all_bill values under keys of their own, so a template
                // for this type can use both the per-student values and the all values.
                case 4:
                    tagsToBeReplaced.Clear();
                    tagsToBeReplaced.Add("&lt;&lt;AllPupil&gt;&gt;", "all_pupil");
                    tagsToBeReplaced.Add("&lt;&lt;AllBill&gt;&gt;", "all_bill");                    
                    tagsToBeReplaced.Add("&lt;&lt;DetailPupilName_BillNumber&gt;&gt;", "");
                    tagsToBeReplaced.Add("&lt;&lt;PayerReference&gt;&gt;", "payer_ref");
                    tagsToBeReplaced.Add("&lt;&lt;PayerName&gt;&gt;", "payer_name");
                    tagsToBeReplaced.Add("&lt;&lt;PupilReference&gt;&gt;", "pupil_ref");
                    tagsToBeReplaced.Add("&lt;&lt;PupilName&gt;&gt;", "student_name");
                    tagsToBeReplaced.Add("&lt;&lt;BillNumber&gt;&gt;", "bill_number");
                    tagsToBeReplaced.Add("&lt;&lt;BillId&gt;&gt;", "bill_id");
                    tagsToBeReplaced.Add("&lt;&lt;BillDate&gt;&gt;", "bill_date");
                    tagsToBeReplaced.Add("&lt;&lt;House&gt;&gt;", "house");
                    tagsToBeReplaced.Add("&lt;&lt;Form&gt;&gt;", "form");
                    tagsToBeReplaced.Add("&lt;&lt;Boarder&gt;&gt;", "boarder");
                    tagsToBeReplaced.Add("&lt;&lt;Term&gt;&gt;", "term");
                    tagsToBeReplaced.Add("&lt;&lt;PaymentType&gt;&gt;", "payment_type");
                    tagsToBeReplaced.Add("&lt;&lt;GiroNumber&gt;&gt;", "giro_number");
                    tagsToBeReplaced.Add("&lt;&lt;SystemDate&gt;&gt;", DateTime.Now.ToString("dd-MM-yyyy"));
                    tagsToBeReplaced.Add("&lt;&lt;DetailChargeDate&gt;&gt;", "charge_date");
                    tagsToBeReplaced.Add("&lt;&lt;DetailChargeDescription&gt;&gt;", "charge_description");
                    tagsToBeReplaced.Add("&lt;&lt;DetailChargeCode&gt;&gt;", "charge_code");
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATRate&gt;&gt;", "vat_rate");
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATAmount&gt;&gt;", "vat_amount");
                    tagsToBeReplaced.Add("&lt;&lt;DetailAmount&gt;&gt;", "amount");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSummarise_ExtrasAs&gt;&gt;", "summarise_extra_as");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSummariseTo&gt;&gt;", "summarise_to");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSummariseOn&gt;&gt;", "summarise_on");
                    tagsToBeReplaced.Add("&lt;&lt;DetailGrossTotal&gt;&gt;", "grosstotal");
                    tagsToBeReplaced.Add("&lt;&lt;DetailChargeDateHeading&gt;&gt;", "DetailChargeDateHeading");
                    tagsToBeReplaced.Add("&lt;&lt;BillNotes&gt;&gt;", "bill_notes");
                    tagsToBeReplaced.Add("&lt;&lt;DirectDebitInstructions&gt;&gt;", "direct_debit_instructions");
                    tagsToBeReplaced.Add("&lt;&lt;TotalBillAmount&gt;&gt;", "totalbillamount");
                    tagsToBeReplaced.Add("&lt;&lt;TotalBalanceB/FHeading&gt;&gt;", "TotalBalanceB/FHeading");
                    tagsToBeReplaced.Add("&lt;&lt;TotalBalanceB/FValue&gt;&gt;", "bf_balance");
                    tagsToBeReplaced.Add("&lt;&lt;TotalChargeAmount&gt;&gt;", "");
                    tagsToBeReplaced.Add("&lt;&lt;TotalVATAmount&gt;&gt;", "TotalVATAmount");
                    tagsToBeReplaced.Add("&lt;&lt;OutstandingBalance&gt;&gt;", "bf_balance");
                    tagsToBeReplaced.Add("&lt;&lt;AdditionalPaymentDate&gt;&gt;", "Payment_Date");
                    tagsToBeReplaced.Add("&lt;&lt;AdditionalDDAmount&gt;&gt;", "dd_amount");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransDate&gt;&gt;", "transaction_date");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransactionType&gt;&gt;", "transaction_type");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransactionTypeabb&gt;&gt;", "transaction_type_abb");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransDesc&gt;&gt;", "transaction_reference");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransAmount&gt;&gt;", "transaction_amount");
                    tagsToBeReplaced.Add("&lt;&lt;StmtVATamount&gt;&gt;", "vat_amount");
                    tagsToBeReplaced.Add("&lt;&lt;PayerAddress&gt;&gt;", "payer_address");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSubTotalDescription&gt;&gt;", "charge_code_type");
                    tagsToBeReplaced.Add("&lt;&lt;DetailSubTotalValue&gt;&gt;", "charge_code_type");
                    tagsToBeReplaced.Add("&lt;&lt;TotalBalance&gt;&gt;", "finalbillamount");
                    tagsToBeReplaced.Add("&lt;&lt;CopyPayerReference&gt;&gt;", "copy_payer_ref");
                    tagsToBeReplaced.Add("&lt;&lt;CopyPayerName&gt;&gt;", "copy_payer_name");
                    tagsToBeReplaced.Add("&lt;&lt;CopyPayerAddress&gt;&gt;", "payer_address");
                    tagsToBeReplaced.Add("&lt;&lt;StudentId&gt;&gt;", "student_id");
                    tagsToBeReplaced.Add("&lt;&lt;NetTotal&gt;&gt;", "NetTotal");
                    tagsToBeReplaced.Add("&lt;&lt;VATTotal&gt;&gt;", "VATTotal");
                    tagsToBeReplaced.Add("&lt;&lt;TotalDue&gt;&gt;", "TotalDue");
                    tagsToBeReplaced.Add("&lt;&lt;PaymentBy&gt;&gt;", "PaymentBy");
                    tagsToBeReplaced.Add("&lt;&lt;PaymentAmount&gt;&gt;", "PaymentAmount");
                    tagsToBeReplaced.Add("&lt;&lt;DetailTotalDescription&gt;&gt;", "DetailTotalDescription");
                    tagsToBeReplaced.Add("&lt;&lt;DetailTotalValue&gt;&gt;", "DetailTotalValue");
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATRateHeading&gt;&gt;", "DetailVATRateHeading");
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATAmountHeading&gt;&gt;", "DetailVATAmountHeading");
                    break;

                // Report type 2 builds 23 pairs with its own naming. Transaction tags use the
                // Detail prefix, such as DetailTransactionDate, where the other bill sets use
                // Stmt. The brought-forward tag is BFBalance rather than TotalBalanceB/FValue, and
                // PupilName maps to pupil_name. No SystemDate pair is added.
                case 2:
                    tagsToBeReplaced.Clear();
                    tagsToBeReplaced.Add("&lt;&lt;PupilName&gt;&gt;", "pupil_name");
                    // DetailHouse and House both map to house, so a template using either spelling
                    // finds a value.
                    tagsToBeReplaced.Add("&lt;&lt;DetailHouse&gt;&gt;", "house");
                    tagsToBeReplaced.Add("&lt;&lt;House&gt;&gt;", "house");
                    tagsToBeReplaced.Add("&lt;&lt;DetailForm&gt;&gt;", "form");
                    tagsToBeReplaced.Add("&lt;&lt;DetailBoarder&gt;&gt;", "boarder");
                    tagsToBeReplaced.Add("&lt;&lt;PayerName&gt;&gt;", "payer_name");
                    tagsToBeReplaced.Add("&lt;&lt;PayerAddress&gt;&gt;", "payer_address");
                    tagsToBeReplaced.Add("&lt;&lt;BillDate&gt;&gt;", "bill_date");
                    tagsToBeReplaced.Add("&lt;&lt;Term&gt;&gt;", "term");
                    tagsToBeReplaced.Add("&lt;&lt;PayerReference&gt;&gt;", "payer_ref");
                    tagsToBeReplaced.Add("&lt;&lt;PupilReference&gt;&gt;", "pupil_ref");
                    tagsToBeReplaced.Add("&lt;&lt;DetailTransactionType&gt;&gt;", "transaction_type");
                    tagsToBeReplaced.Add("&lt;&lt;DetailTransactionTypeabb&gt;&gt;", "transaction_type_abb");
                    // The lower-case r in reference is part of the key and must match the template
                    // exactly.
                    tagsToBeReplaced.Add("&lt;&lt;DetailTransactionreference&gt;&gt;", "transaction_reference");
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATAmount&gt;&gt;", "vat_amount");
                    tagsToBeReplaced.Add("&lt;&lt;DetailBalance&gt;&gt;", "balance");
                    tagsToBeReplaced.Add("&lt;&lt;DetailTransactionDate&gt;&gt;", "transaction_date");
                    tagsToBeReplaced.Add("&lt;&lt;DetailVATRate&gt;&gt;", "vat_rate");
                    tagsToBeReplaced.Add("&lt;&lt;BillNotes&gt;&gt;", "bill_notes");
                    // The value is stored in mixed case as amountOutstanding. Any comparison a
                    // reader makes on this string sees it exactly as written.
                    tagsToBeReplaced.Add("&lt;&lt;AmountOutstanding&gt;&gt;", "amountOutstanding");
                    // TotalStmtBalance is stored with an empty value, so a lookup of it finds the
                    // key and returns an empty string.
                    tagsToBeReplaced.Add("&lt;&lt;TotalStmtBalance&gt;&gt;", "");
                    tagsToBeReplaced.Add("&lt;&lt;StatementDate&gt;&gt;", "StatementDate");
                    tagsToBeReplaced.Add("&lt;&lt;BFBalance&gt;&gt;", "bf_balance");
                    break;

                // Report type 5 builds the smallest set, 9 pairs. It holds only the statement
                // transaction tags and the two brought-forward balance tags from the bill sets,
                // each with the value it has there. Payer, pupil, bill and date tags are absent,
                // so lookups of them return null.
                case 5:
                    tagsToBeReplaced.Clear();
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransDate&gt;&gt;", "transaction_date");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransDesc&gt;&gt;", "transaction_reference");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransAmount&gt;&gt;", "transaction_amount");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransactionTypeabb&gt;&gt;", "transaction_type_abb");
                    tagsToBeReplaced.Add("&lt;&lt;StmtVATamount&gt;&gt;", "vat_amount");
                    tagsToBeReplaced.Add("&lt;&lt;StmtTransactionType&gt;&gt;", "transaction_type");
                    tagsToBeReplaced.Add("&lt;&lt;OutstandingBalance&gt;&gt;", "bf_balance");
                    tagsToBeReplaced.Add("&lt;&lt;TotalBalanceB/FHeading&gt;&gt;", "TotalBalanceB/FHeading");
                    // As in the bill sets, OutstandingBalance and TotalBalanceB/FValue both map to
                    // bf_balance here.
                    tagsToBeReplaced.Add("&lt;&lt;TotalBalanceB/FValue&gt;&gt;", "bf_balance");
                    break;

                // Any other report type lands here and returns without clearing or adding
                // anything. The caller then sees whatever the table held before the call.
                default:
                    break;
            }
        }
    }
}
