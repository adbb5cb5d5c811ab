using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;

namespace SYMETRO.Entities
{
    /// <summary>Shows a status message to the user.</summary>
    public delegate void StatusMessageHandler(string message, UserMessageEventEnum messageType);

    /// <summary>
    /// What the whole application shares: the signed-in user and school, the database they signed
    /// in to, the user's permissions, the user-interface labels and the wildcards.
    /// </summary>
    public static class Cache
    {
        /// <summary>How the program is deployed: on its own, or for a college's LSC returns.</summary>
        public enum EnvironmentMode
        {
            Standalone,
            LSCToLec
        }

        /// <summary>What is raised where a feature does not work in the current environment mode.</summary>
        public const string UnrecognisedModeExceptionMessage = "This is not available in the current environment mode.";

        /// <summary>The wildcards a user types: any text, one character, and the code of a "none" entry.</summary>
        public const string WildcardAny = "*";
        public const string WildcardSingle = "?";
        public const string WildcardNone = "<None>";

        public const string UnknownText = "Unknown";

        public static readonly DateTime DBMinDate = DateAttribute.DBMinDate;
        public static readonly DateTime DBMaxDate = DateAttribute.DBMaxDate;

        private static Database currentDatabase;
        private static SignedInUser currentUser;
        private static SignedInSchool currentSchool;
        private static ProcessPermissions processPermissions = new ProcessPermissions();
        private static InformationDomainPermissions informationDomains = new InformationDomainPermissions();
        private static Dictionary<string, EmailDomain> emailDomains = new Dictionary<string, EmailDomain>();

        /// <summary>Raised for each status message; the user interface shows them.</summary>
        public static event StatusMessageHandler StatusMessageRaised;

        public static Database CurrentDatabase
        {
            get { return currentDatabase; }
            set { currentDatabase = value; }
        }

        public static SignedInUser CurrentUser
        {
            get { return currentUser; }
        }

        public static SignedInSchool CurrentSchool
        {
            get { return currentSchool; }
            set { currentSchool = value; }
        }

        public static ProcessPermissions ProcessPermissions
        {
            get { return processPermissions; }
        }

        public static InformationDomainPermissions InformationDomains
        {
            get { return informationDomains; }
        }

        /// <summary>
        /// The school's own e-mail domains (e.g. "@school.org"), keyed by the domain lower-cased;
        /// staff main work addresses must be in one of them. Loaded at sign-in; none means any.
        /// </summary>
        public static Dictionary<string, EmailDomain> EmailDomains
        {
            get { return emailDomains; }
        }

        public static EnvironmentMode CurrentEnvironmentMode
        {
            get { return EnvironmentMode.Standalone; }
        }

        /// <summary>Set while the bulk delete of former pupils' data runs in the background.</summary>
        public static bool GDPRStudentDeleteRunning { get; set; }

        public static string ApplicationName
        {
            get { return "SYMETRO"; }
        }

        /// <summary>The folder the program was started from.</summary>
        public static string ApplicationStartupPath
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                return entry == null ? AppDomain.CurrentDomain.BaseDirectory : Path.GetDirectoryName(entry.Location);
            }
        }

        /// <summary>
        /// Opens the database on the named server as the login and, through it, loads the user,
        /// the school and the user's permissions. A refused login, or a login that is no user,
        /// signs nobody in and leaves the cache as it was.
        /// </summary>
        public static bool SignIn(string serverName, string databaseName, string login, string password)
        {
            Database database;
            DataSet signIn;
            try
            {
                database = Database.Open(serverName, databaseName, login, password);
                signIn = SignInLoader.Load(database, login);
            }
            catch (DatabaseException error)
            {
                StatusMessage(error.Message, UserMessageEventEnum.Error);
                return false;
            }
            catch (System.Data.SqlClient.SqlException error)
            {
                StatusMessage(error.Message, UserMessageEventEnum.Error);
                return false;
            }
            if (signIn.Tables.Count == 0 || signIn.Tables[0].Rows.Count == 0)
            {
                database.Close();
                StatusMessage(login + " is not a user of " + databaseName + ".", UserMessageEventEnum.Error);
                return false;
            }
            SignedInUser user = new SignedInUser(signIn.Tables[0].Rows[0], database.Signature, password);
            database.CacheUser = user;
            currentDatabase = database;
            currentUser = user;
            processPermissions = new ProcessPermissions(table(signIn, 1));
            informationDomains = new InformationDomainPermissions(table(signIn, 2));
            emailDomains = EmailDomain.Load(table(signIn, 4));
            UserOptionsCache.Populate(signIn.Tables[0].Rows[0]);
            DataTable schools = table(signIn, 3);
            currentSchool = schools != null && schools.Rows.Count > 0 ? new SignedInSchool(schools.Rows[0]) : null;
            if (currentSchool != null)
            {
                SystemConfigurationCache.Populate(schools.Rows[0]);
            }
            return true;
        }

        private static DataTable table(DataSet results, int index)
        {
            return results.Tables.Count > index ? results.Tables[index] : null;
        }

        public static void StatusMessage(string message)
        {
            StatusMessage(message, UserMessageEventEnum.Information);
        }

        public static void StatusMessage(string message, UserMessageEventEnum messageType)
        {
            StatusMessageHandler handler = StatusMessageRaised;
            if (handler != null)
            {
                handler(message, messageType);
            }
        }

        /// <summary>The text the user interface shows for a label; the labels are English.</summary>
        public static string UserInterfaceLabel(string label)
        {
            return label;
        }

        /// <summary>True when the signed-in user may use the process.</summary>
        public static bool ProcessAvailable(string processName)
        {
            return processPermissions.Contains(processName);
        }

        /// <summary>True when the signed-in user may not change what the process handles (or may not use it at all).</summary>
        public static bool ProcessReadOnly(string processName)
        {
            ProcessPermission permission = processPermissions.Item(processName);
            return permission == null || permission.ReadOnly;
        }

        /// <summary>True when the signed-in user may see the process among their menus.</summary>
        public static bool ProcessVisible(string processName)
        {
            return ProcessAvailable(processName);
        }

        /// <summary>Loads the signed-in user, permissions and school.</summary>
        private sealed class SignInLoader : DatabaseCommandCreator
        {
            [DatabaseCommand("symetro.sys_pix_SignIn_Load")]
            public static DataSet Load(Database database, string login)
            {
                IDbCommand command = createDatabaseCommandFromAttribute(typeof(SignInLoader));
                command.CommandType = CommandType.StoredProcedure;
                addCommandParameter(command, "@login", login);
                return database.RetrieveDataSet(command);
            }
        }
    }

    /// <summary>The signed-in user.</summary>
    public class SignedInUser
    {
        private readonly int userID;
        private readonly int personID;
        private readonly string login;
        private readonly string shortName;
        private readonly string signature;
        private readonly string password;

        internal SignedInUser(DataRow row, string signature, string password)
        {
            userID = Convert.ToInt32(row["user_id"]);
            personID = row.Table.Columns.Contains("person_id") && !(row["person_id"] is DBNull) ? Convert.ToInt32(row["person_id"]) : 0;
            login = Convert.ToString(row["login"]);
            shortName = Convert.ToString(row["short_name"]);
            surname = row.Table.Columns.Contains("surname") ? Convert.ToString(row["surname"]) : string.Empty;
            forename = row.Table.Columns.Contains("forename") ? Convert.ToString(row["forename"]) : string.Empty;
            this.signature = signature;
            this.password = password;
        }

        public int UserID
        {
            get { return userID; }
        }

        public int PersonID
        {
            get { return personID; }
        }

        public string Login
        {
            get { return login; }
        }

        public string ShortName
        {
            get { return shortName; }
        }

        public readonly string surname;
        public readonly string forename;

        /// <summary>What Database.CreateDatabase needs to open a second connection as this user.</summary>
        public string Signature
        {
            get { return signature; }
        }

        public string Password
        {
            get { return password; }
        }
    }

    /// <summary>The school the database belongs to.</summary>
    public class SignedInSchool
    {
        protected internal SignedInSchool(DataRow row)
        {
            SchoolId = Convert.ToInt32(row["school_id"]);
            SchoolName = Convert.ToString(row["school_name"]);
            LEANumber = Convert.ToString(row["lea_number"]);
            SchoolNumber = Convert.ToString(row["school_number"]);
            DCSFNumber = LEANumber + SchoolNumber;
            CountryID = row.Table.Columns.Contains("country_id") && !(row["country_id"] is DBNull) ? Convert.ToInt32(row["country_id"]) : 0;
        }

        public int SchoolId { get; private set; }
        public string SchoolName { get; private set; }
        public string LEANumber { get; private set; }
        public string SchoolNumber { get; private set; }
        /// <summary>The school's national number: its authority's number followed by its own.</summary>
        public string DCSFNumber { get; private set; }
        public int CountryID { get; private set; }

        public string GetDENINumber()
        {
            return DCSFNumber;
        }
    }

    /// <summary>The signed-in user's right to one process.</summary>
    public class ProcessPermission
    {
        internal ProcessPermission(string processName, bool readOnly)
        {
            ProcessName = processName;
            ReadOnly = readOnly;
        }

        public string ProcessName { get; private set; }
        public bool ReadOnly { get; private set; }
    }

    /// <summary>The processes the signed-in user may use, by name.</summary>
    public class ProcessPermissions
    {
        private readonly Dictionary<string, ProcessPermission> permissions = new Dictionary<string, ProcessPermission>(StringComparer.OrdinalIgnoreCase);

        internal ProcessPermissions()
        {
        }

        internal ProcessPermissions(DataTable rows)
        {
            if (rows != null)
            {
                foreach (DataRow row in rows.Rows)
                {
                    string name = Convert.ToString(row["process_name"]);
                    permissions[name] = new ProcessPermission(name, row.Table.Columns.Contains("read_only") && SqlBinding.ToBool(row["read_only"]));
                }
            }
        }

        public bool Contains(string processName)
        {
            return permissions.ContainsKey(processName);
        }

        /// <summary>The permission for the process, or null when the user has none.</summary>
        public ProcessPermission Item(string processName)
        {
            ProcessPermission permission;
            permissions.TryGetValue(processName, out permission);
            return permission;
        }

        [System.Runtime.CompilerServices.IndexerName("Permission")]
        public ProcessPermission this[string processName]
        {
            get { return Item(processName); }
        }
    }

    /// <summary>Which information domains the signed-in user may see and change.</summary>
    public class InformationDomainPermissions
    {
        private readonly Dictionary<InformationDomainEnum, bool> updatable = new Dictionary<InformationDomainEnum, bool>();

        internal InformationDomainPermissions()
        {
        }

        internal InformationDomainPermissions(DataTable rows)
        {
            if (rows != null)
            {
                foreach (DataRow row in rows.Rows)
                {
                    InformationDomainEnum domain = (InformationDomainEnum)Enum.Parse(typeof(InformationDomainEnum), Convert.ToString(row["information_domain"]), true);
                    updatable[domain] = SqlBinding.ToBool(row["can_update"]);
                }
            }
        }

        /// <summary>Attributes of no domain are open to everyone.</summary>
        public bool ViewPermitted(InformationDomainEnum domain)
        {
            return domain == InformationDomainEnum.None || updatable.ContainsKey(domain);
        }

        public bool UpdatePermitted(InformationDomainEnum domain)
        {
            bool update;
            return domain == InformationDomainEnum.None || (updatable.TryGetValue(domain, out update) && update);
        }

        /// <summary>
        /// Whether the user may see the domain in any of the roles they hold. Permissions are
        /// loaded for the user as a whole, so this is ViewPermitted.
        /// </summary>
        public bool AnyViewPermitted(InformationDomainEnum domain)
        {
            return ViewPermitted(domain);
        }

        public bool AnyUpdatePermitted(InformationDomainEnum domain)
        {
            return UpdatePermitted(domain);
        }

        public bool UpdatePermitted(int domain)
        {
            return UpdatePermitted((InformationDomainEnum)domain);
        }

        /// <summary>The user's rights to one domain; a process may widen them for its own work.</summary>
        [System.Runtime.CompilerServices.IndexerName("Domain")]
        public InformationDomain this[InformationDomainEnum domain]
        {
            get { return new InformationDomain(this, domain); }
        }

        internal void SetUpdatePermitted(InformationDomainEnum domain, bool update)
        {
            updatable[domain] = update;
        }
    }

    /// <summary>The signed-in user's rights to one information domain.</summary>
    public class InformationDomain
    {
        /// <summary>The parts of the dinner-money set-up that a process checks separately.</summary>
        public enum DinnerMoneySetupSubDomianEnum
        {
            Basic = InformationDomainEnum.DinnerMoneyBasicSetups,
            Extended = InformationDomainEnum.DinnerMoneySetup
        }

        private readonly InformationDomainPermissions permissions;
        private readonly InformationDomainEnum domain;

        internal InformationDomain(InformationDomainPermissions permissions, InformationDomainEnum domain)
        {
            this.permissions = permissions;
            this.domain = domain;
        }

        /// <summary>Setting it gives (or takes away) the right to change the domain for the rest of the session.</summary>
        public bool UpdatePermitted
        {
            get { return permissions.UpdatePermitted(domain); }
            set { permissions.SetUpdatePermitted(domain, value); }
        }
    }
}
