using System.Data;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using SYMETRO.Utilities;

namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// Process class for browsing communicatees.
	/// </summary>
	public sealed class CommunicateeBrowse : SYMETRO.Processes.Admissions.AdmissionsProcessBase
	{
		#region Constructors and Destructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public CommunicateeBrowse()
		{
			LookupCache.Populate();
			// The any-role must come first, because Search treats it as a marker and skips it when
			// it folds the real roles into one mask.
			m_Roles.Add(m_AnyRole);
			m_Roles.Add(SYMETRO.Entities.LookupCache.Roles[SYMETRO.Entities.Role.EnquirerCode]);
			m_Roles.Add(SYMETRO.Entities.LookupCache.Roles[SYMETRO.Entities.Role.ContactCode]);
			m_Roles.Add(SYMETRO.Entities.LookupCache.Roles[SYMETRO.Entities.Role.BillPayer]);
		}

		#endregion Constructors and Destructors 

		#region Protected methods

		/// <summary>
		/// No permission checking is required for this process.
		/// </summary>
		protected override void CheckProcessPermissions()
		{
		}

		#endregion Protected methods

		#region Public properties

		/// <summary>
		/// Property to return the persoon search results.
		/// </summary>
		public SYMETRO.Entities.Admissions.People Results
		{
			get 
			{
				return m_Results;
			}
		}

		/// <summary>
		/// Property to return the list of role filters that are available
		/// </summary>
		public SYMETRO.Entities.Roles Roles
		{
			get
			{
				return m_Roles;
			}
		}

		#endregion Public properties

		#region Public methods

		/// <summary>
		/// Sets the list of role filters that are available.
		/// </summary>
		/// <param name="roles">A Roles collection containing the role filters that should be added.
		/// </param>
		public void SetRoles(SYMETRO.Entities.Roles roles)
		{
			// SetRoles replaces the whole filter list, but always puts the any-role back at the
			// front, so selecting "any" still works afterwards.
			m_Roles.Clear();
			m_Roles.Add(m_AnyRole);

			foreach(SYMETRO.Entities.Role role in roles)
			{
				m_Roles.Add(role);
			}//for each
		}


		/// <summary>
		/// Searches for people given the specified criteria.
		/// </summary>
		/// <param name="strSurname">A string containing the surname to search for (NULL if any surname is acceptable).</param>
		/// <param name="strForename">A string containing the forename to search for (NULL if any forename is acceptable).</param>
		/// <param name="role">The Role to restrict the search to (NULL if any Role is acceptable)</param>
		/// <returns>The number of results.</returns>
		[DatabaseCommandCreator.DatabaseCommand("symetro.symetro_pix_browse_communicatee")]
		public int Search(string strSurname, string strForename, SYMETRO.Entities.Role role)
		{
			IDbCommand dbCmd = createDatabaseCommandFromAttribute();
            dbCmd.CommandType = CommandType.StoredProcedure;
			
			int iRole = 0;
			// A null or any-role search ORs together the bits of every listed role. With no real
			// roles in the list the mask is 0.
			if (role == null || role == m_AnyRole) 
			{
				//roll all roles into one
				foreach (SYMETRO.Entities.Role r in m_Roles) 
				{
					if (r != m_AnyRole) 
					{
						// Each role contributes one bit to the mask. For example, bits 1 and 4
						// give a mask of 5.
						iRole |= r.RoleBit;
					}//end if
				}//for each
			}
			else 
			{
				iRole = role.RoleBit;
			}
			
			// The any-wildcard is appended, so a surname search always matches by prefix. A null
			// name just becomes the wildcard alone, which matches every surname.
			DatabaseCommandCreator.addCommandParameter(dbCmd, @"@surname", 
				ReplaceWildcards(strSurname + SYMETRO.Entities.Cache.WildcardAny));
			DatabaseCommandCreator.addCommandParameter(dbCmd, @"@forename", 
				ReplaceWildcards(strForename + SYMETRO.Entities.Cache.WildcardAny));
			DatabaseCommandCreator.addCommandParameter(dbCmd, @"@role", iRole);

			DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCmd);
            m_Results = new SYMETRO.Entities.Admissions.People(dataSet.Tables[0]);
			// The count returned here is also kept in Results, which holds the full set until the
			// next search.
			return m_Results.Count;
		}
		#endregion Public methods

		#region Private properties and member variables




		/// <summary>
		/// Person Collection
		/// </summary>
		private SYMETRO.Entities.Admissions.People m_Results;

		/// <summary>
		/// Role filters available to be use
		/// </summary>
		private SYMETRO.Entities.Roles m_Roles = new SYMETRO.Entities.Roles();

		/// <summary>
		/// The "Any Role" item that we need.
		/// </summary>
		private SYMETRO.Entities.Role m_AnyRole = new Role("<Any>", 0);
	
		#endregion
	}
}
