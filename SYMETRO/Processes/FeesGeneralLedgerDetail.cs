/*
 * Loads, validates and saves one general ledger account. The static constructor registers the
 * duplicate-check exception type, which Save catches to report duplicates as a status message.
 * Each new instance calls FeesCache.Populate. Populate loads one row by id into a fresh
 * FeesGeneralLedger. Save validates, sends the current values, rebuilds the entity from the row
 * the procedure returns, and calls FeesCache.Repopulate before committing. Undo, Valid and
 * ClearChangeFlags act on the current entity, so Populate or the GeneralLedger setter must run
 * first; only Changed tolerates a null entity.
 */
using System.Data;
using System.Data.SqlClient;                    // ADO.NET
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.PUBLIC)]
    public sealed class FeesGeneralLedgerDetail : ProcessBase
    {
        private FeesGeneralLedger generalLedger;
        
        /// <summary>
        /// A static constructor runs once, before the first instance is created, so the
        /// registration is in place before any Save.
        /// </summary>
        static FeesGeneralLedgerDetail()
        {
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionDuplicateCheck));
        }

        #region "Properties"
        public FeesGeneralLedger GeneralLedger
        {
            get { return generalLedger; }
            set { generalLedger = value; }
        }
        #endregion

        #region "Constructors"
        public FeesGeneralLedgerDetail()
        {
            FeesCache.Populate();
        }
        #endregion

        #region "Methods"
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.Fees_pix_FeesGeneralledgerDetail_Populate")]
        public void Populate(int gl_ID)
        {
            IDbCommand myCommand = base.createDatabaseCommandFromAttribute();
            myCommand.CommandType = CommandType.StoredProcedure;

            addCommandParameter(myCommand, "@glid", gl_ID);
            Database myDatabase = Cache.CurrentDatabase;
            DataSet glDs = myDatabase.RetrieveDataSet(myCommand);
            generalLedger = new FeesGeneralLedger();
            // An id with no matching row leaves a blank entity instead of null, so Valid, Undo and
            // Changed still work.
            if (glDs.Tables[0].Rows.Count > 0)
            {
                generalLedger.Populate(glDs.Tables[0].Rows[0]);
            }
            generalLedger.ClearChangeFlags();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.Fees_pix_FeesGeneralledgerDetail_Save")]
        public bool Save()
        {
            bool returnValue = false;
            // An invalid entity returns false before any command is built; no status message is
            // raised here.
            if (!Valid())
            {
                return false;
            }
            IDbCommand myCommand = base.createDatabaseCommandFromAttribute();
            myCommand.CommandType = CommandType.StoredProcedure;

            addCommandParameter(myCommand, "@glid", generalLedger.GlAccountIdAttribute);
            addCommandParameter(myCommand, "@glcode", generalLedger.GlCodeAttribute);
            addCommandParameter(myCommand, "@description", generalLedger.GlDescriptionAttribute);
            // The active flag is converted to 1 or 0, while the other fields are passed as
            // attribute objects.
            addCommandParameter(myCommand, "@active", generalLedger.ActiveAttribute.Value ? 1 : 0);
            addCommandParameter(myCommand, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);

            try
            {
                using (DatabaseTransaction myTransaction = new DatabaseTransaction())
                {
                    Database myDatabase = Cache.CurrentDatabase;
                    DataSet glDs = myDatabase.RetrieveDataSet(myCommand);
                    // The edited entity is replaced by what the procedure returns; if it returns
                    // no row, the caller ends up with a blank entity.
                    generalLedger = new FeesGeneralLedger();
                    if (glDs.Tables[0].Rows.Count > 0)
                    {
                        generalLedger.Populate(glDs.Tables[0].Rows[0]);
                    }
                    generalLedger.ClearChangeFlags();
                    // The fees cache is refreshed before Commit, so an exception thrown by
                    // Repopulate leaves the using block without reaching Commit.
                    FeesCache.Repopulate();
                    myTransaction.Commit();
                    returnValue = true;
                }
            }
            catch (FeesDatabaseExceptionDuplicateCheck de)
            {
                Cache.StatusMessage(de.Message, UserMessageEventEnum.USER_MESSAGE_EVENT_ERROR);
                returnValue = false;
            }
            return returnValue;
        }

        public void Undo()
        {
            generalLedger.UndoChanges();
        }

        public bool Valid()
        {
            return generalLedger.Valid();
        }

        public void ClearChangeFlags()
        {
            generalLedger.ClearChangeFlags();
        }

        public bool Changed()
        {
            if (generalLedger == null)
            {
                return false;
            }
            return generalLedger.Changed();
        }
        #endregion
    }
}
