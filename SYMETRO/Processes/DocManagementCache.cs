/*
 * Fills the document management cache from a stored procedure run for the current user and hands
 * the DataSet to SYMETRO.Entities.DocManagementCache. In LSCToLec mode it then loads pending
 * documents and records which machine hosts the current database server. Refresh always reloads
 * under the shared lock, while Populate reloads only while the entity cache reports it is not
 * initialised.
 */
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Handles Document Management caching.
	/// </summary>
	public sealed class DocManagementCache : DatabaseCommandCreator
	{        
		private static object lockObject = new object();
		
		#region Public Functions
    public static void Refresh()
    {
      lock (lockObject)
      {
        populate();
        setDocuments();						
      }
    }

		public static void Populate()
		{
				if (SYMETRO.Entities.DocManagementCache.Initialised==false)
				{
					lock(lockObject)
					{
						// Checked again inside the lock so that concurrent callers who passed the
						// first check do not populate twice.
						if (SYMETRO.Entities.DocManagementCache.Initialised==false)
						{
							populate();
							setDocuments();						
						}
					}
				}
		}
		#endregion	
	
		#region Private Functions
		[DatabaseCommand("symetro.dm_pix_cache_populate_710"),System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void populate()
    {
      IDbCommand dbc = createDatabaseCommandFromAttribute(typeof(DocManagementCache));
      dbc.CommandType = CommandType.StoredProcedure;
      addCommandParameter(dbc, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);

			DataSet receivedData = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(dbc);
			SYMETRO.Entities.DocManagementCache.Populate(receivedData);
		}

		private static void setDocuments()
		{
			// Outside LSCToLec mode, no pending documents or server machine name are loaded.
			if (SYMETRO.Entities.Cache.CurrentEnvironmentMode!=SYMETRO.Entities.Cache.EnvironmentMode.LSCToLec)
			{
				return;
			}
			else
			{
            DocumentManagement.LoadPendingDocuments();
				AvailableDatabasesProcess availDbServerProcess = new AvailableDatabasesProcess();
				SYMETRO.Entities.Cache.CurrentDatabase.ServerMachineName = availDbServerProcess.GetMachineAndInstanceHostingServer(SYMETRO.Entities.Cache.CurrentDatabase.ServerName);
			}
		}

		#endregion
	}
}
