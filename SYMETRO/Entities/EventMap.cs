using System;
using System.Collections;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for EventMap.
	/// </summary>
	public class EventMap
	{
		public EventMap()
		{
			// The placeholder spans the whole DB date range; isPlaceholder compares only those
			// dates, so any event with the same span would also be treated as one.
			eventPlaceholder = new EventInstance();
			eventPlaceholder.StartDate = Cache.DBMinDate;
			eventPlaceholder.EndDate = Cache.DBMaxDate;
		}

		
		public DateTime StartDate
		{
			get
			{
				return startDate;
			}
		}

		public DateTime EndDate
		{
			get
			{
				return endDate;
			}
		}

		public TimeSpan Interval
		{
			get
			{
				return interval;
			}
		}

		public void Populate( DateTime startDate, DateTime endDate, TimeSpan interval, EventInstances events, EventTypes eventTypesToShow )
		{
			this.startDate = startDate;
			this.endDate = endDate;
			this.interval = interval;

			// Populate may be called repeatedly; each slot list is rebuilt from the events.
			timeHash.Clear();

			// construct a mapping from the start time of the timespan to events occurring in that timespan
			for( DateTime i = StartDate; i <= EndDate; i += Interval )
			{
				timeHash[ i ] = events.GetEventsAt( i, i + Interval, eventTypesToShow );
			}

			foreach(EventInstance eInst in events)
			{
				// All-day events take no column; only shown types with timed spans are laid out.
				if(eventTypesToShow.ItemByID(eInst.EventTypeId)!=null && !( eInst.AllDayEvent))
				{
					eventsToResolve.Add(eInst);
				}
			}

			// Events still in the list count as movable by getNextEmptyPosition, so each is
			// removed only after it is placed.
			while(eventsToResolve.Count > 0)
			{
				resolveEventPosition(eventsToResolve[0]);
				eventsToResolve.RemoveAt(0);
			}
		}

		public int GetEventsCount( DateTime dateTime )
		{
			// The window grows to cover every event chained by overlap, so all parts of an
			// overlapping group report the same column count.
			DateTime startTime = adjustTime( getMinOverlappedTime( dateTime ) );
			DateTime endTime = adjustTime( getMaxOverlappedTime( dateTime ) );

			int maxPos = 0;
			for( DateTime i = startTime; i <= endTime; i += Interval )
			{
				EventInstances events = getEvents( i );
				if( events.Count > maxPos )
				{
					maxPos = events.Count;
				}
			}

			return maxPos;
		}

		public int GetEventPosition( EventInstance eventInstance )
		{
			EventInstances events = getEvents( eventInstance.StartDate );
			int position = events.IndexOf( eventInstance );
			return position;
		}

		private EventInstances getEvents( DateTime dateTime )
		{
			// The key must be a slot start, which adjustTime gives; a time outside the map is
			// clamped into it.
			return timeHash[ adjustTime( dateTime ) ] as EventInstances;
		}

		private DateTime adjustTime( DateTime dateTime )
		{
			// find greatest multiple of interval inside timespan
			TimeSpan ts = new TimeSpan( 0, 0, 0 );
			// Rounds down to a slot boundary: 09:40 with 30-minute slots gives 09:30.
			while( ts + Interval <= dateTime.TimeOfDay )
				ts += Interval;

			// the adjusted time
			DateTime ret = dateTime.Date + ts;

			// constrain adjusted time to lie within startDate/endDate
			if( StartDate <= ret && EndDate >= ret )
				return ret;
			else
				if( StartDate > ret )
				return StartDate;
			else
				return adjustTime( EndDate );
		}

		private void resolveEventPosition( EventInstance currEvent )
		{
			DateTime startTime = adjustTime( currEvent.StartDate );
			DateTime endTime = adjustTime( currEvent.EndDate );
			if( endTime < currEvent.EndDate )
				endTime += Interval;

			// initially try to move event up as far as it will go
			int pos = 0;

			// adjustment of position might move the thing out of sync, since other things already positioned will have got bumped down...
			bool ok = false;
			// Searches for the lowest column free in every slot the event covers; if any later
			// slot is taken at pos, the search restarts one column higher.
			do
			{
                // do a test... is there a space anywhere in the first interval that we can fill?
				EventInstances events = getEvents( startTime );
				pos = getNextEmptyPosition( events, pos );
				ok = false;
				for( DateTime t = startTime + Interval; t < endTime; t += Interval )
				{
					EventInstances moreEvents = getEvents( t );

					if( pos != getNextEmptyPosition( moreEvents, pos ) )
					{
						ok = true;
						++pos;
						break;
					}
				}
			}
			while( ok );

			// now move into position
			for( DateTime t = startTime; t < endTime; t += Interval )
			{
				EventInstances moreEvents = getEvents( t );

				// get current event position
				int currPos = moreEvents.IndexOf( currEvent );

				if( currPos != pos )
				{
					// remove event from current (maybe wrong) pos
					moreEvents.Replace( currPos, eventPlaceholder );

					// add space for target pos if necessary
					while( pos >= moreEvents.Count )
						moreEvents.Add( eventPlaceholder );

					// insert event at target pos
					if( isPlaceholder( moreEvents[ pos ] ) )
						moreEvents.Replace( pos, currEvent );
					else
						if( moreEvents[ pos ] != currEvent )
					{
						EventInstance occupyingEvent = moreEvents[ pos ];
						moreEvents.Replace( pos, currEvent );
						if(!isPlaceholder(occupyingEvent))
						{
							// A displaced event goes to the end of the list and is placed again
							// later if it is still waiting.
							moreEvents.Add( occupyingEvent );
						}
					}

					// clip end of events
					for( int clipPos = moreEvents.Count - 1; clipPos > 0; --clipPos )
					{
						if( ! isPlaceholder( moreEvents[ clipPos ] ) )
							break;
						moreEvents.RemoveAt( clipPos );
					}
				}
			}
		}

		private DateTime getMinOverlappedTime( DateTime dateTime )
		{
			DateTime minTime = dateTime;

			EventInstances events = getEvents( minTime );

			foreach( EventInstance i in events )
			{
				if( ! isPlaceholder( i ) )
					if( i.StartDate < minTime )
					minTime = i.StartDate;
			}

			// Repeats from the earlier start until no event in that slot reaches further back.
			if( minTime != dateTime )
				minTime = getMinOverlappedTime( minTime );

			return minTime;
		}

		private DateTime getMaxOverlappedTime( DateTime dateTime )
		{
			DateTime maxTime = dateTime;

			EventInstances events = getEvents( maxTime );

			foreach( EventInstance i in events )
			{
				if( ! isPlaceholder( i ) )
					if( i.EndDate > maxTime )
					maxTime = i.EndDate;
			}

			if( maxTime != dateTime )
				maxTime = getMaxOverlappedTime( maxTime );

			return maxTime;
		}

		private int getNextEmptyPosition( EventInstances events, int startPos )
		{
            if (startPos >= events.Count)
                return startPos;

			for( int i = startPos; i < events.Count; ++i )
			{
                    // Cells held by events not yet resolved can still move, so they count as free.
                    if( isPlaceholder( events[ i ] ) || eventsToResolve.IndexOf( events[ i ] ) >= 0 )
                        return i;
			}

			return events.Count;
		}

		private bool isPlaceholder( EventInstance eventInstance )
		{
			return eventInstance.StartDate == eventPlaceholder.StartDate &&
				eventInstance.EndDate == eventPlaceholder.EndDate;
		}

		Hashtable timeHash = new Hashtable();
		DateTime startDate;
		DateTime endDate;
		TimeSpan interval;
		EventInstances eventsToResolve = new EventInstances();
		readonly EventInstance eventPlaceholder = null;
	}
}
