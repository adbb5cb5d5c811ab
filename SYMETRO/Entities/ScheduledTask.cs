using System;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// <para>This entity class represents scheduled task within system.</para>
    /// </summary>
    /// <remarks>
    /// <para>&#160;</para>
    /// </remarks>
    public class ScheduledTask : IValidateable, IIDEntity
    {
        /// <summary> 
        /// <para>
        /// Detail about the tasks created on startup
        /// </para>
        /// </summary>
        private const int TABLE_TASK_DETAIL = 0;
        /// <summary> 
        /// <para>
        /// List of times at which the job scheduler should start the jobs
        /// </para>
        /// </summary>
        private const int TABLE_TIME_INTERVALS = 1;
        /// <summary> 
        /// <para>
        /// Encrypted connection string to the company site's database server
        /// </para>
        /// </summary>
        private const int TABLE_CONNECTION_STRING = 2;
        /// <summary> 
        /// <para>
        /// Default settings for proxy, username, login details to be used when talking to simsdotnet proxy service.
        /// </para>
        /// </summary>
        private const int TABLE_SYMETRO_PROXY_SERVICE = 3;
        
        
        /// <summary> 
        /// <para>
        /// Default name of the task
        /// </para>
        /// </summary>
        private const string TASK_NAME = "Bulk Address Validation";

        // Constants for the column names used here
        /// <summary> 
        /// <para>
        /// Column name bav scheduled task id
        /// </para>
        /// </summary>
        private const string BAV_SCHEDULED_TASKID = "bav_scheduled_task_id";
        /// <summary> 
        /// <para>
        /// Column name freq type code
        /// </para>
        /// </summary>
        private const string FREQ_TYPE_CODE = "freq_type_code";
        /// <summary> 
        /// <para>
        /// Column name freq interval code
        /// </para>
        /// </summary>
        private const string FREQ_INTERVAL_CODE = "freq_interval_code";
        /// <summary> 
        /// <para>
        /// Column name freq subday min
        /// </para>
        /// </summary>
        private const string FREQ_SUBDAY_MIN = "freq_subday_min";
        /// <summary> 
        /// <para>
        /// Column name sql job id
        /// </para>
        /// </summary>
        private const string SQL_JOB_ID = "sql_job_id";
        /// <summary> 
        /// <para>
        /// Column name job active
        /// </para>
        /// </summary>
        private const string JOB_ACTIVE = "job_active";
        /// <summary> 
        /// <para>
        /// Column name scheduled at
        /// </para>
        /// </summary>
        private const string SCHEDULED_AT = "scheduled_at";
        /// <summary> 
        /// <para>
        /// Column name freq subday interval
        /// </para>
        /// </summary>
        private const string FREQ_SUBDAY_INTERVAL = "freq_subday_interval";
        /// <summary> 
        /// <para>
        /// Column name freq subday type
        /// </para>
        /// </summary>
        private const string FREQ_SUBDAY_TYPE = "freq_subday_type";
        /// <summary> 
        /// <para>
        /// Column name active start time
        /// </para>
        /// </summary>
        private const string ACTIVE_START_TIME = "active_start_time";
        /// <summary> 
        /// <para>
        /// Column name active end time
        /// </para>
        /// </summary>
        private const string ACTIVE_END_TIME = "active_end_time";
        /// <summary> 
        /// <para>
        /// Column name enc connection string
        /// </para>
        /// </summary>
        private const string ENC_CONNECTION_STRING = "enc_connection_string";
        /// <summary> 
        /// <para>
        /// Column name proxy uri
        /// </para>
        /// </summary>
        private const string PROXY_URI_STRING = "proxy_uri";
        /// <summary> 
        /// <para>
        /// Column name default user
        /// </para>
        /// </summary>
        private const string DEFAULT_USER_STRING = "default_user";
        /// <summary> 
        /// <para>
        /// Column name default domain
        /// </para>
        /// </summary>
        private const string DEFAULT_DOMAIN_STRING = "default_domain";

        //To store the values of BAVScheduledTask table and SQL Agent Job
        private IntegerAttribute scheduledTaskId = new IntegerAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        private IntegerAttribute freqTypeCode = new IntegerAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        private IntegerAttribute freqIntervalCode = new IntegerAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        /// <summary>
        /// Time attributes here cover one day, from 00:00:00 to 23:59:59 inclusive.
        /// </summary>
        private TimeAttribute freqSubdayMin = new TimeAttribute(new TimeSpan(0, 0, 0), new TimeSpan(23, 59, 59), InformationDomainEnum.WRITE_IN_32_BIT);
        private StringAttribute sqlJobId = new StringAttribute(false, InformationDomainEnum.WRITE_IN_32_BIT);
        private BoolAttribute jobActive = new BoolAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        private EntityCollectionAttribute freqIntervals = new EntityCollectionAttribute(InformationDomainEnum.WRITE_IN_32_BIT, new AbstractCollectionReference(BAVCache.BAVFrequencyInterval));
        private EntityCollectionAttribute timeIntervals = new EntityCollectionAttribute(InformationDomainEnum.WRITE_IN_32_BIT, new AbstractCollectionReference(BAVCache.BAVTimeInterval));
        private StringAttribute scheduledAt = new StringAttribute(false, InformationDomainEnum.WRITE_IN_32_BIT);
        private IntegerAttribute scheduledOccursEvery = new IntegerAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        private StringAttribute scheduledOccursFreqType = new StringAttribute(false, InformationDomainEnum.WRITE_IN_32_BIT);
        private TimeAttribute activeStartTime = new TimeAttribute(new TimeSpan(0, 0, 0), new TimeSpan(23, 59, 59), InformationDomainEnum.WRITE_IN_32_BIT);
        private TimeAttribute activeEndTime = new TimeAttribute(new TimeSpan(0, 0, 0), new TimeSpan(23, 59, 59), InformationDomainEnum.WRITE_IN_32_BIT);
        private BoolAttribute scheduled_task_freq_type = new BoolAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        private StringAttribute scheduledtask_username = new StringAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        private StringAttribute scheduledtask_password = new StringAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        private BoolAttribute change_user = new BoolAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        private StringAttribute scheduledtask_domain = new StringAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        private StringAttribute scheduledtask_proxyURL = new StringAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        private BoolAttribute scheduledtask_use_proxy = new BoolAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        private StringAttribute scheduledtask_enc_connection_string = new StringAttribute(InformationDomainEnum.WRITE_IN_32_BIT);

        /// <summary>
        /// <para>Initialises a new instance of the <c>scheduled task</c> class.</para>
        /// </summary>
        public ScheduledTask()
        { }

        /// <summary>
        /// <para>Initialises a new instance of the <c>scheduled task</c> class using a dataset.</para>
        /// </summary>
        /// <param name="dataSet">
        /// dataSet to be used to populate scheduled task object.
        /// </param>
        public ScheduledTask(DataSet dataSet)
        {
            Populate(dataSet);
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Scheduled Task Id</c> object.</para>
        /// </summary>
        public IntegerAttribute ScheduledTaskIdAttribute
        {
            get { return scheduledTaskId; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Frequency Type Code</c> object.</para>
        /// </summary>
        public IntegerAttribute FreqTypeCodeAttribute
        {
            get { return freqTypeCode; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Frequency Interval Code</c> object.</para>
        /// </summary>
        public IntegerAttribute FreqIntervalCodeAttribute
        {
            get { return freqIntervalCode; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Minimum threshold for the running job</c> object.</para>
        /// </summary>
        public TimeAttribute FreqSubdayMinAttribute
        {
            get { return freqSubdayMin; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Current Job Id</c> object.</para>
        /// </summary>
        public StringAttribute SqlJobIdAttribute
        {
            get { return sqlJobId; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Job Active</c> object.</para>
        /// </summary>
        public BoolAttribute JobActiveAttribute
        {
            get { return jobActive; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Date</c> object.</para>
        /// </summary>
        public StringAttribute ScheduledAtAttribute
        {
            get { return scheduledAt; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>BAVFrequencyIntervals</c> object.</para>
        /// </summary>
        public EntityCollectionAttribute FreqIntervalsAttribute
        {
            get { return freqIntervals; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>BAVTimeIntervals</c> object.</para>
        /// </summary>
        public EntityCollectionAttribute TimeIntervalsAttribute
        {
            get { return timeIntervals; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Job Occurs Every value in days / no.of times / weeks / months</c> object.</para>
        /// </summary>
        public IntegerAttribute ScheduledOccursEveryAttribute
        {
            get { return scheduledOccursEvery; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Job Occurs Freq Type like daily / weekly</c> object.</para>
        /// </summary>
        public StringAttribute ScheduledOccursFreqTypeAttribute
        {
            get { return scheduledOccursFreqType; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Job Task Active Time StartTime</c> object.</para>
        /// </summary>
        public TimeAttribute StartTimeAttribute
        {
            get { return activeStartTime; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Job Task Active Time End Time</c> object.</para>
        /// </summary>
        public TimeAttribute EndTimeAttribute
        {
            get { return activeEndTime; }
        }

        public BoolAttribute ScheduledTaskFreqTypeAttribute
        {
            get { return scheduled_task_freq_type; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Process User, Is set to default or changed?</c> object.</para>
        /// </summary>
        public BoolAttribute Change_userAttribute
        {
            get { return change_user; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Process user name, Entered by administrator / read from database</c> object.</para>
        /// </summary>
        public StringAttribute Scheduledtask_usernameAttribute
        {
            get { return scheduledtask_username; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Process user password, Entered by administrator / read from database</c> object.</para>
        /// </summary>
        public StringAttribute Scheduledtask_passwordAttribute
        {
            get { return scheduledtask_password; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Service proxy uses, Set / new / update previous</c> object.</para>
        /// </summary>
        public BoolAttribute Scheduledtask_use_proxyAttribute
        {
            get { return scheduledtask_use_proxy; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Process User domain name, Entered by administrator / read from database</c> object.</para>
        /// </summary>
        public StringAttribute Scheduledtask_domainAttribute
        {
            get { return scheduledtask_domain; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Service proxy URL of symetro.net</c> object.</para>
        /// </summary>
        public StringAttribute Scheduledtask_proxyURLAttribute
        {
            get { return scheduledtask_proxyURL; }
        }

        /// <summary>
        /// <para>Getter for the instance of the <c>Encrypted connection string for all company database, displayed on startup, no setter required</c> object.</para>
        /// </summary>
        public StringAttribute Scheduledtask_enc_connection_stringAttribute
        {
            get { return scheduledtask_enc_connection_string; }
        }

        /// <summary>
        /// <para>Gets scheduled task id of the scheduled task instance.</para>
        /// </summary>
        /// <value>The ID value of the scheduled task.</value>
        public int ScheduledTaskId
        {
            get { return scheduledTaskId.Value; }
            set { scheduledTaskId.Value = value; }
        }

        /// <summary>
        /// <para>Gets task frequency type of the scheduled task instance.</para>
        /// </summary>
        /// <value>The Task frequency type of the scheduled task.</value>
        public int FreqTypeCode
        {
            get { return freqTypeCode.Value; }
            set { freqTypeCode.Value = value; }
        }

        /// <summary>
        /// <para>Gets scheduled task frequency code interval of the scheduled task instance.</para>
        /// </summary>
        /// <value>The scheduled task frequency interval of the scheduled task.</value>
        public int FreqIntervalCode
        {
            get { return freqIntervalCode.Value; }
            set { freqIntervalCode.Value = value; }
        }

        /// <summary>
        /// <para>Gets Task frequency sub day min of the scheduled task instance.</para>
        /// </summary>
        /// <value>The current job threshhold value of the scheduled task.</value>
        public TimeSpan FreqSubdayMin
        {
            get { return freqSubdayMin.Value; }
            set { freqSubdayMin.Value = value; }
        }

        /// <summary>
        /// <para>Gets sql job id of the scheduled task instance.</para>
        /// </summary>
        /// <value>The SQL Job ID of the scheduled task.</value>
        public string SqlJobId
        {
            get { return sqlJobId.Value; }
            set { sqlJobId.Value = value; }
        }

        /// <summary>
        /// <para>Gets sql job Active value of the scheduled task instance.</para>
        /// </summary>
        /// <value>The SQL Job value of the scheduled task.</value>
        public bool JobActive
        {
            get { return jobActive.Value; }
            set { jobActive.Value = value; }
        }

        /// <summary>
        /// <para>Gets and sets scheduled at date for the Job instance.</para>
        /// </summary>
        /// <value>The scheduled at Date of the scheduled task for Job.</value>
        public string ScheduledAt
        {
            get { return scheduledAt.Value; }
            set { scheduledAt.Value = value; }
        }

        /// <summary>
        /// <para>Gets frequency intervals of the scheduled task instance.</para>
        /// </summary>
        /// <value>The frequency intervals of the scheduled task.</value>
        public BAVFrequencyIntervals FreqIntervals
        {
            get { return freqIntervals.Value as BAVFrequencyIntervals; }
            set { freqIntervals.Value = value; }
        }

        /// <summary>
        /// <para>Gets time intervals of the scheduled task instance.</para>
        /// </summary>
        /// <value>The time intervals of the scheduled task.</value>
        public BAVTimeIntervals TimeIntervals
        {
            get { return timeIntervals.Value as BAVTimeIntervals; }
            set { timeIntervals.Value = value; }
        }

        /// <summary>
        /// <para>Gets days/weeks/months to be scheduled between Job Executions in instance.</para>
        /// </summary>
        /// <value>The Task Called after every days / day of week selected / day of month selected.</value>
        public int ScheduledOccursEvery
        {
            get { return scheduledOccursEvery.Value; }
            set { scheduledOccursEvery.Value = value; }
        }

        /// <summary>
        /// <para>Gets the type of days/weeks/months to be scheduled between Job Executions in instance.</para>
        /// </summary>
        /// <value>The Task Called set to daily / every day of the week selected / day of the month selected.</value>
        public string ScheduledOccursFreqType
        {
            get { return scheduledOccursFreqType.Value; }
            set { scheduledOccursFreqType.Value = value; }
        }

        /// <summary>
        /// <para>Gets start time interval at which the job has to start in instance.</para>
        /// </summary>
        /// <value>The Time at which the Task should start for the Job to run.</value>
        public TimeSpan StartTime
        {
            get { return activeStartTime.Value; }
            set { activeStartTime.Value = value; }
        }

        /// <summary>
        /// <para>Gets end time interval at which the job has to end in instance.</para>
        /// </summary>
        /// <value>The Time at which the Task should end for the Job to end.</value>
        public TimeSpan EndTime
        {
            get { return activeEndTime.Value; }
            set { activeEndTime.Value = value; }
        }

        /// <summary>
        /// <para>Gets frequency type of the scheduled task instance.</para>
        /// </summary>
        /// <value>Whether the frequency type is setting in BAV Scheduled Task for Windows</value>
        public bool ScheduledTaskFreqType
        {
            get { return scheduled_task_freq_type.Value; }
            set { scheduled_task_freq_type.Value = value; }
        }

        /// <summary>
        /// <para>Gets whether the user wants to change the user and service proxy in instance.</para>
        /// </summary>
        /// <value>User have to change the user name and service proxy.
        /// This attribute checks whether the user has to change the default values.</value>
        public bool Change_user
        {
            get { return change_user.Value; }
            set { change_user.Value = value; }
        }

        /// <summary>
        /// <para>Gets scheduled task username of the scheduled task used by task scheduler to login.</para>
        /// </summary>
        /// <value>The scheduled task username if the user wants to change.
        /// The user name in the instance that the scheduled task use by default.</value>
        public string Scheduledtask_username
        {
            get { return scheduledtask_username.Value; }
            set { scheduledtask_username.Value = value; }
        }

        /// <summary>
        /// <para>Gets scheduled task username of the scheduled task used by task scheduler to login.</para>
        /// </summary>
        /// <value>The scheduled task password if the user wants to change.
        /// The password in the instance that the scheduled task use by default.</value>
        public string Scheduledtask_password
        {
            get { return scheduledtask_password.Value; }
            set { scheduledtask_password.Value = value; }
        }

        /// <summary>
        /// <para>Gets whether the proxy need to change.</para>
        /// </summary>
        /// <value>True if the service proxy need to change .And False if it is set by default.</value>
        public bool Scheduledtask_use_proxy
        {
            get { return scheduledtask_use_proxy.Value; }
            set { scheduledtask_use_proxy.Value = value; }
        }

        /// <summary>
        /// <para>Gets scheduled task domain of the scheduled task used by task scheduler to login if it is able to login.</para>
        /// </summary>
        /// <value>The scheduled task user domain if it is able to login.
        /// The user domain in the instance that the scheduled task use by default.</value>
        public string Scheduledtask_domain
        {
            get { return scheduledtask_domain.Value; }
            set { scheduledtask_domain.Value = value; }
        }

        /// <summary>
        /// <para>Gets Symetro.net service proxy URL punches hole to the receive the bav output of the company.</para>
        /// </summary>
        /// <value>The service proxy URL of the scheduled task if it will change.
        /// The service proxy URL in the instance that the scheduled task will punch retrieve by default.</value>
        public string Scheduledtask_proxyURL
        {
            get { return scheduledtask_proxyURL.Value; }
            set { scheduledtask_proxyURL.Value = value; }
        }

        /// <summary>
        /// <para>Gets encrypted connection string to display all the order schools.</para>
        /// </summary>
        /// <value>The connection string to the company site's database.
        /// The encrypted connection string in the instance that the scheduled task will display by default.</value>
        public string Scheduledtask_enc_connection_string
        {
            get { return scheduledtask_enc_connection_string.Value; }
            set { scheduledtask_enc_connection_string.Value = value; }
        }

        /// <summary>
        /// <para>Gets description of the scheduled task instance.</para>
        /// </summary>
        ///
        /// <value>The description of the scheduled task.</value>
        public string Description
        {
            // A fixed name, the same for every instance and never read from the data.
            get { return TASK_NAME; }
        }

        /// <summary>
        /// Shares its storage with ScheduledTaskId, so setting either one changes both.
        /// </summary>
        public int ID
        {
            get { return ScheduledTaskId; }
            set { scheduledTaskId.Value = value; }
        }

        /// <summary>
        /// <para>Validates the field.</para>
        /// </summary>
        ///
        /// <returns>
        /// <para>The validation status of attributes.</para>
        /// </returns>
        public virtual bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }

        /// <summary>
        /// <para>Determines if there is any change in the instance attributes.</para>
        /// </summary>
        ///
        /// <returns>
        /// <para>True if chanage are made; false otherwise.</para>
        /// </returns>
        public virtual bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        /// <summary>
        /// <para>Undo attribute changes.</para>
        /// </summary>
        public virtual void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }

        /// <summary>
        /// <para>Clears attribute change flags.</para>
        /// </summary>
        public virtual void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// <para>Popuates the scheduled task details from the dataset.</para>
        /// </summary>
        /// <param name="dataSet">
        /// <para>The dataset object.</para>
        /// </param>
        public void Populate(DataSet dataSet)
        {
            // Order matters: PopulateSchedule reads FreqIntervalCode, which is bound only in
            // PopulateTask. Tables 0, 2 and 3 must each have at least one row, or Rows[0] throws.
            // Only the first row of each is read.
            PopulateTask(dataSet.Tables[TABLE_TASK_DETAIL].Rows[0]);
            PopulateSchedule(FreqIntervalCode);
            // Every row of the time interval table is passed on, so an empty table gives an empty
            // interval collection rather than an error.
            PopulateTime(dataSet.Tables[TABLE_TIME_INTERVALS].Rows);
            PopulateEncryptedConnectionString(dataSet.Tables[TABLE_CONNECTION_STRING].Rows[0]);
            PopulateSymetroDefaultProxySetting(dataSet.Tables[TABLE_SYMETRO_PROXY_SERVICE].Rows[0]);
        }

        /// <summary>
        /// <para>Popuates scheduled task details from a data row.</para>
        /// </summary>
        /// <param name="row">
        /// <para>The data row object.</para>
        /// </param>
        public void PopulateTask(DataRow row)
        {
            SqlBinding.BindAttribute(row, BAV_SCHEDULED_TASKID, ScheduledTaskIdAttribute);
            SqlBinding.BindAttribute(row, FREQ_INTERVAL_CODE, FreqIntervalCodeAttribute);
            // freq_subday_min goes into a TimeAttribute limited to 00:00:00..23:59:59, so a longer
            // span makes the task fail validation.
            SqlBinding.BindAttribute(row, FREQ_SUBDAY_MIN, FreqSubdayMinAttribute);
            SqlBinding.BindAttribute(row, SQL_JOB_ID, SqlJobIdAttribute);
            SqlBinding.BindAttribute(row, JOB_ACTIVE, JobActiveAttribute);
            SqlBinding.BindAttribute(row, FREQ_TYPE_CODE, FreqTypeCodeAttribute);
            SqlBinding.BindAttribute(row, SCHEDULED_AT, ScheduledAtAttribute);
            // These columns bind to attributes whose names differ from the columns:
            // freq_subday_interval fills ScheduledOccursEvery and freq_subday_type fills
            // ScheduledOccursFreqType.
            SqlBinding.BindAttribute(row, FREQ_SUBDAY_INTERVAL, ScheduledOccursEveryAttribute);
            SqlBinding.BindAttribute(row, FREQ_SUBDAY_TYPE, ScheduledOccursFreqTypeAttribute);
            SqlBinding.BindAttribute(row, ACTIVE_START_TIME, StartTimeAttribute);
            SqlBinding.BindAttribute(row, ACTIVE_END_TIME, EndTimeAttribute);
            // Any task loaded from the database is marked with this flag set to true; a task built
            // with the empty constructor keeps the attribute's default.
            ScheduledTaskFreqType = true;
        }

        /// <summary>
        /// <para>Popuates encrypted connection string from a data row.</para>
        /// </summary>
        /// <param name="row">
        /// <para>The data row object.</para>
        /// </param>
        public void PopulateEncryptedConnectionString(DataRow row)
        {
            // The value is stored exactly as read; nothing here decrypts it.
            SqlBinding.BindAttribute(row, ENC_CONNECTION_STRING, Scheduledtask_enc_connection_stringAttribute);
        }

        /// <summary>
        /// <para>Popuates proxy settings from a data row.</para>
        /// </summary>
        /// <param name="row">
        /// <para>The data row object.</para>
        /// </param>
        public void PopulateSymetroDefaultProxySetting(DataRow row)
        {
            // Only the proxy URL, user and domain come from the defaults row. The password and the
            // use-proxy and change-user flags stay unset after loading.
            SqlBinding.BindAttribute(row, PROXY_URI_STRING, Scheduledtask_proxyURLAttribute);
            SqlBinding.BindAttribute(row, DEFAULT_USER_STRING, Scheduledtask_usernameAttribute);
            SqlBinding.BindAttribute(row, DEFAULT_DOMAIN_STRING, Scheduledtask_domainAttribute);
        }

        /// <summary>
        /// <para>Gets the scheduled task frequency days detail.</para>
        /// </summary>
        /// <param name="freqIntervalCode">
        /// <para>The freq interval code, this indicates the days that the bav process runs.</para>
        /// </param>
        public void PopulateSchedule(int freqIntervalCode)
        {
            // Replaces the collection each time, so calling this again discards any frequency
            // interval edits made since.
            FreqIntervals = new BAVFrequencyIntervals(freqIntervalCode);
        }

        /// <summary>
        /// <para>Popuates scheduled task details from the dataset rows.</para>
        /// </summary>
        /// <param name="rows">
        /// <para>The data rows object.</para>
        /// </param>
        public void PopulateTime(DataRowCollection rows)
        {
            // Replaces the whole time interval collection with one built from the rows.
            TimeIntervals = new BAVTimeIntervals(rows);
        }

    }
}
