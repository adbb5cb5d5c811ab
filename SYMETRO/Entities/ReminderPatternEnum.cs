namespace SYMETRO.Entities
{
	/// <summary>
	/// A list of all the ways the events can be reminded. Used for
	/// displaying in the drop down menu in Event Management.
	/// </summary>
	public enum ReminderPatternEnum
	{
		/// <summary>
		/// None is 0, so an unset value means no reminder.
		/// </summary>
		None		= 0,
		Day			= 1,
		Week		= 2,
		Fortnight	= 3
	}
}
