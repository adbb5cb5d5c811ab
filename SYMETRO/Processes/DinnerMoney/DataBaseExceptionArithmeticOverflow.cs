#region Using Directives

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

#endregion

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// DataBase Exception - Arithmetic Overflow exception
    /// </summary>
    [ThirdPartyPublication]
    public sealed class DataBaseExceptionArithmeticOverflow : DatabaseException
    {
        public static readonly int ExceptionID = 812391239;

        /// <summary>
        /// {0} is the entity, {1} the name and {2} the limit. For example, "Account", "Smith" and
        /// "999.99" give "The Account for Smith would exceed the limit of 999.99."
        /// </summary>
        private const string MSG_ARITHMETIC_OVERFLOW = "The {0} for {1} would exceed the limit of {2}.";

        private readonly string name;
        private readonly string limit;
        private readonly string tableName;
        private readonly string entityName;

        /// <summary>
        ///     Gets the message.
        /// </summary>
        public override string Message
        {
            get { return string.Format(MSG_ARITHMETIC_OVERFLOW, this.entityName, this.name, this.limit); }
        }

        /// <summary>
        ///     Gets the name.
        /// </summary>
        public string Name
        {
            [CoverageExclude]
            get { return this.name; }
        }

        /// <summary>
        ///     Gets the limit.
        /// </summary>
        public string Limit
        {
            [CoverageExclude]
            get { return this.limit; }
        }

        /// <summary>
        ///     Gets the name of the table.
        /// </summary>
        public string TableName
        {
            [CoverageExclude]
            get { return this.tableName; }
        }

        /// <summary>
        ///     Gets the name of the entity.
        /// </summary>
        public string EntityName
        {
            [CoverageExclude]
            get { return this.entityName; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataBaseExceptionArithmeticOverflow"/> class.
        /// </summary>
        /// <param name="errorParameters">Error parameters</param>
        public DataBaseExceptionArithmeticOverflow(string[] errorParameters)
        {
            // Parameter order is name, limit, then table. Each missing entry falls back to the
            // unknown text independently, so a one-element array still yields a complete message.
            this.name = (errorParameters.Length > 0) ? errorParameters[0] : Entities.Cache.UnknownText;
            this.limit = (errorParameters.Length > 1) ? errorParameters[1] : Entities.Cache.UnknownText;
            // The table name passes through ErrorParameterCleanup before it is mapped to an entity
            // name.
            this.tableName = (errorParameters.Length > 2) ? Utilities.ErrorParameterCleanup(errorParameters[2]) : Entities.Cache.UnknownText;
            this.entityName = Utilities.EntityNameFromTableName(this.tableName);
        }
    }
}
