/*
 * Builds a detail report for the batches a caller places in BatchSummarys, using the chosen sort
 * and the include-updated-charges flag. Preview sends the batches as XML together with those
 * options, stores the result in Data, and snapshots the batches into CopyOfBatchSummarys. Update
 * sends the snapshotted batches with nonzero TotalEntries to a second procedure inside a
 * transaction. Preview must therefore succeed before Update; otherwise Update sends an empty or
 * stale list.
 */
using System;
using SYMETRO.Entities;
using System.Data;
using System.Runtime.CompilerServices;

namespace SYMETRO.Processes
{
    /// <summary>
    /// The fees charge batch detail report.
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Published)]
    public sealed class FeesChargeBatchReportDetail : ProcessBase
    {
        #region Declarations
        #region Private Attributes
        // Entity attributes
        /// <summary>
        /// The sortbatch.
        /// </summary>
        private EntityAttribute sortbatch = new EntityAttribute(InformationDomainEnum.I, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetChargeBatchSortWithinBatches));

        /// <summary>
        /// The include updated charges.
        /// </summary>
        private BoolAttribute includeUpdatedCharges = new BoolAttribute(InformationDomainEnum.I);
        /// <summary>
        /// The data.
        /// </summary>
        private DataSet data = new DataSet();
        #endregion

        #region Public Attributes
        // Entity declarations
        /// <summary>
        /// The batch summaries.
        /// </summary>
        public FeesBatchSummarys BatchSummarys = new FeesBatchSummarys(InformationDomainEnum.I);
        /// <summary>
        /// The copy of batch summaries.
        /// </summary>     
        public FeesBatchSummarys CopyOfBatchSummarys = new FeesBatchSummarys(InformationDomainEnum.I);
        #endregion

        #region Public Attribute accessors

        #endregion

        #region Public Properties

        /// <summary>
        /// The as cast gives null when no sort option is selected.
        /// </summary>
        public FeesChargeBatchSortWithinBatch Sortbatch { get { return sortbatch.Value as FeesChargeBatchSortWithinBatch; } }

        public bool IncludeUpdatedCharges 
        {
            get { return includeUpdatedCharges.Value; }
            set { includeUpdatedCharges.Value = value; }
        }

        public DataSet Data { get { return data; } }

        public EntityAttribute SortbatchAttribute { get { return sortbatch; } }
        public BoolAttribute IncludeUpdatedChargesAttribute { get { return includeUpdatedCharges; } }
        #endregion
        #endregion

        #region Constructors

        /// <summary>
        /// The fees charge batch detail report.
        /// </summary>
        public FeesChargeBatchReportDetail()
        {
            // Runs on every construction, so each new instance adds the settings-missing exception
            // type to the shared list again.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionSettingsMissing));
            initialiseAttributes();
        }
        
        /// <summary>
        /// initialise the attributes.
        /// </summary>
        public void initialiseAttributes()
        {
            // Populate cache if needed
            FeesCache.Populate();
        }
        #endregion

        #region Database Method's

        /// <summary>
        /// Updates dataset according to the search criteria  in database.
        /// </summary>
        /// <returns></returns>
        [DatabaseCommand("symetro.Fees_pix_FeesChargeBatchReportDetail_Preview")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSet Preview()
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            // Both options are read at call time, so they must be set before Preview.
            DatabaseCommandCreator.addCommandParameter(cmd, "@includeupdated", IncludeUpdatedChargesAttribute);
            DatabaseCommandCreator.addCommandParameter(cmd, "@sortid", SortbatchAttribute);
            // The XML reflects BatchSummarys as it is now; later changes to it reach Update only
            // after another Preview.
            DatabaseCommandCreator.addCommandParameter(cmd, "@batch_xml", BatchSummarys.GetBatchSummarySaveXMLContent());

            Database database = Cache.CurrentDatabase;
            try
            {
                // If RetrieveDataSet throws the settings-missing exception, data stays this new
                // empty set. The copy below is also not rebuilt, so Update would reuse the
                // previous snapshot.
                data = new DataSet();
                data = database.RetrieveDataSet(cmd);
                // The snapshot is rebuilt only after a successful retrieval, so it always matches
                // the batches behind the current Data.
                CopyOfBatchSummarys.Value.Clear();
                foreach (FeesBatchSummary item in BatchSummarys.Value)
                {
                    CopyOfBatchSummarys.Add(item);
                }
            }
            catch (FeesDatabaseExceptionSettingsMissing dbException)
            {
                Cache.StatusMessage(dbException.Message, UserMessageEventEnum.Error);
            }
            // Returns an empty DataSet after the caught exception; any other exception is not
            // caught and reaches the caller.
            return data;
        }

        /// <summary>
        /// updates the database with the changed report details.
        /// </summary>
        /// <returns></returns>
        [DatabaseCommand("symetro.Fees_pix_FeesChargeBatchReportDetail_Updated")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update()
        {
            // create a new collection
            FeesBatchSummarys ExportData = new FeesBatchSummarys(InformationDomainEnum.I);
            // populate the new collection from the copy
            // keeping only batches that have entries
            foreach (FeesBatchSummary item in CopyOfBatchSummarys.Value)
            {
                // Batches with no entries are left out. For example, a snapshot with TotalEntries
                // 5, 0 and 12 exports two batches.
                if (item.TotalEntries != 0)
                    ExportData.Add(item);
            }

            // Update the database
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@batch_xml", ExportData.GetBatchSummarySaveXMLContent());
            DatabaseCommandCreator.addCommandParameter(cmd, "@userId", Cache.CurrentUser.UserID);

          // There is no catch here: if ExecuteNoResult throws, Commit is skipped, the transaction
          // is disposed uncommitted, and the exception reaches the caller.
          using (DatabaseTransaction transaction = new DatabaseTransaction())
          {
            Database database = Cache.CurrentDatabase;
            database.ExecuteNoResult(cmd);
            transaction.Commit();
          }
        }

        #endregion
    }
}
