using System;
using System.Data;

namespace SYMETRO.Entities {
	/// <summary>
	/// Represents events collection.
	/// </summary>
	public class EventCollection : System.Collections.CollectionBase {

		#region Constructors
		public EventCollection() {
		}
		#endregion

		#region Methods
		/// <summary>
		/// Fills self.
		/// </summary>
		public void Load(DataTable table) {
			Clear();
			foreach (DataRow row in table.Rows) {
				Add(new Event(row));
			}
			// Rows are added in table order, then sorted by the events' own comparison.
			Sort();
		}
		/// <summary>
		/// Adds a new element.
		/// </summary>
		/// <param name="item">Element.</param>
		public int Add(Event item) {
			// Only an item without a display order gets one, its zero-based position, so the third
			// item added gets 2.
			if (item.DisplayOrderAttribute.IsNull) {
				// Initial assigning;
				item.DisplayOrder = this.Count;
			}
			return List.Add(item);
		}
		/// <summary>
		/// Inserts a new item.
		/// </summary>
		/// <param name="index">Position in the list.</param>
		/// <param name="item">To insert.</param>
		public void Insert(int index, Event item) {
			List.Insert(index, item);
			// Unlike Add, this numbering is one-based: inserting at index 2 gives display order 3.
			if (item.DisplayOrderAttribute.IsNull) {
				// Initial assigning; 1 based;
				item.DisplayOrder = index + 1;
			}
		}
		/// <summary>
		/// Removes an item.
		/// </summary>
		/// <param name="item">To remove.</param>
		public void Remove(Event item) {
			List.Remove(item);
		}
		/// <summary>
		/// Find index of an object.
		/// </summary>
		/// <param name="item">To find.</param>
		/// <returns>Index.</returns>
		public int IndexOf(Event item) {
			return List.IndexOf(item);
		}
		/// <summary>
		/// Find index of an object.
		/// </summary>
		/// <param name="eventID">Event ID.</param>
		/// <returns>Index.</returns>
		public int IndexOf(int eventID) {
			for (int i = 0; i < this.Count; i++) {
				if (this[i].ID == eventID) {
					return i;
				}
			}
			// -1 when no event has this ID.
			return -1;
		}
		/// <summary>
		/// Checks existence.
		/// </summary>
		/// <param name="item">Item.</param>
		/// <returns>Truth.</returns>
		public bool Contains(Event item) {
			return List.Contains(item);
		}
		/// <summary>
		/// Bulk copy to an array.
		/// </summary>
		/// <param name="array">Destination.</param>
		/// <param name="index">Index.</param>
		public void CopyTo(Event[] array, int index) {
			List.CopyTo(array, index);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Finds element by index.
		/// </summary>
		public Event this[int index] {
			get {
				return (Event)List[index];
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
		/// Gets an event.
		/// </summary>
		public Event GetEventByDescription(String typeCode, String description) {
			// Type code and description compare case-sensitively here, unlike the type lookup. The
			// first match wins, and null means none.
			foreach (Event daEvent in this) {
				if (String.Compare(daEvent.EventType.Code, typeCode) == 0 &&
					String.Compare(daEvent.Description, description) == 0) {
					return daEvent;
				}
			}
			return null;
		}
		/// <summary>
		/// Gets events by type code.
		/// </summary>
		/// <returns>Events.</returns>
		public EventCollection GetEventsByTypeCode(string typeCode) {
			EventCollection events = new EventCollection();
			foreach (Event item in this) {
				if (string.Compare(item.EventType.Code, typeCode, true) == 0) {
					// The same event objects are shared, not copied, so one without a display
					// order takes its position in this new list.
					events.Add(item);
				}
			}
			events.Sort();
			return events;
		}
		/// <summary>
		/// Checks if any entity has been changed.
		/// </summary>
		/// <returns>Truth.</returns>
		public bool Changed() {
			foreach (Event entity in this) {
				// Stops at the first changed event, and an empty collection reports no change.
				if (entity.Changed()) return true;
			}
			return false;
		}
		#endregion

	}

}
