using System;
using System.Data;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using SYMETRO.Utilities;

namespace SYMETRO.Processes.Admissions
{

	/// <summary>
	/// Process class for browsing Admissions Policies.
	/// </summary>
	public sealed class BrowseAdmissionPolicies : SYMETRO.Processes.Admissions.AdmissionsProcessBase
	{
		#region Constructors and Destructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public BrowseAdmissionPolicies() { 
			// The lookup cache must be filled before ActiveStates is read from it below.
			SYMETRO.Processes.LookupCache.Populate();
			ActiveStates = (SYMETRO.Entities.AbstractCollection)SYMETRO.Entities.LookupCache.ActiveStates.Clone();
			SYMETRO.Utilities.CESTrace.Assert(ActiveStates.ExistsCode(m_constObsoleteActiveCode));
			// The state list is cloned first, so dropping the obsolete state here leaves the
			// shared cache untouched. The assert only traces when the code is missing; Remove
			// still runs either way.
			ActiveStates.Remove(m_constObsoleteActiveCode);
			// The any-state gets an ID of Int32.MaxValue - 1 and the wildcard code, so it cannot
			// match a real state taken from the cache.
			AnyState = new SYMETRO.Entities.ActiveState(Int32.MaxValue - 1, Cache.WildcardAny, AnyLabel, true);
		}


		#endregion Constructors and Destructors 

		#region Protected methods

		/// <summary>
		/// Overloaded implementation of base class' method.
		/// </summary>
		protected override void CheckProcessPermissions()
		{
			// Unlike the other processes, a missing setup right does not throw here; it only turns
			// off CanSetupPolicies, so browsing stays open to every user.
			m_CanSetupPolicies = Cache.ProcessAvailable(m_ProcessName);
		}

		#endregion Protected methods

		#region Private properties and member variables

		//	Process names:
		private readonly string m_ProcessName = @"ADMSetupPolicies";

		//  The string for the any label
		private const string m_constAnyLabel = @"Any";

		//  The obsolete active code
		private const string m_constObsoleteActiveCode = @"O";

		//  The procedure for browsing policies
		private const string m_constBrowseProcedure = @"symetro.adm_pix_browse_admission_policy";

		//  The policies found by the last search
		private AdmissionsPolicyCollection m_AdmissionPolicies;

		//  Whether the user may set up policies
		private bool m_CanSetupPolicies;
		#endregion Private properties and member variables

		#region Public properties

		/// <summary>
		/// The active states available for filtering, without the obsolete state.
		/// </summary>
		public SYMETRO.Entities.AbstractCollection ActiveStates;

		/// <summary>
		/// The state representing any active state.
		/// </summary>
		public SYMETRO.Entities.ActiveState AnyState;

		/// <summary>
		/// Return the any label.
		/// </summary>
		public string AnyLabel
		{
			get
			{
				return @"<" + SYMETRO.Entities.Cache.UserInterfaceLabel(m_constAnyLabel) + @">";
			}
		}

		/// <summary>
		/// Return the admission policies.
		/// </summary>
		public AdmissionsPolicyCollection AdmissionPolicies
		{
			get
			{
				return m_AdmissionPolicies;
			}
		}

		/// <summary>
		/// Property to show whethe the user has permissions to setup policies
		/// </summary>
		public bool CanSetupPolicies
		{
			get
			{
				return m_CanSetupPolicies;
			}
		}

		#endregion Public properties

		#region Public methods

		/// <summary>
		/// Searches for policies given the specified criteria.
		/// </summary>
		/// <param name="strName">A string containing the name to search for (supports wildcards).
		/// </param>
		/// <param name="strActiveCode">A string containing the active code.</param>
		[DatabaseCommandCreator.DatabaseCommand(m_constBrowseProcedure)]
		public bool FindPolicies(string strName, string strActiveCode)
		{
			// The previous results are cleared first, so a failed query leaves AdmissionPolicies
			// null rather than holding stale policies.
			m_AdmissionPolicies = null;
			
			IDbCommand dbCmd = createDatabaseCommandFromAttribute();
			dbCmd.CommandType = CommandType.StoredProcedure;
			
			DatabaseCommandCreator.addCommandParameter(dbCmd, @"@name", ReplaceWildcards(strName));

			// Only "A" and "I" turn into an @active bit (1 or 0). Any other code, the any-state
			// wildcard included, leaves the parameter out, so policies of every state are
			// returned.
			if (strActiveCode == @"A" 
				|| strActiveCode == @"I")
			{
				DatabaseCommandCreator.addCommandParameter(dbCmd, @"@active", 
					(strActiveCode == @"A" ? 1 : 0));
			}
			DataTable dataTable = Cache.CurrentDatabase.RetrieveDataTable(dbCmd);

			m_AdmissionPolicies = new AdmissionsPolicyCollection(dataTable);
			
			return true;
		}
		#endregion Public methods


	}
}
