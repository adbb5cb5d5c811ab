using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.RecordLevelClass)]
    public sealed class FeesDisputedBillsDetail : ProcessBase, IValidateable
    {
        /// <summary>
        /// Both numeric arguments are the same large negative value; the last argument appears to
        /// give two decimal places for currency amounts.
        /// </summary>
        private DoubleAttribute currentOSBalance = new DoubleAttribute(-9.99999999999999e+12, -9.99999999999999e+12, 2);		///<summary>currentOSBalance Attribute</summary>

        public FeesTransactions BillTransaction;		///<summary>Fees Transactions</summary>
         ///<summary>The owning payer of the account</summary>
        public FeesBillPayerSummary Payer = new FeesBillPayerSummary();
        public double CurrentOutstandingBalance
        {
            get { return currentOSBalance.Value; }
        }

        public DoubleAttribute CurrentOSBalanceAttribute
        {
            get { return currentOSBalance; }
        }
        public FeesApplyChargeBillLines ChargeBillLines = new FeesApplyChargeBillLines();

        private const string allocationMessage = "The Allocation does not balance";

        public FeesDisputedBillsDetail()
        {
            // The caches are filled before any attribute is built so lookups made while binding
            // data already have their values.
            FeesCache.Populate();
            GroupCache.Populate();
            LookupCache.Populate();
            initialiseAttributes();
        }
        private void initialiseAttributes()
        {
            BillTransaction = new FeesTransactions();
            // The balance is only ever set from the database, never edited by the user.
            currentOSBalance.ReadOnly = true;
        }

        /// <summary>
        /// Get the bill details to display
        /// </summary>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.fees_pix_FeesDisputedBillsDetail_GetBillDetails")]
        public void GetBillDetails(int Id)
        {
            if (Id > 0)
            {
                IDbCommand databaseCommand = createDatabaseCommandFromAttribute();
                databaseCommand.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(databaseCommand, "@payerTransactionId", Id);
                Database database = Cache.CurrentDatabase;
                DataSet ds = database.RetrieveDataSet(databaseCommand);

                // Replaced before checking the result so lines from a previously shown bill never
                // remain when this bill returns no rows; an Id of zero or less keeps the current
                // lines.
                ChargeBillLines = new FeesApplyChargeBillLines();
                if (ds.Tables[0].Rows.Count > 0)
                {
                    ChargeBillLines.Populate(ds.Tables[0]);
                }
            }
        }

        /// <summary>
        /// populates entities from the database on the basis of the supplied id
        /// </summary>
	    /// <param name="Id">id of the object(s)</param>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.fees_pix_FeesDisputedBillsDetail_Populate")]
        public void Populate(int Id)
        {
            // Need to reinitialise attributes here as otherwise it will proceed to hang on to the results of any previous invoice search
            // possibly invalidating the populate.
            initialiseAttributes();
            // An Id of zero or less skips the database call, leaving the balance unchanged and a
            // fresh empty BillTransaction, and the change flags are still cleared.
            if (Id > 0)
            {
                IDbCommand databaseCommand = createDatabaseCommandFromAttribute();
                databaseCommand.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(databaseCommand, "@payer_id", Id);
                Database database = Cache.CurrentDatabase;
                DataSet ds = database.RetrieveDataSet(databaseCommand);

                if (ds.Tables[0].Rows.Count > 0)
                {
                    SqlBinding.BindAttribute(ds.Tables[0].Rows[0], "current_balance", CurrentOSBalanceAttribute);
                }
                else
                {
                    // With no balance row the balance is reset to zero so a figure from an earlier
                    // payer is not left showing.
                    currentOSBalance.Value = 0;
                }
                // Table 1 is optional, and without it BillTransaction stays as the new empty
                // instance created by initialiseAttributes.
                if (ds.Tables.Count > 1)
                {
                    // Get the transaction
                    BillTransaction.Populate(ds.Tables[1]);
                }
                
            }
            ClearChangeFlags();
        }

        /// <summary>
        /// Executes the stored procedure to commit the transaction information.
        /// </summary>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.fees_pix_FeesDisputedBillsDetail_Save")]
        public bool Save()
        {
            bool saved = false;

            IDbCommand databaseCommand = createDatabaseCommandFromAttribute();
            databaseCommand.CommandType = CommandType.StoredProcedure;
            // The payer id comes from Payer rather than from the Id passed to Populate, so Payer
            // must be set to the same payer before saving.
            DatabaseCommandCreator.addCommandParameter(databaseCommand, "@payer_id", Payer.PersonID);
            DatabaseCommandCreator.addCommandParameter(databaseCommand, "@transaction_XML", BillTransaction.GetSaveXMLContent());


            var database = Cache.CurrentDatabase;
            // Any failure, including one from the database call, is turned into a fatal session
            // status message and a false result rather than being rethrown.
            try
            {
                using (var transaction = new DatabaseTransaction())
                {
                    // The procedure returns the refreshed state in the same shape as Populate:
                    // table 0 holds the balance row and table 1, when present, the transactions.
                    DataSet ds = database.RetrieveDataSet(databaseCommand);
                    // The commit runs before the returned tables are read, so once this line
                    // succeeds the method reports success even if binding the refreshed balance or
                    // transactions then throws into the catch below.
                    transaction.Commit();
                    saved = true;

                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        SqlBinding.BindAttribute(ds.Tables[0].Rows[0], "current_balance", CurrentOSBalanceAttribute);
                    }
                    else
                    {
                        currentOSBalance.Value = 0;
                    }

                    if (ds.Tables.Count > 1)
                    {
                        // Get the transaction
                        BillTransaction.Populate(ds.Tables[1]);
                    }
                    ClearChangeFlags();
                }
            }
            catch(Exception ex)
            {
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.FatalSessionState);
                return false;
            }
            return (saved);
        }

        /// <summary>
        /// Updates the inner/child objects of the first transaction with the  other transaction (typically modified)
        /// </summary>
        public void UpdateDisputedBill(FeesTransaction existingTransaction, FeesTransaction updatedTransaction)
        {
            // The existing instance is updated in place rather than replaced, so references to it
            // held elsewhere see the new values.
            existingTransaction.Assign(updatedTransaction);
        }


        /// <summary>
        /// Allows to undo any changes of any entity
        /// </summary>
        public void UndoChanges()
        {
            // Undo reloads from the database by the payer's PersonID, so it discards every unsaved
            // edit, not only the latest one.
            Populate(Payer.PersonID);
        }

        /// <summary>
        /// Clears the modified tags of all the entities
        /// </summary>
        public void ClearChangeFlags()
        {
            BillTransaction.ClearChangeFlag();
        }

        /// <summary>
        /// Determines if all non-null values are valid
        ///</summary>
        public bool Valid()
        {
            return BillTransaction.Valid();
        }

        /// <summary>
        /// Determines if this object has any modified inner/child objects
        ///</summary>
        public bool Changed()
        {
            return BillTransaction.Changed();
        }
    }
}
