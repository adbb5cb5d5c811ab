/*
 * Sets leaving destinations for a group of students. For independent schools where the
 * add-applications process is available, it also creates admission applications for leavers
 * afterwards. Callers load students with LoadStudents, edit the Leavers collection and call Save,
 * which sends the changed leaver XML to one procedure. When permitted, Save then runs a second
 * procedure to create applications and checks each TT leaver's entry year group against their age.
 * Intake groups and application statuses are read at construction into static fields, which the
 * static delegates behind the two EntityAttribute fields filter for selection lists.
 */
using System;
using System.Data;

using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes
{
	// A result code for setting the outcome of the update to the leavers details
	public enum LeaverEditResult
	{
		// Returned if the update is successful
		Success,
		// Returned if there was some validation problems with the data put in
		ValidationFailure,
		// Returned if we lost concurrency on the record
		ConcurrencyFailure,
		// Returned if their was a failure updating the database
		Failure
	}

	/// <summary>
	/// The Edit Leaving Details process is a group process for setting the
	/// destination (leaver) details for a group of students.
	/// </summary>
	public sealed class EditLeavingDetails : AbstractProcess
	{
		/// <summary>
		/// GetSaveXMLContent yields this when no leaver has changes, and Save then reports Success
		/// without calling the database.
		/// </summary>
		private readonly static string CONST_NO_DATA_CHANGED = "<data></data>";

		/// <summary>
		/// The collection behind each attribute comes from a static delegate that reads the static
		/// fields below, so those fields must have been filled by a constructor with application
		/// permission.
		/// </summary>
		private readonly EntityAttribute m_IntakeGroupsCollection = new EntityAttribute( InformationDomainEnum.IntakeGroup, new AbstractCollectionReference( GetIntakeGroups ) );
		private readonly EntityAttribute m_ApplicationStatusCollection = new EntityAttribute( InformationDomainEnum.LapsedReasonCode, new AbstractCollectionReference( GetApplicationStatuses ) );

		#region Fields

		private static readonly string m_AddProcessName = "ADMAddApplications";
		/// <summary>
		/// Static, so shared by every instance; each permitted construction replaces them with
		/// freshly read data.
		/// </summary>
		private static ApplicationStatusCollection m_ApplicationStatuses = null;
		private static IntakeGroups m_IntakeGroups = null;
		private static AdmissionGroups m_AdmissionGroups = null;
		/// <summary>
		/// Collects application-creation and age-check errors; validateAgeAgainstYear copies it,
		/// sorted, into ActivityLog.
		/// </summary>
		private DataTable errorData;
		public DataTable ActivityLog;
		public int No_of_Apps_Created;

		#endregion Fields

		#region Properties

		public EntityAttribute AppliedIntakeGroupAttribute
		{
			get
			{
				return m_IntakeGroupsCollection;
			}
		}

		public ApplicationStatusCollection ApplicationStatuses
		{
			get
			{
				return m_ApplicationStatuses;
			}
		}

		public EntityAttribute ApplicationStatusAttribute
		{
			get
			{
				return m_ApplicationStatusCollection;
			}
		}

		public AbstractCollection GetAdmissionYears()
		{
			return new Entities.Admissions.AdmissionYears();
		}

		public AbstractCollection GetAdmissionSeasons()
		{
			return new Entities.Admissions.Seasons();
		}

		public AbstractCollection GetAdmissionPolicies()
		{
			AbstractCollection abs = new AbstractCollection();

			return abs;
		}

		public AbstractCollection GetYearGroups()
		{
			return SYMETRO.Entities.GroupCache.YearGroups;
		}
		#endregion Properties

		#region Private Members

		private Leavers leavers = new Leavers();
		public ValidationErrors LeaverValidationErrors = new ValidationErrors();

		private bool permissionToAddApp;

		#endregion Private Members

		#region Constructors

		/// <summary>
		/// Default Constructor. Sets up the appropriate permissions for this process
		/// </summary>
		public EditLeavingDetails()
		{
			GroupCache.Populate();
			LookupCache.Populate();

			// Both the independent-school setting and the add-applications process are required
			// before intake groups, statuses or applications are touched.
			permissionToAddApp = SystemConfigurationCache.IsIndependentSchool && Cache.ProcessAvailable( m_AddProcessName );

			if( permissionToAddApp )
			{
				populateIntakeGroups();
				populateApplicationStatuses();
			}
		}//eo constructor

		#endregion Constructors

		#region Properties

		public Leavers Leavers
		{
			get
			{
				return leavers;
			}
			set
			{
				leavers = value;
			}
		}

		#endregion Properties

		#region Populate Methods

		/// <summary>
		/// Table 0 holds intake groups and table 1 admission groups, and each admission group is
		/// attached to the intake group whose ID matches its IntakeGroupID.
		/// </summary>
		[DatabaseCommandAttribute( "symetro.sta_pix_GetAllIntakeGroups" )]
		private void populateIntakeGroups()
		{
			var cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;

			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet( cmd );

			m_IntakeGroups = new IntakeGroups( new AbstractCollectionReference( GetAdmissionYears ),
				new AbstractCollectionReference( GetAdmissionSeasons ),
				new AbstractCollectionReference( GetYearGroups ),
				new AbstractCollectionReference( GetAdmissionPolicies ) );

			m_IntakeGroups.Populate( ds.Tables[ 0 ] );

			DataView dataView = ds.Tables[ 1 ].DefaultView;
			// Sorting by admission_group_id before attaching means every intake group lists its
			// admission groups in ID order. As a result, the AdmissionGroups[0] used in
			// validateAgeAgainstYear is the one with the lowest ID.
			dataView.Sort = "admission_group_id";
			DataTable sortedGroups = dataView.ToTable();

			m_AdmissionGroups = new AdmissionGroups( sortedGroups );

			if( m_IntakeGroups.Count > 0 && m_AdmissionGroups.Count > 0 )
			{
				foreach( IntakeGroup intakeGroup in m_IntakeGroups )
				{
					foreach( AdmissionGroup admGroup in m_AdmissionGroups )
					{
						if( admGroup.IntakeGroupID == intakeGroup.ID )
						{
							intakeGroup.AdmissionGroups.Add( admGroup );
						}
					}
				}
			}

			m_IntakeGroups.Sort();
		}//eo populateIntakeGroups

		[DatabaseCommandAttribute( "symetro.sta_pix_GetApplicationStatus" )]
		private void populateApplicationStatuses()
		{
			var cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;

			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet( cmd );

			m_ApplicationStatuses = new ApplicationStatusCollection();
			m_ApplicationStatuses.Populate( ds.Tables[ 0 ] );
		}//eo populate Application statuses

		#endregion Populate Methods

		#region Delegates

		private static AbstractCollection GetIntakeGroups()
		{
			var abstractColl = new AbstractCollection();

			// An intake group is offered when any of its admission groups has a DateOfAdmission
			// after today. The break adds it only once, so groups dated last month, next month and
			// next year give one entry.
			foreach( IntakeGroup intakeGroup in m_IntakeGroups )
			{
				foreach( AdmissionGroup admGroup in intakeGroup.AdmissionGroups )
				{
					//If an IG has at least one AG with future date of admission shows that IG in the dropdown
					if( admGroup.DateOfAdmission > DateTime.Today )
					{
						abstractColl.Add( intakeGroup );
						break;
					}
				}
			}

			return abstractColl;
		}//eo GetIntakeGroups

		//To get only those application statuses which are applicable for this process
		public static AbstractCollection GetApplicationStatuses()
		{
			var abstractColl = new AbstractCollection();

			foreach( ApplicationStatus status in m_ApplicationStatuses )
			{
				// Only statuses in the Offered, Applied and Accepted categories are kept; all
				// others are dropped.
				if( status.CategoryCode == "Offered" || status.CategoryCode == "Applied" || status.CategoryCode == "Accepted" )
				{
					abstractColl.Add( status );
				}
			}
			return abstractColl;
		}

		#endregion Delegates

		#region Load Method

		/// <summary>
		/// Loads all of the given students into a student leavers object ready for
		/// setting a leaving destination.
		/// </summary>
		/// <param name="sums">The students to load on to the group process.</param>
		public void LoadStudents( StudentLeavers sums )
		{
			// Leavers can be set to null through the property, so a fresh collection is made
			// before appending.
			if( leavers == null )
				leavers = new Leavers();

			leavers.StudLeavers.AppendLeavers( sums );
		}

		#endregion Load Method

		#region Save Method

		/// <summary>
		/// Adds all the Destination entries on to all the students in the leavers collection.
		/// </summary>
		/// <returns>The outcome of the save.</returns>
		[DatabaseCommandAttribute( "symetro.sta_pix_update_leaving_details" )]
		public LeaverEditResult Save()
		{
			// The result stays Failure when leavers is null or invalid, when the update returns
			// false, or when a DatabaseException is caught and shown as a status message.
			LeaverEditResult result = LeaverEditResult.Failure;

			LeaverValidationErrors.Clear();

			if( leavers != null && leavers.StudLeavers.Valid() )
			{
				var cmd = createDatabaseCommandFromAttribute();
                // Allows the update up to 3600 seconds, one hour.
                cmd.CommandTimeout = 3600;
				cmd.CommandType = CommandType.StoredProcedure;

				string doc = Leavers.StudLeavers.GetSaveXMLContent();

				DatabaseCommandCreator.addCommandParameter( cmd, "@leaving_data", doc );
				DatabaseCommandCreator.addCommandParameter( cmd, "@user_id", Cache.CurrentUser.UserID );

				// The command is built here but only executed when something changed.
				if( doc == CONST_NO_DATA_CHANGED )
					result = LeaverEditResult.Success;
				else
				{
					try
					{
						using( DatabaseTransaction txn = new DatabaseTransaction() )
						{
							// Applications are created only after the leaving data is committed.
							// createApplicationsForLeavers catches its own exceptions, so an error
							// inside it is recorded in errorData rather than passed to Save.
							if( Cache.CurrentDatabase.ExecuteNoResult( cmd, true ) )
							{
								result = LeaverEditResult.Success;
								txn.Commit();

								if( permissionToAddApp )
								{
									createApplicationsForLeavers();
									validateAgeAgainstYear();
								}

								//txn implicitly disposed(); its cleanup code is called even in failure cases.
							}
						}
					}
					catch( DatabaseException dbE )
					{
						Cache.StatusMessage( dbE.Message, UserMessageEventEnum.Error );
					}
				}

				// Change flags are cleared only on success, so after a failure the edits stay
				// marked as changed.
				if( result == LeaverEditResult.Success )
				{
					// Clear all change flags for leavers and students in leavers
					leavers.ClearChangeFlag();

					foreach( StudentLeaver stud in leavers.StudLeavers )
					{
						stud.ClearChangeFlags();
					}
				}
			}
			return result;
		}//eo Save

		#region Applications

		[DatabaseCommandAttribute( "symetro.sta_pix_applications_for_leavers" )]
		private void createApplicationsForLeavers()
		{
			// Reset on each call so results from an earlier save are not carried over.
			ActivityLog = new DataTable();
			errorData = new DataTable();
			No_of_Apps_Created = 0;
			try
			{
				using( DatabaseTransaction txn = new DatabaseTransaction() )
				{
					var cmd = createDatabaseCommandFromAttribute();
					DatabaseCommandCreator.addCommandParameter( cmd, "@xmlLeavers", Leavers.StudLeavers.GetXMLContentToCreateApp() );
					DatabaseCommandCreator.addCommandParameter( cmd, "@user_id", Cache.CurrentUser.UserID );
					cmd.CommandType = CommandType.StoredProcedure;
					// Allows up to 28800 seconds, eight hours, for creating the applications.
					cmd.CommandTimeout = 28800;

					DataSet ds = Cache.CurrentDatabase.RetrieveDataSet( cmd );
					// Table 0 holds the count and table 1 the error rows. With fewer than two
					// tables, errorData keeps no columns, and validateAgeAgainstYear then builds
					// the standard layout.
					if( ds.Tables.Count > 1 )
					{
						if( ds.Tables[ 0 ].Rows.Count > 0 )
							No_of_Apps_Created = Convert.ToInt32( ds.Tables[ 0 ].Rows[ 0 ][ "count_of_apps_created" ].ToString() );
						errorData = ds.Tables[ 1 ];
					}

					txn.Commit();
				}
			}
			catch( Exception e )
			{
				Cache.StatusMessage( e.Message, UserMessageEventEnum.Error );
				initialiseErrorLogTable();
				// Exception ID 100 marks a failed run. The user's login, short name and user ID
				// fill the surname, forename and person_id columns by position.
				errorData.Rows.Add( new object[] { 100, Cache.CurrentUser.Login, Cache.CurrentUser.ShortName, Cache.CurrentUser.UserID, e.Message, "Application" } );
			}
		}

		private void initialiseErrorLogTable()
		{
			errorData = new DataTable();
			errorData.Columns.Add( new DataColumn( "exceptionid", typeof( int ) ) );
			errorData.Columns.Add( new DataColumn( "surname", typeof( string ) ) );
			errorData.Columns.Add( new DataColumn( "forename", typeof( string ) ) );
			errorData.Columns.Add( new DataColumn( "person_id", typeof( int ) ) );
			errorData.Columns.Add( new DataColumn( "errormsg", typeof( string ) ) );
			errorData.Columns.Add( new DataColumn( "entity", typeof( string ) ) );
		}

		private void validateAgeAgainstYear()
		{
			// Marks rows added for a year group that does not fit the student's age.
			int exceptionId = 104;

			if( errorData.Columns == null || errorData.Columns.Count == 0 )
				initialiseErrorLogTable();

			foreach( StudentLeaver leaver in leavers.StudLeavers )
			{
				// Only leavers whose destination code is TT are checked.
				if( leaver.DestinationAttribute.Value != null && leaver.DestinationAttribute.Value.Code == "TT" )
				{
					// Stays 0, and DateOfAdmission is left unchanged, when no intake group matches
					// the leaver's IntakeGroupID.
					int yearGroupID = 0;
					foreach( IntakeGroup intakeGroup in m_IntakeGroups )
					{
						if( leaver.IntakeGroupID == intakeGroup.ID )
						{
							yearGroupID = intakeGroup.EntryYearGroup.ID;

							if( intakeGroup.AdmissionGroups.Count > 0 )
							{
								leaver.DateOfAdmission = intakeGroup.AdmissionGroups[ 0 ].DateOfAdmission;
							}
							break;
						}
					}
					if( !SYMETRO.Entities.StudentCache.ValidYearGroupAsOnAge( yearGroupID, leaver.DateOfAdmissionAttribute.Value, leaver.DateOfBirth ) )
					{
						errorData.Rows.Add( new object[] { exceptionId, leaver.Surname, leaver.Forename, leaver.PersonID, "The curriculum year selected doesn’t match with the student's age", "Application" } );
					}
				}
			}

			var dataView = errorData.DefaultView;

			// Sorting by person_id keeps rows with the same person_id together in ActivityLog.
			dataView.Sort = "person_id ASC";

			ActivityLog = dataView.ToTable();
		}
		#endregion

		#endregion Save Method
	}//eo class EditLeavingDetails
}//eo namespace
