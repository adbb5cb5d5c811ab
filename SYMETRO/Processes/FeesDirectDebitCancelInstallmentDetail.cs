/*
 * Sends the bill payers in PayerSummarys to a stored procedure that cancels direct-debit
 * instalments, optionally clearing schedules, and records the counts of payers and schedules the
 * database returns. A successful Save sets both counts and empties PayerSummarys, so payers must
 * be set again before the next call.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// FeesDirectDebitCancelInstallmentDetail business process.
	/// </summary>		
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.NoSupport)]
	public sealed class FeesDirectDebitCancelInstallmentDetail : ProcessBase
	{
		/// <summary>
		/// Set only by Save; each keeps its previous value when its result table has no row.
		/// </summary>
		public int NumberOfPayers;
		public int NumberOfSchedules;
		public FeesBillPayerSummarys PayerSummarys = new FeesBillPayerSummarys();	


		/// <summary>
		/// Constructor.
		/// </summary>
		public FeesDirectDebitCancelInstallmentDetail() 
		{
			GroupCache.Populate();
			LookupCache.Populate();
			FeesCache.Populate();
		}
		

		[DatabaseCommandAttribute(StoredProcedure="symetro.Fees_pix_FeesDirectDebitCancelInstallmentDetail_Save")]
		public bool Save(bool ClearSchedules)
		{
			bool success = false;
			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@payer_xml", PayerSummarys.GetSaveXMLContent());
			// The ClearSchedules argument is sent as 1 or 0.
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@clear_schedules", ClearSchedules?1:0);
			using (DatabaseTransaction transaction = new DatabaseTransaction())
			{			
				Database database = Cache.CurrentDatabase;
				DataSet ds = database.RetrieveDataSet(dbCommand);
				// Commit runs before the results are read.
				transaction.Commit();

				// Success requires at least one returned table; the first holds NumberOfPayers,
				// the second NumberOfSchedules, each cast straight to int.
				if (ds.Tables.Count>0)
				{
					if (ds.Tables[0].Rows.Count>0 )
					{
						this.NumberOfPayers = (int)ds.Tables[0].Rows[0]["NumberOfPayers"];
					}
					if (ds.Tables[1].Rows.Count>0 )
					{
						this.NumberOfSchedules = (int)ds.Tables[1].Rows[0]["NumberOfSchedules"];
					}
					success = true;
					this.PayerSummarys = new FeesBillPayerSummarys();
				}
			}
			return success;
		}
	}
}
