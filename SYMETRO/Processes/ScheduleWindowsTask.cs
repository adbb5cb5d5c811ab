/*
 * Loads, edits, validates and saves one scheduled task through two stored procedures, after the
 * constructor checks that the process is available. Populate reads the task row into
 * ScheduledTaskEntity, unwraps the marker-delimited Base64 segment of its connection-string value
 * and parses the /N, /M, /O and /S switches into the domain, password, username and proxy fields.
 * Save does the reverse: it rebuilds that switch string, encodes and wraps it, and sends it with
 * the frequency, interval lists and HHMMSS times. Populate must run before Save or either Validate
 * method, since all of them dereference the entity it creates.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;

using SYMETRO.Entities;

namespace SYMETRO.Processes {
	public sealed class ScheduleWindowsTask : AbstractProcess {
		private ScheduledTask scheduledTaskEntity = null;
		public BAVLookup SubDay_FreqType_Hours;
		public BAVLookup SubDay_FreqType_Minutes;
		private string permissionMessage=string.Empty;
		private const Int32 START_GREATER_THAN_END = 1;
		private const Int32 START_EQUALS_TO_END = 0;
		private const string PROCESSNAME = "ScheduleWindowsTask";

		/// <summary>
		/// Runs once, before the class is first used, and adds the access-denied exception type to
		/// the shared registered list; Save catches that type on its own.
		/// </summary>
		static ScheduleWindowsTask() {
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionSqlAccessDenied));
		}

		public ScheduledTask ScheduledTaskEntity {
			get {
				return this.scheduledTaskEntity;
			}
		}

		public string PermissionMessage {
			get {
				return this.permissionMessage;
			}
		}

		/// <summary>
		/// The availability check comes first, so an unavailable process throws
		/// ProcessUnavailableException before any lookups are built.
		/// </summary>
		public ScheduleWindowsTask() {
			checkProcessPermission();

			this.fillLookups();
		}


		private void checkProcessPermission() {

			if (!Cache.ProcessAvailable(PROCESSNAME)) {
				throw new ProcessUnavailableException(PROCESSNAME);
			}
		}

		/// <summary>
		/// The labels "Hour(s)" and "Minute(s)" are the same strings that ValidateOccursEvery and
		/// Save compare against, so they must stay in step.
		/// </summary>
		private void fillLookups() {
			SubDay_FreqType_Hours = new BAVLookup(0,"Hour(s)"); ;
			SubDay_FreqType_Minutes = new BAVLookup(1,"Minute(s)");;
		}

		/// <summary>
		/// Only IDs above zero are loaded; for zero or a negative ID nothing happens and
		/// ScheduledTaskEntity keeps its previous value, which is null at first.
		/// </summary>
		public void Populate(IIDEntity task) {
			if (task.ID>0)
				this.Populate(task.ID);
		}

		[ DatabaseCommand("symetro.bav_pix_scheduledTask_populate")]
		public void Populate(Int32 bavTaskId) {
			string str ="";
			string conn = "";
			// create database command
			IDbCommand command = createDatabaseCommandFromAttribute("symetro.bav_pix_scheduledTask_populate");
			// add parameter
			DatabaseCommandCreator.addCommandParameter(command , "@bav_scheduled_task_id", bavTaskId );
			// indicate it's a stored proc
			command.CommandType = CommandType.StoredProcedure;
			int start; int end;
			// get database
			Database db = Cache.CurrentDatabase;
			// run it
			DataSet ds = new DataSet();
			ds = db.RetrieveDataSet(command);
			this.scheduledTaskEntity = new ScheduledTask(ds);
			// IndexOf gives -1 when the marker is missing, so start becomes 3; the start > 3 test
			// below therefore means "begin marker found".
			start = scheduledTaskEntity.Scheduledtask_enc_connection_stringAttribute.Value.IndexOf("TJFB") + 4;
			end = scheduledTaskEntity.Scheduledtask_enc_connection_stringAttribute.Value.IndexOf("TJFE");

			if (start > 3 && end > 0) {
				str = scheduledTaskEntity.Scheduledtask_enc_connection_stringAttribute.Value.Substring(start, end-start);
				conn = Encrypt64.base64Decode(str);
				// Swaps the whole marker-wrapped segment, markers included, for its decoded text,
				// so the parsing below sees plain switches.
				string enc = scheduledTaskEntity.Scheduledtask_enc_connection_stringAttribute.Value.Replace("TJFB" + str + "TJFE", conn);
				scheduledTaskEntity.Scheduledtask_enc_connection_stringAttribute.Value = enc;
			}
			// The switches are parsed after decoding; the change flags are cleared last, so the
			// load itself does not count as a user edit.
			string argString = this.splitOutCommandLineFromString(scheduledTaskEntity.Scheduledtask_enc_connection_stringAttribute.Value);
			this.processArguments(argString);
			scheduledTaskEntity.ClearChangeFlags();
		}


		/// <summary>
		/// Returns true on success, and also when access is denied, in which case PermissionMessage
		/// holds the reason; it returns false after reporting any other DatabaseException.
		/// </summary>
		[ DatabaseCommand("symetro.bav_pix_scheduledTask_save")]
		public Boolean Save(Int32 time) {
			// Reset on each call so that a message from an earlier save does not linger.
			this.permissionMessage = string.Empty;
			string connStringXML = "";
			Boolean success=false;
			DatabaseXMLParameter freqIntervalsList = getFreqIntervalXML();
			DatabaseXMLParameter timeIntervalsList = getTimeIntervalXML();
            //
            // The active time, the start time of a job, in a 24-hour clock format (HHMMSS). For example, 230000 = 11:00 P.M. and 000000 = 12:00
            // minute(s) after 12:00 AM
            Int32 subTime = convertTimeToInt(scheduledTaskEntity.FreqSubdayMin);
			// create database command
			IDbCommand command = createDatabaseCommandFromAttribute("symetro.bav_pix_scheduledTask_save");
			// add parameter
			DatabaseCommandCreator.addCommandParameter(command , "@bav_scheduled_task_id", scheduledTaskEntity.ScheduledTaskId );
			// add parameter
			DatabaseCommandCreator.addCommandParameter(command , "@freq_type_code", scheduledTaskEntity.FreqTypeCode );
			// add parameter
			DatabaseCommandCreator.addCommandParameter(command , "@freq_interval_code", scheduledTaskEntity.FreqIntervalCode );
			//
			if (scheduledTaskEntity.SqlJobId.Trim()=="")
			{
				DatabaseCommandCreator.addCommandParameter(command , "@sql_job_id", System.DBNull.Value);
			}
			else
			{
				DatabaseCommandCreator.addCommandParameter(command , "@sql_job_id", scheduledTaskEntity.SqlJobId);
			}
			//
			if (scheduledTaskEntity.JobActive==true)
			{
				DatabaseCommandCreator.addCommandParameter(command , "@job_active", "T");
			}
			else
			{
				DatabaseCommandCreator.addCommandParameter(command , "@job_active", "F");
			}
			//
			DatabaseCommandCreator.addCommandParameter(command , "@enc_username", Cache.CurrentUser.Login );
            // The switch order /N domain, /M password, /O username, /S proxy URL matches the order
            // processArguments reads them in Populate.
            string connString =  Cache.CurrentUser.Password + " /N" + scheduledTaskEntity.Scheduledtask_domain + " /M" + scheduledTaskEntity.Scheduledtask_password + " /O" + scheduledTaskEntity.Scheduledtask_username + " /S" + scheduledTaskEntity.Scheduledtask_proxyURL;
			connString = Encrypt64.base64Encode(connString);
			// The same begin and end markers that Populate searches for wrap the Base64 text.
			connStringXML = "TJFB" + connString + "TJFE";
			DatabaseCommandCreator.addCommandParameter(command , "@enc_password", connStringXML );
			// Each row holds two values, appended in getFreqIntervalXML in the same order as these
			// column names.
			DatabaseCommandCreator.addCommandParameter(command , "@freqInterval", freqIntervalsList.XMLContent(new string[] { "interval_id" , "bav_interval_id" }));
			DatabaseCommandCreator.addCommandParameter(command , "@timeInterval", timeIntervalsList.XMLContent(new string[] { "interval_id" }));
			//
			int endNum = 0;
			int startNum = convertTimeToInt(scheduledTaskEntity.StartTime);
			endNum = convertTimeToInt(scheduledTaskEntity.EndTime);
			// When this flag is false, the subday type is forced to "1" (at the specified time)
			// and the end time becomes 235959, the last second of the day in HHMMSS.
			if (ScheduledTaskEntity.ScheduledTaskFreqTypeAttribute.Value==false)
			{
				ScheduledTaskEntity.ScheduledOccursFreqType = "1";
				endNum = 235959;
			}
		    //
			// @freq_subday_type
			// 1 = At the specified time
			// 4 = minutes
			// 8 = hours
//When @freq_subday_type is 'minute(s)', @freq_subday_interval can be between 5 and 1440 minutes.
//When @freq_subday_type is 'hour(s)', @freq_subday_interval can be between 1 and 24 hour(s).
			DatabaseCommandCreator.addCommandParameter(command , "@freq_subday_type", ScheduledTaskEntity.ScheduledOccursFreqType =="1"?1:ScheduledTaskEntity.ScheduledOccursFreqType =="Minute(s)"?4:8 );
			DatabaseCommandCreator.addCommandParameter(command , "@freq_subday_interval", ScheduledTaskEntity.ScheduledOccursEvery);
			// The start time comes from the caller's argument, not from the entity.
			DatabaseCommandCreator.addCommandParameter(command , "@active_start_time", time );
			DatabaseCommandCreator.addCommandParameter(command , "@active_end_time", endNum);
			// indicate it's a stored proc
			command.CommandType = CommandType.StoredProcedure;
			// get database
			Database db = Cache.CurrentDatabase;
			// use a transaction
			DatabaseTransaction transaction = new DatabaseTransaction(db);
			// Access denied still commits and clears the change flags, so the caller sees success
			// and must check PermissionMessage; exceptions of other types are not caught here and
			// propagate after the transaction is disposed.
			try {
				db.RetrieveScalar(command);
				transaction.Commit();
				this.scheduledTaskEntity.ClearChangeFlags();
				success=true;
			} catch(DatabaseExceptionSqlAccessDenied ex) {
				transaction.Commit();
				permissionMessage = ex.Description;
				this.scheduledTaskEntity.ClearChangeFlags();
				success=true;
			}
			catch (DatabaseException ex) {
				Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error );
			}
			finally {
				if (transaction!=null) {
					transaction.Dispose();
				}
			}
			return success;
		}

		/// <summary>
		/// Packs a TimeSpan into HHMMSS; for example 14:05:30 gives 140000 + 500 + 30 = 140530.
		/// Days are ignored, so 1.02:00:00 gives 20000.
		/// </summary>
		public int convertTimeToInt(TimeSpan tm) {
			int hhmmss=0;
			hhmmss = tm.Hours*(10000);
			hhmmss = hhmmss + (tm.Minutes*100);
			hhmmss = hhmmss + tm.Seconds;
			return hhmmss;
		}

		/// <summary>
		/// Takes the text from "/P " up to three characters before "/D "; if either marker is
		/// missing or sits at position 0, the whole string is returned unchanged.
		/// </summary>
		private string splitOutCommandLineFromString(string fullconnectionString) {

			int start = fullconnectionString.IndexOf("/P ");
			int end = fullconnectionString.IndexOf("/D ");
			string 	argString = "";


			if (start > 0 && end > 0) {
				end = end - 3;
				int length = end - start;
				argString = fullconnectionString.Substring(start, length);
			} else {
				argString = fullconnectionString;
			}
			return argString;
		}

		/// <summary>
		/// Acts only when the text starts with "/P" in any case. Each later switch is searched for
		/// after the previous one, and each field is the trimmed text between two switches; the
		/// proxy URL runs to the end.
		/// </summary>
		private void processArguments(string arguments) {
			if ((arguments.Length > 1) && arguments.Substring(0,2).ToUpper() == "/P")
			{
				int n1 = arguments.IndexOf("/N");
				int start = arguments.IndexOf("/N");
				int mend = arguments.IndexOf("/M", start + 2);
				int oend = arguments.IndexOf("/O", mend + 2);
				int send = arguments.IndexOf("/S", oend + 2 );
				//
				if (n1 >= 0)
				{
					scheduledTaskEntity.Scheduledtask_domain = arguments.Substring(start + 2, mend - start - 2).Trim();
					scheduledTaskEntity.Scheduledtask_password = arguments.Substring(mend + 2, oend - mend - 2).Trim();
					scheduledTaskEntity.Scheduledtask_username = arguments.Substring(oend + 2, send - oend - 2).Trim();
					//
					scheduledTaskEntity.Scheduledtask_proxyURL = arguments.Substring(send + 2, arguments.Length - send - 2).Trim();

					// The proxy is marked unused only when all four parsed fields are empty; any
					// one non-empty field turns it on.
					if (scheduledTaskEntity.Scheduledtask_proxyURLAttribute.Value == "" && scheduledTaskEntity.Scheduledtask_usernameAttribute.Value == "" &&
						scheduledTaskEntity.Scheduledtask_passwordAttribute.Value == "" && scheduledTaskEntity.Scheduledtask_domainAttribute.Value == "")
					{
						scheduledTaskEntity.Scheduledtask_use_proxy = false;
					}
					else
					{
						scheduledTaskEntity.Scheduledtask_use_proxy = true;
					}
				}
			}
		}

		/// <summary>
		/// Rows are sent without telling new ones from updated ones; each row is the interval code
		/// followed by the interval ID.
		/// </summary>
		private DatabaseXMLParameter getFreqIntervalXML() {
			// Create XML parameter
			DatabaseXMLParameter freqIntervalList = new DatabaseXMLParameter();
			// Add all the frequency Intervals. We do not distinguish between new
			// rows and updated ones as the stored proc will cope with this.
			foreach(BAVFrequencyInterval freqInterval in this.scheduledTaskEntity.FreqIntervals)
			{
				freqIntervalList.AppendData(new object[] {  freqInterval.IntervalCode, freqInterval.IntervalId } );
			}
			return freqIntervalList;
		}

		private DatabaseXMLParameter getTimeIntervalXML() {
			// Create XML parameter
			DatabaseXMLParameter timeIntervalList = new DatabaseXMLParameter();
			// Add all the time Intervals. We do not distinguish between new
			// rows and updated ones as the stored proc will cope with this.
			foreach(BAVTimeInterval timeInterval in this.scheduledTaskEntity.TimeIntervals)
			{
				timeIntervalList.AppendData(new object[] {  timeInterval.IntervalCode } );
			}
			return timeIntervalList;
		}

		/// <summary>
		/// Returns an empty string when valid. Hours must be from 1 to 24 and minutes from 5 to
		/// 1440; an empty type with a value of 0 asks for input, and any other type, such as "1",
		/// passes.
		/// </summary>
		public string ValidateOccursEvery() {
			string strFreqError="";
			if (ScheduledTaskEntity.ScheduledOccursFreqTypeAttribute.Value=="Hour(s)") {
				if (ScheduledTaskEntity.ScheduledOccursEveryAttribute.Value>24 ||
					ScheduledTaskEntity.ScheduledOccursEveryAttribute.Value<1) {
					strFreqError="Occurs Every is not holding a valid value from 1 to 24 hours.";
				}
			} else if (ScheduledTaskEntity.ScheduledOccursFreqTypeAttribute.Value=="Minute(s)") {
				if (ScheduledTaskEntity.ScheduledOccursEveryAttribute.Value>1440 ||
					ScheduledTaskEntity.ScheduledOccursEveryAttribute.Value<5) {
					strFreqError="Occurs Every is not holding a valid value from 5 to 1440 Minutes.";
				}
			}  else if (scheduledTaskEntity.ScheduledOccursFreqTypeAttribute.Value == "" &&
				scheduledTaskEntity.ScheduledOccursEveryAttribute.Value == 0) {
				strFreqError = "Enter a valid value";
			}
			return strFreqError;
		}

		/// <summary>
		/// Flags the entry when the comparison returns exactly START_GREATER_THAN_END (1) or
		/// START_EQUALS_TO_END (0); an empty string means valid.
		/// </summary>
		public string ValidateTimes() {
			string strStartError = "";
			if (ScheduledTaskEntity.StartTimeAttribute.CompareTo(ScheduledTaskEntity.EndTimeAttribute)==START_GREATER_THAN_END
				|| ScheduledTaskEntity.StartTimeAttribute.CompareTo(ScheduledTaskEntity.EndTimeAttribute)==START_EQUALS_TO_END ) {
				strStartError = "Start time can not be Greater than or Equal to End Time.";
			}
			return strStartError;
        }
    }
}
