/*
 * Backs an enrolment status browse. The constructor loads the lookup cache, creates an empty
 * criterion and registers DatabaseExceptionIsPartnershipStudent. Populate fills the public
 * students list from a stored procedure filtered by surname, forename, gender and status.
 * PopulateEnrolmentstatus loads the available statuses and binds them as the valid values of a new
 * StudentEnrolmentStatus's status attribute.
 */
using System.Data;

using SYMETRO.Entities;


namespace SYMETRO.Processes
{
    /// <summary>
    /// Summary description for BrowseEnrolmentStatus.
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.PublicMethods)]
    public sealed class BrowseEnrolmentStatus: AbstractProcess
    {
        public StudentEnrolmentSummarys students;
        public EnrolmentStatusBrowse criterion;
        private AbstractCollection _pruEnrolmentStatusList;
        public StudentEnrolmentStatus EnrolmentStatus;

        public BrowseEnrolmentStatus()
        {
            LookupCache.Populate();
            criterion = new EnrolmentStatusBrowse();
            // Adds the exception type to DatabaseException's registry each time an instance is
            // constructed.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionIsPartnershipStudent));
        }

        [DatabaseCommand("symetro.sta_pix_BrowseEnrolmentStatus_Populate")]
        public void Populate(string surname, string forename, string gender, string enrolStatus)
        {
            IDbCommand cmd = base.createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            // Unlike the other browse processes, these four values are passed exactly as given,
            // with no wildcard replacement.
            DatabaseCommandCreator.addCommandParameter(cmd, "@surname",   surname);
            DatabaseCommandCreator.addCommandParameter(cmd, "@forename",  forename);
            DatabaseCommandCreator.addCommandParameter(cmd, "@gender",    gender);
            DatabaseCommandCreator.addCommandParameter(cmd, "@enrolStatus", enrolStatus);
            Database db = Cache.CurrentDatabase;
            DataSet ds = db.RetrieveDataSet(cmd);
            // students is replaced on every call, so when no rows come back it is empty rather
            // than null. Only table 0 is read.
            students = new StudentEnrolmentSummarys();
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    students.Add(new StudentEnrolmentSummary(row));
                }
            }
        }

        [DatabaseCommand("symetro.sta_pix_BrowseEnrolmentProvider_Populate")]
        public void PopulateEnrolmentstatus()
        {
            IDbCommand cmd = base.createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DataTable dt = Cache.CurrentDatabase.RetrieveDataTable(cmd);
            if (dt.Rows.Count > 0)
            {
                // EnrolmentStatus and the status list are set only when at least one row returns.
                // With an empty table both keep their earlier values, which are null before the
                // first successful call.
                EnrolmentStatus = new StudentEnrolmentStatus();
                _pruEnrolmentStatusList = new DRAVITECEnrolmentStatuses(dt);
                // The delegate points at getPruEnrolmentStatusList, so the attribute reads
                // whatever _pruEnrolmentStatusList holds each time it asks for valid values.
                EnrolmentStatus.EnrolStatusAttribute.ValidValuesDelegate = new AbstractCollectionReference(getPruEnrolmentStatusList);
            }
        }

        private AbstractCollection getPruEnrolmentStatusList()
        {
            return _pruEnrolmentStatusList;
        }
    }
}
