/*
 * Produces a transaction list report filtered by date range, base groups and transaction type,
 * which a stored procedure returns as a single XML value. Load fills in defaults and sends the
 * filters as parameters inside a database transaction. After the commit it loads the XML into the
 * inherited report document and passes it to ReplaceAllTexts.
 */
namespace SYMETRO.Processes.DinnerMoney
{
    using System;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Runtime.CompilerServices;
    using SYMETRO.Entities;
    using SYMETRO.Entities.DinnerMoney;

    public class ViewTransactionListByTypeReport : BaseHtmlReport
    {
        public const string PROCESS_NAME = "DinnerMoney.ViewTransactionListByTypeReport";

        public ViewTransactionListByTypeReport() : base ("TransactionListByTypeReport") { }

        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewTransactionListByTypeReport_Load")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Load(DateTime startDate, DateTime endDate, Entities.DinnerMoney.BaseGroupType baseGroupType,
            ReadOnlyCollection<AbstractGroupLookup> baseGroups, TransactionType transactionType)
        {
            // A null group type falls back to the cache's all-groups value and a null transaction
            // type to its any-type value. Only a null group list throws.
            if (baseGroupType == null) baseGroupType = Entities.DinnerMoney.Cache.BaseGroupTypeAll;
            if (baseGroups == null) throw new System.ArgumentNullException("baseGroups");
            if (transactionType == null) transactionType = Entities.DinnerMoney.Cache.TransactionTypeAny;

            bool success = false;

            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(command, "@start_date", startDate);
            DatabaseCommandCreator.addCommandParameter(command, "@end_date", endDate);
            DatabaseCommandCreator.addCommandParameter(command, "@base_group_type", ReplaceWildcards(baseGroupType.Code));
            DatabaseCommandCreator.addCommandParameter(command, "@base_groups_XML", Utilities.SerializeBaseGroups(baseGroups));
            // The transaction type is sent by its code after ReplaceWildcards, in the same way as
            // the group type code.
            DatabaseCommandCreator.addCommandParameter(command, "@transaction_type", ReplaceWildcards(transactionType.Code));
            DatabaseCommandCreator.addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);
            using (DatabaseTransaction t = new DatabaseTransaction())
            {
                object result = Entities.Cache.CurrentDatabase.RetrieveScalar(command);
                t.Commit();
                // success is set only once loading and text replacement have finished. An
                // exception leaves the method before that point and disposes the transaction on
                // the way out.
                reportDocument.LoadXml(result == null ? null : result.ToString());
                Utilities.ReplaceAllTexts(reportDocument);
                success = true;
            }

            return success;
        }
    }
}
