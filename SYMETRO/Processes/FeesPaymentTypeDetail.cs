/*
 * Loads, edits and saves one fees payment type through stored procedures. The entity being edited
 * is held in feesPaymentType, and the last result set is held in data. Load fetches a row by id
 * only when the fees cache is initialised, fills the entity from the first row and clears its
 * change flags. Save sends the entity as XML inside a transaction, commits, repopulates the fees
 * cache and rebuilds the entity from the first returned row. A duplicate-check exception is shown
 * as an error status message instead. Validation, change tracking and undo are handed straight to
 * the entity.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	[ThirdPartyPublicationAttribute((ThirdPartyPublicationAttribute.enumType)1)]
	public sealed class FeesPaymentTypeDetail : ProcessBase, IValidateable
	{
       /// <summary>
       /// Public and replaced wholesale by Load, Save and NewPaymentType, so callers should re-read
       /// it after any of those calls rather than keep an old reference.
       /// </summary>
       public FeesPaymentType feesPaymentType;
       private DataSet data = new DataSet();

       public DataSet FeesPaymentTypeDataSet
       {
           get { return data; }
       }
       
       public FeesPaymentTypeDetail()
		{
		}

        /// <summary>
        /// Runs once per type before first use and adds the duplicate-check exception type to the
        /// shared registered list; Save catches exactly that type.
        /// </summary>
        static FeesPaymentTypeDetail()
		{
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(SYMETRO.Entities.FeesDatabaseExceptionDuplicateCheck));
		}

		public void Populate(IIDEntity des)
		{
			this.Load(des.ID);
		}

		[DatabaseCommandCreator.DatabaseCommand("symetro.fees_pix_FeesPaymentTypeDetail_Save")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool Save()
		{
			bool success = false;

			IDbCommand cmd = this.createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;

		    DatabaseCommandCreator.addCommandParameter(cmd, "@xmlPaymentType", feesPaymentType.GetXMLContent());

		    try
            {
                using (DatabaseTransaction txn = new DatabaseTransaction())
                {
                    // The procedure's result replaces data, which callers read through
                    // FeesPaymentTypeDataSet.
                    data = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(cmd);
                    
                    // Committing change to the database.
                    txn.Commit();

                    // Repopulate the FeesCache in order to get the current lists of fees students and therefore enrollment dates (which changes)
                    FeesCache.Repopulate();
                    success = true;

                    // The entity is rebuilt from what the procedure returned; if no table or no
                    // row comes back it stays a blank FeesPaymentType.
                    feesPaymentType = new FeesPaymentType();
                    if (data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
                    {
                        feesPaymentType.Populate(data.Tables[0].Rows[0]);
                    }
                }
            }
            catch (FeesDatabaseExceptionDuplicateCheck exDuplicate)
            {
                // Only the duplicate-check exception is handled here, and Save returns false; any
                // other exception propagates to the caller.
                SYMETRO.Entities.Cache.StatusMessage(exDuplicate.Message, SYMETRO.Entities.UserMessageEventEnum.Error);
                success = false;
            }
		    return success;
		}

		[DatabaseCommandCreator.DatabaseCommand("symetro.fees_pix_FeesPaymentTypeDetail_Populate")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Load(int paymentTypeId)
        {
            // The entity is reset before the cache check, so with an uninitialised cache the
            // caller gets a blank entity while data keeps its previous contents.
            this.feesPaymentType = new FeesPaymentType();

            if (SYMETRO.Entities.FeesCache.Initialised)
            {
                IDbCommand cmd = this.createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;

                DatabaseCommandCreator.addCommandParameter(cmd, "@payment_type_id", paymentTypeId);

                data = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(cmd);
                if (data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
                {
                    this.feesPaymentType.Populate(data.Tables[0].Rows[0]);
                }

                // Clearing flags after populating means freshly loaded values do not count as
                // edits, so Changed reports false until the user alters something.
                this.feesPaymentType.ClearChangeFlags();
            }
        }

		public void NewPaymentType()
		{
			this.feesPaymentType = new FeesPaymentType();
            // DataSet.Clear removes the rows from every table but keeps the tables, so
            // FeesPaymentTypeDataSet no longer shows the previous payment type.
            data.Clear();
		}

        public void ClearChangeFlags()
        {
            this.feesPaymentType.ClearChangeFlags();
        }

        public bool Valid()
		{
			return this.feesPaymentType.Valid();
		}

		public bool Changed()
		{
			// The public field may have been set to null; in that case this reports no change,
			// while Valid, UndoChanges and ClearChangeFlags call straight into the entity.
			if ((feesPaymentType == null)) return false;
			return this.feesPaymentType.Changed();
		}

		public void UndoChanges()
		{
			this.feesPaymentType.UndoChanges();
		}
	}
}
