/*
 * Loads the fees configuration settings by running the stored procedure named on Populate and
 * handing the first returned row to the entities-side static FeesConfigurationCache.
 */
using System.Data;
using System.Data.SqlClient;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Global fees cache manager.
    /// </summary>
    public sealed class FeesConfigurationCache : DatabaseCommandCreator
    {
        /// <summary>
        /// Populates the global / static entity.
        /// </summary>
        [DatabaseCommandAttribute("symetro.fees_pix_Fees_ConfigurationCache")]
        public static void Populate()
        {
            IDbCommand command = createDatabaseCommandFromAttribute(typeof(FeesConfigurationCache));
            command.CommandType = CommandType.StoredProcedure;

            DataTable dataset = Cache.CurrentDatabase.RetrieveDataTable(command);
            // Only the first row is read; an empty result table makes this indexer throw before
            // the cache is touched.
            SYMETRO.Entities.FeesConfigurationCache.Populate(dataset.Rows[0]);
        }
    }
}
