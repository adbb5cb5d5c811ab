/*
 * Holds a student and one of its CTF attendance history records, both given to the constructor and
 * exposed read-only, with no loading or saving here.
 */
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	public class EditCTFAttendanceHistory : AbstractProcess
	{
		private Student student;
		private CTFAttendanceHistory attendanceHistory;

		public Student Student
		{
			get
			{
				return student;
			}
		}

		public CTFAttendanceHistory AttendanceHistory
		{
			get
			{
				return attendanceHistory;
			}
		}

		public EditCTFAttendanceHistory( Student student, CTFAttendanceHistory attendanceHistory )
		{
		    this.student = student;
		    this.attendanceHistory = attendanceHistory;
		}
	}
}
