using System;
using System.Data;
using System.Resources;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Collection of event types
	/// </summary>
	public class EventTypes: AbstractCollection
	{
        /// <summary>
        /// Event Type codes
        /// </summary>
        public const string AcadYear = "AcadYear";
        /// <summary>
        /// The constant name and its value differ in spelling; lookups use the value.
        /// </summary>
        public const string AttSesion = "AttSession";
        public const string AttWeek = "AttWeek";
        public const string AttYear = "AttYear";
        public const string DayEvent = "Day";
        public const string Exams = "Exams";
        public const string ExamSession = "ExSeason";
        public const string FinancialYear = "FinYear";
        public const string HalfTerm = "Half-Term";
        public const string Holiday = "Holiday";
        public const string Inset = "Inset";
        public const string NonTeach = "Non-Teach";
        /// <summary>
        /// Held in the code column as "PublicHol", which is the value the code-based checks in
        /// EventType look for.
        /// </summary>
        public const string BankHoliday = "PublicHol";
        public const string StaffMeeting = "StaffMtg";
        public const string Term = "Term";
        public const string TermSession = "Term Sess";
        public const string TermClosure = "TrmClosure";
        public const string TimetableDay = "TTDay";
        public const string TimetablePeriod = "TTPeriod";
        public const string UserDefined = "User";
        public const string UserHours = "User Hours";

		public EventTypes(){}

		public EventTypes(DataTable table)
		{
			Load(table);
		}

		public void Load(DataTable table)
		{
			// Reloading replaces the contents rather than appending; an empty table leaves the
			// collection empty.
			this.Clear();
			foreach(DataRow row in table.Rows)			
				Add(new EventType(row));			
		}

        /// <summary>
        /// Create a collection holding the items of another collection
        /// </summary>
        public EventTypes(EventTypes valueToClone)
            : this()
        {
            // The new collection shares item instances with the source, so editing an item through
            // either collection changes both.
            foreach(EventType item in valueToClone.List) 
                this.Add(item); // NB adds reference not new object
        }

		/// <summary>
		/// Add EventType to the collection
		/// </summary>
		/// <param name="EventType"></param>
		public void Add(EventType EventType)
		{
			// The item is added before the count is read, so the first item with no order gets
			// DisplayOrder 1, the second gets 2, and so on.
			base.Add(EventType);

			// If no order on new item, default to making it
			// the bottom of the collection
            if (EventType.DisplayOrderAttribute.IsNull)
                EventType.DisplayOrder = base.Count;

		}

        /// <summary>
        /// Access collection by name
        /// </summary>
        public EventType this[string code]
        {
            get
            {
                // Returns null when no item has the code or when the match is not an EventType.
                return base.ItemByCode(code) as EventType;
            }
        }

        /// <summary>
        /// Sort By Display Order
        /// </summary>
        public void Sort()
        {
            // Uses EventType's IComparable, so the items end up in ascending DisplayOrder.
            base.InnerList.Sort();
        }
	}
}
