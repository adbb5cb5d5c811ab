using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// a class to browse medical event types in the FD14 medical event type browser 
	/// </summary>
	public sealed class LookupEventTypeBrowser: AbstractProcess
	{
		/// <summary>
		/// Runs once per AppDomain, before the first instance, so the in-use delete exception is
		/// known to the database layer before any browse runs.
		/// </summary>
		static LookupEventTypeBrowser() 
		{
			// register the medical event type database exceptions with the database
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteInUse));

		}

		/// <summary>
		/// a class to browse medical event lookups
		/// </summary>
		public LookupEventTypeBrowser() : base()
		{
			// Fills the maintenance cache only if it is not yet initialised, so later instances
			// cost no database call.
			LookupMaintenanceCache.Populate();
		}

		/// <summary>
		/// find lookups which fit a certain criteria
		/// </summary>
		/// <param name="description">the desciption of the medical event type to match to </param>
		/// <returns>MedicalEventTypes object, ready for display in a grid</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_LoadMedicalEventTypes")]
		public MedicalEventTypes Browse(string description)
		{
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			// The description goes through ReplaceWildcards before it reaches the procedure, so
			// the caller's wildcard form is what gets matched.
			addCommandParameter(command, "@description", ReplaceWildcards(description));
			DataTable dataTable = Cache.CurrentDatabase.RetrieveDataTable(command, false);  //populate should never reset the current lookups!
			return new MedicalEventTypes(dataTable);
		}
	}
}
