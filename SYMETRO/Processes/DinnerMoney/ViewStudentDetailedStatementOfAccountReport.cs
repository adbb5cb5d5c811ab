/*
 * Produces a detailed statement of account report for chosen students over a date range, limited
 * by a base group type and groups. Load sends the dates, the group type code, the groups and the
 * persons as stored procedure parameters. It receives the whole report as one XML value and loads
 * it into the inherited report document, after which ReplaceAllTexts runs over it. The procedure
 * call and the commit happen inside a database transaction.
 */
namespace SYMETRO.Processes.DinnerMoney
{
    using System;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Runtime.CompilerServices;
    using SYMETRO.Entities;
    using SYMETRO.Entities.DinnerMoney;

    public class ViewStudentDetailedStatementOfAccountReport : BaseHtmlReport
    {
        public const string PROCESS_NAME = "DinnerMoney.ViewStudentDetailedStatementOfAccountReport";

        public ViewStudentDetailedStatementOfAccountReport() : base ("StudentDetailedStatementOfAccountReport") { }

        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewStudentDetailedStatementOfAccountReport_Load")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Load(DateTime startDate, DateTime endDate, Entities.DinnerMoney.BaseGroupType baseGroupType, ReadOnlyCollection<AbstractGroupLookup> baseGroups, ReadOnlyCollection<StudentEmployeeSummary> persons)
        {
            // The group type defaults to the cache's all-groups value when null. Both collections
            // must be supplied, although an empty collection is accepted here.
            if (baseGroupType == null) baseGroupType = Entities.DinnerMoney.Cache.BaseGroupTypeAll;
            if (baseGroups == null) throw new System.ArgumentNullException("baseGroups");
            if (persons == null) throw new System.ArgumentNullException("persons");

            bool success = false;

            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(command, "@start_date", startDate);
            DatabaseCommandCreator.addCommandParameter(command, "@end_date", endDate);
            DatabaseCommandCreator.addCommandParameter(command, "@base_group_type", ReplaceWildcards(baseGroupType.Code));
            DatabaseCommandCreator.addCommandParameter(command, "@base_groups_XML", Utilities.SerializeBaseGroups(baseGroups));
            // Persons are serialised into their own XML parameter, alongside the groups.
            DatabaseCommandCreator.addCommandParameter(command, "@persons_XML", Utilities.SerializePersons(persons));
            DatabaseCommandCreator.addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);
            using (DatabaseTransaction t = new DatabaseTransaction())
            {
                object result = Entities.Cache.CurrentDatabase.RetrieveScalar(command);
                t.Commit();
                // A null result reaches LoadXml as null rather than as empty text.
                reportDocument.LoadXml(result == null ? null : result.ToString());
                Utilities.ReplaceAllTexts(reportDocument);
                success = true;
            }

            return success;
        }
    }
}
