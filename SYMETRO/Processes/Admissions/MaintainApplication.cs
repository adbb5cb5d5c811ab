/*
 * Drives an admissions application editing screen. It decides from process permissions whether the
 * screen is read-only, loads lookup collections through stored procedures and gives them to the
 * DetailedApplication's attributes as valid-value providers, then loads, validates and saves the
 * application. The entity must be in place before lookups load, because PopulateLookups passes its
 * attributes as procedure parameters and ConnectValidValueDelegates writes into them; this is why
 * SetApplication and CreateApplicationFromPerson(Person) assign it first. Save uploads documents,
 * turns the entity into ISO-8859-1 XML, gathers many child XML parameters and writes everything
 * through one procedure inside a transaction, reloading the saved record before commit. Save's
 * telephone XML reads the matching process that only InitaiteTelephoneMatching creates, and
 * RetrieveApplication calls that after each load.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using Communication = SYMETRO.Entities.Admissions.Communication;

namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// Holds one DetailedApplication and the lookup collections its select boxes draw from. The
	/// lookups are cached in fields, returned directly by the properties, and offered through
	/// provider methods that AbstractCollectionReference delegates call whenever an attribute needs
	/// its valid values.
	/// </summary>
	public sealed class MaintainApplication : AdmissionsProcessBase
	{
        /// <summary>
        /// Result-set indexes for adm_pix_GetSelectionCriteria_Lookups, read by
        /// populateCriteriaLookups.
        /// </summary>
        private const int TABLE_CRITERION_TYPES = 0, TABLE_ALL_CRITERIA = 1;
        /// <summary>
        /// Result-set indexes for adm_pix_GetApplicationDetail_Lookups; populateDetailLookUps reads
        /// these two by name and reads tables 2 and 3 by literal index.
        /// </summary>
        private const int TABLE_LOG_STATUSES = 0, TABLE_VISIT_TYPES = 1, DETAIL_LOOKUP_TABLE_COUNT = 4;
        /// <summary>
        /// One encoding serves both the XmlTextWriter and the decoding of its bytes back to a
        /// string, so the encoding named in the XML declaration matches the one used to read the
        /// bytes.
        /// </summary>
        private const string ENCODING_LATIN1 = "ISO-8859-1";
        
        // VVV private fields
        private DetailedApplication m_detailedApplication;
        /// <summary>
        /// The two delete flags go to the save procedure, count as unsaved changes in Changed(),
        /// and are cleared after a committed save and by UndoChanges. m_ReadOnly is set by
        /// CheckProcessPermissions, and m_RecordWithdrawalInfo comes from table 10 of the lookup
        /// procedure.
        /// </summary>
        private bool m_Delete_Former_UPN, m_Delete_UPN, m_ReadOnly, m_RecordWithdrawalInfo;
        /// <summary>
        /// Most of these lookup collections are filled once by PopulateLookups from a single result
        /// set. m_NCYears and m_RegistrationGroups stay null when that result has too few tables.
        /// </summary>
        private ApplicationStatusCollection m_ApplicationStatuses;
        private IntakeGroups m_IntakeGroups;
        private AdmissionGroups m_AdmissionGroups;
        private AdmissionYears m_AdmissionYears;
        private Seasons m_AdmissionSeasons;
        private AdmissionsPolicyCollection m_Policies;
        private YearGroups m_YearGroups;
        private NationalCurriculumYears m_NCYears;
        private RegistrationGroups m_RegistrationGroups;
        private Houses m_HouseGroups;
        private WithdrawalReasons m_WithdrawalReasons;
        /// <summary>
        /// Rebuilt on every PopulateLookups call, since populateDetailLookUps runs outside the
        /// load-once guard.
        /// </summary>
        private LogStatusCollection m_LogStatuses;
        /// <summary>
        /// Both are rebuilt on every PopulateLookups call by populateCriteriaLookups. When its
        /// procedure returns no tables they keep their earlier values, or null on the first call.
        /// </summary>
        private CriterionTypes m_CriterionTypes;
        private Criteria m_AllCriteria;
        /// <summary>
        /// The new modifier hides any inherited static with the same name, so references inside
        /// this class read these values. CheckProcessPermissions tests the view, add and edit
        /// names.
        /// </summary>
        private new static readonly string m_ViewProcessName = "ADMViewApplications";
        private new static readonly string m_EditProcessName = "ADMEditApplications";
        private new static readonly string m_AddProcessName = "ADMAddApplications";
        private new static readonly string m_ProcessExceptionMsg = "You do not have rights to view Applications";

        /// <summary>
        /// Raised by Save with the exception message when the procedure throws
        /// DatabaseExceptionOpenApplication. It is invoked without a null check, so a handler must
        /// be attached before Save runs.
        /// </summary>
        public delegate void OpenApplicationDelegate(string Message);
        public event OpenApplicationDelegate OpenApplication;

        public delegate void InvalidUPNDelegate(string Message);
        public event InvalidUPNDelegate InvalidUPN;

        /// <summary>
        /// Raised by Save when the admission date is earlier than the date of birth. Like
        /// OpenApplication it is invoked directly and needs a subscriber.
        /// </summary>
        public delegate void DateOfAdmissionBeforeDateOfBirthDelegate(string Message);
        public event DateOfAdmissionBeforeDateOfBirthDelegate DateOfAdmissionBeforeDateOfBirth;

        public delegate void AgeOnEntryOutsideOfNCYearsDelegate(string Message);
        public event AgeOnEntryOutsideOfNCYearsDelegate AgeOnEntryOutsideOfNCYears;

        #region private methods

        /// <summary>
        /// Throws when the view process is unavailable, so nothing else is loaded for a user
        /// without view rights. Otherwise the form is read-only only when both add and edit are
        /// unavailable, so a user with view and edit but not add still gets an editable form.
        /// </summary>
        protected override void CheckProcessPermissions()
        {
            // check the process is available
            if (!Cache.ProcessAvailable(m_ViewProcessName))
            {
                throw new ProcessUnavailableException(m_ProcessExceptionMsg);
            }

            // determine if the form should be read only or editable
            m_ReadOnly = !Cache.ProcessAvailable(m_AddProcessName) && !Cache.ProcessAvailable(m_EditProcessName);
        }

        /// <summary>
        /// Populate the various properties that contain tables of lookup values that are used on this page
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_Populate_Application_Registration_Lookups")]
        private void PopulateLookups()
        {
            // m_AdmissionYears is assigned only inside this block, so it marks a completed load.
            // If the procedure returns no tables it stays null and the next call runs the query
            // again.
            if (m_AdmissionYears == null) // only if we haven't already populated (don't re-populate on return from a sub-form)
            {
                // The procedure name comes from the DatabaseCommand attribute on this method.
                IDbCommand c = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(MaintainApplication));
                c.CommandType = CommandType.StoredProcedure;
                // provide a candidate cohort date for the new application
                DatabaseCommandCreator.addCommandParameter(c,
                    "@DateOfAdmission", DetailedApplication.AdmissionDateAttribute);
                // Both parameters pass the entity's attribute objects rather than plain values, so
                // DetailedApplication must already be set when this runs.
                DatabaseCommandCreator.addCommandParameter(c,
                    "@IntakeGroupID", DetailedApplication.AppliedIntakeGroupAttribute);
                // Whenever any table comes back, tables 0, 1, 2, 4, 5, 6, 8, 9 and 10 are read
                // unconditionally, so in that case the procedure must return at least eleven
                // tables. Tables 13 and 14 are optional.
                DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(c);
                if (ds.Tables.Count > 0)
                {
                    m_AdmissionYears = new AdmissionYears(ds.Tables[0]);
                    m_AdmissionSeasons = new Seasons(ds.Tables[1]);
                    m_YearGroups = new YearGroups(ds.Tables[2]);

                    // Populate application states
                    m_ApplicationStatuses = new ApplicationStatusCollection();
                    m_ApplicationStatuses.Populate(ds.Tables[4]);
                    
                    // Populate Intake groups and pass providers for Admission years and seasons
                    m_IntakeGroups = new IntakeGroups(GetAdmissionYears, GetAdmissionSeasons, GetYearGroups, GetAdmissionPolicies);
                    m_IntakeGroups.Populate(ds.Tables[5]);
                    m_IntakeGroups.Sort();
                    // Clearing change flags after populating and sorting keeps the loaded data
                    // from counting as user edits.
                    m_IntakeGroups.ClearChangeFlags();

                    // Populate Admission groups
                    m_AdmissionGroups = new AdmissionGroups(ds.Tables[6]);
                    // Sorting before the linking loop means each intake group's AdmissionGroups
                    // list is filled in sorted order.
                    m_AdmissionGroups.Sort();

                    // link the intake and admission groups to make things quicker
                    if (m_IntakeGroups.Count > 0 && m_AdmissionGroups.Count > 0)
                    {
                        // Every pair is compared, and each admission group is added to every
                        // intake group whose ID equals its IntakeGroupID. For intake groups 1 and
                        // 2 and admission groups with IntakeGroupID 1, 1 and 2, group 1 gets two
                        // entries and group 2 gets one; an admission group with no matching intake
                        // is linked nowhere. GetAdmissionGroups later reads these lists, and
                        // because the block runs only on the first load the lists are not filled
                        // twice.
                        IntakeGroup ig;

                        foreach (IntakeGroup intake in m_IntakeGroups)
                        {
                            ig = intake;

                            foreach (AdmissionGroup ag in m_AdmissionGroups)
                            {
                                if (ag.IntakeGroupID == ig.ID)
                                {
                                    ig.AdmissionGroups.Add(ag);
                                }
                            }
                        }
                    }

                    // Populate NC Years
                    if (ds.Tables.Count > 13)
                    {
                        // With fewer than fourteen tables m_NCYears stays null, and GetNCYears
                        // then returns null to the year-taught-in attribute.
                        m_NCYears = new NationalCurriculumYears(ds.Tables[13]);
                    }
                    // Populate Registration Groups
                    if (ds.Tables.Count > 14)
                    {
                        // With fewer than fifteen tables m_RegistrationGroups stays null, and
                        // GetRegistrationGroups returns null.
                        m_RegistrationGroups = new RegistrationGroups(ds.Tables[14]);
                    }
                    m_HouseGroups = new Houses(ds.Tables[8]);
                    m_WithdrawalReasons = new WithdrawalReasons();
                    m_WithdrawalReasons.Populate(ds.Tables[9]);

                    // The first cell of the first row of table 10 is cast straight to bool, so
                    // that table needs a row with a non-null bit value or the cast throws.
                    m_RecordWithdrawalInfo = (bool)ds.Tables[10].Rows[0][0];
                }
            }

            // These run on every call, outside the load-once guard, so returning from a sub-form
            // refreshes log statuses, visit types, subjects and criteria.
            populateDetailLookUps();
            populateCriteriaLookups();

            // Runs last because it hands the status and log-status collections to the entity as
            // values, and those exist only after the steps above. The other bindings are delegates
            // that are read later.
            ConnectValidValueDelegates();
        }

        /// <summary>
        /// Returns true only after a commit. tableMessages stays null unless the procedure returned
        /// a second table with rows, and then it holds those rows whether or not the save went
        /// through. A validation failure, an admission date before the birth date, a failed upload,
        /// an Error message from the procedure and any caught DatabaseException all return false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_ApplicationDetail_Save")]
        public bool Save(bool ignoreAgeAgainstNCYears, out DataTable tableMessages)
        {
            bool bRet = false;
            tableMessages = null;
            // Valid posts its own status messages, so a false result here returns with nothing
            // further reported.
            if (Valid())
            {
                // The comparison is strict, so admission on the birth date itself passes this
                // check.
                if (DetailedApplication.AdmissionDateAttribute.Value < DetailedApplication.DateOfBirthAttribute.Value)
                {
                    DateOfAdmissionBeforeDateOfBirth("The applicant’s date of admission must be after their date of birth");
                    return bRet = false;
                }

                // Documents are uploaded before any XML is built or the transaction opens, so a
                // failed upload ends the save with no database write.
                if (!uploadDocuments())
                {
                    // document upload failed. Cancelling save.
                    Cache.StatusMessage("Could not upload documents, save failed.", UserMessageEventEnum.Error);
                    return bRet;
                }

                // Build XML

                // create an empty memory stream to hold the xml, pass this to the XMLWriter constructor
                Encoding encoding = Encoding.GetEncoding(ENCODING_LATIN1);
                // The entity is written through an XmlTextWriter on a memory stream.
                // WriteStartDocument(true) writes a declaration marked standalone, with the
                // encoding named in it.
                MemoryStream memstream = new MemoryStream();
                XmlTextWriter xmlwriter = new XmlTextWriter(memstream, encoding);
                // begin writing
                xmlwriter.WriteStartDocument(true);
                // generate xml for the entity to be saved
                DetailedApplication.GenerateXml(xmlwriter);
                // finish writing
                xmlwriter.WriteEndDocument();
                // Closing the writer flushes its buffered output into the stream before the bytes
                // are read.
                xmlwriter.Close();
                // MemoryStream.ToArray still returns the contents after Close, so the string below
                // is built from the closed stream.
                memstream.Close();
                // get resulting xml as a string
                string xml = encoding.GetString(memstream.ToArray());


                // save this xml
                using (DatabaseTransaction trans = new DatabaseTransaction())
                {
                    // Only the DatabaseException types below are caught; any other exception
                    // leaves the using block and reaches the caller.
                    try
                    {
                        IDbCommand c = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(MaintainApplication));                        
                        c.CommandType = CommandType.StoredProcedure;
                        DatabaseCommandCreator.addCommandParameter(c, "@user_id", Cache.CurrentUser.UserID);

                        DatabaseCommandCreator.addCommandParameter(c, "@application_xml", xml);
                        // Each document parameter collects the save rows of every document
                        // collection in its area into one XML value. These are the same
                        // collections that uploadDocuments sent beforehand.
                        DatabaseCommandCreator.addCommandParameter(c, "@medical_condition_document_xml", getMedicalConditionsDocumentXML());
                        DatabaseCommandCreator.addCommandParameter(c, "@medical_event_document_xml", getMedicalEventsDocumentXML());
                        DatabaseCommandCreator.addCommandParameter(c, "@medical_note_xml", getMedicalNotesDocumentXML());
                        DatabaseCommandCreator.addCommandParameter(c, "@pep_document_xml", getPEPDocumentXML());
                        // getOtherTelephonesXML reads m_MatchingTelephonesProcess, which exists
                        // only after InitaiteTelephoneMatching has run, as it does at the end of
                        // RetrieveApplication.
                        DatabaseCommandCreator.addCommandParameter(c, "@other_telephones_xml", getOtherTelephonesXML());
                        // Carries only the linked communications whose state is Deleted.
                        DatabaseCommandCreator.addCommandParameter(c, "@deleted_communications_xml", getDeletedCommunicationsXML());
                        string sCohabiteesSaveXML = m_detailedApplication.Residencies.GetCohabiteesSaveXML();
                        DatabaseCommandCreator.addCommandParameter(c, "@cohabitees_xml", sCohabiteesSaveXML);

                        // only update photo if it has been changed as the new attribute is the completed path
                        if (DetailedApplication.PhotographAttribute.Changed())
                        {
                            DatabaseCommandCreator.addCommandParameter(c, "@photo", DetailedApplication.PhotographAttribute.Value);
                        }
                        else // do not update, save complications and unnecessary network access
                        {                            
                            DatabaseCommandCreator.addCommandParameter(c, "@photo", null);
                        }

                        // The parameter is created without a value and filled by the branches
                        // below, which are checked in order: ForceNew gives "P", ForceTemporary
                        // gives "T", otherwise an edited UPN attribute gives "C", otherwise "J".
                        // With IssueUPN set to ForceNew and the UPN also edited, "P" is sent and
                        // the edit does not select "C".
                        IDataParameter paramIssueUPN = DatabaseCommandCreator.addCommandParameter(c, "@issue_upn");
                        if (DetailedApplication.IssueUPN == AcademicPerson.UPNEnum.ForceNew)
                        {
                            paramIssueUPN.Value = "P";
                        }
                        else if (DetailedApplication.IssueUPN == AcademicPerson.UPNEnum.ForceTemporary)
                        {
                            paramIssueUPN.Value = "T";
                        }
                        else if (DetailedApplication.UniquePupilNoAttribute.Changed())
                        {
                            paramIssueUPN.Value = "C"; // Custom
                        }
                        else
                        {
                            paramIssueUPN.Value = "J";
                        }

                        // Both delete flags are sent as they stand and are cleared only after a
                        // successful commit.
                        DatabaseCommandCreator.addCommandParameter(c, "@delete_former_upn", m_Delete_Former_UPN);
                        DatabaseCommandCreator.addCommandParameter(c, "@delete_upn", m_Delete_UPN);
                        // Each child collection builds its own save XML, and all of them reach the
                        // procedure in this one call within the same transaction as the
                        // application XML.
                        DatabaseCommandCreator.addCommandParameter(c, "@previous_names_xml", m_detailedApplication.PreviousNames.GetHistoricalNamesSaveContent());
                        DatabaseCommandCreator.addCommandParameter(c, "@medical_practice_XML", m_detailedApplication.MedicalPractices.GetLinkedOthersSaveXMLContent());
                        DatabaseCommandCreator.addCommandParameter(c, "@disabilityXML", m_detailedApplication.ApplicantDisabilities.ToXmlParameter());
                        DatabaseCommandCreator.addCommandParameter(c, "@free_school_meal_XML", m_detailedApplication.GetFreeMealDetailsXML());
                        DatabaseCommandCreator.addCommandParameter(c, "@LinkedAgentsXML", m_detailedApplication.LinkedAgents.GetLinkedAgentsSaveXMLContent());
                        DatabaseCommandCreator.addCommandParameter(c, "@LinkedAgenciesXML", m_detailedApplication.LinkedAgencies.GetLinkedOthersSaveXMLContent());
                        DatabaseCommandCreator.addCommandParameter(c, "@udf_values_XML", DetailedApplication.UDFValues.GetValuesSaveXMLContent());
                        DatabaseCommandCreator.addCommandParameter(c, "@academic_person_udf_XML", DetailedApplication.AcademicPersonUDFValues.GetValuesSaveXMLContent());
                        DatabaseCommandCreator.addCommandParameter(c, "@newcomer_details_XML", m_detailedApplication.NewcomerDetailsCollection.GetStudentNewcomerXML());
                        // Enquiry documents are sent only for a new application that has at least
                        // one; otherwise DBNull is passed. GetApplicationDocuments still uploads
                        // them whenever any exist, whatever the state.
                        if (m_detailedApplication.EnquiryDocuments != null &&
                            m_detailedApplication.EnquiryDocuments.Count > 0 &&
                            m_detailedApplication.State == enumEntityState.New)
                        {
                            DatabaseCommandCreator.addCommandParameter(c, "@enquiry_documents_xml", getEnquiryDocumentXML());
                        }
                        else
                        {
                            DatabaseCommandCreator.addCommandParameter(c, "@enquiry_documents_xml", DBNull.Value);
                        }

                        DatabaseCommandCreator.addCommandParameter(c, "@subject_details_XML", m_detailedApplication.ApplicationSubjectCollection.GetSubjectChoicesSaveXMLContent());
                        DatabaseCommandCreator.addCommandParameter(c, "@proficiency_in_english_xml", m_detailedApplication.ProficiencyInEnglishDetailsCollection.GetProficiencyInEnglishXML());

                        // The country-of-birth parameter is added only when a name is present and
                        // NationID is non-zero; otherwise it is left out of the command
                        // altogether.
                        if (!string.IsNullOrEmpty(DetailedApplication.CountryOfBirthNameAttribute.Value) && DetailedApplication.CountryOfBirth.NationID != 0)
                        {
                            DatabaseCommandCreator.addCommandParameter(c, "@Country_of_birth", DetailedApplication.CountryOfBirth.NationID);
                        }

                        // Table 0 carries the saved application's ID in column 1 of its first row.
                        // Table 1, when present, carries messages with a severity column.
                        DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(c);

                        bool hasError = false;
                        // Messages are examined only when exactly two tables come back.
                        if (ds.Tables.Count == 2)
                        {
                            // Any row in table 1 is copied out, so warnings reach the caller as
                            // well, and only rows whose severity is 'Error' block the save. Two
                            // 'Warning' rows, for example, give a two-row tableMessages, hasError
                            // false, a commit and a true result.
                            if (ds.Tables[1].Rows.Count > 0 || ds.Tables[1].Select("severity = 'Error'").Length > 0)
                            {
                                // Copy detaches the messages from the result set so they outlive
                                // it.
                                tableMessages = ds.Tables[1].Copy();
                                if (tableMessages.Rows.Count > 0 && tableMessages.Select("severity" + " = " + "'Error'").Length > 0)
                                {
                                    // error message/s returned from procedure. Roll back and return validation messages to screen
                                    hasError = true;
                                }
                            }
                        }

                        // The reload runs inside the still-open transaction and only when no error
                        // was reported, so the entity is refilled from the stored record
                        // identified by the returned ID.
                        if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && !hasError)
                        {
                            // Column 1 must hold a non-null integer for this cast to succeed.
                            RetrieveApplication((int)ds.Tables[0].Rows[0][1]);
                        }

                        if (!hasError)
                        {
                            // ClearChangeFlags and the flag resets come after the reload, so
                            // Changed() reports false once the save completes.
                            trans.Commit();
                            bRet = true;
                            DetailedApplication.ClearChangeFlags();
                            DeleteFormerUPN = false;
                            DeleteUPN = false;
                        }
                        else
                        {
                            // On rollback bRet stays false and tableMessages holds the rows that
                            // include the errors.
                            trans.RollBack();
                        }
                    }
                    catch (DatabaseExceptionOpenApplication ex)
                    {
                        OpenApplication(ex.Message);
                        bRet = false;
                    }
                    catch (DatabaseExceptionDuplicateUniqueLearnerNumber ue)
                    {
                        Cache.StatusMessage(ue.Message, UserMessageEventEnum.Error);
                        bRet = false;
                    }
                    catch (DatabaseExceptionInvalidUniqueLearnerNumber ivn)
                    {
                        Cache.StatusMessage(ivn.Message, UserMessageEventEnum.Error);
                        bRet = false;
                    }
                    catch (DatabaseException e)
                    {
                        // Any other database error is posted as an error status message. The
                        // transaction is neither committed nor explicitly rolled back on these
                        // paths.
                        Cache.StatusMessage(e.Message, UserMessageEventEnum.Error);
                        bRet = false;
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Returns the procedure's bool result for the entity's date-of-birth and admission-date
        /// attributes. The scalar is cast straight to bool, so the procedure must return a non-null
        /// bit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_Validate_Applicant_Age_On_Entry")]
        public bool ValidateAgeAgainstNCYears()
        {
            IDbCommand c = createDatabaseCommandFromAttribute();
            DatabaseCommandCreator.addCommandParameter(c, "@DOB", DetailedApplication.DateOfBirthAttribute);
            DatabaseCommandCreator.addCommandParameter(c, "@DOA", DetailedApplication.AdmissionDateAttribute);

            c.CommandType = CommandType.StoredProcedure;

            return (bool)Cache.CurrentDatabase.RetrieveScalar(c);
        }

        /// <summary>
        /// Creates and populates the data required to save an application.
        /// The applicant's name, date of birth, gender are populated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_create_applicant_from_previous_details")]
        public bool CreateApplicationFromPerson(int person_id)
        {
            // create the xml to pass into the stored procedure to create the new application record
            // create an empty memory stream to hold the xml, pass this to the XMLWriter constructor
            Encoding encoding = Encoding.GetEncoding(ENCODING_LATIN1);
            // Builds a new application's data for an existing person. The person ID is wrapped in
            // XML, the procedure returns that person's details, and DetailedApplication.Populate
            // fills the current entity, which must already exist because this overload does not
            // create it. It always returns true.
            MemoryStream memstream = new MemoryStream();
            XmlTextWriter xmlwriter = new XmlTextWriter(memstream, encoding);
            // begin writing
            xmlwriter.WriteStartDocument(true);

            // For person_id 42 the body is <data><persons><person person_id="42"
            // /></persons></data> after the declaration. WriteEndDocument closes the data element
            // that is left open here.
            xmlwriter.WriteStartElement("data");
            xmlwriter.WriteStartElement("persons");
            xmlwriter.WriteStartElement("person");
            xmlwriter.WriteAttributeString("person_id", person_id.ToString());
            xmlwriter.WriteEndElement();
            xmlwriter.WriteEndElement();

            // finish writing
            xmlwriter.WriteEndDocument();
            xmlwriter.Close();
            memstream.Close();
            // get resulting xml as a string
            string xml = encoding.GetString(memstream.ToArray());

            // create the sql command
            IDbCommand c = createDatabaseCommandFromAttribute();
            c.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(c, "@xmlPersonIDs", xml);
            DatabaseCommandCreator.addCommandParameter(c, "@outputTablesToCaller", "T");
            DatabaseCommandCreator.addCommandParameter(c, "@UserID", "0");

            // retrieve the data
            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(c);
            // prepare the application entity for use
            DetailedApplication.CriteriaCollection = GetCriteria();
            // CriteriaCollection is set before Populate, here and in RetrieveApplication.
            // GetCriteria wraps m_AllCriteria, which holds data only after populateCriteriaLookups
            // has run.
            DetailedApplication.Populate(ds);

            return true;
        }

        /// <summary>
        /// Loads an application by ID into the current entity. LinkedVisits is replaced with a new
        /// visit set before Populate, and telephone matching starts after it so the freshly loaded
        /// applicant and contact phones are the ones registered. Save calls this to reload a saved
        /// record; it always returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_Retrieve_Application_Details")]
        public bool RetrieveApplication(int application_id)
        {
            IDbCommand c = createDatabaseCommandFromAttribute();
            DatabaseCommandCreator.addCommandParameter(c, "@application_id", application_id);
            DatabaseCommandCreator.addCommandParameter(c, "@user_id", Cache.CurrentUser.UserID);

            c.CommandType = CommandType.StoredProcedure;

            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(c);
            DetailedApplication.CriteriaCollection = GetCriteria();

            createVisitSummarys();

            DetailedApplication.Populate(ds);

            // Initiate telephone matching
            InitaiteTelephoneMatching();

            return true;
        }

        /// <summary>
        /// Fills the entity's agency and agent details from the procedure's result for the given
        /// agency, agent and enquiry IDs; always returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_getAgencyAgent_Details_ForEnquire")]
        public bool RetrieveAgencyAgentForEnquire(int agencyId, int agentId, int enquiryId)
        {
            IDbCommand c = createDatabaseCommandFromAttribute();
            DatabaseCommandCreator.addCommandParameter(c, "@agencyId", agencyId);
            DatabaseCommandCreator.addCommandParameter(c, "@agentId", agentId);
            DatabaseCommandCreator.addCommandParameter(c, "@enquiryId", enquiryId);

            c.CommandType = CommandType.StoredProcedure;

            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(c);

            DetailedApplication.PopulateAgencyAgentForEnquire(ds);

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.sta_pix_getAgenciesForApplications")]
        public void RetrieveLinkedAgencies(int application_id)
        {
            // An ID of zero or less, as for an application not yet saved, skips the query and
            // leaves LinkedAgencies untouched. A result with no tables does the same.
            if (application_id > 0)
            {
                IDbCommand c = createDatabaseCommandFromAttribute();
                DatabaseCommandCreator.addCommandParameter(c, "@application_id", application_id);

                c.CommandType = CommandType.StoredProcedure;

                DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(c);

                if (ds.Tables.Count != 0)
                {
                    DetailedApplication.LinkedAgencies.Populate(ds.Tables[0]);
                }
            }
        }

        /// <summary>
        /// Loads criterion types and the full criteria list; PopulateLookups calls this on every
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_GetSelectionCriteria_Lookups")]
        private void populateCriteriaLookups()
        {
            // Fetch procedure output
            IDbCommand cGetSummary = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(MaintainApplication));
            cGetSummary.CommandType = CommandType.StoredProcedure;
            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cGetSummary);

            if (ds.Tables.Count > 0)
            {
                m_CriterionTypes = new CriterionTypes(ds.Tables[TABLE_CRITERION_TYPES]);
                m_AllCriteria = new Criteria(ds.Tables[TABLE_ALL_CRITERIA]);
            }
        }

        /// <summary>
        /// Requires tables 0 to 3, with at least one row in table 3. The shared VisitTypes.Instance
        /// is repopulated, and AllSubjects is replaced with a new list rather than appended to, so
        /// repeated calls do not duplicate subjects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_GetApplicationDetail_Lookups")]
        private void populateDetailLookUps()
        {
            IDbCommand cGetSummary = createDatabaseCommandFromAttribute();
            cGetSummary.CommandType = CommandType.StoredProcedure;
            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cGetSummary);

            m_LogStatuses = new LogStatusCollection();
            m_LogStatuses.Populate(ds.Tables[TABLE_LOG_STATUSES]);

            VisitTypes.Instance.Populate(ds.Tables[TABLE_VISIT_TYPES]);

            DetailedApplication.AllSubjects = new List<LookupType>();
            LookupType subject;
            foreach (DataRow row in ds.Tables[2].Rows)
            {
                subject = new LookupType(row);
                DetailedApplication.AllSubjects.Add(subject);
            }

            // The subject-choice flag comes from the first row of table 3.
            DetailedApplication.PopulateSubjectChoiceFlag(ds.Tables[3].Rows[0]);
        }

        #endregion


        #region public methods

        /// <summary>
        /// Pending UPN deletions make the form count as changed even when the entity itself has no
        /// edits.
        /// </summary>
        public bool Changed()
        {
            return DeleteUPN || DeleteFormerUPN || m_detailedApplication.Changed();
        }

        /// <summary>
        /// A null communicatee leaves the new communication's default in place. The application is
        /// always linked and the applicant is always added to About.
        /// </summary>
        public Communication CreateCommunicationFromApplication(CommunicationPerson communicatee)
        {
            Communication communication = new Communication();

            if (communicatee != null)
            {
                communication.Communicatee = communicatee;
            }

            communication.LinkedEntities.Add(DetailedApplication.ToCommunicationLinkedEntity());
            communication.Notes = "Regarding application for " + DetailedApplication.Applicant.LegalFullName;
            // Add default about field
            communication.About.Add(new CommunicationPerson(DetailedApplication.Applicant));

            return communication;
        }

        /// <summary>
        /// Calculates age at time of admission, independent of UI
        /// </summary>
        public string CalculateAgeOnEntry()
        {
            // Returns the years and months between date of birth and admission date, with each
            // unit label fetched through Cache.UserInterfaceLabel. It returns an empty string when
            // the admission date is null, is the minimum value or is not after the birth date, and
            // also when both parts come to zero.
            string duration = "";
            // Calculate age as at entry
            if (!DetailedApplication.AdmissionDateAttribute.IsNull
                && DetailedApplication.AdmissionDateAttribute.Value != DateTime.MinValue
                && DetailedApplication.AdmissionDateAttribute.Value >
                DetailedApplication.DateOfBirthAttribute.Value)
            {
                // Differences are taken field by field and then borrowed. A year difference of 6,
                // month difference of -2 and day difference of -10 become month -3 because the day
                // is negative, then 5 years and 9 months because the month is negative. Days only
                // drive the borrowing and are never shown.
                int ageOnEntry = DetailedApplication.AdmissionDateAttribute.Value.Year -
                    DetailedApplication.DateOfBirthAttribute.Value.Year;

                int month = DetailedApplication.AdmissionDateAttribute.Value.Month -
                    DetailedApplication.DateOfBirthAttribute.Value.Month;

                int day = DetailedApplication.AdmissionDateAttribute.Value.Day -
                    DetailedApplication.DateOfBirthAttribute.Value.Day;

                if (day < 0)
                {
                    month--;
                }
                if (month < 0)
                {
                    ageOnEntry--;
                    month += 12;
                }

                // A zero year count adds nothing, so an applicant admitted at eight months old
                // shows only the month part, with no comma.
                switch (ageOnEntry)
                {
                    case 1:
                        duration = "1 " + Cache.UserInterfaceLabel("year");
                        break;
                    case 0:
                        break;
                    default:
                        duration = ageOnEntry.ToString() + " " + Cache.UserInterfaceLabel("years");
                        break;
                }

                // The separator is added only when both a year part and a month part are present.
                if (duration.Length > 0 && month > 0)
                {
                    duration += ", ";
                }

                switch (month)
                {
                    case 0:
                        break;
                    case 1:
                        duration += "1 " + Cache.UserInterfaceLabel("month");
                        break;
                    default:
                        duration += month.ToString() + Cache.UserInterfaceLabel(" months");
                        break;
                }
            }

            return duration;
        }

        /// <summary>
        /// Validation
        /// </summary>
        public bool Valid()
        {
            // Starts false, so a null DetailedApplication returns false. Otherwise the entity's
            // own Valid sets the starting result, and the date checks below can only lower it.
            bool result = false;
            if (DetailedApplication != null)
            {
                result = DetailedApplication.Valid();

                // Every free school meal and milk record is checked, and each offending record
                // posts its own message. The transport loop instead returns at the first offending
                // record, which also skips the meal-pattern check. A null start or end date is
                // skipped, and a date equal to the birth date passes.
                foreach (FreeSchoolMeal freeSchoolMeals in m_detailedApplication.FreeSchoolMealRecords)
                {
                    if ((!freeSchoolMeals.StartDateAttribute.IsNull && freeSchoolMeals.StartDate <
                        m_detailedApplication.Applicant.DateOfBirth) || (!freeSchoolMeals.EndDateAttribute.IsNull
                        && freeSchoolMeals.EndDate < m_detailedApplication.Applicant.DateOfBirth))
                    {
                        Cache.StatusMessage("Free School Meal Start Date / End Date can not be earlier than applicant's date of birth.", UserMessageEventEnum.Error);
                        result = false;
                    }
                }

                foreach (FreeSchoolMilk freeSchoolMilk in m_detailedApplication.FreeSchoolMilkRecords)
                {
                    if ((!freeSchoolMilk.StartDateAttribute.IsNull && freeSchoolMilk.StartDate <
                        m_detailedApplication.Applicant.DateOfBirth) || (!freeSchoolMilk.EndDateAttribute.IsNull
                        && freeSchoolMilk.EndDate < m_detailedApplication.Applicant.DateOfBirth))
                    {
                        Cache.StatusMessage("Free School Milk Start Date / End Date can not be earlier than applicant's date of birth.", UserMessageEventEnum.Error);
                        result = false;
                    }
                }

                foreach (FreeSchoolTransport freeSchoolTransport in m_detailedApplication.FreeSchoolTransportRecords)
                {
                    if ((!freeSchoolTransport.StartDateAttribute.IsNull && freeSchoolTransport.StartDate <
                        m_detailedApplication.Applicant.DateOfBirth) || (!freeSchoolTransport.EndDateAttribute.IsNull
                        && freeSchoolTransport.EndDate < m_detailedApplication.Applicant.DateOfBirth))
                    {
                        Cache.StatusMessage("Free School Transport Start Date / End Date can not be earlier than applicant's date of birth.", UserMessageEventEnum.Error);
                        result = false;
                        return result;
                    }
                }

                // The meal-pattern check posts a status message but does not change the result.
                if (!DetailedApplication.IsMealPatternValid())
                {
                    Cache.StatusMessage("", UserMessageEventEnum.Error);
                }
            }
            return result;
        }
        #endregion


        #region Properties

        /// <summary>
        /// Getters in this region hand out the cached lookup instances themselves, so callers share
        /// them with the provider methods.
        /// </summary>
        public ApplicationStatusCollection AppliactionStatuses
        {
            get { return m_ApplicationStatuses; }
        }

        public AdmissionGroups AdmissionGroups
        {
            get { return m_AdmissionGroups; }
        }

        public AdmissionYears AdmissionYears
        {
            get { return m_AdmissionYears; }
        }

        public IntakeGroups IntakeGroups
        {
            get { return m_IntakeGroups; }
        }

        public AdmissionsPolicyCollection AdmissionPolicies
        {
            get { return m_Policies; }
        }

        public NationalCurriculumYears NCYears
        {
            get { return m_NCYears; }
        }

        public YearGroups YearGroups
        {
            get { return m_YearGroups; }
        }

        public RegistrationGroups RegistrationGroups
        {
            get { return m_RegistrationGroups; }
        }

        public Houses HouseGroups
        {
            get { return m_HouseGroups; }
        }

        public WithdrawalReasons WithdrawReasons
        {
            get { return m_WithdrawalReasons; }
        }

        public LogStatusCollection LogStatuses
        {
            get { return m_LogStatuses; }
        }
        #endregion

        #region Validation providers

        /// <summary>
        /// Provider for WithdrawnReasonAttribute; returns the cached collection itself.
        /// </summary>
        private AbstractCollection getWithdrawalReasons()
        {
            return m_WithdrawalReasons;
        }

        #region > Provider delegates

        /// <summary>
        /// Provider methods in this region are bound through AbstractCollectionReference and called
        /// when an attribute needs its valid values, so they report the fields as they are at that
        /// moment. Some return the cached collection itself, while GetAdmissionGroups,
        /// GetAdmissionPolicies and GetIntakeGroups build a new AbstractCollection on each call.
        /// </summary>
        public AbstractCollection GetApplicationStatus()
        {
            return m_ApplicationStatuses;
        }

        /// <summary>
        /// Narrows admission groups to those linked to the applied intake group during
        /// PopulateLookups; with no intake group chosen the list is empty. If intake group 1 has
        /// admission groups A and B linked, selecting it offers exactly A and B.
        /// </summary>
        public AbstractCollection GetAdmissionGroups()
        {
            AbstractCollection results = new AbstractCollection();
            if (DetailedApplication.AppliedIntakeGroup != null)
            {
                foreach (AdmissionGroup ag in DetailedApplication.AppliedIntakeGroup.AdmissionGroups)
                {
                    results.Add(ag);
                }
            }
            return results;
        }

        public AbstractCollection GetAdmissionYears()
        {
            return m_AdmissionYears;
        }

        public AbstractCollection GetAdmissionSeasons()
        {
            return m_AdmissionSeasons;
        }

        /// <summary>
        /// Returns an empty collection rather than null while m_Policies is null.
        /// </summary>
        public AbstractCollection GetAdmissionPolicies()
        {
            AbstractCollection results = new AbstractCollection();
            if (m_Policies != null)
            {
                foreach (AdmissionsPolicy ap in m_Policies)
                {
                    results.Add(ap);
                }
            }
            return results;
        }

        public AbstractCollection GetYearGroups()
        {
            return m_YearGroups;
        }

        /// <summary>
        /// Iterates m_IntakeGroups without a null check, so PopulateLookups must have loaded it
        /// first.
        /// </summary>
        public AbstractCollection GetIntakeGroups()
        {
            AbstractCollection results = new AbstractCollection();
            foreach (IntakeGroup ig in m_IntakeGroups)
            {
                results.Add(ig);
            }
            return results;
        }

        public AbstractCollection GetNCYears()
        {
            return m_NCYears;
        }

        public AbstractCollection GetRegistrationGroups()
        {
            return m_RegistrationGroups;
        }

        public AbstractCollection GetHouseGroups()
        {
            return m_HouseGroups;
        }

        public AbstractCollection GetLogStatus()
        {
            return m_LogStatuses;
        }

        public CriterionTypes CriterionTypes
        {
            get
            {
                return m_CriterionTypes;
            }
        }

        public Criteria AllCriteria
        {
            get
            {
                return m_AllCriteria;
            }
        }

        /// <summary>
        /// Wraps m_AllCriteria in a new CollectionBaseWrapper on each call; populateCriteriaLookups
        /// must have run for the wrapper to hold data.
        /// </summary>
        public AbstractCollection GetCriteria()
        {
            return new CollectionBaseWrapper(m_AllCriteria);
        }

        #endregion


        #endregion

        #region public properties

        public bool ReadOnly
        {
            get { return m_ReadOnly; }
        }

        /// <summary>
        /// The setter only swaps the entity. Unlike SetApplication, it neither loads lookups nor
        /// connects valid-value delegates.
        /// </summary>
        public DetailedApplication DetailedApplication
        {
            get
            {
                return m_detailedApplication;
            }
            set
            {
                this.m_detailedApplication = value;
            }
        }

        public bool DeleteFormerUPN
        {
            get
            {
                return m_Delete_Former_UPN;
            }
            set
            {
                this.m_Delete_Former_UPN = value;
            }
        }

        public bool DeleteUPN
        {
            get
            {
                return m_Delete_UPN;
            }
            set
            {
                this.m_Delete_UPN = value;
            }
        }

        /// <summary>
        /// Read from table 10 of the lookup procedure on the first load; false until then.
        /// </summary>
        public bool RecordWithdrawalInfo
        {
            get
            {
                return m_RecordWithdrawalInfo;
            }
        }

        #endregion

        #region private methods - event handlers

        // this method will change min date for admission date, and no error message will be provided because the whole point is to prevent an invalid date being entered
        private void AppliedAdmissionGroupAttribute_AttributeValueChanged(object sender, AttributeValueChangedEventArgs args)
        {
            // prevent errors
            if (!DetailedApplication.AdmissionDateAttribute.IsNull && !DetailedApplication.AppliedAdmissionGroupAttribute.IsNull)
            {
                // Raises the admission date's minimum to the chosen admission group's date of
                // admission. With either attribute null nothing changes, so no minimum is set from
                // an empty selection.
                DetailedApplication.AdmissionDateAttribute.MinValue = DetailedApplication.AppliedAdmissionGroup.DateOfAdmission;
            }
        }

        // this method will update the admissiongroup valid values
        private void AppliedIntakeGroupAttribute_AttributeValueChanged(object sender, AttributeValueChangedEventArgs args)
        {
            // Rebinds the admission-group list to GetAdmissionGroups once an intake group is
            // chosen. That provider reads AppliedIntakeGroup when called, so the choices follow
            // the new intake group.
            if (!DetailedApplication.AppliedIntakeGroupAttribute.IsNull && DetailedApplication.AppliedIntakeGroup != null)
            {
                // update the applicant admission group
                DetailedApplication.AppliedAdmissionGroupAttribute.ValidValuesDelegate = new AbstractCollectionReference(GetAdmissionGroups);
            }
        }
        #endregion

        /// <summary>
        /// Call this method AFTER initialising the DetailedApplication because the code references the properties of the Entity
        /// </summary>
        /// <param name="application">Detailed application</param>
        public void SetApplication(DetailedApplication application)
        {
            // The field is set first because PopulateLookups reads the entity's attributes and
            // ConnectValidValueDelegates writes to them.
            m_detailedApplication = application;
            PopulateLookups();
        }

        /// <summary>
        /// Creates the DetailedApplication for the given person and populates the lookups
        /// </summary>
        /// <param name="person">Person the application is created for</param>
        public void CreateApplicationFromPerson(Person person)
        {
            // Builds a new entity from the person and gives it a new visit set, then loads the
            // lookups and binds them. No application record is retrieved here.
            m_detailedApplication = new DetailedApplication(person);
            createVisitSummarys();

            PopulateLookups();
        }

        /// <summary>
        /// Use this method to connect up the valid values delegate to methods (GetHouseGroups) that should return the valid values for the select box
        /// </summary>
        private void ConnectValidValueDelegates()
        {
            // Most bindings are delegates evaluated later. The two collection assignments below
            // pass the current instances instead, and since populateDetailLookUps builds a new
            // m_LogStatuses on each PopulateLookups call, this method runs again at the end of
            // each call to hand over the new one.
            DetailedApplication.YearGroupAttribute.ValidValuesDelegate = new AbstractCollectionReference(GetYearGroups);
            DetailedApplication.StatusAttribute.ValidValuesDelegate = new AbstractCollectionReference(GetApplicationStatus);
            DetailedApplication.AppliedIntakeGroupAttribute.ValidValuesDelegate = new AbstractCollectionReference(GetIntakeGroups);
            DetailedApplication.AppliedAdmissionGroupAttribute.ValidValuesDelegate = new AbstractCollectionReference(GetAdmissionGroups);
            DetailedApplication.YearTaughtInAttribute.ValidValuesDelegate = new AbstractCollectionReference(GetNCYears);
            DetailedApplication.RegistrationGroupAttribute.ValidValuesDelegate = new AbstractCollectionReference(GetRegistrationGroups);
            DetailedApplication.HouseAttribute.ValidValuesDelegate = new AbstractCollectionReference(GetHouseGroups);
            // Boarder status, enrolment mode and provision type draw on shared caches outside this
            // class rather than on this process's own lookups.
            DetailedApplication.BoarderStatusAttribute.ValidValuesDelegate = new AbstractCollectionReference(SYMETRO.Entities.GroupCache.GetBoarders);
            DetailedApplication.EnrollmentModeAttribute.ValidValuesDelegate = new AbstractCollectionReference(SYMETRO.Entities.LookupCache.GetDRAVITECEnrolmentStatuses);

            DetailedApplication.WithdrawnReasonAttribute.ValidValuesDelegate = new AbstractCollectionReference(getWithdrawalReasons);

            // control over valid states when changing the status for an application
            DetailedApplication.ApplicationStatusCollection = this.GetApplicationStatus();

            DetailedApplication.LogStatusCollection = GetLogStatus();


            DetailedApplication.NCProvisionAttribute.ValidValuesDelegate = new AbstractCollectionReference(NurseryCareProvisionCache.GetProvisionTypes);
        }

        /// <summary>
        /// Names the one hosted process by its type name rather than by a literal string.
        /// </summary>
        public static String[] HostedProcessName()
        {
            return new string[] { typeof(MaintainOtherTelephones).Name };
        }

        /// <summary>
        /// Null until InitaiteTelephoneMatching runs.
        /// </summary>
        private MaintainOtherTelephones m_MatchingTelephonesProcess;

        public MaintainOtherTelephones MatchingTelephonesProcess
        {
            get
            {
                return m_MatchingTelephonesProcess;
            }
        }

        /// <summary>
        /// Builds a new matching process on each call, replacing the previous one. It registers the
        /// applicant's telephones, then collects each contact's main telephone into one Home-domain
        /// collection. Contacts without a main telephone are skipped, and with no relations only
        /// the applicant's phones are registered.
        /// </summary>
        public void InitaiteTelephoneMatching()
        {
            // Prepare for telephone comparison
            m_MatchingTelephonesProcess = new MaintainOtherTelephones(this);
            // Register all applicant other phones
            m_MatchingTelephonesProcess.RegisterTelephoneCollection(m_detailedApplication.Telephones);
            // Register all contact other phones
            if (m_detailedApplication.Relations.Count > 0)
            {
                TelephoneCollection allContactPhones = new TelephoneCollection(InformationDomainEnum.Home);
                foreach (ApplicationRelation applicationRelation in m_detailedApplication.Relations)
                {
                    if (applicationRelation.ContactPerson.MainTelephone != null)
                    {
                        allContactPhones.Add(applicationRelation.ContactPerson.MainTelephone);
                    }
                }
                m_MatchingTelephonesProcess.RegisterTelephoneCollection(allContactPhones);
            }
        }

        private string getOtherTelephonesXML()
        {
            // Passes this process and the applicant's telephones; m_MatchingTelephonesProcess must
            // already exist.
            return m_MatchingTelephonesProcess.GetOtherPhonesSaveXML(this, m_detailedApplication.Telephones);
        }

        private string getDeletedCommunicationsXML()
        {
            SYMETROXmlDocument communicationsDoc = new SYMETROXmlDocument();
            XmlNode communicationsNode = communicationsDoc.CreateElement("data");
            communicationsDoc.AppendChild(communicationsNode);

            // Only communications in the Deleted state are written. With none, the result is an
            // empty data element.
            foreach (CommunicationSummary comSummary in this.DetailedApplication.LinkedCommunications)
            {
                if (comSummary.State == enumEntityState.Deleted)
                {
                    communicationsDoc.DocumentElement.AppendChild(comSummary.GenerateXml(communicationsDoc));
                }
            }
            // OuterXml returns the whole document as one string, which Save sends as
            // @deleted_communications_xml.
            return communicationsDoc.OuterXml;
        }

        /// <summary>
        /// Each document XML builder gathers save rows from every matching document collection into
        /// one DatabaseXMLParameter and renders it with the column names from
        /// Document.GetXMLColumnNames. With no documents the parameter holds no rows.
        /// </summary>
        private string getMedicalConditionsDocumentXML()
        {
            DatabaseXMLParameter p = new DatabaseXMLParameter();
            foreach (ApplicationMedicalCondition condition in m_detailedApplication.MedicalConditions)
            {
                condition.Documents.GetSaveXMLContent(p);
            }

            return p.XMLContent(Document.GetXMLColumnNames());
        }
        private string getMedicalEventsDocumentXML()
        {
            DatabaseXMLParameter p = new DatabaseXMLParameter();
            foreach (ApplicationMedicalEvent medicalEvent in m_detailedApplication.MedicalEvents)
            {
                medicalEvent.Documents.GetSaveXMLContent(p);
            }

            return p.XMLContent(Document.GetXMLColumnNames());
        }
        private string getMedicalNotesDocumentXML()
        {
            DatabaseXMLParameter p = new DatabaseXMLParameter();
            m_detailedApplication.MedicalNotes.Documents.GetSaveXMLContent(p);
            return p.XMLContent(Document.GetXMLColumnNames());
        }
        /// <summary>
        /// Walks every care record and each personal education plan inside it.
        /// </summary>
        private string getPEPDocumentXML()
        {
            DatabaseXMLParameter p = new DatabaseXMLParameter();
            foreach (CareRecord care in m_detailedApplication.CareRecords)
            {
                foreach (PersonalEducationPlan pep in care.PersonalEducationPlans.InnerCollection)
                {
                    pep.Documents.GetSaveXMLContent(p);
                }
            }
            return p.XMLContent(Document.GetXMLColumnNames());
        }
        /// <summary>
        /// Save calls this only for a new application that has enquiry documents.
        /// </summary>
        private string getEnquiryDocumentXML()
        {
            DatabaseXMLParameter p = new DatabaseXMLParameter();
            m_detailedApplication.EnquiryDocuments.GetSaveXMLContent(p);
            return p.XMLContent(Document.GetXMLColumnNames());           
        }

        /// <summary>
        /// Needs a selected year group, since YearGroupAttribute.Value.ID is read directly. The
        /// check itself is done by StudentCache using the admission date and the applicant's birth
        /// date.
        /// </summary>
        public bool ValidNCYearAsOnAge()
        {
            return SYMETRO.Entities.StudentCache.ValidYearGroupAsOnAge(DetailedApplication.YearGroupAttribute.Value.ID,
                DetailedApplication.AdmissionDateAttribute.Value,
                DetailedApplication.Applicant.DateOfBirthAttribute.Value);
        }

        private void createVisitSummarys()
        {
            // The new VisitSummarys replaces any previous LinkedVisits on the entity.
            this.DetailedApplication.LinkedVisits = new VisitSummarys(InternalVisitLocationProcess.Instance.GetVisitLocations(false));
        }

        /// <summary>
        /// Produces a one-entry collection holding a new visitor for this applicant, built from the
        /// applicant with the application's status and marked new.
        /// </summary>
        public ApplicantVisitors ConvertToApplicantVisitors()
        {
            ApplicantVisitors visitors = new ApplicantVisitors(this.AppliactionStatuses);
            ApplicantVisitor visitor = new ApplicantVisitor(this.AppliactionStatuses);
            // Reapply applicant details to a new person summary to force it to refetch details
            PersonSummary applicantSummary = new PersonSummary(DetailedApplication.Applicant);
            visitor.Person = new Application(DetailedApplication.Applicant);
            visitor.Person.Status = DetailedApplication.Status;
            visitor.SetNew();
            visitors.Add(visitor);

            return visitors;
        }

        /// <summary>
        /// Returns null for an unsaved application (ID zero or less) or a null contact; otherwise
        /// it wraps the contact in a new OtherVisitor marked new.
        /// </summary>
        public OtherVisitor ConvertContactToVisitor(PersonSummary contactVisitor)
        {
            if (this.DetailedApplication.ID > 0 && contactVisitor != null)
            {
                OtherVisitor visitor = new OtherVisitor();
                visitor.Person = contactVisitor;
                visitor.SetNew();
                return visitor;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_visits_add_visitors_and_othervisitors")]
        public bool AddVisitorsToVisit(VisitSummary summary, PersonSummaryCollection applicantVisitors, PersonSummaryCollection otherVisitors)
        {
            bool success = false;
            // do not check for valid entity here, already done in process on some level

            IDbCommand c = createDatabaseCommandFromAttribute();
            c.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(c, "@visit_id", summary.ID);
            DatabaseCommandCreator.addCommandParameter(c, "@visitorXML", getVisitorPersonIDXML(applicantVisitors));
            DatabaseCommandCreator.addCommandParameter(c, "@otherVisitorXML", getVisitorPersonIDXML(otherVisitors));

            using (DatabaseTransaction trans = new DatabaseTransaction())
            {
                success = Cache.CurrentDatabase.ExecuteNoResult(c);
                if (success)
                {
                    trans.Commit();
                }
                else
                {
                    trans.RollBack();
                }
            }
            return success;
        }

        /// <summary>
        /// An empty collection yields XML with no rows.
        /// </summary>
        private string getVisitorPersonIDXML(PersonSummaryCollection visitors)
        {
            DatabaseXMLParameter p = new DatabaseXMLParameter();
            foreach (PersonSummary person in visitors)
            {
                // One row per person is written, with the person ID under the single
                // column person_id.
                p.AppendData(new object[] { person.PersonIDAttribute.Value });
            }

            return p.XMLContent(new string[] { "person_id" });
        }

        /// <summary>
        /// Clears pending UPN deletions and undoes entity edits, then re-reads LinkedAgencies from
        /// the database. For an unsaved application that last step does nothing.
        /// </summary>
        public void UndoChanges()
        {
            DeleteUPN = false;
            DeleteFormerUPN = false;
            m_detailedApplication.UndoChanges();
            RetrieveLinkedAgencies(m_detailedApplication.ID);
        }

        /// <summary>
        /// Loads one medical condition's documents on demand, keyed by the application ID as
        /// context and the condition ID as entity. ClearChangeFlags keeps the loaded rows from
        /// counting as edits, and DocumentsLoaded marks the item as read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_GetMedicalConditionDocuments")]
        public void LoadMedicalConditionDocuments(ApplicationMedicalCondition item)
        {
            IDbCommand c = createDatabaseCommandFromAttribute();
            c.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(c, "@context_id", m_detailedApplication.ID);
            DatabaseCommandCreator.addCommandParameter(c, "@entity_id", item.ID);
            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(c);

            item.Documents.Populate(ds.Tables[0]);
            item.Documents.ClearChangeFlags();
            item.DocumentsLoaded = true;
        }

        /// <summary>
        /// Same loading pattern, here for a medical event's documents.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_GetMedicalEventDocuments")]
        public void LoadMedicalEventDocuments(ApplicationMedicalEvent item)
        {
            IDbCommand c = createDatabaseCommandFromAttribute();
            c.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(c, "@context_id", m_detailedApplication.ID);
            DatabaseCommandCreator.addCommandParameter(c, "@entity_id", item.ID);
            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(c);

            item.Documents.Populate(ds.Tables[0]);
            item.Documents.ClearChangeFlags();
            item.DocumentsLoaded = true;
        }
        /// <summary>
        /// Uploads every document gathered by GetApplicationDocuments; Save stops when this returns
        /// false.
        /// </summary>
        private bool uploadDocuments()
        {
            bool result = DocumentManagement.UploadDocuments(GetApplicationDocuments());
            return result;
        }

        /// <summary>
        /// Collect all application specific docs
        /// </summary>
        public Documents GetApplicationDocuments()
        {
            // Gathers medical-note, medical-condition, medical-event, care-record plan and enquiry
            // documents into one Documents collection, in that order. Enquiry documents are
            // included whenever any exist, whatever the application state. MedicalNotes.Documents
            // is read without a null check.
            Documents docs = new Documents();
            docs.AddRange(m_detailedApplication.MedicalNotes.Documents);
            foreach (ApplicationMedicalCondition condition in m_detailedApplication.MedicalConditions)
            {
                docs.AddRange(condition.Documents);
            }
            foreach (ApplicationMedicalEvent medicalEvent in m_detailedApplication.MedicalEvents)
            {
                docs.AddRange(medicalEvent.Documents);
            }
            foreach (CareRecord care in m_detailedApplication.CareRecords)
            {
                foreach (PersonalEducationPlan pep in care.PersonalEducationPlans.InnerCollection)
                {
                    docs.AddRange(pep.Documents);
                }
            }

            if (m_detailedApplication.EnquiryDocuments != null && m_detailedApplication.EnquiryDocuments.Count > 0)
            {
                docs.AddRange(m_detailedApplication.EnquiryDocuments);
            }

            return docs;
        }

        // Add a new subject to the application subject collection
        public void AddSubject(ApplicationSubject subject)
        {
            // Adds the subject without checking its rank or looking for duplicates; GetNewSubject
            // prepares a subject for this.
            DetailedApplication.ApplicationSubjectCollection.Add(subject);
        }

        // Get a new subject
        public ApplicationSubject GetNewSubject()
        {
            // The subject is not added to the collection here; AddSubject does that. With a
            // highest current rank of 3 it gets rank 4, status Added and today's date.
            ApplicationSubject newSubject = new ApplicationSubject(DetailedApplication.ID);
            newSubject.Ranking = DetailedApplication.ApplicationSubjectCollection.MaxRank + 1;
            newSubject.Status = ApplicationSubjectStatus.Added;
            newSubject.RecordedOnDate = DateTime.Today;
            return newSubject;
        }

        // Updates a subject by using the assign method, which will handle the state of the existing subject, 
        // if its new it will stay new, if existing it will be updated. Will set it to Amended if it is NoChange otherwise.
        public void UpdateSubject(ApplicationSubject existingSubject, ApplicationSubject newSubject)
        {
            existingSubject.Assign(newSubject);

            if (existingSubject.Status == ApplicationSubjectStatus.NoChange)
            {
                existingSubject.Status = ApplicationSubjectStatus.Amended;
            }
        }

        // Does soft deletion on a existing subject from the database - will be removed in the save depending on ApplicationSubjectStatus
        public void DeleteSubject(ApplicationSubject subject)
        {
            // Added subjects have no stored row and are dropped outright, while stored ones stay
            // in the collection as Deleted so the save can remove them. Either way, later subjects
            // are re-ranked from this subject's rank.
            if (subject.Status == ApplicationSubjectStatus.Added)
            {
                //If the subject is newly added and can be removed completely from the collection.
                DetailedApplication.ApplicationSubjectCollection.Remove(subject);
            }
            else
            {
                //If the subject is existing in the database we will do soft deletion of that subject. 
                subject.Status = ApplicationSubjectStatus.Deleted;
            }

            //Moving the subjects from the ranking of this subject up by one
            DetailedApplication.ApplicationSubjectCollection.MoveSubjectUpFrom(subject.Ranking);
        }

        // Method to swap the ranking/priority of two subjects
        public void SwapSubjects(ApplicationSubject existingSubject, ApplicationSubject otherSubject)
        {
            // Rankings are swapped first, then each subject takes the other's data through Assign,
            // and finally both are dated today and moved from NoChange to Amended.
            ApplicationSubject existingCopy = new ApplicationSubject(existingSubject);
            ApplicationSubject otherCopy = new ApplicationSubject(otherSubject);

            // Swapping the rankings of the subjects. 
            int tempRanking = existingSubject.Ranking;
            existingSubject.Ranking = otherSubject.Ranking;
            otherSubject.Ranking = tempRanking;

            // We need a copy of the existing subject where the ranking has been swapped but we want to stash
            // the original subject data so we can use it when updating the other subject. 
            ApplicationSubject existingSubjectUpdatedRanking = new ApplicationSubject(existingSubject);

            // Updating the subject copies by using the assign method, which will handle the state of the existing subject, 
            // if its new it will stay new, if existing it will be updated. Will set it to Amended if it is NoChange otherwise.
            existingSubject.Assign(otherSubject);
            // Uses the snapshot taken after the ranking swap and before the first Assign. That
            // Assign overwrites existingSubject, so without the snapshot otherSubject would
            // receive data that had already been replaced.
            otherSubject.Assign(existingSubjectUpdatedRanking);

            // Updating the date of recording to reflect the change.
            existingSubject.RecordedOnDate = DateTime.Today.Date;
            // Dates are stamped after both Assign calls so the copied data cannot overwrite them.
            otherSubject.RecordedOnDate = DateTime.Today.Date;

            // Setting the subject statuses to ammended if they are unchanged.
            if (existingSubject.Status == ApplicationSubjectStatus.NoChange)
            {
                existingSubject.Status = ApplicationSubjectStatus.Amended;
            }

            if (otherSubject.Status == ApplicationSubjectStatus.NoChange)
            {
                otherSubject.Status = ApplicationSubjectStatus.Amended;
            }
        }
        /// <summary>
        /// Called when the ARN is updated(to check whether the given ARN is for other Person in the system)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_ApplicationDetail_isDuplicateARN")]
        public bool isDuplicateARN(out string duplicateARNPersonName)
        {
            // Reports a duplicate when the procedure returns any row for this application's ID and
            // ARN. The name comes from PersonName in the first row, and is an empty string
            // otherwise.
            bool isDuplicateARN = false;

            IDbCommand c = createDatabaseCommandFromAttribute();
            c.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(c, "@id", this.DetailedApplication.ID);
            DatabaseCommandCreator.addCommandParameter(c, "@arn", this.DetailedApplication.ApplicationReferenceNumber);

            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(c);
            int totalRows = Convert.ToInt32(ds.Tables[0].Rows.Count);

            duplicateARNPersonName = "";
            if (totalRows > 0)
            {
                duplicateARNPersonName = ds.Tables[0].Rows[0]["PersonName"].ToString();
                isDuplicateARN = true;
            }

            return isDuplicateARN;
        }

        /// <summary>
        /// Returns the procedure's result table for the supplied applicant XML unchanged.
        /// </summary>
        [DatabaseCommand("symetro.SM_pix_Validate_Applicant")]
        public DataTable VerifyApplicantData(string applicant_Xml)
        {
            IDbCommand c = createDatabaseCommandFromAttribute();
            c.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(c, "@applicant_xml", applicant_Xml);
            DataTable rulebreakers = Cache.CurrentDatabase.RetrieveDataTable(c, false);
            return rulebreakers;
        }
    }
}
