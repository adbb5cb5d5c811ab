using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// <para>This entity class represents tasks within system.</para>
    /// </summary>
    /// <remarks>
    /// <para>&#160;</para>
    /// </remarks>
    public class Task : IIDEntity, IValidateable
    {
        /// <summary>
        /// The name and schedule attributes are created with true in their constructors, unlike
        /// those of ScheduledTask, which are created with false.
        /// </summary>
        private IntegerAttribute bAVTaskId = new IntegerAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        private StringAttribute taskName = new StringAttribute(true, InformationDomainEnum.WRITE_IN_32_BIT);
        private StringAttribute scheduleAt = new StringAttribute(true, InformationDomainEnum.WRITE_IN_32_BIT);

        /// <summary>
        /// <para>Initialises a new instance of the <c>Task</c> class.</para>
        /// </summary>
        public Task()
        {
        }

        /// <summary>
        /// <para>Initialises a new instance of the <c>Task</c> class using a data row.</para>
        /// </summary>
        /// <param name="row">
        /// dataRow that contains information for task object.
        /// </param>
        public Task(DataRow row)
        {
            Populate(row);
        }

        /// <summary>
        /// <para>Returns the description.</para>
        /// </summary>
        /// <value>
        /// The Description of the Task. This returns TaskName.
        /// </value>
        public string Description
        {
            // Same value as TaskName; there is no separate description column.
            get { return taskName.Value; } 
        }

        /// <summary>
        /// <para>Returns task id.</para>
        /// </summary>
        /// <value>
        /// The ID value of the Task.
        /// </value>
        public int ID
        {  
            // ID and BAVTaskId read and write the same attribute.
            get { return bAVTaskId.Value; } 
            set { bAVTaskId.Value = value; } 
        }

        /// <summary>
        /// <para>Gets the task id.</para>
        /// </summary>
        /// <value>
        /// The Task ID value of the Task.
        /// </value>
        public IntegerAttribute BAVTaskIdAttribute
        {
            get { return bAVTaskId; }
        }

        /// <summary>
        /// <para>Gets the task name.</para>
        /// </summary>
        /// <value>
        /// Task name in the Task.
        /// </value>
        public StringAttribute TaskNameAttribute
        {
            get { return taskName; }
        }

        /// <summary>
        /// <para>Gets the scheduled task day.</para>
        /// </summary>
        /// <value>
        /// The scheduled Day value of the Task.
        /// </value>
        public StringAttribute ScheduleAtAttribute
        {
            get { return scheduleAt; }
        }

        /// <summary>
        /// <para>Gets or sets the task id.</para>
        /// </summary>
        /// <value>
        /// The Task ID value of the Task.
        /// </value>
        public int BAVTaskId
        {
            get { return bAVTaskId.Value; }
            set { bAVTaskId.Value = value; }
        }

        /// <summary>
        /// <para>Gets or sets the task name.</para>
        /// </summary>
        /// <value>
        /// Task name in the Task.
        /// </value>
        public string TaskName
        {
            get { return taskName.Value; }
            set { taskName.Value = value; }
        }

        /// <summary>
        /// <para>Gets or sets the scheduled task day.</para>
        /// </summary>
        /// <value>
        /// The scheduled Day value of the Task.
        /// </value>
        public string ScheduleAt
        {
            get { return scheduleAt.Value; }
            set { scheduleAt.Value = value; }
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
        /// <para>Undo attribute changes.</para>
        /// </summary>
        public virtual void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }

        /// <summary>
        /// <para>Clears attribute change flags.</para>
        /// </summary>
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// <para>Determines if there is any change in the instance attributes.</para>
        /// </summary>
        ///
        /// <returns>
        /// <para>True if chanage are made; false otherwise.</para>
        /// </returns>
        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        /// <summary>
        /// <para>Popuates task properties from the datarow object.</para>
        /// </summary>
        /// <param name="row">
        /// <para>The datarow object.</para>
        /// </param>
        public void Populate(DataRow row)
        {
            // Column names are literal here; bav_scheduled_task_id and scheduled_at match the
            // constant values ScheduledTask uses for the same columns. Every column must be
            // present in the row.
            SqlBinding.BindAttribute(row, "bav_scheduled_task_id", BAVTaskIdAttribute);
            SqlBinding.BindAttribute(row, "bav_scheduled_task_name", TaskNameAttribute);
            SqlBinding.BindAttribute(row, "scheduled_at", ScheduleAtAttribute);
        }
    }
}
