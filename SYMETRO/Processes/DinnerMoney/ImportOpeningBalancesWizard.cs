#region "Using"

using System;
using System.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;
using Microsoft.Win32;
using System.Data.OleDb;
using System.Runtime.CompilerServices;

#endregion

#region "File Description"

/// <summary>
/// <para>Brief Description : Process class - supports the Import OB from DM140 Wizard processing.</para>
/// 
/// <para>Detailed Description : The  Wizard views the Process (following a Pattern analagous to 'Model View Presenter')
/// that has been designed to support a Wizard that imports OB from the DM140 product. The Process supports and manages
/// the entire lifecycle of the process activity.</para>
/// </summary>

#endregion

namespace SYMETRO.Processes.DinnerMoney
{

    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Prod)]
    public sealed class ImportOpeningBalancesWizard : AbstractProcess
    {

        #region Public constants



        /// <summary>
        /// <para>Brief Description :  PROCESS_NAME identifies the Import OB from DM140 Wizard process pattern.</para>
        /// 
        /// <para>Detailed Description : The presence of this constant (and similar declarations in every 'Type Name' enabled process)
        /// permits a process instance to be identified by the framework methods.</para>
        /// 
        /// <para>Typical use : When creating or recreating a process, invoke the process manager passing this constant and
        /// a discriminator which can be null.</para>
        /// </summary>

        public const string PROCESS_NAME = "DinnerMoney.ImportOpeningBalancesWizard";

        #endregion

        #region Private Constants
        /// <summary>
        /// Only a file with exactly this name, compared without regard to case, is accepted by
        /// CheckDatabaseFile; any other name returns false and leaves DM140DatabaseFileName unset.
        /// </summary>
        private const string DM140_DATABASE_FILE_NAME = "Dinner32.MDB";
        private const string DM140_WORKGROUP_FILE_NAME = "DNRMNY.MDW";
        private const string D140_REGISTRY_KEY_PATH = @"Software\VB and VBA Program Settings\Britevik\Dinner Money\";
        private const string D140_VALUE_NAME = "AppDir";
        private const string D140_SUB_DIRECTORY = @"SYMETRO\Dinner Money";
        /// <summary>
        /// The opening balance is the stored opening balance minus all meal charges plus all money
        /// paid, with a missing sum counted as zero. For example 10.00 - 7.50 + 5.00 gives 12.50.
        /// The left joins keep pupils who have no meals or payments.
        /// </summary>
        private const string D140_COMMAND_TEXT =
            @"select  tblPupils.StudNetID as external_id
,       tblPupils.SURNAME as surname
,       tblPupils.FORENAME as forename
,       tblPupils.MIDNAME as midname
,       tblPupils.CHOSENNAME as chosen_forename
,       tblPupils.SEX as gender
,       tblPupils.INTAKE as year_group
,       tblPupils.REG as registration_group
,       tblPupils.OpeningBalance-IIf(IsNull(qryPupilBalanceAllMeals.SumOfCharge),0,qryPupilBalanceAllMeals.SumOfCharge)+IIf(IsNull(qryPupilBalanceAllMoney.SumOfAmount),0,qryPupilBalanceAllMoney.SumOfAmount) AS opening_balance
from    (tblPupils left join qryPupilBalanceAllMeals on tblPupils.PUPILID = qryPupilBalanceAllMeals.PUPILID) left join qryPupilBalanceAllMoney on tblPupils.PUPILID = qryPupilBalanceAllMoney.PUPILID;";

        #endregion

        #region Private member variables
        private List<StudentBalancePair> confirmedMatchStudents = new List<StudentBalancePair>();
        private List<StudentBalancePair> rejectedMatchStudents = new List<StudentBalancePair>();
        private StudentBalances dm140Students;
        private StudentBalances symetroStudents;
        private ReadOnlyCollection<StudentBalance> studentsWithGuid;
        private ReadOnlyCollection<StudentBalance> studentsWithNoGuid;
        private ReadOnlyCollection<StudentBalance> studentsWithDuplicateGuids;
        private ReadOnlyCollection<StudentBalancePair> possibleMatchStudents;
        private ReadOnlyCollection<StudentBalancePair> identifiedStudents;
        private ReadOnlyCollection<StudentBalance> notIdentifiedStudents;
        private ReadOnlyCollection<StudentBalancePair> studentsWithModifiedBalance;
        private ReadOnlyCollection<StudentBalancePair> studentsWithSameBalance;

        private string dm140DatabaseFileName;
        private string dm140WorkgroupFileName;
        #endregion

        #region Constructors and Finalisers
        /// <summary>
        /// Constructor which populates cache items which the process requires.
        /// </summary>

        public ImportOpeningBalancesWizard()
        {
            LookupCache.Populate();
        }
        #endregion

        #region public delegates
        public delegate void ExceptionCaughtDelegate(SystemException caught);
        #endregion

        #region Public fields
        public ExceptionCaughtDelegate LoadDM140StudentsException;
        #endregion

        #region Public properties

        public string DM140DatabaseFileName
        {
            get { return dm140DatabaseFileName; }
        }
        public string DM140WorkgroupFileName
        {
            get { return dm140WorkgroupFileName; }
        }
        public StudentBalances SYMETROStudents
        {
            get { return symetroStudents; }
        }
        public StudentBalances DM140Students
        {
            get { return dm140Students; }
        }

        public ReadOnlyCollection<StudentBalancePair> PossibleMatchStudents
        {
            get { return possibleMatchStudents; }
        }
        /// <summary>The 'identified students' are the students that have been successfully matched and found in the database.</summary>
        public ReadOnlyCollection<StudentBalancePair> IdentifiedStudents
        {
            get { return identifiedStudents; }
        }

        public ReadOnlyCollection<StudentBalance> StudentsWithNoGuid
        {
            get { return studentsWithNoGuid; }
        }
        public ReadOnlyCollection<StudentBalance> NotIdentifiedStudents
        {
            get { return notIdentifiedStudents; }
        }

        /// <summary>The 'students with modified balances' are the students that have been successfully matched, have been found in the database 
        /// and whose opening balance is not the same as one the database holds.</summary>
        public ReadOnlyCollection<StudentBalancePair> StudentsWithModifiedBalance
        {
            get { return studentsWithModifiedBalance; }
        }

        public ReadOnlyCollection<StudentBalancePair> StudentsWithSameBalance
        {
            get { return studentsWithSameBalance; }
        }

        public ReadOnlyCollection<StudentBalance> StudentsWithGuid
        {
            get { return studentsWithGuid; }
        }
        public ReadOnlyCollection<StudentBalance> StudentsWithDuplicateGuids
        {
            get { return studentsWithDuplicateGuids; }
        }

        public List<StudentBalancePair> ConfirmedMatchStudents
        {
            get { return confirmedMatchStudents; }
        }

        public List<StudentBalancePair> RejectedMatchStudents
        {
            get { return rejectedMatchStudents; }
        }

        /// <summary>
        /// Returns true if the current user has permission to execute this process.
        /// </summary>
        public static bool CanExecute
        {
            // Disable the Menu entry if the user has not got the Dinner Money OB<->DM140 Import Wizard Open Permission.
            get { return SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.DinnerMoneyOBImportWizard); }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Determine if the DM140 database file exists. If found the property DM140DatabaseFileName will not be empty.
        /// return a string with the database name and path.
        /// </summary>
        public string DefaultFileName()
        {
            // The folder the registry names (AppDir) is tried first. If the key or value is absent
            // the read returns an empty string, so the search falls through to the Program Files
            // location unless the file is in the current folder.
            string fileName = Path.Combine(registryValueRead(Registry.CurrentUser, D140_REGISTRY_KEY_PATH, D140_VALUE_NAME), DM140_DATABASE_FILE_NAME);
            if (fileExists(fileName))
            {
                return fileName;
            }
            // Look in common folder.
            string programFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            fileName = Path.Combine(programFilePath, D140_SUB_DIRECTORY);
            fileName = Path.Combine(fileName, DM140_DATABASE_FILE_NAME);
            if (fileExists(fileName))
            {
                return fileName;
            }
            // If neither location holds the file, the bare file name is returned and no path is
            // attached. This still passes CheckDatabaseFile, but it resolves against the current
            // directory.
            return DM140_DATABASE_FILE_NAME;
        }
        /// <summary>
        /// Determine if the file name provided is same as the file provided by DM140 program for its database.
        /// If true the DM140DatabaseFileName property will not be empty.
        /// </summary>
        /// <param name="databaseFileName"></param>
        /// <returns></returns>
        public bool CheckDatabaseFile(string databaseFileName)
        {
            if (string.IsNullOrEmpty(databaseFileName)) 
            {
                throw new ArgumentNullException("databaseFileName");
            }

            // Only the file name part is compared, so a copy in any folder is accepted as long as
            // its name matches.
            string databaseFile = Path.GetFileName(databaseFileName);
            if (string.Compare(databaseFile, DM140_DATABASE_FILE_NAME, true) == 0)
            {
                dm140DatabaseFileName = databaseFileName;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Determine if the workgroup file provided by the DM140 program is available in the same folder as the database.
        /// If true the DM140WorkgroupFileName property will not be empty.
        /// </summary>
        /// <param name="databaseFileName"></param>
        /// <returns></returns>
        public bool CheckWorkgroupFile(string databaseFileName)
        {
            if (string.IsNullOrEmpty(databaseFileName)) 
            {
                throw new ArgumentNullException("databaseFileName");
            }
	
            // The workgroup file must sit in the same folder as the database. A bare file name
            // with no directory gives an empty directory part, so the check runs against the
            // current directory.
            string workgroupFile = Path.Combine(Path.GetDirectoryName(databaseFileName), DM140_WORKGROUP_FILE_NAME);
            if (fileExists(workgroupFile))
            {
                dm140WorkgroupFileName = workgroupFile;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads the current DM140 student data given user id, password and the two files that that program utilises. The database file is Dinner32.mdb
        /// and the workgroup is dnrmny.mdw.
        /// </summary>
        /// <param name="userID">The User ID (default is Admin)</param>
        /// <param name="password">The password, (no default)</param>
        /// <param name="databaseFileName">The database file name complete with path</param>
        /// <param name="workgroupFileName">The workgroup name complete with path</param>
        /// <returns>True if the load succeeded with a non empty table.</returns>
        public bool LoadDM140Students(string userID, string password, string databaseFileName, string workgroupFileName)
        {
            if (string.IsNullOrEmpty(userID))
            {
                throw new ArgumentNullException("userID");
            }
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password");
            }
            if (string.IsNullOrEmpty(databaseFileName))
            {
                throw new ArgumentNullException("databaseFile");
            }
            if (string.IsNullOrEmpty(workgroupFileName))
            {
                throw new ArgumentNullException("workgroupFile");
            }

            bool result = false;
            OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder();
            builder.Provider = "Microsoft.Jet.OLEDB.4.0";
            builder.DataSource = databaseFileName;

            // The DB must be in Open Mode, Exclusive is not supported, and not tested.
            builder["User ID"] = userID;
            builder["Password"] = password;
            // The workgroup (system database) file is required for the user ID and password to be
            // checked by Jet. All four values are therefore mandatory, and an empty password
            // throws before any connection is tried.
            builder["Jet OLEDB:System Database"] = workgroupFileName;

            // Only SystemException is caught, and it is passed to the LoadDM140StudentsException
            // delegate rather than thrown again. If no handler is attached, a failure only shows
            // up as a false return, and dm140Students keeps its previous value.
            try
            {
                using (DataTable source = loadAccessData(builder.ConnectionString, D140_COMMAND_TEXT))
                {
                    // Aggregate the query of the database into our own material class. Will throw if the database does not provide necessary colm,n headings.
                    dm140Students = new StudentBalances(source);
                    result = true;
                }
            }
            catch (SystemException caught)
            {
                onExceptionCaught(caught);
            }
            return result;
        }

        /// <summary>
        /// The DM140 database has a few records which I do not understand, they have no external ID or GUID.
        /// The records cannot be associated with any data in the SYMETRO database and hence we discard these student records.
        /// It is most likely that these records substituted in our imported list by a NULL GUID. There may also be a number of
        /// identifier, clashes in the DM140 database where we have a GUID but connot rely on this to locate a student in the SYMETRO
        /// database. This is because if we have two DM140 pupils with the same GUID the SYMETRO database record we find will be the same
        /// for both of them. However, we are supposed to import different OB for each of the duplicate student records. Such instances
        /// we identify as duplicates and ignore. However in case we invesitgate we provide a list of these duplicate pupils with whom 
        /// the system user can deal with the problem.
        /// </summary>
        public void FilterDM140StudentsOnGUID()
        {
            if (dm140Students == null || dm140Students.Count == 0)
            {
                throw new ApplicationException("No Students to work with exist");
            }

            List<StudentBalance> noGuidItems = new List<StudentBalance>();
            List<StudentBalance> duplicateGuidItems = new List<StudentBalance>();
            List<StudentBalance> items = new List<StudentBalance>();
            Dictionary<string, StudentBalance> existingGuids = new Dictionary<string, StudentBalance>();

            foreach (StudentBalance student in dm140Students)
            {
                // Records with no external ID cannot be looked up in SYMETRO. They are kept apart so
                // they can be shown to the user rather than silently dropped.
                if (string.IsNullOrEmpty(student.ExternalID))
                {
                    noGuidItems.Add(student);
                    continue;
                }
                // The first record seen with a given ID is provisionally treated as unique.
                if (!existingGuids.ContainsKey(student.ExternalID))
                {
                    existingGuids.Add(student.ExternalID, student);
                    items.Add(student);
                    continue;
                }
                // We need to remove the items that are shared so we can diagnose the disparity - is it GUID IP or duplication?
                StudentBalance removeItem = existingGuids[student.ExternalID];
                if (removeItem != null)
                {
                    items.Remove(removeItem);
                    duplicateGuidItems.Add(removeItem);
                    existingGuids[student.ExternalID] = null;
                }
                duplicateGuidItems.Add(student);
            }
            // All three lists are ordered by registration group and then chosen list name, so each
            // list displays the same way.
            noGuidItems.Sort(new StudentBalanceComparer());
            items.Sort(new StudentBalanceComparer());
            duplicateGuidItems.Sort(new StudentBalanceComparer());

            studentsWithNoGuid = noGuidItems.AsReadOnly();
            studentsWithGuid = items.AsReadOnly();
            studentsWithDuplicateGuids = duplicateGuidItems.AsReadOnly();
        }
        /// <summary>
        /// This method creates a list of the students from the DM140 imported data, in the previous method we identified;
        /// 
        /// Those that could be clearly identified on the basis of both having a GUID. Those that could not be clearly 
        /// identified on the basis that they did not share both forename, surname AND middle name, despite sharing the same GUID. They
        /// are known as possible matches and require user confimation. Those that remain can be shown to the user for analysis. 
        /// Typically such students are not in SYMETRO, or have yet to have their GUIDs applied.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.dyn_pix_ImportOpeningBalanceWizard_FindMatchingStudentsInSYMETRO")]
        public void FindMatchingStudentsInSYMETRO()
        {
            // This must follow FilterDM140StudentsOnGUID. Only pupils with a single, non-empty
            // external ID are sent to the database.
            if (studentsWithGuid == null || studentsWithGuid.Count == 0)
            {
                throw new ApplicationException("No Students to work with exist");
            }

            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            addCommandParameter(command, "@external_ids_XML", getLoadXML());
            using (DataTable result = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(command))
            {
                // The stored procedure is expected to return one row for every external ID sent.
                // Rows with a null person ID mean no SYMETRO student holds that ID.
                symetroStudents = new StudentBalances(result);
            }
        }
        /// <summary>
        /// This method creates three lists.
        /// 
        /// The first is a list of the Students that are reliably identified.
        /// 
        /// The second is a list of students that are 'possible matches'. The student is possible because a student exists with the same GUID, but is problematic 
        /// because the other personal data (namely names) does not align. This is possible for few reasons, the student's name has been changed or there is a problem
        /// with the data (there are a few odd records in the DM140 database for example).
        /// 
        /// The third is a list of students that are NOT identified i.e. the GUID found from the DM140 database does not exist in the SYMETRO database.
        /// 
        /// We then proceed to allow the system user to go through possible matches to determine that the student are undoubtedly a match. The outcome will be lists of
        /// confirmed match pairs and rejected match pairs. The result of this user process is that the match can be added back to the identified list, and the opening balance
        /// can just be changed, and the missing database record can be identified from a activity underway in another process. Any remaining possible matches
        /// would remain in the possible matches list and generally candidates for prior cleansing of data. 
        /// </summary>
        /// 
        public void CompareSYMETROAndDM140Students()
        {
            // This must follow FindMatchingStudentsInSYMETRO.
            if (studentsWithGuid == null || symetroStudents == null || studentsWithGuid.Count == 0 || symetroStudents.Count == 0)
            {
                throw new ApplicationException("No Students to work with exist");
            }
            List<StudentBalancePair> possibleItems = new List<StudentBalancePair>();
            List<StudentBalancePair> identifiedItems = new List<StudentBalancePair>();
            List<StudentBalance> notIdentifiedItems = new List<StudentBalance>();
            Dictionary<string, StudentBalance> guidSearch = new Dictionary<string, StudentBalance>();

            // IDs are already unique after filtering. The ContainsKey guard only stops a repeat
            // from throwing.
            foreach (StudentBalance student in studentsWithGuid)
            {
                if (!guidSearch.ContainsKey(student.ExternalID))
                {
                    guidSearch.Add(student.ExternalID, student);
                }
            }
            foreach (StudentBalance student in symetroStudents)
            {
                // The indexer throws KeyNotFoundException if the database returns an external ID
                // that was not sent.
                StudentBalance studentSource = guidSearch[student.ExternalID];
                if (student.PersonIDAttribute.IsNull)
                {
                    notIdentifiedItems.Add(studentSource);
                }
                else if (string.Compare(studentSource.Forename.Trim(), student.Forename.Trim(), true) == 0
                && string.Compare(studentSource.Surname.Trim(), student.Surname.Trim(), true) == 0
                && string.Compare(studentSource.MiddleName.Trim(), student.MiddleName.Trim(), true) == 0)
                {
                    identifiedItems.Add(new StudentBalancePair(studentSource, student));
                }
                else
                {
                    possibleItems.Add(new StudentBalancePair(studentSource, student));
                }
            }
            identifiedItems.Sort(new StudentBalancePairComparer());
            possibleItems.Sort(new StudentBalancePairComparer());
            notIdentifiedItems.Sort(new StudentBalanceComparer());
            identifiedStudents = identifiedItems.AsReadOnly();
            possibleMatchStudents = possibleItems.AsReadOnly();
            notIdentifiedStudents = notIdentifiedItems.AsReadOnly();

            // Any earlier confirm or reject decisions refer to pairs from a previous comparison,
            // so they are cleared whenever the comparison is rebuilt.
            confirmedMatchStudents.Clear();
            rejectedMatchStudents.Clear();
        }
        /// <summary>
        /// This method creates a two new lists from the list of identified students (which comprises of those found initially and those possible
        /// students confirmed) - the first is a list of those that have the same opening balance as that stored in the database, the second is
        /// a list of those which have a change to their opening balance.
        /// </summary>
        public void FindStudentsWithChangeInBalance()
        {
            // This can run with no identified students as long as some were confirmed, and the
            // reverse. It only throws when both lists are empty.
            if ((identifiedStudents == null || confirmedMatchStudents == null) || (identifiedStudents.Count == 0 && confirmedMatchStudents.Count == 0))
            {
                throw new ApplicationException("No Students to work with exist");
            }
            List<StudentBalancePair> modifiedItems = new List<StudentBalancePair>();
            List<StudentBalancePair> unmodifiedItems = new List<StudentBalancePair>();

            foreach (StudentBalancePair student in identifiedStudents)
            {
                // The balances are compared for exact equality. A confirmed pair that is also in
                // the identified list would be added to the results twice.
                if (student.ExistingStudentBalance.OpeningBalance != student.ImportedStudentBalance.OpeningBalance)
                {
                    modifiedItems.Add(student);
                }
                else
                {
                    unmodifiedItems.Add(student);
                }
            }
            foreach (StudentBalancePair student in confirmedMatchStudents)
            {
                if (student.ExistingStudentBalance.OpeningBalance != student.ImportedStudentBalance.OpeningBalance)
                {
                    modifiedItems.Add(student);
                }
                else
                {
                    unmodifiedItems.Add(student);
                }
            }
            modifiedItems.Sort(new StudentBalancePairComparer());
            unmodifiedItems.Sort(new StudentBalancePairComparer());
            studentsWithModifiedBalance = modifiedItems.AsReadOnly();
            studentsWithSameBalance = unmodifiedItems.AsReadOnly();
        }

        /// <summary>
        /// This method commits the creation of only those OB records for students that are in the modified list. If any of the modifed
        /// list contains student records with existing OB they are overwritten with the new OB.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.dyn_pix_ImportOpeningBalanceWizard_ImportAndUpdateBalance")]
        public bool ImportAndUpdateBalance()
        {
            if (studentsWithModifiedBalance == null || studentsWithModifiedBalance.Count == 0)
            {
                throw new ApplicationException("No Students to work with exist");
            }
            bool returnValue = false;
            // When the process is read only, nothing is changed and the method returns false.
            if (!ReadOnly)
            {
                foreach (StudentBalancePair student in studentsWithModifiedBalance)
                {
                    // The imported balance is copied onto the existing SYMETRO record before any save
                    // is tried. This happens in memory only, so if the save fails the objects
                    // still hold the new values.
                    student.ExistingStudentBalance.OpeningBalance = student.ImportedStudentBalance.OpeningBalance;
                }

                IDbCommand command = createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;
                addCommandParameter(command, "@opening_balance_XML", getSaveXML());
                addCommandParameter(command, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    // The transaction is committed only when the command reports success.
                    // Otherwise disposing the transaction is left to undo the work.
                    if (SYMETRO.Entities.Cache.CurrentDatabase.ExecuteNoResult(command))
                    {
                        transaction.Commit();
                        returnValue = true;
                    }
                }
            }
            return returnValue;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Utility method to load data using the connection and specifically the current provider type
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="commandText"></param>
        /// <returns></returns>
        [CoverageExclude()]
        static private DataTable loadAccessData(string connectionString, string commandText)
        {
            DataTable result = new DataTable();
            using (OleDbConnection connection = new OleDbConnection(connectionString))
            {
                using (OleDbDataAdapter adapter = new OleDbDataAdapter(commandText, connection))
                {
                    adapter.Fill(result);
                }
            }
            return result;
        }
        [CoverageExclude()]
        static private string registryValueRead(RegistryKey rootKey, string subKeyPath, string valueName)
        {
            string returnValue = string.Empty;
            RegistryKey key = rootKey.OpenSubKey(subKeyPath);
            if (key != null)
            {
                object answer = key.GetValue(valueName);
                if (answer != null)
                {
                    returnValue = answer.ToString();
                }
            }
            return returnValue;
        }

        [CoverageExclude()]
        static private bool fileExists(string fileName)
        {
            return File.Exists(fileName);
        }

        [CoverageExclude()]
        sealed private class StudentBalanceComparer : IComparer<StudentBalance>
        {
            int IComparer<StudentBalance>.Compare(StudentBalance itemX, StudentBalance itemY)
            {
                if (itemX == null)
                {
                    throw new ArgumentNullException("itemX");
                }
                if (itemY == null)
                {
                    throw new ArgumentNullException("itemY");
                }
                return CompareStudentBalances(itemX, itemY);
            }
        }
        [CoverageExclude()]
        sealed private class StudentBalancePairComparer : IComparer<StudentBalancePair>
        {
            int IComparer<StudentBalancePair>.Compare(StudentBalancePair itemX, StudentBalancePair itemY)
            {
                if (itemX == null)
                {
                    throw new ArgumentNullException("itemX");
                }
                if (itemY == null)
                {
                    throw new ArgumentNullException("itemY");
                }
                // Pairs are ordered by their SYMETRO-side record, not by the imported one.
                return CompareStudentBalances(itemX.ExistingStudentBalance, itemY.ExistingStudentBalance);
            }
        }

        private void onExceptionCaught(SystemException caught)
        {
            // With no subscriber attached, the exception is swallowed here.
            if (LoadDM140StudentsException != null)
            {
                LoadDM140StudentsException(caught);
            }
        }
        private string getSaveXML()
        {
            DatabaseXMLParameter parameter = new DatabaseXMLParameter();
            foreach (StudentBalancePair student in studentsWithModifiedBalance)
            {
                student.ExistingStudentBalance.GenerateXMLForSaving(parameter);
            }
            // The save XML holds only pupils in the modified list, so unchanged balances are never
            // written.
            return parameter.XMLContent(StudentBalance.GetSaveXMLColumnNames());
        }
        private string getLoadXML()
        {
            DatabaseXMLParameter parameter = new DatabaseXMLParameter();
            foreach (StudentBalance student in studentsWithGuid)
            {
                student.GenerateXMLForLoading(parameter);
            }
            return parameter.XMLContent(StudentBalance.GetLoadXMLColumnNames());
        }

        /// <summary>
        /// Utility method to compare to StudentBalance objects my registration group name then chosen name.
        /// </summary>
        /// <param name="itemX"></param>
        /// <param name="itemY"></param>
        /// <returns></returns>
        static private int CompareStudentBalances(StudentBalance itemX, StudentBalance itemY)
        {
            int result = string.Compare(itemX.RegistrationGroup, itemY.RegistrationGroup, true);
            if (result != 0)
            {
                return result;
            }
            return string.Compare(itemX.ChosenListName, itemY.ChosenListName, true);
        }
        #endregion
    }
}
