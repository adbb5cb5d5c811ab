/*
 * Builds bills from a WordprocessingML template and prepares their output as temp files or as
 * email settings. FillExistingTemplates cuts each table out of the template body and files it
 * under the identification marker it contains. FillTemplatesToBeReplaced reads that dictionary to
 * save each first row and strip edge cells, and FillRowTemplates reads its result to pull out bare
 * row templates, so the three run in that order. While bill rows are written into reportContents,
 * IsLastRecord or IsLastRecordForCopyBill tell AddSummaryColumns when a group ends, so it can
 * append a total row to the detail table. RemoveIdentificationColumns then strips the markers and
 * the marker-only tables, and writeBillstoFiles or GetXMLStringForSendingMail turn the finished
 * bill XML into a temp file or an email descriptor.
 */
using SYMETRO.Entities;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text;

namespace SYMETRO.Processes
{
    public sealed partial class FeesCustomReportDetail : ProcessBase, IValidateable
    {
        #region Templates and bill files
        /// <summary>
        /// Charges printed per family
        /// This function writes Billxml to separate temp file
        /// </summary>
        /// <param name="billids"></param>
        /// <param name="billxml"></param>

        void writeBillstoFiles(ArrayList billids, StringBuilder billxml)
        {
            // The file is named after the first bill id only, so billids must hold at least one
            // entry; for ids 101 and 102 the path is the temp folder plus FeesBill101.xml.
            // StreamWriter opened with a path overwrites any earlier file of that name.
            string SaveFilePath = System.IO.Path.GetTempPath() + "FeesBill" + (billids[0]).ToString() + ".xml";
            StreamWriter objsw = new StreamWriter(SaveFilePath);
            objsw.Write(billxml.ToString());
            objsw.Flush();
            objsw.Close();
            objsw = null;

            //Add to filename to the files to be printed list
            filesToBePrinted.Append(SaveFilePath + '*');

            //Add the bill and temp filename to the hashtable
            for (int i = 0; i < billids.Count; i++)
            {
                // The path was appended to filesToBePrinted followed by '*', so that list is a
                // star-separated string of paths. Every bill in the group maps to this one shared
                // file: bills 101 and 102 both resolve to FeesBill101.xml, so a lookup by any bill
                // id finds the file that also holds its siblings.
                billsSavedasFiles.Add(billids[i].ToString(), SaveFilePath);
            }
        }

        /// <summary>This function is for sending the bills via email.</summary>
        /// <param name="XMLString"> Passing a String Builder value to the function.</param>
        /// <param name="datatableEmail">Passing a datatable to the function.</param>
        /// <param name="payerId"> Passing the payer ID to the function.</param>
        /// <param name="PathOfDestFile">Passing the path of the destination file to the function.</param>
        /// <returns>The function returns a boolean value after checking the payer in the data table.</returns>
        private bool GetXMLStringForSendingMail(StringBuilder XMLString, System.Data.DataTable datatableEmail, int payerId, string PathOfDestFile)
        {
            // Attaches the bills to the email
            string emails = String.Empty;
            // The DataTable filter compares person_id to the payer id as quoted text. The loop
            // breaks after the first match, so a payer with several rows gets only the first row
            // that Select returns.
            foreach (System.Data.DataRow dr in datatableEmail.Select("person_id = '" + payerId + "'"))
            {
                emails = emails + dr["email_address"].ToString() + ";";
                break; //- Attach only the Default email Address
            }

            // With one match, emails holds that address plus a trailing semicolon, which is cut
            // off next. With no match the method returns false before the builder is touched, so
            // whatever XMLString already held stays there.
            if (emails.Length > 0)
            {
                emails = emails.Remove(emails.Length - 1, 1);
            }
            else
            {
                return false;
            }


            // From here on the caller's builder is cleared and rewritten, so its previous contents
            // are lost even if the method later returns false.
            XMLString.Remove(0, XMLString.Length);

            XMLString.Append("<EmailRecipients>");
            // The server name is written as it stands. Only the recipient list, body and subject
            // go through SecurityElement.Escape, which turns characters such as an apostrophe or
            // an ampersand into XML entities so they cannot close the single-quoted attributes.
            XMLString.Append("<EmailDetails EmailServer='" + SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailServerAttribute.Value + "'");

            if (emails.Length > 0)
            {
                XMLString.Append(" EmailTo='" + SecurityElement.Escape(emails) + "'");
            }

            string emailFrom = SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailFromAttribute.Value;

            //The email server does not understand these characters.
            string emailBody = SecurityElement.Escape(SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailBodySignatureAttribute.Value);


            // An empty sender address ends the method with false. XMLString then holds an opened
            // EmailRecipients element with an unclosed EmailDetails tag, so callers must ignore
            // the builder when the result is false.
            if (emailFrom.Length > 0)
            {
                // Completes the EmailDetails element in one string, carrying the attachment path
                // from PathOfDestFile, the subject, the server credentials, the port and the
                // STARTTLS setting as emailUseEncryption, and then closes the root element. A true
                // result therefore means XMLString is a complete document.
                XMLString.Append(" EmailBody = '" + emailBody + "' EmailFrom = '" + emailFrom + "' EmailAttachmentPath = '" + PathOfDestFile + "' EmailSubject = '" + SecurityElement.Escape(SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailSubjectAttribute.Value) + "'" + " EmailServerUserName = '" + SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailServerUserNameAttribute.Value +
                    "' EmailServerPwd = '" + SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailServerPasswordAttribute.Value + "' emailPortNumber = '" + SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailPortNumberAttribute.Value + "' emailUseEncryption = '" + SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailUseSTARTTLSAttribute.Value + "' /> </EmailRecipients>");
            }
            else
            {
                return false;
            }

            // Reaching this point means a recipient row and a sender address were both found.
            return true;
        }

        /// <summary>
        /// For each cleaned table template, copies the span from the first START_ROW_TAG through
        /// the end of the first END_ROW_TAG. This gives a bare row that AddSummaryColumns later
        /// inserts into the detail table. A template with no row start gets no entry, so a lookup
        /// for that key in allRowTemplates returns null.
        /// </summary>
        private void FillRowTemplates(StringDictionary allRowTemplates, StringDictionary allTableTemplatesReplace)
        {
            foreach (DictionaryEntry newDetEntry in allTableTemplatesReplace)
            {
                int rStartTag = ((string)(newDetEntry.Value)).IndexOf(START_ROW_TAG);

                // Adding END_ROW_TAG.Length moves the end index past the closing tag, so the
                // substring includes it. For a row starting at 10 and a closing tag at 50 that is
                // 8 characters long, the row spans 48 characters.
                int rEndTag = ((string)(newDetEntry.Value)).IndexOf(END_ROW_TAG) + END_ROW_TAG.Length;

                // The end index is used only when a row start was found.
                if (rStartTag > -1)
                {
                    string rowTemplateString = ((string)(newDetEntry.Value)).Substring(rStartTag, rEndTag - rStartTag);
                    // The key is the table's identification marker, the same key used across all
                    // the template dictionaries. StringDictionary.Add throws if the key is already
                    // present.
                    allRowTemplates.Add(newDetEntry.Key.ToString(), rowTemplateString);
                }
            }
        }

        /// <summary>
        /// Reads each table from allTableTemplates and writes two derived entries under the same
        /// key: its first row, markup included, into allRowTemplateWithTags, and the table with its
        /// edge cells removed into allTableTemplatesReplace. Every template must contain a row
        /// start, a row end and at least two cells. A missing tag gives a negative index, and
        /// Substring then throws ArgumentOutOfRangeException.
        /// </summary>
        private void FillTemplatesToBeReplaced(StringDictionary allTableTemplates, StringDictionary allTableTemplatesReplace, StringDictionary allRowTemplateWithTags)
        {
            foreach (DictionaryEntry newDetEntry in allTableTemplates)
            {
                string tableTemplate = ((string)newDetEntry.Value);
                int rStartTag = tableTemplate.IndexOf(START_ROW_TAG);
                int rEndTag = tableTemplate.IndexOf(END_ROW_TAG) + END_ROW_TAG.Length;

                // The row is taken before any cells are cut, so allRowTemplateWithTags keeps the
                // row exactly as it appears in the template.
                string rowTemplateString = tableTemplate.Substring(rStartTag, rEndTag - rStartTag);

                allRowTemplateWithTags.Add(newDetEntry.Key.ToString(), rowTemplateString);

                // The cell bounds are the first <w:tc> and the first </w:tc> in the table, with
                // the closing tag included.
                int cStartTag = tableTemplate.IndexOf("<w:tc>");
                int cEndTag = tableTemplate.IndexOf("</w:tc>") + "</w:tc>".Length;

                string firstcellTemplateString = tableTemplate.Substring(cStartTag, cEndTag - cStartTag);

                // String.Replace removes every identical copy of that cell markup, not only the
                // first, so any other cell with exactly the same XML disappears too.
                tableTemplate = tableTemplate.Replace(firstcellTemplateString, string.Empty);

                // LastIndexOf searches the already shortened text, so the last cell is found after
                // the first one is gone.
                int lastCStartTag = tableTemplate.LastIndexOf("<w:tc>");
                int lastCEndTag = tableTemplate.LastIndexOf("</w:tc>") + "</w:tc>".Length;

                string lastcellTemplate = tableTemplate.Substring(lastCStartTag, lastCEndTag - lastCStartTag);

                // The last cell is dropped only when it contains the key text, compared
                // case-insensitively under the current culture; otherwise it stays in the stored
                // table.
                if (CultureInfo.CurrentCulture.CompareInfo.IndexOf(lastcellTemplate, newDetEntry.Key.ToString(), CompareOptions.IgnoreCase) > -1)
                {
                    tableTemplate = tableTemplate.Replace(lastcellTemplate, string.Empty);
                }

                // The stored table lacks its first cell and possibly its last.
                allTableTemplatesReplace.Add(newDetEntry.Key.ToString(), tableTemplate);
            }
        }

        /// <summary>
        /// Splits the template body into its tables and files each under the first identification
        /// marker it contains, checked in the order below. It returns how many detail, combined
        /// total, separate total, statement, statement no-zero and balance forward tables were
        /// found. Heading, address, notes, total, grand total, reference and name tables are stored
        /// but not counted, and a table with none of the markers is dropped.
        /// </summary>
        private int FillExistingTemplates(string bodyNodeCopy, StringDictionary allTableTemplates)
        {
            int noOfTables = 0;
            try
            {
                // Each pass takes the first table still in bodyNodeCopy and then removes it, so
                // the loop ends when no "<w:tbl " opening remains. bodyNodeCopy is a local string,
                // so the caller's text is unchanged.
                while (bodyNodeCopy.IndexOf("<w:tbl ") > -1)
                {
                    int tableStartTag = bodyNodeCopy.IndexOf("<w:tbl ");
                    // The end is the first END_TABLE_TAG anywhere in the remaining body, with its
                    // length added so the closing tag is included in the cut.
                    int tableEndtag = bodyNodeCopy.IndexOf(END_TABLE_TAG) + END_TABLE_TAG.Length;

                    string tableTemplate = bodyNodeCopy.Substring(tableStartTag, tableEndtag - tableStartTag);

                    tableTemplate.IndexOf(START_ROW_TAG);
                    tableTemplate.IndexOf(END_ROW_TAG);
                    END_ROW_TAG.Length.ToString();

                    if (tableTemplate.IndexOf(TAG_FOR_DETAILTAGS_IDENTIFICATION) > -1)
                    {
                        // StringDictionary.Add throws ArgumentException on a duplicate key, so a
                        // second detail table in the template lands in the catch block below.
                        allTableTemplates.Add(TAG_FOR_DETAILTAGS_IDENTIFICATION, tableTemplate);
                        noOfTables++;
                    }
                    else if (tableTemplate.IndexOf(TAG_FOR_COMBINEDTOTALTAGS_IDENTIFICATION) > -1)
                    {
                        // The marker is removed from the stored copy itself, so this template no
                        // longer carries its own identification text, and its closing tag is
                        // rewritten as the literal "</w:tbl >".
                        string tableToAdd = tableTemplate.Replace(TAG_FOR_COMBINEDTOTALTAGS_IDENTIFICATION, string.Empty);
                        //Formatting the total block alone as autofit to false.
                        tableToAdd = tableToAdd.Replace(END_TABLE_TAG, "</w:tbl >");
                        allTableTemplates.Add(TAG_FOR_COMBINEDTOTALTAGS_IDENTIFICATION, tableToAdd);

                        noOfTables++;
                    }
                    else if (tableTemplate.IndexOf(TAG_FOR_SEPERATETOTALTAGS_IDENTIFICATION) > -1)
                    {
                        string tableToAdd = tableTemplate.Replace(TAG_FOR_SEPERATETOTALTAGS_IDENTIFICATION, string.Empty);
                        //Formatting the total block alone as autofit to false.
                        tableToAdd = tableToAdd.Replace(END_TABLE_TAG, "</w:tbl >");
                        allTableTemplates.Add(TAG_FOR_SEPERATETOTALTAGS_IDENTIFICATION, tableToAdd);
                        noOfTables++;
                    }
                    else if (tableTemplate.IndexOf(TAG_FOR_HEADING_IDENTIFICATION) > -1)
                    {
                        // Heading tables are stored without adding to the returned count.
                        allTableTemplates.Add(TAG_FOR_HEADING_IDENTIFICATION, tableTemplate);
                    }

                    else if (tableTemplate.IndexOf(TAG_FOR_STATEMENTTAGS_IDENTIFICATION) > -1)
                    {
                        allTableTemplates.Add(TAG_FOR_STATEMENTTAGS_IDENTIFICATION, tableTemplate);
                        noOfTables++;
                    }

                    else if (tableTemplate.IndexOf(TAG_FOR_STATEMENTTAGS_NO_ZERO_IDENTIFICATION) > -1)
                    {
                        allTableTemplates.Add(TAG_FOR_STATEMENTTAGS_NO_ZERO_IDENTIFICATION, tableTemplate);
                        noOfTables++;
                    }
                    else if (tableTemplate.IndexOf(TAG_FOR_ADDRESSTAGS_IDENTIFICATION) > -1)
                    {
                        // Only the first address table is kept; later ones are skipped without
                        // raising the duplicate error.
                        if (!allTableTemplates.ContainsKey(TAG_FOR_ADDRESSTAGS_IDENTIFICATION))
                        {
                            allTableTemplates.Add(TAG_FOR_ADDRESSTAGS_IDENTIFICATION, tableTemplate);
                        }
                    }
                    else if (tableTemplate.IndexOf("&lt;&lt;NTS&gt;&gt;") > -1)
                    {
                        // The notes table is keyed by its XML-escaped marker literal rather than a
                        // constant, and the catch block and RemoveIdentificationColumns use the
                        // same literal.
                        allTableTemplates.Add("&lt;&lt;NTS&gt;&gt;", tableTemplate);
                    }

                    else if (tableTemplate.IndexOf(TAG_FOR_TOTALTAGS_IDENTIFICATION) > -1)
                    {
                        allTableTemplates.Add(TAG_FOR_TOTALTAGS_IDENTIFICATION, tableTemplate);
                    }
                    else if (tableTemplate.IndexOf(TAG_FOR_GRANDTOTALTAGS_IDENTIFICATION) > -1)
                    {
                        allTableTemplates.Add(TAG_FOR_GRANDTOTALTAGS_IDENTIFICATION, tableTemplate);
                    }
                    else if (tableTemplate.IndexOf(TAG_FOR_BALANCEFORWARDTAGS_IDENTIFICATION) > -1)
                    {
                        allTableTemplates.Add(TAG_FOR_BALANCEFORWARDTAGS_IDENTIFICATION, tableTemplate);
                        noOfTables++;
                    }
                    else if (tableTemplate.IndexOf(TAG_FOR_REFTAGS_IDENTIFICATION) > -1)
                    {
                        allTableTemplates.Add(TAG_FOR_REFTAGS_IDENTIFICATION, tableTemplate);
                    }
                    else if (tableTemplate.IndexOf(TAG_FOR_PNAME_IDENTIFICATION) > -1)
                    {
                        allTableTemplates.Add(TAG_FOR_PNAME_IDENTIFICATION, tableTemplate);
                    }

                    // Replace removes every copy of this exact table text from the body, so
                    // identical tables are filed and counted once.
                    bodyNodeCopy = bodyNodeCopy.Replace(tableTemplate, string.Empty);
                }
            }
            catch (ArgumentException aex)
            {
                // StringDictionary stores keys in lowercase, so each check lowercases a marker and
                // searches the duplicate-key message for it to name the repeated section. Balance
                // forward, reference and name markers have no branch here, so a duplicate of one
                // of them leaves templateName empty.
                string templateName = string.Empty;
                if (aex.Message.IndexOf(TAG_FOR_DETAILTAGS_IDENTIFICATION.ToLower()) > -1)
                {
                    templateName = "detail";
                }
                else if (aex.Message.IndexOf(TAG_FOR_COMBINEDTOTALTAGS_IDENTIFICATION.ToLower()) > -1)
                {
                    templateName = "combined total";
                }
                else if (aex.Message.IndexOf(TAG_FOR_SEPERATETOTALTAGS_IDENTIFICATION.ToLower()) > -1)
                {
                    templateName = "seperate total";
                }
                else if (aex.Message.IndexOf(TAG_FOR_HEADING_IDENTIFICATION.ToLower()) > -1)
                {
                    templateName = "heading";
                }
                else if (aex.Message.IndexOf(TAG_FOR_STATEMENTTAGS_IDENTIFICATION.ToLower()) > -1)
                {
                    templateName = "statement detail";
                }
                else if (aex.Message.IndexOf(TAG_FOR_STATEMENTTAGS_NO_ZERO_IDENTIFICATION.ToLower()) > -1)
                {
                    // Both statement variants are reported as statement detail.
                    templateName = "statement detail";
                }
                else if (aex.Message.IndexOf(TAG_FOR_ADDRESSTAGS_IDENTIFICATION.ToLower()) > -1)
                {
                    templateName = "address";
                }
                else if (aex.Message.IndexOf("&lt;&lt;NTS&gt;&gt;".ToLower()) > -1)
                {
                    templateName = "bill notes";
                }
                else if (aex.Message.IndexOf(TAG_FOR_TOTALTAGS_IDENTIFICATION.ToLower()) > -1)
                {
                    templateName = "total";
                }
                else if (aex.Message.IndexOf(TAG_FOR_GRANDTOTALTAGS_IDENTIFICATION.ToLower()) > -1)
                {
                    templateName = "grand total";
                }

                // The text passes through Cache.UserInterfaceLabel before it is recorded in Errors
                // and shown as an error status.
                string userMsg = Cache.UserInterfaceLabel("There are more than one " + templateName + " sections in the default template");
                Errors.Add(new ValidationError(userMsg, null, null));
                Cache.StatusMessage(userMsg, UserMessageEventEnum.Error);

                // The bare throw rethrows the original ArgumentException with its stack trace. The
                // caller still sees the failure after the validation error is recorded, and the
                // table count is never returned in that case.
                throw;
            }
            return (noOfTables);
        }

        /// <summary>
        /// Decides whether drRow is the last row of its group for a copy bill, where a group is the
        /// rows of one payer, student and bill number. With a combined total marker, sequenceIds 1
        /// and 2 share a group (below 3) and 3 and 4 share one (up to 4). With a separate total
        /// marker, each sequenceId is its own group. Another sequenceId under combined totals, or a
        /// report with neither marker, gives false.
        /// </summary>
        private bool IsLastRecordForCopyBill(DataSet DataSetBills, DataRow drRow, StringBuilder reportContents)
        {
            bool isLastRecord = false;
            DataRow[] filteredRows = null;

            // The combined marker is checked first, so a report holding both markers follows the
            // combined rules.
            if (reportContents.ToString().IndexOf(TAG_FOR_COMBINEDTOTALTAGS_IDENTIFICATION) > -1)
            {
                if ((drRow["sequenceId"].ToString()) == "1" || (drRow["sequenceId"].ToString()) == "2")
                {
                    // Example: for a row with sequenceId 2, the rows of the same payer, student
                    // and bill with sequenceId 1 or 2 are fetched, and drRow counts as last only
                    // if it is the final element Select returns.
                    filteredRows = DataSetBills.Tables[0].Select("payer_id = '" + drRow[COLUMN_NAME_FOR_PAYER_ID].ToString() + "' and student_id = '" + drRow["student_id"].ToString() + "' and bill_number='" + drRow["bill_number"].ToString() + "' and sequenceId < 3", "");

                }
                else if ((drRow["sequenceId"].ToString()) == "3" || (drRow["sequenceId"].ToString()) == "4")
                {
                    // The up-to-4 filter also takes in rows 1 and 2, so a row with sequenceId 3 or
                    // 4 is last only if no row of the whole bill follows it in the selection.
                    filteredRows = DataSetBills.Tables[0].Select("payer_id= '" + drRow[COLUMN_NAME_FOR_PAYER_ID].ToString() + "' and student_id = '" + drRow["student_id"].ToString() + "' and bill_number='" + drRow["bill_number"].ToString() + "' and sequenceId <= 4", "");

                }
            }
            else if (reportContents.ToString().IndexOf(TAG_FOR_SEPERATETOTALTAGS_IDENTIFICATION) > -1)
            {
                //SYMETRO - 3010-> Adding payer_id condition as no linking payer_student_link_id would be found in the reportContents
                filteredRows = DataSetBills.Tables[0].Select("payer_id = '" + drRow[COLUMN_NAME_FOR_PAYER_ID].ToString() + "' and bill_number='" + drRow["bill_number"].ToString() + "' and sequenceId = '" + drRow["sequenceId"].ToString() + "' and student_id = '" + drRow["student_id"].ToString() + "'", "");
            }
            // DataRow does not overload ==, so this is a reference test: it is true only when
            // drRow is the same object as the last selected row, as happens when drRow itself
            // belongs to Tables[0].
            if (((filteredRows != null) && (filteredRows.Length > 0))
                && (drRow == filteredRows[filteredRows.Length - 1]))
            {
                isLastRecord = true;
            }
            return isLastRecord;
        }

        /// <summary>
        /// Runs the same last-in-group test for regular bills, with the group key chosen by
        /// isSingleBillPerPayer. When it is true, the key is payer_id plus payer_student_link_id;
        /// otherwise it is payer_student_link_id plus all_bill. Unlike the copy-bill version, an
        /// unexpected sequenceId is tested against the rows with sequenceId 4 instead of giving
        /// false at once.
        /// </summary>
        private bool IsLastRecord(DataSet DataSetBills, DataRow drRow, StringBuilder reportContents, bool isSingleBillPerPayer)
        {
            bool isLastRecord = false;
            DataRow[] filteredRows = null;

            if (reportContents.ToString().IndexOf(TAG_FOR_COMBINEDTOTALTAGS_IDENTIFICATION) > -1)
            {
                // With combined totals, sequenceIds 1 and 2 form one block, and 3 and 4 form
                // another whose filter, up to 4, also spans rows 1 and 2.
                if ((drRow["sequenceId"].ToString()) == "1" || (drRow["sequenceId"].ToString()) == "2")
                {
                    if (isSingleBillPerPayer)
                    {
                        filteredRows = DataSetBills.Tables[0].Select("payer_id = '" + drRow[COLUMN_NAME_FOR_PAYER_ID].ToString() + "' and payer_student_link_id ='" + drRow[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and sequenceId < 3", "");
                    }
                    else
                    {
                        // Without a single bill per payer, payer_id is left out of the filter, and
                        // rows sharing the link id and the all_bill value form the group.
                        filteredRows = DataSetBills.Tables[0].Select("payer_student_link_id = '" + drRow[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and all_bill = '" + drRow["all_bill"].ToString() + "' and sequenceId < 3", "");
                    }
                }
                else if ((drRow["sequenceId"].ToString()) == "3" || (drRow["sequenceId"].ToString()) == "4")
                {
                    if (isSingleBillPerPayer)
                    {
                        filteredRows = DataSetBills.Tables[0].Select("payer_id = '" + drRow[COLUMN_NAME_FOR_PAYER_ID].ToString() + "' and payer_student_link_id ='" + drRow[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and sequenceId <= 4", "");
                    }
                    else
                    {
                        filteredRows = DataSetBills.Tables[0].Select("payer_student_link_id = '" + drRow[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and all_bill = '" + drRow["all_bill"].ToString() + "' and sequenceId <= 4", "");
                    }
                }
                else
                {
                    // Any other sequenceId is tested against the rows with sequenceId 4.
                    if (isSingleBillPerPayer)
                    {
                        filteredRows = DataSetBills.Tables[0].Select("payer_id = '" + drRow[COLUMN_NAME_FOR_PAYER_ID].ToString() + "' and payer_student_link_id ='" + drRow[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and sequenceId = 4", "");
                    }
                    else
                    {
                        filteredRows = DataSetBills.Tables[0].Select("payer_student_link_id = '" + drRow[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and all_bill = '" + drRow["all_bill"].ToString() + "' and sequenceId = 4", "");
                    }
                }
            }
            else if (reportContents.ToString().IndexOf(TAG_FOR_SEPERATETOTALTAGS_IDENTIFICATION) > -1)
            {
                // With separate totals, each sequenceId from 1 to 4 is its own block, so
                // AddSummaryColumns can place a total after the last row of each sequence.
                if ((drRow["sequenceId"].ToString()) == "1")
                {
                    if (isSingleBillPerPayer)
                    {
                        filteredRows = DataSetBills.Tables[0].Select("payer_id = '" + drRow[COLUMN_NAME_FOR_PAYER_ID].ToString() + "' and payer_student_link_id ='" + drRow[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and sequenceId = 1", "");
                    }
                    else
                    {
                        filteredRows = DataSetBills.Tables[0].Select("payer_student_link_id = '" + drRow[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and all_bill = '" + drRow["all_bill"].ToString() + "' and sequenceId = 1", "");
                    }
                }
                else if ((drRow["sequenceId"].ToString()) == "2")
                {
                    if (isSingleBillPerPayer)
                    {
                        filteredRows = DataSetBills.Tables[0].Select("payer_id = '" + drRow[COLUMN_NAME_FOR_PAYER_ID].ToString() + "' and payer_student_link_id ='" + drRow[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and sequenceId = 2", "");
                    }
                    else
                    {
                        filteredRows = DataSetBills.Tables[0].Select("payer_student_link_id = '" + drRow[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and all_bill = '" + drRow["all_bill"].ToString() + "' and sequenceId = 2", "");
                    }
                }
                else if ((drRow["sequenceId"].ToString()) == "3")
                {
                    if (isSingleBillPerPayer)
                    {
                        filteredRows = DataSetBills.Tables[0].Select("payer_id = '" + drRow[COLUMN_NAME_FOR_PAYER_ID].ToString() + "' and payer_student_link_id ='" + drRow[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and sequenceId = 3", "");
                    }
                    else
                    {
                        filteredRows = DataSetBills.Tables[0].Select("payer_student_link_id = '" + drRow[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and all_bill = '" + drRow["all_bill"].ToString() + "' and sequenceId = 3", "");
                    }
                }
                else if ((drRow["sequenceId"].ToString()) == "4")
                {
                    if (isSingleBillPerPayer)
                    {
                        filteredRows = DataSetBills.Tables[0].Select("payer_id = '" + drRow[COLUMN_NAME_FOR_PAYER_ID].ToString() + "' and payer_student_link_id ='" + drRow[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and sequenceId = 4", "");
                    }
                    else
                    {
                        filteredRows = DataSetBills.Tables[0].Select("payer_student_link_id = '" + drRow[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and all_bill = '" + drRow["all_bill"].ToString() + "' and sequenceId = 4", "");
                    }
                }
                else
                {
                    // As in the combined branch, other sequenceIds are tested against the
                    // sequenceId 4 rows.
                    if (isSingleBillPerPayer)
                    {
                        filteredRows = DataSetBills.Tables[0].Select("payer_id = '" + drRow[COLUMN_NAME_FOR_PAYER_ID].ToString() + "' and payer_student_link_id ='" + drRow[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and sequenceId = 4", "");
                    }
                    else
                    {
                        filteredRows = DataSetBills.Tables[0].Select("payer_student_link_id = '" + drRow[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and all_bill = '" + drRow["all_bill"].ToString() + "' and sequenceId = 4", "");
                    }
                }
            }
            // A null or empty selection, as when the report has neither total marker, yields
            // false.
            if (((filteredRows != null) && (filteredRows.Length > 0))
                && (drRow == filteredRows[filteredRows.Length - 1]))
            {
                isLastRecord = true;
            }
            return isLastRecord;
        }

        /// <summary>
        /// Appends total rows to the detail table when drRow closes its group, adding 2 to the
        /// result for each total row inserted, so it returns 0, 2 or 4. The last-row check picks
        /// IsLastRecordForCopyBill or IsLastRecord, and both totals are inserted only when the
        /// report contains both the separate and the combined marker.
        /// </summary>
        private int AddSummaryColumns(StringBuilder reportContents, StringDictionary allRowTemplates, DataRow drRow, DataSet DataSetBills, bool isSingleBillPerPayer, bool isCopyBill)
        {
            int noOfTables = 0;
            bool isLastTransactionForBothTypes = false;
            if (isCopyBill)
            {
                isLastTransactionForBothTypes = IsLastRecordForCopyBill(DataSetBills, drRow, reportContents);
            }
            else
            {
                isLastTransactionForBothTypes = IsLastRecord(DataSetBills, drRow, reportContents, isSingleBillPerPayer);
            }
            // LastIndexOf finds the most recent detail marker, so totals attach to the detail
            // table written last. This index is taken once and reused for the combined insert
            // after the separate one.
            int lastdetailIndex = reportContents.ToString().LastIndexOf(TAG_FOR_DETAILTAGS_IDENTIFICATION);

            int indexOfsepTotal = reportContents.ToString().LastIndexOf(TAG_FOR_SEPERATETOTALTAGS_IDENTIFICATION);

            if ((indexOfsepTotal > -1) && (lastdetailIndex > -1))
            {
                if (isLastTransactionForBothTypes)
                {
                    // The row goes just before the first END_TABLE_TAG after that marker, making
                    // it the table's final row; the tag itself moves forward by the inserted
                    // length.
                    int TableIndex = reportContents.ToString().IndexOf(END_TABLE_TAG, lastdetailIndex);
                    reportContents.Insert(TableIndex, (string)allRowTemplates[TAG_FOR_SEPERATETOTALTAGS_IDENTIFICATION]);
                    noOfTables++;
                    noOfTables++;
                }
            }

            int indexOfCombTotal = reportContents.ToString().LastIndexOf(TAG_FOR_COMBINEDTOTALTAGS_IDENTIFICATION);

            if ((indexOfCombTotal > -1) && (lastdetailIndex > -1))
            {
                if (isLastTransactionForBothTypes)
                {
                    // Searching again from the same start finds the moved end tag, so a combined
                    // total lands after any separate total just added. Example: if the end tag was
                    // at 900 and a 300-character separate row was inserted, this search finds it
                    // at 1200.
                    int TableIndex = reportContents.ToString().IndexOf(END_TABLE_TAG, lastdetailIndex);
                    reportContents.Insert(TableIndex, (string)allRowTemplates[TAG_FOR_COMBINEDTOTALTAGS_IDENTIFICATION]);
                    noOfTables++;
                    noOfTables++;
                }
            }
            return (noOfTables);
        }

        /// <summary>
        /// Clears the markers that located template parts once the report is built. Most are
        /// deleted, the combined and separate total tables are cut out whole, and the statement and
        /// balance forward markers become spaces. It has to run after AddSummaryColumns, which
        /// looks for the detail and total markers in reportContents.
        /// </summary>
        private void RemoveIdentificationColumns(StringBuilder reportContents)
        {
            reportContents.Replace(TAG_FOR_ADDRESSTAGS_IDENTIFICATION, string.Empty);
            reportContents.Replace(TAG_FOR_HEADING_IDENTIFICATION, string.Empty);
            reportContents.Replace("&lt;&lt;NTS&gt;&gt;", string.Empty);
            reportContents.Replace(TAG_FOR_PAYERTOTAL_IDENTIFICATION, string.Empty);
            //Removes the name of the PayerId
            reportContents.Replace(TAG_FOR_TOTALTAGS_IDENTIFICATION, string.Empty);
            reportContents.Replace(TAG_FOR_GRANDTOTALTAGS_IDENTIFICATION, string.Empty);

            reportContents.Replace(TAG_FOR_TOTALTAGS_IDENTIFICATION, string.Empty);
            // Each pass finds the table around the first combined marker: the last "<w:tbl "
            // before it and the first END_TABLE_TAG after that opening. Removing the table removes
            // its marker, so the loop moves on until no marker remains.
            while (reportContents.ToString().IndexOf(TAG_FOR_COMBINEDTOTALTAGS_IDENTIFICATION) > -1)
            {
                int indexIdentifyTable = reportContents.ToString().IndexOf(TAG_FOR_COMBINEDTOTALTAGS_IDENTIFICATION);
                if (indexIdentifyTable > -1)
                {
                    int tableStart = reportContents.ToString().LastIndexOf("<w:tbl ", indexIdentifyTable);
                    int tableend = reportContents.ToString().IndexOf(END_TABLE_TAG, tableStart) + END_TABLE_TAG.Length;

                    string tabletoBeComboTotalRemoved = reportContents.ToString().Substring(tableStart, tableend - tableStart);
                    // StringBuilder.Replace deletes every identical copy of this table text across
                    // the report, not only the one found.
                    reportContents.Replace(tabletoBeComboTotalRemoved, string.Empty);
                    //pagebreak for family details
                    if (tabletoBeComboTotalRemoved.IndexOf(INSERT_PAGE_BREAK) > -1)
                    {
                        // If the removed table held a page break, the break is put back at the
                        // table's old start, so the break survives the table's removal.
                        reportContents.Insert(tableStart, INSERT_PAGE_BREAK);
                    }
                }
            }


            // Separate total tables are removed the same way, with the same page break handling.
            while (reportContents.ToString().IndexOf(TAG_FOR_SEPERATETOTALTAGS_IDENTIFICATION) > -1)
            {
                int indexIdentifyTable = reportContents.ToString().IndexOf(TAG_FOR_SEPERATETOTALTAGS_IDENTIFICATION);
                if (indexIdentifyTable > -1)
                {
                    int tableStart = reportContents.ToString().LastIndexOf("<w:tbl ", indexIdentifyTable);
                    int tableend = reportContents.ToString().IndexOf(END_TABLE_TAG, tableStart) + END_TABLE_TAG.Length;

                    string tabletoBeSeparatetotalRemoved = reportContents.ToString().Substring(tableStart, tableend - tableStart);
                    reportContents.Replace(tabletoBeSeparatetotalRemoved, string.Empty);
                    //pagebreak for family details
                    if (tabletoBeSeparatetotalRemoved.IndexOf(INSERT_PAGE_BREAK) > -1)
                    {
                        reportContents.Insert(tableStart, INSERT_PAGE_BREAK);
                    }
                }
            }
            // These markers are overwritten with spaces of the same length rather than deleted, so
            // the surrounding text keeps its character count.
            reportContents.Replace(TAG_FOR_STATEMENTTAGS_IDENTIFICATION, new string(' ', TAG_FOR_STATEMENTTAGS_IDENTIFICATION.Length));
            //Tag that displays the Bill Total.
            reportContents.Replace(TAG_FOR_STATEMENTTAGS_NO_ZERO_IDENTIFICATION, new string(' ', TAG_FOR_STATEMENTTAGS_NO_ZERO_IDENTIFICATION.Length));
            reportContents.Replace(TAG_FOR_BALANCEFORWARDTAGS_IDENTIFICATION, new string(' ', TAG_FOR_BALANCEFORWARDTAGS_IDENTIFICATION.Length));
            reportContents.Replace(TAG_FOR_DIRECTDEBIT_IDENTIFICATION, string.Empty);
            reportContents.Replace(TAG_FOR_FAMILYDETAILS_END_IDENTIFICATION, string.Empty);
            reportContents.Replace(TAG_FOR_FAMILYDETAILS_START_IDENTIFICATION, string.Empty);
            reportContents.Replace(TAG_FOR_HEADER_TEMPLATE_IDENTIFICATION, string.Empty);
            reportContents.Replace(TAG_FOR_FOOTER_TAG_IDENTIFICATION, string.Empty);

            // The detail marker is removed only here, after all total rows have been placed
            // against it.
            reportContents.Replace(TAG_FOR_DETAILTAGS_IDENTIFICATION, string.Empty);

            reportContents.Replace(TAG_FOR_REFTAGS_IDENTIFICATION, string.Empty);
            reportContents.Replace(TAG_FOR_PNAME_IDENTIFICATION, string.Empty);
            reportContents.Replace(TAG_FOR_BNO_IDENTIFICATION, string.Empty);

        }

        /// <summary>
        /// Fills the student name into one kind of tag in studname. A tag whose mapped value in
        /// tagstobereplaced is transaction_type_abb gets pupil_name, and every other tag in the
        /// table is blanked. Example: with one tag mapped to transaction_type_abb and another
        /// mapped to any other column, the first shows the pupil name and the second disappears.
        /// </summary>
        private void ReplaceStudname(StringBuilder studname, string pupil_name, Hashtable tagstobereplaced)
        {

            foreach (DictionaryEntry de in tagstobereplaced)
            {
                if (de.Value.ToString() == "transaction_type_abb")
                {
                    studname.Replace(de.Key.ToString(), pupil_name);
                }
                else
                {
                    studname.Replace(de.Key.ToString(), string.Empty);
                }
            }
        }

        #endregion

    }
}
