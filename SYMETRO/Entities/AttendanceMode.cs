using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Class which holds information on an Attendance Mode.
	/// </summary>
	public class AttendanceMode : AbstractGroup
	{
		/// <summary>
		/// Attendance modes use the MISCELL base group type.
		/// </summary>
		public AttendanceMode(Int32 id, string des, string code) : base(BaseGroupTypeEnum.MISCELL)
		{
			this.BaseGroupID = id;
			this.Description = des;
			this.Code = code;
		}

		public AttendanceMode() : base(BaseGroupTypeEnum.MISCELL)
		{
		}


		public AttendanceMode(BaseGroupType type, DataRow row) : base(type, row)
		{
		}
    }
}
