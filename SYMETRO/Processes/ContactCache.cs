/*
 * Loads the contact lookup data into SYMETRO.Entities.ContactCache. Populate loads it once on
 * demand, and Repopulate loads it again on every call. Both paths run the load under the same
 * lock, so two threads never load at the same time.
 */
using SYMETRO.Entities;
using System.Data;

namespace SYMETRO.Processes
{
    public sealed class ContactCache : ProcessBase
    {
        private static object lockObject = new object();

        public static void Repopulate()
        {
            lock (lockObject)
            {
                populate();
            }
        }

        public static void Populate()
        {
            if (!SYMETRO.Entities.ContactCache.Initialised)
            {
                lock (lockObject)
                {
                    // Checked again inside the lock because another thread may have finished
                    // loading while this one waited.
                    if (!SYMETRO.Entities.ContactCache.Initialised)
                    {
                        populate();
                    }
                }
            }
        }

        [DatabaseCommand("symetro.sta_pix_get_contact_lookups")]
        private static void populate()
        {
            IDbCommand cmd = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(ContactCache));
            cmd.CommandType = CommandType.StoredProcedure;

            DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);
            SYMETRO.Entities.ContactCache.Populate(dataSet);
        }
    }
}
