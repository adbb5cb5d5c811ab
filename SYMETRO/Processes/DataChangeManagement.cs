using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// provides all the functionality for Data Change Management
	/// </summary>
	public sealed class DataChangeManagement : AbstractProcess
	{
        public DataChangeManagement()
		{
		}

		/// <summary>
		/// Various module types which will generate an audit.
		/// Must match the module_area column in the db_data_changes_settings table.
		/// </summary>
		public enum ModuleAreaEnum {CORE};

		
		/// <summary>
		/// Loads the settings from the database.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.db_pix_datachangesettings_load")]
		public DataChangeSettings Load(ModuleAreaEnum moduleArea)
		{
			// new item to stand in for non-existing values. 
			DataChangeSettings dataChangeSettings = new DataChangeSettings();
						
			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = System.Data.CommandType.StoredProcedure;
            addCommandParameter(dbCommand, "@module_area", moduleArea.ToString() );
			
			//  Get the database to populate the settings.
			DataSet data = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
			// Settings are only read when exactly two tables come back; any other count leaves a
			// default DataChangeSettings.
			if (data.Tables.Count == 2)
			{
				dataChangeSettings = new DataChangeSettings(data);
			}

			// Change flags are cleared so the settings that were just loaded do not count as
			// unsaved edits.
			dataChangeSettings.ClearChangeFlags();

			return dataChangeSettings;
		}
		
		/// <summary>
		/// Saves the settings to the database.
		/// </summary>
		/// <returns>true if the save was successful.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.db_pix_datachangesettings_Save")]
		public bool Save(ModuleAreaEnum moduleArea, DataChangeSettings settings, out string errorMessage)
		{
			bool success = false;
			errorMessage = "";

			//  Save the settings to the database.
			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;

			addCommandParameter(dbCommand, "@module_area", moduleArea.ToString());
			addCommandParameter(dbCommand, "@SettingsXml", settings.ToXml() );

			try
			{
				using (DatabaseTransaction transaction = new DatabaseTransaction())
				{
					Cache.CurrentDatabase.ExecuteNoResult(dbCommand);

					transaction.Commit();
					success = true;
					// Change flags are only cleared once the commit has succeeded, so a failed
					// save keeps the edits marked as changed.
					settings.ClearChangeFlags();
				}
			}
			catch (System.Data.SqlClient.SqlException sqlEx)
			{
				// Only SqlException is caught here; any other exception goes up to the caller.
				errorMessage = sqlEx.Message;
			}

			return success;
		}
		
	}
}
