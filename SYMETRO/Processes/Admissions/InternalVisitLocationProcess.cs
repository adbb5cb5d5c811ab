using System.Data;

using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes.Admissions
{
    /// <summary>
    /// The process allows the creation of a school visit from a specific internal location within the 
    /// school (room, hall or grounds) and the maintenance of those locations.
    /// <para>
    /// Due to the complexities of Rooms and Grounds, the location maintenance is restricted to 
    /// the creation and deletion of rooms (the data of which is retrieve for use in creating the location),
    /// and deletion (or to be strictly accurate end-dating) of grounds. A ground location may be renamed
    /// and the renaming saved with the parent, the others must have been added from 
    /// within the school space setup to be added as locations.
    /// </para>
    /// </summary>
    public sealed class InternalVisitLocationProcess : ProcessBase
    {
        #region Private attributes and constants
        /// <summary>
        /// One shared instance is created by the static constructor, so cached locations and rooms
        /// are shared by all callers.
        /// </summary>
        private static InternalVisitLocationProcess instance;
        private InternalVisitLocations visitLocations;
        private RoomSummarys roomSummarys;

        #endregion

        #region Public properties

        public static InternalVisitLocationProcess Instance
        {
            get { return InternalVisitLocationProcess.instance; }
        }

        #endregion

        #region Constructor

        #endregion


        #region Public methods

        /// <summary>
        /// Create the internal location
        /// </summary>
        /// <param name="visitLocation"></param>
        [DatabaseCommand("symetro.adm_pix_visits_save_internal_visit_location")]
        public void CreateVisitLocation(InternalVisitLocation visitLocation)
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            addCommandParameter(cmd, "@room_id", visitLocation.Room.ID);
            using (DatabaseTransaction transaction = new DatabaseTransaction())
            {
                Cache.CurrentDatabase.ExecuteNoResult(cmd);
                transaction.Commit();
            }
            // Dropping the cache forces the next GetVisitLocations(false) to reload and include
            // the new location.
            this.visitLocations = null;
        }

        public InternalVisitLocations GetVisitLocations()
        {
            return this.GetVisitLocations(true);
        }

        private RoomSummarys GetRoomSummarys(bool repopulate)
        {
            if (repopulate || this.roomSummarys == null)
            {
                ViewRoomDetails details = new ViewRoomDetails();
                // The campus filter uses the location coded ALL, so rooms from every campus are
                // loaded.
                int campus = SYMETRO.Entities.RoomSummary.RoomLocations.ItemByCode("ALL").ID;
                this.roomSummarys = details.GetRooms(Cache.WildcardAny, Cache.WildcardAny, campus);
            }
            return this.roomSummarys;
        }
            /// <summary>
        /// Get the collection of internal locations for the school
        /// </summary>
        /// <returns></returns>
        [DatabaseCommand("symetro.adm_pix_visits_select_internal_visit_locations")]
        internal InternalVisitLocations GetVisitLocations(bool repopulate)
        {
            if(repopulate || this.visitLocations == null)
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;

                DataTable locationTable = Cache.CurrentDatabase.RetrieveDataTable(cmd);
                // Rooms are first taken from cache to avoid a reload.
                this.visitLocations = new InternalVisitLocations(this.GetRoomSummarys(false));
                try
                {
                    this.visitLocations.Populate(locationTable);
                }
                catch (NoNullAllowedException)
                {
                    visitLocations = new InternalVisitLocations(this.GetRoomSummarys(true));
                    this.visitLocations.Populate(locationTable);
                }
            }
            return this.visitLocations;
        }
        #endregion

        static InternalVisitLocationProcess()
        {
            instance = new InternalVisitLocationProcess();
            // Registered once per application domain, since a static constructor runs only once.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DuplicateVisitLocationException));
        }
    }
}
