namespace SYMETRO.Entities
{
    using System;
    using System.Data;
    using System.Collections;

    /// <summary>
    /// This class represents a collection of instalment schedules.
    /// </summary>
    public class FeesInstalmentSchedules : ListAttribute
    {
        #region Constructores

        /// <summary>
        /// Initializes a new instance of the FeesInstalmentSchedules class.
        /// </summary>
        /// <param name="domain">The InformationDomainEnum.</param>
        public FeesInstalmentSchedules(InformationDomainEnum domain) : base(domain) { }

        /// <summary>
        /// Initializes a new instance of the FeesInstalmentSchedules class.
        /// </summary>
        /// <param name="domain">Initialises a new instance of the FeesInstalmentSchedules class.</param>
        /// <param name="dataTable">The DataTable.</param>
        public FeesInstalmentSchedules(InformationDomainEnum domain, DataTable dataTable) : base(domain)
        {
            Populate(dataTable);
        }
        #endregion

        #region Populate

        /// <summary>
        /// This method populates the collection with the data from the passed in datatable.
        /// </summary>
        /// <param name="dataTable">DataTable to populate the FeesInstalmentSchedules object.</param>
        /// 
        /// <example>
        /// This example shows how this method can be used.
        /// creates datatable and populates
        /// <code>
        /// FeesInstalmentSchedules schedules = new FeesInstalmentSchedules(InformationDomainEnum.Rules);
        /// data table dataTable = dataGateway.ExecuteSelectAll("fee_instalment_schedules");
        /// // To populate the schedules from the datatable
        /// schedules.Populate(dataTable);
        /// </code>
        /// </example>
        public void Populate(DataTable dataTable)
        {
            // The list is cleared first, so calling Populate again replaces the schedules.
            this.Value.Clear();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                // Each row is loaded as the base schedule type, not as a FeesInstalmentSchedule.
                Add(new FeesBaseInstalmentSchedule(dataRow));
            }
        }
        #endregion Populate

        #region FeesInstalmentSchedules public methods
        /// <summary>
        /// This method adds an instalment schedule with the collection.
        /// </summary>
        /// <param name="schedule">The instance of the FeesBaseInstalmentSchedule class.</param>
        public void Add (FeesBaseInstalmentSchedule schedule)
        {
            this.Value.Add(schedule);
        }

        /// <summary>
        /// This method inserts an instalment schedule at a particular index.
        /// </summary>
        /// <param name="index">The index immediately following the position of the new instalment schedule.</param>
        /// <param name="schedule">The instance of the FeesBaseInstalmentSchedule class.</param>
        public void Insert (int index, FeesBaseInstalmentSchedule schedule)
        {
            this.Value.Insert(index,schedule);
        }

        /// <summary>
        /// This method removes the instalment schedule at a given particular index.
        /// </summary>
        /// <param name="index">The index immediately following the position of the new instalment schedule.</param>
        public void Remove (int index)
        {
            // An out-of-range index is ignored silently instead of throwing.
            if( index >=0 && index < this.Value.Count )
            {
                this.Value.RemoveAt(index);
            }
        }

        /// <summary>
        /// This method removes the instalment schedule object from the collection.
        /// </summary>
        /// <param name="schedule">The instance of the FeesBaseInstalmentSchedule class.</param>
        public void Remove (FeesBaseInstalmentSchedule schedule)
        {
            this.Value.Remove(schedule);
        }

        /// <summary>
        /// This method gets the base instance of the FeesBaseInstalmentSchedule class.
        /// </summary>
        /// <param name="itemIndex">The position of this element of the instalment schedule in the collection.</param>
        /// <returns>Returns the instance of the FeesBaseInstalmentSchedule class.</returns>
        public FeesBaseInstalmentSchedule Item(int itemIndex)
        {
            // The "as" cast returns null when the element at this index is not a schedule.
            return this.Value[itemIndex] as FeesBaseInstalmentSchedule;
        }
        #endregion FeesInstalmentSchedules public members

        #region Collection Internal logic

        /// <summary>
        /// Implements AbstractCollection.createEmptyList. This method creates an empty list to contain objects of the required type.
        /// </summary>
        /// <returns>Returns an empty list to contain objects of the required type.</returns>
        protected override IList createEmptyList()
        {
            // The list is a non-generic ArrayList, so items are cast whenever they are read.
            return new ArrayList();
        }

        #endregion Collection Internal logic
    }
}
