using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
    #region ViewManualEntryRegister class
    /// <summary>
    /// Summary description for ViewManualEntryRegister class 
    /// </summary>
    public class ViewManualEntryRegister : BaseHtmlReport
	{
        #region Constants
        /// <summary>
        /// Process identifier
        /// </summary>
        new public const string PROCESS_NAME = "DinnerMoney.ViewManualEntryRegister";
        #endregion

        #region Constructor
        /// <summary>
        /// ViewManualEntryRegister class constructor
        /// </summary>
        public ViewManualEntryRegister()
            : base("ManualEntryRegister", AttendanceStyleSheetContents)
		{}
        #endregion

        #region Database load method
        /// <summary>
        /// Loads XML detail from the database for a Manual Entry Register report
        /// </summary>
        /// <param name="startDate">Start date</param>
        /// <param name="endDate">End date</param>
        /// <param name="baseGroupType">Base group type</param>
        /// <param name="baseGroups">Base group selections</param>
        /// <param name="persons">Person selections</param>
        /// <param name="existingMeals">Include students with existing meals</param>
        /// <param name="defaultMealPattern">Include students DMD</param>
        /// <param name="mealCodes">Show meal codes</param>
        /// <param name="showCurrentBalances">SHow Current Balance</param>
        /// <returns>Boolean value indicating whether it was successfully read</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewManualEntryRegister_Load")]
        public bool Load(DateTime startDate, DateTime endDate, Entities.DinnerMoney.BaseGroupType baseGroupType,
            ReadOnlyCollection<AbstractGroupLookup> baseGroups, ReadOnlyCollection<StudentEmployeeSummary> persons,
            bool existingMeals, bool defaultMealPattern, bool mealCodes, bool showCurrentBalances)
        {
            // Validate arguments
            if (baseGroupType == null)
                baseGroupType = SYMETRO.Entities.DinnerMoney.Cache.BaseGroupTypeAll;
            // A null group type means all groups; the two selection lists must not be null.
            if (baseGroups == null)
                throw new ArgumentNullException("baseGroups");
            if (persons == null)
                throw new ArgumentNullException("persons");

            // Initialisation
            bool success = false;

            // Setup command from attribute
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();

            // Set command type
            dbCommand.CommandType = CommandType.StoredProcedure;

            // Set command parameters
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@start_date", SYMETRO.Entities.DinnerMoney.Cache.StartDateOfWeek(startDate));
            // Both dates are moved to the start of their week, so the register always covers whole
            // weeks; an end date mid-week still includes that entire week.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@end_date", SYMETRO.Entities.DinnerMoney.Cache.StartDateOfWeek(endDate));
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@base_group_type", ReplaceWildcards(baseGroupType.Code));
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@base_groups_XML", Utilities.SerializeBaseGroups(baseGroups));
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@persons_XML", Utilities.SerializePersons(persons));
            // The four flags only pass through to the procedure, which decides which pupils and
            // columns appear.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@existing_meals", existingMeals);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@default_meal_pattern", defaultMealPattern);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@meal_codes", mealCodes);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@showCurrentBalances", showCurrentBalances);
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

                // Reached only if the load succeeded; a null result or bad XML throws from
                // LoadXml, so false is never returned.
                success = true;
            }

            // Return success flag
            return success;
        }
        #endregion
	}
    #endregion
}
