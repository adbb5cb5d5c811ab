namespace SYMETRO.Entities
	{
	/// <summary>
	/// Values represent this School instance's sessional state.
	/// </summary>
	public enum SchoolState
	{
		/// <summary>
		/// Open instance: Represents all times that are non-holidays-or-weekdays.
		/// </summary>
		Open = 0,
		/// <summary>
		/// Closed instance: Represents all times that are holidays-or-weekdays.
		/// </summary>
		Closed = 1,
		/// <summary>
		/// Partial instance: Represents all times that are the end of rotation.
		/// </summary>
		Partial = 2
	}
}
