/*
 * Five ordinal positions, First through Fourth and then Last, valued 0 to 4.
 */
namespace SYMETRO.Entities
{
	public enum DayOfWeekRecurrence
	{
		First = 0,
		Second = 1, 
		Third = 2, 
		Fourth = 3, 
		Last = 4
	}
}
