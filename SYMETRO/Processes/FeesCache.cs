namespace SYMETRO.Processes
{
	using System.Data;
	using System.IO;
	using SYMETRO.Entities;
	using SYMETRO.Plugins;

	/// <summary>
	/// A cache that brings together all the Fees reference data together into one transaction.
	/// It is used by the install code to populate the Caches, and by the Fees Maintenance
	/// processes.  It encapsulates the stored procedure that populate all the FEES caches.
	/// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.uncheckedExportingAssembly)]
    public sealed class FeesCache : DatabaseCommandCreator
	{
		/// <summary>
		/// The fees plugin folder is resolved once, relative to the application's startup path.
		/// </summary>
		private static string plugInPath = Path.Combine( Cache.ApplicationStartupPath,"Plugins\\Fees");
		private static SymetroPluginManager pluginManager = new SymetroPluginManager(plugInPath);
		private static IGLInterface PlugInForGLInterface = null;

		[DatabaseCommand("symetro.fees_pix_Fees_MaintainCache")]
		public static void Repopulate()
		{
			IDbCommand command = createDatabaseCommandFromAttribute(typeof(FeesCache));
			command.CommandType = CommandType.StoredProcedure;

			Database database = Cache.CurrentDatabase;
			DataSet data = database.RetrieveDataSet(command);

			SYMETRO.Entities.FeesCache.Populate (data);
		}

		[DatabaseCommand("symetro.fees_pix_Fees_MaintainCache")]
		public static void Populate()
		{
			// Only the first call queries the database; use Repopulate to force a refresh after
			// saving reference data.
			if (!SYMETRO.Entities.FeesCache.Initialised)
			{
				Repopulate ();
			}
		}

		public static bool ShowGlInterfaceReport()
		{
			// When no plugin assembly is configured the report is hidden without loading anything.
			if (SYMETRO.Entities.FeesCache.GLInterfacePluginInfo.plugInInfoForGLInterface.ContainingAssembly != null)
			{
				// A plugin that does not implement IGLInterface yields null and the report is
				// hidden.
				PlugInForGLInterface = pluginManager.createInstanceOf(SYMETRO.Entities.FeesCache.GLInterfacePluginInfo.plugInInfoForGLInterface) as IGLInterface;
				return (PlugInForGLInterface != null) && PlugInForGLInterface.ShowGLInterfaceReport;
			}
			else
			{
				return false;
			}
		}
	}
}
