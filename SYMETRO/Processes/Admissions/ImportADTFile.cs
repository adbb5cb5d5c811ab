using System;
using System.Data;
using System.IO;
using System.Xml;
using System.Collections;
using System.Reflection;
using System.Globalization;
using SYMETRO.Utilities;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using GroupdProcess = SYMETRO.Processes;
using LookupProcess = SYMETRO.Processes;
using System.Runtime.CompilerServices;

namespace SYMETRO.Processes.Admissions
{
    /// <summary>
    /// ImportADTFile is responsible for importing data from an ADT dump file.
    /// </summary>
	/// <remarks>
	/// <para>Import process</para>
	///	<para>The following main steps are performed:</para>
	///	<list type="number">
	///	<item>Validates the ADT dump file</item>
	///	<item>Loads the ADT file and creates lists of applications to be imported</item>
	///	<item>Places the lists into a dataset and outputs it as an xml file</item>
	///	<item>Passes the xml file into a stored procedure to be loaded into the database</item>
	///	<para>Validate</para>
	///	<list type="number">
	///		<item>Check the ADT file exists</item>
	///		<item>Check it is addressed to this school</item>
	///		<item>Check it has information in the header</item>
	///		<item>Check a status has been set and is importable</item>
	///		<item>Check the file has valid xml format</item>
	///		<item>Check that there are applications in the file that need to be imported</item>
	///	</list>
	///	<para>Load</para>
	///	<list type="number">
	///		<item>Load dataset with xml mappings to convert ADT file</item>
	///		<item>Create the xml file from the new data</item>
	///		<item>Check import file is valid version</item>
	///		<item>Check there are applications to import</item>
	///		<item>Check there are intake groups that applications can be attached to</item>
	///	</list>
	///	<para>Save</para>
	///		<para>Pass the xml file to the stored procedure and display the returned error message</para>
	///	</list>
    /// </remarks>
	public sealed class ImportADTFile : SYMETRO.Processes.Admissions.ImportBase
	{
        private int m_iNumApplicationsInFile;
        private SYMETRO.Entities.Admissions.ImportHeader m_ImportedHeader;
        private ArrayList m_NodesToStrip;
        private ArrayList m_ErrorsToStrip;

        #region properties
        /// <summary>
        /// ImportedHeader
        /// </summary>
        public SYMETRO.Entities.Admissions.ImportHeader ImportedHeader
        {
            get { return m_ImportedHeader; }
            set { m_ImportedHeader = value; }
        }

        private SYMETRO.Entities.Admissions.Criteria m_PreadmissionGroupCriteria = new SYMETRO.Entities.Admissions.Criteria();
        /// <summary>
        /// PreadmissionGroupCriteria
        /// </summary>
        public SYMETRO.Entities.Admissions.Criteria PreadmissionGroupCriteria
        {
            get { return m_PreadmissionGroupCriteria; }
            set { m_PreadmissionGroupCriteria = value; }
        }
        #endregion

        static ImportADTFile()
        {
            SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(
                typeof(SYMETRO.Entities.Admissions.DatabaseExceptionADTFileNotAddressedToSchool));
            SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(
                typeof(SYMETRO.Entities.Admissions.DatabaseExceptionADTStatusFailure));
            SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(
                typeof(SYMETRO.Entities.Admissions.DatabaseExceptionADTHeaderInformationMissing));
            SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(
                typeof(SYMETRO.Entities.Admissions.DatabaseExceptionADTFilePAGIDFailure));
            SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(
                typeof(SYMETRO.Entities.Admissions.DatabaseExceptionADTFileIntakeGroupFailure));
            SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(
                typeof(SYMETRO.Entities.Admissions.DatabaseExceptionADTStateFailure));
        }

        /// <summary>
        /// ImportADTFile constructor
        /// </summary>
        public ImportADTFile()
        {

            if (!SYMETRO.Entities.Cache.ProcessAvailable(c_strProcessName))
            {
                throw new SYMETRO.Entities.ProcessUnavailableException(c_strProcessName);
            }

            LookupCache.Populate();
            PersonCache.Populate();
        }

        #region private methods
        private const int TABLE_HEADER				 = 0;
		private const int TABLE_BASIC_DETAILS		 = 1;
		private const int TABLE_ADDRESS				 = 2;
		private const int TABLE_ENQUIRER			 = 3;
		private const int TABLE_PHONES				 = 4;
		private const int TABLE_CONTACT_ADDRESS		 = 5;
		private const int TABLE_PREFERENCES			 = 6;
		private const int TABLE_PREFERENCE_REASONS	 = 7;
		private const int TABLE_SIBLING				 = 8;
		private const int TABLE_SIBLING_ADDRESS		 = 9;
		private const int TABLE_APTITUDES			 = 10;
		private const int NUM_OF_IMPORT_TABLES		 = 11;

		private const string m_importADTProcedure				 = "symetro.adm_pix_adt_Import";
		private const string m_constLoadPreadCriteriaProcedure   = "symetro.adm_pix_get_preadgroup_criteria";
        
        private const int TABLE_PREADGROUP_CRITERIA  = 0;

        private const string c_strCurrentVersion = "18.0";
        private const string c_strPrevVersion = "17.0";
        private const string c_strProcessName = "ADMRoutinesImportADT";
		#endregion

        /// <summary>
        /// Load the pread criteria for a specified pagID
        /// </summary>
        /// <param name="group">pagID</param>
        /// <returns>true if succesful</returns>
		[DatabaseCommandCreator.DatabaseCommand(m_constLoadPreadCriteriaProcedure)]
		[MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadPreadmissionGroupCriteria(IIDEntity group)
		{
			IDbCommand dbCommand = base.createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@pread_group_id", group.ID);
			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
			m_PreadmissionGroupCriteria = new SYMETRO.Entities.Admissions.Criteria(ds.Tables[0]);

			return true;
		}
        
        #region Import Methods
        private const string XML_VERSION = "1.0";
        private const string ENCODING_LATIN1 = "ISO-8859-1";

        /// <summary>
        /// Validate the ADT file before importing. This checks:
        /// * Firstly that the file is addressed to the correct school.
        /// * Then checks the status and destination in the file header.
        /// * Finally check each entry in the file contains valid data.
        /// </summary>
        /// <param name="strFilename">The filename to be validated.</param>
        /// <param name="exceptions">Any errors created through validation
        /// will be placed in this collection</param>
        /// <returns>True if the file can be imported. False if critical errors prevent file from
        /// being imported.</returns>
		public override bool Validate(string strFilename, SYMETRO.Entities.Admissions.ImportExceptionCollection exceptions)
        {
			Errors = exceptions;
            XmlSourceData = new XmlDocument();
            SetLastImportedFile(strFilename);
            ImportedApplications = null;

            string[] strPUN;
            XmlTextReader textReader;

            try
            {
                strPUN = Path.GetFileName(strFilename).Split('_');
                // The file name is split on underscores and its third part must equal the LEA
                // number followed by the school number; a name with fewer than three parts throws
                // here and is reported by the general catch as a badly formed file.
                if (strPUN[2] != Cache.CurrentSchool.LEANumber + Cache.CurrentSchool.SchoolNumber)
                {
                    exceptions.Add(new SYMETRO.Entities.Admissions.ImportException("N/A", "N/A", "N/A",
                        "The ADT file is not intended for this school."));
                    return false;
                }

                textReader = new XmlTextReader(strFilename);
                // With no resolver, the load never fetches external DTDs or entities named in the
                // file, so the result depends only on the file's own content.
                textReader.XmlResolver = null;
                XmlSourceData.Load(textReader);
                textReader.Close();
            }
            catch (FileNotFoundException)
            {
                exceptions.Add(new SYMETRO.Entities.Admissions.ImportException("N/A", "N/A", "N/A",
                    "The file could not be found."));
                return false;
            }
            catch
            {
                exceptions.Add(new SYMETRO.Entities.Admissions.ImportException("N/A", "N/A", "N/A",
                    "The ADT file is badly formed and cannot be loaded."));
                return false;
            }

            bool empty = false;

            //Check the status of the file
            XmlNode nodeStatus = XmlSourceData.SelectSingleNode("ADTfile/Message/Header/Status");
            if (nodeStatus == null)
            {
                empty = true;
            }
            else
            {
                // An empty status is flagged but not returned on yet, because the checks below
                // only compare against named statuses; the empty flag then rejects the file after
                // them.
                if (nodeStatus.InnerText == "")
                {
                    empty = true;
                }
                
                // Only Suspended, Change and Withdrawal are refused by name; any other non-empty
                // status passes on to the destination checks.
                if (nodeStatus.InnerText == "Suspended")
                {
                    exceptions.Add(new SYMETRO.Entities.Admissions.ImportException("N/A", "N/A", "N/A",
                        "The ADT file has a status of Suspended and will not be imported."));
                    return false;
                }
                else if (nodeStatus.InnerText == "Change")
                {
                    exceptions.Add(new SYMETRO.Entities.Admissions.ImportException("N/A", "N/A", "N/A",
                        "The ADT file has a status of Change and will not be imported."));
                    return false;
                }
                else if (nodeStatus.InnerText == "Withdrawal")
                {
                    exceptions.Add(new SYMETRO.Entities.Admissions.ImportException("N/A", "N/A", "N/A",
                        "The ADT file has a status of Withdrawal and will not be imported."));
                    return false;
                }
            }
            if (empty == true)
            {
                exceptions.Add(new SYMETRO.Entities.Admissions.ImportException("N/A", "N/A", "N/A",
                    "The ADT file has no import status and will not be imported."));
                return false;
            }


            //Check file is intended for this school
            XmlNode nodeDestinationLEA = XmlSourceData.SelectSingleNode("ADTfile/Message/Header/DestinationLEA");
            XmlNode nodeDestinationSchool = XmlSourceData.SelectSingleNode("ADTfile/Message/Header/DestinationSchool");

            // The header destination is compared only when both nodes are present; if either is
            // missing, the check rests on the file name test above.
            if (nodeDestinationSchool != null && nodeDestinationLEA != null )
            {
                if (nodeDestinationLEA.InnerText.Trim() != Cache.CurrentSchool.LEANumber ||
                    nodeDestinationSchool.InnerText.Trim() != Cache.CurrentSchool.SchoolNumber )
                {
                    exceptions.Add(new SYMETRO.Entities.Admissions.ImportException("N/A", "N/A", "N/A",
                        "The ADT file is not intended for this school."));
                    return false;
                }
            }
            
            // Work out how many applications are in file
            m_iNumApplicationsInFile = XmlSourceData.SelectNodes("ADTfile/Message/Pupils/Pupil").Count;

            // Pass on to the verification routines.
			return ValidateAdtFile(XmlSourceData, exceptions);
        }

        /// <summary>
        /// Once the file has been validated using Validate() routine, there may still
        /// be some fatal errors which is why we have Load(). It loads the header,
        /// the applications and the intake groups.
        /// All transformations to the data done here.
        /// </summary>
        /// <returns>True if the file can be imported to database, false if file is broken.</returns>
		public override bool Load()
        {
            
            // Load the file into a dataset using the xml dataset maps
            // Default to standard mapping file.

            // First check the errors parameter isn't null.
            CESTrace.Assert(this.Errors != null);

            CESTrace.Assert(this.XmlSourceData != null, "If this is null then chances are you haven't called Validate. " +
                "Validate must be called before Load.");

            bool blnFinished = false;

            // This should be empty, but incase it isn't...
            ImportedApplications = null;

            // Load the ADT file.
            XmlDocument xdocADTFile = new XmlDocument();
            XmlReader transformReader;
            string strFileName;
            FileInfo fileInfo;
            Assembly compiledAssembly;
            Stream strm;
            
            // A mapping file beside the application takes priority over the copy embedded in the
            // assembly, so the mapping can be replaced without rebuilding.
            strFileName = AppDomain.CurrentDomain.BaseDirectory + "\\adt_to_dataset.xml";    
            fileInfo = new FileInfo(strFileName);
            if (fileInfo.Exists)
            {
                transformReader = new XmlTextReader(strFileName);
            }
            else
            {
                compiledAssembly = this.GetType().Assembly; 
                strm = compiledAssembly.GetManifestResourceStream("SYMETRO.Processes.Admissions.adt_to_dataset.xml"); 
                transformReader = new XmlTextReader(strm);
            }

            try
            {
                xdocADTFile.Load(transformReader);
            }
            catch
            {
                this.Errors.Add(new SYMETRO.Entities.Admissions.ImportException("N/A", "N/A", "N/A",
                    "The ADT transformation file is corrupt. Unable to import the ADT file."));
                return false;
            }

            // Each child table gets the school's LEA and establishment numbers as parameters, so
            // rows built from the file carry this school's identity.
            XmlToDataset translator = new XmlToDataset();
            translator.SetParameter("Preference", "lea", Cache.CurrentSchool.LEANumber);
            translator.SetParameter("Preference", "establishment", Cache.CurrentSchool.SchoolNumber);
            translator.SetParameter("PreferenceReason", "lea", Cache.CurrentSchool.LEANumber);
            translator.SetParameter("PreferenceReason", "establishment", Cache.CurrentSchool.SchoolNumber);
            translator.SetParameter("Sibling", "lea", Cache.CurrentSchool.LEANumber);
            translator.SetParameter("Sibling", "establishment", Cache.CurrentSchool.SchoolNumber);
            translator.SetParameter("SiblingAddress", "lea", Cache.CurrentSchool.LEANumber);
            translator.SetParameter("SiblingAddress", "establishment", Cache.CurrentSchool.SchoolNumber);
            translator.SetParameter("Aptitude", "lea", Cache.CurrentSchool.LEANumber);
            translator.SetParameter("Aptitude", "establishment", Cache.CurrentSchool.SchoolNumber);

            DataSet dsADTData = translator.CreateDataset(xdocADTFile, this.XmlSourceData);

            // Load the header and applications into the corresponding fields.
            this.m_ImportedHeader = new SYMETRO.Entities.Admissions.ImportHeader(dsADTData.Tables[TABLE_HEADER].Rows[0]);
            // The table order must match the TABLE_ constants, which in turn must match the table
            // order produced by the mapping file.
            this.ImportedApplications = new SYMETRO.Entities.Admissions.ImportADTApplicationCollection(
                dsADTData.Tables[TABLE_BASIC_DETAILS],
                dsADTData.Tables[TABLE_ADDRESS],
                dsADTData.Tables[TABLE_ENQUIRER],
                dsADTData.Tables[TABLE_PHONES],
                dsADTData.Tables[TABLE_CONTACT_ADDRESS],
                dsADTData.Tables[TABLE_PREFERENCES],
                dsADTData.Tables[TABLE_PREFERENCE_REASONS],
                dsADTData.Tables[TABLE_SIBLING],
                dsADTData.Tables[TABLE_SIBLING_ADDRESS],
                dsADTData.Tables[TABLE_APTITUDES],
                Errors,
                m_ImportedHeader.EntryYearAndMonth.Split('-')[0].ToString());
            
            // Check file is valid version
            if (m_ImportedHeader.ADTVersion != c_strCurrentVersion && m_ImportedHeader.ADTVersion != c_strPrevVersion)
            {
                this.Errors.Add(new SYMETRO.Entities.Admissions.ImportException("N/A", "N/A", "N/A",
                    string.Format("This ADT file is not version {0}/{1} and cannot be imported.", 
                                        c_strPrevVersion, c_strCurrentVersion)));
                return false;
            }

            // Check there are applications that can be imported.
            if ((this.ImportedApplications.Count == 0))
            {
                this.Errors.Add(new SYMETRO.Entities.Admissions.ImportException("N/A", "N/A", "N/A",
                    "File contains no valid applications."));
                return false;
            }

            // Check some intake groups exist to attach to group...
            this.LoadGroups(DateTime.ParseExact(m_ImportedHeader.EntryYearAndMonth + "-01T00:00:00", "s", 
                    CultureInfo.CurrentCulture));
            // Load the Groupd for the current year and ensure some have been found.
            if(IntakeGroups.Count == 0)
            {
                // A missing intake group is recorded as an error and Load returns false, but the
                // applications and header stay loaded.
                this.Errors.Add(new SYMETRO.Entities.Admissions.ImportException("N/A", "N/A", "N/A",
                    "No intake groups have been setup for entry year group " + m_ImportedHeader.EntryYearGroup));
            }
            else
            {
                // If validation and load have succeeded then we can say load is finished.
                blnFinished = true;
            }
            
            return blnFinished;
        }

		/// <summary>
		/// FindContactById
		/// </summary>
		/// <param name="iContactId"></param>
		/// <returns>ImportContact</returns>
		protected override SYMETRO.Entities.ImportContact FindContactById(int iContactId)
		{
			// Find the application that owns the id specified
			SYMETRO.Entities.ImportContact application = null;
			// Returns the first application whose contact has the given id, or null when none
			// matches.
			foreach (SYMETRO.Entities.Admissions.ImportApplication ImportedApplication in ImportedApplications)
			{
				if ((ImportedApplication.Contact != null) && (ImportedApplication.Contact.ID == iContactId))
				{
					application = ImportedApplication.Contact;
					break;
				}
			}

			return application;
		}

		/// <summary>
		/// This import never includes offered applications.
		/// </summary>
		protected override bool IncludeOffered
		{
			get
			{
				return false;
			}
		}

		protected sealed override System.Collections.CollectionBase Applications
		{
			get
			{
				return ImportedApplications;
			}
		}

        /// <summary>
        /// Calls the stored procedure to save the imported data to the database.
        /// </summary>
        /// <param name="group">Group for saving to.</param>
        /// <returns>True if save is sucessful. False if errors in file prevent saving to database.</returns>
		[DatabaseCommandCreator.DatabaseCommand(m_importADTProcedure)]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Save(IIDCodeDescriptionEntity group)
        {
            // First do some checks.
            CESTrace.Assert(ImportedApplications != null);
            // Save expects Load to have returned true; it reuses the header and applications Load
            // built.
            CESTrace.Assert(ImportedApplications.Count > 0);
            CESTrace.Assert(this.m_ImportedHeader != null);
            CESTrace.Assert(this.Errors != null);

            // Make a note of whether save completed successfully
            bool blnSuccess = false;

            // Create a new xml document
			XmlDocument xmlInputDoc = new XmlDocument();
			XmlDeclaration xmldecl;
			// The declaration names Latin-1, but only InnerXml is sent below, so the procedure
			// receives the text as a string parameter.
			xmldecl = xmlInputDoc.CreateXmlDeclaration(XML_VERSION, ENCODING_LATIN1, null);
			xmlInputDoc.AppendChild(xmldecl);

            // Create the root node.
			XmlElement xmlRootNode = xmlInputDoc.CreateElement ("data");
			xmlInputDoc.AppendChild(xmlRootNode);

            // Generate the header
            XmlElement xmlHeaderNode = this.m_ImportedHeader.GenerateXml(xmlInputDoc);

            // Start on the applications
            XmlElement xmlApplications = xmlInputDoc.CreateElement("applications");
            foreach (ImportApplication ia in ImportedApplications)
            {
				xmlApplications.AppendChild(ia.GenerateXml(xmlInputDoc, false));
            }

            // Assemble entire document.
            xmlInputDoc.DocumentElement.AppendChild(xmlHeaderNode);
            xmlInputDoc.DocumentElement.AppendChild(xmlApplications);
            
            // Check there are applications in the file
            if (xmlApplications.InnerXml == "")
            {
                Errors.Add(new SYMETRO.Entities.Admissions.ImportException("N/A", "N/A", "N/A", 
                    "Cannot import the selected file."));
                return blnSuccess;
            }

            // Generate the call to the stored procedure.
			IDbCommand dbCommand = base.createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            // 28800 seconds is eight hours, allowing the procedure to run for a very large file
            // without the command timing out.
            dbCommand.CommandTimeout = 28800;
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@pagID", group.ID);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@xmlText", xmlInputDoc.InnerXml);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@UserID", Cache.CurrentUser.UserID);

            DataSet dsReturnData = null;

            bool blnErrors = false;

            // Use try/catch block to record any unexpected errors.
            // All other import errors will be in the returned dataset.
			using (DatabaseTransaction trans = new DatabaseTransaction())
            {
                try
                {
                    dsReturnData = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
                    trans.Commit();
                }
                catch (DatabaseException de)
                {
                    this.Errors.Add(new SYMETRO.Entities.Admissions.ImportException("N/A", "N/A", "N/A",
                        "Unexpected Error: " + de.Message));
                    blnErrors = true;
                    trans.RollBack();
                }
                catch (System.Data.SqlClient.SqlException se)
                {
                    this.Errors.Add(new SYMETRO.Entities.Admissions.ImportException("N/A", "N/A", "N/A",
                        "Unexpected Error: " + se.Message));
                    blnErrors = true;
                    trans.RollBack();
                }
                catch (Exception e)
                {
                    this.Errors.Add(new SYMETRO.Entities.Admissions.ImportException("N/A", "N/A", "N/A",
                        "Unexpected Error: " + e.Message));
                    blnErrors = true;
                    trans.RollBack();
                }
            }


            if (!blnErrors)
            {
                // If sp returns 2 datatables one is the error table and the second is number of applications accepted.
                if (dsReturnData.Tables.Count == 2)
                {
                    // Move the errors into the import exceptions.
                    CESTrace.Assert(dsReturnData.Tables[0] != null);
                    foreach (DataRow dr in dsReturnData.Tables[0].Rows)
                    {
                        // Each row of the first table becomes one import error, such as a rejected
                        // application.
                        this.Errors.Add(new SYMETRO.Entities.Admissions.ImportException(dr));
                    }

                    // Move the numbers into the import summary.
                    CESTrace.Assert(dsReturnData.Tables[1] != null);
                    CESTrace.Assert(dsReturnData.Tables[1].Rows[0] != null);
                    if (dsReturnData.Tables[1] != null)
                    {
                        // Assumes the summary table has at least one row; only its first row is
                        // read.
                        SummaryInformation = new ADTSummaryInformation(dsReturnData.Tables[1].Rows[0]);
                        // The applicant count is the number of pupils in the file.
                        SummaryInformation.ApplicantsInFile = m_iNumApplicationsInFile;
                    }
                }
                blnSuccess = true;
            }
            return blnSuccess;
        }

        private bool ValidateAdtFile(XmlDocument xmlSourceData,
			SYMETRO.Entities.Admissions.ImportExceptionCollection returnErrors)
        {
            bool blnErrors = false;
            // Both strip lists are rebuilt on every validation so that nodes and errors from an
            // earlier file never carry over.
            m_NodesToStrip = new ArrayList();
            this.BrokenPAON = new ArrayList();

			// Set up the error to objects method
			this.m_ErrorsToStrip = new ArrayList();

            // Use the codes of practice validate routine to check the file.
            SYMETRO.Utilities.XmlValidator.ErrorCollection errorCollection = CodesOfPracticeFileValidation.ValidateAdtFile(xmlSourceData,
				new SYMETRO.Utilities.XmlValidator.createErrorDelegate(SYMETRO.Entities.Admissions.VerboseCodesOfPracticeError.createVerboseError),
				new SYMETRO.Utilities.XmlValidator.onErrorCreatedDelegate(this.ImportErrorCreated));

            // Check if any errors have been produced.
            if (errorCollection.Count > 0)
            {
                // Add errors to the return error parameter and if necessary
                // mark blnErrors to be true if there are corruption errors.
                foreach(SYMETRO.Utilities.XmlValidator.Error ThisError in errorCollection)
                {
					// Only add the error if it's not been designated to be stripped out!!
					if (! this.m_ErrorsToStrip.Contains(ThisError))
					{
						if (ThisError.Severity == SYMETRO.Utilities.XmlValidator.Validator.enumSeverity.Error)
						{
							blnErrors = true;
						}
						CESTrace.Assert(ThisError is VerboseCodesOfPracticeError);
						VerboseCodesOfPracticeError ve = (VerboseCodesOfPracticeError)ThisError;
						returnErrors.Add(SYMETRO.Entities.Admissions.ImportException.FromVerboseError(ve));
					}
                }
                
                // If no errors have been found then go ahead and strip out nodes
                // that need to be removed.
                if (blnErrors == false)
                {
                    foreach(XmlNode node in m_NodesToStrip)
                    {
                        // Removal is deferred until after validation so the document is not
                        // changed while the validator walks it.
                        node.ParentNode.RemoveChild(node);
                    }
                }
            }
            return !blnErrors;
		}

		// Handle the errors that were found and strip nodes if required
		public void ImportErrorCreated(SYMETRO.Utilities.XmlValidator.Error e,
											SYMETRO.Utilities.XmlValidator.Rule sourceRule, string strAction)
		{
			// A null action means the rule only reports and nothing is stripped.
			if (strAction != null)
			{
				XmlNode NodeToStrip = null;
				XmlNode ErrorNode = e.FailedNode;

				// When the failing node is absent, for example a missing element, the error is
				// tied to its parent so the ancestor searches below still work.
				if (e.FailedNode == null)
					ErrorNode = e.ParentNode;

				// Only get the node to be stripped if an error has been encountered.
				// Can't do an unconditional strip because not all validation errors are Fatal.!!
				if (strAction == "StripPupil")
				{
					NodeToStrip = ErrorNode.SelectSingleNode("ancestor-or-self::Pupil");
					// Amend the error message.
					e.Message = "Pupil will not be imported due to the following error: " + e.Message;
				}
				else if (strAction == "StripApplicant")
				{
					NodeToStrip = ErrorNode.SelectSingleNode("ancestor-or-self::Applicant");
					// Amend the error message.
					e.Message = "The pupil's contact will not be imported due to the following error: " + e.Message;
				}
				else if (strAction == "StripAddress")
				{
					bool Found = false;

					// A fatal address rule is downgraded to a warning and nothing is stripped, so
					// the address and the pupil are kept.
					if (sourceRule.Severity == SYMETRO.Utilities.XmlValidator.Validator.enumSeverity.Error)
					{
						e.Severity = SYMETRO.Utilities.XmlValidator.Validator.enumSeverity.Warning;
					}
					else if (ErrorNode.Name == "PAON")
					{
						// Address is broken but preserved to enable to attempt matching of addresses
						// again later
						if (ErrorNode.InnerText.Trim().Length > 0)
						{
							// By adding the broken SAON/PAON to the hash table we are now preserving the address
							// specifically in the context of displaying warning messages to admissions management
							// so that the broken addresses that are marked "to be resolved" no longer get imported.
							// Originally this was catered for in the stored procedure when deciding whether or not
							// to match an address - it is only now that we have to preserve the address for the
							// purpose of UI management.
							this.BrokenPAON.Add(ErrorNode);
							// The error is added to m_ErrorsToStrip so ValidateAdtFile leaves it
							// out of the returned errors.
							this.m_ErrorsToStrip.Add(e);
							Found = true;
						}
					}
					else if (ErrorNode.Name == "SAON")
					{
						// Instead of stripping the address, strip the SAON and append the value to the free text apartment field.
						XmlElement Element = (XmlElement) ErrorNode;
					
						// The node is only marked; the importer reads the flag and stores the
						// value as free text instead of discarding the address.
						Element.SetAttribute("FailedValidation", "true");
						e.Message = "A SAON is not correctly formatted. It will be imported as free text into the apartment field.";
						Found = true;
					}

					if (! Found)
					{
						NodeToStrip = ErrorNode.SelectSingleNode("ancestor-or-self::Address");
						// Check through whether this address is a pupil, if it is then
						// find contacts that are linked to it so that they can also be stripped.
						e.Message = "An address will not be imported due to the following error: " + e.Message;

						// Assumes an Address ancestor was found; an error outside any Address
						// would throw here.
						XmlNode parent = NodeToStrip.ParentNode;
						if (parent.Name == "Pupil")
						{
							// When a pupil's address is stripped, every address under that pupil
							// marked as the same as the pupil's, by 1 or true, is stripped too.
							XmlNodeList AssociatedAddresses = parent.SelectNodes(".//Address[AddressAsPupil='1' or AddressAsPupil='true']");
							foreach(XmlNode node in AssociatedAddresses)
							{
								if (!this.m_NodesToStrip.Contains(node))
								{
									this.m_NodesToStrip.Add(node);
								}
							}
						}
					}
				}
				else if (strAction == "StripPreferences")
				{
					NodeToStrip = ErrorNode.SelectSingleNode("ancestor-or-self::Preferences");
					// Amend the error message.
					e.Message = "The pupil's preferences will not be imported due to the following error: " + e.Message;
				}

				// The list is checked first so a node that fails several rules is removed only
				// once.
				if ((NodeToStrip != null) && (!m_NodesToStrip.Contains(NodeToStrip)))
				{
					m_NodesToStrip.Add(NodeToStrip);
				}
			}
		}

		public override void FindStudentContactImported(bool isStudentContactImported)
		{
		}
    #endregion
	}
}
