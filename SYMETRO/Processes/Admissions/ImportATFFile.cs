/*
 * Imports an ATF admissions XML file in three calls that must come in order: Validate, then Load,
 * then Save. Validate loads the file and runs the codes-of-practice validator, whose
 * ImportErrorCreated callback queues sub-trees to strip and rewrites messages; the queued nodes
 * are removed only if no error-severity problem remains. Load maps the cleaned XML to a DataSet
 * through a mapping file and builds the header and application collection from fixed table
 * positions. Save serialises the header and every application into one XML document and passes it
 * to a stored procedure inside a transaction. XmlSourceData, Errors, the strip lists and the
 * applicant count carry state between these calls.
 */
using System;
using System.Collections;
using SYMETRO.Utilities;
using System.Reflection;
using System.Data;
using System.Xml;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using IDACollections = SYMETRO.Entities;
using SYMETRO.Utilities.XmlValidator;
namespace SYMETRO.Processes.Admissions
{
	public sealed class ImportATFFile : ImportBase
	{
		/// <summary>
		/// Bound to Save through its DatabaseCommand attribute, so
		/// createDatabaseCommandFromAttribute builds a command for this procedure.
		/// </summary>
		private const string m_constImportATFProcedure = "symetro.adm_pix_atf_Import_main";

		// Table indecies in the transformation dataset.
		private const int TABLE_PUPIL = 0;
		private const int TABLE_SENSTATUSHISTORY = 1;
		private const int TABLE_SENNEED = 2;
		private const int TABLE_PUPILADDRESS = 3;
		private const int TABLE_CONTACT = 4;
		private const int TABLE_CONTACTPHONE = 5;
		private const int TABLE_CONTACTADDRESS = 6;
		private const int TABLE_ATTENDANCE = 7;
		/// <summary>
		/// The header table sits between the pupil-related tables, and Load reads it separately
		/// into ImportATFHeader rather than into the application collection.
		/// </summary>
		private const int TABLE_ATFHEADER = 8;
		private const int TABLE_SCHOOLHISTORY = 9;
		private const int TABLE_LANGUAGES = 10;
		private const int TABLE_DISABILITIES = 11;
		private const int TABLE_FSM_HISTORY = 12;
		private const int TABLE_APPLICANT_PHONE = 13;
		private const int TABLE_APPLICANT_EMAIL = 14;
		private const int TABLE_CONTACT_EMAIL=15;
		private const int TABLE_PROFICIENCY_IN_ENGLISH=16;

		/// <summary>
		/// The constructor checks this process before anything else and throws if the current user
		/// cannot run it.
		/// </summary>
		private const string m_ProcessName = "ADMRoutinesImportATF";

        private const string XML_VERSION = "1.0";
        /// <summary>
        /// Used for the XML declaration that Save builds before the document is sent to the
        /// database.
        /// </summary>
        private const string ENCODING_LATIN1 = "ISO-8859-1";
		/// <summary>
		/// Counted in Validate before any nodes are stripped, so it includes applicants that are
		/// later dropped; Save copies it back into the summary returned by the database.
		/// </summary>
		private int m_iNumApplicationsInFile;
        private ImportATFHeader m_ImportATFHeader;

        public ImportATFHeader ImportATFHeader
        {
            get { return m_ImportATFHeader; }
            set { m_ImportATFHeader = value; }
        }

        /// <summary>
        /// Set by ImportErrorCreated when a rule's action is "WrongVersion", reset at the start of
        /// each Validate, and read once validation ends.
        /// </summary>
        private bool m_bWrongVersion;
        /// <summary>
        /// Nodes queued for removal by ImportErrorCreated; duplicates are refused because a node
        /// removed once has no ParentNode, so a second RemoveChild would throw.
        /// </summary>
        private ArrayList m_NodesToStrip;
        /// <summary>
        /// Errors absorbed by the PAON handling; ValidateAtfFile neither reports them nor counts
        /// them as failures.
        /// </summary>
        private ArrayList m_ErrorsToStrip;

        /// <summary>
        /// Constructor for ImportProcess
        /// </summary>
        public ImportATFFile()
        {
            if (!Cache.ProcessAvailable(m_ProcessName))
            {
                throw new ProcessUnavailableException(m_ProcessName);
            }

            // Lookup and person caches are filled once per instance, after the permission check
            // succeeds.
            LookupCache.Populate();
            PersonCache.Populate();
        }

        /// <summary>
        /// ImportApplications collection
        /// </summary>
        protected override CollectionBase Applications
        {
            get
            {
                // Null until Load succeeds, and reset to null by both Validate and Load.
                return ImportedApplications;
            }
        }

        /// <summary>
        /// Linear search through every application's contacts, returning the first contact whose ID
        /// matches, or null when none does or all collections are null.
        /// </summary>
        protected override ImportContact FindContactById(int iContactId)
        {

            // search collection of applications to find the contact

            ImportATFContact contact = null;


            foreach (ImportATFApplication app in ImportedApplications)
            {
                if (app.ApplicantsContactCollection != null)
                {

                    // search the collection of applications for 
                    // the matching contact record.
                    foreach (ImportATFContact con in app.ApplicantsContactCollection)
                    {
                        if (con.ID == iContactId)
                        {
                            contact = con;
                            // This break leaves only the inner loop, so the check below is needed
                            // to stop the outer one.
                            break;
                        }
                    }

                    if (contact != null)
                    {
                        // we have found the record
                        break;
                    }
                }
            }

            return contact;

        }

        /// <summary>
        /// Removes the applicants' contacts when student contacts are not to be imported.
        /// </summary>
        public override void FindStudentContactImported(bool isStudentContactImported)
        {
            //loop through collection of parsed applications
            foreach (ImportATFApplication an_application in ImportedApplications)
            {
                //if we have an Student contact then check if its valid

                if (an_application.ApplicantsContactCollection != null && !isStudentContactImported)
                {
                    // Setting the collection to null, rather than emptying it, also makes
                    // FindContactById skip this application; when isStudentContactImported is true
                    // nothing changes.
                    an_application.ApplicantsContactCollection = null;
                }

            }
        }
        /// <summary>
        /// Validate import file.
        /// </summary>
        /// <param name="strFilename">Full path of import file.</param>
        /// <param name="exceptions">List of validation errors.</param>
        /// <returns>True if validation succeeded.</returns>
        public override bool Validate(string strFilename, ImportExceptionCollection exceptions)
        {
            // Cleared so a version failure from an earlier file cannot block this one.
            m_bWrongVersion = false;
			Errors = exceptions;

            XmlSourceData = new XmlDocument();

            SetLastImportedFile(strFilename);

            // Drops any collection from an earlier Load so Save cannot run on data from a
            // different file.
            ImportedApplications = null;

            try
            {
                XmlTextReader m_xtrReader = new XmlTextReader(strFilename);
                // With no resolver, the reader does not fetch external DTDs or entities referenced
                // by the file.
                m_xtrReader.XmlResolver = null;
                XmlSourceData.Load(m_xtrReader);
                m_xtrReader.Close();

            }
            catch (System.IO.FileNotFoundException)
            {
                // A missing file gets its own message; any other load failure, such as malformed
                // XML, falls to the generic catch below.
                exceptions.Add(new ImportException(
                    "N/A", "N/A", "N/A", "The file could not be found."));

                return false;
            }
            catch 
            {
                exceptions.Add(new ImportException(
                    "N/A", "N/A", "N/A",
                    "The system is unable to import the file - the file selected is not a valid ATF file. " +
                    "If you have selected the correct file and this problem persists please contact the " +
                    "supplier of your ATF"));

                return false;

            }
            

            //get count of applicants from the xml
            m_iNumApplicationsInFile = XmlSourceData.SelectNodes("ATfile/ATFpupilData/Pupil").Count;

			// Starts the summary with the file's applicant count and zero counts; Save replaces it
			// when the procedure returns a summary row.
			SummaryInformation = new ADTSummaryInformation
				(m_iNumApplicationsInFile, 0, 0, 0);

			return ValidateAtfFile(XmlSourceData, exceptions);

        }

		/// <summary>
		/// Create errors from the importat imported file.
		/// </summary>
		/// <param name="e">Generated validation error.</param>
		/// <param name="sourceRule">Validation rule against which generated error.</param>
		/// <param name="strAction">Strip instruction.</param>
		public void ImportErrorCreated(SYMETRO.Utilities.XmlValidator.Error e, SYMETRO.Utilities.XmlValidator.Rule sourceRule, string strAction)
		{

			// A null action means the rule carries no strip instruction, so the error is reported
			// as the validator built it.
			if(strAction!=null)
			{
				if(strAction == "WrongVersion")
				{
					m_bWrongVersion = true;
				}
				else
				{
					XmlNode stripNode = null;
					XmlNode node = e.FailedNode;
					// When the validator reports a missing element there is no failed node, so the
					// search starts from its parent instead.
					if(node == null)
					{
						node = e.ParentNode;
					}
					// Each branch uses ancestor-or-self to find the failed node itself or its
					// nearest enclosing element of the given name; if none exists, stripNode stays
					// null and nothing is queued, though the message is still prefixed.
					if(strAction == "StripPupil")
					{
						// select the <Pupil> parent node
						stripNode = node.SelectSingleNode("ancestor-or-self::Pupil");
						e.Message = "Applicant will not be imported due to the following error: " + e.Message;
					}
					else if(strAction == "StripContact")
					{
						// select the <Contact> parent node
						stripNode = node.SelectSingleNode("ancestor-or-self::Contact");
						e.Message = "The applicant's contact will not be imported due to the following error: " + e.Message;
					}
					else if(strAction == "StripAddress")
					{
						// select the <Address> parent node

						bool bError=false;
						//ignore flat name validations
						string errorValue=node.InnerText;
						// An address failing an error-severity rule is downgraded to a warning and
						// the address is stripped, so one bad address does not block the whole
						// import.
						if(sourceRule.Severity==SYMETRO.Utilities.XmlValidator.Validator.enumSeverity.Error)
						{
							e.Severity = SYMETRO.Utilities.XmlValidator.Validator.enumSeverity.Warning;
						}		//mark record as BrokenPAON
						else if(node.Name=="PAON")
						{
							// Assumes PAON rules are ValidatorComplexConstraintRule. With
							// MaximumLength 100, a 6-character PAON is kept, listed in BrokenPAON
							// and hidden from the report; an empty or over-length PAON leaves
							// bError false and the address is stripped.
							ValidatorComplexConstraintRule v=(ValidatorComplexConstraintRule)sourceRule;
							if(errorValue.Length > 0 && errorValue.Length <= v.MaximumLength)
							{
								BrokenPAON.Add(node);
								m_ErrorsToStrip.Add(e);
								bError=true;
							}

						}						//if error had to do with short SAON then add a flag to tell stage where isnert to add saon to
						//apartment field

						else if(node.Name=="SAON")
						{
							ValidatorComplexConstraintRule v=(ValidatorComplexConstraintRule)sourceRule;
							
							if(errorValue.Length > 0 && errorValue.Length <= v.MaximumLength)
							{
								// The attribute lets later stages put the value into the apartment
								// field; the address is kept and the error stays in the report
								// with the new message.
								XmlElement element = (XmlElement)node;
								//put failed saon into its own field and this will be inserted into the apartment(if creation)
								element.SetAttribute("FailedValidation", "true");
								e.Message = "A SAON is not correctly formatted. It will be imported as free text into the apartment field.";

								bError=true;
							}

						}
						if(!bError)
						{
						
							stripNode = node.SelectSingleNode("ancestor-or-self::Address");
							e.Message = "An address will not be imported due to the following error: " + e.Message;


							//if we are stripping the old address of a pupil then we must strip the new address
							//which has been generated from the old.
							XmlNode otherNode = stripNode.ParentNode;

							// Stripping a pupil's own address also queues every Address under that
							// pupil marked AddressAsPupil '1' or 'true', since those copy the
							// stripped address.
							if(otherNode.Name == "Pupil")
							{
								XmlNodeList list = otherNode.SelectNodes(".//Address[AddressAsPupil='1' or AddressAsPupil='true']");

								foreach(XmlNode n in list)
								{
									if(!m_NodesToStrip.Contains(n))
									{
										m_NodesToStrip.Add(n);
									}
								}
							}
						}
					}
					else if(strAction == "StripSEN")
					{
						// select the <SEN> parent node
						stripNode = node.SelectSingleNode("ancestor-or-self::SEN");
						e.Message = "The applicant's SEN details will not be imported due to the following error: " + e.Message;
					}
					else if(strAction == "StripNeedStartDate")
					{
						// select the <NeedStartDate> parent node
						stripNode = node.SelectSingleNode("ancestor-or-self::NeedStartDate");
						e.Message = "The applicant's SEN need start date will not be imported due to the following error: " + e.Message;
					}
					else if(strAction == "StripNeedEndDate")
					{
						// select the <NeedEndDate> parent node
						stripNode = node.SelectSingleNode("ancestor-or-self::NeedEndDate");
						e.Message = "The applicant's SEN need end date will not be imported due to the following error: " + e.Message;
					}
					else if(strAction == "StripFSM")
					{
						// select the <FSMhistory> parent node
						stripNode = node.SelectSingleNode("ancestor-or-self::FSMhistory");
						e.Message = "The applicant's FSM details will not be imported due to the following error: " + e.Message;
					}
					else if(strAction == "StripAttendance")
					{
						// select the <Attendance> parent node
						stripNode = node.SelectSingleNode("ancestor-or-self::Attendance");
						e.Message = "The applicant's Attendance details will not be imported due to the following error: " + e.Message;
					}
					else if(strAction == "StripPhone")
					{
						// select the <Phone> parent node
						stripNode = node.SelectSingleNode("ancestor-or-self::Phone");
						e.Message = "The applicant's Contact's phone number will not be imported due to the following error: " + e.Message;
					}
					else if(strAction == "StripApplicantPhone")
					{
						// select the <Phone> parent node
						stripNode = node.SelectSingleNode("ancestor-or-self::Phone");
						e.Message = "The applicant's phone number will not be imported due to the following error: " + e.Message;
					}
					else if(strAction == "StripApplicantEmail")
					{
						// select the <Email> parent node
						stripNode = node.SelectSingleNode("ancestor-or-self::Email");
						e.Message = "The applicant's email will not be imported due to the following error: " + e.Message;
					}
					else if(strAction == "StripSchoolHistory")
					{
						// select the <SchoolHistory> parent node
						stripNode = node.SelectSingleNode("ancestor-or-self::SchoolHistory");
						e.Message = "The applicant's school history details will not be imported due to the following error: " + e.Message;
					}
					else if(strAction == "StripDisability")
					{
						// select the <Disabilities> parent node
						stripNode = node.SelectSingleNode("ancestor-or-self::Disabilities");
						e.Message = "The applicant's disabilities details will not be imported due to the following error: " + e.Message;
					}
					else if(strAction == "StripAdmissions")
					{
						// select the <Admissions> parent node
						stripNode = node.SelectSingleNode("ancestor-or-self::Admissions");
						e.Message = "The applicant's admissions details will not be imported due to the following error: " + e.Message;
					}

					// The failed node's own message is rewritten even when its sub-tree is already
					// queued by an earlier error.
					if(stripNode != null && !m_NodesToStrip.Contains(stripNode))
					{
						m_NodesToStrip.Add(stripNode);
					}
				}
			}
		}
		
		/// <summary>
		/// Validate XML against a schema.
		/// </summary>
		/// <param name="xmlSourceData">Import file.</param>
		/// <param name="returnErrors">Returned validation errors collection.</param>
		/// <returns>True if file validated.</returns>
		private bool ValidateAtfFile(XmlDocument xmlSourceData, ImportExceptionCollection returnErrors)
		{
			// Only error-severity problems, a wrong version or a file addressed to another school
			// set this; warnings are reported but still allow import.
			bool bHasErrors = false;

			// These lists are recreated before the validator runs because ImportErrorCreated adds
			// to them for each error it is given.
			m_NodesToStrip = new ArrayList();
			BrokenPAON = new ArrayList();
			m_ErrorsToStrip = new ArrayList();

			// Two delegates are passed: one builds VerboseCodesOfPracticeError objects, which the
			// loop below requires, and one routes each error to ImportErrorCreated.
			SYMETRO.Utilities.XmlValidator.ErrorCollection errors =  CodesOfPracticeFileValidation.ValidateAtfFile(xmlSourceData,
				new createErrorDelegate(VerboseCodesOfPracticeError.createVerboseError), new onErrorCreatedDelegate(ImportErrorCreated));

			// A wrong version skips the school check, but the validator's own errors are still
			// reported below.
			if(m_bWrongVersion)
			{
				returnErrors.Add(new ImportException(
					"N/A", "N/A", "N/A", "The file is not the correct version. Please contact your LEA."));
				bHasErrors = true;
			}
			else
			{
				//NI Version
				if(SystemConfigurationCache.LocaleCode == "NI")
				{
					XmlNode xn_DENI = xmlSourceData.SelectSingleNode("ATfile/Header/DestSchool/Estab");
					if(xn_DENI != null)
					{
						string strDENI = xn_DENI.InnerText;

						if(strDENI != Cache.CurrentSchool.GetDENINumber())
						{
							ImportException x=new ImportException
								("N/A", "N/A", "N/A",
								"The system is unable to import the ATF file. " +
								"The file selected is not addressed to your school. " +
								"Please contact the supplier of your ATF file.");
							x.ExceptionID=6111;
							// Validator errors are discarded so the addressing error is the only
							// one shown.
							errors.Clear();
							returnErrors.Add(x);
							bHasErrors = true;
						}
					}
				}
				//ENG/IOM/WLS
				else
				{
					XmlNode xn_LEA = xmlSourceData.SelectSingleNode("ATfile/Header/DestSchool/LEA");
					XmlNode xn_School = xmlSourceData.SelectSingleNode("ATfile/Header/DestSchool/Estab");
					if(xn_LEA != null && xn_School != null)
					{
						if(Cache.CurrentSchool.LEANumber != xn_LEA.InnerText||
							Cache.CurrentSchool.SchoolNumber != xn_School.InnerText)
						{
							ImportException x=new ImportException
								("N/A", "N/A", "N/A",
								"The system is unable to import the ATF file. " +
								"The file selected is not addressed to your school. " +
								"Please contact the supplier of your ATF file.");
							x.ExceptionID=6111;
							errors.Clear();
							returnErrors.Add(x);
							bHasErrors = true;
						}
					}
				}
			}

			if(errors.Count > 0)
			{
				foreach(SYMETRO.Utilities.XmlValidator.Error e in errors)
				{
					// Errors in m_ErrorsToStrip were absorbed by the PAON handling and are neither
					// reported nor counted.
					if(!m_ErrorsToStrip.Contains(e))
					{
						if(e.Severity == SYMETRO.Utilities.XmlValidator.Validator.enumSeverity.Error)
						{
							bHasErrors = true;
						}

						CESTrace.Assert(e is VerboseCodesOfPracticeError);
						VerboseCodesOfPracticeError vv = (VerboseCodesOfPracticeError)e;
						returnErrors.Add(ImportException.FromVerboseError(vv));
					}
				}

				// Nodes are removed only when every remaining error is a warning; this block is
				// reached only when the validator returned at least one error.
				if(!bHasErrors)
				{
					// good data, strip nodes
					foreach(XmlNode xn in m_NodesToStrip)
					{
						xn.ParentNode.RemoveChild(xn);
					}
				}
			}

			return !bHasErrors;
		}

		/// <summary>
		/// Reads the XmlDocument containing the data
		/// to be imported and populates a collection of 
		/// Import(Application)Base entities. 
		/// </summary>
        /// <returns>True if load succeeded.</returns>
		public override bool Load()
		{
			bool bSuccess = false;

			ImportedApplications = null;

			XmlReader xrXslt = null;
			XmlDocument xslt = new XmlDocument();

			// A mapping file beside the application takes precedence over the copy embedded in the
			// assembly.
			string strUserDir = AppDomain.CurrentDomain.BaseDirectory + @"\atf_to_dataset.xml";

			System.IO.FileInfo fiXsltFile = new System.IO.FileInfo(strUserDir);
			
			if (fiXsltFile.Exists)
			{
				xrXslt = new XmlTextReader(strUserDir);
			}
			else
			{
				Assembly asm = this.GetType().Assembly;
				System.IO.Stream xsltStream = asm.GetManifestResourceStream("SYMETRO.Processes.Admissions.atf_to_dataset.xml");
				xrXslt = new XmlTextReader(xsltStream);
			}
			
			try
			{	
				// Failures here are added to Errors, which Validate sets, so Validate must run
				// before Load.
				xslt.Load(xrXslt);
			}
			catch
			{
				
				Errors.Add(new ImportException(
					"N/A", "N/A", "N/A", "The ATF transformation file is corrupt. Unable to import the ADT file."));
				return false;
			}


			XmlToDataset xdTransform = new XmlToDataset();

			// Transforms XmlSourceData after Validate has removed the stripped nodes, so dropped
			// applicants and sections never reach the collection.
			DataSet datasetImportFile = 
				xdTransform.CreateDataset(xslt, XmlSourceData);

            // produce ADT header data entitiy from the atfheader tabel in the dataset
            this.m_ImportATFHeader =
                new ImportATFHeader(datasetImportFile.Tables[TABLE_ATFHEADER]);


			// Each table is taken by its fixed position, so the constants above must follow the
			// order of tables produced by the mapping file.
			ImportedApplications =
				new ImportATFApplicationCollection(
				datasetImportFile.Tables[TABLE_PUPIL],
				datasetImportFile.Tables[TABLE_SENSTATUSHISTORY],
				datasetImportFile.Tables[TABLE_SENNEED],
				datasetImportFile.Tables[TABLE_PUPILADDRESS],
				datasetImportFile.Tables[TABLE_CONTACT],
				datasetImportFile.Tables[TABLE_CONTACTPHONE],
				datasetImportFile.Tables[TABLE_CONTACTADDRESS],
				datasetImportFile.Tables[TABLE_ATTENDANCE],
				datasetImportFile.Tables[TABLE_SCHOOLHISTORY],
				datasetImportFile.Tables[TABLE_LANGUAGES],
				datasetImportFile.Tables[TABLE_DISABILITIES],
				datasetImportFile.Tables[TABLE_FSM_HISTORY],
                datasetImportFile.Tables[TABLE_APPLICANT_PHONE],
                datasetImportFile.Tables[TABLE_APPLICANT_EMAIL],
                datasetImportFile.Tables[TABLE_CONTACT_EMAIL],

				Errors);
			
			// Load succeeds only when at least one application was built and LoadGroups found at
			// least one intake group.
			if(ImportedApplications.Count == 0)
			{
				Errors.Add(new ImportException("N/A", "N/A",
					"N/A", "File contains no valid applications."));
			}
			else
			{
				LoadGroups();

				if(IntakeGroups.Count == 0)
				{
					Errors.Add(new ImportException("N/A", "N/A",
						"N/A", "No intake groups have been setup."));
				}
				else
				{
					bSuccess = true;
				}
			}
			
			return bSuccess;
		}

		/// <summary>
		/// Save imported applications.
		/// </summary>
        /// <param name="group">Intake group</param>
        /// <returns>True if saved</returns>
		[DatabaseCommand(m_constImportATFProcedure)]
		public override bool Save(IIDCodeDescriptionEntity group)
		{
			// These asserts state that Load must have succeeded before Save.
			CESTrace.Assert(ImportedApplications != null);
			CESTrace.Assert(ImportedApplications.Count > 0);
			CESTrace.Assert(m_ImportATFHeader != null);
			CESTrace.Assert(Errors != null);

			bool bSuccess = false;
            
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration v_xmldecl = xmlDoc.CreateXmlDeclaration(XML_VERSION, ENCODING_LATIN1, null);
            xmlDoc.AppendChild(v_xmldecl);
            // The document is a "data" root holding the header element and then an "applications"
            // element with one child per application.
            XmlElement root = xmlDoc.CreateElement("data");
            xmlDoc.AppendChild(root);

            // write header nodes
            XmlElement headerNode = this.m_ImportATFHeader.GenerateXml(xmlDoc);


            XmlElement appNodes = xmlDoc.CreateElement("applications");

            // build up the XML with application info
            foreach (ImportApplicationBase app in ImportedApplications)
            {
                appNodes.AppendChild(app.GenerateXml(xmlDoc, false));
            }

            xmlDoc.DocumentElement.AppendChild(headerNode);
            xmlDoc.DocumentElement.AppendChild(appNodes);

            // With no application XML the procedure is not called and an error is reported
            // instead.
            if (appNodes.InnerXml != "")
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;
				// CommandTimeout is in seconds, so 60 * 60 * 8 = 28800 seconds, eight hours.
				cmd.CommandTimeout = 60 * 60 * 8; //8 hours added because it was timing out
				//when saving huge atf files 14/06/2010
                addCommandParameter(cmd, "@admission_group_id", group.ID);
                addCommandParameter(cmd, "@xmltext", xmlDoc.InnerXml);
                addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);

                DataSet ds = null;

                // run the sproc
                bool bSQLError = false;
                try
                {
                    // The transaction is committed only when RetrieveDataSet returns; any
                    // exception leaves it uncommitted and becomes an ImportException.
                    using (DatabaseTransaction tx = new DatabaseTransaction())
                    {
                        ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);
                        tx.Commit();
                    }
                }
                catch (SYMETRO.Entities.DatabaseException e)
                {
                    Errors.Add(new ImportException(
                        "N/A", "N/A", "N/A", "Unexpected Error: " + e.Message));
                    bSQLError = true;
                }
                catch (Exception e)
                {
                    Errors.Add(new ImportException(
                        "N/A", "N/A", "N/A", "Unexpected Error: " + e.Message));
                    bSQLError = true;
                }

                if (!bSQLError)
                {
                    // With two tables, each row of the first becomes an error or warning and the
                    // first row of the second becomes the summary; any other table count leaves
                    // the summary from Validate.
                    if (ds.Tables.Count == 2)//means errors were generated so update status
                    {
                        CESTrace.Assert(ds.Tables[0] != null);

                        // Add any sql errors/warnings to the return errors collection.
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            Errors.Add(new ImportException(dr));
                        }

                        CESTrace.Assert(ds.Tables[1] != null);
                        CESTrace.Assert(ds.Tables[1].Rows[0] != null);

                        if (ds.Tables[1] != null)
                        {
                            SummaryInformation = new ADTSummaryInformation(ds.Tables[1].Rows[0]);
                            // The database summary does not hold the file's applicant count, so
                            // the count taken in Validate is restored.
                            SummaryInformation.ApplicantsInFile = m_iNumApplicationsInFile;
                        }
                    }
                    // Save reports success whenever the call did not throw, even if the procedure
                    // returned error rows.
                    bSuccess = true;
                }
            }
            else
            {
                Errors.Add(new ImportException("N/A", "N/A", "N/A", "Cannot import the selected file."));
            }

            return bSuccess;
		}

		/// <summary>
		/// When importiing an ATF file we accept offered applications.
		/// </summary>
		protected override bool IncludeOffered
		{
			get
			{	
				// Offered applications are always included for ATF imports.
				return true;
			}
		}
	}

 
}
