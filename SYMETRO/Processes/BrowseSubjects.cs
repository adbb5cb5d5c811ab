/*
 * Loads two subject lookups for the homework screens: every subject, and the subjects the current
 * user teaches as of today. Like the homework browse, construction fails unless one of the four
 * homework rights is available. AllSubjects and SubjectsITeach stay null until GetSubjectDetails
 * has been called, so it must run before either list is read.
 */
using System;
using System.Collections.Generic;
using System.Data;

using SYMETRO.Entities;


namespace SYMETRO.Processes
{
    public sealed class BrowseSubjects : ProcessBase
    {
        #region Constants

        private const string SP_GET_SUBJECT_DETAILS = "symetro.sta_pix_BrowseSubjects_GetSubjectDetails";

        private const string VIEW_OWN = "ViewOwnHomework";
        private const string VIEW_ALL = "ViewAllHomework";
        private const string MANAGE_OWN = "ManageOwnHomework";
        private const string MANAGE_ALL = "ManageAllHomework";

        #endregion Constants

        #region Member Variable

        public List<LookupType> AllSubjects;
        public List<LookupType> SubjectsITeach;

        #endregion Member Variable

        public BrowseSubjects()
        {
            // This is the same four-right check as the homework browse, and any one right is
            // enough.
            if(!Cache.ProcessAvailable(VIEW_OWN) && !Cache.ProcessAvailable(VIEW_ALL) && !Cache.ProcessAvailable(MANAGE_OWN) && !Cache.ProcessAvailable(MANAGE_ALL))
                throw new ProcessUnavailableException("You do not have enough rights to view Homework");
        
        }

        #region Public Methods
        [DatabaseCommand(SP_GET_SUBJECT_DETAILS)]
        public void GetSubjectDetails()
        {
            using (IDbCommand cmd = base.createDatabaseCommandFromAttribute())  //create named database command completes SP name + loads params
            {
                cmd.CommandType = CommandType.StoredProcedure;
                // The time is dropped, so a call at 14:30 passes midnight of the same day as the
                // effective date.
                DatabaseCommandCreator.addCommandParameter(cmd, "@effective_date", DateTime.Now.Date);
                DatabaseCommandCreator.addCommandParameter(cmd, "@person_id", Cache.CurrentUser.PersonID);

                using (DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd))
                {
                    // Both lists are recreated on every call, so they are empty, not null, when
                    // the result set has an unexpected shape.
                    AllSubjects = new List<LookupType>();
                    SubjectsITeach = new List<LookupType>();
                    // Rows are read only when exactly two tables come back. Table 0 fills
                    // AllSubjects and table 1 fills SubjectsITeach. With one or three tables, both
                    // lists stay empty.
                    if (ds.Tables.Count == 2)
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            LookupType LT = new LookupType(dr);
                            AllSubjects.Add(LT);
                        }
                        foreach (DataRow dr in ds.Tables[1].Rows)
                        {
                            LookupType LT = new LookupType(dr);
                            SubjectsITeach.Add(LT);
                        }

                    }
                }

            }
        }

        #endregion Public Methods

    }
}
