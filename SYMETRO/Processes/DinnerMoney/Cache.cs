/*
 * Loads the entity-level DinnerMoney cache from the database and keeps four default directory
 * settings in an INI file in the user's application data folder. Populate does nothing once the
 * entity cache reports Initialised, so the query and the INI reads happen only while that flag is
 * false. Each Set method writes the INI file first and then updates the matching cached property.
 * The private constructor means the class is used only through its static members.
 */
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;
using SYMETRO.Utilities;
using System;
using System.IO;
using System.Data;

namespace SYMETRO.Processes.DinnerMoney {
	[ThirdPartyPublication]
	public sealed class Cache: DatabaseCommandCreator {
		private const string INI_FILE_NAME								= "SYMETRODotNet.ini";
		private const string INI_SECTION								= "DinnerMoneyProcesses";
		private const string INI_KEY_DEFAULT_MEAL_DEFINITIONS_EXPORT_DIRECTORY	= "DefaultMealDefinitionsExportDirectory";
		private const string INI_KEY_DEFAULT_MEAL_DEFINITIONS_IMPORT_DIRECTORY	= "DefaultMealDefinitionsImportDirectory";
		private const string INI_KEY_DEFAULT_BANKING_CODES_EXPORT_DIRECTORY		= "DefaultBankingCodesExportDirectory";
		private const string INI_KEY_DEFAULT_BANKING_CODES_IMPORT_DIRECTORY		= "DefaultBankingCodesImportDirectory";
		
		/// <summary>
		/// Resolved once, when the type is first used, by combining the current user's application
		/// data folder with the file name.
		/// </summary>
		private static readonly string iniFileName							= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), INI_FILE_NAME);
		
		[CoverageExclude]
		private Cache() {}

		[CoverageExclude]
		public static void SetMainModuleDirectoryName(string directoryName) {
			// Only stores the directory on Utilities.XML; nothing here reads it back.
			Utilities.XML.mainModuleDirectoryName	= directoryName;
		}

		[DatabaseCommand("symetro.dyn_pix_Cache_Populate")]
		public static void Populate() {
			if (!Entities.DinnerMoney.Cache.Initialised) {
				IDbCommand databaseCommand	= createDatabaseCommandFromAttribute(typeof(Cache));

				databaseCommand.CommandType				= CommandType.StoredProcedure;

				addCommandParameter(databaseCommand, "@person_id",				Entities.Cache.CurrentUser.PersonID);
				addCommandParameter(databaseCommand, "@include_meal_setups",	true);

				// One call returns a data set that is handed whole to the entity cache's own
				// Populate.
				DataSet results		= Entities.Cache.CurrentDatabase.RetrieveDataSet(databaseCommand);

				Entities.DinnerMoney.Cache.Populate(results);

				// The INI values are read only inside this guarded block, so an edit to the file
				// by other means after the first population is not picked up. The Set methods
				// below are the path that updates both the file and the cache.
				INIFile iniFile	= new INIFile(iniFileName);

				Entities.DinnerMoney.Cache.DefaultMealDefinitionsExportDirectory	= iniFile.Read(INI_SECTION,	INI_KEY_DEFAULT_MEAL_DEFINITIONS_EXPORT_DIRECTORY);
				Entities.DinnerMoney.Cache.DefaultMealDefinitionsImportDirectory	= iniFile.Read(INI_SECTION,	INI_KEY_DEFAULT_MEAL_DEFINITIONS_IMPORT_DIRECTORY);
				Entities.DinnerMoney.Cache.DefaultBankingCodesExportDirectory		= iniFile.Read(INI_SECTION,	INI_KEY_DEFAULT_BANKING_CODES_EXPORT_DIRECTORY);
				Entities.DinnerMoney.Cache.DefaultBankingCodesImportDirectory		= iniFile.Read(INI_SECTION,	INI_KEY_DEFAULT_BANKING_CODES_IMPORT_DIRECTORY);
			}
		}

		/// <summary>
		/// The file is written before the cache, so if Write throws, the cached directory keeps its
		/// old value. The other three Set methods follow the same order for their own keys.
		/// </summary>
		public static void SetDefaultMealDefinitionsExportDirectory(string value) {
			INIFile	iniFile	= new INIFile(iniFileName);

			iniFile.Write(INI_SECTION, INI_KEY_DEFAULT_MEAL_DEFINITIONS_EXPORT_DIRECTORY, value);

			Entities.DinnerMoney.Cache.DefaultMealDefinitionsExportDirectory = value;
		}

		public static void SetDefaultMealDefinitionsImportDirectory(string value) {
			INIFile	iniFile	= new INIFile(iniFileName);

			iniFile.Write(INI_SECTION, INI_KEY_DEFAULT_MEAL_DEFINITIONS_IMPORT_DIRECTORY, value);

			Entities.DinnerMoney.Cache.DefaultMealDefinitionsImportDirectory = value;
		}

		public static void SetDefaultBankingCodesExportDirectory(string value) {
			INIFile	iniFile	= new INIFile(iniFileName);

			iniFile.Write(INI_SECTION, INI_KEY_DEFAULT_BANKING_CODES_EXPORT_DIRECTORY, value);

			Entities.DinnerMoney.Cache.DefaultBankingCodesExportDirectory = value;
		}

		public static void SetDefaultBankingCodesImportDirectory(string value) {
			INIFile	iniFile	= new INIFile(iniFileName);

			iniFile.Write(INI_SECTION, INI_KEY_DEFAULT_BANKING_CODES_IMPORT_DIRECTORY, value);

			Entities.DinnerMoney.Cache.DefaultBankingCodesImportDirectory = value;
		}
	}
}
