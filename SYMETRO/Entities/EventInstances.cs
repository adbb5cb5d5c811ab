/*
 * A typed, reference-holding collection of EventInstance objects: it loads them from DataTables,
 * sorts them by EventInstance's own ordering, and answers queries by type code, ID, date range and
 * all-day status. The loading constructors fill the list and then clear every item's change flags,
 * so Changed and ToXmlParameter(true) afterwards see only later edits. Query methods return new
 * sorted EventInstances holding the same objects, so editing an item from a result also edits it
 * here. Insert gives unsaved items temporary IDs from a per-collection counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities
{
    public class EventInstances : System.Collections.CollectionBase
    {
        /// <summary>
        /// Next temporary ID for Insert. It starts at -1 and counts down (-1, -2, -3...), so
        /// temporary IDs stay negative; Add does not use it.
        /// </summary>
        private int nextId = -1;

        public EventInstances()
        {
        }

        public EventInstances( DataTable table )
        {
            Load(table);
            // Without this, every freshly loaded row would count as changed.
            ClearChangedFlags();
        }
        
        public EventInstances(DataTable instanceTable, DataTable groupsTable)
        {
            Load(instanceTable, groupsTable);
            ClearChangedFlags();
        }

        /// <summary>
        /// Stops at the first changed item; an empty collection returns false.
        /// </summary>
        public bool Changed()
        {
            foreach (EventInstance instance in this)
            {
                if (instance.Changed())
                {
                    return true;
                }
            }
            return false;
        }

        public void ClearChangedFlags()
        {
            foreach( EventInstance instance in List )
            {
                instance.ClearChangeFlags();
            }
        }

        /// <summary>
        /// The new content holds the same object references as the source, in the source's order,
        /// with duplicates kept and no re-sort.
        /// </summary>
        public void Assign(EventInstances instancesToAssign, bool clearChangedFlags)
        {
            Clear();
            foreach (EventInstance instance in instancesToAssign)
            {
                Add(instance);
            }

            if (clearChangedFlags)
            {
                ClearChangedFlags();
            }
        }

        /// <summary>
        /// Appends at the end without sorting or giving a temporary ID; returns the new index.
        /// </summary>
        public int Add(EventInstance item)
        {
            return List.Add( item );
        }

        public void Add( EventInstances items )
        {
            foreach( EventInstance item in items )
            {
                // Contains checks this collection as it grows, so a duplicate inside items is also
                // added only once.
                if( !Contains( item ) )
                {
                    Add( item );
                }
            }
        }

        public void Insert(int index, EventInstance item)
        {
            // An index outside 0..Count is silently ignored; index == Count appends.
            if(( index >= 0 ) && ( index <= Count ))
            {
                // An ID of 0 marks an unsaved item, which takes the next negative temporary ID.
                if(item.ID == 0)
                {
                    item.ID = nextId;
                    nextId--;
                }
                List.Insert( index, item );
            }
        }
        
        public EventInstances GetEventsByTypeCode( string eventTypeCode )
        {
            EventInstances eventsByType = new EventInstances();

            foreach( EventInstance instance in List )
            {
                // Case-insensitive match on the event type's code; the result is sorted, so first
                // and last follow EventInstance's ordering.
                if( string.Compare( instance.EventType.Code, eventTypeCode, true )== 0 )
                {
                    eventsByType.Add(instance);
                }
            }

            eventsByType.Sort();
            return eventsByType;
        }
        
        public EventInstance GetLatest( string eventTypeCode )
        {
            EventInstances eventList = GetEventsByTypeCode(eventTypeCode);

            if( eventList.Count > 0 )
            {
                // Last item in sort order, or null when no event has this type.
                return eventList[eventList.Count - 1];
            }
            else
            {
                return null;
            }
        }

        public EventInstance GetEarliest( string eventTypeCode )
        {
            EventInstances itemList = GetEventsByTypeCode(eventTypeCode);

            if( itemList.Count > 0 )
            {
                return itemList[0];
            }
            else
            {
                return null;
            }
        }

        public void Remove(EventInstance item)
        {
            List.Remove( item );
        }
        
        public EventInstance Replace(int index, EventInstance newEventInstance)
        {
            // An index out of range throws from the indexer before anything is replaced.
            EventInstance oldEventinstance= this[index];
            List[index] = newEventInstance;
            return oldEventinstance;
        }
        
        public bool Replace(EventInstance eventInstance, EventInstance newEventInstance)
        {
            // Only the first matching occurrence is replaced; false means nothing changed.
            int index = IndexOf(eventInstance);

            if (index < 0)
                return false;

            List[index] = newEventInstance;
            return true;
        }

        public int IndexOf(EventInstance item)
        {
            return List.IndexOf( item );
        }

        public int IndexOf( int eventInstanceID )
        {
            // Linear search returning the first item with this ID, or -1.
            for (int i = 0; i < Count; i++)
            {
                if (eventInstanceID == this[i].ID)
                {
                    return i;
                }
            }
            return -1;
        }

        public int IndexOf( string eventTypeCode, string description )
        {
            for( int i = 0; i < Count; i++ )
            {
                // Both comparisons ignore case; this matches on TypeCode, not EventType.Code as
                // GetEventsByTypeCode does.
                if( string.Compare( this[i].TypeCode, eventTypeCode, true ) == 0
                    && string.Compare( this[i].Description, description, true ) == 0 )
                {
                    return i;
                }
            }
            return -1;
        }

        public bool Contains(EventInstance item)
        {
            return List.Contains( item );
        }

        public void CopyTo(EventInstance[] array, int index)
        {
            List.CopyTo( array, index );
        }
        
        public EventInstance this[int index]
        {
            get
            {
                return (EventInstance)List[index];
            }
        }
        
        /// <summary>
        /// Replaces all content but, unlike the constructors, leaves change flags set; call
        /// ClearChangedFlags afterwards if loaded rows should count as unchanged.
        /// </summary>
        public void Load(DataTable table)
        {
            Clear();
            foreach (DataRow row in table.Rows)
            {
                Add(new EventInstance(row));
            }
            Sort();
        }
        
        private void Load( DataTable instanceTable, DataTable groupsTable)
        {
            // Maps each event instance ID to its base group IDs, e.g. rows (5,1), (5,3), (7,2)
            // give {5: [1,3], 7: [2]}, so each EventInstance can pick up its groups when built.
            Dictionary<int, List<int>> groupIds = new Dictionary<int, List<int>>();

            // One pair of attribute objects is rebound for every row; their values are copied into
            // the map before the next row.
            IntegerAttribute eventInstanceID = new IntegerAttribute(InformationDomainEnum.None);
            IntegerAttribute baseGroupID = new IntegerAttribute(InformationDomainEnum.None);
            
            foreach (DataRow row in groupsTable.Rows)
            {
                SqlBinding.BindAttribute(row, "event_instance_id", eventInstanceID);
                SqlBinding.BindAttribute(row, "base_group_id", baseGroupID);
                List<int> list;
                if (!groupIds.TryGetValue(eventInstanceID.Value, out list))
                {
                    groupIds.Add(eventInstanceID.Value, new List<int>() { baseGroupID.Value } );
                }
                else 
                {
                    list.Add(baseGroupID.Value);
                }
            }

            Clear();
            foreach (DataRow row in instanceTable.Rows)
            {
                Add(new EventInstance(row, groupIds));
            }
            Sort();
        }

        public string ToXmlParameter( bool changedOnly )
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

            foreach( EventInstance instance in List )
            {
                // Reduces to: include every item when changedOnly is false, else only changed
                // ones.
                if(( changedOnly && instance.Changed())
                    || !changedOnly)
                {
                    xmlParameter.AppendData( instance.FieldValues() );
                }
            }
            // The field names give the column layout for the appended value rows.
            return( xmlParameter.XMLContent( EventInstance.GetFieldNames() ) );
        }

        public void Sort()
        {
            // Uses EventInstance's own comparison; items that are not comparable make this throw.
            this.InnerList.Sort();
        }

        public void SortDescending()
        {
            this.InnerList.Sort( EventInstance.GetDescendingComparer() );
        }

        public EventInstances GetEventsAt( DateTime startDate, DateTime endDate, EventTypes eventTypes )
        {
            EventInstances eventsAt = new EventInstances();

            foreach (EventInstance instance in this)
            {
                // Keeps timed events overlapping [startDate, endDate). For a 9:00–10:00 period:
                // 8:00–9:00 is dropped (ends at start), 10:00–11:00 is dropped (starts at end),
                // 8:30–9:30 is kept, and a zero-length 9:00–9:00 event is kept by the last clause.
                if (eventTypes.ItemByID(instance.EventTypeId) == null ||  // only interested in event types being displayed
                    instance.AllDayEvent ||  // exclude all day events
                    instance.StartDate >= endDate ||
                    (instance.EndDate <= startDate &&
                     !(instance.StartDate == instance.EndDate && instance.EndDate == startDate)))  // keep zero-length events starting at the start of the time period
                {
                    continue;
                }

                eventsAt.Add(instance);
            }

            eventsAt.Sort();
            return eventsAt;
        }

        public EventInstances GetAllDayEvents( EventTypes eventTypes )
        {
            EventInstances allDayEvents = new EventInstances();

            foreach (EventInstance instance in this)
            {
                // An event type missing from eventTypes hides the event.
                if (eventTypes.ItemByID(instance.EventTypeId) == null) // only interested in event types being displayed
                {
                    continue;
                }

                if (instance.AllDayEvent)
                {
                    allDayEvents.Add(instance);
                }
            }

            allDayEvents.Sort();
            return allDayEvents;
        }

        public int GetAllDayEventsCount( EventTypes eventTypes )
        {
            // Builds and sorts the whole filtered list just to count it.
            EventInstances allDayEvents = GetAllDayEvents( eventTypes );

            return allDayEvents.Count;
        }
    }
}
