/*
 * Turns a WordML bill or statement template into finished documents by filling its tags with rows
 * from a bills data set, then previews, prints or emails the result. PreviewReport reads the file
 * in template_file, checks for mandatory tags and builds the tag-to-column map, and then calls
 * GenerateReport. GenerateReport picks a grouping column and GenerateReportData sends the work to
 * the print-bill or statement builder. For statements, ReplaceTagsByDataForStatementDetails
 * repeats the template body once per group or page and fills one table row per data row.
 * Afterwards PreviewReport writes the preview file and shows or prints it, or, for report type 1,
 * mails each payer the bill files listed in billsSavedasFiles. All steps share the Errors list,
 * the file path fields and filesToBePrinted.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SYMETRO.Entities;
using System.Collections;
using SYMETRO.Processes;
using System.Data;
using System.Xml;
using System.IO;
using Microsoft.Win32;
using SYMETRO;
using System.Xml.Serialization;
using System.Collections.Specialized;
using System.Management;


namespace SYMETRO.Processes
{
    public sealed partial class FeesCustomReportDetail : ProcessBase, IValidateable
    {
        #region Methods

        /// <summary>
        /// Returns false at once on a missing tag, a file copy failure or a print failure.
        /// Otherwise returns Errors.Count == 0, so email failures recorded in the loop below also
        /// make it false, and so do errors already in Errors before the call, because the list is
        /// never cleared here.
        /// </summary>
        public bool PreviewReport(DataSet DataSetBills, bool isSingleBillPerPayer, int reportType, bool showPreview, bool isCopyBill, string watermark)
        {
            // The template is read as plain text, because the tag checks and the attached-template
            // and watermark edits below are string searches rather than XML operations.
            StreamReader rd = new StreamReader(template_file);
            string reportTemplate = rd.ReadToEnd();
            rd.Close();

            //Missing Mandatory Tags
            if (reportTemplate.IndexOf(TAG_FOR_DETAILTAGS_IDENTIFICATION) == -1) // for "<<DT>>"
            {
                // A missing detail-table tag is both recorded in Errors and shown as a status
                // message, and the method stops before any file is copied or written.
                string strNoDetailsTagFound = Cache.UserInterfaceLabel("Detail table is mandatory in the user defined template");
                Errors.Add(new ValidationError(strNoDetailsTagFound, null, null));
                Cache.StatusMessage(strNoDetailsTagFound, UserMessageEventEnum.ERROR);
                return false;
            }

            // The family detail start and end tags are required only for statements (type 2) with
            // one bill per payer, and both must be present; otherwise the same error path runs.
            if (isSingleBillPerPayer && reportType == 2)
            {
                if (reportTemplate.IndexOf(TAG_FOR_FAMILYDETAILS_START_IDENTIFICATION) == -1 || reportTemplate.IndexOf(TAG_FOR_FAMILYDETAILS_END_IDENTIFICATION) == -1)
                {
                    string strNoFamilyDetailsTag = Cache.UserInterfaceLabel("Family Detail Tags are mandatory in the user defined template");
                    Errors.Add(new ValidationError(strNoFamilyDetailsTag, null, null));
                    Cache.StatusMessage(strNoFamilyDetailsTag, UserMessageEventEnum.ERROR);
                    return false;
                }
            }

            // ht maps template tag text (keys) to data column names (values) for the chosen report
            // type; the statement builder reads each value as a column name, an empty string for a
            // computed total, or literal text for the statement date.
            Hashtable ht = new Hashtable();
            CustomTagsForReports rt = new CustomTagsForReports();
            rt.FillTags(reportType,ht);
            //<< Code to Remove Attached Template
            int startindex = reportTemplate.IndexOf("<w:attachedTemplate ");
            if (startindex > -1)
            {
                int endindex = reportTemplate.IndexOf("/>", startindex) + "/>".Length;
                string sub = reportTemplate.Substring(startindex, endindex - startindex);
                reportTemplate = reportTemplate.Replace(sub, "<w:attachedTemplate w:val=\"\" />");
            }
            // Every case-sensitive occurrence of the text SAMPLE anywhere in the template is
            // replaced, not only inside a watermark shape.
            reportTemplate = reportTemplate.Replace("SAMPLE", watermark);
            //>>

            try { System.IO.File.Copy(template_file, xml_file_for_report_preview, true); }
            catch (System.IO.IOException exc)
            {
                // The preview path first receives a plain copy of the template; an IOException
                // here, such as the preview file still being open, stops the run before
                // generation. The copy is overwritten with generated text only when reportType is
                // not 1 and there are rows.
                string strFileNotFoundOrInUse = Cache.UserInterfaceLabel("File is in use by another process.");
                Errors.Add(new ValidationError(strFileNotFoundOrInUse, null, null));
                Cache.StatusMessage(strFileNotFoundOrInUse, UserMessageEventEnum.ERROR);
                return false;
            }

            // GenerateReport reads the template from sbReportTemplate and appends the generated
            // document to sbXMLString; for type 1 the text it generates is discarded.
            StringBuilder sbReportTemplate = new StringBuilder(reportTemplate);
            StringBuilder sbXMLString = new StringBuilder();
   
            GenerateReport(sbReportTemplate,sbXMLString,DataSetBills, ht, isSingleBillPerPayer, reportType, isCopyBill, showPreview);

            // Nothing is written, shown or printed unless Tables[0] holds at least one bill row.
            if (reportType != 1 && DataSetBills.Tables[0].Rows.Count>0)
            {
                // The generated document replaces the raw template copy made above.
                System.IO.StreamWriter writer = new System.IO.StreamWriter(xml_file_for_report_preview);
                writer.Write(sbXMLString.ToString());
                writer.Flush();
                writer.Close();
                writer = null;

                // If OfficeApplication.Setup returns false, the document is neither shown nor
                // printed, and no error is recorded.
                if (OfficeApplication.Setup())
                {
                    if (showPreview)
                    {
                        OfficeApplication.Launch(xml_file_for_report_preview, OfficeDocumentTypeEnum.Word);
                    }
                    else
                    {
                        // For statements the print list is reset to just the preview file. For
                        // other types, filesToBePrinted keeps whatever entries the field already
                        // holds.
                        if (reportType == 2)
                        {
                            filesToBePrinted.Remove(0, filesToBePrinted.Length);
                            filesToBePrinted.Append(xml_file_for_report_preview + "*");
                        }
                        // Each entry ends with "*", so splitting leaves a trailing empty entry,
                        // e.g. "a.xml*" becomes {"a.xml", ""}.
                        string[] words = filesToBePrinted.ToString().Split("*".ToCharArray());
                        // A print failure is the only early return in this branch; the template
                        // and preview files are then left in place.
                        if (OfficeApplication.PrintDocuments(words))
                        {
                            Cache.StatusMessage("Document sent to the printer successfully.", UserMessageEventEnum.INFO);
                        }
                        else
                        {
                            string strPrinterError = Cache.UserInterfaceLabel("Please check printer settings");
                            Errors.Add(new ValidationError(strPrinterError, null, null));
                            Cache.StatusMessage(strPrinterError, UserMessageEventEnum.ERROR);
                            return false;
                        }
                    }
                }
            }
            else if (reportType == 1 && DataSetBills.Tables[0].Rows.Count > 0 )
            {
                // The email path builds one message per distinct payer and attaches temporary
                // copies of that payer's saved bill files.
                StringBuilder sbTempFilesToBeSent = new StringBuilder();
                StringDictionary uniquePayerBillIdPair = new StringDictionary();
                string sTempFile = "";
                foreach (DataRow dr in DataSetBills.Tables[0].Rows)
                {
                    // Only the first bill id seen for each payer is stored. Rows (payer 7, bill
                    // 10), (7, 11), (8, 12) give {7:10, 8:12}, and the payer keys drive the loop
                    // below.
                    if(!uniquePayerBillIdPair.ContainsKey(dr[COLUMN_NAME_FOR_PAYER_ID].ToString()))
                    {
                        uniquePayerBillIdPair.Add(dr[COLUMN_NAME_FOR_PAYER_ID].ToString(),dr["Bill_id"].ToString());
                    }
                }

                StringDictionary sdTempBillIDandSavedFile = new StringDictionary();
                foreach (DictionaryEntry de in uniquePayerBillIdPair)
                {
                    // Both the attachment list and the bill-to-file map are cleared for each
                    // payer, so no attachment carries over to the next mail.
                    sbTempFilesToBeSent.Remove(0, sbTempFilesToBeSent.Length);
                    sdTempBillIDandSavedFile.Clear();
                    // The filter concatenates the payer id into a DataTable expression, so it
                    // selects correctly only for numeric ids.
                    DataRow[] payerExistsInAnyBills = DataSetBills.Tables[0].Select("payer_id ="+de.Key.ToString());
                    if (payerExistsInAnyBills !=null && payerExistsInAnyBills.Length > 0)
                    {
                        foreach (DataRow dr in payerExistsInAnyBills)
                        {
                            // billsSavedasFiles pairs bill ids with saved file paths. The
                            // ContainsValue check adds a file only once even when several bills of
                            // the payer point to the same path.
                            foreach (DictionaryEntry billsAndFiles in billsSavedasFiles)
                            {
                                if (billsAndFiles.Key.ToString() == dr[COLUMN_NAME_FOR_BILL_ID].ToString()
                                    && !sdTempBillIDandSavedFile.ContainsValue(billsAndFiles.Value.ToString()))// all same files should Unique
                                {
                                    sdTempBillIDandSavedFile.Add(billsAndFiles.Key.ToString(), billsAndFiles.Value.ToString());
                                }
                            }
                        }

                        // Each saved file is copied to the temp folder under a name built from its
                        // bill id, e.g. bill 42 becomes SchoolBill-42.rtf, so the mail uses the
                        // copy rather than the saved file.
                        foreach (DictionaryEntry val in sdTempBillIDandSavedFile)
                        {
                            try
                            {
                               
                                // to avoid any sharing violation issues, we are creating these new temp files
                                sTempFile = System.IO.Path.GetTempPath() + "SchoolBill-" + val.Key.ToString() + ".rtf";
                                if (System.IO.File.Exists(val.Value.ToString())) {
                                    System.IO.File.Copy(val.Value.ToString(), sTempFile, true);
                                }
                                
                            }
                            catch (System.IO.IOException exc)
                            {
                                // A copy failure ends the whole run: later payers get no mail and
                                // the method returns before the cleanup step below.
                                string strFileNotFoundOrInUse = Cache.UserInterfaceLabel("File is in use by another process");
                                Errors.Add(new ValidationError(strFileNotFoundOrInUse, null, null));
                                Cache.StatusMessage(strFileNotFoundOrInUse, UserMessageEventEnum.ERROR);
                                return false;
                            }
                            sbTempFilesToBeSent.Append(sTempFile + ";");
                        }
                       // Drops the trailing separator, e.g. "a.rtf;b.rtf;" becomes "a.rtf;b.rtf".
                       if(sbTempFilesToBeSent.Length > 0)
                           sbTempFilesToBeSent.Remove(sbTempFilesToBeSent.Length - 1, 1);
                    }
                    // The mail XML is built from the last table in the data set, with the payer
                    // key converted to Int32. When GetXMLStringForSendingMail returns false, no
                    // mail is sent for that payer.
                    StringBuilder sbGenerateMail = new StringBuilder();
                    if (GetXMLStringForSendingMail(sbGenerateMail, DataSetBills.Tables[(DataSetBills.Tables.Count - 1)], Convert.ToInt32(de.Key), sbTempFilesToBeSent.ToString()))
                    {
                        FeesEmailProcess process = new FeesEmailProcess();
                        // A send failure is recorded and shown, but the loop continues with the
                        // next payer.
                        try
                        {
                            process.ReadFromXMLStringAndSendMail(sbGenerateMail.ToString());
                        }
                        catch (Exception exc)
                        {
                            Errors.Add(new ValidationError(exc.Message.ToString(), null, null));
                            Cache.StatusMessage(exc.Message.ToString(), UserMessageEventEnum.ERROR);
                        }
                    }
                }
            }
            // Both the template file and the preview file are deleted at the end of a run, so a
            // fresh template_file must be in place before each call.
            try
            {
                if (System.IO.File.Exists(template_file))
                {
                    System.IO.File.Delete(template_file);
                }
                if (System.IO.File.Exists(xml_file_for_report_preview))
                {
                    System.IO.File.Delete(xml_file_for_report_preview);
                }
                
            }
            catch (System.IO.IOException exc)
            {
                string strFileNotFoundOrInUse = Cache.UserInterfaceLabel("File is in use by another process");
                Errors.Add(new ValidationError(strFileNotFoundOrInUse, null, null));
                Cache.StatusMessage(strFileNotFoundOrInUse, UserMessageEventEnum.ERROR);
                return false;
            }
           
                return (Errors.Count==0);
            
        }
        /// <summary>
        /// Returns an empty string whatever path is passed.
        /// </summary>
        public string GetGeneratedFileName(string strFilePath)
        {
            return "";
        }
        /// <summary>
        /// Removes characters that are not allowed in file names, plus apostrophes and dots; spaces
        /// and commas stay. For example, "O'Neil, J.: Bill" becomes "ONeil, J Bill".
        /// </summary>
        private string replaceInvalidCharacters(string strName)
        {
            StringBuilder sb = new StringBuilder(strName);
            sb.Replace(":", "");
            sb.Replace("*", "");
            sb.Replace("\\", "");
            sb.Replace("?", "");
            sb.Replace("\"", "");
            sb.Replace("/", "");
            sb.Replace("<", "");
            sb.Replace(">", "");
            sb.Replace("|", "");
            sb.Replace("'", "");
            sb.Replace(".", "");
            return sb.ToString();
        }
        /// <summary>
        /// Chooses the grouping column by report type: payer id when there is one bill per payer,
        /// otherwise bill id, except statements (type 2), which group by payer-student link. Any
        /// other reportType value adds nothing to sbXMLString.
        /// </summary>
        public void GenerateReport(StringBuilder sbXMLStringTemplate, StringBuilder sbXMLString, DataSet DataSetBills, Hashtable tagsToBeReplaced, bool isSingleBillPerPayer, int reportType, bool isCopyBill, bool preview)
        {
            switch (reportType)
            {
                case 2 :
                {
                    if (isSingleBillPerPayer)
                    {
                        sbXMLString.Append(GenerateReportData(sbXMLStringTemplate,COLUMN_NAME_FOR_PAYER_ID,DataSetBills,tagsToBeReplaced, sbXMLString, reportType, isSingleBillPerPayer, isCopyBill,preview));
                    }
                    else
                    {
                        sbXMLString.Append(GenerateReportData(sbXMLStringTemplate, COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID, DataSetBills, tagsToBeReplaced, sbXMLString, reportType, isSingleBillPerPayer, isCopyBill, preview));
                    }
                    break;
                }
                case 1 :
                {
                    if (isSingleBillPerPayer)
                    {
                        // For type 1 the returned text is not appended to sbXMLString.
                        GenerateReportData(sbXMLStringTemplate,COLUMN_NAME_FOR_PAYER_ID,DataSetBills,tagsToBeReplaced, sbXMLString, reportType, isSingleBillPerPayer, isCopyBill,preview);
                    }
                    else
                    {
                        GenerateReportData(sbXMLStringTemplate, COLUMN_NAME_FOR_BILL_ID, DataSetBills, tagsToBeReplaced, sbXMLString, reportType, isSingleBillPerPayer, isCopyBill, preview);
                        
                    }
                    break;
                }
                case 0:
                {
                    if (isSingleBillPerPayer)
                    {
                        sbXMLString.Append(GenerateReportData(sbXMLStringTemplate, COLUMN_NAME_FOR_PAYER_ID, DataSetBills, tagsToBeReplaced, sbXMLString, reportType, isSingleBillPerPayer, isCopyBill, preview));
                    }
                    else
                    {
                        sbXMLString.Append(GenerateReportData(sbXMLStringTemplate, COLUMN_NAME_FOR_BILL_ID, DataSetBills, tagsToBeReplaced, sbXMLString, reportType, isSingleBillPerPayer, isCopyBill, preview));
                    }
                    break;
 
                }
                case 3 :
                {
                    // Type 3 ignores isSingleBillPerPayer and always groups by bill id.
                    sbXMLString.Append(GenerateReportData(sbXMLStringTemplate, COLUMN_NAME_FOR_BILL_ID, DataSetBills, tagsToBeReplaced, sbXMLString, reportType, isSingleBillPerPayer, isCopyBill, preview));
                    break;
                }
                case 4:  
                {
                    if (isSingleBillPerPayer)
                    {
                        sbXMLString.Append(GenerateReportData(sbXMLStringTemplate, COLUMN_NAME_FOR_PAYER_ID, DataSetBills, tagsToBeReplaced, sbXMLString, reportType, isSingleBillPerPayer, isCopyBill, preview));
                    }
                    else
                    {
                        sbXMLString.Append(GenerateReportData(sbXMLStringTemplate, COLUMN_NAME_FOR_BILL_ID, DataSetBills, tagsToBeReplaced, sbXMLString, reportType, isSingleBillPerPayer, isCopyBill, preview));
                    }
                    break;
                }
                
            }
        }

        /// <summary>
        /// Types 0 and 1 both go to the print-bill builder with the preview and single-bill flags,
        /// and type 2 goes to the statement builder. Every other type, including 3 and 4 from
        /// GenerateReport, yields an empty string.
        /// </summary>
        private string GenerateReportData(StringBuilder sbXMLStringTemplate,string columnName,DataSet DataSetBills,Hashtable tagsToBeReplaced, StringBuilder sbXMLString,int reportType, bool isSingleBillPerPayer, bool isCopyBill, bool preview)
        {
            switch (reportType)
            {
                case 0 :
                {
                    return ReplaceTagsByDataForPrintBill(sbXMLStringTemplate, tagsToBeReplaced, columnName, DataSetBills, isSingleBillPerPayer, preview);
                }
                case 2 :
                {
                    return ReplaceTagsByDataForStatementDetails(sbXMLStringTemplate, tagsToBeReplaced, columnName, DataSetBills);
                }
                case 1 :
                {
                    return ReplaceTagsByDataForPrintBill(sbXMLStringTemplate, tagsToBeReplaced, columnName, DataSetBills, isSingleBillPerPayer, preview);
                }
       
                default:
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns true when DateTime.Parse accepts the text under the current culture. A null
        /// string raises ArgumentNullException, which the ArgumentException handler catches, so
        /// null gives false; other exception types propagate.
        /// </summary>
        private bool isDate(string sdate)
        {
            bool dateOK = true;
            try
            {
                DateTime tDate = DateTime.Parse(sdate);
            }
            catch (FormatException fe)
            {
                dateOK = false;
            }
            catch (OverflowException oe)
            {
                dateOK = false;
            }
            catch (ArgumentException ae)
            {
                dateOK = false;
            }
            catch (IndexOutOfRangeException ioe)
            {
                dateOK = false;
            }
            return dateOK;
        }
        #region IValidateable Members

        /// <summary>
        /// The IValidateable members permit save and clone and enable report and clone buttons
        /// without any condition.
        /// </summary>
        public bool SavePermitted()
        {
            return true;
        }

        public bool ClonePermitted()
        {
            return true;
        }

        public bool EnableReportButtons()
        {
            return true;
        }

        public bool EnableCloneButtons()
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Builds a statement by repeating the template body once per group and once per overflow
        /// page. Rows must be sorted by columnName and then by payer-student link, because groups
        /// and pupil changes are found by comparing each row with the one before it.
        /// StringBuilder.Replace fills every remaining copy of a tag in the whole output, so a
        /// fresh detail row is inserted before each data row; tags in earlier rows are already
        /// gone, so only the new row and any still-unfilled tags on the current page take the row's
        /// values.
        /// </summary>
        private string ReplaceTagsByDataForStatementDetails(StringBuilder reportTemplate, Hashtable tagsToBeReplaced, string columnName, DataSet DataSetBills)
        {
            StringBuilder finalTemplate = new StringBuilder();
            // The prologue runs up to and including START_BODY_TAG and the epilogue starts at
            // END_BODY_TAG; both tags must be present or Substring throws.
            string startTemplate = reportTemplate.ToString().Substring(0, reportTemplate.ToString().IndexOf(START_BODY_TAG));
            startTemplate += START_BODY_TAG;
            int startIndexForEndTemplate = reportTemplate.ToString().IndexOf(END_BODY_TAG);
            string endTemplate = reportTemplate.ToString().Substring(startIndexForEndTemplate, reportTemplate.Length - startIndexForEndTemplate);
            // When the prologue opens a div it does not close, the epilogue is replaced with fixed
            // closing tags so the repeated body nests correctly; an unclosed divs wrapper likewise
            // gets its closing and the document close appended.
            if (startTemplate.IndexOf("</w:div") == -1 && startTemplate.IndexOf("<w:div ") > -1)
            {
                endTemplate = "</w:body></w:div>";
            }
            if (startTemplate.IndexOf("</w:divs>") == -1 && startTemplate.IndexOf("<w:divs>") > -1)
            {
                endTemplate = endTemplate + "</w:divs></w:wordDocument>";
            }
            finalTemplate.Append(startTemplate);
            XmlDocument xd = new XmlDocument();
            // The template must be well-formed XML, or LoadXml throws; node is the first element
            // named BODY_TAG_NAME, and its inner XML is the page copied for each group.
            xd.LoadXml(reportTemplate.ToString());
            XmlNode node = xd.GetElementsByTagName(BODY_TAG_NAME)[0];

            StringDictionary existingTemplates = new StringDictionary();
            StringDictionary templateToBeReplaced = new StringDictionary();
            StringDictionary rowTemplates = new StringDictionary();
            StringDictionary rowIndentificationIdsForRmoveal = new StringDictionary();
            // The helpers run in this order because each one reads what the one before it filled.
            // rowIndentificationIdsForRmoveal maps a marker tag to the row markup used below for
            // inserting detail and pupil rows.
            FillExistingTemplates(node.InnerXml, existingTemplates);
            FillTemplatesToBeReplaced(existingTemplates, templateToBeReplaced, rowIndentificationIdsForRmoveal);
            FillRowTemplates(rowTemplates, templateToBeReplaced);

            // line counts the detail lines on the current page; it is reset to 1 whenever a new
            // group or page begins.
            int line = 1;
            int headerIndexIndreplaceable = node.InnerXml.IndexOf(TAG_FOR_HEADER_TEMPLATE_IDENTIFICATION);

            string sbHeader = string.Empty;
            string sbFooter = string.Empty;
            if (headerIndexIndreplaceable > -1)
            {
                // The header is the body XML before the paragraph that holds the header marker.
                sbHeader = node.InnerXml.Substring(0, node.InnerXml.LastIndexOf("<w:p ", headerIndexIndreplaceable));                                        // To get the Xml Text for Header
            }
            if (node.InnerXml.IndexOf(TAG_FOR_FOOTER_TAG_IDENTIFICATION) > -1)
            {
                // The footer starts after the marker plus the closing run and paragraph tags
                // expected to follow it directly, is cut at the last paragraph end, and has its
                // section end tag removed.
                sbFooter = node.InnerXml.Substring(node.InnerXml.IndexOf(TAG_FOR_FOOTER_TAG_IDENTIFICATION) + TAG_FOR_FOOTER_TAG_IDENTIFICATION.Length + "</w:t></w:r></w:p>".Length);       // To Get the Xml Text for Footer
                if (sbFooter.LastIndexOf("</w:p>") > -1)
                {
                    sbFooter = sbFooter.Substring(0, (sbFooter.LastIndexOf("</w:p>") + ("</w:p>").Length));
                    if (sbFooter == "<w:p ")
                    {
                        sbFooter = "<w:p />";
                    }
                }
                if (sbFooter.IndexOf(END_SECTION_TAG) > -1)
                {
                    sbFooter = sbFooter.Remove(sbFooter.IndexOf(END_SECTION_TAG), END_SECTION_TAG.Length);
                }
            }

            int line1compare = 0;
            int line2compare = 0;
            string sbFamilyDetailsPart = string.Empty;
            int FamilyDefineStart = node.InnerXml.IndexOf(TAG_FOR_FAMILYDETAILS_START_IDENTIFICATION);          // Find Start Identification for Family Details
            if (FamilyDefineStart > -1)
            {
                // The family block runs from the start of the paragraph holding the start tag to
                // the end of the paragraph after the last end tag.
                int StartRange = node.InnerXml.LastIndexOf("<w:p ", FamilyDefineStart);                         // Identify where should the Start Row Tag should begin with
                int FamilyDefineEnd = node.InnerXml.LastIndexOf(TAG_FOR_FAMILYDETAILS_END_IDENTIFICATION);     // Find End Identification for Family Details
                if (FamilyDefineEnd > -1)
                {
                    int EndRange = node.InnerXml.IndexOf("</w:p>", FamilyDefineEnd) + ("</w:p>".Length);          // To Identify where's the end Row Tag should end with
                    sbFamilyDetailsPart = node.InnerXml.Substring(StartRange, (EndRange - StartRange));         // Getting the Row Xml Text by its Start and End Location
                }
            }

            int lastSectBreakTextStarting = node.InnerXml.LastIndexOf(START_SECTION_BREAK_TAG);
            if (lastSectBreakTextStarting >= 0)
            {
                // Wraps the last section break in a paragraph so the body can be repeated page
                // after page; the step after the loop unwraps it again for the final copy only.
                string updatedText = node.InnerXml.Insert(lastSectBreakTextStarting, "<w:p><w:pPr>");
                int lastSectBreakTextEnding = updatedText.LastIndexOf(END_SECTION_BREAK_TAG);
                updatedText = updatedText.Insert(lastSectBreakTextEnding + END_SECTION_BREAK_TAG.Length, "</w:pPr></w:p>");
                node.InnerXml = updatedText;
            }

            int lineCompare = 0;
            // line1compare starts at 0, so the first row always opens a group without a leading
            // page break.
            foreach (DataRow dr in DataSetBills.Tables[0].Rows)
            {
                lineCompare++;
                line++;
                // A change of group id starts a new page: a page break first, unless this is the
                // first group, and then a fresh copy of the body.
                if (line1compare != System.Convert.ToInt64(dr[columnName].ToString()))
                {
                    line = 1;
                    if (line1compare > 0)
                    {
                        finalTemplate.Append(INSERT_PAGE_BREAK);
                    }
                    finalTemplate.Append(node.InnerXml);
                    // When grouping by payer, the pupil placeholder on the page becomes "All
                    // Pupils". The template detail row is removed, the pupil name is passed to
                    // ReplaceStudname on a copy of it, which is put back where the row was, and
                    // then a fresh detail row is inserted before the table end after the last
                    // detail marker for this data row to fill.
                    if (columnName != COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID)
                    {
                        finalTemplate.Replace("&lt;&lt;PupilName&gt;&gt;", "All Pupils");
                        int insetpoint = finalTemplate.ToString().LastIndexOf(rowIndentificationIdsForRmoveal[TAG_FOR_DETAILTAGS_IDENTIFICATION]);
                        finalTemplate.Replace(rowIndentificationIdsForRmoveal[TAG_FOR_DETAILTAGS_IDENTIFICATION], string.Empty);
                        StringBuilder sbTemp1 = new StringBuilder();
                        sbTemp1.Append(rowIndentificationIdsForRmoveal[TAG_FOR_DETAILTAGS_IDENTIFICATION]);
                        ReplaceStudname(sbTemp1, dr["pupil_name"].ToString(), tagsToBeReplaced);
                        finalTemplate.Insert(insetpoint, sbTemp1);
                        insetpoint = finalTemplate.ToString().LastIndexOf(TAG_FOR_DETAILTAGS_IDENTIFICATION) + TAG_FOR_DETAILTAGS_IDENTIFICATION.Length;


                        int lastPos = finalTemplate.ToString().IndexOf(END_TABLE_TAG, insetpoint);
                        finalTemplate.Insert(lastPos, INSERT_LINE_BREAK + rowIndentificationIdsForRmoveal[TAG_FOR_DETAILTAGS_IDENTIFICATION]);
                    }
                }
                else if (line >= SYMETRO.Entities.FeesCache.ParameterBilling.BillLinesNumberAttribute.Value)  // Check if lines per bill has reached the intended lines
                {
                    line = 1;

                    if (rowIndentificationIdsForRmoveal["&lt;&lt;NTS&gt;&gt;"] != null)
                    {
                        // Every copy of the NTS row markup produced so far is blanked to spaces of
                        // the same length before the new page is added.
                        finalTemplate.Replace(rowIndentificationIdsForRmoveal["&lt;&lt;NTS&gt;&gt;"], new string(' ', rowIndentificationIdsForRmoveal["&lt;&lt;NTS&gt;&gt;"].Length));
                    }
                    finalTemplate.Insert(finalTemplate.Length, INSERT_PAGE_BREAK + node.InnerXml);
                    if (columnName != COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID)
                    {
                        finalTemplate.Replace("&lt;&lt;PupilName&gt;&gt;", "All Pupils");
                    }
                    line = 1;
                }
                else if (line2compare != System.Convert.ToInt32(dr[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString()))
                {

                    int insertpoint = finalTemplate.ToString().LastIndexOf(TAG_FOR_DETAILTAGS_IDENTIFICATION) + TAG_FOR_DETAILTAGS_IDENTIFICATION.Length;
                    int lastPos = finalTemplate.ToString().IndexOf(END_TABLE_TAG, insertpoint);
                    StringBuilder sbTemp1 = new StringBuilder();
                    sbTemp1.Append(rowIndentificationIdsForRmoveal[TAG_FOR_DETAILTAGS_IDENTIFICATION]);
                    ReplaceStudname(sbTemp1, dr["pupil_name"].ToString(), tagsToBeReplaced);
                    finalTemplate.Insert(lastPos, INSERT_LINE_BREAK + sbTemp1);
                    insertpoint = finalTemplate.ToString().LastIndexOf(TAG_FOR_DETAILTAGS_IDENTIFICATION) + TAG_FOR_DETAILTAGS_IDENTIFICATION.Length;
                    lastPos = finalTemplate.ToString().IndexOf(END_TABLE_TAG, insertpoint);
                    finalTemplate.Insert(lastPos, INSERT_LINE_BREAK + rowIndentificationIdsForRmoveal[TAG_FOR_DETAILTAGS_IDENTIFICATION]);
                }
                else
                {
                    // For the same pupil, one more copy of the detail row goes before the table
                    // end; the search relies on the marker text still being inside the inserted
                    // rows.
                    int insertpoint = finalTemplate.ToString().LastIndexOf(TAG_FOR_DETAILTAGS_IDENTIFICATION) + TAG_FOR_DETAILTAGS_IDENTIFICATION.Length;
                    int lastPos = finalTemplate.ToString().IndexOf(END_TABLE_TAG, insertpoint);
                    finalTemplate.Insert(lastPos, rowIndentificationIdsForRmoveal[TAG_FOR_DETAILTAGS_IDENTIFICATION]);
                }
                if (lineCompare != DataSetBills.Tables[0].Rows.Count)
                {
                    long current = System.Convert.ToInt64(dr[columnName].ToString());
                    long next = System.Convert.ToInt64(DataSetBills.Tables[0].Rows[lineCompare][columnName].ToString());
                }
                // Fills this row's tags across the accumulated text. Page-level tags still
                // unfilled, such as payer details on a new page, take the values of that page's
                // first row.
                foreach (DictionaryEntry dictonaryValue in tagsToBeReplaced)
                {
                    if (DataSetBills.Tables[0].Columns.Contains(dictonaryValue.Value.ToString()))
                    {
                        // For the detail description tag, a value of EXTRA or CEXTRA in any case
                        // is replaced with summarise_on when that column exists, and otherwise
                        // with the value itself. The flag only skips the amount formatting below.
                        bool isExtraDescription = false;
                        if (dr[dictonaryValue.Value.ToString()].ToString().ToUpper() == "EXTRA" || dr[dictonaryValue.Value.ToString()].ToString().ToUpper() == "CEXTRA")
                        {
                            if (dictonaryValue.Key.ToString().ToLower() == "&lt;&lt;DetailChargeDescription&gt;&gt;".ToLower())
                            {
                                isExtraDescription = true;
                                if (DataSetBills.Tables[0].Columns.Contains("summarise_on"))
                                {
                                    finalTemplate.Replace(dictonaryValue.Key.ToString(), FeesUtilities.ConvertXmlCharacters(dr["summarise_on"].ToString()));
                                }
                                else 
                                {
                                    finalTemplate.Replace(dictonaryValue.Key.ToString(), FeesUtilities.ConvertXmlCharacters(dr[dictonaryValue.Value.ToString()].ToString()));
                                }
                            }
                        }
                        // Columns whose name contains "amount", or equals "balance", must hold a
                        // number in every row, since an empty value makes Convert.ToDecimal throw;
                        // the value is shown with formatToBeShown.
                        if (!isExtraDescription && (dictonaryValue.Value.ToString().ToLower().IndexOf("amount") > -1 || dictonaryValue.Value.ToString().ToLower() == "balance".ToLower()))
                        {
                            Decimal decimalValue = new Decimal(0);
                            decimalValue = System.Convert.ToDecimal(dr[dictonaryValue.Value.ToString()].ToString());
                            finalTemplate.Replace(dictonaryValue.Key.ToString(), decimalValue.ToString(formatToBeShown));
                        }
                        // Addresses use the address-specific XML conversion. For amount columns
                        // the tag is already gone by this point, so the plain replace finds
                        // nothing.
                        if(dictonaryValue.Value.ToString().ToUpper()=="PAYER_ADDRESS")
                        {
                            finalTemplate.Replace(dictonaryValue.Key.ToString(), FeesUtilities.ConvertXmlCharactersForAddress(dr[dictonaryValue.Value.ToString()].ToString()));
                        }
                        else
                        {
                            finalTemplate.Replace(dictonaryValue.Key.ToString(), FeesUtilities.ConvertXmlCharacters(dr[dictonaryValue.Value.ToString()].ToString()));
                        }
                    }
                    else if (dictonaryValue.Value.ToString().Length == 0)
                    {
                        // An empty column name stands for a computed total. It is the sum of
                        // balance over the group's rows, plus bf_balance from the first matching
                        // Tables[1] row, matched by payer when grouping by payer and by link id
                        // otherwise. Balances 10.00 and 5.50 with a bf_balance of 2.00 give 17.50;
                        // if every balance is null, Compute gives an empty string and the sum
                        // stays 0.
                        string balance = DataSetBills.Tables[0].Compute("Sum(balance)", columnName + " = " + dr[columnName].ToString()).ToString();
                        Decimal amountValue = new Decimal(0);
                        if (balance.Length > 0)
                        {
                            amountValue = System.Convert.ToDecimal(balance);
                        }
                        if(DataSetBills.Tables[1].Rows.Count >0)
                        {
                            foreach (DataRow dr1 in DataSetBills .Tables[1].Rows)
                            {
                                if(columnName!=COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID)
                                {
                                    // Get students under the same pay,er
                                    if(dr1[COLUMN_NAME_FOR_PAYER_ID].ToString()==dr[COLUMN_NAME_FOR_PAYER_ID].ToString())
                                    {
                                        amountValue += System.Convert.ToDecimal(dr1["bf_balance"]);
                                        break;
                                    }
                                }
                                else
                                {
                                    // Get students under the same payer same pupil
                                    if (dr1[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() == dr[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString())
                                    {
                                        amountValue += System.Convert.ToDecimal(dr1["bf_balance"]);
                                        break;
                                    }
                                }
                            }
                        }
                        finalTemplate.Replace(dictonaryValue.Key.ToString(), amountValue.ToString(formatToBeShown));

                    }
                    else if (dictonaryValue.Key.ToString() == "&lt;&lt;StatementDate&gt;&gt;")
                    {
                        // For the statement date tag, the map value itself is the text that
                        // replaces it.
                        finalTemplate.Replace(dictonaryValue.Key.ToString(), dictonaryValue.Value.ToString());
                    }
                    else if (dictonaryValue.Key.ToString() == "&lt;&lt;BFBalance&gt;&gt;")
                    {
                        // Produces "B/F Balance", two spaces and the amount in ######0.00 format,
                        // e.g. 12.5 becomes "B/F Balance  12.50". When Tables[1] is empty or has
                        // no matching row, the amount is 0.00.
                        if (DataSetBills.Tables[1].Rows.Count > 0)
                        {
                            bool BFExists = false;
                            foreach (DataRow dr1 in DataSetBills.Tables[1].Rows)
                            {
                                if (columnName != COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID)
                                {
                                    if (dr1[COLUMN_NAME_FOR_PAYER_ID].ToString() == dr[COLUMN_NAME_FOR_PAYER_ID].ToString())
                                    {
                                        BFExists = true;
                                        double BFAmtForPayer = System.Convert.ToDouble(dr1["bf_balance"]);
                                        finalTemplate.Replace(dictonaryValue.Key.ToString(), "B/F Balance" + "  " + BFAmtForPayer.ToString("######0.00"));
                                        break;
                                    }
                                }
                                else
                                {// Get students under the same payer same pupil
                                    if (dr1[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() == dr[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString())
                                    {
                                        BFExists = true;
                                        double BFAmtForStudent = System.Convert.ToDouble(dr1["bf_balance"]);
                                        finalTemplate.Replace(dictonaryValue.Key.ToString(), "B/F Balance" + "  " + BFAmtForStudent.ToString("######0.00"));
                                        break;
                                    }
                                }
                            }
                            if (BFExists == false)
                            {
                                finalTemplate.Replace(dictonaryValue.Key.ToString(), "B/F Balance" + "  " + "0.00");
                            }
                        }
                        else
                        {
                            finalTemplate.Replace(dictonaryValue.Key.ToString(), "B/F Balance" + "  " + "0.00");
                        }
                    }
                }
                // The current ids are stored for the next row's comparison; both must fit in Int32
                // here.
                line1compare = System.Convert.ToInt32(dr[columnName].ToString());
                line2compare = System.Convert.ToInt32(dr[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString());
            }
            finalTemplate.Append(endTemplate);
            // Only the last wrapped section break, the one from the final page copy, is turned
            // back into a bare sectPr, so the section properties sit directly in the body there;
            // earlier pages keep them inside a paragraph.
            int sectBrkIndex = finalTemplate.ToString().LastIndexOf("<w:p xmlns:w=\"http://schemas.microsoft.com/office/word/2003/wordml\"><w:pPr><w:sectPr");
            if (sectBrkIndex > 0)
            {
                finalTemplate.Replace("<w:p xmlns:w=\"http://schemas.microsoft.com/office/word/2003/wordml\"><w:pPr><w:sectPr", "<w:sectPr", sectBrkIndex, ("<w:p xmlns:w=\"http://schemas.microsoft.com/office/word/2003/wordml\"><w:pPr><w:sectPr").Length);
                int sectBrkIndexEnd = finalTemplate.ToString().LastIndexOf("</w:sectPr></w:pPr></w:p>");
                finalTemplate.Replace("</w:sectPr></w:pPr></w:p>", "</w:sectPr>", sectBrkIndexEnd, ("</w:sectPr></w:pPr></w:p>").Length);
            }
            // Runs last because the marker text is used above to find each insertion point.
            RemoveIdentificationColumns(finalTemplate);
            return finalTemplate.ToString();
        }


        /// <summary>
        /// Marks the payer name, payer address and copy payer footer text elements with a CESTAG attribute for copy payer customisation.
        /// </summary>
        /// <param name="oDoc">The WordML document to mark.</param>
        private void insertcopytags(XmlDocument oDoc)
        {
            // Tags each START_LINE_TAG element whose text contains PayerName, PayerAddress or
            // COPYPAYERFOOTER, a case-sensitive check, and clears the text of footer elements.
            // Because appending a same-named attribute replaces the earlier one, an element that
            // matches several keywords keeps the last tag: footer over address over name.
            foreach (XmlNode oOldElement in oDoc.GetElementsByTagName(START_LINE_TAG))
            {
                    if (oOldElement.InnerText.LastIndexOf("PayerName") >= 0)
                    {
                        XmlAttribute cnatt = oDoc.CreateAttribute("CESTAG");
                        cnatt.Value = COPYPAYERNAMETAG;
                        oOldElement.Attributes.Append(cnatt);
                    }
                    if (oOldElement.InnerText.LastIndexOf("PayerAddress") >= 0)
                    {
                        XmlAttribute cnaddatt = oDoc.CreateAttribute("CESTAG");
                        cnaddatt.Value = COPYPAYERNADDTAG;
                        oOldElement.Attributes.Append(cnaddatt);
                    }
                    if (oOldElement.InnerText.LastIndexOf("COPYPAYERFOOTER") >= 0)
                    {
                        XmlAttribute cnftratt = oDoc.CreateAttribute("CESTAG");
                        cnftratt.Value = COPYPAYERNFOOTERTAG;
                        oOldElement.Attributes.Append(cnftratt);
                        oOldElement.InnerText = "";
                    }
            }
        }

        #endregion
    }
}
