/*
 * Loads the preference details of one application through a stored procedure after checking that
 * the user may run the process; the result is held as an ApplicationPreference entity, which the
 * property exposes and each load replaces.
 */
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions.Statutory;
using System.Data;
using System.Runtime.CompilerServices;

namespace SYMETRO.Processes.Admissions.Statutory
{
    public class ViewApplicationDetailProcess : ProcessBase
    {
        public static string PROCESSNAME = "ADMRoutinesImportADT";
        private const string m_ConstLoadProcedure = "symetro.adm_pix_ViewApplicationDetails_GetApplicationPreferenceDetails";
        private Database m_Database;
        /// <summary>
        /// Starts as an empty entity so the property never returns null before the first load.
        /// </summary>
        private ApplicationPreference m_ApplicationPreference = new ApplicationPreference();

        /// <summary>
        /// Constructor
        /// </summary>
        public ViewApplicationDetailProcess()
        {
            // Permission is checked before any database object is created, so an unauthorised user
            // fails first.
            CheckProcessPermission();
            m_Database = Database.CreateDatabase(Cache.CurrentUser.Signature);
            m_Database.SetCacheUser(Cache.CurrentDatabase, false);
        }

        /// <summary>
        /// Get application preference details 
        /// </summary>
        /// <param name="applicationID">application id</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand(m_ConstLoadProcedure)]
        public void GetApplicationPreferenceDetails(int applicationID)
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@application_id", applicationID);
            // Uses this process's own database object rather than Cache.CurrentDatabase.
            DataSet ds = m_Database.RetrieveDataSet(cmd);
            // Each call replaces the held entity with one built from the returned dataset.
            m_ApplicationPreference = new ApplicationPreference(ds);
        }

        private void CheckProcessPermission()
        {
            if (!Cache.ProcessAvailable(PROCESSNAME))
            {
                throw (new ProcessUnavailableException(PROCESSNAME));
            }
        }

        /// <summary>
        ///  application preference entity
        /// </summary>
        public ApplicationPreference ApplicationPreference
        {
            get { return m_ApplicationPreference; }
        }
    }
}
