/*
 * Tracks the server-side GDPR delete job through stored procedures and keeps the latest view in
 * CurrentJob. GetRunningJob replaces CurrentJob with the running job, or with null when there is
 * none. UpdateCurrentJob refreshes the held job by its Id, or falls back to GetRunningJob when
 * none is held. StopRunningJob looks up the running job again before asking the database to stop
 * it.
 */
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;


namespace SYMETRO.Processes
{
	public class GdprDeleteProcess : ProcessBase
	{
		public GdprDeleteJob CurrentJob { get; set; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.gdpr_pix_job_control_get_running_job")]
		public GdprDeleteJob GetRunningJob()
		{
			IDbCommand Command = this.createDatabaseCommandFromAttribute();
			Command.CommandType = CommandType.StoredProcedure;
			DataTable results = Cache.CurrentDatabase.RetrieveDataTable(Command);
			if( results != null && results.Rows.Count > 0 )
			{
				CurrentJob = new GdprDeleteJob(results.Rows[0]);
			}
			else
			{
				CurrentJob = null;
			}

			return CurrentJob;
		}

		/// <summary>
		/// Copies only the progress and result fields onto the existing object, so anything holding
		/// that reference sees the update. If no row comes back, CurrentJob is left as it was.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.gdpr_pix_job_control_get_job")]
		public GdprDeleteJob UpdateCurrentJob()
		{
			if(CurrentJob == null)
			{
				CurrentJob = GetRunningJob();
			}
			else
			{
				IDbCommand Command = this.createDatabaseCommandFromAttribute();
				Command.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(Command, "@job_id", CurrentJob.Id);
				DataTable results = Cache.CurrentDatabase.RetrieveDataTable(Command);
				if(results.Rows.Count > 0)
				{
					GdprDeleteJob job = new GdprDeleteJob(results.Rows[0]);
					CurrentJob.DateFinished = job.DateFinished;
					CurrentJob.Status = job.Status;
					CurrentJob.PersonCount = job.PersonCount;
					CurrentJob.PersonTotal = job.PersonTotal;
					CurrentJob.ErrorMessage = job.ErrorMessage;
				}
			}
			return CurrentJob;
		}

		/// <summary>
		/// GetRunningJob overwrites CurrentJob first. CurrentJob is then cleared only when the
		/// delete in DeletePersonRoleData is not flagged as running.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.gdpr_pix_job_control_stop_running_job")]
		public void StopRunningJob(bool force = false, bool failed = false)
		{
			GdprDeleteJob job = GetRunningJob();
			if(job != null)
			{			
				IDbCommand Command = this.createDatabaseCommandFromAttribute();
				Command.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(Command, "@jobid", job.Id);
				Cache.CurrentDatabase.ExecuteNoResult(Command);
			}
			if(!Cache.GDPRStudentDeleteRunning)
				CurrentJob = null;
		}
	}
}
