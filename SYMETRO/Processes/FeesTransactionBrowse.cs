/*
 * Loads one payer's fee transactions through a stored procedure into an entity collection for
 * browsing. The constructor refreshes the fees cache first. Each Search call replaces the
 * collection, so Transactions shows only the most recent search.
 */
using Database = SYMETRO.Entities.Database;
using SYMETRO.Entities;
using Cache = SYMETRO.Entities.Cache;
using System.Data;

namespace SYMETRO.Processes
{
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.THIRD_PARTY_APPLICATION)]
	public sealed class FeesTransactionBrowse : ProcessBase
	{
		public SYMETRO.Entities.FeesTransactions Transactions
		{
			get
			{
				return transactions;
			}
		}

		/// <summary>
		/// Starts as an empty collection, so Transactions is not null before the first Search call.
		/// </summary>
		SYMETRO.Entities.FeesTransactions transactions = new SYMETRO.Entities.FeesTransactions(InformationDomainEnum.BACK_OFFICE_ADMINISTRATION);

		public FeesTransactionBrowse()
			// constructor 
		{
			// Make sure cache is up to date
			FeesCache.Populate();

		}

		[DatabaseCommandAttribute("symetro.Fees_pix_FeesTransactionBrowse_Populate")]
		public void Search(int payerID)
		{
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(command, "@payerId", payerID);

			SYMETRO.Entities.Database db = Cache.CurrentDatabase;
			DataSet ds = db.RetrieveDataSet(command);

			// The collection is replaced before the row count is checked, so a payer with no rows
			// gives an empty collection rather than the previous payer's results.
			transactions = new SYMETRO.Entities.FeesTransactions(InformationDomainEnum.BACK_OFFICE_ADMINISTRATION);
			if (ds.Tables[0].Rows.Count > 0)
			{
				// Populate batches and give entities a LoadedState!
				transactions.Populate(ds.Tables[0]);
			}
		}
	}
}
