using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Get a list of BAV batches for browser.
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Public)]
    public sealed class BAVAddressBrowser : ProcessBase
    {
        /// <summary>
        /// Stored procedure
        /// </summary>
        private const string conPROC_POPULATE_BROWSER = "symetro.bav_pix_Browser_SearchBatches";

        /// <summary>
        /// Parameters
        /// </summary>
        private static readonly string PARAMCATEGORY = "@category_id";

        /// <summary>
        /// Process name.
        /// </summary>
        private const string PROCESSNAME = "BAVAddressDetail";

        /// <summary>
        /// Returns a list of records for the browser grid
        /// </summary>
        [DatabaseCommand(conPROC_POPULATE_BROWSER)]
        public void SearchReturn(int category_id)
        {
            // The command text comes from the DatabaseCommand attribute on this method, so
            // renaming the procedure constant changes what runs here.
            System.Data.IDbCommand cmdDb = createDatabaseCommandFromAttribute();
            cmdDb.CommandType = System.Data.CommandType.StoredProcedure;
            cmdDb.CommandTimeout = 600;
            DatabaseCommandCreator.addCommandParameter(cmdDb, PARAMCATEGORY, category_id);
            System.Data.DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(cmdDb);
            // A fresh empty collection is assigned before the row check, so a search with no
            // matches clears earlier results and leaves BavBatches empty rather than null.
            BavBatches = new BAVBatches();
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                // Only the first result table is read; any further tables from the procedure are
                // ignored.
                BavBatches.Populate(dataSet.Tables[0]);
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public BAVAddressBrowser()
        {
            // Ensure we have permission to use this process
            if (!Cache.ProcessAvailable(PROCESSNAME))
            {
                // Permission is checked against the detail process name, not this class's name, so
                // access to the browser follows access to BAVAddressDetail.
                throw new ProcessUnavailableException(PROCESSNAME);
            }
            // Runs only after the permission check passes, so an unavailable process never
            // populates the cache.
            BAVCache.Populate();
        }

        /// <summary>
        /// Batches of addresses to process
        /// </summary>
        public BAVBatches BavBatches;
    }
}
