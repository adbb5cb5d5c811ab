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
        /// <summary>Connects to a database as a login; a refused login raises the server's SqlException.</summary>
        void Open(string databaseName, string login, string password);

        /// <summary>
        /// Runs a command and returns its result tables, after setting its output parameters and
        /// return value. A server error raises the server's SqlException; the procedures of this
        /// product raise their own errors with the error's parameters as the message, separated
        /// by '|'.
        /// </summary>
        DataSet Execute(SqlCommand command);

        void BeginTransaction();

        void CommitTransaction();

        void RollbackTransaction();

        void Close();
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
            connection.Open();
        }

        public DataSet Execute(SqlCommand command)
        {
            command.Connection = connection;
            command.Transaction = transaction;
            DataSet results = new DataSet();
            new SqlDataAdapter(command).Fill(results);
            return results;
        }

        public void BeginTransaction()
        {
            transaction = connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            transaction.Commit();
            transaction = null;
        }

        public void RollbackTransaction()
        {
            transaction.Rollback();
            transaction = null;
        }

        public void Close()
        {
            connection.Close();
        }
    }
}
