/*
 * Loads the shared Entities.PersonCache from one stored procedure, either once on demand or again
 * on request, under one lock.
 */
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// This is the class to populate and maintain the PersonCache
    /// </summary>
    public sealed class PersonCache : ProcessBase
    {
        private static object lockObject = new object();

        public static void Populate()
        {
            // The unlocked test skips the lock once loaded, and the second test under the lock
            // stops a thread that waited from loading again.
            if (!SYMETRO.Entities.PersonCache.Initialised)
            {
                lock (lockObject)
                {
                    if (!SYMETRO.Entities.PersonCache.Initialised)
                    {
                        populate();
                    }
                }
            }

        }

        public static void Repopulate()
        {
            lock (lockObject)
            {
                populate();
            }
        }

        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.sta_pix_lookups_maintain_PersonCache")]
        private static void populate()
        {
            IDbCommand dbCommand;

            // populate is static, so the class type is passed instead of an instance.
            dbCommand = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(PersonCache));
            dbCommand.CommandType = CommandType.StoredProcedure;

            DataSet data = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
            // The full name is needed because PersonCache here resolves to this class.
            SYMETRO.Entities.PersonCache.Populate(data);
        }
    }
}
