using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Xml;

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// Enable the restricted export of banking codes
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.InformationDomains)]
    public sealed class ExportBankingCodesWizard : AbstractProcess
    {
        #region Constants
        /// <summary>
        /// ProcessName for Security checks etc.
        /// </summary>
        public const string PROCESS_NAME = "DinnerMoney.ExportBankingCodesWizard";

        /// <summary>
        /// The root node name inside the XML document.
        /// </summary>
        private const string BANKINGCODES = "BankingCodes";

        /// <summary>
        /// The format to be used for the date stamping of the QTA banking codes XML.
        /// </summary>
        private const string DATE_FORMAT = "yyyyMMdd";
        #endregion

        #region Private Attributes
        /// <summary>
        /// XmlDocument used to save its contents as an XML document.
        /// </summary>
        private XmlDocument document;
        #endregion

        #region Public Delegates
        /// <summary>
        /// BankingCodesExportExceptionDelegate - Callback mechanism via BankingCodesExportException.
        /// </summary>
        /// <param name="caught">The SystemException instance to act on.</param>
        public delegate void BankingCodesExportExceptionDelegate(System.SystemException caught);
        #endregion

        #region Public Events
        /// <summary>
        /// BankingCodesExportException - Callback mechanism to initiate form (user interaction) for Export Banking Codes Exception.
        /// </summary>
        public ExportBankingCodesWizard.BankingCodesExportExceptionDelegate BankingCodesExportException;
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor for the ExportBankingCodesWizard process.
        /// </summary>
        public ExportBankingCodesWizard()
        {
            // Cache.Populate runs on construction, before any member reads the remembered export
            // directory.
            Cache.Populate();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Get the count of Banking Codes.
        /// </summary>
        public int BankingCodesCount
        {
            get
            {
                return this.findBankingCodesCount(BANKINGCODES);
            }
        }

        /// <summary>
        /// Get the description of a Banking Code.
        /// </summary>
        /// <param name="index">Index position of the Banking Code.</param>
        /// <returns>The description of the Banking Code.</returns>
        public string BankingCodesDescription(int index)
        {
            return this.findBankingCodesDescription(BANKINGCODES, index);
        }

        /// <summary>
        /// Static attribute to provide UI with onLoad capability state.
        /// </summary>
        public static bool CanExecute
        {
            get
            {
                return Entities.Cache.InformationDomains.ViewPermitted(
                    Entities.InformationDomainEnum.INF_DIN_EXPORT_BANKING_CODES
                    );
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Generate a path name for the export path
        /// </summary>
        /// <returns>path name for export</returns>
        public string DefaultFileName()
        {
            // Gives a name of the form BankingCodes_yyyyMMdd.xml, with eight digits for year,
            // month and day, so one export per day gets a distinct default name.
            string defaultFileName = BANKINGCODES + "_" + System.DateTime.Today.ToString(DATE_FORMAT) + "." + "xml";

            // With no remembered directory the bare file name is returned, so it resolves against
            // the current working directory.
            if (!string.IsNullOrEmpty(Entities.DinnerMoney.Cache.DefaultBankingCodesExportDirectory))
            {
                defaultFileName = System.IO.Path.Combine(Entities.DinnerMoney.Cache.DefaultBankingCodesExportDirectory, defaultFileName);
            }

            return defaultFileName;
        }

        /// <summary>
        /// Load the available Banking Codes to export.
        /// </summary>
        /// <attributes directive="symetro.dyn_pix_ExportBankingCodesWizard_Load" actionType="Run" />
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ExportBankingCodesWizard_Load")]
        public void Load()
        {
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;

            // The whole XML text comes back as a single scalar. Each call replaces any previously
            // loaded document.
            object result = Entities.Cache.CurrentDatabase.RetrieveScalar(dbCommand);
            this.document = new XmlDocument();
            this.document.LoadXml(result == null ? null : result.ToString());
        }

        /// <summary>
        /// Find the count of a Banking Code type in the loaded XML.
        /// </summary>
        /// <param name="tagName">The Banking Code tag name.</param>
        /// <returns>The size of the Banking Code type.</returns>
        private int findBankingCodesCount(string tagName)
        {
            if (this.document == null)
            {
                // -1 means nothing has been loaded yet, which keeps it apart from a loaded but
                // empty list, which gives 0.
                return -1;
            }
            return this.document.DocumentElement[tagName].ChildNodes.Count;
        }

        /// <summary>
        /// Find the description for a Banking Code.
        /// </summary>
        /// <param name="tag">Banking Code tag name of Banking Code.</param>
        /// <param name="index">Index position of node.</param>
        /// <returns>The description of the Banking Code, or null if none is found.</returns>
        private string findBankingCodesDescription(string tag,int index)
        {
            // The index is checked against the same child list read below, so an out-of-range
            // index gives null rather than an exception.
            if ((this.document == null) || (index < 0) || (index >= this.document.DocumentElement[tag].ChildNodes.Count))
            {
                return null;
            }
            // InnerXml of an attribute returns the escaped text, for example "&" comes back as
            // "&amp;".
            return this.document.DocumentElement[tag].ChildNodes[index].Attributes["description"].InnerXml;
        }

        /// <summary>
        /// Export the loaded XML document to the file system.
        /// </summary>
        /// <param name="fileName">Filename incl. path to export XML document to.</param>
        /// <returns>A report on the success of the operation.</returns>
        /// <attributes directive="symetro.dyn_pix_ExportBankingCodesWizard_Export" actionType="Run" />
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ExportBankingCodesWizard_Export")]
        public bool Export(string fileName)
        {
            // An empty name is rejected with the same ArgumentNullException as null.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new System.ArgumentNullException("fileName");
            }

            if (this.document == null)
            {
                throw new System.ApplicationException("No XML Document to work with exists.");
            }

            try
            {
                // Validation happens before saving, so a document that fails the schema is never
                // written. The XmlException thrown here is caught below and sent to the callback
                // like any other SystemException.
                if (!Utilities.XML.ValidateXMLDocument(this.document))
                {
                    throw new System.Xml.XmlException("Schema validation failure.");
                }

                // The file is written before the stored procedure runs, so the export is recorded
                // only after the save succeeds. If the database call then fails, the file stays on
                // disk and Export still returns false.
                saveDocument(this.document, fileName);
                // The directory is remembered only after a successful save, and DefaultFileName
                // then offers it. For a path such as C:\Exports\file.xml the stored directory is
                // C:\Exports.
                Cache.SetDefaultBankingCodesExportDirectory(
                    System.IO.Path.GetDirectoryName(fileName)
                    );

                IDbCommand dbCommand = createDatabaseCommandFromAttribute();
                dbCommand.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@user_id", Entities.Cache.CurrentUser.UserID);

                // The export record is written in its own transaction and committed only if
                // ExecuteNoResult returns without throwing.
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    Entities.Cache.CurrentDatabase.ExecuteNoResult(dbCommand);
                    transaction.Commit();
                }

                return true;
            }
            catch (SystemException caught)
            {
                // Only SystemException is caught. The ArgumentNullException and
                // ApplicationException above are thrown before the try, so they reach the caller
                // instead of the callback.
                this.onBankingCodesExportException(caught);
            }

            return false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// onBankingCodesExportException - Initialise the callback process to UI.
        /// </summary>
        /// <param name="caught">The SystemException to be handled.</param>
        private void onBankingCodesExportException(System.SystemException caught)
        {
            // With no subscriber the exception goes no further, and only the false return from
            // Export reports the failure.
            if (BankingCodesExportException != null)
            {
                BankingCodesExportException(caught);
            }
        }

        /// <summary>
        /// Utility method to save (export) an XmlDocument
        /// </summary>
        /// <param name="document">An XmlDocument to be saved.</param>
        /// <param name="fileName">The name to save the XmlDocument as.</param>
        [CoverageExcludeAttribute]
        private static void saveDocument(XmlDocument document, string fileName)
        {
            // Save overwrites any existing file of the same name.
            document.Save(fileName);
        }
        #endregion
    }
}
