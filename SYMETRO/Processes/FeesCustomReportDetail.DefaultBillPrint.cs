/*
 * Reads a fixed XML file of billing data into six DataTables and passes them, as one DataSet, to
 * GetDefaultReport to print bills. The text is never parsed as XML. For each kind of block, a loop
 * counts that block's start tags in an unchanged copy of the text. Each pass then cuts the first
 * remaining block out of a working string, pulls each field out with a regex, adds one row, and
 * deletes that block so the next pass finds the next one. Bill blocks are read first, then totals,
 * transactions, brought-forward balances, direct debit details and email data. The tables go into
 * the DataSet in an order that differs from this parse order.
 */
#region Dependencies

using System;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using SYMETRO.Entities;

#endregion

namespace SYMETRO.Processes
{
        public sealed partial class FeesCustomReportDetail : ProcessBase, IValidateable
        {
            /// <summary>
            /// Takes no arguments and returns nothing: all input comes from the file and all output
            /// goes to GetDefaultReport. Rows below are filled by column index, not by name.
            /// Inserting, removing or moving a column in any table therefore shifts the meaning of
            /// every later index assignment into that table.
            /// </summary>
            public void TestDefaultPrintForBills()
            {
                // The path is fixed, so a missing file makes the constructor throw before any
                // table is built. ReadToEnd then loads the whole file into one string.
                StreamReader io = new StreamReader("C:\\Trans.xml");
                string xml = io.ReadToEnd();
                // The reader is closed right after the read, so the file is released before the
                // long parse begins.
                io.Close();

                // sbXML keeps the untouched text and is only read through ToString, to count start
                // tags. xml is the working copy, and each loop shrinks it as blocks are removed.
                StringBuilder sbXML = new StringBuilder(xml);

                // Bill rows are written by position: 0 payer id, 1 student_id, 2 payer-student
                // link id, 3 all_pupil, 4 student_name, 8 pupil_ref, 9 payer_name, 10
                // payer_address, 11 payer_ref, 12 charge_date, 13 charge_description, 14 all_bill,
                // 16 bill_date, 17 term, 18 vat_rate, 19 vat_amount, 20 amount, 23 payment_type,
                // 24 giro_number, 25 bill id, 26 charge_code, 27 charge code type, 28
                // summarise_extra_as, 30 summarise_on, 31 sequenceId, 32 email_bill. Indexes 5, 6,
                // 7, 15, 21, 22, 29, 33 and 34 are never set here and stay DBNull.
                System.Data.DataTable dtBills = new System.Data.DataTable();
                dtBills.Columns.Add(FeesCustomReportDetail.COLUMN_NAME_FOR_PAYER_ID);
                dtBills.Columns.Add("student_id");
                dtBills.Columns.Add(FeesCustomReportDetail.COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID);
                dtBills.Columns.Add("all_pupil");
                dtBills.Columns.Add("student_name");
                dtBills.Columns.Add("house");
                dtBills.Columns.Add("form");
                dtBills.Columns.Add("boarder");
                dtBills.Columns.Add("pupil_ref");
                dtBills.Columns.Add("payer_name");
                dtBills.Columns.Add("payer_address");
                dtBills.Columns.Add("payer_ref");
                dtBills.Columns.Add("charge_date");
                dtBills.Columns.Add("charge_description");
                dtBills.Columns.Add("all_bill");
                dtBills.Columns.Add("bill_number");
                dtBills.Columns.Add("bill_date");
                dtBills.Columns.Add("term");
                dtBills.Columns.Add("vat_rate");
                // vat_amount and amount are the only typed columns in this table; every other
                // column defaults to string. When a string is assigned to them, the DataRow
                // converts it to decimal, so text that does not parse as a number makes the
                // assignment throw.
                DataColumn vat_amount = new DataColumn("vat_amount");
                vat_amount.DataType = System.Type.GetType("System.Decimal");
                dtBills.Columns.Add(vat_amount);
                DataColumn amount = new DataColumn("amount");
                amount.DataType = System.Type.GetType("System.Decimal");
                dtBills.Columns.Add(amount);
                dtBills.Columns.Add("bill_notes");
                dtBills.Columns.Add("direct_debit_instructions");
                dtBills.Columns.Add("payment_type");
                dtBills.Columns.Add("giro_number");
                dtBills.Columns.Add(FeesCustomReportDetail.COLUMN_NAME_FOR_BILL_ID);
                dtBills.Columns.Add("charge_code");
                dtBills.Columns.Add(FeesCustomReportDetail.COLUMN_NAME_FOR_CHARGE_CODE_TYPE);
                dtBills.Columns.Add("summarise_extra_as");
                dtBills.Columns.Add("summarise_to");
                dtBills.Columns.Add("summarise_on");
                dtBills.Columns.Add("sequenceId");
                dtBills.Columns.Add("email_bill");
                dtBills.Columns.Add("year_group");
                dtBills.Columns.Add("tier");
                
                // Holds one row per transaction block. Index 0 is the link id and 1 the payer id,
                // the reverse of the bills table, where the payer id is 0 and the link id is 2.
                // vat_amount here has no DataType, so it stays text, unlike the bills column of
                // the same name.
                DataTable dtBalances = new DataTable();
                dtBalances.Columns.Add(FeesCustomReportDetail.COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID);
                dtBalances.Columns.Add(FeesCustomReportDetail.COLUMN_NAME_FOR_PAYER_ID);
                dtBalances.Columns.Add("transaction_type");
                dtBalances.Columns.Add("transaction_amount");
                dtBalances.Columns.Add("transaction_date");
                dtBalances.Columns.Add("transaction_reference");
                dtBalances.Columns.Add("transaction_type_abb");
                dtBalances.Columns.Add("vat_amount");

                // Holds one row per brought-forward block: link id, payer id and bf_balance, all
                // stored as strings.
                DataTable dtBalances1 = new DataTable();
                dtBalances1.Columns.Add(FeesCustomReportDetail.COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID);
                dtBalances1.Columns.Add(FeesCustomReportDetail.COLUMN_NAME_FOR_PAYER_ID);
                dtBalances1.Columns.Add("bf_balance");

                // Holds direct debit details, keyed only by the payer-student link id; unlike the
                // other tables it has no payer id column.
                DataTable dtDdInfo = new DataTable();
                dtDdInfo.Columns.Add(FeesCustomReportDetail.COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID);
                dtDdInfo.Columns.Add("payment_date");
                dtDdInfo.Columns.Add("dd_amount");

                // Holds one row per totals block. The column names are all lower case, but the
                // tags read into them mix case, so tags and columns are linked only by index.
                DataTable dtValidateData = new DataTable();
                dtValidateData.Columns.Add("noofbills");
                dtValidateData.Columns.Add("fees_total");
                dtValidateData.Columns.Add("extras_total");
                dtValidateData.Columns.Add("credit_total");
                dtValidateData.Columns.Add("credit_extras");

                // Holds one row per email block. The payer and pupil references may be missing
                // from a block, in which case those columns stay DBNull.
                DataTable dtMail = new DataTable();
                dtMail.Columns.Add("email_address");
                dtMail.Columns.Add("person_id");
                dtMail.Columns.Add("student_id");
                dtMail.Columns.Add("payer_ref");
                dtMail.Columns.Add("pupil_ref");


                // Holds the current bill block. It is not cleared between passes, so when a pass
                // finds no block, the previous block's text is parsed again.
                string sActualString = "";

                // The start tag constant is used as a regex pattern, so any regex metacharacters
                // in it would be interpreted, not matched literally. The match count sets how many
                // bill rows are built. It is taken from the original text, so blocks removed
                // during the loop do not change it.
                Regex regStart = new System.Text.RegularExpressions.Regex(START_DATATABLE_TAG);
                MatchCollection mtchcoll_start = regStart.Matches(sbXML.ToString());
                int sStartTagPos = 0;
                int sEndTagPos = 0;
                for (int loopcnt = 0; loopcnt < mtchcoll_start.Count; loopcnt++)
                {
                    // Searching the shrinking working string finds the first block not yet
                    // removed. For example, with three bill blocks, pass one takes block one and
                    // deletes it, and pass two then finds block two first.
                    sStartTagPos = xml.IndexOf(START_DATATABLE_TAG);
                    sEndTagPos = xml.IndexOf(END_DATATABLE_TAG);

                    if (sStartTagPos >= 0 && sStartTagPos <= xml.Length && (sEndTagPos - sStartTagPos) + 7 >= 0 && ((sEndTagPos - sStartTagPos) + 7) <= xml.Length)
                    {
                        // The cut starts at the start tag and runs eight characters past where the
                        // first end tag begins. Because only the first end tag in the working
                        // string is used, it must belong to the same block as the first start tag.
                        sActualString = xml.Substring(sStartTagPos, (sEndTagPos - sStartTagPos) + 8);
                    }

                    // A new row is made for each counted start tag. It is added to dtBills at the
                    // end of the pass even when optional fields were not found.
                    DataRow dr_bill = dtBills.NewRow();


                    // The lazy +? stops at the first closing tag. The character class has no line
                    // break, so a value that spans lines finds no match. "&amp;" inside the
                    // brackets is only the single chars &, a, m, p and ;, not an entity. Indexing
                    // [0] with no Count check means every bill block must contain this tag, or the
                    // access throws.
                    Regex regNewpayer_id = new System.Text.RegularExpressions.Regex("<payer_id>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</payer_id>");
                    // Matches scans the whole block, but only element [0] is read, so a tag
                    // repeated inside one block contributes only its first value.
                    MatchCollection mtchcollnewpayer_id = regNewpayer_id.Matches(sActualString);

                    // The check passes when END_PAYER_TAG occurs after position 0 of the match,
                    // and the Substring then strips both tags by their lengths. For example, if
                    // the start constant is 10 characters and the end constant 11, a 25-character
                    // match keeps Substring(10, 25 - 11 - 10 = 4): the four characters between the
                    // tags.
                    if (mtchcollnewpayer_id[0].Value.IndexOf(END_PAYER_TAG) > 0)
                    {
                        dr_bill[0] = mtchcollnewpayer_id[0].Value.Substring(START_PAYER_TAG.Length, (mtchcollnewpayer_id[0].Value.Length - END_PAYER_TAG.Length) - START_PAYER_TAG.Length);
                    }


                    // The same pattern shape is reused for every field below, with only the tag
                    // name changed, so each value must fit on one line and stay inside the
                    // character class.
                    Regex regNewstudent_id = new System.Text.RegularExpressions.Regex("<student_id>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</student_id>");
                    MatchCollection mtchcollnewstudent_id = regNewstudent_id.Matches(sActualString);

                    // There is no Count check here, so a bill block without a student_id element
                    // makes the [0] access throw and ends the whole method.
                    if (mtchcollnewstudent_id[0].Value.IndexOf(END_STUDENT_TAG) > 0)
                    {
                        dr_bill[1] = mtchcollnewstudent_id[0].Value.Substring(START_STUDENT_TAG.Length, (mtchcollnewstudent_id[0].Value.Length - END_STUDENT_TAG.Length) - START_STUDENT_TAG.Length);
                    }

                    Regex regNewpayer_student_link_id = new System.Text.RegularExpressions.Regex("<payer_student_link_id>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</payer_student_link_id>");
                    MatchCollection mtchcollnewpayer_student_link_id = regNewpayer_student_link_id.Matches(sActualString);

                    // The link id goes to column 2, which is named by
                    // COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID. The other tables key their rows on
                    // this same column name.
                    if (mtchcollnewpayer_student_link_id[0].Value.IndexOf(END_PAYER_STUDENT_LINK_TAG) > 0)
                    {
                        dr_bill[2] = mtchcollnewpayer_student_link_id[0].Value.Substring(START_PAYER_STUDENT_LINK_TAG.Length, (mtchcollnewpayer_student_link_id[0].Value.Length - END_PAYER_STUDENT_LINK_TAG.Length) - START_PAYER_STUDENT_LINK_TAG.Length);
                    }


                    Regex regNewall_pupil = new System.Text.RegularExpressions.Regex("<all_pupil>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</all_pupil>");
                    MatchCollection mtchcollnewall_pupil = regNewall_pupil.Matches(sActualString);

                    // all_pupil fills column 3 as text.
                    if (mtchcollnewall_pupil[0].Value.IndexOf(END_ALL_PUPIL_TAG) > 0)
                    {
                        dr_bill[3] = mtchcollnewall_pupil[0].Value.Substring(START_ALL_PUPIL_TAG.Length, (mtchcollnewall_pupil[0].Value.Length - END_ALL_PUPIL_TAG.Length) - START_ALL_PUPIL_TAG.Length);
                    }

                    Regex regNewstudent_name = new System.Text.RegularExpressions.Regex("<student_name>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</student_name>");
                    MatchCollection mtchcollnewstudent_name = regNewstudent_name.Matches(sActualString);

                    // The Count check lets a bill block omit student_name. The column then stays
                    // DBNull instead of the access throwing.
                    if (mtchcollnewstudent_name.Count > 0 && mtchcollnewstudent_name[0].Value.IndexOf(END_STUDENTNAME_TAG) > 0)
                    {
                        dr_bill[4] = mtchcollnewstudent_name[0].Value.Substring(START_STUDENTNAME_TAG.Length, (mtchcollnewstudent_name[0].Value.Length - END_STUDENTNAME_TAG.Length) - START_STUDENTNAME_TAG.Length);
                    }

                    Regex regNewpupil_ref = new System.Text.RegularExpressions.Regex("<pupil_ref>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</pupil_ref>");
                    MatchCollection mtchcollnewpupil_ref = regNewpupil_ref.Matches(sActualString);

                    // Column 8 is pupil_ref. Indexes 5 to 7 are passed over, so house, form and
                    // boarder are left empty.
                    if (mtchcollnewpupil_ref[0].Value.IndexOf(END_PUPILREF_TAG) > 0)
                    {
                        dr_bill[8] = mtchcollnewpupil_ref[0].Value.Substring(START_PUPILREF_TAG.Length, (mtchcollnewpupil_ref[0].Value.Length - END_PUPILREF_TAG.Length) - START_PUPILREF_TAG.Length);
                    }
                    // [\s\S] matches any character, including line breaks, so a payer name that
                    // spans lines or uses characters outside the narrower class still matches. The
                    // lazy quantifier stops it at the first closing tag.
                    Regex regNewpayer_name = new System.Text.RegularExpressions.Regex("<payer_name>[\\s\\S]+?</payer_name>");
                    MatchCollection mtchcollnewpayer_name = regNewpayer_name.Matches(sActualString);

                    if (mtchcollnewpayer_name[0].Value.IndexOf(END_PAYERNAME_TAG) > 0)
                    {
                        dr_bill[9] = mtchcollnewpayer_name[0].Value.Substring(START_PAYERNAME_TAG.Length, (mtchcollnewpayer_name[0].Value.Length - END_PAYERNAME_TAG.Length) - START_PAYERNAME_TAG.Length);
                    }


                    Regex regNewpayer_address = new System.Text.RegularExpressions.Regex("<payer_address>[\\s\\S]+?</payer_address>");
                    MatchCollection mtchcollnewpayer_address = regNewpayer_address.Matches(sActualString);

                    if (mtchcollnewpayer_address[0].Value.IndexOf(END_PAYERADD_TAG) > 0)
                    {
                        // Column 10 is payer_address. The pattern accepts any character, so a
                        // multi-line address matches.
                        dr_bill[10] = mtchcollnewpayer_address[0].Value.Substring(START_PAYERADD_TAG.Length, (mtchcollnewpayer_address[0].Value.Length - END_PAYERADD_TAG.Length) - START_PAYERADD_TAG.Length);
                    }

                    Regex regNewpayer_ref = new System.Text.RegularExpressions.Regex("<payer_ref>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</payer_ref>");
                    MatchCollection mtchcollnewpayer_ref = regNewpayer_ref.Matches(sActualString);

                    // payer_ref goes to column 11.
                    if (mtchcollnewpayer_ref[0].Value.IndexOf(END_PAYERREF_TAG) > 0)
                    {
                        dr_bill[11] = mtchcollnewpayer_ref[0].Value.Substring(START_PAYERREF_TAG.Length, (mtchcollnewpayer_ref[0].Value.Length - END_PAYERREF_TAG.Length) - START_PAYERREF_TAG.Length);
                    }

                    Regex regNewcharge_date = new System.Text.RegularExpressions.Regex("<charge_date>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</charge_date>");
                    MatchCollection mtchcollnewcharge_date = regNewcharge_date.Matches(sActualString);

                    // The date is stored as the raw text between the tags; no date parsing happens
                    // at this point.
                    if (mtchcollnewcharge_date[0].Value.IndexOf(END_CHARGEDATE_TAG) > 0)
                    {
                        dr_bill[12] = mtchcollnewcharge_date[0].Value.Substring(START_CHARGEDATE_TAG.Length, (mtchcollnewcharge_date[0].Value.Length - END_CHARGEDATE_TAG.Length) - START_CHARGEDATE_TAG.Length);
                    }

                    Regex regNewcharge_description = new System.Text.RegularExpressions.Regex("<charge_description>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</charge_description>");
                    MatchCollection mtchcollnewcharge_description = regNewcharge_description.Matches(sActualString);

                    // charge_description uses the one-line character class, so a description that
                    // spans lines finds no match and the [0] access throws.
                    if (mtchcollnewcharge_description[0].Value.IndexOf(END_CHARGEDESCRIPTION_TAG) > 0)
                    {
                        dr_bill[13] = mtchcollnewcharge_description[0].Value.Substring(START_CHARGEDESCRIPTION_TAG.Length, (mtchcollnewcharge_description[0].Value.Length - END_CHARGEDESCRIPTION_TAG.Length) - START_CHARGEDESCRIPTION_TAG.Length);
                    }

                    Regex regNewall_bill = new System.Text.RegularExpressions.Regex("<all_bill>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</all_bill>");
                    MatchCollection mtchcollnewall_bill = regNewall_bill.Matches(sActualString);

                    // all_bill fills column 14. bill_number at index 15 is never read.
                    if (mtchcollnewall_bill[0].Value.IndexOf(END_ALLBILL_TAG) > 0)
                    {
                        dr_bill[14] = mtchcollnewall_bill[0].Value.Substring(START_ALLBILL_TAG.Length, (mtchcollnewall_bill[0].Value.Length - END_ALLBILL_TAG.Length) - START_ALLBILL_TAG.Length);
                    }

                    Regex regNewbill_date = new System.Text.RegularExpressions.Regex("<bill_date>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</bill_date>");
                    MatchCollection mtchcollnewbill_date = regNewbill_date.Matches(sActualString);

                    // bill_date fills column 16 as text, and term follows in column 17.
                    if (mtchcollnewbill_date[0].Value.IndexOf(END_BILLDATE_TAG) > 0)
                    {
                        dr_bill[16] = mtchcollnewbill_date[0].Value.Substring(START_BILLDATE_TAG.Length, (mtchcollnewbill_date[0].Value.Length - END_BILLDATE_TAG.Length) - START_BILLDATE_TAG.Length);
                    }

                    Regex regNewterm = new System.Text.RegularExpressions.Regex("<term>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</term>");
                    MatchCollection mtchcollnewterm = regNewterm.Matches(sActualString);

                    if (mtchcollnewterm[0].Value.IndexOf(END_TERM_TAG) > 0)
                    {
                        dr_bill[17] = mtchcollnewterm[0].Value.Substring(START_TERM_TAG.Length, (mtchcollnewterm[0].Value.Length - END_TERM_TAG.Length) - START_TERM_TAG.Length);
                    }

                    Regex regNewvat_rate = new System.Text.RegularExpressions.Regex("<vat_rate>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</vat_rate>");
                    MatchCollection mtchcollnewvat_rate = regNewvat_rate.Matches(sActualString);

                    // vat_rate goes into an untyped column and stays text, while vat_amount and
                    // amount below go into decimal columns.
                    if (mtchcollnewvat_rate[0].Value.IndexOf(END_VATRATE_TAG) > 0)
                    {
                        dr_bill[18] = mtchcollnewvat_rate[0].Value.Substring(START_VATRATE_TAG.Length, (mtchcollnewvat_rate[0].Value.Length - END_VATRATE_TAG.Length) - START_VATRATE_TAG.Length);
                    }

                    Regex regNewvat_amount = new System.Text.RegularExpressions.Regex("<vat_amount>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</vat_amount>");
                    MatchCollection mtchcollnewvat_amount = regNewvat_amount.Matches(sActualString);

                    // Assigning to column 19 converts the text to decimal. For example, "12.50" is
                    // stored as 12.50m, while non-numeric text makes the assignment throw.
                    if (mtchcollnewvat_amount[0].Value.IndexOf(END_VATAMOUNT_TAG) > 0)
                    {
                        dr_bill[19] = mtchcollnewvat_amount[0].Value.Substring(START_VATAMOUNT_TAG.Length, (mtchcollnewvat_amount[0].Value.Length - END_VATAMOUNT_TAG.Length) - START_VATAMOUNT_TAG.Length);
                    }

                    Regex regNewamount = new System.Text.RegularExpressions.Regex("<amount>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</amount>");
                    MatchCollection mtchcollnewamount = regNewamount.Matches(sActualString);

                    // Column 20 is amount, also decimal, so "150.00" becomes 150.00m. Indexes 21
                    // and 22 are never read.
                    if (mtchcollnewamount[0].Value.IndexOf(END_AMOUNT_TAG) > 0)
                    {
                        dr_bill[20] = mtchcollnewamount[0].Value.Substring(START_AMOUNT_TAG.Length, (mtchcollnewamount[0].Value.Length - END_AMOUNT_TAG.Length) - START_AMOUNT_TAG.Length);
                    }

                    Regex regNewpayment_type = new System.Text.RegularExpressions.Regex("<payment_type>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</payment_type>");
                    MatchCollection mtchcollnewpayment_type = regNewpayment_type.Matches(sActualString);

                    // payment_type fills column 23 as text.
                    if (mtchcollnewpayment_type[0].Value.IndexOf(END_PAYMENT_TAG) > 0)
                    {
                        dr_bill[23] = mtchcollnewpayment_type[0].Value.Substring(START_PAYMENT_TAG.Length, (mtchcollnewpayment_type[0].Value.Length - END_PAYMENT_TAG.Length) - START_PAYMENT_TAG.Length);
                    }

                    // *? instead of +? lets an empty giro_number element match, giving an empty
                    // string in column 24 instead of no match. For example, if the constants are
                    // these exact tags, the 27-character match "<giro_number></giro_number>" gives
                    // length 27 - 14 - 13 = 0.
                    Regex regNewgiro_number = new System.Text.RegularExpressions.Regex("<giro_number>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]*?</giro_number>");
                    MatchCollection mtchcollnewgiro_num = regNewgiro_number.Matches(sActualString);

                    if (mtchcollnewgiro_num[0].Value.IndexOf(END_GIRO_TAG) > 0)
                    {
                        dr_bill[24] = mtchcollnewgiro_num[0].Value.Substring(START_GIRO_TAG.Length, (mtchcollnewgiro_num[0].Value.Length - END_GIRO_TAG.Length) - START_GIRO_TAG.Length);
                    }

                    Regex regNewbill_id = new System.Text.RegularExpressions.Regex("<bill_id>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</bill_id>");
                    MatchCollection mtchcollnewbill_id = regNewbill_id.Matches(sActualString);
                    // The bill id goes to column 25, the column named by COLUMN_NAME_FOR_BILL_ID.
                    if (mtchcollnewbill_id[0].Value.IndexOf(END_BILLID_TAG) > 0)
                    {
                        dr_bill[25] = mtchcollnewbill_id[0].Value.Substring(START_BILLID_TAG.Length, (mtchcollnewbill_id[0].Value.Length - END_BILLID_TAG.Length) - START_BILLID_TAG.Length);
                    }


                    Regex regNewcharge_code = new System.Text.RegularExpressions.Regex("<charge_code>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</charge_code>");
                    MatchCollection mtchcollnewcharge_code = regNewcharge_code.Matches(sActualString);

                    // charge_code fills column 26 and is required: a block without it throws at
                    // [0].
                    if (mtchcollnewcharge_code[0].Value.IndexOf(END_CHARGECODE_TAG) > 0)
                    {
                        dr_bill[26] = mtchcollnewcharge_code[0].Value.Substring(START_CHARGECODE_TAG.Length, (mtchcollnewcharge_code[0].Value.Length - END_CHARGECODE_TAG.Length) - START_CHARGECODE_TAG.Length);
                    }

                    Regex regNewcharge_code_type = new System.Text.RegularExpressions.Regex("<charge_code_type>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</charge_code_type>");
                    MatchCollection mtchcollnewcharge_code_type = regNewcharge_code_type.Matches(sActualString);

                    // The charge code type fills column 27, the column named by
                    // COLUMN_NAME_FOR_CHARGE_CODE_TYPE.
                    if (mtchcollnewcharge_code_type[0].Value.IndexOf(END_CHARGECODETYPE_TAG) > 0)
                    {
                        dr_bill[27] = mtchcollnewcharge_code_type[0].Value.Substring(START_CHARGECODETYPE_TAG.Length, (mtchcollnewcharge_code_type[0].Value.Length - END_CHARGECODETYPE_TAG.Length) - START_CHARGECODETYPE_TAG.Length);
                    }

                    Regex regNewsummarise_extra_as = new System.Text.RegularExpressions.Regex("<summarise_extra_as>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</summarise_extra_as>");
                    MatchCollection mtchcollnewsummarise_extra_as = regNewsummarise_extra_as.Matches(sActualString);

                    // summarise_extra_as fills column 28. summarise_to at index 29 is never read,
                    // so the next field jumps to 30.
                    if (mtchcollnewsummarise_extra_as[0].Value.IndexOf(END_SUMMARISEEXTRASAS_TAG) > 0)
                    {
                        dr_bill[28] = mtchcollnewsummarise_extra_as[0].Value.Substring(START_SUMMARISEEXTRASAS_TAG.Length, (mtchcollnewsummarise_extra_as[0].Value.Length - END_SUMMARISEEXTRASAS_TAG.Length) - START_SUMMARISEEXTRASAS_TAG.Length);
                    }

                    
                    Regex regNewsummarise_on = new System.Text.RegularExpressions.Regex("<summarise_on>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</summarise_on>");
                    MatchCollection mtchcollnewsummarise_on = regNewsummarise_on.Matches(sActualString);

                    // The Count check makes summarise_on optional; without it, column 30 stays
                    // DBNull.
                    if (mtchcollnewsummarise_on.Count > 0 && mtchcollnewsummarise_on[0].Value.IndexOf(END_SUMMARISEON_TAG) > 0)
                    {
                        dr_bill[30] = mtchcollnewsummarise_on[0].Value.Substring(START_SUMMARISEON_TAG.Length, (mtchcollnewsummarise_on[0].Value.Length - END_SUMMARISEON_TAG.Length) - START_SUMMARISEON_TAG.Length);
                    }
                    
                    Regex regNewsequenceId = new System.Text.RegularExpressions.Regex("<sequenceId>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</sequenceId>");
                    MatchCollection mtchcollnewsequenceId = regNewsequenceId.Matches(sActualString);
                    // sequenceId is required and fills column 31 as text.
                    if (mtchcollnewsequenceId[0].Value.IndexOf(END_SEQUENCEID_TAG) > 0)
                    {
                        dr_bill[31] = mtchcollnewsequenceId[0].Value.Substring(START_SEQUENCEID_TAG.Length, (mtchcollnewsequenceId[0].Value.Length - END_SEQUENCEID_TAG.Length) - START_SEQUENCEID_TAG.Length);
                    }

                    Regex regNewemail_bill = new System.Text.RegularExpressions.Regex("<email_bill>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</email_bill>");
                    // The sequenceId collection variable is reused for email_bill. Column 31 is
                    // already set by then, so overwriting the variable loses nothing.
                    mtchcollnewsequenceId = regNewemail_bill.Matches(sActualString);
                    if (mtchcollnewsequenceId.Count > 0 && mtchcollnewsequenceId[0].Value.IndexOf(END_EMAIL_TAG) > 0)
                    {
                        dr_bill[32] = mtchcollnewsequenceId[0].Value.Substring(START_EMAIL_TAG.Length, (mtchcollnewsequenceId[0].Value.Length - END_EMAIL_TAG.Length) - START_EMAIL_TAG.Length);
                    }

                    // The row is added whether or not the optional fields were found, so each
                    // counted start tag yields exactly one bill row.
                    dtBills.Rows.Add(dr_bill); 

                    // Removing the block from the working string is what moves the next pass's
                    // IndexOf on to the next block. Replace removes every identical copy at once.
                    // With blocks A, A, B, pass one removes both copies of A, pass two takes B,
                    // and pass three finds no start tag and parses B again, giving rows A, B, B.
                    if (sActualString.Trim().Length > 0)
                    {
                        xml = xml.Replace(sActualString, "");
                    }
                }

                // Totals blocks are read second, after the bill blocks are gone from the working
                // string. Their count again comes from the original text in sbXML.
                Regex regStart2 = new System.Text.RegularExpressions.Regex(START_DATATABLE4_TAG);
                MatchCollection mtchcollcnt_start = regStart2.Matches(sbXML.ToString());
                int sStartTagPos2 = 0;
                int sEndTagPos2 = 0;
                string strConvert = "";
                for (int loopcnt = 0; loopcnt < mtchcollcnt_start.Count; loopcnt++)
                {
                    sStartTagPos2 = xml.IndexOf(START_DATATABLE4_TAG);
                    sEndTagPos2 = xml.IndexOf(END_DATATABLE4_TAG);

                    // Same cut as the bill loop: from the start tag to eight characters past the
                    // first end tag's position.
                    if (sStartTagPos2 >= 0 && sStartTagPos2 <= xml.Length && (sEndTagPos2 - sStartTagPos2) + 8 >= 0 && ((sEndTagPos2 - sStartTagPos2) + 8) <= xml.Length)
                    {
                        strConvert = xml.Substring(sStartTagPos2, (sEndTagPos2 - sStartTagPos2) + 8);
                    }

                    // dr_bl is declared inside each loop body, so the same name in the later loops
                    // refers to a row of a different table.
                    DataRow dr_bl = dtValidateData.NewRow();

                    // Regex matching is case-sensitive by default, so the XML must spell
                    // noofBills, fees_Total and the other totals tags with exactly this casing.
                    Regex regNewnoOfBills = new System.Text.RegularExpressions.Regex("<noofBills>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</noofBills>");
                    MatchCollection mtchcollnononBills = regNewnoOfBills.Matches(strConvert);

                    if (mtchcollnononBills[0].Value.IndexOf(END_NOOFBILLS_TAG) > 0)
                    {
                        // All five totals are stored as strings, since no column in dtValidateData
                        // has a DataType. Each totals field is required: a missing one throws at
                        // [0].
                        dr_bl[0] = mtchcollnononBills[0].Value.Substring(START_NOOFBILLS_TAG.Length, (mtchcollnononBills[0].Value.Length - END_NOOFBILLS_TAG.Length) - START_NOOFBILLS_TAG.Length);
                    }

                    Regex regNewFeesTotal = new System.Text.RegularExpressions.Regex("<fees_Total>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</fees_Total>");
                    MatchCollection mtchcollnewFeesTotal = regNewFeesTotal.Matches(strConvert);

                    if (mtchcollnewFeesTotal[0].Value.IndexOf(END_FEESTOTAL_TAG) > 0)
                    {
                        dr_bl[1] = mtchcollnewFeesTotal[0].Value.Substring(START_FEESTOTAL_TAG.Length, (mtchcollnewFeesTotal[0].Value.Length - END_FEESTOTAL_TAG.Length) - START_FEESTOTAL_TAG.Length);
                    }

                    Regex regNewExtrasTotal = new System.Text.RegularExpressions.Regex("<extras_Total>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</extras_Total>");
                    MatchCollection mtchcollnewExtrasTotal = regNewExtrasTotal.Matches(strConvert);

                    if (mtchcollnewExtrasTotal[0].Value.IndexOf(END_EXTRASTOTAL_TAG) > 0)
                    {
                        dr_bl[2] = mtchcollnewExtrasTotal[0].Value.Substring(START_EXTRASTOTAL_TAG.Length, (mtchcollnewExtrasTotal[0].Value.Length - END_EXTRASTOTAL_TAG.Length) - START_EXTRASTOTAL_TAG.Length);
                    }

                    Regex regNewcreditTotal = new System.Text.RegularExpressions.Regex("<credit_Total>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</credit_Total>");
                    MatchCollection mtchcollnewcreditTotal = regNewcreditTotal.Matches(strConvert);

                    if (mtchcollnewcreditTotal[0].Value.IndexOf(END_CREDITTOTAL_TAG) > 0)
                    {
                        dr_bl[3] = mtchcollnewcreditTotal[0].Value.Substring(START_CREDITTOTAL_TAG.Length, (mtchcollnewcreditTotal[0].Value.Length - END_CREDITTOTAL_TAG.Length) - START_CREDITTOTAL_TAG.Length);
                    }

                    Regex regNewcreditExtrasTotal = new System.Text.RegularExpressions.Regex("<credit_extras_Total>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</credit_extras_Total>");
                    MatchCollection mtchcollCreditExtrasTotal = regNewcreditExtrasTotal.Matches(strConvert);

                    if (mtchcollCreditExtrasTotal[0].Value.IndexOf(END_CREDITEXTRASTOTAL_TAG) > 0)
                    {
                        dr_bl[4] = mtchcollCreditExtrasTotal[0].Value.Substring(START_CREDITEXTRASTOTAL_TAG.Length, (mtchcollCreditExtrasTotal[0].Value.Length - END_CREDITEXTRASTOTAL_TAG.Length) - START_CREDITEXTRASTOTAL_TAG.Length);
                    }

                    dtValidateData.Rows.Add(dr_bl); 

                    // This removal advances the search to the next totals block. It follows the
                    // same rule for identical blocks as the bill loop.
                    if (strConvert.Trim().Length > 0)
                    {
                        xml = xml.Replace(strConvert, "");
                    }
                }


                // Transaction blocks for dtBalances are read third, from the text left after the
                // bill and totals blocks were removed.
                Regex regStart1 = new System.Text.RegularExpressions.Regex(START_DATATABLE1_TAG);
                MatchCollection mtchcollcnt_start1 = regStart1.Matches(sbXML.ToString());
                int sStartTagPos1 = 0;
                int sEndTagPos1 = 0;
                string sActualString1 = "";
                for (int loopcnt = 0; loopcnt < mtchcollcnt_start1.Count; loopcnt++)
                {
                    sStartTagPos1 = xml.IndexOf(START_DATATABLE1_TAG);
                    sEndTagPos1 = xml.IndexOf(END_DATATABLE1_TAG);

                    if (sStartTagPos1 >= 0 && sStartTagPos1 <= xml.Length && (sEndTagPos1 - sStartTagPos1) + 8 >= 0 && ((sEndTagPos1 - sStartTagPos1) + 8) <= xml.Length)
                    {
                        sActualString1 = xml.Substring(sStartTagPos1, (sEndTagPos1 - sStartTagPos1) + 8);
                    }

                    DataRow dr_bl = dtBalances.NewRow();

                    Regex regNewpayer_student_link_id = new System.Text.RegularExpressions.Regex("<payer_student_link_id>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</payer_student_link_id>");
                    MatchCollection mtchcollnewStudentid = regNewpayer_student_link_id.Matches(sActualString1);
                    // The link id goes to index 0 here, while the payer id goes to 1, following
                    // this table's own column order.
                    if (mtchcollnewStudentid[0].Value.IndexOf(END_PAYER_STUDENT_LINK_TAG) > 0)
                    {
                        dr_bl[0] = mtchcollnewStudentid[0].Value.Substring(START_PAYER_STUDENT_LINK_TAG.Length, (mtchcollnewStudentid[0].Value.Length - END_PAYER_STUDENT_LINK_TAG.Length) - START_PAYER_STUDENT_LINK_TAG.Length);
                    }

                    Regex regpayerId = new System.Text.RegularExpressions.Regex("<payer_id>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</payer_id>");
                    MatchCollection mtchcollnewpayerid = regpayerId.Matches(sActualString1);

                    if (mtchcollnewpayerid[0].Value.IndexOf(END_PAYER_TAG) > 0)
                    {
                        dr_bl[1] = mtchcollnewpayerid[0].Value.Substring(START_PAYER_TAG.Length, (mtchcollnewpayerid[0].Value.Length - END_PAYER_TAG.Length) - START_PAYER_TAG.Length);
                    }

                    Regex regTransactionType = new System.Text.RegularExpressions.Regex("<transaction_type>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</transaction_type>");
                    MatchCollection mtchcolnewtrantype = regTransactionType.Matches(sActualString1);

                    // Every transaction field is read without a Count check, so a block lacking
                    // any one of them throws at [0].
                    if (mtchcolnewtrantype[0].Value.IndexOf(END_TRANSACTIONTYPE_TAG) > 0)
                    {
                        dr_bl[2] = mtchcolnewtrantype[0].Value.Substring(START_TRANSACTIONTYPE_TAG.Length, (mtchcolnewtrantype[0].Value.Length - END_TRANSACTIONTYPE_TAG.Length) - START_TRANSACTIONTYPE_TAG.Length);
                    }

                    Regex regTransAmt = new System.Text.RegularExpressions.Regex("<transaction_amount>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</transaction_amount>");
                    MatchCollection mtchcolTransAmt = regTransAmt.Matches(sActualString1);

                    if (mtchcolTransAmt[0].Value.IndexOf(END_TRANSACTIONAMOUNT_TAG) > 0)
                    {
                        dr_bl[3] = mtchcolTransAmt[0].Value.Substring(START_TRANSACTIONAMOUNT_TAG.Length, (mtchcolTransAmt[0].Value.Length - END_TRANSACTIONAMOUNT_TAG.Length) - START_TRANSACTIONAMOUNT_TAG.Length);
                    }

                    Regex regTransDate = new System.Text.RegularExpressions.Regex("<transaction_date>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</transaction_date>");
                    MatchCollection mtchcolTransDate = regTransDate.Matches(sActualString1);

                    if (mtchcolTransDate[0].Value.IndexOf(END_TRANSACTIONDATE_TAG) > 0)
                    {
                        dr_bl[4] = mtchcolTransDate[0].Value.Substring(START_TRANSACTIONDATE_TAG.Length, (mtchcolTransDate[0].Value.Length - END_TRANSACTIONDATE_TAG.Length) - START_TRANSACTIONDATE_TAG.Length);
                    }

                    Regex regTransRef = new System.Text.RegularExpressions.Regex("<transaction_reference>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</transaction_reference>");
                    MatchCollection mtchcolTransRef = regTransRef.Matches(sActualString1);

                    if (mtchcolTransRef[0].Value.IndexOf(END_TRANSACTIONREF_TAG) > 0)
                    {
                        dr_bl[5] = mtchcolTransRef[0].Value.Substring(START_TRANSACTIONREF_TAG.Length, (mtchcolTransRef[0].Value.Length - END_TRANSACTIONREF_TAG.Length) - START_TRANSACTIONREF_TAG.Length);
                    }

                    Regex regTransAbb = new System.Text.RegularExpressions.Regex("<transaction_type_abb>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</transaction_type_abb>");
                    MatchCollection mtchcolTransAbb = regTransAbb.Matches(sActualString1);

                    if (mtchcolTransAbb[0].Value.IndexOf(END_TRANSACTIONABB_TAG) > 0)
                    {
                        dr_bl[6] = mtchcolTransAbb[0].Value.Substring(START_TRANSACTIONABB_TAG.Length, (mtchcolTransAbb[0].Value.Length - END_TRANSACTIONABB_TAG.Length) - START_TRANSACTIONABB_TAG.Length);
                    }

                    Regex regVatAmt = new System.Text.RegularExpressions.Regex("<vat_amount>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</vat_amount>");
                    MatchCollection mtchcolVatAmt = regVatAmt.Matches(sActualString1);

                    // This is the same vat_amount pattern as the bill loop, but the value lands in
                    // a string column, so no decimal conversion happens.
                    if (mtchcolVatAmt[0].Value.IndexOf(END_VATAMOUNT_TAG) > 0)
                    {
                        dr_bl[7] = mtchcolVatAmt[0].Value.Substring(START_VATAMOUNT_TAG.Length, (mtchcolVatAmt[0].Value.Length - END_VATAMOUNT_TAG.Length) - START_VATAMOUNT_TAG.Length);
                    }

                    dtBalances.Rows.Add(dr_bl); 

                    if (sActualString1.Trim().Length > 0)
                    {
                        // Removing the block lets the next pass find the next transaction block.
                        // Identical blocks are removed together, as in the bill loop.
                        xml = xml.Replace(sActualString1, "");
                    }
                }



                // Brought-forward balance blocks are read fourth, and each yields one dtBalances1
                // row.
                Regex regStart2_1 = new System.Text.RegularExpressions.Regex(START_DATATABLE2_TAG);
                MatchCollection mtchcollcnt_start2 = regStart2_1.Matches(sbXML.ToString());
                int sStartTagPos2_1 = 0;
                int sEndTagPos2_1 = 0;
                string strConvert2 = "";
                for (int loopcnt = 0; loopcnt < mtchcollcnt_start2.Count; loopcnt++)
                {
                    sStartTagPos2_1 = xml.IndexOf(START_DATATABLE2_TAG);
                    sEndTagPos2_1 = xml.IndexOf(END_DATATABLE2_TAG);

                    if (sStartTagPos2_1 >= 0 && sStartTagPos2_1 <= xml.Length && (sEndTagPos2_1 - sStartTagPos2_1) + 8 >= 0 && ((sEndTagPos2_1 - sStartTagPos2_1) + 8) <= xml.Length)
                    {
                        strConvert2 = xml.Substring(sStartTagPos2_1, (sEndTagPos2_1 - sStartTagPos2_1) + 8);
                    }

                    DataRow dr_bl = dtBalances1.NewRow();

                    Regex regNestudent_id = new System.Text.RegularExpressions.Regex("<payer_student_link_id>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</payer_student_link_id>");
                    MatchCollection mtchcollnewStudentid = regNestudent_id.Matches(strConvert2);
                    // Despite the variable names, this pattern matches payer_student_link_id, and
                    // the value goes to column 0.
                    if (mtchcollnewStudentid[0].Value.IndexOf(END_PAYER_STUDENT_LINK_TAG) > 0)
                    {
                        dr_bl[0] = mtchcollnewStudentid[0].Value.Substring(START_PAYER_STUDENT_LINK_TAG.Length, (mtchcollnewStudentid[0].Value.Length - END_PAYER_STUDENT_LINK_TAG.Length) - START_PAYER_STUDENT_LINK_TAG.Length);
                    }

                    Regex regNewpayerId = new System.Text.RegularExpressions.Regex("<payer_id>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</payer_id>");
                    MatchCollection mtchcollnewpayerid = regNewpayerId.Matches(strConvert2);

                    if (mtchcollnewpayerid[0].Value.IndexOf(END_PAYER_TAG) > 0)
                    {
                        dr_bl[1] = mtchcollnewpayerid[0].Value.Substring(START_PAYER_TAG.Length, (mtchcollnewpayerid[0].Value.Length - END_PAYER_TAG.Length) - START_PAYER_TAG.Length);
                    }

                    Regex regPrevBalance = new System.Text.RegularExpressions.Regex("<bf_balance>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</bf_balance>");
                    MatchCollection mtchcollPrevBalance = regPrevBalance.Matches(strConvert2);

                    if (mtchcollPrevBalance[0].Value.IndexOf(END_BFBALANCE_TAG) > 0)
                    {
                        // bf_balance is stored as text in column 2; no numeric conversion happens
                        // in this table.
                        dr_bl[2] = mtchcollPrevBalance[0].Value.Substring(START_BFBALANCE_TAG.Length, (mtchcollPrevBalance[0].Value.Length - END_BFBALANCE_TAG.Length) - START_BFBALANCE_TAG.Length);
                    }


                    dtBalances1.Rows.Add(dr_bl); 

                    if (strConvert2.Trim().Length > 0)
                    {
                        xml = xml.Replace(strConvert2, "");
                    }
                }


                // Direct debit blocks are read fifth, and each yields one dtDdInfo row.
                Regex regStart3 = new System.Text.RegularExpressions.Regex(START_DATATABLE3_TAG);
                MatchCollection mtchcollcnt_start3 = regStart3.Matches(sbXML.ToString());
                int sStartTagPos3 = 0;
                int sEndTagPos3 = 0;
                string ssActualString3 = "";
                for (int loopcnt = 0; loopcnt < mtchcollcnt_start3.Count; loopcnt++)
                {
                    sStartTagPos3 = xml.IndexOf(START_DATATABLE3_TAG);
                    sEndTagPos3 = xml.IndexOf(END_DATATABLE3_TAG);

                    if (sStartTagPos3 >= 0 && sStartTagPos3 <= xml.Length && (sEndTagPos3 - sStartTagPos3) + 8 >= 0 && ((sEndTagPos3 - sStartTagPos3) + 8) <= xml.Length)
                    {
                        ssActualString3 = xml.Substring(sStartTagPos3, (sEndTagPos3 - sStartTagPos3) + 8);
                    }

                    DataRow dr_bl = dtDdInfo.NewRow();

                    Regex regNewpayer_student_link_id = new System.Text.RegularExpressions.Regex("<payer_student_link_id>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</payer_student_link_id>");
                    MatchCollection mtchcollnewStudentid = regNewpayer_student_link_id.Matches(ssActualString3);
                    if (mtchcollnewStudentid[0].Value.IndexOf(END_PAYER_STUDENT_LINK_TAG) > 0)
                    {
                        dr_bl[0] = mtchcollnewStudentid[0].Value.Substring(START_PAYER_STUDENT_LINK_TAG.Length, (mtchcollnewStudentid[0].Value.Length - END_PAYER_STUDENT_LINK_TAG.Length) - START_PAYER_STUDENT_LINK_TAG.Length);
                    }

                    Regex regNewpaymentDate = new System.Text.RegularExpressions.Regex("<payment_date>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</payment_date>");
                    MatchCollection mtchcollpaymentDate = regNewpaymentDate.Matches(ssActualString3);

                    if (mtchcollpaymentDate[0].Value.IndexOf(END_PAYMENTDATE_TAG) > 0)
                    {
                        // payment_date goes to column 1 and dd_amount to column 2, both as text.
                        dr_bl[1] = mtchcollpaymentDate[0].Value.Substring(START_PAYMENTDATE_TAG.Length, (mtchcollpaymentDate[0].Value.Length - END_PAYMENTDATE_TAG.Length) - START_PAYMENTDATE_TAG.Length);
                    }

                    Regex regNewddamt = new System.Text.RegularExpressions.Regex("<dd_amount>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</dd_amount>");
                    MatchCollection matchcolddamt = regNewddamt.Matches(ssActualString3);

                    if (matchcolddamt[0].Value.IndexOf(END_DDAMOUNT_TAG) > 0)
                    {
                        dr_bl[2] = matchcolddamt[0].Value.Substring(START_DDAMOUNT_TAG.Length, (matchcolddamt[0].Value.Length - END_DDAMOUNT_TAG.Length) - START_DDAMOUNT_TAG.Length);
                    }

                    dtDdInfo.Rows.Add(dr_bl); 

                    if (ssActualString3.Trim().Length > 0)
                    {
                        xml = xml.Replace(ssActualString3, "");
                    }
                }

                // Email blocks are read last. Despite the name regStart4, this counts
                // START_DATATABLE5_TAG matches in the original text.
                Regex regStart4 = new System.Text.RegularExpressions.Regex(START_DATATABLE5_TAG);
                MatchCollection mtchcollcnt_start5 = regStart4.Matches(sbXML.ToString());
                int sStartTagPos5 = 0;
                int sEndTagPos5 = 0;
                string strConvert5 = "";
                for (int loopcnt = 0; loopcnt < mtchcollcnt_start5.Count; loopcnt++)
                {
                    sStartTagPos5 = xml.IndexOf(START_DATATABLE5_TAG);
                    sEndTagPos5 = xml.IndexOf(END_DATATABLE5_TAG);

                    if (sStartTagPos5 >= 0 && sStartTagPos5 <= xml.Length && (sEndTagPos5 - sStartTagPos5) + 8 >= 0 && ((sEndTagPos5 - sStartTagPos5) + 8) <= xml.Length)
                    {
                        strConvert5 = xml.Substring(sStartTagPos5, (sEndTagPos5 - sStartTagPos5) + 8);
                    }

                    DataRow dr_email = dtMail.NewRow();

                    Regex regEmailAddress = new System.Text.RegularExpressions.Regex("<email_address>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</email_address>");
                    MatchCollection mtchcollemail_address = regEmailAddress.Matches(strConvert5);
                    // The character class includes @ and ., so ordinary email addresses match, but
                    // only on one line. email_address, person_id and student_id have no Count
                    // check and must be present.
                    if (mtchcollemail_address[0].Value.IndexOf(END_EMAILADD_TAG) > 0)
                    {
                        dr_email[0] = mtchcollemail_address[0].Value.Substring(START_EMAILADD_TAG.Length, (mtchcollemail_address[0].Value.Length - END_EMAILADD_TAG.Length) - START_EMAILADD_TAG.Length);
                    }

                    Regex regpersonId = new System.Text.RegularExpressions.Regex("<person_id>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</person_id>");
                    MatchCollection mtchcollpersonId = regpersonId.Matches(strConvert5);
                    if (mtchcollpersonId[0].Value.IndexOf(END_PERSONID_TAG) > 0)
                    {
                        dr_email[1] = mtchcollpersonId[0].Value.Substring(START_PERSONID_TAG.Length, (mtchcollpersonId[0].Value.Length - END_PERSONID_TAG.Length) - START_PERSONID_TAG.Length);
                    }

                    Regex regstudentId = new System.Text.RegularExpressions.Regex("<student_id>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</student_id>");
                    MatchCollection mtchcollstudentId = regstudentId.Matches(strConvert5);
                    if (mtchcollstudentId[0].Value.IndexOf(END_STUDENT_TAG) > 0)
                    {
                        dr_email[2] = mtchcollstudentId[0].Value.Substring(START_STUDENT_TAG.Length, (mtchcollstudentId[0].Value.Length - END_STUDENT_TAG.Length) - START_STUDENT_TAG.Length);
                    }

                    Regex regpayerRef = new System.Text.RegularExpressions.Regex("<payer_ref>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</payer_ref>");
                    MatchCollection mtchcollpayerRef = regpayerRef.Matches(strConvert5);
                    // payer_ref and pupil_ref have Count checks, so an email block may leave out
                    // either one; the column then stays DBNull.
                    if (mtchcollpayerRef.Count > 0 && mtchcollpayerRef[0].Value.IndexOf(END_PAYERREF_TAG) > 0)
                    {
                        dr_email[3] = mtchcollpayerRef[0].Value.Substring(START_PAYERREF_TAG.Length, (mtchcollpayerRef[0].Value.Length - END_PAYERREF_TAG.Length) - START_PAYERREF_TAG.Length);
                    }

                    Regex regpupilRef = new System.Text.RegularExpressions.Regex("<pupil_ref>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</pupil_ref>");
                    MatchCollection mtchcollpupilRef = regpupilRef.Matches(strConvert5);
                    if (mtchcollpupilRef.Count > 0 && mtchcollpupilRef[0].Value.IndexOf(END_PUPILREF_TAG) > 0)
                    {
                        dr_email[4] = mtchcollpupilRef[0].Value.Substring(START_PUPILREF_TAG.Length, (mtchcollpupilRef[0].Value.Length - END_PUPILREF_TAG.Length) - START_PUPILREF_TAG.Length);
                    }

                    dtMail.Rows.Add(dr_email); 

                    if (strConvert5.Trim().Length > 0)
                    {
                        // Removing the block moves the next pass on to the next email block.
                        // Nothing reads xml after this loop.
                        xml = xml.Replace(strConvert5, "");
                    }
                }

                // The table order in the DataSet is fixed: 0 bills, 1 transactions, 2
                // brought-forward balances, 3 direct debits, 4 totals, 5 email. Consumers that
                // index Tables by position depend on this order, not on the parse order above.
                DataSet dsTrans = new DataSet();
                dsTrans.Tables.Add(dtBills);
                dsTrans.Tables.Add(dtBalances);
                dsTrans.Tables.Add(dtBalances1);
                dsTrans.Tables.Add(dtDdInfo);
                dsTrans.Tables.Add(dtValidateData);
                dsTrans.Tables.Add(dtMail);


                // Every parse loop has finished before this call, so the DataSet holds all rows
                // when the report is requested. The title, the DataSet, false, PREVIEW and 1 are
                // passed exactly as given.
                this.GetDefaultReport("Print Bills", dsTrans, false, PREVIEW, 1);
            }



        }
	}
