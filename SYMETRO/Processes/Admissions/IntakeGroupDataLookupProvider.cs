using System;
using System.Data;


using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes.Admissions
{
    public sealed class IntakeGroupDataLookupProvider : ProcessBase
    {
        #region Constants
        private const string SP_POPULATE_DATA_LOOKUP = "symetro.adm_pix_IntakeGroup_PopulateDataLookup";
        private const string SP_INTAKE_ASSOCIATED_APPLICATIONS = "symetro.adm_pix_IntakeGroup_IntakeGroupAssociatedApplications";
        private const string SP_ADMISSION_ASSOCIATED_APPLICATIONS = "symetro.adm_pix_IntakeGroup_AdmissionGroupAssociatedApplications";
        private const string PARAM_INTAKE_GROUP_ID = "@intake_group_id";
        private const string PARAM_ADMISSION_GROUP_ID = "@admission_group_id";
        private const string PARAM_APPLICATIONS_COUNT = "@applications_count";
        private const string COLUMN_START_DAY = "start_day";
        private const string COLUMN_START_MONTH = "start_month";
        private const string COLUMN_DURATION = "duration";
        #endregion

        #region Private attributes
        private bool m_MultipleAdmissionGroups;
        private int m_AcademicStartDay;
        private int m_AcademicStartMonth;
        private double m_AcademicDuration;
        private AdmissionYears m_Years;
        private Seasons m_Seasons;
        private YearGroups m_YearGroups;
        private ActiveStates m_States;
        private AdmissionsPolicyCollection m_Policies;
        private AbstractCollection m_PolicyCollection;
        #endregion

        #region Public properties

        public bool MultipleAdmissionGroupsEnabled
        {
            get { return m_MultipleAdmissionGroups; }
        }

        public AdmissionYears AdmissionYears
        {
            get { return m_Years; }
        }

        public Seasons AdmissionSeasons
        {
            get { return m_Seasons; }
        }

        public YearGroups YearGroups
        {
            get { return m_YearGroups; }

        }

        public AdmissionsPolicyCollection AdmissionPolicies
        {
            get { return m_Policies; }
        }

        public ActiveStates ActiveStates
        {
            get { return m_States; }
        }

        public int AcademicStartDay
        {
            get { return m_AcademicStartDay; }
        }

        public int AcademicStartMonth
        {
            get { return m_AcademicStartMonth; }
        }

        public double AcademicDuration
        {
            get { return m_AcademicDuration; }
        }

        #endregion

        #region Accessors for collections wth an excaped interface

        /// <summary>
        /// These return the plain AbstractCollection so they can be wrapped in
        /// AbstractCollectionReference delegates, which are re-invoked to get the current lookup
        /// each time.
        /// </summary>
        public AbstractCollection GetAdmissionYearsLookup()
        {
            return m_Years;
        }

        public AbstractCollection GetAdmissionSeasonsLookup()
        {
            return m_Seasons;
        }

        public AbstractCollection GetYearGroupsLookup()
        {
            return m_YearGroups;
        }

        public AbstractCollection GetAdmissionPoliciesLookup()
        {
            return m_PolicyCollection;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// IntakeGroupDataLookupProvider Constructor (Default)
        /// </summary>
        /// <example>
        /// A reference to the <c>IntakeGroupDataLookupProvider</c> class should be declared and
        /// initialized as follows:
        /// <code>
        /// IntakeGroupDataLookupProvider myProcess = new IntakeGroupDataLookupProvider();
        /// </code>
        /// </example>
        public IntakeGroupDataLookupProvider()
            : this(false)
        {

        }

        /// <summary>
        /// Lookups are loaded from the database during construction, so creating this object always
        /// costs one stored procedure call.
        /// </summary>
        public IntakeGroupDataLookupProvider(bool activateYears)
        {
            //Map the stored procedure to the object collections...
            this.PopulateDataLookup();

            // ...and copy them locally for ease of reference
            this.m_States = new ActiveStates();
            // The two states are fixed in code rather than loaded, with ids 0 for inactive and 1
            // for active.
            this.m_States.Clear();
            m_States.Add(new ActiveState(0, "I", "Inactive", true));
            m_States.Add(new ActiveState(1, "A", "Active", true));

            // We want to activate all our years - this is because the admissions module always deals with the actual upcoming intake
            if (activateYears)
            {
                // Forcing every year group active overrides the loaded state, so inactive year
                // groups still appear as valid choices; only done when activateYears is true.
                foreach (YearGroup year in this.m_YearGroups)
                {
                    year.ActiveAttribute.Value = "A";
                }
            }

        }

        /// <summary>
        /// PopulateDataLookup.
        /// </summary>
        /// <example>
        /// The process is executed as follows:
        /// <code>
        /// MyProcess.PopulateDataLookup();
        /// </code>
        /// where <c>MyProcess</c> is a reference to the <c>DataLookupProvider</c> process.
        /// </example>

        [DatabaseCommand(SP_POPULATE_DATA_LOOKUP)]
        public void PopulateDataLookup()
        {

            //Set up a database command to populate the attributes in in the appropriate collection.
            IDbCommand cmd = createDatabaseCommandFromAttribute();

            //Set command type to stored procedure call
            cmd.CommandType = CommandType.StoredProcedure;

            //Retrieve the data returned
            DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);

            //add the collections for returned information
            this.m_Years = new AdmissionYears(dataSet.Tables[0]);
            // Result sets are read by position, so the stored procedure must keep returning years,
            // seasons, year groups, policies, the multiple-groups flag, academic settings and the
            // year-to-year-group links in this order.
            this.m_Seasons = new Seasons(dataSet.Tables[1]);
            this.m_YearGroups = new YearGroups(dataSet.Tables[2]);
            this.m_Policies = new AdmissionsPolicyCollection(dataSet.Tables[3]);
            // Kept as a separate reference so the lookup delegate returns the same
            // AbstractCollection view on every call instead of a new wrapper.
            this.m_PolicyCollection = m_Policies.AsAbstractCollection();
            // Only the first row and column of the fifth result set is read, cast straight to
            // bool; an empty table or a DBNull there throws.
            this.m_MultipleAdmissionGroups = ((bool)dataSet.Tables[4].Rows[0][0]);

            //set the values for the academic start/limit thresholds
            m_AcademicStartDay = (int) dataSet.Tables[5].Rows[0][COLUMN_START_DAY];
            m_AcademicStartMonth = (int) dataSet.Tables[5].Rows[0][COLUMN_START_MONTH];
            m_AcademicDuration = Convert.ToDouble(dataSet.Tables[5].Rows[0][COLUMN_DURATION]);

            // Associate the YearGroups to the AdmissionYears
            this.associateAdmissionYearswithYearGroups(dataSet.Tables[6]);
        }

        /// <summary>
        /// Must run after m_YearGroups is built, since each admission year is linked to entries of
        /// that collection.
        /// </summary>
        private void associateAdmissionYearswithYearGroups(DataTable data)
        {
            this.m_Years.AssociateYearGroups(data, m_YearGroups);
        }

        /// <summary>
        /// Gets the intake Group Application count.
        /// </summary>
        /// <exception cref="RowNotInTableException">
        /// If the row has been deleted.
        /// </exception>
        [DatabaseCommand(SP_INTAKE_ASSOCIATED_APPLICATIONS)]
        public int GetIntakeGroupApplicationsCount(int intakeGroupID)
        {
            // Create the stored procedure
            IDbCommand cmd = createDatabaseCommandFromAttribute();

            // Set command type to stored procedure call
            cmd.CommandType = CommandType.StoredProcedure;

            // Set the intake group context.
            addCommandParameter(cmd, PARAM_INTAKE_GROUP_ID, intakeGroupID);
            // The output parameter is seeded with 0; the returned count is whatever the procedure
            // writes back, and a DBNull result makes the int cast throw.
            addCommandParameter(cmd, PARAM_APPLICATIONS_COUNT, 0, ParameterDirection.Output);
            // Retrieve the data returned
            Cache.CurrentDatabase.ExecuteNoResult(cmd);
            // The output value is only readable after the command has executed.
            return (int)((IDataParameter)cmd.Parameters[PARAM_APPLICATIONS_COUNT]).Value;

        }

        /// <summary>
        /// Gets the admission Group Application count.
        /// </summary>
        /// <exception cref="RowNotInTableException">
        /// If the row has been deleted.
        /// </exception>
        [DatabaseCommand(SP_ADMISSION_ASSOCIATED_APPLICATIONS)]
        public int GetAdmissionGroupApplicationsCount(int admissionGroupID)
        {
            // Create the stored procedure
            IDbCommand cmd = createDatabaseCommandFromAttribute();

            // Set command type to stored procedure call
            cmd.CommandType = CommandType.StoredProcedure;

            // Set the admission group context.
            addCommandParameter(cmd, PARAM_ADMISSION_GROUP_ID, admissionGroupID);
            // Same output-parameter contract as the intake count: the cast fails if the procedure
            // leaves it null.
            addCommandParameter(cmd, PARAM_APPLICATIONS_COUNT, 0, ParameterDirection.Output);

            // Retrieve the data returned
            Cache.CurrentDatabase.ExecuteNoResult(cmd);
            return (int)((IDataParameter)cmd.Parameters[PARAM_APPLICATIONS_COUNT]).Value;
        }

        #endregion

    }

}
