/*
 * Loads four lookup lists from stored procedures through Cache.CurrentDatabase, one static class
 * per list, and keeps each for the life of the process. Populate loads a list only the first time.
 * It checks without the lock, then checks again inside it, so two threads arriving together still
 * query once. Repopulate always reloads under the same lock. UDFCache hands its result to the
 * entity cache of the same name. The other three keep it in a static field that their getter
 * returns, which stays null until the first load.
 */
using System.Data;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Loads the user-defined field definitions once, as the other cache loaders do.
    /// </summary>
    public sealed class UDFCache : ProcessBase
    {
        /// <summary>
        /// Shared by Repopulate and Populate, so a reload and a first load never run populate at
        /// once. Each class has its own lock, so loading one list does not hold up another.
        /// </summary>
        private static object lockObject = new object();

        /// <summary>
        /// Reloads whether or not the list is loaded. A Populate that is waiting on the lock
        /// meanwhile finds the list loaded at its second check and skips.
        /// </summary>
        public static void Repopulate()
        {
            lock (lockObject)
            {
                populate();
            }
        }

        public static void Populate()
        {
            // The check outside the lock lets the usual already-loaded call return without
            // locking. The check inside stops a second thread that also saw the list unloaded from
            // querying again.
            if (!SYMETRO.Entities.UDFCache.Initialised)
            {
                lock (lockObject)
                {
                    if (!SYMETRO.Entities.UDFCache.Initialised)
                    {
                        populate();
                    }
                }
            }
        }

        /// <summary>
        /// Inside this class the bare name UDFCache means this process class, which is why the
        /// entity cache is always written in full. typeof(UDFCache) below is likewise this class,
        /// the one whose populate carries the attribute.
        /// </summary>
        [DatabaseCommand("symetro.sta_pix_get_udf_definitions")]
        private static void populate()
        {
            IDbCommand cmd = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(UDFCache));
            cmd.CommandType = CommandType.StoredProcedure;

            // The whole data set, every table of it, goes to the entity cache, which decides what
            // Initialised reports.
            DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);
            SYMETRO.Entities.UDFCache.Populate(dataSet);
        }
    }

    /// <summary>
    /// Loads the agency types (doctors' surgeries, social services...) once.
    /// </summary>
    public sealed class AgencyCache : ProcessBase
    {
        private static object lockObject = new object();
        /// <summary>
        /// Null means not yet loaded. Populate tests exactly this, so the field is only ever set to
        /// a built collection.
        /// </summary>
        private static AgencyTypes agencyTypes;

        public static void Repopulate()
        {
            lock (lockObject)
            {
                populate();
            }
        }

        public static void Populate()
        {
            if (agencyTypes == null)
            {
                lock (lockObject)
                {
                    if (agencyTypes == null)
                    {
                        populate();
                    }
                }
            }
        }

        /// <summary>The agency types, or null before the cache is populated.</summary>
        public static AbstractCollection GetAgencyTypes()
        {
            // Does not load on demand, so callers call Populate first.
            return agencyTypes;
        }

        [DatabaseCommand("symetro.sta_pix_get_agency_lookups")]
        private static void populate()
        {
            IDbCommand cmd = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(AgencyCache));
            cmd.CommandType = CommandType.StoredProcedure;

            DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);
            // When the procedure returns no table, an empty DataTable still gives a non-null
            // collection. Later Populate calls therefore do not query again.
            agencyTypes = new AgencyTypes(dataSet.Tables.Count > 0 ? dataSet.Tables[0] : new DataTable());
        }
    }

    /// <summary>
    /// Loads the kinds of nursery care provision (the free entitlement, extended hours...) once.
    /// </summary>
    public sealed class NurseryCareProvisionCache : ProcessBase
    {
        private static object lockObject = new object();
        private static CodeDescriptionCollection provisionTypes;

        public static void Repopulate()
        {
            lock (lockObject)
            {
                populate();
            }
        }

        public static void Populate()
        {
            if (provisionTypes == null)
            {
                lock (lockObject)
                {
                    if (provisionTypes == null)
                    {
                        populate();
                    }
                }
            }
        }

        /// <summary>The provision types, or null before the cache is populated.</summary>
        public static AbstractCollection GetProvisionTypes()
        {
            return provisionTypes;
        }

        [DatabaseCommand("symetro.sta_pix_get_nursery_care_provision_types")]
        private static void populate()
        {
            IDbCommand cmd = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(NurseryCareProvisionCache));
            cmd.CommandType = CommandType.StoredProcedure;

            // If the query throws, the assignment below never runs. The field keeps its old value,
            // or stays null so the next Populate tries again.
            DataTable table = Cache.CurrentDatabase.RetrieveDataTable(cmd);
            provisionTypes = new CodeDescriptionCollection(table, "provision_type_id");
        }
    }

    /// <summary>
    /// Loads the schools students can have a history at once.
    /// </summary>
    public sealed class SchoolCache : ProcessBase
    {
        private static object lockObject = new object();
        private static CodeDescriptionCollection schools;

        public static void Repopulate()
        {
            lock (lockObject)
            {
                populate();
            }
        }

        public static void Populate()
        {
            if (schools == null)
            {
                lock (lockObject)
                {
                    if (schools == null)
                    {
                        populate();
                    }
                }
            }
        }

        /// <summary>The schools, or null before the cache is populated.</summary>
        public static AbstractCollection GetSchools()
        {
            return schools;
        }

        [DatabaseCommand("symetro.sta_pix_get_schools")]
        private static void populate()
        {
            IDbCommand cmd = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(SchoolCache));
            cmd.CommandType = CommandType.StoredProcedure;

            DataTable table = Cache.CurrentDatabase.RetrieveDataTable(cmd);
            schools = new CodeDescriptionCollection(table, "school_id");
        }
    }
}
