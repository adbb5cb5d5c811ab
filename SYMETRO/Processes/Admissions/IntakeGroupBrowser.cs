using System.Data;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes.Admissions
{
	public sealed class IntakeGroupBrowser : AdmissionsProcessBase
	{

		private static readonly string m_processName = "ADMSetupAdmissionGroups";

		private const string SP_SEARCH = "symetro.adm_pix_IntakeGroupBrowser_Search";
		private const string SP_DELETE = "symetro.adm_pix_IntakeGroupBrowser_Delete";
			

		private const string PARAM_INTAKE_GROUP_ID = "@intake_group_id";
		private const string PARAM_INTAKE_GROUP_NAME = "@intake_group_name";
		private const string PARAM_ADMISSION_YEAR = "@admission_year_id";
		private const string PARAM_ADMISSION_SEASON = "@admission_season_id";
		private const string PARAM_YEAR_GROUP = "@year_group_id";
		private const string PARAM_ACTIVE = "@active_id";
		private const string PARAM_ASLEXPORT = "@exportasl";

		public const int ANY_VALUE = -1;

		private bool m_CanSetupGroups;
        private IntakeGroups m_IntakeGroups;
		private IntakeGroupDataLookupProvider m_DataLookupProcess;


		/// <summary>
		/// Returns an array containing the names of the processes
		/// hosted by this class.
		/// </summary>
		public static string[] HostedProcessName()
		{
			return new string[]{typeof(IntakeGroupDataLookupProvider).Name};
		}

		public IntakeGroups IntakeGroups
		{
			get
			{
				return m_IntakeGroups;
			}
		}

		public IntakeGroupDataLookupProvider DataLookupProcess
		{
			get
			{
				return m_DataLookupProcess;
			}
		}

		public bool CanSetupGroups
		{
			get 
			{
				return m_CanSetupGroups;
			}
		}


        /// <summary>
        /// Constructor for IntakeGroupBrowser
        /// </summary>
		public IntakeGroupBrowser()
		{
			m_DataLookupProcess = new IntakeGroupDataLookupProvider();
		}


        /// <summary>
        /// Check if user has permission to configure admissiongroups
        /// </summary>
		protected override void CheckProcessPermissions()
		{
			m_CanSetupGroups = Cache.ProcessAvailable(m_processName);
		}


		/// <summary>
		/// Searches the database for the intake group information along with various 
		/// filter criteria as used by the pixel with the same name. 
		/// </summary>
        /// <param name="intakeGroupName">Intake group name</param>
        /// <param name="admissionYearID">Academic year</param>
        /// <param name="admissionSeasonID">Admission season</param>
        /// <param name="yearGroupID">Year group</param>
        /// <param name="activeID">Is it active</param>
		[DatabaseCommand(SP_SEARCH)]
		public int Search(string intakeGroupName, int admissionYearID, 
			int admissionSeasonID, int yearGroupID, int activeID, bool exportASl = false)
		{			
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;

			addCommandParameter(cmd, PARAM_INTAKE_GROUP_NAME, 
				ReplaceWildcards(intakeGroupName + Cache.WildcardAny));
			addCommandParameter(cmd, PARAM_ADMISSION_YEAR, admissionYearID);	
			addCommandParameter(cmd, PARAM_ADMISSION_SEASON, admissionSeasonID);
			addCommandParameter(cmd, PARAM_YEAR_GROUP, yearGroupID);
			addCommandParameter(cmd, PARAM_ACTIVE, activeID);
			addCommandParameter(cmd, PARAM_ASLEXPORT, exportASl);

			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);

              m_IntakeGroups = new IntakeGroups(
                  new AbstractCollectionReference(m_DataLookupProcess.GetAdmissionYearsLookup),
                  new AbstractCollectionReference(m_DataLookupProcess.GetAdmissionSeasonsLookup),
                  new AbstractCollectionReference(m_DataLookupProcess.GetYearGroupsLookup),
                  new AbstractCollectionReference(m_DataLookupProcess.GetAdmissionPoliciesLookup));

              m_IntakeGroups.Populate(ds.Tables[0]);
              m_IntakeGroups.ClearChangeFlags();
			return m_IntakeGroups.Count;
		}

		/// <summary>
		/// Calls the database delete intake group stored procedure.
		/// </summary>
		/// <param name="intakeGroupID">The intake group id.</param>
		[DatabaseCommand(SP_DELETE)]
		public bool DeleteIntakeGroup(int intakeGroupID)
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			addCommandParameter(cmd, PARAM_INTAKE_GROUP_ID, intakeGroupID);

			using(DatabaseTransaction tx = new DatabaseTransaction())
			{				
				Cache.CurrentDatabase.ExecuteNoResult(cmd);
				tx.Commit();
			}
			return true;
		}

		public void Undo()
		{
            m_IntakeGroups.UndoChanges();
		}

		public bool Valid()
		{
			return m_IntakeGroups.Valid();
		}
	
		public bool Changed()
		{
			return m_IntakeGroups.Changed();
		}
		
		public void ClearChangeFlags()
		{
            m_IntakeGroups.ClearChangeFlags();
		}
	}

}
