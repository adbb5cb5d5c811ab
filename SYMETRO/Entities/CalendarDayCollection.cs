using System;
using System.Diagnostics;
using SYMETRO;
using SYMETRO.Entities;

namespace SYMETRO.Entities {
	/// <summary>
	/// Represents calendar. 
	/// </summary>
	public class CalendarDayCollection : System.Collections.CollectionBase {

		#region Constructors
		public CalendarDayCollection() {
		}
		#endregion

		#region Methods
		public int Add(CalendarDay item) {
			return List.Add(item);
		}
		/// <summary>
		/// Inserts a new item.
		/// </summary>
		/// <param name="index">Position in the list.</param>
		/// <param name="item">To insert.</param>
		public void Insert(int index, CalendarDay item) {
			List.Insert(index, item);
		}
		/// <summary>
		/// Removes an item.
		/// </summary>
		/// <param name="item">To remove.</param>
		public void Remove(CalendarDay item) {
			List.Remove(item);
		}
		/// <summary>
		/// Find index of an object.
		/// </summary>
		/// <param name="item">To find.</param>
		/// <returns>Index.</returns>
		public int IndexOf(CalendarDay item) {
			return List.IndexOf(item);
		}
		/// <summary>
		/// Find index of an object.
		/// </summary>
		/// <param name="date">Date.</param>
		/// <returns>Index.</returns>
		public int IndexOf(System.DateTime date) {
			// Dates must match exactly, time included, and Load only stores midnight dates.
			for (int i = 0; i < this.Count; i++) {
				if (this[i].Date == date) {
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Checks existence.
		/// </summary>
		/// <param name="item">Item.</param>
		/// <returns>Truth.</returns>
		public bool Contains(CalendarDay item) {
			return List.Contains(item);
		}
		/// <summary>
		/// Bulk copy to an array.
		/// </summary>
		/// <param name="array">Destination.</param>
		/// <param name="index">Index.</param>
		public void CopyTo(CalendarDay[] array, int index) {
			List.CopyTo(array, index);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Finds element by index.
		/// </summary>
		public CalendarDay this[int index] {
			get {
				return (CalendarDay)List[index];
			}
		}
		/// <summary>
		/// Finds element by date.
		/// </summary>
		public CalendarDay this[System.DateTime date] {
			get {
				// Find index first;
				int index = IndexOf(date);
				if (index >= 0) {
					return this[index];
				}
				// Null when no day has this date.
				return null;
			}
		}
		#endregion

		#region Functions

		/// <summary>
		/// Sorts collection.
		/// </summary>
		public void Sort() {
			InnerList.Sort();
		}
		/// <summary>
		/// Populates according to events.
		/// </summary>
		/// <param name="events">Events.</param>
		public void Load(EventInstances events) {
			// Start empty so that loading again does not add events to days from an earlier load.
			Clear();
			foreach (EventInstance item in events) {
				// Time of day is dropped, so an item from Monday 22:00 to Tuesday 01:00 lands on
				// both days.
				DateTime start = item.StartDate.Date, end = item.EndDate.Date;
				// Items ending on an earlier date than they start are skipped and create no day.
				if (start <= end) {
					// Has at least one event;
					int index = IndexOf(start);
					if (index < 0) {
						// Create a new one;
						index = Add(new CalendarDay(start));
					}
					this[index].Events.Add(item);
					// Add the rest days;
					DateTime next = start.AddDays(1);
					while (next <= end) {
						// Items whose type code is not User, ignoring case, skip the days in
						// between. A Monday to Thursday item shows on Monday and Thursday only,
						// while a User item shows on all four days.
						if (next < end && string.Compare(item.TypeCode, "User", true) != 0) {
							// Avoid memory waste, except the last day, which is displayed;
							next = next.AddDays(1);
							continue;
						}
						index = IndexOf(next);
						if (index < 0) {
							// Create a new one;
							index = Add(new CalendarDay(next));
						}
						this[index].Events.Add(item);
						next = next.AddDays(1);
					}
				}
			}
			// Sort ascending;
			Sort();
			// Each day's events are sorted once all items have been placed.
			foreach (CalendarDay day in this) {
				day.Events.Sort();
			}
		}
		#endregion

	}

}
