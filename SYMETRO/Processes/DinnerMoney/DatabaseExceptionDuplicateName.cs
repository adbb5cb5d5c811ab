#region Using Directives

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

#endregion

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    ///     Database Exception - Duplicate Name exception
    /// </summary>
    [ThirdPartyPublication]
    public sealed class DatabaseExceptionDuplicateName : DatabaseException
    {
        public static readonly int ExceptionID = 1973445374;
        
        /// <summary>
        /// {0} is the entity and {1} the duplicate name. For example, "Meal" and "Lunch" give
        /// "Another Meal with the name 'Lunch' already exists."
        /// </summary>
        private const string MSG_DUPLICATE_NAME = "Another {0} with the name '{1}' already exists.";

        private readonly string name;
        private readonly string tableName;
        private readonly string entityName;

        /// <summary>
        ///     Gets the message.
        /// </summary>
        public override string Message
        {
            get { return string.Format(MSG_DUPLICATE_NAME, this.entityName, this.name); }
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
        /// Initializes a new instance of the <see cref="DatabaseExceptionDuplicateName"/> class.
        /// </summary>
        /// <param name="errorParameters">Error parameters</param>
        public DatabaseExceptionDuplicateName(string[] errorParameters)
        {
            // Parameter order is the name first, then the table. A missing entry falls back to the
            // unknown text.
            this.name = (errorParameters.Length > 0) ? errorParameters[0] : Entities.Cache.UnknownText;
            // The table name passes through ErrorParameterCleanup before it is mapped to an entity
            // name.
            this.tableName = (errorParameters.Length > 1) ? Utilities.ErrorParameterCleanup(errorParameters[1]) : Entities.Cache.UnknownText;
            this.entityName = Utilities.EntityNameFromTableName(this.tableName);
        }
    }
}
