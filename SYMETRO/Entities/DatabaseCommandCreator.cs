using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using SYMETRO.Common;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Builds database commands from the DatabaseCommand attributes on the methods that run them:
    /// a method names its stored procedure in its attribute, and several attributes on one method
    /// are told apart by ID.
    /// </summary>
    public class DatabaseCommandCreator
    {
        /// <summary>Names the stored procedure (or command text) that a method runs.</summary>
        [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
        public sealed class DatabaseCommandAttribute : Attribute
        {
            private string procedure;

            public DatabaseCommandAttribute()
            {
            }

            public DatabaseCommandAttribute(string procedure)
            {
                this.procedure = procedure;
            }

            public string Procedure
            {
                get { return procedure; }
                set { procedure = value; }
            }

            public string StoredProcedure
            {
                get { return procedure; }
                set { procedure = value; }
            }

            public string SpName
            {
                get { return procedure; }
                set { procedure = value; }
            }

            /// <summary>Tells apart several commands of one method.</summary>
            public string ID { get; set; }
        }

        /// <summary>A command for the stored procedure the calling method names.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected IDbCommand createDatabaseCommandFromAttribute()
        {
            return createCommand(null);
        }

        /// <summary>A command for the calling method's stored procedure with this ID (or this name).</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected IDbCommand createDatabaseCommandFromAttribute(string id)
        {
            return createCommand(id);
        }

        /// <summary>For static callers, which name their own type.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static IDbCommand createDatabaseCommandFromAttribute(Type callerType)
        {
            return createCommand(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static IDbCommand createDatabaseCommandFromAttribute(string id, Type callerType)
        {
            return createCommand(id);
        }

        /// <summary>
        /// Walks up the stack to the first method (outside this class) that carries DatabaseCommand
        /// attributes, and builds the command its attribute (with the ID asked for) names.
        /// </summary>
        private static IDbCommand createCommand(string id)
        {
            StackTrace stack = new StackTrace(2, false);
            for (int index = 0; index < stack.FrameCount; index++)
            {
                MethodBase method = stack.GetFrame(index).GetMethod();
                if (method == null || method.DeclaringType == typeof(DatabaseCommandCreator))
                {
                    continue;
                }
                object[] attributes = method.GetCustomAttributes(typeof(DatabaseCommandAttribute), false);
                if (attributes.Length == 0)
                {
                    continue;
                }
                foreach (DatabaseCommandAttribute attribute in attributes)
                {
                    if (id == null || id == attribute.ID || id == attribute.Procedure)
                    {
                        return new SqlCommand(attribute.Procedure);
                    }
                }
                throw new InvalidOperationException(method.DeclaringType.Name + "." + method.Name + " has no DatabaseCommand with ID " + id + ".");
            }
            throw new InvalidOperationException("No calling method has a DatabaseCommand attribute.");
        }

        /// <summary>Adds a parameter with no value yet, for the caller to set up.</summary>
        public static IDbDataParameter addCommandParameter(IDbCommand command, string name)
        {
            return addCommandParameter(command, name, null);
        }

        /// <summary>
        /// Adds an input parameter. Attributes give their value (DBNull when null), entities their
        /// ID, enumerations their number, and null becomes DBNull.
        /// </summary>
        public static IDbDataParameter addCommandParameter(IDbCommand command, string name, object value)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = parameterValue(value);
            if (value is UnicodeParamValue)
            {
                parameter.DbType = DbType.String;
            }
            command.Parameters.Add(parameter);
            return parameter;
        }

        public static IDbDataParameter addCommandParameter(IDbCommand command, string name, object value, ParameterDirection direction)
        {
            IDbDataParameter parameter = addCommandParameter(command, name, value);
            parameter.Direction = direction;
            return parameter;
        }

        private static object parameterValue(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            if (value is AbstractAttribute)
            {
                return ((AbstractAttribute)value).ToSQLCommandParameter(null);
            }
            if (value is IIDCodeDescriptionEntity)
            {
                return ((IIDCodeDescriptionEntity)value).ID;
            }
            if (value is IIDEntity)
            {
                return ((IIDEntity)value).ID;
            }
            if (value is Enum)
            {
                return Convert.ToInt32(value);
            }
            if (value is UnicodeParamValue)
            {
                return ((UnicodeParamValue)value).Value ?? (object)DBNull.Value;
            }
            if (value is char)
            {
                return value.ToString();
            }
            return value;
        }
    }
}
