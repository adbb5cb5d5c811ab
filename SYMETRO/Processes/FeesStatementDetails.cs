/*
 * Builds fee statements for a selected set of payers from stored procedures. Each statement
 * becomes an XML record and then a PDF, and the PDFs are written as one preview file, printed in
 * batches, or emailed one per statement. Populate loads the statement options, and the Preview
 * methods send those options as parameters. PreviewTemplatesV2 fills Statements and Data, which
 * the print, email and audit methods read back. All output goes through the shared
 * ProcessStatements object: its pdfsToBeProcessed list gathers generated PDFs and its
 * BillsToDelete list collects files to remove afterwards. EmailPayerStatements runs the whole
 * email path and reports results as text, while failures are collected in EmailExceptionErrors
 * rather than thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Management;
using System.Security;
using System.Text;
using System.Xml;
using iTextSharp.text.pdf;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Processes relating to the Pix issue fees statements frame
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.PUBLIC)]
    public sealed class FeesStatementDetails:ProcessBase
    {
        private SYMETRO.Entities.FeesBillPayerSummarys payerSummarys = new FeesBillPayerSummarys();
        /// <summary>
        /// The statement options: notes, term, flags, transaction dates, payment types and pupil
        /// status. The preview procedures receive them as parameters, and the date and notes are
        /// also stamped into every XML record. Populate replaces this object.
        /// </summary>
        private FeesStatementDetail statementDetail = new FeesStatementDetail();
        /// <summary>
        /// Parameter names shared by Preview and PreviewTemplatesV2, so both calls bind the same
        /// names.
        /// </summary>
        private const string PAYMENT_TYPES = "@paymentTypes_xml";
        private const string PUPIL_STATUS = "@pupil_status";
        private const string TRANSACTION_FROM = "@transaction_from";
        private const string TRANSACTION_TO = "@transaction_to";
        /// <summary>
        /// Prefix of the temp-folder PDF names. A name is the temp path plus this prefix plus a
        /// suffix plus ".pdf", so print batch 2 becomes FeesStatement2.pdf. Email files use the
        /// payer-student link id as the suffix.
        /// </summary>
        private const string FEES_STATEMENT = "FeesStatement";
        /// <summary>
        /// Prefix for the password-protected copies that EmailStatements makes when PDF protection
        /// is switched on.
        /// </summary>
        private const string FEES_PP_STATEMENT = "FeesPPStatement";
        /// <summary>
        /// Searched for inside attachment paths to cut out the statement file name for error
        /// messages. It is found inside both FeesStatement and FeesPPStatement names.
        /// </summary>
        private const string STATEMENT = "Statement";
        /// <summary>
        /// Batch size taken from the billing parameters. The batching loops count from 1, so a
        /// batch closes once the counter passes this value, which means it holds exactly this many
        /// statements.
        /// </summary>
        private int filesToPrint;
        /// <summary>
        /// Watcher used for detecting print jobs through the mgmtWtch_EventArrived method
        /// </summary>
        public ManagementEventWatcher mgmtWtch;

        /// <summary>
        /// Get the Data
        /// </summary>
        public DataSet Data {
            get
            {
                // The DataSet returned by the last preview call. Later methods index its tables
                // from the end: the last table holds email addresses keyed by person_id, and the
                // second to last lists payers lacking a valid address.
                return this.data;
            }
        }

        /// <summary>
        /// Get the collection of payer summaries
        /// </summary>
        public FeesBillPayerSummarys PayerSummarys
        {
            get
            {
                return this.payerSummarys;
            }
        }

        /// <summary>
        /// Get the Statement Details
        /// </summary>
        public FeesStatementDetail StatementDetail
        {
            get
            {
                return this.statementDetail;
            }
        }

        #region Print PDF
        /// <summary>
        /// Starts as an empty DataSet and is replaced whenever Preview or PreviewTemplatesV2 runs.
        /// </summary>
        private DataSet data = new DataSet();
        /// <summary>
        /// This list the bill entities for an ORignal Copy and link id to record xml
        /// </summary>
        public FeesStatements Statements = new FeesStatements();
        /// <summary>
        /// This list will hold for each payer link to each record pdfstring
        /// </summary>
        public FeesCustomReportDetailNew ProcessStatements = new FeesCustomReportDetailNew();
        /// <summary>
        /// Recreated at the start of EmailStatements and filled with one entry per reported email
        /// failure. EmailStatements returns true only while it stays empty.
        /// </summary>
        public FeesErrors EmailExceptionErrors = new FeesErrors(InformationDomainEnum.UNMODIFIABLE);
        #endregion

        /// <summary>
        /// RdlTemplateNames and RdlTemplateNameAttribute both read this one field, so a value
        /// assigned through the setter is seen by both.
        /// </summary>
        private  EntityAttribute rdlTemplateNames = new EntityAttribute(InformationDomainEnum.UNMODIFIABLE, SYMETRO.Entities.FeesCache.GetRdlTemplateNames);

        /// <summary>
        /// <see cref="SYMETRO.Entities.FeesStatementDetail.RdlTemplateNames"/>
        /// </summary>
        public EntityAttribute RdlTemplateNames
        {
            get
            {
                return rdlTemplateNames;
            }
            set
            {
                this.rdlTemplateNames = value;
            }
        }
        /// <summary>
        /// <see cref="SYMETRO.Entities.FeesStatementDetail.RdlTemplateNames"/>
        /// </summary>
        public EntityAttribute RdlTemplateNameAttribute
        {
            // Read-only view of the same field that RdlTemplateNames exposes.
            get
            {
                return rdlTemplateNames;
            }
        }
        /// <summary>
        /// Names of print-job documents recorded by mgmtWtch_EventArrived while a print run is
        /// being watched. ProcessStatementsForPrint starts it as a new list on each run.
        /// </summary>
        public ArrayList DocsInPrintQueue = new ArrayList();
        /// <summary>
        /// PreviewTemplatesV2 clears this and then adds at most one message, which lists the payers
        /// without a valid email or billing address.
        /// </summary>
        private ValidationErrors invalidAddress = new ValidationErrors();

        /// <summary>
        /// get the valid address
        /// </summary>
        public ValidationErrors InvalidAddress
        {
            get
            {
                return this.invalidAddress;
            }
        }

        /// <summary>
        /// Both collections are filled from the same result table by GetRdlTemplates, and both
        /// start with their change flags cleared.
        /// </summary>
        public FeesCustomReportSummarys rdlTemplates = new FeesCustomReportSummarys();
        public FeesCustomReportSummarys originalRdlTemplates = new FeesCustomReportSummarys();
        /// <summary>
        /// Rebuilt by CreateAuditLogEntriesForPrint and CreateAuditLogEntriesForEmail.
        /// EmailPayerStatements then passes it to SaveAuditDetailsAndEmailAttach.
        /// </summary>
        public FeesErrors AuditLogEntries = new FeesErrors(InformationDomainEnum.UNMODIFIABLE);
        private FeesUtilities feesUtilities = new FeesUtilities();

        /// <summary>
        /// Constructor
        /// </summary>
        public FeesStatementDetails()
        {
            // The caches are refreshed first, so the batch size read below reflects the current
            // billing parameters.
            FeesCache.Repopulate();
            PersonCache.Populate();
            // With a batch size of 0 or less, the counter reaches 2 after the first statement and
            // already exceeds the limit. Every statement then forms its own batch.
            filesToPrint = SYMETRO.Entities.FeesCache.ParameterBilling.PrintBatchSize;
        }

        /// <summary>
        /// Populates the list of rdl stored in db for the bill type 
        /// </summary>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.fees_pix_FeesRdlTemplates_getTemplates")]
      
        public void GetRdlTemplates()
        {
            // Fresh collections are created before the query runs. If the procedure returns no
            // rows, both lists end up empty instead of keeping earlier templates.
            this.rdlTemplates = new FeesCustomReportSummarys();
            this.originalRdlTemplates = new FeesCustomReportSummarys();
            IDbCommand command = this.createDatabaseCommandFromAttribute();
            command.CommandType = System.Data.CommandType.StoredProcedure;

            // The report type is looked up in the cached custom report types, and the ID of that
            // item is sent to the procedure.
            DatabaseCommandCreator.addCommandParameter(command, "@report_type_id", SYMETRO.Entities.FeesCache.CustomReportTypes.ItemByID(2).ID);
            Database database = SYMETRO.Entities.Cache.CurrentDatabase;
            DataSet resultSet = database.RetrieveDataSet(command);
            if (resultSet.Tables[0].Rows.Count > 0)
            {
                rdlTemplates.Populate(resultSet.Tables[0], true);
                originalRdlTemplates.Populate(resultSet.Tables[0], true);
                // Change flags are cleared right after loading, so freshly read templates do not
                // count as edited.
                rdlTemplates.ClearChangeFlag();
                originalRdlTemplates.ClearChangeFlag();
            }
        }

        /// <summary>
        /// <see cref="SYMETRO.Entities.FeesStatementDetail.Populate"/>
        /// </summary>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.Fees_pix_FeesStatementDetails_Populate")]
        public void Populate()
        {
            // The detail is replaced before the query runs. When no rows come back, it keeps
            // default values rather than the previous ones.
            statementDetail = new FeesStatementDetail();
            IDbCommand command = this.createDatabaseCommandFromAttribute();
            command.CommandType = System.Data.CommandType.StoredProcedure;
            DataSet resultSet = null;
            resultSet = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(command);
            // The table count is checked before the row count, so an empty result set leaves the
            // new default detail in place without an index error.
            if (resultSet.Tables.Count > 0 && resultSet.Tables[0].Rows.Count > 0)
            {
                statementDetail.Populate(resultSet);
            }
        }

        /// <summary>
        /// <see cref="SYMETRO.Entities.FeesStatementDetail.Preview"/>
        /// </summary>
        /// <param name="preview">To prewivw the results or Print it</param>
        /// <returns>Prewviw Results</returns>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.Fees_pix_FeesStatementDetail_Preview")]
        public DataSet Preview(bool preview)
        {
            IDbCommand command =
                this.createDatabaseCommandFromAttribute();
            command.CommandType = System.Data.CommandType.StoredProcedure;

            // The selected payers are serialised to XML for the procedure. The flag parameters
            // below are converted to 1 or 0.
            DatabaseCommandCreator.addCommandParameter(command, "@payer_xml", this.PayerSummarys.GetSaveXMLContent());
            DatabaseCommandCreator.addCommandParameter(command, "@notes", this.statementDetail.StatementNotesAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@term", this.statementDetail.TermAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@includeZeroBalance",
                                                       this.statementDetail.ZeroBalanceAttribute.Value ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(command, "@singleStatementPerPayer",
                                                       this.statementDetail.SingleStatementPerPayerAttribute.Value ? 1 : 0);
            // A preview always sends 0 here. Only a real run passes the UpdateMessageDetails flag
            // through.
            DatabaseCommandCreator.addCommandParameter(command, "@update",
                                                       preview ? 0 : (this.statementDetail.UpdateMessageDetailsAttribute.Value ? 1 : 0));
            DatabaseCommandCreator.addCommandParameter(command, "@outstandingBalance",
                                                       this.statementDetail.OutstandingBalanceAttribute.Value ? 1 : 0);

            DatabaseCommandCreator.addCommandParameter(command, PAYMENT_TYPES, this.statementDetail.GetSaveXMLPaymentTypesContent());
            // Reads Value.Code, so a pupil status must be set before this call.
            DatabaseCommandCreator.addCommandParameter(command, PUPIL_STATUS, this.statementDetail.PupilStatusAttribute.Value.Code);
            DatabaseCommandCreator.addCommandParameter(command, TRANSACTION_FROM, this.statementDetail.TransactionFromAttribute);
            DatabaseCommandCreator.addCommandParameter(command, TRANSACTION_TO, this.statementDetail.TransactionToAttribute);
            Database database = SYMETRO.Entities.Cache.CurrentDatabase;
            // The result replaces Data, which EmailStatements and the audit methods read later.
            this.data = database.RetrieveDataSet(command);
            // After a real run the payer selection is reset to empty. A preview keeps it so the
            // same payers can be run again.
            if (!preview)
            {
                this.payerSummarys = new FeesBillPayerSummarys();
            }
            return this.data;
        }

        /// <summary>
        /// <see cref="SYMETRO.Entities.FeesStatementDetail.Preview"/>
        /// </summary>
        /// <param name="preview">To prewivw the results or Print it</param>
        /// <returns>Prewviw Results</returns>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.Fees_pix_FeesStatementDetail_PreviewNew")]
        public DataSet PreviewTemplatesV2(bool preview, bool email)
        {
            // Statements is rebuilt on every call, so statements from an earlier run never reach
            // print, email or audit.
            Statements = new FeesStatements();
            IDbCommand command =
                this.createDatabaseCommandFromAttribute();
            command.CommandType = System.Data.CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(command, "@payer_xml", this.PayerSummarys.GetSaveXMLContent());
            DatabaseCommandCreator.addCommandParameter(command, "@notes", this.statementDetail.StatementNotesAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@term", this.statementDetail.TermAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@includeZeroBalance",
                                                       this.statementDetail.ZeroBalanceAttribute.Value ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(command, "@singleStatementPerPayer",
                                                       this.statementDetail.SingleStatementPerPayerAttribute.Value ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(command, "@update",
                                                       preview ? 0 : (this.statementDetail.UpdateMessageDetailsAttribute.Value ? 1 : 0));
            DatabaseCommandCreator.addCommandParameter(command, "@outstandingBalance",
                                                       this.statementDetail.OutstandingBalanceAttribute.Value ? 1 : 0);
            // The email flag is passed as a bool, unlike the other flags, which are converted to 1
            // or 0.
            DatabaseCommandCreator.addCommandParameter(command, "@email",
                                                      email);

            DatabaseCommandCreator.addCommandParameter(command, PAYMENT_TYPES, this.statementDetail.GetSaveXMLPaymentTypesContent());
            DatabaseCommandCreator.addCommandParameter(command, PUPIL_STATUS, this.statementDetail.PupilStatusAttribute.Value.Code);
            DatabaseCommandCreator.addCommandParameter(command, TRANSACTION_FROM, this.statementDetail.TransactionFromAttribute);
            DatabaseCommandCreator.addCommandParameter(command, TRANSACTION_TO, this.statementDetail.TransactionToAttribute);
            Database database = SYMETRO.Entities.Cache.CurrentDatabase;
            this.data = database.RetrieveDataSet(command);
            // Reads the first five result tables by position, so the procedure must return at
            // least five. Data must also keep its last two tables for the address checks and the
            // email lookup.
            Statements.Populate(data.Tables[0],
                                data.Tables[1],
                                data.Tables[2], 
                                data.Tables[3],
                                data.Tables[4],
                                this.statementDetail.SingleStatementPerPayerAttribute.Value);


            // Cleared on every call so an earlier message does not remain when every payer now has
            // an address.
            invalidAddress.Clear();
            // to display the payers who emailadresss or billaddress are null
            if (data.Tables[data.Tables.Count - 2].Rows.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                // Counts the names added to the message, so that at most 20 payers are listed by
                // name.
                int i = 1;
                if (email)
                {
                    sb.Append("Valid Email Address not found for the following payers");
                }
                else
                {
                    sb.Append("Valid Billing Address not found for the following payers");
                }
                sb.Append(Environment.NewLine);
                // The loop visits every row but appends only while the counter is 20 or less. With
                // 25 rows, 20 names are listed.
                foreach (DataRow row in data.Tables[data.Tables.Count - 2].Rows)
                {
                    if (i <= 20)
                    {
                        sb.Append(row["payer_name"]);
                        sb.Append(" - ");
                        sb.Append(row["payer_ref"]);
                        sb.Append(Environment.NewLine);
                        i++;
                    }
                }
                // For the remainder, the number of unlisted payers is appended: 25 rows give 20
                // names followed by the number 5.
                if (data.Tables[data.Tables.Count - 2].Rows.Count > 20)
                {
                    sb.Append((data.Tables[data.Tables.Count - 2].Rows.Count - 20) + "Payers do not have Valid Email Address");
                }
                // The whole text goes into one ValidationError with empty field values.
                ValidationError er = new ValidationError(sb.ToString(), "", "");
                invalidAddress.Add(er);
            }

            // Same reset as in Preview: only a real run clears the payer selection.
            if (!preview)
            {
                this.payerSummarys = new FeesBillPayerSummarys();
            }
            return this.data;

           
        }

        /// <summary>
        /// It will process all our pdfs from bills wer added and gets conatinted to one pdf
        /// </summary>
        /// <returns>If success we are returning true else false</returns>
        public bool ProcessStatementsForPreview()
        {
            //This will needed when we are iterating over payer to get multiple pdfs on memory
            this.ProcessStatements.pdfsToBeProcessed = new List<byte[]>();
            
            // The counter equals the number of statements handled plus one. With a batch size of
            // 50, it becomes 51 after the 50th statement and the batch closes.
            int filesProcessed = 1;
            // With no statements, nothing is written and false is returned.
            if (this.Statements.Count == 0)
            {
                return false;
            }

            byte[] processedPdfs;
            //This section we just iterate over things we wer setup to print and add it to create xmldocument
            foreach (FeesStatement bill in this.Statements)
            {
                // Each statement gets its own XmlDocument, so records from earlier statements
                // never mix into later ones.
                XmlDocument pupilRecord = new XmlDocument();
                //To Create an xml
                bill.ToXml(pupilRecord, statementDetail.StatementDate,statementDetail.StatementNotes);
                //it will generate pdf based on  the xml(Single Document) and add it to processStatements for concatination
                this.ProcessStatements.ProcessStatements(pupilRecord);
                filesProcessed++;
                //It will exit the iteration once the batch size is exhitted
                if (filesProcessed > filesToPrint)
                {
                    //Once it is exhaust we are concatining all and creating pdf
                    processedPdfs = this.ProcessStatements.Concatpdf();
                    //If we failed writing pdf then we are exit the loop and return false
                    if (this.ProcessStatements.WriteDataToPDFFiles( processedPdfs,"", FEES_STATEMENT))
                    {
                        // After the first full batch is written with an empty suffix, the loop
                        // stops. The counter is then filesToPrint + 1, so the trailing block below
                        // is skipped and the preview holds at most one batch.
                        break;
                    }
                    // A failed write of the full batch ends the preview with false.
                    return false;

                }
            }
            //To print remaining things , here less than batchsize
            if (filesProcessed <= filesToPrint && filesProcessed > 1)
            {
                // Runs when the loop finished inside a partial batch. A counter above 1 means at
                // least one statement is waiting; for example, 3 statements with a batch size of
                // 50 leave the counter at 4.
                processedPdfs = this.ProcessStatements.Concatpdf();

                //While writing it to a location of pdf this returns created pdfo if Success
                if (!this.ProcessStatements.WriteDataToPDFFiles( processedPdfs,"", FEES_STATEMENT))
                {
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// It will process all our pdfs from bills wer added and gets conatinted to one pdf and then we will print it
        /// </summary>
        /// <returns></returns>
        public bool ProcessStatementsForPrint()
        {

            //This will needed when we are iterating over payer to get multiple pdfs on memory
            this.ProcessStatements.pdfsToBeProcessed = new List<byte[]>();

            // filesProcessed counts statements in the current batch. filesCreated is the batch
            // number, used as the suffix of the temp file name.
            int filesProcessed = 1;
            int filesCreated = 1;
            // The queue list is reset so mgmtWtch_EventArrived records only jobs from this run.
            DocsInPrintQueue = new ArrayList();
            byte[] processedPdfs;

            //Required from event to detect print jobs
            WqlEventQuery query = new WqlEventQuery();
            // A WMI query for newly created Win32_PrintJob instances. The watcher is started
            // before printing begins so jobs from this run are caught; it stays in mgmtWtch after
            // the method returns.
            query.EventClassName = "__InstanceCreationEvent";
            query.Condition = "TargetInstance ISA 'Win32_PrintJob'";
            // WMI polls for new print jobs at one-second intervals.
            query.WithinInterval = new TimeSpan(0, 0, 1);
            this.mgmtWtch = new ManagementEventWatcher(query);
            this.mgmtWtch.EventArrived += new EventArrivedEventHandler(mgmtWtch_EventArrived);
            this.mgmtWtch.Start();
            //This section we just iterate over things we wer setup to print and add it to create xmldocument
            foreach (FeesStatement bill in Statements)
            {
                XmlDocument pupilRecord = new XmlDocument();
                //To Create an xml
                bill.ToXml(pupilRecord, statementDetail.StatementDate, statementDetail.StatementNotes);

                //it will generate pdf based on  the xml(Single Document) and add it to processStatements for concatination
                this.ProcessStatements.ProcessStatements(pupilRecord);
                filesProcessed++;
                //It will exit the iteration once the batch size is exhitted
                if (filesProcessed > filesToPrint)
                {
                    //Once it is exhaust we are concatining all and creating pdf
                    processedPdfs = this.ProcessStatements.Concatpdf();
                    //If we failed writing pdf then we are exit the loop and return false
                    if (!this.ProcessStatements.WriteDataToPDFFiles(processedPdfs, filesCreated.ToString(),FEES_STATEMENT))
                    {
                        // A failed write stops the whole run with false. Batches already sent to
                        // the printer stay printed.
                        return false;

                    }
                    //Print the batch file
                    this.ProcessStatements.Print(System.IO.Path.GetTempPath() + FEES_STATEMENT + filesCreated + ".pdf");
                    // The path is built from the same prefix and batch number that were passed to
                    // WriteDataToPDFFiles, and the file is queued for later deletion.
                    ProcessStatements.BillsToDelete.Add(System.IO.Path.GetTempPath() + FEES_STATEMENT + filesCreated + ".pdf");
                    // The counter goes back to 1, the batch number advances, and the PDF list is
                    // emptied so the next Concatpdf holds only new statements. For example, 120
                    // statements with a batch size of 50 give files 1 and 2 here and file 3 with
                    // 20 statements below.
                    filesProcessed = 1;
                    filesCreated = filesCreated + 1;
                    this.ProcessStatements.pdfsToBeProcessed = new List<byte[]>();

                    
                }
            }
            //It will print the last batch in single file
            if (filesProcessed <= filesToPrint && filesProcessed > 1)
            {
                // The last partial batch is written and printed under the current batch number.
                processedPdfs = this.ProcessStatements.Concatpdf();

                //While writing it to a location of pdf this returns created pdfo if Success
                if (! this.ProcessStatements.WriteDataToPDFFiles(processedPdfs, filesCreated.ToString(),FEES_STATEMENT))
                {
                    return false;

                }
                //Print the last batch file
                this.ProcessStatements.Print(System.IO.Path.GetTempPath() + FEES_STATEMENT + filesCreated + ".pdf");
                
                ProcessStatements.BillsToDelete.Add(System.IO.Path.GetTempPath() + FEES_STATEMENT + filesCreated + ".pdf");

            }
            return true;
        }

        /// <summary>
        /// It will process all pdf bill peer payer email it.
        /// </summary>
        public void GetStatementsToEmail()
        {
            // The deletion list is cleared before new files are registered, so only this run's
            // files are tracked.
            ProcessStatements.BillsToDelete.Clear();
            //This section we just iterate over things we wer setup to print and add it to create xmldocument
            foreach (FeesStatement feesStatement in Statements)
            {
                // The list is reset for each statement, so index 0 read below is the PDF generated
                // for this statement alone.
                this.ProcessStatements.pdfsToBeProcessed = new List<byte[]>();
                XmlDocument pupilRecord = new XmlDocument();
                //To Create an xml
                feesStatement.ToXml(pupilRecord, statementDetail.StatementDate, statementDetail.StatementNotes);

                //it will generate pdf based on  the xml(Single Document) and add it to processStatements for concatination
                this.ProcessStatements.ProcessStatements(pupilRecord);
                //For all payers studentlink has unique id (if Single statement per payer is true it still givess one obejct , Here we need to split each link and assing account rreference)
                this.ProcessStatements.WriteDataToPDFFiles(this.ProcessStatements.pdfsToBeProcessed[0], feesStatement.pupils[0].PayerStudentLinkID.ToString(), FEES_STATEMENT);
                // Each file is named after the first pupil's PayerStudentLinkID. EmailStatements
                // rebuilds exactly this path to attach it.
                ProcessStatements.BillsToDelete.Add(Path.GetTempPath() + FEES_STATEMENT + feesStatement.pupils[0].PayerStudentLinkID.ToString() + ".pdf");

            }
        }

        /// <summary>
        /// It will email all payer the bills
        /// </summary>
        /// <returns>Returns true if success else dialogbox needs to be raised Error page</returns>
        public bool EmailStatements()
        {
            // Errors from an earlier call are discarded.
            EmailExceptionErrors = new FeesErrors(InformationDomainEnum.UNMODIFIABLE);
            string emailTo;
            List<string> docsToAttach = new List<string>();
            // User documents that are not deleted are collected: those that are selected and have
            // a file name are attached to every email. Any of them stored in the temp folder is
            // queued for deletion, selected or not.
            foreach (FeesDocument doc in ProcessStatements.EmailFeesDocuments.Documents)
            {
                if (doc.State != DocumentState.Deleted)
                {
                    if (doc.LocalFilename != "" && doc.Selected)
                    {
                        docsToAttach.Add(doc.LocalFilename);
                    }
                    if (doc.LocalFilename.Contains(Path.GetTempPath()))
                    {
                        ProcessStatements.BillsToDelete.Add(doc.LocalFilename);
                    }
                }
            }
            //this section will iterate on the pupil wer retruned in the preporcess and add the file for each student
            foreach ( FeesStatement feesStatement in Statements)
            {
                //Create pdf file name
                int attachmentIndex = 0;
                // Slot 0 holds the statement PDF and the remaining slots hold the shared user
                // attachments.
                string[] attachmments = new string[1 + docsToAttach.Count];
                // This path matches the file written by GetStatementsToEmail for the same
                // statement.
                attachmments[attachmentIndex] = Path.GetTempPath() + FEES_STATEMENT + feesStatement.pupils[0].PayerStudentLinkID.ToString() + ".pdf";
                // When PDF protection is switched on, an encrypted copy replaces the statement in
                // slot 0. The copy is also queued for deletion, alongside the unprotected file
                // already queued by GetStatementsToEmail.
                if (SYMETRO.Entities.FeesCache.ParameterBilling.PasswordProtectPdfDocuments)
                {
                    string PPath = Path.GetTempPath() + FEES_PP_STATEMENT + feesStatement.pupils[0].PayerStudentLinkID.ToString() + ".pdf";
                    PdfReader reader = new PdfReader(attachmments[attachmentIndex]);
                    using (PdfStamper stamper = new PdfStamper(reader,new FileStream(PPath, FileMode.Create)))
                    {
                        // The payer reference is both the user and the owner password. Encryption
                        // is AES-128, printing is allowed, and metadata stays unencrypted.
                        stamper.SetEncryption(Encoding.ASCII.GetBytes(feesStatement.payer.PayerRef), Encoding.ASCII.GetBytes(feesStatement.payer.PayerRef), PdfWriter.ALLOW_PRINTING, PdfWriter.ENCRYPTION_AES_128 | PdfWriter.DO_NOT_ENCRYPT_METADATA);
                    }
                    // Disposing the stamper in the using block completes the protected file; only
                    // then is the reader closed.
                    reader.Close();
                    attachmments[attachmentIndex] = PPath;
                    ProcessStatements.BillsToDelete.Add(PPath);
                }
                attachmentIndex++;
                //Adding attachmentssubmited from UI
                foreach (string attach in docsToAttach)
                {
                    // Extra attachment paths are escaped with SecurityElement.Escape before they
                    // are joined.
                    attachmments[attachmentIndex] = SecurityElement.Escape(attach);
                    attachmentIndex++;
                }
                //joining in single String
                emailTo = String.Join(";", attachmments);
                //Creates the email XML for the payer
                StringBuilder sbXMLString = new StringBuilder();
                // Builds the mail XML from the last Data table (email addresses), the payer id,
                // the attachment list and the "Fees_20" value. A false result records the
                // "defaults not set up" error below.
                if (this.ProcessStatements.GetXMLStringForSendingMail(sbXMLString, Data.Tables[Data.Tables.Count - 1], feesStatement.payer.PayerID, emailTo, "Fees_20"))
                {
                    try
                    {
                        ValidationErrors errors = new ValidationErrors();
                        FeesEmailProcess feesEmailProcess = new FeesEmailProcess();
                        // Send errors come back through the ref parameter instead of as
                        // exceptions.
                        feesEmailProcess.ReadFromXMLStringAndSendMail(sbXMLString.ToString(), ref errors);
                        //displaying errors if any
                        string[] filesNames = emailTo.Split(";".ToCharArray());

                        if (errors.Count > 0)
                        {
                            // When the first error is a connection failure, a single error is
                            // recorded and every statement, including ones already sent, loses its
                            // UpdateCommunication flag. The break then stops emailing any later
                            // payers.
                            if (errors.Item(0).Message.IndexOf("Unable to connect to the remote server") > -1)
                            {
                                FeesError error = new FeesError();
                                error.ErrorDescription = errors.Item(0).Message;
                                this.EmailExceptionErrors.Add(error);
                                Cache.StatusMessage(errors.Item(0).Message, UserMessageEventEnum.INFORMATION);
                                //To reset  the fees has been updated in payer summary
                                foreach ( FeesStatement statmentPayer in Statements)
                                {
                                    statmentPayer.UpdateCommunication = false;
                                }
                                break;
                            }
                            else
                            {
                                // For other errors, one entry is added for each error and each
                                // attachment path containing "Statement". Extra documents without
                                // that word add nothing, so the entry count can exceed the number
                                // of failed statements.
                                foreach (ValidationError er in errors)
                                {
                                    foreach (string fileName in filesNames)
                                    {
                                        int index = fileName.IndexOf(STATEMENT);
                                        if (index > -1)
                                        {
                                            string statementNo = "";
                                            FeesError error = new FeesError();
                                            // The statement number is the path from "Statement"
                                            // onward; a path ending FeesStatement12.pdf gives
                                            // "Statement12.pdf".
                                            statementNo = fileName.Substring(index);
                                            error.ErrorDescription = "Statement " + statementNo + " for Payer " + feesStatement.payer.PayerRef + " was not emailed. Reason: " + er.Message;
                                            this.EmailExceptionErrors.Add(error);
                                        }
                                    }
                                }
                                // A failed statement is unflagged, so it is not counted as
                                // emailed, audited, or passed to UpdateCommunications.
                                feesStatement.UpdateCommunication = false;
                            }
                        }


                    }
                    catch (Exception ex)
                    {
                        // On an exception, only the statement file in slot 0 is named in the
                        // error.
                        int index = attachmments[0].IndexOf(STATEMENT);
                        if (index > -1)
                        {
                            string statementNo = "";
                            FeesError error = new FeesError();
                            statementNo = attachmments[0].Substring(index);
                            error.ErrorDescription = "Statement " + statementNo + " for Payer " + feesStatement.payer.PayerRef + " was not emailed. Reason: " + ex.Message;
                            this.EmailExceptionErrors.Add(error);
                        }
                        feesStatement.UpdateCommunication = false;
                    }
                }
                else
                {
                    // Reached when the mail XML could not be built, for example because the payer
                    // has no email row. The statement is reported and unflagged.
                    int index = attachmments[0].IndexOf(STATEMENT);
                    if (index > -1)
                    {
                        string statementNo = "";
                        FeesError error = new FeesError();
                        statementNo = attachmments[0].Substring(index);
                        error.ErrorDescription = "Statement " + statementNo + " for Payer " + feesStatement.payer.PayerRef + " was not emailed. Reason: Default settings for Email Bills have not been set up. Please set up email bills parameters to continue.";
                        this.EmailExceptionErrors.Add(error);
                    }
                    feesStatement.UpdateCommunication = false;
                }
            }
            // Removes queued files, but only those under the temp folder. An IOException is shown
            // as a status message and the loop moves on.
            for (int billsDel = 0; billsDel < ProcessStatements.BillsToDelete.Count; billsDel++)
            {
                try
                {
                    if (ProcessStatements.BillsToDelete[billsDel].ToString().IndexOf(Path.GetTempPath()) > -1 && File.Exists(ProcessStatements.BillsToDelete[billsDel].ToString()))
                    {
                        File.Delete(ProcessStatements.BillsToDelete[billsDel].ToString());
                    }
                }
                catch (IOException ioex)
                {
                    SYMETRO.Entities.Cache.StatusMessage(ioex.Message, UserMessageEventEnum.INFORMATION);
                }
                catch (UnauthorizedAccessException )
                {
                    // On an access error, the attributes are reset to Normal and the delete is
                    // retried. A second failure is not caught here.
                    FileInfo info = new FileInfo(ProcessStatements.BillsToDelete[billsDel].ToString());
                    info.Attributes = FileAttributes.Normal;
                    File.Delete(ProcessStatements.BillsToDelete[billsDel].ToString());
                }

            }
            // Failures are saved to the audit log through FeesUtilities under the "Statement
            // Details" screen name.
            if (this.EmailExceptionErrors.Value.Count > 0)
            {
                feesUtilities.SaveDetailsToAuditLog(this.EmailExceptionErrors, "Statement Details");
            }
            
            // Returns true only when no email failure was recorded.
            return (this.EmailExceptionErrors.Value.Count == 0);
        }

        [Obsolete("Use the method in FeesCustomReportDetailNew class instead")]
        public bool GetXMLStringForSendingMail(StringBuilder XMLString, DataTable datatableEmail, int payerId, string PathOfDestFile)
        {
            // Builds the address from the first matching email row only. The break leaves the loop
            // after one row, so "address;" is trimmed back to "address".
            string email_to = string.Empty;
            //filter the data from both table based on person id
            DataRow[] dr = datatableEmail.Select("person_id = '" + payerId + "'");
            //get the email id
            for (int i = 0; i < dr.Length; i++)
            {
                DataRow row = dr[i];
                email_to = email_to + row["email_address"].ToString() + ";";
                break;
            }
            // When no row matches, the method returns false and XMLString is left untouched.
            if (email_to.Length > 0)
            {
                email_to = email_to.Remove(email_to.Length - 1, 1);
            }
            else
            {
                return false;
            }
            // The builder is emptied before the new XML is written.
            XMLString.Remove(0, XMLString.Length);
            XMLString.Append("<EmailRecipients>");
            XMLString.Append("<EmailDetails EmailServer='" + SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailServerAttribute.Value + "'");

            if (email_to.Length > 0)
            {
                XMLString.Append(" EmailTo='" + SecurityElement.Escape(email_to) + "'");
            }

            string emailFrom = SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailFromAttribute.Value;
            string emailBodymsg = System.Security.SecurityElement.Escape(SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesStatementEmailBodySignatureAttribute.Value);
            string emailBcc = SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailBccAttribute.Value;
            // The remaining attributes and the closing tag are added only when a sender address is
            // set. Otherwise false is returned and the partial XML already appended stays in the
            // builder.
            if (emailFrom.Length > 0)
            {
                XMLString.Append(" EmailBody = '" + emailBodymsg + "'" +
                         " EmailFrom = '" + emailFrom + "'" +
                         " EmailBcc = '" + emailBcc + "'" +
                         " EmailAttachmentPath = '" + PathOfDestFile + "'" +
                         " EmailSubject = '" + System.Security.SecurityElement.Escape(SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesStatementEmailSubjectAttribute.Value) + "'" +
                " EmailServerUserName = '" + SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailServerUserNameAttribute.Value + "'" +
                " EmailServerPwd = '" + SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailServerPasswordAttribute.Value + "'" +
                 " emailPortNumber = '" + SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailPortNumberAttribute.Value + "'" +
                " emailUseEncryption = '" + SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailUseSTARTTLSAttribute.Value + "' /> " +
                "</EmailRecipients>");
            }
            else
            {
                return false;
            }
            return true;
        }

        [Obsolete("Use the method in FeesUtilities Class instead")]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.fees_pix_FeesAuditLog_Save")]
        public void SaveDetailsToAuditLog()
        {
            // Saves EmailExceptionErrors as XML together with the current user id and the
            // "Statement Details" screen name.
            IDbCommand command = this.createDatabaseCommandFromAttribute();
            command.CommandType = System.Data.CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(command, "@errorDescriptions_xml", this.EmailExceptionErrors.GetSaveXMLContent());
            DatabaseCommandCreator.addCommandParameter(command, "@user_id", Cache.CurrentUser.UserID);
            DatabaseCommandCreator.addCommandParameter(command, "@screen_name", "Statement Details");
            using (DatabaseTransaction databaseTransaction = new DatabaseTransaction())
            {
                try
                {
                    Cache.CurrentDatabase.ExecuteNoResult(command);
                    databaseTransaction.Commit();
                }
                catch (System.Exception)
                {
                    // A failed save is rolled back and the exception is swallowed, so the caller
                    // is not told that logging failed.
                    databaseTransaction.RollBack();
                }
            }
        }

        //Event called for detecting all Jusing print Queue
        private void mgmtWtch_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // Runs for each print-job creation event that the watcher set up in
            // ProcessStatementsForPrint receives.
            ManagementBaseObject bsObj = null;
            string documentName;
            foreach (PropertyData properyVal in e.NewEvent.Properties)
            {
                // Only event properties that hold a management object, such as the created
                // print-job instance, are read.
                if ((bsObj = properyVal.Value as ManagementBaseObject) != null)
                {
                    // The job's Document property is recorded in DocsInPrintQueue.
                    documentName = bsObj.Properties["Document"].Value.ToString();
                    this.DocsInPrintQueue.Add(documentName);
                }
            }
        }

        /// <summary>
        /// Updates the communication details of the statements marked for update
        /// </summary>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.Fees_pix_FeesStatementDetail_Update_Communications")]
        public void UpdateCommunications()
        {
            // Sends only the statements still flagged UpdateCommunication, identified by payer id,
            // together with the current user's person id.
            IDbCommand command = this.createDatabaseCommandFromAttribute();
            command.CommandType = System.Data.CommandType.StoredProcedure;
            FeesStatements updateStatements = new FeesStatements();
            foreach (FeesStatement statement in this.Statements)
            {      
                // Statements unflagged by a failed email are left out. If none remain, an empty
                // collection is still sent.
                if (statement.UpdateCommunication)
                {
                    updateStatements.Add(statement);
                }
            }
            DatabaseCommandCreator.addCommandParameter(command, "@payer_xml", updateStatements.GetSaveXMLPayerIDContent());
            DatabaseCommandCreator.addCommandParameter(command, "@person_id", Cache.CurrentUser.PersonID);
            Database database = SYMETRO.Entities.Cache.CurrentDatabase;
            // Called only for its effect on the database; the returned DataSet is not used.
            database.RetrieveDataSet(command);

        }

        /// <summary>
        /// Creating audit entries when print is performed
        /// </summary>
        /// <param name="printed">Bool sentor from UI is showing wether print is performed successed or not</param>
        public void CreateAuditLogEntriesForPrint(bool printed)
        {
            // One entry per statement, whether or not printing succeeded. The printed flag becomes
            // "True" or "False".
            AuditLogEntries = new FeesErrors(InformationDomainEnum.UNMODIFIABLE);
            foreach (FeesStatement stat in Statements)
            {
                FeesError error = new FeesError();
                error.FieldName = "Print Successful";
                error.FieldOldValue = "";
                error.FieldNewValue = (printed ? "True":"False");
                // Uses the first pupil's reference and the transaction dates in short date format.
                error.ErrorDescription = " Payer Ref :" + stat.payer.PayerRef + " Pupil Ref : " + stat.pupils[0].PupilRef + " From :" + this.statementDetail.TransactionFrom.ToShortDateString() + " To :" + this.statementDetail.TransactionTo.ToShortDateString();
                AuditLogEntries.Add(error);
            }
            

        }
        /// <summary>
        /// Creates audit logs when emailed
        /// </summary>
        public void CreateAuditLogEntriesForEmail()
        {
            // Only statements still flagged as emailed get an entry.
            AuditLogEntries = new FeesErrors(InformationDomainEnum.UNMODIFIABLE);
            foreach (FeesStatement stat in Statements)
            {
                if (stat.UpdateCommunication)
                {
                    // Looks up the first pupil's PayerID in the last Data table to add the email
                    // address to the entry.
                    DataRow[] dr = Data.Tables[Data.Tables.Count - 1].Select("person_id = '" + stat.pupils[0].PayerID + "'");
                    FeesError error = new FeesError();
                    error.FieldName = "Email Successful";
                    error.FieldOldValue = "";
                    error.FieldNewValue = "True";
                    // When a match is found, the address from the first matching row is appended;
                    // otherwise the description has no email part.
                    if (dr.Length > 0)
                    {
                        error.ErrorDescription = " Payer Ref :" + stat.payer.PayerRef + " Pupil Ref : " + stat.pupils[0].PupilRef + " From :" + this.statementDetail.TransactionFrom.ToShortDateString() + " To :" + this.statementDetail.TransactionTo.ToShortDateString() + " Email: " + dr[0]["email_address"];
                    }
                    else
                    {
                        error.ErrorDescription = " Payer Ref :" + stat.payer.PayerRef + " Pupil Ref : " + stat.pupils[0].PupilRef + " From :" + this.statementDetail.TransactionFrom.ToShortDateString() + " To :" + this.statementDetail.TransactionTo.ToShortDateString();
                    }
                    AuditLogEntries.Add(error);
                }

            }
        }
         public string EmailPayerStatements()
        {
            // The call order matters: GetStatementsToEmail writes each PDF and resets
            // BillsToDelete, and then EmailStatements sends the files and deletes the temp ones.
            GetStatementsToEmail();
            StringBuilder bdr = new StringBuilder();
            // The result is true only when EmailExceptionErrors is empty.
            bool result = EmailStatements();
            // The success count is the statements still flagged for communication update. For
            // example, 10 statements with 3 failures read "7/10".
            int emailedCount = 0;
            foreach (FeesStatement emailedStatement in Statements)
            {
                if (emailedStatement.UpdateCommunication)
                {
                    emailedCount++;
                }
            }
            bdr.Append(emailedCount + "/" + Statements.Count + " Statement(s) have been emailed successfully.");
            CreateAuditLogEntriesForEmail();
            // Saves the email audit entries built just above, with the "Fees_20" value and a true
            // flag.
            ProcessStatements.SaveAuditDetailsAndEmailAttach(true, "Fees_20", AuditLogEntries);
            //delete the file
            for (int billsDel = 0; billsDel < ProcessStatements.BillsToDelete.Count; billsDel++)
            {
                try
                {
                    // A second pass over the queued files. Files that EmailStatements already
                    // deleted fail File.Exists and are skipped, and any error is shown as a status
                    // message.
                    if (File.Exists(ProcessStatements.BillsToDelete[billsDel].ToString()))
                    {
                        File.Delete(ProcessStatements.BillsToDelete[billsDel].ToString());
                    }
                }
                catch (Exception ex)
                {
                    SYMETRO.Entities.Cache.StatusMessage(ex.Message, UserMessageEventEnum.INFORMATION);
                }
            }
            //Update the communication details if ticked
            if (this.StatementDetail.UpdateMessageDetails )
            {
                  // Records communications only for statements still flagged, and only when the
                  // update option is ticked.
                  UpdateCommunications();
            }
           
            // On a connection failure, only that error text is returned, without the success
            // count.
            if (!result && EmailExceptionErrors.Value.Count > 0 )
            {
                if (this.EmailExceptionErrors.Item(0).ErrorDescription.IndexOf("Unable to connect to the remote server") > -1)
                {
                    return this.EmailExceptionErrors.Item(0).ErrorDescription;
                }
                else
                {
                    bdr.Append("\n\n");
                    // The count is the number of error entries, which can be higher than the
                    // number of failed statements.
                    bdr.Append(EmailExceptionErrors.Value.Count + " Statement(s) have not been emailed.Please check Changes Log for details.");
                    return bdr.ToString();
                }
            }
            return bdr.ToString();
        }
    }
}
