/*
 * Produces the kitchen statistics report for a date range and a set of base groups by calling a
 * stored procedure that returns the whole report as one XML value. Load turns its arguments into
 * parameters, loads the returned XML into the inherited report document and then passes the
 * document to ReplaceAllTexts. The call runs inside a database transaction that is committed
 * before the XML is loaded.
 */
namespace SYMETRO.Processes.DinnerMoney
{
    using System;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Runtime.CompilerServices;
    using SYMETRO.Entities;
    using SYMETRO.Entities.DinnerMoney;

    public class ViewKitchenStatisticsReport : BaseHtmlReport
    {
        public const string PROCESS_NAME = "DinnerMoney.ViewKitchenStatisticsReport";

        public ViewKitchenStatisticsReport() : base ("KitchenStatisticsReport") { }

        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewKitchenStatisticsReport_Load")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Load(DateTime startDate, DateTime endDate, Entities.DinnerMoney.BaseGroupType baseGroupType, ReadOnlyCollection<AbstractGroupLookup> baseGroups, bool specialMealReqs)
        {
            // A null group type falls back to the cache's all-groups type, while a null group list
            // is rejected.
            if (baseGroupType == null) baseGroupType = Entities.DinnerMoney.Cache.BaseGroupTypeAll;
            if (baseGroups == null) throw new System.ArgumentNullException("baseGroups");

            bool success = false;

            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(command, "@start_date", startDate);
            DatabaseCommandCreator.addCommandParameter(command, "@end_date", endDate);
            DatabaseCommandCreator.addCommandParameter(command, "@base_group_type", ReplaceWildcards(baseGroupType.Code));
            // The chosen groups travel as a single XML parameter built by SerializeBaseGroups.
            DatabaseCommandCreator.addCommandParameter(command, "@base_groups_XML", Utilities.SerializeBaseGroups(baseGroups));
            DatabaseCommandCreator.addCommandParameter(command, "@special_meal_reqs", specialMealReqs);
            DatabaseCommandCreator.addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);
            using (DatabaseTransaction t = new DatabaseTransaction())
            {
                object result = Entities.Cache.CurrentDatabase.RetrieveScalar(command);
                t.Commit();
                // A null scalar is passed to LoadXml as null rather than converted to text.
                reportDocument.LoadXml(result == null ? null : result.ToString());
                Utilities.ReplaceAllTexts(reportDocument);
                success = true;
            }

            return success;
        }
    }
}
