/*
 * Imports lookup definitions from an XML file into the database in two stages. LoadDataFromXMLFile
 * first reads the whole file through a schema-validating reader, with errorReadingXML collecting
 * violations into validationErrors. If there are none, it reads the file again into an XmlDocument
 * and passes each lookup entry to buildTrueLookupsFromXML or buildGroupLookupsFromXML, chosen by
 * the entry's Type text; these fill trueLookupTypes and groupLookupTypes. SaveLookups then turns
 * those two collections into four XML strings and runs one stored procedure inside a transaction.
 * Both public operations clear validationErrors first and report failure by returning false with
 * messages in that list, not by throwing.
 */
using System;
using System.Data;
using System.Xml;
using System.Xml.Schema;

using System.IO;
using System.Runtime.CompilerServices;
using System.Reflection;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// a class to import lookup maintenance from an XML file to the database 
    /// </summary>
    public sealed class ImportLookups : ProcessBase
    {
        /// <summary>
        /// Passed as a key to Cache.UserInterfaceLabel, so the user sees whatever label that call
        /// returns for this text.
        /// </summary>
        private static string FILE_NOT_FOUND_ERR_MSG = "File Not Found";

        /// <summary>
        /// Element names used with SelectSingleNode relative to the node being read, so each must
        /// be a direct child there and must match the schema's element names exactly, including
        /// case.
        /// </summary>
        private static string TAG_LOOKUPS = "Lookups";
        private static string TAG_LOOKUPCODE = "LookupCode";
        private static string TAG_MODE = "Mode";
        private static string TAG_TYPE = "Type";
        private static string TAG_CODE = "Code";
        private static string TAG_DESCRIPTION = "Description";
        private static string TAG_CATEGORY = "Category";
        private static string TAG_ACTIVE = "Active";
        private static string TAG_DISPLAYORDER = "DisplayOrder";
        private static string TAG_VALUES = "Values";

        /// <summary>
        /// Exact Type text that sends an entry to buildTrueLookupsFromXML; any Type text matching
        /// neither this nor Group means the entry is skipped without an error.
        /// </summary>
        private static string TEXT_LOOKUP_TRUE = "True";
        private static string TEXT_LOOKUP_GROUP = "Group";

        /// <summary>
        /// Column names for the type rows; the order matches vars[0] (code) and vars[1] (mode) in
        /// the two type XML builders.
        /// </summary>
        private static string[] lookupColumnNames = new string[] { "lookupCode", "lookupMode" };

        // for lookup values
        private string[] valueColumnNames = new string[]{"lookupTypeCode","Code","Description","Category",
														"Active","DisplayOrder"};


        /// <summary>
        /// Used both by the File.Exists check and by each XmlTextReader. It can be set by the
        /// constructor, by the property, or by the LoadDataFromXMLFile(string) overload.
        /// </summary>
        private string importFileName;

        /// <summary>
        /// Shared by the validation handler and by the catch blocks of load and save; it is cleared
        /// at the start of each public operation, so it holds only the latest run's errors.
        /// </summary>
        private ValidationErrors validationErrors;

        /// <summary>
        /// Kept as fields so the finally block in LoadDataFromXMLFile can close them on every exit
        /// path, including early returns.
        /// </summary>
        private XmlTextReader xmlReader;

        private XmlValidatingReader xmlValidatingReader;

        private XmlSchemaCollection xmlSchemaCollection;


        /// <summary>
        /// Replaced with new instances only once validation has passed. A load that fails earlier
        /// keeps the previous contents, and one that fails while building may leave them partly
        /// filled.
        /// </summary>
        private TrueLookupTypes trueLookupTypes = new TrueLookupTypes();

        private GroupLookupTypes groupLookupTypes = new GroupLookupTypes();

        /// <summary>
        /// a blank import lookups class
        /// </summary>
        public ImportLookups()
            : base()
        {
            // Created once per instance; each later operation clears and reuses this same list.
            validationErrors = new ValidationErrors();
        }


        /// <summary>
        /// a import lookups class which can be used to load data from an xml file
        /// </summary>
        /// <param name = "importFileName" >a fully qualified file name of an XML file containing lookup definitions/values </param>
        public ImportLookups(string importFileName)
            : this()
        {
            this.importFileName = importFileName;
        }


        /// <summary>
        /// the fully qualified file name of an XML file containing lookup definitions/values for this import process
        /// </summary>
        public string ImportFileName
        {
            get
            {
                return importFileName;
            }

            set
            {
                importFileName = value;
            }
        }

        /// <summary>
        /// Load data from the given XML file. 
        /// </summary>
        /// <returns> True if the data was loaded successfully.</returns>
        public bool LoadDataFromXMLFile()
        {
            //reinitialise validation errors
            validationErrors.Clear();

            // A missing file is reported as a validation error, and no reader is opened.
            if (!File.Exists(importFileName))
            {
                validationErrors.Add(new ValidationError(Cache.UserInterfaceLabel(FILE_NOT_FOUND_ERR_MSG), ""));
                return false;
            }

            try
            {
                xmlSchemaCollection = new XmlSchemaCollection();
                // The schema is read from a resource embedded in this assembly, so this name must
                // match the resource's full manifest name.
                XmlTextReader schemaReader = new XmlTextReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("SYMETRO.Processes.ImportLookups_Schema.xsd"));
                // A null namespace makes the collection use the schema's own targetNamespace.
                xmlSchemaCollection.Add(null, schemaReader);



                xmlReader = new XmlTextReader(importFileName);
                // External resolution is turned off on both readers, so the file cannot pull in
                // outside DTDs or entities. The validating reader gets a resolver that reads the
                // file itself and refuses everything else, rather than none: under Mono, a
                // validating reader without a resolver ignores the schema.
                xmlReader.XmlResolver = null;
                xmlValidatingReader = new XmlValidatingReader(xmlReader);
                xmlValidatingReader.XmlResolver = new FileOnlyResolver(importFileName);
                xmlValidatingReader.Schemas.Add(xmlSchemaCollection);
                xmlValidatingReader.ValidationType = ValidationType.Schema;
                // Because a handler is attached, schema violations raise this event instead of
                // throwing, so the read loop runs to the end and every violation is collected.
                // Well-formedness errors still throw XmlException.
                xmlValidatingReader.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(this.errorReadingXML);

                // a hack to validate the full xml document
                while (xmlValidatingReader.Read())
                { }

                // This return skips the Close calls below; the finally block closes the readers
                // on the validation failure path.
                if (validationErrors.Count > 0)
                    return false;

                // The first-pass readers are closed here before the file is opened again for the
                // second pass.
                xmlValidatingReader.Close();
                xmlReader.Close();



                // now process lookups
                xmlReader = new XmlTextReader(importFileName);
                // The second pass is not validated, because the first pass has already checked the
                // same file.
                xmlReader.XmlResolver = null;

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(xmlReader);
                // Uses the document element, so an XML declaration or comment before the root
                // does not change which node is used.
                XmlNode xmlNode = xmlDocument.DocumentElement;
                // Lookups must be a direct child of the root element; each of its child elements
                // is one lookup entry.
                XmlNode lookupNodes = xmlNode.SelectSingleNode(TAG_LOOKUPS);

                trueLookupTypes = new TrueLookupTypes();
                groupLookupTypes = new GroupLookupTypes();

                XmlNode typeNode;

                // For each entry, the text of its Type child decides which builder, if any,
                // handles it.
                foreach (XmlNode childNode in lookupNodes.ChildNodes)
                {
                    if (childNode != null)
                    {
                        typeNode = childNode.SelectSingleNode(TAG_TYPE);

                        // Plain string equality is used, so "true" or "TRUE" matches neither
                        // branch and the entry is skipped.
                        if (typeNode.InnerText == TEXT_LOOKUP_TRUE)
                        {
                            buildTrueLookupsFromXML(childNode);
                        }
                        else if (typeNode.InnerText == TEXT_LOOKUP_GROUP)
                        {
                            buildGroupLookupsFromXML(childNode);
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Access-denied errors on either file open are turned into a fixed message instead
                // of the exception text.
                validationErrors.Add(new ValidationError("You do not have sufficient rights to access this file", ""));
                return false;
            }
            catch (XmlException)
            {
                // Malformed XML in either pass ends here, and the exception's detail is replaced
                // by a fixed message.
                validationErrors.Add(new ValidationError("File is not in correct XML format", ""));
                return false;
            }
            catch (Exception e)
            {
                validationErrors.Add(new ValidationError(e.Message, ""));
                // Catches builder failures too. For example, a DisplayOrder of "abc" makes
                // int.Parse throw FormatException, and a value above int.MaxValue makes it throw
                // OverflowException; the message is stored.
                return false;
            }
            finally
            {
                // Runs after every return inside try. On the success path, xmlValidatingReader
                // still refers to the first-pass reader, which was already closed, and xmlReader
                // refers to the second-pass reader, which is closed only here.
                if (xmlValidatingReader != null)
                    xmlValidatingReader.Close();
                if (xmlReader != null)
                    xmlReader.Close();
            }

            // Reached only when validation found no errors and every entry was built, so the
            // collections are ready for SaveLookups.
            return true;
        }

        /// <summary>
        /// Load data from the given XML file. 
        /// </summary>
        /// <param name = "fileName" > the fully qualified name of the file</param>
        /// <returns> True if the data was loaded successfully.</returns>
        public bool LoadDataFromXMLFile(string fileName)
        {
            // The stored file name is replaced, so later calls to the parameterless overload read
            // this file.
            importFileName = fileName;
            return LoadDataFromXMLFile();
        }

        /// <summary>
        ///  Import the lookups from a file to the SYMETRO 
        /// </summary>
        /// <returns> True if the data was imported without errors </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_ImportLookups_Save")]
        public bool SaveLookups()
        {
            // Works on whatever the last load left in trueLookupTypes and groupLookupTypes; before
            // any load both are empty, so the four XML parameters carry no rows.
            bool success = true;
            validationErrors.Clear();
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            // The four XML strings are built outside the try block, so an exception while building
            // them leaves this method without being recorded in validationErrors.
            addCommandParameter(command, "@lookupTypes_xml", getTrueLookupTypesXML());
            addCommandParameter(command, "@lookupValues_xml", getTrueLookupValuesXML());

            addCommandParameter(command, "@groupTypes_xml", getGroupLookupTypesXML());
            addCommandParameter(command, "@groupValues_xml", getGroupLookupValuesXML());

            try
            {
                using (DatabaseTransaction databaseTransaction = new DatabaseTransaction())
                {
                    Cache.CurrentDatabase.ExecuteNoResult(command);
                    // Commit is reached only if execution returned normally. If ExecuteNoResult
                    // throws, Commit is skipped and the using block disposes the transaction
                    // before the catch runs.
                    databaseTransaction.Commit();
                }
            }
            catch (DatabaseException e)
            {
                validationErrors.Add(new ValidationError(e.Message, ""));
                success = false;
            }
            catch (Exception e)
            {
                // Failures of any kind are reported the same way as database exceptions: the
                // message goes into validationErrors and the result is false.
                validationErrors.Add(new ValidationError(e.Message, ""));
                success = false;
            }

            return success;
        }

        /// <summary>
        /// errors in validationg the XML against the given schema
        /// </summary>

        public ValidationErrors ValidationErrors
        {
            get
            {
                return validationErrors;
            }
        }

        /// <summary>
        /// Builds one group lookup type and its values from a single entry. Each SelectSingleNode
        /// result is used without a null check, so a missing child makes a NullReferenceException,
        /// which the load's general catch reports.
        /// </summary>
        private void buildGroupLookupsFromXML(XmlNode lookupNode)
        {
            GroupLookupType groupLookupType = new GroupLookupType();
            string lookupCode = lookupNode.SelectSingleNode(TAG_LOOKUPCODE).InnerText;
            groupLookupType.Code = lookupCode;

            string mode = lookupNode.SelectSingleNode(TAG_MODE).InnerText;
            LookupMode lookupMode = new LookupMode();
            // Only the mode's code is set here; this step does not check it against any known list
            // of modes.
            lookupMode.Code = mode;
            groupLookupType.LookupMode = lookupMode;

            GroupLookupValues groupLookupValues = new GroupLookupValues(InformationDomainEnum.Read);

            // Values is optional. Without it the type still gets an empty value collection and is
            // added.
            XmlNode lookupValuesNode = lookupNode.SelectSingleNode(TAG_VALUES);

            // lookupValuesNode.HasChildNodes doesn't work
            if (lookupValuesNode != null)
            {
                // Every child node of Values is treated as one value and must have Code,
                // Description, Category, Active and DisplayOrder children.
                foreach (XmlNode childNode in lookupValuesNode)
                {
                    GroupLookupValue groupLookupValue = new GroupLookupValue(groupLookupType);
                    groupLookupValue.Code = childNode.SelectSingleNode(TAG_CODE).InnerText;
                    groupLookupValue.Description = childNode.SelectSingleNode(TAG_DESCRIPTION).InnerText;

                    string category = childNode.SelectSingleNode(TAG_CATEGORY).InnerText;
                    GroupLookupCategory groupLookupCategory = new GroupLookupCategory(category);
                    groupLookupValue.Category = groupLookupCategory;

                    // Only the exact text "T" makes a value active; "True", "t" or empty text all
                    // give false.
                    if (childNode.SelectSingleNode(TAG_ACTIVE).InnerText == "T")
                    {
                        groupLookupValue.Active = true;
                    }
                    else
                    {
                        groupLookupValue.Active = false;
                    }

                    string displayOrderText = childNode.SelectSingleNode(TAG_DISPLAYORDER).InnerText;

                    // Empty DisplayOrder text leaves the property as the constructor set it;
                    // otherwise the text is parsed, so "3" gives 3.
                    if (displayOrderText != "")
                    {
                        groupLookupValue.DisplayOrder = int.Parse(displayOrderText);
                    }
                    groupLookupValues.Add(groupLookupValue);
                }
            }
            groupLookupType.LookupValues = groupLookupValues;
            // Added to the collection that getGroupLookupTypesXML and getGroupLookupValuesXML read
            // during SaveLookups.
            groupLookupTypes.Add(groupLookupType);
        }

        /// <summary>
        /// Mirrors buildGroupLookupsFromXML but builds true lookup types and values. It uses the
        /// same element rules, the same "T" test for Active and the same DisplayOrder parsing.
        /// </summary>
        private void buildTrueLookupsFromXML(XmlNode lookupNode)
        {
            TrueLookupType trueLookupType = new TrueLookupType();
            string lookupCode = lookupNode.SelectSingleNode(TAG_LOOKUPCODE).InnerText;
            trueLookupType.Code = lookupCode;

            string mode = lookupNode.SelectSingleNode(TAG_MODE).InnerText;
            LookupMode lookupMode = new LookupMode();
            lookupMode.Code = mode;
            trueLookupType.LookupMode = lookupMode;

            TrueLookupValues trueLookupValues = new TrueLookupValues(InformationDomainEnum.DomainTrueLookup);

            XmlNode lookupValuesNode = lookupNode.SelectSingleNode(TAG_VALUES);

            // lookupValuesNode.HasChildNodes doesn't work
            if (lookupValuesNode != null)
            {
                foreach (XmlNode childNode in lookupValuesNode)
                {
                    TrueLookupValue trueLookupValue = new TrueLookupValue(trueLookupType);
                    trueLookupValue.Code = childNode.SelectSingleNode(TAG_CODE).InnerText;
                    trueLookupValue.Description = childNode.SelectSingleNode(TAG_DESCRIPTION).InnerText;

                    string category = childNode.SelectSingleNode(TAG_CATEGORY).InnerText;
                    TrueLookupCategory trueLookupCategory = new TrueLookupCategory(category);
                    trueLookupValue.Category = trueLookupCategory;

                    if (childNode.SelectSingleNode(TAG_ACTIVE).InnerText == "T")
                    {
                        trueLookupValue.Active = true;
                    }
                    else
                    {
                        trueLookupValue.Active = false;
                    }

                    string displayOrderText = childNode.SelectSingleNode(TAG_DISPLAYORDER).InnerText;
                    if (displayOrderText != "")
                    {
                        trueLookupValue.DisplayOrder = int.Parse(displayOrderText);
                    }
                    trueLookupValues.Add(trueLookupValue);
                }
            }
            trueLookupType.LookupValues = trueLookupValues;
            // Added to the collection that getTrueLookupTypesXML and getTrueLookupValuesXML read
            // during SaveLookups.
            trueLookupTypes.Add(trueLookupType);
        }

        /// <summary>Opens the file being imported and refuses every other resource it names.</summary>
        private sealed class FileOnlyResolver : XmlUrlResolver
        {
            /// <summary>
            /// Made from the full path, so a relative name and its absolute form compare equal in
            /// GetEntity.
            /// </summary>
            private readonly Uri file;

            public FileOnlyResolver(string fileName)
            {
                file = new Uri(Path.GetFullPath(fileName));
            }

            public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
            {
                // Uri equality compares the URIs by value, so only the import file itself
                // resolves; any other DTD, entity or resource the document names throws instead of
                // being opened.
                if (absoluteUri != file)
                {
                    throw new XmlException("External resources are not read: " + absoluteUri);
                }
                return base.GetEntity(absoluteUri, role, ofObjectToReturn);
            }
        }

        private void errorReadingXML(object sender, System.Xml.Schema.ValidationEventArgs args)
        {
            // Validation handler: it keeps going after each violation and only stores the message,
            // so the validation loop reports all violations at once.
            validationErrors.Add(new ValidationError(args.Message, ""));
        }

        /// <summary>
        /// Builds one row per true lookup type with its code and mode code, laid out by
        /// lookupColumnNames.
        /// </summary>
        private string getTrueLookupTypesXML()
        {
            DatabaseXMLParameter databaseXMLParameter = new DatabaseXMLParameter();
            Object[] vars = new Object[2];

            foreach (TrueLookupType trueLookupType in trueLookupTypes)
            {
                vars[0] = trueLookupType.Code;
                // A mode whose attribute is null is sent as an empty string instead of being left
                // out.
                if (!trueLookupType.LookupModeAttribute.IsNull)
                    vars[1] = trueLookupType.LookupMode.Code;
                else
                    vars[1] = "";

                databaseXMLParameter.AppendData(vars);
            }
            return databaseXMLParameter.XMLContent(lookupColumnNames);
        }

        /// <summary>
        /// Same row layout as getTrueLookupTypesXML, built from the group lookup types.
        /// </summary>
        private string getGroupLookupTypesXML()
        {
            DatabaseXMLParameter databaseXMLParameter = new DatabaseXMLParameter();
            Object[] vars = new Object[2];

            foreach (GroupLookupType groupLookupType in groupLookupTypes)
            {
                vars[0] = groupLookupType.Code;
                if (!groupLookupType.LookupModeAttribute.IsNull)
                    vars[1] = groupLookupType.LookupMode.Code;
                else
                    vars[1] = "";
                databaseXMLParameter.AppendData(vars);
            }
            return databaseXMLParameter.XMLContent(lookupColumnNames);
        }

        /// <summary>
        /// Builds one row per value, with the owning type's code repeated in the first column. For
        /// example, type "A" with values "X" and "Y" gives the rows (A, X, …) and (A, Y, …); a type
        /// with no values adds no rows.
        /// </summary>
        private string getTrueLookupValuesXML()
        {
            DatabaseXMLParameter databaseXMLParameter = new DatabaseXMLParameter();
            Object[] vars = new Object[6];
            foreach (TrueLookupType trueLookupType in trueLookupTypes)
            {
                vars[0] = trueLookupType.Code;

                foreach (TrueLookupValue trueLookupValue in trueLookupType.LookupValues.Value)
                {
                    vars[1] = trueLookupValue.Code;
                    vars[2] = trueLookupValue.Description;
                    // A value whose category attribute is null is sent with an empty category
                    // code.
                    if (!trueLookupValue.CategoryAttribute.IsNull)
                        vars[3] = trueLookupValue.Category.Code;
                    else
                        vars[3] = "";
                    vars[4] = trueLookupValue.Active;
                    vars[5] = trueLookupValue.DisplayOrder;

                    databaseXMLParameter.AppendData(vars);
                }
            }
            // valueColumnNames lists the columns in the same order as vars indexes 0 to 5.
            return databaseXMLParameter.XMLContent(valueColumnNames);
        }

        /// <summary>
        /// Same row layout as getTrueLookupValuesXML, built from the group lookup types and their
        /// values.
        /// </summary>
        private string getGroupLookupValuesXML()
        {
            DatabaseXMLParameter databaseXMLParameter = new DatabaseXMLParameter();
            Object[] vars = new Object[6];
            foreach (GroupLookupType groupLookupType in groupLookupTypes)
            {
                vars[0] = groupLookupType.Code;

                foreach (GroupLookupValue groupLookupValue in groupLookupType.LookupValues.Value)
                {
                    vars[1] = groupLookupValue.Code;
                    vars[2] = groupLookupValue.Description;
                    if (!groupLookupValue.CategoryAttribute.IsNull)
                        vars[3] = groupLookupValue.Category.Code;
                    else
                        vars[3] = "";

                    vars[4] = groupLookupValue.Active;
                    vars[5] = groupLookupValue.DisplayOrder;

                    databaseXMLParameter.AppendData(vars);
                }
            }
            return databaseXMLParameter.XMLContent(valueColumnNames);
        }
    }
}
