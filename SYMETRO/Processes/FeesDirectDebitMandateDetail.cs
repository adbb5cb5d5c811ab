/*
 * Runs one of three stored procedures for a set of bill payers: a preview, a list of their
 * instalments, or a list of direct debtors. Each method sends PayerSummarys as XML, replaces Data
 * with the returned DataSet and then empties PayerSummarys. Payers must therefore be assigned
 * again before every call. None of these calls opens a transaction.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// FeesDirectDebitMandateDetail business process.
	/// </summary>		
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.NoSupport)]
	public sealed class FeesDirectDebitMandateDetail : ProcessBase
	{
		public FeesBillPayerSummarys PayerSummarys = new FeesBillPayerSummarys();
		/// <summary>
		/// Holds only the result of the most recent call; empty until one has run.
		/// </summary>
		private DataSet data = new DataSet();
		public DataSet Data{get{return this.data;}}

		
		/// <summary>
		/// Constructor.
		/// </summary>
		public FeesDirectDebitMandateDetail() 
		{
			GroupCache.Populate();
			LookupCache.Populate();
			FeesCache.Populate();
		}

		[DatabaseCommandAttribute(StoredProcedure="symetro.Fees_pix_FeesDirectDebitMandateDetail_Preview")]
		public void Preview()
		{
			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@payer_xml", PayerSummarys.GetSaveXMLContent());			
			Database database = Cache.CurrentDatabase;
			data = database.RetrieveDataSet(dbCommand);
			// After this reset a following call sends no payers unless new ones are assigned.
			this.PayerSummarys = new FeesBillPayerSummarys();
		}

		[DatabaseCommandAttribute(StoredProcedure="symetro.Fees_pix_FeesDirectDebitMandateDetail_ListInstallments")]
		public void ListInstallments()
		{
			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@payer_xml", PayerSummarys.GetSaveXMLContent());			
			Database database = Cache.CurrentDatabase;
			this.data = database.RetrieveDataSet(dbCommand);
			this.PayerSummarys = new FeesBillPayerSummarys();	
		}

		[DatabaseCommandAttribute(StoredProcedure="symetro.Fees_pix_FeesDirectDebitMandateDetail_ListDirectDebtors")]
		public void ListDirectDebtors()
		{
			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@payer_xml", PayerSummarys.GetSaveXMLContent());			
			Database database = Cache.CurrentDatabase;
			this.data = database.RetrieveDataSet(dbCommand);
			this.PayerSummarys = new FeesBillPayerSummarys();	
		}

	}
}
