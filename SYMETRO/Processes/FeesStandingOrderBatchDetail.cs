/*
 * Loads, edits and saves one fees standing-order batch, held in StandingOrderBatch, through stored
 * procedures run against the current database. Populate fetches a batch by id. AddNew builds a
 * fresh batch from defaults in FeesCache. AddPayers and RemovePayer change the payer list and keep
 * TotalEntries in step with it. Save sends the header and payers as XML, reloads the batch from
 * the returned data and keeps any error rows in dataTableError. The constructor fills the caches
 * that AddNew reads from.
 */
using System;
using System.Collections.Generic;
using System.Data;

using SYMETRO.Entities;

using Cache = SYMETRO.Entities.Cache;

namespace SYMETRO.Processes
{
    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.PUBLIC)]
    public sealed class FeesStandingOrderBatchDetail
            : ProcessBase
    {
        #region Attributes

        /// <summary>
        /// The batch being worked on. Populate, Save and AddNew each replace this object, so a
        /// reference a caller took earlier no longer reflects the batch after those calls.
        /// </summary>
        public FeesStandingOrderBatchHeader StandingOrderBatch = new FeesStandingOrderBatchHeader();
        /// <summary>
        /// Error rows from the last Save. Each Save resets it to an empty table before running.
        /// </summary>
        public DataTable dataTableError = new DataTable();

        #endregion // Attributes

        #region Constructors
        public FeesStandingOrderBatchDetail()
        {
            // AddNew looks up statuses, entry types, transaction types and ledgers in FeesCache,
            // so the caches are filled before any batch is built.
            FeesCache.Populate();
            GroupCache.Populate();
            StandingOrderBatch.ClearChangeFlags();
        }
        #endregion // Constructors

        #region Populate

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.fees_pix_FeesStandingOrderBatchDetail_Populate")]
        public bool Populate(int batchId)
        {
            bool returnValue = false;
            // The header is replaced before the query runs, so when no table comes back the caller
            // gets an empty batch and false, not the previous batch.
            StandingOrderBatch = new FeesStandingOrderBatchHeader();

            IDbCommand databaseCommand = createDatabaseCommandFromAttribute();
            databaseCommand.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(databaseCommand, "@batchId", batchId);

            Database database = Cache.CurrentDatabase;
            DataSet dataSet = database.RetrieveDataSet(databaseCommand);
            if (dataSet.Tables.Count > 0)
            {
                StandingOrderBatch.Populate(dataSet);
                returnValue = true;
            }
            // Runs on both paths so that freshly loaded values, or the empty header, count as
            // unmodified.
            StandingOrderBatch.ClearChangeFlags();
            return returnValue;
        }
        #endregion // Populate

        #region Save
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.fees_pix_FeesStandingOrderBatchDetail_Save")]
        public bool Save()
        {
            bool returnValue = false;
            dataTableError = new DataTable();
            
            IDbCommand databaseCommand = createDatabaseCommandFromAttribute();
            databaseCommand.CommandType = CommandType.StoredProcedure;
            // The whole header and payer list go to the procedure as two XML parameters, along
            // with the current user's id.
            DatabaseCommandCreator.addCommandParameter(databaseCommand, "@standing_order_batch_xml", StandingOrderBatch.BuildBatchXML());
            DatabaseCommandCreator.addCommandParameter(databaseCommand, "@payers_xml", StandingOrderBatch.BuildPayersXML());
            DatabaseCommandCreator.addCommandParameter(databaseCommand, "@user_id", Cache.CurrentUser.UserID);

            using (DatabaseTransaction transaction = new DatabaseTransaction())
            {
                DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(databaseCommand);
                // Commits as soon as the procedure returns, before its results are read. The
                // method reports true whenever the call completes without throwing.
                transaction.Commit();

                returnValue = true;
                // The batch is rebuilt from what the procedure returns, so values set by the
                // database replace the edited in-memory copy.
                StandingOrderBatch = new SYMETRO.Entities.FeesStandingOrderBatchHeader();
                if (dataSet.Tables.Count > 0)
                {
                    StandingOrderBatch.Populate(dataSet);
                    // The third returned table holds error rows. It is kept only when non-empty;
                    // otherwise dataTableError stays the empty table set at the start.
                    if (dataSet.Tables[2].Rows.Count > 0)
                    {
                        dataTableError = dataSet.Tables[2];
                
                    }
                }
                StandingOrderBatch.ClearChangeFlags();
            }
            return returnValue;
        }
        #endregion

        #region Undo Changes
        public void UndoChanges()
        {
            // Reloads the batch by its own id, discarding unsaved edits. The result of Populate is
            // ignored, so a failed reload leaves an empty header.
            this.Populate(this.StandingOrderBatch.BatchId);
        }
        #endregion //Undo Changes

        #region AddNew
        public void AddNew()
        {
            StandingOrderBatch = new FeesStandingOrderBatchHeader();

            // A new batch starts with batch number 0.
            int batchNo = 0;
            StandingOrderBatch.BatchNoAttribute.Value = batchNo;
            // The new batch takes the status coded CREATED and the entry type coded "1" from the
            // fees cache.
            StandingOrderBatch.BatchStatusAttribute.Value = SYMETRO.Entities.FeesCache.BatchStatuss.ItemByCode("CREATED");
            StandingOrderBatch.TransactionEntryType = SYMETRO.Entities.FeesCache.GetTransactionBatchEnterBys().ItemByCode("1") as FeesBatchEnterBy;
            // Use the parameter's Transaction Type

            if (SYMETRO.Entities.FeesCache.ParameterStandingOrder != null && !SYMETRO.Entities.FeesCache.ParameterStandingOrder.TransactionTypeAttribute.IsNull)
            {
                // Reached only when a standing-order parameter exists and has a transaction type.
                // Otherwise TransactionType stays unset and the reference and ledger defaults
                // below are skipped.
                int transactionTypeId = SYMETRO.Entities.FeesCache.ParameterStandingOrder.TransactionTypeAttribute.Value.ID;
                StandingOrderBatch.TransactionType = SYMETRO.Entities.FeesCache.GetTransactionTypeSummarys().ItemByID(transactionTypeId) as FeesTransactionTypeSummary;
            }

            // Reference is default based on Transaction Type

            if (StandingOrderBatch.TransactionType != null)
            {
                // The reference comes from the transaction type's default. The GL account is
                // looked up only when that type names one.
                StandingOrderBatch.Reference = StandingOrderBatch.TransactionType.DefaultReference;
                if (!StandingOrderBatch.TransactionType.GlAccountIDAttribute.IsNull)
                {
                    int glAccountId = StandingOrderBatch.TransactionType.GlAccountIDAttribute.Value;
                    StandingOrderBatch.GlAccount = SYMETRO.Entities.FeesCache.GetGeneralLedgers().ItemByID(glAccountId) as FeesGeneralLedger;
                }
            }
            // Date defaults to today with no time part.
            StandingOrderBatch.TransactionDate = DateTime.Today.Date;
        }
        #endregion //AddNew

        #region GetNextBatchNo
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommandAttribute("fees_pix_FeesTransactionBatchDetail_GetNextBatchNo")]
        private int GetNextBatchNo()
        {
            int batchNo = 0;

            IDbCommand databaseCommand = this.createDatabaseCommandFromAttribute();
            databaseCommand.CommandType = CommandType.StoredProcedure;
            // batchNo is sent as an in/out parameter starting at 0 so the procedure can write the
            // next number back into it.
            DatabaseCommandCreator.addCommandParameter(databaseCommand, "@batchNo", batchNo, System.Data.ParameterDirection.InputOutput);

            Database database = Cache.CurrentDatabase;
            if (database.ExecuteNoResult(databaseCommand))
            {
                batchNo = (int)((System.Data.SqlClient.SqlParameter)databaseCommand.Parameters["@batchNo"]).Value;
            }
            else
            {
                // If execution reports failure, numbering falls back to 1. In either case the
                // number is also stored on the batch.
                batchNo = 1;
            }
            StandingOrderBatch.BatchNoAttribute.Value = batchNo;
            return batchNo;
        }
        #endregion //GetNextBatchNo

        #region RemovePayer
        public void RemovePayer(FeesBillPayerSummary paramPayer)
        {
            this.StandingOrderBatch.Payers.Remove(paramPayer);
            // Keeps TotalEntries from going below zero. For example, 3 becomes 2, 0 stays 0, and a
            // null count is set to 0.
            if (!this.StandingOrderBatch.TotalEntriesAttribute.IsNull)
            {
                if (this.StandingOrderBatch.TotalEntriesAttribute.Value >= 1)
                {
                    this.StandingOrderBatch.TotalEntriesAttribute.Value = this.StandingOrderBatch.TotalEntriesAttribute.Value - 1;
                }
                else
                {
                    this.StandingOrderBatch.TotalEntriesAttribute.Value = 0;
                }
            }
            else
            {
                this.StandingOrderBatch.TotalEntriesAttribute.Value = 0;
            }
        }
        #endregion //RemovePayer

        #region AddPayers
        public void AddPayers(FeesBillPayerSummarys paramPayers)
        {
            foreach (FeesBillPayerSummary payer in paramPayers.Value)
            {
                this.StandingOrderBatch.Payers.Append(payer);
                // Counts up once per appended payer. With a null count and two payers, the first
                // sets it to 1 and the second to 2.
                if (!this.StandingOrderBatch.TotalEntriesAttribute.IsNull)
                {
                    this.StandingOrderBatch.TotalEntriesAttribute.Value = this.StandingOrderBatch.TotalEntriesAttribute.Value + 1;
                }
                else
                {
                    this.StandingOrderBatch.TotalEntriesAttribute.Value = 1;
                }
            }
        }
        #endregion //AddPayers

    }
}
