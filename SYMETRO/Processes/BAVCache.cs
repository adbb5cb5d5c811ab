using System.Runtime.CompilerServices;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Summary description for BAVCache.
	/// </summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.OpenGenericScriptable)]
	public sealed class BAVCache : ProcessBase
	{
		public BAVCache()
		{
		}

        
     	/// <summary>
     	/// Populates all the cache classes
     	/// </summary>
     	[MethodImpl(MethodImplOptions.NoInlining)]
     	[DatabaseCommand("symetro.bav_pix_BAVCache_Populate")]
		public static void Populate()
		{
      // Validation of addresses - Should only populate the cache once (ie. when it is not initialised)
      if (Entities.BAVCache.Initialised == false)
		  {
        // Set up the database command, returning multiple resultsets
        System.Data.IDbCommand dbCommand;

				// The type is passed in explicitly because this is a static method, so the
				// DatabaseCommand attribute on Populate has to be found through typeof.
				dbCommand = createDatabaseCommandFromAttribute(typeof(BAVCache));
				dbCommand.CommandType = System.Data.CommandType.StoredProcedure;
				// The timeout is 600 seconds; the procedure returns several result sets in one
				// DataSet.
				dbCommand.CommandTimeout = 600;

				// Execute the command
				System.Data.DataSet ds = Entities.Cache.CurrentDatabase.RetrieveDataSet(dbCommand);

				// populate the cache
				Entities.BAVCache.Populate(ds);
      }
		}
  }
}
