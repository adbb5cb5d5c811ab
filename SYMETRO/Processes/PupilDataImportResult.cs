/*
 * Loads a comma-separated import file into an untyped DataTable and matches the students taken
 * from it against the database. It then saves either UCAS destination details or telephone and
 * email details, and reports what happened. ImportFile must be set before
 * PopulateResultsFromImportFile, which fills Results or leaves a negative code. Importfiletype and
 * StudentsFromFile must be set before GetStudentDetails or Save, because both branch on the type
 * and send XML built from the file's students to stored procedures. A successful Save fills
 * MessageLogData and ActivityLogData, which ConvertToCSV then writes out, so ConvertToCSV needs a
 * successful Save first.
 */
namespace SYMETRO.Processes
{
    using SYMETRO.Entities;
    using System;
    using System.Linq;
    using System.Text;
    using System.Data;
    using System.IO;
    using System.Security;
    using System.Text.RegularExpressions;

    /// <summary>
    /// This process creates and manages the Pupil Data Import functions
    /// </summary>
    [SYMETRO.Entities.ThirdPartyPublication(SYMETRO.Entities.ThirdPartyPublicationAttribute.enumType.SCHOOL_ADMINISTRATION)]
    public sealed class PupilDataImportResult : AbstractProcessMultiplePermissions
    {
        /// <summary>
        /// Negative result codes from PopulateResultsFromImportFile; 0 means the file was read. A
        /// successful read never returns one of these codes.
        /// </summary>
        private const int FILE_IN_USE = -1;
        private const int INVALID_FILE_FORMAT = -2;
        private const int FILE_NOT_FOUND = -3;

        /// <summary>
        /// A new array is built on each read; the constructor hands it to the base class as the
        /// permissions this process needs.
        /// </summary>
        public static string[] PermissionsRequired
        {
            get { return new string[] { IMPORTFROMEXCEL }; }
        }

        public static string IMPORTFROMEXCEL = "StudentImportSpreadsheet";
        /// <summary>
        /// Stored procedure names tied to GetStudentDetailsUCAS and GetStudentDetailsTelEmail
        /// through their DatabaseCommand attributes.
        /// </summary>
        private const string STUDENT_DETAILS_UCAS = "symetro.sta_pix_PupilDataImport_GetStudentDetails_UCAS";
        private const string STUDENT_DETAILS_TELEMAIL = "symetro.sta_pix_PupilDataImport_GetStudentDetails_TelEmail";
        
        /// <summary>
        /// Carries the XML from StudentsFromFile.GetImportXMLContent to both lookup procedures.
        /// </summary>
        private const string PARAM_STUDENT_XML = "@StudentXML";
        /// <summary>
        /// Index of the table in the returned DataSet whose rows and columns are handed to
        /// PupilDataImportStudents.Populate.
        /// </summary>
        private const int STUDENT_TABLE = 0;
        /// <summary>
        /// Save procedures tied to Save_UCAS and Save_TELEMAIL through their attributes; the saves
        /// must return at least three result tables for SetOutputData.
        /// </summary>
        private const string SP_SAVE_UCAS_DATA = "symetro.sta_pix_PupilDataImport_SaveUCASDetails";
        private const string SP_SAVE_TELEMAIL_DATA = "symetro.sta_pix_PupilDataImport_SavePhoneEmailDetails";
        // ====================
        // XML file Constants
        // ====================

        // XML literals
        private const string XML_HEADER = @"<?xml version=""1.0"" encoding=""ISO-8859-1""?>";
        /// <summary>
        /// Every generated payload is the header, this start tag, zero or more row elements and the
        /// end tag. With no students it is still a complete, empty data element.
        /// </summary>
        private const string DATA_START_TAG = @"<data>";
        private const string DATA_END_TAG = @"</data>";
      

        // TEMPLATES for adding rows
        private const string ROW_UCAS = @"<row tid=""{0}"" sid=""{1}"" surname=""{2}"" forename=""{3}"" gender=""{4}"" dob=""{5}"" adno=""{6}"" instcode=""{7}"" yearofentry=""{8}""/>";
        /// <summary>
        /// In all row templates {0} is the tag id and {1} the person id. These two, and the
        /// single-character flags, are inserted unescaped; the text values go through
        /// EscapeXmlAttribute.
        /// </summary>
        private const string ROW_TELEMAIL_STUD = @"<row tid=""{0}"" sid=""{1}"" surname=""{2}"" forename=""{3}"" adno=""{4}"" upn=""{5}""/>";
        /// <summary>
        /// location holds H, M or W and the two flags hold T or F, as chosen in
        /// GenerateXMLData_TELEMAIL_TEL and GenerateXMLData_TELEMAIL_Email.
        /// </summary>
        private const string ROW_TELEMAIL_TEL = @"<row tid=""{0}"" sid=""{1}"" number=""{2}"" location=""{3}"" isprimary=""{4}"" ismain=""{5}""/>";
        private const string ROW_TELEMAIL_EMAIL = @"<row tid=""{0}"" sid=""{1}"" email=""{2}"" location=""{3}"" isprimary=""{4}"" ismain=""{5}""/>";
        /// <summary>
        /// User-facing texts kept as public instance fields for callers; within this class only the
        /// two MSG_CONFIRMATION texts are read, through GetConfirmationMessage.
        /// </summary>
        public string MSG_MANDATORY_FIELDS_UCAS = "Please ensure columns for Surname, Forename, DOB and Gender have been assigned.";
        public string MSG_FIELDS_NOT_SELECTED = "Please select Data for Import and ensure columns for Year of Entry and Destination Establishment Number are assigned.";
        public string MSG_MAPPING_INFORMATION = "Please right click in an empty grey cell to assign the relevant label for the data column.";
        public string MSG_PROPERTY_DEFINED = "Properties have already been defined for the selected column(s). Are you sure you want to change them?";
        public string MSG_CLEAR_COLUMNS_CONFIRMATION = "Are you sure you wish to clear selected Column(s)?";
        public string MSG_DELETE_ROWS_CONFIRMATION = "Are you sure you wish to Delete these Row(s)?";
        public string MSG_INVALID_FILE = "Invalid file selected.";
        public string MSG_FILE_IN_USE = "File in use.";
        public string MSG_FILE_INVALID_FORMAT = "File is not in valid format.";
        public string MSG_FILE_NOT_FOUND = "File not found.";

        /// <summary>
        /// {0} is a format slot that this class never fills; whoever shows the text must format it.
        /// </summary>
        public string MSG_SCHOOL_CONFIRM = "Please confirm that the import file is meant for {0}. " +
                                        Environment.NewLine + Environment.NewLine +
                                        "As you are about to bulk update student personal data, please ensure you have a recent backup of your database before proceeding.";
        public string MSG_STUD_NOT_FOUND = "No matching students found - please ensure columns are mapped correctly in previous screen.";
        public string MSG_IMPORT_DATA_NOT_FOUND = "Please select Data for Import - relevant to the UCAS file or Email or Telephone Numbers";
        public string MSG_IMPORT_DATA_NOT_FOUND_NI = "Please select Data for Import - relevant to Email or Telephone Numbers";
        public string MSG_MANDATORY_FIELD_TEL = "Please ensure columns for Surname, Forename or UPN or Admission Number have been assigned.";
        public string MSG_CONFIRMATION_UCAS = "The file you are about to import will overwrite the Destination Institution of the pupil(s). Are you sure you wish to proceed?";
        public string MSG_CONFIRMATION_TELEMAIL = "The file you are about to import may change the Primary or Main status of the Telephone numbers/Email addresses of the pupil(s). Are you sure you wish to proceed?";

        public string SELECT_SINGLE_STUDENT_FROM_LIST = "Please select a single student from the available list.";
        public string COL_UCAS_CODE = "University code";
        public string COL_YEAR_ENTRY = "Year of entry";
        public string EXTENDED_PROPERTY = "TaggedColumn";
        /// <summary>
        /// {0} is the label name in the singular form; the next field is the plural form.
        /// </summary>
        public string MSG_LABEL_DEFINED = "{0} has already been assigned to another column." +
                                          "Please select a different label.";
        public string MSG_MP_LABEL_DEFINED = "{0} have already been assigned to another column." +
                                            "Please select a different label.";
        /// <summary>
        /// Null until a read succeeds, and set back to null by a failed read.
        /// </summary>
        private DataTable resultData;
        /// <summary>
        /// Reset to 0 at the start of each read and set to one of the negative codes when the read
        /// fails.
        /// </summary>
        private int csvReturnValue;
        private string importFile = string.Empty;
        private bool admissionFound;
        /// <summary>
        /// Counts taken from the first cell of result tables 1 and 2 of a save and written into the
        /// activity text.
        /// </summary>
        private int imported_student_count;
        private int student_not_imported;
       
        /// <summary>
        /// Table 0 of the last successful save; stays null until then.
        /// </summary>
        private DataTable messageLogData;
        private string activityData = string.Empty;

        /// <summary>
        /// Only UCAS and TELEMAIL have branches. With any other value GetStudentDetails and Save
        /// return false and GetConfirmationMessage returns an empty string.
        /// </summary>
        public PupilDataImportType Importfiletype;
        /// <summary>
        /// Must be filled before GetStudentDetails or Save; only its students with PersonID &gt; 0
        /// reach the save XML.
        /// </summary>
        public PupilDataImportStudents StudentsFromFile;
        /// <summary>
        /// Replaced with a new object each time a lookup returns at least one table.
        /// </summary>
        public PupilDataImportStudents StudentsFromDatabase;

        /// <summary>
        /// Passes the permission list and false to AbstractProcessMultiplePermissions.
        /// </summary>
        public PupilDataImportResult()
            : base(PermissionsRequired, false)
        {
        }

        /// <summary>
        /// The Import file name
        /// </summary>
        public string ImportFile
        {
            get { return importFile; }
            // Used as the path to open, as the @ImportFile save parameter, and, cut at its last
            // backslash, in the activity text.
            set { importFile = value; }
        }

        /// <summary>
        /// Property to access AdmissionNoFound
        /// </summary>
        public bool AdmissionNoFound
        {
            get { return admissionFound; }
        }

        /// <summary>
        /// Returns the results as a data table.
        /// </summary>
        public DataTable Results
        {
            get { return resultData; }
        }

        /// <summary>
        /// Data bound to the Message Log
        /// </summary>
        public DataTable MessageLogData
        {
            get { return messageLogData; }
        }

        /// <summary>
        /// Data bound to import Activity Log
        /// </summary>
        public string ActivityLogData
        {
            get { return activityData; }
        }

        /// <summary>
        /// Populates result from CSV file and returns the return value to
        /// the calling procedure
        /// </summary>
        /// <returns></returns>
        public int PopulateResultsFromImportFile()
        {
            // Returns 0 when a table was built, or else the negative code getCSVTable left in
            // csvReturnValue.
            resultData = getCSVTable();

            if (resultData == null)
            {
                return csvReturnValue;
            }

            return 0;
        }

        /// <summary>
        /// Reads import data from CSV and returns a CSV Table 
        /// </summary>
        /// <returns></returns>
        private DataTable getCSVTable()
        {
            // Declared outside the try so that the finally block can close whatever was opened, on
            // both success and failure.
            FileStream fileStream = null;
            StreamReader streamReader = null;
            DataTable result = null;
            DataRow r = null;
            String line = null;
            try
            {
                csvReturnValue = 0;
                // FileMode.Open raises FileNotFoundException for a missing file. FileShare.Read
                // lets other readers in but fails with an IOException when another handle holds
                // write access.
                fileStream = new FileStream(importFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                streamReader = new StreamReader(fileStream);
                result = new DataTable();

                // An empty or missing first line ends the read with INVALID_FILE_FORMAT; the
                // finally block still closes the file.
                line = streamReader.ReadLine();
                if (line == null || line == "")
                {
                    csvReturnValue = INVALID_FILE_FORMAT;
                    return null;
                }

                // The first line is split only to test its first cell.
                String[] columns = line.Split(",".ToCharArray());

                // When the first cell contains "UCAS", two more lines are read, so the third line
                // becomes the header. For a file starting "UCAS export", "Run 1",
                // "Surname,Forename", the header is "Surname,Forename". Other files use their
                // first line as the header.
                if (columns[0].Contains("UCAS"))
                {
                    line = streamReader.ReadLine();
                    line = streamReader.ReadLine();
                }
                // A UCAS file with fewer than three lines, or an empty third line, is rejected
                // here.
                if (line == null || line == "")
                {
                    csvReturnValue = INVALID_FILE_FORMAT;
                    return null;
                }

                // The header is split on every comma, with no quote handling, and its cell count
                // fixes the table's width for all later rows.
                columns = line.Split(",".ToCharArray());
                // The header is stored as the first data row, not as column names; the columns
                // keep the default names DataTable assigns.
                addColumns(result, columns.Length);
                r = result.NewRow();

                for (int i = 0; i < columns.Length; i++)
                {
                    // Quote characters are trimmed from both ends of each header cell.
                    r[i] = columns[i].Trim("\"".ToCharArray());
                }

                result.Rows.Add(r);
                // Reading stops at end of file or at the first empty line; any lines after a blank
                // line are ignored.
                while (true)
                {
                    line = streamReader.ReadLine();
                    if (line == null || line == "")
                    {
                        break;
                    }

                    // Counts the double quotes by comparing lengths. For `1,"Smith` the line is 8
                    // characters long, 7 without quotes, so the count is 1.
                    int dquote_count = line.Length - line.Replace("\"", string.Empty).Length;

                    // An odd count means a quoted cell runs onto the next line. Lines are joined
                    // with no separator, so `"Smith` followed by `, J",X` becomes `"Smith, J",X`.
                    // The line break inside the cell is lost.
                    while (dquote_count % 2 == 1)
                    {
                        String moreLine = streamReader.ReadLine();
                        // If the file ends while a quote is still open, the joined text gathered
                        // so far is parsed as it is.
                        if (moreLine == null)
                            break;

                        dquote_count += (moreLine.Length - moreLine.Replace("\"", string.Empty).Length);
                        line += moreLine;
                    }

                    // Matches a comma only when an even number of quotes follows it to the end of
                    // the line, which means it lies outside any quoted cell. In `1,"Smith, J",X`
                    // the commas at indexes 1 and 12 match; the one at 8 is followed by one quote
                    // and does not.
                    string CSVCEllIdentifier = ",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))";
                    Regex CSVParser = new Regex(CSVCEllIdentifier);

                    MatchCollection Matches = CSVParser.Matches(line);

                    int last = 0;
                    string cell = "";
                    r = result.NewRow();

                    // Each match ends one cell. For `1,"Smith, J",X` this gives "1", then `"Smith,
                    // J"` trimmed to `Smith, J`, and leaves last at 13. Matches beyond the
                    // header's column count are dropped.
                    for (int i = 0; (i < Matches.Count) && (i < columns.Length); i++)
                    {
                        cell = line.Substring(last, Matches[i].Index - last);
                        r[i] = cell.Trim("\"".ToCharArray());
                        last = Matches[i].Index + 1;
                    }

                    // The last cell comes after the final comma and has no match of its own; it is
                    // added only while a column is still free, and its end quotes are trimmed too.
                    if (last < line.Length && Matches.Count < columns.Length)
                    {
                        r[Matches.Count] = line.Substring(last, line.Length - last).Trim("\"".ToCharArray());
                    }

                    result.Rows.Add(r);
                }


                // Remove rows containing all empty elements from the table, if any.
                result = result.Rows.Cast<DataRow>().Where(
                row => !row.ItemArray.All(
                field => field == null || string.IsNullOrEmpty(field as string))).CopyToDataTable();
                
                // A blank row with all-DBNull cells goes in at index 0, ahead of the header row.
                // Filtering just above runs first, so it is not removed; DBNull counts as empty
                // there because `as string` yields null.
                addBlankRow(result);
            }
            catch (FileNotFoundException)
            {
                // Caught before IOException, which it derives from, so a missing file reports
                // FILE_NOT_FOUND. Exceptions that are not IOExceptions leave the method.
                csvReturnValue = FILE_NOT_FOUND;
                return null;
            }
            catch (IOException)
            {
                // Other I/O failures, including a file locked by another program, report
                // FILE_IN_USE and return null.
                csvReturnValue = FILE_IN_USE;
                return null;
            }
            finally
            {
                if (streamReader != null)
                {
                    // Closing the reader also closes the stream under it; the second Close on the
                    // stream then has no further effect.
                    streamReader.Close();
                }

                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Adds columns to the data table.
        /// </summary>
        /// <param name="result">DataTable where the CSV data will be added.</param>
        private void addColumns(DataTable result, int columnCount)
        {
            // Adds unnamed columns, which DataTable names Column1, Column2 and so on.
            for (int i = 0; i < columnCount; ++i)
            {
                result.Columns.Add();
            }
        }

        /// <summary>
        /// Adds blank row in the result DataTable if required.
        /// </summary>
        /// <param name="result">Input DataTable contining imported data.</param>
        private void addBlankRow(DataTable result)
        {
            DataRow blankRow = result.NewRow();

            // The row is inserted at the top on every call, not appended.
            result.Rows.InsertAt(blankRow, 0);
        }

        /// <summary>
        /// Picks the lookup by Importfiletype; any other type returns false without querying.
        /// </summary>
        public bool GetStudentDetails()
        {
            bool success = false;

            if (Importfiletype == PupilDataImportType.UCAS)
            {
                success = GetStudentDetailsUCAS();
            }
            else if (Importfiletype == PupilDataImportType.TELEMAIL)
            {
                success = GetStudentDetailsTelEmail();
            }

            return success;
        }

        /// <summary>
        /// Retrieves the matching student details from the database
        /// 
        /// USED 
        /// symetro.sta_pix_PupilDataImport_GetStudentDetails_UCAS
        /// 
        /// </summary>
        [DatabaseCommandCreator.DatabaseCommand(STUDENT_DETAILS_UCAS)]
        private bool GetStudentDetailsUCAS()
        {
            bool dataFound = false;

            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            // Timeout in seconds, as IDbCommand defines it.
            dbCommand.CommandTimeout = 180;

            // Students parsed from the file go to the procedure as one XML parameter, and the
            // procedure returns the database's matching rows.
            addCommandParameter(dbCommand, PARAM_STUDENT_XML, StudentsFromFile.GetImportXMLContent());

            Database database = Cache.CurrentDatabase;
            DataSet ds = database.RetrieveDataSet(dbCommand);

            // Success depends only on a table being returned, not on its row count. If no student
            // matches, the method still returns true and Populate receives zero rows.
            if (ds.Tables.Count > 0)
            {
                StudentsFromDatabase = new PupilDataImportStudents();
                StudentsFromDatabase.Populate(ds.Tables[STUDENT_TABLE].Rows, ds.Tables[STUDENT_TABLE].Columns, Importfiletype);
                dataFound = true;
            }

            return dataFound;
        }

        /// <summary>
        /// Retrieves the matching student details from the database
        /// 
        /// USED
        /// symetro.sta_pix_PupilDataImport_GetStudentDetails_TelEmail 
        /// </summary>
        [DatabaseCommandCreator.DatabaseCommand(STUDENT_DETAILS_TELEMAIL)]
        private bool GetStudentDetailsTelEmail()
        {
            // Same flow as GetStudentDetailsUCAS; only the procedure in the attribute differs.
            bool dataFound = false;

            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            dbCommand.CommandTimeout = 180;

            addCommandParameter(dbCommand, PARAM_STUDENT_XML, StudentsFromFile.GetImportXMLContent());

            Database database = Cache.CurrentDatabase;
            DataSet ds = database.RetrieveDataSet(dbCommand);

            if (ds.Tables.Count > 0)
            {
                StudentsFromDatabase = new PupilDataImportStudents();
                StudentsFromDatabase.Populate(ds.Tables[STUDENT_TABLE].Rows, ds.Tables[STUDENT_TABLE].Columns, Importfiletype);
                dataFound = true;
            }

            return dataFound;
        }


        /// <summary>
        /// This method generates XML data for student details.
        /// Constant ROW_UCAS is the template for student details.
        /// </summary>
        /// <returns></returns>
        private string GenerateXMLData_UCAS()
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder xmlbuilder = new StringBuilder();
            sb.Append(XML_HEADER);
            sb.Append(DATA_START_TAG);
            // Only students with a positive PersonID are written, so unmatched file rows never
            // reach the save.
            foreach (PupilDataImportStudent stud in (from x in StudentsFromFile
                                                     where x.PersonID > 0
                                                     select x))
            {
                // When IsSurnameForename is true, SurnameForename fills the surname slot. DOB is
                // written with ToShortDateString, so its format follows the current culture.
                sb.Append(string.Format(ROW_UCAS, stud.TagID, stud.PersonID, EscapeXmlAttribute((StudentsFromFile.IsSurnameForename == true) ? stud.SurnameForename : stud.Surname), EscapeXmlAttribute(stud.Forename), EscapeXmlAttribute(stud.Gender), EscapeXmlAttribute(stud.DOB.ToShortDateString()), EscapeXmlAttribute(stud.AdmissionNo), EscapeXmlAttribute(stud.UCASCode), EscapeXmlAttribute(stud.YearOfEntry)));
            }
            sb.Append(DATA_END_TAG);

            return sb.ToString();
        }

        private string GenerateXMLData_TELEMAIL_STUD()
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder xmlbuilder = new StringBuilder();
            sb.Append(XML_HEADER);
            sb.Append(DATA_START_TAG);
            foreach (PupilDataImportStudent stud in (from x in StudentsFromFile
                                                     where x.PersonID > 0
                                                     select x))
            {
                // Writes one row per matched student, carrying the UPN read from the file and the
                // admission number.
                sb.Append(string.Format(ROW_TELEMAIL_STUD, stud.TagID, stud.PersonID, EscapeXmlAttribute((StudentsFromFile.IsSurnameForename == true) ? stud.SurnameForename : stud.Surname), EscapeXmlAttribute(stud.Forename), EscapeXmlAttribute(stud.AdmissionNo), EscapeXmlAttribute(stud.UPNFromFile)));
            }
            sb.Append(DATA_END_TAG);

            return sb.ToString();
        }

        private static string EscapeXmlAttribute(object value)
        {
            // SecurityElement.Escape turns <, >, &, " and ' into entities, so O'Neil becomes
            // O&apos;Neil. A null value stays null, and string.Format then writes it as an empty
            // attribute.
            return value == null ? null : SecurityElement.Escape(value.ToString());
        }

        private string GenerateXMLData_TELEMAIL_TEL()
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder xmlbuilder = new StringBuilder();
            sb.Append(XML_HEADER);
            sb.Append(DATA_START_TAG);
            foreach (PupilDataImportStudent stud in (from x in StudentsFromFile
                                                     where x.PersonID > 0
                                                     select x))
            {
                // Writes one row per telephone, each repeating the student's tag and person ids; a
                // student with no telephones adds no rows.
                foreach (PupilDataImportTelephone ptele in stud.Telephones)
                {
                    // Home maps to H, Mobile to M and any other location to W. Both sets both
                    // flags: Primary gives isprimary T and ismain F, Main gives F and T, Both
                    // gives T and T, and any other type gives F and F.
                    sb.Append(string.Format(ROW_TELEMAIL_TEL, stud.TagID, stud.PersonID, EscapeXmlAttribute(ptele.PhoneNumber),
                        ptele.PhoneLocation == Location.Home ? 'H' : ptele.PhoneLocation == Location.Mobile ? 'M' : 'W',
                        ptele.PhoneType == CategoryType.Primary || ptele.PhoneType == CategoryType.Both ? 'T' : 'F',
                        ptele.PhoneType == CategoryType.Main || ptele.PhoneType == CategoryType.Both ? 'T' : 'F'));
                }
            }
            sb.Append(DATA_END_TAG);

            return sb.ToString();
        }

        private string GenerateXMLData_TELEMAIL_Email()
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder xmlbuilder = new StringBuilder();
            sb.Append(XML_HEADER);
            sb.Append(DATA_START_TAG);
            foreach (PupilDataImportStudent stud in (from x in StudentsFromFile
                                                     where x.PersonID > 0
                                                     select x))
            {
                foreach (PupilDataImportEmail pemail in stud.Emails)
                {
                    // Email locations map only to H for Home or W for anything else; the flags
                    // follow the same rule as for telephones.
                    sb.Append(string.Format(ROW_TELEMAIL_EMAIL, stud.TagID, stud.PersonID, EscapeXmlAttribute(pemail.Email),
                        pemail.ELocation == Location.Home ? 'H' : 'W',
                        pemail.Etype == CategoryType.Primary || pemail.Etype == CategoryType.Both ? 'T' : 'F',
                        pemail.Etype == CategoryType.Main || pemail.Etype == CategoryType.Both ? 'T' : 'F'));
                }
            }
            sb.Append(DATA_END_TAG);

            return sb.ToString();
        }

        /// <summary>
        /// Both tests read the same field, so at most one save runs; any other type returns false.
        /// </summary>
        public bool Save()
        {
            bool dataSaved = false;

            if (Importfiletype == PupilDataImportType.UCAS)
            {
                dataSaved = Save_UCAS();
            }

            if (Importfiletype == PupilDataImportType.TELEMAIL)
            {
                dataSaved = Save_TELEMAIL();
            }

            return dataSaved;
        }

        /// <summary>
        /// Adds or Updates Student Destinations
        /// Used:
        /// symetro.sta_pix_PupilDataImport_SaveUCASDetails
        /// </summary>
        /// <returns></returns>
        [DatabaseCommandCreator.DatabaseCommand(SP_SAVE_UCAS_DATA)]
        public bool Save_UCAS()
        {
            bool dataSaved = false;
            IDbCommand dbCommand = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(PupilDataImportResult));
            dbCommand.CommandType = CommandType.StoredProcedure;
            // Allows 360 seconds, twice the lookup timeout.
            dbCommand.CommandTimeout = 360;

            // Besides the XML, the procedure receives the file path, the current user's login and
            // the local time of the call.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@universityDetailXml", GenerateXMLData_UCAS());                       
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@ImportFile", this.importFile);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@Username", Cache.CurrentUser.Login);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@ImportDate", DateTime.Now);
            
            Database database = Cache.CurrentDatabase;            

            try
            {                
                // Commit is called only when the procedure returns a table. Otherwise the using
                // block ends without a Commit and the method returns false.
                using (DatabaseTransaction t = new DatabaseTransaction())
                {               
                    DataSet ds = database.RetrieveDataSet(dbCommand);
                    if (ds.Tables.Count > 0)
                    {
                        t.Commit(); 
                        dataSaved = true;
                        // Runs after the commit. It needs at least three tables, each with at
                        // least one row in tables 1 and 2.
                        SetOutputData(ds);
                    }
                }
            }
            catch (DatabaseException e)
            {
               // A DatabaseException is shown as a problem status message and the method returns
               // false; other exceptions propagate.
               Cache.StatusMessage(e.Message, UserMessageEventEnum.Problem);
            }
            return dataSaved;
        }

        /// <summary>
        /// Adds or Updates Student Telephone numbers and Email addresses
        /// Used:
        /// symetro.sta_pix_PupilDataImport_SavePhoneEmailDetails
        /// </summary>
        /// <returns></returns>
        [DatabaseCommandCreator.DatabaseCommand(SP_SAVE_TELEMAIL_DATA)]
        public bool Save_TELEMAIL()
        {
            bool dataSaved = false;
            IDbCommand dbCommand = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(PupilDataImportResult));
            dbCommand.CommandType = CommandType.StoredProcedure;
            dbCommand.CommandTimeout = 360;

            // Three separate payloads go in together, one for students, one for telephones and one
            // for emails. All three are built from the same filtered student list.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@StudentDetailXml", GenerateXMLData_TELEMAIL_STUD());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@PhoneDetailXml", GenerateXMLData_TELEMAIL_TEL());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@EmailDetailXML", GenerateXMLData_TELEMAIL_Email());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@ImportFile", this.importFile);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@Username", Cache.CurrentUser.Login);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@ImportDate", DateTime.Now);

            Database database = Cache.CurrentDatabase;

            try
            {
                using (DatabaseTransaction t = new DatabaseTransaction())
                {
                    DataSet ds = database.RetrieveDataSet(dbCommand);
                    if (ds.Tables.Count > 0)
                    {
                        // Same commit rule as Save_UCAS: committed only when at least one table is
                        // returned.
                        t.Commit(); 
                        dataSaved = true;
                        SetOutputData(ds);
                    }
                }                
            }
            catch (DatabaseException e)
            {
                Cache.StatusMessage(e.Message, UserMessageEventEnum.Problem);
            }
            return dataSaved;
        }

        private void SetOutputData(DataSet Data)
        {
            // Table 0 becomes the message log. The first cell of tables 1 and 2 gives the imported
            // and not-imported counts.
            messageLogData = Data.Tables[0];
            imported_student_count = Convert.ToInt32(Data.Tables[1].Rows[0][0]);
            student_not_imported = Convert.ToInt32(Data.Tables[2].Rows[0][0]);


            StringBuilder logdata = new StringBuilder();
            // The title depends on Importfiletype; any other type gets no title and no count
            // lines.
            if (Importfiletype == PupilDataImportType.UCAS)
            {
                logdata.Append("Activity Log : UCAS Destination import ");
            }
            else if (Importfiletype == PupilDataImportType.TELEMAIL)
            {
                logdata.Append("Activity Log : Telephone\\Email import");
            }
            logdata.Append(Environment.NewLine);
            logdata.Append(Environment.NewLine);

            // UCAS counts are worded as pupils, and telephone and email counts as records.
            if (Importfiletype == PupilDataImportType.UCAS)
            {
                logdata.Append("Number of pupils imported successfully : " + imported_student_count);
                logdata.Append(Environment.NewLine);
                logdata.Append("Number of pupils not imported : " + student_not_imported);
            }
            else if (Importfiletype == PupilDataImportType.TELEMAIL)
            {
                logdata.Append("Number of records imported successfully : " + imported_student_count);
                logdata.Append(Environment.NewLine);
                logdata.Append("Number of records not imported : " + student_not_imported);
            }
            
            logdata.Append(Environment.NewLine);
            logdata.Append(Environment.NewLine);

            // Uses the local time when the text is built, in day/month/year 24-hour form, not the
            // @ImportDate sent to the procedure.
            logdata.Append("Date : " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
            logdata.Append(Environment.NewLine);
            logdata.Append("Actioned by:" + Cache.CurrentUser.ShortName);
            logdata.Append(Environment.NewLine);
            logdata.Append(Environment.NewLine);

            // Keeps only the text after the last backslash, so folder\file.csv becomes file.csv; a
            // path with no backslash is kept whole.
            logdata.Append("Import file: " + importFile.Split(char.Parse(@"\")).Last());

            activityData = logdata.ToString();
        }

        /// <summary>
        /// Writes the activity text, a blank line, the message log captions and its rows, starting
        /// from the beginning of the writer's stream. The writer is closed at the end, so it cannot
        /// be used afterwards.
        /// </summary>
        public void ConvertToCSV(StreamWriter mStreamWriter)
        {
            string _delimiter = ",";
            string _quotechar = "\"";
            string _whitespace = " ";
            string _eol = "\r\n";
            int _startOffset = 0;

            // Flushing before the seek makes any buffered text go out at its original position,
            // not at offset 0.
            mStreamWriter.Flush();

            mStreamWriter.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);

            // The activity text contains its own line breaks and is written as it is, followed by
            // one line end.
            mStreamWriter.Write(ActivityLogData + _eol); //Activity Log Data
            mStreamWriter.Write(_eol); //BLANK ROW

            foreach (DataColumn col in MessageLogData.Columns)
            {
                // Each caption is followed by a space and a comma, so the caption line ends with a
                // comma: "Name ,Status ,".
                mStreamWriter.Write(col.Caption + _whitespace + _delimiter);
            }

            mStreamWriter.Write(_eol);

            foreach (DataRow row in MessageLogData.Rows)
            {
                // With _startOffset at 0 every column is written, and a comma is placed before
                // every value except the first.
                for (int x = _startOffset; x < row.ItemArray.Length; x++)
                {
                    if (x > _startOffset)
                    {
                        mStreamWriter.Write(_delimiter);
                    }

                    object o = row.ItemArray[x];
                    string s = "";
                    // DBNull is written as a bare space. Strings are wrapped in double quotes, and
                    // an empty string becomes a quoted space.
                    if (o is DBNull) s = _whitespace;
                    else if (o is string)
                    {
                        string sx = o.ToString();
                        if (sx.Length == 0) sx = _whitespace;
                        s = _quotechar + sx + _quotechar;
                    }

                    mStreamWriter.Write(s);
                }
                mStreamWriter.Write(_eol);
            }

            mStreamWriter.Flush();
            // Closing the writer also closes the stream it was given.
            mStreamWriter.Close();
        }

        /// <summary>
        /// Returns the warning for the current Importfiletype, or an empty string for any other
        /// type.
        /// </summary>
        public string GetConfirmationMessage()
        {
            if (Importfiletype == PupilDataImportType.UCAS)
            {
                return MSG_CONFIRMATION_UCAS;
            }
            else if (Importfiletype == PupilDataImportType.TELEMAIL)
            {
                return MSG_CONFIRMATION_TELEMAIL;
            }
            return "";
        }

        private void uploadFileToDMS(string fileName)
        {
            // Nothing is attempted, and no message is shown, when the file does not exist.
            if (File.Exists(fileName))
            {
               doUploadFileToDMS(fileName);
            }
        }

        /// <summary>
        /// Pings the document service first. Only when the ping and the upload both succeed does it
        /// report success and return true; every failure shows a problem message and returns false.
        /// </summary>
        private bool doUploadFileToDMS(string FiletoUpload)
        {
            DocumentServers d = new DocumentServers();
            string guid = "";
            //If Ping Successful means Service is Running
            if (d.Ping())
            {
                //Send PDIR File to DMS
                bool success = d.UploadFile(FiletoUpload, out guid);

                if (success == true)
                {
                    Cache.StatusMessage(" Uploaded the file on DMS", UserMessageEventEnum.Info);
                    return true;
                }
                else
                {
                    Cache.StatusMessage("Failed to upload the file on DMS", UserMessageEventEnum.Problem);
                }
            }
            else
            {
                // If PIng Unsuccesful means Service is not running.
                // Report to User
                Cache.StatusMessage("DMS is not running. Please try again later", UserMessageEventEnum.Problem);
            }
            return false;
        }

        public void uploadFile()
        {
            // Uploads the file named by ImportFile, the same path that was read and recorded in
            // the saves.
            uploadFileToDMS(ImportFile);
        }        
    }
}
