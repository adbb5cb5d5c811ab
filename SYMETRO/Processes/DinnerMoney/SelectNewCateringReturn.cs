/*
 * Lists the catering returns that can be created, fetching them from a stored procedure as soon as
 * the process is constructed. The database error for an invalid catering year is registered once
 * for the type. When that error is raised, the result is an empty list carrying the message as a
 * validation error instead of an exception.
 */
namespace SYMETRO.Processes.DinnerMoney
{
    using System.Data;
    using System.Runtime.CompilerServices;
    using SYMETRO.Entities;
    using SYMETRO.Entities.DinnerMoney;

    public class SelectNewCateringReturn : AbstractProcess
    {
        public const string PROCESS_NAME = "DinnerMoney.SelectNewCateringReturn";

        private SYMETRO.Entities.DinnerMoney.CateringReturnSummarys availableCateringReturns;

        static SelectNewCateringReturn()
        {
            // Because this runs in the static constructor, the exception type is added once,
            // before the type is first used, rather than once per instance.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionInvalidCateringYear));
        }

        public SelectNewCateringReturn()
        {
            Cache.Populate();
            // The return value of load is not kept. Callers see a failure as validation errors on
            // AvailableCateringReturns.
            load();
        }

        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_SelectNewCateringReturn_CreatableReturns")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool load()
        {
            bool success = false;

            // Get the command created as in the attribute.
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;

            try
            {
                // Get the data.
                DataTable dataTable = Entities.Cache.CurrentDatabase.RetrieveDataTable(command);
                availableCateringReturns = new CateringReturnSummarys(dataTable);
                success = true;
            }
            catch (DatabaseExceptionInvalidCateringYear dbEx)
            {
                // An empty collection is created first so that the validation error has somewhere
                // to go and the property is never left null after construction.
                availableCateringReturns = new CateringReturnSummarys();
                availableCateringReturns.ValidationErrors.Add(new ValidationError(dbEx.Message, "", null));
            }

            return success;
        }

        public SYMETRO.Entities.DinnerMoney.CateringReturnSummarys AvailableCateringReturns
        {
            get { return availableCateringReturns; }
        }
    }
}
