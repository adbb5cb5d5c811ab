/*
 * Finds people who hold one role, and removes that role from a chosen person; the person is
 * deleted entirely once no roles remain. Search fills Persons from the browse procedure. Load or
 * Load(personId) then reads the chosen person into the detail fields, OtherRoles and Summarys, and
 * the Summarys' CanDelete flags decide CanDelete. Load and Delete both act on selectedPerson and
 * do nothing while it is 0. When the role procedure reports zero remaining roles, the person's
 * details and then the person record are removed, each in its own committed transaction, and any
 * error is left in ErrorMessage.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Retrieves a list of matching Persons to their roles and allows operators to delete Person Roles
	/// </summary>
	public sealed class DeletePersonRole: ProcessBase, IPersonBrowserProcess
	{
		/// <summary>
		/// Each method that builds a command carries NoInlining and a DatabaseCommandAttribute
		/// naming one of these procedures, and createDatabaseCommandFromAttribute is called only
		/// from those methods.
		/// </summary>
		private const string SEARCH_PROCEDURE= "symetro.sta_pix_browse_people_role";
		private const string LOAD_PROCEDURE = "symetro.sta_pix_prepare_person_delete_role";
		private const string DELETE_ROLE_PROCEDURE = "symetro.sta_pix_delete_role";
		private const string DELETE_PERSON_DETAILS_PROCEDURE = "symetro.sta_pix_delete_person_details";
		private const string DELETE_PERSON_PROCEDURE = "symetro.sta_pix_delete_person";

		// Search Details
		private PersonSummaryCollection persons = new PersonSummaryCollection();

		// Search Parameters
		private EntityAttribute selectedRole = new EntityAttribute ( InformationDomainEnum.AnyString, new AbstractCollectionReference(SYMETRO.Entities.LookupCache.GetRoles ));
		private EntityAttribute gender = new EntityAttribute ( InformationDomainEnum.AnyString, new AbstractCollectionReference(SYMETRO.Entities.LookupCache.GetGenders ));

		// Selection
		private int selectedPerson;

		// Details Tab Attributes
		private Person person;
		ObjectAttribute photoAttribute;
		string yearGroup;
		string regGroup;
		/// <summary>
		/// DateTime.Today is read when the instance is built, so the upper bound of the range stays
		/// fixed for the life of this process.
		/// </summary>
		DateAttribute latestAdmissionDOA = new DateAttribute(Cache.DBMinDate, DateTime.Today, InformationDomainEnum.AnyDate);
		DateAttribute latestAdmissionDOL = new DateAttribute(Cache.DBMinDate, DateTime.Today, InformationDomainEnum.AnyDate);

		// Deleted Attributes
		private bool canDelete = false;
		private Roles otherRoles = new Roles();
		private string message;
		private DataSummarys summarys;

		/// <summary>
		/// The role argument is a key into the cached Roles lookup, and the gender filter starts at
		/// the entry with code "U".
		/// </summary>
		public DeletePersonRole(string role)
		{
			// Ensure cache is populated
			LookupCache.Populate();

			// Set Selected Role 
			selectedRole.Value = SYMETRO.Entities.LookupCache.Roles[role];

			// Ensure Person Browser Fields Defaulted
			gender.Value  = SYMETRO.Entities.LookupCache.Genders.ItemByCode ( "U" );
			
			ErrorMessage = string.Empty;
		}

		public string ErrorMessage { get; private set;}

		public EntityAttribute SelectedRole
		{
			get { return selectedRole; }
		}

		public EntityAttribute Gender
		{
			get { return gender; }
		}

		public PersonSummaryCollection Persons
		{
			get { return persons; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute(SEARCH_PROCEDURE)]
		public void Search(string surname, string forename, string gender, string admissionNumber, DateTime dateofbirth)
		{
			// A new collection replaces the old one, so results from an earlier search never mix
			// with this one.
			persons = new PersonSummaryCollection();

			// Create command for Search
			IDbCommand cmdSearch = createDatabaseCommandFromAttribute();
			cmdSearch.CommandType = CommandType.StoredProcedure;

			// surname, forename and admissionNumber must not be null, because EndsWith is called
			// on each of them.
			string lSurname = surname;
			string lForename = forename;
			string lAdmissionNumber = admissionNumber;

			// A trailing any-match wildcard is added only if one is missing, so "Smi" becomes a
			// prefix match while "Smi" followed by the wildcard is left unchanged.
			if(!lSurname.EndsWith(SYMETRO.Entities.Cache.WildcardAny))
				lSurname+=SYMETRO.Entities.Cache.WildcardAny;

			if(!lForename.EndsWith(SYMETRO.Entities.Cache.WildcardAny))
				lForename+=SYMETRO.Entities.Cache.WildcardAny;

			if(!lAdmissionNumber.EndsWith(SYMETRO.Entities.Cache.WildcardAny))
				lAdmissionNumber+=SYMETRO.Entities.Cache.WildcardAny;

			// Append creteria
			addCommandParameter(cmdSearch, "@Surname", ReplaceWildcards (lSurname ));
			addCommandParameter(cmdSearch, "@Forename", ReplaceWildcards (lForename ) );
			addCommandParameter(cmdSearch, "@admission_number", ReplaceWildcards (lAdmissionNumber ) );

			// A date on or before 1 January 1900, including DateTime.MinValue, leaves the
			// date-of-birth filter off.
			if(dateofbirth > DateTime.MinValue && dateofbirth > DateTime.Parse ("01/01/1900"))
				addCommandParameter(cmdSearch, "@Dob", dateofbirth);

			// An empty gender sends no @Gender parameter, so every gender matches.
			if(gender != "")
				addCommandParameter(cmdSearch, "@Gender", gender );

			addCommandParameter(cmdSearch, "@role", SelectedRole.Value.ID);

			// Retreive Results and add to collection
			DataTable results = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable ( cmdSearch );
			foreach(DataRow result in results.Rows)
				persons.Add (  new DeletePersonSummary ( result ) );
		}

		/// <summary>
		/// Maps the application's any-match wildcard to the current database's one; null passes
		/// through as null.
		/// </summary>
		public string ReplaceWildcardAny ( string val ) 
		{				
			if ( null == val ) return null;
			return val.Replace ( Cache.WildcardAny, Cache.CurrentDatabase.WildcardAny );
		}

		public string ReplaceWildcardSingle ( string val )
		{
			if ( null == val ) return null;
			return val.Replace ( Cache.WildcardSingle, Cache.CurrentDatabase.WildcardSingle );
		}

		/// <summary>
		/// Replaces the any-match wildcard first and then the single-character one, each with its
		/// database form.
		/// </summary>
		public string ReplaceWildcards ( string val )
		{
			if ( null == val ) return null;
			return ReplaceWildcardSingle ( ReplaceWildcardAny ( val ) );
		}

		public SYMETRO.Entities.Person Person
		{
			get { return person; }
		}
		
		public int SelectedPerson
		{
			set { selectedPerson = value; }
		}

		/// <summary>
		/// Stores the id before loading, so a later Delete acts on the same person.
		/// </summary>
		public bool Load(int personId)
		{
			selectedPerson = personId;
			return Load();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute(LOAD_PROCEDURE)]
		public bool Load()
		{
			bool loaded = false;

			// If Selection Made
			if(0!=selectedPerson)
			{
				// Create Command
				IDbCommand cmdLoad = createDatabaseCommandFromAttribute();
				cmdLoad.CommandType = CommandType.StoredProcedure;
				
				// Setup Parameters
				addCommandParameter(cmdLoad, "@person_id", selectedPerson);
				addCommandParameter(cmdLoad, "@roles", SelectedRole.Value.ID);

				// Retrieve Results
				DataSet data = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet ( cmdLoad );

				// Populate Data
				loaded = populate( data );
			}
			return loaded;
		}
		public ObjectAttribute SelectedPhotoAttribute{get{return photoAttribute;}}
		public string YearGroup
		{
			get { return yearGroup; }
		}
		public string RegGroup
		{
			get { return regGroup; }
		}
		public DateAttribute LatestAdmissionDOA {get{return latestAdmissionDOA;}}
		public DateAttribute LatestAdmissionDOL {get{return latestAdmissionDOL;}}
		public bool CanDelete
		{
			get { return canDelete; }
		}
		public string Message
		{
			get { return message; }
		}
		public Roles OtherRoles
		{
			get { return otherRoles; }
		}
		public DataSummarys Summarys
		{
			get { return summarys; }
		}

		// Build Data
		private bool populate ( DataSet data )
		{
			bool populated = false;
			// The photo attribute is replaced even when no row is found, which clears the photo
			// from an earlier load.
			photoAttribute = new ObjectAttribute(InformationDomainEnum.Object, true);

			// The result sets come in a fixed order: table 0 holds the person row, table 1 the
			// year group, table 2 the reg group, and the tables after that feed the summaries.
			if(data.Tables[0].Rows.Count > 0) // Person Details Found
			{
				int tableIndex = 0;

				// person properties
				person				= new Person			( data.Tables[tableIndex].Rows[0] );
				SqlBinding.BindAttribute( data.Tables[tableIndex].Rows[0], "Photo", SelectedPhotoAttribute);
				SqlBinding.BindAttribute ( data.Tables[tableIndex].Rows[0], "latestDOA", latestAdmissionDOA );
				SqlBinding.BindAttribute ( data.Tables[tableIndex].Rows[0], "latestDOL", latestAdmissionDOL );
				tableIndex++;
				// year group
				if(data.Tables[tableIndex].Rows.Count>0)
					yearGroup = data.Tables[tableIndex].Rows[0][0].ToString();
				else
					yearGroup = "N/A";
				// A null column turns into an empty string through ToString, so a missing row, an
				// empty value and a null value all show as "N/A".
				if (""==yearGroup)
					yearGroup = "N/A";
				tableIndex++;
				// reg group
				if(data.Tables[tableIndex].Rows.Count>0)
					regGroup = data.Tables[tableIndex].Rows[0][0].ToString();
				else
					regGroup = "N/A";
				if(""==regGroup)
					regGroup = "N/A";
				// Get Other Roles
				setOtherRoles();
				// Deleted Entities
				canDelete = true;
				// CanDelete and Summarys are reset only when the person row exists; if it is
				// missing, they keep their values from the previous load.
				summarys = new DataSummarys ();

				// The increment skips past the last table the previous summary used, so a summary
				// that ends at table 4 makes the next one start at table 5.
				while (++tableIndex < data.Tables.Count)
				{
					DataSummary summary = new DataSummary (tableIndex, data.Tables);

					// Add to Collection
					summarys.Add ( summary );

					// Check If Can Delete
					if(false == summary.CanDelete)
						canDelete = false;

					// Increment Table Index
					tableIndex = summary.activeTable;

				} // Loop Through Each Data Table
				
				// Output Retrieved
				populated = true;
			}
			else
				message = "The " + selectedRole.Value.Description + " no longer exists. /n The may have been deleted by another user";

			return populated;
		}

		private void setOtherRoles() 
		{
			// Expands the person's role value into Role entries, then removes the first one whose
			// RoleBit equals the selected role's, leaving only the roles that remain after the
			// deletion.
			otherRoles = SYMETRO.Entities.LookupCache.Roles.GetRoles( person.Role );
			if ((otherRoles != null) && (otherRoles.Count > 0) )
				foreach(Role role in otherRoles)
				if (role.RoleBit == (SelectedRole.Value as Role).RoleBit)
				{
					OtherRoles.Remove(role);
					// The loop is left as soon as the collection has been changed, so enumeration
					// does not go on over it.
					break;
				}
		}

		/// <summary>
		/// Command to delete the selected role and remove the person when no roles remain
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute(DELETE_ROLE_PROCEDURE)]
		public bool Delete()
		{

			// Delete Role and Retrieve count of roles for this person
			bool Deleted = false;
			// Cleared first so that ErrorMessage reports only errors from this call and its
			// follow-up deletes.
			ErrorMessage = "";
			if (0 != selectedPerson)
			{
				// -1 remains if no result table comes back, and then the person is not removed.
				int roleCount = -1;
				using (DatabaseTransaction trans = new DatabaseTransaction())
				{
					// Create Command
					IDbCommand cmd = createDatabaseCommandFromAttribute();
					// Raises the timeout to at least 300 seconds and keeps any value that is
					// already longer.
					if ( cmd.CommandTimeout < 300 ) cmd.CommandTimeout = 300;
					cmd.CommandType = CommandType.StoredProcedure;

					// Set Parameters
					addCommandParameter(cmd, "@person_id", selectedPerson);
					addCommandParameter(cmd, "@role", SelectedRole.Value.ID);
					addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);

					// Retrieve Result
					DataTable result = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable ( cmd );

					Deleted = true;
					// The first cell of the result is the number of roles the person still holds
					// after the deletion.
					if (result != null)
						roleCount = Int32.Parse (result.Rows[0][0].ToString ());
						
					// The role removal is committed before the person-removal steps run, so it
					// stays in place even if they fail.
					trans.Commit();
				}

				// If No Role Assigned Remove Person Entry
				if ((Deleted) && (roleCount == 0))
					deletePersonDetails();
			}
			return Deleted;
		}
		private void deleteDocuments()
		{
		}
		/// <summary>
		/// Command create to remove any person details
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute(DELETE_PERSON_DETAILS_PROCEDURE)]
		private void deletePersonDetails()
		{
			try
			{
				// If Selection Made
				if(0!=selectedPerson)
				{
					using (DatabaseTransaction trans = new DatabaseTransaction())
					{
						// Create Command
						IDbCommand cmdDelete = createDatabaseCommandFromAttribute();
						cmdDelete.CommandType = CommandType.StoredProcedure;
				
						// Setup Parameters
						addCommandParameter(cmdDelete, "@person_id", selectedPerson);

						// Delete
						SYMETRO.Entities.Cache.CurrentDatabase.ExecuteNoResult ( cmdDelete );
						// The details are committed before deletePerson runs, and deletePerson
						// opens its own transaction and catches its own errors.
						trans.Commit();
						deletePerson();
					}
				}
			}
			catch(System.Exception exc)
			{
				// The exception is kept as text and not rethrown, so callers must check
				// ErrorMessage.
				ErrorMessage = exc.Message;
			}
		}

		/// <summary>
		/// Command create to remove the person
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute(DELETE_PERSON_PROCEDURE)]
		private void deletePerson()
		{
			try
			{
				// If Selection Made
				if(0!=selectedPerson)
				{
					using (DatabaseTransaction trans = new DatabaseTransaction())
					{
						// Create Command
						IDbCommand cmdDelete = createDatabaseCommandFromAttribute();
						cmdDelete.CommandType = CommandType.StoredProcedure;
				
						// Setup Parameters
						addCommandParameter(cmdDelete, "@person_id", selectedPerson);

						// Delete
						SYMETRO.Entities.Cache.CurrentDatabase.ExecuteNoResult ( cmdDelete );
						// Runs only after the details procedure has been committed, because it is
						// reached only through deletePersonDetails.
						trans.Commit();
					}
				}
			}
			catch(System.Exception exc)
			{
				ErrorMessage = exc.Message;
			}
		}	
	}
}
