using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes 
{
  /// <summary>
  /// Summary description for FeesTransactionTypeDetail.
  /// </summary>
  [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.USER_INTERFACE)] 
  public sealed class FeesTransactionTypeDetail : ProcessBase {
    private FeesTransactionType transactionType;
    
    /// <summary>
    /// Registers the duplicate check database exception
    /// </summary>
    static FeesTransactionTypeDetail() {
        // Registering the exception type once per type load lets the duplicate-check error raised
        // by the save procedure be caught as FeesDatabaseExceptionDuplicateCheck.
        DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionDuplicateCheck));
    }

		/// <summary>
		/// Gets and sets a package transaction type
		/// </summary>
		public FeesTransactionType TransactionType
		{
			get { return transactionType; }
			set { transactionType = value; }
		}

		/// <summary>
		/// Default populate with blank tranType.
		/// </summary>
		public FeesTransactionTypeDetail() { }

		/// <summary>
		/// Populate method. Calls the stored procedure to gather info from the database.
		/// Calls the FeesTransactionType class' populate method to set the values based on the
		/// datarow returned.
    /// </summary>
		[DatabaseCommandAttribute("symetro.Fees_pix_FeesTransactionTypeDetail_Populate")]
		public void Populate(int transactionID)
		{
			IDbCommand command = base.createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(command, "@transaction_type_id", transactionID);

			Database db = Cache.CurrentDatabase;
			DataSet ds = db.RetrieveDataSet(command);

      // A new empty type replaces the current one even when no row is found, so the old values
      // never survive a populate.
      transactionType = new FeesTransactionType();
		  if(ds.Tables[0].Rows.Count > 0) transactionType.Populate(ds.Tables[0].Rows[0]);
		}

    /// <summary>
    /// Saves the transaction type. This either creates a new type or amends an existing one.
    /// 'Commits' changes to database then returns commited datarow to ensure the class attributes
    /// reflect changes made in the database.
    /// This also repopulates the fee cache for Types
    /// </summary>
		#region member: Save

		[DatabaseCommandAttribute("symetro.Fees_pix_FeesTransactionTypeDetail_Save")]
		public bool Save() 
		{
			bool result = false;

			//validation check
			if(!Valid()) 
			{
				// Invalid data returns false without calling the database or showing a message
				// here.
				return false;
			}

			IDbCommand command = base.createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			//xml string
			DatabaseCommandCreator.addCommandParameter(command,"@TransactionTypeXML",transactionType.BuildSaveXML());

			try 
			{
				using(DatabaseTransaction trans = new DatabaseTransaction()) 
				{
					
					Database db = Cache.CurrentDatabase;
					DataSet ds = db.RetrieveDataSet(command);

					//populate
					transactionType = new FeesTransactionType();
					if(ds.Tables[0].Rows.Count > 0) 
					{
						transactionType.Populate(ds.Tables[0].Rows[0]);
					}
					//repopulate the cache
					FeesCache.Repopulate();				
					trans.Commit();

					//set result
					result = true;
				}
			}
			catch(FeesDatabaseExceptionDuplicateCheck error) 
			{
				Cache.StatusMessage(error.Message,Entities.UserMessageEventEnum.Validation);
				result = false;
			}
			return result;
		}

		#endregion

		/// <summary>
		/// Undo all changes made and re-populate the attributes
		/// </summary>
		public void Undo()
		{
			// Reloads from the database by the current id, dropping all unsaved edits. The type
			// must already have been populated or saved.
			Populate(transactionType.TransactionTypeIDAttribute.Value);
		}

    /// <summary>
    /// Wrapper around the allItemsValid from Process. Mainly here in case anything more
    /// needs to be added to this decision and also for consistency
    /// </summary>
    /// <returns>Flag determining whether all attributes are valid</returns>
    public bool Valid() 
    {
      return transactionType.Valid();
    }

		/// <summary>
		/// Clear the change flags for the transaction type
		/// </summary>
		public void ClearChangeFlags()
		{
			transactionType.ClearChangeFlags();
		}

		/// <summary>
		/// Determine if the detail or children have changed
		/// </summary>
		/// <returns>Changed</returns>
		public bool Changed() 
		{
			// No type loaded counts as unchanged.
			if(transactionType == null) return false;
			return transactionType.Changed();
		}
	}
}
