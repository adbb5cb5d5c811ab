/*
 * Loads the list of scheduled tasks with one stored procedure and exposes it as TasksEntity.
 */
using System.Data;
using System.Data.SqlClient;

using SYMETRO.Entities;

namespace SYMETRO.Processes {
	public sealed class ScheduleWindowsTaskBrowser : AbstractProcess {

		private Tasks tasksEntity;

		public SYMETRO.Entities.Tasks TasksEntity {
			get {
				return this.tasksEntity;
			}
		}

		public ScheduleWindowsTaskBrowser() {
		}

		[ DatabaseCommand("symetro.bav_pix_Task_Populate") ]
		public void Search() {
			IDbCommand command = createDatabaseCommandFromAttribute("symetro.bav_pix_Task_Populate");
			command.CommandType = CommandType.StoredProcedure;
			DataTable dt = Cache.CurrentDatabase.RetrieveDataTable(command);
			this.tasksEntity = new Tasks(dt.Rows);
		}
	}
}
