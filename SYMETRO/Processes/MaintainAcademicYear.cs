using System;
using System.Data;
using System.Text;
using System.CodeDom;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Maintains academic year. Can create new academic year, edit existing academic year and
	/// delete academic year.
	/// </summary>
	public sealed class MaintainAcademicYear : ProcessBase, IDisposable
	{
		#region IDisposable Members

		/// <summary>
		/// The database lock is released before base.Dispose() so the release command still has a
		/// connection to run on.
		/// </summary>
		void IDisposable.Dispose()
		{
			// Any failure here is swallowed inside releaseDatabaseLock, so disposal always goes on
			// to the base class.
			releaseDatabaseLock();
			// class this base class
			base.Dispose();
		}

		/// <summary>
		/// Disposes the object and releases database lock
		/// </summary>
		public new void Dispose()
		{
			( (IDisposable)this ).Dispose();
		}

		#endregion

		#region Constants

		// Create tables
		private const int TABLE_CREATE_PREV_YEAR	= 0;
		/// <summary>
		/// Result-set positions returned by the load-previous-year command. They must match the
		/// order the command returns its tables; CreateNew requires exactly 5.
		/// </summary>
		private const int TABLE_CREATE_WEEK_PATTERN	= 1;
		private const int TABLE_CREATE_EVENTS		= 2;
		private const int TABLE_CREATE_EVENT_TYPES	= 3;
		private const int TABLE_CREATE_ACADEMIC_YEARS = 4;

		// Edit and delete tables
		private const int TABLE_EDIT_CURR_YEAR		= 0;
		/// <summary>
		/// Result-set positions returned by the load-existing-year command. They must match its
		/// table order; EditCurrent requires exactly 7.
		/// </summary>
		private const int TABLE_EDIT_PREV_YEAR		= 1;
		private const int TABLE_EDIT_NEXT_YEAR		= 2;
		private const int TABLE_EDIT_WEEK_PATTERN	= 3;
		private const int TABLE_EDIT_EVENTS			= 4;
		private const int TABLE_EDIT_EVENT_TYPES	= 5;
		private const int TABLE_EDIT_ACADEMIC_YEARS = 6;
	

		#endregion

		#region [SchoolDays] Property Declaration

		private SYMETRO.Entities.SchoolDays days = new SYMETRO.Entities.SchoolDays();
		/// <summary>
		/// Collection of school days. It represents week pattern
		/// </summary>
		public SYMETRO.Entities.SchoolDays Days
		{
			get{ return days; }
		}

		#endregion

		#region [EventCollection] Property Declaration

		private SYMETRO.Entities.EventCollection academicEvents = new SYMETRO.Entities.EventCollection();
		/// <summary>
		/// Collection of events that constitute an academic year (i.e. terms, holidays and staff training days)
		/// </summary>
		public SYMETRO.Entities.EventCollection AcademicEvents
		{
			get{ return academicEvents; }
		}

		#endregion

		#region [EventInstance] Property Declaration

		private SYMETRO.Entities.EventInstance lastAcademicYear = null;
		/// <summary>
		/// Instance of the last academic year
		/// </summary>
		public SYMETRO.Entities.EventInstance LastAcademicYear
		{
			get{ return lastAcademicYear; }
		}

		#endregion

		#region [EventInstances] Property Declaration

		private SYMETRO.Entities.EventInstances lastYearEvents = new SYMETRO.Entities.EventInstances();
		/// <summary>
		/// Collection of instances that belong to the academic year just before the one being created / updated
		/// Usually these are terms, holidays and training days
		/// </summary>
		public SYMETRO.Entities.EventInstances LastYearEvents
		{
			get{ return lastYearEvents; }
		}
		#endregion

		#region [EventInstance] Property Declaration

		private SYMETRO.Entities.EventInstance newAcademicYear = null;
		/// <summary>
		/// Instance of the academic year being edited / created
		/// </summary>
		public SYMETRO.Entities.EventInstance NewAcademicYear
		{
			get{ return newAcademicYear; }
		}

		#endregion

		#region [EventInstances] Property Declaration

		private SYMETRO.Entities.EventInstances eventInstances = new SYMETRO.Entities.EventInstances();
		/// <summary>
		/// Collection of instances that belong to the academic year being edited / created
		/// Usually these are terms, holidays and training days
		/// </summary>
		public SYMETRO.Entities.EventInstances EventInstances 
		{
			get{ return eventInstances; }
		}

		#endregion

		#region [EventInstance] Property Declaration

		private SYMETRO.Entities.EventInstance nextAcademicYear = null;
		/// <summary>
		/// Instance of the academic year just after to the one being edited / created
		/// </summary>
		public SYMETRO.Entities.EventInstance NextAcademicYear 
		{
			get{ return nextAcademicYear; }
		}

		#endregion

		#region [EventInstances] Property Handling

		private SYMETRO.Entities.EventInstances nextYearEvents = new SYMETRO.Entities.EventInstances();
		/// <summary>
		/// Collection of instances that belong to the academic year just after the one being edited /created
		/// </summary>
		public SYMETRO.Entities.EventInstances NextYearEvents 
		{
			get{ return nextYearEvents; }
		}

		#endregion

		#region [EventInstances] Property Handling

		private SYMETRO.Entities.EventInstances academicYears = new SYMETRO.Entities.EventInstances();
		/// <summary>
		/// Collection academic years. 
		/// </summary>
		public SYMETRO.Entities.EventInstances AcademicYears
		{
			get{ return academicYears; }
		}

		#endregion

		#region [System.DateTime] Property Declaration

		/// <summary>
		/// Starts at the database minimum, meaning no lower bound. It is recalculated from the
		/// previous year's events whenever a year is loaded.
		/// </summary>
		private DateTime minDate = SYMETRO.Entities.Cache.DBMinDate;
		/// <summary>
		/// Minimum valid date. Equals to the last date of the last term in the last academic year or
		/// the end of the last academic year
		/// </summary>
		public DateTime MinDate
		{
			get{ return minDate; }
		}

		#endregion

		#region [System.DateTime] Property Declaration

		/// <summary>
		/// Starts at the database maximum, meaning no upper bound. It is lowered only in edit mode,
		/// when a following year exists.
		/// </summary>
		private DateTime maxDate = SYMETRO.Entities.Cache.DBMaxDate;
		/// <summary>
		/// maximum valid date. Equals to the start date of the first term in the next academic year or
		/// the start date of the next academic year
		/// </summary>
		public DateTime MaxDate
		{
			get{ return maxDate; }
		}

		#endregion

		#region [SYMETRO.EventInstance] Property Declaration

		/// <summary>
		/// Opening holiday taken out of EventInstances by EditCurrent. calculateAcademicYearDates
		/// puts this same instance back instead of creating a new one, so the stored instance keeps
		/// its identity.
		/// </summary>
		private SYMETRO.Entities.EventInstance removedSummerHoliday = null;
		
		#endregion

		#region [AcademicYearWizardMode] Property Declaration

		private AcademicYearWizardMode wizardMode;
		/// <summary>
		/// Mode the component is used for
		/// </summary>
		public AcademicYearWizardMode WizardMode
		{
			get{ return wizardMode; }
		}

		#endregion
		
		#region [System.Exception] Property Declaration

		private System.Exception saveException = null;
		/// <summary>
		/// Gets the exception that happend during <see cref="Save"/> process or delete process
		/// </summary>
		public System.Exception SaveException
		{
			get{ return saveException; }
		}

		#endregion

		/// <summary>
		/// Initialises new instance of the MaintainAcademicYear class
		/// </summary>
		public MaintainAcademicYear()
		{
			// raise an exception if the user does not enough rights
			if( false == SYMETRO.Entities.Cache.ProcessAvailable( "CreateAcademicYear" ) &&
				false == SYMETRO.Entities.Cache.ProcessAvailable( "EditAcademicYear" ) &&
				false == SYMETRO.Entities.Cache.ProcessAvailable( "DeleteAcademicYear" ) )
				throw new ProcessUnavailableException( "You do not have enough rights for an academic year management" );

			// the component uses updateable disconnected dataset
			this.ConnectionCloseType = SYMETRO.Entities.ConnectionCloseType.CloseUpdateableDataset;

			// set custom data for database exception

			// when check constraint fails because of invalid date (e.g. september 31)
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add( typeof( SYMETRO.Entities.DatabaseExceptionInvalidDate ) );
			// when an event type isn't found
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add( typeof( SYMETRO.Entities.DatabaseExceptionEventTypeNotFound ) );
			// when an academic year id isn't found
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add( typeof( SYMETRO.Entities.DatabaseExceptionInvalidAcademicYearID ) );
			// when current academic year isn't defined
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add( typeof( SYMETRO.Entities.DatabaseExceptionAcademicYearNotDefined ) );
			// when loocks timeout
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add( typeof( SYMETRO.Entities.DatabaseExceptionLockTimeout ) );

			// Registered on every construction. The registrations go into a shared static list.
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add( typeof( SYMETRO.Entities.DatabaseExceptionBaseGroupTypeNotFound ) );
		}

		/// <summary>
		/// Loads collection of the academic years
		/// </summary>
		[DatabaseCommand( "symetro.cal_pix_load_academic_years" )]
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public void LoadAcademicYears()
		{
			// populate calendar cache
			CalendarCacheProcess.Populate();

			// create database command
			IDbCommand cmd = createDatabaseCommandFromAttribute();
				
			// set command type
			cmd.CommandType	= CommandType.StoredProcedure;

			// retrieve the recordset
			AcademicYears.Load( SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable( cmd ) );
			
		}

		/// <summary>
		/// Creates a new academic year
		/// </summary>
		[DatabaseCommand( @"exec symetro.cal_pix_load_previous_acad_Year" )]
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public void CreateNew()
		{
			// raise an exception if the user has not enough rights
			if( false == SYMETRO.Entities.Cache.ProcessAvailable( "CreateAcademicYear" ) )
				throw new ProcessUnavailableException( "You do not have enough rights to create an academic year" );
			// retrieve Create Academic Year process
			SYMETRO.Entities.ProcessPermission process = SYMETRO.Entities.Cache.ProcessPermissions[ "CreateAcademicYear" ];
			// raise an exception if the user has not enough rights
			// user has enough rights if:
			// 1. User has Create Academic Year
			// 2. User has not read-only rights to Create Academic Year
			if( null == process || true == process.ReadOnly )
				throw new ProcessUnavailableException( "You do not have enough rights to create an academic year" );

			// set wizard mode
			wizardMode = AcademicYearWizardMode.Create;
			// clear collections
			EventInstances.Clear();
			// Every collection and reference is reset so data from an earlier CreateNew or
			// EditCurrent call on the same object cannot leak into this one.
			AcademicEvents.Clear();
			AcademicYears.Clear();
			LastYearEvents.Clear();
			NextYearEvents.Clear();

			// Reset, so calculateAcademicYearDates creates a fresh opening holiday rather than
			// reusing one kept from an edit session.
			removedSummerHoliday = null;
			// create database command
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			// set command type
			cmd.CommandType =  CommandType.Text;

			// retrieve database data
			DataSet ds = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet( cmd );
			// verify the structure of the recordset
			if( 5 != ds.Tables.Count )
				throw new System.Exception( "Invalid dataset structure" );

			// populate calendar cache if it has not been done yet
			if( false == SYMETRO.Entities.CalendarCache.Initialised )
				SYMETRO.Entities.CalendarCache.PopulateEventTypes( ds.Tables[ TABLE_CREATE_EVENT_TYPES ] );

			// load event source
			AcademicEvents.Load( ds.Tables[ TABLE_CREATE_EVENTS ] );
			// load academic years
			AcademicYears.Load( ds.Tables[ TABLE_CREATE_ACADEMIC_YEARS ] );
			// load collection of the events that belong to the year before the one being created
			LastYearEvents.Load( ds.Tables[ TABLE_CREATE_PREV_YEAR ] );
			// With no previous year there is no lower bound, and the new year is named from
			// today's year.
			if( 0 == lastYearEvents.Count )
			{
				// the latest academic start not defined
				lastAcademicYear = null;

				// set min date
				minDate = SYMETRO.Entities.Cache.DBMinDate;
			}
			else
			{
				// set min date
				minDate = calculateMinDate();

				// set min and max dates for the academic year
				SYMETRO.Entities.EventInstances academicYearEvents = LastYearEvents.GetEventsByTypeCode( "AcadYear" );
				// If more than one academic year row is returned, loading stops. Exactly one is
				// expected; indexing [0] assumes at least one.
				if( 1 < academicYearEvents.Count )
					throw new System.ApplicationException( "Invalid dataset structure: recordset contains more than one academic year" );
				// set reference to the last academic year
				lastAcademicYear = academicYearEvents[ 0 ];
			}

			// the earliest academic year not defined
			nextAcademicYear = null;
			// set max date
			maxDate = SYMETRO.Entities.Cache.DBMaxDate;

			// create the academic year entity
			createNewAcadYear();

			// A week pattern is loaded only when there is exactly one row. With none, Days keeps
			// whatever it already holds.
			if( 1 == ds.Tables[ TABLE_CREATE_WEEK_PATTERN ].Rows.Count )
			{
				// load week pattern if any defined
				SYMETRO.Entities.WeekPattern pattern = new SYMETRO.Entities.WeekPattern( ds.Tables[ TABLE_CREATE_WEEK_PATTERN ].Rows[ 0 ] );
				// Loaded after createNewAcadYear. Neither step depends on the other.
				Days.LoadFrom( pattern );
			}

			// sort academic events by start date
			EventInstances.Sort();
		}

		/// <summary>
		/// Edits currently select academic year
		/// </summary>
		/// <param name="academicYearID">ID of the current academic year</param>
		[DatabaseCommand( "symetro.cal_pix_load_existing_acad_Year" )]
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public void EditCurrent( int academicYearID )
		{
			// raise an exception if the user has not enough rights
			if( false == SYMETRO.Entities.Cache.ProcessAvailable( "EditAcademicYear" ) )
				throw new ProcessUnavailableException( "You do not have enough rights to edit an academic year" );
			// retrieve Edit Academic Year process
			SYMETRO.Entities.ProcessPermission process = SYMETRO.Entities.Cache.ProcessPermissions[ "EditAcademicYear" ];
			// raise an exception if the user has not enough rights
			// user has enough rights if:
			// 1. User has Edit Academic Year
			// 2. User has not read-only rights to Edit Academic Year
			if( null == process || true == process.ReadOnly )
				throw new ProcessUnavailableException( "You do not have enough rights to edit an academic year" );

			// set wizard mode
			wizardMode = AcademicYearWizardMode.Edit;
			// clear collections
			EventInstances.Clear();
			// Same reset as in CreateNew, so a second edit on the same object starts clean.
			AcademicEvents.Clear();
			AcademicYears.Clear();
			LastYearEvents.Clear();
			NextYearEvents.Clear();

			// Cleared before the opening-holiday check below may set it again.
			removedSummerHoliday = null;

			// create database command
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			// set command type
			cmd.CommandType =  CommandType.StoredProcedure;

			// add command parameter
			addCommandParameter( cmd, "@acad_year_instance_id", academicYearID );

			// retrieve database data
			DataSet ds = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet( cmd );
			// verify the structure of the recordset
			if( 7 != ds.Tables.Count )
				throw new System.Exception( "Invalid dataset structure" );
			
			// load the academic year collection
			EventInstances.Load( ds.Tables[ TABLE_EDIT_CURR_YEAR ] );
			// raise an exception if not academic year data loaded
			if( 0 == eventInstances.Count )
				throw new System.ApplicationException( "Current academic year does not exist." );

			// set academic year instance
			SYMETRO.Entities.EventInstances academicYearEvents = EventInstances.GetEventsByTypeCode( "AcadYear" );
			// The current-year table must hold one academic year row. If it is missing, [0] fails.
			if( 1 < academicYearEvents.Count )
				throw new System.ApplicationException( "Invalid dataset structure: recordset contains more than one academic year" );
			// set reference to the new academic year
			newAcademicYear = academicYearEvents[ 0 ];

			// set summer holiday if any
			SYMETRO.Entities.EventInstances terms = EventInstances.GetEventsByTypeCode( "Term" );
			// A holiday that ends exactly one minute before the first term starts is the opening
			// holiday between the year start and term one. It is kept aside so the holiday count
			// matches the term count during validation. calculateAcademicYearDates adds it back.
			SYMETRO.Entities.EventInstances holidays = EventInstances.GetEventsByTypeCode( "Holiday" );
			// Only holidays[0] is checked, so the opening holiday must come first in the order
			// GetEventsByTypeCode returns.
			if( 0 < terms.Count && 0 < holidays.Count )
				if( terms[ 0 ].StartDate == holidays[ 0 ].EndDate.AddMinutes( 1 ) )
				{
					// Kept so the same instance is put back when dates are recalculated.
					removedSummerHoliday = holidays[ 0 ];
					EventInstances.Remove( holidays[ 0 ] );
				}

			// populate calendar cache if it has not been done yet
			if( false == SYMETRO.Entities.CalendarCache.Initialised )
				SYMETRO.Entities.CalendarCache.PopulateEventTypes( ds.Tables[ TABLE_EDIT_EVENT_TYPES ] );

			// load event source
			AcademicEvents.Load( ds.Tables[ TABLE_EDIT_EVENTS ] );
			// load academic years
			AcademicYears.Load( ds.Tables[ TABLE_EDIT_ACADEMIC_YEARS ] );
			// load collection of the events that belong to the year before the one being edited
			LastYearEvents.Load( ds.Tables[ TABLE_EDIT_PREV_YEAR ] );
			// With no previous year, the lower bound falls back to the database minimum.
			if( 0 == lastYearEvents.Count )
			{
				// empty collection
				lastAcademicYear = null;
				// Same fallback as in CreateNew when no previous year exists.
				minDate = SYMETRO.Entities.Cache.DBMinDate;
			}
			else
			{
				// set min date
				minDate = calculateMinDate();
				// set reference to the last academic year
				academicYearEvents = LastYearEvents.GetEventsByTypeCode( "AcadYear" );
				if( 1 < academicYearEvents.Count )
					throw new System.ApplicationException( "Invalid dataset structure: recordset contains more than one academic year" );
				// set reference to the last academic year
				lastAcademicYear = academicYearEvents[ 0 ];
			}

			// load collection of the events that belong to the year after the one being edited
			NextYearEvents.Load( ds.Tables[ TABLE_EDIT_NEXT_YEAR ] );
			// With no following year, the year may run to the database maximum and no neighbour is
			// adjusted on save.
			if( 0 == nextYearEvents.Count )
			{
				// empty collection
				nextAcademicYear = null;
				// set max date
				maxDate = SYMETRO.Entities.Cache.DBMaxDate;
			}
			else
			{
				// set max date
				maxDate = calculateMaxDate();
				// set academic year instance
				academicYearEvents = NextYearEvents.GetEventsByTypeCode( "AcadYear" );
				if( 1 < academicYearEvents.Count )
					throw new System.ApplicationException( "Invalid dataset structure: recordset contains more than one academic year" );
				// set reference to the new academic year
				nextAcademicYear = academicYearEvents[ 0 ];
			}
						
			// As in CreateNew, the pattern is loaded only from a single row.
			if( 1 == ds.Tables[ TABLE_EDIT_WEEK_PATTERN ].Rows.Count )
			{
				// load week pattern if any defined
				SYMETRO.Entities.WeekPattern pattern = new SYMETRO.Entities.WeekPattern( ds.Tables[ TABLE_EDIT_WEEK_PATTERN ].Rows[ 0 ] );
				Days.LoadFrom( pattern );
			}
		}

		/// <summary>
		/// Deletes currently edited academic year on the server
		/// </summary>
		[DatabaseCommand( "exec symetro.cal_pix_delete_academic_year" )]
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public void DeleteCurrent()
		{
			// clear exception if any
			saveException = null;
			// Holds the exception from the inner command, so the outer handler reports that one
			// rather than anything raised while rolling back.
			System.Exception ex = null;
			// Both the rights checks and database failures pass through the outer catch, so
			// SaveException is set for either.
			try
			{
				// raise an exception if the user has not enough rights
				if( false == SYMETRO.Entities.Cache.ProcessAvailable( "DeleteAcademicYear" ) )
					throw new ProcessUnavailableException( "You do not have enough rights to delete an academic year" );
				// retrieve Delete Academic Year process
				SYMETRO.Entities.ProcessPermission process = SYMETRO.Entities.Cache.ProcessPermissions[ "DeleteAcademicYear" ];
				// raise an exception if the user has not enough rights
				// user has enough rights if:
				// 1. User has Delete Academic Year
				// 2. User has not read-only rights to Delete Academic Year
				if( null == process || true == process.ReadOnly )
					throw new ProcessUnavailableException( "You do not have enough rights to delete an academic year" );

				// 1200 * 60 = 72000 seconds, which is 20 hours. The timeout below is set this high
				// because the delete runs as one long server command.
				using( DatabaseTransaction tran = new DatabaseTransaction() )
				{
					// create database command
					IDbCommand cmd = null;;
					// create database command
					cmd = createDatabaseCommandFromAttribute();
					// set command type
					cmd.CommandType = CommandType.Text;
					// set extended command timeout
					cmd.CommandTimeout = 1200 * 60;

					// ececute the command
					try
					{
						// The second argument runs the command within the open
						// DatabaseTransaction.
						SYMETRO.Entities.Cache.CurrentDatabase.ExecuteNoResult( cmd, true );
						// commit the changes
						tran.Commit();
					}
					catch( System.Exception currentEx )
					{
						// Recorded before rollback so the original failure survives.
						ex = currentEx;
						// rool the transaction back
						tran.RollBack();
						// rethrow the exception
						throw;
					}
				}
			}
			catch( System.Exception currentEx )
			{
				// Prefers the database exception captured inside the transaction. Otherwise it
				// uses the rights or setup failure.
				saveException = ex != null ? ex : currentEx;
				// rethrow the exception
				throw SaveException;
			}
		}

		/// <summary>
		/// Builds the academic year event and its instance for a new year. The instance is unsaved
		/// (IsNew), which is how Save chooses the insert path.
		/// </summary>
		private void createNewAcadYear()
		{
			// create new academic year event based on the academic year event type
			SYMETRO.Entities.Event acadYearEvent = 
				new SYMETRO.Entities.Event( SYMETRO.Entities.CalendarCache.EventTypes[ "AcadYear" ] );
			// add the event to the collection of events
			AcademicEvents.Add( acadYearEvent );

			// create the academic year instance based on the academic year event
			newAcademicYear = new SYMETRO.Entities.EventInstance( acadYearEvent );
			// add the event to the collection
			EventInstances.Add( NewAcademicYear );

			// set academic year desription
			int year = LastAcademicYear != null ? LastAcademicYear.EndDate.Date.Year : DateTime.Today.Year;
			// The name is "<type description> <year>/<year+1>". The year is the calendar year in
			// which the previous academic year ends, or today's year if there is none. For
			// example, a previous year ending 31 Aug 2011 gives "... 2011/2012".
			acadYearEvent.Description = string.Format( "{0} {1}/{2}", SYMETRO.Entities.CalendarCache.EventTypes[ "AcadYear" ].Description, year, ( year + 1 ) );
			// Description and notes on the instance copy the event's description.
			NewAcademicYear.Description = acadYearEvent.Description;
			NewAcademicYear.Notes		= acadYearEvent.Description;
		}

		/// <summary>
		/// Saves current academic year
		/// </summary>
		public void Save()
		{
			// clear exception
			saveException = null;
			// Validation errors, calculation errors and database errors are all stored in
			// SaveException before being rethrown.
			try
			{
				// Save always runs every check. Entity-level validation runs only with Everything.
				SYMETRO.Entities.ValidationErrors errors = Validate( AcademicYearValidation.Everything );
				// validate data
				if( 0 < errors.Count )
					throw new ValidationException( errors );

				// create new event instance (i.e. current academic year) if the one has not been created yet != 0
				if( true == newAcademicYear.IsNew )
					// call stored procedure to save a new academic year
					saveNewAcademicYear();
				else
					// call stored procedure to update academic year
					saveExistingAcademicYear();
			}
			catch( System.Exception ex )
			{
				// `throw ex` resets the stack trace to this method.
				saveException = ex;
				// rethrow the exception
				throw ex;
			}
		}

		/// <summary>
		/// Determines whether the academic year being edited / created is a long academic year
		/// </summary>
		public bool LongAcademicYear 
		{
			// Reading this property recalculates the year dates and can add or remove the opening
			// holiday.
			get
			{
				// calculate the academic year
				CalculateAcademicYear();

				// Longer than 365 whole days. A year from 1 Sep 00:00 to 31 Aug 23:59 of the next
				// year is 364 days and 23:59, so it is not long.
				return NewAcademicYear.Duration.Days > 365;
			}
		}

		/// <summary>
		/// Calculates academic year
		/// </summary>
		public void CalculateAcademicYear()
		{
			// Public wrapper that restores the holiday count even if the calculation throws.
			try
			{
				// May add an opening holiday to EventInstances.
				calculateAcademicYearDates();
			}
			finally
			{
				// make sure there are always enough holidays defined - in case an exception occured
				SYMETRO.Entities.EventInstances holidays = EventInstances.GetEventsByTypeCode( "Holiday" );
				// Adding an opening holiday gives one more holiday than terms. Removing
				// holidays[0] restores the one-holiday-per-term rule that validateHolidays
				// enforces.
				SYMETRO.Entities.EventInstances terms = EventInstances.GetEventsByTypeCode( "Term" );
				// Runs after every calculation, successful or not.
				if( terms.Count < holidays.Count )
				{
					// Assumes the opening holiday sorts first among holidays.
					EventInstances.Remove( holidays[ 0 ] );
				}
			}
		}

		/// <summary>
		/// Calculates academic year
		/// </summary>
		private void calculateAcademicYearDates()
		{
			// restore original dates
			NewAcademicYear.StartDateAttribute.UndoChanges();
			// Both dates are restored to their loaded values so that repeated calculations start
			// from the same base and never compound earlier adjustments.
			NewAcademicYear.EndDateAttribute.UndoChanges();

			// adjust start date if the date of the first term is later then the date of academic year
			SYMETRO.Entities.EventInstances terms = EventInstances.GetEventsByTypeCode( "Term" );
			SYMETRO.Entities.EventInstances holidays = EventInstances.GetEventsByTypeCode( "Holiday" );
			// Terms must not be empty here; terms[0] is read unconditionally. Validate rejects an
			// empty term list before Save reaches this point.
			SYMETRO.Entities.EventInstances insetDay = EventInstances.GetEventsByTypeCode( "Inset" );
			// A new year always starts with its first term. An edited year can only move earlier,
			// to its first term, and never later.
			if( AcademicYearWizardMode.Create == WizardMode )
				NewAcademicYear.StartDate = terms[ 0 ].StartDate;
			else if( AcademicYearWizardMode.Edit == WizardMode && NewAcademicYear.StartDate > terms[ 0 ].StartDate )
				NewAcademicYear.StartDate = terms[ 0 ].StartDate;

			// adjust insetDay start date if insetDay is before academic year start date
			if( insetDay.Count > 0 && insetDay[ 0 ].StartDate < NewAcademicYear.StartDate )
				NewAcademicYear.StartDate = insetDay[ 0 ].StartDate.Date;

			// add missing summer holidays if the first term startdate <> academic start date + 1 day
			if( terms[ 0 ].StartDate != NewAcademicYear.StartDate )
			{
				// A new opening holiday reuses the event of the last holiday, so no extra holiday
				// event is needed.
				int index = AcademicEvents.IndexOf( holidays[ holidays.Count - 1 ].EventId );
				// create instance on the holiday event
				SYMETRO.Entities.EventInstance newHoliday = removedSummerHoliday == null ? 
					new SYMETRO.Entities.EventInstance( AcademicEvents[ index ] ) : removedSummerHoliday;
				// set start date
				newHoliday.StartDate = NewAcademicYear.StartDate;
				// set end date
				newHoliday.EndDate = terms[ 0 ].StartDate.AddMinutes( -1 );
				// add the holiday to the collection of holidays
				EventInstances.Add( newHoliday );
			}

			// ajust end dates
			if( AcademicYearWizardMode.Edit == WizardMode )
			{
				// check terminating holiday to make sure there is enough training time
				if( holidays[ holidays.Count - 1 ].StartDate < NewAcademicYear.EndDate )
					holidays[ holidays.Count - 1 ].EndDate = NewAcademicYear.EndDate;
				// check terminating holiday to make sure the academic year does not exceed max date
				if( holidays[ holidays.Count - 1 ].EndDate > MaxDate )
					holidays[ holidays.Count - 1 ].EndDate = MaxDate;
			}

			// set academic year end date
			NewAcademicYear.EndDate = holidays[ holidays.Count - 1 ].EndDate;

			// always need to set the terminationg holiday to make sure the academic year is a full year long
			if( NewAcademicYear.Duration.Days >= 365 && null == NextAcademicYear )
			{
				// Measured from the start of the last holiday, not its end, to see whether term
				// time plus that holiday reaches a full year.
				TimeSpan duration = holidays[ holidays.Count - 1 ].StartDate.Subtract( NewAcademicYear.StartDate );
				// check terminating holiday to make sure there is enough training time
				if( duration.Days < 365 )
				{	// set terminating holiday end date to be in line with the required edn date for an academic year
					// 364 days 23:59 after the start is the last minute of the 365th day. For
					// example, a start of 1 Sep 2010 00:00 gives an end of 31 Aug 2011 23:59.
					holidays[ holidays.Count - 1 ].EndDate = NewAcademicYear.StartDate.Add( 
						new TimeSpan( 364, 23, 59, 0 ) );
					// adjust the end date of the academic year accordingly
					NewAcademicYear.EndDate = holidays[ holidays.Count - 1 ].EndDate;
				}
			}

			// A training day after the computed end stretches the year, and its terminating
			// holiday, to cover it.
			if( insetDay.Count > 0 )
			{
				// adjust insetDay end date if insetDay is after academic year end date
				if( insetDay[ insetDay.Count - 1 ].StartDate > NewAcademicYear.EndDate )
				{
					// 1439 minutes is 23:59, so the year ends at the last minute of the training
					// day's date.
					NewAcademicYear.EndDate = insetDay[ insetDay.Count - 1 ].EndDate.Date.AddMinutes( 1439 );
					// adjust terminating holiday accordingly
					holidays[ holidays.Count - 1 ].EndDate = NewAcademicYear.EndDate;
				}
			}
		}

		/// <summary>
		/// Removes all the new events that are not actually instantiated
		/// </summary>
		private void removeUnusedEvents()
		{
			// Iterates backwards so RemoveAt does not shift the elements still to be visited.
			for( int index = AcademicEvents.Count - 1; index >= 0; --index )
			{
				// Consider only new objects
				if( false == AcademicEvents[ index ].IsNew )
					continue;

				// Only unsaved events with no instance in this year are dropped. Stored events are
				// always kept.
				bool used = false;
				foreach( SYMETRO.Entities.EventInstance instance in eventInstances )
					if( instance.EventId == AcademicEvents[ index ].ID )
					{
						used = true;
						break;
					}

				// if the event isn't used remove it from the collection
				if( false == used )	
					AcademicEvents.RemoveAt( index );
			}
		}

		/// <summary>
		/// Removes term time closures that doesn't belong to the academic year
		/// </summary>
		private void removeUnusedTermTimeClosures()
		{
			// A closure counts as used only if it lies entirely inside one term.
			SYMETRO.Entities.EventInstances terms = EventInstances.GetEventsByTypeCode( "Term" );
			SYMETRO.Entities.EventInstances closures = EventInstances.GetEventsByTypeCode( "TrmClosure" );
			// This loops over a separate list returned by GetEventsByTypeCode, so removing from
			// EventInstances does not disturb it.
			foreach( SYMETRO.Entities.EventInstance closure in closures )
			{
				bool used = false;
				foreach( SYMETRO.Entities.EventInstance term in terms )
					if( term.StartDate <= closure.StartDate && term.EndDate >= closure.EndDate )
					{
						used = true;
						break;
					}

				// if the event isn't used remove it from the collection
				if( false == used )
					EventInstances.Remove( closure );
			}
		}

		/// <summary>
		/// Updates the end date of the last academic year
		/// </summary>
		private void updatePreviousAcademicYearDates()
		{
			// bail out if no previous academic year
			if( null == LastAcademicYear )
				return;

			// set end date of the academic year
			LastAcademicYear.EndDate = NewAcademicYear.StartDate.AddMinutes( -1 );

			// adjust collection of the events that belong to the last academic year
			for( int index = LastYearEvents.Count - 1; index >= 0; --index )
			{
				// Previous-year events starting after the new end are dropped; those running past
				// it are cut back to it.
				if( LastYearEvents[ index ].StartDate > LastAcademicYear.EndDate )
					LastYearEvents.RemoveAt( index );
				else if( LastYearEvents[ index ].EndDate > LastAcademicYear.EndDate )
					LastYearEvents[ index ].EndDate = LastAcademicYear.EndDate;
			}

			// get all terms and holidays for the previous years
			SYMETRO.Entities.EventInstances terms = LastYearEvents.GetEventsByTypeCode( "Term" );
			// The previous year must still hold at least one term and one holiday after trimming,
			// or the save is refused.
			SYMETRO.Entities.EventInstances holidays = LastYearEvents.GetEventsByTypeCode( "Holiday" );
			// An error is raised rather than saving a previous year with no terms or holidays.
			if( 0 == terms.Count || 0 == holidays.Count )
				throw new System.ApplicationException( string.Format( "Invalid academic year structure: {0}", LastAcademicYear.Description ) );

			// synchronise the last holiday
			if( holidays[ holidays.Count - 1 ].StartDate > terms[ terms.Count - 1 ].EndDate )
				holidays[ holidays.Count - 1 ].EndDate = LastAcademicYear.EndDate;
			else
			{
				// get last created sessions
				SYMETRO.Entities.EventInstance lastEvent = EventInstances.GetLatest( "Holiday" );
				// get the index of the event within AcademicEvents collection
				int index = AcademicEvents.IndexOf( lastEvent.EventId );
				// create an instance of the event
				SYMETRO.Entities.EventInstance lastHoliday = new SYMETRO.Entities.EventInstance( AcademicEvents[ index ] );
				// set dates
				lastHoliday.StartDate = terms[ terms.Count - 1 ].EndDate.AddMinutes( 1 );
				// A new closing holiday fills the gap from one minute after the last term to the
				// year end. It reuses the event of the latest holiday in the current year.
				lastHoliday.EndDate = LastAcademicYear.EndDate;
				// add the holiday
				LastYearEvents.Add( lastHoliday );

			}
		}

		/// <summary>
		/// Updates the start date of the next academic year
		/// </summary>
		private void updateNextAcademicYearDates()
		{
			// bail out if no next academic year
			if( null == NextAcademicYear )
				return;

			// set start date of the academic year
			NextAcademicYear.StartDate = NewAcademicYear.EndDate.AddMinutes( 1 );

			// adjust collection of the events that belong to the next academic year
			for( int index = NextYearEvents.Count - 1; index >= 0; --index )
			{
				// Mirror of the previous-year trimming: events ending before the new start are
				// dropped, and those straddling it are moved to start at it.
				if( NextYearEvents[ index ].EndDate < NextAcademicYear.StartDate )
					NextYearEvents.RemoveAt( index );
				else if( NextYearEvents[ index ].StartDate < NextAcademicYear.StartDate )
					NextYearEvents[ index ].StartDate = NextAcademicYear.StartDate;
			}

			// get all terms and holidays for the next years
			SYMETRO.Entities.EventInstances terms = NextYearEvents.GetEventsByTypeCode( "Term" );
			// The following year must keep at least one term and one holiday.
			SYMETRO.Entities.EventInstances holidays = NextYearEvents.GetEventsByTypeCode( "Holiday" );
			if( 0 == terms.Count || 0 == holidays.Count )
				throw new System.ApplicationException( string.Format( "Invalid academic year structure: {0}", NextAcademicYear.Description ) );

			// synchronise the first holiday
			if( terms[ 0 ].StartDate != NextAcademicYear.StartDate )
			{
				// If the first holiday already lies before the first term, it is stretched back to
				// the new start. Otherwise an opening holiday is created up to one minute before
				// term one.
				if( holidays[ 0 ].EndDate < terms[ 0 ].StartDate )
					holidays[ 0 ].StartDate = NextAcademicYear.StartDate;
				else
				{
					// get last created event
					SYMETRO.Entities.EventInstance lastEvent = EventInstances.GetLatest( "Holiday" );
					// get the index of the event within AcademicEvents collection
					int index = AcademicEvents.IndexOf( lastEvent.EventId );
					// create an instance of the event
					SYMETRO.Entities.EventInstance firstHoliday = new SYMETRO.Entities.EventInstance( AcademicEvents[ index ] );
					// set dates
					firstHoliday.StartDate = NextAcademicYear.StartDate;
					// One minute before term one, keeping the periods contiguous.
					firstHoliday.EndDate = terms[ 0 ].StartDate.AddMinutes( -1 );
					// add the holiday
					NextYearEvents.Add( firstHoliday );
				}
			}
		}

		/// <summary>
		/// Saves new academic year
		/// </summary>
		[DatabaseCommand( "symetro.cal_pix_save_new_academic_year" )]
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		private void saveNewAcademicYear()
		{
			// let the manager adjust academic year for any unwanted changes
			calculateAcademicYearDates();
			// update the end date of the last academic year
			updatePreviousAcademicYearDates();
			// get rid of all the event types that are not used
			removeUnusedEvents();

			// create week pattern
			SYMETRO.Entities.WeekPattern weekPattern = new SYMETRO.Entities.WeekPattern();
			// populate the week pattern
			Days.SaveTo( weekPattern );

			// instantiate DatabaseTransaction
			System.Exception ex = null;
			// The transaction covers the new year and any change to the previous year, so either
			// both are saved or neither is.
			try
			{
				// Disposing the transaction after a commit or rollback ends it.
				using( DatabaseTransaction tran = new DatabaseTransaction() )
				{
					// create database command
					IDbCommand cmd = null;
					// create database command
					cmd = createDatabaseCommandFromAttribute();
					// set command type
					cmd.CommandType = CommandType.StoredProcedure;
					// set extended command timeout
					cmd.CommandTimeout = 1200 * 60;
				

					// The dates are the ones just recalculated by calculateAcademicYearDates.
					addCommandParameter( cmd, "@acad_year_start", newAcademicYear.StartDate );
					addCommandParameter( cmd, "@acad_year_end", newAcademicYear.EndDate );
					// The false argument makes all events be sent, not only changed ones.
					addCommandParameter( cmd, "@events", eventsToXmlParameter( AcademicEvents, false ) );
					addCommandParameter( cmd, "@instances", EventInstances.ToXmlParameter( false ) );
					// The four week-pattern values come from Days via SaveTo above.
					addCommandParameter( cmd, "@start_dow", weekPattern.StartDOW );
					addCommandParameter( cmd, "@tt_week_pattern", weekPattern.TTWeekPattern );
					addCommandParameter( cmd, "@reg_week_pattern", weekPattern.RegWeekPattern );
					addCommandParameter( cmd, "@site_week_pattern", weekPattern.SiteWeekPattern );
				    
					// save new changes to the end date of the last academic year if changed
					if( null != LastAcademicYear && LastAcademicYear.Changed() )
					{
						// collect new events if any
						SYMETRO.Entities.EventCollection newEvents = new SYMETRO.Entities.EventCollection();
						// Only events that are already stored (IsNew false) are passed as
						// previous-year events. New ones already go in @events.
						foreach( SYMETRO.Entities.Event evt in AcademicEvents )
							if( false == evt.IsNew )
								newEvents.Add( evt );

						// The previous-year parameters are added only when its dates changed.
						// Otherwise the command receives no such parameters.
						addCommandParameter( cmd, "@previous_acad_year_id", LastAcademicYear.ID );
						addCommandParameter( cmd, "@previous_year_events", eventsToXmlParameter( newEvents, false ) );
						addCommandParameter( cmd, "@previous_year_instances", LastYearEvents.ToXmlParameter( false ) );
					}

					// execute the command
					try
					{
						// The second argument ties the command to the open transaction.
						SYMETRO.Entities.Cache.CurrentDatabase.ExecuteNoResult( cmd, true );
						// commit the transaction
						tran.Commit();
					}
					catch( System.Exception currentEx )
					{
						// The first failure is kept so that it, not a rollback error, is rethrown.
						ex = currentEx;
						// roll the transaction back
						tran.RollBack();
						// rethrow the exception
						throw;
					}
				}
			}
			catch( System.Exception currentEx )
			{
				// remove termimating holiday if created
				// adjust academic year if there aren't enough terms defined for the number of holidays
				// get all terms/holidays for the current year
				SYMETRO.Entities.EventInstances holidays = EventInstances.GetEventsByTypeCode( "Holiday" );
				// Undoes the extra opening holiday added during calculation so the object stays
				// editable after a failed save.
				SYMETRO.Entities.EventInstances terms = EventInstances.GetEventsByTypeCode( "Term" );
				// Same one-holiday-per-term restoration as in CalculateAcademicYear.
				if( terms.Count < holidays.Count )
				{
					EventInstances.Remove( holidays[ 0 ] );
				}
					
				// rethrow the exception
				throw ex == null ? currentEx : ex;
			}
		}

		/// <summary>
		/// Updates existing academic year
		/// </summary>
		[DatabaseCommand( "symetro.cal_pix_save_existing_academic_year" )]
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		private void saveExistingAcademicYear()
		{
			// let the manager adjust academic year for any unwanted changes
			calculateAcademicYearDates();
			// update the end date of the last academic year
			updatePreviousAcademicYearDates();
			// update the start date of the next academic year
			updateNextAcademicYearDates();
			// get rid of all the event types that are not used
			removeUnusedEvents();
			// delete half-terms whose holidays have been removed
			removeUnusedTermTimeClosures();

			// create week pattern
			SYMETRO.Entities.WeekPattern weekPattern = new SYMETRO.Entities.WeekPattern();
			// populate the week pattern
			Days.SaveTo( weekPattern );

			// instantiate DatabaseTransaction
			System.Exception ex = null;
			// One transaction covers this year and both neighbours.
			try
			{
				// Ends the transaction when leaving the block.
				using( DatabaseTransaction tran = new DatabaseTransaction() )
				{
					// create database command
					IDbCommand cmd = null;
					// create database command
					cmd = createDatabaseCommandFromAttribute();
					// set command type
					cmd.CommandType = CommandType.StoredProcedure;
					// set extended command timeout
					cmd.CommandTimeout = 1200 * 60;

					// The existing year is identified by its ID. The insert path has no such
					// parameter.
					addCommandParameter( cmd, "@acad_year_id", newAcademicYear.ID );
					addCommandParameter( cmd, "@acad_year_start", newAcademicYear.StartDate );
					addCommandParameter( cmd, "@acad_year_end", newAcademicYear.EndDate );
					addCommandParameter( cmd, "@events", eventsToXmlParameter( AcademicEvents, false ) );
					addCommandParameter( cmd, "@instances", EventInstances.ToXmlParameter( false ) );
					addCommandParameter( cmd, "@start_dow", weekPattern.StartDOW );
					addCommandParameter( cmd, "@tt_week_pattern", weekPattern.TTWeekPattern );
					addCommandParameter( cmd, "@reg_week_pattern", weekPattern.RegWeekPattern );
					addCommandParameter( cmd, "@site_week_pattern", weekPattern.SiteWeekPattern );
				    
					// save new changes to the end date of the last academic year if changed
					if( null != LastAcademicYear && LastAcademicYear.Changed() )
					{
						// collect new events if any
						SYMETRO.Entities.EventCollection newEvents = new SYMETRO.Entities.EventCollection();
						// Existing events for the previous year, as in the insert path.
						foreach( SYMETRO.Entities.Event evt in AcademicEvents )
							if( false == evt.IsNew )
								newEvents.Add( evt );

						addCommandParameter( cmd, "@previous_acad_year_id", LastAcademicYear.ID );
						addCommandParameter( cmd, "@previous_year_events", eventsToXmlParameter( newEvents, false ) );
						addCommandParameter( cmd, "@previous_year_instances", LastYearEvents.ToXmlParameter( false ) );
					}

					// save new changes to the start date of the next academic year if changed
					if( null != NextAcademicYear && NextAcademicYear.Changed() )
					{
						// collect new events if any
						SYMETRO.Entities.EventCollection newEvents = new SYMETRO.Entities.EventCollection();
						// Existing events go in only one of the neighbour parameters. If the
						// previous year already carries them, the next-year list is sent empty.
						if( null == LastAcademicYear || false == LastAcademicYear.Changed() )
							foreach( SYMETRO.Entities.Event evt in AcademicEvents )
								if( false == evt.IsNew )
									newEvents.Add( evt );

						addCommandParameter( cmd, "@next_acad_year_id", NextAcademicYear.ID );
						addCommandParameter( cmd, "@next_year_events", eventsToXmlParameter( newEvents, false ) );
						addCommandParameter( cmd, "@next_year_instances", NextYearEvents.ToXmlParameter( false ) );
					}

					// execute the command
					try
					{
						// Runs inside the transaction.
						SYMETRO.Entities.Cache.CurrentDatabase.ExecuteNoResult( cmd, true );
						// commit the transaction
						tran.Commit();
					}
					catch( System.Exception currentEx )
					{
						// Preserves the original failure before rollback.
						ex = currentEx;
						// roll the transaction back
						tran.RollBack();
						// rethrow the exception
						throw;
					}
				}
			}
			catch( System.Exception currentEx )
			{
				// remove termimating holiday if created
				// adjust academic year if there aren't enough terms defined for the number of holidays
				// get all terms/holidays for the current year
				SYMETRO.Entities.EventInstances holidays = EventInstances.GetEventsByTypeCode( "Holiday" );
				// Restores the holiday count after a failed save, as in the insert path.
				SYMETRO.Entities.EventInstances terms = EventInstances.GetEventsByTypeCode( "Term" );
				if( terms.Count < holidays.Count )
				{
					EventInstances.Remove( holidays[ 0 ] );
				}
				// rethrow the exception
				throw ex == null ? currentEx : ex;
			}
		}
		

		/// <summary>
		/// Validates the academic year
		/// </summary>
		/// <param name="mode">Validation mode</param>
		public SYMETRO.Entities.ValidationErrors Validate( AcademicYearValidation mode )
		{
			// create a collection of the validation errors
			SYMETRO.Entities.ValidationErrors errors = new SYMETRO.Entities.ValidationErrors();
			// validate year name if requested
			if( mode == ( mode | AcademicYearValidation.YearName ) )
			{
				// Each group returns as soon as it finds errors, so later checks can assume the
				// earlier ones passed; for example, holidays rely on terms being non-empty.
				errors.Add( validateYearName() );
				// bail out if invalid
				if( 0 != errors.Count )
					return errors;
			}

			// validate collection of the week days if requested
			if( mode == ( mode | AcademicYearValidation.WeekPattern ) )
			{
				// At least one attendance session must exist before dates are checked.
				errors.Add( validateWeekPattern() );
				// bail out if invalid
				if( 0 != errors.Count )
					return errors;
			}

			// retrieve collection of terms
			SYMETRO.Entities.EventInstances terms = EventInstances.GetEventsByTypeCode( "Term" );

			// validate collection of terms if requested
			if( mode == ( mode | AcademicYearValidation.Terms ) )
			{
				// `mode == (mode | flag)` is true when the flag bit is set in mode.
				errors.Add( validateTerms( terms ) );
				// bail out if invalid
				if( 0 != errors.Count )
					return errors;
			}

			// retrieve collection of holidays
			SYMETRO.Entities.EventInstances holidays = EventInstances.GetEventsByTypeCode( "Holiday" );
			// validate holidays if requested
			if( mode == ( mode | AcademicYearValidation.Holidays ) )
			{
				// Term and holiday dates must be valid before public holidays are checked against
				// them.
				errors.Add( validateHolidays( terms, holidays ) );
				// bail out if invalid
				if( 0 != errors.Count )
					return errors;
			}

			// validate Half-term holidays if requested
			if( mode == ( mode | AcademicYearValidation.HalfTermHolidays ) )
			{
				// Half-terms are checked against the term list only.
				errors.Add( validateHalfTermHolidays( terms ) );
				// bail out if invalid
				if( 0 != errors.Count )
					return errors;
			}

			// validate training days if requested
			if( mode == ( mode | AcademicYearValidation.StaffTrainingDays ) )
			{
				// Training-day dates are bounded by MinDate and MaxDate.
				errors.Add( validateTrainingDays() );
				// bail out if invalid
				if( 0 != errors.Count )
					return errors;
			}
			// validate public holidays if requested
			if( mode == ( mode | AcademicYearValidation.PublicHolidays ) )
			{
				// Relies on terms and holidays being non-empty, which the earlier groups guarantee
				// when they are requested.
				errors.Add( validatePublicHolidays( terms, holidays ) );
				// bail out if invalid
				if( 0 != errors.Count )
					return errors;
			}

			// validate entities if requested
			if( 0 == errors.Count && AcademicYearValidation.Everything == mode )
			{
				// Entity rules run only when every group is requested and all have passed.
				errors.Add( validateEntities() );
				// bail out if invalid
				if( 0 != errors.Count )
					return errors;
			}

			// Empty when nothing failed or no flag was set.
			return errors;
		}

		/// <summary>
		/// Retrieves start date of terms.
		/// </summary>
		/// <returns>Returns start date of terms.</returns>
		public DateTime GetTermStartDate()
		{
			// Suggests a start date for the next term to be entered.
			SYMETRO.Entities.EventInstances terms = EventInstances.GetEventsByTypeCode( "Term" );
			// True if at least one term has a real start date, not the unset minimum.
			bool baseTerm = false;
			foreach( SYMETRO.Entities.EventInstance term in terms )
			{
				if ( term.StartDate != SYMETRO.Entities.Cache.DBMinDate )
				{
					baseTerm = true;
					break;
				}
			}

			// With no dated term, the suggestion is one minute after the previous year's last
			// holiday.
			if ( terms.Count == 0 || !baseTerm )
			{
				if ( LastAcademicYear != null )
				{
					SYMETRO.Entities.EventInstances holidays = LastYearEvents.GetEventsByTypeCode( "Holiday" );
					if( 0 != holidays.Count )
						// return last holiday from the exsiting term end date
						return holidays[ holidays.Count - 1 ].EndDate.AddMinutes( 1 );
				}
			}
			else
			{
				// Walks back from the last term to find one with a real end date, and returns one
				// minute after it.
				for ( int i = terms.Count - 1; i >= 0; i-- )
				{
					if ( terms[ i ].EndDate != SYMETRO.Entities.Cache.DBMaxDate )
					{
						return terms[ i ].EndDate.AddMinutes( 1 );
					}
				}
			}

			// Used when nothing else supplies a date.
			return DateTime.Today;
		}

		/// <summary>
		/// Creates XML parameter from the collection of events
		/// </summary>
		private string eventsToXmlParameter( SYMETRO.Entities.EventCollection events, bool changedOnly )
		{
			// changedOnly false sends every event; true skips unchanged ones.
			SYMETRO.Entities.DatabaseXMLParameter param = new SYMETRO.Entities.DatabaseXMLParameter();
			foreach( SYMETRO.Entities.Event evt in events )
				if( !evt.Changed() && changedOnly )
					continue;
				else
					// add the record
					param.AppendData( evt.FieldValues() );

			// Field names come from Event, so the columns match each record's FieldValues.
			return param.XMLContent( SYMETRO.Entities.Event.GetFieldNames() );
		}

		private bool uniqueDate( string typeCode, DateTime date )
		{
			// The date being checked is itself in the list, so one occurrence means unique and two
			// or more means a duplicate.
			int occurrance = 0;
			SYMETRO.Entities.EventInstances instances = EventInstances.GetEventsByTypeCode( typeCode );
			foreach( SYMETRO.Entities.EventInstance instance in instances )
				if( instance.StartDate == date )
					++occurrance;

			return occurrance <= 1;
		}

		private bool uniqueName( string typeCode, string name )
		{
			// The comparison ignores case, so "Autumn" and "autumn" count as duplicates. The item
			// itself counts once.
			int occurrance = 0;
			SYMETRO.Entities.EventInstances instances = EventInstances.GetEventsByTypeCode( typeCode );
			foreach( SYMETRO.Entities.EventInstance instance in instances )
				if( 0 == string.Compare( instance.Description, name, true ) )
					++occurrance;

			return occurrance <= 1;
		}

		/// <summary>
		/// Bounds are inclusive, and the item passed in overlaps itself. A result of exactly 1
		/// therefore means no other overlap.
		/// </summary>
		private SYMETRO.Entities.EventInstances getOverlappedEvents( string typeCode, DateTime startDate, DateTime endDate )
		{
			// create new collection of events
			SYMETRO.Entities.EventInstances overlapEvents = new SYMETRO.Entities.EventInstances();
			// Events with an unset start or end are skipped, so incomplete entries never count as
			// overlaps.
			SYMETRO.Entities.EventInstances events = EventInstances.GetEventsByTypeCode( typeCode );
			foreach( SYMETRO.Entities.EventInstance evt in events )
				// skip the evt if its dates are not specified
				if( SYMETRO.Entities.Cache.DBMinDate == evt.StartDate || SYMETRO.Entities.Cache.DBMaxDate == evt.EndDate )
					continue;
				else if( ( evt.StartDate >= startDate && evt.StartDate <= endDate ) ||
						 ( evt.EndDate >= startDate && evt.EndDate <= endDate ) ||
						( evt.StartDate <= startDate && evt.EndDate >= endDate ) )
					overlapEvents.Add( evt );

			return overlapEvents;
		}

		/// <summary>
		/// Validates training days
		/// </summary>
		private SYMETRO.Entities.ValidationErrors validateTrainingDays()
		{
			SYMETRO.Entities.ValidationErrors errors = new SYMETRO.Entities.ValidationErrors();
			SYMETRO.Entities.EventInstances trainingDays = EventInstances.GetEventsByTypeCode( "Inset" );
			foreach( SYMETRO.Entities.EventInstance trainingDay in trainingDays )
			{
				// Name, notes length, date bounds and duplicate date are checked per training day.
				// All errors are collected, not just the first.
				if( "" == trainingDay.Description )
					errors.Add( new SYMETRO.Entities.ValidationError( "Empty staff training day name", "", new SYMETRO.Entities.CalendarValidationErrorData( trainingDay, trainingDay.DescriptionAttribute ) ) );
				else
				{
					if( trainingDay.Description.Length > trainingDay.DescriptionAttribute.MaxLength )
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - staff training day name cannot be more than {1} characters long",
							trainingDay.Description, trainingDay.DescriptionAttribute.MaxLength ), "", new SYMETRO.Entities.CalendarValidationErrorData( trainingDay, trainingDay.DescriptionAttribute ) ) );
				}

				if( trainingDay.Notes.Length > trainingDay.NotesAttribute.MaxLength )
					errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - staff training day description cannot be more than {1} characters long",
						trainingDay.Notes, trainingDay.NotesAttribute.MaxLength ), "", new SYMETRO.Entities.CalendarValidationErrorData( trainingDay, trainingDay.NotesAttribute ) ) );


				// The database minimum marks an unset date.
				if( SYMETRO.Entities.Cache.DBMinDate == trainingDay.StartDate )
				{
					errors.Add( new SYMETRO.Entities.ValidationError( "Staff training date must be specified", "", new SYMETRO.Entities.CalendarValidationErrorData( trainingDay, trainingDay.StartDateAttribute ) ) );
				}
				else
				{
					if( trainingDay.StartDate < MinDate )
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "Invalid date. Training day cannot start before {0}", MinDate.ToShortDateString() ), "", new SYMETRO.Entities.CalendarValidationErrorData( trainingDay, trainingDay.StartDateAttribute ) ) );
					if( trainingDay.StartDate > MaxDate )
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "Invalid date. Training day cannot start after {0}", MaxDate.ToShortDateString() ), "", new SYMETRO.Entities.CalendarValidationErrorData( trainingDay, trainingDay.StartDateAttribute ) ) );

					// Two training days starting at the same moment are duplicates.
					if( false == uniqueDate( "Inset", trainingDay.StartDate ) )
						errors.Add( new SYMETRO.Entities.ValidationError( "Duplicate staff training date", "", new SYMETRO.Entities.CalendarValidationErrorData( trainingDay, trainingDay.StartDateAttribute ) ) );
				}
			}

			return errors;
		}

		/// <summary>
		/// Validates half-term holidays
		/// </summary>
		private SYMETRO.Entities.ValidationErrors validateHalfTermHolidays( SYMETRO.Entities.EventInstances terms )
		{
			SYMETRO.Entities.ValidationErrors errors = new SYMETRO.Entities.ValidationErrors();
			// Each half-term must be named, within length limits, dated within MinDate and
			// MaxDate, not overlapping another half-term, and wholly inside one term.
			SYMETRO.Entities.EventInstances halfTerms = EventInstances.GetEventsByTypeCode( "Half-Term" );
			foreach( SYMETRO.Entities.EventInstance halfTerm in halfTerms )
			{
				if( "" == halfTerm.Description )
					errors.Add( new SYMETRO.Entities.ValidationError( "Empty holiday name", "", new SYMETRO.Entities.CalendarValidationErrorData( halfTerm, halfTerm.DescriptionAttribute ) ) );
				else
				{
					if( halfTerm.Description.Length > halfTerm.DescriptionAttribute.MaxLength )
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - holiday name cannot be more than {1} characters long",
							halfTerm.Description, halfTerm.DescriptionAttribute.MaxLength ), "", new SYMETRO.Entities.CalendarValidationErrorData( halfTerm, halfTerm.DescriptionAttribute ) ) );
				}
				if( halfTerm.Notes.Length > halfTerm.NotesAttribute.MaxLength )
					errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - holiday description cannot be more than {1} characters long",
						halfTerm.Notes, halfTerm.NotesAttribute.MaxLength ), "", new SYMETRO.Entities.CalendarValidationErrorData( halfTerm, halfTerm.NotesAttribute ) ) );


				if( SYMETRO.Entities.Cache.DBMinDate == halfTerm.StartDate )
				{
					errors.Add( new SYMETRO.Entities.ValidationError( "Holiday start date must be specified", "", new SYMETRO.Entities.CalendarValidationErrorData( halfTerm, halfTerm.StartDateAttribute ) ) );
				}
				else
				{
					if( halfTerm.StartDate < MinDate )
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "Invalid date. Holiday cannot start before {0}", MinDate.ToShortDateString() ), "", new SYMETRO.Entities.CalendarValidationErrorData( halfTerm, halfTerm.StartDateAttribute ) ) );
					if( halfTerm.StartDate > MaxDate )
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "Invalid date. Holiday cannot start after {0}", MaxDate.ToShortDateString() ), "", new SYMETRO.Entities.CalendarValidationErrorData( halfTerm, halfTerm.StartDateAttribute ) ) );
				}

				if( SYMETRO.Entities.Cache.DBMaxDate == halfTerm.EndDate )
				{
					errors.Add( new SYMETRO.Entities.ValidationError( "Holiday end date must be specified", "", new SYMETRO.Entities.CalendarValidationErrorData( halfTerm, halfTerm.EndDateAttribute ) ) );
				}
				else
				{
					if( halfTerm.EndDate < MinDate )
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "Invalid date. Holiday cannot end before {0}", MinDate.ToShortDateString() ), "", new SYMETRO.Entities.CalendarValidationErrorData( halfTerm, halfTerm.EndDateAttribute ) ) );
					if( halfTerm.EndDate > MaxDate )
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "Invalid date. Holiday cannot end after {0}", MaxDate.ToShortDateString() ), "", new SYMETRO.Entities.CalendarValidationErrorData( halfTerm, halfTerm.EndDateAttribute ) ) );
				}

				// Start must be strictly before end. Equal values are rejected.
				if( halfTerm.StartDate >= halfTerm.EndDate )
				{
					errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - invalid date range.", halfTerm.Description ), "", new SYMETRO.Entities.CalendarValidationErrorData( halfTerm, halfTerm.StartDateAttribute ) ) );
				}

				// Overlap and parent-term checks need both dates set.
				if( SYMETRO.Entities.Cache.DBMinDate != halfTerm.StartDate && SYMETRO.Entities.Cache.DBMaxDate != halfTerm.EndDate )
				{
					// A count other than 1 means other half-terms share its dates.
					SYMETRO.Entities.EventInstances overlapEvents = getOverlappedEvents( "Half-Term", halfTerm.StartDate, halfTerm.EndDate );
					// validate overlapped events
					if( 1 != overlapEvents.Count )
					{
						// create error string
						StringBuilder error = new StringBuilder();
						// The message lists the names of the other overlapping items, separated by
						// commas.
						error.AppendFormat( "{0} overlaps with ", halfTerm.Description );

						// remove terms from the collection
						if( overlapEvents.Contains( halfTerm ) )
							overlapEvents.Remove( halfTerm );

						// report the date conflict
						for( int i = 0; i < overlapEvents.Count; ++i )
							if( overlapEvents.Count - 1 != i )
								error.AppendFormat( "{0}, ", overlapEvents[ i ].Description );
							else
								error.Append( overlapEvents[ i ].Description );

						errors.Add( new SYMETRO.Entities.ValidationError( error.ToString(), "", new SYMETRO.Entities.CalendarValidationErrorData( halfTerm, halfTerm.StartDateAttribute ) ) );
					}

					// check if half-term belongs to a term
					SYMETRO.Entities.EventInstance parentTerm = null;
					// The first term that fully contains the half-term is accepted.
					foreach( SYMETRO.Entities.EventInstance term in terms )
						if( term.StartDate <= halfTerm.StartDate && term.EndDate >= halfTerm.EndDate )
						{
							parentTerm = term;
							break;
						}

					if( null == parentTerm )
						errors.Add( new SYMETRO.Entities.ValidationError( "Holiday does not belong to any term", "", new SYMETRO.Entities.CalendarValidationErrorData( halfTerm, halfTerm.StartDateAttribute ) ) );
				}
			}

			return errors;
		}

		/// <summary>
		/// Validates event name
		/// </summary>
		private SYMETRO.Entities.ValidationErrors validateYearName()
		{
			SYMETRO.Entities.ValidationErrors errors = new SYMETRO.Entities.ValidationErrors();
			if( "" == NewAcademicYear.Description )
				errors.Add( new SYMETRO.Entities.ValidationError( "Empty academic year name", "", null ) );
			else
			{
				// A name matching any existing year is checked further, because in edit mode the
				// year being edited matches itself.
				if( -1 != AcademicYears.IndexOf( "AcadYear", NewAcademicYear.Description ) )
				{
					// you cannot create an academic year with duplicate name
					if( AcademicYearWizardMode.Create == WizardMode )
						errors.Add( new SYMETRO.Entities.ValidationError( "Duplicate academic year name", "", null ) );
					// duplicates are allowed only in edit mode 
					// there should be only one (and it should be ourselves)
					else
					{
						// In edit mode, a match is a duplicate only if it belongs to another year
						// ID.
						int occurrances = 0;
						foreach( SYMETRO.Entities.EventInstance acadYear in AcademicYears )
							if( 0 == string.Compare( NewAcademicYear.Description, acadYear.Description, true ) &&  
								acadYear.ID != NewAcademicYear.ID )
								occurrances++;
						
						if( 0 < occurrances )
							errors.Add( new SYMETRO.Entities.ValidationError( "Duplicate academic year name", "", null ) );
					}
				}
			}

			return errors;
		}

		/// <summary>
		/// Validates week pattern
		/// </summary>
		private SYMETRO.Entities.ValidationErrors validateWeekPattern()
		{
			// Counts defined AM and PM sessions across all days. One session anywhere is enough.
			SYMETRO.Entities.ValidationErrors errors = new SYMETRO.Entities.ValidationErrors();
			int sessionCounter = 0;
			foreach( SYMETRO.Entities.SchoolDay day in Days )
			{
				if( SYMETRO.Entities.AttendanceSession.None != day.AMSession )
					sessionCounter++;
				if( SYMETRO.Entities.AttendanceSession.None != day.PMSession )
					sessionCounter++;
			}
			if( 0 == sessionCounter )
				errors.Add( new SYMETRO.Entities.ValidationError( "No attendance sessions defined", "", null ) );

			return errors;
		}

		/// <summary>
		/// Validates school year terms
		/// </summary>
		private SYMETRO.Entities.ValidationErrors validateTerms( SYMETRO.Entities.EventInstances terms )
		{
			// An empty term list stops at once, because later checks index the terms.
			SYMETRO.Entities.ValidationErrors errors = new SYMETRO.Entities.ValidationErrors();
			if( 0 == terms.Count )
			{
				errors.Add( new SYMETRO.Entities.ValidationError( "No terms defined", "", null ) );
				return errors;
			}
			else
			{
				for( int i = 0; i < terms.Count; ++i )
				{
					if( "" == terms[ i ].Description )
					{
						errors.Add( new SYMETRO.Entities.ValidationError( "School Term name cannot be empty", "", new SYMETRO.Entities.CalendarValidationErrorData( terms[ i ], terms[ i ].DescriptionAttribute ) ) );
					}
					else
					{
						// The length check runs only for names that are unique.
						if( false == uniqueName( "Term", terms[ i ].Description ) )
							errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - term name must be unique", terms[ i ].Description ), "", new SYMETRO.Entities.CalendarValidationErrorData( terms[ i ], terms[ i ].DescriptionAttribute ) ) );
						else
						{
							if( terms[ i ].Description.Length > terms[ i ].DescriptionAttribute.MaxLength )
								errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - term name cannot be more than {1} characters long", 
									terms[ i ].Description, terms[ i ].DescriptionAttribute.MaxLength ), "", new SYMETRO.Entities.CalendarValidationErrorData( terms[ i ], terms[ i ].DescriptionAttribute ) ) );
						}
					}
					if( terms[ i ].Notes.Length > terms[ i ].NotesAttribute.MaxLength )
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - term description cannot be more than {1} characters long", 
							terms[ i ].Notes, terms[ i ].NotesAttribute.MaxLength ), "", new SYMETRO.Entities.CalendarValidationErrorData( terms[ i ], terms[ i ].NotesAttribute ) ) );


					// An unset start reports the missing date instead of the range checks.
					if( SYMETRO.Entities.Cache.DBMinDate == terms[ i ].StartDate )
					{
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - start date must be specified. Term cannot start before {1}", 
							terms[ i ].Description, MinDate.ToShortDateString() ), "", new SYMETRO.Entities.CalendarValidationErrorData( terms[ i ], terms[ i ].StartDateAttribute ) ) );
					}
					else
					{
						if( terms[ i ].StartDate < MinDate )
							errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - invalid start term date. Term cannot start before {1}", 
								terms[ i ].Description, MinDate.ToShortDateString() ), "", new SYMETRO.Entities.CalendarValidationErrorData( terms[ i ], terms[ i ].StartDateAttribute ) ) );

						if( terms[ i ].StartDate > MaxDate )
							errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - invalid start term date. Term cannot start after {1}", 
								terms[ i ].Description, MaxDate.ToShortDateString() ), "", new SYMETRO.Entities.CalendarValidationErrorData( terms[ i ], terms[ i ].StartDateAttribute ) ) );
					}

					if( SYMETRO.Entities.Cache.DBMaxDate == terms[ i ].EndDate )
					{
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - end date must be specified", 
							terms[ i ].Description ), "", new SYMETRO.Entities.CalendarValidationErrorData( terms[ i ], terms[ i ].EndDateAttribute ) ) );
					}
					else
					{
						if( terms[ i ].EndDate < MinDate )
							errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - invalid end term date. Term cannot start before {1}", 
								terms[ i ].Description, MinDate.ToShortDateString() ), "", new SYMETRO.Entities.CalendarValidationErrorData( terms[ i ], terms[ i ].EndDateAttribute ) ) );
					
						// A term may not end at or after MaxDate, while a start may equal MaxDate.
						if( terms[ i ].EndDate >= MaxDate )
							errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - invalid end term date. Term cannot end on or after {1}", 
								terms[ i ].Description, MaxDate.ToShortDateString() ), "", new SYMETRO.Entities.CalendarValidationErrorData( terms[ i ], terms[ i ].EndDateAttribute ) ) );
					}

					// Range and overlap checks need both dates set.
					if( SYMETRO.Entities.Cache.DBMinDate != terms[ i ].StartDate && SYMETRO.Entities.Cache.DBMaxDate != terms[ i ].EndDate )
					{
						if( terms[ i ].StartDate > terms[ i ].EndDate )	
							errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0}: invalid date range", terms[ i ].Description ), "", new SYMETRO.Entities.CalendarValidationErrorData( terms[ i ], terms[ i ].StartDateAttribute ) ) ); 
							
						// validate overlaps with other terms
						SYMETRO.Entities.EventInstances overlapEvents = getOverlappedEvents( "Term", terms[ i ].StartDate, terms[ i ].EndDate );
						// A count other than 1 means the term overlaps another term.
						if( 1 != overlapEvents.Count )
						{
							// create error string
							StringBuilder error = new StringBuilder();
							error.AppendFormat( "{0} overlaps with ", terms[ i ].Description );

							// remove terms from the collection
							if( overlapEvents.Contains( terms[ i ] ) )
								overlapEvents.Remove( terms[ i ] );

							// report the date conflict
							for( int index = 0; index < overlapEvents.Count; ++index )
								if( overlapEvents.Count - 1 != index )
									error.AppendFormat( "{0}, ", overlapEvents[ index ].Description );
								else
									error.Append( overlapEvents[ index ].Description );

							errors.Add( new SYMETRO.Entities.ValidationError( error.ToString(), "", new SYMETRO.Entities.CalendarValidationErrorData( terms[ i ], terms[ i ].StartDateAttribute ) ) );
						}
					}
				}

				return errors;
			}
		}

		/// <summary>
		/// Validates holidays
		/// </summary>
		private SYMETRO.Entities.ValidationErrors validateHolidays( SYMETRO.Entities.EventInstances terms, SYMETRO.Entities.EventInstances holidays )
		{
			SYMETRO.Entities.ValidationErrors errors = new SYMETRO.Entities.ValidationErrors();
			// Each term must be followed by exactly one holiday, so the counts must be equal.
			if( 0 == holidays.Count )
				errors.Add( new SYMETRO.Entities.ValidationError( "No holidays defined", "", null ) );
			else
			{
				// both homogenous collection should have the same number of records at any point during the component life
				if( terms.Count != holidays.Count )
					errors.Add( new SYMETRO.Entities.ValidationError( "The number of holidays must match the number of terms", "", null ) );
			}
			// dont't continue if the input is bogus
			if( 0 != errors.Count )
				return errors;

			foreach( SYMETRO.Entities.EventInstance holiday in holidays )
			{
				if( "" == holiday.Description )
					errors.Add( new SYMETRO.Entities.ValidationError( "Holiday name cannot be empty", "", new SYMETRO.Entities.CalendarValidationErrorData( holiday, holiday.DescriptionAttribute ) ) );
				else
				{
					// Holiday names must be unique, ignoring case.
					if( false == uniqueName( "Holiday", holiday.Description ) )
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - holiday name must be unique", holiday.Description ), "", new SYMETRO.Entities.CalendarValidationErrorData( holiday, holiday.DescriptionAttribute ) ) );
					else
					{
						if( holiday.Description.Length > holiday.DescriptionAttribute.MaxLength )
							errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - holiday name cannot be more than {1} characters long", 
								holiday.Description, holiday.DescriptionAttribute.MaxLength ), "", new SYMETRO.Entities.CalendarValidationErrorData( holiday, holiday.DescriptionAttribute ) ) );
					}
				}
				if( holiday.Notes.Length > holiday.NotesAttribute.MaxLength )
					errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - holiday description cannot be more than {1} characters long", 
						holiday.Notes, holiday.NotesAttribute.MaxLength ), "", new SYMETRO.Entities.CalendarValidationErrorData( holiday, holiday.NotesAttribute ) ) );


				if( SYMETRO.Entities.Cache.DBMinDate == holiday.StartDate )
				{
					errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - start date must be specified", holiday.Description ), "", new SYMETRO.Entities.CalendarValidationErrorData( holiday, holiday.StartDateAttribute ) ) );
				}
				else
				{
					if( holiday.StartDate < MinDate )
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - invalid holiday start date. Holiday cannot start before {1}", 
							holiday.Description, MinDate.ToShortDateString() ), "", new SYMETRO.Entities.CalendarValidationErrorData( holiday, holiday.StartDateAttribute ) ) );
					if( holiday.StartDate > MaxDate )
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - invalid holiday start date. Holiday cannot start after {1}", 
							holiday.Description, MaxDate.ToShortDateString() ), "", new SYMETRO.Entities.CalendarValidationErrorData( holiday, holiday.StartDateAttribute ) ) );
				}

				if( SYMETRO.Entities.Cache.DBMaxDate == holiday.EndDate )
				{
					errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - end date must be specified", holiday.Description ), "", new SYMETRO.Entities.CalendarValidationErrorData( holiday, holiday.EndDateAttribute ) ) );
				}
				else
				{
					if( holiday.EndDate < MinDate )
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - invalid holiday end date. Holiday cannot start before {1}",
							holiday.Description, MinDate.ToShortDateString() ), "", new SYMETRO.Entities.CalendarValidationErrorData( holiday, holiday.EndDateAttribute ) ) );
				}

				if( SYMETRO.Entities.Cache.DBMinDate != holiday.StartDate && SYMETRO.Entities.Cache.DBMaxDate != holiday.EndDate )
				{
					// Start after end is reported. Equal start and end is allowed.
					if( holiday.StartDate > holiday.EndDate )	
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0}: holiday lasts less than one day", holiday.Description ), "", new SYMETRO.Entities.CalendarValidationErrorData( holiday, holiday.StartDateAttribute ) ) ); 
							
					// validate overlaps with other terms
					SYMETRO.Entities.EventInstances overlapEvents = getOverlappedEvents( "Holiday", holiday.StartDate, holiday.EndDate );
					// validate overlapped events
					if( 1 != overlapEvents.Count )
					{
						// create error string
						StringBuilder error = new StringBuilder();
						error.AppendFormat( "{0} overlaps with ", holiday.Description );

						// remove terms from the collection
						if( overlapEvents.Contains( holiday ) )
							overlapEvents.Remove( holiday );

						// report the date conflict
						for( int i = 0; i < overlapEvents.Count; ++i )
							if( overlapEvents.Count - 1 != i )
								error.AppendFormat( "{0}, ", overlapEvents[ i ].Description );
							else
								error.Append( overlapEvents[ i ].Description );

						errors.Add( new SYMETRO.Entities.ValidationError( error.ToString(), "", new SYMETRO.Entities.CalendarValidationErrorData( holiday, holiday.StartDateAttribute ) ) );
					}
				}
			}

			// only if valid
			if( 0 != errors.Count )
				return errors;

			// check if all terms have holidays
			for( int index = 0; index < terms.Count; ++index )
			{
				// nested log - find holiday
				SYMETRO.Entities.EventInstance holidayFound = null;
				// A term's holiday must start exactly one minute after the term ends. For example,
				// a term ending 20 Dec 23:59 needs a holiday starting 21 Dec 00:00.
				foreach( SYMETRO.Entities.EventInstance holiday in holidays )
					if( holiday.StartDate == terms[ index ].EndDate.AddMinutes( 1 ) )
					{
						holidayFound = holiday;
						break;
					}
				
				// report error if no holiday found  
				if( null == holidayFound )
					errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} does not have appropriate holiday defined", terms[ index ].Description ), "", new SYMETRO.Entities.CalendarValidationErrorData( terms[ index ], terms[ index ].EndDateAttribute ) ) );
				else
				{
					// Every holiday except the last must end exactly one minute before the next
					// term starts, so terms and holidays tile the year with no gaps.
					if( index != terms.Count - 1 )
					{
						// veryfy holiday and the start of the next term
						if( holidayFound.EndDate.AddMinutes( 1 ) != terms[ index + 1 ].StartDate )
							errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - invalid end date", holidayFound.Description ), "", new SYMETRO.Entities.CalendarValidationErrorData( holidayFound, holidayFound.EndDateAttribute ) ) );
					}
				}
			}
			
			return errors;
		}

		/// <summary>
		/// Validates public holidays
		/// </summary>
		private SYMETRO.Entities.ValidationErrors validatePublicHolidays( SYMETRO.Entities.EventInstances terms, SYMETRO.Entities.EventInstances holidays )
		{
			SYMETRO.Entities.ValidationErrors errors = new SYMETRO.Entities.ValidationErrors();
			SYMETRO.Entities.EventInstances publicHolidays = EventInstances.GetEventsByTypeCode( "PublicHol" );
			foreach( SYMETRO.Entities.EventInstance publicHoliday in publicHolidays )
			{
				if( "" == publicHoliday.Description )
					errors.Add( new SYMETRO.Entities.ValidationError( "Empty public holiday name", "", new SYMETRO.Entities.CalendarValidationErrorData( publicHoliday, publicHoliday.DescriptionAttribute ) ) );
				else
				{
					if( publicHoliday.Description.Length > publicHoliday.DescriptionAttribute.MaxLength )
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - holiday name cannot be more than {1} characters long",
							publicHoliday.Description, publicHoliday.DescriptionAttribute.MaxLength ), "", new SYMETRO.Entities.CalendarValidationErrorData( publicHoliday, publicHoliday.DescriptionAttribute ) ) );
				}
				if( publicHoliday.Notes.Length > publicHoliday.NotesAttribute.MaxLength )
					errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "{0} - holiday description cannot be more than {1} characters long",
						publicHoliday.Notes, publicHoliday.NotesAttribute.MaxLength ), "", new SYMETRO.Entities.CalendarValidationErrorData( publicHoliday, publicHoliday.NotesAttribute ) ) );


				if( SYMETRO.Entities.Cache.DBMinDate == publicHoliday.StartDate )
				{
					errors.Add( new SYMETRO.Entities.ValidationError( "Public holiday date must be specified", "", new SYMETRO.Entities.CalendarValidationErrorData( publicHoliday, publicHoliday.StartDateAttribute ) ) );
				}
				else
				{
					if( publicHoliday.StartDate < MinDate )
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "Invalid date. Holiday cannot start before {0}", MinDate.ToShortDateString() ), "", new SYMETRO.Entities.CalendarValidationErrorData( publicHoliday, publicHoliday.StartDateAttribute ) ) );
					if( publicHoliday.StartDate > MaxDate )
						errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "Invalid date. Holiday cannot start after {0}", MaxDate.ToShortDateString() ), "", new SYMETRO.Entities.CalendarValidationErrorData( publicHoliday, publicHoliday.StartDateAttribute ) ) );

					// Two public holidays starting at the same moment are duplicates.
					if( false == uniqueDate( "PublicHol", publicHoliday.StartDate ) )
						errors.Add( new SYMETRO.Entities.ValidationError( "Duplicate holiday date", "", new SYMETRO.Entities.CalendarValidationErrorData( publicHoliday, publicHoliday.StartDateAttribute ) ) );
				}
			}

			// only if valid
			if( 0 != errors.Count )
				return errors;

			// get first day of the first term
			DateTime first = terms[ 0 ].StartDate;
			// get the last day of the last holyday
			DateTime last = holidays[ holidays.Count - 1 ].EndDate;
			// retrieve staff training days
			SYMETRO.Entities.EventInstances trainingDays = EventInstances.GetEventsByTypeCode( "Inset" );
			// The allowed window runs from the first term start to the last holiday end, widened
			// to take in any training days.
			foreach( SYMETRO.Entities.EventInstance trainingDay in trainingDays )
			{
				// adjust first if training days happen..
				if( trainingDay.StartDate < first )
					first = trainingDay.StartDate;
				// ..or last
				if( trainingDay.EndDate > last )
					last = trainingDay.EndDate;
			}
			// validate if all public holidays are withing the acceptable time frame
			foreach( SYMETRO.Entities.EventInstance publicHoliday in publicHolidays )
				// check if the public holiday is within the date range
				if( publicHoliday.StartDate < first || publicHoliday.EndDate > last )
					errors.Add( new SYMETRO.Entities.ValidationError( string.Format( "Public holiday {0} does not belong to the academic year", publicHoliday.Description ), "", new SYMETRO.Entities.CalendarValidationErrorData( publicHoliday, publicHoliday.StartDateAttribute ) ) );

			return errors;
		}
	

		/// <summary>
		/// Validates entities
		/// </summary>
		private SYMETRO.Entities.ValidationErrors validateEntities()
		{
			// Each instance's own rules, with errors tagged with that instance for display.
			SYMETRO.Entities.ValidationErrors errors = new SYMETRO.Entities.ValidationErrors();
			// validate event instances
			foreach( SYMETRO.Entities.EventInstance instance in EventInstances )
			{
				SYMETRO.Entities.ValidationErrors instanceErrors = instance.Validate();
				foreach( SYMETRO.Entities.ValidationError error in instanceErrors )
					error.Data = new SYMETRO.Entities.CalendarValidationErrorData( instance, null );

				errors.Add( instanceErrors );
			}

			// validate events
			foreach( SYMETRO.Entities.Event evt in AcademicEvents )
			{
				// Event-level rules are checked after the instances.
				SYMETRO.Entities.ValidationErrors eventErrors = evt.Validate();
				errors.Add( eventErrors );
			}

			return errors;
		}

		/// <summary>
		/// Releases database lock on the server
		/// </summary>
		[DatabaseCommand( "exec sp_releaseapplock @Resource = 'AcademicYear', @LockOwner = 'Session'" )]
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		private void releaseDatabaseLock()
		{
			// Releases the session-owned application lock on the AcademicYear resource. Failures
			// are ignored because this runs during disposal.
			try
			{
				// create database command
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				// set command type
				cmd.CommandType =  CommandType.Text;

				// execute the query
				SYMETRO.Entities.Cache.CurrentDatabase.ExecuteNoResult( cmd );
			}
			catch( System.Exception )
			{
			}
		}

		/// <summary>
		/// Calculates minimum date
		/// </summary>
		private DateTime calculateMinDate()
		{
			// The lower bound for this year's dates, derived from the previous year's events.
			DateTime minDate = SYMETRO.Entities.Cache.DBMinDate;
			SYMETRO.Entities.EventInstance boundingEvent = null;
			// adjust min end date for the previous academic year to whereever ends last this year - the end date of the last term time closure or staff training day
			// first try term time closures
			boundingEvent = LastYearEvents.GetLatest( "Term" );
			// The earliest allowed date is one minute past the previous year's last term, plus one
			// day. For example, a term ending 20 Jul 23:59 gives 22 Jul 00:00.
			if( null != boundingEvent && boundingEvent.EndDate > minDate )
			{
				// set min date
				minDate = boundingEvent.EndDate.AddMinutes( 1 );
				// allow at least one day training
				minDate = minDate.AddDays( 1 );
			}

			// second try staff training days 
			boundingEvent = LastYearEvents.GetLatest( "Inset" );
			// A later training day in the previous year pushes the bound to one minute after it.
			if( null != boundingEvent && boundingEvent.EndDate > minDate )
				minDate = boundingEvent.EndDate.AddMinutes( 1 );

			return minDate;
		}

		/// <summary>
		/// Calculates maximum date
		/// </summary>
		private DateTime calculateMaxDate()
		{
			// The upper bound, derived from the following year's events.
			DateTime maxDate = SYMETRO.Entities.Cache.DBMaxDate;
			SYMETRO.Entities.EventInstance boundingEvent = null;

			// adjust max end date for the next academic year to whereever starts earlier this year - the start date of the first term time closure or staff training day
			// first try term time closures
			boundingEvent = NextYearEvents.GetEarliest( "Term" );
			// One minute before the following year's first term start.
			if( null != boundingEvent && boundingEvent.StartDate < maxDate )
				maxDate = boundingEvent.StartDate.AddMinutes( -1 );

			// second try staff training days 
			boundingEvent = NextYearEvents.GetEarliest( "Inset" );
			// An earlier training day in the following year lowers the bound to one minute before
			// it.
			if( null != boundingEvent && boundingEvent.StartDate < maxDate )
				maxDate = boundingEvent.StartDate.AddMinutes( -1 );

			return maxDate;
		}
	}//end of public sealed class MaintainAcademicYear
}//end of namespace SYMETRO.Processes
