namespace SYMETRO.Entities
{
	/// <summary>
	/// Stores daily, weekly or monthly pattern for events with recurrence enabled.
	/// </summary>
	public enum RecurrencePattern
	{
		/// <summary>
		/// Explicit values keep stored patterns stable if members are reordered.
		/// </summary>
		Daily = 0,
		Weekly = 1,
		Monthly = 2
	}
}
