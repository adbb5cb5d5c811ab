/*
 * Loads and saves the admission default settings held in one AdmissionSetup entity through stored
 * procedures. The constructor fetches the communication-type lookup, LoadRASetupDetails fills the
 * entity from the populate procedure, and Save writes every setting back inside a transaction
 * before refreshing the current school and the entity from the rows returned.
 * CheckProcessPermissions decides whether the process may open at all and whether saving is
 * allowed. The static constructor adds the nested multiple-groups exception type to
 * DatabaseException.RegisteredDatabaseExceptions, and Save catches that type and shows it as a
 * warning.
 */
using System;
using System.Data;
using System.Xml.Xsl;

using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes.Admissions
{
	/// <summary>
    /// Summary description for AdmissionSetup.
    /// </summary>
    public sealed class AdmissionSetup : AdmissionsProcessBase
    {
        /// <summary>
        /// Stays false until CheckProcessPermissions sets it, and Save writes nothing while it is
        /// false.
        /// </summary>
        private bool m_EditingPermitted = false;

        /// <summary>
        /// Index of the communication-type table in both the lookup result and the populate result.
        /// </summary>
        private const int TABLE_COMMUNICATION_TYPES = 0;
        /// <summary>
        /// The populate result is used only when it has exactly this many tables; with any other
        /// count the entity keeps its existing values.
        /// </summary>
        private const int TABLE_SETUP_POPULATE_COUNT = 4;
        /// <summary>
        /// The save procedure must return exactly five tables, of which only tables 0 and 1 are
        /// read.
        /// </summary>
        private const int TABLE_SETUP_SAVE_COUNT = 5;

        private const string PROCEDURE_LOAD_SETUPDETAILS = "symetro.adm_pix_AdmissionSetup_Populate";
        private const string PROCEDURE_SAVE_SETUPDETAILS = "symetro.adm_pix_AdmissionSetup_Save";
        private const string PROCESS_NAME = "ADMSetupDefaults";
        private const string PROCESS_EXCEPTION = "You do not have rights to setup Admission Defaults";
        
        private class DatabaseExceptionMultipleAdmissionGroups : DatabaseException
        {
            public static int ExceptionID = 1000;

            /// <summary>
            /// errorParameters is ignored, so the message never varies.
            /// </summary>
            public DatabaseExceptionMultipleAdmissionGroups(string[] errorParameters)
            {}

            public override string Message
            {
                get
                {
                    // The shown text is whatever Cache.UserInterfaceLabel returns for this English
                    // string, not the string itself.
                    return Cache.UserInterfaceLabel("An intake group has more than one admission group. You must remove it before moving to the single admission group setting.");
                }
            }
        }

        // Collections constructed containing look up data
        private CommunicationTypes m_CommunicationTypes;

        /// <summary>
        /// The DatabaseCommand attribute on this method supplies the procedure name that
        /// createDatabaseCommandFromAttribute uses.
        /// </summary>
        [DatabaseCommand( "symetro.symetro_pix_GetCommunicationTypes" )]
        private void LoadLookups()
        {
            // construct lists only
            if( m_CommunicationTypes == null )
            {
                // The null check above means the lookup is fetched at most once for each instance.
                IDbCommand command = createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;

                DataSet tables = Cache.CurrentDatabase.RetrieveDataSet( command );

                // Only the first table of the result is wrapped; any other tables are ignored.
                m_CommunicationTypes = new CommunicationTypes( tables.Tables[AdmissionSetup.TABLE_COMMUNICATION_TYPES] );
            }

        }

        /// <summary>
        /// Runs once, before the type is first used, so the exception type is added to the shared
        /// list only one time.
        /// </summary>
        static AdmissionSetup()
        {
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(AdmissionSetup.DatabaseExceptionMultipleAdmissionGroups));
        }

        /// <summary>
        /// Retururns the communication types
        /// </summary>
        private AbstractCollection GetCommunicationTypes()
        {
            // Passed as a delegate at the populate step, so the entity is handed this method
            // rather than the collection.
            return m_CommunicationTypes;
        }


        // entity for AdmissionSetup
        private Entities.Admissions.AdmissionSetup m_AdmissionSetup = new Entities.Admissions.AdmissionSetup();

        // admission constructor
        public AdmissionSetup() : base()
        {
            // Filling the lookup here, before any LoadRASetupDetails call, keeps
            // GetCommunicationTypes from returning null during populate.
            LoadLookups();
        }

        protected override void CheckProcessPermissions()
        {
            // An unavailable process stops with ProcessUnavailableException; an available but
            // read-only one opens with editing disabled.
            if (!Cache.ProcessAvailable(PROCESS_NAME))
		        throw new ProcessUnavailableException( PROCESS_EXCEPTION );

            m_EditingPermitted = !Cache.ProcessReadOnly(PROCESS_NAME);

        }//end of CheckProcessPermissions

        public bool IsEditPermitted
        {
            get
            {
                return m_EditingPermitted;
            }
        }

        // database commands
        [DatabaseCommand( PROCEDURE_LOAD_SETUPDETAILS )]
        public void LoadRASetupDetails()
        {
            // read in the database information
            DataSet dataSet = null;		
			// The procedure name comes from the DatabaseCommand attribute on this method.
			IDbCommand selectAdmissionSetupDetails = createDatabaseCommandFromAttribute();
			selectAdmissionSetupDetails.CommandType = CommandType.StoredProcedure;
			dataSet = Cache.CurrentDatabase.RetrieveDataSet(selectAdmissionSetupDetails);
			int tableCount = dataSet.Tables.Count;

            // Tables are then read out of index order: 2 relation types, 3 agent relationship
            // types, 1 application statuses, and 0 for the setup row.
            if( tableCount == AdmissionSetup.TABLE_SETUP_POPULATE_COUNT )
			{
				//populate new relation types drop down
				m_AdmissionSetup.PopulateRelationTypes(dataSet.Tables[2]);
					
				//populate agent relation types combo box
				m_AdmissionSetup.PopulateAgentRelationshipTypes(dataSet.Tables[3]);
					
				//populate application status drop down lists
				m_AdmissionSetup.PopulateApplicationStatuses(dataSet.Tables[1]);

				// Rows[0] throws IndexOutOfRangeException if table 0 comes back empty.
				m_AdmissionSetup.PopulateSetupWithCommunicationTypes( dataSet.Tables[AdmissionSetup.TABLE_COMMUNICATION_TYPES].Rows[0], new AbstractCollectionReference(GetCommunicationTypes ));
			}
							
		}


        [DatabaseCommand( PROCEDURE_SAVE_SETUPDETAILS )]
        public bool Save()
        {
            bool result = false;

            // All three must hold; because && short-circuits, Valid is not called when nothing has
            // changed, and the method returns false without contacting the database.
            if( m_AdmissionSetup.Changed() && m_AdmissionSetup.Valid() && m_EditingPermitted)
            {				
				try
				{
					// The transaction wraps the stored procedure call and both refresh steps;
					// leaving the block by an exception skips Commit.
					using ( DatabaseTransaction transaction = new DatabaseTransaction() )
					{
						IDbCommand saveCommand = createDatabaseCommandFromAttribute();
						saveCommand.CommandType = CommandType.StoredProcedure;
				
						addCommandParameter(saveCommand, "@AdmissionNoPrefix", m_AdmissionSetup.AdmisssionNumberPrefix);
						addCommandParameter(saveCommand, "@AdmissionNoSuffix", m_AdmissionSetup.NextAdmisssionNumber);
						// Boolean settings are sent as 1 or 0, for example a true
						// MultipleAdmissionGroups becomes 1.
						addCommandParameter(saveCommand, "@MultipleAdmissionGroups", m_AdmissionSetup.MultipleAdmissionGroupsAttribute.Value ? 1 : 0);
						addCommandParameter(saveCommand, "@RecordWithdrawalInfo", m_AdmissionSetup.RecordWithdrawalInformationAttribute.Value ? 1 : 0);
						addCommandParameter(saveCommand, "@NextEnquiryReference", m_AdmissionSetup.NextEnquiryReference);
						addCommandParameter(saveCommand, "@EnterDefaultOnAdmit", m_AdmissionSetup.EnterDefaultOnAdmitAttribute.Value ? 1 : 0);
						addCommandParameter(saveCommand, "@Tier4Applications", m_AdmissionSetup.Tier4ApplicationsAttribute.Value ? 1 : 0);
						// Here the attribute converts itself into the parameter value, unlike the
						// boolean settings above, which are mapped to 1 or 0 in this method.
						addCommandParameter(saveCommand, "@NextReceiptNo", m_AdmissionSetup.NextRecieptNumberAttribute.ToSQLCommandParameter());
						addCommandParameter(saveCommand, "@DefaultFollowup", m_AdmissionSetup.FollowupsByDefaultAttribute.Value ? 1 : 0);
						addCommandParameter(saveCommand, "@DefaultFollowupDaysLater", m_AdmissionSetup.DefaultDaysUntilFollowupAttribute.ToSQLCommandParameter());
						addCommandParameter(saveCommand, "@DefaultFollowupTypeId", m_AdmissionSetup.DefaultCommunicationTypeAttribute.ToSQLCommandParameter());
						addCommandParameter(saveCommand, "@NurseryUsesOaa", m_AdmissionSetup.NurseryUsesOaaAttribute.Value ? 1 : 0);
						addCommandParameter(saveCommand, "@DefaultDeposit", m_AdmissionSetup.DefaultDeposit);
						addCommandParameter(saveCommand, "@DefaultRegistrationFee", m_AdmissionSetup.DefaultRegistrationFee);

                        addCommandParameter(saveCommand, "@SubjectChoices", m_AdmissionSetup.SubjectChoices);
                        
						//relation types
						addCommandParameter(saveCommand, "@defaultRelationId", m_AdmissionSetup.DefaultRelationTypesAttribute);

						// Data extraction
						addCommandParameter(saveCommand, "@maxEnquiries", m_AdmissionSetup.MaxEenquiries);
						// The match flags choose which enquirer and pupil fields take part in
						// matching imported enquiries.
						addCommandParameter(saveCommand, "@defaultPathForImport", m_AdmissionSetup.DefaultPathForImport);
						addCommandParameter(saveCommand, "@matchImportNameExactly", m_AdmissionSetup.MatchImportNameExactly);
						addCommandParameter(saveCommand, "@matchEnquirerHouseNumber", m_AdmissionSetup.MatchEnquirerHouseNumber);
						addCommandParameter(saveCommand, "@matchEnquirerHouseName", m_AdmissionSetup.MatchEnquirerHouseName);
						addCommandParameter(saveCommand, "@matchEnquirerStreet", m_AdmissionSetup.MatchEnquirerStreet);
						addCommandParameter(saveCommand, "@matchEnquirerDistrict", m_AdmissionSetup.MatchEnquirerDistrict);
						addCommandParameter(saveCommand, "@matchEnquirerTown", m_AdmissionSetup.MatchEnquirerTown);
						addCommandParameter(saveCommand, "@matchEnquirerCounty", m_AdmissionSetup.MatchEnquirerCounty);
						addCommandParameter(saveCommand, "@matchEnquirerPostcode", m_AdmissionSetup.MatchEnquirerPostcode);
						addCommandParameter(saveCommand, "@matchEnquirerCountry", m_AdmissionSetup.MatchEnquirerCountry);
						addCommandParameter(saveCommand, "@matchPupilYearOfEntry", m_AdmissionSetup.MatchPupilYearOfEntry);
						addCommandParameter(saveCommand, "@matchPupilSeasonOfEntry", m_AdmissionSetup.MatchPupilSeasonOfEntry);
						addCommandParameter(saveCommand, "@matchPupilYearGroup", m_AdmissionSetup.MatchPupilYearGroup);
						addCommandParameter(saveCommand, "@matchPupilTitle", m_AdmissionSetup.MatchPupilTitle);

						// Data extraction
						addCommandParameter(saveCommand, "@maxApplications", m_AdmissionSetup.MaxApplications);
						// Application import uses its own path, name-match flag, default status,
						// default agent relationship and contact match flags, separate from the
						// enquiry settings above.
						addCommandParameter(saveCommand, "@defaultApplicationPathForImport", m_AdmissionSetup.DefaultApplicationPathForImport);
						addCommandParameter(saveCommand, "@matchApplicationImportNameExactly", m_AdmissionSetup.MatchApplicationImportNameExactly);
						addCommandParameter(saveCommand, "@defaultApplicationStatusId", m_AdmissionSetup.DefaultApplicationStatusAttribute);
						addCommandParameter(saveCommand, "@defaultAgentRelationshipTypeId", m_AdmissionSetup.DefaultAgentRelationshipTypeAttribute);
						addCommandParameter(saveCommand, "@matchContactHouseNumber", m_AdmissionSetup.MatchContactHouseNumber);
						addCommandParameter(saveCommand, "@matchContactHouseName", m_AdmissionSetup.MatchContactHouseName);
						addCommandParameter(saveCommand, "@matchContactStreet", m_AdmissionSetup.MatchContactStreet);
						addCommandParameter(saveCommand, "@matchContactDistrict", m_AdmissionSetup.MatchContactDistrict);
						addCommandParameter(saveCommand, "@matchContactTown", m_AdmissionSetup.MatchContactTown);
						addCommandParameter(saveCommand, "@matchContactCounty", m_AdmissionSetup.MatchContactCounty);
						addCommandParameter(saveCommand, "@matchContactPostcode", m_AdmissionSetup.MatchContactPostcode);
						addCommandParameter(saveCommand, "@matchContactCountry", m_AdmissionSetup.MatchContactCountry);

                        // Read in the values thereturned dataset TRANSACTION
					
						DataSet results = Cache.CurrentDatabase.RetrieveDataSet(saveCommand);

                        // Commit comes before the table-count check, so an ArgumentException from
                        // that check still leaves the changes committed and propagates out of
                        // Save, since only the multiple-groups exception is caught.
                        transaction.Commit();

						// test the tables returned count
						if ( results.Tables.Count != AdmissionSetup.TABLE_SETUP_SAVE_COUNT )
						{
							throw new ArgumentException(AdmissionSetup.TABLE_SETUP_SAVE_COUNT.ToString() + " tables must be returned from the stored procedure.");
						}

						// refresh nursery flag
						Cache.CurrentSchool = new HomeSchoolBasic(results.Tables[0].Rows[0]);

						// refresh entity fields
						m_AdmissionSetup.Populate(results.Tables[1].Rows[0]);

						// Set only after the school and the entity have both been refreshed from
						// the returned rows.
						result = true;
					}
				}
				catch (DatabaseExceptionMultipleAdmissionGroups e)
				{
					// The multiple-groups error becomes a warning message, and Save returns false
					// without having committed.
					Cache.StatusMessage(e.Message, UserMessageEventEnum.MESSAGE_WARNING);
				}
            }

            return result;
        }


        /// <summary>
        /// Replacing the entity through the setter makes Save, Undo, Valid and Changed act on the
        /// new object; its lookups are not filled again here.
        /// </summary>
        public Entities.Admissions.AdmissionSetup RASetUp 
        {
            get
            {
                return m_AdmissionSetup;
            }
            set
            {
                m_AdmissionSetup = value; 
            }
        }

        public void Undo()
        {
            // Reverts the entity's edits without contacting the database.
            m_AdmissionSetup.UndoChanges();
        }



        public bool Valid()
        {
            return( m_AdmissionSetup.Valid() );
        }

        public void ClearChangeFlags()
        {
            // Clears the entity's change flags, so Changed reports false and Save writes nothing
            // until the entity is edited again.
            m_AdmissionSetup.ClearChangeFlags();
        }


        public bool Changed()
        {
            return( m_AdmissionSetup.Changed() );
        }
    }
}
