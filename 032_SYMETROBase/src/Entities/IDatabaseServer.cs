using System;
using System.Data;
using System.Data.SqlClient;

namespace SYMETRO.Entities
{
    /// <summary>
    /// The database server a Database sends its commands to: SQL Server through SqlClient, or
    /// whatever the configuration names for a server (see Database.Open).
    /// </summary>
    public interface IDatabaseServer
    {
        /// <summary>Connects to a database as a login; a refused login raises DatabaseServerException.</summary>
        void Open(string databaseName, string login, string password);

        /// <summary>
        /// Runs a command and returns its result tables, after setting its output parameters and
        /// return value. A server error raises DatabaseServerException.
        /// </summary>
        DataSet Execute(SqlCommand command);

        void BeginTransaction();

        void CommitTransaction();

        void RollbackTransaction();

        void Close();
    }

    /// <summary>
    /// An error the server raised: its number and its message. The procedures of this product
    /// raise their own errors with the error's parameters as the message, separated by '|'.
    /// </summary>
    public class DatabaseServerException : Exception
    {
        public const char ParameterSeparator = '|';

        private readonly int number;

        public DatabaseServerException(int number, string message) : base(message)
        {
            this.number = number;
        }

        public int Number
        {
            get { return number; }
        }

        public string[] Parameters
        {
            get { return string.IsNullOrEmpty(Message) ? new string[0] : Message.Split(ParameterSeparator); }
        }
    }

    /// <summary>
    /// SQL Server, reached through SqlClient.
    /// </summary>
    internal sealed class SqlClientServer : IDatabaseServer
    {
        private readonly string serverName;
        private SqlConnection connection;
        private SqlTransaction transaction;

        public SqlClientServer(string serverName)
        {
            this.serverName = serverName;
        }

        public void Open(string databaseName, string login, string password)
        {
            SqlConnectionStringBuilder settings = new SqlConnectionStringBuilder();
            settings.DataSource = serverName;
            settings.InitialCatalog = databaseName;
            settings.UserID = login;
            settings.Password = password;
            connection = new SqlConnection(settings.ConnectionString);
            Run(delegate { connection.Open(); return null; });
        }

        public DataSet Execute(SqlCommand command)
        {
            command.Connection = connection;
            command.Transaction = transaction;
            DataSet results = new DataSet();
            Run(delegate { new SqlDataAdapter(command).Fill(results); return null; });
            return results;
        }

        public void BeginTransaction()
        {
            transaction = (SqlTransaction)Run(delegate { return connection.BeginTransaction(); });
        }

        public void CommitTransaction()
        {
            Run(delegate { transaction.Commit(); return null; });
            transaction = null;
        }

        public void RollbackTransaction()
        {
            Run(delegate { transaction.Rollback(); return null; });
            transaction = null;
        }

        public void Close()
        {
            connection.Close();
        }

        private static object Run(Func<object> work)
        {
            try
            {
                return work();
            }
            catch (SqlException error)
            {
                throw new DatabaseServerException(error.Number, error.Message);
            }
        }
    }
}
