namespace SYMETRO.Entities
{
	using System;
	using System.Data;
	using System.Collections;
	using System.Collections.Generic;
	using System.Xml;
	using SYMETRO.Entities;
	using System.Security.Cryptography;

	/// <summary>
	/// Summary description for EventInstance.
	/// </summary>
	public class EventInstance : System.IComparable, SYMETRO.Entities.IIDCodeDescriptionEntity
	{
		private static int nextId;
		protected AttributesCollection attributes;

		private object tag;

		private static int getNextId()
		{
			// Decrements, so every unsaved instance gets a distinct negative ID (-1, -2, ...) that
			// can never clash with a stored row ID; IsNew relies on ID <= 0.
			return --nextId;
		}

		private IntegerAttribute id = new IntegerAttribute( InformationDomainEnum.None );
		private IntegerAttribute eventId = new IntegerAttribute( InformationDomainEnum.None );
		private IntegerAttribute userId = new IntegerAttribute( InformationDomainEnum.None );
		private IntegerAttribute eventTypeId = new IntegerAttribute( InformationDomainEnum.None );
		private StringAttribute description = new StringAttribute( 1, 32, InformationDomainEnum.None );
		private DateTimeAttribute startDate = new DateTimeAttribute( Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.None );
		private DateTimeAttribute endDate = new DateTimeAttribute( Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.None );
		private StringAttribute notes = new StringAttribute( 0, 60, InformationDomainEnum.None );
		private BoolAttribute confidential = new BoolAttribute( InformationDomainEnum.None );
		private DateAttribute reminderDate = new DateAttribute( Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.None );
		private readonly AssignedGroupIDs assignedGroupIDs = new AssignedGroupIDs();

		public EventInstance()
		{
			attributes = new AttributesCollection( this );
			// Validation runs through these delegates; each one records a failure description on
			// its attribute when it returns false.
			endDate.ValidationDelegate += new Valid( validateEndDate );
			eventTypeId.ValidationDelegate += new Valid( validateEventTypeID );
			eventId.ValidationDelegate += new Valid( validateEventID );

			// A fresh temporary negative ID marks the instance as new until a database ID is bound
			// or assigned.
			id.Value			= getNextId();
			confidential.Value	= false;
			startDate.Value		= Cache.DBMinDate;
			// Defaults span the whole database date range, so validateEndDate passes until real
			// dates are set.
			endDate.Value		= Cache.DBMaxDate;
	
			//SetAttributeDescriptions - add project description
			id.Description				= "Event instance ID";
			eventId.Description			= "Event ID";
			userId.Description			= "User ID";
			eventTypeId.Description		= "Event Type ID";
			description.Description		= "Event name";
			startDate.Description		= "Start Date";
			endDate.Description			= "End Date";
			notes.Description			= "Notes";
			confidential.Description	= "Confidential";
		}

		/// <summary>
		/// Create an EventInstance for the given Event.
		/// </summary>
		public EventInstance( Event aEvent ) : this()
		{
			EventId		= aEvent.ID;
			EventTypeId	= aEvent.EventType.ID;
			Description	= aEvent.Description;
		}

		public void CopyEventInstance(EventInstance aEventInstance)
		{
			ID			= aEventInstance.ID;
			StartDate	= aEventInstance.StartDate;
			EndDate		= aEventInstance.EndDate;		
			Description = aEventInstance.Description;
	
		}		





		/// <summary>
		/// Copy constructor
		/// </summary>
		public EventInstance(EventInstance valueToClone) : this()
		{
			// Values are copied without behaviours, and the copied ID is then replaced, so the
			// clone counts as a new, unsaved instance.
			Attributes.CloneValues( valueToClone.Attributes, false ); //false = don't include behaviours
			ID = getNextId();
			// The groups are a list, which CloneValues leaves out, so each copy takes its own.
			foreach( int groupID in valueToClone.AssignedGroupIDs )
				assignedGroupIDs.Add( groupID );
		}

		public EventInstance(EventInstance valueToClone, bool frombehaviour) : this()
		{
			// When frombehaviour is false nothing is copied and the instance keeps only the
			// constructor defaults and its new negative ID.
			if(frombehaviour)
				Attributes.CloneValues( valueToClone.Attributes, false ); //false = don't include behaviours
		}


		private bool validateEndDate()
		{
			// Equal start and end is allowed; only an end strictly before the start fails.
			bool valid = startDate.Value <= endDate.Value;
			if (!valid)
				endDate.ValidationFailureDescription = "End date less than start date";
			return valid;
		}

		private bool validateEventID()
		{
			if( 0 == this.EventId )
			{
				eventId.ValidationFailureDescription = "Event ID not assigned";
				return false;
			}
			return true;
		}

		private bool validateEventTypeID()
		{
			if( 0 == this.EventTypeId )
			{
				eventTypeId.ValidationFailureDescription = "Event Type ID not assigned";
				return false;
			}
			return true;
		}

		/// <summary>
		/// Construct new EventInstance from a sql binding
		/// </summary>
		public EventInstance(DataRow row) : this()
		{
			// Perform the binding
			SqlBinding.BindAttribute( row, "event_instance_id", id);
			SqlBinding.BindAttribute( row, "event_id", eventId);
			SqlBinding.BindAttribute( row, "user_id", userId);
			SqlBinding.BindAttribute( row, "event_type_id", eventTypeId);
			SqlBinding.BindAttribute( row, "description", description);
			SqlBinding.BindAttribute( row, "event_start", startDate);
			SqlBinding.BindAttribute( row, "event_end", endDate);
			SqlBinding.BindAttribute( row, "narrative", notes);
			SqlBinding.BindAttribute( row, "confidential", confidential);
            SqlBinding.BindAttribute(row, "reminder_date", reminderDate);

			// Freshly loaded values count as the baseline, so Changed() is false until a property
			// is edited.
			ClearChangeFlags();
		}
		
		public EventInstance(DataRow row, IDictionary<int, List<int>> instanceGroups)
			: this(row)
		{
			List<int> groupIDs;
			// Groups are looked up by the ID bound from the row; an instance with no entry keeps
			// an empty group list.
			if (instanceGroups.TryGetValue(this.ID, out groupIDs))
			{
				foreach (int groupID in groupIDs)
				{
					this.assignedGroupIDs.Value.Add(groupID);
				}

				// Loading groups must not mark the entity as changed, so the flag is cleared after
				// filling.
				this.assignedGroupIDs.ClearChangeFlag();
			}
		}

		/// <summary>
		/// Returns true if any attribute in the entity has changed.
		/// </summary>
		public bool Changed()
		{
			foreach(AbstractAttribute attribute in attributes)
			{
				if(attribute.Changed())
					return true;
			}
			return false;
		}

		/// <summary>
		/// Revert entity's attribute values to original values.
		/// </summary>
		public void UndoChanges()
		{
			// Call UndoChanges on all attributes
			foreach( AbstractAttribute attr in Attributes )
				attr.UndoChanges();
		}

		/// <summary>
		/// Check the entity's validity rules - ie whether the data in the entity is consistent
		/// </summary>
		public ValidationErrors Validate()
		{
			ValidationErrors errors = new ValidationErrors();
			AbstractAttribute.Valid( this, errors );
			return errors;
		}


		public void ClearChangeFlags()
		{
			foreach (AbstractAttribute attribute in Attributes)
			{
				attribute.ClearChangeFlag();
			}
		}


		#region typed Data Access
		/// <summary>
		/// Returns true if the event instance refers to a row that does not yet exist ion the db.
		/// </summary>
		public bool IsNew
		{
			get
			{
				// Both a non-positive temporary ID and a null ID attribute count as not yet
				// stored.
				return ID <= 0 || id.IsNull;
			}
		}

		/// <summary>
		/// Attribute that has the event instance's ID as its value.
		/// </summary>
		public IntegerAttribute IDAttribute
		{
			get
			{
				return id;
			}
		}
		/// <summary>
		/// Attribute that has the event ID as its value. The event ID matches up to a pattern in the database (or to the default event.
		/// </summary>
		public IntegerAttribute EventIdAttribute
		{
			get
			{
				return eventId;
			}
		}
		/// <summary>
		/// Attribute that has the event instance's User ID as its value. 
		/// This points to the user who owns the instance.
		/// </summary>
		public IntegerAttribute UserIdAttribute
		{
			get
			{
				return userId;
			}
		}
		/// <summary>
		/// Attribute that has the event type ID as its value.
		/// </summary>
		public IntegerAttribute EventTypeIdAttribute
		{
			get
			{
				return eventTypeId;
			}
		}
		/// <summary>
		/// Attribute that has the event instance's name/summary description as its value.
		/// </summary>
		public StringAttribute DescriptionAttribute
		{
			get
			{
				return description;
			}
		}
		/// <summary>
		/// Attribute that has the Start Date as its value.
		/// </summary>
		public DateTimeAttribute StartDateAttribute
		{
			get
			{
				return startDate;
			}
		}
		/// <summary>
		/// Attribute that has the End date as its value.
		/// </summary>
		public DateTimeAttribute EndDateAttribute
		{
			get
			{
				return endDate;
			}
		}
		/// <summary>
		/// Attribute that has notes about the instance as its value.
		/// </summary>
		public StringAttribute NotesAttribute
		{
			get
			{
				return notes;
			}
		}
		/// <summary>
		/// Attribute that indicates whether the instance is to be shown on ly to its owner.
		/// </summary>
		public BoolAttribute ConfidentialAttribute
		{
			get
			{
				return confidential;
			}
		}

        public DateAttribute ReminderDateAttribute
        {
            get
            {
                return reminderDate;
            }
        }

		#endregion

		#region entity properties

		public int ID
		{
			get
			{
				return id.Value;
			}
			set
			{
				id.Value = value;
			}
		}

		public int EventId
		{
			get
			{
				return eventId.Value;
			}
			set
			{
				eventId.Value = value;
			}
		}

		public int UserId
		{
			get
			{
				return userId.Value;
			}
			set
			{
				userId.Value = value;
			}
		}

		public int EventTypeId
		{
			get
			{
				return eventTypeId.Value;
			}
			set
			{
				eventTypeId.Value = value;
			}
		}

		public string Description
		{
			get
			{
				return description.Value;
			}
			set
			{
				description.Value = value;
			}
		}

		public DateTime StartDate
		{
			get
			{
				return startDate.Value;
			}
			set
			{
				startDate.Value = value;
			}
		}

		public DateTime EndDate
		{
			get
			{
				return endDate.Value;
			}
			set
			{
				endDate.Value = value;
			}
		}

		public string Notes
		{
			get
			{
				return notes.Value;
			}
			set
			{
				notes.Value = value;
			}
		}

		public bool Confidential
		{
			get
			{
				return confidential.Value;
			}
			set
			{
				confidential.Value = value;
			}
		}

        public DateTime ReminderDate
        {
            get
            {
                return reminderDate.Value;
            }
            set
            {
                reminderDate.Value = value;
            }
        }

		public AssignedGroupIDs AssignedGroupIDs
		{
			get { return assignedGroupIDs; }
		}

		#endregion

		#region behaviour properties

		/// <summary>
		/// Corresponding event type entity for the event's type ID.
		/// </summary>
		public EventType EventType
		{
			// get from cache using ID
			get { return CalendarCache.EventTypes.ItemByID( EventTypeId ) as EventType; }
		}

		/// <summary>
		/// The type code of the event type props obj.
		/// </summary>
		public string TypeCode
		{
			get
			{
				// EventType is null when the type ID is not in the cache, so this throws for an
				// unknown or unassigned type.
				return EventType.Code;
			}
			set
			{
				// An unknown code gives a null et and the next line throws; the type ID is left
				// unchanged.
				EventType et = CalendarCache.EventTypes.ItemByCode( value ) as EventType;
				EventTypeId = et.ID;
			}
		}

		/// <summary>
		/// The type description of the event's type props object.
		/// </summary>
		public string TypeDescription
		{
			get
			{
				return EventType.Description;
			}
			set
			{
				// Same as TypeCode: an unknown description throws and leaves EventTypeId
				// unchanged.
				EventType et = CalendarCache.EventTypes.ItemByDescription( value ) as EventType;
				EventTypeId = et.ID;
			}
		}

		/// <summary>
		/// The attributes of the event instance.
		/// </summary>
		public AttributesCollection Attributes
		{
			get { return attributes; }
		}
		#endregion

		/// <summary>
		/// Set the default duration for the event instance. This is based on the default duration specified for its associated event.
		/// </summary>
		public void SetDefaultEndDate()
		{
			// A type without default time counts whole days: for a duration of 2 the offset drops
			// to 1, so a start at 00:00 on day 1 ends at 23:59 on day 2.
			double offset = EventType.DefaultDuration;
			if( ! EventType.AllowDefaultTime )
				offset--; // display starts at midnight past, so that's one unit down

			// set the end date
			EndDate = StartDate.AddDays( offset );
			if( ! EventType.AllowDefaultTime )
				// if multi day, set end date to be last minute of the last day, so viewer will display correct end date
				EndDate = EndDate.Add( new TimeSpan( 23, 59, 0 ) ); 
		}

		public static string[] GetFieldNames()
		{
			// The order here matches the positions in FieldValues; change both together.
			string[] names = new string[ 9 ];
			names[ 0 ] = "EventInstanceId";
			names[ 1 ] = "EventId";
			names[ 2 ] = "UserId";
			names[ 3 ] = "EventTypeId";
			names[ 4 ] = "EventStart";
			names[ 5 ] = "EventEnd";
			names[ 6 ] = "Narrative";
			names[ 7 ] = "Confidential";
            names[ 8 ] = "ReminderDate";
			return names;
		}

		/// <summary>
		/// Return array of field values
		/// </summary>
		public object[] FieldValues()
		{
			object[] values = new object[ 9 ];

			values[ 0 ] = ID;
			values[ 1 ] = EventId;
			values[ 2 ] = UserId;
			values[ 3 ] = EventTypeId;
			// A fixed invariant format keeps the output independent of the current culture.
			values[ 4 ] = StartDate.ToString( "yyyy-MM-dd HH:mm:ss" );
			values[ 5 ] = EndDate.ToString( "yyyy-MM-dd HH:mm:ss" );
			values[ 6 ] = Notes;
			values[ 7 ] = Confidential;
            values[ 8 ] = reminderDate;

			return values;
		}

		private class DescendingComparer : IComparer
		{
			public int Compare( object instanceA, object instanceB )
			{
				EventInstance a = (EventInstance)instanceA;
				EventInstance b = (EventInstance)instanceB;

				// compare dates first

				if (a.StartDate.Date > b.StartDate.Date)
					return -1;

				if (a.StartDate.Date < b.StartDate.Date)
					return +1;

				// compare 'all day' property

				if (a.AllDayEvent == b.AllDayEvent)
				{
					// compare time only if all day are equal

					if (!a.AllDayEvent)
					{
						// Timed events on the same day also sort latest time first.
						if (a.StartDate > b.StartDate)
							return -1;
						if (a.StartDate < b.StartDate)
							return +1;
					}

					// compare duration
					if (a.Duration < b.Duration)
						return -1;
					if (a.Duration > b.Duration)
						return +1;

					// compare description, notes and id
					// this causes comparison of events with same date and time to be stable

					int result = string.Compare(a.Description, b.Description, true);
					if (result != 0)
						return result;

					result = string.Compare(a.Notes, b.Notes, true);
					if (result != 0)
						return result;

					if (a.ID < b.ID)
						return -1;
					if (a.ID > b.ID)
						return +1;

					return 0;
				}
				else
				{
					// Within a day, all-day events come before timed ones.
					if (a.AllDayEvent)
						return -1;
					else
						return +1;
				}
			}
		}

		public static IComparer GetDescendingComparer()
		{
			return new DescendingComparer();
		}

		public int CompareTo(object obj)
		{
			// A non-EventInstance argument gives a null b, and the next line throws.
			EventInstance b = obj as EventInstance;

			// Ascending order: earlier start, then shorter duration, then description, notes and
			// ID, case-insensitive for text.
			if(StartDate < b.StartDate)
				return -1;
			if(StartDate > b.StartDate)
				return 1;

			if( Duration < b.Duration )
				return -1;
			if( Duration > b.Duration )
				return 1;

			int comp;

			comp = String.Compare(Description, b.Description, true);
			if(comp != 0)
				return comp;

			comp = String.Compare(Notes, b.Notes, true);
			if(comp != 0)
				return comp;

			if(ID < b.ID)
				return -1;
			if(ID > b.ID)
				return 1;

			return 0;
		}

		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		public XmlElement ToXml( SYMETROXmlDocument document )
		{
			XmlElement element = document.CreateElement( "event_instance" );

			XmlElement item = null;

			// event ID
			item = document.CreateElement( "event_id", EventIdAttribute );
			// A null element is skipped, so an attribute that yields no element leaves no tag.
			if( null != item )
				element.AppendChild( item );

			// user ID - only if confidential
			if( Confidential )
			{
				item = document.CreateElement( "user_id", UserIdAttribute );
				if( null != item ) element.AppendChild( item ); 
			}

			// start date
			item = document.CreateElement( "event_start", StartDateAttribute );
			if( null != item ) element.AppendChild( item ); 

			// end date
			item = document.CreateElement( "event_end", EndDateAttribute );
			if( null != item ) element.AppendChild( item ); 

			// confidential
			item = document.CreateElement( "confidential", ConfidentialAttribute );
			if( null != item ) element.AppendChild( item ); 

			// notes
			item = document.CreateElement( "narrative", NotesAttribute );
			if( null != item ) element.AppendChild( item ); 

            // reminder date
           
            item = document.CreateElement( "reminder_date", ReminderDateAttribute );
            if( item != null ) element.AppendChild(item);
			item = document.CreateElement("event_instance_id", IDAttribute);
			if (item != null) element.AppendChild(item);

			return element;
		}

		public override string ToString()
		{
			return Description;
		}

		public string ToString( EventInstanceFlags flags )
		{
			string ret = "";

			if( (flags & EventInstanceFlags.Date) != 0 )
			{
				if( AllDayEvent || (flags & EventInstanceFlags.Time) == 0 )
				{
					ret += StartDate.ToShortDateString();
					// The end date is shown only when the span is at least a whole day; a 23:59
					// all-day event on one day has Days == 0.
					if( Duration.Days != 0 ) // if multi day
						ret += string.Format( " - {0}", EndDate.ToShortDateString() );
				}
				else
				{
					ret += string.Format( "{0} {1}",
						StartDate.ToShortDateString(),
						StartDate.ToShortTimeString() );

					if( Duration.Days != 0 ) // if multi day
						ret += string.Format( " - {0} {1}",
							EndDate.ToShortDateString(),
							EndDate.ToShortTimeString() );
				}
			}
			else
				if( (flags & EventInstanceFlags.Time) != 0 )
			{
				// A timed event crossing midnight needs dates as well as times to make sense.
				if (MultiDayEvent && !AllDayEvent)
				{
					ret += string.Format("{0} {1}",
						StartDate.ToShortDateString(),
						StartDate.ToShortTimeString());

					if (Duration.Days != 0) // if multi day
						ret += string.Format(" - {0} {1}",
							EndDate.ToShortDateString(),
							EndDate.ToShortTimeString());
				}
				else
					if (!AllDayEvent)
					ret += string.Format("{0} {1}",
						StartDate.ToShortTimeString(),
						EndDate.ToShortTimeString());
			}

			// Notes take precedence over the description; only one of the two is appended.
			if ("" != Notes)
				ret = ret + " " + Notes;
			else if ("" != Description)
				ret = ret + " " + Description; // no notes (use event name/description instead)

			return ret;
		}

		/// <summary>
		/// Returns a string repdresentation of the event instance. Shows start and end dates/times appropriately.
		/// </summary>
		public string ToString( EventInstanceFlags flags, DateTime currDate )
		{
			// Only timed multi-day events shown without dates get per-day wording; every other
			// case falls back to ToString(flags).
			if ( (flags & EventInstanceFlags.Date) == 0 &&
				 (flags & EventInstanceFlags.Time) != 0 &&
				 MultiDayEvent && ! AllDayEvent )
			{
				string ret = "";

				// On the first day "10:00... name (to ...)", on the last "...12:00 name (from
				// ...)", and on days between the full range.
				if( currDate.Date == StartDate.Date )
				{
					ret += string.Format( "{0}... ", StartDate.ToShortTimeString() );
					if ("" != Notes)
						ret += Notes;
					else if ("" != Description)
						ret += Description;
					ret += string.Format( " (to {0} {1})", 
						EndDate.ToShortDateString(),
						EndDate.ToShortTimeString() );
				}
				else
				{
					if( currDate.Date == EndDate.Date )
					{
						ret += string.Format( "...{0} ", EndDate.ToShortTimeString() );
						if ("" != Notes)
							ret += Notes;
						else if ("" != Description)
							ret += Description;
						ret += string.Format( " (from {0} {1})", 
							StartDate.ToShortDateString(),
							StartDate.ToShortTimeString() );
					}
					else
					{
						if ("" != Notes)
							ret += Notes;
						else if ("" != Description)
							ret += Description;
						ret += string.Format( " ({0} {1} - {2} {3})", 
							StartDate.ToShortDateString(),
							StartDate.ToShortTimeString(),
							EndDate.ToShortDateString(),
							EndDate.ToShortTimeString() );
			
					}
				}

				return ret;
			}
			else
				return ToString( flags );
		}

		public bool AllDayEvent
		{
			get
			{
				// must start at 0:00 and end at 23:59
				return 0 == StartDate.Hour &&
					0 == StartDate.Minute &&
					(23 == EndDate.Hour && 59 == EndDate.Minute);
			}
		}

		public bool MultiDayEvent
		{
			get
			{
				return EndDate.Date != StartDate.Date;
			}
		}

		public TimeSpan Duration
		{
			get
			{
				return EndDate.Subtract(StartDate);
			}
		}

		int IIDCodeDescriptionEntity.ID
		{
			get { return ID; }
		}

		string IIDCodeDescriptionEntity.Code
		{
			// The instance has no code of its own, so the ID text serves as one.
			get { return ID.ToString(); }
		}

		string IIDCodeDescriptionEntity.Description
		{
			get { return Description; }
			set { Description = value; }
		}
	}
}
