/*
 * Searches and deletes student homework records. Building the object requires at least one of four
 * homework rights, checked against the cache. Search turns title, dates, creator, student and
 * subject into a stored procedure call and stores the rows in Homeworks. OnlyViewOwn forces the
 * creator filter to the current user. Delete runs a second procedure for a single homework ID. The
 * three flags are recomputed from Cache.ProcessAvailable on every read.
 */
using System;
using System.Data;
using System.Data.SqlTypes;

using SYMETRO.Entities;


namespace SYMETRO.Processes
{
    public sealed class BrowseStudentHomeworkDetails : ProcessBase
    {
        #region Constants

        private const string SP_SEARCH_HOMEWORK_DETAILS = "symetro.sta_pix_BrowseStudentHomeworkDetails_Search";
        private const string SP_DELETE_HOMEWORK_DETAILS = "symetro.sta_pix_BrowseStudentHomeworkDetails_Delete";
        
        private const string VIEW_OWN = "ViewOwnHomework";
        private const string VIEW_ALL = "ViewAllHomework";
        private const string MANAGE_OWN = "ManageOwnHomework";
        private const string MANAGE_ALL = "ManageAllHomework";

        #endregion Constants

        #region Property

        public StudentHomeworks Homeworks { get; private set; }

        /// <summary>
        /// True for a user with the view-own right but not the view-all right. Search relies on it
        /// to narrow results to that user's own homeworks.
        /// </summary>
        public bool OnlyViewOwn { get { return Cache.ProcessAvailable(VIEW_OWN) && !Cache.ProcessAvailable(VIEW_ALL); } }
        public bool OnlyManageOwn { get { return Cache.ProcessAvailable(MANAGE_OWN) && !Cache.ProcessAvailable(MANAGE_ALL); } }
        /// <summary>
        /// A user holding both manage rights gets ManageAll true and OnlyManageOwn false.
        /// </summary>
        public bool ManageAll { get { return Cache.ProcessAvailable(MANAGE_ALL); } }
        
        #endregion Property

        public BrowseStudentHomeworkDetails()
        {
            // Throws only when none of the four rights is available, so any one right is enough to
            // create the object.
            if (!Cache.ProcessAvailable(VIEW_OWN) && !Cache.ProcessAvailable(VIEW_ALL) && !Cache.ProcessAvailable(MANAGE_OWN) && !Cache.ProcessAvailable(MANAGE_ALL))
                throw new ProcessUnavailableException("You do not have enough rights to view Homework");
        
        }

        #region Public Methods

        [DatabaseCommand(SP_SEARCH_HOMEWORK_DETAILS)]
        public void Search(string title, DateTime startDate, DateTime dueDate, DateTime acadStartDate, DateTime acadEndDate, int createdBy, int studentId, int subjectId)
        {
            SqlDateTime sqlNullDate = SqlDateTime.Null;
            using (IDbCommand cmd = base.createDatabaseCommandFromAttribute())  //create named database command completes SP name + loads params
            {
                cmd.CommandType = CommandType.StoredProcedure;

                // Add parameters for the stored procedure
                DatabaseCommandCreator.addCommandParameter(cmd,"@title", title);
                // Boundary dates are passed as SQL null
                
                DatabaseCommandCreator.addCommandParameter(cmd, "@startdate", (startDate != Cache.DBMinDate.Date) ? startDate : sqlNullDate);
                // A due date equal to the date part of Cache.DBMaxDate is sent as SQL null,
                // leaving the end open. Any other due date is passed through unchanged. The start
                // date above follows the same rule against Cache.DBMinDate.
                DatabaseCommandCreator.addCommandParameter(cmd, "@duedate", (dueDate != Cache.DBMaxDate.Date) ? dueDate : sqlNullDate);
                // The academic year bounds are always sent as given, with no null substitution.
                DatabaseCommandCreator.addCommandParameter(cmd, "@acadStartDate", acadStartDate);
                DatabaseCommandCreator.addCommandParameter(cmd, "@acadEndDate", acadEndDate);

                // With view-own only, the createdBy argument is ignored and the current user's
                // PersonID is sent instead, so a caller cannot widen the search to other teachers.
                if (OnlyViewOwn) 
                {                
                    DatabaseCommandCreator.addCommandParameter(cmd, "@createdby", Cache.CurrentUser.PersonID);  // Ensure that we only return homeworks created by me
                }
                else
                {
                    DatabaseCommandCreator.addCommandParameter(cmd, "@createdby", createdBy);  // Search for homeworks for any teacher
                }

                DatabaseCommandCreator.addCommandParameter(cmd, "@studentid", studentId);
                DatabaseCommandCreator.addCommandParameter(cmd, "@subjectId", subjectId);

                //Command now built, execute the query and return the results in a data table
                using (DataTable dt = Cache.CurrentDatabase.RetrieveDataTable(cmd))
                {
                    // Homeworks is replaced on every search, so when nothing matches it is an
                    // empty collection rather than the previous results.
                    Homeworks = new StudentHomeworks(InformationDomainEnum.BrowseStudentHomeworkDetails);
                    if (dt.Rows.Count > 0)
                    {
                        Homeworks.Populate(InformationDomainEnum.BrowseStudentHomeworkDetails, dt.Rows);
                    }
                }
            }
        }

        [DatabaseCommand(SP_DELETE_HOMEWORK_DETAILS)]
        public bool Delete(int homeworkId)
        {
            bool result = false;
            using (IDbCommand cmd = base.createDatabaseCommandFromAttribute())  //create named database command completes SP name + loads params
            {
                cmd.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(cmd, "@homework_id", homeworkId);
                Cache.CurrentDatabase.ExecuteNoResult(cmd);
                // result is set only after ExecuteNoResult returns. If that call throws, the
                // exception propagates, so Delete either returns true or throws and never returns
                // false.
                result = true;

            }
            return result;

        }
        #endregion Public Methods

    }
}
