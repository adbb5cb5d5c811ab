/*
 * Represents one calendar event as a set of attribute objects that carry values, change flags and
 * validation, and moves it between a database row, SQL field arrays and XML. Every constructor
 * runs the parameterless one first, which builds the attribute collection, gives the event a
 * temporary negative ID, sets defaults and clears change flags, so only later assignments count as
 * changes. Values load from a DataRow by column name, leave as parallel name and value arrays for
 * SQL, and are written to XML under the same column names. Events sort by display order, and the
 * event type comes from the shared CalendarCache.
 */
using System;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities
{
    public class Event : IIDCodeDescriptionEntity, IComparable
    {
        #region member vars

        // Assume that there will not be and SQL ID for Event
        static int nextId;

        /// <summary>
        /// Shared by all events: nextId starts at 0 and is decremented before use, so successive
        /// new events get -1, -2, -3 and so on, which keeps unsaved events distinct and makes IsNew
        /// true.
        /// </summary>
        static int getNextId()
        {
            return --nextId;
        }

        /// <summary>
        /// SQLBound attribute defining tje event ID
        /// </summary>
        IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.DatabaseVisible);

        /// <summary>
        /// SQLBound attribute defining event type
        /// </summary>
        IntegerAttribute eventTypeId = new IntegerAttribute(InformationDomainEnum.DatabaseVisible);

        /// <summary>
        /// SqlBound attribute defining Description of event
        /// </summary>
        StringAttribute description = new StringAttribute(1, 32, InformationDomainEnum.DatabaseVisible);

        /// <summary>
        /// Attribute defining whether to allow multiple instances of event
        /// </summary>
        BoolAttribute allowMultiple = new BoolAttribute(InformationDomainEnum.DatabaseVisible);

        /// <summary>
        ///  Attribute defining whether event is Active
        /// </summary>
        BoolAttribute active = new BoolAttribute(InformationDomainEnum.DatabaseVisible);

        /// <summary>
        /// Attribute defining day of the week that default even anchors to
        /// </summary>
        IntegerAttribute defaultDOW = new IntegerAttribute(InformationDomainEnum.DatabaseVisible);

        /// <summary>
        /// Attribute defining the duration of a default event
        /// </summary>
        DoubleAttribute defaultDuration = new DoubleAttribute(InformationDomainEnum.DatabaseVisible);

        /// <summary>
        /// Ordering key for CompareTo; also written to SQL as DisplayOrder and to XML as
        /// display_order.
        /// </summary>
        IntegerAttribute displayOrder = new IntegerAttribute(InformationDomainEnum.DatabaseVisible);

        /// <summary>
        /// Start and end times are written to SQL as text by TimeToSQLTimeString, empty when unset.
        /// </summary>
        TimeAttribute defaultStartTime = new TimeAttribute(InformationDomainEnum.DatabaseVisible);

        TimeAttribute defaultEndTime = new TimeAttribute(InformationDomainEnum.DatabaseVisible);
        #endregion

        #region constructors

        public Event()
        {
            // Must exist before anything below touches Attributes, since ClearChangeFlags iterates
            // it and every other constructor works through it after this one returns.
            attributes = new AttributesCollection(this);
            // Draws the next temporary ID at once, so events built from a row or a clone also
            // consume one before their own values are set.
            id.Value = getNextId();
            Active = true;
            AllowMultiple = true;

            id.Description = "Event ID";
            eventTypeId.Description = "Event Type ID";
            description.Description = "Event Name";
            active.Description = "Active State";
            allowMultiple.Description = "Allow Multiple State";
            defaultDuration.Description = "Default Event Duration";
            defaultDOW.Description = "Default Date Of Week";
            defaultStartTime.Description = "Default Start Time";
            defaultEndTime.Description = "Default End Time";
            displayOrder.Description = "Display Order";

            // Clearing last makes the defaults above the baseline, so a new event reads as
            // unchanged until something is assigned after construction.
            ClearChangeFlags();
        }

        public Event(EventType eventType)
            : this()
        {
            // Create an event using default values from the eventType
            EventTypeId = eventType.ID;
            // These assignments come after this() has cleared the flags, so they count as changes;
            // e.g. a type described as Meeting yields the name New Meeting.
            Description = "New " + eventType.Description;
            DefaultDuration = eventType.DefaultDuration;
            AllowMultiple = eventType.AllowMultiple;
            Active = true;
        }

        public Event(Event valueToClone)
            : this()
        {
            // this() has already assigned a fresh negative ID and defaults; CloneValues then
            // copies the attribute values of valueToClone over them.
            attributes.CloneValues(valueToClone.Attributes);
        }

        public void Assign(Event valueToAssign)
        {
            // Same copy onto an existing event, but passing false as CloneValues' second argument
            // where the cloning constructor calls the one-argument form.
            attributes.CloneValues(valueToAssign.Attributes, false);
        }

        /// <summary>
        /// Column names must match the query exactly, as ToXml writes them. Description
        /// falls back to "-" when the column has no value. Flags are cleared so freshly loaded data
        /// does not read as changed.
        /// </summary>
        public Event(DataRow row)
            : this()
        {
            // Initialise fields from row set of data
            SqlBinding.BindAttribute(row, "event_id", id);
            SqlBinding.BindAttribute(row, "event_type_id", eventTypeId);
            SqlBinding.BindAttribute(row, "description", description, "-");
            SqlBinding.BindAttribute(row, "active_state", active);
            SqlBinding.BindAttribute(row, "allow_multiple", allowMultiple);
            SqlBinding.BindAttribute(row, "default_duration", defaultDuration);
            SqlBinding.BindAttribute(row, "default_day_of_week", defaultDOW);
            SqlBinding.BindAttribute(row, "default_start_time", defaultStartTime);
            SqlBinding.BindAttribute(row, "default_end_time", defaultEndTime);
            SqlBinding.BindAttribute(row, "display_order", displayOrder);

            this.ClearChangeFlags();
        }
        #endregion

        #region attribute status methods

        public bool Changed()
        {
            // Returns true at the first changed attribute; an event whose attributes are all
            // unchanged returns false.
            foreach (AbstractAttribute attr in attributes)
            {
                if (attr.Changed())
                {
                    return true;
                }
            }
            return false;
        }

        public ValidationErrors Validate()
        {
            // AbstractAttribute.Valid adds any problems it finds for this entity to errors; an
            // empty collection means the event passed.
            ValidationErrors errors = new ValidationErrors();
            // Validate all attributes
            AbstractAttribute.Valid(this, errors);
            return errors;
        }

        public void UndoChanges()
        {
            // Each attribute undoes its own changes; the event itself keeps no separate state to
            // reset.
            foreach (AbstractAttribute attr in Attributes)
            {
                attr.UndoChanges();
            }
        }

        public void ClearChangeFlags()
        {
            foreach (AbstractAttribute attr in Attributes)
            {
                attr.ClearChangeFlag();
            }
        }

        public bool IsNew
        {
            get
            {
                // An ID of zero or below, such as the -1 given by getNextId, or a null ID marks
                // the event as new; an event loaded with event_id 12 is not new.
                return (ID <= 0 || this.IDAttribute.IsNull);
            }
        }
        #endregion

        #region sql field methods

        public static string[] GetFieldNames()
        {
            // Order must match FieldValues position for position; both arrays hold ten entries,
            // e.g. index 3 is ActiveState in both.
            return new string[]{
                "EventId",
                "EventTypeId",
                "Description",
                "ActiveState",
                "AllowMultiple",
                "DefaultDuration",
                "DefaultDOW",
                "DefaultStartTime",
                "DefaultEndTime",
                "DisplayOrder"
			};
        }

        public object[] FieldValues()
        {
            // Booleans go through SqlBinding.BoolToTF and times through TimeToSQLTimeString; the
            // other values are passed as read from their attributes.
            return new object[]{
                ID,
                EventTypeId,				
                Description,
				SqlBinding.BoolToTF(Active),
                SqlBinding.BoolToTF(AllowMultiple),
                DefaultDuration,
                DefaultDOW,
                TimeToSQLTimeString(this.defaultStartTime),
                TimeToSQLTimeString(this.defaultEndTime),
                DisplayOrder
			};
        }

        private string TimeToSQLTimeString(TimeAttribute aTime)
        {
            // An unset time yields an empty string; otherwise TimeSpan's default text, e.g. 9
            // hours 30 minutes gives 09:30:00.
            string s = "";
            if (!aTime.IsNull)
            {
                s = aTime.Value.ToString();
            }
            return s;
        }

        #endregion

        #region field accessors

        public IntegerAttribute IDAttribute
        {
            get { return id; }
        }

        public IntegerAttribute EventTypeIdAttribute
        {
            get { return eventTypeId; }
        }

        public StringAttribute DescriptionAttribute
        {
            get { return description; }
        }

        public BoolAttribute ActiveAttribute
        {
            get { return active; }
        }

        public BoolAttribute AllowMultipleAttribute
        {
            get { return allowMultiple; }
        }

        public IntegerAttribute DefaultDowAttribute
        {
            get { return defaultDOW; }
        }

        public TimeAttribute DefaultStartTimeAttribute
        {
            get { return defaultStartTime; }
        }

        public TimeAttribute DefaultEndTimeAttribute
        {
            get { return defaultEndTime; }
        }

        public DoubleAttribute DefaultDurationAttribute
        {
            get { return defaultDuration; }
        }

        public IntegerAttribute DisplayOrderAttribute
        {
            get { return displayOrder; }
        }

        /// <summary>
        /// Setting ID replaces the temporary negative value, so IsNew becomes false once the value
        /// is positive and not null.
        /// </summary>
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

        public bool Active
        {
            get
            {
                return active.Value;
            }
            set
            {
                active.Value = value;
            }
        }

        public bool AllowMultiple
        {
            get
            {
                return allowMultiple.Value;
            }
            set
            {
                allowMultiple.Value = value;
            }
        }

        public int DisplayOrder
        {
            get
            {
                return displayOrder.Value;
            }
            set
            {
                displayOrder.Value = value;
            }
        }

        public double DefaultDuration
        {
            get
            {
                return defaultDuration.Value;
            }
            set
            {
                defaultDuration.Value = value;
            }
        }

        public TimeSpan DefaultStartTime
        {
            get
            {
                return defaultStartTime.Value;
            }
            set
            {
                defaultStartTime.Value = value;
            }
        }

        public TimeSpan DefaultEndTime
        {
            get
            {
                return defaultEndTime.Value;
            }
            set
            {
                defaultEndTime.Value = value;
            }
        }

        public int DefaultDOW
        {
            get
            {
                return defaultDOW.Value;
            }
            set
            {
                defaultDOW.Value = value;
            }
        }

        public EventType EventType
        {
            get
            {
                // Looks the type up in the shared CalendarCache, which PopulateEventTypes must
                // have loaded; the as cast yields null if the found item is not an EventType.
                return CalendarCache.EventTypes.ItemByID(this.EventTypeId) as EventType;
            }
        }

        #endregion
        public override string ToString()
        {
            // Returns the description alone, so an event reads as its name wherever it is
            // converted to text.
            return Description;
        }

        #region IChangeableEntity interface properties / methods

        /// <summary>
        /// Set only by the parameterless constructor; every other constructor reaches it through
        /// this().
        /// </summary>
        private AttributesCollection attributes;
        public AttributesCollection Attributes
        {
            get
            {
                return this.attributes;
            }
        }
        #endregion

        #region IIDCodeDescriptionEntity Members

        /// <summary>
        /// Explicit interface members forward to the public properties, so both views of the event
        /// stay in step.
        /// </summary>
        int IIDCodeDescriptionEntity.ID
        {
            get
            {
                return this.ID;
            }
        }

        string IIDCodeDescriptionEntity.Code
        {
            // Code is the ID as text, e.g. 42 gives "42" and an unsaved event gives "-1" or lower.
            get
            {
                return this.ID.ToString();
            }
        }

        string IIDCodeDescriptionEntity.Description
        {
            get
            {
                return this.Description;
            }
            set
            {
                this.Description = value;
            }
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Orders by DisplayOrder alone, so events with the same display order compare equal
            // whatever their names or IDs; the argument must be an Event.
            Event event2Cmp = obj as Event;
            if (this.DisplayOrder < event2Cmp.DisplayOrder)
            {
                return -1;
            }
            else if (this.DisplayOrder > event2Cmp.DisplayOrder)
            {
                return 1;
            }
            return 0;
        }

        #endregion

        #region IXMLSerialisable Members

        public XmlElement ToXml(SYMETROXmlDocument document)
        {
            // Element names match the column names read by the DataRow constructor, though the
            // order differs, with allow_multiple and active_state placed just before
            // display_order.
            XmlElement root = document.CreateElement("event");
            XmlElement element = null;
            element = document.CreateElement("event_id", this.IDAttribute);
            // When CreateElement returns null for an attribute, that field is left out of the XML;
            // each field below follows the same pattern.
            if (element != null)
            {
                root.AppendChild(element);
            }
            element = document.CreateElement("event_type_id", this.EventTypeIdAttribute);
            if (element != null)
            {
                root.AppendChild(element);
            }
            element = document.CreateElement("description", this.DescriptionAttribute);
            if (element != null)
            {
                root.AppendChild(element);
            }
            element = document.CreateElement("default_duration", this.DefaultDurationAttribute);
            if (element != null)
            {
                root.AppendChild(element);
            }
            element = document.CreateElement("default_day_of_week", this.DefaultDowAttribute);
            if (element != null)
            {
                root.AppendChild(element);
            }
            element = document.CreateElement("default_start_time", this.DefaultStartTimeAttribute);
            if (element != null)
            {
                root.AppendChild(element);
            }
            element = document.CreateElement("default_end_time", this.DefaultEndTimeAttribute);
            if (element != null)
            {
                root.AppendChild(element);
            }
            element = document.CreateElement("allow_multiple", this.AllowMultipleAttribute);
            if (element != null)
            {
                root.AppendChild(element);
            }
            element = document.CreateElement("active_state", this.ActiveAttribute);
            if (element != null)
            {
                root.AppendChild(element);
            }
            element = document.CreateElement("display_order", this.DisplayOrderAttribute);
            if (element != null)
            {
                root.AppendChild(element);
            }
            // The root is returned without being appended to the document, so the caller decides
            // where it goes.
            return root;
        }

        #endregion
    }
}
