/*
 * Runs the stored procedure that updates current balances for the current user inside a
 * transaction, then wraps the returned data set in an errors object. The two exception types
 * registered at class load are the ones Execute catches. Each caught exception goes to its public
 * callback field, if one is set, and Execute then returns true. Callers read Errors only after an
 * Execute that ran without a caught exception.
 */
using System.Data;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney {
    public class UpdateCurrentBalances : AbstractProcess {
        public const string PROCESS_NAME = "DinnerMoney.UpdateCurrentBalances";

        /// <summary>
        /// Runs once, before the class is first used, so each type is added to the shared registry
        /// a single time per application domain.
        /// </summary>
        static UpdateCurrentBalances() {
            Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DataBaseExceptionArithmeticOverflow));
            Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DataBaseExceptionProcessLocked));
        }

        public UpdateCurrentBalances() {
            LookupCache.Populate();
            Cache.Populate();
        }

        private UpdateCurrentBalanceErrors errors;

        public UpdateCurrentBalanceErrors Errors {
            get { return errors; }
        }

        public UpdateArithmeticOverflowExceptionDelegate UpdateArithmeticOverflowException;

        private void onUpdateArithmeticOverflowException(DataBaseExceptionArithmeticOverflow caught) {
            if (UpdateArithmeticOverflowException != null) {
                UpdateArithmeticOverflowException(caught);
            }
        }

        public UpdateProcessLockedExceptionDelegate UpdateProcessLockedException;

        private void onUpdateProcessLockedException(DataBaseExceptionProcessLocked caught) {
            if (UpdateProcessLockedException != null) {
                UpdateProcessLockedException(caught);
            }
        }

        [DatabaseCommand("symetro.dyn_pix_UpdateCurrentBalances_Execute")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Execute() {
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = System.Data.CommandType.StoredProcedure;
            addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);
    
            try {
                using (DatabaseTransaction transaction = new DatabaseTransaction()) {
                    DataSet results = Entities.Cache.CurrentDatabase.RetrieveDataSet(command);
        
                    transaction.Commit();
        
                    // Errors is built only after the commit. When an exception is caught, the
                    // field keeps its earlier value, which is null before any completed run.
                    errors = new UpdateCurrentBalanceErrors(results);
                }
            }
            catch(DataBaseExceptionArithmeticOverflow caught) {
                onUpdateArithmeticOverflowException(caught);
        
                // A handled database exception counts as nothing further to show, so the caller
                // gets true, the same as a run with no errors.
                return true;
            }
            catch(DataBaseExceptionProcessLocked caught) {
                onUpdateProcessLockedException(caught);
        
                return true;
            }
        
            // Normal path: the return value is whatever the errors object reports about having
            // nothing to display.
            return errors.NothingToShow();
        }
    }

    public delegate void UpdateArithmeticOverflowExceptionDelegate(DataBaseExceptionArithmeticOverflow exception);
    public delegate void UpdateProcessLockedExceptionDelegate(DataBaseExceptionProcessLocked exception);
}
