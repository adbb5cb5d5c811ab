using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Runtime.CompilerServices;
using System.Xml;

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// Enable the restricted import of Banking Codes
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.InformationDomains)]
    public sealed class ImportBankingCodesWizard : AbstractProcess
    {
        #region Constants
        /// <summary>
        /// ProcessName for Security checks etc.
        /// </summary>
        public const string PROCESS_NAME = "DinnerMoney.ImportBankingCodesWizard";
        #endregion

        #region Private Attributes
        /// <summary>
        /// XmlDocument used to retrieve its contents.
        /// Subject to full validation before dispersal to business entities.
        /// </summary>
        private XmlDocument document;

        /// <summary>
        /// Store the Banking Codes that have been imported.
        /// </summary>
        private BankingCodeSummarys importedBankingCodes;

        /// <summary>
        /// Store the Banking Codes that have been rejected.
        /// </summary>
        private ReadOnlyCollection<BankingCodeSummary> rejectedBankingCodes;

        /// <summary>
        /// Store the Banking Codes that are available to save to the database.
        /// </summary>
        private ReadOnlyCollection<BankingCodeSummary> savableBankingCodes;

        /// <summary>
        /// Store the Banking Codes that are new.
        /// </summary>
        private int newCount;

        /// <summary>
        /// Store the Banking Codes that are updated.
        /// </summary>
        private int updateCount;
        #endregion

        #region Static Constructor
        /// <summary>
        /// Static constructor for DinnerMoney.ImportBankingCodesWizard.
        /// </summary>
        static ImportBankingCodesWizard()
        {
            // Running in the static constructor adds each type once, before any instance can save.
            DatabaseException.RegisteredDatabaseExceptions.Add(
                typeof(DatabaseExceptionDuplicateCode));
            DatabaseException.RegisteredDatabaseExceptions.Add(
                typeof(DatabaseExceptionDuplicateDescription));
        }
        #endregion

        #region Public Delegates
        /// <summary>
        /// BankingCodeLoadExceptionDelegate - Callback mechanism via BankingCodeLoadException.
        /// </summary>
        /// <param name="caught">The SystemException instance to act on.</param>
        public delegate void BankingCodeLoadExceptionDelegate(System.SystemException caught);

        /// <summary>
        /// BankingCodeFormatExceptionDelegate - Callback mechanism via BankingCodeFormatException.
        /// </summary>
        /// <param name="caught">The SystemException instance to act on.</param>
        public delegate void BankingCodeFormatExceptionDelegate(System.SystemException caught);

        /// <summary>
        /// BankingCodeSaveExceptionDelegate - Callback mechanism via BankingCodeSaveException.
        /// </summary>
        /// <param name="caught">The DatabaseException instance to act on.</param>
        public delegate void BankingCodeSaveExceptionDelegate(DatabaseException caught);
        #endregion

        #region Public Events
        /// <summary>
        /// BankingCodeLoadException - Callback mechanism to initiate form (user interaction) for Banking Code Load Exception.
        /// </summary>
        public BankingCodeLoadExceptionDelegate BankingCodeLoadException;

        /// <summary>
        /// BankingCodeFormatException - Callback mechanism to initiate form (user interaction) for Banking Code Format Exception.
        /// </summary>
        public BankingCodeFormatExceptionDelegate BankingCodeFormatException;

        /// <summary>
        /// BankingCodeSaveException - Callback mechanism to initiate form (user interaction) for Banking Code Save Exception.
        /// </summary>
        public BankingCodeSaveExceptionDelegate BankingCodeSaveException;
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor for the ImportBankingCodesWizard process.
        /// </summary>
        public ImportBankingCodesWizard()
        {
            Cache.Populate();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// ImportedBankingCodes - read only property.
        /// </summary>
        public BankingCodeSummarys ImportedBankingCodes
        {
            get
            {
                return this.importedBankingCodes;
            }
        }

        /// <summary>
        /// RejectedBankingCodes - read only property.
        /// </summary>
        public ReadOnlyCollection<BankingCodeSummary> RejectedBankingCodes
        {
            get
            {
                return this.rejectedBankingCodes;
            }
        }
        /// <summary>
        /// SavableBankingCodes - read only property.
        /// </summary>
        public ReadOnlyCollection<BankingCodeSummary> SavableBankingCodes
        {
            get
            {
                return this.savableBankingCodes;
            }
        }
        /// <summary>
        /// NewCount - read only property.
        /// </summary>
        public int NewCount
        {
            get
            {
                return this.newCount;
            }
        }
        /// <summary>
        /// UpdateCount - read only property.
        /// </summary>
        public int UpdateCount
        {
            get
            {
                return this.updateCount;
            }
        }

        /// <summary>
        /// Static attribute to provide UI with onLoad capability state.
        /// </summary>
        public static bool CanExecute
        {
            get
            {
                return Entities.Cache.InformationDomains.UpdatePermitted(
                    Entities.InformationDomainEnum.INF_DIN_IMPORT_BANKING_CODES
                    );
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// onBankingCodeLoadException - Initialise the callback process to UI.
        /// </summary>
        /// <param name="caught">The SystemException to be handled.</param>
        private void onBankingCodeLoadException(System.SystemException caught)
        {
            if (this.BankingCodeLoadException != null)
            {
                this.BankingCodeLoadException(caught);
            }
        }

        /// <summary>
        /// onBankingCodeFormatException - Initialise the callback process to UI.
        /// </summary>
        /// <param name="caught">The SystemException to be handled.</param>
        private void onBankingCodeFormatException(System.SystemException caught)
        {
            if (this.BankingCodeFormatException != null)
            {
                this.BankingCodeFormatException(caught);
            }
        }

        /// <summary>
        /// onBankingCodeSaveException - Initialise the callback process to UI.
        /// </summary>
        /// <param name="caught">The DatabaseException to be handled.</param>
        private void onBankingCodeSaveException(DatabaseException caught)
        {
            if (this.BankingCodeSaveException != null)
            {
                this.BankingCodeSaveException(caught);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Generate a path name for the import process
        /// </summary>
        /// <returns>path name for import</returns>
        public string DefaultFileName()
        {
            // The '*' makes a pattern of the form BankingCodes_*.xml, which matches any of the
            // dated names the export wizard produces.
            string defaultFileName = "BankingCodes_" + '*' + "." + "xml";
            if (!string.IsNullOrEmpty(Entities.DinnerMoney.Cache.DefaultBankingCodesImportDirectory))
            {
                defaultFileName = System.IO.Path.Combine(Entities.DinnerMoney.Cache.DefaultBankingCodesImportDirectory, defaultFileName);
            }
            return defaultFileName;
        }

        /// <summary>
        /// LoadImportFile - Load the Banking Code file into a XmlDocument.
        /// </summary>
        /// <param name="fileName">The file to load with full file path.</param>
        /// <returns>True if successful, false if an Exception occurs.</returns>
        public bool LoadImportFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }
            bool successful = false;
            try
            {
                // The field is replaced only on success, so a failed load leaves any earlier
                // document in place.
                this.document = loadDocument(fileName);
                successful = true;
            }
            catch (System.SystemException caught)
            {
                this.onBankingCodeLoadException(caught);
            }
            return successful;
        }

        /// <summary>
        /// loadDocument - Load an XML document from a specified file.
        /// </summary>
        /// <param name="fileName">The file to load with full file path.</param>
        /// <returns>An XmlDocument loaded from the specified file.</returns>
        [CoverageExcludeAttribute]
        private static XmlDocument loadDocument(string fileName)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities referenced by the
            // file.
            document.XmlResolver = null;
            document.Load(fileName);
            return document;
        }

        /// <summary>
        /// CheckImportFileFormat - Check the XmlDocument is of correct format.
        /// </summary>
        /// <returns>True if successful, false if an Exception occurs.</returns>
        public bool CheckImportFileFormat()
        {
            if (this.document == null)
            {
                throw new System.ApplicationException("No XML Document to work with exists.");
            }
            bool successful = false;

            try
            {
                // The cheap root name and namespace check rejects other XML files before the full
                // schema validation runs.
                if ((this.document.DocumentElement.Name != "DinnerMoneyBankingCodesRoot") || 
                    (this.document.DocumentElement.NamespaceURI != XMLSchema.NAMESPACE_DNY_BC))
                {
                    throw new System.Xml.XmlException("File type failure.");
                }
                else
                {
                    // Use the XMLSchema to do a full validation.
                    if (!Utilities.XML.ValidateXMLDocument(this.document))
                    {
                        throw new System.Xml.XmlException("Schema validation failure.");
                    }
                    successful = true;
                }
            }
            catch (System.SystemException caught)
            {
                this.onBankingCodeFormatException(caught);
            }
            return successful;
        }

        /// <summary>
        /// ProcessImportFile - Process the XmlDocument
        /// </summary>
        public void ProcessImportFile()
        {
            if (this.document == null)
            {
                throw new System.ApplicationException("No XML Document to work with exists.");
            }
            XmlElement documentElement = this.document.DocumentElement;
            // The root is handed over as it is, with no format check here. CheckImportFileFormat
            // is the step that validates it.
            this.importedBankingCodes =
                new BankingCodeSummarys(documentElement);
        }

        /// <summary>
        /// Load up the cache.
        /// </summary>
        /// <attributes directive="symetro.dyn_pix_ImportBankingCodesWizard_Load" actionType="Run" />
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ImportBankingCodesWizard_Load")]
        public void Load()
        {
            // Refreshes the cache of existing codes that CheckExistingBankingCodeSummary compares
            // against. It needs at least one imported code.
            if ((this.importedBankingCodes == null) || (this.importedBankingCodes.Count == 0))
            {
                throw new System.ApplicationException("No imported Banking Codes to work with exist.");
            }
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;

            DataTable dataTable =
                Entities.Cache.CurrentDatabase.RetrieveDataTable(dbCommand);
            Entities.DinnerMoney.Cache.PopulateBankingCodes(dataTable);
        }

        /// <summary>
        /// CheckExistingBankingCodeSummary - Check which Imported Banking Codes already exist.
        /// </summary>
        public void CheckExistingBankingCodeSummary()
        {
            if ((this.importedBankingCodes == null) || (this.importedBankingCodes.Count == 0))
            {
                throw new System.ApplicationException("No imported Banking Codes to work with exist.");
            }

            List<BankingCodeSummary> rejected = new List<BankingCodeSummary>();
            List<BankingCodeSummary> savable = new List<BankingCodeSummary>();

            // The counts are reset on each call, so rerunning the check does not add to the
            // previous totals.
            this.updateCount = 0;
            this.newCount = 0;
            
            BankingCodeSummary bankingCodeByDescription;
            BankingCodeSummary bankingCodeByBankCode;
            foreach (BankingCodeSummary bankingCodeSummary in this.importedBankingCodes)
            {
                // Each imported code is matched first by description and then by code. Take an
                // existing code A1 "Lunch". Importing a1 "Lunch" is an update, because codes
                // compare case-insensitively. B2 "Lunch" is rejected, because the description
                // belongs to another code. A1 "Dinner", when no "Dinner" exists, is found by code
                // and updated. C3 "Tea" is new.
                bankingCodeByDescription =
                    Entities.DinnerMoney.Cache.BankingCodes.FindBankingCodeByDescription(bankingCodeSummary.Description);
                bankingCodeByBankCode = null;
                // If the description match already carries the same code, the second lookup by
                // code is skipped.
                if ((bankingCodeByDescription != null) &&
                    (string.Compare(bankingCodeByDescription.BankCode, bankingCodeSummary.BankCode, true) == 0))
                {
                    bankingCodeByBankCode = bankingCodeByDescription;
                }
                else
                {
                    bankingCodeByBankCode =
                        Entities.DinnerMoney.Cache.BankingCodes.FindBankingCodeByCode(bankingCodeSummary.BankCode);
                }
                
                if (bankingCodeByBankCode != null)
                {
                    // A description already held by a different code makes the import conflict,
                    // even when its own code exists.
                    if ((bankingCodeByDescription != null) &&
                        (string.Compare(bankingCodeByDescription.BankCode, bankingCodeSummary.BankCode, true) != 0))
                    {
                        rejected.Add(bankingCodeSummary);
                    }
                    else
                    {
                        // Copying the existing ID onto the imported summary is what makes the save
                        // update that row instead of inserting one.
                        bankingCodeSummary.BankingCodeIDAttribute.Value = bankingCodeByBankCode.BankingCodeID;
                        savable.Add(bankingCodeSummary);
                        this.updateCount++;
                    }
                }
                else
                {
                    // The code is unknown, but the description is taken by another code, so
                    // inserting it would duplicate the description.
                    if (bankingCodeByDescription != null)
                    {
                        rejected.Add(bankingCodeSummary);
                    }
                    else
                    {
                        savable.Add(bankingCodeSummary);
                        this.newCount++;
                    }
                }
            }
            // Read-only wrappers stop callers from changing the lists that Save sends to the
            // database.
            this.rejectedBankingCodes = rejected.AsReadOnly();
            this.savableBankingCodes = savable.AsReadOnly();
        }

        /// <summary>
        /// Save the imported Banking Codes to the database.
        /// </summary>
        /// <param name="fileName">The Load file base.</param>
        /// <returns>True is successful otherwise false is exceptions occur.</returns>
        /// <attributes directive="symetro.dyn_pix_ImportBankingCodesWizard_Save" actionType="Run" />
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ImportBankingCodesWizard_Save")]
        public bool Save(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }

            if ((this.savableBankingCodes == null) || (this.savableBankingCodes.Count == 0))
            {
                throw new System.ApplicationException("No savable Banking Codes to work with exist.");
            }

            bool result = false;

            // In read-only mode nothing is written, and false is returned without any callback.
            if (!this.ReadOnly)
            {
                IDbCommand dbCommand = createDatabaseCommandFromAttribute();
                dbCommand.CommandType = CommandType.StoredProcedure;
                // Only savable codes go into the XML, so rejected codes never reach the database.
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@banking_codes_XML", this.bankingCodesSaveXMLContent);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@user_id", Entities.Cache.CurrentUser.UserID);

                try
                {
                    using (DatabaseTransaction transaction = new DatabaseTransaction())
                    {
                        DataTable dataTable = Entities.Cache.CurrentDatabase.RetrieveDataTable(dbCommand);
                        transaction.Commit();
                        // The cache is refilled from the rows the same procedure returns, after
                        // the commit, so it reflects the saved state. The import directory is
                        // remembered only on success.
                        Entities.DinnerMoney.Cache.PopulateBankingCodes(dataTable);
                        Cache.SetDefaultBankingCodesImportDirectory(System.IO.Path.GetDirectoryName(fileName));
                        result = true;
                    }
                }
                catch (DatabaseExceptionDuplicateCode exception)
                {
                    this.onBankingCodeSaveException(exception);
                }
                catch (DatabaseExceptionDuplicateDescription exception)
                {
                    this.onBankingCodeSaveException(exception);
                }
            }
            return result;
        }

        /// <summary>
        /// Produce the XML required for a save.
        /// </summary>
        private string bankingCodesSaveXMLContent
        {
            get
            {
                DatabaseXMLParameter parameter = new DatabaseXMLParameter();
                foreach (BankingCodeSummary bankingCodeSummary in this.savableBankingCodes)
                {
                    bankingCodeSummary.BuildSaveXML(parameter);
                }
                // The column names from BankingCodeSummary set the layout of the XML that the save
                // procedure reads.
                return parameter.XMLContent(BankingCodeSummary.GetSaveXMLColumnNames());
            }
        }
        #endregion
    }
}
