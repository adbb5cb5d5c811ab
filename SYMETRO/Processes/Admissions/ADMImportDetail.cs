/*
 * Validates and imports XML files of admission enquiries or applications in stages that share this
 * object's state. ValidateImportFile loads lookup lists once, reads the file into XmlContent and
 * XmlImportDocument, and checks the header, IDs, schema and field values against cached lookups,
 * returning an empty string or an error report. The header check also stores the file date, and
 * the ID check fills the dictionaries that later pair file nodes with imported records. The
 * matching methods send the file's collection XML to stored procedures and build in-memory import
 * collections from the returned tables. The save methods then send the enabled records, with their
 * original XML nodes, to a save procedure inside a database transaction, and
 * ValidateAgeAgainstYear works on the tables the application save returns.
 */
#define TRACE
#define CODE_ANALYSIS

namespace SYMETRO.Processes.Admissions
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Xml;
    using System.Xml.Schema;
    using System.Text.RegularExpressions;
    using System.Data;

    using SYMETRO.Processes;
    using SYMETRO.Entities;
    using SYMETRO.Entities.Admissions;

    /// <summary>
    /// Imports Details of Enquiries in XML format.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId="DC")]
    public class ADMImportDetail : ProcessBase
    {
        #region Constants - Tables
        // Used to explicitly map tables accessed in DataSets as Tables[tableIndex]
        // to avoid hard-coding in numeric constants.
        private const int TABLE_ENQUIRY = 0;
        /// <summary>
        /// Indexes into the DataSet returned by the enquiry person-matching procedure;
        /// ImportMatchingPersons hands tables 0 to 4 to the ImportEnquiryCollection constructor in
        /// this order, so a change in the procedure's result order must be mirrored here.
        /// </summary>
        private const int TABLE_ENQUIRER = 1;
        private const int TABLE_ENQUIRER_MATCHES = 2;
        private const int TABLE_PROSPECTIVE_PUPIL = 3;
        private const int TABLE_PROSPECTIVE_PUPIL_MATCHES = 4;
        private const int TABLE_COUNT_MATCHING_PERSONS = 5;

        /// <summary>
        /// Indexes into the four tables of the enquiry-matching result, which
        /// ImportMatchingEnquiries passes to UpdateEnquiryMatch in this order; they restart at 0
        /// because they address a different DataSet from the group above.
        /// </summary>
        private const int TABLE_ENQUIRY_1 = 0;
        private const int TABLE_MATCHED_ENQUIRY = 1;
        private const int TABLE_MATCHED_PROSPECTIVE_PUPIL = 2;
        private const int TABLE_MATCHED_SYMETRO_PROSPECTIVE_PUPIL = 3;
        private const int TABLE_COUNT_MATCHING_ENQUIRIES = 4;

        /// <summary>
        /// Indexes into the application person-matching result; ImportApplicationMatchingPersons
        /// accepts the DataSet only when it has exactly TABLE_COUNT_APPLICATION_MATCHING_PERSONS
        /// tables, that is 5, and then reads tables 0 to 4.
        /// </summary>
        private const int TABLE_APPLICATION = 0;
        private const int TABLE_APPLICANT = 1;
        private const int TABLE_APPLICANT_MATCHES = 2;
        private const int TABLE_CONTACT = 3;
        private const int TABLE_CONTACT_MATCHES = 4;
        private const int TABLE_COUNT_APPLICATION_MATCHING_PERSONS = 5;
        #endregion

        #region Constants - EnquiryImport Schema
        /// <summary>
        /// Compared with the untrimmed text of the Version tag by plain string inequality, so only
        /// the exact text 1.0 passes; 1.00, or 1.0 with surrounding spaces, is rejected with
        /// MSG_XML_INVALID_VERSION.
        /// </summary>
        private const string ENQUIRY_IMPORT_FILE_VERSION = "1.0";
        /// <summary>
        /// Manifest resource name of the enquiry schema, read from the executing assembly by
        /// validateEnquiryImportFile; it must match the embedded resource's full name exactly.
        /// </summary>
        private const string XSD_IMPORTENQUIRYFILE = "SYMETRO.Processes.Admissions.ImportEnquiryFile.xsd";
      
        private const string PARAM_NULL_OR_EMPTY = "Parameter is null or empty";
        private const string ROOT_TAG_ENQUIRYFILE = "EnquiryImport";
        /// <summary>
        /// validateXML injects this namespace into the root start tag so the schema's elements
        /// apply to the file, and the enquiry validation handler strips it out of error messages
        /// again.
        /// </summary>
        private const string TARGET_NAMESPACE_ENQUIRYFILE = "urn:importenquiryfile-schema";
        /// <summary>
        /// The Header's DocumentName text must equal this exactly, case included, for the file to
        /// count as an enquiry import.
        /// </summary>
        private const string XML_DOCUMENT_NAME_ENQUIRY = "Enquiry Import File";
        private const string MSG_XML_MISING_ENQUIRYIMPORT = "The EnquiryImport tag of the selected XML file is missing.";
        private const string MSG_XML_NOT_IMPORT_FILE = "The selected XML file is not an Enquiry Import file.";
        private const string MSG_XML_MISSING_HEADER = "The Header tag of the selected XML file is missing.";
        private const string MSG_XML_MISSING_DOCUMENTNAME = "The DocumentName tag of the selected XML file is missing.";
        private const string MSG_XML_MISSING_VERSION = "The Version tag of the selected XML file is missing.";
        private const string MSG_XML_INVALID_VERSION = "The version of the selected XML file is not compatible.";
        private const string MSG_XML_NOT_FOR_SCHOOL = "The selected XML file is not meant for this school.";
        private const string MSG_XML_MISSING_DATE = "The DateTime tag of the selected XML file is missing.";
        private const string MSG_XML_INVALID_DATE = "The DateTime tag of the selected XML file is not valid.";
        private const string MSG_XML_MISSING_SCHOOLID = "The SchoolID tag of the selected XML file is missing.";
        private const string MSG_XML_ENQUIRY_COLLECTION = "The EnquiryCollection tag of the selected XML file is missing.";
        private const string MSG_XML_INVALID_ENQUIRY_COLLECTION = "The EnquiryCollection is invalid.";
        private const string MSG_XML_ABORT_ON_COUNT = "Import of the XML file aborted by user due to size of file";
        private const string MSG_XML_ABORT_ON_ZERO_COUNT = "Import of the XML file aborted as no enquiries were found";
        /// <summary>
        /// Four-space prefix that nests messages under their enquiry, applicant, contact, visit or
        /// pupil heading in the reports the check methods build.
        /// </summary>
        private const string MSG_INDENT_SPACES = "    ";
        /// <summary>
        /// Message of the ProcessUnavailableException the constructor throws when neither import
        /// process is available to the current user.
        /// </summary>
        private const string PROCESS_EXCEPTION = "You do not have rights to Import Enquiries";
        #endregion

        #region Constants - ApplicationImport Schema
        /// <summary>
        /// Compared with the untrimmed text of the AIFVersion tag, so only the exact text 1.0 is
        /// accepted for application files.
        /// </summary>
        private const string APPLICATION_IMPORT_FILE_VERSION = "1.0";
        private const string XSD_IMPORTAPPLICATIONFILE = "SYMETRO.Processes.Admissions.ImportApplicationFile.xsd";

        /// <summary>
        /// Injected into the ApplicationImport root tag before schema validation and removed again
        /// from messages by the application validation handler.
        /// </summary>
        private const string TARGET_NAMESPACE_APPLICATIONFILE = "urn:importapplicationfile-schema";
        private const string XML_DOCUMENT_NAME_APPLICATION = "Application Import File";
        private const string MSG_XML_MISSING_APPLICANTIMPORT = "The ApplicationImport tag of the selected XML file is missing.";
        private const string MSG_XML_NOT_APPLICANT_IMPORT_FILE = "The selected XML file is not an Application Import file.";
 
        private const string MSG_XML_APPLICATION_DATA = "The ApplicationCollection tag of the selected XML file is missing.";
        private const string ROOT_TAG_APPLICATION_FILE = "ApplicationImport";
        private const string MSG_XML_ABORT_ON_ZERO_COUNT_OF_APPLICATIONS = "Import of the XML file aborted as no applications were found";
        /// <summary>
        /// Returned as the last header-check result whenever the setup has no default application
        /// status or its code is not among the setup's application statuses.
        /// </summary>
        private const string MSG_XML_INVALID_APPLICATION_STATUS = "The default Application Status is not set up. Please select an Application Status in Tools | Admissions | Defaults";
        #endregion

        /// <summary>
        /// Set by either schema validation handler on each reported error and cleared at the start
        /// of each schema pass; the pass returns the error log only when it is true.
        /// </summary>
        private Boolean errorOccured;
        /// <summary>
        /// Held as a field so checkEnquiryId and checkApplicationId can look at the node the schema
        /// pass is currently on while the read loop runs.
        /// </summary>
        private XmlReader validatingReader;

        // Used when validating imported Enquiry File.
        private string currentEnquiryId;
        /// <summary>
        /// True from an EnquiryID start tag until its end tag, so only text inside that element is
        /// captured as the current enquiry ID.
        /// </summary>
        private bool lookingForEnquiryId;
        /// <summary>
        /// Null until the first schema error of a pass; the handler writes a new EnquiryID heading
        /// only when the current ID differs from this, so consecutive errors of one enquiry share
        /// one heading.
        /// </summary>
        private object lastReportedEnquiryId;

        /// <summary>
        /// Tracks the ApplicationID being read, first by checkApplicationId during the schema pass
        /// and later by checkValidDataForApplications, which reuses it for report headings.
        /// </summary>
        private string currentApplicationId;
        private object lastReportedApplicationId;
        /// <summary>
        /// True between an ApplicationID start and end tag, so text nodes read there update
        /// currentApplicationId.
        /// </summary>
        private bool lookingForApplicationId;

        /// <summary>
        /// Makes the lookup loads in ValidateImportFile happen once per instance; later validations
        /// reuse the same years, seasons, intake groups, payment type names, visit, concession and
        /// subject types.
        /// </summary>
        private bool isGroupsForIntakeLoaded;

        #region Public Properties and Variables

        /// <summary>
        /// Gets or sets the RA setup.
        /// </summary>
        /// <value>The RA setup.</value>
        public Entities.Admissions.AdmissionSetup RASetup { get; set; }

        /// <summary>
        /// Gets whether the default Application status in Admissions Setup is valid.
        /// </summary>
        /// <value><c>true</c> if the default Application status in Admissions Setup is valid; otherwise, <c>false</c>.</value>
        public bool IsDefaultApplicationStatusValid { get; private set; }

        /// <summary>
        /// Gets the imported enquiry collection.
        /// </summary>
        public ImportEnquiryCollection ImportEnquiryCollection
        {
            get { return this.m_ImportEnquiryCollection; }
        }

        /// <summary>
        /// Gets the imported enquiry match collection.
        /// </summary>
        public ImportEnquiryCollection ImportEnquiryMatchCollection
        {
            get { return this.m_ImportEnquiryMatchCollection; }
        }

        /// <summary>
        /// Gets the number of enquiries above which the user is warned.
        /// </summary>
        public int EnquiryWarningLimit
        {
            // Read from RASetup on each access; the enquiry header check calls ImportCountWarning
            // only when the enquiry count is above this value.
            get { return this.RASetup.MaxEenquiries; }
        }

        /// <summary>
        /// Gets the default folder for enquiry import files.
        /// </summary>
        public string ImportFolder
        {
            get { return this.RASetup.DefaultPathForImport; }
        }

        /// <summary>
        /// Gets the imported application collection.
        /// </summary>
        public ImportAIFApplicationCollection ImportAIFApplicationCollection
        {
            get { return this.m_ImportAIFApplicationCollection; }
        }

        /// <summary>
        /// Gets the imported application match collection.
        /// </summary>
        public ImportAIFApplicationCollection ImportAIFApplicationMatchCollection
        {
            get { return this.m_ImportAIFApplicationMatchCollection; }
        }

        /// <summary>
        /// Gets the number of applications above which the user is warned.
        /// </summary>
        public int ApplicationWarningLimit
        {
            // Read from RASetup on each access; an application count above it triggers the
            // ImportCountWarning callback during the application header check.
            get { return this.RASetup.MaxApplications; }
        }

        /// <summary>
        /// Gets the default folder for application import files.
        /// </summary>
        public string ApplicationImportFolder
        {
            get { return this.RASetup.DefaultApplicationPathForImport; }
        }

        /// <summary>
        /// XML Document loaded from Import file.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
        public XmlDocument XmlImportDocument;

        /// <summary>
        /// Gets the activity log collection.
        /// </summary>
        /// <value>The activity log.</value>
        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
        public DataSet ActivityLog;

        /// <summary>
        /// Gets the application activity log.
        /// </summary>
        /// <value>The application activity log.</value>
        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
        public DataTable AppActivityLog;

        /// <summary>
        /// Gets the application created.
        /// </summary>
        /// <value>The application created.</value>
        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
        public DataTable AppCreated;

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage;

        /// <summary>
        /// Gets the XML content.
        /// </summary>
        /// <value>The XML content.</value>
        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
        public string XmlContent;

        // The following fields are used in constructing the XML for moving Enquiries
        // to Persons Module.
        private AdmissionYears m_AdmissionYears = null;
		private Seasons m_AdmissionSeasons = null;
		private IntakeGroups m_IntakeGroups = null;
		private AdmissionGroups m_AdmissionGroups = null;
		private AdmissionsPolicyCollection m_Policies = null;
		private VisitTypes m_VisitTypes = null;
		private ConcessionsTypes m_ConcessionTypes = null;
		private ApplicationSubjects m_Subjects = null;
        /// <summary>
        /// Filled from the first cell of table 5 of the intake-groups procedure; a contact's
        /// Fees/Type must equal this or m_FeesPaymenttype_reg, ignoring case.
        /// </summary>
        private string m_FeesPaymentType;
        private string m_FeesPaymenttype_reg;

        /// <summary>
        /// Built by ImportMatchingPersons from the database result; ImportMatchingEnquiries updates
        /// it in place and SaveImportedEnquiries serialises it, so it must be set before either of
        /// them runs.
        /// </summary>
        private ImportEnquiryCollection m_ImportEnquiryCollection;
        private ImportEnquiryCollection m_ImportEnquiryMatchCollection;
        /// <summary>
        /// Parsed from the enquiry Header DateTime during the header check and passed to
        /// GetXMLForSaving when enquiries are saved, so validation of the file must come before
        /// saving.
        /// </summary>
        private DateTime m_ImportEnquiryDate;
        /// <summary>
        /// Replaced with an empty collection at the start of ImportApplicationMatchingPersons, then
        /// with the one built from the result tables; the duplicate-contact pass and the save XML
        /// both walk it.
        /// </summary>
        private ImportAIFApplicationCollection m_ImportAIFApplicationCollection;
        private ImportAIFApplicationCollection m_ImportAIFApplicationMatchCollection;
        /// <summary>
        /// Parsed from the application Header DateTime by checkValidHeaderDataForApplicants and
        /// used when building the application save XML.
        /// </summary>
        private DateTime m_ImportApplicationDate;
        #endregion //Public Properties and Variables

        /// <summary>
        /// StringBuilder object to log errors.
        /// </summary>
        private StringBuilder errorLogString = new StringBuilder();
        /// <summary>
        /// Maps each trimmed EnquiryID text to its EnquiryID node; checkForDuplicateEnquiryIDs
        /// rebuilds it per validation, keeping only the first node for a repeated ID, and the
        /// enquiry save XML uses it to pair file nodes with imported enquiries.
        /// </summary>
        private readonly Dictionary<string,XmlNode> enquiryIDs = new Dictionary<string, XmlNode>();
        /// <summary>
        /// Maps each trimmed ApplicationID text to its parsed integer; only IDs that int.Parse
        /// accepts are added, and the application save XML uses it to find the file node of each
        /// imported application.
        /// </summary>
        private readonly Dictionary<string, int> applicationIDs = new Dictionary<string, int>();
        #region Functional Methods

        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of the <see cref="ADMImportDetail"/> class.
        /// </summary>
        public ADMImportDetail()
        {
            // Either import right is enough to build the object; the same instance serves both
            // enquiry and application imports.
            if (Cache.ProcessAvailable("ADMImportEnquiries") ||
                Cache.ProcessAvailable("ADMImportApplications"))
            {
                // Loads the setup and fills the shared caches before any validation, so the
                // properties that read RASetup work right after construction.
                this.createSetupInstance();
            }
            else
            {
                // Thrown before any field is set, so no partly initialised instance is returned to
                // the caller.
                throw new ProcessUnavailableException(PROCESS_EXCEPTION);
            }

            // The lookups used by validation are loaded later, on the first ValidateImportFile
            // call, not here.
            this.isGroupsForIntakeLoaded = false;
        }

        /// <summary>
        /// Creates the setup instance.
        /// </summary>
        private void createSetupInstance()
        {
            // LoadRASetupDetails fills setup.RASetUp, which is kept as RASetup; warning limits,
            // import folders, application statuses and the default application status are all read
            // from it later.
            AdmissionSetup setup = new AdmissionSetup();

            setup.LoadRASetupDetails();
            this.RASetup = setup.RASetUp;

            // Populate Group Cache for valid lookups
            SYMETRO.Processes.GroupCache.Populate();
            // These cache loads happen once for each constructed instance, before any file is
            // read.
            SYMETRO.Processes.LookupCache.Populate();
            SYMETRO.Processes.ContactCache.Populate();
        }
        #endregion //Constructor(s)


        #region Clears in-memory collection of Imported Enquiries
        /// <summary>
        /// Clears Imported Enquiry Tree Collection
        /// </summary>
        public void ClearImportEnquiryCollection()
        {
            // After this the ImportEnquiryCollection property returns null, so
            // ImportMatchingEnquiries and SaveImportedEnquiries need a fresh successful
            // ImportMatchingPersons call first.
            this.m_ImportEnquiryCollection = null;
        }

        /// <summary>
        /// Clears Imported Application Tree Collection
        /// </summary>
        public void ClearImportApplicationCollection()
        {
            // Sets the collection to null; SaveImportedApplications and
            // ImportMatchingApplicationEnquiries walk it, so a new successful
            // ImportApplicationMatchingPersons call must come before them.
            this.m_ImportAIFApplicationCollection = null;
        }
        #endregion //Clears in-memory collection of Imported Enquries

        #region Import Methods

        /// <summary>
        /// ImportMatchingPersons sends the EnquiryCollection element of the loaded file to the
        /// person-matching procedure and builds m_ImportEnquiryCollection from the five tables it
        /// returns. It needs XmlImportDocument from a prior ValidateImportFile call. A missing
        /// EnquiryCollection clears the collection and returns false; a null result or a wrong
        /// table count returns false and leaves the previous collection in place.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId="tableCount")]
        [SuppressMessage("Microsoft.Performance", "CA1825:AvoidZeroLengthArrayAllocations")]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.adm_pix_enquiry_Import_MatchingPersons")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ImportMatchingPersons()
        {
            // Expected table count; it equals the five tables handed to the
            // ImportEnquiryCollection constructor below.
            const int tableCount = 5;

            IDbCommand command = this.createDatabaseCommandFromAttribute();

            // The indexer returns the first direct child of the root with this name, or null, so a
            // collection nested any deeper is not found.
            XmlElement enquiryCollectionNode = this.XmlImportDocument.DocumentElement["EnquiryCollection"];

            if (enquiryCollectionNode == null)
            {
                this.ClearImportEnquiryCollection();
                return false;
            }

            // OuterXml includes the EnquiryCollection tag itself, so the procedure receives the
            // whole collection element rather than just its children.
            DatabaseCommandCreator.addCommandParameter(command, "@xmlEnquiryImport", enquiryCollectionNode.OuterXml);

            command.CommandType = CommandType.StoredProcedure;
            // CommandTimeout is in seconds, so the matching query is given 90 seconds.
            command.CommandTimeout = 90;

            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(command);
            // Any count other than five is treated as a failed match, since the table indexes
            // below would not line up with the result.
            if (ds == null || ds.Tables.Count != tableCount)
            {
                return false;
            }

            this.m_ImportEnquiryCollection = new ImportEnquiryCollection(ds.Tables[TABLE_ENQUIRY]
                                                                        , ds.Tables[TABLE_ENQUIRER]
                                                                        , ds.Tables[TABLE_ENQUIRER_MATCHES]
                                                                        , ds.Tables[TABLE_PROSPECTIVE_PUPIL]
                                                                        , ds.Tables[TABLE_PROSPECTIVE_PUPIL_MATCHES]);
            return this.m_ImportEnquiryCollection != null;
        }

        /// <summary>
        /// ImportMatchingEnquiries sends the imported enquiries, as XML built by GetXMLForMatching,
        /// to the enquiry-matching procedure and writes the matches back into
        /// m_ImportEnquiryCollection. It needs ImportMatchingPersons to have built that collection.
        /// When there is nothing to match it returns true with an empty match collection, so an
        /// import with no candidates is not reported as a failure.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId="tableCount")]
        [SuppressMessage("Microsoft.Performance", "CA1825:AvoidZeroLengthArrayAllocations")]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.adm_pix_enquiry_Import_MatchingEnquiries")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ImportMatchingEnquiries()
        {
            const int tableCount = 4;
            // Build XML from Enquiries and Enquirers
            string xml = this.ImportEnquiryCollection.GetXMLForMatching();

            // An empty XML string means no candidates; the match collection is assigned only on
            // this path, while real results go into the enquiry collection itself.
            if (xml == string.Empty)
            {
                this.m_ImportEnquiryMatchCollection = new ImportEnquiryCollection();
                return true;
            }

            IDbCommand command = this.createDatabaseCommandFromAttribute();
            DatabaseCommandCreator.addCommandParameter(command, "@xmlEnquiryMatching", xml);
            command.CommandType = CommandType.StoredProcedure;

            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(command);
            // Four tables are needed because UpdateEnquiryMatch takes the enquiry, matched enquiry
            // and two matched-pupil tables; any other count returns false without touching the
            // collection.
            if (ds == null || ds.Tables.Count != tableCount)
            {
                return false;
            }

            this.m_ImportEnquiryCollection.UpdateEnquiryMatch(ds.Tables[TABLE_ENQUIRY_1]
                                                            , ds.Tables[TABLE_MATCHED_ENQUIRY]
                                                            , ds.Tables[TABLE_MATCHED_PROSPECTIVE_PUPIL]
                                                            , ds.Tables[TABLE_MATCHED_SYMETRO_PROSPECTIVE_PUPIL]);
            return true;
        }

        /// <summary>
        /// SaveImportedEnquiries writes the imported enquiries in one database transaction. It
        /// sends two XML documents: the collection's own save XML, stamped with the file date kept
        /// by the header check, and the original file nodes of the enabled enquiries. On success
        /// the procedure's result becomes ActivityLog and true is returned; any exception is
        /// caught, kept in ErrorMessage, shown as a status message, and false is returned.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId="tranScope")]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.adm_pix_enquiry_Import_Save")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public Boolean SaveImportedEnquiries()
        {
            bool successfulImport = false;

            // Build XML from Enquiries and Enquirers
            string xmlForEnquiriesToImport = this.ImportEnquiryCollection.GetXMLForSaving(this.m_ImportEnquiryDate);       

            // Nothing to save gives false without opening a transaction and without setting
            // ErrorMessage.
            if (xmlForEnquiriesToImport == string.Empty)
            {
                return successfulImport;
            }

            try
            {
                // The transaction wraps both the command build and the call, and is disposed
                // without Commit when anything inside throws.
                using (DatabaseTransaction tranScope = new DatabaseTransaction())
                {
                    IDbCommand command = this.createDatabaseCommandFromAttribute();
                    DatabaseCommandCreator.addCommandParameter(command, "@xmlEnquiries", xmlForEnquiriesToImport);

                    // This pairing depends on enquiryIDs from checkForDuplicateEnquiryIDs, so it
                    // only finds nodes after validation of the same file.
                    string xmlForDetailedEnquiriesToImport = this.GetXMLForEnquirySavingFromXmlDocument(this.m_ImportEnquiryCollection);
                    DatabaseCommandCreator.addCommandParameter(command, "@xmlDetailedEnquiries", xmlForDetailedEnquiriesToImport);

                    command.CommandType = CommandType.StoredProcedure;

                    // The returned DataSet replaces any earlier ActivityLog.
                    this.ActivityLog = Cache.CurrentDatabase.RetrieveDataSet(command);

                    // Commit runs only after the procedure has returned, so successfulImport
                    // becomes true only when both the call and the commit succeed.
                    tranScope.Commit();
                    successfulImport = true;
                }
            }
            catch (Exception e)
            {
                this.ErrorMessage = e.Message;
                Cache.StatusMessage(e.Message, UserMessageEventEnum.InformationMessage);
            }

            return successfulImport;
        }

        /// <summary>
        /// ImportApplicationMatchingPersons sends the ApplicationCollection element to the
        /// application person-matching procedure and builds m_ImportAIFApplicationCollection from
        /// its five tables. It first resets the collection to an empty one, so a wrong or null
        /// result leaves an empty collection rather than the previous import's. A missing
        /// ApplicationCollection sets the collection to null and returns false.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "tableCount")]
        [SuppressMessage("Microsoft.Performance", "CA1825:AvoidZeroLengthArrayAllocations")]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.adm_pix_application_Import_MatchingPersons")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ImportApplicationMatchingPersons()
        {
            this.m_ImportAIFApplicationCollection = new ImportAIFApplicationCollection();

            IDbCommand command = this.createDatabaseCommandFromAttribute();

            // First direct child named ApplicationCollection under the root; null when absent,
            // which ends the attempt.
            XmlElement applicationCollectionNode = this.XmlImportDocument.DocumentElement["ApplicationCollection"];

            if (applicationCollectionNode == null)
            {
                this.ClearImportApplicationCollection();
                return false;
            }

            DatabaseCommandCreator.addCommandParameter(command, "@xmlApplicationImport", applicationCollectionNode.OuterXml);

            command.CommandType = CommandType.StoredProcedure;
            // CommandTimeout is in seconds; 28800 allows the procedure up to eight hours, the same
            // limit the other application calls use.
            command.CommandTimeout = 28800;
            
            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(command);
            // Any count other than five returns false, leaving the empty collection created at the
            // start.
            if (ds == null || ds.Tables.Count != TABLE_COUNT_APPLICATION_MATCHING_PERSONS)
            {
                return false;
            }

            this.m_ImportAIFApplicationCollection = new ImportAIFApplicationCollection(ds.Tables[TABLE_APPLICATION]
                                                                        , ds.Tables[TABLE_APPLICANT]
                                                                        , ds.Tables[TABLE_APPLICANT_MATCHES]
                                                                        , ds.Tables[TABLE_CONTACT]
                                                                        , ds.Tables[TABLE_CONTACT_MATCHES]);
            return this.m_ImportAIFApplicationCollection != null;
        }

        /// <summary>
        /// ImportMatchingApplicationEnquiries sends XML of the imported applicants to a procedure
        /// that finds existing enquiries for them, and passes its single result table to
        /// UpdateEnquiriesForApplication. It needs m_ImportAIFApplicationCollection from
        /// ImportApplicationMatchingPersons. Unlike the enquiry version, an empty XML string
        /// returns false, after giving the match collection an empty value.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals")]
        [SuppressMessage("Microsoft.Performance", "CA1825:AvoidZeroLengthArrayAllocations")]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.adm_pix_application_Import_MatchingEnquiriesForApplicants")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ImportMatchingApplicationEnquiries()
        {           
            // Build XML from Applicants
            string xml = this.ImportAIFApplicationCollection.GetXMLForMatching();

            if (xml == string.Empty)
            {
                this.m_ImportAIFApplicationMatchCollection = new ImportAIFApplicationCollection();
                return false;
            }

            IDbCommand command = this.createDatabaseCommandFromAttribute();
            DatabaseCommandCreator.addCommandParameter(command, "@xmlApplicationMatching", xml);
            command.CommandType = CommandType.StoredProcedure;
            command.CommandTimeout = 28800;
            
            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(command);
            // Exactly one table is accepted; a null result or any other count returns false and
            // the application collection is left as it was.
            if (ds == null || ds.Tables.Count != 1)
            {
                return false;
            }

            // The enquiry matches are written into the existing application collection, not into
            // m_ImportAIFApplicationMatchCollection.
            this.m_ImportAIFApplicationCollection.UpdateEnquiriesForApplication(ds.Tables[0]);
          
            return true;
        }

        /// <summary>
        /// SaveImportedApplications marks duplicate contacts across applications, then saves the
        /// enabled applications in one transaction. It passes the collection's save XML, built with
        /// the header date and the setup's default application status ID, the original file nodes
        /// of the enabled applications, and the current user's ID. When the procedure returns at
        /// least two tables they become AppActivityLog and AppCreated; exceptions are caught, kept
        /// in ErrorMessage and reported, and give false.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "tranScope")]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.adm_pix_application_Import_Save")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public Boolean SaveImportedApplications()
        {
            bool successfulImport = false;
            // Runs before the save XML is built so the DuplicateContactID values it sets on the
            // contact objects are in place when GetXMLForSaving reads those objects.
            identifyDuplicateContacts();

            // Build XML from Applications
            string xmlForApplicationToImport = this.m_ImportAIFApplicationCollection.GetXMLForSaving(this.m_ImportApplicationDate, this.RASetup.DefaultApplicationStatus.ID);

            // Null or empty XML skips the database entirely and returns false without an error
            // message.
            if (!string.IsNullOrEmpty(xmlForApplicationToImport))
            {
                try
                {
                    using (DatabaseTransaction tranScope = new DatabaseTransaction())
                    {
                        IDbCommand command = this.createDatabaseCommandFromAttribute();
                        DatabaseCommandCreator.addCommandParameter(command, "@xmlMatchedApplications", xmlForApplicationToImport);

                        // The detailed XML pairs file nodes with imported applications through
                        // applicationIDs, which checkForDuplicateApplicationIDs filled during
                        // validation of the same file.
                        string xmlForDetailedApplicantsToImport = this.GetXMLForSavingFromXmlDocument(this.m_ImportAIFApplicationCollection);
                        DatabaseCommandCreator.addCommandParameter(command, "@xmlDetailedApplications", xmlForDetailedApplicantsToImport);

                        /*Add Current user's ID to check whether the user has rights to save fee transactions*/
                        DatabaseCommandCreator.addCommandParameter(command, "@userId", Cache.CurrentUser.UserID);
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 28800;

                        DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(command);
                        // With one table or none, AppActivityLog and AppCreated keep their earlier
                        // values, while the transaction still commits and true is returned.
                        if (ds.Tables.Count > 1)
                        {
                            this.AppActivityLog = ds.Tables[0];
                            this.AppCreated = ds.Tables[1];
                        }
                        // Reached only when the procedure call returned; an exception skips it and
                        // leaves the transaction to be disposed uncommitted.
                        tranScope.Commit();
                        successfulImport = true;
                    }
                }
                catch (Exception e)
                {
                    this.ErrorMessage = e.Message;
                    Cache.StatusMessage(e.Message, UserMessageEventEnum.InformationMessage);
                }
            }

            return successfulImport;
        }

        /// <summary>
        /// To validate age of the applicant aginst curriculum year
        /// </summary>
        public void ValidateAgeAgainstYear()
        {
            // ValidateAgeAgainstYear checks each created application's year group against the
            // applicant's age on the admission date, adds a row to AppActivityLog for each
            // mismatch, and republishes the sorted log as the only table of a new ActivityLog. It
            // needs AppCreated and AppActivityLog from a SaveImportedApplications call that
            // returned at least two tables. Each created row must hold parseable year_group_id,
            // date_of_admission and dob values, since a DBNull becomes an empty string that
            // Convert rejects with a FormatException.
            foreach (DataRow row in this.AppCreated.Rows)
            {
                if (!SYMETRO.Entities.StudentCache.ValidYearGroupAsOnAge(Convert.ToInt32(row["year_group_id"].ToString()),
                                                  Convert.ToDateTime(row["date_of_admission"].ToString()),
                                                  Convert.ToDateTime(row["dob"].ToString())))
                {
                    // The seven values are added by position, so their order must match the
                    // columns of the activity table the save procedure returns; the first column
                    // receives the fixed code 901 and the last the entity name Applicant.
                    object[] activityRow = new object[7];
                    activityRow[0] = 901;
                    activityRow[1] = row["surname"].ToString();
                    activityRow[2] = row["forename"].ToString();
                    activityRow[3] = row["person_id"].ToString();
                    activityRow[4] = row["application_id"].ToString();
                    activityRow[5] = "The curriculum year selected doesn’t match with the applicant's age";
                    activityRow[6] = "Applicant";
                    this.AppActivityLog.Rows.Add(activityRow);
                }
            }
            // Sorting by application_id, then entity, places the age messages next to the other
            // messages of the same application; ToTable copies the rows in that order.
            DataView dv = this.AppActivityLog.DefaultView;
            dv.Sort = "application_id ASC, entity";
            DataTable dt = dv.ToTable();
            // ActivityLog is replaced rather than extended, so afterwards it holds only this
            // sorted application log.
            this.ActivityLog = new DataSet();
            this.ActivityLog.Tables.Add(dt);
        }
        #endregion //Import Method


        /// <summary>
        /// This method updates contacts in application dataset if they exists in siblings
        /// </summary>
       private void identifyDuplicateContacts()
        {
            // identifyDuplicateContacts compares every contact with every contact in the whole
            // collection, its own application included. Two contacts match when their IDs differ,
            // their surnames, forenames and genders are non-empty and equal ignoring case, neither
            // is matched to an existing person, and their addresses agree. Both then get
            // DuplicateContactID set to the current contact's ID. Each pair is seen in both orders
            // and later visits overwrite earlier ones, so with matching contacts A, B and C met in
            // that order, all three end with C's ID.
            foreach (ImportAIFApplication currentApplication in this.m_ImportAIFApplicationCollection)
            {
                foreach (ImportAIFContact currentImportAIFContact in currentApplication.ImportAIFContactCollection)
                {
                    foreach (ImportAIFApplication siblingApplication in this.m_ImportAIFApplicationCollection)
                    {
                        foreach (ImportAIFContact siblingImportAIFContact in siblingApplication.ImportAIFContactCollection)
                        {
                            // MatchedPersonID 0 on both sides limits the search to contacts not
                            // matched to an existing person; the ID test keeps a contact from
                            // matching itself.
                            if (currentImportAIFContact.ID != siblingImportAIFContact.ID 
                            && currentImportAIFContact.Surname.ToUpper() == siblingImportAIFContact.Surname.ToUpper() 
                            && currentImportAIFContact.Surname != string.Empty
                            && siblingImportAIFContact.Surname != string.Empty
                            && currentImportAIFContact.Forename.ToUpper() == siblingImportAIFContact.Forename.ToUpper()
                            && currentImportAIFContact.Forename != string.Empty
                            && siblingImportAIFContact.Forename != string.Empty
                            && currentImportAIFContact.Gender.ToUpper() == siblingImportAIFContact.Gender.ToUpper()
                            && currentImportAIFContact.Gender != string.Empty
                            && siblingImportAIFContact.Gender != string.Empty
                            && currentImportAIFContact.MatchedPersonID == 0 
                            && siblingImportAIFContact.MatchedPersonID == 0)
                            {
                                // When both contacts share the pupil's address, their own address
                                // fields are not compared; the addresses of the two applications
                                // they belong to are compared instead.
                                if (currentImportAIFContact.Address.AddressAsPupil == siblingImportAIFContact.Address.AddressAsPupil
                                && siblingImportAIFContact.Address.AddressAsPupil == true)
                                {
                                    // Both one-line addresses must be non-empty, so two blank
                                    // addresses never count as equal; then house name, number,
                                    // street, district, town, county, postcode and country text
                                    // must all match ignoring case.
                                    if (currentApplication.Address.GetAddressWithAllAttributesInOneLine() != string.Empty
                                       && siblingApplication.Address.GetAddressWithAllAttributesInOneLine() != string.Empty
                                       && currentApplication.Address.HouseName.ToUpper() == siblingApplication.Address.HouseName.ToUpper()
                                       && currentApplication.Address.HouseNumber.ToUpper() == siblingApplication.Address.HouseNumber.ToUpper()
                                       && currentApplication.Address.Street.ToUpper() == siblingApplication.Address.Street.ToUpper()
                                       && currentApplication.Address.District.ToUpper() == siblingApplication.Address.District.ToUpper()
                                       && currentApplication.Address.Town.ToUpper() == siblingApplication.Address.Town.ToUpper()
                                       && currentApplication.Address.County.ToUpper() == siblingApplication.Address.County.ToUpper()
                                       && currentApplication.Address.Postcode.ToUpper() == siblingApplication.Address.Postcode.ToUpper()
                                       && currentApplication.Address.CountryText.Value.ToUpper() == siblingApplication.Address.CountryText.Value.ToUpper())
                                    {
                                        // Both contacts receive the same value, the current
                                        // contact's ID, which links them as one contact.
                                        currentImportAIFContact.DuplicateContactID = currentImportAIFContact.ID;
                                        siblingImportAIFContact.DuplicateContactID = currentImportAIFContact.ID;
                                    }
                                }
                               else if (currentImportAIFContact.Address.AddressAsPupil == siblingImportAIFContact.Address.AddressAsPupil
                               && siblingImportAIFContact.Address.AddressAsPupil != true
                               && currentImportAIFContact.Address.GetAddressWithAllAttributesInOneLine() != string.Empty
                               && siblingImportAIFContact.Address.GetAddressWithAllAttributesInOneLine() != string.Empty
                               && currentImportAIFContact.Address.HouseName.ToUpper() == siblingImportAIFContact.Address.HouseName.ToUpper()
                               && currentImportAIFContact.Address.HouseNumber.ToUpper() == siblingImportAIFContact.Address.HouseNumber.ToUpper()
                               && currentImportAIFContact.Address.Street.ToUpper() == siblingImportAIFContact.Address.Street.ToUpper()
                               && currentImportAIFContact.Address.District.ToUpper() == siblingImportAIFContact.Address.District.ToUpper()
                               && currentImportAIFContact.Address.Town.ToUpper() == siblingImportAIFContact.Address.Town.ToUpper()
                               && currentImportAIFContact.Address.County.ToUpper() == siblingImportAIFContact.Address.County.ToUpper()
                               && currentImportAIFContact.Address.Postcode.ToUpper() == siblingImportAIFContact.Address.Postcode.ToUpper()
                               && currentImportAIFContact.Address.CountryText.Value.ToUpper() == siblingImportAIFContact.Address.CountryText.Value.ToUpper())
                                {
                                    // Same marking as the shared-address case, applied after the
                                    // contacts' own addresses matched field by field.
                                    currentImportAIFContact.DuplicateContactID = currentImportAIFContact.ID;
                                    siblingImportAIFContact.DuplicateContactID = currentImportAIFContact.ID;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates the import file.
        /// </summary>
        /// <param name="xmlfile">The XMLFILE.</param>
        /// <param name="importType">Type of the import.</param>
        public string ValidateImportFile(string xmlfile, ImportTypeEnum importType)
        {
            // ValidateImportFile is the entry point for both import types: it loads lookups on the
            // first call, resets IsDefaultApplicationStatusValid to true and the schema error log,
            // reads the file into XmlContent and XmlImportDocument, then runs the checks for the
            // chosen type. It returns an empty string when the file passed, or a report of what
            // failed. A null or empty path throws ArgumentException before any state changes.
            string validateResultString = string.Empty;

            if (string.IsNullOrEmpty(xmlfile))
            {
                throw new ArgumentException(PARAM_NULL_OR_EMPTY);
            }

            // The four loads run only on this instance's first validation; the fields they fill
            // feed the year, season, intake, fees-type, visit, concession and subject checks.
            if (!this.isGroupsForIntakeLoaded)
            {
                this.populateGroupsForIntake();
                this.populatevisitTypes();
                this.populateConcessionTypes();
                this.populateApplicationSubjects();
                this.isGroupsForIntakeLoaded = true;
            }

            // Only the application header check can set this back to false, so after an enquiry
            // validation, or after an application file that fails before the status check, it
            // reads true.
            IsDefaultApplicationStatusValid = true;

            // A fresh builder per validation keeps schema errors of an earlier file out of this
            // report.
            this.errorLogString = new StringBuilder();

            switch (importType)
            {
                #region Enquiry Import Validation
                case ImportTypeEnum.Enquiry:

                    // Loading happens inside each case, so XmlImportDocument always holds the
                    // current file when the checks run; a malformed file throws XmlException from
                    // here.
                    this.loadTheDocument(xmlfile);
                    validateResultString = this.validateEnquiryImportFile(xmlfile);

                // Validate Enquiry File with EnquiryImport Schema.
                break;
                #endregion

                #region Application Import Validation
                case ImportTypeEnum.Application:

                    this.loadTheDocument(xmlfile);
                    validateResultString = this.validateApplicationImportFile(xmlfile);

                // Validate File with ApplicantImport Schema.
                break;
                #endregion

                default:
                    // Any other enum value throws, after the lookups have already been loaded and
                    // the flag and error log reset.
                    throw new ArgumentOutOfRangeException("importType");
            }

            return validateResultString;
        }

        /// <summary>
        /// Validates the enquiry import file.
        /// </summary>
        /// <param name="xmlfile">The XML file.</param>
        private string validateEnquiryImportFile(string xmlfile)
        {
            // validateEnquiryImportFile runs four checks in order and returns the first non-empty
            // result: header, missing or duplicate EnquiryIDs, schema, then field values against
            // lookups. The order matters: the header check stores the file date and may ask the
            // user about the count, and the ID check fills enquiryIDs, which saving later needs.
            string xsdFilename = string.Empty;
            string rootTag = string.Empty;
            string targetNamespace = string.Empty;
            string errorResultString = string.Empty;

            xsdFilename = XSD_IMPORTENQUIRYFILE;
            rootTag = ROOT_TAG_ENQUIRYFILE;
            targetNamespace = TARGET_NAMESPACE_ENQUIRYFILE;

            // The schema is read from the assembly's embedded resource named by
            // XSD_IMPORTENQUIRYFILE; the reader is created before the header check, whether or not
            // the schema pass is reached.
            XmlTextReader xsdReader = new XmlTextReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(xsdFilename));

            errorResultString = this.checkValidHeaderDataForEnquiry();
            if (!string.IsNullOrEmpty(errorResultString))
            {
                return errorResultString;
            }

            // EnquiryIDs must be provided and must be unique
            errorResultString = this.checkForDuplicateEnquiryIDs();
            if (!string.IsNullOrEmpty(errorResultString))
            {
                return errorResultString;
            }

            // Schema validation works on a rewritten copy of XmlContent, not on XmlImportDocument,
            // so the namespace it injects never reaches the document used for saving.
            errorResultString = this.validateXML(xsdReader, xmlfile, rootTag, targetNamespace);
            if (!string.IsNullOrEmpty(errorResultString))
            {
                return errorResultString;
            }

            // Reached only when the schema pass reported no errors; its result is returned as it
            // is, empty meaning the file is valid.
            errorResultString = this.checkValidDataForEnquiries();
            return errorResultString;
        }
        
        /// <summary>
        /// Loads the import file.
        /// </summary>
        /// <param name="xmlFile">The XML file.</param>
        private void loadTheDocument(string xmlFile)
        {
            // loadTheDocument keeps the raw text in XmlContent, which the schema pass rewrites,
            // and parses the same text into XmlImportDocument, which the header, ID and field
            // checks and saving read. A null XmlResolver stops the document from fetching external
            // resources such as DTDs. If LoadXml throws, XmlImportDocument stays as the new empty
            // document.
            StreamReader sr = new StreamReader(xmlFile);
            
            this.XmlContent = sr.ReadToEnd();
            sr.Close();

            //Create a XmlDocument object and load the import file in it.
            this.XmlImportDocument = new XmlDocument();
            this.XmlImportDocument.XmlResolver = null;
            this.XmlImportDocument.LoadXml(this.XmlContent);
        }

        /// <summary>
        /// Creates and Validates the import xml file against a schema 
        /// </summary>
        /// <param name="xsdReader">XML Reader for loading schema</param>
        /// <param name="xmlFile">File to be imported</param>
        /// <param name="rootTag">Root tag in import xml file</param>
        /// <param name="targetNamespace">Target namespace in import xml file</param>
        /// <returns></returns>
        private string validateXML(XmlTextReader xsdReader, string xmlFile, string rootTag, string targetNamespace)
        {                
            // validateXML rewrites the raw file text so the schema applies, then reads it through
            // a validating reader that collects every error instead of stopping at the first.
            // Whitespace after < and before > is removed, so < Surname > becomes <Surname>, and
            // the exact start tag <EnquiryImport> is then replaced by one declaring the target
            // namespace and the xsi prefix. Only that exact form is replaced: a root start tag
            // with attributes is left as written.
            this.errorOccured = false;
            StringBuilder xmlHeader = new StringBuilder();
            StringBuilder xmlAsString = new StringBuilder(this.XmlContent);

            // The only caller passes ROOT_TAG_ENQUIRYFILE; any other value returns a fixed message
            // naming the file instead of validating.
            if (rootTag != ROOT_TAG_ENQUIRYFILE)
            {
                xmlHeader.AppendLine("The file '" + xmlFile + "' can not be imported");
                xmlHeader.Append("Reason: a wrong xml file can not be imported");
                return xmlHeader.ToString();
            }
           
            // Built with single-quoted attributes; it replaces <EnquiryImport> so every unprefixed
            // element in the file falls into the schema's target namespace.
            string xmlRoot = "<" + rootTag + " xmlns='" + targetNamespace + "' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>";
            
            //Enhanced regular expression pattern matching to remove any space between "<" and the tag name
            StringBuilder result = new StringBuilder();
            Regex re1 = new Regex("<\\s+");
            result.Append(re1.Replace(xmlAsString.ToString(), "<"));
            // The rewritten text replaces the original only when non-empty, and result is emptied
            // so the next pattern can reuse the builder.
            if (result.Length > 0)
            {
                xmlAsString.Remove(0, xmlAsString.Length);
                xmlAsString.Append(result.ToString());
                result.Remove(0, result.Length);
            }
            
            //Enhanced regular expression pattern matching to remove any space between tag end and the ">" symbol
            Regex re2 = new Regex("\\s+>");
            // This pattern also matches inside element text, so spaces directly before a > in a
            // value are removed in the validated copy as well.
            result.Append(re2.Replace(xmlAsString.ToString(), ">"));
            if (result.Length > 0)
            {
                xmlAsString.Remove(0, xmlAsString.Length);
                xmlAsString.Append(result.ToString());
                result.Remove(0, result.Length);
            }

            //Insert target namespace and XMLSchema instance references in the xml header
            xmlAsString.Replace("<" + rootTag + ">", xmlRoot);

            //Load and validate the XML file being imported against the relevant schema
            XmlSchemaSet xmlSchemaSet = new XmlSchemaSet();
            // The schema is registered under the target namespace, which is why the namespace has
            // to be injected into the root tag.
            xmlSchemaSet.Add(targetNamespace, xsdReader);

            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.ValidationType = ValidationType.Schema;
            readerSettings.Schemas = xmlSchemaSet;
            // With a handler attached, schema errors are raised as events and the read continues,
            // so every error in the file can be logged; well-formedness errors still throw from
            // Read.
            readerSettings.ValidationEventHandler += this.enquirySchemaValidationEventHandler;

            this.validatingReader = XmlReader.Create(new StringReader(xmlAsString.ToString()), readerSettings);

            // Reset so the first error of this pass always starts with an EnquiryID heading.
            this.lastReportedEnquiryId = null;

            // Must read all elements to trigger possible validation errors
            while (this.validatingReader.Read())
            {
                // Each node is passed to checkEnquiryId after it is read, so errors are filed
                // under the EnquiryID most recently read; an error in an enquiry's elements before
                // its EnquiryID goes under the previous enquiry's ID.
                this.checkEnquiryId();
            }

            this.validatingReader.Close();
           
            // Errors are returned as one block ending in a blank line; an empty string means the
            // file met the schema.
            if (this.errorOccured)
            {
                // Returns an errorlog of all the schema validation errors.
                this.errorLogString.AppendLine();
                return this.errorLogString.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Event handler that gets called for each validation error against an schema.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="args">validation arguements</param>
        private void enquirySchemaValidationEventHandler(object sender, ValidationEventArgs args)
        {
            // enquirySchemaValidationEventHandler writes an EnquiryID heading whenever the enquiry
            // changes, then rewrites the framework message into shorter tag wording and appends it
            // with line and position. Consecutive errors of one enquiry share a heading, with a
            // blank line between the groups of different enquiries.
            if (this.lastReportedEnquiryId == null)
            {
                this.lastReportedEnquiryId = this.currentEnquiryId;
                this.errorLogString.AppendLine("EnquiryID: " + this.currentEnquiryId);
            }
            else if (!this.lastReportedEnquiryId.Equals(this.currentEnquiryId))
            {
                this.lastReportedEnquiryId = this.currentEnquiryId;
                this.errorLogString.AppendLine();
                this.errorLogString.AppendLine("EnquiryID: " + this.currentEnquiryId);
            }

            string errorMessage = args.Message.Replace("The 'urn:importenquiryfile-schema:", "'");
            errorMessage = args.Message.Replace("http://www.w3.org/2001/XMLSchema:", "");
            // These replacements strip namespace text and the words element and The element, so a
            // message about 'urn:importenquiryfile-schema:Surname' element ends up naming just
            // 'Surname'.
            errorMessage = errorMessage.Replace("urn:importenquiryfile-schema:", "");
            errorMessage = errorMessage.Replace("The element '", "'");
            errorMessage = errorMessage.Replace("in namespace 'urn:importenquiryfile-schema'", "");
            errorMessage = errorMessage.Replace("'urn:importenquiryfile-schema:", "");
            errorMessage = errorMessage.Replace("' element", "'");

            //From the assembly, remove information at the end of the error message
            int startIndex = errorMessage.IndexOf(" has invalid child element");
            int endIndex = errorMessage.IndexOf("List of possible elements expected:");
            // When both phrases occur past index 0, the text between them is dropped, keeping the
            // start of the message and the list of expected elements, which is then relabelled
            // Missing tags.
            if (startIndex > 0 && endIndex > 0)
            {
                errorMessage = errorMessage.Substring(0, startIndex) + errorMessage.Substring(endIndex, errorMessage.Length - endIndex);
            }

            //Use more understandable words for compulsory missing tags
            errorMessage = errorMessage.Replace("List of possible elements expected", "Missing tags");
            errorMessage = errorMessage.Replace("child element", "child tag");

            //Use more understandable words for missing values
            startIndex = errorMessage.IndexOf("is invalid - The value ''");
            // An empty-value failure becomes a missing-value message: The 'Surname' is invalid -
            // The value '' followed by the rest becomes The 'Surname' is missing.
            if (startIndex > 0)
            {
                errorMessage = errorMessage.Substring(0, startIndex) + "is missing.";
            }

            //Use more understandable words for cases where there are too many constraining characters assigned to a given element            
            startIndex = errorMessage.IndexOf("The actual length is greater than the MaxLength value");
            // For a MaxLength failure the message is cut at the first ' is invalid', so The
            // 'Surname' is invalid followed by the length text becomes The 'Surname' exceeds the
            // maximum length allowed.
            int endIndex2 = errorMessage.IndexOf(" is invalid");
            if (startIndex > 0 && endIndex2 > 0)
            {
                errorMessage = errorMessage.Substring(0, endIndex2) + " exceeds the maximum length allowed.";
            }

            // The sender is the validating reader, which implements IXmlLineInfo; line and
            // position refer to the rewritten copy, so they can differ from the original file
            // where whitespace was removed or attributes injected.
            IXmlLineInfo lineInfo = sender as IXmlLineInfo;

            errorMessage = string.Format(MSG_INDENT_SPACES + "{0} (Line:{1} Position:{2})", errorMessage, lineInfo.LineNumber, lineInfo.LinePosition);

            this.errorLogString.AppendLine(errorMessage);
            // Marks the pass as failed so validateXML returns the log.
            this.errorOccured = true;
        }

        /// <summary>
        /// Checks the enquiry id.
        /// </summary>
        private void checkEnquiryId()
        {
            // checkEnquiryId is a small state machine over the reader: an EnquiryID start tag
            // starts capture and clears the ID, text read while capturing becomes the ID, and the
            // matching end tag stops capture. For <EnquiryID>42</EnquiryID> it sets the ID to
            // empty, then to 42, then stops. Comparing NodeType names as strings gives the same
            // result as comparing the enum values.
            if (this.validatingReader.Name == "EnquiryID")
            {
                if (this.validatingReader.NodeType.ToString() == "Element")
                {
                    this.lookingForEnquiryId = true;
                    this.currentEnquiryId = string.Empty;
                }
                else if (this.lookingForEnquiryId
                    && this.validatingReader.NodeType.ToString() == "EndElement")
                {
                    this.lookingForEnquiryId = false;
                }
            }
            else if (this.lookingForEnquiryId
                && this.validatingReader.NodeType.ToString() == "Text")
            {
                this.currentEnquiryId = this.validatingReader.Value;
            }
        }

        /// <summary>
        /// Checks the valid data of header.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.CompareTo(System.String)")]
        private string checkValidHeaderDataForEnquiry()
        {
            // Header checks run in a fixed order and return the first failure: root name, Header,
            // DocumentName, Version, DateTime, SchoolID, EnquiryCollection, count, then the count
            // warning. XPath starting with // searches the whole document, so each lookup finds
            // the first such element anywhere, not only inside Header.
            if (this.XmlImportDocument.DocumentElement.Name != ROOT_TAG_ENQUIRYFILE)
            {
                return MSG_XML_MISING_ENQUIRYIMPORT;
            }

            XmlNode headerTag = this.XmlImportDocument.DocumentElement.SelectSingleNode("//Header");
            if (headerTag == null)
            {
                return MSG_XML_MISSING_HEADER;
            }

            XmlNode documentTag = headerTag.SelectSingleNode("//DocumentName");
            if (documentTag == null)
            {
                return MSG_XML_MISSING_DOCUMENTNAME;
            }

            // Compared untrimmed and case-sensitive against XML_DOCUMENT_NAME_ENQUIRY.
            if (documentTag.InnerText != XML_DOCUMENT_NAME_ENQUIRY)
            {
                return MSG_XML_NOT_IMPORT_FILE;
            }

            XmlNode versionTag = headerTag.SelectSingleNode("//Version");
            if (versionTag == null)
            {
                return MSG_XML_MISSING_VERSION;
            }

            if (versionTag.InnerText != ENQUIRY_IMPORT_FILE_VERSION)
            {
                return MSG_XML_INVALID_VERSION;
            }

            XmlNode dateTag = headerTag.SelectSingleNode("//DateTime");
            if (dateTag == null)
            {
                return MSG_XML_MISSING_DATE;
            }

            // DateTime.Parse uses the current culture; on failure MSG_XML_INVALID_DATE is returned
            // and m_ImportEnquiryDate keeps its previous value.
            try
            {
                // Store this data for entry to database during import
                this.m_ImportEnquiryDate = DateTime.Parse(dateTag.InnerText.Trim());
            }
            catch
            {
                return MSG_XML_INVALID_DATE;
            }
            
            // The SchoolID under DestSchool must equal the current school's DCSFNumber text
            // exactly, untrimmed.
            XmlNode destinationSchoolTag = this.XmlImportDocument.SelectSingleNode("//DestSchool/SchoolID");
            if (destinationSchoolTag == null)
            {
                return MSG_XML_MISSING_SCHOOLID;
            }

            if (destinationSchoolTag.InnerText != Cache.CurrentSchool.DCSFNumber)
            {
                return MSG_XML_NOT_FOR_SCHOOL;
            }
            
            // Only a direct child of the root counts as the collection here.
            XmlNode enquiryListTag = this.XmlImportDocument.DocumentElement["EnquiryCollection"];
            if (enquiryListTag == null)
            {
                return MSG_XML_ENQUIRY_COLLECTION;
            }

            // How many are we actually importing?
            XmlNodeList _enquiries = enquiryListTag.SelectNodes("//Enquiry");
            // The count covers every Enquiry element in the document, because //Enquiry searches
            // from the root, not only under the collection.
            int count = _enquiries.Count;

            if (count.Equals(0))
            {
                return MSG_XML_ABORT_ON_ZERO_COUNT;
            }

            // The callback is consulted only when the count exceeds the limit and a handler is
            // attached; with a limit of 200, 250 enquiries and a handler returning false, the
            // import stops with MSG_XML_ABORT_ON_COUNT. No handler means the file proceeds.
            if (count > this.EnquiryWarningLimit &&
                this.ImportCountWarning != null &&
                this.ImportCountWarning(count) == false)
            {
                return MSG_XML_ABORT_ON_COUNT;
            }

            // Empty means every header check passed.
            return string.Empty;
        }

        /// <summary>
        /// Dupes check for EnquiryID
        /// </summary>
        /// <returns>empty string if valid otherwise a message</returns>
        private string checkForDuplicateEnquiryIDs()
        {
            // checkForDuplicateEnquiryIDs rebuilds enquiryIDs from the direct Enquiry children of
            // EnquiryCollection, reporting a missing EnquiryID tag, empty ID text and repeated
            // IDs, one message per line. IDs are compared after trimming, so 7 and ' 7 ' collide
            // and the second is reported as duplicated while the dictionary keeps the first.
            this.enquiryIDs.Clear();
            XmlNodeList _enquiries = this.XmlImportDocument.SelectNodes("/EnquiryImport/EnquiryCollection/Enquiry");

            StringBuilder sb = new StringBuilder();

            foreach (XmlNode node in from XmlNode enquiry in _enquiries select enquiry.SelectSingleNode("EnquiryID"))
            {
                if (node == null)
                {
                    // An enquiry without the tag is skipped and never enters enquiryIDs, so it has
                    // no node to pair with when saving.
                    sb.AppendLine("Missing tag: EnquiryID");
                    continue;
                }

                string id = node.InnerText.Trim();
                // An empty ID is reported but still stored under the empty key, so a second empty
                // ID is also reported as duplicated.
                if (id.Length.Equals(0))
                {
                    sb.AppendLine("Missing data: EnquiryID");
                }

                if (this.enquiryIDs.ContainsKey(id))
                {
                    sb.AppendLine("EnquiryID: " + id + " -- duplicated.");
                }
                else
                {
                    this.enquiryIDs.Add(id, node);
                }
            }

            // Any text at all makes validateEnquiryImportFile stop before the schema pass.
            return sb.ToString();
        }

        /// <summary>
        /// Checks the valid data for enquiries.
        /// </summary>
        /// <returns></returns>
        private string checkValidDataForEnquiries()
        {
            // checkValidDataForEnquiries checks each enquiry's field values against lookups and
            // builds one report, grouping messages under an EnquiryID heading with a blank line
            // between groups. A missing EnquiryID tag ends the whole check with a format message,
            // dropping messages gathered so far. It writes currentEnquiryId, which the schema
            // handler also uses, but the schema pass has finished by then.
            StringBuilder messageStringBuilder = new StringBuilder();
            XmlNodeList enquiryNodeList = this.XmlImportDocument.SelectNodes("/EnquiryImport/EnquiryCollection/Enquiry");

            XmlNode surnameTag = null, forenameTag = null;

            StringBuilder localMessageString = null;
            XmlNode enquiryIDTag;

            foreach (XmlNode node in enquiryNodeList)
            {
                localMessageString = new StringBuilder();

                enquiryIDTag = node.SelectSingleNode("EnquiryID");

                if (enquiryIDTag == null)
                {
                    // this compromises the whole file
                    return "The import file is not in the correct format." + Environment.NewLine + "EnquiryID tag is missing in the file";
                }

                this.currentEnquiryId = enquiryIDTag.InnerText.Trim();
                
                // isInteger returns null when int.Parse accepts the ID, otherwise the exception's
                // message, which is appended after the ID.
                string tempResult = isInteger(this.currentEnquiryId);

                if (!string.IsNullOrEmpty(tempResult))
                {
                    localMessageString.Append("Invalid data for 'EnquiryID': " + this.currentEnquiryId + " -- " + tempResult);
                }

                bool invalidCharacterFound = false;
                // A £ or ¬ anywhere in the enquiry's XML flags it and skips every lookup check for
                // that enquiry; both characters are reported when both occur.
                if (node.OuterXml.IndexOf('£') >= 0)
                {
                    localMessageString.Append("Invalid XML characters: '£'. ");
                    invalidCharacterFound = true;
                }

                if (node.OuterXml.IndexOf('¬') >= 0)
                {
                    localMessageString.Append("Invalid XML characters: '¬'. ");
                    invalidCharacterFound = true;
                }

                if (!invalidCharacterFound)
                {
                    #region Enquirer validation
                    // Only a direct Enquirer child counts.
                    XmlNode enquirerTag = node["Enquirer"];

                    if (enquirerTag == null)
                    {
                        localMessageString.AppendLine("    Enquirer tag is missing in the file");
                    }
                    else
                    {
                        surnameTag = enquirerTag.SelectSingleNode("Surname");
                        forenameTag = enquirerTag.SelectSingleNode("Forename");

                        // Enquirer, pupil and visit checks all need both name tags on the
                        // enquirer; when either tag is absent this method adds no further messages
                        // for the enquiry.
                        if (surnameTag != null && forenameTag != null)
                        {
                            tempResult = this.checkValidDataForEnquirer(enquirerTag);
                            if (!string.IsNullOrEmpty(tempResult))
                            {
                                localMessageString.Append(tempResult);
                            }

                            #region ProspectivePupil validation
                            // Pupil checks run inside the enquirer branch, so they depend on the
                            // enquirer name tags being present.
                            XmlNode prospectivePupilCollectionTag = node["ProspectivePupilCollection"];
                            if (prospectivePupilCollectionTag == null)
                            {
                                localMessageString.AppendLine("    ProspectivePupilCollection tag is missing in the file");
                            }
                            else
                            {
                                tempResult = this.checkValidDataForProspectivePupil(prospectivePupilCollectionTag);
                                if (!string.IsNullOrEmpty(tempResult))
                                {
                                    localMessageString.Append(tempResult);
                                }
                            }
                            #endregion

                            #region Enquiry validation

                            // Visits are optional; only a present Visits element is checked.
                            XmlNode visitsCollectionTag = node["Visits"];
                            if (visitsCollectionTag != null)
                            {
                                tempResult = this.checkValidDataForVisits(visitsCollectionTag);
                                if (!string.IsNullOrEmpty(tempResult))
                                {
                                    localMessageString.Append(tempResult);
                                }
                            }
                            #endregion
                        }
                    }
                    #endregion
                }

                // Trim drops the trailing line break of the last message, so each group ends with
                // exactly the line break AppendLine adds.
                if (localMessageString.Length > 0)
                {
                    if (messageStringBuilder.Length > 0)
                    {
                        messageStringBuilder.AppendLine();
                    }
                    messageStringBuilder.AppendLine("EnquiryID: " + this.currentEnquiryId);
                    messageStringBuilder.AppendLine(localMessageString.ToString().Trim());
                }
            }

            return messageStringBuilder.ToString();
        }

        /// <summary>
        /// Checks the valid data for enquirer.
        /// </summary>
        /// <param name="enquirer">The enquirer.</param>
        /// <returns></returns>
        private string checkValidDataForEnquirer(XmlNode enquirer)
        {
            // checkValidDataForEnquirer gathers the enquirer's name, title, relationship and
            // contact e-mail messages, then puts a heading of the form Enquirer (surname,
            // forename) in front when there is any. Name, title and relationship messages get the
            // indent here; the contact message comes already indented from checkEmail.
            StringBuilder messageStringBuilder = new StringBuilder();

            string tempResult = checkValidNamesForPerson(enquirer);
            if (!string.IsNullOrEmpty(tempResult))
            {
                messageStringBuilder.AppendLine(MSG_INDENT_SPACES + tempResult);
            }

            tempResult = checkValidTitleForPerson(enquirer);
            if (!string.IsNullOrEmpty(tempResult))
            {
                messageStringBuilder.AppendLine(MSG_INDENT_SPACES + tempResult);
            }

            tempResult = checkValidRelationshipForEnquirer(enquirer);
            if (!string.IsNullOrEmpty(tempResult))
            {
                messageStringBuilder.AppendLine(MSG_INDENT_SPACES + tempResult);
            }

            tempResult = this.checkValidDataForEnquirerContact(enquirer);
            if (!string.IsNullOrEmpty(tempResult))
            {
                messageStringBuilder.AppendLine(tempResult);
            }

            if (messageStringBuilder.Length > 0)
            {
                XmlNode surnameTag = enquirer.SelectSingleNode("Surname");
                XmlNode forenameTag = enquirer.SelectSingleNode("Forename");

                string prefixMessage = string.Format(CultureInfo.CurrentCulture, "Enquirer ({0}, {1}){2}",
                    surnameTag != null ? surnameTag.InnerText.Trim() : string.Empty,
                    forenameTag != null ? forenameTag.InnerText.Trim() : string.Empty,
                    Environment.NewLine);

                // The heading is inserted only when something failed, so a valid enquirer adds
                // nothing.
                messageStringBuilder.Insert(0, prefixMessage);
            }

            return messageStringBuilder.ToString();
        }

        /// <summary>
        /// Checks the valid names for person.
        /// </summary>
        /// <param name="person">The person.</param>
        /// <returns></returns>
        private static string checkValidNamesForPerson(XmlNode person)
        {
            // checkValidNamesForPerson returns null only for a null node; otherwise it returns an
            // empty string when both names have text, or messages for missing tags or blank text.
            // checkValidDataForProspectivePupil relies on that non-null result when it reads
            // Length.
            string message = null;
            XmlNode surNameTag = null, forenameTag = null;

            if (person != null)
            {
                surNameTag = person.SelectSingleNode("Surname");
                forenameTag = person.SelectSingleNode("Forename");
                if (surNameTag != null && forenameTag != null)
                {
                    message = string.Empty;
                    // Whitespace-only names count as missing; with both blank the result is
                    // Missing data for Surname. Missing data for Forename.
                    if (string.IsNullOrEmpty(surNameTag.InnerText.Trim()))
                    {
                        message = "Missing data for Surname. ";
                    }

                    if (string.IsNullOrEmpty(forenameTag.InnerText.Trim()))
                    {
                        message += "Missing data for Forename.";
                    }
                }
                else
                {
                    // With one tag present only the other is reported; += on a null message simply
                    // yields the new text.
                    if (surNameTag == null)
                    {
                        message = "Missing tag: Surname. ";
                    }

                    if (forenameTag == null)
                    {
                        message += "Missing tag: Forename.";
                    }
                }
            }

            return message;
        }

        /// <summary>
        /// Checks the valid season for prospective pupil.
        /// </summary>
        /// <param name="pupil">The pupil.</param>
        /// <returns></returns>
        private string checkValidSeasonForProspectivePupil(XmlNode pupil)
        {
            // checkValidSeasonForProspectivePupil accepts a missing or empty
            // ProposedSeasonOfEntry; any other text must equal a loaded season's description,
            // ignoring case. When m_AdmissionSeasons has not been loaded every non-empty value is
            // invalid.
            string validationMessage = string.Empty;

            if (pupil == null)
            {
                return validationMessage;
            }

            XmlNode proposedSeasonOfEntryTag = pupil.SelectSingleNode("ProposedSeasonOfEntry");
            if (proposedSeasonOfEntryTag == null)
            {
                return validationMessage;
            }

            string proposedSeasonOfEntryDescription = proposedSeasonOfEntryTag.InnerText.Trim();

            if (proposedSeasonOfEntryDescription.Length > 0)
            {
                Season season = m_AdmissionSeasons != null
                                    ? (from Season s in m_AdmissionSeasons
                                       where s.Description.ToUpper() == proposedSeasonOfEntryDescription.ToUpper()
                                       select s).FirstOrDefault()
                                    : null;

                if (season == null)
                {
                    validationMessage = "Invalid data for 'ProposedSeasonOfEntry': " + proposedSeasonOfEntryDescription;
                }
            }

            return validationMessage;
        }

        /// <summary>
        /// Checks the valid boarder status for prospective pupil.
        /// </summary>
        /// <param name="pupil">The pupil.</param>
        /// <returns></returns>
        private string checkValidBoarderStatusForProspectivePupil(XmlNode pupil)
        {
            // checkValidBoarderStatusForProspectivePupil presets the failure message and clears it
            // when an active boarder status, with Active equal to A ignoring case, has the same
            // short name ignoring case; a missing or empty tag passes.
            string validationMessage = string.Empty;

            if (pupil == null)
            {
                return validationMessage;
            }

            XmlNode boarderStatusTag = pupil.SelectSingleNode("BoarderStatus");
            if (boarderStatusTag == null)
            {
                return validationMessage;
            }

            string boarderStatusCode = boarderStatusTag.InnerText.Trim();

            if (boarderStatusCode.Length > 0)
            {
                validationMessage = string.Format(CultureInfo.CurrentCulture, "Invalid data for 'BoarderStatus': {0}", boarderStatusCode);
                if (SYMETRO.Entities.GroupCache.Boarders.Cast<Boarder>().Any(boarder => boarder.ShortName.ToUpper() == boarderStatusCode.ToUpper()
                                                        && boarder.Active.ToUpper() == "A"))
                {
                    validationMessage = string.Empty;
                }
            }
            return validationMessage;
        }

        /// <summary>
        /// Checks the valid religion for prospective pupil.
        /// </summary>
        /// <param name="pupil">The pupil.</param>
        /// <returns></returns>
        private string checkValidReligionForProspectivePupil(XmlNode pupil)
        {
            // Same pattern as the boarder status check: the failure message is cleared only when
            // an active religion's short name equals the code, ignoring case; missing or empty
            // passes.
            string validationMessage = string.Empty;

            if (pupil == null)
            {
                return validationMessage;
            }

            XmlNode religionTag = pupil.SelectSingleNode("Religion");

            if (religionTag == null)
            {
                return validationMessage;
            }

            string religionCode = religionTag.InnerText.Trim();
            
            if (religionCode.Length > 0)
            {
                validationMessage = string.Format(CultureInfo.CurrentCulture, "Invalid data for 'Religion': {0}", religionCode);
                if (SYMETRO.Entities.GroupCache.Religions.Cast<Religion>().Any(rel => rel.ShortName.ToUpper() == religionCode.ToUpper()
                                               && rel.Active.ToUpper() == "A"))
                {
                    validationMessage = string.Empty;
                }
            }

            return validationMessage;
        }

        /// <summary>
        /// Checks the valid tier4 for prospective pupil.
        /// </summary>
        /// <param name="pupil">The pupil.</param>
        /// <returns></returns>
        private string checkValidTier4ForProspectivePupil(XmlNode pupil)
        {
            // Tier4 accepts T or F in either case; empty or missing passes and any other text is
            // reported.
            string validationMessage = string.Empty;

            if (pupil == null)
            {
                return validationMessage;
            }

            XmlNode tier4Tag = pupil.SelectSingleNode("Tier4");
            if (tier4Tag == null)
            {
                return validationMessage;
            }

            string Tier4Code = tier4Tag.InnerText.Trim();

            if (Tier4Code.Length > 0)
            {
                if (Tier4Code.ToUpper() == "T" || Tier4Code.ToUpper() == "F")
                {
                    validationMessage = string.Empty;
                }
                else
                {
                    validationMessage = string.Format(CultureInfo.CurrentCulture, "Invalid data for 'Tier 4': {0}", Tier4Code);
                }
            }
            return validationMessage;
        }

        /// <summary>
        /// Checks the valid year for prospective pupil.
        /// </summary>
        /// <param name="pupil">The pupil.</param>
        /// <returns></returns>
        private string checkValidYearForProspectivePupil(XmlNode pupil)
        {
            // Returns null for a missing pupil or tag and an empty string for empty text. The code
            // must equal a loaded admission year's Code exactly, case included, unlike the season
            // and year-group checks.
            if (pupil == null)
            {
                return null;
            }

            XmlNode proposedYearOfEntryTag = pupil.SelectSingleNode("ProposedYearOfEntry");
            if (proposedYearOfEntryTag == null)
            {
                return null;
            }

            string validationMessage = string.Empty;

            string proposedYearOfEntryCode = proposedYearOfEntryTag.InnerText.Trim();

            if (proposedYearOfEntryCode.Length > 0)
            {
                AdmissionYear year = m_AdmissionYears != null
                                        ? (from AdmissionYear y in m_AdmissionYears
                                           where y.Code == proposedYearOfEntryCode
                                           select y).FirstOrDefault()
                                        : null;

                if (year == null)
                {
                    validationMessage = "Invalid data for 'ProposedYearOfEntry': " + proposedYearOfEntryCode;
                }
            }

            return validationMessage;
        }

        /// <summary>
        /// Checks the valid year group for prospective pupil.
        /// </summary>
        /// <param name="pupil">The pupil.</param>
        /// <returns></returns>
        private static string checkValidYearGroupForProspectivePupil(XmlNode pupil)
        {
            // ProposedYearGroup must equal a year group's short name ignoring case; no Active
            // filter applies, and a missing or empty value passes.
            if (pupil == null)
            {
                return null;
            }

            XmlNode proposedYearGroupTag = pupil.SelectSingleNode("ProposedYearGroup");
            if (proposedYearGroupTag == null)
            {
                return null;
            }

            string validationMessage = string.Empty;

            string proposedYearGroupCode = proposedYearGroupTag.InnerText.Trim();

            if (proposedYearGroupCode.Length > 0)
            {
                validationMessage = "Invalid data for 'ProposedYearGroup': " + proposedYearGroupCode;

                proposedYearGroupCode = proposedYearGroupCode.ToUpper();
                if (SYMETRO.Entities.GroupCache.YearGroups.Cast<YearGroup>().Any(yearGp => yearGp.ShortName.ToUpper() == proposedYearGroupCode))
                {
                    validationMessage = string.Empty;
                }
            }

            return validationMessage;
        }

        /// <summary>
        /// Checks the valid house for applicant.
        /// </summary>
        /// <param name="applicant">The applicant.</param>
        /// <returns></returns>
        private static string checkValidProposedHouseForApplicant(XmlNode applicant)
        {
            // ProposedHouse must equal a house short name ignoring case; a missing or empty value
            // passes.
            if (applicant == null)
            {
                return null;
            }

            XmlNode proposedHouseTag = applicant.SelectSingleNode("ProposedHouse");
            if (proposedHouseTag == null)
            {
                return null;
            }

            string validationMessage = string.Empty;

            string proposedHouseCode = proposedHouseTag.InnerText.Trim();

            if (proposedHouseCode.Length > 0)
            {
                validationMessage = "Invalid data for 'ProposedHouse': " + proposedHouseCode;
                proposedHouseCode = proposedHouseCode.ToUpper();

                if (SYMETRO.Entities.GroupCache.Houses.Cast<House>().Any(house => house.ShortName.ToUpper() == proposedHouseCode))
                {
                    validationMessage = string.Empty;
                }
            }

            return validationMessage;
        }

        /// <summary>
        /// checkValidPupilRefForApplicant accepts an empty or missing PupilRef, otherwise only
        /// ASCII letters and digits, any length. The message already begins with four spaces and
        /// the caller adds MSG_INDENT_SPACES, so it appears indented by eight.
        /// </summary>
        private string checkValidPupilRefForApplicant(XmlNode applicant)
        {
            Regex RegexAlphaNumeric = new Regex("^[a-zA-Z0-9]+$");
            XmlNode PupilRefTag = applicant.SelectSingleNode("PupilRef");

            if (PupilRefTag == null)
            {
                return null;
            }

            string validationMessage = string.Empty;

            string PupilRefTagValue = PupilRefTag.InnerText.Trim();

            if (PupilRefTagValue.Length > 0)
            {
                if (!RegexAlphaNumeric.IsMatch(PupilRefTagValue))
                {
                    validationMessage = "    Invalid data for 'PupilRef': " + PupilRefTagValue;
                }
            }

            return validationMessage;
        }

        /// <summary>
        /// Checks the valid gender for person.
        /// </summary>
        /// <param name="person">The person.</param>
        /// <returns></returns>
        private string checkValidGenderForPerson(XmlNode person)
        {
            // Unlike the other lookups, a missing Gender tag is reported; empty text passes. A
            // value passes when it equals any gender's description or code, ignoring case.
            if (person == null)
            {
                return null;
            }

            XmlNode genderTag = person.SelectSingleNode("Gender");
            if (genderTag == null)
            {
                return "Missing Tag: Gender";
            }

            string validationMessage = string.Empty;

            string genderDescription = genderTag.InnerText.Trim();

            if (genderDescription.Length > 0)
            {
                validationMessage = "Invalid data for 'Gender': " + genderDescription;
                genderDescription = genderDescription.ToUpper();
                if (SYMETRO.Entities.LookupCache.Genders.Cast<Gender>().Any(gender => gender.Description.ToUpper() == genderDescription
                                                || gender.Code.ToUpper() == genderDescription))
                {
                    validationMessage = string.Empty;
                }
            }

            return validationMessage;
        }

        /// <summary>
        /// Checks the valid title for person.
        /// </summary>
        /// <param name="person">The person.</param>
        /// <returns></returns>
        private static string checkValidTitleForPerson(XmlNode person)
        {
            // Title must equal a title description ignoring case; a null node, a missing tag or
            // empty text all give an empty string.
            string validationMessage = string.Empty;

            if (person == null)
            {
                return validationMessage;
            }

            XmlNode titleTag = person.SelectSingleNode("Title");
            if (titleTag == null)
            {
                return validationMessage;
            }

            string titleDescription = titleTag.InnerText.Trim();

            if (titleDescription.Length > 0)
            {
                validationMessage = "Invalid data for 'Title': " + titleDescription;
                titleDescription = titleDescription.ToUpper();
                if (SYMETRO.Entities.LookupCache.Titles.Cast<Title>().Any(title => title.Description.ToUpper() == titleDescription))
                {
                    validationMessage = string.Empty;
                }
            }

            return validationMessage;
        }

        /// <summary>
        /// Checks the valid relationship for enquirer.
        /// </summary>
        /// <param name="enquirer">The enquirer.</param>
        /// <returns></returns>
        private static string checkValidRelationshipForEnquirer(XmlNode enquirer)
        {
            // Relationship must equal a relation type's description ignoring case; the same check
            // is used for applicant contacts.
            if (enquirer == null)
            {
                return null;
            }

            XmlNode relationshipTag=enquirer.SelectSingleNode("Relationship");
            if (relationshipTag == null)
            {
                return null;
            }

            string validationMessage = string.Empty;

            string relationshipDescription = relationshipTag.InnerText.Trim();
            if (relationshipDescription.Length > 0)
            {
                validationMessage = "Invalid data for 'Relationship': " + relationshipDescription;
                relationshipDescription = relationshipDescription.ToUpper();
                if (SYMETRO.Entities.LookupCache.RelationTypes.Cast<RelationType>().Any(relationType => relationType.Description.ToUpper() == relationshipDescription))
                {
                    validationMessage = string.Empty;
                }
            }
            return validationMessage;
        }
        
        /// <summary>
        /// Checks the valid data for the payer details of a contact.
        /// </summary>
        /// <param name="payerdetails">The payer details.</param>
        /// <returns></returns>
        private string checkValidPayerDetailsForContact(XmlNode payerdetails)
        {
            // checkValidPayerDetailsForContact returns null when PayerDetails or its FeeStatus tag
            // is missing, so FeeStatus gates every payer check. Messages go one per line; the
            // first has no indent and later ones get MSG_INDENT_SPACES, because the caller puts
            // one indent in front of the whole block.
            StringBuilder localMessageString = new StringBuilder();
            string validationMessage = string.Empty;

            if (payerdetails == null)
            {
                return null;
            }

            string tempResult;

            XmlNode feesStatusTag = payerdetails.SelectSingleNode("FeeStatus");
            if (feesStatusTag == null)
            {
                return null;
            }

            string feesStatusDescription = feesStatusTag.InnerText.Trim();
            if (feesStatusDescription.Length > 0)
            {
                validationMessage = "Invalid data for 'FeeStatus': " + feesStatusDescription;
                feesStatusDescription = feesStatusDescription.ToUpper();
                // FeeStatus must equal a financial relation type's description ignoring case; the
                // loop stops at the first match.
                foreach (FeesFinancialRelationType feesRelationType in SYMETRO.Entities.FeesCache.FinancialRelationTypes.Value)
                {
                    if (feesRelationType.Description.ToUpper() == feesStatusDescription)
                    {
                        validationMessage = string.Empty;
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(validationMessage))
                {
                    localMessageString.AppendLine(validationMessage);
                }
            }
            
            XmlNode emailBillsTag = payerdetails.SelectSingleNode("EmailBills");

            if (emailBillsTag != null)
            {
                string emailBillsTemp = emailBillsTag.InnerText.Trim();

                // EmailBills accepts only T, in either case, or an empty value, so F is reported.
                if (emailBillsTemp.Length > 0 && emailBillsTemp.ToUpper() != "T")
                {
                    validationMessage = "Invalid data for 'EmailBills': " + emailBillsTemp;
                    if (!string.IsNullOrEmpty(validationMessage))
                    {
                        tempResult = string.IsNullOrEmpty(localMessageString.ToString()) ? string.Empty : MSG_INDENT_SPACES;
                        localMessageString.AppendLine(tempResult + validationMessage);
                    }
                }
            }
            
            XmlNode emailAddressTag = payerdetails.SelectSingleNode("EmailAddressforFEES");

            if (emailAddressTag != null)
            {
                string emailAddressTemp = emailAddressTag.InnerText.Trim();

                if (emailAddressTemp.Length > 0)
                {
                    // checkEmail returns its message with a leading indent, which Trim removes
                    // before the conditional indent is added, keeping the block's indentation
                    // consistent.
                    validationMessage = checkEmail(payerdetails.SelectSingleNode("EmailAddressforFEES"));

                    if (!string.IsNullOrEmpty(validationMessage))
                    {
                        tempResult = string.IsNullOrEmpty(localMessageString.ToString()) ? string.Empty : MSG_INDENT_SPACES;
                        localMessageString.AppendLine(tempResult + validationMessage.Trim());
                    }
                }
            }
            
            XmlNode paymentTypeTag = payerdetails.SelectSingleNode("PaymentType");

            if (paymentTypeTag != null)
            {
                string paymentTypeTemp = paymentTypeTag.InnerText.Trim();
            
                if (paymentTypeTemp.Length > 0)
                {
                    validationMessage = "Invalid data for 'PaymentType': " + paymentTypeTemp;
                    foreach (FeesPaymentType paymentType in SYMETRO.Entities.FeesCache.paymentTypes.Value)
                    {
                        // PaymentType is compared with each payment type description using a
                        // current-culture, case-insensitive comparison.
                        if (string.Compare(paymentType.Description, paymentTypeTemp, StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            validationMessage = string.Empty;
                            break;
                        }
                    }

                    if (!string.IsNullOrEmpty(validationMessage))
                    {
                        tempResult = string.IsNullOrEmpty(localMessageString.ToString()) ? string.Empty : MSG_INDENT_SPACES;
                        localMessageString.AppendLine(tempResult + validationMessage);
                    }
                }
            }

            XmlNode payerReferenceTag = payerdetails.SelectSingleNode("PayerRef");

            string payerReferenceTemp = payerReferenceTag.InnerText.Trim();

            // PayerRef must be 1 to 20 letters or digits; empty text also fails the pattern but is
            // not reported, so AB-12 is reported while an empty reference passes.
            if (!System.Text.RegularExpressions.Regex.IsMatch(payerReferenceTemp, "^[a-zA-Z0-9]{1,20}$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                if (!string.IsNullOrEmpty(payerReferenceTemp))
                {
                    validationMessage = "Invalid data for 'PayerRef': " + payerReferenceTag.InnerText.Trim();
                    if (!string.IsNullOrEmpty(validationMessage))
                    {
                        tempResult = string.IsNullOrEmpty(localMessageString.ToString()) ? string.Empty : MSG_INDENT_SPACES;
                        localMessageString.AppendLine(tempResult + validationMessage);
                    }
                }                
            }

            XmlNode FeesBreakdownTag = payerdetails.SelectSingleNode("FeesBreakdown");
            // Without FeesBreakdown, the messages collected so far are returned.
            if (FeesBreakdownTag == null)
            {
                return localMessageString.ToString();
            }

            // FeesBreakdown must lie from 0 to 100 inclusive, so 100.5 or -1 is reported; the
            // value is parsed with the current culture.
            decimal percentageTemp = decimal.Parse(FeesBreakdownTag.InnerText.Trim());
            if (percentageTemp < 0 || percentageTemp > 100)
            {
                if (percentageTemp.ToString() != null)
                {
                    validationMessage = "Invalid data for 'FeesBreakdown': " + percentageTemp.ToString().Trim();
                    if (!string.IsNullOrEmpty(validationMessage))
                    {
                        tempResult = string.IsNullOrEmpty(localMessageString.ToString()) ? string.Empty : MSG_INDENT_SPACES;
                        localMessageString.AppendLine(tempResult + validationMessage);
                    }
                }
            }

            // ExtrasBreakdown is checked only when FeesBreakdown exists, because a missing
            // FeesBreakdown returns earlier; it uses the same 0 to 100 range.
            XmlNode ExtrasBreakdownTag = payerdetails.SelectSingleNode("ExtrasBreakdown");
            if (ExtrasBreakdownTag == null)
            {
                return localMessageString.ToString();
            }

            decimal extrasPercentageTemp = decimal.Parse(ExtrasBreakdownTag.InnerText.Trim());
            if (extrasPercentageTemp < 0 || extrasPercentageTemp > 100)
            {
                if (extrasPercentageTemp.ToString() != null)
                {
                    validationMessage = "Invalid data for 'ExtrasBreakdown': " + extrasPercentageTemp.ToString().Trim();
                    if (!string.IsNullOrEmpty(validationMessage))
                    {
                        tempResult = string.IsNullOrEmpty(localMessageString.ToString()) ? string.Empty : MSG_INDENT_SPACES;
                        localMessageString.AppendLine(tempResult + validationMessage);
                    }
                }
            }

            return localMessageString.ToString();
        }

        /// <summary>
        /// Checks the valid data for enquirer contact.
        /// </summary>
        /// <param name="enquirer">The enquirer.</param>
        /// <returns></returns>
        private string checkValidDataForEnquirerContact(XmlNode enquirer)
        {
            // Only HomeEmailAddress under the enquirer's Contact is checked; no Contact tag gives
            // null.
            if (enquirer == null)
            {
                return null;
            }

            XmlNode contactTag=enquirer.SelectSingleNode("Contact");
            if (contactTag == null)
            {
                return null;
            }
            StringBuilder localMessageString = new StringBuilder();

            string validationMessageString = string.Empty;

            validationMessageString = checkEmail(contactTag.SelectSingleNode("HomeEmailAddress"));
            if (!string.IsNullOrEmpty(validationMessageString))
            {
                localMessageString.AppendLine(validationMessageString);
            }
            

            return localMessageString.ToString();
        }

        /// <summary>
        /// Checks the e-mail address held in the given tag.
        /// </summary>
        /// <param name="email">The e-mail tag.</param>
        /// <returns></returns>
        private static string checkEmail(XmlNode email)
        {
            Regex emailRegex = new Regex("\\w+([-+.]\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*");

            if (email == null)
            {
                return null;
            }

            string emailAddress = email.InnerText;
            if (string.IsNullOrEmpty(emailAddress))
            {
                return null;
            }

            if (!emailRegex.IsMatch(emailAddress))
            {
                return string.Format(CultureInfo.CurrentCulture, "    Invalid data for '{0}': {1}", email.Name, emailAddress);
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks the valid data for prospective pupil.
        /// </summary>
        /// <param name="pupilCollection">The pupil collection.</param>
        /// <returns></returns>
        private string checkValidDataForProspectivePupil(XmlNode pupilCollection)
        {
            // checkValidDataForProspectivePupil checks every child of the collection as a pupil:
            // names, DOB, gender, title, year, year group, season, boarder status, religion and
            // Tier4. Each failing pupil gets its own block headed Prospective Pupil (surname,
            // forename), with its messages indented below.
            StringBuilder messageStringBuilder = new StringBuilder();

            if (pupilCollection != null)
            {
                foreach (XmlNode prospectivePupilNode in pupilCollection.ChildNodes)
                {
                    StringBuilder localMessageString = new StringBuilder();

                    string tempResult = checkValidNamesForPerson(prospectivePupilNode);
                    // Length is read without a null test; checkValidNamesForPerson returns a
                    // string for any non-null node.
                    if (tempResult.Length > 0)
                    {
                        localMessageString.AppendLine(MSG_INDENT_SPACES + tempResult);
                    }

                    XmlNode dobTag = prospectivePupilNode.SelectSingleNode("DOB");
                    // isDate treats empty text as valid, so only text that fails to parse or lies
                    // outside the database date range is reported.
                    if (dobTag != null && !isDate(dobTag.InnerText.Trim()))
                    {
                        localMessageString.AppendLine("    Invalid data for 'DOB': " + dobTag.InnerText.Trim());
                    }

                    tempResult = this.checkValidGenderForPerson(prospectivePupilNode);
                    if (!string.IsNullOrEmpty(tempResult))
                    {
                        localMessageString.AppendLine(MSG_INDENT_SPACES + tempResult);
                    }

                    tempResult = checkValidTitleForPerson(prospectivePupilNode);
                    if (!string.IsNullOrEmpty(tempResult))
                    {
                        localMessageString.AppendLine(MSG_INDENT_SPACES + tempResult);
                    }

                    // The year check returns null for a missing tag, which IsNullOrEmpty treats as
                    // a pass.
                    tempResult = this.checkValidYearForProspectivePupil(prospectivePupilNode);
                    if (!string.IsNullOrEmpty(tempResult))
                    {
                        localMessageString.AppendLine(MSG_INDENT_SPACES + tempResult);
                    }

                    tempResult = checkValidYearGroupForProspectivePupil(prospectivePupilNode);
                    if (!string.IsNullOrEmpty(tempResult))
                    {
                        localMessageString.AppendLine(MSG_INDENT_SPACES + tempResult);
                    }

                    tempResult = this.checkValidSeasonForProspectivePupil(prospectivePupilNode);
                    if (!string.IsNullOrEmpty(tempResult))
                    {
                        localMessageString.AppendLine(MSG_INDENT_SPACES + tempResult);
                    }

                    tempResult = this.checkValidBoarderStatusForProspectivePupil(prospectivePupilNode);
                    if (!string.IsNullOrEmpty(tempResult))
                    {
                        localMessageString.AppendLine(MSG_INDENT_SPACES + tempResult);
                    }

                    tempResult = this.checkValidReligionForProspectivePupil(prospectivePupilNode);
                    if (!string.IsNullOrEmpty(tempResult))
                    {
                        localMessageString.AppendLine(MSG_INDENT_SPACES + tempResult);
                    }

                    tempResult = this.checkValidTier4ForProspectivePupil(prospectivePupilNode);
                    if (!string.IsNullOrEmpty(tempResult))
                    {
                        localMessageString.AppendLine(MSG_INDENT_SPACES + tempResult);
                    }

                    if (localMessageString.Length > 0)
                    {
                        XmlNode surnameTag = prospectivePupilNode.SelectSingleNode("Surname");
                        XmlNode forenameTag = prospectivePupilNode.SelectSingleNode("Forename");

                        string forecastString = string.Format(CultureInfo.CurrentCulture, "Prospective Pupil ({0}, {1}){2}",
                            surnameTag != null ? surnameTag.InnerText.Trim() : string.Empty,
                            forenameTag != null ? forenameTag.InnerText.Trim() : string.Empty,
                            Environment.NewLine);

                        localMessageString.Insert(0, forecastString);
                        messageStringBuilder.Append(localMessageString.ToString());
                    }
                }          
            }
            return messageStringBuilder.ToString();
        }

        /// <summary>
        /// Checks the valid data for visits.
        /// </summary>
        /// <param name="visitsCollection">The visits collection.</param>
        /// <returns></returns>
        private string checkValidDataForVisits(XmlNode visitsCollection)
        {
            // checkValidDataForVisits checks each visit's Type against the loaded visit types,
            // trimmed and ignoring case, its Date with isDate, and a non-empty Time with
            // validateVisitTime. A failing visit adds a block headed just Visit, so visits are
            // told apart only by their order. It serves both enquiries and applications.
            StringBuilder messageStringBuilder = new StringBuilder();

            if (visitsCollection != null)
            {
                foreach (XmlNode visitNode in visitsCollection.ChildNodes)
                {
                    StringBuilder localMessageString = new StringBuilder();

                    string validationMessage = string.Empty;

                    XmlNode visitTypeTag = visitNode.SelectSingleNode("Type");

                    string visitTypeDescription = visitTypeTag.InnerText.Trim();
                    if (visitTypeDescription.Length > 0)
                    {
                        validationMessage = "Invalid data for 'Type': " + visitTypeDescription;
                        visitTypeDescription = visitTypeDescription.ToUpper();
                        foreach (VisitType visitType in this.m_VisitTypes)
                        {
                            if (visitType.Description.ToUpper().Trim() == visitTypeDescription.ToUpper().Trim())
                            {
                                validationMessage = string.Empty;
                                break;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(validationMessage))
                    {
                        localMessageString.AppendLine(MSG_INDENT_SPACES + validationMessage);
                    }

                    XmlNode visitDateTag = visitNode.SelectSingleNode("Date");

                    if (visitDateTag != null && !isDate(visitDateTag.InnerText.Trim()))
                    {
                        localMessageString.AppendLine("    Invalid data for 'Date': " + visitDateTag.InnerText.Trim());
                    }

                    XmlNode visitTimeTag = visitNode.SelectSingleNode("Time");

                    // Empty Time text passes; only non-empty text goes to validateVisitTime.
                    if (visitTimeTag != null && (visitTimeTag.InnerText.Trim().Length > 0 && !validateVisitTime(visitTimeTag.InnerText.Trim())))
                    {
                        localMessageString.AppendLine("    Invalid data for 'Time': " + visitTimeTag.InnerText.Trim());
                    }

                    if (localMessageString.Length > 0)
                    {
                        localMessageString.Insert(0, string.Format("Visit {0}", Environment.NewLine));                        
                        messageStringBuilder.Append(localMessageString.ToString());
                    }
                }
            }

            return messageStringBuilder.ToString();
        }

        /// <summary>
        /// Checks the valid data for concessions.
        /// </summary>
        /// <param name="concessioncollection">The concessions collection.</param>
        /// <returns></returns>
        private string checkValidDataForConcessions(XmlNode concessioncollection)
        {
            // checkValidDataForConcessions returns null for a missing collection, else one block
            // per failing concession. Type must equal a loaded concession type's description
            // ignoring case. When Percentage is exactly T, case-sensitive, an Amount above 100 is
            // reported, so 150 fails while 100 passes; with any other Percentage the amount is not
            // checked.
            if (concessioncollection != null)
            {
                StringBuilder messageStringBuilder = new StringBuilder();

                foreach (XmlNode concessionNode in concessioncollection.ChildNodes)
                {
                    StringBuilder localMessageString = new StringBuilder();

                    string validationMessage = string.Empty;

                    XmlNode concessionTypeTag = concessionNode.SelectSingleNode("Type");

                    string concessionTypeDescription = concessionTypeTag.InnerText.Trim();
                    if (concessionTypeDescription.Length > 0)
                    {
                        validationMessage = string.Format(CultureInfo.CurrentCulture, "Invalid data for 'Type': {0}", concessionTypeDescription);
                        concessionTypeDescription = concessionTypeDescription.ToUpper();
                        foreach (ConcessionType concessionType in this.m_ConcessionTypes)
                        {
                            if (concessionType.Description.ToUpper().Trim() == concessionTypeDescription.ToUpper().Trim())
                            {
                                validationMessage = string.Empty;
                                break;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(validationMessage))
                    {
                        localMessageString.AppendLine(MSG_INDENT_SPACES + validationMessage);
                    }

                    XmlNode percentageTag = concessionNode.SelectSingleNode("Percentage");
                    XmlNode amountTag = concessionNode.SelectSingleNode("Amount");

                    if (percentageTag != null && percentageTag.InnerText.Trim() == "T" && amountTag != null && double.Parse(amountTag.InnerText.Trim()) > 100)
                    {
                        localMessageString.AppendLine("    For specifying value in percentage, it should not exceed 100");
                    }

                    if (localMessageString.Length > 0)
                    {
                        localMessageString.Insert(0, string.Format("Concession {0}", Environment.NewLine));
                        messageStringBuilder.Append(localMessageString.ToString());
                    }
                }

                return messageStringBuilder.ToString();
            }

            return null;
        }

        /// <summary>
        /// Checks the valid data for Application Subject.
        /// </summary>
        /// <param name="subjectsCollection">The application subject collection.</param>
        /// <returns></returns>
        private string checkValidDataForApplicationSubjects(XmlNode subjectsCollection)
        {
            // checkValidDataForApplicationSubjects requires each Subject to equal a loaded subject
            // description, trimmed and ignoring case; an empty Subject passes and a failing one
            // adds a block headed Subject.
            if (subjectsCollection != null)
            {
                StringBuilder messageStringBuilder = new StringBuilder();

                foreach (XmlNode subjectNode in subjectsCollection.ChildNodes)
                {
                    StringBuilder localMessageString = new StringBuilder();

                    string validationMessage = string.Empty;

                    XmlNode SubjectTag = subjectNode.SelectSingleNode("Subject");

                    string subjectDescription = SubjectTag.InnerText.Trim();
                    if (subjectDescription.Length > 0)
                    {
                        validationMessage = string.Format(CultureInfo.CurrentCulture, "Invalid data for 'Subject': {0}", subjectDescription);
                        subjectDescription = subjectDescription.ToUpper();
                        foreach (ApplicationSubject subject in this.m_Subjects.Value)
                        {
                            if (subject.SubjectDescription.ToUpper().Trim() == subjectDescription.ToUpper().Trim())
                            {
                                validationMessage = string.Empty;
                                break;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(validationMessage))
                    {
                        localMessageString.AppendLine(MSG_INDENT_SPACES + validationMessage);
                    }

                    if (localMessageString.Length > 0)
                    {
                        localMessageString.Insert(0, string.Format("Subject {0}", Environment.NewLine));
                        messageStringBuilder.Append(localMessageString.ToString());
                    }
                }

                return messageStringBuilder.ToString();
            }

            return null;
        }

        /// <summary>
        /// Determines whether the specified date is date.
        /// </summary>
        /// <param name="sdate">The date.</param>
        /// <returns>
        /// 	<c>true</c> if the specified date is date; otherwise, <c>false</c>.
        /// </returns>
        private static bool isDate(string sdate)
        {
            // isDate returns true for null or empty text, so absent dates are never errors. Other
            // text must parse with the current culture and lie within Cache.DBMinDate and
            // Cache.DBMaxDate inclusive; any parse exception returns false.
            if (string.IsNullOrEmpty(sdate))
            {
                return true;
            }

            try
            {
                DateTime myDateTime = DateTime.Parse(sdate);

                return (myDateTime >= Cache.DBMinDate && myDateTime <= Cache.DBMaxDate);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Validates the time for visit in the format "HH:mm".
        /// </summary>
        /// <param name="visitTime">The time for the visit in the format "HH:mm"</param>
        /// <returns>Correct staus of validatation.</returns>
        private bool validateVisitTime(string visitTime)
        {
            // validateVisitTime allows only HH:mm on the hour or half hour: exactly five
            // characters, a colon third, and minutes 00 or 30. 09:30 passes, 09:15 fails on the
            // minute tens, 9:30 fails on length, and 24:00 passes the character tests but fails
            // TimeSpan.Parse.
            if (visitTime.Length != 5)
            {
                return false;
            }

            if (visitTime.Substring(2, 1) != ":")
            {
                return false;
            }

            if (visitTime.Substring(3, 1) != "0" && visitTime.Substring(3, 1) != "3")
            {
                return false;
            }

            if (visitTime.Substring(4, 1) != "0")
            {
                return false;
            }

            try
            {
                TimeSpan span = TimeSpan.Parse(visitTime);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks whether the string is an integer.
        /// </summary>
        /// <param name="sNumber"></param>
        /// <returns>null if valid, otherwise the parse error message</returns>
        private static string isInteger(string sNumber)
        {
            // isInteger returns null when int.Parse succeeds, else the exception message: format
            // text for 12a, overflow text for 99999999999. int.Parse uses the current culture and
            // accepts a leading sign.
            string result = null;
            try
            {
                int num = int.Parse(sNumber);
            }
            catch (Exception e)
            {
                result = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Validates the application import file.
        /// </summary>
        /// <param name="xmlfile">The XML file.</param>
        private string validateApplicationImportFile(string xmlfile)
        {
            // validateApplicationImportFile runs the header, duplicate ApplicationID, schema and
            // field checks in that order, returning the first failure; only when all pass does it
            // look for duplicate applicants and then duplicate ARNs. Those last two parse every
            // ApplicationID and read Surname and Forename without null tests, so they rely on the
            // earlier checks having passed.
            string xsdFilename = "";   
            string rootTag = "";
            string targetNamespace = "";
            string errorResultString = string.Empty;
       
            xsdFilename = XSD_IMPORTAPPLICATIONFILE;
            rootTag = ROOT_TAG_APPLICATION_FILE;
            targetNamespace = TARGET_NAMESPACE_APPLICATIONFILE;

            XmlTextReader xsdReader = new XmlTextReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(xsdFilename));

            // Besides the header tags this check validates the setup's default application status
            // and records the result in IsDefaultApplicationStatusValid.
            errorResultString = this.checkValidHeaderDataForApplicants();
            if (!string.IsNullOrEmpty(errorResultString))
            {
                return errorResultString;
            }

            // ApplicationIDs must be provided and must be unique
            errorResultString = this.checkForDuplicateApplicationIDs();
            if (!string.IsNullOrEmpty(errorResultString))
            {
                return errorResultString;
            }

            errorResultString = this.validateXMLForApplicants(xsdReader, xmlfile, rootTag, targetNamespace);
            if (!string.IsNullOrEmpty(errorResultString))
            {
                return errorResultString;
            }

            errorResultString = this.checkValidDataForApplications();
          
           if (string.IsNullOrEmpty(errorResultString))
           {
                // Duplicate applicants are looked for only in a file whose field checks all
                // passed.
                errorResultString = this.checkForDuplicateApplicants();
            }

            if (string.IsNullOrEmpty(errorResultString))
           {
             // Run last, and only when no duplicate applicants were reported.
             errorResultString = this.checkForDuplicateARN();
           }

            return errorResultString;
        }
        
        /// <summary>
        /// Checks the valid data of header.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.CompareTo(System.String)")]
        private string checkValidHeaderDataForApplicants()
        {
            // find root element
            if (this.XmlImportDocument.DocumentElement.Name != ROOT_TAG_APPLICATION_FILE)
            {
                // Returned when the root is not ApplicationImport; the checks below follow the
                // enquiry header's order, with AIFVersion in place of Version and a default-status
                // check added at the end.
                return MSG_XML_MISSING_APPLICANTIMPORT;
            }

            // find header element.
            XmlNode headerTag = this.XmlImportDocument.DocumentElement.SelectSingleNode("//Header");
            if (headerTag == null)
            {
                return MSG_XML_MISSING_HEADER;
            }

            // find documentname element.
            XmlNode documentTag = headerTag.SelectSingleNode("//DocumentName");
            if (documentTag == null)
            {
                return MSG_XML_MISSING_DOCUMENTNAME;
            }

            if (documentTag.InnerText != XML_DOCUMENT_NAME_APPLICATION)
            {
                return MSG_XML_NOT_APPLICANT_IMPORT_FILE;
            }

            // find versiontag.
            XmlNode versionTag = headerTag.SelectSingleNode("//AIFVersion");
            if (versionTag == null)
            {
                return MSG_XML_MISSING_VERSION;
            }

            if (versionTag.InnerText != APPLICATION_IMPORT_FILE_VERSION)
            {
                return MSG_XML_INVALID_VERSION;
            }

            // find datetime element.
            XmlNode dateTag = headerTag.SelectSingleNode("//DateTime");
            if (dateTag == null)
            {
                return MSG_XML_MISSING_DATE;
            }


            try
            {
                // Store this data for entry to database during import
                this.m_ImportApplicationDate = DateTime.Parse(dateTag.InnerText.Trim());
            }
            catch
            {
                // DateTime.Parse uses the current culture; failure returns MSG_XML_INVALID_DATE
                // and leaves m_ImportApplicationDate unchanged.
                return MSG_XML_INVALID_DATE;
            }

            // find destinationschool element.
            XmlNode destinationSchoolTag = this.XmlImportDocument.SelectSingleNode("//DestSchool/SchoolID");
            if (destinationSchoolTag == null)
            {
                return MSG_XML_MISSING_SCHOOLID;
            }

            if (destinationSchoolTag.InnerText != Cache.CurrentSchool.DCSFNumber)
            {
                return MSG_XML_NOT_FOR_SCHOOL;
            }

            // find applications element.
            XmlNode applicationTag = this.XmlImportDocument.DocumentElement["ApplicationCollection"];
            if (applicationTag == null)
            {
                return MSG_XML_APPLICATION_DATA;
            }

            // How many are we actually importing?
            XmlNodeList applicationNodeList = applicationTag.SelectNodes("//Application");
            // //Application counts every Application element in the document, wherever it sits.
            int count = applicationNodeList.Count;

            if (count.Equals(0))
            {
                return MSG_XML_ABORT_ON_ZERO_COUNT_OF_APPLICATIONS;
            }

            // The count callback is asked only above ApplicationWarningLimit and only when
            // assigned; a false answer aborts with MSG_XML_ABORT_ON_COUNT.
            if (count > this.ApplicationWarningLimit && 
                this.ImportCountWarning != null && 
                this.ImportCountWarning(count) == false)
            {
                return MSG_XML_ABORT_ON_COUNT;
            }

            // Starts as a failure; only a non-null default status whose non-empty Code matches,
            // ignoring case, one of RASetup.ApplicationStatuses clears it and sets
            // IsDefaultApplicationStatusValid to true. Any earlier return leaves the flag at the
            // true value ValidateImportFile set.
            string defaultApplicationStatusValidationResult = MSG_XML_INVALID_APPLICATION_STATUS;
            
            this.IsDefaultApplicationStatusValid = false;
            if (this.RASetup.DefaultApplicationStatus != null && !string.IsNullOrEmpty(this.RASetup.DefaultApplicationStatus.Code))
            {
                string defaultStatusCode = this.RASetup.DefaultApplicationStatus.Code.ToUpper();
                if (this.RASetup.ApplicationStatuses.Cast<DataLookup>().Any(applicationStatus => applicationStatus.Code.ToUpper() == defaultStatusCode))
                {
                    defaultApplicationStatusValidationResult = string.Empty;
                    this.IsDefaultApplicationStatusValid = true;
                }
            }

            return defaultApplicationStatusValidationResult;
        }

        /// <summary>
        /// Dupes check for ApplicationID
        /// </summary>
        /// <returns>empty string if valid otherwise a message</returns>
        private string checkForDuplicateApplicationIDs()
        {
            // checkForDuplicateApplicationIDs rebuilds applicationIDs from direct Application
            // children of ApplicationCollection. An Application with no inner XML, a missing
            // ApplicationID, empty ID text, a repeated trimmed ID, or one that int.Parse rejects
            // each gets a line. An empty ID produces two lines, Missing data and then invalid,
            // because the empty text is also tried as a number. 007 and 7 are different keys here
            // although both parse to 7.
            this.applicationIDs.Clear();
            XmlNodeList applications = this.XmlImportDocument.SelectNodes("/ApplicationImport/ApplicationCollection/Application");

            StringBuilder sb = new StringBuilder();
            foreach (XmlNode application in applications)
            {
                if (string.IsNullOrEmpty(application.InnerXml))
                {
                    sb.AppendLine("No data for: <Application> tag");
                    continue;
                }

                XmlNode node = application.SelectSingleNode("ApplicationID");
                if (node == null)
                {
                    sb.AppendLine("Missing tag: ApplicationID");
                    continue;
                }

                string id = node.InnerText.Trim();
                if (id.Length.Equals(0))
                {
                    sb.AppendLine("Missing data: ApplicationID");
                }

                if (this.applicationIDs.ContainsKey(id))
                {
                    sb.AppendLine("ApplicationID: " + id + " -- duplicated.");
                }
                else
                {
                    // Only IDs that parse reach the dictionary, so every stored key maps to a
                    // usable integer.
                    int applicationId = 0;
                    try
                    {
                        applicationId = int.Parse(id);
                        this.applicationIDs.Add(id, applicationId);
                    }
                    catch (Exception)
                    {
                        sb.AppendLine("ApplicationID: " + id + " -- invalid.");
                    }
                }
            }

            return sb.ToString();
        }

        private string checkForDuplicateApplicants()
        {
            // checkForDuplicateApplicants compares every application with every other one by
            // parsed ApplicationID; a pair is reported when Surname, Forename and Gender are equal
            // ignoring case and the DOB text is identical. Texts are not trimmed, so X and ' X'
            // differ, and equal dates written differently do not match.
            Dictionary<string, int> noDatabaseDuplicateApplicants = new Dictionary<string, int>();
            XmlNodeList _applications = this.XmlImportDocument.SelectNodes("/ApplicationImport/ApplicationCollection/Application");
            StringBuilder sb = new StringBuilder();
            foreach (XmlNode application in _applications)
            {
                int applicationID = int.Parse(application.SelectSingleNode("ApplicationID").InnerText.Trim());

                foreach (XmlNode otherApplication in _applications)
                {
                    int otherApplicationID = int.Parse(otherApplication.SelectSingleNode("ApplicationID").InnerText.Trim());

                    if (applicationID != otherApplicationID)
                    {
                        if (application.SelectSingleNode("Surname").InnerText.ToUpper() == otherApplication.SelectSingleNode("Surname").InnerText.ToUpper()
                       && application.SelectSingleNode("Forename").InnerText.ToUpper() == otherApplication.SelectSingleNode("Forename").InnerText.ToUpper()
                       && application.SelectSingleNode("DOB").InnerText == otherApplication.SelectSingleNode("DOB").InnerText
                       && application.SelectSingleNode("Gender").InnerText.ToUpper() == otherApplication.SelectSingleNode("Gender").InnerText.ToUpper())
                        {
                            // Each pair is seen twice in the nested loop, once in each order. The
                            // ContainsValue test stops the second visit from adding the same keys
                            // again, which would throw, and from reporting the pair twice. Once an
                            // application is paired, it is not reported against a third matching
                            // application.
                            if (!noDatabaseDuplicateApplicants.ContainsValue(otherApplicationID) && !noDatabaseDuplicateApplicants.ContainsValue(applicationID))
                            {
                                noDatabaseDuplicateApplicants.Add(application.SelectSingleNode("ApplicationID").InnerText.Trim(), applicationID);
                                noDatabaseDuplicateApplicants.Add(otherApplication.SelectSingleNode("ApplicationID").InnerText.Trim(), otherApplicationID);
                                // The message names the first application of the pair in document
                                // order.
                                sb.AppendLine("Application for " + application.SelectSingleNode("Surname").InnerText + " " + application.SelectSingleNode("Forename").InnerText + " -- duplicated");
                            }                        
                        }
                    }   
                }
            }
            return sb.ToString();
        }

        private string checkForDuplicateARN()
        {
            // checkForDuplicateARN compares the BasicDetails/ARN text of each pair of applications
            // with different IDs, ignoring case but not trimming; applications without an ARN tag
            // are never compared. Once an application is paired it is not reported again, so three
            // applications sharing one ARN give a single message.
            Dictionary<string, int> noDatabaseDuplicateApplicants = new Dictionary<string, int>();
            XmlNodeList _applications = this.XmlImportDocument.SelectNodes("/ApplicationImport/ApplicationCollection/Application");
            XmlNode applicationARN;
            XmlNode otherApplicationARN;
            StringBuilder sb = new StringBuilder();
            foreach (XmlNode application in _applications)
            {
                int applicationID = int.Parse(application.SelectSingleNode("ApplicationID").InnerText.Trim());

                foreach (XmlNode otherApplication in _applications)
                {
                    int otherApplicationID = int.Parse(otherApplication.SelectSingleNode("ApplicationID").InnerText.Trim());

                    if (applicationID != otherApplicationID)
                    {
                        applicationARN = application.SelectSingleNode("./BasicDetails/ARN");
                        otherApplicationARN = otherApplication.SelectSingleNode("./BasicDetails/ARN");
                        if (applicationARN != null && otherApplicationARN != null && applicationARN.InnerText.ToUpper() == otherApplicationARN.InnerText.ToUpper() 
                            && !noDatabaseDuplicateApplicants.ContainsValue(otherApplicationID) && !noDatabaseDuplicateApplicants.ContainsValue(applicationID))
                        {
                            noDatabaseDuplicateApplicants.Add(application.SelectSingleNode("ApplicationID").InnerText.Trim(), applicationID);
                            noDatabaseDuplicateApplicants.Add(otherApplication.SelectSingleNode("ApplicationID").InnerText.Trim(), otherApplicationID);
                            sb.AppendLine("Application Reference Number for " + application.SelectSingleNode("Surname").InnerText + " " + application.SelectSingleNode("Forename").InnerText + " -- duplicated");
                        }
                    }
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Checks the valid data for applications.
        /// </summary>
        /// <returns></returns>
        private string checkValidDataForApplications()
        {
            // checkValidDataForApplications mirrors the enquiry field check: one report grouped
            // under ApplicationID headings, a format message ending the check when an
            // ApplicationID tag is missing, and every lookup check skipped for an application
            // containing £ or ¬. Applicant, contact, visit, concession and subject checks all need
            // Surname and Forename directly under Application.
            StringBuilder messageStringBuilder = new StringBuilder();
            XmlNodeList applicationNodeList = this.XmlImportDocument.SelectNodes("/ApplicationImport/ApplicationCollection/Application");

            XmlNode surnameTag = null, forenameTag = null;

            StringBuilder localMessageString = null;
            XmlNode applicationIDTag;

            foreach (XmlNode node in applicationNodeList)
            {
                localMessageString = new StringBuilder();

                applicationIDTag = node.SelectSingleNode("ApplicationID");

                if (applicationIDTag == null)
                {
                    // this compromises the whole file
                    return "The import file is not in the correct format." + Environment.NewLine + "ApplicationID tag is missing in the file";
                }

                // Overwrites currentApplicationId, which the schema handler also reads; the schema
                // pass has finished before this runs.
                this.currentApplicationId = applicationIDTag.InnerText.Trim();
                string tempResult = isInteger(this.currentApplicationId);

                if (!string.IsNullOrEmpty(tempResult))
                {
                    localMessageString.Append("Invalid data for 'ApplicationID': " + this.currentApplicationId + " -- " + tempResult);
                }

                bool invalidCharacterFound = false;
                if (node.OuterXml.IndexOf('£') >= 0)
                {
                    localMessageString.Append("Invalid XML characters: '£'. ");
                    invalidCharacterFound = true;
                }

                if (node.OuterXml.IndexOf('¬') >= 0)
                {
                    localMessageString.Append("Invalid XML characters: '¬'. ");
                    invalidCharacterFound = true;
                }

                if (!invalidCharacterFound)
                {
                    #region Applicant validation

                    surnameTag = node.SelectSingleNode("Surname");
                    forenameTag = node.SelectSingleNode("Forename");
                    if (surnameTag != null && forenameTag != null)
                    {
                        // surname, forename, title
                        tempResult = this.checkValidDataForApplicant(node);
                        if (!string.IsNullOrEmpty(tempResult))
                        {
                            localMessageString.Append(tempResult);
                        }

                        // contact details
                        XmlNode contactsTag = node["Contacts"];
                        // Contacts, Visits, Concessions and SubjectChoices are each optional and
                        // checked only when present as direct children.
                        if (contactsTag != null)
                        {
                            tempResult = this.checkValidDataForApplicantContacts(contactsTag);
                            if (!string.IsNullOrEmpty(tempResult))
                            {
                                localMessageString.Append(tempResult);
                            }
                        }

                        #region Applicant Visits validation

                        XmlNode visitsCollectionTag = node["Visits"];
                        if (visitsCollectionTag != null)
                        {
                            tempResult = this.checkValidDataForVisits(visitsCollectionTag);
                            if (!string.IsNullOrEmpty(tempResult))
                            {
                                localMessageString.Append(tempResult);
                            }
                        }
                        #endregion

                        #region Applicant Concessions validation

                        XmlNode concessionsCollectionTag = node["Concessions"];
                        
                        if (concessionsCollectionTag != null)
                        {
                            tempResult = this.checkValidDataForConcessions(concessionsCollectionTag);
                            if (!string.IsNullOrEmpty(tempResult))
                            {
                                localMessageString.Append(tempResult);
                            }
                        }
                        #endregion
                        #region Applicant Subjects Collection validation

                        XmlNode subjectsCollectionTag = node["SubjectChoices"];
                        if (subjectsCollectionTag != null)
                        {
                            tempResult = this.checkValidDataForApplicationSubjects(subjectsCollectionTag);
                            if (!string.IsNullOrEmpty(tempResult))
                            {
                                localMessageString.Append(tempResult);
                            }
                        }
                        #endregion

                    }
                    #endregion
                }

                if (localMessageString.Length > 0)
                {
                    if (messageStringBuilder.Length > 0)
                    {
                        messageStringBuilder.AppendLine();
                    }
                    messageStringBuilder.AppendLine("ApplicationID: " + this.currentApplicationId);
                    // Trim removes the trailing line break of the last message before the group's
                    // own line break is added.
                    messageStringBuilder.AppendLine(localMessageString.ToString().Trim());
                }
            }

            return messageStringBuilder.ToString();
        }


        /// <summary>
        /// Validates the XML document - Applicant Import.
        /// </summary>
        /// <param name="xsdReader">XML Reader for loading schema</param>
        /// <param name="xmlFile">File to be imported</param>
        /// <param name="rootTag">Root tag in import xml file</param>
        /// <param name="targetNamespace">Target namespace in import xml file</param>
        /// <returns></returns>
        private string validateXMLForApplicants(XmlTextReader xsdReader, string xmlFile, string rootTag, string targetNamespace)
        {
            // validateXMLForApplicants applies the same rewrite as validateXML with the
            // ApplicationImport root and namespace: whitespace after < and before > removed, the
            // bare root start tag replaced by one declaring the namespace, then a full read
            // through a validating reader whose handler collects errors while checkApplicationId
            // tracks the current ID.
            this.errorOccured = false;
            StringBuilder xmlHeader = new StringBuilder();
            StringBuilder xmlAsString = new StringBuilder(this.XmlContent);

            //Check for Expected root tag name
            if (rootTag != ROOT_TAG_APPLICATION_FILE)
            {
                xmlHeader.AppendLine("The file '" + xmlFile + "' can not be imported");
                xmlHeader.Append("Reason: a wrong xml file can not be imported");
                return xmlHeader.ToString();
            }

            //Create XML root header to be inserted in the XML file to be imported
            string xmlRoot = "<" + rootTag + " xmlns='" + targetNamespace + "' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>";

            //Enhanced regular expression pattern matching to remove any space between "<" and the tag name
            StringBuilder result = new StringBuilder();
            Regex re1 = new Regex("<\\s+");
            result.Append(re1.Replace(xmlAsString.ToString(), "<"));
            if (result.Length > 0)
            {
                xmlAsString.Remove(0, xmlAsString.Length);
                xmlAsString.Append(result.ToString());
                result.Remove(0, result.Length);
            }

            //Enhanced regular expression pattern matching to remove any space between tag end and the ">" symbol
            Regex re2 = new Regex("\\s+>");
            result.Append(re2.Replace(xmlAsString.ToString(), ">"));
            if (result.Length > 0)
            {
                xmlAsString.Remove(0, xmlAsString.Length);
                xmlAsString.Append(result.ToString());
                result.Remove(0, result.Length);
            }

            //Insert target namespace and XMLSchema instance references in the xml header
            xmlAsString.Replace("<" + rootTag + ">", xmlRoot);

            //Load and validate the XML file being imported against the relevant schema
            XmlSchemaSet xmlSchemaSet = new XmlSchemaSet();
            xmlSchemaSet.Add(targetNamespace, xsdReader);

            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.ValidationType = ValidationType.Schema;
            readerSettings.Schemas = xmlSchemaSet;
            readerSettings.ValidationEventHandler += this.applicationSchemaValidationEventHandler;

            this.validatingReader = XmlReader.Create(new StringReader(xmlAsString.ToString()), readerSettings);

            // Reset so the first error of this pass always starts a new ApplicationID heading.
            this.lastReportedApplicationId = null;

            // When using the above reader, all the data must be read for the validation messages to be triggered.
            while (this.validatingReader.Read())
            {
                // Errors are filed under the ApplicationID most recently read, so the ID must come
                // before an application's other elements for its errors to be grouped under it.
                this.checkApplicationId();
            }

            this.validatingReader.Close();

            if (this.errorOccured)
            {
                // Returns an errorlog of all the schema validation errors.
                this.errorLogString.AppendLine();
                return this.errorLogString.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Event handler that gets called for each validation error against Application import schema.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="args">validation arguements</param>
        private void applicationSchemaValidationEventHandler(object sender, ValidationEventArgs args)
        {
            // applicationSchemaValidationEventHandler groups errors under ApplicationID headings
            // exactly like the enquiry handler, and additionally replaces every remaining
            // occurrence of element with tag, so elements becomes tags.
            if (this.lastReportedApplicationId == null)
            {
                this.lastReportedApplicationId = this.currentApplicationId;
                this.errorLogString.AppendLine("ApplicationID: " + this.currentApplicationId);
            }
            else if (!this.lastReportedApplicationId.Equals(this.currentApplicationId))
            {
                this.lastReportedApplicationId = this.currentApplicationId;
                this.errorLogString.AppendLine();
                this.errorLogString.AppendLine("ApplicationID: " + this.currentApplicationId);
            }

            string errorMessage = args.Message.Replace("The 'urn:importapplicationfile-schema:", "'");
            errorMessage = args.Message.Replace("http://www.w3.org/2001/XMLSchema:", "");
            errorMessage = errorMessage.Replace("urn:importapplicationfile-schema:", "");
            errorMessage = errorMessage.Replace("The element '", "'");
            errorMessage = errorMessage.Replace("in namespace 'urn:importapplicationfile-schema'", "");
            errorMessage = errorMessage.Replace("'urn:importapplicationfile-schema:", "");
            errorMessage = errorMessage.Replace("' element", "'");
            errorMessage = errorMessage.Replace("element", "tag");

            //Use more understandable words for missing attributes
            int startIndex = errorMessage.IndexOf("is invalid - The value ''");
            // An empty-value failure becomes a missing-value message, keeping only the text before
            // is invalid - The value '' and adding is missing.
            if (startIndex > 0)
            {
                errorMessage = errorMessage.Substring(0, startIndex) + "is missing.";
            }
          
            //Use more understandable words for cases where there are too many constraining characters assigned to a given element            
            startIndex = errorMessage.IndexOf("The actual length is greater than the MaxLength value");
            int endIndex = errorMessage.IndexOf(" is invalid");
            if (startIndex > 0 && endIndex > 0)
            {
                string subStringTemp = errorMessage.Substring(0, endIndex);
                // When the cut text is exactly The 'ARN', it is renamed The 'Application Reference
                // Number' and the cut position is recalculated because the string has grown; the
                // result reads The 'Application Reference Number' exceeds the maximum length
                // allowed.
                if (subStringTemp.Equals("The 'ARN'")) 
                {
                    errorMessage = errorMessage.Replace(subStringTemp, "The 'Application Reference Number'");
                    endIndex = errorMessage.IndexOf(" is invalid");
                }
                errorMessage = errorMessage.Substring(0, endIndex) + " exceeds the maximum length allowed.";
            }

            // Line and position come from the validating reader and refer to the rewritten copy of
            // the file.
            IXmlLineInfo lineInfo = sender as IXmlLineInfo;

            errorMessage = string.Format(MSG_INDENT_SPACES + "{0} (Line:{1} Position:{2})", errorMessage, lineInfo.LineNumber, lineInfo.LinePosition);

            this.errorLogString.AppendLine(errorMessage);
            this.errorOccured = true;
        }

        /// <summary>
        /// Checks the application id.
        /// </summary>
        private void checkApplicationId()
        {
            // checkApplicationId follows the same states as checkEnquiryId: an ApplicationID start
            // tag starts capture with an empty ID, text while capturing becomes the ID, and the
            // end tag stops capture.
            if (this.validatingReader.Name == "ApplicationID")
            {
                if (this.validatingReader.NodeType.ToString() == "Element")
                {
                    this.lookingForApplicationId = true;
                    this.currentApplicationId = string.Empty;
                }
                else if (this.lookingForApplicationId && this.validatingReader.NodeType.ToString() == "EndElement")
                {
                    this.lookingForApplicationId = false;
                }
            }
            else if (this.lookingForApplicationId && this.validatingReader.NodeType.ToString() == "Text")
            {
                this.currentApplicationId = this.validatingReader.Value;
            }
        }

        /// <summary>
        /// Checks the application core details data.
        /// </summary>
        /// <returns></returns>
        private string checkValidDataForApplicant(XmlNode applicant)
        {
            // checkValidDataForApplicant collects the applicant's messages: names, title, PupilRef
            // duplicates, e-mails, DOB, gender, year, year group, season, intake combination,
            // house, PupilRef format, basic details, dietary needs, medical conditions, SEN
            // history and school dates. A heading Applicant (surname, forename) goes in front only
            // of these; nationality and passport messages are appended after the heading is
            // placed, so when they are the only messages they appear without one.
            StringBuilder applicantString = new StringBuilder();

            string tempResult = checkValidNamesForPerson(applicant);
            if (!string.IsNullOrEmpty(tempResult))
            {
                applicantString.AppendLine(MSG_INDENT_SPACES + tempResult);
            }

            tempResult = checkValidTitleForPerson(applicant);
            if (!string.IsNullOrEmpty(tempResult))
            {
                applicantString.AppendLine(MSG_INDENT_SPACES + tempResult);
            }

            // check for proper INNER TEXT values for duplicate PupilID. If more than one said PupilID xmlNode contains same INNTER TEXT value, consider it duplicate.
            XmlNodeList allNodesPupilID = this.XmlImportDocument.SelectNodes("/ApplicationImport/ApplicationCollection/Application/PupilRef");

            XmlNode applicantPupilRefTag = applicant.SelectSingleNode("PupilRef");
            string applicantPupilRef = applicantPupilRefTag != null ? applicantPupilRefTag.InnerText : string.Empty;
            // Groups all PupilRef texts in the file, untrimmed, and keeps the group whose key is
            // this applicant's non-empty PupilRef with at least two members. Three applications
            // sharing A1 each get the duplicate message, while A1 and 'A1 ' fall into different
            // groups.
            List<string> duplicateCount = allNodesPupilID.Cast<XmlNode>().GroupBy(node => node.InnerText).Where(node => node.Key == applicantPupilRef && node.Count() >= 2 && !string.IsNullOrEmpty(node.Key)).Select(node => node.Key).ToList();
             
            if (duplicateCount.Count > 0)
            {
                // This reads PupilRef again and has no null guard. A duplicate is found only
                // when this applicant has a non-empty PupilRef, so the tag is present here.
                applicantString.AppendLine("    Duplicate value(s) for <PupilRef> " + applicant.SelectSingleNode("PupilRef").InnerText + " exist in file.");
            }
            
            // checkValidEmail messages already carry their indent, so they are appended without
            // MSG_INDENT_SPACES.
            tempResult = this.checkValidEmail(applicant);
            if (!string.IsNullOrEmpty(tempResult))
            {
                applicantString.AppendLine(tempResult);
            }

            XmlNode dobTag = applicant.SelectSingleNode("DOB");
            if (dobTag != null && !isDate(dobTag.InnerText.Trim()))
            {
                applicantString.AppendLine("    Invalid data for 'DOB': " + dobTag.InnerText.Trim());
            }

            tempResult = this.checkValidGenderForPerson(applicant);
            if (!string.IsNullOrEmpty(tempResult))
            {
                applicantString.AppendLine(MSG_INDENT_SPACES + tempResult);
            }

            tempResult = this.checkValidYearForProspectivePupil(applicant);
            if (!string.IsNullOrEmpty(tempResult))
            {
                applicantString.AppendLine(MSG_INDENT_SPACES + tempResult);
            }

            tempResult = checkValidYearGroupForProspectivePupil(applicant);
            if (!string.IsNullOrEmpty(tempResult))
            {
                applicantString.AppendLine(MSG_INDENT_SPACES + tempResult);
            }

            tempResult = this.checkValidSeasonForProspectivePupil(applicant);
            if (!string.IsNullOrEmpty(tempResult))
            {
                applicantString.AppendLine(MSG_INDENT_SPACES + tempResult);
            }

            // Runs after the separate year, year group and season checks; it only judges whether
            // an intake with admission groups exists for the combination.
            tempResult = this.checkProposedIntakeAgainstAdmissionGroup(applicant);
            if (!string.IsNullOrEmpty(tempResult))
            {
                applicantString.AppendLine(MSG_INDENT_SPACES + tempResult);
            }

            tempResult = checkValidProposedHouseForApplicant(applicant);
            if (!string.IsNullOrEmpty(tempResult))
            {
                applicantString.AppendLine(MSG_INDENT_SPACES + tempResult);
            }
            tempResult = this.checkValidPupilRefForApplicant(applicant);
            if (!string.IsNullOrEmpty(tempResult))
            {
                applicantString.AppendLine(MSG_INDENT_SPACES + tempResult);
            }
            // Basic-details messages come indented and line-ended, hence Append rather than
            // AppendLine.
            tempResult = checkBasicDetailsForApplicants(applicant);
            if (!string.IsNullOrEmpty(tempResult))
            {
                applicantString.Append(tempResult);
            }

            tempResult = checkDietaryNeedsForApplicants(applicant);
            if (!string.IsNullOrEmpty(tempResult))
            {
                applicantString.AppendLine(MSG_INDENT_SPACES + tempResult);
            }

            tempResult = checkMedicalConditionsForApplicants(applicant);
            if (!string.IsNullOrEmpty(tempResult))
            {
                applicantString.AppendLine(MSG_INDENT_SPACES + tempResult);
            }

            tempResult = checkSENHistoryForApplicants(applicant);
            if (!string.IsNullOrEmpty(tempResult))
            {
                applicantString.AppendLine(MSG_INDENT_SPACES + tempResult);
            }

            // Check validity of SchoolHistory Date Tags
            XmlNode EntryDateTag = applicant.SelectSingleNode("CurrentSchool/EntryDate");
            // SelectSingleNode takes the first match, so only the first PreviousSchool's dates are
            // checked; empty dates pass.
            if (EntryDateTag != null && EntryDateTag.InnerText.Trim().Length > 0 && !isDate(EntryDateTag.InnerText.Trim()))
            {
                applicantString.AppendLine("    Invalid data for 'CurrentSchool/EntryDate': " + EntryDateTag.InnerText.Trim());
            }
            XmlNode CurrentLeaveDateTag = applicant.SelectSingleNode("CurrentSchool/LeavingDate");
            if (CurrentLeaveDateTag != null && CurrentLeaveDateTag.InnerText.Trim().Length > 0 && !isDate(CurrentLeaveDateTag.InnerText.Trim()))
            {
                applicantString.AppendLine("    Invalid data for 'CurrentSchool/LeavingDate': " + CurrentLeaveDateTag.InnerText.Trim());
            }
            XmlNode EntryDateHistoryTag = applicant.SelectSingleNode("SchoolHistory/PreviousSchool/EntryDate");
            if (EntryDateHistoryTag != null && EntryDateHistoryTag.InnerText.Trim().Length > 0 && !isDate(EntryDateHistoryTag.InnerText.Trim()))
            {
                applicantString.AppendLine("    Invalid data for 'SchoolHistory/PreviousSchool/EntryDate': " + EntryDateHistoryTag.InnerText.Trim());
            }
            XmlNode LeaveDateHistoryTag = applicant.SelectSingleNode("SchoolHistory/PreviousSchool/LeavingDate");
            if (LeaveDateHistoryTag != null && LeaveDateHistoryTag.InnerText.Trim().Length > 0 && !isDate(LeaveDateHistoryTag.InnerText.Trim()))
            {
                applicantString.AppendLine("    Invalid data for 'SchoolHistory/PreviousSchool/LeavingDate': " + LeaveDateHistoryTag.InnerText.Trim());
            }


            if (applicantString.Length > 0)
            {
                XmlNode surnameTag = applicant.SelectSingleNode("Surname");
                XmlNode forenameTag = applicant.SelectSingleNode("Forename");

                string prefixMessage = string.Format(CultureInfo.CurrentCulture, "Applicant ({0}, {1}){2}",
                    surnameTag != null ? surnameTag.InnerText.Trim() : string.Empty,
                    forenameTag != null ? forenameTag.InnerText.Trim() : string.Empty,
                    Environment.NewLine);

                applicantString.Insert(0, prefixMessage);
            }

            // Added after the heading is inserted, so these messages follow the applicant's block.
            tempResult = this.checkNationalityandPassportDetailsForApplicants(applicant);
            if (!string.IsNullOrEmpty(tempResult))
            {
                applicantString.Append(tempResult);
            }

            return applicantString.ToString();
        }

        /// <summary>
        /// Checks the valid email.
        /// </summary>
        /// <param name="applicant">The applicant.</param>
        /// <returns></returns>
        private string checkValidEmail(XmlNode applicant)
        {
            // checkValidEmail checks HomeEmailAddress and WorkEmailAddress on the given node, one
            // line per failing address; missing or empty addresses add nothing. It serves
            // applicants and contacts.
            if (applicant == null)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            string result = string.Empty;
            result = checkEmail(applicant.SelectSingleNode("HomeEmailAddress"));

            if (!string.IsNullOrEmpty(result))
            {
                sb.AppendLine(result);
            }

            result = checkEmail(applicant.SelectSingleNode("WorkEmailAddress"));
            if (!string.IsNullOrEmpty(result))
            {
                sb.AppendLine(result);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Checks the applicant basic details data.
        /// </summary>
        /// <param name="applicant">The applicant.</param>
        /// <returns></returns>
        private static string checkBasicDetailsForApplicants(XmlNode applicant)
        {
            // checkBasicDetailsForApplicants returns null without BasicDetails; otherwise it
            // checks boarder status, Tier4Appl, ethnicity, languages, medical flag, disabilities,
            // religion and national identity, each message on its own indented line. Here the
            // boarder Active value must be exactly A, while the pupil check ignores case.
            StringBuilder xmlValidationMessage = new StringBuilder();
            if (applicant == null)
            {
                return null;
            }

            XmlNode basicDetails=applicant.SelectSingleNode("BasicDetails");

            if (basicDetails==null)
            {
                return null;
            }
            
            string tempResult = string.Empty;
            XmlNode boarderStatusTag = basicDetails.SelectSingleNode("BoarderStatus");

            if (boarderStatusTag != null)
            {
                string boarderStatusCode = boarderStatusTag.InnerText.Trim();
                if (boarderStatusCode.Length > 0)
                {
                    tempResult = string.Format(CultureInfo.CurrentCulture, "Invalid data for 'BoarderStatus': {0}", boarderStatusCode);
                    boarderStatusCode = boarderStatusCode.ToUpper();
                    if (SYMETRO.Entities.GroupCache.Boarders.Cast<Boarder>().Any(boarder => boarder.Active == "A" && boarder.ShortName.ToUpper() == boarderStatusCode))
                    {
                        tempResult = string.Empty;
                    }
                }

                if (!string.IsNullOrEmpty(tempResult))
                {
                    xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
                }
            }

            tempResult = string.Empty;

            XmlNode tier4Tag = basicDetails.SelectSingleNode("Tier4Appl");

            if (tier4Tag != null)
            {
                string tier4Code = tier4Tag.InnerText.Trim();
                if (tier4Code.Length > 0)
                {
                    tempResult = string.Format(CultureInfo.CurrentCulture, "Invalid data for 'Tier4Appl': {0}", tier4Code);
                    // Tier4Appl accepts T or F in either case; empty passes.
                    if (tier4Code.ToUpper() == "T" || tier4Code.ToUpper() == "F")
                    {
                        tempResult = string.Empty;
                    }
                }

                if (!string.IsNullOrEmpty(tempResult))
                {
                    xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
                }
            }

            tempResult = string.Empty;
            tempResult = checkEthnicityForApplicants(basicDetails);
            if (!string.IsNullOrEmpty(tempResult))
            {
                xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
            }

            // Language messages come indented already, so no extra prefix is added.
            tempResult = checkLangugeForApplicants(basicDetails);
            if (!string.IsNullOrEmpty(tempResult))
            {
                xmlValidationMessage.AppendLine(tempResult);
            }
            tempResult = string.Empty;

            XmlNode medicalFlagTag = basicDetails.SelectSingleNode("MedicalFlag");

            if (medicalFlagTag != null)
            {
                string medicalFlagCode = medicalFlagTag.InnerText.Trim();
                if (medicalFlagCode.Length > 0)
                {
                    tempResult = string.Format(CultureInfo.CurrentCulture, "Invalid data for 'MedicalFlag': {0}", medicalFlagCode);
                    // MedicalFlag follows the same T or F rule, with empty text passing.
                    if (medicalFlagCode.ToUpper() == "T" || medicalFlagCode.ToUpper() == "F")
                    {
                        tempResult = string.Empty;
                    }
                }

                if (!string.IsNullOrEmpty(tempResult))
                {
                    xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
                }
            }
            XmlNode disabilitiesTag = basicDetails.SelectSingleNode("Disabilities");
            
            // A missing Disabilities tag makes the check return null, which adds nothing.
            tempResult = checkDisabilitiesForApplicants(disabilitiesTag);
            if (!string.IsNullOrEmpty(tempResult))
            {
                xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
            }
            XmlNode religionTag = basicDetails.SelectSingleNode("Religion");
            
            tempResult = checkReligionForApplicants(religionTag);
            if (!string.IsNullOrEmpty(tempResult))
            {
                xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
            }
            XmlNode nationalIdTag = basicDetails.SelectSingleNode("NationalId");

            tempResult = checkNationalIdentityForApplicants(nationalIdTag);
            if (!string.IsNullOrEmpty(tempResult))
            {
                xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
            }
            return xmlValidationMessage.ToString();
        }

        /// <summary>
        /// Checks the nationality for applicants.
        /// </summary>
        /// <param name="applicant">The applicant.</param>
        /// <returns></returns>
        private string checkNationalityandPassportDetailsForApplicants(XmlNode applicant)
        {
           // checkNationalityandPassportDetailsForApplicants reads the applicant's Nation element,
           // returning null without it, and validates Nationality against the database list and
           // the passport and visa fields for length and date format.
           StringBuilder xmlValidationMessage = new StringBuilder();
            if (applicant == null)
            {
                return null;
            }

            XmlNode basicDetails = applicant.SelectSingleNode("Nation");

            if (basicDetails == null)
            {
                return null;
            }

            string tempResult = string.Empty;
            // Each applicant with a Nationality tag causes its own database call inside
            // validatenationality.
            tempResult = this.validatenationality(basicDetails);
            if (!string.IsNullOrEmpty(tempResult))
            {
                xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
            }
            if (!string.IsNullOrEmpty(validatefieldlength(basicDetails, "PassportNumber", 50)))
            {
                xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
            }
            if (!string.IsNullOrEmpty(validatefielddate(basicDetails, "IssueDate")))
            {
                xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
            }
            if (!string.IsNullOrEmpty(validatefielddate(basicDetails, "ExpiryDate")))
            {
                xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
            }
            if (!string.IsNullOrEmpty(validatefieldlength(basicDetails, "NameonPassport", 50)))
            {
                xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
            }
            if (!string.IsNullOrEmpty(validatefieldlength(basicDetails, "VisaNumber", 50)))
            {
                xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
            }
            if (!string.IsNullOrEmpty(validatefielddate(basicDetails, "VisaIssueDate")))
            {
                xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
            }
            if (!string.IsNullOrEmpty(validatefielddate(basicDetails, "VisaExpiryDate")))
            {
                xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
            }
            return xmlValidationMessage.ToString();
        }

        /// <summary>
        /// check validation of applicant medical details xml.
        /// </summary>
        /// <param name="applicant">The applciant.</param>
        /// <returns></returns>
        private string checkMedicalDetailsForApplicants(XmlNode applicant)
        {
            StringBuilder xmlValidationMessage = new StringBuilder();
            if (applicant == null)
            {
                return null;
            }

            XmlNode parentNode = applicant.SelectSingleNode("Medical");

            if (parentNode == null)
            {
                return null;
            }

            string tempResult = string.Empty;
            if (!string.IsNullOrEmpty(validatefieldlength(parentNode, "MedicalNotes", 250)))
            {
                xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
            }
            return xmlValidationMessage.ToString();
        }

        /// <summary>
        /// check validity of nationality xml.
        /// </summary>
        /// <param name="parentNode">Parent Node.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "nationalityTag")]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.sta_pix_get_all_nationality")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string validatenationality(XmlNode parentNode)
        {
            // validatenationality runs the nationality procedure on every call and compares each
            // row's Description with the Nationality text ignoring case. Empty text is not exempt:
            // it passes only if some description is empty, otherwise it is reported. A missing
            // Nationality tag passes without a database call.
            string validationMessage = string.Empty;
            XmlNode nationalityTag = parentNode.SelectSingleNode("Nationality");
            if (nationalityTag != null)
            {
                string nationalitytag = nationalityTag.InnerText.Trim();

                // Get all Nationalitys and validate the Natinality field.
                IDbCommand command = this.createDatabaseCommandFromAttribute();

                command.CommandType = CommandType.StoredProcedure;

                DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(command);
                bool result = false;
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    if (((string)row["Description"]).ToUpper() == nationalitytag.ToUpper())
                    {
                        result = true;
                    }
                }

                if (!result)
                {
                    validationMessage = "Invalid data for 'Nationality': " + nationalitytag;
                }
            }
            return validationMessage;
        }

        /// <summary>
        /// validatefieldlength reports a tag whose trimmed text is longer than expectedLength; with
        /// 50, a 51-character passport number fails and one of 50 passes. A missing tag passes.
        /// </summary>
        private static string validatefieldlength(XmlNode parentNode, string nodeString, int expectedLength)
        {
            string validationMessage = string.Empty;
            XmlNode tagName = parentNode.SelectSingleNode(nodeString);
            if (tagName != null)
            {
                string tagString = tagName.InnerText.Trim();
                if (tagString.Length > expectedLength)
                {
                    validationMessage = "Invalid data for '" + nodeString + "': " + tagString;
                }
            }
            return validationMessage;
        }

        /// <summary>
        /// validatefielddate parses with the current culture but, unlike isDate, applies no
        /// database date range.
        /// </summary>
        private static string validatefielddate(XmlNode parentNode, string nodeString)
        {
            string validationMessage = string.Empty;

            XmlNode tagName = parentNode.SelectSingleNode(nodeString);
            if (tagName != null)
            {
                string tagString = tagName.InnerText.Trim();
                // Text that is not a date is reported as invalid data; an empty tag passes.
                DateTime dt;
                if (tagString.Length > 0 && !DateTime.TryParse(tagString, out dt))
                {
                    validationMessage = "Invalid data for '" + nodeString + "': " + tagString;
                }
            }
            return validationMessage;
        }

        /// <summary>
        /// checks the xml validity for language.
        /// </summary>
        /// <param name="basicDetails"></param>
        /// <returns></returns>
        private static string checkLangugeForApplicants(XmlNode basicDetails)
        {
            // checkLangugeForApplicants checks each Languages/Type entry with a non-blank
            // Language: LanguageType F looks it up among active mother tongues, H among active
            // languages, ignoring case, and any other type is reported. At most one home and one
            // first language are allowed; the counts include invalid entries, so two F entries
            // trigger the limit message even if one is unknown.
            StringBuilder xmlValidationMessage = new StringBuilder();
            string tempResult = string.Empty;
            int homeLangCount = 0;
            int firstLangCount = 0;
            XmlNodeList xmlNodeList = basicDetails.SelectNodes("Languages/Type");
            foreach (XmlNode xmlNodeListTag in xmlNodeList)
            {
                XmlNode languageTag = xmlNodeListTag.SelectSingleNode("Language");
                if (languageTag != null)
                {
                    string language = languageTag.InnerText.Trim();

                    if (language.Length > 0)
                    {
                        XmlNode languageTypeTag = xmlNodeListTag.SelectSingleNode("LanguageType");
                       
                        if (languageTypeTag == null)
                        {
                            tempResult = "Missing tag: LanguageType";
                        }
                        else
                        {
                            string languageTypeTemp = languageTypeTag.InnerText.Trim().ToUpper();
                            language = language.ToUpper();
                            if (string.IsNullOrEmpty(languageTypeTemp))
                            {
                                tempResult = "Missing tag: LanguageType";
                            }
                            else if (languageTypeTemp == "F")
                            {
                                tempResult = "Invalid data for 'First Language': " + language;

                                firstLangCount = firstLangCount + 1;
                                if (SYMETRO.Entities.GroupCache.DRAVITECMotherTongues.Cast<DRAVITECMotherTongue>().Any(mt => mt.Active == "A" && mt.ShortName.ToUpper() == language.ToUpper()))
                                {
                                    tempResult = string.Empty;
                                }
                            }
                            else if (languageTypeTemp == "H")
                            {
                                tempResult = "Invalid data for 'Home Language': " + language;

                                homeLangCount = homeLangCount + 1;
                                if (SYMETRO.Entities.GroupCache.Languages.Cast<Language>().Any(l => l.Active == "A" && l.ShortName.ToUpper() == language))
                                {
                                    tempResult = string.Empty;
                                }
                            }
                            else
                            {
                                tempResult = "Invalid data for 'LanguageType': " + languageTypeTemp;
                            }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(tempResult))
                {
                    xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
                }
            }

            if (homeLangCount > 1 || firstLangCount > 1)
            {
                xmlValidationMessage.AppendLine("    Cannot specify more than 1 Home Language or First Language");
            }

            return xmlValidationMessage.ToString();
        }

        /// <summary>
        /// checks the xml validity for disabilities.
        /// </summary>
        /// <param name="disabilities"></param>
        /// <returns></returns>
        private static string checkDisabilitiesForApplicants(XmlNode disabilities)
        {
           
            // checkDisabilitiesForApplicants returns the first disability whose text matches no
            // student disability code, ignoring case; blank entries pass, and checking stops at
            // the first failure.
            if (disabilities == null)
            {
                return null;
            }
            string xmlValidationMessage = string.Empty;
            XmlNodeList xmlNodeList = disabilities.SelectNodes("Disability");
            if (xmlNodeList == null)
            {
                xmlValidationMessage = "Invalid data for 'Disability'";
                return xmlValidationMessage;
            }
            foreach (XmlNode disabilityNode in xmlNodeList)
            {
                if (disabilityNode == null)
                {
                    xmlValidationMessage = "Invalid data for 'Disability'";
                    break;
                }
                string disability = disabilityNode.InnerText.Trim();
                if (!string.IsNullOrEmpty(disability))
                {
                    xmlValidationMessage = "Invalid data for 'Disability': " + disability;
                    disability = disability.ToUpper();
                    if (SYMETRO.Entities.StudentCache.StudentDisaibilities.Cast<LookupType>().Any(sDis => sDis.Code.ToUpper() == disability))
                    {
                        xmlValidationMessage = string.Empty;
                    }
                }
                if (!string.IsNullOrEmpty(xmlValidationMessage))
                {
                   return xmlValidationMessage;
                }
            }
            return xmlValidationMessage;
        }

        /// <summary>
        /// checks the xml validity for Religion.
        /// </summary>
        /// <param name="religion"></param>
        /// <returns></returns>
        private static string checkReligionForApplicants(XmlNode religion)
        {
            // A missing religion gives null; non-empty text must equal an active religion's short
            // name ignoring case, and empty text passes.
            if (religion == null)
            {
                return null;
            }
            string xmlValidationMessage = string.Empty;

            if (religion == null )
            {
                xmlValidationMessage = "Invalid data for 'Religion'";
            }
            string religionString = religion.InnerText.Trim();
            if (!string.IsNullOrEmpty(religionString))
            {
                xmlValidationMessage = "Invalid data for 'Religion': " + religionString;
                religionString = religionString.ToUpper();
                if (SYMETRO.Entities.GroupCache.Religions.Cast<Religion>().Any(l => l.Active == "A" && l.ShortName.ToUpper() == religionString.ToUpper()))
                {
                    xmlValidationMessage = string.Empty;
                }
            }
            if (!string.IsNullOrEmpty(xmlValidationMessage))
            {
                return xmlValidationMessage;
            }
            return xmlValidationMessage;
        }

        /// <summary>
        /// checks the xml validity for NationalIdentity.
        /// </summary>
        /// <param name="nationalIdentity"></param>
        /// <returns></returns>
        private static string checkNationalIdentityForApplicants(XmlNode nationalIdentity)
        {

            // National identity must equal the code of an entry whose Active is true, ignoring
            // case; missing or empty passes.
            if (nationalIdentity == null)
            {
              return null;
            }
            string xmlValidationMessage = string.Empty;

            if (nationalIdentity == null)
            {
                xmlValidationMessage = "Invalid data for 'National Identity'";
            }
            string niString = nationalIdentity.InnerText.Trim();
            if (!string.IsNullOrEmpty(niString))
            {
                xmlValidationMessage = "Invalid data for 'National Identity': " + niString;
                niString = niString.ToUpper();
              if (SYMETRO.Entities.StudentCache.NationalIdentitys.Cast<NationalIdentity>().Any(l => l.Active == true && l.Code.ToUpper() == niString.ToUpper()))
                {
                    xmlValidationMessage = string.Empty;
                }
            }
            if (!string.IsNullOrEmpty(xmlValidationMessage))
            {
                return xmlValidationMessage;
            }
            return xmlValidationMessage;
        }

        /// <summary>
        /// Checks the dietary needs for applicants.
        /// </summary>
        /// <param name="applicant">The applicant.</param>
        /// <returns></returns>
        private static string checkDietaryNeedsForApplicants(XmlNode applicant)
        {
            // checkDietaryNeedsForApplicants reports every non-blank DietaryNeed that matches no
            // active dietary need short name, ignoring case, joined by semicolons, as in Invalid
            // data for 'DietaryNeed': X; Invalid data for 'DietaryNeed': Y.
            if (applicant == null)
            {
                return null;
            }

            XmlNode dietaryNeedsTag = applicant.SelectSingleNode("DietaryNeeds");

            if (dietaryNeedsTag == null)
            {
                return null;
            }

            string xmlValidationMessage = string.Empty;

            XmlNodeList xmlNodeList = dietaryNeedsTag.SelectNodes("DietaryNeed");
            if (xmlNodeList == null)
            {
                xmlValidationMessage = "Invalid data for 'DietaryNeed'";
                return xmlValidationMessage;
            }
            foreach (XmlNode dietaryNeedTag in xmlNodeList)
            {
                if (!string.IsNullOrEmpty(dietaryNeedTag.InnerText.Trim()))
                {
                    string dietaryNeed = dietaryNeedTag.InnerText.Trim().ToUpper();                                
                    bool valid = SYMETRO.Entities.GroupCache.DietaryNeeds.Cast<DietaryNeed>().Any(dNeed => dNeed.Active == "A" && dNeed.ShortName.ToUpper() == dietaryNeed);

                    if (!valid)
                    {
                        if (xmlValidationMessage != string.Empty)
                        {
                            xmlValidationMessage += "; ";
                        }
                        xmlValidationMessage = xmlValidationMessage + "Invalid data for 'DietaryNeed': " +
                                               dietaryNeedTag.InnerText.Trim();
                    }
                }
            }
            return xmlValidationMessage;
        }

        /// <summary>
        /// Checks the medical conditions for applicants.
        /// </summary>
        /// <param name="applicant">The applicant.</param>
        /// <returns></returns>
        private static string checkMedicalConditionsForApplicants(XmlNode applicant)
        {
            // Medical/Conditions entries must equal an active condition's description ignoring
            // case; each invalid entry replaces the message, so the last invalid one is reported,
            // and blank entries pass.
            string xmlValidationMessage = string.Empty;

            if (applicant == null)
            {
                return null;
            }

            XmlNode conditionsTag = applicant.SelectSingleNode("./Medical/Conditions");
            if (conditionsTag == null)
            {
                return null;
            }
            XmlNodeList xmlNodeList = conditionsTag.SelectNodes("Condition");

            if (xmlNodeList == null)
            {
                xmlValidationMessage = "Invalid data for 'Condition'";
                return xmlValidationMessage;
            }

            foreach (XmlNode conditionTag in xmlNodeList)
            {
                if (!string.IsNullOrEmpty(conditionTag.InnerText.Trim()))
                {
                    string condition = conditionTag.InnerText.Trim().ToUpper();
                    bool valid = SYMETRO.Entities.LookupCache.MedicalConditions.Cast<MedicalCondition>().Any(c => c.Active && c.Description.ToUpper() == condition);

                    if (!valid)
                    {
                        xmlValidationMessage = "Invalid data for 'Condition': " + conditionTag.InnerText.Trim();
                    }
                }
            }
            return xmlValidationMessage;
        }

        /// <summary>
        /// Checks the SEN history for applicants.
        /// </summary>
        /// <param name="applicant">The applicant.</param>
        /// <returns></returns>
        private static string checkSENHistoryForApplicants(XmlNode applicant)
        {
            // checkSENHistoryForApplicants returns null without SENHistory. Each SEN must have an
            // SENStatus tag whose text, even if empty, equals an active status short name ignoring
            // case; then each SENNeed under SENNeeds must have an SENType matching an active need
            // type code. The first failure is returned; without SENNeeds the result is null.
            if (applicant == null)
            {
                return null;
            }

            XmlNode SENHistoryTag = applicant.SelectSingleNode("SENHistory");

            if (SENHistoryTag == null)
            {
                return null;
            }

            string xmlValidationMessage = string.Empty;

            XmlNodeList xmlSENNodeList = SENHistoryTag.SelectNodes("SEN");
            if (xmlSENNodeList == null)
            {
                xmlValidationMessage = "Invalid data for 'SEN'";
                return xmlValidationMessage;
            }
            foreach (XmlNode SENNodeTag in xmlSENNodeList)
            {
                XmlNode SENStatusTag = SENNodeTag.SelectSingleNode("SENStatus");

                if (SENStatusTag == null)
                {
                    xmlValidationMessage = "Invalid data for 'SENStatus'";
                    return xmlValidationMessage;
                }
                string senStatusCode = SENStatusTag.InnerText.Trim();

                xmlValidationMessage = "Invalid data for 'SENStatus': " + senStatusCode;
                senStatusCode = senStatusCode.ToUpper();
                if (SYMETRO.Entities.GroupCache.SENStatuses.Cast<SENStatus>().Any(type => type.Active == "A" && type.ShortName.ToUpper() == senStatusCode))
                {
                    xmlValidationMessage = string.Empty;
                }

                if (!string.IsNullOrEmpty(xmlValidationMessage))
                {
                    return xmlValidationMessage;
                }
            }

            XmlNode SENNeedsTag = applicant.SelectSingleNode("SENHistory/SENNeeds");

            if (SENNeedsTag == null)
            {
                return null;
            }

            XmlNodeList xmlSENNeedNodeList = SENNeedsTag.SelectNodes("SENNeed");

            if (xmlSENNeedNodeList == null)
            {
                xmlValidationMessage = "Invalid data for 'SENNeed'";
                return xmlValidationMessage;
            }
            foreach (XmlNode SENNeedNode in xmlSENNeedNodeList)
            {
                XmlNode SENTypeTag = SENNeedNode.SelectSingleNode("SENType");

                if (SENTypeTag == null)
                {
                    xmlValidationMessage = "Invalid data for 'SENType'";
                    return xmlValidationMessage;
                }

                string senTypeCode = SENTypeTag.InnerText.Trim();

                xmlValidationMessage = "Invalid data for 'SENType': " + senTypeCode;
                senTypeCode = senTypeCode.ToUpper();
                if (SENCache.SENNeedTypes.Cast<SENNeedType>().Any(need => need.Active && need.Code.ToUpper() == senTypeCode))
                {
                    xmlValidationMessage = string.Empty;
                }

                if (!string.IsNullOrEmpty(xmlValidationMessage))
                {
                    return xmlValidationMessage;
                }
            }
            return xmlValidationMessage;
        }

        /// <summary>
        /// Checks the ethnicity for applicants.
        /// </summary>
        /// <param name="basicDetails">The basic details.</param>
        /// <returns></returns>
        private static string checkEthnicityForApplicants(XmlNode basicDetails)
        {
            // checkEthnicityForApplicants ignores a missing or blank Ethnicity. With a value
            // present, EthnicitySource must have text; then the ethnicity must match an active
            // short name, then the source an active data source short name, both ignoring case,
            // and the first failure is returned.
            if (basicDetails == null)
            {
                return null;
            }
            XmlNode ethnicity = basicDetails.SelectSingleNode("Ethnicity");
            if (ethnicity == null)
            {
                return null;
            }
            string xmlValidationMessage = string.Empty;

            if (ethnicity.InnerText.Trim().Length == 0)
            {
                return null;
            }

            XmlNode ethnicitySource = basicDetails.SelectSingleNode("EthnicitySource");
            if (ethnicitySource == null || ethnicitySource.InnerText.Trim() == "")
            {
                xmlValidationMessage = "Invalid data for 'EthnicitySource': " + (ethnicitySource != null ? ethnicitySource.InnerText.Trim() : string.Empty);
                return xmlValidationMessage;
            }

            string ethnicityCode = ethnicity.InnerText.Trim();

            if (ethnicityCode.Length > 0)
            {
                xmlValidationMessage = "Invalid data for 'Ethnicity': " + ethnicityCode;
                ethnicityCode = ethnicityCode.ToUpper();
                if (SYMETRO.Entities.GroupCache.Ethnicities.Cast<Ethnicity>().Any(eth => eth.Active == "A" && eth.ShortName.ToUpper() == ethnicityCode))
                {
                    xmlValidationMessage = string.Empty;
                }

                if (!string.IsNullOrEmpty(xmlValidationMessage))
                {
                    return xmlValidationMessage;
                }
            }

            xmlValidationMessage = string.Empty;

            string ethnicitySourceCode = ethnicitySource.InnerText.Trim();

            if (ethnicitySourceCode.Length > 0)
            {
                xmlValidationMessage = "Invalid data for 'Ethnicity Source Code': " + ethnicitySourceCode;
                ethnicitySourceCode = ethnicitySourceCode.ToUpper();
                if (SYMETRO.Entities.GroupCache.EthnicDataSources.Cast<EthnicDataSource>().Any(ethDS => ethDS.Active == "A" && ethDS.ShortName.ToUpper() == ethnicitySourceCode))
                {
                    xmlValidationMessage = string.Empty;
                }

                if (!string.IsNullOrEmpty(xmlValidationMessage))
                {
                    return xmlValidationMessage;
                }
            }

            return xmlValidationMessage;
        }

        /// <summary>
        /// Checks the valid data for applicant contacts.
        /// </summary>
        /// <param name="applicantContacts">The applicant contacts.</param>
        /// <returns></returns>
        private string checkValidDataForApplicantContacts(XmlNode applicantContacts)
        {
            // checkValidDataForApplicantContacts checks each child of Contacts and emits one block
            // per failing contact, headed Contact (surname, forename) and followed by a blank
            // line. Surname must have text, and title, e-mails, DOB, relationship, occupation,
            // responsibility, AddressAsPupil, payment date, fees type, payer details and AUDDIS
            // are checked where present. xmlValidationMessage is cleared after each block so
            // messages do not carry to the next contact.
            StringBuilder xmlValidationMessage = new StringBuilder();
            StringBuilder localMessageString = new StringBuilder();
            if (applicantContacts != null)
            {
                foreach (XmlNode contact in applicantContacts.ChildNodes)
                {
                    string tempResult = string.Empty;

                    XmlNode surnameTag = contact.SelectSingleNode("Surname");

                    if (surnameTag != null)
                    {
                        if (string.IsNullOrEmpty(surnameTag.InnerText.Trim()))
                        {
                            tempResult = "Missing data for Surname. ";
                            xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
                        }
                    }
                    else
                    {
                        tempResult = "Missing tag: Surname. ";
                        xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
                    }

                    tempResult = checkValidTitleForPerson(contact);
                    if (!string.IsNullOrEmpty(tempResult))
                    {
                        xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
                    }

                    tempResult = this.checkValidEmail(contact);
                    if (!string.IsNullOrEmpty(tempResult))
                    {
                        xmlValidationMessage.AppendLine(tempResult.TrimEnd());
                    }

                    XmlNode dobTag = contact.SelectSingleNode("DOB");
                    if (dobTag != null && !isDate(dobTag.InnerText.Trim()))
                    {
                        xmlValidationMessage.AppendLine("    Invalid data for 'DOB': " + dobTag.InnerText.Trim());
                    }


                    XmlNode GenderTag = contact.SelectSingleNode("Gender");
                    // Gender is checked only when the tag exists, so a contact, unlike a pupil,
                    // may omit it.
                    if (GenderTag != null)
                    {
                        tempResult = this.checkValidGenderForPerson(contact);
                        if (!string.IsNullOrEmpty(tempResult))
                            {
                                xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
                            }
                    }

                    tempResult = checkValidRelationshipForEnquirer(contact);
                    if (!string.IsNullOrEmpty(tempResult))
                    {
                        xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
                    }

                    tempResult =string.Empty;
                    XmlNode OccupationTag = contact.SelectSingleNode("Occupation");
                    if (OccupationTag != null)
                    {
                        string occupation = OccupationTag.InnerText.Trim();
                        if (occupation.Length > 0)
                        {
                            tempResult = "Invalid data for 'Occupation': " + occupation;
                            occupation = occupation.ToUpper();
                            // When the occupation cache is null, every non-empty occupation is
                            // reported; otherwise it must equal an active occupation's code
                            // ignoring case.
                            if (SYMETRO.Entities.ContactCache.Occupations != null)
                            {
                                if (SYMETRO.Entities.ContactCache.Occupations.Cast<Occupation>().Any(occ => occ.Code.ToUpper() == occupation && occ.Active))
                                {
                                    tempResult = string.Empty;
                                }
                            }
                        }
                       
                        if (!string.IsNullOrEmpty(tempResult))
                        {
                            xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult);
                        }

                    }

                    XmlNode ResponsibilityTag = contact.SelectSingleNode("Responsibility");
                    if (ResponsibilityTag != null)
                    {
                        string responsibilityTemp = ResponsibilityTag.InnerText.Trim();
                        // Responsibility, and AddressAsPupil below, accept T or F in either case,
                        // or empty text.
                        if (responsibilityTemp.Length > 0 && responsibilityTemp.ToUpper() != "T" && responsibilityTemp.ToUpper() != "F")
                        {
                            xmlValidationMessage.AppendLine("    Invalid data for 'Responsibility': " + responsibilityTemp);
                        }
                    }

                    // check for valid AddressAsPupil tag value 
                    XmlNode AddressAsPupilTag = contact.SelectSingleNode("Address/AddressAsPupil");
                    if (AddressAsPupilTag != null)
                    {
                        string addressAsPupilTemp = AddressAsPupilTag.InnerText.Trim();
                        if ((addressAsPupilTemp.Length > 0) && (addressAsPupilTemp.ToUpper() != "T" && addressAsPupilTemp.ToUpper() != "F"))
                        {
                            xmlValidationMessage.AppendLine("    Invalid data for 'AddressAsPupil': " + addressAsPupilTemp);
                        }
                    }


                    // check for valid payment date tag value
                    XmlNode PaymentDateTag = contact.SelectSingleNode("Fees/PaymentDate");

                    // isDate passes empty text, so only unparseable or out-of-range payment dates
                    // are reported.
                    if (PaymentDateTag != null && !isDate(PaymentDateTag.InnerText.Trim()))
                    {
                        xmlValidationMessage.AppendLine("    Invalid data for 'Payment Date': " + PaymentDateTag.InnerText.Trim());
                    }


                    // check for valid fees/type tag value
                    XmlNode ContactFeesTypeTag = contact.SelectSingleNode("Fees/Type");
                    if (ContactFeesTypeTag != null)
                    {
                        string feeType = ContactFeesTypeTag.InnerText.Trim();
                        // Fees/Type must equal one of the two payment type names loaded by
                        // populateGroupsForIntake, ignoring case; empty passes.
                        if (feeType.Length > 0 && feeType.ToUpper() != this.m_FeesPaymentType.ToUpper() && feeType.ToUpper() != this.m_FeesPaymenttype_reg.ToUpper())
                        {
                            xmlValidationMessage.AppendLine("    Invalid data for 'Fees/Type': " + feeType);
                        }
                    }
                    // check for valid PayerDetails Tags

                    tempResult = checkValidPayerDetailsForContact(contact.SelectSingleNode("PayerDetails"));

                    if (!string.IsNullOrEmpty(tempResult))
                    {
                           // One indent goes in front of the whole payer block, matching the
                           // unindented first line from checkValidPayerDetailsForContact.
                           xmlValidationMessage.AppendLine(MSG_INDENT_SPACES + tempResult.TrimEnd()); 
                    }

                    //check for valid Bank AUDDIS tag value
                   
                    XmlNode ContactAuddisTag = contact.SelectSingleNode("Bank/Auddis");

                    if (ContactAuddisTag != null)
                    {
                        string Auddis = ContactAuddisTag.InnerText.Trim();
                        // AUDDIS accepts Sent or Not Sent, compared with the current culture
                        // ignoring case, or empty text.
                        if (Auddis.Length > 0 && string.Compare(Auddis, "Sent", StringComparison.CurrentCultureIgnoreCase) != 0 && string.Compare(Auddis, "Not Sent", StringComparison.CurrentCultureIgnoreCase) != 0)
                        {
                            xmlValidationMessage.AppendLine("    Invalid data for 'AUDDIS': " + Auddis);
                        }
                    }

                    if (xmlValidationMessage.Length > 0)
                    {
                        StringBuilder contactNamePrefix = new StringBuilder();
                        XmlNode contactSurnameTag = contact.SelectSingleNode("Surname");
                        XmlNode forenameTag = contact.SelectSingleNode("Forename");
                        contactNamePrefix.Insert(0, string.Format(CultureInfo.CurrentCulture, "Contact ({0}, {1})", (contactSurnameTag != null ? contactSurnameTag.InnerText.Trim() : string.Empty), (forenameTag != null ? forenameTag.InnerText.Trim() : string.Empty)));
                        // TrimEnd drops the last message's line break before the block's own, and
                        // the extra NewLine leaves a blank line between contacts.
                        localMessageString.AppendLine(contactNamePrefix.ToString() + Environment.NewLine + xmlValidationMessage.ToString().TrimEnd() + Environment.NewLine);
                        xmlValidationMessage.Clear();
                    }
                }  
            }

            return localMessageString.ToString();
        }

        /// <summary>
        /// Gets all the application matches collection into an XMl collection for saving purpose
        /// </summary>
        /// <param name="applications"></param>
        /// <returns></returns>
        private string GetXMLForSavingFromXmlDocument(ImportAIFApplicationCollection applications)
        {
            // GetXMLForSavingFromXmlDocument copies, for each enabled application in collection
            // order, the inner XML of the file node whose ApplicationID maps through
            // applicationIDs to the same integer as ImportApplicationID. Each copy goes inside a
            // new Application element, so attributes on the original element are not carried.
            // Disabled or unpaired applications are left out, and without an ApplicationCollection
            // the result is an empty collection element.
            XmlNode applicationCollection = this.XmlImportDocument.DocumentElement["ApplicationCollection"];
            StringBuilder xml = new StringBuilder();
            xml.Append("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>");
            xml.Append("<ApplicationCollection>");

            if (applicationCollection != null)
            {
                // //Application searches the whole document from its root, not just this
                // collection.
                XmlNodeList applicationsNodeList = applicationCollection.SelectNodes("//Application");

                if (applicationsNodeList != null && applicationsNodeList.Count > 0)
                {
                    foreach (ImportAIFApplication application in applications)
                    {
                        if (application.Enabled)
                        {
                            // Find matching Application node in Document
                            foreach (XmlNode applicationNode in applicationsNodeList)
                            {
                                XmlNode applicationIdNode = applicationNode.SelectSingleNode("ApplicationID");

                                if (applicationIdNode == null)
                                {
                                    continue;
                                }

                                string applicationId = applicationIdNode.InnerText.Trim();

                                int refID;
                                // The lookup uses the trimmed ID text, so only IDs that parsed
                                // during validation can be paired; the integer comparison ties the
                                // file node to the imported record.
                                if (this.applicationIDs.TryGetValue(applicationId, out refID) && refID == application.ImportApplicationID)
                                {
                                    xml.Append("<Application>");
                                    xml.Append(applicationNode.InnerXml);
                                    xml.Append("</Application>");
                                    // Stops at the first node pairing this application, so a
                                    // repeated ID contributes one copy.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            xml.Append("</ApplicationCollection>");

            return xml.ToString();
        }

        /// <summary>
        /// Gets all the enquiry matches collection into an XMl collection for saving purpose
        /// </summary>
        /// <param name="enquirys"></param>
        /// <returns></returns>
        private string GetXMLForEnquirySavingFromXmlDocument(ImportEnquiryCollection enquirys)
        {
            // GetXMLForEnquirySavingFromXmlDocument builds the enquiry counterpart: for each
            // enabled enquiry it copies the inner XML of the file Enquiry whose trimmed EnquiryID
            // is in enquiryIDs and whose stored node's text converts to ImportEnquiryID, wrapped
            // in a new Enquiry element.
            XmlNode enquiryCollection = this.XmlImportDocument.DocumentElement["EnquiryCollection"];
            StringBuilder xml = new StringBuilder();
            xml.Append("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>");
            xml.Append("<EnquiryCollection>");

            if (enquiryCollection != null)
            {
                XmlNodeList enquiryNodeList = enquiryCollection.SelectNodes("//Enquiry");

                if (enquiryNodeList != null && enquiryNodeList.Count > 0)
                {
                    foreach (ImportEnquiry enquiry in enquirys)
                    {
                        if (enquiry.Enabled)
                        {
                            // Find matching Enquiry node in Document
                            foreach (XmlNode enquiryNode in enquiryNodeList)
                            {
                                XmlNode enquiryIDNode = enquiryNode.SelectSingleNode("EnquiryID");

                                if (enquiryIDNode == null)
                                {
                                    continue;
                                }

                                string enquiryID = enquiryIDNode.InnerText.Trim();
                                
                                XmlNode idNode;
                                // The stored node's text is converted as it is; Convert.ToInt32
                                // allows surrounding whitespace, and text that is not a number
                                // throws out of this method into SaveImportedEnquiries, which
                                // catches it.
                                if (this.enquiryIDs.TryGetValue(enquiryID, out idNode) && Convert.ToInt32(idNode.InnerText) == enquiry.ImportEnquiryID)
                                {
                                    xml.Append("<Enquiry>");
                                    xml.Append(enquiryNode.InnerXml);
                                    xml.Append("</Enquiry>");
                                    break;
                                }
                            }
                        }
                    }
                }
            }


            xml.Append("</EnquiryCollection>");

            return xml.ToString();
        }

        #region Abstract Collection getters...

        /// <summary>
        /// Gets the admission groups.
        /// </summary>
        /// <returns>Admission Groups</returns>
        private AbstractCollection GetAdmissionGroups()
        {
            // Copies the admission groups into a new AbstractCollection, so callers can change the
            // copy without affecting m_AdmissionGroups.
            AbstractCollection admissionGroups = new AbstractCollection();

            foreach (AdmissionGroup admissionGroup in this.m_AdmissionGroups)
			{
				admissionGroups.Add(admissionGroup);
			}
			
			return admissionGroups;
		}

        /// <summary>
        /// Gets the admission years.
        /// </summary>
        /// <returns>Admission Years</returns>
		private AbstractCollection GetAdmissionYears()
		{ 
			// Returns the field itself, typed as AbstractCollection; it is null until
			// populateGroupsForIntake has run.
			return this.m_AdmissionYears;
		}
        /// <summary>
        /// Gets the admission seasons.
        /// </summary>
        /// <returns>Admission Seasons</returns>
        private AbstractCollection GetAdmissionSeasons()
        {
            return this.m_AdmissionSeasons;
        }
        /// <summary>
        /// Gets the admission policies.
        /// </summary>
        /// <returns>Admission Policies</returns>
        private AbstractCollection GetAdmissionPolicies()
		{ 
			// Copies the loaded policies into a new AbstractCollection on each call.
			AbstractCollection admissionPolicies = new AbstractCollection();

			foreach (AdmissionsPolicy admissionPolicy in this.m_Policies)
			{
				admissionPolicies.Add(admissionPolicy);
			}
			
			return admissionPolicies;
		}

        /// <summary>
        /// Gets the year groups.
        /// </summary>
        /// <returns>Year Groups</returns>
        private AbstractCollection GetYearGroups()
        {
            // Reads the year groups from the entity group cache rather than from the intake
            // procedure.
            return SYMETRO.Entities.GroupCache.YearGroups;
        }

        /// <summary>
        /// Gets the intake groups.
        /// </summary>
        /// <returns>Intake Groups</returns>
        private AbstractCollection GetIntakeGroups()
        {
            // Copies the intake groups into a new AbstractCollection on each call.
            AbstractCollection intakeGroups = new AbstractCollection();

            foreach (IntakeGroup intakeGroup in this.m_IntakeGroups)
			{
				intakeGroups.Add(intakeGroup);
			}

            return intakeGroups;
        }
        #endregion

		/// <summary>
		/// This method populates the Local Variables
		/// </summary>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.adm_pix_GroupsForIntake_Populate")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void populateGroupsForIntake()
		{
			// Retrieve Results
			IDbCommand command = this.createDatabaseCommandFromAttribute();
			// populateGroupsForIntake reads seven result tables: admission years, seasons,
			// policies, intake groups, admission groups, and two single-value tables holding
			// payment type names. Years, seasons and policies are assigned before IntakeGroups is
			// built because its delegates return these fields when called.
			command.CommandType = CommandType.StoredProcedure;

			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(command);

			this.m_AdmissionYears = new AdmissionYears(ds.Tables[0]); 
            this.m_AdmissionSeasons = new Seasons(ds.Tables[1]); 
			this.m_Policies = new AdmissionsPolicyCollection(ds.Tables[2]); 

			// The delegates pass getter methods instead of collections, so IntakeGroups reads the
			// fields as they are at the moment it asks.
			this.m_IntakeGroups = new IntakeGroups
				(
				new AbstractCollectionReference(this.GetAdmissionYears),
                new AbstractCollectionReference(this.GetAdmissionSeasons),
				new AbstractCollectionReference(this.GetYearGroups)
                , new AbstractCollectionReference(this.GetAdmissionPolicies)
				);
		
			// Populated from table 3 and then sorted; the admission groups of table 4 are linked
			// to these intake groups below.
			this.m_IntakeGroups.Populate(ds.Tables[3]);
			this.m_IntakeGroups.Sort(); // String Sort

			this.m_AdmissionGroups = new AdmissionGroups(ds.Tables[4]);
			this.m_AdmissionGroups.Sort(); // String Sort

			// Join Admission groups to intake groups
			if (this.m_IntakeGroups.Count > 0 && this.m_AdmissionGroups.Count > 0)
			{
				// Every admission group whose IntakeGroupID equals an intake group's ID is added
				// to that group's AdmissionGroups; checkProposedIntakeAgainstAdmissionGroup
				// depends on these links.
				foreach(IntakeGroup currentIntakeGroup in this.m_IntakeGroups)
				{
					foreach (AdmissionGroup currentAdmissionGroup in this.m_AdmissionGroups)
					{
						if (currentAdmissionGroup.IntakeGroupID == currentIntakeGroup.ID)
						{
							currentIntakeGroup.AdmissionGroups.Add(currentAdmissionGroup);
						}
					}
				}
			}
            // Only the first cell of the first row of tables 5 and 6 is read, giving the two
            // payment type names that contact Fees/Type is checked against.
            this.m_FeesPaymentType = ds.Tables[5].Rows[0][0].ToString();
            this.m_FeesPaymenttype_reg = ds.Tables[6].Rows[0][0].ToString();
		}

        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.adm_pix_VisitTypes_Populate")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void populatevisitTypes()
		{
			// Retrieve Results
			IDbCommand command = this.createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(command);

			// Visit types are loaded once per instance and used by checkValidDataForVisits.
			this.m_VisitTypes = new VisitTypes(); 
			this.m_VisitTypes.Populate(ds.Tables[0]); 
		}

        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.adm_pix_ConcessionTypes_Populate")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void populateConcessionTypes()
        {
            // Retrieve Results
            IDbCommand command = this.createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;

            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(command);

            // Concession types feed checkValidDataForConcessions.
            this.m_ConcessionTypes = new ConcessionsTypes();
            this.m_ConcessionTypes.Populate(ds.Tables[0]);
        }

        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.adm_pix_ApplicationSubjects_Populate")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void populateApplicationSubjects()
        {
            // Retrieve Results
            IDbCommand command = this.createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;

            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(command);

            // Subjects are created for the AdmissionFeedback domain and filled from the procedure;
            // checkValidDataForApplicationSubjects reads their Value.
            this.m_Subjects = new ApplicationSubjects(InformationDomainEnum.AdmissionFeedback);
            this.m_Subjects.Populate(ds.Tables[0]);
        }
        /// <summary>
        /// Checks the year, year group and season should be valid with intake meaning there should be an intake for them
        /// </summary>
        /// <param name="pupil"></param>
        /// <returns></returns>
        private string checkProposedIntakeAgainstAdmissionGroup(XmlNode pupil)
        {
            // checkProposedIntakeAgainstAdmissionGroup passes unless ProposedYearOfEntry,
            // ProposedSeasonOfEntry and ProposedYearGroup are all present and non-empty. It then
            // takes the first intake group with the same year code, season description and entry
            // year group short name, and passes only if that group has at least one admission
            // group. No matching intake gives false from FirstOrDefault and the combination
            // message.
            string result = string.Empty;

            if (pupil == null)
            {
                return result;
            }

            XmlNode proposedYearOfEntry = pupil.SelectSingleNode("ProposedYearOfEntry");
            if (proposedYearOfEntry == null)
            {
                return result;
            }
            string proposedYearOfEntryCode = proposedYearOfEntry.InnerText.Trim();

            XmlNode proposedSeasonOfEntryTag = pupil.SelectSingleNode("ProposedSeasonOfEntry");
            if (proposedSeasonOfEntryTag == null)
            {
                return result;
            }
            string proposedSeasonOfEntryDescription = proposedSeasonOfEntryTag.InnerText.Trim();

            XmlNode proposedYearGroupTag = pupil.SelectSingleNode("ProposedYearGroup");
            if (proposedYearGroupTag == null)
            {
                return result;
            }
            string proposedYearGroupCode = proposedYearGroupTag.InnerText.Trim();
            if (string.IsNullOrEmpty(proposedSeasonOfEntryDescription) || string.IsNullOrEmpty(proposedYearOfEntryCode) || string.IsNullOrEmpty(proposedYearGroupCode))
            {
                return result;
            }

            string yearOfEntry = proposedYearOfEntryCode.ToUpper();
            string seasonOfEntry = proposedSeasonOfEntryDescription.ToUpper();
            string yearGroup = proposedYearGroupCode.ToUpper();

            // The input values are upper-cased, but the stored year code is compared as it is;
            // season and year group are upper-cased on both sides.
            bool valid = (from IntakeGroup ig in this.m_IntakeGroups
                          where ig.AdmissionYear.Code == yearOfEntry &&
                                ig.Season.Description.ToUpper() == seasonOfEntry &&
                                ig.EntryYearGroup.ShortName.ToUpper() == yearGroup
                          select ig.AdmissionGroups != null && ig.AdmissionGroups.Count > 0).FirstOrDefault();
            
            if (valid == true)
            {
                return result;
            }
            return "Invalid data for combination of 'ProposedYearOfEntry': " + proposedYearOfEntryCode + ", ‘ProposedSeasonOfEntry': " + proposedSeasonOfEntryDescription + " and 'ProposedYearGroup': " + proposedYearGroupCode + ", as no Admission Group has been defined for them.";
        }


        #region Delegates

        /// <summary>
        ///  This method is invoked if the number of applications to be imported exceeded the max applications limit
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public delegate bool ImportCountWarningDelegate(int count);

        /// <summary>
        /// Event notifier for client usage - enables client code to warn user
        /// and request confirmation to process the source file.
        /// </summary>
        public ImportCountWarningDelegate ImportCountWarning;
        #endregion Delegates
        #endregion
    }
}
