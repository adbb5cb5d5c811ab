using System;
using System.Collections;
using System.Reflection;

namespace SYMETRO.Entities
{
    /// <summary>
    /// An error the database raised. A process registers the exception types it expects in
    /// RegisteredDatabaseExceptions; each has a static ExceptionID, the number the server raises
    /// it with, and a constructor taking the error's parameters (string[]). A server error whose
    /// number matches a registered type reaches the caller as that type, any other as a plain
    /// DatabaseException.
    /// </summary>
    public class DatabaseException : Exception
    {
        public static readonly ArrayList RegisteredDatabaseExceptions = ArrayList.Synchronized(new ArrayList());

        private readonly int number;

        public DatabaseException()
        {
        }

        public DatabaseException(int number, string message) : base(message)
        {
            this.number = number;
        }

        /// <summary>The server's error number.</summary>
        public int Number
        {
            get { return number; }
        }

        internal static DatabaseException FromServerError(DatabaseServerException error)
        {
            foreach (Type type in RegisteredDatabaseExceptions.ToArray())
            {
                FieldInfo id = type.GetField("ExceptionID", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (id != null && Convert.ToInt32(id.GetValue(null)) == error.Number)
                {
                    return (DatabaseException)Activator.CreateInstance(type, new object[] { error.Parameters });
                }
            }
            return new DatabaseException(error.Number, error.Message);
        }
    }
}
