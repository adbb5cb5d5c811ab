/*
 * Read-only contract exposing an event's start, end, text lines and timeline type.
 */
using System;

namespace SYMETRO.Entities
{
	public interface ITimelineEvent
	{
		DateTime StartDateTime {get;}
		DateTime	EndDateTime {get;}
		string[] EventInformation {get;}
		TimeLineEventTypeEnum EventActivityType {get;}
	}
}
