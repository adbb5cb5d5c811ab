//SYMETRO Types
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Summary description for CalendarCache.
    /// </summary>
    public sealed class CalendarCacheProcess : ProcessBase
    {
        #region constants

        /// <summary>
        /// Position of the event types table in the data set the stored procedure returns.
        /// </summary>
        private const int TABLE_EVENT_TYPES = 0;

		private const int TABLE_ARCHIVED_YEARS = 1;

        #endregion constants

        /// <summary>
        /// Private, so the class is only used through its static Populate method.
        /// </summary>
        private CalendarCacheProcess()
        {
        }

        /// <summary>
        /// Populates the calendar cache with all the event types
        /// </summary>
        [DatabaseCommandCreator.DatabaseCommandAttribute( "symetro.cal_pix_Calendar_populate_cache" )]
        public static void Populate()
        {
            System.Data.IDbCommand command = DatabaseCommandCreator.createDatabaseCommandFromAttribute( typeof(CalendarCacheProcess) );
            command.CommandType = System.Data.CommandType.StoredProcedure;

            // The database is queried only while the cache is uninitialised; otherwise the command
            // is built but never run.
            if ( !CalendarCache.Initialised )
            {
                System.Data.DataSet dataset = Entities.Cache.CurrentDatabase.RetrieveDataSet( command );
                // Event types and archived years are read by table position, so the procedure's
                // result order must match both constants.
                CalendarCache.PopulateEventTypes( dataset.Tables[TABLE_EVENT_TYPES] );
                CalendarCache.PopulateArchivedYears( dataset.Tables[TABLE_ARCHIVED_YEARS] );
            }
        }
    }
}
