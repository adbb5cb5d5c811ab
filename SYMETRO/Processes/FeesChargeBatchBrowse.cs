/*
 * Holds the search criteria for charge batches and loads matching batch summaries into
 * BatchSummarys through stored procedures, which callers read after Search or
 * SearchNonPostedBatches. Both searches first clear the collection. They fill it only when the
 * first result table has rows, then clear its change flag so freshly loaded rows do not count as
 * edits. DeleteBatch removes one batch inside a transaction when its status code allows it, and
 * shows any exception it catches through Cache.StatusMessage. The status pick lists come from the
 * static GetBatchStatus and GetBatchStatusForUpdateBill, which filter the cached batch statuses
 * and append two combined entries with negative IDs.
 */
using System;
using SYMETRO.Entities;
using System.Data;
using System.Runtime.CompilerServices;

namespace SYMETRO.Processes
{
    /// <summary>
    /// This class provides the functionality required by Charge Batch Browse
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Published)]
    public sealed class FeesChargeBatchBrowse : ProcessBase
    {

        #region Declarations

        #region Private Attributes

        private IntegerAttribute batchNoFrom = new IntegerAttribute(1, 999999, InformationDomainEnum.I);
        private IntegerAttribute batchNoTo = new IntegerAttribute(1, 999999, InformationDomainEnum.I);
        private StringAttribute description = new StringAttribute(0, 30, InformationDomainEnum.I);
        // Select status always includes 
        // two additional to Created/Changed and Created/Changed/Printed
        private EntityAttribute status = new EntityAttribute(InformationDomainEnum.I, new AbstractCollectionReference(GetBatchStatus));
        /// <summary>
        /// Shares the GetBatchStatus list with status, so it offers the same five cached codes plus
        /// the two combined entries.
        /// </summary>
        private EntityAttribute batchstatus = new EntityAttribute(InformationDomainEnum.I, new AbstractCollectionReference(GetBatchStatus));
        /// <summary>
        /// Uses the narrower list from GetBatchStatusForUpdateBill, which leaves out CLOSED and
        /// POSTED.
        /// </summary>
        private EntityAttribute batchStatusForUpdateBill = new EntityAttribute(InformationDomainEnum.I, new AbstractCollectionReference(GetBatchStatusForUpdateBill));
        private StringAttribute screenName = new StringAttribute(0, 30, InformationDomainEnum.I);
        #endregion

        #region Public Attributes

        /// <summary>
        /// Created once in the constructor and kept for the life of the process; each search
        /// replaces its contents, and DeleteBatch removes single entries from it.
        /// </summary>
        public FeesBatchSummarys BatchSummarys;

        #endregion

        #region Public Attribute accessors

        public EntityAttribute StatusAttribute { get { return status; } }
        public IntegerAttribute BatchNoFromAttribute { get { return batchNoFrom; } }
        public IntegerAttribute BatchNoToAttribute { get { return batchNoTo; } }
        public StringAttribute DescriptionAttribute { get { return description; } }
        public EntityAttribute BatchStatusAttribute { get { return batchstatus; } }
        public EntityAttribute BatchStatusForUpdateBillAttribute { get { return batchStatusForUpdateBill;} }
        #endregion

        #region Public Properties

        public FeesBatchStatus Status 
        { 
            // The as cast yields null when nothing is selected or the selected value is not a
            // FeesBatchStatus.
            get { return status.Value as FeesBatchStatus; } 
            set { status.Value = value; } 
        }

        public FeesBatchStatuss BatchStatus
        {
            get { return batchstatus.Value as FeesBatchStatuss; }
        }

        public FeesBatchStatuss BatchStatusForUpdateBill
        {
            get { return batchStatusForUpdateBill.Value as FeesBatchStatuss;}
        }

        public int BatchNoFrom 
        { 
            get { return batchNoFrom.Value; } 
            set { batchNoFrom.Value = value; } 
        }

        public int BatchNoTo 
        { 
            get { return batchNoTo.Value; } 
            set { batchNoTo.Value = value; } 
        }

        public string Description 
        { 
            get { return description.Value; } 
            set { description.Value = value; } 
        }

        public string ScreenName
        {
            get { return screenName.Value; }
            set { screenName.Value = value; }
        }
        #endregion

        #endregion

        #region Constructors
        /// <summary>
        /// FeesCache is populated here because GetBatchStatus and GetBatchStatusForUpdateBill build
        /// the status lists from FeesCache.BatchStatuss.
        /// </summary>
        public FeesChargeBatchBrowse()
        {
            // Populate caches
            LookupCache.Populate();
            FeesCache.Populate();

            // Instantiate Entities
            BatchSummarys = new FeesBatchSummarys(InformationDomainEnum.I);

        }
        #endregion

        #region Static Constructor

        //static constructor to register exception with Exception Handler, 
        //invoked when the FeesChargeBatchBrowse is loaded
        static FeesChargeBatchBrowse()
        {
            // A static constructor runs once per type, so this class adds the delete exception
            // type to the shared list only once, whatever the number of instances.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionDeleteCharge));
        }
        #endregion

        #region Database Method's

        /// <summary>
        /// search for charge batches based on search criteria
        /// </summary>
        [DatabaseCommand("symetro.fees_pix_FeesChargeBatchBrowse_Search")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Search()
        {

            // Clearing before the query means a search that returns no rows leaves an empty list
            // instead of the previous results.
            BatchSummarys.Value.Clear();
            // The command is paired with the DatabaseCommand attribute on this method; NoInlining
            // stops the JIT from merging Search into its caller.
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@batchNoFrom", batchNoFrom.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@batchNoTo", batchNoTo.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@description", description.Value);
            // A status must be selected before Search: if status.Value is null, reading Code
            // throws here. Picking a combined entry sends its slash-joined code, which the stored
            // procedure must recognise.
            DatabaseCommandCreator.addCommandParameter(cmd, "@status", status.Value.Code.ToString());
            DatabaseCommandCreator.addCommandParameter(cmd, "@screen", screenName);

            Database database = Cache.CurrentDatabase;
            DataSet result = database.RetrieveDataSet(cmd);

            // Only the first table of the result is read; with zero rows Populate is skipped and
            // the list stays empty.
            if (result.Tables[0].Rows.Count > 0)
            {
                BatchSummarys.Populate(result.Tables[0]);
            }

            // Marks the just-loaded rows as unchanged so they are not treated as pending edits.
            BatchSummarys.ClearChangeFlag();
        }

        /// <summary>
        /// search for charge batches to merge based on search criteria
        /// </summary>
        [DatabaseCommand("symetro.fees_pix_FeesChargeBatchBrowse_SearchNonPostedBatches")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SearchNonPostedBatches()
        {
            // Same flow as Search, but no status or screen parameter is sent, so only the number
            // range and description filter the query.
            BatchSummarys.Value.Clear();

            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@batchNoFrom", batchNoFrom.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@batchNoTo", batchNoTo.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@description", description.Value);

            Database database = Cache.CurrentDatabase;
            DataSet result = database.RetrieveDataSet(cmd);

            if (result.Tables[0].Rows.Count > 0)
            {
                BatchSummarys.Populate(result.Tables[0]);
            }

            BatchSummarys.ClearChangeFlag();
        }

        /// <summary>
        /// The deletes the batch.
        /// </summary>
        /// <param name="batchSummary">The batch summary.</param>
        /// <returns></returns>
        [DatabaseCommand("symetro.Fees_pix_FeesChargeBatchBrowse_Delete")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DeleteBatch(FeesBatchSummary batchSummary)
        {
            // Stays false on every path except a call to ExecuteNoResult that returns true.
            bool deleted = false;
            // Check if the batch is in use, if not  delete or not delete
            if (batchSummary.BatchStatus.CodeAttribute == null)
            {
                // A status without a code attribute is treated as not deletable and returns false
                // without any message to the user.
                return deleted;
            }
            // Only CREATED, CHANGED or PRINTED may be deleted. The comparison is exact and
            // case-sensitive, unlike the ToUpper matching in GetBatchStatus, so a code stored as
            // "Created" would fall to the in-use branch.
            if (batchSummary.BatchStatus.CodeAttribute.Value == "CREATED" || batchSummary.BatchStatus.CodeAttribute.Value == "CHANGED" || batchSummary.BatchStatus.CodeAttribute.Value == "PRINTED")
            {

                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(cmd, "@chargeBillBatchId", batchSummary.BatchId);
                // @deleted is an InputOutput parameter seeded with 0, but the method's result
                // comes from the return value of ExecuteNoResult.
                DatabaseCommandCreator.addCommandParameter(cmd, "@deleted", int.Parse("0"), ParameterDirection.InputOutput);
                DatabaseCommandCreator.addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);

                Database database = Cache.CurrentDatabase;
                try
                {
                    // If ExecuteNoResult throws, Commit is skipped and the transaction is disposed
                    // without committing before the catch blocks run.
                    using (DatabaseTransaction transaction = new DatabaseTransaction())
                    {
                        deleted = database.ExecuteNoResult(cmd);
                        transaction.Commit();
                        if (deleted)
                        {
                            // The batch leaves the in-memory list only after Commit, and
                            // ClearChangeFlag keeps that removal from counting as an unsaved edit.
                            BatchSummarys.Remove(batchSummary);
                            BatchSummarys.ClearChangeFlag();
                        }
                    }
                }
                catch (FeesDatabaseExceptionDeleteCharge dbException)
                {
                    // The specific delete exception is caught before the general one. Either way,
                    // deleted keeps whatever ExecuteNoResult returned before the throw, so it is
                    // false when that call itself failed.
                    Cache.StatusMessage(dbException.Message, UserMessageEventEnum.Error);
                }
                catch (Exception ex)
                {
                    Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
                }
                return deleted;
            }
            else
            {
                // Any other status, for example CLOSED or POSTED, gets the in-use message and a
                // false result, with no database call.
                deleted = false;
                // Display a message, and do not delete the batch
                Cache.StatusMessage("The Batch is in use. Hence cannot be deleted",
                            UserMessageEventEnum.Error);
            }
           
            return deleted;
        }
        #endregion

        #region Public General Methods

        /// <summary>
        /// Used to read the available Lookup data, and to populate a collection used in Search.
        /// </summary>
        /// /// <remarks>
        /// Includes to additional statuses to search only CreatedOrChanged or CreatedChangedOrPrinted Batches
        /// </remarks>
        /// <returns>the collection of entities for lookup</returns>
        public static AbstractCollection GetBatchStatus()
        {
            // Keeps cached statuses whose upper-cased code is CREATED, CHANGED, CLOSED, PRINTED or
            // POSTED, in cache order, then appends the two combined entries. For example, a cache
            // holding PRINTED, then CREATED, gives PRINTED, CREATED, Created/Changed,
            // Created/Changed/Printed. A null code value makes ToUpper throw.
            AbstractCollection col = new AbstractCollection();
            foreach (FeesBatchStatus lookUp in SYMETRO.Entities.FeesCache.BatchStatuss)
            {
                if (lookUp.CodeAttribute.Value.ToUpper() == "CREATED")
                {
                    col.Add(lookUp);
                }
                if (lookUp.CodeAttribute.Value.ToUpper() == "CHANGED")
                {
                    col.Add(lookUp);
                }
                if (lookUp.CodeAttribute.Value.ToUpper() == "CLOSED")
                {
                    col.Add(lookUp);
                }
                if (lookUp.CodeAttribute.Value.ToUpper() == "PRINTED")
                {
                    col.Add(lookUp);
                }
                if (lookUp.CodeAttribute.Value.ToUpper() == "POSTED")
                {
                    col.Add(lookUp);
                }

            }
            // These entries are new objects on every call, not cache members. IDs -1 and -2 and
            // the slash-joined codes are what tell them apart from the cached statuses.
            SYMETRO.Entities.FeesBatchStatus updatedCreatedStatus = new SYMETRO.Entities.FeesBatchStatus();
            updatedCreatedStatus.CodeAttribute.Value = "CREATED/CHANGED";
            updatedCreatedStatus.IDAttribute.Value = -1;
            updatedCreatedStatus.DescriptionAttribute.Value = "Created/Changed";
            updatedCreatedStatus.ActiveAttribute.Value = true;
            col.Add(updatedCreatedStatus);
            updatedCreatedStatus = new SYMETRO.Entities.FeesBatchStatus();
            updatedCreatedStatus.CodeAttribute.Value = "CREATED/CHANGED/PRINTED";
            updatedCreatedStatus.IDAttribute.Value = -2;
            updatedCreatedStatus.DescriptionAttribute.Value = "Created/Changed/Printed";
            updatedCreatedStatus.ActiveAttribute.Value = true;
            col.Add(updatedCreatedStatus);
            return col;
        }

        /// <summary>
        /// Same construction as GetBatchStatus, but only CREATED, CHANGED and PRINTED are taken
        /// from the cache before the same two combined entries are appended.
        /// </summary>
        public static AbstractCollection GetBatchStatusForUpdateBill()
        {
            AbstractCollection col = new AbstractCollection();
            foreach (FeesBatchStatus lookUp in SYMETRO.Entities.FeesCache.BatchStatuss)
            {
                //if batch status not equal to posted and closed, then it will add to the col.
                if (lookUp.CodeAttribute.Value.ToUpper() == "CREATED")
                {
                    col.Add(lookUp);
                }
                if (lookUp.CodeAttribute.Value.ToUpper() == "CHANGED")
                {
                    col.Add(lookUp);
                }
                if (lookUp.CodeAttribute.Value.ToUpper() == "PRINTED")
                {
                    col.Add(lookUp);
                }
            }
            SYMETRO.Entities.FeesBatchStatus updatedCreatedStatus = new SYMETRO.Entities.FeesBatchStatus();
            updatedCreatedStatus.CodeAttribute.Value = "CREATED/CHANGED";
            updatedCreatedStatus.IDAttribute.Value = -1;
            updatedCreatedStatus.DescriptionAttribute.Value = "Created/Changed";
            updatedCreatedStatus.ActiveAttribute.Value = true;
            col.Add(updatedCreatedStatus);
            updatedCreatedStatus = new SYMETRO.Entities.FeesBatchStatus();
            updatedCreatedStatus.CodeAttribute.Value = "CREATED/CHANGED/PRINTED";
            updatedCreatedStatus.IDAttribute.Value = -2;
            updatedCreatedStatus.DescriptionAttribute.Value = "Created/Changed/Printed";
            updatedCreatedStatus.ActiveAttribute.Value = true;
            col.Add(updatedCreatedStatus);
            return col;
        }
        #endregion

        #region Business Rule Methods

        #region Validations

        /// <summary>
        /// Checks batchNoFrom, batchNoTo and description in that order and returns false at the
        /// first invalid one; status and screenName are not part of this check.
        /// </summary>
        public bool valid()
        {
            // validations made here
            bool isValid = true;

            if (!batchNoFrom.Valid())
            {
                isValid = false;
                return isValid;
            }
            if (!batchNoTo.Valid())
            {
                isValid = false;
                return isValid;
            }
            if (!description.Valid())
            {
                isValid = false;
                return isValid;
            }
            return isValid;
        }

        #endregion

        #endregion
    }
}
