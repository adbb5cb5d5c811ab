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
        /// Initialised is set before loading, so it reads true even if Load then throws.
        /// </summary>
        public static void PopulateEventTypes(DataTable table)
        {
            initialised = true;
            eventTypes.Load(table);
        }
        /// <summary>
        /// Either populate call alone marks the cache as initialised.
        /// </summary>
        public static void PopulateArchivedYears(DataTable table)
        {
            initialised = true;
            archivedYears.Load(table);
        }
    }
}
