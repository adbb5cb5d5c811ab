/*
 * Keeps one fees custom report definition in CustomReport and moves it and its template files
 * between the database, the document management server and the local temp folder. Populate and
 * Undo rebuild CustomReport from a stored procedure. Save uploads a local file when one is given
 * and then saves the report together with the returned document XML. GetBaseTemplates writes base
 * template blobs from the database to temp files and uploads them in dot/xml pairs inside one
 * transaction. DownloadDocument checks the document server first, then copies a report's file to a
 * local path. Failures are appended to the shared Errors list and also sent to
 * Cache.StatusMessage.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Text;
using System.Collections.Specialized;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.YesWithinProduct)]
    public sealed partial class FeesCustomReportDetail : ProcessBase, IValidateable
    {
        /// <summary>
        /// Stored procedure names. Each one is bound to a method through its DatabaseCommand
        /// attribute, and createDatabaseCommandFromAttribute reads that attribute to build the
        /// command.
        /// </summary>
        private const string GET_DETAILS = "symetro.fees_pix_FeesCustomReportDetail_Populate_v7";
        private const string INDIVIDUAL_REPORT_SAVE = "symetro.fees_pix_FeesCustomReportDetail_Save_v7";
        private const string UPLOAD_DMS = "symetro.fees_pix_FeescustomReportDetail_UploadDocuments_v7";
        private const string UPLOAD_DMSFILE = "symetro.fees_pix_fees_Save_uploaded_billname";
        private const string DOWNLOAD_DMS = "symetro.fees_pix_FeesCustomReportDetail_DownloadDocuments_v7";
        private const string GET_BASE_TEMPLATES = "symetro.fees_pix_FeesCustomReportDetail_GetBaseTemplates_v7";
        /// <summary>
        /// User-facing message. Save adds it when an upload returns no XML, and DownloadDocument
        /// adds it when the document server fails its ping.
        /// </summary>
        private const string DMS_FAILURE = "The Document Management Server is not working. Please ensure that it is started.";
        private const string GET_DEFAULT_REPORT = "symetro.fees_pix_FeesCustomReport_getDefaultReport";
        private const string DMS_FILE_NOT_EXIST = "A requested bill does not exist in the Document Management Server.";
        private const string GET_ALL_BASE_TEMPLATE_FILES = "symetro.fees_pix_FeesCustomReport_DownloadBaseTemplateFiles";
        
        
        

        /// <summary>
        /// Marker delimiters are written as escaped XML entities, so they match the text "&lt;&lt;"
        /// and "&gt;&gt;" as it appears inside a saved XML file, where the angle brackets of typed
        /// text are escaped.
        /// </summary>
        private const string TAG_BEGINNING = "&lt;&lt;";
        private const string TAG_ENDING = "&gt;&gt;";

        private const string COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID = "payer_student_link_id";
        private const string COLUMN_NAME_FOR_CHARGE_CODE_TYPE = "charge_code_type";
        private const string COLUMN_NAME_FOR_BILL_ID = "bill_id";
        private const string COLUMN_NAME_FOR_PAYER_ID = "payer_id";

        /// <summary>
        /// Literal WordprocessingML element markers, compared as plain strings. Some are
        /// open-ended, such as "&lt;w:tbl", so they still match when the element carries
        /// attributes.
        /// </summary>
        private const string START_BODY_TAG = "<w:body>";
        private const string BODY_TAG_NAME = "w:body";
        private const string START_TABLE_TAG = "<w:tbl";
        private const string END_TABLE_TAG = "</w:tbl>";
        private const string START_TABLE_ROW_COLUMN_TAG = "<w:tc>";
        private const string END_TABLE_ROW_COLUMN_TAG = "<w:tc>";
        private const string START_SECTION_TAG = "<wx:sect";
        private const string END_SECTION_TAG = "</wx:sect>";
        private const string START_SECTION_BREAK_TAG = "<w:sectPr";
        private const string END_SECTION_BREAK_TAG = "</w:sectPr>";
        private const string START_ROW_TAG = "<w:tr";
        private const string END_ROW_TAG = "</w:tr>";
        private const string START_LINE_TAG = "w:t";

        /// <summary>
        /// Paragraph property that starts the paragraph on a new page. The next constant is an
        /// empty paragraph, which adds a blank line.
        /// </summary>
        private const string INSERT_PAGE_BREAK = "<w:pPr><w:pageBreakBefore /></w:pPr>";
        private const string INSERT_LINE_BREAK = "<w:p></w:p>";


        /// <summary>
        /// Each marker joins the escaped delimiters around a short code. For example, this one
        /// evaluates to "&amp;lt;&amp;lt;DT&amp;gt;&amp;gt;", which is how "&lt;&lt;DT&gt;&gt;"
        /// typed in a template appears in its XML.
        /// </summary>
        private const string TAG_FOR_DETAILTAGS_IDENTIFICATION = TAG_BEGINNING + "DT" + TAG_ENDING;
        private const string TAG_FOR_BALANCEFORWARDTAGS_IDENTIFICATION = TAG_BEGINNING + "BF" + TAG_ENDING;
        private const string TAG_FOR_SEPERATETOTALTAGS_IDENTIFICATION = TAG_BEGINNING + "SST" + TAG_ENDING;
        private const string TAG_FOR_COMBINEDTOTALTAGS_IDENTIFICATION = TAG_BEGINNING + "CFC" + TAG_ENDING;
        private const string TAG_FOR_HEADING_IDENTIFICATION = TAG_BEGINNING + "H" + TAG_ENDING;
        /// <summary>
        /// Paired start/end markers bound a region of the template, here family details and, below,
        /// the grand total.
        /// </summary>
        private const string TAG_FOR_FAMILYDETAILS_START_IDENTIFICATION = TAG_BEGINNING + "FamilyDetailsStart" + TAG_ENDING;
        private const string TAG_FOR_FAMILYDETAILS_END_IDENTIFICATION = TAG_BEGINNING + "FamilyDetailsEnd" + TAG_ENDING;
        private const string TAG_FOR_GRANDTOTAL_START_IDENTIFICATION = TAG_BEGINNING + "GrandTotalStart" + TAG_ENDING;
        private const string TAG_FOR_GRANDTOTAL_END_IDENTIFICATION = TAG_BEGINNING + "GrandTotalEnd" + TAG_ENDING;      
        private const string END_BODY_TAG = "</w:body>";
        private const string TAG_FOR_STATEMENTTAGS_IDENTIFICATION = TAG_BEGINNING + "SD" + TAG_ENDING;
        private const string TAG_FOR_STATEMENTTAGS_NO_ZERO_IDENTIFICATION = TAG_BEGINNING + "SDN0" + TAG_ENDING;
        private const string TAG_FOR_DIRECTDEBIT_IDENTIFICATION = TAG_BEGINNING + "DD" + TAG_ENDING;
        private const string TAG_FOR_NOTES_IDENTIFICATION = TAG_BEGINNING + "NTS" + TAG_ENDING;


        private const string TAG_FOR_FOOTER_TAG_IDENTIFICATION = TAG_BEGINNING + "FooterStart" + TAG_ENDING;
        private const string TAG_FOR_HEADER_TEMPLATE_IDENTIFICATION = TAG_BEGINNING + "HeaderEnd" + TAG_ENDING;

        private const string TAG_FOR_ADDRESSTAGS_IDENTIFICATION = TAG_BEGINNING + "ADR" + TAG_ENDING;
        private const string TAG_FOR_TOTALTAGS_IDENTIFICATION = TAG_BEGINNING + "TTL" + TAG_ENDING;
        private const string TAG_FOR_GRANDTOTALTAGS_IDENTIFICATION = TAG_BEGINNING + "GTTL" + TAG_ENDING;
        /// <summary>
        /// Evaluates to the same string as TAG_FOR_NOTES_IDENTIFICATION, because both wrap "NTS".
        /// </summary>
        private const string TAG_FOR_BILLNOTESTAGS_IDENTIFICATION = TAG_BEGINNING + "NTS" + TAG_ENDING;
        private const string TAG_FOR_PAYERTOTAL_IDENTIFICATION = TAG_BEGINNING + "PT" + TAG_ENDING;
        private const string TAG_FOR_REPORTTOTAL_IDENTIFICATION = TAG_BEGINNING + "RTL" + TAG_ENDING;
        private const string TAG_FOR_REFTAGS_IDENTIFICATION = TAG_BEGINNING + "REFS" + TAG_ENDING;      
        private const string TAG_FOR_PNAME_IDENTIFICATION = TAG_BEGINNING + "PNAME" + TAG_ENDING;
        private const string TAG_FOR_BNO_IDENTIFICATION = TAG_BEGINNING + "BLN" + TAG_ENDING;
        /// <summary>
        /// These three are bare codes without the escaped delimiters, unlike the markers above.
        /// </summary>
        private const string COPYPAYERNAMETAG = "CPN";
        private const string COPYPAYERNADDTAG = "CPADD";
        private const string COPYPAYERNFOOTERTAG = "CPFTR";
        private const string DMS_NOT_STARTED = "The Document Management Server is not working. Please ensure that it is started.";
        private const string DMS_FAILURE_BASE = "Unable to download the Base Template file. Please close the application and then open it again.";
        private const string EMAIL = "email";
        private const string PRINT = "print";
        private const string PREVIEW = "preview";
        /// <summary>
        /// Numeric format string with two fixed decimals. For example, 12.5 formatted with it gives
        /// "12.50" and 3 gives "3.00".
        /// </summary>
        private const string formatToBeShown = "0.00";

        /// <summary>
        /// Element markers for DataSet XML. "Table", "Table1" and so on are the default names
        /// ADO.NET gives to unnamed result tables when a DataSet is filled, and the tags between
        /// them are column names.
        /// </summary>
        private const string START_DATATABLE_TAG = "<Table>";
        private const string END_DATATABLE_TAG = "</Table>";
        private const string REGEX_GENERAL = @"0-9 a-zA-Z®©\\\\+~`’”“'_\(\^\|\)\[\]\{\}=\""\/<:>@#\*\$%&amp;\.;!?– ,-";
        private const string START_PAYER_TAG = "<payer_id>";
        private const string END_PAYER_TAG = "</payer_id>";
        private const string START_STUDENT_TAG = "<student_id>";
        private const string END_STUDENT_TAG = "</student_id>";
        private const string START_PAYER_STUDENT_LINK_TAG = "<payer_student_link_id>";
        private const string END_PAYER_STUDENT_LINK_TAG = "</payer_student_link_id>";
        private const string START_ALL_PUPIL_TAG = "<all_pupil>";
        private const string END_ALL_PUPIL_TAG = "</all_pupil>";
        private const string START_STUDENTNAME_TAG = "<student_name>";
        private const string END_STUDENTNAME_TAG = "</student_name>";
        private const string START_PUPILREF_TAG = "<pupil_ref>";
        private const string END_PUPILREF_TAG = "</pupil_ref>";
        private const string START_PAYERNAME_TAG = "<payer_name>";
        private const string END_PAYERNAME_TAG = "</payer_name>";
        private const string START_PAYERADD_TAG = "<payer_address>";
        private const string END_PAYERADD_TAG = "</payer_address>";
        private const string START_PAYERREF_TAG = "<payer_ref>";
        private const string END_PAYERREF_TAG = "</payer_ref>";
        private const string START_CHARGEDATE_TAG = "<charge_date>";
        private const string END_CHARGEDATE_TAG = "</charge_date>";
        private const string START_CHARGEDESCRIPTION_TAG = "<charge_description>";
        private const string END_CHARGEDESCRIPTION_TAG = "</charge_description>";
        private const string START_ALLBILL_TAG = "<all_bill>";
        private const string END_ALLBILL_TAG = "</all_bill>";
        private const string START_BILLDATE_TAG = "<bill_date>";
        private const string END_BILLDATE_TAG = "</bill_date>";
        private const string START_TERM_TAG = "<term>";
        private const string END_TERM_TAG = "</term>";
        private const string START_VATRATE_TAG = "<vat_rate>";
        private const string END_VATRATE_TAG = "</vat_rate>";
        private const string START_VATAMOUNT_TAG = "<vat_amount>";
        private const string END_VATAMOUNT_TAG = "</vat_amount>";
        private const string START_AMOUNT_TAG = "<amount>";
        private const string END_AMOUNT_TAG = "</amount>";
        private const string START_PAYMENT_TAG = "<payment_type>";
        private const string END_PAYMENT_TAG = "</payment_type>";
        private const string START_GIRO_TAG = "<giro_number>";
        private const string END_GIRO_TAG = "</giro_number>";
        private const string START_BILLID_TAG = "<bill_id>";
        private const string END_BILLID_TAG = "</bill_id>";
        private const string START_CHARGECODE_TAG = "<charge_code>";
        private const string END_CHARGECODE_TAG = "</charge_code>";
        private const string START_CHARGECODETYPE_TAG = "<charge_code_type>";
        private const string END_CHARGECODETYPE_TAG = "</charge_code_type>";
        private const string START_SUMMARISEEXTRASAS_TAG = "<summarise_extra_as>";
        private const string END_SUMMARISEEXTRASAS_TAG = "</summarise_extra_as>";
        private const string START_SUMMARISEON_TAG = "<summarise_on>";
        private const string END_SUMMARISEON_TAG = "</summarise_on>";
        private const string START_SEQUENCEID_TAG = "<sequenceId>";
        private const string END_SEQUENCEID_TAG = "</sequenceId>";
        private const string START_EMAIL_TAG = "<email_bill>";
        private const string END_EMAIL_TAG = "</email_bill>";
        private const string START_NOOFBILLS_TAG = "<noofBills>";
        private const string END_NOOFBILLS_TAG = "</noofBills>";
        /// <summary>
        /// Table4 markers enclose the per-category total columns that follow.
        /// </summary>
        private const string START_DATATABLE4_TAG = "<Table4>";
        private const string END_DATATABLE4_TAG = "</Table4>";
        private const string START_FEESTOTAL_TAG = "<fees_Total>";
        private const string END_FEESTOTAL_TAG = "</fees_Total>";
        private const string START_EXTRASTOTAL_TAG = "<extras_Total>";
        private const string END_EXTRASTOTAL_TAG = "</extras_Total>";
        private const string START_CREDITTOTAL_TAG = "<credit_Total>";
        private const string END_CREDITTOTAL_TAG = "</credit_Total>";
        private const string START_CREDITEXTRASTOTAL_TAG = "<credit_extras_Total>";
        private const string END_CREDITEXTRASTOTAL_TAG = "</credit_extras_Total>";
        private const string START_DATATABLE1_TAG = "<Table1>";
        private const string END_DATATABLE1_TAG = "</Table1>";
        private const string START_TRANSACTIONTYPE_TAG = "<transaction_type>";
        private const string END_TRANSACTIONTYPE_TAG = "</transaction_type>";
        private const string START_TRANSACTIONAMOUNT_TAG = "<transaction_amount>";
        private const string END_TRANSACTIONAMOUNT_TAG = "</transaction_amount>";
        private const string START_TRANSACTIONDATE_TAG = "<transaction_date>";
        private const string END_TRANSACTIONDATE_TAG = "</transaction_date>";
        private const string START_TRANSACTIONREF_TAG = "<transaction_reference>";
        private const string END_TRANSACTIONREF_TAG = "</transaction_reference>";
        private const string START_TRANSACTIONABB_TAG = "<transaction_type_abb>";
        private const string END_TRANSACTIONABB_TAG = "</transaction_type_abb>";
        private const string START_DATATABLE2_TAG = "<Table2>";
        private const string END_DATATABLE2_TAG = "</Table2>";
        private const string START_BFBALANCE_TAG = "<bf_balance>";
        private const string END_BFBALANCE_TAG = "</bf_balance>";
        private const string START_DATATABLE3_TAG = "<Table3>";
        private const string END_DATATABLE3_TAG = "</Table3>";
        private const string START_PAYMENTDATE_TAG = "<payment_date>";
        private const string END_PAYMENTDATE_TAG = "</payment_date>";
        private const string START_DDAMOUNT_TAG = "<dd_amount>";
        private const string END_DDAMOUNT_TAG = "</dd_amount>";
        private const string START_DATATABLE5_TAG = "<Table5>";
        private const string END_DATATABLE5_TAG = "</Table5>";
        private const string START_EMAILADD_TAG = "<email_address>";
        private const string END_EMAILADD_TAG = "</email_address>";
        private const string START_PERSONID_TAG = "<person_id>";
        private const string END_PERSONID_TAG = "</person_id>";
        private const string START_PUPILNAME_TAG = "<pupil_name>";
        private const string END_PUPILNAME_TAG = "</pupil_name>";
        private const string START_HOUSE_TAG = "<house>";
        private const string END_HOUSE_TAG = "</house>";
        private const string START_FORM_TAG = "<form>";
        private const string END_FORM_TAG = "</form>";
        private const string START_BOARDER_TAG = "<boarder>";
        private const string END_BOARDER_TAG = "</boarder>";
        private const string START_BALANCE_TAG = "<balance>";
        private const string END_BALANCE_TAG = "</balance>";
        private const string START_BILLNOTES_TAG = "<bill_notes>";
        private const string END_BILLNOTES_TAG = "</bill_notes>";
        private const string START_AMTOS_TAG = "<amountOutstanding>";
        private const string END_AMTOS_TAG = "</amountOutstanding>";
        private const string START_STDATE_TAG = "<StatementDate>";
        private const string END_STDATE_TAG = "</StatementDate>";
        /// <summary>
        /// Document record read by GetBaseTemplates when an xml template upload fails. If its
        /// AttachmentName is non-empty, that document is deleted before the rollback.
        /// </summary>
        SYMETRO.Entities.Document templateDocument;
        public FeesCustomReport CustomReport;
        /// <summary>
        /// Returns the dictionary instance itself rather than a copy, so callers see later
        /// additions and their own changes reach this object.
        /// </summary>
        public StringDictionary BillsSavedAsFiles()
        {
            return billsSavedasFiles;
        }
        /// <summary>
        /// Shared error list. Every failing path in this class appends to it, and each message is
        /// also sent to Cache.StatusMessage.
        /// </summary>
        public ValidationErrors Errors = new ValidationErrors();

        /// <summary>
        /// Fixed file names in the current user's temp folder. Every instance uses the same paths,
        /// so files written here replace earlier ones, since GetBaseTemplates opens them with
        /// FileMode.Create.
        /// </summary>
        private String xml_file_for_report_preview = System.IO.Path.GetTempPath() + @"\ReportFile.xml";
        private String template_file = System.IO.Path.GetTempPath() + @"\FeesCustomRptTemplate.xml";
        private String base_template_file_xml_printbill = System.IO.Path.GetTempPath() + @"\FeesCustomRepBaseTemplateForPrintBill.xml";
        private String base_template_file_dot_printbill = System.IO.Path.GetTempPath() + @"\FeesCustomRepBaseTemplateForPrintBill.dot";
        private String base_template_file_xml_copybill = System.IO.Path.GetTempPath() + @"\FeesCustomRepBaseTemplateForcopybills.xml";
        private String base_template_file_dot_copybill = System.IO.Path.GetTempPath() + @"\FeesCustomRepBaseTemplateForcopybills.dot";
        private String base_template_file_xml_previousbill = System.IO.Path.GetTempPath() + @"\FeesCustomRepBaseTemplateForPreviousBill.xml";
        private String base_template_file_dot_previousbill = System.IO.Path.GetTempPath() + @"\FeesCustomRepBaseTemplateForPreviousBill.dot";
        private String base_template_file_xml_statementdetails = System.IO.Path.GetTempPath() + @"\FeesCustomRepBaseTemplateForSD.xml";
        private String base_template_file_dot_statementdetails = System.IO.Path.GetTempPath() + @"\FeesCustomRepBaseTemplateForSD.dot";
        
        
        

        /// <summary>
        /// Attachment names as stored in the database rows. GetBaseTemplates matches row names
        /// against these with case-sensitive string equality and also passes them as the last
        /// argument to UpdateDocument.
        /// </summary>
        private String base_template_file_xml_name_printbill = @"FeesCustomRepBaseTemplateForPrintBill.xml";
        private String base_template_file_dot_name_printbill = @"FeesCustomRepBaseTemplateForPrintBill.dot";
        private String base_template_file_dot_name_copybill = @"FeesCustomRepBaseTemplateForCopyBills.dot";
        private String base_template_file_xml_name_copybill = @"FeesCustomRepBaseTemplateForCopyBills.xml";
        private String base_template_file_xml_name_previousbill = @"FeesCustomRepBaseTemplateForPreviousBill.xml";
        private String base_template_file_dot_name_previousbill = @"FeesCustomRepBaseTemplateForPreviousBill.dot";
        private String base_template_file_xml_name_statementdetails = @"FeesCustomRepBaseTemplateForSD.xml";
        private String base_template_file_dot_name_statementdetails = @"FeesCustomRepBaseTemplateForSD.dot";
        


        /// <summary>
        /// Per-instance working state for billing output. It starts empty for each new
        /// FeesCustomReportDetail.
        /// </summary>
        private StringBuilder filesToBePrinted = new StringBuilder();
        private StringDictionary billsSavedasFiles = new StringDictionary();
        public FeesBill Bill = new FeesBill();
        public FeesStatement Statement = new FeesStatement();
        public FeesBills Bills = new FeesBills();
        public FeesErrors EmailExceptionErrors = new FeesErrors(InformationDomainEnum.Notification);
        public ArrayList ArrayPreviousBills = new ArrayList();

        /// <summary>
        /// Fills the fees and document-management caches before anything else reads them. It
        /// registers the duplicate-report-name exception type with DatabaseException, and Save
        /// catches that type. It then starts with an empty, unsaved report.
        /// </summary>
        public FeesCustomReportDetail()
        {
            FeesCache.Populate();
            DocManagementCache.Populate();            
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionDuplicateCustomReportName));
            this.CustomReport = new FeesCustomReport(false);
        }

        /// <summary>
        /// Replaces CustomReport with a fresh empty report. Nothing is read from the database, and
        /// any reference to the previous object no longer follows this instance.
        /// </summary>
        public void Load()
        {
            this.CustomReport = new FeesCustomReport(false);
        }


        /// <summary>
        /// This method is used to get the default Base Template file
        /// </summary>
        /// <returns>whether the base templates were stored</returns>
        [DatabaseCommand(GET_BASE_TEMPLATES)]
        public bool GetBaseTemplates()
        {
            // Starts true, so when the procedure returns no tables at all the method commits an
            // empty transaction and reports success.
            bool result = true;
            IDbCommand cmd = this.createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            Database database = Cache.CurrentDatabase;
            

            try
            {
                using (DatabaseTransaction tx = new DatabaseTransaction())
                {
                    DataSet data = database.RetrieveDataSet(cmd);

                    if (data.Tables.Count > 0)
                    {
                        // Once a result table exists, the method fails unless at least two
                        // template rows arrive. For example, a single row leaves result false, and
                        // the method returns without uploading or committing.
                        result = false;
                        if (data.Tables[0].Rows.Count >= 2)
                        {
                            //File
                            foreach (DataRow dr in data.Tables[0].Rows)
                            {
                                // Each row's name picks the temp path its template_file bytes are
                                // written to. The names are compared exactly, so a different
                                // letter case does not match any branch.
                                String templateFilename = dr["name"].ToString();
                                String filepath = "";
                                byte[] attachment = (byte[])dr["template_file"];
                                if (templateFilename == base_template_file_dot_name_printbill)
                                {
                                    filepath = base_template_file_dot_printbill;
                                }
                                else if (templateFilename == base_template_file_xml_name_printbill)
                                {
                                    filepath = base_template_file_xml_printbill;
                                }
                                else if (templateFilename == base_template_file_dot_name_previousbill)
                                {
                                    filepath = base_template_file_dot_previousbill;
                                }
                                else if (templateFilename == base_template_file_xml_name_previousbill)
                                {
                                    filepath = base_template_file_xml_previousbill;
                                }
                                else if (templateFilename == base_template_file_dot_name_statementdetails)
                                {
                                    filepath = base_template_file_dot_statementdetails;                                   
                                }
                                else if (templateFilename == base_template_file_xml_name_statementdetails)
                                {
                                    filepath = base_template_file_xml_statementdetails;                                    
                                }
                                else if (templateFilename == base_template_file_dot_name_copybill)
                                {
                                    filepath = base_template_file_dot_copybill;
                                }
                                else if (templateFilename == base_template_file_xml_name_copybill)
                                {
                                    filepath = base_template_file_xml_copybill;
                                }
                                // Overwrites any earlier copy at the same temp path. The writer is
                                // closed before the stream, so the bytes are flushed to disk
                                // before the upload below reads the file.
                                FileStream fs = new FileStream(filepath, FileMode.Create);
                                BinaryWriter bw = new BinaryWriter(fs);
                                bw.Write(attachment);
                                bw.Close();
                                fs.Close();
                            }
                            //Server

                            result = UpdateDocument(base_template_file_dot_printbill, true, true, true, false, base_template_file_dot_name_printbill);
                            if (result == false)
                            {
                                tx.RollBack();
                                return result;
                            }

                            // Because every earlier failure has already returned, result is true
                            // when each later upload starts, and the "result &&" guard does not
                            // skip it. For xml uploads the fifth argument is true, while for dot
                            // uploads it is false.
                            result = result && UpdateDocument(base_template_file_xml_printbill, true, true, true, true, base_template_file_xml_name_printbill);
                            if (result == false)
                            {
                                // After an xml upload fails, the attachment recorded in
                                // templateDocument is deleted from the document server before the
                                // database rollback, if it has a name.
                                if (templateDocument.AttachmentName != "")
                                {
                                    DeleteDocument(templateDocument.AttachmentName);
                                }
                                tx.RollBack();
                                return result;
                            }

                            result = result && UpdateDocument(base_template_file_dot_previousbill, true, true, true, false, base_template_file_dot_name_previousbill);
                            if (result == false)
                            {
                                tx.RollBack();
                                return result;
                            }
                            result = result && UpdateDocument(base_template_file_xml_previousbill, true, true, true, true, base_template_file_xml_name_previousbill);
                            if (result == false)
                            {
                                if (templateDocument.AttachmentName != "")
                                {
                                    DeleteDocument(templateDocument.AttachmentName);
                                }
                                tx.RollBack();
                                return result;
                            }

                            result = result && UpdateDocument(base_template_file_dot_statementdetails, true, true, true, false, base_template_file_dot_name_statementdetails);
                            if (result == false)
                            {
                                tx.RollBack();
                                return result;
                            }
                            result = result && UpdateDocument(base_template_file_xml_statementdetails, true, true, true, true, base_template_file_xml_name_statementdetails);
                            if (result == false)
                            {
                                if (templateDocument.AttachmentName != "")
                                {
                                    DeleteDocument(templateDocument.AttachmentName);
                                }
                                tx.RollBack();
                                return result;
                            }

                            result = result && UpdateDocument(base_template_file_dot_copybill, true, true, true, false, base_template_file_dot_name_copybill);
                            if (result == false)
                            {
                                tx.RollBack();
                                return result;
                            }

                            result = result && UpdateDocument(base_template_file_xml_copybill, true, true, true, true, base_template_file_xml_name_copybill);
                            if (result == false)
                            {
                                if (templateDocument.AttachmentName != "")
                                {
                                    DeleteDocument(templateDocument.AttachmentName);
                                }
                                tx.RollBack();
                                return result;
                            }
                        }                        
                    }
                    // Commits only when every upload succeeded, or when no result table came back
                    // at all.
                    if (result)
                    {
                        tx.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches any exception in the download, write or upload steps. The method then
                // returns whatever result held when the exception occurred, for example false if a
                // temp-file write threw after a row set was received.
                Errors.Add(new ValidationError(ex.Message, null, null));
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
            }

            return result;
        }


        [DatabaseCommand(GET_DETAILS)]
        public void Populate(int id)
        {
            // Loads one report by its id. The procedure's first row of the first table fills the
            // report.
            IDbCommand cmd = this.createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(cmd, "@report_id", id);

            Database database = Cache.CurrentDatabase;
            DataSet data = database.RetrieveDataSet(cmd);
            // CustomReport is replaced before the row check, so an unknown id leaves a new empty
            // report rather than the previous one.
            this.CustomReport = new FeesCustomReport(false);
            if (data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
            {
                this.CustomReport.Populate(data.Tables[0].Rows[0]);
            }
        }

        /// <summary>
        /// Save
        /// </summary>
        /// <param name="localFile">file location</param>
        /// <param name="isTemplate">check if a template file</param>
        /// <param name="isNew">check if a new file</param>
        /// <returns>Boolean result</returns>
        [DatabaseCommand(INDIVIDUAL_REPORT_SAVE)]
        public bool Save(String localFile, bool isTemplate, bool isNew)
        {
            // Reads the report type before the permission check. The type ID is always sent,
            // whatever the report's description.
            int headerRow = this.CustomReport.CustomReportTypeAttribute.Value.ID;
            int StationaryTypeID;
            // A stationary type is sent only for the three bill report types, matched on the
            // trimmed description. Any other description gives -1, and the parameter is then left
            // off the command.
            if (CustomReport.CustomReportTypeAttribute.Value.Description.Trim() == "Print Bills" || CustomReport.CustomReportTypeAttribute.Value.Description.Trim() == "Copy Bills" ||  CustomReport.CustomReportTypeAttribute.Value.Description.Trim() == "Previous Bills")
            {
                StationaryTypeID = CustomReport.CustomReportStationaryTypeAttribute.Value.ID;
            }
            else
            {
                StationaryTypeID = -1;
            }
            


            bool result = false;

            // When SavePermitted returns false, the method returns false without adding an error.
            if (this.SavePermitted())
            {
                String documentsXML;
                // A non-empty local path is uploaded first, and its document XML goes into the
                // save. An empty string from UploadDocument is treated as a server failure, and
                // the method stops before touching the database.
                if (localFile != "")
                {
                    documentsXML = UploadDocument(localFile, isTemplate, isNew);

                    if (documentsXML == "")
                    {
                        Errors.Add(new ValidationError(DMS_FAILURE, null, null));
                        Cache.StatusMessage(DMS_FAILURE, UserMessageEventEnum.Error);
                        return result;
                    }
                }
                else
                {
                    // Without a local file, an empty data element is sent as the documents XML.
                    documentsXML = "<data></data>";
                }

                IDbCommand cmd = this.createDatabaseCommandFromAttribute();

                cmd.CommandType = CommandType.StoredProcedure;

                DatabaseCommandCreator.addCommandParameter(cmd, "@custom_report_xml", this.CustomReport.GetSaveXMLContent());
                DatabaseCommandCreator.addCommandParameter(cmd, "@documents_xml", documentsXML);
                DatabaseCommandCreator.addCommandParameter(cmd, "@reportTypeID", headerRow);
                if (StationaryTypeID != -1)
                {
                    DatabaseCommandCreator.addCommandParameter(cmd, "@feesReportStationaryTypeID", StationaryTypeID);
                }
               
               
                Database database = Cache.CurrentDatabase;
                using (DatabaseTransaction tx = new DatabaseTransaction())
                {
                    try
                    {
                        // The transaction is committed before the returned row is read back into
                        // CustomReport. Success requires that row, so a save that returns no rows
                        // reports false even though it was committed.
                        DataSet data = database.RetrieveDataSet(cmd);
                        tx.Commit();
                        if (data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
                        {
                            this.CustomReport.Populate(data.Tables[0].Rows[0]);
                            result = true;
                        }
                    }
                    catch (FeesDatabaseExceptionDuplicateCustomReportName ex)
                    {
                        tx.RollBack();
                        Errors.Add(new ValidationError(ex.Message, null, null));
                        Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Get a list of the report types in a specific order
        /// </summary>
        /// <returns>an abstract collection of objects which are of FeesCustomReportType type.</returns>
        public static AbstractCollection GetCRReportTypes()
        {
            // Copies the cached report types into a new collection in the order the cache
            // enumerates them, so callers can change the copy without affecting the cache.
            AbstractCollection types = new AbstractCollection();
            foreach (FeesCustomReportType Type in SYMETRO.Entities.FeesCache.CustomReportTypes)
            {
                types.Add(Type);
            }
            return types;
        }

        /// <summary>
        /// Get a list of the billing stationary types
        /// </summary>
        /// <returns>an abstract collection of objects which are of FeesParameterBillingStationarySetting type.</returns>
        public static AbstractCollection GetStationaryTypes()
        {
            // Same copying pattern as GetCRReportTypes, applied to the cached billing stationary
            // settings.
            AbstractCollection types = new AbstractCollection();
            foreach (FeesParameterBillingStationarySetting Type in SYMETRO.Entities.FeesCache.ParameterBillingStationarySettings)
            {
                types.Add(Type);
            }
            return types;
        }



        /// <summary>
        /// Discards in-memory edits by reloading the report with its current ID. Populate creates a
        /// new CustomReport object, so references to the old one keep the edited values.
        /// </summary>
        public void Undo()
        {
            this.Populate(CustomReport.ID);

        }

        /// <summary>
        /// Validity is decided entirely by the report's own Valid method.
        /// </summary>
        public bool Valid()
        {
            bool valid = true;

            valid = valid && this.CustomReport.Valid();
            return valid;
        }

        /// <summary>
        /// Clears change tracking on the report's attributes, for example after a successful save
        /// or load, so Changed reports false until the next edit.
        /// </summary>
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this.CustomReport);
        }

        public bool Changed()
        {
            return (AbstractAttribute.Changed(this.CustomReport));
        }

        /// <summary>
        /// Download a custom report from the system, and save it at a specified location on the local machine.
        /// </summary>
        /// <param name="localFileWithPath">Location to save the file</param>
        /// <param name="isXML">If the file to download is an xml file, or a template file (dot or doc)</param>
        /// <returns></returns>
        [DatabaseCommand(DOWNLOAD_DMS)]
        public bool DownloadDocument(string localFileWithPath, bool isXML, string reportName)
        {
            //If the file is a template file, then the template_file column should be used to find the name of the attachment.
            //If the file is an xml file then the xml_file column sould be used. Attributes for these two cases are obtained
            //from the stored procedures using two different outpu parameters - for xml and for template. For download, both the attached names are
            //returned from the stored procedures, and the attachment name column should be set to point to one of the two
            //attribute values. This is controlled by the attribute 'isXML', and finally saved to attachmentName.

            bool result = false;

            // Pings the document server before any database call. When the ping fails, the method
            // adds DMS_FAILURE and returns false.
            DocumentServers ds = new DocumentServers();
            if (!ds.Ping())
            {
                Errors.Add(new ValidationError(DMS_FAILURE, null, null));
                Cache.StatusMessage(DMS_FAILURE, UserMessageEventEnum.Error);
                return result;
            }

            IDbCommand cmd = this.createDatabaseCommandFromAttribute();

            cmd.CommandType = CommandType.StoredProcedure;

            // The report id, the xml-or-template flag as 1 or 0, the current user and the report
            // name select which stored attachment the procedure returns.
            DatabaseCommandCreator.addCommandParameter(cmd, "@entity_id", (AbstractAttribute)this.CustomReport.CustomReportIDAttribute);
            DatabaseCommandCreator.addCommandParameter(cmd, "@isXML", isXML ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);
            DatabaseCommandCreator.addCommandParameter(cmd, "@reportName", reportName);

            Database database = Cache.CurrentDatabase;
            DataSet dataset = database.RetrieveDataSet(cmd);

            // With no row returned, the method returns false without adding an error or touching
            // the local file.
            if (dataset.Tables.Count > 0 && dataset.Tables[0].Rows.Count > 0)
            {

                // An unsaved report, with ID 0, downloads straight from the returned document. A
                // saved report first copies the document into PayerTemplate, so that record holds
                // what was downloaded. In both cases an empty attachment name skips the download
                // and leaves result false.
                if (this.CustomReport.CustomReportID == 0)
                {
                    Document doc = new Document(dataset.Tables[0].Rows[0]);
                    if (doc.AttachmentName != "")
                    {
                        result = ds.DownloadFile(doc.AttachmentName, localFileWithPath);
                    }
                }
                else
                {
                    Document doc = new Document(dataset.Tables[0].Rows[0]);
                    this.CustomReport.PayerTemplate.Assign(doc);
                    if (this.CustomReport.PayerTemplate.AttachmentName != "")
                    {
                        result = ds.DownloadFile(this.CustomReport.PayerTemplate.AttachmentName, localFileWithPath);
                    }
                }

                // After a failed download, a file left at the target path is deleted so no partial
                // copy remains. If the file is locked, an IOException adds a "file in use" message
                // and the method returns false.
                try
                {
                    if (!result && File.Exists(localFileWithPath))
                        File.Delete(localFileWithPath);
                }
                catch (IOException)
                {
                    string message = Cache.UserInterfaceLabel("File is in use by another process.");
                    Errors.Add(new ValidationError(message, null, null));
                    Cache.StatusMessage(message, UserMessageEventEnum.Error);
                    return false;
                }
            }
            return result;
        }    
        }
}
