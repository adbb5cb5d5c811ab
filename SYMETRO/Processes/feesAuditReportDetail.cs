using System.Data;
using System.Data.SqlClient;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary> 
	/// Process for the Fees Audit Report screen.                                     
	/// </summary>
    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.PDF)]
	public sealed class FeesAuditReportDetail : ProcessBase
	{
		#region Declarations
		/// <summary>
		/// This is batch's 'sortWithinBatchcode'.
		/// </summary>
		private EntityAttribute sortbatch = new EntityAttribute(InformationDomainEnum.DataLoad, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetChargeBatchSortWithinBatches));

        private DataSet data = new DataSet();

		/// <summary>
		/// Holds the array of batch summarys.
		/// </summary>
		public FeesBatchSummarys BatchSummarys =
			new FeesBatchSummarys(InformationDomainEnum.DataLoad);
		#endregion

		#region Public Properties

		public FeesChargeBatchSortWithinBatch Sortbatch
		{
			get
			{
				return sortbatch.Value as FeesChargeBatchSortWithinBatch;
			}			
		}


		/// <summary>
		/// Gets the data contained.
		/// </summary>
		public DataSet Data
		{
			get{return data;}
		}

		public EntityAttribute SortbatchAttribute
		{
			get
			{
				return sortbatch;
			}			
		}
		#endregion			

		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public FeesAuditReportDetail()
		{
			// get the static Fees data loaded automatically
            FeesCache.Populate();
		}
		#endregion

		#region Database Methods
		[DatabaseCommandAttribute("symetro.Fees_pix_FeesAuditReportDetail_Preview")] 
		public DataSet Preview()
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();

			cmd.CommandType = CommandType.StoredProcedure;
			
			DatabaseCommandCreator.addCommandParameter(cmd, "@sortid", SortbatchAttribute);
			DatabaseCommandCreator.addCommandParameter(cmd, "@batch_xml", BatchSummarys.GetBatchSummarySaveXMLContent());

			Database database = Cache.CurrentDatabase;

			// The result replaces the Data property's contents, so callers reading Data afterwards
			// see the latest preview.
			data = database.RetrieveDataSet(cmd);
            return data;
		}

		[DatabaseCommandAttribute("symetro.Fees_pix_FeesAuditReportDetail_Update")] 
		public void Update()
		{
			FeesBatchSummarys sums = new FeesBatchSummarys(InformationDomainEnum.DataLoad);

            /*will only save modifications that are required, i.e. if any either 
            declined or accepted then save the details*/
            foreach (FeesBatchSummary batch in BatchSummarys.Value)
            {
                // Batches with no entries are skipped, so the update XML carries only batches that
                // have entries.
                if (batch.TotalEntries == 0)
                { continue; }

                // The batch objects are added to the filtered collection as they are, not copied,
                // so the XML reflects their current state.
                sums.Add(batch);
            }

			IDbCommand cmd = createDatabaseCommandFromAttribute();

			cmd.CommandType = CommandType.StoredProcedure;
            
			DatabaseCommandCreator.addCommandParameter(cmd, "@batch_xml", sums.GetBatchSummarySaveXMLContent());
			DatabaseCommandCreator.addCommandParameter(cmd, "@userid", Cache.CurrentUser.UserID);

			Database database = Cache.CurrentDatabase;

			database.ExecuteNoResult(cmd);
		}
		#endregion
	}
}
