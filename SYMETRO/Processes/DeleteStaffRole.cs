using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{

	public sealed class DeleteStaffRole: AbstractProcess , IPersonBrowseAndDeleteProcess
	{
		/// <summary>
		/// Role values are bit flags, combined by addition inside aggregateRole; for example, an
		/// employee who teaches has 8 + 65536 = 65544.
		/// </summary>
		private const int ROLE_EMPLOYEE = 8;
		private const int ROLE_TEACHER = 65536;
		private const int ROLE_EX_EMPLOYEE = 1048576;
		private const int ROLE_EMPLOYEE_TEACHER = 8 + 65536;
		private const int ROLE_EX_EMPLOYEE_TEACHER = 1048576 + 65536;
		
		/// <summary>
		/// The values match the role constants so that GetRoleToDelete can return the chosen member
		/// as an int.
		/// </summary>
		private enum StaffDeleteRoleType
		{
			Employee                = 8,  
			Ex_Employee             = 1048576,
			Employee_Teacher        = 8 + 65536,
			Ex_Employee_Teacher     = 1048576 + 65536,				
		}

		// stored procedures DeletePerson
		private const string SEARCH_PROCEDURE				= "symetro.per_pix_browse_staff_role";
		private const string LOAD_PROCEDURE					= "symetro.per_pix_employee_prepare_person_delete_role";
		private const string DELETE_ROLE_PROCEDURE			= "symetro.per_pix_employee_delete_role";
		private const string DELETE_PERSON_DETAILS_PROCEDURE= "symetro.sta_pix_delete_person_details";
		private const string DELETE_ALL_PERSON_DATA_PROCEDURE = "symetro.gdpr_pix_delete_all_person_data";
		private const string DELETE_PERSON_PROCEDURE		= "symetro.sta_pix_delete_person";
		
		// Search Details
		private PersonSummaryCollection persons = new PersonSummaryCollection();

		// Search Parameters
		private EntityAttribute selectedRole = new EntityAttribute(InformationDomainEnum.AnyString, new AbstractCollectionReference(SYMETRO.Entities.LookupCache.GetRoles));
		private EntityAttribute gender = new EntityAttribute(InformationDomainEnum.AnyString, new AbstractCollectionReference(SYMETRO.Entities.LookupCache.GetGenders));

		// Selection
		private int selectedPerson;

		// Details Tab Attributes
		private Person person;
		private ObjectAttribute photoAttribute;
		private int aggregateRole;
		/// <summary>
		/// Both fields allow 0 to 9 characters and use the National Insurance number domain.
		/// </summary>
		private StringAttribute niNumber = new StringAttribute(0, 9, InformationDomainEnum.National_Insurance_Number);
		private StringAttribute teacherNumber = new StringAttribute(0, 9, InformationDomainEnum.National_Insurance_Number);
		public string NINumber { get { return niNumber.Value; } }
		public string TeacherNumber { get { return teacherNumber.Value; } }
		public string PersonRoles { get; set; }

		// Deleted Attributes
		private bool canDelete = false;
		private Roles otherRoles = new Roles();
		private string message;
		private DataSummarys summarys;

		public string ErrorMessage { get; private set;}

		public DeleteStaffRole(string role)
		{
			// Ensure cache is populated
			LookupCache.Populate();

			// Set Selected Role 
			selectedRole.Value = SYMETRO.Entities.LookupCache.Roles[role];

			// Ensure Person Browser Fields Defaulted
			gender.Value  = SYMETRO.Entities.LookupCache.Genders.ItemByCode ( "U" );
		}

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
		public  void Search(string surname, string forename, string gender,string dummy, DateTime dateofbirth)
		{
			persons = new PersonSummaryCollection();

			// Create command for Search
			IDbCommand cmdSearch = createDatabaseCommandFromAttribute();
			cmdSearch.CommandType = CommandType.StoredProcedure;

			string lSurname = surname;
			string lForename = forename;

			if(!lSurname.EndsWith(SYMETRO.Entities.Cache.WildcardAny))
				lSurname+=SYMETRO.Entities.Cache.WildcardAny;

			if(!lForename.EndsWith(SYMETRO.Entities.Cache.WildcardAny))
				lForename+=SYMETRO.Entities.Cache.WildcardAny;

            // Append creteria
			addCommandParameter(cmdSearch, "@Surname", ReplaceWildcards ( lSurname ) );
			addCommandParameter(cmdSearch, "@Forename", ReplaceWildcards ( lForename ) );

			if(dateofbirth > DateTime.MinValue && dateofbirth > DateTime.Parse ("01/01/1900"))
				addCommandParameter(cmdSearch, "@Dob", dateofbirth);

			if(gender != "")
				addCommandParameter(cmdSearch, "@Gender", gender );

			addCommandParameter(cmdSearch, "@role", SelectedRole.Value.ID);

			// Retreive Results and add to collection
			DataTable results = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable ( cmdSearch );
			foreach(DataRow result in results.Rows)
				persons.Add (  new DeletePersonSummary ( result ) );
		}
		

		public SYMETRO.Entities.Person Person
		{
			get { return person; }
			set { person = value;}
		}
		
		public int SelectedPerson
		{
			set { selectedPerson = value; }
		}

		/// <summary>
		/// Teacher combinations come before single roles, and ex-employee before employee. If no
		/// flag matches, the type picked on an earlier call since the load is returned, and Employee
		/// if none was picked since.
		/// </summary>
		public int GetRoleToDelete()
		{
			if((aggregateRole & ROLE_TEACHER) > 0)
			{
				if ((aggregateRole & ROLE_EX_EMPLOYEE )> 0)
					currentEmployeeRoleType = StaffDeleteRoleType.Ex_Employee_Teacher;
				else if ((aggregateRole & ROLE_EMPLOYEE) > 0)
					currentEmployeeRoleType = StaffDeleteRoleType.Employee_Teacher;
			}
			else
				if ((aggregateRole & ROLE_EX_EMPLOYEE )> 0)
					currentEmployeeRoleType = StaffDeleteRoleType.Ex_Employee;
				else if ((aggregateRole & ROLE_EMPLOYEE) > 0)
					currentEmployeeRoleType = StaffDeleteRoleType.Employee;

			return Convert.ToInt32(currentEmployeeRoleType);
		}

		public bool Load(int personId)
		{
			selectedPerson = personId;
			return Load();
		}
		public Roles OtherRoles
		{
			get { return otherRoles; }
		}

		private void setOtherRoles() 
		{
			otherRoles = SYMETRO.Entities.LookupCache.Roles.GetRoles( person.Role );
			if ((otherRoles != null) && (otherRoles.Count > 0) )
				foreach(Role role in otherRoles)
				if (role.RoleBit == (SelectedRole.Value as Role).RoleBit)
				{
					OtherRoles.Remove(role);
					break;
				}
		}

		/// <summary>
		/// Command to delete the staff role and remove the person when no roles remain
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute(DELETE_ROLE_PROCEDURE)]
		public bool Delete()
		{
			// Delete Role and Retrieve count of roles for this person

			bool Deleted = false;
			ErrorMessage = "";

			if (0 != selectedPerson)
			{
                              
				try
				{
					int roleCount = -1;

					SYMETRO.Entities.LookupCache.Roles.GetRoles ( aggregateRole );
					using (DatabaseTransaction trans = new DatabaseTransaction())
					{
						// Create Command
						IDbCommand cmd = createDatabaseCommandFromAttribute();
						if ( cmd.CommandTimeout < 300 ) cmd.CommandTimeout = 300;
						cmd.CommandType = CommandType.StoredProcedure;

						// Set Parameters
						addCommandParameter(cmd, "@person_id", selectedPerson);
						// The role to delete comes from aggregateRole, so Load (or the
						// AggregateRole setter) has to run first; a value of 0 sends Employee.
						addCommandParameter(cmd, "@delete_role", GetRoleToDelete());
						
						// Persol roles are bi-inary data for exisiting roles andget passed back to process
						addCommandParameter(cmd , "@role", aggregateRole , System.Data.ParameterDirection.Output);
						addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);

						// Retrieve Result
						DataTable result = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable ( cmd );

						Deleted = true;
						if (result != null)
							roleCount = Int32.Parse (result.Rows[0][0].ToString ());

						// The role delete is committed before the person removal starts, so that
						// removal runs in its own transactions.
						trans.Commit();
					}
					// If No Role Assigned Remove Person Entry
					if ((Deleted) && (roleCount == 0))
						DeletePersonDetails();
				}
				catch (SqlException exc)
				{
					ErrorMessage = exc.Message;
					Deleted = false;
				}
			}
			return Deleted;
		}
		public bool DeleteDocuments()
		{
			//No Document Association with person Role

			return true;

		}

		/// <summary>
		/// Command to remove any person details this only when all the roles are deleted
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute(DELETE_PERSON_PROCEDURE)]
		public bool DeletePerson()
		{

			ErrorMessage = "";
			// Starts true, so having no selection still counts as a success.
			bool Deleted = true;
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
						trans.Commit();
					}
				}
			}
			catch(System.Exception exc)
			{
				ErrorMessage = exc.Message;
				Deleted = false;
			}
			return Deleted;
		}

		/// <summary>
		/// Deletes Person details from person master table 
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute(DELETE_PERSON_DETAILS_PROCEDURE)]
		public bool DeletePersonDetails()
		{
			// Ensure ErrorMessage is cleared before deletion

			bool Deleted = false;
			// Cleared here too, because Delete clears it but this public method can also be called
			// directly.
			ErrorMessage = "";

			if (0 != selectedPerson)
			{
				try
				{
					// Execute Processes
					using (DatabaseTransaction trans = new DatabaseTransaction())
					{
						// Create Command
						IDbCommand cmd = createDatabaseCommandFromAttribute();
						cmd.CommandType = CommandType.StoredProcedure;

						// Set Parameters
						addCommandParameter(cmd, "@person_id", selectedPerson);

						// Details removal and the person delete run in turn; if either fails, or
						// DeletePerson returns false, the full personal data delete runs next.
						SYMETRO.Entities.Cache.CurrentDatabase.ExecuteNoResult ( cmd );
						trans.Commit();
						// Delete Person
						Deleted = DeletePerson();
					}
				}
				// Ignore Exception and fall back to full person data delete
				catch (Exception) { Deleted = false; }

				// If person not deleted delete all person data
				if (!Deleted)
				{
					// Cleared so the error from the failed attempt is not reported once the full
					// data delete has run.
					ErrorMessage = "";
					Deleted = deleteFullPersonDetails();				
				}
			}

			return Deleted;
		}

		//deletes personal data (GDPR)
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute(DELETE_ALL_PERSON_DATA_PROCEDURE)]
		private bool deleteFullPersonDetails()
		{
			bool Deleted = false;

			// Execute Processes
			try
			{
				using (DatabaseTransaction trans = new DatabaseTransaction())
				{
					// Create Command
					IDbCommand cmd = createDatabaseCommandFromAttribute();
					cmd.CommandType = CommandType.StoredProcedure;

					// Set Parameters
					addCommandParameter(cmd, "@person_id", selectedPerson);

					// After the commit, DeletePerson's result is ignored, so this returns true
					// even when the person row is not removed; DeletePerson's error is then kept
					// in ErrorMessage.
					SYMETRO.Entities.Cache.CurrentDatabase.ExecuteNoResult(cmd);
					trans.Commit();
					// Delete Person
					DeletePerson();
					Deleted = true;
				}
			}
			catch (Exception e)
			{
				ErrorMessage = e.Message;
				Deleted = false;
			}
			return Deleted;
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
				loaded = Populate( data );
			}
			return loaded;
		}

		public bool Populate ( DataSet data )
		{
			bool populated = false;
			photoAttribute = new ObjectAttribute(InformationDomainEnum.Object, true);

			if(data.Tables[0].Rows.Count > 0) // Person Details Found
			{
				int tableIndex = 0;
				person				= new Person ( data.Tables[tableIndex].Rows[0] );
				
				// A null column clears the value from the earlier load.
				if (data.Tables[tableIndex].Rows[0]["ni_number"] != DBNull.Value)
					SqlBinding.BindAttribute(data.Tables[tableIndex].Rows[0], "ni_number", niNumber);
				else
					niNumber = new StringAttribute(0, 9, InformationDomainEnum.National_Insurance_Number);

				if (data.Tables[tableIndex].Rows[0]["teacher_number"] != DBNull.Value)
					SqlBinding.BindAttribute(data.Tables[tableIndex].Rows[0], "teacher_number", teacherNumber);
				else
					teacherNumber = new StringAttribute(0, 9, InformationDomainEnum.National_Insurance_Number);

				// A null Role sets aggregateRole to 0, and GetRoleToDelete reads that
				// value. The role type goes back to Employee, so GetRoleToDelete never returns
				// a type picked for an earlier person.
				currentEmployeeRoleType = StaffDeleteRoleType.Employee;
				if (data.Tables[tableIndex].Rows[0]["Role"] != DBNull.Value)
					aggregateRole = Convert.ToInt32 ( data.Tables[tableIndex].Rows[0]["Role"].ToString() );
				else
					aggregateRole = 0;

				SqlBinding.BindAttribute( data.Tables[tableIndex].Rows[0], "Photo", SelectedPhotoAttribute);
				if (data.Tables[tableIndex].Rows[0]["PersonRoles"] != DBNull.Value)
					PersonRoles = data.Tables[tableIndex].Rows[0]["PersonRoles"].ToString();
				else
					PersonRoles = null;

				// Get Other Roles
				setOtherRoles();
				// Deleted Entities
				canDelete = true;
				summarys = new DataSummarys ();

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
		public bool CanDelete
		{
			get { return canDelete; }
		}
		public string Message
		{
			get { return message; }
		}
		public SYMETRO.Entities.DataSummarys Summarys
		{
			get { return summarys; }
		}
		public int AggregateRole
		{
			get { return aggregateRole; }
			set { aggregateRole = value; }
		}
		public ObjectAttribute SelectedPhotoAttribute{get{return photoAttribute;}}


		/// <summary>
		/// Kept across calls, so GetRoleToDelete returns the last type it picked when no role bit
		/// matches.
		/// </summary>
		private StaffDeleteRoleType currentEmployeeRoleType = StaffDeleteRoleType.Employee;
	}
}
