using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Xml;

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney 
{
    /// <summary>
    /// Enable the restricted export of Meal Definitions
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.InformationDomains)]
    public sealed class ExportMealDefinitionsWizard : AbstractProcess 
    {
        #region Constants
        /// <summary>
        /// ProcessName for Security checks etc.
        /// </summary>
        public const string PROCESS_NAME = "DinnerMoney.ExportMealDefinitionsWizard";

        /// <summary>
        /// The root node name inside the XML document.
        /// </summary>
        private const string MEAL_DEFINITIONS = "MealDefinitions";

        /// <summary>
        /// The format to be used for the date stamping of the QTA meal definitions XML.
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
        /// MealDefinitionsExportExceptionDelegate - Callback mechanism via MealDefinitionsExportException.
        /// </summary>
        /// <param name="caught">The SystemException instance to act on.</param>
        public delegate void MealDefinitionsExportExceptionDelegate(System.SystemException caught);
        #endregion

        #region Public Events
        /// <summary>
        /// MealDefinitionsExportException - Callback mechanism to initiate form (user interaction) for Export Meal Definitions Exception.
        /// </summary>
        public ExportMealDefinitionsWizard.MealDefinitionsExportExceptionDelegate MealDefinitionsExportException;
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor for the ExportMealDefinitionsWizard process.
        /// </summary>
        public ExportMealDefinitionsWizard()
        {
            // Cache.Populate runs on construction, before any member reads the remembered export
            // directory.
            Cache.Populate();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets StudentMealDefinitionCount
        /// </summary>
        public int StudentMealDefinitionCount
        {
            get
            {
                // Each count reads a child element of the loaded root by this exact name. The name
                // must match what the load procedure returns for the section.
                return this.findMealDefinitionsCount("StudentMealDefinitions");
            }
        }

        /// <summary>
        /// Gets EmployeeMealDefinitionCount
        /// </summary>
        public int EmployeeMealDefinitionCount
        {
            get
            {
                return this.findMealDefinitionsCount("EmployeeMealDefinitions");
            }
        }

        /// <summary>
        /// Gets AdhocMealDefinitionCount
        /// </summary>
        public int AdhocMealDefinitionCount
        {
            get
            {
                return this.findMealDefinitionsCount("AdhocMealDefinitions");
            }
        }

        /// <summary>
        /// Gets OtherSalesDefinitionCount
        /// </summary>
        public int OtherSalesDefinitionCount
        {
            get
            {
                return this.findMealDefinitionsCount("OtherSalesDefinitions");
            }
        }

        /// <summary>
        /// Student Meal Definition Description.
        /// </summary>
        /// <param name="index">Index position of the Meal Definition.</param>
        /// <returns>The description of the Meal Definition.</returns>
        public string StudentMealDefinitionDescription(int index)
        {
            return this.findMealDefinitionDescription("StudentMealDefinitions", index);
        }

        /// <summary>
        /// Employee Meal Definition Description.
        /// </summary>
        /// <param name="index">Index position of the Meal Definition.</param>
        /// <returns>The description of the Meal Definition.</returns>
        public string EmployeeMealDefinitionDescription(int index)
        {
            return this.findMealDefinitionDescription("EmployeeMealDefinitions", index);
        }

        /// <summary>
        /// Ad Hoc Meal Definition Description.
        /// </summary>
        /// <param name="index">Index position of the Meal Definition.</param>
        /// <returns>The description of the Meal Definition.</returns>
        public string AdhocMealDefinitionDescription(int index)
        {
            return this.findMealDefinitionDescription("AdhocMealDefinitions", index);
        }

        /// <summary>
        /// Other Sales Meal Definition Description.
        /// </summary>
        /// <param name="index">Index position of the Meal Definition.</param>
        /// <returns>The description of the Meal Definition.</returns>
        public string OtherSalesDefinitionDescription(int index)
        {
            return this.findMealDefinitionDescription("OtherSalesDefinitions", index);
        }


        /// <summary>
        /// Static attribute to provide UI with onLoad capability state.
        /// </summary>
        public static bool CanExecute
        {
            get
            {
                return Entities.Cache.InformationDomains.ViewPermitted(
                    Entities.InformationDomainEnum.INF_DIN_EXPORT_MEAL_DEFINITIONS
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
            // Gives a name of the form MealDefinitions_yyyyMMdd.xml, with eight digits for year,
            // month and day.
            string defaultFileName = MEAL_DEFINITIONS + "_" + System.DateTime.Today.ToString(DATE_FORMAT) + "." + "xml";

            // With no remembered directory the bare file name is returned, so it resolves against
            // the current working directory.
            if (!string.IsNullOrEmpty(Entities.DinnerMoney.Cache.DefaultMealDefinitionsExportDirectory))
            {
                defaultFileName = System.IO.Path.Combine(Entities.DinnerMoney.Cache.DefaultMealDefinitionsExportDirectory, defaultFileName);
            }

            return defaultFileName;
        }

        /// <summary>
        /// Load the available Meal Definitions to export.
        /// </summary>
        /// <attributes directive="symetro.dyn_pix_ExportMealDefinitionsWizard_Load" actionType="Run" />
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ExportMealDefinitionsWizard_Load")]
        public void Load(bool studentMealDefinitions, bool employeeMealDefinitions, bool adhocMealDefinitions, bool otherSalesDefinitions, MealChargesIncludedEnum mealChargesIncluded)
        {
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            // Each flag tells the procedure whether to include that section of definitions. The
            // count and description members read the sections by the element names used below.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@student_meal_definitions", studentMealDefinitions);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@employee_meal_definitions", employeeMealDefinitions);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@adhoc_meal_definitions", adhocMealDefinitions);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@other_sales_definitions", otherSalesDefinitions);
            // The enum goes to the procedure as its integer value, so the numbering of
            // MealChargesIncludedEnum must match what the procedure expects.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@meal_charges_included", (int)mealChargesIncluded);

            // The whole XML text comes back as a single scalar. Each call replaces any previously
            // loaded document, together with the section choices it was built from.
            object result = Entities.Cache.CurrentDatabase.RetrieveScalar(dbCommand);
            this.document = new XmlDocument();
            this.document.LoadXml(result == null ? null : result.ToString());

        }

        /// <summary>
        /// Find the count of a Meal Definition type in the loaded XML.
        /// </summary>
        /// <param name="tagName">The Meal Definition tag name.</param>
        /// <returns>The size of the Meal Definition type.</returns>
        private int findMealDefinitionsCount(string tagName)
        {
            if (this.document == null)
            {
                // -1 means nothing has been loaded yet, which keeps it apart from a loaded section
                // with no entries, which gives 0.
                return -1;
            }
            return this.document.DocumentElement[tagName].ChildNodes.Count;
        }

        /// <summary>
        /// Find the description for a Meal Definition.
        /// </summary>
        /// <param name="tag">Meal Definition tag name of Meal Definition.</param>
        /// <param name="index">Index position of node.</param>
        /// <returns>The description of the Meal Definition, or null if none is found.</returns>
        private string findMealDefinitionDescription(string tag, int index)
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
        /// <attributes directive="symetro.dyn_pix_ExportMealDefinitionsWizard_Export" actionType="Run" />
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ExportMealDefinitionsWizard_Export")]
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
                // written. The XmlException thrown here is caught below and reported through the
                // callback.
                if (!Utilities.XML.ValidateXMLDocument(this.document))
                {
                    throw new System.Xml.XmlException("Schema validation failure.");
                }

                // The file is written before the stored procedure runs, so the export is recorded
                // only after the save succeeds. If the database call then fails, the file remains
                // and Export returns false.
                saveDocument(this.document, fileName);
                // The directory is remembered only after a successful save, and the next
                // DefaultFileName offers it.
                Cache.SetDefaultMealDefinitionsExportDirectory(
                    System.IO.Path.GetDirectoryName(fileName)
                    );

                IDbCommand dbCommand = createDatabaseCommandFromAttribute();
                dbCommand.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@user_id", Entities.Cache.CurrentUser.UserID);

                // The export record is committed in its own transaction, only if ExecuteNoResult
                // returns without throwing.
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    Entities.Cache.CurrentDatabase.ExecuteNoResult(dbCommand);
                    transaction.Commit();
                }

                return true;
            }
            catch (SystemException caught)
            {
                // Only SystemException is caught. The argument and missing-document checks above
                // throw before the try, so they reach the caller directly.
                this.onMealDefinitionsExportException(caught);
            }

            return false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// onMealDefinitionsExportException - Initialise the callback process to UI.
        /// </summary>
        /// <param name="caught">The SystemException to be handled.</param>
        private void onMealDefinitionsExportException(System.SystemException caught)
        {
            // With no subscriber the exception goes no further, and only the false return reports
            // the failure.
            if (MealDefinitionsExportException != null)
            {
                MealDefinitionsExportException(caught);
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
