using System;
using System.Collections;
using System.Text;

//SYMETRO Types
using SYMETRO.Entities;


namespace SYMETRO.Processes
{

    /// <summary>
    /// Core SYMETRO.Entities calendar builder class.
    /// </summary>
    /// <revisionHistory>
    /// <revision date="07/08/2006">Calendar range specification.</revision>
    /// </revisionHistory>
    public sealed class CalendarBuilder : ProcessBase, IIDEntity
    {

        #region IIDEntity

        int IIDEntity.ID { get { return 0; } set { } }
        string IIDEntity.Description { get { return ""; } }

        #endregion

        #region constants

        private const int TABLE_EVENT_TYPE = 0;
        
        private const int TABLE_ACADEMIC_YEAR = 1;

        private const int TABLE_WEEK_PATTERN = 2;

        private const int TABLE_EVENT_INSTANCE = 3;

        private const int TABLE_EVENT = 4;

        private const int TABLE_EVENT_INSTANCE_GROUPS = 5;

        #endregion constants

        #region private variables

        /// <summary>
        /// The date being displayed (typically 'today's date')
        /// </summary>
        private DateTime effectiveDate;

        /// <summary>
        /// Start day of week variable
        /// </summary>
        int startDow = 0;

        /// <summary>
        /// Whether the current User can alter the details of the underlying calendar information or not
        /// </summary>
        bool readOnly = false;

        /// <summary>
        /// Collection of all Events for this school year
        /// </summary>
        EventCollection eventsCollection = new EventCollection();

        /// <summary>
        /// Collection of all Academic SYMETRO.Entities.Year Event Instances for this school.
        /// </summary>
        EventInstances academicYears = new EventInstances();

        /// <summary>
        /// EventInstances data stored by academic year.
        /// </summary>
		Hashtable yearsEvents = new Hashtable();

        /// <summary>
        /// The current school year
        /// </summary>
        EventInstance activeYear = null;

        /// <summary>
        /// The calendar days collection
        /// </summary>
        CalendarDayCollection days = new CalendarDayCollection();

        #endregion private variables

        #region construction

        /// <summary>
        /// Default (empty) Constructor for the CalendarBuilder Class
        /// </summary>
        public CalendarBuilder()
        {
            // Calendar must be viewable otherwise fail
            if ( !( Entities.Cache.ProcessAvailable( "ViewCalendar" ) || Entities.Cache.ProcessAvailable( "EditCalendar" ) ) )
				throw new ProcessUnavailableException( "You do not have enough rights to view school diary" );

            // Whether Calendar is Read Only or updateable
            ProcessPermission process = Entities.Cache.ProcessPermissions["EditCalendar"];
            // Read-only unless an EditCalendar permission exists, is not itself read-only, and the
            // EditCalendar process is available; missing any one of the three keeps the calendar
            // read-only.
            readOnly = !(process != null && !process.ReadOnly) || !Entities.Cache.ProcessAvailable("EditCalendar");

            GroupCache.Populate();

        }

        #endregion construction

        #region Public properties

        /// <summary>
        /// Gets whether the user is allowed to update this calendar info or not.
        /// </summary>
        public bool ReadOnly
        {
            get { return readOnly; }
        }

        /// <summary>
        /// Gets the date that the calendar is effective to
        /// </summary>
        public DateTime EffectiveDate
        {
            get { return this.effectiveDate; }
        }

        /// <summary>
        /// Gets the calendar's Event Collection
        /// </summary>
        /// <value>An EventCollection object.</value>
        public EventCollection EventsCollection
        {
            get { return this.eventsCollection; }
        }

        /// <summary>
        /// Gets the calendar's academic year collection
        /// </summary>
        /// <value>An EventInstances object, which is the collection of
        /// all these calendar's academic years.</value>
        public EventInstances AcademicYears
        {
            get { return this.academicYears; }
        }

        /// <summary>
        /// Gets the selected academic year.
        /// </summary>
        public EventInstance ActiveYear
        {
            get { return activeYear; }
            set { setActiveYear( value ); }
        }

        /// <summary>
        /// Set active Academic year.
        /// </summary>
        /// <param name="value">Academic SYMETRO.Entities.Year Event Instance.</param>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.cal_pix_load_active_year_calendar_events")]
        private void setActiveYear( EventInstance value )
        {
            // A null year throws ArgumentNullException before any state changes.
            bool haveData = null != value;

            if ( !haveData )
                throw new ArgumentNullException();

            // Only years registered by Load are keys here, so any other instance throws
            // ArgumentOutOfRangeException and the active year stays as it was.
            haveData = yearsEvents.ContainsKey( value );

            if ( !haveData )
                throw new ArgumentOutOfRangeException();

            activeYear = value;

            EventInstances eventInstances = yearsEvents[ActiveYear] as EventInstances;

            // A null entry marks a year that Load listed but has not fetched yet; its events are
            // fetched once and then reused from the table.
            if ( null == eventInstances )
            {
                System.Data.IDbCommand command = createDatabaseCommandFromAttribute();

                command.CommandType = System.Data.CommandType.StoredProcedure;

                DatabaseCommandCreator.addCommandParameter( command, "@event_start", ActiveYear.StartDate );
                DatabaseCommandCreator.addCommandParameter( command, "@event_end", ActiveYear.EndDate );
                DatabaseCommandCreator.addCommandParameter( command, "@user_id", Entities.Cache.CurrentUser.UserID );

                System.Data.DataSet dataset = Entities.Cache.CurrentDatabase.RetrieveDataSet( command );

                // The procedure must return instances in table 0 and their group links in table 1.
                eventInstances = new EventInstances( dataset.Tables[0], dataset.Tables[1] );
                yearsEvents[ActiveYear] = eventInstances;
            }

            // Days is rebuilt on every switch, including when the year's events were already
            // cached.
            this.Days.Load( CurrentEvents );
        }
                
        /// <summary>
        /// Gets the calendar's active year events
        /// </summary>
        public EventInstances CurrentEvents
        {
            get
            {
                if ( null == ActiveYear )
                    return new EventInstances();
                else
                    return yearsEvents[(ActiveYear)] as EventInstances;
            }
        }

        /// <summary>
        /// Gets the collection of days for this calendar
        /// </summary>
        public CalendarDayCollection Days
        {
            get { return this.days; }
        }

        #endregion Public properties


        /// <summary>
        /// Loads a calendar for a given date
        /// </summary>
        /// <param name="effectiveDate">end date of a required calendar</param>
        /// <returns>calendar starting from current year containing effectiveDate or if effectiveDate > last calendar end date, the last year calendar.</returns>
        [DatabaseCommandCreator.DatabaseCommandAttribute("exec symetro.cal_pix_calendar_load @effective_date, @user_id")]
        public void Load(DateTime effectiveDate)
        {
            this.effectiveDate = effectiveDate;

            System.Data.IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = System.Data.CommandType.Text;
            DatabaseCommandCreator.addCommandParameter(command, "@effective_date", effectiveDate );
            DatabaseCommandCreator.addCommandParameter( command, "@user_id", Entities.Cache.CurrentUser.UserID );

            System.Data.DataSet dataSet = Entities.Cache.CurrentDatabase.RetrieveDataSet(command);

            // Exactly six tables are required, one for each TABLE_ index 0 to 5; any other count
            // throws before any state is cleared.
            bool correctStructure = ( TABLE_EVENT_INSTANCE_GROUPS + 1 ) == dataSet.Tables.Count;

            if ( !correctStructure )
                throw new Exception( "Invalid dataset structure" );

            // Cleared before refilling so no year or cached events from an earlier Load survive.
            yearsEvents.Clear();
            this.activeYear = null;

            // Event types are filled from table 0 until the cache process has initialised the cache.
            if ( !CalendarCache.Initialised )
                CalendarCache.PopulateEventTypes( dataSet.Tables[TABLE_EVENT_TYPE] );

            EventsCollection.Load( dataSet.Tables[TABLE_EVENT] );

            EventInstances eventInstances = new EventInstances( dataSet.Tables[TABLE_EVENT_INSTANCE], dataSet.Tables[TABLE_EVENT_INSTANCE_GROUPS] );
            AcademicYears.Load( dataSet.Tables[TABLE_ACADEMIC_YEAR] );
            // Defaults to Monday; overridden only when the week pattern has exactly one row, whose
            // start_dow column must hold a byte for the cast to succeed.
            this.startDow = Convert.ToInt32( System.DayOfWeek.Monday );


            if ( 1 == dataSet.Tables[TABLE_WEEK_PATTERN].Rows.Count )
                this.startDow = (byte)dataSet.Tables[TABLE_WEEK_PATTERN].Rows[0]["start_dow"];

            // Only the year containing effectiveDate receives the loaded instances; every other
            // year gets a null placeholder that setActiveYear fills on demand. If several years
            // contain the date, the last one in the collection wins.
            foreach ( EventInstance acadYear in AcademicYears )
            {
                bool isRequiredYear = acadYear.StartDate <= effectiveDate && acadYear.EndDate >= effectiveDate;

                if ( isRequiredYear )
                {
                    this.activeYear = acadYear;
                    yearsEvents[ActiveYear] = eventInstances;
                }
                else
                {
                    yearsEvents[acadYear] = null;
                }
            }

            bool activeYearFound = null != ActiveYear;

            if ( activeYearFound )
            {
                this.Days.Load( CurrentEvents );
            }
            else
            {
                bool haveYears = 0 != AcademicYears.Count;
                
                if ( haveYears )
                {
                    // Going through the ActiveYear setter fetches the last year's events and loads
                    // Days, so a date after the final year still shows the latest year.
                    ActiveYear = AcademicYears[AcademicYears.Count - 1];
                }
                else
                {
                    // With no academic years at all, there is no year to fall back on, so loading
                    // fails.
                    throw new AcademicYearNotDefinedException( "No academic years defined" );
                }
            }
        }
        
        /// <summary>
        /// Whether or not the current academic year can be deleted.
        /// </summary>
        /// <remarks>Throws error when process does not exist and for ALL other server errors.</remarks>
        [DatabaseCommandCreator.DatabaseCommandAttribute( "symetro.cal_pix_calendar_can_delete_acadyear" )]
        public ValidationError CanDeleteAcademicYear()
        {
            System.Data.IDbCommand command = createDatabaseCommandFromAttribute();

            command.CommandType = System.Data.CommandType.StoredProcedure;

            System.Data.DataTable results = Entities.Cache.CurrentDatabase.RetrieveDataTable( command );

            // The procedure must return at least one row; a true can_delete yields null, meaning
            // no error.
            if ( (bool)results.Rows[0]["can_delete"] )
                return null;
            else
                return new ValidationError( (string)results.Rows[0]["reason"], "", null );
        }

        /// <summary>
        /// Store the Collection of Event Changes (Create, Update, and Delete)
        /// </summary>
        /// <param name="events">The Event collection to save</param>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.cal_pix_Calendar_create_events", ID = "CREATE")]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.cal_pix_calendar_load_events", ID = "LOAD")]
        public void UpdateEvents( EventCollection events )
        {
            this.checkReadOnly();
            // Holds the exception from execute or commit so that it, not a later one raised while
            // the transaction is disposed, reaches the caller.
            Exception monitoredException = null;

            try
            {
                // Need to wrap the database update in a transaction if I want to catch errors that occur during 
                // the update or during a commit.
                using ( DatabaseTransaction databaseTransaction = new DatabaseTransaction() )
                {
                    System.Data.IDbCommand command = createDatabaseCommandFromAttribute("CREATE");
                    command.CommandType = System.Data.CommandType.StoredProcedure;

                    DatabaseCommandCreator.addCommandParameter( command, "@xml_events", xmlEvents( events ) );

                    try
                    {
						Entities.Cache.CurrentDatabase.ExecuteNoResult( command );

                        // Events are reloaded only after commit, so EventsCollection reflects
                        // stored data; a failed save leaves the old collection in place.
                        databaseTransaction.Commit();

                        // Load all the Events associated with this school year
                        command = createDatabaseCommandFromAttribute( "LOAD" );
                        command.CommandType = System.Data.CommandType.StoredProcedure;

                        System.Data.DataTable results = Entities.Cache.CurrentDatabase.RetrieveDataTable( command );
                        EventsCollection.Load( results );
                    }
                    catch ( Exception exception )
                    {
                        monitoredException = exception;
                        throw;
                    }
                }
            }
            catch ( Exception exception )
            {
                // Rethrowing by object resets the stack trace of the exception that is thrown.
                throw ( monitoredException != null ? monitoredException : exception );
            }
        }

        /// <summary>
        /// Checks whether the date falls within a holiday, half-term or
        /// public holiday event instance of the active year
        /// </summary>
        /// <param name="date">The date to check</param>
        private bool isHoliday( DateTime date )
        {
            // The three holiday kinds are merged into one list; with no active year, CurrentEvents
            // is empty and no date counts as a holiday.
            EventInstances holidayInstances = CurrentEvents.GetEventsByTypeCode( "Holiday" );
            holidayInstances.Add(CurrentEvents.GetEventsByTypeCode("Half-Term"));
            holidayInstances.Add(CurrentEvents.GetEventsByTypeCode("PublicHol"));
            
            foreach (EventInstance holidayInstance in holidayInstances)
            {
                // Both bounds are inclusive, so the first and last holiday days are both skipped.
                bool isHolidayInstance = holidayInstance.StartDate <= date && holidayInstance.EndDate >= date;

                if (isHolidayInstance)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Generates a new event (for a recurring event patten)
        /// using the recurrence pattern of the recurrence info
        /// for each event instance consider the holiday skip type of the recurrence info
        /// </summary>
        /// <param name="eventInstance">The event instance to repeat</param>
        /// <param name="recurrenceInfo">The recurrence pattern, or null for a single event</param>
        private EventInstances generateEventInstances(EventInstance eventInstance, RecurrenceInfo recurrenceInfo)
        {
            EventInstances events = new EventInstances();

            // Without a pattern, the instance itself is returned, not a copy.
            if (null == recurrenceInfo)
                events.Add(eventInstance);
            else
            {
                DateTime currDate = recurrenceInfo.StartDate;

                // Moves the start onto the first date the pattern allows, so the first occurrence
                // always matches the pattern.
                if (!recurrenceInfo.IsValidDate(currDate))
                    currDate = recurrenceInfo.GetFirstEventDate(currDate);

                if (recurrenceInfo.SkipHoliday)
                {
                    // Keeps advancing while the candidate falls in a holiday; the loop ends only
                    // when the pattern reaches a non-holiday date.
                    while (isHoliday(currDate))
                    {
                        currDate = recurrenceInfo.GetNextEventDate(currDate);
                    }
                }

                // A non-zero occurrence count limits the series by number; zero limits it by the
                // pattern's EndDate instead.
                if (0 != recurrenceInfo.OccurrencesCount)
                {
                    for (int i = 0; i < recurrenceInfo.OccurrencesCount; ++i)
                    {
                        // Occurrences never go past the end of the active year, so a count can
                        // yield fewer instances than requested; an active year must be set.
                        if (currDate > ActiveYear.EndDate)
                            break;

                        EventInstance currentEvent = new EventInstance(eventInstance);
                        // Times are added to the date, e.g. StartTime 09:00 and EndTime 10:30 give
                        // an instance from 09:00 to 10:30 on that day.
                        currentEvent.StartDate = currDate.Add(recurrenceInfo.StartTime);
                        currentEvent.EndDate = currDate.Add(recurrenceInfo.EndTime);
                        events.Add(currentEvent);

                        // Skipped holidays do not count towards the occurrence count; only added
                        // instances do.
                        currDate = recurrenceInfo.GetNextEventDate(currDate);

                        if (recurrenceInfo.SkipHoliday)
                        {
                            while (isHoliday(currDate))
                            {
                                currDate = recurrenceInfo.GetNextEventDate(currDate);
                            }
                        }
                    }
                }
                else
                {
                    // The EndDate bound is inclusive, and an EndDate before the first date yields
                    // no instances.
                    while (currDate <= recurrenceInfo.EndDate)
                    {
                        if (currDate > ActiveYear.EndDate)
                            break;

                        EventInstance currentEvent = new EventInstance(eventInstance);
                        currentEvent.StartDate = currDate.Add(recurrenceInfo.StartTime);
                        currentEvent.EndDate = currDate.Add(recurrenceInfo.EndTime);
                        events.Add(currentEvent);

                        currDate = recurrenceInfo.GetNextEventDate(currDate);

                        if (recurrenceInfo.SkipHoliday)
                        {
                            while (isHoliday(currDate))
                            {
                                currDate = recurrenceInfo.GetNextEventDate(currDate);
                            }
                        }
                    }
                }
            }

            return events;
        }

        /// <summary>
        /// Insert all events as an INSERT STORED PROC within a Transaction
        /// </summary>
        /// <param name="eventInstance">EventInstance to be created</param>
        /// <param name="recurrenceInfo">RecurenceInfo used to create the <para>events</para></param>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.cal_pix_Calendar_create_event_instances")]
        public void CreateEventInstance(EventInstance eventInstance, RecurrenceInfo recurrenceInfo)
		{
			CreateEventInstance( eventInstance, recurrenceInfo, null );
		}
		
        /// <summary>
        /// Insert all events as an INSERT STORED PROC within a Transaction
        /// </summary>
        /// <param name="eventInstance">EventInstance to be created</param>
        /// <param name="recurrenceInfo">RecurenceInfo used to create the <para>events</para></param>
        /// <param name="reminderInfo">Information about a reminder for the <para>events</para></param>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.cal_pix_Calendar_create_event_instances")]
        public void CreateEventInstance(EventInstance eventInstance, RecurrenceInfo recurrenceInfo, ReminderInfo reminderInfo)
        {
		    this.checkReadOnly();
            EventInstances events = generateEventInstances(eventInstance, recurrenceInfo);

            // Validation runs on the expanded series before reminders are set, and any error stops
            // the save with nothing written.
            ValidationErrors validationErrors = this.validate(events);

            if (0 != validationErrors.Count)
                throw new ValidationException(validationErrors);

            // Reminder dates are derived from each generated start, so every occurrence gets its
            // own reminder.
            events = updateEventReminderDetails( events, reminderInfo );

            Exception monitoredException = null;

            try
            {
                // Need to wrap the database update in a transaction if I want to catch errors that occur during 
                // the update or during a commit.
                using (DatabaseTransaction databaseTransaction = new DatabaseTransaction())
                {
                    System.Data.IDbCommand command = createDatabaseCommandFromAttribute();
                    // 3600 seconds, one hour, leaves room for long recurring series.
                    command.CommandTimeout = 3600;
                    command.CommandType = System.Data.CommandType.StoredProcedure;

                    DatabaseCommandCreator.addCommandParameter( command, "@xml_event_instances", xmlEventInstances( events ) );
                    DatabaseCommandCreator.addCommandParameter( command, "@xml_event_instance_groups", xmlEventInstancesGroups( events ) );
					DatabaseCommandCreator.addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);
                    
                    try
                    {
						Entities.Cache.CurrentDatabase.ExecuteNoResult( command, true );
                        databaseTransaction.Commit();
                    }
                    catch (Exception exception)
                    {
                        monitoredException = exception;
                        throw;
                    }
                }
            }
            catch (Exception exception)
            {
                throw (monitoredException != null ? monitoredException : exception);
            }
        }

        /// <summary>
        /// Update an Event Instance using a STORED PROC within a Transaction
        /// </summary>
        /// <param name="eventInstance">The Event Instance to be updated</param>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.cal_pix_Calendar_update_event_instance")]
        public void EditEventInstance(EventInstance eventInstance)
        {
		    this.checkReadOnly();
            ValidationErrors validationErrors = Validate(eventInstance, null);

            if (0 != validationErrors.Count)
                throw new ValidationException( validationErrors );

            Exception monitoredException = null;

            try
            {
                // Need to wrap the database update in a transaction if I want to catch errors that occur during 
                // the update or during a commit.
                using ( DatabaseTransaction databaseTransaction = new DatabaseTransaction() )
                {
                    System.Data.IDbCommand command = createDatabaseCommandFromAttribute();
                    // 600 seconds, ten minutes.
                    command.CommandTimeout = 600;
                    command.CommandType = System.Data.CommandType.StoredProcedure;

                    DatabaseCommandCreator.addCommandParameter( command, "@event_instance_id", eventInstance.IDAttribute );
                    DatabaseCommandCreator.addCommandParameter( command, "@event_id", eventInstance.EventIdAttribute );
                    DatabaseCommandCreator.addCommandParameter( command, "@narrative", eventInstance.NotesAttribute );
                    DatabaseCommandCreator.addCommandParameter( command, "@event_start", eventInstance.StartDateAttribute );
                    DatabaseCommandCreator.addCommandParameter( command, "@event_end", eventInstance.EndDateAttribute );
                    DatabaseCommandCreator.addCommandParameter( command, "@confidential", eventInstance.ConfidentialAttribute );
                    DatabaseCommandCreator.addCommandParameter( command, "@user_id", eventInstance.UserIdAttribute );
                    DatabaseCommandCreator.addCommandParameter( command, "@reminder_date", eventInstance.ReminderDateAttribute );
					DatabaseCommandCreator.addCommandParameter(command, "@current_user_id", Entities.Cache.CurrentUser.UserID);
                    DatabaseCommandCreator.addCommandParameter( command, "@xml_event_instance_groups", xmlEventInstanceGroups( eventInstance ) );
                    try
                    {
						Entities.Cache.CurrentDatabase.ExecuteNoResult( command, true );
                        databaseTransaction.Commit();
                    }
                    catch (Exception exception)
                    {
                        monitoredException = exception;
                        throw;
                    }
                }
            }
            catch (Exception exception)
            {
                throw (monitoredException != null ? monitoredException : exception);
            }
        }

        /// <summary>
        /// Deletes the specified Event instance using a 
        /// STORED PROC within a Transaction
        /// </summary>
        /// <param name="eventInstance">EventInstance to be deleted</param>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.cal_pix_Calendar_delete_event_instance")]
        public void DeleteEventInstance(EventInstance eventInstance)
        {
		    this.checkReadOnly();
            Exception monitoredException = null;

            try
            {
                // Need to wrap the database update in a transaction if I want to catch errors that occur during 
                // the update or during a commit.
                using (DatabaseTransaction databaseTransaction = new DatabaseTransaction())
                {
                    System.Data.IDbCommand command = createDatabaseCommandFromAttribute();
                    // 600 seconds, ten minutes.
                    command.CommandTimeout = 600;
                    command.CommandType = System.Data.CommandType.StoredProcedure;

                    DatabaseCommandCreator.addCommandParameter(command, "@event_instance_id", eventInstance.IDAttribute);

                    try
                    {
						Entities.Cache.CurrentDatabase.ExecuteNoResult( command, true );
                        databaseTransaction.Commit();
                    }
                    catch (Exception exception)
                    {
                        monitoredException = exception;
                        throw;
                    }
                }
            }
            catch (Exception exception)
            {
                throw (monitoredException != null ? monitoredException : exception);
            }
        }

        /// <summary>
        /// Return a Well Formatted XML File For Events Stored PROC
        /// </summary>
        /// <param name="events">Events to be formatted</param>
        /// <returns>XML String of Well Formatted XML File</returns>
        private string xmlEvents(EventCollection events)
        {
            SYMETROXmlDocument xmlDoc = new SYMETROXmlDocument();
            System.Xml.XmlElement xmlElementRoot = xmlDoc.CreateElement("events");
            xmlDoc.AppendChild(xmlElementRoot);

	    	foreach (Event changedEvent in events)
            {
                // Only changed events are sent; with none, the root element is sent empty.
                if (changedEvent.Changed())
                    xmlElementRoot.AppendChild(changedEvent.ToXml(xmlDoc));
            }

            return xmlDoc.OuterXml;
        }

        /// <summary>
        /// Return a Well Formatted XML File For Event Instances Stored PROC
        /// </summary>
        /// <param name="eventsToCreate">EventInstances to create</param>
        /// <returns>XML String of Well Formatted XML File</returns>
        private string xmlEventInstances(EventInstances eventsToCreate)
        {
            SYMETROXmlDocument xmlDoc = new SYMETROXmlDocument();
            System.Xml.XmlElement xmlElementRoot = xmlDoc.CreateElement("event_instances");
            xmlDoc.AppendChild(xmlElementRoot);

	    	foreach (EventInstance eventInstance in eventsToCreate)
            {
                // Unchanged instances are left out, so their groups must be left out too (see
                // xmlEventInstancesGroups).
                if (eventInstance.Changed())
                    xmlElementRoot.AppendChild(eventInstance.ToXml(xmlDoc));
            }

            return xmlDoc.OuterXml;
        }
        
        /// <summary>
        /// Constructing a WellFormed XML for Event Instance Groups
        /// </summary>
        /// <param name="eventInstances">The event instances whose groups are written</param>
        private static string xmlEventInstancesGroups(EventInstances eventInstances)
        {
            StringBuilder xml = new StringBuilder();

            xml.Append( "<data>" );

            foreach ( EventInstance eventInstance in eventInstances )
            {
                // Mirrors the Changed filter in xmlEventInstances so every group row matches an
                // instance that was sent.
                if ( eventInstance.Changed() && null != eventInstance.AssignedGroupIDs )
                {
                    foreach ( int groupID in eventInstance.AssignedGroupIDs )
                    {
                        // Rows are tied to their instance by ID, so each ID must be distinct
                        // within one call.
                        xml.AppendFormat( "<row event_instance_id='{0}' base_group_id='{1}'/>", eventInstance.ID, groupID );
                    }
                }
            }

            xml.Append( "</data>" );

            return xml.ToString();
        }

        /// <summary>
        /// Constructing a WellFormed XML for a single Event Instance Group
        /// </summary>
        /// <param name="eventInstance">The event instance whose groups are written</param>
        private static string xmlEventInstanceGroups(EventInstance eventInstance)
        {
            StringBuilder xml = new StringBuilder();

            xml.Append( "<data>" );

            if ( null != eventInstance.AssignedGroupIDs )
            {
                foreach ( int groupID in eventInstance.AssignedGroupIDs )
                {
                    // No instance id is written here, because the single instance is identified by
                    // the @event_instance_id parameter.
                    xml.AppendFormat( "<row base_group_id='{0}'/>", groupID );
                }
            }

            xml.Append( "</data>" );

            return xml.ToString();
        }

        /// <summary>
        /// Throws an exception if the calendar is read only
        /// </summary>
        private void checkReadOnly()
        {
            if ( ReadOnly )
                throw new ApplicationException("You do not have enough rights to update school diary");
        }

        /// <summary>
        /// Validate the set of event instances according to the Event SYMETRO.Entities.Event/ Event
        /// type rules:
        ///   - non concurrent
        ///   - contigious
        ///   - one day only
        ///   - all day only
        /// </summary>
        /// <param name="events">The collection of event instances to validate</param>
        /// <returns>a collection of violated rules</returns>
        private ValidationErrors validate(EventInstances events)
        {
            ValidationErrors errors = new ValidationErrors();

            EventTypes eventTypes = new EventTypes();

            foreach (EventInstance eventInstance in events)
            {
                // Collects each distinct event type once for the concurrency and contiguity pass
                // below.
                if (null == eventTypes.ItemByCode(eventInstance.TypeCode))
                    eventTypes.Add(eventInstance.EventType);

                if (eventInstance.EventType.AllDayOnlyEvent && !eventInstance.AllDayEvent)
                    errors.Add(new ValidationError(string.Format("Event \"{0}\" can be whole day event only", eventInstance.ToString(EventInstanceFlags.Date)), "", eventInstance));

                // Duration.Days counts whole days, so 09:00 to 08:00 on the next day (23 hours)
                // passes and 24 hours or more fails.
                if (eventInstance.EventType.OneDayOnlyEvent && eventInstance.Duration.Days > 0)
                    errors.Add(new ValidationError(string.Format("Event \"{0}\" cannot be more than one day long", eventInstance.ToString(EventInstanceFlags.Date)), "", eventInstance));

                // Compared without regard to case; a term closure must lie wholly inside one term.
                if (0 == string.Compare("TrmClosure", eventInstance.TypeCode, true))
                {
                    if (!IsTerm( eventInstance.StartDate, eventInstance.EndDate ))
                        errors.Add(new ValidationError(string.Format("Event \"{0}\" does not belong to a term", eventInstance.ToString(EventInstanceFlags.Date)), "", eventInstance));
                }
            }

            foreach (EventType eventType in eventTypes)
            {
                // Types with neither rule cannot clash across instances, so they are skipped.
                if (!(eventType.NonConcurrent || eventType.Contiguous))
                    continue; // skip event type if neither type of rule applies

                // Existing events of the active year are merged with the new ones so that clashes
                // with stored events are also caught; stored copies of the validated instances are left out.
                EventInstances newInstances = events.GetEventsByTypeCode(eventType.Code);
                EventInstances eventInstances = new EventInstances();
                foreach (EventInstance storedInstance in CurrentEvents.GetEventsByTypeCode(eventType.Code))
                {
                    bool isValidatedInstance = false;
                    foreach (EventInstance newInstance in newInstances)
                    {
                        if (storedInstance.ID.Equals(newInstance.ID))
                        {
                            isValidatedInstance = true;
                            break;
                        }
                    }

                    if (!isValidatedInstance)
                        eventInstances.Add(storedInstance);
                }
                eventInstances.Add(newInstances);
                eventInstances.Sort();

                // Only neighbours in the sorted list are compared; when a type has both rules,
                // only NonConcurrent is checked.
                for (int i = 0; i < eventInstances.Count - 1; i++)
                {
                    if (eventType.NonConcurrent)
                    {
                        // An end equal to the next start counts as an overlap.
                        if (eventInstances[i].EndDate >= eventInstances[i + 1].StartDate)
                            errors.Add(new ValidationError(string.Format("Event \"{0}\" overlapped with \"{1}\"", eventInstances[i].ToString(EventInstanceFlags.Date), eventInstances[i + 1].ToString(EventInstanceFlags.Date)), "", eventInstances[i + 1]));
                    }
                    else if (eventType.Contiguous)
                    {
						// The next instance must start exactly one minute after the previous end,
						// e.g. an end at 23:59 needs the next start at 00:00 on the following day.
						if ( eventInstances[i].EndDate.AddMinutes( 1 ) != eventInstances[i + 1].StartDate )
                            errors.Add(new ValidationError(string.Format("Event \"{0}\" and \"{1}\" must be contiguous", eventInstances[i].ToString(EventInstanceFlags.Date), eventInstances[i + 1].ToString(EventInstanceFlags.Date)), "", eventInstances[i + 1]));
                    }
                }
            }

            return errors;
        }

        /// <summary>
        /// Validate an individual event instance
        /// </summary>
        /// <param name="eventInstance">The event instance to validate</param>
        /// <param name="recurrenceInfo">Recurrance Information</param>
        /// <returns>a collection of violated rules</returns>
        public ValidationErrors Validate(EventInstance eventInstance, RecurrenceInfo recurrenceInfo)
        {
            EventInstances events = generateEventInstances( eventInstance, recurrenceInfo );

            // The public check expands the recurrence the same way as creation, so both report the
            // same errors.
            return this.validate( events );
        }

        /// <summary>
        /// Checks if there is an event Term in event instances that lies over [startDate;endDate]
        /// </summary>
        /// <param name="startDate">Start of the period</param>
        /// <param name="endDate">End of the period</param>
        public bool IsTerm( DateTime startDate, DateTime endDate )
        {
            EventInstances eventInstances = CurrentEvents.GetEventsByTypeCode( "Term" );

            foreach ( EventInstance eventInstance in eventInstances )
            {
                // The term must cover the whole period; a period spanning two adjacent terms is
                // not in a term.
                if ( eventInstance.StartDate <= startDate && eventInstance.EndDate >= endDate )
                    return true;
            }

            return false;
        }

        #region ReminderProcesses

        /// <summary>
        /// If needed method fills in reminder date to every eventInstance in events
        /// </summary>
        /// <param name="events">The event instances to update</param>
        /// <param name="reminderInfo">The reminder pattern, or null for none</param>
        /// <returns>EventInstances with filled in ReminderDates</returns>
        private EventInstances updateEventReminderDetails( EventInstances events, ReminderInfo reminderInfo )
        {
            // With no pattern, events are returned unchanged and their reminder dates are left as
            // they were.
            bool noReminderPattern = null == reminderInfo || ReminderPatternEnum.None == reminderInfo.ReminderPattern;

            if ( noReminderPattern )
                return events;

            foreach ( EventInstance eventInstance in events )
            {
                if ( ReminderPatternEnum.Day == reminderInfo.ReminderPattern )
                {
                    // For example, PeriodInAdvance 3 with a start on Friday at 09:00 gives a
                    // reminder on Tuesday at 09:00.
                    eventInstance.ReminderDate = eventInstance.StartDate.AddDays( -reminderInfo.PeriodInAdvance );
                }
                else if ( ReminderPatternEnum.Week == reminderInfo.ReminderPattern )
                {
                    eventInstance.ReminderDate = eventInstance.StartDate.AddDays( -7 );
                }
                else if ( ReminderPatternEnum.Fortnight == reminderInfo.ReminderPattern )
                {
                    eventInstance.ReminderDate = eventInstance.StartDate.AddDays( -14 );
                }
            }

            return events;
        }


        #endregion ReminderProcesses

        #region exception classes

        /// <summary>
        /// Thrown by Load when the school has no academic year at all.
        /// </summary>
        public class AcademicYearNotDefinedException : ApplicationException
        {
            public AcademicYearNotDefinedException(string message)
                : base(message)
            {
            }
        }
        #endregion exception classes
    }
    
}
