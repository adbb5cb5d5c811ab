using System;
using System.Xml.Schema;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using SYMETRO.XMLServices;

using SYMETRO.Utilities;

using System.Data;


namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// ImportExportBase provides support methods for import and export functionality.
	/// </summary>
	public class ImportExportBase : ProcessBase
	{
		/// <summary>
		/// It gives the procedure name to load import groups.
		/// </summary>
		private const string m_constLoadPreadProcedure = "symetro.adm_pix_get_import_groups";
		/// <summary>
		/// Result-set positions returned by the import-groups procedure; changing the procedure's
		/// select order requires changing these to match.
		/// </summary>
		private const int TABLE_ADMISSION_YEARS	=	0;
		private const int TABLE_ADMISSION_SEASONS = 1;
		private const int TABLE_YEARGROUPS = 2;
		private const int TABLE_ADMISSION_POLICIES = 3;
		private const int TABLE_INTAKE_GROUPS = 4;
		private const int TABLE_PREAD_GROUPS = 5;

		private const string	PROCESS_BASIC_OAA			= "ADMRoutinesFinaliseOffersBasic";
		private const string	PROCESS_FULL_OAA			= "ADMRoutinesFinaliseOffersFull";

		#region Members
		/// <summary>
		/// The intake groups Lookup.
		/// </summary>
		private IntakeGroupLookups intakeGroupLookups;
		
		/// <summary>
		/// The master copy of the import groups.
		/// </summary>
		private IntakeGroupsForImports	m_IntakeGroups;
		#endregion

		public ImportExportBase()
		{
			// Construction fails with ProcessUnavailableException unless at least one of the offer
			// or import routines is available, so callers without any of them never get an
			// instance.
			CheckProcessPermission();
		}

		private void CheckProcessPermission()
		{
			// Only one of the four routines needs to be available; all four must be missing before
			// the throw.
			if(!Cache.ProcessAvailable(PROCESS_BASIC_OAA) && 
				!Cache.ProcessAvailable(PROCESS_FULL_OAA) &&
				!Cache.ProcessAvailable("ADMRoutinesImportADT") &&  
				!Cache.ProcessAvailable("ADMRoutinesImportATF"))
			{
				throw new ProcessUnavailableException();
			}
		}


		#region Callback Properties and Methods

		/// <summary>
		/// Getter and setter for Import Groups.
		/// </summary>
		public IntakeGroupsForImports IntakeGroups
		{
			get
			{
				return m_IntakeGroups;
			}
			set
			{
				m_IntakeGroups = value;
			}
		}

		/// <summary>
		/// Loads the import groups for the given year and entry month.
		/// </summary>
		/// <param name="dtEntryYearAndMonth">The admissions entry year and month.</param>
		/// <returns>Returns true if the import intake groups load was successful.</returns>
		[DatabaseCommand(m_constLoadPreadProcedure)]
		public bool LoadGroups(DateTime dtEntryYearAndMonth)
		{
			// The procedure name comes from the DatabaseCommand attribute on this method, so the
			// attribute and the call must stay together.
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(cmd,"@entry_date",dtEntryYearAndMonth);
			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);

			// The lookups are rebuilt on every load, so lookup collections from an earlier load
			// are not shared with the new groups.
			intakeGroupLookups = new IntakeGroupLookups();
			intakeGroupLookups.Populate(ds.Tables[TABLE_ADMISSION_YEARS],
				ds.Tables[TABLE_ADMISSION_SEASONS], 
				ds.Tables[TABLE_YEARGROUPS],
				ds.Tables[TABLE_ADMISSION_POLICIES]);

			// The intake groups resolve years, seasons, year groups and policies through delegates
			// onto the lookups built above, which is why the lookups must be populated first.
			m_IntakeGroups = new IntakeGroupsForImports(ds.Tables[TABLE_INTAKE_GROUPS],
				ds.Tables[TABLE_PREAD_GROUPS],
				new AbstractCollectionReference(intakeGroupLookups.GetAdmissionYears),
				new AbstractCollectionReference(intakeGroupLookups.GetSeasons),
				new AbstractCollectionReference(intakeGroupLookups.GetYearGroups),
				new AbstractCollectionReference(intakeGroupLookups.GetAdmissionsPolicies));

			// Always true; a failure surfaces as an exception from the database call or a missing
			// table index instead.
			return true;
		}

		/// <summary>
		/// Loads the import groups for the given year and entry month.
		/// </summary>
		/// <returns>Returns true if the import intake groups load was successful.</returns>
		[DatabaseCommand(m_constLoadPreadProcedure)]
		public bool LoadGroups()
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			// With no entry date, the minimum database date is passed in place of a real year and
			// month.
			DatabaseCommandCreator.addCommandParameter(cmd,"@entry_date",Cache.DBMinDate);
			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);

			intakeGroupLookups = new IntakeGroupLookups();
			intakeGroupLookups.Populate(ds.Tables[TABLE_ADMISSION_YEARS],
				ds.Tables[TABLE_ADMISSION_SEASONS], 
				ds.Tables[TABLE_YEARGROUPS],
				ds.Tables[TABLE_ADMISSION_POLICIES]);

			m_IntakeGroups = new IntakeGroupsForImports(ds.Tables[TABLE_INTAKE_GROUPS],
				ds.Tables[TABLE_PREAD_GROUPS],
				new AbstractCollectionReference(intakeGroupLookups.GetAdmissionYears),
				new AbstractCollectionReference(intakeGroupLookups.GetSeasons),
				new AbstractCollectionReference(intakeGroupLookups.GetYearGroups),
				new AbstractCollectionReference(intakeGroupLookups.GetAdmissionsPolicies));

			return true;
		}
		#endregion
	}
}
