using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace SYMETRO.Entities
{
    /// <summary>
    /// One signed-in connection to the product's database. It runs the commands the processes
    /// build, inside the current transaction if there is one, and turns the server's errors into
    /// the DatabaseException registered for them.
    /// </summary>
    /// <remarks>
    /// Which server answers is chosen by the server name: the application setting
    /// "SYMETRO.DatabaseServer:{name}" may name a type implementing IDatabaseServer (built with
    /// the server's name); without it, the name is a SQL Server reached through SqlClient.
    /// </remarks>
    public class Database
    {
        public const string ServerSettingPrefix = "SYMETRO.DatabaseServer:";

        private readonly IDatabaseServer server;
        private readonly string serverName;
        private readonly string databaseName;
        private readonly string login;
        private readonly string password;
        private string serverMachineName;
        private int transactionDepth;
        private bool transactionDoomed;
        private SignedInUser cacheUser;

        private Database(IDatabaseServer server, string serverName, string databaseName, string login, string password)
        {
            this.server = server;
            this.serverName = serverName;
            this.databaseName = databaseName;
            this.login = login;
            this.password = password;
            serverMachineName = serverName == "." || serverName.StartsWith(".\\") ? Environment.MachineName + serverName.Substring(1) : serverName;
        }

        /// <summary>Connects to a database on a server as a login; a refused login raises a DatabaseException.</summary>
        public static Database Open(string serverName, string databaseName, string login, string password)
        {
            IDatabaseServer server;
            string serverType = ConfigurationManager.AppSettings[ServerSettingPrefix + serverName];
            if (string.IsNullOrEmpty(serverType))
            {
                server = new SqlClientServer(serverName);
            }
            else
            {
                server = (IDatabaseServer)Activator.CreateInstance(Type.GetType(serverType, true), serverName);
            }
            try
            {
                server.Open(databaseName, login, password);
            }
            catch (SqlException error)
            {
                DatabaseException registered = DatabaseException.FromServerError(error);
                if (registered != null)
                {
                    throw registered;
                }
                throw;
            }
            return new Database(server, serverName, databaseName, login, password);
        }

        /// <summary>
        /// A second connection for the same login, server and database as the signature that
        /// Cache.CurrentUser carries.
        /// </summary>
        public static Database CreateDatabase(string signature)
        {
            string[] parts = signature.Split('\n');
            return Open(parts[0], parts[1], parts[2], parts[3]);
        }

        /// <summary>Names the login, server and database of this connection, for CreateDatabase.</summary>
        internal string Signature
        {
            get { return string.Join("\n", new string[] { serverName, databaseName, login, password }); }
        }

        /// <summary>Takes the signed-in user of another connection as this connection's user.</summary>
        public void SetCacheUser(Database database, bool refresh)
        {
            cacheUser = database.cacheUser;
        }

        internal SignedInUser CacheUser
        {
            get { return cacheUser; }
            set { cacheUser = value; }
        }

        public string ServerName
        {
            get { return serverName; }
        }

        /// <summary>The machine (and instance) the server runs on; "." names this machine.</summary>
        public string ServerMachineName
        {
            get { return serverMachineName; }
            set { serverMachineName = value; }
        }

        public string DatabaseName
        {
            get { return databaseName; }
        }

        /// <summary>The server's wildcards for any text and for one character.</summary>
        public string WildcardAny
        {
            get { return "%"; }
        }

        public string WildcardSingle
        {
            get { return "_"; }
        }

        /// <summary>True once the connection has been closed.</summary>
        public bool IsOffline { get; private set; }

        public void Close()
        {
            server.Close();
            IsOffline = true;
        }

        public DataSet RetrieveDataSet(IDbCommand command)
        {
            return Execute(command);
        }

        /// <param name="refreshCaches">Whether the call may refresh the client's caches; the results are the same either way.</param>
        public DataSet RetrieveDataSet(IDbCommand command, bool refreshCaches)
        {
            return Execute(command);
        }

        /// <summary>The first result table, or an empty table when there is none.</summary>
        public DataTable RetrieveDataTable(IDbCommand command)
        {
            DataSet results = Execute(command);
            return results.Tables.Count > 0 ? results.Tables[0] : new DataTable();
        }

        public DataTable RetrieveDataTable(IDbCommand command, bool refreshCaches)
        {
            return RetrieveDataTable(command);
        }

        /// <summary>The first column of the first row, or null when there is none.</summary>
        public object RetrieveScalar(IDbCommand command)
        {
            DataTable table = RetrieveDataTable(command);
            return table.Rows.Count > 0 && table.Columns.Count > 0 ? table.Rows[0][0] : null;
        }

        public object RetrieveScalar(IDbCommand command, bool refreshCaches)
        {
            return RetrieveScalar(command);
        }

        /// <summary>Runs the command; true once it has run (a failure raises its DatabaseException).</summary>
        public bool ExecuteNoResult(IDbCommand command)
        {
            Execute(command);
            return true;
        }

        public bool ExecuteNoResult(IDbCommand command, bool refreshCaches)
        {
            Execute(command);
            return true;
        }

        /// <summary>
        /// Runs a long command in the background, with a time-out in seconds, and reports to the
        /// callback when it has finished (its Error holds what went wrong, if anything).
        /// </summary>
        public void ExecuteNoResultAsync(IDbCommand command, Action<RunWorkerCompletedEventArgs> completed, int timeoutSeconds)
        {
            command.CommandTimeout = timeoutSeconds;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += delegate { ExecuteNoResult(command); };
            worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs eventArgs) { completed(eventArgs); };
            worker.RunWorkerAsync();
        }

        private DataSet Execute(IDbCommand command)
        {
            try
            {
                return server.Execute((SqlCommand)command);
            }
            catch (SqlException error)
            {
                if (transactionDepth > 0)
                {
                    transactionDoomed = true;
                }
                DatabaseException registered = DatabaseException.FromServerError(error);
                if (registered != null)
                {
                    throw registered;
                }
                throw;
            }
        }

        /// <summary>Adds a command parameter, as DatabaseCommandCreator.addCommandParameter does.</summary>
        public static IDbDataParameter addCommandParameter(IDbCommand command, string name, object value)
        {
            return DatabaseCommandCreator.addCommandParameter(command, name, value);
        }

        #region Transactions

        /// <summary>Starts a transaction, or joins the one already running.</summary>
        internal void BeginTransaction()
        {
            if (transactionDepth++ == 0)
            {
                transactionDoomed = false;
                server.BeginTransaction();
            }
        }

        /// <summary>
        /// Ends one level of transaction. The outermost level commits, unless an inner level
        /// rolled back, in which case the whole transaction rolls back.
        /// </summary>
        internal void EndTransaction(bool commit)
        {
            if (!commit)
            {
                transactionDoomed = true;
            }
            if (--transactionDepth == 0)
            {
                if (transactionDoomed)
                {
                    server.RollbackTransaction();
                }
                else
                {
                    server.CommitTransaction();
                }
            }
        }

        #endregion
    }
}
