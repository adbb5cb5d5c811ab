/*
 * Runs a step-by-step import of dinner-money meal definitions from an XML file into the database,
 * and keeps every intermediate result in instance fields so a wizard can show and adjust each
 * stage. The calls must come in this order: LoadImportFile, CheckImportFileFormat,
 * ProcessImportFile, Load, the four CheckExisting...Types methods, CheckExistingMealDefinitions,
 * then Save. Each step after the first throws an ApplicationException when the fields filled by an
 * earlier step are still null. Student, employee, adhoc and other sales data each follow the same
 * path: imported types are matched by code against cached types, imported definitions are matched
 * by description against definitions read from the database, and the charges of matched
 * definitions are merged around a computed change date. Load, format and selected save failures go
 * to caller-supplied delegates instead of being thrown, and the method that hit them returns
 * false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney;

/// <summary>
/// Process to wrap-up the functionality required in the ImportMealDefinitionsWizard component.
/// </summary>
[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.CompleteMethod)]
public sealed class ImportMealDefinitionsWizard : AbstractProcess
{
    /// <summary>
    /// The type initializer runs once, before the first use of the class, so the four save-time
    /// exception types are in DatabaseException.RegisteredDatabaseExceptions before Save can be
    /// called.
    /// </summary>
    static ImportMealDefinitionsWizard()
    {
        // Save catches exactly these four types and passes them to MealDefinitionSaveException, so
        // this list and Save's catch blocks should be kept in step.
        DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateDescription));
        DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateMealType));
        DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteEverUsed));
        DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionUpdateExternal));
    }

    /// <summary>
    /// Process name string constant
    /// </summary>
    public const string PROCESS_NAME = "DinnerMoney.ImportMealDefinitionsWizard";

    // Database Table references
    private const int TABLE_STUDENT_MEAL_TYPES = 0;
    /// <summary>
    /// These constants, like the one above, are positions of result tables in the DataSet returned
    /// by the load procedure. Tables 0 to 3 hold type lookups, and the pairs 4/5, 6/7, 8/9 and
    /// 10/11 hold each kind's definitions and their charges. The procedure must return its result
    /// sets in this order.
    /// </summary>
    private const int TABLE_EMPLOYEE_MEAL_TYPES = 1;
    private const int TABLE_ADHOC_MEAL_TYPES = 2;
    private const int TABLE_OTHER_SALES_TYPES = 3;
    private const int TABLE_STUDENT_MEAL_DEFINITIONS = 4;
    private const int TABLE_STUDENT_MEAL_CHARGES = 5;
    private const int TABLE_EMPLOYEE_MEAL_DEFINITIONS = 6;
    private const int TABLE_EMPLOYEE_MEAL_CHARGES = 7;
    private const int TABLE_ADHOC_MEAL_DEFINITIONS = 8;
    private const int TABLE_ADHOC_MEAL_CHARGES = 9;
    private const int TABLE_OTHER_SALES_DEFINITIONS = 10;
    private const int TABLE_OTHER_SALES_CHARGES = 11;
    private const int TABLE_COUNT_LOAD = 12;

    /// <summary>
    /// The parsed import file. It stays null until LoadImportFile succeeds, and
    /// CheckImportFileFormat and ProcessImportFile refuse to run without it.
    /// </summary>
    private XmlDocument document;

    /// <summary>
    /// Types read from the XML by ProcessImportFile. The CheckExisting...Types methods write the
    /// matching database ID into these objects when a code is found in the cache.
    /// </summary>
    private StudentMealTypes importedStudentMealTypes;
    private EmployeeMealTypes importedEmployeeMealTypes;
    private AdhocMealTypes importedAdhocMealTypes;
    private OtherSalesTypes importedOtherSalesTypes;

    /// <summary>
    /// Definitions read from the XML. Each one is linked to the imported type collection of the
    /// same kind, so its MealType.Code can be checked against the non-existing codes later.
    /// </summary>
    private StudentMealDefinitions importedStudentMealDefinitions;
    private EmployeeMealDefinitions importedEmployeeMealDefinitions;
    private AdhocMealDefinitions importedAdhocMealDefinitions;
    private OtherSalesDefinitions importedOtherSalesDefinitions;

    /// <summary>
    /// Definitions already in the database, filled by Load. When a description matches, these are
    /// the objects that get the imported meal type and the merged charges, and they are what Save
    /// writes as updates.
    /// </summary>
    private StudentMealDefinitions existingStudentMealDefinitions;
    private EmployeeMealDefinitions existingEmployeeMealDefinitions;
    private AdhocMealDefinitions existingAdhocMealDefinitions;
    private OtherSalesDefinitions existingOtherSalesDefinitions;

    /// <summary>
    /// Imported types whose code has no cached counterpart. Every definition that uses one of these
    /// codes is rejected.
    /// </summary>
    private ReadOnlyCollection<StudentMealType> nonExistingStudentMealTypes;
    private ReadOnlyCollection<EmployeeMealType> nonExistingEmployeeMealTypes;
    private ReadOnlyCollection<AdhocMealType> nonExistingAdhocMealTypes;
    private ReadOnlyCollection<OtherSalesType> nonExistingOtherSalesTypes;

    /// <summary>
    /// Imported types whose code exists in the cache but whose description differs, even after
    /// ignoring case. Each is paired with the cached type so a user can decide whether it is really
    /// the same type.
    /// </summary>
    private ReadOnlyCollection<StudentMealTypePair> possibleMatchStudentMealTypePairs;
    private ReadOnlyCollection<EmployeeMealTypePair> possibleMatchEmployeeMealTypePairs;
    private ReadOnlyCollection<AdhocMealTypePair> possibleMatchAdhocMealTypePairs;
    private ReadOnlyCollection<OtherSalesTypePair> possibleMatchOtherSalesTypePairs;

    /// <summary>
    /// Imported types whose code and description, ignoring case, both match a cached type. They are
    /// reused without question.
    /// </summary>
    private ReadOnlyCollection<StudentMealType> existingStudentMealTypes;
    private ReadOnlyCollection<EmployeeMealType> existingEmployeeMealTypes;
    private ReadOnlyCollection<AdhocMealType> existingAdhocMealTypes;
    private ReadOnlyCollection<OtherSalesType> existingOtherSalesTypes;

    /// <summary>
    /// Filled by the caller through the public List accessors. A pair placed here has its imported
    /// code treated as non-existing, so definitions using it are rejected. Pairs left in neither
    /// list keep the cached ID and are treated as matches.
    /// </summary>
    private List<StudentMealTypePair> rejectedMatchStudentMealTypePairs = new();
    private List<EmployeeMealTypePair> rejectedMatchEmployeeMealTypePairs = new();
    private List<AdhocMealTypePair> rejectedMatchAdhocMealTypePairs = new();
    private List<OtherSalesTypePair> rejectedMatchOtherSalesTypePairs = new();

    /// <summary>
    /// Filled by the caller like the rejected lists. Each CheckExisting...Types call clears both
    /// lists, so user decisions must be recorded after that call.
    /// </summary>
    private List<StudentMealTypePair> confirmedMatchStudentMealTypePairs = new();
    private List<EmployeeMealTypePair> confirmedMatchEmployeeMealTypePairs = new();
    private List<AdhocMealTypePair> confirmedMatchAdhocMealTypePairs = new();
    private List<OtherSalesTypePair> confirmedMatchOtherSalesTypePairs = new();

    /// <summary>
    /// Imported definitions dropped because their type code is non-existing or in a rejected pair.
    /// Save does not write them.
    /// </summary>
    private ReadOnlyCollection<StudentMealDefinition> rejectedStudentMealDefinitions;
    private ReadOnlyCollection<EmployeeMealDefinition> rejectedEmployeeMealDefinitions;
    private ReadOnlyCollection<AdhocMealDefinition> rejectedAdhocMealDefinitions;
    private ReadOnlyCollection<OtherSalesDefinition> rejectedOtherSalesDefinitions;

    /// <summary>
    /// Imported definitions with no existing definition of the same description. Save inserts them
    /// as they are.
    /// </summary>
    private ReadOnlyCollection<StudentMealDefinition> newStudentMealDefinitions;
    private ReadOnlyCollection<EmployeeMealDefinition> newEmployeeMealDefinitions;
    private ReadOnlyCollection<AdhocMealDefinition> newAdhocMealDefinitions;
    private ReadOnlyCollection<OtherSalesDefinition> newOtherSalesDefinitions;

    /// <summary>
    /// Existing definitions matched by description. They now carry the imported meal type and the
    /// merged charges, and Save writes them back.
    /// </summary>
    private ReadOnlyCollection<StudentMealDefinition> updateStudentMealDefinitions;
    private ReadOnlyCollection<EmployeeMealDefinition> updateEmployeeMealDefinitions;
    private ReadOnlyCollection<AdhocMealDefinition> updateAdhocMealDefinitions;
    private ReadOnlyCollection<OtherSalesDefinition> updateOtherSalesDefinitions;

    /// <summary>
    /// Default Constructor
    /// </summary>
    public ImportMealDefinitionsWizard()
    {
        // The cache is populated when the wizard is built, so CanExecute-style lookups and the
        // code lookups in the type checks have data from the start.
        Cache.Populate();
    }

    /// <summary>
    /// ImportedStudentMealDefinitions accessor
    /// </summary>
    public StudentMealDefinitions ImportedStudentMealDefinitions => importedStudentMealDefinitions;

    /// <summary>
    /// ImportedEmployeeMealDefinitions accessor
    /// </summary>
    public EmployeeMealDefinitions ImportedEmployeeMealDefinitions => importedEmployeeMealDefinitions;

    /// <summary>
    /// ImportedAdhocMealDefinitions accessor
    /// </summary>
    public AdhocMealDefinitions ImportedAdhocMealDefinitions => importedAdhocMealDefinitions;

    /// <summary>
    /// ImportedOtherSalesDefinitions accessor
    /// </summary>
    public OtherSalesDefinitions ImportedOtherSalesDefinitions => importedOtherSalesDefinitions;

    /// <summary>
    /// NonExistingStudentMealTypes accessor
    /// </summary>
    public ReadOnlyCollection<StudentMealType> NonExistingStudentMealTypes => nonExistingStudentMealTypes;

    /// <summary>
    /// NonExistingEmployeeMealTypes accessor
    /// </summary>
    public ReadOnlyCollection<EmployeeMealType> NonExistingEmployeeMealTypes => nonExistingEmployeeMealTypes;

    /// <summary>
    /// NonExistingAdhocMealTypes accessor
    /// </summary>
    public ReadOnlyCollection<AdhocMealType> NonExistingAdhocMealTypes => nonExistingAdhocMealTypes;

    /// <summary>
    /// NonExistingOtherSalesTypes accessor
    /// </summary>
    public ReadOnlyCollection<OtherSalesType> NonExistingOtherSalesTypes => nonExistingOtherSalesTypes;

    /// <summary>
    /// PossibleMatchStudentMealTypePairs accessor
    /// </summary>
    public ReadOnlyCollection<StudentMealTypePair> PossibleMatchStudentMealTypePairs => possibleMatchStudentMealTypePairs;

    /// <summary>
    /// PossibleMatchEmployeeMealTypePairs accessor
    /// </summary>
    public ReadOnlyCollection<EmployeeMealTypePair> PossibleMatchEmployeeMealTypePairs => possibleMatchEmployeeMealTypePairs;

    /// <summary>
    /// PossibleMatchAdhocMealTypePairs accessor
    /// </summary>
    public ReadOnlyCollection<AdhocMealTypePair> PossibleMatchAdhocMealTypePairs => possibleMatchAdhocMealTypePairs;

    /// <summary>
    /// PossibleMatchOtherSalesTypePairs accessor
    /// </summary>
    public ReadOnlyCollection<OtherSalesTypePair> PossibleMatchOtherSalesTypePairs => possibleMatchOtherSalesTypePairs;

    /// <summary>
    /// ExistingStudentMealTypes accessor
    /// </summary>
    public ReadOnlyCollection<StudentMealType> ExistingStudentMealTypes => existingStudentMealTypes;

    /// <summary>
    /// ExistingEmployeeMealTypes accessor
    /// </summary>
    public ReadOnlyCollection<EmployeeMealType> ExistingEmployeeMealTypes => existingEmployeeMealTypes;

    /// <summary>
    /// ExistingAdhocMealTypes accessor
    /// </summary>
    public ReadOnlyCollection<AdhocMealType> ExistingAdhocMealTypes => existingAdhocMealTypes;

    /// <summary>
    /// ExistingOtherSalesTypes accessor
    /// </summary>
    public ReadOnlyCollection<OtherSalesType> ExistingOtherSalesTypes => existingOtherSalesTypes;

    /// <summary>
    /// RejectedMatchStudentMealTypePairs accessor
    /// </summary>
    public List<StudentMealTypePair> RejectedMatchStudentMealTypePairs => rejectedMatchStudentMealTypePairs;

    /// <summary>
    /// RejectedMatchEmployeeMealTypePairs accessor
    /// </summary>
    public List<EmployeeMealTypePair> RejectedMatchEmployeeMealTypePairs => rejectedMatchEmployeeMealTypePairs;

    /// <summary>
    /// RejectedMatchAdhocMealTypePairs accessor
    /// </summary>
    public List<AdhocMealTypePair> RejectedMatchAdhocMealTypePairs => rejectedMatchAdhocMealTypePairs;

    /// <summary>
    /// RejectedMatchOtherSalesTypePairs accessor
    /// </summary>
    public List<OtherSalesTypePair> RejectedMatchOtherSalesTypePairs => rejectedMatchOtherSalesTypePairs;

    /// <summary>
    /// ConfirmedMatchStudentMealTypePairs accessor
    /// </summary>
    public List<StudentMealTypePair> ConfirmedMatchStudentMealTypePairs => confirmedMatchStudentMealTypePairs;

    /// <summary>
    /// ConfirmedMatchEmployeeMealTypePairs accessor
    /// </summary>
    public List<EmployeeMealTypePair> ConfirmedMatchEmployeeMealTypePairs => confirmedMatchEmployeeMealTypePairs;

    /// <summary>
    /// ConfirmedMatchAdhocMealTypePairs accessor
    /// </summary>
    public List<AdhocMealTypePair> ConfirmedMatchAdhocMealTypePairs => confirmedMatchAdhocMealTypePairs;

    /// <summary>
    /// ConfirmedMatchOtherSalesTypePairs accessor
    /// </summary>
    public List<OtherSalesTypePair> ConfirmedMatchOtherSalesTypePairs => confirmedMatchOtherSalesTypePairs;

    /// <summary>
    /// RejectedStudentMealDefinitions accessor
    /// </summary>
    public ReadOnlyCollection<StudentMealDefinition> RejectedStudentMealDefinitions => rejectedStudentMealDefinitions;

    /// <summary>
    /// RejectedEmployeeMealDefinitions accessor
    /// </summary>
    public ReadOnlyCollection<EmployeeMealDefinition> RejectedEmployeeMealDefinitions => rejectedEmployeeMealDefinitions;

    /// <summary>
    /// RejectedAdhocMealDefinitions accessor
    /// </summary>
    public ReadOnlyCollection<AdhocMealDefinition> RejectedAdhocMealDefinitions => rejectedAdhocMealDefinitions;

    /// <summary>
    /// RejectedOtherSalesDefinitions accessor
    /// </summary>
    public ReadOnlyCollection<OtherSalesDefinition> RejectedOtherSalesDefinitions => rejectedOtherSalesDefinitions;

    /// <summary>
    /// NewStudentMealDefinitions accessor
    /// </summary>
    public ReadOnlyCollection<StudentMealDefinition> NewStudentMealDefinitions => newStudentMealDefinitions;

    /// <summary>
    /// NewEmployeeMealDefinitions accessor
    /// </summary>
    public ReadOnlyCollection<EmployeeMealDefinition> NewEmployeeMealDefinitions => newEmployeeMealDefinitions;

    /// <summary>
    /// NewAdhocMealDefinitions accessor
    /// </summary>
    public ReadOnlyCollection<AdhocMealDefinition> NewAdhocMealDefinitions => newAdhocMealDefinitions;

    /// <summary>
    /// NewOtherSalesDefinitions accessor
    /// </summary>
    public ReadOnlyCollection<OtherSalesDefinition> NewOtherSalesDefinitions => newOtherSalesDefinitions;

    /// <summary>
    /// UpdateStudentMealDefinitions accessor
    /// </summary>
    public ReadOnlyCollection<StudentMealDefinition> UpdateStudentMealDefinitions => updateStudentMealDefinitions;

    /// <summary>
    /// UpdateEmployeeMealDefinitions accessor
    /// </summary>
    public ReadOnlyCollection<EmployeeMealDefinition> UpdateEmployeeMealDefinitions => updateEmployeeMealDefinitions;

    /// <summary>
    /// UpdateAdhocMealDefinitions accessor
    /// </summary>
    public ReadOnlyCollection<AdhocMealDefinition> UpdateAdhocMealDefinitions => updateAdhocMealDefinitions;

    /// <summary>
    /// UpdateOtherSalesDefinitions accessor
    /// </summary>
    public ReadOnlyCollection<OtherSalesDefinition> UpdateOtherSalesDefinitions => updateOtherSalesDefinitions;

    /// <summary>
    /// Indicates whether this ImportMealDefinitionsWizard can be executed, regardless of type of user.
    /// </summary>
    public static bool CanExecute => Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.DINING_PAYMENTS_SETTINGS_MENU);

    /// <summary> 
    /// MealDefinitionLoadException Delegate
    /// </summary> 
    public MealDefinitionLoadExceptionDelegate MealDefinitionLoadException;

    /// <summary>
    /// Passes a load failure to the subscriber. When nothing is assigned, the exception is dropped
    /// and only LoadImportFile's false result shows that it failed.
    /// </summary>
    private void onMealDefinitionLoadException(SystemException caught)
    {
        // The delegate is a public field and may be null. This check keeps an unsubscribed wizard
        // from throwing a NullReferenceException in the middle of a catch block.
        if (MealDefinitionLoadException != null)
        {
            MealDefinitionLoadException(caught);
        }
    }

    /// <summary> 
    /// MealDefinitionFormatException Delegate
    /// </summary> 
    public MealDefinitionFormatExceptionDelegate MealDefinitionFormatException;

    /// <summary>
    /// Passes a format or schema failure to the subscriber. With no subscriber,
    /// CheckImportFileFormat just returns false.
    /// </summary>
    private void onMealDefinitionFormatException(SystemException caught)
    {
        if (MealDefinitionFormatException != null)
        {
            MealDefinitionFormatException(caught);
        }
    }

    /// <summary> 
    /// MealDefinitionSaveException Delegate
    /// </summary> 
    public MealDefinitionSaveExceptionDelegate MealDefinitionSaveException;

    /// <summary>
    /// Passes one of the four registered database exceptions from Save to the subscriber. Save then
    /// returns false.
    /// </summary>
    private void onMealDefinitionSaveException(DatabaseException caught)
    {
        if (MealDefinitionSaveException != null)
        {
            MealDefinitionSaveException(caught);
        }
    }

    /// <summary>
    /// Returns the default filename from the default import directory
    /// </summary>
    /// <returns></returns>
    public string DefaultFileName()
    {
        // Builds the wildcard pattern MealDefinitions_*.xml, which a file dialog can use as its
        // filter.
        string fileName = "MealDefinitions_" + '*' + "." + "xml";
        // The pattern is left bare when no default directory was stored. That happens until a Save
        // succeeds, because Save is where the directory gets recorded.
        if (Entities.DinnerMoney.Cache.DefaultMealDefinitionsImportDirectory is not null && Entities.DinnerMoney.Cache.DefaultMealDefinitionsImportDirectory != string.Empty)
        {
            // For example, a stored directory of Imports gives Imports\MealDefinitions_*.xml on
            // Windows.
            fileName = Path.Combine(Entities.DinnerMoney.Cache.DefaultMealDefinitionsImportDirectory, fileName);
        }
        return fileName;
    }
    /// <summary>
    /// Loads the import file by reading the XML content
    /// </summary>
    /// <param name="fileName">Name of the file to load</param>
    /// <returns>Indicates success</returns>
    public bool LoadImportFile(string fileName)
    {
        // An empty name is refused the same way as null, with an ArgumentNullException, before any
        // file access.
        if (string.IsNullOrEmpty(fileName))
        {
            throw new ArgumentNullException("fileName");
        }

        // Stays false unless the load finishes, so a caught failure returns false after the
        // delegate is called.
        var result = false;
        // Only SystemException and its subclasses are caught, which covers IO and XML parse
        // errors. A failed load leaves any earlier document in place, because the assignment never
        // runs.
        try
        {
            document = loadDocument(fileName);
            result = true;
        }
        catch (SystemException caught)
        {
            onMealDefinitionLoadException(caught);
        }
        return result;
    }

    /// <summary>
    /// Kept apart from LoadImportFile so that the real file access sits in one small static method.
    /// </summary>
    [CoverageExclude]
    private static XmlDocument loadDocument(string fileName)
    {
        var document = new XmlDocument();
        // A null resolver stops Load from fetching external DTDs or entities that the file refers
        // to. Only the file's own content is parsed.
        document.XmlResolver = null;
        document.Load(fileName);
        return document;
    }

    /// <summary>
    /// Checks that the import file is valid to the XSD file format
    /// </summary>
    /// <returns>Indicates success</returns>
    public bool CheckImportFileFormat()
    {
        // Needs a document from a successful LoadImportFile.
        if (document is null)
        {
            throw new ApplicationException("No XML Document to work with exists.");
        }

        // The two checks below throw XmlException, which derives from SystemException. The catch
        // therefore reports them through the format delegate, and the method returns false instead
        // of letting them escape.
        var result = false;
        try
        {
            // The root element must have exactly this name and be in the meal-definitions
            // namespace. A file with the right name in another namespace fails here, before schema
            // validation runs.
            if (document.DocumentElement.Name != "DinnerMoneyMealDefinitionsRoot"
                || document.DocumentElement.NamespaceURI != XMLSchema.NAMESPACE_DNY_MD)
            {
                throw new XmlException("File type failure.");
            }

            // Schema validation comes second, so an unrelated XML file gets the clearer file-type
            // message.
            if (!Utilities.XML.ValidateXMLDocument(document))
            {
                throw new XmlException("Schema validation failure.");
            }

            result = true;
        }
        catch (SystemException caught)
        {
            onMealDefinitionFormatException(caught);
        }

        return result;
    }

    /// <summary>
    /// Conversion of the XML document contents into the Meal Definition objects
    /// </summary>
    public void ProcessImportFile()
    {
        // Does not check the format itself. CheckImportFileFormat is expected to have returned
        // true first, or the entity constructors get an unvalidated root.
        if (document is null)
        {
            throw new ApplicationException("No XML Document to work with exists.");
        }

        // All eight collections are rebuilt from the root each time, which replaces any earlier
        // import results.
        XmlElement documentRoot = document.DocumentElement;
        // The type collections are built before the definitions, because each definitions
        // constructor takes the matching types so it can link every definition to its MealType.
        importedStudentMealTypes = new StudentMealTypes(documentRoot);
        importedEmployeeMealTypes = new EmployeeMealTypes(documentRoot);
        importedAdhocMealTypes = new AdhocMealTypes(documentRoot);
        importedOtherSalesTypes = new OtherSalesTypes(documentRoot);
        importedStudentMealDefinitions = new StudentMealDefinitions(documentRoot, importedStudentMealTypes);
        importedEmployeeMealDefinitions = new EmployeeMealDefinitions(documentRoot, importedEmployeeMealTypes);
        importedAdhocMealDefinitions = new AdhocMealDefinitions(documentRoot, importedAdhocMealTypes);
        importedOtherSalesDefinitions = new OtherSalesDefinitions(documentRoot, importedOtherSalesTypes);
    }

    /// <summary>
    /// Compile of relevant lookup and meal definition funding entities to assist in the import process.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [DatabaseCommandAttribute("symetro.dyn_pix_ImportMealDefinitionsWizard_Load")]
    public void Load()
    {
        // Needs ProcessImportFile to have run and found at least one definition of any kind. A
        // file with types but no definitions is refused.
        if (importedStudentMealDefinitions is null
            || importedEmployeeMealDefinitions is null
            || importedAdhocMealDefinitions is null
            || importedOtherSalesDefinitions is null
            || importedStudentMealDefinitions.Count + importedEmployeeMealDefinitions.Count + importedAdhocMealDefinitions.Count + importedOtherSalesDefinitions.Count == 0)
        {
            throw new ApplicationException("No Imported Meal Definitions to work with exist.");
        }

        // The command text comes from the DatabaseCommandAttribute on this method. NoInlining
        // keeps this method as the caller, so the attribute that gets read is this one.
        var command = createDatabaseCommandFromAttribute();
        command.CommandType = CommandType.StoredProcedure;
        // Each kind sends its imported definitions as XML, so the procedure can return the
        // existing definitions that relate to them.
        addCommandParameter(command, "@student_meal_definitions_XML", importedStudentMealDefinitions.GetMealDefinitionsLoadXMLContent());
        addCommandParameter(command, "@employee_meal_definitions_XML", importedEmployeeMealDefinitions.GetMealDefinitionsLoadXMLContent());
        addCommandParameter(command, "@adhoc_meal_definitions_XML", importedAdhocMealDefinitions.GetMealDefinitionsLoadXMLContent());
        addCommandParameter(command, "@other_sales_definitions_XML", importedOtherSalesDefinitions.GetMealDefinitionsLoadXMLContent());

        // The returned DataSet must contain twelve tables, in the order of the TABLE_ constants.
        DataSet ds = Entities.Cache.CurrentDatabase.RetrieveDataSet(command);

        // The four type lookups go into the shared cache. The CheckExisting...Types methods then
        // compare against these freshly read rows, so Load must come before them.
        Entities.DinnerMoney.Cache.PopulateStudentMealTypes(ds.Tables[TABLE_STUDENT_MEAL_TYPES]);
        Entities.DinnerMoney.Cache.PopulateEmployeeMealTypes(ds.Tables[TABLE_EMPLOYEE_MEAL_TYPES]);
        Entities.DinnerMoney.Cache.PopulateAdhocMealTypes(ds.Tables[TABLE_ADHOC_MEAL_TYPES]);
        Entities.DinnerMoney.Cache.PopulateOtherSalesTypes(ds.Tables[TABLE_OTHER_SALES_TYPES]);

        DataRelation dr;

        // Links each definition row to its charge rows by definition ID, so the definitions
        // collection can build each definition's charges from the child rows.
        dr = new DataRelation("StudentMealDefinitionCharges", ds.Tables[TABLE_STUDENT_MEAL_DEFINITIONS].Columns["student_meal_definition_id"], ds.Tables[TABLE_STUDENT_MEAL_CHARGES].Columns["student_meal_definition_id"]);
        ds.Relations.Add(dr);
        // Replaces any definitions read by an earlier Load. Changes already made to the old
        // objects by CheckExistingMealDefinitions are lost, and that check has to be run again.
        existingStudentMealDefinitions = new StudentMealDefinitions(ds.Tables[TABLE_STUDENT_MEAL_DEFINITIONS], dr);

        dr = new DataRelation("EmployeeMealDefinitionCharges", ds.Tables[TABLE_EMPLOYEE_MEAL_DEFINITIONS].Columns["employee_meal_definition_id"], ds.Tables[TABLE_EMPLOYEE_MEAL_CHARGES].Columns["employee_meal_definition_id"]);
        ds.Relations.Add(dr);
        existingEmployeeMealDefinitions = new EmployeeMealDefinitions(ds.Tables[TABLE_EMPLOYEE_MEAL_DEFINITIONS], dr);

        dr = new DataRelation("AdhocMealDefinitionCharges", ds.Tables[TABLE_ADHOC_MEAL_DEFINITIONS].Columns["adhoc_meal_definition_id"], ds.Tables[TABLE_ADHOC_MEAL_CHARGES].Columns["adhoc_meal_definition_id"]);
        ds.Relations.Add(dr);
        existingAdhocMealDefinitions = new AdhocMealDefinitions(ds.Tables[TABLE_ADHOC_MEAL_DEFINITIONS], dr);

        dr = new DataRelation("OtherSalesDefinitionCharges", ds.Tables[TABLE_OTHER_SALES_DEFINITIONS].Columns["other_sales_definition_id"], ds.Tables[TABLE_OTHER_SALES_CHARGES].Columns["other_sales_definition_id"]);
        ds.Relations.Add(dr);
        existingOtherSalesDefinitions = new OtherSalesDefinitions(ds.Tables[TABLE_OTHER_SALES_DEFINITIONS], dr);
    }

    /// <summary>
    /// Perform the check on the Student Meal Types so that they can be reused if they exist.
    /// Check first against Code, then against description.
    /// Works on the ImportedStudentMealTypes collection, and compares it against Cache.StudentMealTypes
    /// </summary>
    public void CheckExistingStudentMealTypes()
    {
        // Needs ProcessImportFile. The comparison uses the cached student types, which Load
        // refreshes.
        if (importedStudentMealTypes is null)
        {
            throw new ApplicationException("No ImportedStudentMealTypes to work with.");
        }

        // Results are gathered in local lists and published together at the end, so readers never
        // see a partly filled set.
        var nonExistingStudentMealTypesTemp = new List<StudentMealType>();
        var possibleMatchStudentMealTypePairsTemp = new List<StudentMealTypePair>();
        var existingStudentMealTypesTemp = new List<StudentMealType>();

        StudentMealType matchingMealType;

        // Every imported type ends up in exactly one of the three lists: no code match, code match
        // with a different description, or code and description match.
        foreach (StudentMealType importedMealType in importedStudentMealTypes)
        {
            matchingMealType = Entities.DinnerMoney.Cache.StudentMealTypes.FindStudentMealTypeByCode(importedMealType.Code);
            if (matchingMealType is null)
            {
                nonExistingStudentMealTypesTemp.Add(importedMealType);
            }
            else
            {
                // The cached ID is copied onto the imported type whenever the code matches,
                // including for possible matches. Unless the pair is later rejected, definitions
                // using this type save with the existing type's ID.
                importedMealType.StudentMealTypeIDAttribute.Value = matchingMealType.StudentMealTypeIDAttribute.Value;
                // The comparison ignores case, so a Hot Meal against HOT MEAL counts as the same
                // type, while Hot Meal against Hot Lunch becomes a possible-match pair for the
                // user to confirm or reject.
                if (string.Compare(matchingMealType.Description, importedMealType.Description, true) != 0)
                {
                    possibleMatchStudentMealTypePairsTemp.Add(new StudentMealTypePair(importedMealType, matchingMealType));
                }
                else
                {
                    existingStudentMealTypesTemp.Add(importedMealType);
                }
            }
        }
        nonExistingStudentMealTypes = nonExistingStudentMealTypesTemp.AsReadOnly();
        possibleMatchStudentMealTypePairs = possibleMatchStudentMealTypePairsTemp.AsReadOnly();
        existingStudentMealTypes = existingStudentMealTypesTemp.AsReadOnly();

        // Earlier user decisions are thrown away because the pairs they referred to have just been
        // replaced. Calling this again after the user has chosen undoes those choices.
        confirmedMatchStudentMealTypePairs.Clear();
        rejectedMatchStudentMealTypePairs.Clear();
    }

    /// <summary>
    /// Perform the check on the Employee Meal Types so that they can be reused if they exist.
    /// Check first against Code, then against description.
    /// Works on the ImportedEmployeeMealTypes collection, and compares it against Cache.EmployeeMealTypes
    /// </summary>
    public void CheckExistingEmployeeMealTypes()
    {
        // Same matching as the student check, against the cached employee types refreshed by Load.
        if (importedEmployeeMealTypes is null)
        {
            throw new ApplicationException("No ImportedEmployeeMealTypes to work with.");
        }

        var nonExistingEmployeeMealTypesTemp = new List<EmployeeMealType>();
        var possibleMatchEmployeeMealTypePairsTemp = new List<EmployeeMealTypePair>();
        var existingEmployeeMealTypesTemp = new List<EmployeeMealType>();

        EmployeeMealType matchingMealType;

        foreach (EmployeeMealType importedMealType in importedEmployeeMealTypes)
        {
            matchingMealType = Entities.DinnerMoney.Cache.EmployeeMealTypes.FindEmployeeMealTypeByCode(importedMealType.Code);
            if (matchingMealType is null)
            {
                nonExistingEmployeeMealTypesTemp.Add(importedMealType);
            }
            else
            {
                // The imported employee type takes the cached ID as soon as the code matches. The
                // description only decides between the possible-match list and the existing list.
                importedMealType.EmployeeMealTypeIDAttribute.Value = matchingMealType.EmployeeMealTypeIDAttribute.Value;
                if (string.Compare(matchingMealType.Description, importedMealType.Description, true) != 0)
                {
                    possibleMatchEmployeeMealTypePairsTemp.Add(new EmployeeMealTypePair(importedMealType, matchingMealType));
                }
                else
                {
                    existingEmployeeMealTypesTemp.Add(importedMealType);
                }
            }
        }
        nonExistingEmployeeMealTypes = nonExistingEmployeeMealTypesTemp.AsReadOnly();
        possibleMatchEmployeeMealTypePairs = possibleMatchEmployeeMealTypePairsTemp.AsReadOnly();
        existingEmployeeMealTypes = existingEmployeeMealTypesTemp.AsReadOnly();

        // Clears the employee decisions, as the student check does, since they refer to the pairs
        // just replaced.
        confirmedMatchEmployeeMealTypePairs.Clear();
        rejectedMatchEmployeeMealTypePairs.Clear();
    }

    /// <summary>
    /// Perform the check on the Adhoc Meal Types so that they can be reused if they exist.
    /// Check first against Code, then against description.
    /// Works on the ImportedAdhocMealTypes collection, and compares it against Cache.AdhocMealTypes
    /// </summary>
    public void CheckExistingAdhocMealTypes()
    {
        // Same matching against the cached adhoc types.
        if (importedAdhocMealTypes is null)
        {
            throw new ApplicationException("No ImportedAdhocMealTypes to work with.");
        }

        var nonExistingAdhocMealTypesTemp = new List<AdhocMealType>();
        var possibleMatchAdhocMealTypePairsTemp = new List<AdhocMealTypePair>();
        var existingAdhocMealTypesTemp = new List<AdhocMealType>();

        AdhocMealType matchingMealType;

        foreach (AdhocMealType importedMealType in importedAdhocMealTypes)
        {
            matchingMealType = Entities.DinnerMoney.Cache.AdhocMealTypes.FindAdhocMealTypeByCode(importedMealType.Code);
            if (matchingMealType is null)
            {
                nonExistingAdhocMealTypesTemp.Add(importedMealType);
            }
            else
            {
                // Adhoc types matched by code take the cached ID, whatever their description.
                importedMealType.AdhocMealTypeIDAttribute.Value = matchingMealType.AdhocMealTypeIDAttribute.Value;
                if (string.Compare(matchingMealType.Description, importedMealType.Description, true) != 0)
                {
                    possibleMatchAdhocMealTypePairsTemp.Add(new AdhocMealTypePair(importedMealType, matchingMealType));
                }
                else
                {
                    existingAdhocMealTypesTemp.Add(importedMealType);
                }
            }
        }
        nonExistingAdhocMealTypes = nonExistingAdhocMealTypesTemp.AsReadOnly();
        possibleMatchAdhocMealTypePairs = possibleMatchAdhocMealTypePairsTemp.AsReadOnly();
        existingAdhocMealTypes = existingAdhocMealTypesTemp.AsReadOnly();

        // Any earlier adhoc confirm and reject choices are discarded here.
        confirmedMatchAdhocMealTypePairs.Clear();
        rejectedMatchAdhocMealTypePairs.Clear();
    }

    /// <summary>
    /// Perform the check on the OtherSales Meal Types so that they can be reused if they exist.
    /// Check first against Code, then against description.
    /// Works on the ImportedOtherSalesTypes collection, and compares it against Cache.OtherSalesTypes
    /// </summary>
    public void CheckExistingOtherSalesTypes()
    {
        // Same matching against the cached other sales types.
        if (importedOtherSalesTypes is null)
        {
            throw new ApplicationException("No ImportedOtherSalesTypes to work with.");
        }

        var nonExistingOtherSalesTypesTemp = new List<OtherSalesType>();
        var possibleMatchOtherSalesTypePairsTemp = new List<OtherSalesTypePair>();
        var existingOtherSalesTypesTemp = new List<OtherSalesType>();

        OtherSalesType matchingMealType;

        foreach (OtherSalesType importedMealType in importedOtherSalesTypes)
        {
            matchingMealType = Entities.DinnerMoney.Cache.OtherSalesTypes.FindOtherSalesTypeByCode(importedMealType.Code);
            if (matchingMealType is null)
            {
                nonExistingOtherSalesTypesTemp.Add(importedMealType);
            }
            else
            {
                // Other sales types matched by code take the cached ID, whatever their
                // description.
                importedMealType.OtherSalesTypeIDAttribute.Value = matchingMealType.OtherSalesTypeIDAttribute.Value;
                if (string.Compare(matchingMealType.Description, importedMealType.Description, true) != 0)
                {
                    possibleMatchOtherSalesTypePairsTemp.Add(new OtherSalesTypePair(importedMealType, matchingMealType));
                }
                else
                {
                    existingOtherSalesTypesTemp.Add(importedMealType);
                }
            }
        }
        nonExistingOtherSalesTypes = nonExistingOtherSalesTypesTemp.AsReadOnly();
        possibleMatchOtherSalesTypePairs = possibleMatchOtherSalesTypePairsTemp.AsReadOnly();
        existingOtherSalesTypes = existingOtherSalesTypesTemp.AsReadOnly();

        // Any earlier other sales confirm and reject choices are discarded here.
        confirmedMatchOtherSalesTypePairs.Clear();
        rejectedMatchOtherSalesTypePairs.Clear();
    }

    /// <summary>
    /// Performs the check on the Meal Definitions, based on the results of the lookup checks above. Indicates whether some meal definitions are a duplicate description, when the Type is non-existing.
    /// </summary>
    public void CheckExistingMealDefinitions()
    {
        // All four type checks must have run, because each definition check reads its kind's
        // non-existing list.
        if (nonExistingStudentMealTypes is null
            || nonExistingEmployeeMealTypes is null
            || nonExistingAdhocMealTypes is null
            || nonExistingOtherSalesTypes is null)
        {
            throw new ApplicationException("NonExistingLookupTypes not defined");
        }

        // Load must have run, because matching by description needs the existing definitions from
        // the database.
        if (existingStudentMealDefinitions is null
            || existingEmployeeMealDefinitions is null
            || existingAdhocMealDefinitions is null
            || existingOtherSalesDefinitions is null)
        {
            throw new ApplicationException("ExistingXxxMealDefinitions not defined");
        }

        // Each kind is checked on its own and republishes its rejected, new and update lists.
        // Running this again rebuilds all twelve lists from the current user decisions.
        checkExistingStudentMealDefinitions();
        checkExistingEmployeeMealDefinitions();
        checkExistingAdhocMealDefinitions();
        checkExistingOtherSalesDefinitions();
    }

    /// <summary>
    /// Sorts the imported student definitions into rejected, new and update, and merges charges
    /// into the matched existing definitions.
    /// </summary>
    private void checkExistingStudentMealDefinitions()
    {
        // Used only as a set of codes, with null values. Dictionary.Add throws ArgumentException
        // if the same code is added twice, for example when two imported types share a code.
        var nonExistingTypeCodes = new Dictionary<string, object>();
        foreach (StudentMealType mealType in nonExistingStudentMealTypes)
        {
            nonExistingTypeCodes.Add(mealType.Code, null);
        }
        // A rejected pair counts like a missing type, so its code joins the set. Pairs that are
        // only possible matches, or that are confirmed, are not added and are used through the
        // cached ID.
        foreach (StudentMealTypePair matchPair in rejectedMatchStudentMealTypePairs)
        {
            nonExistingTypeCodes.Add(matchPair.ImportedMealType.Code, null);
        }

        var rejected = new List<StudentMealDefinition>();
        var newMealDefinitions = new List<StudentMealDefinition>();
        var updateMealDefinitions = new List<StudentMealDefinition>();

        StudentMealDefinition existingMatch;
        DateTime changeDate;

        foreach (StudentMealDefinition importedMealDefinition in ImportedStudentMealDefinitions)
        {
            // The check goes by the definition's type code, so one unusable type rejects every
            // definition that uses it.
            if (nonExistingTypeCodes.ContainsKey(importedMealDefinition.MealType.Code))
            {
                rejected.Add(importedMealDefinition);
            }
            else
            {
                // Matching goes by description only. For a code-matched type, the description of
                // the definition decides whether this is an insert or an update.
                existingMatch = existingStudentMealDefinitions.FindItemByDescription(importedMealDefinition.Description);
                if (existingMatch is null)
                {
                    newMealDefinitions.Add(importedMealDefinition);
                }
                else
                {
                    // The existing definition takes the imported type, which already holds the
                    // cached type ID. This object, not the imported one, is what gets saved.
                    existingMatch.MealType = importedMealDefinition.MealType;
                    updateMealDefinitions.Add(existingMatch);

                    // LeastStartDate is read with .Value, so the imported definition must have a
                    // charge start date here. The change date is the later of the imported start
                    // and the day after the existing charges were last used.
                    changeDate = getChangeDate(existingMatch.MealCharges.GreatestLastUsedDate, importedMealDefinition.MealCharges.LeastStartDate.Value);
                    // New charges are added before the existing ones are trimmed. The trimming
                    // step alters only charges with a positive DateRangeID.
                    addImportedMealCharges(importedMealDefinition.MealCharges, existingMatch.MealCharges, changeDate, existingMatch.MealDefinitionID);
                    updateExistingMealCharges(existingMatch.MealCharges, changeDate);
                }
            }
        }
        rejectedStudentMealDefinitions = new ReadOnlyCollection<StudentMealDefinition>(rejected);
        newStudentMealDefinitions = new ReadOnlyCollection<StudentMealDefinition>(newMealDefinitions);
        updateStudentMealDefinitions = new ReadOnlyCollection<StudentMealDefinition>(updateMealDefinitions);
    }

    /// <summary>
    /// Follows the student definition check for employee definitions and their charges.
    /// </summary>
    private void checkExistingEmployeeMealDefinitions()
    {
        var nonExistingTypeCodes = new Dictionary<string, object>();
        foreach (EmployeeMealType mealType in nonExistingEmployeeMealTypes)
        {
            nonExistingTypeCodes.Add(mealType.Code, null);
        }
        // Codes from rejected employee pairs are treated as missing, the same way as codes with no
        // cached type.
        foreach (EmployeeMealTypePair matchPair in rejectedMatchEmployeeMealTypePairs)
        {
            nonExistingTypeCodes.Add(matchPair.ImportedMealType.Code, null);
        }

        var rejected = new List<EmployeeMealDefinition>();
        var newMealDefinitions = new List<EmployeeMealDefinition>();
        var updateMealDefinitions = new List<EmployeeMealDefinition>();

        EmployeeMealDefinition existingMatch;
        DateTime changeDate;

        foreach (EmployeeMealDefinition importedMealDefinition in importedEmployeeMealDefinitions)
        {
            if (nonExistingTypeCodes.ContainsKey(importedMealDefinition.MealType.Code))
            {
                rejected.Add(importedMealDefinition);
            }
            else
            {
                // Looks for an existing employee definition with the same description. If there is
                // none, the imported definition is inserted as new.
                existingMatch = existingEmployeeMealDefinitions.FindItemByDescription(importedMealDefinition.Description);
                if (existingMatch is null)
                {
                    newMealDefinitions.Add(importedMealDefinition);
                }
                else
                {
                    existingMatch.MealType = importedMealDefinition.MealType;
                    updateMealDefinitions.Add(existingMatch);

                    // Works out the employee change date from the existing charges' last use and
                    // the earliest imported start.
                    changeDate = getChangeDate(existingMatch.MealCharges.GreatestLastUsedDate, importedMealDefinition.MealCharges.LeastStartDate.Value);
                    addImportedMealCharges(importedMealDefinition.MealCharges, existingMatch.MealCharges, changeDate, existingMatch.MealDefinitionID);
                    updateExistingMealCharges(existingMatch.MealCharges, changeDate);
                }
            }
        }
        rejectedEmployeeMealDefinitions = new ReadOnlyCollection<EmployeeMealDefinition>(rejected);
        newEmployeeMealDefinitions = new ReadOnlyCollection<EmployeeMealDefinition>(newMealDefinitions);
        updateEmployeeMealDefinitions = new ReadOnlyCollection<EmployeeMealDefinition>(updateMealDefinitions);
    }

    /// <summary>
    /// Follows the student definition check for adhoc definitions.
    /// </summary>
    private void checkExistingAdhocMealDefinitions()
    {
        var nonExistingTypeCodes = new Dictionary<string, object>();
        foreach (AdhocMealType mealType in nonExistingAdhocMealTypes)
        {
            nonExistingTypeCodes.Add(mealType.Code, null);
        }
        // Codes from rejected adhoc pairs join the missing codes, so their definitions are
        // rejected.
        foreach (AdhocMealTypePair matchPair in rejectedMatchAdhocMealTypePairs)
        {
            nonExistingTypeCodes.Add(matchPair.ImportedMealType.Code, null);
        }

        var rejected = new List<AdhocMealDefinition>();
        var newMealDefinitions = new List<AdhocMealDefinition>();
        var updateMealDefinitions = new List<AdhocMealDefinition>();

        AdhocMealDefinition existingMatch;
        DateTime changeDate;

        foreach (AdhocMealDefinition importedMealDefinition in importedAdhocMealDefinitions)
        {
            if (nonExistingTypeCodes.ContainsKey(importedMealDefinition.MealType.Code))
            {
                rejected.Add(importedMealDefinition);
            }
            else
            {
                // A description match turns the existing adhoc definition into an update target.
                existingMatch = existingAdhocMealDefinitions.FindItemByDescription(importedMealDefinition.Description);
                if (existingMatch is null)
                {
                    newMealDefinitions.Add(importedMealDefinition);
                }
                else
                {
                    existingMatch.MealType = importedMealDefinition.MealType;
                    updateMealDefinitions.Add(existingMatch);

                    // The adhoc charges are merged around the change date in the same
                    // add-then-trim order.
                    changeDate = getChangeDate(existingMatch.MealCharges.GreatestLastUsedDate, importedMealDefinition.MealCharges.LeastStartDate.Value);
                    addImportedMealCharges(importedMealDefinition.MealCharges, existingMatch.MealCharges, changeDate, existingMatch.MealDefinitionID);
                    updateExistingMealCharges(existingMatch.MealCharges, changeDate);
                }
            }
        }
        rejectedAdhocMealDefinitions = new ReadOnlyCollection<AdhocMealDefinition>(rejected);
        newAdhocMealDefinitions = new ReadOnlyCollection<AdhocMealDefinition>(newMealDefinitions);
        updateAdhocMealDefinitions = new ReadOnlyCollection<AdhocMealDefinition>(updateMealDefinitions);
    }

    /// <summary>
    /// Follows the student definition check for other sales definitions.
    /// </summary>
    private void checkExistingOtherSalesDefinitions()
    {
        var nonExistingTypeCodes = new Dictionary<string, object>();
        foreach (OtherSalesType mealType in nonExistingOtherSalesTypes)
        {
            nonExistingTypeCodes.Add(mealType.Code, null);
        }
        // Codes from rejected other sales pairs join the missing codes.
        foreach (OtherSalesTypePair matchPair in rejectedMatchOtherSalesTypePairs)
        {
            nonExistingTypeCodes.Add(matchPair.ImportedMealType.Code, null);
        }

        var rejected = new List<OtherSalesDefinition>();
        var newMealDefinitions = new List<OtherSalesDefinition>();
        var updateMealDefinitions = new List<OtherSalesDefinition>();

        OtherSalesDefinition existingMatch;
        DateTime changeDate;

        foreach (OtherSalesDefinition importedMealDefinition in importedOtherSalesDefinitions)
        {
            if (nonExistingTypeCodes.ContainsKey(importedMealDefinition.MealType.Code))
            {
                rejected.Add(importedMealDefinition);
            }
            else
            {
                // A description match turns the existing other sales definition into an update
                // target.
                existingMatch = existingOtherSalesDefinitions.FindItemByDescription(importedMealDefinition.Description);
                if (existingMatch is null)
                {
                    newMealDefinitions.Add(importedMealDefinition);
                }
                else
                {
                    existingMatch.MealType = importedMealDefinition.MealType;
                    updateMealDefinitions.Add(existingMatch);

                    // The other sales charges are merged around the change date in the same
                    // add-then-trim order.
                    changeDate = getChangeDate(existingMatch.MealCharges.GreatestLastUsedDate, importedMealDefinition.MealCharges.LeastStartDate.Value);
                    addImportedMealCharges(importedMealDefinition.MealCharges, existingMatch.MealCharges, changeDate, existingMatch.MealDefinitionID);
                    updateExistingMealCharges(existingMatch.MealCharges, changeDate);
                }
            }
        }
        rejectedOtherSalesDefinitions = new ReadOnlyCollection<OtherSalesDefinition>(rejected);
        newOtherSalesDefinitions = new ReadOnlyCollection<OtherSalesDefinition>(newMealDefinitions);
        updateOtherSalesDefinitions = new ReadOnlyCollection<OtherSalesDefinition>(updateMealDefinitions);
    }

    /// <summary>
    /// Save the relevant data to the database from within a single transaction.
    /// <param name="fileName">FileName from which the original import document was sourced</param>
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [DatabaseCommandAttribute("symetro.dyn_pix_ImportMealDefinitionsWizard_Save")]
    public bool Save(string fileName)
    {
        // The file name is needed so its directory can be stored as the default import directory
        // once the save succeeds.
        if (string.IsNullOrEmpty(fileName))
        {
            throw new ArgumentNullException("fileName");
        }

        // CheckExistingMealDefinitions must have run, and at least one definition must be new or
        // updated. An import where every definition was rejected is refused here.
        if (newStudentMealDefinitions is null
            || updateStudentMealDefinitions is null
            || newEmployeeMealDefinitions is null
            || updateEmployeeMealDefinitions is null
            || newAdhocMealDefinitions is null
            || updateAdhocMealDefinitions is null
            || newOtherSalesDefinitions is null
            || updateOtherSalesDefinitions is null
            || newStudentMealDefinitions.Count + updateStudentMealDefinitions.Count + newEmployeeMealDefinitions.Count + updateEmployeeMealDefinitions.Count + newAdhocMealDefinitions.Count + updateAdhocMealDefinitions.Count + newOtherSalesDefinitions.Count + updateOtherSalesDefinitions.Count == 0)
        {
            throw new ApplicationException("No savable Meal Definitions to work with exist.");
        }

        var result = false;
        // When ReadOnly is set, nothing is sent and false is returned.
        if (!ReadOnly) //disallow save if form is in read only mode
        {
            // New and updated definitions go into one collection per kind, so each kind sends one
            // definitions XML and one charges XML.
            var studentUpdates = new StudentMealDefinitions();
            studentUpdates.AddRange(newStudentMealDefinitions);
            studentUpdates.AddRange(updateStudentMealDefinitions);

            var employeeUpdates = new EmployeeMealDefinitions();
            employeeUpdates.AddRange(newEmployeeMealDefinitions);
            employeeUpdates.AddRange(updateEmployeeMealDefinitions);

            var adhocUpdates = new AdhocMealDefinitions();
            adhocUpdates.AddRange(newAdhocMealDefinitions);
            adhocUpdates.AddRange(updateAdhocMealDefinitions);

            var othersalesUpdates = new OtherSalesDefinitions();
            othersalesUpdates.AddRange(newOtherSalesDefinitions);
            othersalesUpdates.AddRange(updateOtherSalesDefinitions);

            // The save procedure name comes from this method's attribute. NoInlining keeps it as
            // the attributed caller.
            var command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;

            addCommandParameter(command, "@student_meal_definitions_XML", studentUpdates.GetMealDefinitionsSaveXMLContent());
            addCommandParameter(command, "@student_meal_charges_XML", studentUpdates.GetMealChargesSaveXMLContent());
            addCommandParameter(command, "@employee_meal_definitions_XML", employeeUpdates.GetMealDefinitionsSaveXMLContent());
            addCommandParameter(command, "@employee_meal_charges_XML", employeeUpdates.GetMealChargesSaveXMLContent());
            addCommandParameter(command, "@adhoc_meal_definitions_XML", adhocUpdates.GetMealDefinitionsSaveXMLContent());
            addCommandParameter(command, "@adhoc_meal_charges_XML", adhocUpdates.GetMealChargesSaveXMLContent());
            addCommandParameter(command, "@other_sales_definitions_XML", othersalesUpdates.GetMealDefinitionsSaveXMLContent());
            addCommandParameter(command, "@other_sales_charges_XML", othersalesUpdates.GetMealChargesSaveXMLContent());

            // The current user's ID goes with the data as a separate parameter.
            addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);
            try
            {
                // Running the procedure inside a DatabaseTransaction means all four kinds are
                // committed together. If ExecuteNoResult throws, Commit is skipped and the using
                // block disposes the transaction.
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    // The result is whatever ExecuteNoResult reports. It stays false if a caught
                    // exception happens first.
                    result = Entities.Cache.CurrentDatabase.ExecuteNoResult(command);
                    transaction.Commit();
                    // The directory is stored only after Commit, so DefaultFileName points at the
                    // folder of the last file that was saved.
                    Cache.SetDefaultMealDefinitionsImportDirectory(Path.GetDirectoryName(fileName));
                }
            }
            catch (DatabaseExceptionDuplicateDescription caught)
            {
                onMealDefinitionSaveException(caught);
            }
            catch (DatabaseExceptionDuplicateMealType caught)
            {
                onMealDefinitionSaveException(caught);
            }
            catch (DatabaseExceptionDeleteEverUsed caught)
            {
                onMealDefinitionSaveException(caught);
            }
            catch (DatabaseExceptionUpdateExternal caught)
            {
                onMealDefinitionSaveException(caught);
            }
        }
        return result;
    }

    /// <summary>
    /// Merges imported charges into an existing definition's charges around the change date. For
    /// example, with a change date of day D: an imported charge running from D-10 with no end
    /// starts at D instead; one starting at D+5 is added as it is; one ending before D is dropped.
    /// </summary>
    private void addImportedMealCharges(AbstractUsableDateRanges importedMealCharges, AbstractUsableDateRanges existingMealCharges, DateTime changeDate, int mealDefinitionID)
    {
        // Value must hold a List of AbstractUsableDateRange, and each element must be an
        // AbstractMealCharge, or the cast or the loop fails.
        foreach (AbstractMealCharge importedMealCharge in (List<AbstractUsableDateRange>)importedMealCharges.Value)
        {
            //Existing charges are set in the collection relative to this clone of the imported 
            //charge to be added, the mealdefinition id then needs updating to the fetched one.
            importedMealCharge.MealDefinitionIDAttribute.Value = mealDefinitionID;

            // A charge whose DateRangeID is already in the existing collection is skipped. When
            // the definition check runs again, charges added on the first pass are not added a
            // second time.
            var alreadyAdded = mealChargeAlreadyAdded(importedMealCharge, existingMealCharges);
            if (!alreadyAdded)
            {
                // When the change date falls inside the imported charge, the charge's start moves
                // forward to that date before it is added.
                if (importedMealCharge.ContainsDate(changeDate))
                {
                    //Imported charge is taking effect relative to the latest effect date, it is added using that date
                    importedMealCharge.StartDate = changeDate;
                    existingMealCharges.Add(importedMealCharge);
                }
                else
                {
                    //Imported charge takes effect beyond the latest effect date, it is added with its actual dates
                    if (changeDate < importedMealCharge.StartDate)
                    {
                        existingMealCharges.Add(importedMealCharge);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Compares by DateRangeID only. Dates and amounts play no part in deciding whether a charge is
    /// already present.
    /// </summary>
    private bool mealChargeAlreadyAdded(AbstractUsableDateRange newValue, AbstractUsableDateRanges existingMealCharges)
    {
        //Determine whether a charge with the same date range id already exists
        foreach (AbstractUsableDateRange aCharge in (List<AbstractUsableDateRange>)existingMealCharges.Value)
        {
            if (aCharge.DateRangeID == newValue.DateRangeID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Adjusts stored charges so they give way to imported ones from the change date on. For
    /// example, a stored charge running from D-30 with a change date of D has its end set one
    /// minute before D. A stored charge starting at D or later is marked deleted.
    /// </summary>
    private void updateExistingMealCharges(AbstractUsableDateRanges mealCharges, DateTime changeDate)
    {
        foreach (AbstractMealCharge charge in (List<AbstractUsableDateRange>)mealCharges.Value)
        {
            // Only charges with a positive DateRangeID are changed, which the inline comment
            // treats as charges read from the database. Charges that lie wholly before the change
            // date are not touched.
            if (charge.DateRangeID > 0) //is an existing meal charge
            {
                // Because the test is less-than-or-equal, a stored charge starting exactly on the
                // change date is deleted rather than cut to zero length.
                if (changeDate <= charge.StartDate)
                {
                    charge.Status = StatusEnum.Deleted;
                }
                else if (charge.ContainsDate(changeDate))
                {
                    // One minute before the change date is used as the end, so the stored charge
                    // and the imported one that starts at the change date do not overlap.
                    charge.EndDate = changeDate.AddMinutes(-1.0);
                    charge.Status = StatusEnum.Updated;
                }
            }
        }
    }

    /// <summary>
    /// Picks the date from which imported charges take effect, without going back into a period
    /// when existing charges were already used.
    /// </summary>
    private DateTime getChangeDate(DateTime? greatestLastUsedDate, DateTime leastStartDate)
    {
        if (greatestLastUsedDate is null)
        {
            // If the existing charges were never used, the imported charges can take effect from
            // their own earliest start.
            return leastStartDate;
        }
        else
        {
            // Suppose the charges were last used on day D at 14:00 and the earliest imported start
            // is D-3. The result is midnight of D+1, because the time part is dropped before a day
            // is added. A last use that is exactly equal to the start also moves the date to the
            // next day.
            if (DateTime.Compare((DateTime)greatestLastUsedDate, leastStartDate) >= 0)
            {
                DateTime lastUsedDate = (DateTime)greatestLastUsedDate;
                return lastUsedDate.Date.AddDays(1);
            }
            else
            {
                // If the last use came strictly before the earliest imported start, for example
                // last used D-5 with a start of D, the imported start D is kept.
                return leastStartDate;
            }
        }
    }
}
