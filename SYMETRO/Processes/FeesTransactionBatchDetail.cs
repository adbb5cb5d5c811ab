/*
 * Loads, edits, checks and saves one fees transaction batch, and turns its lines into receipts
 * that are printed, previewed, emailed and archived. Populate or AddNew fill TransactionBatch and
 * reset the enter-by choice to code "1". setCurrentEntryHeader and setCurrentBatchLines then
 * derive the current header, the visible lines and the running totals from it. Line edits,
 * allocations and validation act on TransactionBatch in memory, and Save sends it to the database
 * as XML. Receipts are rendered through processTemplates into temporary PDFs, which
 * ReceiptsToDelete and processTemplates.ReceiptsToDelete collect for deletion. The ProcessLine and
 * ShouldSave flags carry the result of emailing into UploadReceiptXMLDocument, which archives only
 * the receipts still marked to save.
 */
using System;
using System.Data;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Specialized;
using System.Management;
using System.Diagnostics;
using System.IO;
using iTextSharp.text.pdf;
using SYMETRO.Entities;
using System.Security;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Marks the process for publication under the SYMETROSchools publication type.
    /// </summary>
    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.SYMETROSchools)]
    public sealed class FeesTransactionBatchDetail : ProcessBase
    {
        /// <summary>
        /// Same stored procedure name as the DatabaseCommandAttribute on UploadReceiptXMLDocument.
        /// </summary>
        private const string UPLOAD_DMSFILE_FOR_RECEIPT_SAVE = "symetro.fees_pix_FeesReceiptDetail_Save";
        /// <summary>
        /// Added to Errors by UploadReceiptXMLDocument when the document server does not answer a
        /// ping, which also stops that upload loop.
        /// </summary>
        private const string DMS_FAILURE = "The Document Management Server is not working. Please ensure that it is started.";
        /// <summary>
        /// Same stored procedure name as the DatabaseCommandAttribute on
        /// SaveNextReceiptNumberNotDispatched.
        /// </summary>
        private const string NEXTRECEIPTNUMBER_NOT_CONFIRMED = "symetro.fees_pix_NextReceiptNo_Not_Confirmed";
        private const string FEES_RECEIPT = "FeesReceipt";
        /// <summary>
        /// File name prefix for the password-protected copy of a receipt PDF that EmailReceipts
        /// builds in the temp folder, for example FeesPPReceipt42.pdf.
        /// </summary>
        private const string FEES_PP_RECEIPT = "FeesPPReceipt";
        /// <summary>
        /// Marker searched for in attachment paths so error messages can quote the file name from
        /// it onward; for .../FeesReceipt42.pdf the quoted part is "Receipt42.pdf".
        /// </summary>
        private const string RECEIPT = "Receipt";

        /// <summary>
        /// Transaction Batch
        /// </summary>
        public FeesTransactionBatch TransactionBatch;

        /// <summary>
        /// Current entry header
        /// </summary>
        private FeesTransactionBatchEntryHeader currentEntryHeader;

        /// <summary>
        /// Batch lines of the current entry header
        /// </summary>
        private FeesTransactionBatchLines currentBatchLines;

        /// <summary>
        /// Students of the selected payer
        /// </summary>
        public static FeesStudentSummarys studentSummarys;

        /// <summary>
        /// Outstanding balances of the payer's students
        /// </summary>
        public static FeesBillPayerStudents billPayerStudents;

        /// <summary>
        /// Watcher for print job creation events
        /// </summary>
        public ManagementEventWatcher mgmtWtch;

        /// <summary>
        /// Indicates whether save was called for receipts
        /// </summary>
        public bool SaveForReceiptsCalled;

        /// <summary>
        /// Payer transaction being edited
        /// </summary>
        public int PayerTransactionIdToEdit;

        /// <summary>
        /// Gets the Current Entry Header
        /// </summary>
        public FeesTransactionBatchEntryHeader CurrentEntryHeader
        {
            get { return currentEntryHeader; }
        }

        /// <summary>
        /// Gets the Current Batch Lines
        /// </summary>
        public FeesTransactionBatchLines CurrentBatchLines
        {
            get { return currentBatchLines; }
        }

        /// <summary>
        /// Gets or sets the Current Enter By
        /// </summary>
        public FeesBatchEnterBy CurrentEnterBy
        {
            get { return currentEnterBy; }
            set
            {
                // Changing the enter-by choice re-picks or creates the matching entry header and
                // rebuilds the visible lines and totals, so callers must go through this setter
                // rather than the field.
                currentEnterBy = value;
                setCurrentEntryHeader();
                setCurrentBatchLines();
            }
        }

        /// <summary>
        /// Gets the Enter Bys Attribute
        /// </summary>
        public EntityAttribute EnterBysAttribute
        {
            get { return enterBys; }
        }

        /// <summary>
        /// Gets the invalid address errors
        /// </summary>
        public ValidationErrors InvalidAddress
        {
            get { return invalidAddress; }
        }

        /// <summary>
        /// Current Enter By
        /// </summary>
        private FeesBatchEnterBy currentEnterBy = new FeesBatchEnterBy();

        /// <summary>
        /// Enter By Attribute
        /// </summary>
        private EntityAttribute enterBys = new EntityAttribute(InformationDomainEnum.Server, new AbstractCollectionReference(GetEnterBy));

        /// <summary>
        /// Dataset for Statement AuditReport
        /// </summary>
        public DataSet DataSetAuditReport = new DataSet();

        /// <summary>
        /// Validation Errors
        /// </summary>
        public ValidationErrors validationErrors = new ValidationErrors();

        /// <summary>
        /// GirBill Details 
        /// </summary>
        public FeesBillGiroDetails BillGiroDetails = new FeesBillGiroDetails(InformationDomainEnum.Server);

        /// <summary>
        /// Fees Custom Report Details
        /// </summary>
        public FeesCustomReportDetailNew processTemplates = new FeesCustomReportDetailNew();

        /// <summary>
        /// Report templates
        /// </summary>
        public FeesCustomReportSummarys RdlTemplates = new FeesCustomReportSummarys();

        /// <summary>
        /// List for Print Documents
        /// </summary>
        public ArrayList DocsInPrintQueue = new ArrayList();

        /// <summary>
        /// Temporary receipt files to delete
        /// </summary>
        public ArrayList ReceiptsToDelete = new ArrayList();
		
		/// <summary>
        /// Receipts 
        /// </summary>
        public FeesReceipts Receipts = new FeesReceipts();

        /// <summary>
        /// Error Messages
        /// </summary>
        private ValidationErrors invalidAddress = new ValidationErrors();
		
		/// <summary>
        /// Receipts not saved to audit log 
        /// </summary>
        public FeesReceipts ReceiptsNotSaved = new FeesReceipts();

        /// <summary>
        /// Receipts not Printed
        /// </summary>
        public FeesReceipts ReceiptsNotPrinted = new FeesReceipts();

        /// <summary>
        /// Errors  
        /// </summary>
        public ValidationErrors Errors = new ValidationErrors();
		
		/// <summary>
        /// Error to be added to audit log 
        /// </summary>
        public FeesErrors EmailExceptionErrors = new FeesErrors(InformationDomainEnum.Server);


        /// <summary>
        /// Data Table for the Printed Receipts
        /// </summary>
        public DataTable DataTableForReprint = new DataTable();

        /// <summary>
        /// Data Table for the School details
        /// </summary>
        public DataTable DataTableForSchool = new DataTable();

        /// <summary>
        /// Data Table for the Current User details
        /// </summary>
        public DataTable DataTableForCurrentUser = new DataTable();

        /// <summary>
        /// Data Table for the Email Configuration
        /// </summary>
        public DataTable DataTableForEmail = new DataTable();

        /// <summary>
        /// Utilities for processing the fees feature
        /// </summary>
        public FeesUtilities FeesUtilities = new FeesUtilities();

        /// <summary>
        /// Number of files to print
        /// </summary>
        private int filesToPrint;

        /// <summary>
        /// Static constructor
        /// </summary>
        static FeesTransactionBatchDetail()
        {
            // These lists are static, so every instance shares the pupils and balances loaded by
            // the last PopulatePupils or PopulateOutstandingBalance call for any payer.
            studentSummarys = new FeesStudentSummarys();
            billPayerStudents = new FeesBillPayerStudents();
            // The exception types are registered before any instance exists. Save and
            // checkForLocking catch these same types by name.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionSettingsMissing));
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionBFTransactionAlreadyExists));
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionPayerPupilRel));
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionDuplicateCheck));

        }

        /// <summary>
        /// Initializes a new instance
        /// </summary>
        public FeesTransactionBatchDetail()
        {
            // Fills the shared caches first, because the fields and methods below read batch
            // statuses, enter-by options and billing parameters from FeesCache.
            FeesCache.Populate();
            PersonCache.Populate();
            GroupCache.Populate();
            LookupCache.Populate();
            // Starts with an empty batch, header and line list, so the current-header and
            // current-lines properties are never null before Populate or AddNew runs.
            TransactionBatch = new FeesTransactionBatch();
            currentEntryHeader = new FeesTransactionBatchEntryHeader();
            currentBatchLines = new FeesTransactionBatchLines(InformationDomainEnum.Server);
            // Number of receipts concatenated into one PDF before it is written and printed or
            // previewed; it is read once, so a parameter change applies to new instances only.
            filesToPrint = SYMETRO.Entities.FeesCache.ParameterBilling.PrintBatchSize; 
        }

        /// <summary>
        /// Populate a transaction batch with the given id
        /// </summary>
        [DatabaseCommandAttribute("symetro.Fees_pix_FeesTransactionBatchDetail_Populate")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Populate(int batchId, bool fromPrintReceipts)
        {
            // When called from receipt printing the existing batch object is kept and filled
            // again, so references to it held elsewhere stay valid; otherwise a fresh batch
            // replaces it.
            if (!fromPrintReceipts)
                TransactionBatch = new FeesTransactionBatch();

            // An id of zero or below means a new batch: no query runs and only the initial status
            // and receipt type are set.
            if (batchId > 0)
            {
                IDbCommand dbCommand = createDatabaseCommandFromAttribute();
                dbCommand.CommandType = CommandType.StoredProcedure;
                addCommandParameter(dbCommand, "@batchID", batchId);
                Database database = Cache.CurrentDatabase;

                DataSet resultDataSet = database.RetrieveDataSet(dbCommand);
                // The first three tables hold the batch header row and its details. They are
                // applied only when a header row came back and at least three tables exist, so an
                // unknown id leaves the batch as it was.
                if (resultDataSet.Tables[0].Rows.Count > 0 && resultDataSet.Tables.Count >= 3)
                {
                    TransactionBatch.Populate(resultDataSet.Tables[0].Rows[0], resultDataSet.Tables[0], resultDataSet.Tables[1], resultDataSet.Tables[2]);
                }
                
                // Optional trailing tables are taken by position: 3 reprint data, 4 school
                // details, 5 current user, 6 email addresses. Any that are missing leave the
                // previous table in place.
                if (resultDataSet.Tables.Count > 3)
                {
                    DataTableForReprint = resultDataSet.Tables[3];
                }

                if (resultDataSet.Tables.Count > 4)
                {
                    DataTableForSchool = resultDataSet.Tables[4];
                }

                if (resultDataSet.Tables.Count > 5)
                {
                    DataTableForCurrentUser = resultDataSet.Tables[5];
                }

                if (resultDataSet.Tables.Count > 6)
                {
                    DataTableForEmail = resultDataSet.Tables[6];
                }
            }
            else
            {
                // A new batch starts in the CREATED status with receipt type "R", the same
                // defaults AddNew uses.
                TransactionBatch.BatchStatusAttribute.Value = SYMETRO.Entities.FeesCache.BatchStatuss.ItemByCode("CREATED".ToUpper());
                TransactionBatch.BatchReceiptTypeAttribute.Value = "R";
            }
            

            // Loading always returns the screen to enter-by code "1" and rebuilds the header, the
            // lines and the totals for it.
            currentEnterBy = GetEnterBy().ItemByCode("1") as FeesBatchEnterBy;
            setCurrentEntryHeader();
            setCurrentBatchLines();

            // Change flags are cleared last, so the values set above by loading are not reported
            // as edits.
            TransactionBatch.ClearChangeFlags();


        }

        /// <summary>
        /// Save the Transaction Batch
        /// </summary>
        /// <returns></returns>
        [DatabaseCommandAttribute("symetro.fees_pix_FeesTransactionBatchDetail_Save")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Save()
        {
            bool saved = false;
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            // IDbCommand.CommandTimeout is in seconds, so this allows the save procedure a very
            // long run before the provider gives up.
            dbCommand.CommandTimeout = 1200000;
            // The batch, its lines and its allocation links are each sent as a separate XML
            // parameter, together with the current user id.
            addCommandParameter(dbCommand, "@transactionBatch_xml", TransactionBatch.BuildBatchSaveXML());
            addCommandParameter(dbCommand, "@transactionBatchLines_xml", TransactionBatch.BatchLines.GetSaveXMLContent());
            addCommandParameter(dbCommand, "@allocationLinks_xml", TransactionBatch.TransactionLinks.GeSaveXMLContent());
            addCommandParameter(dbCommand, "@user_id", Cache.CurrentUser.UserID);
            try
            {
                // The save runs inside a DatabaseTransaction. The result tables are read before
                // the commit, and everything after it only refreshes in-memory state.
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    // Save the batch. Retrieve the results of any fees_batchDetail triggers executed by the update.
                    DataSet resultDataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
                    // saved becomes true right after the commit, so a later failure while
                    // rebuilding state still reports the database save as successful.
                    transaction.Commit();
                    saved = true;

                    // Pending allocation links and allocatable transactions are cleared because
                    // they were sent in this save, and the reloaded batch below replaces them.
                    TransactionBatch.TransactionLinks.Clear();
                    TransactionBatch.AllocateTransactions.Value.Clear();
                    // The reloaded batch replaces in-memory state only when a header row is
                    // returned, and the extra tables are then picked up the same way Populate
                    // does.
                    if (resultDataSet.Tables[0].Rows.Count > 0 && resultDataSet.Tables.Count >= 2)
                    {
                        TransactionBatch.Populate(resultDataSet.Tables[0].Rows[0], resultDataSet.Tables[0], resultDataSet.Tables[1], resultDataSet.Tables[2]);
                    }
                    TransactionBatch.ClearChangeFlags();

                    if (resultDataSet.Tables.Count > 3)
                    {
                        DataTableForReprint = resultDataSet.Tables[3];
                    }

                    if (resultDataSet.Tables.Count > 4)
                    {
                        DataTableForSchool = resultDataSet.Tables[4];
                    }

                    if (resultDataSet.Tables.Count > 5)
                    {
                        DataTableForCurrentUser = resultDataSet.Tables[5];
                    }

                    if (resultDataSet.Tables.Count > 6)
                    {
                        DataTableForEmail = resultDataSet.Tables[6];
                    }

                    // As in Populate, the view returns to enter-by code "1" after a save.
                    currentEnterBy = GetEnterBy().ItemByCode("1") as FeesBatchEnterBy;
                    setCurrentEntryHeader();
                    setCurrentBatchLines();
                }
            }
            catch (FeesDatabaseExceptionSettingsMissing databaseException)
            {
                // The three registered fees exceptions become status messages and Save returns
                // false. Any other exception is not caught here and reaches the caller.
                Cache.StatusMessage(databaseException.Message, UserMessageEventEnum.ErrorOccurred);
            }
            catch (FeesDatabaseExceptionBFTransactionAlreadyExists databaseException)
            {
                Cache.StatusMessage(databaseException.Message, UserMessageEventEnum.ErrorOccurred);
            }
            catch (FeesDatabaseExceptionPayerPupilRel databaseException)
            {
                Cache.StatusMessage(databaseException.Message, UserMessageEventEnum.ErrorOccurred);
            }
            
            return saved;
        }

        /// <summary>
        /// Start a new transction batch
        /// </summary>
        public void AddNew()
        {
            // A brand-new batch object replaces the current one, so unsaved lines and allocations
            // are dropped without a prompt.
            TransactionBatch = new FeesTransactionBatch();
            TransactionBatch.BatchStatusAttribute.Value = SYMETRO.Entities.FeesCache.BatchStatuss.ItemByCode("CREATED".ToUpper());
            TransactionBatch.BatchReceiptTypeAttribute.Value = "R";

            // The new batch has no entry headers yet, so setCurrentEntryHeader creates one for
            // code "1" with id 1.
            currentEnterBy = GetEnterBy().ItemByCode("1") as FeesBatchEnterBy;
            setCurrentEntryHeader();
            setCurrentBatchLines();

            // Errors from an earlier validation would otherwise remain shown against the new
            // batch.
            validationErrors.Clear();
        }

        /// <summary>
        /// Undo changes made
        /// </summary>
        public void UndoChanges()
        {
            // Populate with the stored BatchId reloads from the database and discards edits; for a
            // never-saved batch (id 0 or below) it yields an empty CREATED batch.
            currentEntryHeader.Status = FeesChargeBatchEntryHeaderStatusEnum.Initialized;
            // false is passed so the batch object is replaced rather than refilled.
            Populate(TransactionBatch.BatchId, false);
            currentEnterBy = GetEnterBy().ItemByCode("1") as FeesBatchEnterBy;
            setCurrentEntryHeader();
            setCurrentBatchLines();

            validationErrors.Clear();
        }

        /// <summary>
        /// Sets the current entry header
        /// </summary>
        private void setCurrentEntryHeader()
        {
            // Finds the entry header whose entry type matches the current enter-by, or appends a
            // new one, and leaves it in currentEntryHeader.
            bool found = false;
            bool anyLines;
            int maxId = 0;
            
            // Headers are scanned in list order, and maxId holds the id of the last header passed
            // before a match.
            foreach (FeesTransactionBatchEntryHeader header in TransactionBatch.BatchEntryHeaders.Value)
            {
                // Entry types are matched by ID, so at most one header per enter-by option is
                // picked; the first match wins.
                if (header.TransactionEntryType.ID == currentEnterBy.ID)
                {
                    currentEntryHeader = header;

                    //Check if any lines
                    anyLines = false;
                    // Looks for a non-deleted line that belongs to this header. Whether or not one
                    // is found, the header ends up in the Initialized status.
                    foreach (FeesTransactionBatchLine transactionBatchLine in TransactionBatch.BatchLines.Value)
                    {
                        if (transactionBatchLine.PayerTransactionEntryHeaderId == header.PayerTransactionEntryHeaderId &&
                            transactionBatchLine.Status != FeesEntityStatusEnum.Deleted)
                        {
                            anyLines = true;
                            currentEntryHeader.Status = FeesChargeBatchEntryHeaderStatusEnum.Initialized;
                            break;
                        }
                    }

                    if (!anyLines)
                        currentEntryHeader.Status = FeesChargeBatchEntryHeaderStatusEnum.Initialized;  

                    found = true;
                    break;
                }

                // Only headers that did not match reach this line, so after a full scan maxId is
                // the id of the final header in the list.
                maxId = header.PayerTransactionEntryHeaderId;
            }

            // Example: with headers 1, 2 and 3 and no match, maxId is 3, so a new header gets id
            // 4. With no headers at all the new id is 1.
            maxId = maxId + 1;

            if (!found)
            {
                
                // The new header is tied to the batch id and the enter-by option and added to the
                // batch, so a later call finds it instead of creating another.
                currentEntryHeader = new FeesTransactionBatchEntryHeader(TransactionBatch.BatchId, currentEnterBy, maxId);
                currentEntryHeader.Status = FeesChargeBatchEntryHeaderStatusEnum.Initialized;
                TransactionBatch.BatchEntryHeaders.Value.Add(currentEntryHeader);
            }
        }

        /// <summary>
        /// Sets all entered transactions for the batch by matching on current entry header
        /// </summary>
        private void setCurrentBatchLines()
        {
            // Rebuilds the visible line list and the batch totals from scratch. Every non-deleted
            // line of the batch is taken, whatever entry header it belongs to.
            double totalAmount = 0;
            int totalEntries = 0;
            currentBatchLines.Value.Clear();
            foreach (FeesTransactionBatchLine line in TransactionBatch.BatchLines.Value)
            {
                // Lines marked Deleted stay in the batch for saving but are left out of both the
                // count and the sum.
                if (line.Status != FeesEntityStatusEnum.Deleted)
                {
                    totalEntries++;
                    // A line with no amount still counts as an entry but adds nothing to the
                    // total.
                    if (!line.AmountAttribute.IsNull)
                    {
                        // Debits add and every other base type subtracts, VAT included. Example: a
                        // debit of 100 with VAT 20 and a credit of 50 with VAT 0 give a total of
                        // 70.
                        if (line.TransactionBaseTypeAttribute.Value.ToUpper() == "DEBIT")
                        {
                            totalAmount = totalAmount + line.Amount + line.VatAmount;
                        }
                        else
                        {
                            totalAmount = totalAmount - line.Amount - line.VatAmount;
                        }

                    }
                    // The list holds the same line objects as the batch, so edits through
                    // CurrentBatchLines change the batch lines.
                    currentBatchLines.Value.Add(line);
                }
            }
            // Both totals are overwritten here, which replaces any running adjustments
            // AddTransactionBatchLine made.
            TransactionBatch.TotalEntriesAttribute.Value = totalEntries;
            TransactionBatch.TotalAmountAttribute.Value = totalAmount;
        }

        /// <summary>
        /// Gets a new batch line with the batch line and current entry header set
        /// </summary>
        /// <returns></returns>
        public FeesTransactionBatchLine GetNewBatchLine()
        {
            int sequenceNo = 1;
            if (TransactionBatch.BatchLines.Value.Count > 0)
            {
                // Deleted lines still in the list count here, so numbers keep rising past them.
                sequenceNo = TransactionBatch.BatchLines.Item(TransactionBatch.BatchLines.Value.Count - 1).SequenceNo + 1;
            }

            // The line is tied to the batch id and the current entry header, so CurrentEnterBy
            // must be set before calling this.
            return new FeesTransactionBatchLine(TransactionBatch.BatchId, currentEntryHeader) { SequenceNo = sequenceNo };
        }

        /// <summary>
        /// Updates a batch line
        /// </summary>
        /// <param name="existingBatchLine">Batch line to update</param>
        /// <param name="newBatchLine">Batch line that contains the data which will replace the old data</param>
        public void UpdateTransactionBatchLine(FeesTransactionBatchLine existingBatchLine, FeesTransactionBatchLine newBatchLine)
        {
            // Copies the edited values onto the existing object, so references held by the batch
            // and CurrentBatchLines stay valid.
            existingBatchLine.Assign(newBatchLine);

            // Only Unchanged lines move to Updated; New lines stay New and Deleted lines stay
            // Deleted, so saving still treats them correctly.
            if (existingBatchLine.Status == FeesEntityStatusEnum.Unchanged)
            {
                existingBatchLine.Status = FeesEntityStatusEnum.Updated;
            }

            // Marks the current header as touched by resetting it to Initialized.
            currentEntryHeader.Status = FeesChargeBatchEntryHeaderStatusEnum.Initialized;
        }

        /// <summary>
        /// Adds a batch line
        /// </summary>
        /// <param name="newBatchLine">New Batchline</param>
        public void AddTransactionBatchLine(FeesTransactionBatchLine newBatchLine)
        {
            // The caller is expected to have built the line with GetNewBatchLine so its header and
            // sequence number are set.
            TransactionBatch.BatchLines.Value.Add(newBatchLine);

            // Totals are adjusted in place here; the next setCurrentBatchLines call recomputes
            // them from all lines.
            TransactionBatch.TotalEntries++;

            // Debits add to the batch total and any other base type subtracts. Example: total 200
            // plus a credit line of 50 gives 150.
            if (newBatchLine.TransactionBaseTypeAttribute.Value.ToUpper() == "DEBIT")
            {
                TransactionBatch.TotalAmount = TransactionBatch.TotalAmount + newBatchLine.Amount;
            }
            else
            {
                TransactionBatch.TotalAmount = TransactionBatch.TotalAmount - newBatchLine.Amount; 
            }

            // Marks the current header as touched by resetting it to Initialized.
            currentEntryHeader.Status = FeesChargeBatchEntryHeaderStatusEnum.Initialized;
            }

        /// <summary>
        /// Deletes a transaction batch line
        /// </summary>
        /// <param name="batchLine">Batch line to delete</param>
        public void DeleteTransactionBatchLine(FeesTransactionBatchLine batchLine)
        {
            // A New line has no database row yet, so it is removed outright. Other lines are only
            // marked Deleted so saving can carry the deletion.
            if (batchLine.Status == FeesEntityStatusEnum.New)
            {
                // After the removal, lines numbered above the removed one shift down by one so the
                // numbers stay consecutive.
                TransactionBatch.BatchLines.Value.Remove(batchLine);
                int sequenceNo = 0;

                sequenceNo = batchLine.SequenceNoAttribute.Value;
                // Example: removing sequence 2 from 1, 2, 3, 4 renumbers the rest to 1, 2, 3.
                foreach (FeesTransactionBatchLine bLine in TransactionBatch.BatchLines.Value)
                {
                    if (bLine.SequenceNoAttribute.Value > sequenceNo)
                    {
                        bLine.SequenceNoAttribute.Value = (bLine.SequenceNoAttribute.Value - 1);
                    }
                }
            }
            else
                batchLine.Status = FeesEntityStatusEnum.Deleted;
        }

        /// <summary>
        /// Updates the current batch lines which have been imported
        /// </summary>
        public void UpdateCurrentLines()
        {
            // Pushes the current header's settings onto every visible line. Nothing happens when
            // the header has no entry type or uses code "1", where each line carries its own
            // details.
            if (currentEntryHeader.TransactionEntryTypeAttribute.IsNull)
                return;

            if (currentEntryHeader.TransactionEntryTypeAttribute.Value.Code.ToString() == "1")
                return;

            // Each line's earlier errors are cleared first, because the copied values below may
            // resolve them.
            foreach (FeesTransactionBatchLine batchLine in currentBatchLines.Value)
            {
                batchLine.Errors.Clear();

                // The line's and the header's transaction types are reduced to their credit codes.
                // A missing type keeps an empty FeesTransactionTypeNormally for that side.
                FeesTransactionTypeSummary batchLineTransType = batchLine.TransactionTypeAttribute.Value as FeesTransactionTypeSummary;
                FeesTransactionTypeNormally batchLineCredit = new FeesTransactionTypeNormally();
                FeesTransactionTypeNormally entryTypeCredit = new FeesTransactionTypeNormally();
                if (batchLineTransType != null)
                    batchLineCredit = batchLineTransType.CreditAttribute.Value as FeesTransactionTypeNormally;
                FeesTransactionTypeSummary headerTransType = currentEntryHeader.TransactionTypeAttribute.Value as FeesTransactionTypeSummary;
                if (headerTransType != null)
                    entryTypeCredit = headerTransType.CreditAttribute.Value as FeesTransactionTypeNormally;


                // Under MANUAL cash allocation, when the header turns a line from a non-debit type
                // into a DEBIT type, allocation links recorded for that line as a credit are
                // removed, because a debit cannot carry them.
                if (!SYMETRO.Entities.FeesCache.ParameterIncome.CashAllocationAttribute.IsNull && batchLineCredit.CodeAttribute.Value.ToUpper() != "" && entryTypeCredit.CodeAttribute.Value.ToUpper() != "" && SYMETRO.Entities.FeesCache.ParameterIncome.CashAllocationAttribute.Value.Code.ToUpper() == "MANUAL" && batchLineCredit.CodeAttribute.Value.ToUpper() != entryTypeCredit.CodeAttribute.Value.ToUpper() && entryTypeCredit.CodeAttribute.Value.ToUpper() == "DEBIT")
                {
                    TransactionBatch.TransactionLinks.RemoveForCredit(batchLine.PayerTransactionIDAttribute.Value);
                }

                // Codes "2" and "3" copy only the general ledger account and the transaction type
                // from the header.
                if (currentEntryHeader.TransactionEntryTypeAttribute.Value.Code.ToString() == "2" || currentEntryHeader.TransactionEntryTypeAttribute.Value.Code.ToString() == "3")
                {
                    batchLine.GLAccount.Assign(currentEntryHeader.GlAccount);
                    batchLine.TransactionTypeAttribute.Value = currentEntryHeader.TransactionTypeAttribute.Value;
                }

                // Codes "4" and "5" also copy the reference, and the date when the header has one,
                // matching the fields CheckHeaderValidity requires for these codes.
                if (currentEntryHeader.TransactionEntryTypeAttribute.Value.Code.ToString() == "4" || currentEntryHeader.TransactionEntryTypeAttribute.Value.Code.ToString() == "5")
                {
                    batchLine.GLAccount.Assign(currentEntryHeader.GlAccount);
                    batchLine.TransactionTypeAttribute.Value = currentEntryHeader.TransactionTypeAttribute.Value;
                    batchLine.TransactionReferenceAttribute.Value = currentEntryHeader.ReferenceAttribute.Value;
                    if (!currentEntryHeader.TransactionDateAttribute.IsNull)
                    {
                        batchLine.TransactionDateAttribute.Value = currentEntryHeader.TransactionDateAttribute.Value;
                    }                    
                }

                // The line's base type follows the header's type, whatever the code. The casts
                // expect FeesTransactionTypeSummary and FeesTransactionTypeNormally values.
                if (!currentEntryHeader.TransactionTypeAttribute.IsNull)
                {
                    FeesTransactionTypeSummary transType = (FeesTransactionTypeSummary)currentEntryHeader.TransactionTypeAttribute.Value;
                    FeesTransactionTypeNormally credit = (FeesTransactionTypeNormally)transType.CreditAttribute.Value;
                    batchLine.TransactionBaseTypeAttribute.Value = credit.CodeAttribute.Value;
                }

                // Only Unchanged lines become Updated; New lines keep their status.
                if (batchLine.Status == FeesEntityStatusEnum.Unchanged)
                {
                    batchLine.Status = FeesEntityStatusEnum.Updated;
                }
            }             
        }

        /// <summary>
        /// Gets the batch enter by options
        /// </summary>
        public static AbstractCollection GetEnterBy()
        {
            // Also used as the source of the enterBys attribute and to look up code "1" after
            // loading or saving.
            return SYMETRO.Entities.FeesCache.GetTransactionBatchEnterBys() as FeesBatchEnterBys;
        }

        /// <summary>
        /// Returns true if the transaction type is a brought forward balance
        /// </summary>
        public bool isBroughtForwardBalance(FeesTransactionTypeSummary transType)
        {
            // A null type is not treated as a BFBALANCE type, so callers can pass the result of an
            // as-cast directly.
            return transType != null && transType.TransactionTypeCode == "BFBALANCE";
        }

        /// <summary>
        /// Validates the batch header details
        /// </summary>
        public bool CheckHeaderValidity()
        {
            // Rebuilds validationErrors from scratch and collects every failure rather than
            // stopping at the first one.
            bool valid = true;
            validationErrors.Clear();

            // A description made only of whitespace counts as missing.
            if (TransactionBatch.DescriptionAttribute.IsNull || TransactionBatch.DescriptionAttribute.Value.Trim() == "")
            {
                valid = false;
                validationErrors.Add(new ValidationError("Description is required.", "", null));
            }

            // For every enter-by code except "1", the template line TransactionBatch.BatchLine
            // must carry a transaction type, and a general ledger account unless the type is
            // BFBALANCE.
            if (CurrentEnterBy.CodeAttribute.Value.ToString() != "1")
            {
                if (TransactionBatch.BatchLine.TransactionTypeAttribute.IsNull)
                {
                    valid = false;
                    string message = Cache.UserInterfaceLabel(TransactionBatch.BatchLine.TransactionTypeAttribute.Description) + " is required.";
                    validationErrors.Add(new ValidationError(message, "", null));
                }

                // A missing type gives null here, which is not BFBALANCE, so the GL check also
                // runs when the type is missing.
                if (!isBroughtForwardBalance(TransactionBatch.BatchLine.TransactionTypeAttribute.Value as FeesTransactionTypeSummary))
                {
                    if (TransactionBatch.BatchLine.GLAccount == null || TransactionBatch.BatchLine.GLAccount.GlAccountId == 0)
                    {
                        valid = false;
                        string message = "General ledger Code is required.";
                        validationErrors.Add(new ValidationError(message, "", null));
                    }
                }
            }

            // Codes "4" and "5" also need a reference and a date, the two fields
            // UpdateCurrentLines copies to every line for these codes.
            if (CurrentEnterBy.CodeAttribute.Value.ToString() == "4" || CurrentEnterBy.CodeAttribute.Value.ToString() == "5")
            {
                if (TransactionBatch.BatchLine.TransactionReferenceAttribute.IsNull || TransactionBatch.BatchLine.TransactionReferenceAttribute.Value.Trim() == "")
                {
                    valid = false;
                    string message = Cache.UserInterfaceLabel(TransactionBatch.BatchLine.TransactionReferenceAttribute.Description) + " is required.";
                    validationErrors.Add(new ValidationError(message, "", null));
                }

                if (TransactionBatch.BatchLine.TransactionDateAttribute.IsNull)
                {
                    valid = false;
                    string message = Cache.UserInterfaceLabel(TransactionBatch.BatchLine.TransactionDateAttribute.Description) + " is required.";
                    validationErrors.Add(new ValidationError(message, "", null));
                }
            }

            // The messages are left in validationErrors for the caller to show.
            return valid;
        }

        /// <summary>
        /// Validates the batch and its lines
        /// </summary>
        public bool Valid()
        {
            // Combines the batch's own checks with one rule: BFBALANCE lines may not share a batch
            // with other lines.
            bool valid = true;
            int broughtForwardCount = 0;
            int lineCount = 0;
            bool hasBroughtForward = false;
            validationErrors.Clear();

            // TransactionBatch.Valid fills validationErrors first, and the rule below only adds to
            // that result.
            valid = TransactionBatch.Valid(validationErrors);

            // Deleted lines are skipped. Every remaining line is expected to carry a
            // FeesTransactionTypeSummary, because the cast below depends on it.
            foreach (FeesTransactionBatchLine line in TransactionBatch.BatchLines.Value)
            {
                if (line.Status == FeesEntityStatusEnum.Deleted)
                    continue;
                lineCount++;
                // Example: three live lines, one of them BFBALANCE, give broughtForwardCount 1 and
                // lineCount 3, so the rule fails.
                if (((FeesTransactionTypeSummary)line.TransactionTypeAttribute.Value).TransactionTypeCode == "BFBALANCE")
                {
                    broughtForwardCount++;
                    hasBroughtForward = true;
                }
            }

            // When mixed, the BFBALANCE lines are taken out of the batch as well as being
            // reported, so the user's other lines survive.
            if (hasBroughtForward && broughtForwardCount != lineCount)
            {
                valid = false;
                string message = "'B/F Balance transactions must be entered in a batch on their own.";
                validationErrors.Add(new ValidationError(message, "", null));

                int index = 0;
                // The index advances only when no line is removed, because Remove shifts the
                // following lines down into the current slot.
                while (index < TransactionBatch.BatchLines.Value.Count)
                {
                    FeesTransactionBatchLine line = (FeesTransactionBatchLine)TransactionBatch.BatchLines.Value[index];
                    // New BFBALANCE lines are dropped entirely. Saved ones are marked Deleted so
                    // saving removes them.
                    if (((FeesTransactionTypeSummary)line.TransactionTypeAttribute.Value).TransactionTypeCode == "BFBALANCE" && line.Status == FeesEntityStatusEnum.New)
                    {
                        TransactionBatch.BatchLines.Value.Remove(line);
                    }
                    else
                    {
                        // Lines already marked Deleted fall here too and are simply marked Deleted
                        // again.
                        if (((FeesTransactionTypeSummary)line.TransactionTypeAttribute.Value).TransactionTypeCode == "BFBALANCE")
                            line.Status = FeesEntityStatusEnum.Deleted;
                        index++;
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Returns true if a line with the given payer, pupil and payment number exists
        /// </summary>
        public bool PaymentNumberExists(int payer_id, int pupil_id, int payment_id)
        {
            // Deleted lines are included, so a payment number once used by a payer-pupil pair is
            // not reused even after its line is deleted.
            foreach (FeesTransactionBatchLine line in TransactionBatch.BatchLines.Value)
            {
                if (line.Pupil.PersonID == pupil_id && line.Payer.PersonID == payer_id && line.PaymentId == payment_id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Generates batch lines for the imported data
        /// </summary>
        public void GenerateBatchLinesforImportedData(DataSet datasetImport)
        {
            // Adds one New line per row of the first table, with payer, student and amount from
            // the row and the remaining details copied from the batch's template line.
            int linesAdded = 0;
            DataTable importTable = datasetImport.Tables[0];

            foreach (DataRow row in importTable.Rows)
            {
                // Each line takes the next sequence number, because the previous row's line was
                // added to the batch before this call.
                FeesTransactionBatchLine newLine = GetNewBatchLine();
                newLine.Status = FeesEntityStatusEnum.New;
                newLine.PopulatePayer(row);
                newLine.PopulateStudent(row);
                newLine.AmountAttribute.Value = Convert.ToDouble(row["amount"]);
                newLine.AssignTransactionDetails(TransactionBatch.BatchLine);

                // For CASH lines, a payment number can be shared by consecutive rows of the same
                // payer. All other types get a fresh payment number per line.
                if (((FeesTransactionTypeSummary)TransactionBatch.BatchLine.TransactionTypeAttribute.Value).TransactionTypeCode == "CASH")
                {
                    // The comparison is with the last line in the batch list, which may be a line
                    // that existed before the import.
                    if (TransactionBatch.BatchLines.Value.Count > 0)
                    {
                        FeesTransactionBatchLine lastLine = (FeesTransactionBatchLine)TransactionBatch.BatchLines.Value[TransactionBatch.BatchLines.Value.Count - 1];

                        // Same payer and same pupil as the previous line means a separate payment
                        // and a fresh number.
                        if (newLine.Payer.PersonID == lastLine.Payer.PersonID && newLine.Pupil.PersonID == lastLine.Pupil.PersonID)
                        {
                            newLine.PaymentId = GetNextPaymentNo();
                        }

                        // A different payer always gets a new payment number.
                        if (newLine.Payer.PersonID != lastLine.Payer.PersonID)
                        {
                            newLine.PaymentId = GetNextPaymentNo();
                        }

                        // Same payer but a different pupil reuses the previous line's payment
                        // number unless this payer-pupil pair already has it. Example: the last
                        // line is payer 10, pupil 20, payment 3; a row for payer 10, pupil 21 gets
                        // payment 3 if that pair has no payment 3.
                        if (newLine.Payer.PersonID == lastLine.Payer.PersonID && newLine.Pupil.PersonID != lastLine.Pupil.PersonID)
                        {
                            int lastPaymentId = lastLine.PaymentId;
                            if (!PaymentNumberExists(newLine.Payer.PersonID, newLine.Pupil.PersonID, lastPaymentId))
                            {
                                newLine.PaymentId = lastPaymentId;
                            }
                            else
                            {
                                newLine.PaymentId = GetNextPaymentNo();
                            }
                        }
                    }
                    else
                    {
                        // The first line of an empty batch takes GetNextPaymentNo, which is 1 in
                        // that case.
                        newLine.PaymentId = GetNextPaymentNo();
                    }
                }
                else
                {
                    // Non-CASH lines never share payment numbers.
                    newLine.PaymentId = GetNextPaymentNo();
                }

                // An empty external_id leaves the line's ExternalId unset. Non-empty text must be
                // a valid GUID, since Guid.Parse throws otherwise.
                string externalId = row["external_id"].ToString();
                if (externalId != string.Empty)
                {
                    newLine.ExternalId = Guid.Parse(externalId);
                }

                TransactionBatch.BatchLines.Value.Add(newLine);
                linesAdded++;
                // A status message is raised for every row, showing the running count of lines
                // added.
                Cache.StatusMessage(linesAdded + " Transaction Line(s) added to Transaction Batch", UserMessageEventEnum.Information);
            }
        }

        /// <summary>
        /// Populates the pupils of the given payer
        /// </summary>
        [DatabaseCommandAttribute("symetro.Fees_pix_FeesTransactionLinesDetail_PopulatePupils")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void PopulatePupils(int payerId)
        {
            // The command is built from this method's attribute but bound with typeof(FeesCache).
            // The result replaces the shared static pupil list read by GetPupilsForPayer.
            IDbCommand dbCommand = createDatabaseCommandFromAttribute(typeof(FeesCache));
            dbCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(dbCommand, "@payerId", payerId);
            Database dat = Cache.CurrentDatabase;

            DataSet dataset = dat.RetrieveDataSet(dbCommand);
            // The list is replaced even when nothing is returned, so a payer without pupils leaves
            // it empty rather than keeping the previous payer's pupils.
            studentSummarys = new FeesStudentSummarys();
            if (dataset.Tables[0].Rows.Count > 0)
            {
                studentSummarys.Populate(dataset.Tables[0]);
                // Each returned row is matched back to its student by ID to set the flag, since
                // the list's Populate does not set it.
                foreach (DataRow row in dataset.Tables[0].Rows)
                {
                    foreach (FeesStudentSummary student in studentSummarys.Value)
                    {
                        if (student.PersonID == Convert.ToInt32(row["ID"]))
                        {
                            // The flag is true only when the BFTransaction column reads "5". A
                            // DBNull value reads as an empty string, which gives false.
                            student.BFTransactionExists = row["BFTransaction"] != null && row["BFTransaction"].ToString() == "5";
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Populates the outstanding balances of the payer's students
        /// </summary>
        [DatabaseCommandAttribute("symetro.Fees_pix_FeesTransactionLinesDetail_PopulateRelations")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void PopulateOutstandingBalance(int payerId)
        {
            // Replaces the shared static billPayerStudents list, which becomes empty when no rows
            // come back.
            IDbCommand dbCommand = createDatabaseCommandFromAttribute(typeof(FeesCache));
            dbCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(dbCommand, "@payerId", payerId);
            Database dat = Cache.CurrentDatabase;

            DataSet dataset = dat.RetrieveDataSet(dbCommand);
            // The new list is created before the check, so stale balances from a previous payer
            // are never kept.
            billPayerStudents = new FeesBillPayerStudents();
            if (dataset.Tables[0].Rows.Count > 0)
            {
                billPayerStudents.Populate(dataset.Tables[0], FeesBillPayerStudentEnum.BillPayer);
            }
        }

        /// <summary>
        /// Gets the payer with the given reference
        /// </summary>
        [DatabaseCommandAttribute("symetro.fees_pix_FeesTransactionLinesDetail_PopulatePayer")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static FeesBillPayerSummary PopulatePayer(string payerRef)
        {
            // Unlike the bill and giro lookups, this returns an empty summary rather than null
            // when no payer matches the reference.
            FeesBillPayerSummary payer = new FeesBillPayerSummary();
            IDbCommand dbCommand = createDatabaseCommandFromAttribute(typeof(FeesCache));
            dbCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(dbCommand, "@payerRef", payerRef);
            Database dat = Cache.CurrentDatabase;

            DataSet dataset = dat.RetrieveDataSet(dbCommand);
            // Only the first row is used if several payers come back.
            if (dataset.Tables[0].Rows.Count > 0)
            {
                payer.Populate(dataset.Tables[0].Rows[0]);
            }
            return payer;
        }

        /// <summary>
        /// Gets the bill with the given number
        /// </summary>
        [DatabaseCommandAttribute("symetro.fees_pix_FeesTransactionLinesDetail_PopulateBillDetail")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static FeesBillGiroDetail PopulateBillDetail(int billNo)
        {
            // Returns null when the bill number matches no row, so callers must check before use.
            FeesBillGiroDetail billDetail = null;
            IDbCommand dbCommand = createDatabaseCommandFromAttribute(typeof(FeesCache));
            dbCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(dbCommand, "@billNo", billNo);
            Database dat = Cache.CurrentDatabase;

            DataSet dataset = dat.RetrieveDataSet(dbCommand);
            if (dataset.Tables[0].Rows.Count > 0)
            {
                billDetail = new FeesBillGiroDetail();
                billDetail.Populate(dataset.Tables[0].Rows[0]);
            }
            return billDetail;
        }

        /// <summary>
        /// Gets the giro with the given number
        /// </summary>
        [DatabaseCommandAttribute("symetro.fees_pix_FeesTransactionLinesDetail_PopulateGiroDetail")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static FeesBillGiroDetail PopulateGiroDetail(int giroNo)
        {
            // Returns null when the giro number matches no row, so callers must check before use.
            FeesBillGiroDetail giroDetail = null;
            IDbCommand dbCommand = createDatabaseCommandFromAttribute(typeof(FeesCache));
            dbCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(dbCommand, "@giroNo", giroNo);
            Database dat = Cache.CurrentDatabase;

            DataSet dataset = dat.RetrieveDataSet(dbCommand);
            if (dataset.Tables[0].Rows.Count > 0)
            {
                giroDetail = new FeesBillGiroDetail();
                giroDetail.Populate(dataset.Tables[0].Rows[0]);
            }
            return giroDetail;
        }

        /// <summary>
        /// Gets the pupils of the selected payer as a collection
        /// </summary>
        public static AbstractCollection GetPupilsForPayer()
        {
            // Wraps the shared static pupil list as a collection of code and description entries;
            // PopulatePupils must run first or the previous payer's pupils are returned.
            AbstractCollection pupils = new AbstractCollection();
            foreach (FeesStudentSummary student in studentSummarys.Value)
            {
                ((IIDCodeDescriptionEntityCollection)pupils).Add(student);
            }
            return pupils;
        }

        /// <summary>
        /// Gets the bills in the batch's bill number range
        /// </summary>
        [DatabaseCommandAttribute("symetro.Fees_pix_FeesTransactionLinesDetail_GetBillNos")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetBillNos()
        {
            // The from and to numbers come from the batch itself, and BillGiroDetails is replaced
            // with the result, empty when nothing matches.
            IDbCommand dbCommand = createDatabaseCommandFromAttribute(typeof(FeesCache));
            dbCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(dbCommand, "@billNoFrom", TransactionBatch.BillGiroNoFromAttribute.Value);
            addCommandParameter(dbCommand, "@billNoTo", TransactionBatch.BillGiroNoToAttribute.Value);
            Database dat = Cache.CurrentDatabase;

            DataSet dataset = dat.RetrieveDataSet(dbCommand);
            // A fresh list is set before filling, so an empty result clears any earlier range.
            BillGiroDetails = new FeesBillGiroDetails(InformationDomainEnum.Server);
            if (dataset.Tables[0].Rows.Count > 0)
            {
                BillGiroDetails.Populate(dataset.Tables[0]);
            }
        }

        /// <summary>
        /// Gets the giros in the batch's giro number range
        /// </summary>
        [DatabaseCommandAttribute("symetro.Fees_pix_FeesTransactionLinesDetail_GetGiroNos")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetGiroNos()
        {
            // Uses the same range fields as GetBillNos, so BillGiroDetails holds either bills or
            // giros, depending on which method ran last.
            IDbCommand dbCommand = createDatabaseCommandFromAttribute(typeof(FeesCache));
            dbCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(dbCommand, "@giroNoFrom", TransactionBatch.BillGiroNoFromAttribute.Value);
            addCommandParameter(dbCommand, "@giroNoTo", TransactionBatch.BillGiroNoToAttribute.Value);
            Database dat = Cache.CurrentDatabase;

            DataSet dataset = dat.RetrieveDataSet(dbCommand);
            BillGiroDetails = new FeesBillGiroDetails(InformationDomainEnum.Server);
            if (dataset.Tables[0].Rows.Count > 0)
            {
                BillGiroDetails.Populate(dataset.Tables[0]);
            }
        }

        /// <summary>
        /// Gets the next payment number of the batch
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetNextPaymentNo()
        {
            // Takes the highest payment number across all lines, deleted ones included, and adds
            // one. Example: payment ids 1, 3 and 2 give 4; an empty batch gives 1.
            int maxPaymentId = 0;
            foreach (FeesTransactionBatchLine line in TransactionBatch.BatchLines.Value)
            {
                if (line.PaymentId > maxPaymentId)
                {
                    maxPaymentId = line.PaymentId;
                }
            }
            return maxPaymentId + 1;
        }

        /// <summary>
        /// Gets the PupilPayer transactions
        /// </summary>
        [DatabaseCommandAttribute("symetro.fees_pix_FeesTransactionLinesDetail_GetTransactionAllocations")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetTransactionAllocations(int payerId, string transBaseType, bool newTransaction, FeesTransactionBatchLines batchLines)
        {
            // Rebuilds CurrentAllocations, the debits a credit line can be allocated against,
            // along with the working copy of allocation links in TempTransactionLinks.
            bool done = false;
            FeesTransactions transactionstemp = new FeesTransactions(InformationDomainEnum.Server);
            // Both collections are emptied first, so the early return below leaves the screen with
            // no allocations.
            TransactionBatch.CurrentAllocations = new FeesTransactions(InformationDomainEnum.Server);
            TransactionBatch.TempTransactionLinks.Clear();
            // Debit lines and lines with no base type cannot allocate, so nothing is loaded for
            // them.
            if(transBaseType.Trim() == "" || transBaseType.ToUpper() == "DEBIT")
            {
                return;
            }
            else
            {
                // Allocatable transactions already held in memory for this payer are taken first.
                foreach (FeesTransaction transaction in TransactionBatch.AllocateTransactions.Value)
                {
                    if (transaction.PayerID == payerId)
                    {
                        transactionstemp.Add(transaction);
                    }
                }
                // All pending links are copied into the working set. done is set when any of them
                // has a batch line from the list as its credit side, which means the links for
                // these lines are already in memory.
                foreach (FeesDebitCreditTransactionLink  tempLink in TransactionBatch.TransactionLinks)
                {
                    
                    TransactionBatch.TempTransactionLinks.Add(tempLink);
                    foreach (FeesTransactionBatchLine batchLine in batchLines.Value)
                    {
                        // The break only leaves the inner loop, so every pending link is still
                        // copied.
                        if (tempLink.CreditTransactionIdAttribute.Value == batchLine.PayerTransactionIDAttribute.Value)
                        {
                            done = true;
                            break;
                        }
                    }
                }
                // The database is queried only when no pending link covers the given lines. Its
                // transactions join the in-memory ones, and its links are added to the working
                // set.
                if (!done)
                {

                    IDbCommand dbCommand = createDatabaseCommandFromAttribute(typeof(FeesCache));
                    dbCommand.CommandType = CommandType.StoredProcedure;
                    addCommandParameter(dbCommand, "@payerId", payerId);
                    addCommandParameter(dbCommand, "@newTransaction", newTransaction);
                    Database dat = Cache.CurrentDatabase;

                    DataSet dataset = dat.RetrieveDataSet(dbCommand);
                    if (dataset.Tables.Count > 0)
                    {
                        transactionstemp.Populate(dataset.Tables[0]);
                        // The second table of links is read only when exactly two tables come
                        // back.
                        if (dataset.Tables.Count == 2)
                        {
                            TransactionBatch.TempTransactionLinks.Populate(dataset.Tables[1]);
                        }
                    }
                }
                // Loaded links are marked unchanged so that Changed() reports only allocations the
                // user makes afterwards.
                TransactionBatch.TempTransactionLinks.ClearChangeFlags();
                // Only transactions whose type matches the DEBIT default are kept as allocation
                // targets.
                TransactionBatch.CurrentAllocations = transactionstemp.LoadTransactions(SYMETRO.Entities.FeesCache.defaultTransactionTypes.ItemByCode("DEBIT").Code.Trim());
                TransactionBatch.CurrentAllocations.ClearChangeFlag();
                foreach (FeesTransaction t in TransactionBatch.CurrentAllocations.Value)
                {
                    double amountallocated = 0;
                    foreach (FeesTransactionBatchLine line in batchLines.Value)
                    {
                        // For each debit, AmountAllocated is the sum of its links to the given
                        // credit lines, while outstanding is its amount less everything allocated
                        // to it by any credit. Example: a debit of 100 with 30 linked to this line
                        // and 20 to another credit shows 30 allocated and 50 outstanding.
                        amountallocated = amountallocated + TransactionBatch.TempTransactionLinks.GetAllocatedAmount(t.PayerTransactionId, line.PayerTransactionID);
                    }

                    double debitAllocated = TransactionBatch.TempTransactionLinks.GetDebitAllocatedAmount(t.PayerTransactionId);
                    t.AmountAllocated = amountallocated;
                    t.AmountOutstandingAttribute.Value = t.Amount - debitAllocated;
                    // Allocation amounts become read-only once the batch's template line carries a
                    // receipt number.
                    t.AmountAllocatedAttribute.ReadOnly = !TransactionBatch.BatchLine.ReceiptNoAttribute.IsNull;
                }
            }
        }
        public void SetAllocation(FeesTransaction debit, int creditTransactionId)
        {
            TransactionBatch.TempTransactionLinks.GetAllocatedAmount(debit.PayerTransactionId, creditTransactionId);
            int allocationId = 0;
            // The code treats a result of 0 as no existing link between this debit and credit. A
            // new link then gets a fresh id; otherwise the existing link takes the debit's current
            // AmountAllocated.
            allocationId = TransactionBatch.TempTransactionLinks.CheckIfLinkExists(debit.PayerTransactionId, creditTransactionId);
            if (allocationId == 0)
            {
                int linkId = 0;
                linkId = TransactionBatch.TempTransactionLinks.GetNewLinkId();
                FeesDebitCreditTransactionLink newTempLink = new FeesDebitCreditTransactionLink();
                newTempLink.DebitAllocationId = linkId;
                newTempLink.DebitTransactionId = debit.PayerTransactionId;
                newTempLink.CreditTransactionId = creditTransactionId;
                newTempLink.AmountAllocated = debit.AmountAllocated;
                TransactionBatch.TempTransactionLinks.Add(newTempLink);
            }
            else
            {
                // The existing link is found again by its allocation id so its amount can be
                // overwritten in place.
                foreach (FeesDebitCreditTransactionLink tempLink in TransactionBatch.TempTransactionLinks)
                {
                    if (tempLink.DebitAllocationId == allocationId)
                    {
                        tempLink.AmountAllocated = debit.AmountAllocated;
                        break;
                    }
                }
            }
            // Refreshes the matching debit row so its allocated and outstanding amounts agree with
            // the updated links, using the same arithmetic as GetTransactionAllocations.
            foreach (FeesTransaction t in TransactionBatch.CurrentAllocations.Value)
            {
                if (t.PayerTransactionId == debit.PayerTransactionId)
                {
                    double tempAmtAlloc = TransactionBatch.TempTransactionLinks.GetAllocatedAmount(debit.PayerTransactionId, creditTransactionId);
                    double debitAllocated = TransactionBatch.TempTransactionLinks.GetDebitAllocatedAmount(debit.PayerTransactionId);
                    t.AmountAllocatedAttribute.Value = tempAmtAlloc;
                    t.AmountOutstandingAttribute.Value = t.Amount - debitAllocated;
                    break;
                }
            }
            
        }

        /// <summary>
        /// Populates the Failed Transactions for allocation the specified transactionId
        /// </summary>
        /// <param name="transactionId">Transaction id</param>
        [DatabaseCommandAttribute("symetro.fees_pix_FeesTransactionLinesDetail_GetFailedTransactions")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetFailedTransactions(int transactionId)
        {
            // FailedTransactions is replaced on every call and left empty when the transaction has
            // none.
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(dbCommand, "@transactionId", transactionId);
            Database dat = Cache.CurrentDatabase;

            DataSet dataset = dat.RetrieveDataSet(dbCommand);
            TransactionBatch.FailedTransactions = new FeesTransactions(InformationDomainEnum.Server);
            if (dataset.Tables[0].Rows.Count > 0)
            {
                TransactionBatch.FailedTransactions.Populate(dataset.Tables[0]);
            }
        }

        /// <summary>
        /// Returns true if any of the objects associated with the batch
        /// have changed.
        /// </summary>
        /// <returns>True if changes have occurred</returns>
        public bool Changed()
        {
            // True if any of the lines, the allocatable transactions or the working allocation
            // links has unsaved edits.
            bool changed = false;

            changed = TransactionBatch.BatchLines.Changed();
            changed = changed || TransactionBatch.AllocateTransactions.Changed();
            changed = changed || TransactionBatch.TempTransactionLinks.Changed();

            return changed;
        }

        /// <summary>
        /// Retrieves the report templates for the given custom report type
        /// </summary>
        [DatabaseCommandAttribute("symetro.fees_pix_FeesRdlTemplates_getTemplates")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetRdlTemplates(int customReportId)
        {
            // RdlTemplates is replaced on every call, and the list stays empty when the report
            // type has no templates.
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(dbCommand, "@report_type_id", customReportId);
            Database dat = Cache.CurrentDatabase;

            DataSet resultDataSet = dat.RetrieveDataSet(dbCommand);

            RdlTemplates = new FeesCustomReportSummarys();
           
            if (resultDataSet.Tables[0].Rows.Count > 0)
            {
                RdlTemplates.Populate(resultDataSet.Tables[0], true);
            }

        }

        /// <summary>
        /// Process the selected receipts in print mode
        /// </summary>
        /// <param name="receiptNo"></param>
        public bool ProcessReceiptsForPrint(int receiptNo)
        {
            // Pages for the next batch of receipts collect in pdfsToBeProcessed, so the list
            // starts empty.
            processTemplates.pdfsToBeProcessed = new List<byte[]>();
            int increment = 1;
            int fileCount = 1;

            byte[] pdfContents;

            DocsInPrintQueue = new ArrayList();
            // Watches the local machine's WMI for new Win32_PrintJob instances, polled every
            // second, and records each job's document name in DocsInPrintQueue.
            WqlEventQuery query = new WqlEventQuery();
            query.EventClassName = "__InstanceCreationEvent";
            query.Condition = "TargetInstance ISA 'Win32_PrintJob'";
            query.WithinInterval = new TimeSpan(0,0,1);

            //Watch for the print job creation events
            mgmtWtch = new ManagementEventWatcher(query);
            // The handler is attached before Start so no job created during printing is missed.
            mgmtWtch.EventArrived += new EventArrivedEventHandler(mgmtWtch_EventArrived);
            mgmtWtch.Start();

            // Only receipts selected for processing whose first line has no receipt number yet are
            // rendered; each takes the next number, counting up from receiptNo.
            foreach (FeesReceipt receipt in Receipts)
            {
                // TransactionLines.Item(0) expects every receipt to hold at least one line.
                if (receipt.ProcessLine && !receipt.TransactionLines.Item(0).HasReceiptNumber)
                {
                    XmlDocument document = new XmlDocument();
                    receipt.TransactionLineToXML(document, receiptNo, DataTableForSchool, DataTableForCurrentUser);
                    processTemplates.ProcessStatements(document);
                    increment++;
                    receiptNo++;

                    // Receipts are grouped into files of filesToPrint. Example: with 3 per file
                    // and 7 receipts, files 1 and 2 are written and printed inside the loop, and
                    // the seventh receipt goes into file 3 after it.
                    if (increment > filesToPrint)
                    {
                        pdfContents = processTemplates.Concatpdf();
                        if (!processTemplates.WriteDataToPDFFiles(pdfContents, fileCount.ToString(), "FeesReceipt"))
                        {
                            return false;
                        }
                        // Each file is written as FeesReceiptN.pdf in the temp folder, printed,
                        // and queued in ReceiptsToDelete.
                        processTemplates.Print(Path.GetTempPath() + "FeesReceipt" + fileCount.ToString() + ".pdf");
                        // Blocks the calling thread for five seconds after each full file before
                        // building the next.
                        System.Threading.Thread.Sleep(5000);

                        ReceiptsToDelete.Add(Path.GetTempPath() + "FeesReceipt" + fileCount.ToString() + ".pdf");
                        increment = 1;
                        fileCount++;
                        processTemplates.pdfsToBeProcessed = new List<byte[]>();
                    }
                    
                }

            }
            // Prints any partial final group; increment above 1 means at least one receipt is
            // waiting.
            if (increment <= filesToPrint && increment > 1)
            {
                pdfContents = processTemplates.Concatpdf();
                if (!processTemplates.WriteDataToPDFFiles(pdfContents, fileCount.ToString(), "FeesReceipt"))
                {
                    return false; 
                }
                processTemplates.Print(Path.GetTempPath() + "FeesReceipt" + fileCount.ToString() + ".pdf");
                ReceiptsToDelete.Add(Path.GetTempPath() + "FeesReceipt" + fileCount.ToString() + ".pdf");
            }
            // Reports false when nothing was rendered and no file is queued for deletion.
            // ReceiptsToDelete is not cleared by this method, so files from earlier calls also
            // count.
            if (increment == 1 && ReceiptsToDelete.Count == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Processes the receipts to ready them for preview
        /// </summary>
        public bool ProcessReceiptsForPreview(int receiptNo)
        {
            // Builds the preview file from at most one group of filesToPrint receipts, using the
            // same selection as printing.
            processTemplates.pdfsToBeProcessed = new List<byte[]>();
            int increment = 1;
            byte[] pdfContents;
            foreach (FeesReceipt receipt in Receipts)
            {
                if (receipt.ProcessLine && !receipt.TransactionLines.Item(0).HasReceiptNumber)
                {
                    XmlDocument document = new XmlDocument();
                    receipt.TransactionLineToXML(document, receiptNo, DataTableForSchool, DataTableForCurrentUser);
                    // Uses ProcessReceipts where printing and emailing use ProcessStatements.
                    processTemplates.ProcessReceipts(document);
                    increment++;
                    if (increment > filesToPrint)
                    {
                        pdfContents = processTemplates.Concatpdf();
                        // After the first full group is written, the loop stops and later receipts
                        // are left out of the preview.
                        if (processTemplates.WriteDataToPDFFiles(pdfContents, "", "FeesReceipt"))
                        {
                            break;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

            }

            // A partial group is written only when the loop ended without filling a group.
            if (increment <= filesToPrint && increment > 1)
            {
                pdfContents = processTemplates.Concatpdf();
                if (!processTemplates.WriteDataToPDFFiles(pdfContents, "", "FeesReceipt"))
                {
                    return false;  
                }
            }
            // False when no receipt qualified for preview.
            if (increment == 1)
                return false;

            return true;

        }
        /// <summary>
        /// Event occurrence when any document is printed via the printer for LOCALUSER PC
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mgmtWtch_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // Runs for each print job creation event and records the job's document name.
            ManagementBaseObject mbo = null;

            // The creation event carries the new print job as an embedded object property, so each
            // property holding a ManagementBaseObject is treated as a job.
            foreach (PropertyData p in e.NewEvent.Properties)
            {
                if ((mbo = p.Value as ManagementBaseObject) != null)
                {
                    // Reads the job's Document property; a job without one would throw here.
                    string documentName = mbo.Properties["Document"].Value.ToString();
                    DocsInPrintQueue.Add(documentName);
                }
                
            }
        }
        /// <summary>
        /// Sets email address attribute for all the payers to receive emails
        /// </summary>
        public void SetEmailAttribute()
        {
            // Selects for emailing only receipts whose payer has an address, and builds a single
            // message listing the payers that lack one.
            StringBuilder emailMissing = new StringBuilder();
            // count starts at 1, so a value above 1 means at least one payer was listed.
            int count = 1;
            emailMissing.Append("Valid Email Address not found for the following payers");
            emailMissing.Append(Environment.NewLine);
            invalidAddress.Clear();
            
            // A processed receipt is emailable when any of its email-flagged lines has a payer
            // with a row in DataTableForEmail.
            foreach (FeesReceipt receipt in Receipts)
            {
                receipt.EmailReceipt = false;
                foreach (FeesTransactionBatchLine batchLine in receipt.TransactionLines.Value)
                {

                    foreach (DataRow row in DataTableForEmail.Rows)
                    {
                        // Matching uses person_id against the payer's ID; Convert.ToInt32 throws
                        // on a DBNull id.
                        if (Convert.ToInt32(row["person_id"]) == batchLine.Payer.ID && batchLine.Email && receipt.ProcessLine)
                        {
                            receipt.EmailReceipt = true;
                            break;
                        }
                    }
                }   
            }

            // Each receipt that wanted email but found no address adds its payer once, because the
            // break stops at the first such line.
            foreach (FeesReceipt receipt in Receipts)
            {
                
                foreach (FeesTransactionBatchLine batchLine in receipt.TransactionLines.Value)
                {
                    
                    // Example: two processed receipts for email-flagged payers, one with an
                    // address row and one without, give one listed payer and count 2.
                    if (batchLine.Email && !receipt.EmailReceipt && receipt.ProcessLine)
                    {
                        emailMissing.Append(batchLine.Payer.LegalFullName);
                        emailMissing.Append(" - ");
                        emailMissing.Append(batchLine.Payer.PayerRef);
                        emailMissing.Append(Environment.NewLine);
                        count++;
                        break;
                    }
                    
                }
                // From here on ProcessLine means the receipt will be emailed, so receipts without
                // an address, and those not wanted by email, drop out of the later email and
                // upload steps.
                receipt.ProcessLine = receipt.EmailReceipt;
            }
            
            // The combined message is stored as one entry in invalidAddress for the caller to
            // show.
            if (count > 1)
            {
                ValidationError error = new ValidationError(emailMissing.ToString(), "", "");
                invalidAddress.Add(error);

            }
        }

        /// <summary>
        /// Processes the receipts to be emailed
        /// </summary>
        public void ProcessReceiptsToEmail(int receiptNo)
        {
            // The PDFs must exist in the temp folder before EmailReceipts looks for them by
            // receipt number, so the order of these two calls matters.
            getReceiptsToEmail(receiptNo);
            EmailReceipts();
            
        }



        /// <summary>
        /// Writes the receipts to be emailed to temporary PDF files in the temp folder
        /// </summary>
        private void getReceiptsToEmail(int receiptNo)
        {
            // Writes one PDF per selected receipt that has no receipt number yet on its first
            // line.
            foreach (FeesReceipt receipt in Receipts)
            {
                // The same selection test as in EmailReceipts, so every receipt emailed there has
                // a file from this loop.
                if (receipt.ProcessLine && ! receipt.TransactionLines.Item(0).HasReceiptNumber)
                {
                    // The page list is emptied per receipt so each file holds only that receipt's
                    // pages.
                    processTemplates.pdfsToBeProcessed = new List<byte[]>();
                    XmlDocument document = new XmlDocument();
                    receipt.TransactionLineToXML(document, receiptNo, DataTableForSchool, DataTableForCurrentUser);
                    processTemplates.ProcessStatements(document);
                    receiptNo++;
                    // Only the first rendered document is written, and the file is named from the
                    // first line's ReceiptNo (FeesReceipt42.pdf for 42), which is the path
                    // EmailReceipts reads. receiptNo only numbers the XML.
                    processTemplates.WriteDataToPDFFiles(processTemplates.pdfsToBeProcessed[0], receipt.TransactionLines.Item(0).ReceiptNo.ToString(), "FeesReceipt");
                    // Queued in processTemplates.ReceiptsToDelete, not in this class's
                    // ReceiptsToDelete list.
                    processTemplates.ReceiptsToDelete.Add(Path.GetTempPath() + "FeesReceipt" + receipt.TransactionLines.Item(0).ReceiptNo.ToString() + ".pdf");
                }
            }
        }
        /// <summary>
        /// Emails the receipts
        /// </summary>
        public bool EmailReceipts()
        {
            // Sends one email per selected receipt, with its PDF plus every selected extra
            // attachment. Receipts whose mail fails are marked not to save, and the result is true
            // only when EmailExceptionErrors is empty.
            string path;
            List<string> pathfeesDocuments = new List<string>();

            // Extra attachments come from EmailFeesDocuments; ReEmailReceipts reads EmailDocuments
            // instead.
            foreach (FeesDocument feesDocument in processTemplates.EmailFeesDocuments.Documents)
            {
                if (feesDocument.State != DocumentState.Deleted)
                {
                    if (feesDocument.LocalFilename != "" && feesDocument.Selected)
                    {
                        pathfeesDocuments.Add(feesDocument.LocalFilename);
                    }
                    // Attachments located in the temp folder are queued for deletion whether or
                    // not they are selected.
                    if (feesDocument.LocalFilename.Contains(Path.GetTempPath()))
                    {
                        processTemplates.ReceiptsToDelete.Add(feesDocument.LocalFilename);
                    }
                }
            }



            // The same selection test as getReceiptsToEmail, so each receipt's PDF should already
            // exist.
            foreach (FeesReceipt receipt in Receipts)
            {
                if (receipt.ProcessLine && ! receipt.TransactionLines.Item(0).HasReceiptNumber)
                {
                    //Saving to local PC
                    int count = 0;
                    // Slot 0 holds the receipt PDF and the remaining slots hold the attachments,
                    // in order.
                    string[] pdfStatementsCreated = new string[1 + pathfeesDocuments.Count];
                    pdfStatementsCreated[count] = Path.GetTempPath() + "FeesReceipt" + receipt.TransactionLines.Item(0).ReceiptNo.ToString() + ".pdf";

                    // When protection is on, a copy named FeesPPReceiptN.pdf is encrypted and sent
                    // in place of the plain file.
                    if (SYMETRO.Entities.FeesCache.ParameterBilling.PasswordProtectPdfDocuments)
                    {
                        string protectedFile = Path.GetTempPath() + FEES_PP_RECEIPT + receipt.TransactionLines.Item(0).ReceiptNo.ToString() + ".pdf";
                        string payerRef = receipt.TransactionLines.Item(0).Payer.PayerRef;
                        PdfReader reader = new PdfReader(pdfStatementsCreated[count]);
                        PdfStamper stamper = new PdfStamper(reader, new FileStream(protectedFile, FileMode.Create));
                        // The payer reference serves as both user and owner password. Printing
                        // stays allowed, AES-128 is used, and metadata stays unencrypted.
                        stamper.SetEncryption(Encoding.ASCII.GetBytes(payerRef), Encoding.ASCII.GetBytes(payerRef), PdfWriter.ALLOW_PRINTING, PdfWriter.ENCRYPTION_AES_128 | PdfWriter.DO_NOT_ENCRYPT_METADATA);
                        stamper.Close();
                        reader.Close();
                        pdfStatementsCreated[count] = protectedFile;
                        processTemplates.ReceiptsToDelete.Add(protectedFile);
                    }
                                  
                    // count now points past the receipt PDF, where the attachments begin.
                    count++;
                    foreach (string file in pathfeesDocuments)
                    {
                        // Attachment paths are XML-escaped because the path list travels inside an
                        // XML attribute.
                        pdfStatementsCreated[count] = SecurityElement.Escape(file); //For special characters
                        count++;
                    }

                    // The mail component receives all files as one semicolon-separated list.
                    path = string.Join(";", pdfStatementsCreated);
                    StringBuilder sb = new StringBuilder();

                    // False means no email settings or no address for the payer, which is handled
                    // by the else branch below.
                    if (processTemplates.GetXMLStringForSendingMail(sb, DataTableForEmail, receipt.TransactionLines.Item(0).Payer.ID, path, "Fees_23"))
                    {
                        try
                        {
                            ValidationErrors errorsFromEmail = new ValidationErrors();
                            FeesEmailProcess activitiesEmailProcess = new FeesEmailProcess();
                            // Sending failures come back in errorsFromEmail, and exceptions are
                            // caught below. In both cases the receipt is marked not to save.
                            activitiesEmailProcess.ReadFromXMLStringAndSendMail(sb.ToString(), ref errorsFromEmail);
                            string[] receiptsStatements = path.Split(";".ToCharArray());
                            if (errorsFromEmail.Count > 0)
                            {
                                // A connection failure is recorded once, marks every receipt not
                                // to save (including ones already sent), and stops the loop.
                                if (errorsFromEmail.Item(0).Message.IndexOf("Unable to connect to the remote server") > -1)
                                {
                                    FeesError connectionError = new FeesError();
                                    connectionError.ErrorDescription = errorsFromEmail.Item(0).Message;
                                    EmailExceptionErrors.Add(connectionError);
                                    Cache.StatusMessage(errorsFromEmail.Item(0).Message, UserMessageEventEnum.ErrorOccurred);
                                    // With ShouldSave false, UploadReceiptXMLDocument skips these
                                    // receipts.
                                    foreach (FeesReceipt unsentReceipt in Receipts)
                                    {
                                        unsentReceipt.ShouldSave = false;
                                    }
                                    break; 
                                }
                                // Other failures add one entry per error for each path containing
                                // "Receipt". Example: two errors and one receipt PDF give two
                                // entries.
                                foreach (ValidationError error in errorsFromEmail)
                                {
                                    foreach (string docforreceipt in receiptsStatements)
                                    {
                                        // Attachment paths without the marker are not named in the
                                        // error messages.
                                        int index = docforreceipt.IndexOf(RECEIPT);
                                        if (index > - 1)
                                        {
                                            string receiptname = "";
                                            FeesError exceptionError = new FeesError();
                                            receiptname = docforreceipt.Substring(index);
                                            exceptionError.ErrorDescription = "Receipt " + receiptname + " for Payer "+((FeesTransactionBatchLine)receipt.TransactionLines.Value[0]).Payer.PayerRef+" was not emailed. Reason: " + error.Message;
                                            EmailExceptionErrors.Add(exceptionError);
                                        }
                                    }
                                }

                                // Only this receipt is withheld from saving; the loop goes on to
                                // the next receipt.
                                receipt.ShouldSave = false;

                            }
                    
                        }
                        catch (Exception ex)
                        {
                            // An exception is reported against the receipt PDF in slot 0 only.
                            int index = pdfStatementsCreated[0].IndexOf(RECEIPT);
                            if (index > -1)
                            {
                                string receiptname = "";
                                FeesError exceptionError = new FeesError();
                                receiptname = pdfStatementsCreated[0].Substring(index);
                                exceptionError.ErrorDescription = "Receipt " + receiptname + " was not emailed. Reason: " + ex.Message;
                                EmailExceptionErrors.Add(exceptionError);
                            }
                            receipt.ShouldSave = false;
                        }
                    }
                    else
                    {
                        // Missing email settings or payer address are reported against this
                        // receipt, which is then not saved.
                        int index = pdfStatementsCreated[0].IndexOf(RECEIPT);
                        if (index > -1)
                        {
                            string receiptname = "";
                            FeesError exceptionError = new FeesError();
                            receiptname = pdfStatementsCreated[0].Substring(index);
                            exceptionError.ErrorDescription = "Receipt " + receiptname + " for Payer " + ((FeesTransactionBatchLine)receipt.TransactionLines.Value[0]).Payer.PayerRef + " was not emailed. Reason: Default settings for Email Bills have not been set up. Please set up email bills parameters to continue.";
                            EmailExceptionErrors.Add(exceptionError);
                        }
                        receipt.ShouldSave = false;
                    }
                }
            }

            // EmailExceptionErrors is not cleared here, so errors from earlier calls also make
            // this return false.
            return EmailExceptionErrors.Value.Count == 0;
        }
        
        public bool ReEmailReceipts(DataTable receiptsData)
        {
            // Sends reprinted receipts again, one email per payer, gathering all of that payer's
            // rows into one message.
            StringDictionary emailTemp = new StringDictionary();

            List<string> pathfeesDocuments = new List<string>();

            // Extra attachments come from EmailDocuments, unlike EmailReceipts, and temp-folder
            // ones are queued for deletion.
            foreach (FeesDocument feesDocument in processTemplates.EmailDocuments.Documents)
            {
                if (feesDocument.State != DocumentState.Deleted)
                {
                    if (feesDocument.LocalFilename != "" && feesDocument.Selected)
                    {
                        pathfeesDocuments.Add(feesDocument.LocalFilename);
                    }
                    if(feesDocument.LocalFilename.Contains(Path.GetTempPath()))
                    {
                        processTemplates.ReceiptsToDelete.Add(feesDocument.LocalFilename);
                    }
                }
            }
            // Collects each distinct payer_id once; the dictionary serves as a set, with the id
            // stored as both key and value.
            foreach (DataRow row in receiptsData.Rows)
            {
                if (!emailTemp.ContainsKey(row["payer_id"].ToString()))
                    emailTemp.Add(row["payer_id"].ToString(), row["payer_id"].ToString());
            }
            foreach (DictionaryEntry de in emailTemp)
            {
                StringBuilder receiptpath = new StringBuilder();
                string temppath = "";

                // The filter compares payer_id as quoted text and picks every receipt row of this
                // payer.
                DataRow[] dr = receiptsData.Select("payer_id = '" + de.Key + "'");
                foreach (DataRow r in dr)
                {
                    // Each reprinted receipt is expected as FeesReprintReceiptN.pdf in the temp
                    // folder, named by receipt_number.
                    temppath = Path.GetTempPath() + "FeesReprintReceipt" + r["receipt_number"].ToString() + ".pdf";
                    // With protection on, the encrypted copy replaces the plain file in the list,
                    // and both files are queued for deletion.
                    if (SYMETRO.Entities.FeesCache.ParameterBilling.PasswordProtectPdfDocuments)
                    {
                        string protectedFile = Path.GetTempPath() + "FeesPPReprintReceipt" + r["receipt_number"].ToString() + ".pdf";
                        PdfReader reader = new PdfReader(temppath);
                        PdfStamper stamper = new PdfStamper(reader, new FileStream(protectedFile, FileMode.Create));
                        stamper.SetEncryption(Encoding.ASCII.GetBytes(r["bill_payer_ref"].ToString()), Encoding.ASCII.GetBytes(r["bill_payer_ref"].ToString()), PdfWriter.ALLOW_PRINTING, PdfWriter.ENCRYPTION_AES_128 | PdfWriter.DO_NOT_ENCRYPT_METADATA);
                        stamper.Close();
                        reader.Close();
                        // The plain file is queued here because temppath is about to point at the
                        // protected copy.
                        processTemplates.ReceiptsToDelete.Add(temppath);
                        temppath = protectedFile;
                    }
                    receiptpath.Append(temppath + ";");
                    // Queues whichever file is listed for deletion after sending.
                    processTemplates.ReceiptsToDelete.Add(temppath);
                }
                foreach (string file in pathfeesDocuments)
                {
                    receiptpath.Append(SecurityElement.Escape(file) + ";"); //For special characters
                }
                // Drops the trailing separator. Example: "a.pdf;b.pdf;" becomes "a.pdf;b.pdf".
                if (receiptpath.Length > 0)
                {
                    receiptpath.Remove(receiptpath.Length - 1, 1);
                }
               // The split list is used only to name files in error messages.
               string[] reprintReceipts = receiptpath.ToString().Split(";".ToCharArray());
               StringBuilder sb = new StringBuilder();

               if (receiptpath.Length > 0)
               {
                   // The payer id goes back to an int from the dictionary key, and the same
                   // settings check as EmailReceipts decides whether a mail can be built.
                   if (processTemplates.GetXMLStringForSendingMail(sb, DataTableForEmail, Convert.ToInt32(de.Key), receiptpath.ToString(), "Fees_23"))
                    {
                        try
                        {
                            ValidationErrors errorsFromEmail = new ValidationErrors();
                            FeesEmailProcess activitiesEmailProcess = new FeesEmailProcess();
                            activitiesEmailProcess.ReadFromXMLStringAndSendMail(sb.ToString(), ref errorsFromEmail);
                            if (errorsFromEmail.Count > 0)
                            {
                                // A connection failure is recorded once and stops sending to the
                                // remaining payers.
                                if (errorsFromEmail.Item(0).Message.IndexOf("Unable to connect to the remote server") > -1)
                                {
                                    FeesError connectionError = new FeesError();
                                    connectionError.ErrorDescription = errorsFromEmail.Item(0).Message;
                                    EmailExceptionErrors.Add(connectionError);
                                    Cache.StatusMessage(errorsFromEmail.Item(0).Message, UserMessageEventEnum.ErrorOccurred);
                                    break; 
                                }
                                // Other failures add one entry per error for each listed file
                                // whose path contains "ReprintReceipt".
                                foreach (ValidationError error in errorsFromEmail)
                                {
                                    foreach (string receipt in reprintReceipts)
                                    {
                                        int index = receipt.IndexOf("ReprintReceipt");
                                        if (index > -1)
                                        {
                                            string receiptname = "";
                                            FeesError exceptionError = new FeesError();
                                            receiptname = receipt.Substring(index);
                                            exceptionError.ErrorDescription = "Receipt " + receiptname + " was not emailed. Reason: " + error.Message;
                                            EmailExceptionErrors.Add(exceptionError);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception is reported for every reprint file of this payer and
                            // also shown as a status message.
                            foreach (string receipt in reprintReceipts)
                            {
                                int index = receipt.IndexOf("ReprintReceipt");
                                if (index > -1)
                                {
                                    string receiptname = "";
                                    FeesError exceptionError = new FeesError();
                                    receiptname = receipt.Substring(index);
                                    exceptionError.ErrorDescription = "Receipt " + receiptname + " was not emailed. Reason: " + ex.Message; 
                                    EmailExceptionErrors.Add(exceptionError);
                                }
                            }
                            Cache.StatusMessage(ex.Message.ToString(), UserMessageEventEnum.ErrorOccurred);
                        }

                    }
                    else
                    {

                        // Without email settings or an address, every reprint file of this payer
                        // is reported as not emailed.
                        foreach (string receipt in reprintReceipts)
                        {
                            int index = receipt.IndexOf("ReprintReceipt");
                            if (index > -1)
                            {
                                string receiptname = "";
                                FeesError exceptionError = new FeesError();
                                receiptname = receipt.Substring(index);
                                exceptionError.ErrorDescription = "Receipt " + receiptname + " was not emailed. Reason: Default settings for Email Bills have not been set up. Please set up email bills parameters to continue.";
                                EmailExceptionErrors.Add(exceptionError);
                            }
                        }
                       
                    }


                }
            }

            // As in EmailReceipts, errors collected by earlier calls also make this return false.
            return EmailExceptionErrors.Value.Count == 0;
        }

        /// <summary>
        /// Returns the XML String needed for sending mail
        /// </summary>
        /// <param name="XMLString"></param>
        /// <param name="datatableEmail"></param>
        /// <param name="payerId"></param>
        /// <param name="PathOfDestFile"></param>
        /// <returns></returns>
        [Obsolete("Use the method in FeesCustomReportDetailNew class instead")]
        public bool GetXMLStringForSendingMail(StringBuilder XMLString, DataTable datatableEmail, int payerId, string PathOfDestFile) 
        {
            // Builds the mail request XML for one payer and returns false when the payer has no
            // address or no sender is configured.
            string strEmailTo = string.Empty;
            // The filter compares person_id as quoted text against the payer id.
            DataRow[] dataRows = datatableEmail.Select("person_id = '" + payerId + "'");
            int _i = 0;
            // The loop ends after its first pass, so only the first matching address row is used.
            while (_i < dataRows.Length)
            {
                var dr = dataRows[_i];
                strEmailTo = strEmailTo + dr["email_address"].ToString() + ";";
                break;
            }

            // Removes the trailing ";" after the single address; with no address row, the method
            // returns false before touching XMLString.
            if (strEmailTo.Length > 0)
            {
                strEmailTo = strEmailTo.Remove(strEmailTo.Length - 1, 1);
            }
            else
            {
                return false;
            }

           
            // Clears the caller's builder so it holds only this request.
            XMLString.Remove(0, XMLString.Length);
            XMLString.Append("<EmailRecipients>");
            XMLString.Append("<EmailDetails EmailServer='" + SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailServerAttribute.Value + "'");
            if (strEmailTo.Length > 0)
            {
                XMLString.Append(" EmailTo='" + SecurityElement.Escape(strEmailTo) + "'");
            }
            string strEmailFrom = SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailFromAttribute.Value;
            string strEmailFromSignature = SecurityElement.Escape(SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesReceiptEmailBodySignatureAttribute.Value);
            string strEmailBcc = SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailBccAttribute.Value;
            // Without a sender address no request is completed. The builder is left holding the
            // part appended so far, and the method returns false.
            if (strEmailFrom.Length > 0)
            {
                XMLString.Append(" EmailBody = '" + strEmailFromSignature
                                         + "' EmailFrom = '" + strEmailFrom
                                         + "' EmailBcc = '" + strEmailBcc
                                         + "' EmailAttachmentPath = '" + PathOfDestFile
                                         + "' EmailSubject = '" + SecurityElement.Escape(SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesReceiptEmailSubjectAttribute.Value)
                                         + "' EmailServerUserName = '" + SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailServerUserNameAttribute.Value
                                         + "' EmailServerPwd = '" + SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailServerPasswordAttribute.Value
                                         + "' emailPortNumber = '" + SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailPortNumberAttribute.Value
                                         + "' emailUseEncryption = '" + SYMETRO.Entities.FeesCache.ParameterEmailSetting.FeesEmailUseSTARTTLSAttribute.Value
                                         + "' /> </EmailRecipients>");
            }
            else
            {
                // Callers should ignore XMLString when this returns false.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the details to Audit log
        /// </summary>
        [DatabaseCommandAttribute("symetro.fees_pix_FeesAuditLog_Save")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Obsolete ("Use the method in FeesUtilities Class instead")]
        public void SaveDetailsToAuditLog()
        {
            // Writes the collected email errors to the audit log under the screen name "Process
            // Transactions".
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            // EmailExceptionErrors is sent as it is and not cleared afterwards.
            addCommandParameter(dbCommand, "@errorDescriptions_xml", EmailExceptionErrors.GetSaveXMLContent());
            addCommandParameter(dbCommand, "@user_id", Cache.CurrentUser.UserID);
            addCommandParameter(dbCommand, "@screen_name", "Process Transactions");

            // Any failure rolls the transaction back and is swallowed, so the caller gets no
            // signal that nothing was logged.
            using (DatabaseTransaction transaction = new DatabaseTransaction())
            {
                try
                {
                    Cache.CurrentDatabase.ExecuteNoResult(dbCommand);
                    transaction.Commit();
                }
                catch (Exception)
                {
                    transaction.RollBack();
                }
            }
        }

        /// <summary>
        /// Locks the screen for the current user
        /// </summary>
        /// <returns>True if the screen is already in use</returns>
        [DatabaseCommandAttribute("symetro.Fees_pix_FeesMultiuserCheck_Update")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool checkForLocking()
        {
            // Tries to mark this screen as locked for the current user. A duplicate-check
            // exception from the procedure means the lock is held, so the method returns true.
            bool locked = false;
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(dbCommand, "@screenName", "FEES_23");
            addCommandParameter(dbCommand, "@userId", Cache.CurrentUser.UserID);
            // 1 requests the lock; UpdateLocking sends 0 through the same procedure to release it.
            addCommandParameter(dbCommand, "@locked", 1);
            try
            {
                // Exceptions other than FeesDatabaseExceptionDuplicateCheck are not caught and
                // reach the caller.
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    Database database = Cache.CurrentDatabase;
                    database.ExecuteNoResult(dbCommand);
                    transaction.Commit();
                }
            }
            catch (FeesDatabaseExceptionDuplicateCheck databaseException)
            {
                Cache.StatusMessage(databaseException.Message, UserMessageEventEnum.ErrorOccurred);
                // Only this exception type reports the screen as in use.
                locked = true;
            }
            // False means the lock was taken for this user.
            return locked;
        }

        /// <summary>
        /// Releases the screen lock for the current user
        /// </summary>
        /// <returns>True if the lock was released</returns>
        [DatabaseCommandAttribute("symetro.Fees_pix_FeesMultiuserCheck_Update")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool UpdateLocking()
        {
            // Releases the screen lock for the current user by sending 0 as the lock flag.
            bool updated = false;
            int locked = 0;
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(dbCommand, "@screenName", "Fees_23");
            addCommandParameter(dbCommand, "@userId", Cache.CurrentUser.UserID);
            // Sent as an int, the same parameter checkForLocking fills with 1.
            addCommandParameter(dbCommand, "@locked", locked);
            try
            {
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    Database database = Cache.CurrentDatabase;
                    database.ExecuteNoResult(dbCommand);
                    transaction.Commit();
                    updated = true;
                }
            }
            catch (DatabaseException databaseException)
            {
                // Any DatabaseException is shown as a status message and the method returns false;
                // other exceptions reach the caller.
                Cache.StatusMessage(databaseException.Message, UserMessageEventEnum.ErrorOccurred);
            }
            return updated;
        }
		
	 /// <summary>
        /// Saves the transaction lines to XML file
        /// </summary>
        [DatabaseCommandAttribute("symetro.fees_pix_FeesReceiptDetail_Save")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public void UploadReceiptXMLDocument(bool emailReceipts)
        {
            // Uploads each processed receipt still marked to save to the document server, then
            // records the uploaded receipts, the failed ones and the email attachments in one
            // database call.
            ReceiptsNotSaved = new FeesReceipts();
            XmlDocument finalDocument = new XmlDocument();
            // The XML declaration comes first and ROOT second, so ChildNodes.Item(1) below is the
            // ROOT element.
            XmlNode xmlnode = finalDocument.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            finalDocument.AppendChild(xmlnode);
            XmlElement root = finalDocument.CreateElement("", "ROOT", "");
            finalDocument.AppendChild(root);
           bool postStatus = false;
            string DMSFilename = "";
            DocumentServers documentServers = new DocumentServers();

            XmlDocument documentForZip = new XmlDocument();
            // Each LoadXml replaces the previous content, so the last downloaded document is the
            // one used for every zip.
            foreach (KeyValuePair<string, byte[]> kvp in processTemplates.downloadedDocuments)
            {
                documentForZip.LoadXml(processTemplates.convertBytesToString(kvp.Value));
            }

            // Only receipts with both ProcessLine and ShouldSave are uploaded, so receipts whose
            // email failed are not archived.
            foreach (FeesReceipt receipt in Receipts)
            {
                if (receipt.ProcessLine && receipt.ShouldSave)
                {
                    XmlDocument document = new XmlDocument();
                    // The receipt XML is rebuilt with the first line's stored ReceiptNo, not a new
                    // number.
                    receipt.TransactionLineToXML(document, receipt.TransactionLines.Item(0).ReceiptNo, DataTableForSchool, DataTableForCurrentUser);
                    // The server is pinged per receipt before the upload.
                    if (documentServers.Ping())
                    {
                        // No zip content counts as a failed upload.
                        byte[] zipContents = processTemplates.createZipForReceipts(document, documentForZip, receipt.TransactionLines.Item(0).ReceiptNo);
                        postStatus = false;
                        if (zipContents != null)
                        {
                            // The upload is named FeesReceiptN.zip and returns the server's file
                            // name through DMSFilename.
                            postStatus = documentServers.Upload("FeesReceipt" + receipt.TransactionLines.Item(0).ReceiptNo.ToString() + ".zip", zipContents, out DMSFilename);
                        }
                        // Each transaction line of the receipt gets its own row that links its
                        // receipt number and payer transaction to the stored file.
                        if (postStatus)
                        {
                            foreach (FeesTransactionBatchLine transBatchLine in receipt.TransactionLines.Value)
                            {
                                XmlElement row = finalDocument.CreateElement("", "row", "");
                                XmlAttribute receiptNumber = finalDocument.CreateAttribute("receipt_number");
                                receiptNumber.Value = transBatchLine.ReceiptNo.ToString();
                                row.SetAttributeNode(receiptNumber);
                                XmlAttribute payerTransactionId = finalDocument.CreateAttribute("payer_transaction_id");
                                payerTransactionId.Value = transBatchLine.PayerTransactionID.ToString();
                                row.SetAttributeNode(payerTransactionId);
                                XmlAttribute DMSFile = finalDocument.CreateAttribute("DMSFilename");
                                DMSFile.Value = DMSFilename;
                                row.SetAttributeNode(DMSFile);
                                // Rows go under ROOT, which is sent as @Receipts_xml.
                                finalDocument.ChildNodes.Item(1).AppendChild(row);                                           
                            }
                            // The uploaded file name is also registered on processTemplates for
                            // this receipt number.
                            processTemplates.UpdateDocument(DMSFilename, false, true, false, false, receipt.TransactionLines.Item(0).ReceiptNo);
                        }
                        else
                        {
                            // A failed upload marks the receipt not to save and records it in
                            // ReceiptsNotSaved for the audit XML.
                            receipt.ShouldSave = false;
                            ReceiptsNotSaved.Add(receipt);
                        }     
                    }
                    else
                    {
                        // An unreachable server records DMS_FAILURE once, marks the current
                        // receipt as not saved, and stops the loop, so later receipts are not
                        // uploaded.
                        Errors.Add(new ValidationError(DMS_FAILURE, null, null));
                        receipt.ShouldSave = false;
                        ReceiptsNotSaved.Add(receipt);
                        // Exits the receipt loop; the database call below still runs with whatever
                        // rows were built.
                        break; 
                    }
                }
            }
            // Email attachments are uploaded only when emailing and at least one receipt is still
            // marked to save.
            if (emailReceipts)
            {
                if (Receipts.CountOfShouldSave() > 0)
                {
                    processTemplates.UploadEmailAttachments(processTemplates.EmailFeesDocuments);
                }
            }
            // The same condition decides whether attachment XML or nulls are sent below.
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(dbCommand, "@Receipts_xml", finalDocument.InnerXml);
            addCommandParameter(dbCommand, "@user_id", Cache.CurrentUser.UserID);
            // Both audit lists go to the procedure; ReceiptsNotPrinted is filled elsewhere and
            // only read here.
            addCommandParameter(dbCommand, "@receiptsNotPrinted_xml", ReceiptsNotPrinted.GetSaveXMLContentForAuditLog());
            addCommandParameter(dbCommand, "@receiptsNotSaved_xml", ReceiptsNotSaved.GetSaveXMLContentForAuditLog());
            addCommandParameter(dbCommand, "@batch_id", TransactionBatch.BatchId);
            addCommandParameter(dbCommand, "@email_receipts", emailReceipts ? 1 : 0);
            // When emailing with at least one saved receipt, the attachment lists are sent; in
            // every other case both parameters are DBNull.
            if (emailReceipts)
            {
                if (Receipts.CountOfShouldSave() > 0)
                {
                    addCommandParameter(dbCommand, "@email_attachments", processTemplates.EmailFeesDocuments.GetEmailAttachmentsDocumentXML());
                    addCommandParameter(dbCommand, "@selected_email_attachments", processTemplates.EmailFeesDocuments.GetSelectedEmailAttachmentsDocumentXML());
                }
                else
                {
                    addCommandParameter(dbCommand, "@email_attachments", DBNull.Value);
                    addCommandParameter(dbCommand, "@selected_email_attachments", DBNull.Value); 
                }
            }
            else
            {
                addCommandParameter(dbCommand, "@email_attachments", DBNull.Value);
                addCommandParameter(dbCommand, "@selected_email_attachments", DBNull.Value);
            }
            Database database = Cache.CurrentDatabase;

            // The procedure returns the refreshed batch, applied only when it comes with a header
            // row and at least three tables.
            DataSet resultDataSet = database.RetrieveDataSet(dbCommand);
            if (resultDataSet.Tables[0].Rows.Count > 0 && resultDataSet.Tables.Count >= 3)
            {
                TransactionBatch.Populate(resultDataSet.Tables[0].Rows[0], resultDataSet.Tables[0], resultDataSet.Tables[1], resultDataSet.Tables[2]);
            }
            // Repopulates the shared fees cache after the receipts are recorded.
            FeesCache.Repopulate();              
            
        }

        /// <summary>
        /// Updates the databse with the data if the Receipts have not been dispatched
        /// </summary>
        [DatabaseCommandAttribute("symetro.fees_pix_NextReceiptNo_Not_Confirmed")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SaveNextReceiptNumberNotDispatched(int receiptNumber)
        {
            // Sends the receipt number to the procedure named in the attribute.
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(dbCommand, "@next_receipt_no", receiptNumber);

            // Failures roll back and are swallowed, so the caller cannot tell whether the number
            // was stored.
            using (DatabaseTransaction transaction = new DatabaseTransaction())
            {
                try
                {
                    Cache.CurrentDatabase.ExecuteNoResult(dbCommand);
                    transaction.Commit();
                }
                catch (Exception)
                {
                    // The exception is discarded after the rollback.
                    transaction.RollBack();
                }
            }
        }
    }
}
