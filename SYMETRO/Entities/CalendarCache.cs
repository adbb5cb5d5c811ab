using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Shared static cache of event types and archived years for the whole process; every caller
    /// sees the same collections.
    /// </summary>
    public class CalendarCache
    {
        const int TABLE_TYPES = 1;
        const int TABLE_ARCHIVED_YEARS = 2;
        static bool initialised = false;

        static EventTypes eventTypes = new EventTypes();

        static EventInstances archivedYears = new EventInstances();

        public static bool Initialised
        {
            get
            {
                return initialised;
            }
        }

        public static EventTypes EventTypes
        {
            get
            {
                return eventTypes;
            }
        }

        public static EventInstances ArchivedYears
        {
            get
            {
                return archivedYears;
            }
        }

        /// <summary>
        /// Loads the event types alone; the cache is initialised only once the archived years are
        /// loaded as well.
        /// </summary>
        public static void PopulateEventTypes(DataTable table)
        {
            eventTypes.Load(table);
        }
        /// <summary>
        /// Called after PopulateEventTypes, it marks the cache as initialised.
        /// </summary>
        public static void PopulateArchivedYears(DataTable table)
        {
            initialised = true;
            archivedYears.Load(table);
        }
    }
}
