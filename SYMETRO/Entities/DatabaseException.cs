using System;
using System.Collections;
using System.Data.SqlClient;
using System.Reflection;

namespace SYMETRO.Entities
{
    /// <summary>
    /// An error the database raised. A process registers the exception types it expects in
    /// RegisteredDatabaseExceptions; each has a static ExceptionID, the number the server raises
    /// it with, and a constructor taking the error's parameters (string[]). A server error whose
    /// number matches a registered type reaches the caller as that type; any other reaches it as
    /// the server raised it (SqlException).
    /// </summary>
    public class DatabaseException : Exception
    {
        public static readonly ArrayList RegisteredDatabaseExceptions = ArrayList.Synchronized(new ArrayList());

        public DatabaseException()
        {
        }

        /// <summary>The registered exception for a server error, or null when none is registered for it.</summary>
        internal static DatabaseException FromServerError(SqlException error)
        {
            string message = error.Errors.Count > 0 ? error.Errors[0].Message : error.Message;
            string[] parameters = string.IsNullOrEmpty(message) ? new string[0] : message.Split('|');
            foreach (Type type in RegisteredDatabaseExceptions.ToArray())
            {
                FieldInfo id = type.GetField("ExceptionID", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (id != null && Convert.ToInt32(id.GetValue(null)) == error.Number)
                {
                    return (DatabaseException)Activator.CreateInstance(type, new object[] { parameters });
                }
            }
            return null;
        }
    }
}
