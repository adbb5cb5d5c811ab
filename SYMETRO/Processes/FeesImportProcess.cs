/*
 * Loads a batch of fee transactions from a tab-separated .txt file or an XML file into FileData,
 * then passes that batch to stored procedures as XML. ReadTextFile builds a DataTable of string
 * columns from the file's lines. ReadXMLFile first checks that the file parses, carries the target
 * namespace and matches the XSD, then builds its table with DataSet.ReadXml. Both hand their table
 * to populateImportData, which finds each field through the alias lists and appends one
 * FeesImportDataField per row. Failures are reported through Cache.StatusMessage, many also
 * through validationErrors, and the read methods then return false. GetValidData and
 * GetValidTransactionData serialise whatever FileData holds, so a successful read has to come
 * first.
 */
using System;
using System.Xml;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Reflection;
using System.Runtime.CompilerServices;


namespace SYMETRO.Processes
{
    using SYMETRO;
    using SYMETRO.Entities;


    //------------------------------------------------------------------
    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.published)]
    public sealed class FeesImportProcess : ProcessBase
    {
        // hard-coded to compare with the namespace of the document
        private const string TARGET_NAMESPACE_TRANSACTIONFILE = "http://fees.example/symetro/fees/TransactionBatchReportDef";
        /// <summary>
        /// Looked up in the entry assembly's folder by validateAgaintXSD, not next to the imported
        /// file.
        /// </summary>
        private const string XSD_FILE_NAME = "FeesTransactionBatchImport.xsd";

        /// <summary>
        /// Full path of the file to import; ReadTextFile and ReadXMLFile both read it, so it must
        /// be set before either is called.
        /// </summary>
        public string ImportTextFileName;
        /// <summary>
        /// Each alias list holds the accepted header names for one field. IsColumnPresent matches
        /// them ignoring case during the header check, and findColumnName returns the first alias
        /// that names a table column.
        /// </summary>
        private readonly string[] C_CSV_PAYER_REF = new string[] { "payer", "PayerReference" };
        private readonly string[] C_CSV_PUPIL_REF = new string[] { "pupil", "PupilReference" };
        private readonly string[] C_CSV_BALANCE = new string[] { "balance", "amt", "Amount" };
        private readonly string[] C_CSV_ADNO = new string[] { "admission Number", "AdmissionNumber" };
        /// <summary>
        /// The read methods add to this list but never clear it, so messages from earlier reads
        /// stay until the caller clears it.
        /// </summary>
        public SYMETRO.Entities.ValidationErrors validationErrors = new SYMETRO.Entities.ValidationErrors();

        /// <summary>
        /// Cleared at the start of each read and filled row by row by populateImportData; the
        /// GetValid methods send its XML content to the database.
        /// </summary>
        public FeesImportDataFields FileData = new FeesImportDataFields(InformationDomainEnum.database);



        //-------------------------------------------------------------------------------
        //This function will open the passed in file and will read it and
        //will load the content in the given database variable
        public bool ReadTextFile(bool headerRecordIncluded)
        {
            bool returnStatus = true;

            //Clear the dataset
            FileData.Value.Clear();
            // A blank status is posted first, so a message from an earlier run does not stay
            // visible while this one reads.
            Cache.StatusMessage("", UserMessageEventEnum.none);

            // The FileInfo is used only for its extension.
            FileInfo importCSVFileInfo = new FileInfo(ImportTextFileName);
            string message;
            if(!File.Exists(ImportTextFileName))
            {
                returnStatus = false;
                message = Cache.UserInterfaceLabel(ImportTextFileName) + " file does not exists";
                validationErrors.Add(new ValidationError(message,"", null));
                Cache.StatusMessage(message, UserMessageEventEnum.failure);
                return returnStatus;
            }
            // The extension check ignores case and surrounding spaces, so .txt and .TXT both pass;
            // any other extension is rejected before the file is opened.
            if(importCSVFileInfo.Extension.Trim().ToUpper() != ".TXT")
            {
                returnStatus = false;
                message = Cache.UserInterfaceLabel(ImportTextFileName) + " file's extension is incorrect.";
                validationErrors.Add(new ValidationError(message,"", null));
                Cache.StatusMessage(message, UserMessageEventEnum.failure);
                return returnStatus;
            }

            try
            {
                int columncount = 0;
                using(StreamReader sr = new StreamReader(ImportTextFileName))
                {
                    // Fields are split on tab characters only, so commas stay inside field values.
                    char[] CommaTabSeperator = new char[] { '\t' };
                    DataTable csvTable = new DataTable();
                    // When headerRecordIncluded is true, the first line is the header; otherwise
                    // it stays in strLineCSV and is read as the first data row. An empty file
                    // skips all parsing, keeps returnStatus true and reports 0 lines.
                    string strLineCSV = sr.ReadLine();
                    if (strLineCSV != null)
                    {
                        string[] arrayOfStrings = strLineCSV.Split(CommaTabSeperator);
                        if (arrayOfStrings == null)
                            return false;

                        if (headerRecordIncluded)
                        {
                            bool blnCSVFileFormatOk = true;
                            foreach (string colName in arrayOfStrings)
                            {
                                // Names are trimmed. A blank name, or one already in the table,
                                // gets a generated ColumnN name instead, so every table column
                                // stays unique.
                                string columName = colName.Trim();
                                if ((columName != null) && (columName.Length > 0) && !csvTable.Columns.Contains(columName))
                                    csvTable.Columns.Add(columName, typeof(string));
                                else
                                    csvTable.Columns.Add(getNextColumnHeader(csvTable), typeof(string));

                                // The check uses the trimmed header text, not the generated name.
                                // With three or four fields, every header must match one of the
                                // four alias lists; any other field count fails. For example
                                // payer, pupil, amt passes, while a blank header fails because it
                                // matches no alias.
                                if (arrayOfStrings.Length == 4)
                                {                                    
                                    if (!IsColumnPresent(columName, C_CSV_PUPIL_REF) && !IsColumnPresent(columName, C_CSV_PAYER_REF)
                                        && !IsColumnPresent(columName, C_CSV_BALANCE) && !IsColumnPresent(columName, C_CSV_ADNO))
                                        blnCSVFileFormatOk = false;
                                }
                                else if (arrayOfStrings.Length == 3)
                                {
                                    if (!IsColumnPresent(columName, C_CSV_PUPIL_REF) && !IsColumnPresent(columName, C_CSV_ADNO)
                                        && !IsColumnPresent(columName, C_CSV_PAYER_REF) && !IsColumnPresent(columName, C_CSV_BALANCE))
                                        blnCSVFileFormatOk = false;
                                }
                                else
                                {
                                    blnCSVFileFormatOk = false;
                                }
                            }
                            // A failed header check returns false with only a status message;
                            // nothing is added to validationErrors.
                            if (!blnCSVFileFormatOk)
                            {
                                // Raise error here
                                Cache.StatusMessage("File not in correct format", UserMessageEventEnum.failure);
                                return false;
                            }
                            // Moves past the header, so the loop below starts at the first data
                            // line.
                            strLineCSV = sr.ReadLine();
                        }

                        //Read the remaining stuff in the CSV files
                        while(strLineCSV != null)
                        {
                            // Each field is trimmed before it is stored.
                            arrayOfStrings = strLineCSV.Split('\t');
                            for (int j = 0; j < arrayOfStrings.Length; j++)
                            {
                                arrayOfStrings[j] = arrayOfStrings[j].Trim();
                            }
                            // A line with more fields than the table has columns adds ColumnN
                            // columns for the extra fields. A shorter line leaves its missing
                            // cells as DBNull, which populateImportData reads as an empty string.
                            while (arrayOfStrings.Length > csvTable.Columns.Count)
                            {

                                //Add next column to table
                                csvTable.Columns.Add(getNextColumnHeader(csvTable), typeof(string));
                            }
                            csvTable.Rows.Add(arrayOfStrings);
                            strLineCSV = sr.ReadLine();
                            ++columncount;
                        }

                        // When headerRecordIncluded is false, every column is named ColumnN. None
                        // of these is a payer or balance alias, so populateImportData returns
                        // false and the format message is shown.
                        returnStatus = populateImportData(csvTable);

                        if (!returnStatus)
                            Cache.StatusMessage("File not in correct format", UserMessageEventEnum.failure);
                    }
                    
                    // Rows.Count counts only the data lines; the header line is excluded.
                    if(returnStatus)
                        Cache.StatusMessage(csvTable.Rows.Count + " Line(s) to be imported from File", UserMessageEventEnum.none);
                }
                
            }
                catch(System.IO.IOException ioException)
            {
                // Any IOException gets the same fixed message that the file is in use, whatever
                // its cause; the exception's own text goes only to the console.
                returnStatus = false;
                System.Console.WriteLine(ioException.Message);
                string ioexception = "Cannot Import,Selected File is in use.";
                validationErrors.Add(new ValidationError(ioexception,"", null));
                Cache.StatusMessage(ioexception, UserMessageEventEnum.failure);

                return returnStatus;
            }
            catch (Exception e)
            {
                // Any other exception is reported with its own message, both as a validation error
                // and as a status message.
                returnStatus = false;
                string exc = e.Message;
                validationErrors.Add(new ValidationError(exc,"",null));
                Cache.StatusMessage(exc, UserMessageEventEnum.failure);
                return returnStatus;
            }

            return returnStatus;
        }


        /// <summary>
        /// Checks if the columnName exists in the list of columnNames
        /// </summary>
        /// <param name="colName"></param>
        /// <param name="columnNames"></param>
        /// <returns></returns>
        private bool IsColumnPresent(string colName, string[] columnNames)
        {
            bool ret = false;
            foreach (string alloweCol in columnNames)
            {
                // string.Compare with ignoreCase true, so AMOUNT matches Amount; an empty alias
                // list returns false.
                if (string.Compare(colName, alloweCol, true) == 0)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// This function will take the csv file Data Table and will do necessary
        /// Validations and then will put each record in the table in the database
        /// variable
        /// </summary>
        /// <param name="importTable"></param>
        private bool populateImportData(DataTable importTable)
        {
            bool returnStatus = true;

            try
            {
                // count is the zero-based position of the row in the table, and it is passed to
                // each FeesImportDataField.
                int count = 0;
                // A null table adds nothing and returns true.
                if (importTable != null)
                {
                    foreach (DataRow rw in importTable.Rows)
                    {
                        object cellValue = null;
                        String pupil_ref = "";
                        String PayerRef = "";
                        // These are the defaults when a column is missing or its cell is blank:
                        // empty strings, and 0 for the balance.
                        double balance = 0;
                        //AdmNo
                        String AdmNo = "";
                        string columnName = string.Empty;

                        // Are we in file with PupilRef column or a file with AdmNo column? 
                        columnName = findColumnName(rw, C_CSV_PUPIL_REF);
                        // The pupil reference column is optional; without it, pupil_ref stays
                        // empty and the row is still valid.
                        if(!string.IsNullOrEmpty( columnName) && columnName.Trim().Length > 0)
                        {
                            cellValue = rw[columnName];
                            if(null != cellValue && cellValue.ToString().Trim().Length > 0)
                                pupil_ref = Convert.ToString(cellValue);
                        }

                        // The payer and balance columns are required. If either has no alias among
                        // the table's columns, returnStatus becomes false, but the row is still
                        // added with defaults and the loop carries on, so FileData can hold rows
                        // even when false is returned.
                        columnName = findColumnName(rw, C_CSV_PAYER_REF);
                        if(!string.IsNullOrEmpty(columnName) && columnName.Trim().Length > 0)
                        {
                            cellValue = rw[columnName];
                            if(null != cellValue && cellValue.ToString().Trim().Length>0)
                                PayerRef = Convert.ToString(cellValue);
                        }
                        else
                        {
                           returnStatus = false;
                        }

                        columnName = findColumnName(rw, C_CSV_BALANCE);
                        if(!string.IsNullOrEmpty(columnName) && columnName.Trim().Length > 0)
                        {
                            cellValue = rw[columnName];
                            if(null != cellValue && cellValue.ToString().Trim() != "")
                                balance = Convert.ToDouble(cellValue);
                        }
                        else
                        {
                            returnStatus = false;
                        }

                        // The admission number column is optional, like the pupil reference.
                        columnName = findColumnName(rw, C_CSV_ADNO);
                        if(!string.IsNullOrEmpty(columnName) && columnName.Trim().Length > 0)
                        {
                            cellValue = rw[columnName];
                            if (null != cellValue && cellValue.ToString().Trim().Length > 0)
                                AdmNo = Convert.ToString(cellValue);
                        }


                        FileData.Add
                        (
                            new FeesImportDataField(count, pupil_ref, PayerRef, balance, AdmNo)
                        );

                        ++count;
                    }
                }
            }
                catch (System.Data.DataException exe1)
            {
                // DataException and all other exceptions are handled the same way: the message is
                // recorded and false is returned.
                returnStatus = false;
                string exc = exe1.Message;
                validationErrors.Add(new ValidationError(exc, "", null));
                Cache.StatusMessage(exc, UserMessageEventEnum.failure);                
                return returnStatus;
            }
                catch (Exception exe)
            {
                returnStatus = false;
                string exc = exe.Message;
                validationErrors.Add(new ValidationError(exc, "", null));
                Cache.StatusMessage(exc, UserMessageEventEnum.failure);
                return returnStatus;
            }


            return returnStatus;
        }

        private string getNextColumnHeader(DataTable dataTable)
        {
            // Counts up from 1 on every call and returns the first ColumnN name not yet in the
            // table; with Column1 and Column2 present, it returns Column3.
            int columnIndex = 1;
            string columnName;
            do
            {
                columnName = "Column" + columnIndex++;
            } while (dataTable.Columns.Contains(columnName));

            return columnName;
        }

        /// <summary>
        /// Finds the name of the column from the list of column names supplied
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columnNames"></param>
        /// <returns></returns>
        private string findColumnName(System.Data.DataRow row, string[] columnNames)
        {
            // Tries the aliases in list order and returns the first one that names a column of the
            // row's table, or an empty string when none does. Callers test for that empty string
            // to tell that a column is missing.
            string ret = string.Empty;
            foreach (string colName in columnNames)
            {
                if (row.Table.Columns[colName] != null)
                {
                    ret = colName;
                    break;
                }
            }
            return ret;
        }

        //-------------------------------------------------------------------------------
        //This function will pen the passed in file and will read it and
        //will load the content in the given database variable
        public bool ReadXMLFile(bool headerRecordIncluded)
        {
            bool returnStatus = true;

            // Previous import data is dropped before any check, so a failed read leaves FileData
            // empty or partly filled, never holding an older batch.
            FileData.Value.Clear();
            Cache.StatusMessage("", UserMessageEventEnum.none);

            FileInfo importXmlFileInfo = new FileInfo(ImportTextFileName);
            string message;
            if (!File.Exists(ImportTextFileName))
            {
                returnStatus = false;
                message = Cache.UserInterfaceLabel(ImportTextFileName) + " file does not exists";
                validationErrors.Add(new ValidationError(message, "", null));
                Cache.StatusMessage(message, UserMessageEventEnum.failure);
                return returnStatus;
            }
            // Same case-insensitive extension rule as ReadTextFile, but for .XML.
            if (importXmlFileInfo.Extension.Trim().ToUpper() != ".XML")
            {
                returnStatus = false;
                message = Cache.UserInterfaceLabel(ImportTextFileName) + " file's extension is incorrect.";
                validationErrors.Add(new ValidationError(message, "", null));
                Cache.StatusMessage(message, UserMessageEventEnum.failure);
                return returnStatus;
            }
            
            try
            {
                // First: Load ensure the file is a valid XML file
                XmlDocument document = new XmlDocument();
                // With no resolver, the document load does not fetch external entities or DTD
                // references.
                document.XmlResolver = null;
                TextReader tr = new StreamReader(ImportTextFileName);

                try
                {
                    // The whole file is read into a string. This parsed document is used only to
                    // prove the file is well-formed and for the namespace test below; the import
                    // itself reads the file again.
                    document.LoadXml(tr.ReadToEnd());
                }
                catch(XmlException)
                {
                    // Parse errors are replaced by a generic message, which the outer catch adds
                    // to validationErrors.
                    throw new System.Exception("The xml document is not valid");
                }

                // Second: check if the document has the correct namespace
                if (!document.InnerXml.Contains(TARGET_NAMESPACE_TRANSACTIONFILE))
                {
                    // The namespace test is a substring search over the whole markup, so the
                    // namespace text appearing anywhere in the document satisfies it.
                    throw new System.Exception("The xml document does not contain the namespace http://fees.example/symetro/fees/TransactionBatchReportDef");
                }

                // Then, check it validates against the XSD
                string errMessage = validateAgaintXSD(ImportTextFileName);
                // An empty string means validation passed; any other text is already a readable
                // message, and it becomes a validation error through the outer catch.
                if (errMessage != "")
                {
                    throw new System.Exception(errMessage);
                }
                
                //Dataset has to be loaded here..because it will be referred in the next operation
                using (FileStream fs1 = new FileStream(ImportTextFileName, FileMode.Open, FileAccess.Read))
                {
                    // ReadXml infers tables from the document and only the first one is imported.
                    // When none is inferred, the empty table is used: zero rows,
                    // populateImportData returns true, and 0 lines are reported.
                    DataSet importDataSet = new DataSet();
                    DataTable dt = new DataTable();

                    try
                    {
                        importDataSet.ReadXml(fs1);
                        if (importDataSet.Tables.Count > 0)
                            dt = importDataSet.Tables[0];

                        returnStatus = populateImportData(dt);

                        if (!returnStatus)
                        {
                            Cache.StatusMessage("File not in correct XML file format.", UserMessageEventEnum.failure);
                        }
                        else
                        {
                            Cache.StatusMessage(dt.Rows.Count + " Line(s) to be imported from File", UserMessageEventEnum.none);
                        }
                    }
                    catch (XmlException exc)
                    {
                        // A ReadXml parse failure clears any partial FileData and returns false,
                        // with a status message but no validation error.
                        string errMess = exc.Message;
                        Cache.StatusMessage("File not in correct XML file format.", UserMessageEventEnum.failure);
                        FileData.Value.Clear();
                        return false;
                    }
                    finally
                    {
                        // The DataSet is disposed whether population succeeded or not.
                        importDataSet.Dispose();
                    }
                }
            }
            catch (System.IO.IOException ioException)
            {
                returnStatus = false;
                System.Console.WriteLine(ioException.Message);
                string ioexception = "Cannot Import,Selected File is in use.";
                validationErrors.Add(new ValidationError(ioexception, "", null));
                Cache.StatusMessage(ioexception, UserMessageEventEnum.failure);

                return returnStatus;
            }
            catch (Exception e)
            {
                returnStatus = false;
                string exc = e.Message;
                validationErrors.Add(new ValidationError(exc, "", null));
                Cache.StatusMessage(exc, UserMessageEventEnum.failure);

                return returnStatus;
            }

            return returnStatus;
        }

        #region XML import functions
        /// <summary>
        /// Validate the file against the hardcoded XSD
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <returns>Blank if success, error message otherwise</returns>
        private string validateAgaintXSD(string fileName)
        {
            // Get file path
            string fileLocation = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            // The file is opened again here, separately from the earlier load, and the finally
            // block closes it whatever the outcome.
            TextReader tr = new StreamReader(fileName);

            try
            {
                // Create a new schema and add the XSD
                XmlSchemaSet schema = new XmlSchemaSet();
                // A missing or invalid schema file throws here. It comes back as an error message
                // rather than an exception, so ReadXMLFile reports it like any validation failure.
                schema.Add(TARGET_NAMESPACE_TRANSACTIONFILE, Path.Combine(fileLocation, XSD_FILE_NAME));

                // No ValidationEventHandler is set, so the first schema violation throws
                // XmlSchemaValidationException, which the XmlSchemaException catch turns into a
                // message.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.Schema;
                settings.Schemas.Add(schema);

                XmlReader reader = XmlReader.Create(tr, settings);
                while (reader.Read()) ;
                // Reading every node is what drives the validation; reaching this line means the
                // whole file matched the schema.
                return "";
            }
            catch (XmlException exc)
            {
                return createErrorMessage(exc.Message);
            }
            catch (XmlSchemaException exc)
            {
                return createErrorMessage(exc.Message);
            }
            catch (Exception exc)
            {
                return createErrorMessage(exc.Message);
            }
            finally
            {
                if(tr != null)
                {
                    tr.Close();
                }
            }
        }

        /// <summary>
        /// Clean up the error message so it is more user friendly
        /// </summary>
        /// <param name="errMess">A raw error message</param>
        /// <returns>A cleaner error message</returns>
        private string createErrorMessage(string errMess)
        {
            // The .NET message is rewritten in order: the target namespace and the words "The
            // element" and "element" are stripped first, so later searches see shorter text.
            errMess = errMess.Replace("The element '", "'");
            errMess = errMess.Replace("in namespace 'http://fees.example/symetro/fees/TransactionBatchReportDef'", "");
            errMess = errMess.Replace("'http://fees.example/symetro/fees/TransactionBatchReportDef:", "");
            errMess = errMess.Replace("' element", "'");
            // If both phrases appear past position 0, the text between them is dropped. For
            // example 'Batch' has invalid child element 'X'. List of possible elements expected:
            // 'Y'. becomes 'Batch'List of possible elements expected: 'Y'. and, after the replace
            // below, 'Batch'Missing tag: 'Y'.
            int idx1 = errMess.IndexOf(" has invalid child element");
            int idx2 = errMess.IndexOf("List of possible elements expected:");
            if (idx1 > 0 && idx2 > 0)
            {
                errMess = errMess.Substring(0, idx1) + errMess.Substring(idx2, errMess.Length - idx2);
            }

            errMess = errMess.Replace("List of possible elements expected", "Missing tag");
            errMess = errMess.Replace("child element", "child tag");

            // An empty-value error is cut at this phrase and ends in "is missing.", so 'Amount' is
            // invalid - The value '' is invalid ... becomes 'Amount' is missing.
            int idx = errMess.IndexOf("is invalid - The value ''");
            if (idx > 0)
            {
                errMess = errMess.Substring(0, idx) + "is missing.";
            }

            return errMess;
        }
        #endregion


        /// <summary>
        /// NoInlining keeps this method as its own frame at run time. The command comes from
        /// createDatabaseCommandFromAttribute, paired with the DatabaseCommandAttribute on this
        /// method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.fees_pix_FeesImportProcess_GetValidData")]
        public DataSet GetValidData(int contactStatusId,bool allowDuplicate)
        {
            // The flag is sent to the procedure as the integer 1 or 0.
            int allowDup = 0;
            if (allowDuplicate)
                allowDup = 1;
            else
                allowDup = 0;

            IDbCommand dbCommand = this.createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(dbCommand, "@contactStatusId", contactStatusId);
            // FileData must already be filled by ReadTextFile or ReadXMLFile; its XML content is
            // the only row data sent.
            addCommandParameter(dbCommand, "@file_xml", FileData.GetImportDataFieldSaveXMLContent());
            addCommandParameter(dbCommand, "@allowDuplicate", allowDup);
            Database dba = Cache.CurrentDatabase;
            // The procedure's result set is returned unchanged for the caller to inspect.
            DataSet dataSet = dba.RetrieveDataSet(dbCommand);
            return dataSet;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.fees_pix_FeesImportProcess_GetValidTransactionData")]
        public DataSet GetValidTransactionData()
        {
            IDbCommand dbCommand = this.createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            // Sends the same batch XML as GetValidData, without the contact status or duplicate
            // parameters.
            addCommandParameter(dbCommand, "@file_xml", FileData.GetImportDataFieldSaveXMLContent());
            Database dba = Cache.CurrentDatabase;
            DataSet dataSet = dba.RetrieveDataSet(dbCommand);
            return dataSet;
        }
    }

}
