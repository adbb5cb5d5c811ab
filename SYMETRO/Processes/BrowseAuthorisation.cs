using SYMETRO.Entities;


namespace SYMETRO.Processes
{
	/// <summary>
	/// An employee summary from BB.
	/// </summary>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.CCS)]
	public sealed class BrowseAuthorisation : AbstractProcess

	{
		#region Properties
		
		// The B2BEmployeeSummarys extracted from the database.
		private SYMETRO.Entities.B2BEmployeeSummarys b2bEmployeeSummarys = new SYMETRO.Entities.B2BEmployeeSummarys();
		public SYMETRO.Entities.B2BEmployeeSummarys B2BEmployeeSummarys
		{
			get
			{
				return b2bEmployeeSummarys;
			}
		}

		#endregion

		#region Constructor

		public BrowseAuthorisation()
		{
		}

		#endregion

		#region Methods
		
		/// <summary>
		/// Load browse authorisation data from database.
		/// </summary>
		[DatabaseCommandCreator.DatabaseCommand("symetro.per_pix_BrowseAuthorisation_Load")]
		public void Load()
		{
			System.Data.IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = System.Data.CommandType.StoredProcedure;
			// The database is queried before the collection is cleared, so if the query throws,
			// the previous summaries stay in place.
			System.Data.DataTable data = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(dbCommand);

			// Clear any existing records.
			B2BEmployeeSummarys.Clear();

			// Each row becomes one summary; an empty result leaves the collection empty.
			foreach (System.Data.DataRow row in data.Rows)
			{
				// Create new data instance and add to the collection.
				B2BEmployeeSummarys.Add(new SYMETRO.Entities.B2BEmployeeSummary(row));
			}
		}
		#endregion	
	}
}
