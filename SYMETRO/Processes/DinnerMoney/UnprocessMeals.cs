/*
 * Reverses meal processing for a range of meal dates by running one stored procedure inside a
 * database transaction. CanExecute reports whether the user may update that information domain,
 * and Execute does nothing when the process is read-only. An arithmetic overflow from the database
 * is collected into the public ValidationErrors list instead of being thrown, so callers check
 * that list after Execute.
 */
namespace SYMETRO.Processes.DinnerMoney
{
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;
    using SYMETRO.Entities;
    using SYMETRO.Entities.DinnerMoney;

    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.notForPublication)]
    public sealed class UnprocessMeals : AbstractProcess
    {
        public const string PROCESS_NAME = "DinnerMoney.UnprocessMeals";

        public static bool CanExecute
        {
            get { return Entities.Cache.InformationDomains.UpdatePermitted((int)InformationDomainEnum.UnprocessMeals); }
        }

        public ValidationErrors ValidationErrors = new ValidationErrors();

        public UnprocessMeals()
        {
            Cache.Populate();
            // The overflow exception type is added to the registered list on each construction,
            // before Execute can raise it.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DataBaseExceptionArithmeticOverflow));
        }

        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_UnprocessMeals_Execute")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Execute(DateTime fromMealDate, DateTime toMealDate)
        {
            if (!base.ReadOnly)
            {
                // Get the command created as in the attribute.
                IDbCommand command = createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;
                // IDbCommand timeouts are given in seconds, so the procedure may run for up to 600
                // seconds.
                command.CommandTimeout = 600;

                DatabaseCommandCreator.addCommandParameter(command, "@from_meal_date", fromMealDate);
                DatabaseCommandCreator.addCommandParameter(command, "@to_meal_date", toMealDate);
                DatabaseCommandCreator.addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);

                try
                {
                    using (DatabaseTransaction t = new DatabaseTransaction())
                    {
                        // Execute the process.
                        Entities.Cache.CurrentDatabase.ExecuteNoResult(command);
                        t.Commit();
                    }
                }
                catch (DataBaseExceptionArithmeticOverflow dbEx)
                {
                    // Errors build up across calls because this class never clears the list.
                    ValidationErrors.Add(new ValidationError(dbEx.Message, "", null));
                }
            }
        }
    }
}
