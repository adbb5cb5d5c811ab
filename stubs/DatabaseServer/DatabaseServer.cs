// STAND-IN: this replaces the product's SQL Server database, which can't be had here. It is not
// the product's server: it holds no tables and no procedures, only what a test or a run loads
// into it. Database.Open picks it for a server name when the application setting
// "SYMETRO.DatabaseServer:{server}" names this type.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using SYMETRO.Entities;

namespace SYMETRO.StandIn
{
    /// <summary>
    /// A stand-in database server. It records every call with its parameters and answers each
    /// procedure with what was loaded for it: result tables, output parameters, a return value
    /// or a server error. Answers are taken in the order they were loaded, each once, except that
    /// the last one that fits is kept for later calls; an answer may fit only calls whose
    /// parameters have given values. A procedure with no answer that fits raises the error SQL
    /// Server raises for a missing procedure (2812), and a login that was not loaded is refused
    /// as SQL Server refuses it (18456).
    /// </summary>
    /// <remarks>
    /// The settings "SYMETRO.StandIn.DatabaseServer.Data" (a file in the form Load reads) and
    /// "SYMETRO.StandIn.DatabaseServer.Record" (a file the calls are written to) serve a program
    /// run; tests load and read it through the static members.
    /// </remarks>
    public sealed class DatabaseServer : IDatabaseServer
    {
        public const int MissingProcedure = 2812;
        public const int LoginFailed = 18456;

        private static readonly object store = new object();
        private static readonly List<string[]> logins = new List<string[]>();
        private static readonly List<Answer> answers = new List<Answer>();
        private static readonly List<Call> calls = new List<Call>();
        private static readonly string recordFile = ConfigurationManager.AppSettings["SYMETRO.StandIn.DatabaseServer.Record"];

        private readonly string serverName;
        private int transaction;

        static DatabaseServer()
        {
            string dataFile = ConfigurationManager.AppSettings["SYMETRO.StandIn.DatabaseServer.Data"];
            if (!string.IsNullOrEmpty(dataFile))
            {
                XmlDocument data = new XmlDocument();
                data.Load(dataFile);
                Load(data.DocumentElement);
            }
        }

        public DatabaseServer(string serverName)
        {
            this.serverName = serverName;
        }

        #region Loading and reading

        /// <summary>Forgets every login, answer and call.</summary>
        public static void Reset()
        {
            lock (store)
            {
                logins.Clear();
                answers.Clear();
                calls.Clear();
            }
        }

        public static void AddLogin(string login, string password)
        {
            lock (store)
            {
                logins.Add(new[] { login, password });
            }
        }

        /// <summary>Loads an answer for a procedure; fill it in through the returned object.</summary>
        public static Answer Answer(string procedure)
        {
            Answer answer = new Answer(procedure);
            lock (store)
            {
                answers.Add(answer);
            }
            return answer;
        }

        /// <summary>The calls made so far, oldest first.</summary>
        public static Call[] Calls
        {
            get
            {
                lock (store)
                {
                    return calls.ToArray();
                }
            }
        }

        /// <summary>The calls made so far to one procedure.</summary>
        public static Call[] CallsTo(string procedure)
        {
            return Calls.Where(call => call.Procedure == procedure).ToArray();
        }

        /// <summary>
        /// Loads logins and answers from XML:
        /// &lt;server&gt;
        ///   &lt;login name="..." password="..."/&gt;
        ///   &lt;procedure name="..."&gt;
        ///     &lt;answer&gt;
        ///       &lt;when parameter="@x" value="..."/&gt;
        ///       &lt;table&gt;&lt;column name="id" type="Int32"/&gt;&lt;row id="1" code="A"/&gt;&lt;/table&gt;
        ///       &lt;output parameter="@y" value="..."/&gt; &lt;return value="0"/&gt;
        ///       &lt;error number="..." message="..."/&gt;
        ///     &lt;/answer&gt;
        ///   &lt;/procedure&gt;
        /// &lt;/server&gt;
        /// A column not declared holds text; a row attribute left out is NULL.
        /// </summary>
        public static void Load(XmlElement server)
        {
            foreach (XmlElement login in server.SelectNodes("login"))
            {
                AddLogin(login.GetAttribute("name"), login.GetAttribute("password"));
            }
            foreach (XmlElement procedure in server.SelectNodes("procedure"))
            {
                foreach (XmlElement element in procedure.SelectNodes("answer"))
                {
                    Answer answer = Answer(procedure.GetAttribute("name"));
                    foreach (XmlElement when in element.SelectNodes("when"))
                    {
                        answer.When(when.GetAttribute("parameter"), when.GetAttribute("value"));
                    }
                    foreach (XmlElement table in element.SelectNodes("table"))
                    {
                        answer.Table(ReadTable(table));
                    }
                    foreach (XmlElement output in element.SelectNodes("output"))
                    {
                        answer.Output(output.GetAttribute("parameter"), output.GetAttribute("value"));
                    }
                    foreach (XmlElement returned in element.SelectNodes("return"))
                    {
                        answer.Returns(int.Parse(returned.GetAttribute("value"), CultureInfo.InvariantCulture));
                    }
                    foreach (XmlElement error in element.SelectNodes("error"))
                    {
                        answer.Error(int.Parse(error.GetAttribute("number"), CultureInfo.InvariantCulture), error.GetAttribute("message"));
                    }
                }
            }
        }

        private static DataTable ReadTable(XmlElement element)
        {
            DataTable table = new DataTable();
            foreach (XmlElement column in element.SelectNodes("column"))
            {
                string type = column.GetAttribute("type");
                table.Columns.Add(column.GetAttribute("name"), type.Length == 0 ? typeof(string) : Type.GetType("System." + type, true));
            }
            foreach (XmlElement row in element.SelectNodes("row"))
            {
                foreach (XmlAttribute value in row.Attributes)
                {
                    if (!table.Columns.Contains(value.Name))
                    {
                        table.Columns.Add(value.Name, typeof(string));
                    }
                }
                DataRow added = table.NewRow();
                foreach (XmlAttribute value in row.Attributes)
                {
                    DataColumn column = table.Columns[value.Name];
                    added[column] = column.DataType == typeof(string) ? value.Value : Convert.ChangeType(value.Value, column.DataType, CultureInfo.InvariantCulture);
                }
                table.Rows.Add(added);
            }
            return table;
        }

        #endregion

        #region IDatabaseServer

        public void Open(string databaseName, string login, string password)
        {
            lock (store)
            {
                Record(new Call("LOGIN " + login, new Dictionary<string, object> { { "@server", serverName }, { "@database", databaseName } }, 0));
                if (!logins.Any(known => known[0] == login && known[1] == password))
                {
                    throw ServerError(LoginFailed, "Login failed for user '" + login + "'.");
                }
            }
        }

        public DataSet Execute(SqlCommand command)
        {
            string procedure = ProcedureName(command);
            Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (SqlParameter parameter in command.Parameters)
            {
                if (parameter.Direction != ParameterDirection.ReturnValue)
                {
                    parameters[parameter.ParameterName] = parameter.Value;
                }
            }
            Answer answer;
            lock (store)
            {
                Record(new Call(procedure, parameters, transaction));
                List<Answer> fitting = answers.Where(candidate => candidate.Procedure == procedure && candidate.Fits(parameters)).ToList();
                if (fitting.Count == 0)
                {
                    throw ServerError(MissingProcedure, "Could not find stored procedure '" + procedure + "'.");
                }
                answer = fitting[0];
                if (fitting.Count > 1)
                {
                    answers.Remove(answer);
                }
            }
            return answer.Give(command);
        }

        public void BeginTransaction()
        {
            transaction = calls.Count + 1;
            Record(new Call("BEGIN TRANSACTION", new Dictionary<string, object>(), transaction));
        }

        public void CommitTransaction()
        {
            Record(new Call("COMMIT TRANSACTION", new Dictionary<string, object>(), transaction));
            transaction = 0;
        }

        public void RollbackTransaction()
        {
            Record(new Call("ROLLBACK TRANSACTION", new Dictionary<string, object>(), transaction));
            transaction = 0;
        }

        public void Close()
        {
        }

        #endregion

        /// <summary>
        /// The error as SqlClient raises a server's errors: a SqlException carrying one SqlError
        /// (SqlClient makes these only from what a server sends, so they are built the same way here).
        /// </summary>
        internal static SqlException ServerError(int number, string message)
        {
            BindingFlags inside = BindingFlags.NonPublic | BindingFlags.Instance;
            SqlErrorCollection errors = (SqlErrorCollection)typeof(SqlErrorCollection).GetConstructor(inside, null, Type.EmptyTypes, null).Invoke(null);
            SqlError error = (SqlError)typeof(SqlError).GetConstructor(inside, null,
                new[] { typeof(int), typeof(byte), typeof(byte), typeof(string), typeof(string), typeof(string), typeof(int), typeof(Exception) }, null)
                .Invoke(new object[] { number, (byte)1, (byte)16, "stand-in", message, string.Empty, 0, null });
            typeof(SqlErrorCollection).GetMethod("Add", inside).Invoke(errors, new object[] { error });
            return (SqlException)typeof(SqlException).GetMethod("CreateException", BindingFlags.NonPublic | BindingFlags.Static, null,
                new[] { typeof(SqlErrorCollection), typeof(string) }, null).Invoke(null, new object[] { errors, "stand-in" });
        }

        /// <summary>The procedure a command calls: its text, or the name after EXEC in command text.</summary>
        private static string ProcedureName(SqlCommand command)
        {
            string text = command.CommandText.Trim();
            if (command.CommandType == CommandType.Text && text.StartsWith("exec ", StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(5).Trim().Split(' ', ',')[0];
            }
            return text;
        }

        private static void Record(Call call)
        {
            lock (store)
            {
                calls.Add(call);
                if (!string.IsNullOrEmpty(recordFile))
                {
                    using (XmlWriter writer = XmlWriter.Create(recordFile, new XmlWriterSettings { Indent = true }))
                    {
                        writer.WriteStartElement("calls");
                        foreach (Call made in calls)
                        {
                            made.Write(writer);
                        }
                        writer.WriteEndElement();
                    }
                }
            }
        }
    }

    /// <summary>What the stand-in answers a procedure with.</summary>
    public sealed class Answer
    {
        private readonly List<KeyValuePair<string, string>> conditions = new List<KeyValuePair<string, string>>();
        private readonly List<DataTable> tables = new List<DataTable>();
        private readonly Dictionary<string, object> outputs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private int returnValue;
        private int errorNumber;
        private string errorMessage;

        internal Answer(string procedure)
        {
            Procedure = procedure;
        }

        public string Procedure { get; private set; }

        /// <summary>Fits only calls that give the parameter this value (compared as text).</summary>
        public Answer When(string parameter, string value)
        {
            conditions.Add(new KeyValuePair<string, string>(parameter, value));
            return this;
        }

        public Answer Table(DataTable table)
        {
            tables.Add(table);
            return this;
        }

        /// <summary>A result table: columns as "name" (text) or "name:Type" (a System type), then the rows' values.</summary>
        public Answer Table(string columns, params object[][] rows)
        {
            DataTable table = new DataTable();
            foreach (string column in columns.Split(','))
            {
                string[] parts = column.Trim().Split(':');
                table.Columns.Add(parts[0], parts.Length > 1 ? Type.GetType("System." + parts[1], true) : typeof(string));
            }
            foreach (object[] row in rows)
            {
                table.Rows.Add(row.Select(value => value ?? DBNull.Value).ToArray());
            }
            return Table(table);
        }

        /// <summary>The result tables loaded so far, to add rows to.</summary>
        public List<DataTable> Tables()
        {
            return tables;
        }

        public Answer Output(string parameter, object value)
        {
            outputs[parameter] = value;
            return this;
        }

        public Answer Returns(int value)
        {
            returnValue = value;
            return this;
        }

        /// <summary>Raises a server error (a SqlException); the message carries the error's parameters, separated by '|'.</summary>
        public Answer Error(int number, string message)
        {
            errorNumber = number;
            errorMessage = message;
            return this;
        }

        internal bool Fits(Dictionary<string, object> parameters)
        {
            foreach (KeyValuePair<string, string> condition in conditions)
            {
                object value;
                if (!parameters.TryGetValue(condition.Key, out value) || Call.Text(value) != condition.Value)
                {
                    return false;
                }
            }
            return true;
        }

        internal DataSet Give(SqlCommand command)
        {
            if (errorMessage != null)
            {
                throw DatabaseServer.ServerError(errorNumber, errorMessage);
            }
            foreach (SqlParameter parameter in command.Parameters)
            {
                object value;
                if (parameter.Direction == ParameterDirection.ReturnValue)
                {
                    parameter.Value = returnValue;
                }
                else if (parameter.Direction != ParameterDirection.Input && outputs.TryGetValue(parameter.ParameterName, out value))
                {
                    parameter.Value = value;
                }
            }
            DataSet results = new DataSet();
            foreach (DataTable table in tables)
            {
                results.Tables.Add(table.Copy());
            }
            return results;
        }
    }

    /// <summary>One call the stand-in received: the procedure (or login or transaction step) and its parameters.</summary>
    public sealed class Call
    {
        internal Call(string procedure, Dictionary<string, object> parameters, int transaction)
        {
            Procedure = procedure;
            Parameters = parameters;
            Transaction = transaction;
        }

        public string Procedure { get; private set; }

        /// <summary>The input values by parameter name (case ignored).</summary>
        public Dictionary<string, object> Parameters { get; private set; }

        /// <summary>The transaction the call ran in, or 0.</summary>
        public int Transaction { get; private set; }

        /// <summary>A parameter's value as text: "" for NULL, T/F for yes/no, ISO dates.</summary>
        public string this[string parameter]
        {
            get { return Text(Parameters[parameter]); }
        }

        internal static string Text(object value)
        {
            if (value == null || value is DBNull)
            {
                return string.Empty;
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            }
            if (value is bool)
            {
                return (bool)value ? "T" : "F";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal void Write(XmlWriter writer)
        {
            writer.WriteStartElement("call");
            writer.WriteAttributeString("procedure", Procedure);
            if (Transaction != 0)
            {
                writer.WriteAttributeString("transaction", Transaction.ToString(CultureInfo.InvariantCulture));
            }
            foreach (KeyValuePair<string, object> parameter in Parameters)
            {
                writer.WriteStartElement("parameter");
                writer.WriteAttributeString("name", parameter.Key);
                writer.WriteAttributeString("value", Text(parameter.Value));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
