/*
 * Loads attendance modes from a table into a typed collection under the MISCELL group type, and
 * offers typed lookups by position or by code.
 */
using System.Data;
/// <summary>
/// Class which holds information on Attendance Modes.
/// </summary>
namespace SYMETRO.Entities
{
    public class AttendanceModes : AbstractGroups
    {
        public AttendanceModes(DataTable table) : base(BaseGroupTypeEnum.MISCELL)
        {
            foreach (DataRow row in table.Rows)
            {
                this.Add(new AttendanceMode(this.BaseGroupType, row));
            }
        }

        public void Add(AttendanceMode group)
        {
            base.Add(group);
        }

        public new AttendanceMode Item(int index)
        {
            return (AttendanceMode) base.Item(index);
        }

        /// <summary>
        /// The cast throws if the item found under that code is not an AttendanceMode.
        /// </summary>
        public new AttendanceMode Item(string code)
        {
            return (AttendanceMode) base.ItemByCode(code);
        }
    }
}
