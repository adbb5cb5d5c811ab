namespace SYMETRO.Entities
	{
	/// <summary>
	/// this enum represents a timetable's state. should be used where a timetable contains many 
	/// events, some of which are evaluated true, others of which are not.
	/// </summary>
	public enum TimetableState
	{
		/// <summary>
		/// Full, Partial and None describe how many of a timetable's events are evaluated true.
		/// </summary>
		Full = 0,
		Partial = 1,
		None = 2
	}
}
