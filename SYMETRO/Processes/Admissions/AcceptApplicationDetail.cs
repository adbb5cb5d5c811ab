using System.Data;
using System.Xml;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using Entities=SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes.Admissions 
{
	#region Public Interface
	
	/// <summary>
	/// The Accept Applicant Details process provides the front-end functionality to a user and to the
	/// database to accept, reject or change the status of applications. AcceptApplicationDetailDB 
	/// provides the actual implementation (that is, the connection with the database for querying and 
	/// data retrieval).
	/// </summary>
	public sealed class AcceptApplicationDetail : AdmissionsProcessBase 
	{
		#region Constants
		
		// Process Constants
        private static readonly string m_ProcessName = "ADMRoutinesAcceptApplicants";
        private static readonly string m_ProcessException = "You do not have rights to run this routine!!";

		// Database procedure names
        private const string PROCEDURE_LOAD_ACCEPT_STUDENTS = "symetro.adm_pix_AcceptApplicationDetail_Populate";
        private const string PROCEDURE_POPULATE_COLUMNS     = "symetro.adm_pix_AcceptApplicationDetail_PopulateColumns";
        private const string PROCEDURE_SAVE_ACCEPT_STUDENTS = "symetro.adm_pix_AcceptApplicationDetail_Save";

		// Database procedure parameter names
		private const string PARAM_INTAKE_GROUP_ID       = "@IntakeGroupID";
		private const string PARAM_APPLICATION_STATUS_ID = "@ApplicationStatusID";
		private const string PARAM_INTAKE_GROUP_XML      = "@intake_group_xml";
		private const string PARAM_USER_ID               = "@user_id";

		private const string ENCODING_LATIN1             = "ISO-8859-1";


		// Database command timeout
		private static readonly int DEFAULT_COMMANDTIMEOUT = 1200;
		
		#endregion

		#region Private Members
		
		// Internal state
        private bool m_Record_Withdrawal_Info;
        public EntityAttribute ApplicationStatusAttribute;
        private IntakeGroup m_IntakeGroup;
        private IntakeGroups m_IntakeGroups;
        private ApplicationStatusCollection m_ApplicationStatusCategories;
        private ApplicationStatusCollection m_ApplicationStatuses;
		private ApplicationStatusChangeCollection m_ApplicationStatusChangeCollection;
		private IntakeGroupSummary m_IntakeGroupSummary;
		private WithdrawalReasons m_WithdrawalReasons;

		private ADMSchool m_DestinationSchool;
		private ADMSchools m_DestinationSchools;

		#endregion
		
		#region Constructors

		/// <summary>
		/// Constructs the <see cref="AcceptApplicationDetail"/> instance.
		/// </summary>
		public AcceptApplicationDetail() : base() 
		{
			// Populate the lookup cache
			LookupCache.Populate();

			// Initialise the destination schools collection
			m_DestinationSchools = new ADMSchools();

			// Create the entities
			setHostedEntities();
		}

		#endregion

		/// <summary>
		/// Checks whether the user has the permissions to run the process.
		/// </summary>
		/// <exception cref="ProcessUnavailableException">
		/// Thrown if the user does not have permission to run the process.
		/// </exception>
		protected override void CheckProcessPermissions() 
		{
			// Thrown rather than returned so no process work runs without the right.
			if (!Cache.ProcessAvailable(m_ProcessName)) 
			{
				throw new ProcessUnavailableException(m_ProcessException);
			}
		}

        public bool RecordWithDrawalInformation 
        {
            get 
            {
                return (this.m_Record_Withdrawal_Info);
            }
        }

		/// <summary>
		/// Populates all the process' entities.
		/// </summary>
		[
			MethodImpl(MethodImplOptions.NoInlining),
			DatabaseCommandCreator.DatabaseCommandAttribute(PROCEDURE_LOAD_ACCEPT_STUDENTS)
		]
		public void Populate(int intakeGroupID, int applicationStatusID) 
		{
			IDbCommand oCommand = createDatabaseCommandFromAttribute();

			// Set command type to stored procedure
			oCommand.CommandType = CommandType.StoredProcedure;

			// Set PARAM_INTAKE_GROUP_ID
            DatabaseCommandCreator.addCommandParameter(oCommand, PARAM_INTAKE_GROUP_ID, intakeGroupID);

			// Set PARAM_APPLICATION_STATUS_ID
            DatabaseCommandCreator.addCommandParameter(oCommand, PARAM_APPLICATION_STATUS_ID, applicationStatusID);

			// Retrieve data into DataSet
			DataSet dsResults = Cache.CurrentDatabase.RetrieveDataSet(oCommand);

			// Call the populate method with each of the results
            this.populateEntities(dsResults);
		}

        private void populateEntities(DataSet dataSetResults) 
        {
            // Recreate the entities to avoid problems with saving changes to collections
            this.setHostedEntities();
            // Table positions are fixed by the populate procedure: 0 status categories, 1 intake
            // group summary, 2 status changes, 3 withdrawal reasons, 4 destination schools, 5
            // statuses. Save strips its messages table so the same positions line up.
            this.m_ApplicationStatuses.Populate(dataSetResults.Tables[5]);
            this.m_ApplicationStatusCategories.Populate(dataSetResults.Tables[0]);
            // Recreated after each populate so its category lookup reads the categories just
            // loaded.
            this.ApplicationStatusAttribute = new EntityAttribute(
                InformationDomainEnum.Code, 
                new AbstractCollectionReference(this.getApplicationStatusCollection));
	
            ((AbstractEntity)m_IntakeGroupSummary).Populate(dataSetResults.Tables[1].Rows[0]);

			((AbstractCollection)m_WithdrawalReasons).Clear();
			m_WithdrawalReasons.Populate(dataSetResults.Tables[3]);

            m_DestinationSchools = new ADMSchools(dataSetResults.Tables[4]);

			// Built here, after the lookup collections above are filled, because its column
			// helpers call back into this process for statuses, withdrawal reasons and destination
			// schools; populating it first would resolve codes against empty lookups.
			m_ApplicationStatusChangeCollection = new ApplicationStatusChangeCollection(
				new AbstractCollectionReference     (getApplicationStatuses),
				new AbstractCollectionReference     (getWithdrawalReasons),
				null,
                new AbstractCollectionReference(getDestinationSchools));

			m_ApplicationStatusChangeCollection.Populate(dataSetResults.Tables[2]);
        }

		/// <summary>
		/// Validates information in user interface objects of the process, returning whether there were any errors.
		/// </summary>
		/// <param name="errors">A collection in which to place validation errors.</param>
		/// <returns>True if there were no validation errors, otherwise false.</returns>
		public bool Validate(ValidationErrors errors) 
		{
			// Store number of errors before validation
			int intErrorCountBeforeValidation = errors.Count;

			// Validate the user interface
			foreach (ApplicationStatusChange applicationStatusChange in m_ApplicationStatusChangeCollection) 
			{
				applicationStatusChange.ValidationErrors(errors);	
			}

			// Check to see if there are any errors
			return intErrorCountBeforeValidation == errors.Count;				
		}
		
		/// <summary>
		/// Populates the columns of the user interface with their values.
		/// </summary>
		[
			MethodImpl(MethodImplOptions.NoInlining),
			DatabaseCommandCreator.DatabaseCommandAttribute(PROCEDURE_POPULATE_COLUMNS)
		]
		public void PopulateColumns() 
		{
			IDbCommand oCommand = createDatabaseCommandFromAttribute();

			// Set command type to stored procedure
			oCommand.CommandType = CommandType.StoredProcedure;

			// Retrieve data into DataSet
			DataSet dsResults = Cache.CurrentDatabase.RetrieveDataSet(oCommand);

			// Call the populate method with each of the results
            m_ApplicationStatuses.Populate(dsResults.Tables[0]);
            // Compares the column's text with "True", so a null or any other value leaves
            // withdrawal recording off. Assumes the second table has at least one row.
            m_Record_Withdrawal_Info = dsResults.Tables[1].Rows[0]["record_withdrawal_info"].ToString() == "True" ? true : false;
		}
		
		/// <summary>
		/// Saves the information contained in the user interface objects of the process by calling the database class.
		/// </summary>
		[
			MethodImpl(MethodImplOptions.NoInlining),
			DatabaseCommandCreator.DatabaseCommandAttribute(PROCEDURE_SAVE_ACCEPT_STUDENTS)
		]
		public bool Save(int intakeGroupID, out DataTable tableMessages) 
		{
			tableMessages = null; 

            bool saveSucceeded = false;

			// We need to perform some custom validation here - first validate the ApplicationStatusChangeCollection
            // is valid, and if it isn't, report the error and halt the save
			ValidationErrors errors = new ValidationErrors();
			m_ApplicationStatusChangeCollection.ValidationErrors(errors);

			// Only the first validation error is shown to the user; the rest are dropped and
			// nothing is sent to the database.
			if (errors.Count > 0) 
			{
				Cache.StatusMessage(errors.Item(0).Message,UserMessageEventEnum.FunctionalError);
                return saveSucceeded;
			}

            // At this point, we want to create the xml for the collection
			// All the other regular bits and pieces are in the base class
			if (m_ApplicationStatusChangeCollection.Valid() && m_ApplicationStatusChangeCollection.Changed()) 
            {
                // Latin-1 is used both to write the XML declaration and to decode the bytes below,
                // so the string passed to the procedure matches its declared encoding.
                Encoding encoding = Encoding.GetEncoding(ENCODING_LATIN1);
                MemoryStream memoryStream = new MemoryStream();
                XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, encoding);
                
                // Write the collection's XML
                xmlWriter.WriteStartDocument(true);
                m_ApplicationStatusChangeCollection.GenerateXml(xmlWriter);
                xmlWriter.WriteEndDocument();
                xmlWriter.Close();

                memoryStream.Close();

                // The stream is already closed but ToArray still returns its bytes; decoding with
                // the same Latin-1 encoding the writer used keeps the text and its encoding
                // declaration in agreement.
                string strXml = encoding.GetString(memoryStream.ToArray());

                IDbCommand oCommand = createDatabaseCommandFromAttribute();

                // Set command type to stored procedure
                oCommand.CommandType = CommandType.StoredProcedure;
				// Twenty minutes, since saving a whole intake group can take long; the other calls
				// keep the default timeout.
				oCommand.CommandTimeout = DEFAULT_COMMANDTIMEOUT;

				// Set PARAM_INTAKE_GROUP_ID;
                DatabaseCommandCreator.addCommandParameter(oCommand, PARAM_INTAKE_GROUP_ID, intakeGroupID);

                // Set PARAM_INTAKE_GROUP_XML;
                DatabaseCommandCreator.addCommandParameter(oCommand, PARAM_INTAKE_GROUP_XML, strXml);

                // Set PARAM_USER_ID;
                DatabaseCommandCreator.addCommandParameter(oCommand, PARAM_USER_ID, Cache.CurrentUser.UserID);

                // Open up a database transaction boundary						
                using (DatabaseTransaction transaction = new DatabaseTransaction()) 
				{
                    // Retrieve data results into pre-populated DataSet
                    DataSet resultDataSet = Cache.CurrentDatabase.RetrieveDataSet(oCommand);

                    // Check the count of messages returned - if there is 1 or more, they will be errors
                    // Save returns a single DataTable containing messages of a certain severity, so look 
                    // at the "Severity" field and ensure none are "Error"

                    // Store the message data as a DataTable
                    tableMessages = resultDataSet.Tables[0];

                    // Look for errors
                    if (resultDataSet.Tables[0].Rows.Count == 0 || tableMessages.Select("severity = 'Error'").Length == 0)
                    {
                        transaction.Commit();

						saveSucceeded = true;

                        // We need to remove the messages table, so that we have the right number of tables for the populate function
                        resultDataSet.Tables.RemoveAt(0);

                        // Call populate just to get back the current data from the database.
                        this.populateEntities(resultDataSet);
                    }
                    else 
                    {
                        // Any Error row undoes the whole save, so no application in the group is
                        // changed partially.
                        transaction.RollBack();
                    }
                }	
			}

            return saveSucceeded;
		}

		/// <summary>
		/// Update Application Status in an ApplicationStatusChange.
		/// </summary>
		/// <param name="entity">The ApplicationStatusChange to be updated.</param>
		/// <param name="status">The ADP_CODE of the new ApplicationStatus.</param>
		public void UpdateApplicationStatus(ApplicationStatusChange entity, string status)
		{
			// The status is looked up by code in the full status list, not the category list.
			entity.ApplicationStatusAttribute.Value = m_ApplicationStatuses.ItemByCode(status);
		}

		#region Public Properties

		/// <summary>
		/// Application statuses.
		/// </summary>
		public ApplicationStatusCollection ApplicationStatuses 
		{
			get { return m_ApplicationStatuses; }
		}

		/// <summary>
		/// Application status changes (one for each application).
		/// </summary>
		public ApplicationStatusChangeCollection ApplicationStatusChangeCollection 
		{
			get { return m_ApplicationStatusChangeCollection; }
			set { m_ApplicationStatusChangeCollection = value; }
		}

		/// <summary>
		/// Intake group summary.
		/// </summary>
		public IntakeGroupSummary IntakeGroupSummary 
		{
			get { return m_IntakeGroupSummary; }
		}

		/// <summary>
		/// Application status collection.
		/// </summary>
		public ApplicationStatusCollection ApplicationStatusCollection 
		{
			get { return m_ApplicationStatuses; }
		}

		/// <summary>
		/// Destination schools.
		/// </summary>
		public ADMSchools DestinationSchools 
		{
			get { return m_DestinationSchools; }
		}

		#endregion

		/// <summary>
		/// Creates the entities on which the process works.
		/// </summary>
		private void setHostedEntities() 
		{
			// Entity holding all the fields that relate to the intake group
			m_IntakeGroup = new IntakeGroup();
			m_IntakeGroups = new IntakeGroups();
			m_ApplicationStatusCategories = new ApplicationStatusCollection();
			m_ApplicationStatuses = new ApplicationStatusCollection();
			m_WithdrawalReasons = new WithdrawalReasons();

			// The entity that holds each row in the page's table. Contains all columns.
			m_IntakeGroupSummary = new IntakeGroupSummary();

			// Initialise the collectionHelper before the entities
			// so that the collectionHelper can be passed in from the user interface
			m_ApplicationStatusChangeCollection = new ApplicationStatusChangeCollection(
				null,
				null, 
				null,
				null);
			
			m_DestinationSchool = new ADMSchool();
		}

		#region Save Validation
		/// <summary>
		/// Checks to see if the quota is exceeded - this is a pre-save user interface check
		/// </summary>
		public bool CheckQuota() 
		{
			// Count how many students will be accepted
			int intRowsAccepted = 0;

			foreach (ApplicationStatusChange applicationStatusChange in m_ApplicationStatusChangeCollection) 
			{
				// Counts every row in an Accepted category, including rows that were already
				// accepted before editing.
				if (applicationStatusChange.ApplicationStatus.CategoryCode == "Accepted") 
				{
					intRowsAccepted += 1;
				}
			}
			
			// Accepting is allowed up to and including the plan. Example: 28 admitted, 2 accepted
			// rows, plan 30 gives 30, not over quota; a third accepted row gives 31 and fails.
			if ((m_IntakeGroupSummary.AdmittedAttribute.Value + intRowsAccepted) > m_IntakeGroupSummary.PlannedAdmissionAttribute.Value) 
			{
				// We're going over quota, now return 
				return false;
			}

			return true;
		}

		/// <summary>
		/// Check to see if the entire collection is valid 
		/// (NB. not if the individual applications are valid)
		/// </summary>
		/// <returns></returns>
		public bool Valid() 
		{
			// Checks the collection as a whole; individual row errors are gathered by Validate
			// instead.
			return m_ApplicationStatusChangeCollection.Valid();
		}

		/// <summary>
		/// Clear the flags on the changeflag collection.  Useful if the Undo button is pressed after a SAVE
		/// </summary>
		public void ClearChangeFlags() 
		{
			// After a save the saved rows still carry change flags until this is called, so Undo
			// would revert them otherwise.
			m_ApplicationStatusChangeCollection.ClearChangeFlags();
		}

		#endregion 


        /// <summary>
		/// Resets the data to a saved state 
		/// (a new database-driven instance if the collection has changed).
		/// </summary>
		/// <param name="intakeGroupID">Intake group ID.</param>
        public void Undo(int intakeGroupID) 
        {
			// Undo all changes 
			m_ApplicationStatusChangeCollection.UndoChanges();
        }
		
		/// <summary>
		/// Reports whether the collection has any changed objects.
		/// </summary>
		/// <returns>Returns true if there are changed objects in the collection.</returns>
		public bool Changed() 
		{
			return m_ApplicationStatusChangeCollection.Changed();
		}
		
		#region Collection Accessors

		/*
		 * The following methods are called from within the collectionHelper instances of ApplicationStatusChangeCollection
		 * and IntakeGroupSummary, respectively.
		 * The collectionHelper instances in this process are table-driven and require a method to return the collection
		 * that holds the values to be checked against or used to populate the columns of an ApplicationStatusChange instance.
		 */
		/// <summary>
		/// Method called by the collectionHelper of ApplicationStatusChangeCollection.
		/// </summary>
		/// <returns>Returns the ApplicationStatusCollection for use by StatusCategory column of the ApplicationStatusChangeCollection.</returns>
		public AbstractCollection getApplicationStatusCollection() 
		{
			// Despite its name, this returns the category collection, which feeds the status
			// category column.
			return m_ApplicationStatusCategories;
		}

		/// <summary>
		/// Method called by the collectionHelper of ApplicationStatusChangeCollection.
		/// </summary>
		/// <returns>Returns the ApplicationStatusCollection for use by ApplicationStatus column of the ApplicationStatusChangeCollection.</returns>
		private AbstractCollection getApplicationStatuses() 
		{
			return m_ApplicationStatuses;
		}

		/// <summary>
		/// Method called by the collectionHelper of ApplicationStatusChangeCollection.
		/// </summary>
		/// <returns>Returns the WithdrawalReasons collection for use by Withdrawal Reason column of the ApplicationStatusChangeCollection.</returns>
		private AbstractCollection getWithdrawalReasons() 
		{
			return m_WithdrawalReasons;
		}

		
		/// <summary>
		/// Method called by the collectionHelper of ApplicationStatusChangeCollection.
		/// </summary>
		/// <returns>Returns the ADMSchools collection of destination schools for use in the Next School column.</returns>
		private AbstractCollection getDestinationSchools() 
		{
			// Reads the field at call time, so the callback follows the collection replaced by
			// each populate.
			return m_DestinationSchools.AsAbstractCollection();
		}

		/// <summary>
		/// WithdrawalReasons
		/// </summary>
		public WithdrawalReasons WithdrawalReasons 
		{
			get { return m_WithdrawalReasons; }
		}

		#endregion
	}
	#endregion // Public Interface
}
