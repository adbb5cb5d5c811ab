using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
    #region ViewAuditLogReport class
    /// <summary>
    /// Summary description for ViewAuditLogReport class 
    /// </summary>
    public class ViewAuditLogReport : BaseHtmlReport
	{
        #region Constants
        /// <summary>
        /// Process identifier
        /// </summary>
        new public const string PROCESS_NAME = "DinnerMoney.ViewAuditLogReport";
        #endregion

        #region Constructor
        /// <summary>
        /// ViewAuditLogReport class constructor
        /// </summary>
        public ViewAuditLogReport()
            : base("AuditLogReport")
		{
            // The users in the audit log are loaded into the cache when the report is built, so
            // they can be chosen before Load runs; this puts a database call in the constructor.
            loadUsers();
        }
        #endregion

        #region Database load users method
        /// <summary>
        /// Loads users from the database that appear in the audit log
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewAuditLogReport_LoadUsers")]
        private void loadUsers()
        {
            // Setup command from attribute
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();

            // Set command type
            dbCommand.CommandType = CommandType.StoredProcedure;

            // Execute command
            DataTable auditUsers = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(dbCommand);

            // Populate details in the cache
            SYMETRO.Entities.DinnerMoney.Cache.PopulateAuditUsers(auditUsers);
        }
        #endregion

        #region Database load method
        /// <summary>
        /// Loads XML detail from the database for an Audit Log report
        /// </summary>
        /// <param name="startDate">Start date</param>
        /// <param name="endDate">End date</param>
        /// <param name="auditTypes">Audit types</param>
        /// <param name="auditUsers">Audit users</param>
        /// <param name="orderBy">Order by</param>
        /// <returns>Boolean value indicating whether it was successfully read</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewAuditLogReport_Load")]
        public bool Load(DateTime startDate, DateTime endDate, ReadOnlyCollection<AuditType> auditTypes,
            ReadOnlyCollection<AuditUser> auditUsers, string orderBy)
        {
            // Validate arguments
            if (auditTypes == null)
                throw new ArgumentNullException("auditTypes");
            // Unlike the group selection reports, every argument here is required and none has a
            // default.
            if (auditUsers == null)
                throw new ArgumentNullException("auditUsers");
            if (orderBy == null)
                throw new ArgumentNullException("orderBy");

            // Initialisation
            bool success = false;

            // Setup command from attribute
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();

            // Set command type
            dbCommand.CommandType = CommandType.StoredProcedure;

            // Set command parameters
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@start_date", startDate);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@end_date", endDate);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@audit_types_XML", Utilities.SerializeAuditTypes(auditTypes));
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@audit_users_XML", Utilities.SerializeAuditUsers(auditUsers));
            // The sort order string goes to the stored procedure unchanged.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@order_by", orderBy);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);

            // Start transaction
            using (DatabaseTransaction transaction = new DatabaseTransaction())
            {
                // Execute command
                Object retValue = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveScalar(dbCommand);

                // Commit transaction
                transaction.Commit();

                // Store XML
                reportDocument.LoadXml(retValue != null ? retValue.ToString() : null);

                // Replace any 'special' texts
                Utilities.ReplaceAllTexts(reportDocument);

                // Set only after a successful load; failures throw rather than returning false.
                success = true;
            }

            // Return success flag
            return success;
        }
        #endregion
	}
    #endregion
}
