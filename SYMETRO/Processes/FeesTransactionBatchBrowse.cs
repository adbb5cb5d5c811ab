/*
 * Searches fee transaction batches by a batch number range, a description and a status, and
 * deletes single batches. The three search methods share one shape: they clear BatchSummarys, pass
 * the filter attributes to their own stored procedure, load the first result table and clear the
 * change flags, differing only in the procedure and in where the status value comes from. Delete
 * runs its procedure inside a database transaction, removes the batch from BatchSummarys on
 * success, and reports failures either as status messages or, for receipted batches, as a question
 * in Errors. GetBatchStatus supplies the status choices for StatusAttribute.
 */
namespace SYMETRO.Processes
{
	using System;
	using System.Data;
	using SYMETRO.Entities;

	/// <summary>
	/// 	<para>FeesTransactionBatchBrowse browse process.</para>
	/// </summary>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Permitted)]
	public sealed class FeesTransactionBatchBrowse : ProcessBase
	{	
		#region FeesCollections
		/// <summary>
		/// Filled by whichever search ran last; Delete removes entries from it.
		/// </summary>
		public SYMETRO.Entities.FeesBatchSummarys BatchSummarys;
		#endregion
		/// <summary>
		/// Batch numbers are bounded to 1 through 999999 and the description to 30 characters;
		/// valid() checks only these three attributes.
		/// </summary>
		private IntegerAttribute batchNoFrom = new IntegerAttribute(1, 999999, AbstractAttribute.noDomain);
		private IntegerAttribute batchNoTo = new IntegerAttribute(1, 999999, AbstractAttribute.noDomain);
		private StringAttribute description = new StringAttribute(0, 30, AbstractAttribute.noDomain);
		/// <summary>
		/// Its choices come from GetBatchStatus, so it can hold a cached status or one of the
		/// combined statuses built there.
		/// </summary>
		private EntityAttribute status = new EntityAttribute(AbstractAttribute.noDomain,new AbstractCollectionReference(SYMETRO.Processes.FeesTransactionBatchBrowse.GetBatchStatus));


		public IntegerAttribute BatchNoFromAttribute
		{
			get{ return batchNoFrom;	}
		}
		public IntegerAttribute BatchNoToAttribute
		{
			get{ return batchNoTo;	}
		}
		public StringAttribute DescriptionAttribute
		{
			get{ return description;	}
		}
		public EntityAttribute StatusAttribute
		{
			get{ return status; }
		}


		public int BatchNoFrom
		{
			get{ return batchNoFrom.Value; }
			set{ batchNoFrom.Value = value; }
		}
		public int BatchNoTo
		{
			get{ return batchNoTo.Value; }
			set{ batchNoTo.Value = value; }
		}
		public string Description
		{
			get{ return description.Value; }
			set{ description.Value = value; }
		}

		/// <summary>
		/// Replaced with an empty collection at the start of each Delete, so it only describes the
		/// latest delete attempt.
		/// </summary>
		public SYMETRO.Entities.ValidationErrors Errors = new ValidationErrors();


		public FeesTransactionBatchBrowse()
		{
			// Populates the fees cache, which GetBatchStatus reads.
			FeesCache.Populate();
			BatchSummarys = new FeesBatchSummarys(AbstractAttribute.noDomain);
		}

		/// <summary>
		/// Registers the two exception types that Delete catches by type.
		/// </summary>
		static FeesTransactionBatchBrowse()
		{
			//Register FeesDatabaseExceptions
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(SYMETRO.Entities.FeesDatabaseExceptionDeleteBatch));	
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(SYMETRO.Entities.FeesDatabaseExceptionDeleteReceiptsBatch));	
		}
		//Used from Maintain / Post Standing Orders
		[DatabaseCommandCreator.DatabaseCommand("symetro.Fees_pix_FeesTransactionBatchBrowse_SearchStandingOrder")]
		public void SearchStandingOrder()
		{
			// The status filter here is a fixed slash-separated list; StatusAttribute plays no
			// part in this search.
			string strStatus = "created/changed/printed/closed";

			// Clearing first means an empty result leaves BatchSummarys empty instead of showing
			// the previous search.
			BatchSummarys.Value.Clear();
                        
			IDbCommand selectCommand = createDatabaseCommandFromAttribute();
			selectCommand.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(selectCommand,"@batchNoFrom",batchNoFrom.Value);
			DatabaseCommandCreator.addCommandParameter(selectCommand,"@batchNoTo",batchNoTo.Value);
			DatabaseCommandCreator.addCommandParameter(selectCommand,"@description",description.Value);
			DatabaseCommandCreator.addCommandParameter(selectCommand,"@status",strStatus);

			Database database = Cache.CurrentDatabase;
			DataSet resultDataset = database.RetrieveDataSet(selectCommand);
			if(resultDataset.Tables[0].Rows.Count > 0 ) 
			{
				BatchSummarys.Populate(resultDataset.Tables[0]);
			}
			BatchSummarys.ClearChangeFlag();			
		}
        
		//Used from Reports ---> Other Reports ---> Transaction Audit Report
		[DatabaseCommandCreator.DatabaseCommand("symetro.Fees_pix_FeesTransactionBatchBrowse_SearchAuditReport")]
		public void SearchAuditReport()
		{
			BatchSummarys.Value.Clear();
                        
			IDbCommand selectCommand = createDatabaseCommandFromAttribute();
			selectCommand.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(selectCommand,"@batchNoFrom",batchNoFrom.Value);
			DatabaseCommandCreator.addCommandParameter(selectCommand,"@batchNoTo",batchNoTo.Value);
			DatabaseCommandCreator.addCommandParameter(selectCommand,"@description",description.Value);
			// Reads Code from the selected status, so a status must be chosen before this call; a
			// combined entry passes its slash-separated code.
			DatabaseCommandCreator.addCommandParameter(selectCommand,"@status",StatusAttribute.Value.Code);

			Database database = Cache.CurrentDatabase;
			DataSet resultDataset = database.RetrieveDataSet(selectCommand);
			if(resultDataset.Tables[0].Rows.Count > 0 ) 
			{
				BatchSummarys.Populate(resultDataset.Tables[0]);
			}
			BatchSummarys.ClearChangeFlag();			
		}

		//Used from sundry windows ex. apply receipts etc. etc.
		[DatabaseCommandCreator.DatabaseCommand("symetro.Fees_pix_FeesTransactionBatchBrowse_Search")]
		public void Search()
		{
			BatchSummarys.Value.Clear();
                        
			IDbCommand selectCommand = createDatabaseCommandFromAttribute();
			selectCommand.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(selectCommand,"@batchNoFrom",batchNoFrom.Value);
			DatabaseCommandCreator.addCommandParameter(selectCommand,"@batchNoTo",batchNoTo.Value);
			DatabaseCommandCreator.addCommandParameter(selectCommand,"@description",description.Value);
			// As in SearchAuditReport, the status code comes from the StatusAttribute entry
			// currently chosen.
			DatabaseCommandCreator.addCommandParameter(selectCommand,"@status",StatusAttribute.Value.Code);

			Database database = Cache.CurrentDatabase;
			DataSet resultDataset = database.RetrieveDataSet(selectCommand);
			if(resultDataset.Tables[0].Rows.Count > 0 ) 
			{
				BatchSummarys.Populate(resultDataset.Tables[0]);
			}
			BatchSummarys.ClearChangeFlag();			
		}		
		
		/// <summary>
		/// This implementation assumes a LOT has been given in the batchSummary, but
		/// no TransactionGroups or Debits or Credits.
		/// </summary>
		[DatabaseCommandCreator.DatabaseCommand("symetro.fees_pix_FeesTransactionBatchBrowse_Delete")]
		public bool Delete(FeesBatchSummary batchSummary, bool delete_nonreceipted_tranasctions)
		{
			bool saved = false;
			this.Errors = new ValidationErrors();

			// A batch with no status code never reaches the database; Delete returns false with
			// Errors empty.
			if (batchSummary.BatchStatus.CodeAttribute.IsNull)
			{
				//No batch Status
				return saved;
			}

		
			IDbCommand deleteCommand = createDatabaseCommandFromAttribute();
			deleteCommand.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(deleteCommand,"@batchId", batchSummary.BatchId);
			DatabaseCommandCreator.addCommandParameter(deleteCommand, "@user_id", Cache.CurrentUser.UserID);
			// The flag is passed to the procedure as 1 or 0.
			DatabaseCommandCreator.addCommandParameter(deleteCommand,"@delete_nonreceipted_tranasctions", delete_nonreceipted_tranasctions ? 1: 0);
			Database database = Cache.CurrentDatabase;

			try 
			{
				using (DatabaseTransaction transaction = new DatabaseTransaction() )
				{
					// The batch leaves BatchSummarys only if the procedure reports success; the
					// commit runs either way.
					saved = database.ExecuteNoResult(deleteCommand);
					transaction.Commit();

					if (saved)
					{
						BatchSummarys.Remove(batchSummary);
						BatchSummarys.ClearChangeFlag();
					}
				}
			
			}
			catch(SYMETRO.Entities.FeesDatabaseExceptionDeleteBatch fdex)
			{
				// A delete-batch database exception is shown as a status message.
				SYMETRO.Entities.Cache.StatusMessage(fdex.Message,UserMessageEventEnum.Error);
			}
			catch(SYMETRO.Entities.FeesDatabaseExceptionDeleteReceiptsBatch)
			{
				// A receipts exception is not shown directly; it becomes a question in Errors
				// while Delete returns false, so the caller can put the question to the user.
				SYMETRO.Entities.ValidationError error = new ValidationError();
				error.Message = "Receipts have been printed for transactions within this batch which cannot be removed.\n Do you wish to remove any non receipted transactions?";
				this.Errors.Add(error);
			}
			catch (System.Exception ex)
			{
				// Any other exception is shown as a status message; saved keeps whatever value it
				// had when the exception was raised.
				SYMETRO.Entities.Cache.StatusMessage(ex.Message,UserMessageEventEnum.Error);
			}
			return saved;
		}

		
		public bool valid()
		{
			return this.batchNoFrom.Valid() && this.batchNoTo.Valid() && this.description.Valid();
		}


		

		public static AbstractCollection GetBatchStatus()
		{
			AbstractCollection result = new AbstractCollection();
			
			
			foreach (FeesBatchStatus entity in SYMETRO.Entities.FeesCache.BatchStatuss)
			{
				if(entity.CodeAttribute.Value.ToUpper() == "CREATED"){ result.Add(entity);}
				if(entity.CodeAttribute.Value.ToUpper() == "CHANGED"){ result.Add(entity);}
				if(entity.CodeAttribute.Value.ToUpper() == "PRINTED"){ result.Add(entity);}
				if(entity.CodeAttribute.Value.ToUpper() == "POSTED"){ result.Add(entity);}
			}

			{
				// The combined entries are built here, not taken from the cache, and are appended
				// after the cached ones in this order.
				FeesBatchStatus entity = new FeesBatchStatus();
				entity.CodeAttribute.Value = "CREATED/CHANGED";
				entity.IDAttribute.Value = -2;
				entity.DescriptionAttribute.Value = "Created/Changed";
				entity.ActiveAttribute.Value = true;
				result.Add(entity);

				entity = new FeesBatchStatus();
				entity.CodeAttribute.Value = "CREATED/CHANGED/PRINTED/LOCKED";
				entity.IDAttribute.Value = -1;
				entity.DescriptionAttribute.Value = "Created/Changed/Printed/Locked";
				entity.ActiveAttribute.Value = true;
				result.Add(entity);
				
				return result;

			}
			
		}
	}

}
