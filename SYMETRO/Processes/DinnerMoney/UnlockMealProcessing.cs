using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney {
    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.Publishable)]
    public sealed class UnlockMealProcessing : AbstractProcess {
        public const string PROCESS_NAME = "DinnerMoney.UnlockMealProcessing";

        public UnlockMealProcessing() {
            Cache.Populate();
        }

        public static bool CanExecute {
            get {
                return Entities.Cache.InformationDomains.UpdatePermitted(
                    InformationDomainEnum.MealChargeAdministration
                );
            }
        }

        private readonly BoolAttribute lockMealProcessing = new BoolAttribute(InformationDomainEnum.NONE);

        public BoolAttribute LockMealProcessingAttribute {
            get { return lockMealProcessing; }
        }

        /// <summary>
        /// This property provides the value for locked only, it's provided read only
        /// as setting it's value does not reflect in the database
        /// </summary>
        public bool LockMealProcessing {
            // Read-only because this value only reflects what Load read. Use Save to change the
            // stored flag.
            get { return lockMealProcessing.Value; }
        }

        /// <summary>
        /// This method saves the meal processing lock flag for the current user,
        /// 'F' when unlocking and 'T' otherwise.
        /// </summary>
        [DatabaseCommand("symetro.dyn_pix_UnlockMealProcessing_Save")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(bool unlock) {
            // A read-only process does nothing, without raising an error or touching the database.
            if (!ReadOnly) {
                IDbCommand command = createDatabaseCommandFromAttribute();

                command.CommandType = System.Data.CommandType.StoredProcedure;

                // The procedure takes a char flag: 'F' means unlocked and 'T' means locked.
                addCommandParameter(command, "@locked", unlock ? 'F' : 'T');
                addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);

                using (DatabaseTransaction transaction = new DatabaseTransaction()) {
                    Entities.Cache.CurrentDatabase.ExecuteNoResult(command);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// This method loads the 'lock' flag into the Attribute lockMealProcessing
        /// using the sql binding method.
        /// </summary>
        [DatabaseCommand("symetro.dyn_pix_UnlockMealProcessing_Load")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Load() {
            // When read-only or when no row comes back, the attribute keeps its default value.
            if (!ReadOnly) {
                IDbCommand command = createDatabaseCommandFromAttribute();
                
                command.CommandType = CommandType.StoredProcedure;
                
                DataSet results = Entities.Cache.CurrentDatabase.RetrieveDataSet(command);
                
                if (results.Tables.Count > 0 && results.Tables[0].Rows.Count > 0) {
                    SqlBinding.BindAttribute(results.Tables[0].Rows[0], "locked", lockMealProcessing);
                }
            }
        }
    }
}
