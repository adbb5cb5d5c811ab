using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    ///  class for populating the LOV cache for lookups maintenance. 
    /// </summary>
    public sealed class LookupMaintenanceCache : DatabaseCommandCreator
    {
        /// <summary>
        /// populates all lookup meta-data EntityCollection caches for lookups  
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_LookupMaintenanceCache_Populate")]
        public static void Populate()
        {
            // The check has no lock, so concurrent first calls may both run the procedure and
            // populate the cache.
            if (!SYMETRO.Entities.LookupMaintenanceCache.Initialised)
            {
                IDbCommand command = createDatabaseCommandFromAttribute(typeof(LookupMaintenanceCache));
                command.CommandType = CommandType.StoredProcedure;

                // retrieve the contents of the stored procedure into the cache
                DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(command);
                // The data set is handed to the entity-side cache of the same name, which is a
                // different class from this one.
                SYMETRO.Entities.LookupMaintenanceCache.Populate(dataSet);
            }
        }
    }
}
