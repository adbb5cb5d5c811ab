/*
 * Three attendance session kinds with fixed integer values 0 to 2.
 */
namespace SYMETRO.Entities
{
	public enum AttendanceSession
	{
		Statutory = 0,
		Internal = 1,
		None = 2
	}
}
