using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    ///  class for populating the lookup cache. 
    /// </summary>
    public sealed class LookupCache : DatabaseCommandCreator
    {
        private static object lockObject = new object();

        /// <summary>
        /// populates the lookup cache if it has not been populated yet
        /// </summary>
        public static void Populate()
        {
            // Double-checked: the outer test skips the lock once the cache is filled, and the
            // inner test stops a second thread that waited on the lock from loading again.
            if (!SYMETRO.Entities.LookupCache.Initialised)
            {
                lock (lockObject)
                {
                    if (!SYMETRO.Entities.LookupCache.Initialised)
                    {
                        populate();
                    }
                }
            }
        }

        /// <summary>
        /// populates the lookup cache again
        /// </summary>
        public static void Repopulate()
        {
            // Always reloads, even when the cache is already filled, and shares the same lock so
            // it cannot overlap a first populate.
            lock (lockObject)
            {
                populate();
            }
        }

        /// <summary>
        /// NoInlining keeps this method as its own stack frame, so the attribute holding the
        /// procedure name can be found from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_Lookups_MaintainCache_705")]
        private static void populate()
        {
            IDbCommand command = createDatabaseCommandFromAttribute(typeof(LookupCache));
            command.CommandType = CommandType.StoredProcedure;

            // retrieve the contents of the stored procedure into the cache
            DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(command);
            SYMETRO.Entities.LookupCache.Populate(dataSet);
        }
    }
}
