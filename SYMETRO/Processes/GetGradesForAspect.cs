/*
 * Fetches the grade set and mark set for one aspect, and only for users who can view or manage
 * homework. The constructor throws if none of the four homework processes is available, so an
 * instance exists only for such users. GetGradesForAspectMethod then fills Results and IntResult.
 */
using System.Data;
using System.Collections.Generic;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    public sealed class GetGradesForAspect : ProcessBase
    {
        private const string SP_GET_GRADES_FOR_ASPECT    = "symetro.slg_pix_GetGradesetAndMarksetForAspect";

        private const string VIEW_OWN = "ViewOwnHomework";
        private const string VIEW_ALL = "ViewAllHomework";
        private const string MANAGE_OWN = "ManageOwnHomework";
        private const string MANAGE_ALL = "ManageAllHomework";

        public List<IIDCodeDescriptionEntity> Results;
        public IIDCodeDescriptionEntity IntResult;

        public GetGradesForAspect()
        {
            if (!Cache.ProcessAvailable(VIEW_OWN) && !Cache.ProcessAvailable(VIEW_ALL)
                && !Cache.ProcessAvailable(MANAGE_OWN) && !Cache.ProcessAvailable(MANAGE_ALL)) // Is user forbidden to view?
            {
                throw new ProcessUnavailableException("You do not have enough rights to view Homework");
            }
        }

        /// <summary>
        /// Get Grades and Marks for the given aspect
        /// </summary>
        /// <param name="aspect_id">Aspect Id</param>
        [DatabaseCommand(SP_GET_GRADES_FOR_ASPECT)]
        public void GetGradesForAspectMethod(int aspect_id)
        {
            using (IDbCommand cmd = createDatabaseCommandFromAttribute())
            {
                cmd.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(cmd, "@aspect_id", aspect_id);

                using (DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd))
                {
                    // Results is replaced on every call, so it is empty whenever the procedure
                    // does not return exactly two tables.
                    Results = new List<IIDCodeDescriptionEntity>();

                    if (ds.Tables.Count == 2)
                    {
                        foreach (DataRow dataRow in ds.Tables[0].Rows)
                        {
                            // Each row of the first table becomes a grade entry tagged G.
                            Results.Add(new HomeworkGrade(dataRow, "G"));
                        }
                        foreach (DataRow dataRow in ds.Tables[1].Rows)
                        {                            
                            // Each mark row overwrites IntResult, so the last row wins. With no
                            // rows, IntResult keeps the value from any earlier call.
                            IntResult = new HomeworkGrade(dataRow, "M");
                        }

                    }
                }
            }
        }
    }
}
