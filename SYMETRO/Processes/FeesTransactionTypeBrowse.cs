using System;
using System.Data;
using System.Data.SqlClient;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Summary description for FeesTransactionTypeBrowse.
	/// </summary>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.USER_INTERFACE)] 
	public sealed class FeesTransactionTypeBrowse : ProcessBase
	{
		//attributes
		private FeesTransactionTypeSummarys transactionTypes;
		/// <summary>
		/// The code is limited to 8 characters and the description to 32, both passed to the browse
		/// procedure as filters.
		/// </summary>
		private SYMETRO.Entities.StringAttribute code = new SYMETRO.Entities.StringAttribute(0, 8, InformationDomainEnum.Integer);
		private SYMETRO.Entities.StringAttribute description = new SYMETRO.Entities.StringAttribute(0, 32, InformationDomainEnum.Integer);

		/// <summary>
		/// Type summaries
		/// </summary>
		public FeesTransactionTypeSummarys TransactionTypes
		{
			get { return transactionTypes; }
			set { transactionTypes = value; }
		}

		/// <summary>
		/// Code for browselist
		/// </summary>
		public SYMETRO.Entities.StringAttribute CodeAttribute { get { return code; } }

		/// <summary>
		/// Description for browselist
		/// </summary>
		public SYMETRO.Entities.StringAttribute DescriptionAttribute { get { return description; } }

		/// <summary>
		/// Code for browselist
		/// </summary>
		public string GlCode { get { return code.Value; } set { code.Value = value; } }

		/// <summary>
		/// Description for browselist
		/// </summary>
		public string Description { get { return description.Value; } set { description.Value = value; } }

		/// <summary>
		/// Default populate browselist
		/// </summary>
		public FeesTransactionTypeBrowse()
		{
			//ensure cache is populated
			FeesCache.Populate();
		}

		/// <summary>
		/// Populate method for browse list
		/// </summary>
		[DatabaseCommandAttribute("symetro.Fees_pix_FeesTransactionTypeBrowse_Populate")]
		public void Populate() 
		{
			IDbCommand command = base.createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(command, "@transactioncode", this.CodeAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@transactiondescription", this.DescriptionAttribute);

			Database db = Cache.CurrentDatabase;
			DataSet ds = db.RetrieveDataSet(command);

			transactionTypes = new FeesTransactionTypeSummarys();
			// When no rows come back, the list is left as an empty collection rather than null.
			if (ds.Tables[0].Rows.Count > 0) {transactionTypes.Populate(ds.Tables[0]);}
		}
				
		/// <summary>
		/// Delete selected record from the database and repopulate fees cache
		/// </summary>
		[DatabaseCommandAttribute("symetro.Fees_pix_FeesTransactionTypeBrowse_Delete")]
		public bool Delete(int transactionTypeId) 
		{
			bool deleteFlag = false;
			IDbCommand command = base.createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(command, "@transactionTypeId", transactionTypeId);
			
			// Any SqlException from the delete is taken to mean the type is in use. The user sees
			// a validation message and the result is false.
			try
			{
				using(DatabaseTransaction trans = new DatabaseTransaction()) 
				{					
					Cache.CurrentDatabase.ExecuteNoResult(command);
					trans.Commit();
					deleteFlag = true;
					//repopulate the cache
					FeesCache.Repopulate();
				}
			}
			catch(SqlException exception)
			{
                System.Console.Write(exception.Message);
                Cache.StatusMessage("Transaction Type cannot be deleted, since it is in use.", UserMessageEventEnum.Validation);
			}
			return deleteFlag;	
		}
	}
}
