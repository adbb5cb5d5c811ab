using System;
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
    #region ViewCostIncomeSummaryReport class
    /// <summary>
    /// Summary description for ViewCostIncomeSummaryReport class 
    /// </summary>
    public class ViewCostIncomeSummaryReport : BaseHtmlReport
	{
        #region Constants
        /// <summary>
        /// Process identifier
        /// </summary>
        new public const string PROCESS_NAME = "DinnerMoney.ViewCostIncomeSummaryReport";
        #endregion

        #region Constructor
        /// <summary>
        /// ViewCostIncomeSummaryReport class constructor
        /// </summary>
        public ViewCostIncomeSummaryReport()
            : base("CostIncomeSummaryReport")
		{}
        #endregion

        #region Database load method
        /// <summary>
        /// Loads XML detail from the database for a Cost Income Summary report
        /// </summary>
        /// <param name="startDate">Start date</param>
        /// <param name="endDate">End date</param>
        /// <returns>Boolean value indicating whether it was successfully read</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewCostIncomeSummaryReport_Load")]
        public bool Load(DateTime startDate, DateTime endDate)
        {
            // Initialisation
            bool success = false;

            // Setup command from attribute
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();

            // Set command type
            dbCommand.CommandType = CommandType.StoredProcedure;

            // Set command parameters
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@start_date", startDate);
            // Only the date range and user are sent; the report has no group or person selection.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@end_date", endDate);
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
