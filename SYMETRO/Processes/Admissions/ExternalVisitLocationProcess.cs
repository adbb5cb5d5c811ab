/*
 * Creates and lists external visit locations through stored procedures, keeping the most recently
 * loaded list in a single shared instance. Creating a location clears that cached list. Readers
 * that pass repopulate false then get a fresh list on their next call, while the public
 * GetVisitLocations always queries again.
 */
using System.Data;
using Microsoft.Win32;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// Summary description for ExternalVisitLocationProcess.
	/// </summary>
	public sealed class ExternalVisitLocationProcess : ProcessBase
	{
		private static ExternalVisitLocationProcess instance;
		private ExternalVisitLocations visitLocations;
			
		/// <summary>
		/// Runs once, on first use of the class. It builds the shared instance and adds the
		/// duplicate-location exception type to DatabaseException's registered list.
		/// </summary>
		static ExternalVisitLocationProcess()
		{	
			instance = new ExternalVisitLocationProcess();
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DuplicateVisitLocationException));
		}

		
		public static ExternalVisitLocationProcess Instance 
		{ 
			get { return instance; }
		}

		[DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_visits_save_external_visit_location")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void CreateVisitLocation(
			ExternalVisitLocation visitLocation
		)
		{
			IDbCommand cmdCreateVisitLocation = createDatabaseCommandFromAttribute();
			cmdCreateVisitLocation.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(cmdCreateVisitLocation, "@description", visitLocation.Description);

			// The insert runs inside a transaction that is committed only if ExecuteNoResult
			// returns without throwing.
			using (DatabaseTransaction transaction = new DatabaseTransaction())
			{
				Cache.CurrentDatabase.ExecuteNoResult(cmdCreateVisitLocation);
				transaction.Commit();
			}
				
			// Clearing the cache makes the next GetVisitLocations(false) reload from the database,
			// so the new location is included.
			this.visitLocations = null;
		}	

		public ExternalVisitLocations GetVisitLocations()
		{
			return GetVisitLocations(true);
		}

		[DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_visits_select_external_visit_locations")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal ExternalVisitLocations GetVisitLocations(bool repopulate)
		{
			// repopulate true always queries the database. With false, the cached list is reused
			// unless nothing has been loaded yet or CreateVisitLocation has cleared it.
			if (repopulate || (visitLocations == null))								   
			{					
				IDbCommand cmdSelect = createDatabaseCommandFromAttribute();
				cmdSelect.CommandType = CommandType.StoredProcedure;
				DataTable dataTable = Cache.CurrentDatabase.RetrieveDataTable(cmdSelect);
				visitLocations = new ExternalVisitLocations();
				visitLocations.Populate(dataTable);
			}
			return visitLocations;
		}
	}
}
