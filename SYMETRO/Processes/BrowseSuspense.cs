using SYMETRO.Entities;
using System.Data;
namespace SYMETRO.Processes
{
	/// <summary>
	/// A employee summary from BB.
	/// </summary>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.CCS)]
	public sealed class BrowseSuspense : AbstractProcess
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

		public BrowseSuspense()
		{
		}

		#endregion

		#region Methods
		
		/// <summary>
		/// Load browse suspense data from database.
		/// </summary>
		[DatabaseCommandCreator.DatabaseCommand("symetro.per_pix_BrowseSuspense_Load")]
		public void Load(bool suspensionType)
		{
			System.Data.IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = System.Data.CommandType.StoredProcedure;

			// The stored procedure takes an integer flag: true is sent as 1 (matched) and false as
			// 0 (unmatched).
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@matched", suspensionType == true ? 1 : 0); // either matched or unmatched.
			// The query runs before the collection is cleared, so a failing call keeps the earlier
			// summaries.
			System.Data.DataTable data = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(dbCommand);

			// Clear any existing records.
			B2BEmployeeSummarys.Clear();

			// Each returned row becomes one summary; no rows leaves an empty collection.
			foreach (System.Data.DataRow row in data.Rows)
			{
				// Create new data instance and add to the collection.
				B2BEmployeeSummarys.Add(new SYMETRO.Entities.B2BEmployeeSummary(row));
			}
		}
		#endregion	
	}
}
