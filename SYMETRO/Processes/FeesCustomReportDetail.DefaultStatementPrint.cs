/*
 * Rebuilds statement report data from an XML text file without an XML parser. It cuts each table
 * block out by its start and end tags, pulls each field from the block with a regular expression,
 * and adds one DataTable row per block. Statement lines go into a 21-column table and
 * brought-forward balances into a two-column table, and both are handed in a DataSet to
 * GetDefaultReport. A working copy of the file text shrinks as it goes, because each handled block
 * is removed so the next search finds the one after it. PopulateObjects separately loads Bills
 * from the first table of a DataSet it is given.
 */
using System;
using System.Data;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    public sealed partial class FeesCustomReportDetail : ProcessBase, IValidateable
    {
        public void TestDefaultPrintForStatements()
        {
            // The whole file is read into one string before any parsing starts; stringfromFile
            // becomes the working copy that loses each block once it has been processed.
            StreamReader sr = new StreamReader(@"C:\statement.xml");
            string stringfromFile = sr.ReadToEnd();
            sr.Close();
            // xmlStr keeps the full, unchanged text and is used only to count start tags, so the
            // loop counts reflect the whole file even while stringfromFile is being trimmed.
            StringBuilder xmlStr = new StringBuilder(stringfromFile);
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(COLUMN_NAME_FOR_PAYER_ID);
            dataTable.Columns.Add(COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID);
            dataTable.Columns.Add("pupil_name");
            dataTable.Columns.Add("house");
            dataTable.Columns.Add("form");
            dataTable.Columns.Add("boarder");
            dataTable.Columns.Add("payer_name");
            dataTable.Columns.Add("payer_address");
            dataTable.Columns.Add("bill_date");
            dataTable.Columns.Add("term");
            dataTable.Columns.Add("payer_ref");
            dataTable.Columns.Add("pupil_ref");
            dataTable.Columns.Add("transaction_type");
            dataTable.Columns.Add("transaction_type_abb");
            dataTable.Columns.Add("transaction_date");
            dataTable.Columns.Add("transaction_reference");
            // vat_amount is the only typed column; the extracted string is converted to decimal
            // when it is assigned at dataRow[16], so text that is not a valid decimal makes that
            // assignment throw.
            DataColumn dataColumn = new DataColumn("vat_amount");
            dataColumn.DataType = System.Type.GetType("System.Decimal");
            dataTable.Columns.Add(dataColumn);
            dataTable.Columns.Add("balance");
            dataTable.Columns.Add("bill_notes");
            dataTable.Columns.Add("amountOutstanding");
            dataTable.Columns.Add("StatementDate");
            //0 => payer_id,1 => payer_student_link_id,2 => pupil_name, 3 => house, 4 => form, 5 => boarder, 6 => payer_name , 7 => payer_address, 8 => bill_date, 9 => term , 10 => payer_ref, 11 => pupil_ref
            //12 => transaction_type, 13 => transaction_type_abb, 14 => transaction_date , 15 => transaction_reference, 16 => vat_amount, 17=> balance
            //18 => bill_notes, 19 => amountOutstanding, 20 => StatementDate
            DataTable dataTable1 = new DataTable();
            // Brought-forward balance table; it shares the link id column name with the statement
            // table.
            dataTable1.Columns.Add(COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID);
            dataTable1.Columns.Add("bf_balance");

            // START_DATATABLE_TAG is used as a regex pattern here but as a literal text in IndexOf
            // below, so both only agree if it holds no regex metacharacters. The number of matches
            // sets how many statement rows are built.
            Regex regex = new Regex(START_DATATABLE_TAG);//Identify the start tag of Table
            MatchCollection match = regex.Matches(xmlStr.ToString());
            int startIndex = 0;
            int endIndex = 0;
            // Declared outside the loop, so if a block's bounds check fails, tableContent still
            // holds the previous block's text.
            string tableContent = "";
            for (int i = 0; i < match.Count; i++)
            {
                // Always finds the first remaining start and end tag, because blocks handled
                // earlier were removed from stringfromFile at the end of their pass.
                startIndex = stringfromFile.IndexOf(START_DATATABLE_TAG);
                endIndex = stringfromFile.IndexOf(END_DATATABLE_TAG);
                // Guards the Substring call: a missing start tag gives -1, and an end tag missing
                // or placed before the start gives a negative length, and either case skips
                // extraction. Example: start 10, end 200 and an 11-character end tag take
                // Substring(10, 201), which runs through the end tag.
                if ((startIndex >= 0) && (startIndex <= stringfromFile.Length) && ((endIndex - startIndex + END_DATATABLE_TAG.Length) >= 0) && ((endIndex - startIndex + END_DATATABLE_TAG.Length) <= stringfromFile.Length))
                {
                    tableContent = stringfromFile.Substring(startIndex, (endIndex - startIndex) + END_DATATABLE_TAG.Length);
                }

                DataRow dataRow = dataTable.NewRow();
                // The character class lists the allowed characters and has no line break, so a
                // value spanning lines does not match; the lazy +? stops at the first closing tag.
                // No Count check is made, so every block must contain a payer_id element or
                // matchresult[0] throws.
                Regex payerColumnNameRegexAttach = new Regex("<payer_id>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</payer_id>");
                MatchCollection matchresult = payerColumnNameRegexAttach.Matches(tableContent);
                if (matchresult[0].Value.IndexOf(END_PAYER_TAG) > 0)
                {
                    // Strips both tags by length. Example: a 30-character match with a
                    // 10-character start tag and an 11-character end tag gives Substring(10, 9).
                    // This relies on the START/END constants having the same lengths as the
                    // literal tags in the pattern.
                    dataRow[0] = matchresult[0].Value.Substring(START_PAYER_TAG.Length, matchresult[0].Value.Length - (END_PAYER_TAG.Length + START_PAYER_TAG.Length));
                }

                // Same precondition as payer_id: every block must contain a payer_student_link_id
                // element.
                Regex studentColumnNameRegexAttach = new Regex("<payer_student_link_id>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</payer_student_link_id>");
                matchresult = studentColumnNameRegexAttach.Matches(tableContent);
                if (matchresult[0].Value.IndexOf(END_PAYER_STUDENT_LINK_TAG) > 0)
                {
                    dataRow[1] = matchresult[0].Value.Substring(START_PAYER_STUDENT_LINK_TAG.Length, matchresult[0].Value.Length - (END_PAYER_STUDENT_LINK_TAG.Length + START_PAYER_STUDENT_LINK_TAG.Length));
                }

                // From here on, each field checks Count first, so a missing element leaves its
                // column DBNull instead of throwing. Name, house, form, boarder, payer name and
                // address use [\s\S]+?, which matches any character including line breaks.
                Regex PupilName = new Regex("<pupil_name>[\\s\\S]+?</pupil_name>");
                matchresult = PupilName.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_PUPILNAME_TAG) > 0))
                {
                    dataRow[2] = matchresult[0].Value.Substring(START_PUPILNAME_TAG.Length, matchresult[0].Value.Length - (END_PUPILNAME_TAG.Length + START_PUPILNAME_TAG.Length));
                }

                Regex House = new Regex("<house>[\\s\\S]+?</house>");
                matchresult = House.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_HOUSE_TAG) > 0))
                {
                    dataRow[3] = matchresult[0].Value.Substring(START_HOUSE_TAG.Length, matchresult[0].Value.Length - (END_HOUSE_TAG.Length + START_HOUSE_TAG.Length));
                }

                Regex Form = new Regex("<form>[\\s\\S]+?</form>");
                matchresult = Form.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_FORM_TAG) > 0))
                {
                    dataRow[4] = matchresult[0].Value.Substring(START_FORM_TAG.Length, matchresult[0].Value.Length - (END_FORM_TAG.Length + START_FORM_TAG.Length));
                }
                Regex Boarder = new Regex("<boarder>[\\s\\S]+?</boarder>");
                matchresult = Boarder.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_BOARDER_TAG) > 0))
                {
                    dataRow[5] = matchresult[0].Value.Substring(START_BOARDER_TAG.Length, matchresult[0].Value.Length - (END_BOARDER_TAG.Length + START_BOARDER_TAG.Length));
                }

                Regex PayerName = new Regex("<payer_name>[\\s\\S]+?</payer_name>");
                matchresult = PayerName.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_PAYERNAME_TAG) > 0))
                {
                    dataRow[6] = matchresult[0].Value.Substring(START_PAYERNAME_TAG.Length, matchresult[0].Value.Length - (END_PAYERNAME_TAG.Length + START_PAYERNAME_TAG.Length));
                }

                Regex PayerAdd = new Regex("<payer_address>[\\s\\S]+?</payer_address>");
                matchresult = PayerAdd.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_PAYERADD_TAG) > 0))
                {
                    dataRow[7] = matchresult[0].Value.Substring(START_PAYERADD_TAG.Length, matchresult[0].Value.Length - (END_PAYERADD_TAG.Length + START_PAYERADD_TAG.Length));
                }

                // Dates, references, amounts and notes use the listed character class instead, so
                // a value with a line break or an unlisted character gives no match and its column
                // stays DBNull.
                Regex BillDate = new Regex("<bill_date>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</bill_date>");
                matchresult = BillDate.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_BILLDATE_TAG) > 0))
                {
                    dataRow[8] = matchresult[0].Value.Substring(START_BILLDATE_TAG.Length, matchresult[0].Value.Length - (END_BILLDATE_TAG.Length + START_BILLDATE_TAG.Length));
                }
                Regex Term = new Regex("<term>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</term>");
                matchresult = Term.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_TERM_TAG) > 0))
                {
                    dataRow[9] = matchresult[0].Value.Substring(START_TERM_TAG.Length, matchresult[0].Value.Length - (END_TERM_TAG.Length + START_TERM_TAG.Length));
                }
                Regex PayerRef = new Regex("<payer_ref>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</payer_ref>");
                matchresult = PayerRef.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_PAYERREF_TAG) > 0))
                {
                    dataRow[10] = matchresult[0].Value.Substring(START_PAYERREF_TAG.Length, matchresult[0].Value.Length - (END_PAYERREF_TAG.Length + START_PAYERREF_TAG.Length));
                }
                Regex PupilRef = new Regex("<pupil_ref>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</pupil_ref>");
                matchresult = PupilRef.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_PUPILREF_TAG) > 0))
                {
                    dataRow[11] = matchresult[0].Value.Substring(START_PUPILREF_TAG.Length, matchresult[0].Value.Length - (END_PUPILREF_TAG.Length + START_PUPILREF_TAG.Length));
                }
                Regex TransactionType = new Regex("<transaction_type>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</transaction_type>");
                matchresult = TransactionType.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_TRANSACTIONTYPE_TAG) > 0))
                {
                    dataRow[12] = matchresult[0].Value.Substring(START_TRANSACTIONTYPE_TAG.Length, matchresult[0].Value.Length - (END_TRANSACTIONTYPE_TAG.Length + START_TRANSACTIONTYPE_TAG.Length));
                }
                Regex TransactionAbb = new Regex("<transaction_type_abb>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</transaction_type_abb>");
                matchresult = TransactionAbb.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_TRANSACTIONABB_TAG) > 0))
                {
                    dataRow[13] = matchresult[0].Value.Substring(START_TRANSACTIONABB_TAG.Length, matchresult[0].Value.Length - (END_TRANSACTIONABB_TAG.Length + START_TRANSACTIONABB_TAG.Length));
                }
                Regex TransactionDate = new Regex("<transaction_date>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</transaction_date>");
                matchresult = TransactionDate.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_TRANSACTIONDATE_TAG) > 0))
                {
                    dataRow[14] = matchresult[0].Value.Substring(START_TRANSACTIONDATE_TAG.Length, matchresult[0].Value.Length - (END_TRANSACTIONDATE_TAG.Length + START_TRANSACTIONDATE_TAG.Length));
                }
                Regex Reference = new Regex("<transaction_reference>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</transaction_reference>");
                matchresult = Reference.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_TRANSACTIONREF_TAG) > 0))
                {
                    dataRow[15] = matchresult[0].Value.Substring(START_TRANSACTIONREF_TAG.Length, matchresult[0].Value.Length - (END_TRANSACTIONREF_TAG.Length + START_TRANSACTIONREF_TAG.Length));
                }
                Regex Vatamount = new Regex("<vat_amount>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</vat_amount>");
                matchresult = Vatamount.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_VATAMOUNT_TAG) > 0))
                {
                    dataRow[16] = matchresult[0].Value.Substring(START_VATAMOUNT_TAG.Length, matchresult[0].Value.Length - (END_VATAMOUNT_TAG.Length + START_VATAMOUNT_TAG.Length));
                }
                Regex Balance = new Regex("<balance>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</balance>");
                matchresult = Balance.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_BALANCE_TAG) > 0))
                {
                    dataRow[17] = matchresult[0].Value.Substring(START_BALANCE_TAG.Length, matchresult[0].Value.Length - (END_BALANCE_TAG.Length + START_BALANCE_TAG.Length));
                }
                Regex Billnote = new Regex("<bill_notes>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</bill_notes>");
                // bill_notes also uses the restricted class, so notes written over several lines
                // are not captured.
                matchresult = Billnote.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_BILLNOTES_TAG) > 0))
                {
                    dataRow[18] = matchresult[0].Value.Substring(START_BILLNOTES_TAG.Length, matchresult[0].Value.Length - (END_BILLNOTES_TAG.Length + START_BILLNOTES_TAG.Length));
                }
                Regex AmountOutStanding = new Regex("<amountOutstanding>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</amountOutstanding>");
                matchresult = AmountOutStanding.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_AMTOS_TAG) > 0))
                {
                    dataRow[19] = matchresult[0].Value.Substring(START_AMTOS_TAG.Length, matchresult[0].Value.Length - (END_AMTOS_TAG.Length + START_AMTOS_TAG.Length));
                }
                Regex StatementDate = new Regex("<StatementDate>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</StatementDate>");
                matchresult = StatementDate.Matches(tableContent);
                if ((matchresult.Count > 0) && (matchresult[0].Value.IndexOf(END_STDATE_TAG) > 0))
                {
                    dataRow[20] = matchresult[0].Value.Substring(START_STDATE_TAG.Length, matchresult[0].Value.Length - (END_STDATE_TAG.Length + START_STDATE_TAG.Length));
                }

                // The row is added even when some or all fields were not found, so each counted
                // start tag yields exactly one row.
                dataTable.Rows.Add(dataRow);

                // Removes the handled block so the next IndexOf lands on the following one.
                // String.Replace removes every identical copy of the block, not just the first.
                if (tableContent.Trim().Length > 0)
                {
                    stringfromFile = stringfromFile.Replace(tableContent, "");
                }
            }

            // Balance blocks are found the same way: they are counted on the full original text
            // but searched in stringfromFile, which the first loop has already stripped of
            // statement blocks.
            Regex regex1 = new Regex(START_DATATABLE1_TAG);
            MatchCollection match1 = regex1.Matches(xmlStr.ToString());
            int startIndex1 = 0;
            int endIndex1 = 0;
            string tableContent1 = "";
            // The number of iterations equals the number of balance start tags in the original
            // text.
            for (int i = 0; i < match1.Count; i++)
            {
                startIndex1 = stringfromFile.IndexOf(START_DATATABLE1_TAG);
                endIndex1 = stringfromFile.IndexOf(END_DATATABLE1_TAG);
                if ((startIndex1 >= 0) && (startIndex1 <= stringfromFile.Length) && ((endIndex1 - startIndex1 + END_DATATABLE1_TAG.Length) >= 0) && ((endIndex1 - startIndex1 + END_DATATABLE1_TAG.Length) <= stringfromFile.Length))
                {
                    tableContent1 = stringfromFile.Substring(startIndex1, (endIndex1 - startIndex1) + END_DATATABLE1_TAG.Length);
                }
                //0 => payer_student_link_id,1 => bf_balance
                DataRow dataRow = dataTable1.NewRow();
                Regex studentflowingColumnNameRegexAttach = new Regex("<payer_student_link_id>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</payer_student_link_id>");
                MatchCollection matchresult = studentflowingColumnNameRegexAttach.Matches(tableContent1);
                // Neither field in a balance block is checked with Count before indexing, so every
                // balance block must contain both elements.
                if (matchresult[0].Value.IndexOf(END_PAYER_STUDENT_LINK_TAG) > 0)
                {
                    dataRow[0] = matchresult[0].Value.Substring(START_PAYER_STUDENT_LINK_TAG.Length, matchresult[0].Value.Length - (END_PAYER_STUDENT_LINK_TAG.Length + START_PAYER_STUDENT_LINK_TAG.Length));
                }
                Regex BFBalance = new Regex("<bf_balance>[0-9 a-zA-Z®©\\\\+~`’”“'_\\(\\^\\|\\)\\[\\]\\{\\}=\\\"\\/<:>@#\\*\\$%&amp;\\.;!?– ,-]+?</bf_balance>");
                matchresult = BFBalance.Matches(tableContent1);
                if (matchresult[0].Value.IndexOf(END_BFBALANCE_TAG) > 0)
                {
                    dataRow[1] = matchresult[0].Value.Substring(START_BFBALANCE_TAG.Length, matchresult[0].Value.Length - (END_BFBALANCE_TAG.Length + START_BFBALANCE_TAG.Length));
                }
                dataTable1.Rows.Add(dataRow);

                if (tableContent1.Trim().Length > 0)
                {
                    stringfromFile = stringfromFile.Replace(tableContent1, "");
                }
            }
            // Statement rows become ds.Tables[0] and balances ds.Tables[1], in the order they are
            // added.
            DataSet ds = new DataSet();
            ds.Tables.Add(dataTable);
            ds.Tables.Add(dataTable1);
            GetDefaultReport("Statement Details", ds, false, PREVIEW, 2);
        }

        public void PopulateObjects(DataSet datasetBills)
        {
            // Only the first table is read; any other tables in the DataSet are ignored here.
            this.Bills.Populate(datasetBills.Tables[0]);
        }
    }
}
