/*
 * Loads, saves and tracks edits of a single fee interest rate held in InterestRate. Populate and
 * Save each replace InterestRate with a new FeesInterestRate built from the first row the stored
 * procedure returns, then clear its change flags. Save runs inside a DatabaseTransaction and
 * refreshes FeesCache before it commits. Undo, Valid and ClearChangeFlags use InterestRate
 * directly, so Populate or Save must have set it first.
 */
using System.Data;
using System.Runtime.CompilerServices;

namespace SYMETRO.Processes
{
    using SYMETRO;
    using SYMETRO.Entities;

    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.published)]
    public sealed class FeesInterestRateDetail : ProcessBase
    {
        //---------------------------------------------------
        public FeesInterestRate InterestRate;

        //--------------------------------------------------------------
        static FeesInterestRateDetail()
        {
            // Register the database exceptions we want this 
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionDuplicateCheck));
        }

        //-------------------------------------------------------------------------------//------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.Fees_pix_FeesInterestRatesDetail_Populate")]
        public void Populate(int interestRateId)
        {
            IDbCommand dbCommand = this.createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(dbCommand,"@rateid", interestRateId);

            Database dba = Cache.CurrentDatabase;
            DataSet dataSet = dba.RetrieveDataSet(dbCommand);
            // An id that returns no row leaves InterestRate as a new, empty FeesInterestRate, not
            // null.
            InterestRate = new FeesInterestRate();
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                InterestRate.Populate(dataSet.Tables[0].Rows[0]);
            }

            //Resetion is mandatory
            this.InterestRate.ClearChangeFlags();
        }

        //-------------------------------------------------------------------------------


        //-------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.Fees_pix_FeesInterestRatesDetail_Save")]
        public bool Save()
        {
            bool ok_status = false;
            IDbCommand dbCommand = this.createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            // The id, start date and rate are sent as attribute objects taken from the
            // InterestRate being edited.
            addCommandParameter(dbCommand, "@rateid", InterestRate.InterestRateIdAttribute);
            addCommandParameter(dbCommand, "@startdate", InterestRate.InterestRateStartDateAttribute);
            addCommandParameter(dbCommand, "@interestrate", InterestRate.InterestRateAttribute);

            try
            {
                // The reload, the cache refresh and Commit all run inside the transaction; an
                // exception before Commit leaves the using block without committing.
                using (DatabaseTransaction transact = new DatabaseTransaction())
                {
                    Database dba = Cache.CurrentDatabase;
                    DataSet dataSet = dba.RetrieveDataSet(dbCommand);
                    this.InterestRate = new FeesInterestRate();
                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        this.InterestRate.Populate(dataSet.Tables[0].Rows[0]);
                    }
                    this.InterestRate.ClearChangeFlags();

                    //update the cache..so that whereever required..it picksup the proper rates
                    //coming from the system.
                    FeesCache.Repopulate();
                    transact.Commit();
                    ok_status = true;
                }
            }
            catch (FeesDatabaseExceptionDuplicateCheck exc)
            {
                // Only the duplicate-check exception registered in the static constructor is
                // caught and shown; any other exception reaches the caller.
                Cache.StatusMessage(exc.Message, UserMessageEventEnum.failure);
                ok_status = false;
            }

            return ok_status;
        }
        //-------------------------------------------------------------------------------
        public void Undo()
        {
            this.InterestRate.UndoChanges();
        }
        //-------------------------------------------------------------------------------
        public bool Valid()
        {
            return this.InterestRate.Valid();
        }


        //-------------------------------------------------------------------------------
        public void ClearChangeFlags()
        {
            InterestRate.ClearChangeFlags();
        }


        //-------------------------------------------------------------------------------
        public bool Changed()
        {
            // A null InterestRate, before any Populate or Save, counts as unchanged.
            if (InterestRate == null) return false;
            return InterestRate.Changed();
        }
    }
}
